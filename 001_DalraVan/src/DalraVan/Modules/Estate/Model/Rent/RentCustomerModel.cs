using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Rent
{
    /// <summary>
    /// One tenant on a rent contract; type is real or legal, and the fields marked real or legal
    /// apply only to that kind of person.
    /// </summary>
    public class RentCustomerModel : BaseModel
    {
        #region property 

        /// <summary>
        /// The id is excluded from insert and update columns so the database assigns it.
        /// </summary>
        [SqlKata.Ignore]
        public int id { get; set; }

        public int rent_id { get; set; }

        public int user_id { get; set; }

        public string type { get; set; }    // real | legal

        public string name { get; set; }    // real 

        public string full_name { get; set; }    // real 

        public string family { get; set; }  // real

        // شماره شناسنامه
        public string father { get; set; }  // real

        // شماره شناسایی
        public string code { get; set; }    // real

        // محل صدور شماره شناسنامه
        public string place_issue { get; set; } // real

        // شماره ملی 
        public string national_code { get; set; }   // real

        public string address { get; set; } // real

        public string phone { get; set; }   // real 

        public string mobile { get; set; }  // real 

        // تاریخ تولد
        public string date_birth { get; set; }  // real 

        // تابعیت
        public bool is_national { get; set; }   // real

        // ************************************************

        // نام شخص حقوقی
        public string company_name { get; set; }    // legal

        // شماره ثبت 
        public string registration_number { get; set; }   // legal

        // شناسه ملی
        public string national_id { get; set; }   // legal

        // Read Only
        [SqlKata.Ignore]
        public bool is_not_national
        {
            get
            {
                // Inverse of is_national, so a binding can show the foreign-national fields
                // without a converter.
                return !is_national;
            }
        }
        #endregion
        // ------------------------------------------------

        public RentCustomerModel()
        {
            // Table name used by the base model for every query on this type.
            table = "estate_rent_customers";
        }


        /// <summary>
        /// Loads the parent rent contract by rent_id on each call.
        /// </summary>
        public RentModel rent()
        {
            return belongsTo<RentModel>(rent_id, "id");
        }
    }
}
