using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.Estate.Model.Traits
{
    /// <summary>
    /// Wraps one enum item as a checkbox row for an estate; feature is the stored record for that
    /// item, or null when none exists yet.
    /// </summary>
    public class CheckBoxFeatures
    {
        public EstateEnumItemModel item;
        public EstateFeatureModel feature;

        public bool value { get; set; }

        public string label { get { return item.name; } }

        public CheckBoxFeatures(EstateEnumItemModel item, EstateFeatureModel feature = null)
        {
            this.item = item;
            this.feature = feature;
            // With no stored record the box starts unchecked.
            if(feature == null)
            {
                this.value = false;
            }
            else
            {
                this.value = feature.is_checked;
            }
        }

        /// <summary>
        /// Unchecking deletes the stored record rather than saving is_checked false, so only
        /// checked features keep a row; checking updates an existing row or inserts one for this
        /// estate and item.
        /// </summary>
        public void save(EstateModel estate)
        {
            if (value == false)
            {
                // در صورتی که امکانات انتخاب نشده است
                // چک می کنیم که آیا قبلا رکود دیتابیس هست 
                if(feature != null)
                {
                    // رکورد امکانات را حذف می کنیم
                    feature.delete();
                }
            }
            else
            {
                //در صورتی که امکانات انتخاب شده باشد
                // چک می کنیم که آیا قبلا رکورد دیتابیس هست
                if (feature != null)
                {
                    //رکورد دیتابیس را آپدیت می کنیم
                    feature.update(new
                    {
                        is_checked = value
                    });
                }
                else
                {
                    // ایجاد رکورد جدید
                    new EstateFeatureModel()
                    {
                    }.Insert(new
                    {
                        estate_id = estate.id,
                        item_id = item.id,
                        is_checked = value
                    });
                }
            }
        }
    }
}
