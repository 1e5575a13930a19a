/*
 * Holds nullable minimum and maximum pairs for three price values, stored as a nested object
 * inside the saved search settings.
 */
namespace DalraVan.Modules.EstateSubscription.Model
{
    public class DivarPriceFilterModel
    {
        public long? ghimet_kel_min { get; set; }
        public long? ghimet_kel_max { get; set; }
        public long? vadie_min { get; set; }
        public long? vadie_max { get; set; }
        public long? monthly_rent_min { get; set; }
        public long? monthly_rent_max { get; set; }
    }
}
