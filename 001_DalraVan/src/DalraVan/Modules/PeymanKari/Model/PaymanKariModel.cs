/*
 * Maps a contracting project row in peyman_kari, where status and amount hold a stored balance and
 * not a live one. onUpdateStatus recomputes that balance from the project's items as received
 * minus paid, sets status 0, 1 or 2 by its sign, stores the absolute value and saves. Deleting a
 * project deletes its items, and each item deletes its files.
 */
using DalraVan.Modules.Core.Database;
using FluentMigrator;
using HandyControl.Tools.Extension;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariModel: BaseModel
    {
        [SqlKata.Ignore]
        public int id { get; set; }
        public string name { get; set; }
        public string dic { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public string address { get; set; }
        //0 تسویه
        //1بس
        //2بد
        public int status { get; set; }
        [SqlKata.Ignore]
        public string status_label
        {
            get
            {
                // Status 1 and 2 put the stored absolute amount in front of their label, so the
                // direction is shown only by the label text.
                switch (status)
                {
                    case 0:
                        return "تسویه شده";
                    case 1:
                        return amount.ToString("N0") + " بستانکار";
                    case 2:
                        return amount.ToString("N0") + " بدهکار";
                    default:
                        return "";
                }
            }
        }
        public double amount { get; set; }

        public PaymanKariModel()
        {
            table = "peyman_kari";
        }
        public bool delete()
        {
            base.delete();
            items().ForEach(item => item.delete());
            return true;
        }

        public IEnumerable<PaymanKariItemModel> items()
        {
           return hasMany<PaymanKariItemModel>(id, "peyman_kari_id");
        }

        public void onUpdateStatus()
        {
            // Totals the amounts of paying items (action 1) for this project; the next query
            // totals receiving items (action 2).
            var paid=new PaymanKariItemModel()
                .Query()
                .Where("peyman_kari_id", id)
                .Where("action", 1)
                .Sum<double>("amount");
            var received = new PaymanKariItemModel()
                .Query()
                .Where("peyman_kari_id", id)
                .Where("action", 2)
                .Sum<double>("amount");
            //daryaftani
            amount = received - paid;
            if(amount == 0)
            {
                status = 0;
            }
            else if (amount >= 1)
            {
                status = 1;
            } else
            {
                status = 2;
            }
            // The sign is dropped here, so from now on only status records which way the balance
            // goes.
            amount = Math.Abs(amount);
            // Persists the recomputed status and amount on this project's row.
            save<PaymanKariModel>();
        }
    }
}
