using DalraVan.Modules.Core.Database;
using SqlKata;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;

namespace DalraVan.Modules.Estate.Model.Sale
{
    /// <summary>
    /// One buyer on a sale; type is real or legal, and the fields marked real or legal are filled
    /// only for that kind of person.
    /// </summary>
    public class SaleCustomerModel : BaseModel
    {
        #region property 

        /// <summary>
        /// The id is excluded from insert and update columns so the database assigns it.
        /// </summary>
        [SqlKata.Ignore]
        public int id { get; set; }

        public int sale_id { get; set; }

        public int user_id { get; set; }

        /// <summary>
        /// Expected values are real or legal, as marked on each field below.
        /// </summary>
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

        #endregion
        // ------------------------------------------------

        
        public SaleCustomerModel()
        {
            // Table name used by the base model for every query on this type.
            table = "estate_sale_customers";
        }

        /// <summary>
        /// Loads the parent sale by sale_id on each call.
        /// </summary>
        public SaleModel sale()
        {
            return belongsTo<SaleModel>(sale_id, "id");
        }
    }
}
