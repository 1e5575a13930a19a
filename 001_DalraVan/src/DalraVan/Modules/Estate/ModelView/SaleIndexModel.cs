/*
 * Extends SaleModel with an estate type name and a user's full name for list rows.
 */
using DalraVan.Modules.Estate.Model.Sale;

namespace DalraVan.Modules.Estate.ModelView
{
    public class SaleIndexModel : Model.Sale.SaleModel
    {
        public string estate_type_estate_name { get; set; }
        public string by_user_full_name { get; set; }

        public SaleIndexModel()
        {
        }
    }
}
