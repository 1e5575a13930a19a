/*
 * Maps a row of the users table to a BaseModel with id, user_id, name, family and mobile fields.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;

namespace DalraVan.Model
{
    public class User : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }
        public string family { get; set; }
        public string mobile { get; set; }
        public User()
        {
            table = "users";
        }
    }
}
