using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.CustomerCommunication.Model
{
    /// <summary>
    /// One stored feature of a customer request; a row exists only while the feature is checked.
    /// </summary>
    public class CustomerCommunictionFeatureModel : BaseModel
    {
        #region property
        public int id { get; set; }

        public int customer_communiction_id { get; set; }

        public int item_id { get; set; }

        public bool is_checked { get; set; }
        #endregion

        public CustomerCommunictionFeatureModel()
        {
            table = "customer_communiction_features";
        }
    }
}
