/*
 * Maps one row of accounting_outcomes onto BaseModel and mirrors InComeModel field for field.
 * Display properties format amounts with N0, turn pay_type into a label and format date through
 * Carbon.convertToPersionFormat, while partner() and cat() fetch related rows by key when called.
 * OutComeCatModel.delete() reaches these records through its parents() method and deletes them one
 * at a time.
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
using Carbon=DalraVan.Modules.Core.Carbon;

namespace DalraVan.Modules.Accounting.Model
{
    public class OutComeModel : BaseModel
    {
        public int id { get; set; }
        public int cat_id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }
        public double qty { get; set; }
        public double amount { get; set; }
        public double final_amount { get; set; }
        public string pay_type { get; set; }
        public DateTime date { get; set; }
        public int account_id { get; set; }
        public int partner_id { get; set; }
        public double wage { get; set; }
        public string description { get; set; }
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
                // N0 rounds to a whole number with group separators, e.g. 980.7 becomes 981.
                return final_amount.ToString("N0");
            }
        }
        public string partner_title
        {
            get
            {
                // The partner is looked up on each read; empty when none is found.
                return partner()?.title ?? "";
            }
        }
        public string pay_type_label
        {
            get
            {
                // Three codes get labels; any other value, including null, falls to the empty
                // default.
                switch (pay_type)
                {
                    case "check":
                        return "چک";
                    case "cash":
                        return "نقد";
                    case "credit":
                        return "نسیه";
                    default:
                        return "";
                }
            }
        }
        public string date_format
        {
            get => Carbon.convertToPersionFormat(date);
        }
        public OutComeModel()
        {
            table = "accounting_outcomes";
        }
        /// <summary>
        /// The category is looked up as AccountingCatModel by cat_id, not as OutComeCatModel.
        /// </summary>
        public AccountingCatModel cat()
        {
            return belongsTo<AccountingCatModel>(cat_id);
        }
        public PartnerModel partner()
        {
            return belongsTo<PartnerModel>(partner_id);
        }
    }
}
