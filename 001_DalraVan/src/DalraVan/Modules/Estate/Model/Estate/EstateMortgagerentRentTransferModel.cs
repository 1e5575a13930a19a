/*
 * Maps a row of estate_mortgagerent_rent_transfer that links an estate, by estate_id, to item_id.
 * EstateModel lists these rows and deletes them with the estate.
 */
using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateMortgagerentRentTransferModel : BaseModel
    {

        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public int estate_id { get; set; }
        public int item_id { get; set; }
        public EstateMortgagerentRentTransferModel()
        {
            table = "estate_mortgagerent_rent_transfer";
        }

    }
}
