/*
 * Maps a sale contract in estate_sales with its form template, estate, buyer name, sale amount,
 * seller and buyer commissions and a JSON text of form values. Display properties format the
 * amount and the creation date. estate and template load their rows through belongsTo on first
 * read and cache them in protected fields. Customers link to the sale by sale_id, and delete
 * removes the sale row and then each customer.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.EmailTemplate.Model;
using Humanizer;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Text.Json;
using DalraVan.Modules.Estate.Model.Estate;
using HandyControl.Tools.Extension;

namespace DalraVan.Modules.Estate.Model.Sale
{
    public class SaleModel : BaseModel
    {
        #region property 


        [SqlKata.Ignore]
        public int id { get; set; }

        public long? uuid { get; set; }

        public int user_id { get; set; }

        // آیدی فرم
        public int template_id { get; set; }

        // آیدی ملک
        public int estate_id { get; set; }

        // حق الزحمه دریافتی از فروشنده
        public double commission_seller { get; set; }

        // حق الزحمه دریافتی از خریدار
        public double commission_buyer { get; set; }

        // حقوق دولتی
        public double final_amount { get; set; }

        // نام خریدار
        public string buyer_name { get; set; }

        // متراژ ملک (زمین)
        public string estate_area { get; set; }

        // آدرس ملک
        public string estate_address { get; set; }

        // مبلغ فروش ملک
        public double sale_amount { get; set; }

        // نوع ملک (زمین، مسکونی، ...)
        public int type_estate_id { get; set; }

        // تاریخ ایجاد رکورد
        public DateTime created_at { get; set; }

        // Read Only
        [SqlKata.Ignore]
        public EstateEnumItemModel type_estate
        {
            // type_estate_id is a non-null int, so the null branch in getRelationItem never
            // applies here and an id of 0 is looked up like any other.
            get => getRelationItem("estate_type_estate", type_estate_id);
            // The callback passed to setPropertyId writes an id into type_estate_id.
            set => setPropertyId("estate_type_estate", value, (id) => type_estate_id = id);
        }
        // Read Only

        [SqlKata.Ignore]
        public string sale_amount_format
        {
            get
            {
                // N0 adds group separators, drops decimals and rounds the fraction in the current
                // culture; e.g. 2500000.5 becomes "2,500,001" where commas separate groups.
                return sale_amount.ToString("N0");
            }
        }

        // تاریخ ایجاد رکورد به فارسی
        [SqlKata.Ignore]
        public string createdAtPersionStr
        {
            get
            {
                // Converts created_at through Carbon.Parse and Carbon.convertToPersionOnlyDate for
                // display.
                return Carbon.convertToPersionOnlyDate(Carbon.Parse(created_at));
            }
        }

        // متعلقات فرم در قالب متن جی سون
        public string vars { get; set; } = null;


        // Read Only
        public string created_at_persian { get; set; } = null;

        // Read Only
        [SqlKata.Ignore]
        protected EstateModel _estate { get; set; }
        // Read Only
        [SqlKata.Ignore]
        public EstateModel estate
        {
            get
            {
                // Cached after the first read, so a later change to estate_id alone does not
                // reload the estate; assigning through the setter replaces the cache.
                if (_estate != null) return _estate;
                _estate = belongsTo<EstateModel>(estate_id, "id");
                return _estate;
            }
            set
            {
                // The cache and estate_id are updated together; assigning null sets estate_id to
                // 0, and the notification names estate only.
                _estate = value;
                RaisePropertyChanged(nameof(estate));
                if (value != null)
                {
                    estate_id = value.id;
                }
                else
                {
                    estate_id = 0;
                }
                
            }
        }

        // Read Only
        [SqlKata.Ignore]
        protected EmailTemplateModel _template { get; set; }
        // Read Only
        [SqlKata.Ignore]
        public EmailTemplateModel template
        {
            get
            {
                // Loaded and cached on first read, like estate.
                if (_template != null) return _template;
                _template = belongsTo<EmailTemplateModel>(template_id, "id");
                return _template;
            }
            set
            {
                _template = value;
                // value.id is read directly, so the assigned template must be non-null; this
                // setter raises no change notification.
                template_id = value.id;
            }
        }
        #endregion
        // ------------------------------------------------

        public SaleModel()
        {
            table = "estate_sales";
        }

        public IEnumerable<SaleCustomerModel> customers()
        {
            // Customer rows are matched on their sale_id column against this sale's id.
            return hasMany<SaleCustomerModel>(id, nameof(SaleCustomerModel.sale_id));
        }

        // تبدیل داده های جی سون قالب به فیلد های کلاس تحت وب
        public List<Classes.RentSaleVarItem> getVars()
        {
            // json string
            if (string.IsNullOrEmpty(vars)) return new List<Classes.RentSaleVarItem>();
            // Empty or null vars yields an empty list; other text must be a JSON array of
            // RentSaleVarItem objects or JsonSerializer throws JsonException, and the text "null"
            // gives null.
            return JsonSerializer.Deserialize<List<Classes.RentSaleVarItem>>(vars);
        }



        // حذف مشتری های 
        public new bool delete()
        {
            // Declared with new, so a call through a BaseModel reference runs only the base delete
            // and leaves the customers in place. The base result is discarded and true is
            // returned.
            base.delete();
            // The customer lookup runs after the sale row is removed; it still works because it
            // uses this object's id held in memory.
            customers().ForEach(item => item.delete());
            return true;
        }


        // گرفتن آیتم های وابسته
        protected EstateEnumItemModel getRelationItem(string name, int? _id = null)
        {
            // A null id gives a blank item with default fields and no database lookup.
            if (_id == null) return new EstateEnumItemModel();
            return getRelation<EstateEnumItemModel>(name, _id);
        }
    }
}
