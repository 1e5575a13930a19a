/*
 * Maps the bank_accounts table through BaseModel. cash_format renders cash with "N0", so 1234567.8
 * becomes 1,234,568, using the current culture's group separator.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;

namespace Modules.BankAccount.Model
{
    public class BankAccountModel : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public double cash { get; set; }

        public string cash_format => cash.ToString("N0");


        public BankAccountModel() : base()
        {

            this.table = "bank_accounts";

        }
    }
}
