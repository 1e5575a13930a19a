/*
 * Category row for the peyman_kari_cats table. id has SqlKata's Ignore attribute, so it stays out
 * of insert or update data while name goes in.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariCatModel : BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public string name { get; set; }
        public PaymanKariCatModel() : base()
        {
            table = "peyman_kari_cats";
        }

    }
}
