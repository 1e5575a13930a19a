/*
 * Maps one entry of an enum group in estate_enum_items, tied to its group by group_id and carrying
 * is_default and is_delete flags.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateEnumItemModel : BaseModel
    {
        [SqlKata.Ignore]
        public int id { get; set; }

        public int group_id { get; set; }

        public string name { get; set; }

        public bool is_default { get; set; }

        public bool is_delete { get; set; }

        public EstateEnumItemModel()
        {
            table = "estate_enum_items";
        }
    }
}
