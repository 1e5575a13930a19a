/*
 * Maps one customer request row: the contact, the request kind, budget and rent ranges, the wanted
 * estate measures and amenity flags, the Divar crawl switch and counters, and *_id columns that
 * point at enum items and zones. Each navigation property reads through getRelationItem or
 * getRelation using its id. Each setter writes back through setPropertyId, whose callback stores
 * the new id in the matching *_id property. features and share load child rows keyed by this id,
 * and delete removes the row before those children and the row's reminders.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Zone.Model;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.CustomerCommunication.Model
{
    /// <summary>
    /// Row model for the "customer_communications" table, a customer's request for an estate;
    /// navigation properties marked with SqlKata's Ignore attribute are computed from their *_id
    /// columns and are not written as columns.
    /// </summary>
    public class CustomerCommunicationModel : BaseModel
    {
        /// <summary>
        /// Marked Ignore like the navigation properties, so id is not sent as a column value on
        /// write; it is still the key that features, share and delete rely on.
        /// </summary>
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        /// <summary>
        /// The owning user; the request grid shows this key under its own column.
        /// </summary>
        public int user_id { get; set; }
        public string name { get; set; }
        public string tel { get; set; }
        /// <summary>
        /// Holds "sale", "mortgage_rent" or "presale", the values of estate_direction_type.
        /// </summary>
        public string request_type { get; set; }
        public string request_type2 { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? date_end { get; set; }
        public bool? status { get; set; }
        /// <summary>
        /// Lower and upper ends of the purchase budget range.
        /// </summary>
        public double minimum_budget { get; set; }
        public double maximum_budget { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Lower and upper ends of the monthly rent range, used alongside the budget fields for
        /// mortgage and rent requests.
        /// </summary>
        public double mortgagerent_rent_amount_min { get; set; }
        public double mortgagerent_rent_amount_max { get; set; }
        public double estate_estate_area { get; set; }
        public double estate_foundation { get; set; }
        public int estate_all_floors { get; set; }
        public int estate_number_unit_per_floor { get; set; }
        public int estate_number_sleeps { get; set; }
        public int estate_floor { get; set; }
        public double estate_age { get; set; }
        public double estate_total_units { get; set; }
        public double estate_total_assignment { get; set; }
        public double estate_commercial_area { get; set; }
        public double estate_ceiling_height { get; set; }
        public double estate_store_value { get; set; }
        public double estate_parking_value { get; set; }
        public double estate_patio_value { get; set; }
        public double estate_meterage_estate { get; set; }
        public double estate_meterage_width_estate { get; set; }
        public bool estate_has_store { get; set; } = false;
        public bool estate_has_parking { get; set; } = false;
        public bool estate_has_patio { get; set; } = false;
        public bool estate_is_deadendroad { get; set; } = false;
        public bool estate_has_elevator { get; set; } = false;
        public bool estate_is_independent { get; set; } = false;
        public bool estate_has_balcony { get; set; } = false;
        public bool estate_has_yard { get; set; } = false;
        public bool estate_has_independent_entrance { get; set; } = false;
        /// <summary>
        /// While on, the Divar crawl collects listings for this request until divar_count passes
        /// divar_limit.
        /// </summary>
        public bool divar_status { get; set; } = false;
        /// <summary>
        /// A new request starts with a limit of 100 listings and none collected.
        /// </summary>
        public int divar_limit { get; set; } = 100;
        /// <summary>
        /// TopFrameDashboard sums this over every request whose divar_status is true to show the
        /// crawl counter.
        /// </summary>
        public int divar_count { get; set; } = 0;
        /// <summary>
        /// Stored only as a raw id; unlike the estate_* ids below, it has no navigation property.
        /// </summary>
        public int? sale_density_id { get; set; }

        public int? estate_condition_building_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_condition_building
        {
            // getRelationItem returns an empty EstateEnumItemModel when the id is null, so
            // bindings that read this property get an object rather than null.
            get => getRelationItem(nameof(estate_condition_building), estate_condition_building_id);
            // setPropertyId hands the id taken from the given item to the callback, which stores
            // it in estate_condition_building_id; all the enum-item properties below follow this
            // same pattern.
            set => setPropertyId(nameof(estate_condition_building), value, id => estate_condition_building_id = id);
        }

        public int? estate_type_estate_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_type_estate
        {
            get => getRelationItem(nameof(estate_type_estate), estate_type_estate_id);
            set => setPropertyId(nameof(estate_type_estate), value, id => estate_type_estate_id = id);
        }

        public int? estate_direction_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_direction
        {
            get => getRelationItem(nameof(estate_direction), estate_direction_id);
            set => setPropertyId(nameof(estate_direction), value, id => estate_direction_id = id);
        }

        public int? estate_view_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_view
        {
            get => getRelationItem(nameof(estate_view), estate_view_id);
            set => setPropertyId(nameof(estate_view), value, id => estate_view_id = id);
        }

        public int? estate_floor_covering_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_floor_covering
        {
            get => getRelationItem(nameof(estate_floor_covering), estate_floor_covering_id);
            set => setPropertyId(nameof(estate_floor_covering), value, id => estate_floor_covering_id = id);
        }

        public int? estate_kitchen_service_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_kitchen_service
        {
            get => getRelationItem(nameof(estate_kitchen_service), estate_kitchen_service_id);
            set => setPropertyId(nameof(estate_kitchen_service), value, id => estate_kitchen_service_id = id);
        }

        public int? estate_water_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_water
        {
            get => getRelationItem(nameof(estate_water), estate_water_id);
            set => setPropertyId(nameof(estate_water), value, id => estate_water_id = id);
        }

        public int? estate_power_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_power
        {
            get => getRelationItem(nameof(estate_power), estate_power_id);
            set => setPropertyId(nameof(estate_power), value, id => estate_power_id = id);
        }

        public int? estate_gas_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_gas
        {
            get => getRelationItem(nameof(estate_gas), estate_gas_id);
            set => setPropertyId(nameof(estate_gas), value, id => estate_gas_id = id);
        }

        public int? estate_wall_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_wall
        {
            get => getRelationItem(nameof(estate_wall), estate_wall_id);
            set => setPropertyId(nameof(estate_wall), value, id => estate_wall_id = id);
        }

        public int? estate_total_area_type_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_total_area_type
        {
            get => getRelationItem(nameof(estate_total_area_type), estate_total_area_type_id);
            set => setPropertyId(nameof(estate_total_area_type), value, id => estate_total_area_type_id = id);
        }

        public int? estate_tel_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_tel
        {
            get => getRelationItem(nameof(estate_tel), estate_tel_id);
            set => setPropertyId(nameof(estate_tel), value, id => estate_tel_id = id);
        }

        public int? estate_state_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public ZoneModel estate_state
        {
            // The zone relations call getRelation directly rather than getRelationItem, so a null
            // id does not get the empty-object fallback; what comes back then depends on
            // getRelation.
            get => getRelation<ZoneModel>(nameof(estate_state), estate_state_id);
            set => setPropertyId(nameof(estate_state), value, id => estate_state_id = id);
        }
        public int? estate_city_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public ZoneModel estate_city
        {
            get => getRelation<ZoneModel>(nameof(estate_city), estate_city_id);
            set => setPropertyId(nameof(estate_city), value, id => estate_city_id = id);
        }
        /// <summary>
        /// Stored only as a raw id; unlike state and city, it has no ZoneModel property.
        /// </summary>
        public int? estate_zone_id { get; set; }

        /// <summary>
        /// Filled only by list queries that join the users table under this alias.
        /// </summary>
        [SqlKata.IgnoreAttribute]
        public string by_user_full_name { get; set; }

        public CustomerCommunicationModel()
        {
            // Sets the table name that the base model's queries and writes use for this row.
            table = "customer_communications";
        }

        public IEnumerable<CustomerCommunictionFeatureModel> features()
        {
            // Child rows whose customer_communiction_id equals this id; the column name is kept
            // with the table's own spelling.
            return hasMany<CustomerCommunictionFeatureModel>(id, "customer_communiction_id");
        }

        /// <summary>
        /// Share rows for this request, one per user given access, matched on the same column as
        /// features.
        /// </summary>
        public IEnumerable<CustomerCommunicationShareModel> share()
        {
            return hasMany<CustomerCommunicationShareModel>(id, "customer_communiction_id");
        }

        /// <summary>
        /// Shared by every enum-item relation so that a null id never reaches getRelation.
        /// </summary>
        protected EstateEnumItemModel getRelationItem(string name, int? _id = null)
        {
            if (!_id.HasValue)
                return new EstateEnumItemModel();
            return getRelation<EstateEnumItemModel>(name, _id);
        }

        /// <summary>
        /// Removes the request row, then its features, shares and reminder. Always returns true.
        /// </summary>
        public bool delete()
        {
            // The row goes first; id stays set on the object, so the child queries that follow
            // still find their rows.
            base.delete();

            // Each child is deleted through its own model, one query per row.
            features().ForEach(item => item.delete());
            share().ForEach(item => item.delete());
            // Reminders are removed by reference to this model instead of by a foreign key column
            // here.
            new ReminderModel().removeByModel(this);

            return true;
        }
    }
}
