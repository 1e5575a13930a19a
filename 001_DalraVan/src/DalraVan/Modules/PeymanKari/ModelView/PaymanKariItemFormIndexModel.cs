/*
 * Extends the item model with a pepole_name value that SqlKata.Ignore keeps out of written values.
 */
using DalraVan.Modules.PeymanKari.Model;

namespace DalraVan.Modules.PeymanKari.ModelView
{
    public class PaymanKariItemFormIndexModel: PaymanKariItemModel
    {
        [SqlKata.Ignore]
        public string pepole_name { get; set; }
    }
}
