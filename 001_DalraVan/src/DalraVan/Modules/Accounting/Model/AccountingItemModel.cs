/*
 * Maps one row of accounting_items onto BaseModel and adds read-only display properties for it.
 * Amounts are shown as grouped whole numbers, the type_accounting and pay_type codes become fixed
 * labels, and dates go through Carbon.convertToPersionFormat. The partner and the category are
 * fetched on demand from partner_id and cat_id, so partner_title runs a lookup each time it is
 * read.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.TreeView;
using DalraVan.Modules.Partner.Model;
using HandyControl.Tools.Extension;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Net.NetworkInformation;
using System.Runtime.ConstrainedExecution;
using DalraVan.Modules.Core;
using Carbon = DalraVan.Modules.Core.Carbon;

namespace DalraVan.Modules.Accounting.Model
{
    public class AccountingItemModel :  BaseModel
    {
        /// <summary>
        /// SqlKata's Ignore attribute leaves id out when the model is used as insert or update
        /// data, so this property is never written to the column.
        /// </summary>
        [SqlKata.Ignore]
        public int id { get; set; }
        public int cat_id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }
        public double qty { get; set; }
        public double amount { get; set; }
        public double final_amount { get; set; }
        public string pay_type { get; set; }
        public string type_accounting { get; set; }
        public string morph_type { get; set; }
        public int morph_id { get; set; }
        public DateTime date { get; set; }
        public int account_id { get; set; }
        public int partner_id { get; set; }
        public double wage { get; set; }
        public string description { get; set; }
        /// <summary>
        /// N0 gives a culture-grouped number with no decimals, e.g. 1234567.6 becomes 1,234,568
        /// under an en-US culture.
        /// </summary>
        public string amount_format
        {
            get
            {
                return amount.ToString("N0");
            }
        }
        public string final_amount_format
        {
            get
            {
                return final_amount.ToString("N0");
            }
        }
        public string partner_title
        {
            get
            {
                // partner() is declared nullable, and a missing partner gives an empty title
                // instead of null.
                PartnerModel? partner = this.partner();
                if (partner == null)
                    return ""; 
                return partner.title;
            }
        }
        public string type_accounting_title
        {
            get
            {
                // Only the exact lowercase codes "in" and "out" get a label; null or any other
                // value gives an empty string.
                switch (type_accounting)
                {
                    case "in":
                        return "درآمد";
                    case "out":
                        return "هزینه";
                    default : return "";
                }
            }
        }
        public string pay_type_label
        {
            get
            {
                // Five payment codes are known here; an unknown or null pay_type yields an empty
                // label.
                switch (pay_type)
                {
                    case "check":
                        return "چک";
                    case "cash":
                        return "نقد";
                    case "credit":
                        return "نسیه";
                         
                    case "card_to_card":
                        return "کارت به کارت";
                    case "clearance":
                        return "تهاتر";
                    default:
                        return "";
                }
            }
        }

        public string PersianYearMonth
        {
            // The yyyy-MM pattern keeps only year and month, so entries from the same month give
            // equal strings.
            get { return Carbon.convertToPersionFormat(date, "yyyy-MM"); }
        }

        public string date_format
        {
            // Uses the default pattern of convertToPersionFormat, unlike PersianYearMonth above.
            get => Carbon.convertToPersionFormat(date);
        }
        public AccountingItemModel()
        {
            // The table name is set in the constructor, so it is in place before any relation or
            // query method on the instance runs.
            table = "accounting_items";
        }
        public AccountingCatModel cat()
        {
            return belongsTo<AccountingCatModel>(cat_id);
        }
        public PartnerModel? partner()
        {
            // Unlike cat(), the result is declared nullable, which partner_title relies on to
            // handle a missing partner.
            return belongsTo<PartnerModel>(partner_id);
        }
    }
}
