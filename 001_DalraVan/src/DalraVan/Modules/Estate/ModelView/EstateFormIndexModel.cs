/*
 * Extends EstateModel into a list-row view model. It adds a selection flag that notifies bindings,
 * flat display columns set from outside, and text derived from the inherited fields. The empty
 * constructor chains to EstateModel, which sets the table name.
 */
using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.Estate.ModelView
{
    public class EstateFormIndexModel : Estate.Model.Estate.EstateModel
    {

        /// <summary>
        /// The setter raises RaisePropertyChanged for "isSelected" so bound views update; writing
        /// _isSelected directly changes the value without notifying.
        /// </summary>
        public bool isSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged("isSelected");
            }
        }
        public bool _isSelected { get; set; } = false;

        #region Optional Properties
        public string owner_name { get; set; }
        public string owner_mobile { get; set; }
        public string owner_tel { get; set; }
        public string zone_name { get; set; }
        public string zone_custom_name { get; set; }
        /// <summary>
        /// Prefers the custom zone name when it has non-whitespace text; otherwise it returns
        /// zone_name, which may itself be null.
        /// </summary>
        public string zone_label => string.IsNullOrWhiteSpace(zone_custom_name) ? zone_name : zone_custom_name;
        public string estate_type_estate_name { get; set; }
        public string by_user_full_name { get; set; }
        public string cat_name { get; set; }
        public string estate_city_name { get; set; }
        public string estate_direction_name { get; set; }
        public string estate_condition_building_name { get; set; }
        public string sale_type_document_name { get; set; }
        public string estate_has_parking_text => estate_has_parking == true ? "دارد" : "ندارد";
        public string estate_has_elevator_text => estate_has_elevator == true ? "دارد" : "ندارد";
        public string estate_has_store_text => estate_has_store == true ? "دارد" : "ندارد";

        public string estate_floor_name { get; set; }
        public string estate_floor_text
        {
            get
            {
                // Same fallback as EstateModel.estate_floor_label, but it reads the flat
                // estate_floor_name column instead of resolving the enum relation.
                if (!string.IsNullOrWhiteSpace(estate_floor_name))
                    return estate_floor_name;
                return estate_floor == 0 ? "" : estate_floor.ToString();
            }
        }

        #endregion

        public string cat_color { get; set; } = "#DCF1F8";

        /// <summary>
        /// Exact, case-sensitive matches on estate_direction_type, using the same codes as
        /// direction_type_label.
        /// </summary>
        public bool is_direction_type_sele => estate_direction_type == "sale";
        public bool is_mortgage_rent => estate_direction_type == "mortgage_rent";
        public bool is_presale => estate_direction_type == "presale";



        public EstateFormIndexModel() : base()
        {
        }


    }
}
