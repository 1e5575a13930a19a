/*
 * Maps one row of teammate_incomes to an object. It adds display properties for the teammate's
 * name, the income type, the date and the amount. teammate_name calls teammate() on every read,
 * and teammate() resolves teammate_id to a TeammateModel through belongsTo.
 */
using System;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using FluentMigrator.Infrastructure;
using Modules.Teammate.Model;

namespace Modules.TeammateIncome.Model
{
    public class TeammateIncomeModel : BaseModel
    {
        public int id { set; get; }
        public int user_id { set; get; }
        public int teammate_id { set; get; }
        public string income_type { set; get; }
        public double percent { set; get; }
        public double amount { set; get; }
        public DateTime income_date { set; get; }
        public string description { set; get; }

        /// <summary>
        /// ?. gives null instead of throwing when teammate() returns null.
        /// </summary>
        public string teammate_name { get { return teammate()?.full_name; } }
        /// <summary>
        /// Only "property_rental", "property_sale" and "sweets" have labels. Any other code, or
        /// null, gives an empty string.
        /// </summary>
        public string income_type_label
        {
            get
            {
                switch (income_type)
                {
                    case "property_rental":
                        return "اجاره ملک";
                    case "property_sale":
                        return "فروش ملک";
                    case "sweets":
                        return "شیرینی";
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Unlike the ledger row's date, this keeps the time of day as well.
        /// </summary>
        public string income_date_format { get { return Carbon.convertToPersionFormat(income_date, "yyyy-MM-dd HH:mm:ss"); } }
        /// <summary>
        /// N0 shows the amount rounded to a whole number with group separators.
        /// </summary>
        public string amount_format { get { return amount.ToString("N0"); } }

        public TeammateIncomeModel()
        {
            table = "teammate_incomes";
        }

        public TeammateModel teammate()
        {
            return belongsTo<TeammateModel>(teammate_id, modelKey: "id");
        }

    }
}
