/*
 * Maps rows of the checks table and adds read-only display properties: a formatted amount, labels
 * for the type and status codes, a formatted due date, and a day count with its label. bank_title
 * reaches the banks table through bank(), which looks up bank_id with belongsTo each time it is
 * read.
 */
using Modules.Bank.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using System;

namespace Modules.Check.Model
{
    public class CheckModel : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string sender { get; set; }
        public string reciver { get; set; }
        public int bank_id { get; set; }
        public string type { get; set; }
        public double amount { get; set; }
        public string code { get; set; }
        public string status { get; set; }
        public DateTime end_date { get; set; }
        public string bank_account { get; set; }
        public string description { get; set; }


        public string bank_title => bank().title;
        public string amount_format => amount.ToString("N0");
        /// <summary>
        /// Any code other than "0" or "1" yields an empty string; status_title does the same for
        /// codes outside "0" to "2".
        /// </summary>
        public string type_title
        {
            get
            {
                return type switch
                {
                    "0" => "شخصی",
                    "1" => "مشتری",
                    _ => "",
                };
            }
        }
        public string status_title
        {
            get
            {
                return status switch
                {
                    "0" => "پاس نشده",
                    "1" => "پاس شده",
                    "2" => "برگشتی",
                    _ => "",
                };

            }
        }

        public string end_date_format => Carbon.convertToPersionFormat(end_date, "yyyy-MM-dd");
        /// <summary>
        /// Counts days between today and the due date. Both sides are truncated to dates, so the
        /// time of day does not shift the result.
        /// </summary>
        public int end_date_days => Carbon.diffDays(Carbon.Now().Date, end_date.Date);
        public string end_date_days_label
        {
            get
            {
                // The value is read once so all three branches test the same number. 0 gives the
                // today label, 3 gives "+3" plus the remaining suffix, and -5 prints "-5" because
                // ToString keeps the sign.
                int days = end_date_days;

                if (days == 0)
                    return "امروز";
                else if (days > 0)
                    return "+" + days.ToString() + " باقی مانده";
                else
                    return days.ToString() + " گذشته";
            }
        }

        public CheckModel() : base()
        {

            this.table = "checks";
            
        }

        public BankModel bank() => this.belongsTo<BankModel>(this.bank_id);
    }
}
