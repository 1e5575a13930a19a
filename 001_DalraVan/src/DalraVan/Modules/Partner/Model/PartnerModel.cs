/*
 * Maps a row of the partners table: an id that SqlKata ignores when building insert and update
 * data, the owning user_id, and the title.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Partner.Model
{
    public class PartnerModel:BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public int user_id { get; set; }
        public string title { get; set; }

        public PartnerModel()
        {
            this.table = "partners";
        }

    }
}
