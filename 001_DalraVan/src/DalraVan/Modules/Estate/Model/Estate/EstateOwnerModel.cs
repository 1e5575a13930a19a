/*
 * Maps a row of estate_owners that holds an owner's contact and national code fields.
 * EstateModel.owner loads one by owner_id and falls back to a new instance when none is found.
 */
using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateOwnerModel : BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string tel { get; set; }
        public string address { get; set; }
        public string national_code { get; set; }


        public EstateOwnerModel()
        {
            table = "estate_owners";
        }

    }
}
