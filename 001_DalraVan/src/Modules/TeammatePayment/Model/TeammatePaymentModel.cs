/*
 * Maps one row of teammate_payments to an object. It adds display properties for the amount, the
 * date, the teammate's name and the account title. teammate() and account() resolve the stored ids
 * through belongsTo, and each name or title property calls them again on every read.
 */
using System;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using FluentMigrator.Infrastructure;
using Modules.BankAccount.Model;
using Modules.Teammate.Model;

namespace Modules.TeammatePayment.Model
{
    public class TeammatePaymentModel : BaseModel
    {
        public int id { set; get; }
        public int user_id { set; get; }
        public int teammate_id { set; get; }
        public int account_id { set; get; }
        public double amount { set; get; }
        public DateTime payment_date { set; get; }
        public string description { set; get; }

        /// <summary>
        /// N0 shows the amount rounded to whole units with group separators, e.g. 18000000 becomes
        /// "18,000,000".
        /// </summary>
        public string amount_format { get { return amount.ToString("N0"); } }
        public string teammate_name { get { return teammate()?.full_name; } }
        /// <summary>
        /// ?. gives null when account() returns null, rather than throwing.
        /// </summary>
        public string account_title { get { return account()?.title; } }
        /// <summary>
        /// Formats the date in the Persian calendar, time included.
        /// </summary>
        public string payment_date_format { get { return Carbon.convertToPersionFormat(payment_date, "yyyy-MM-dd HH:mm:ss"); } }

        public TeammatePaymentModel()
        {
            table = "teammate_payments";
        }

        public TeammateModel teammate()
        {
            return belongsTo<TeammateModel>(teammate_id, modelKey: "id");
        }

        public BankAccountModel account()
        {
            return belongsTo<BankAccountModel>(account_id, modelKey: "id");
        }
    }
}
