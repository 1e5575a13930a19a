/*
 * Floor row for the peyman_kari_floor table, tied to its project through peyman_kari_id. id is
 * SqlKata-ignored and so stays out of written data.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;
using System.Runtime.CompilerServices;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariFloorModel : BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public int peyman_kari_id { get; set; }
        public string name { get; set; }
        public PaymanKariFloorModel() : base()
        {
            table = "peyman_kari_floor";
        }

    }
}
