using System.Text.Json;

namespace DalraVan.Modules.Notification.Classes
{
    ///<summary>فیلتر مشترک منابع گیرنده\u200Cها</summary>
    public class RecipientFilter
    {
        ///<summary>درخواست مشتریان: فقط درخواست\u200Cهای فعال (status)</summary>
        public bool OnlyActive { get; set; }
        ///<summary>درخواست مشتریان: نوع درخواست (request_type)؛ خالی = همه</summary>
        public string RequestType { get; set; }
        ///<summary>دفترچه تلفن: دسته (همراه زیردسته\u200Cها)؛ صفر = همه</summary>
        public int PhoneBookCatId { get; set; }

        /// <summary>
        /// Serializes the filter so it can be stored as a string and restored by fromJson.
        /// </summary>
        public string toJson() => JsonSerializer.Serialize(this);

        public static RecipientFilter fromJson(string json)
        {
            // Null, empty, malformed or JSON null all yield a default filter with no conditions,
            // so a bad stored value never throws.
            if (string.IsNullOrEmpty(json)) return new RecipientFilter();
            try { return JsonSerializer.Deserialize<RecipientFilter>(json) ?? new RecipientFilter(); }
            catch { return new RecipientFilter(); }
        }
    }
}
