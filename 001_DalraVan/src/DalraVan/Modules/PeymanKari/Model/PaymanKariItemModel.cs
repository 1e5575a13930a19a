/*
 * Maps one ledger row of peyman_kari_items. The category, bank account and person relations are
 * read through their id fields, and setting a relation writes its id back into the matching field.
 * Read-only labels turn the type and action codes, the date and the amount into display strings,
 * with debtor and creditor columns split by action. Deleting an item also deletes its file rows
 * linked by item_id.
 */
using DalraVan.Modules.Core.Database;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariItemModel: BaseModel
    {
        /// <summary>
        /// SqlKata.Ignore leaves id out of the values SqlKata writes, so inserts and updates never
        /// set it.
        /// </summary>
        [SqlKata.Ignore]
        public int id { get; set; }
        public double amount { get; set; }
        public double fee { get; set; }

        public string name { get; set; }
        public string dic { get; set; }

        //1:cash,2:chack,3:card_reader
        public int type { get; set; }
        //1:pardakht,2:daryaf
        public int action { get; set; }
        public DateTime created_at { get; set; }
       
        public int peyman_kari_id { get; set; }
        public int peyman_kari_cat_id { get; set; }


        [SqlKata.Ignore]
        public PaymanKariCatModel peyman_kari_cat
        {
            // The setter stores the category's id into peyman_kari_cat_id through the lambda,
            // which keeps the relation and the foreign key in step.
            get => getRelationDefualt<PaymanKariCatModel>("peyman_kari_cat", peyman_kari_cat_id);
            set => setPropertyId("peyman_kari_cat", value, id => peyman_kari_cat_id = id);
        }
        public int bank_account_id { get; set; }

        [SqlKata.Ignore]
        public global::Modules.BankAccount.Model.BankAccountModel bank_account
        {
            get => getRelationDefualt<global::Modules.BankAccount.Model.BankAccountModel>("bank_account", bank_account_id);
            set => setPropertyId("bank_account", value, id => bank_account_id = id);
        }
        [SqlKata.Ignore]
        public string created_format
        {
            get => Core.Carbon.convertToPersionFormat(created_at);
        }
        public int peyman_kari_pepole_id { get; set; }
        [SqlKata.Ignore]
        public PaymanKariPepoleModel pepole
        {
            get => getRelationDefualt<PaymanKariPepoleModel>("pepole", peyman_kari_pepole_id);
            set => setPropertyId("pepole", value, id => peyman_kari_pepole_id = id);
        }
        [SqlKata.Ignore]
        public string type_label
        {
            get
            {
                // Unknown type codes, including 0, map to an empty string.
                return type switch
                {
                    1 => "نقد",
                    2 => "چک",
                    3 => "کارت خوان",
                    _ => ""
                };
            }
        }
        [SqlKata.Ignore]
        public string action_label
        {
            get
            {
                return action switch
                {
                    1 => "پرداخت",
                    2 => "دریافت",
                    _ => ""
                };
            }

        }
        [SqlKata.Ignore]
        public string cat_label
        {
            get
            {
                // Depends on the category relation that is resolved through peyman_kari_cat_id.
                return peyman_kari_cat.name;
            }
        }
        [SqlKata.Ignore]
        public string debtor
        {
            get
            {
                // Shows the amount only for received items (action 2), using N0 grouping with no
                // decimals in the current culture; for example, 200000000 can show as
                // "200,000,000". All other actions show "0".
                return action == 2 ? amount.ToString("N0") : "0";
            }
        }
        [SqlKata.Ignore]
        public string creditor
        {
            get
            {
                // The mirror of debtor: the amount shows only for paid items (action 1).
                return action == 1 ? amount.ToString("N0") : "0";
            }
        }
        public PaymanKariItemModel()
        {
            table = "peyman_kari_items";
        }
        /// <summary>
        /// The row is deleted first and its files afterwards; files() still works because the id
        /// stays in memory.
        /// </summary>
        public bool delete()
        {
            base.delete();
            files().ForEach(item => item.delete());
            return true;
        }
        public IEnumerable<PaymanKariFileModel> files()
        {
            // Files are matched by item_id equal to this item's id.
            return hasMany<PaymanKariFileModel>(id, "item_id");
        }
    }
    
}
