/*
 * Maps a rental contract in estate_rents: the chosen form template and estate, tenant details,
 * mortgage and rent amounts, commissions and a JSON text of form values. Read-only properties
 * format amounts, convert dates for display and count days to rent_date. estate and template load
 * their rows through belongsTo on first read and keep them in protected backing fields. Customers
 * link to the rent by rent_id, and delete removes the rent row and then each customer.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.Estate.Classes;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Text.Json;
using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.Estate.Model.Rent
{
    public class RentModel : BaseModel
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

        // نام مستاجر
        public string tenant_name { get; set; }

        // متراژ ملک
        public string estate_area { get; set; }

        // آدرس ملک
        public string estate_address { get; set; }

        // مبلغ رهن
        public double mortgagerent_mortgage_amount { get; set; }

        // مبلغ اجاره
        public double mortgagerent_rent_amount { get; set; }

        // مبلغ حق الزحمه نهایی
        public double final_amount { get; set; }

        // حق الزحمه نهایی موجر
        public double commission_lessor { get; set; }

        // حق الزحمه نهایی مستاجر
        public double commission_tenant { get; set; }

        // نوع ملک (زمین، مسکونی، ...)
        public int type_estate_id { get; set; }

        // تاریخ ایجاد رکورد
        public DateTime created_at { get; set; }

        // Read Only
        [SqlKata.Ignore]
        public int rent_end_date_days
        {
            get
            {
                // Passes now as the first argument and rent_date as the second to Carbon.diffDays;
                // casting DateTime? to DateTime throws InvalidOperationException when rent_date is
                // null.
                return Carbon.diffDays(Carbon.Now(), (DateTime)rent_date);
            }
        }
        // Read Only
        [SqlKata.Ignore]
        public string rent_end_date_days_label
        {
            get
            {
                // Only 0 gives the fixed same-day label, only counts above 1 get the
                // remaining-days suffix, and every other value, including 1 and negatives, gets
                // the past-days suffix; e.g. 5 gives "5 روز باقی مانده" and -3 gives "-3 روز گذشته
                // ".
                var diff = rent_end_date_days;
                if (diff == 0) return "امروز";
                if (diff > 1) return diff + " روز باقی مانده";
                return diff + " روز گذشته ";
            }
        }


        // متعلقات فرم در قالب متن جی سون
        public string vars { get; set; }

        // تاریخ اجاره
        public DateTime? rent_date { get; set; }


        // Read Only
        public string rent_date_persian { get; set; } = null;

        // Read Only
        public string created_at_persian { get; set; } = null;


        // Read Only
        [SqlKata.Ignore]
        public EstateEnumItemModel type_estate
        {
            // type_estate_id is a non-null int, so getRelationItem's null branch is never taken
            // here and an id of 0 is passed through to getRelation.
            get => getRelationItem("estate_type_estate", type_estate_id);
            // setPropertyId receives a callback that writes an id into type_estate_id.
            set => setPropertyId("estate_type_estate", value, (id) => type_estate_id = id);
        }

        // Read Only
        [SqlKata.Ignore]
        protected EstateModel _estate { get; set; }
        // Read Only
        [SqlKata.Ignore]
        public EstateModel estate
        {
            get
            {
                // The first lookup is cached: later reads return _estate, so changing estate_id
                // alone does not reload the estate until the setter replaces it.
                if (_estate != null) return _estate;
                _estate = belongsTo<EstateModel>(estate_id, "id");
                return _estate;
            }
            set
            {
                // Keeps the cached object and the foreign key in step; assigning null resets
                // estate_id to 0. The change notification names estate only.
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
                // Cached on first read in the same way as estate.
                if (_template != null) return _template;
                _template = belongsTo<EmailTemplateModel>(template_id, "id");
                return _template;
            }
            set
            {
                _template = value;
                // The template's id is copied into template_id, so the assigned value must be
                // non-null; no change notification is raised here.
                template_id = value.id;
            }
        }

        [SqlKata.Ignore]
        public string mortgagerent_mortgage_amount_format
        {
            get
            {
                // N0 gives group separators and no decimals in the current culture, rounding the
                // fraction; e.g. 1234567.8 becomes "1,234,568" where the group separator is a
                // comma.
                return mortgagerent_mortgage_amount.ToString("N0");
            }
        }

        [SqlKata.Ignore]
        public string mortgagerent_rent_amount_format
        {
            get
            {
                return mortgagerent_rent_amount.ToString("N0");
            }
        }

        // تاریخ ایجاد رکورد به فارسی
        [SqlKata.Ignore]
        public string createdAtPersionStr
        {
            get
            {
                // created_at goes through Carbon.Parse and then Carbon.convertToPersionOnlyDate to
                // produce the display text.
                return Carbon.convertToPersionOnlyDate(Carbon.Parse(created_at));
            }
        }

        #endregion
        // ------------------------------------------------

        public RentModel()
        {
            table = "estate_rents";
        }

        public IEnumerable<RentCustomerModel> customers()
        {
            // Customer rows are matched on their rent_id column against this rent's id.
            return hasMany<RentCustomerModel>(id, nameof(RentCustomerModel.rent_id));
        }

        // تبدیل داده های جی سون قالب به فیلد های کلاس تحت وب
        public List<Classes.RentSaleVarItem> getVars()
        {
            // json string
            if (string.IsNullOrEmpty(vars)) return new List<Classes.RentSaleVarItem>();
            // Null or empty vars yields an empty list instead of a parse error; other text must be
            // a JSON array of RentSaleVarItem objects or JsonSerializer throws JsonException, and
            // the literal "null" deserializes to null.
            return JsonSerializer.Deserialize<List<Classes.RentSaleVarItem>>(vars);
        }



        // حذف مشتری های 
        public new bool delete()
        {
            // Declared with new, so a call made through a BaseModel reference runs only the base
            // delete and skips the customer cleanup. The base result is discarded and true is
            // returned.
            base.delete();
            // Customers are queried after the rent row is gone; the lookup still finds them
            // because it uses this object's in-memory id.
            customers().ForEach(item => item.delete());
            return true;
        }


        // گرفتن آیتم های وابسته
        protected EstateEnumItemModel getRelationItem(string name, int? _id = null)
        {
            // A null id gives a blank item with default fields instead of a database lookup.
            if (_id == null) return new EstateEnumItemModel();
            return getRelation<EstateEnumItemModel>(name, _id);
        }
    }
}
