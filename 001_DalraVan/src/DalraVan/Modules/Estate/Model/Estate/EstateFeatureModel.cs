/*
 * Maps a row of estate_features recording whether the enum item item_id is checked for the estate
 * estate_id.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateFeatureModel : BaseModel
    {
        #region property 
        public int id { get; set; }

        public int estate_id { get; set; }

        public int item_id { get; set; }

        public bool is_checked { get; set; }
        #endregion

        public EstateFeatureModel()
        {
            table = "estate_features";
        }
    }
}
