using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.CustomerCommunication.Model.Traits
{
    /// <summary>
    /// Wraps one enum item as a checkbox row for a customer request; feature is the stored record
    /// for that item, or null when none exists yet.
    /// </summary>
    public class CheckBoxFeatures
    {
        public EstateEnumItemModel item;
        public CustomerCommunictionFeatureModel feature;

        public bool value { get; set; }

        public string label { get { return item.name; } }

        public CheckBoxFeatures(EstateEnumItemModel item, CustomerCommunictionFeatureModel feature = null)
        {
            this.item = item;
            this.feature = feature;
            // With no stored record the box starts unchecked.
            if (feature == null)
            {
                this.value = false;
            }
            else
            {
                this.value = feature.is_checked;
            }
        }

        /// <summary>
        /// Unchecking deletes the stored record, so only checked features keep a row; checking
        /// updates an existing row or inserts one for this request and item.
        /// </summary>
        public void save(CustomerCommunicationModel request)
        {
            if (value == false)
            {
                if (feature != null)
                {
                    feature.delete();
                }
            }
            else
            {
                if (feature != null)
                {
                    feature.update(new
                    {
                        is_checked = value
                    });
                }
                else
                {
                    new CustomerCommunictionFeatureModel()
                    {
                    }.Insert(new
                    {
                        customer_communiction_id = request.id,
                        item_id = item.id,
                        is_checked = value
                    });
                }
            }
        }
    }
}
