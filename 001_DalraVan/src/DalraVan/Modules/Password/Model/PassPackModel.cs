/*
 * Row model for the pass_pack table: each entry stores a name, a password, a description and the
 * owning user_id. The id and the masked value carry SqlKata's IgnoreAttribute, so they are left
 * out of inserts and updates.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Password.Model
{
    public class PassPackModel : BaseModel
    {
        public PassPackModel()
        {
            table = "pass_pack";
        }

        [IgnoreAttribute]
        public int id { get; set; }

        public string name { get; set; }

        public string password { get; set; }

        public string description { get; set; }

        public int user_id { get; set; }

        [IgnoreAttribute]
        public string coverdPassword
        {
            get
            {
                // This fixed mask is the same for every row and does not reveal the password's
                // length.
                return "*****";
            }
        }
    }
}
