using System;
using DalraVan.Modules.Core.Database;

namespace Modules.PhoneBook.Model
{
    /// <summary>
    /// One contact row in phonebook_items, belonging to a category through cat_id.
    /// </summary>
    public class PhoneBookItem : BaseModel
    {
        public int id { get; set; }
        public int cat_id { get; set; }
        public string name { get; set; }

        public string national_code { get; set; } //کد ملی

        /// <summary>
        /// DateTime is not nullable, so a row without a birth date maps to DateTime.MinValue.
        /// </summary>
        public DateTime date_birth { get; set; } //تاریخ تولد

        public string phone_house { get; set; } //تلفن منزل
        public string phone_house_2 { get; set; } //تلفن منزل 2

        public string phone_workplace { get; set; } //تلفن محل کار
        public string phone_workplace_2 { get; set; } //تلفن محل کار 2

        public string phone { get; set; } //موبایل 1
        public string phone_2 { get; set; } //موبایل 2
        public string phone_other { get; set; } //موبایل دیگر

        public string fax { get; set; } //فکس 

        public string website { get; set; } //وبسایت 
        public string mail { get; set; } //ایمیل 
        public string postcode { get; set; } //کدپستی 

        public string address_house { get; set; } //آدرس منزل
        public string address_workplace { get; set; } //آدرس محل کار
        public string image { get; set; }

        public bool notification { get; set; }

        public PhoneBookItem() { table = "phonebook_items"; }

        /// <summary>
        /// Returns the category that owns this contact, looked up by cat_id.
        /// </summary>
        public PhoneBookCat cat()
        {
            return this.belongsTo<PhoneBookCat>(this.cat_id);
        }
    }
}
