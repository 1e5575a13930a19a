/*
 * Holds one SMS recipient's origin key, source row id, name, mobile number and selection flag.
 */
namespace DalraVan.Modules.Notification.Classes
{
    ///<summary>یک گیرنده پیامک از هر ماژولی که مشتری دارد</summary>
    public class Recipient
    {
        ///<summary>owners, rent_tenant, rent_lessor, sale_buyer, sale_seller, requests, phonebook, manual</summary>
        public string SourceKey { get; set; }
        public int SourceId { get; set; }
        public string Name { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Both constructors leave this true, and MobileHelper.clean copies it onto the cleaned
        /// recipient.
        /// </summary>
        public bool IsChecked { get; set; } = true;

        public Recipient() { }
        public Recipient(string sourceKey, int sourceId, string name, string mobile)
        {
            SourceKey = sourceKey;
            SourceId = sourceId;
            Name = name;
            Mobile = mobile;
        }

        public string SourceTitle
        {
            get
            {
                // Keys that are absent from RecipientSources.all, such as manual or null, fall
                // back to a fixed title.
                var s = RecipientSources.find(SourceKey);
                return s == null ? "دستی" : s.Title;
            }
        }
    }
}
