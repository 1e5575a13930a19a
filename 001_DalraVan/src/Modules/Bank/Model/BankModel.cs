/*
 * Maps rows of the banks table through BaseModel; the constructor sets table before any query is
 * built. All loads every bank row into BankModel objects with one unfiltered query.
 */
using DalraVan.Modules.Core.Database;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Modules.Bank.Model
{
    public class BankModel : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string title { get; set; }


        public BankModel() : base()
        {

            this.table = "banks";

        }

        public static IEnumerable<BankModel> All()
        {
            return new BankModel().Query().Get<BankModel>();
        }
    }

}
