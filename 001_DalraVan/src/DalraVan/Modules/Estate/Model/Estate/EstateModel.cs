/*
 * Represents one listing row of the estates table for the BaseModel data layer. Its scalar columns
 * are grouped by prefix (sale_, estate_, mortgagerent_, presale_). Every nullable *_id column, and
 * owner_id, has a relation property beside it that SqlKata's Ignore attribute keeps out of written
 * columns. Each such getter resolves the id through getRelation or getRelationItem, and each
 * setter calls setPropertyId with a callback that assigns its argument to the id column. Read-only
 * properties turn amounts, dates and the direction code into display strings. Child rows in other
 * tables are reached by estate_id through hasMany, and delete removes this row before four of
 * those child sets.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Zone.Model;
using HandyControl.Tools.Extension;
using SqlKata;
using QRCoder;
using System.Collections.Generic;
using System;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateModel : BaseModel
    {
        /// <summary>
        /// Cache for features(): once the first call fills it, every later call returns this same
        /// sequence without asking hasMany again, whatever limit it passes.
        /// </summary>
        protected IEnumerable<EstateFeatureModel> _features;

        /// <summary>
        /// SqlKata leaves properties marked with its Ignore attribute out of the columns it builds
        /// from an object, so id is never written through that path; every relation and display
        /// property below is skipped the same way.
        /// </summary>
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public int user_id { get; set; }
        public DateTime created_at { get; set; }
        /// <summary>
        /// Optional listing code; code_id shows it in place of the numeric id when it is set.
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// Holds one of the codes direction_type_label recognises: "sale", "mortgage_rent",
        /// "presale" or "compensation". Any other value is shown as "-".
        /// </summary>
        public string estate_direction_type { get; set; }
        public string estate_loction { get; set; }
        public double sale_selling_price { get; set; }
        public double sale_loan_amount { get; set; }
        public double sale_margin { get; set; }
        public double sale_amount_installment { get; set; }
        public double sale_price_per_meter_based_on_amount { get; set; }
        public double sale_dong_sand { get; set; }
        public double estate_estate_area { get; set; }
        public double estate_all_floors { get; set; }
        public double estate_number_unit_per_floor { get; set; }
        public double estate_number_sleeps { get; set; }
        public double estate_floor { get; set; }
        public double estate_foundation { get; set; }
        public double estate_age { get; set; }
        public double estate_commercial_area { get; set; }
        public double estate_ceiling_height { get; set; }
        public double estate_total_units { get; set; }
        public double estate_total_assignment { get; set; }
        /// <summary>
        /// The has_/is_ flags start false, so a new listing has none of these features. The paired
        /// *_value doubles are separate columns, and this class does not tie them to the flags.
        /// </summary>
        public bool estate_has_store { get; set; } = false;
        public double estate_store_value { get; set; }
        public bool estate_has_parking { get; set; } = false;
        public double estate_parking_value { get; set; }
        public bool estate_has_patio { get; set; } = false;
        public double estate_patio_value { get; set; }
        public bool estate_is_deadendroad { get; set; } = false;
        public bool estate_has_elevator { get; set; } = false;
        public bool estate_is_independent { get; set; } = false;
        public bool estate_has_balcony { get; set; } = false;
        public bool estate_has_yard { get; set; } = false;
        public bool estate_has_independent_entrance { get; set; } = false;
        public double estate_meterage_estate { get; set; }
        public double estate_meterage_width_estate { get; set; }
        public string estate_suitable_for { get; set; }
        public string estate_additional_details { get; set; }
        public string estate_custom_notes { get; set; }
        public double mortgagerent_mortgage_amount { get; set; }
        public double mortgagerent_rent_amount { get; set; }
        public bool mortgagerent_owner_resides { get; set; }

        public string exchange_with { get; set; }
        public double presale_presale_amount { get; set; }
        public double presale_prepaid_amount { get; set; }
        /// <summary>
        /// Nullable, so an unset delivery date can be told apart from a real one;
        /// presale_delivery_date_format returns an empty string for null.
        /// </summary>
        public DateTime? presale_delivery_date { get; set; }
        public bool is_archived { get; set; } = false;
        /// <summary>
        /// The owner getter treats zero as "no owner" and skips the lookup.
        /// </summary>
        public int owner_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateOwnerModel owner
        {
            // Never returns null: both a zero owner_id and a null lookup result yield a new,
            // unsaved EstateOwnerModel, so callers can read owner fields directly.
            get
            {
                if (owner_id == 0)
                {
                    return new EstateOwnerModel();
                }

                var item = (EstateOwnerModel)getRelation<EstateOwnerModel>(nameof(owner), owner_id);
                if (item == null || owner_id == 0)
                {
                    return new EstateOwnerModel();
                }
                return item;
            }
            // The trailing true appears only here; the enum-item, zone and category setters omit
            // that argument.
            set => setPropertyId(nameof(owner), value, id => owner_id = id, true);
        }

        /// <summary>
        /// The pattern below repeats for each nullable id. The int? column is what gets stored. The
        /// ignored property next to it reads through getRelationItem and writes through
        /// setPropertyId with a callback that assigns the column.
        /// </summary>
        public int? estate_wall_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_wall
        {
            // Because it goes through getRelationItem, a null estate_wall_id gives a fresh
            // EstateEnumItemModel instead of null.
            get => getRelationItem(nameof(estate_wall), estate_wall_id);
            set => setPropertyId(nameof(estate_wall), value, id => estate_wall_id = id);
        }

        public int? estate_tel_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_tel
        {
            get => getRelationItem(nameof(estate_tel), estate_tel_id);
            set => setPropertyId(nameof(estate_tel), value, id => estate_tel_id = id);
        }

        public int? estate_gas_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_gas
        {
            get => getRelationItem(nameof(estate_gas), estate_gas_id);
            set => setPropertyId(nameof(estate_gas), value, id => estate_gas_id = id);
        }

        public int? estate_power_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_power
        {
            get => getRelationItem(nameof(estate_power), estate_power_id);
            set => setPropertyId(nameof(estate_power), value, id => estate_power_id = id);
        }

        public int? estate_water_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_water
        {
            get => getRelationItem(nameof(estate_water), estate_water_id);
            set => setPropertyId(nameof(estate_water), value, id => estate_water_id = id);
        }

        public int? estate_kitchen_service_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_kitchen_service
        {
            get => getRelationItem(nameof(estate_kitchen_service), estate_kitchen_service_id);
            set => setPropertyId(nameof(estate_kitchen_service), value, id => estate_kitchen_service_id = id);
        }

        public int? estate_floor_covering_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_floor_covering
        {
            get => getRelationItem(nameof(estate_floor_covering), estate_floor_covering_id);
            set => setPropertyId(nameof(estate_floor_covering), value, id => estate_floor_covering_id = id);
        }

        public int? estate_view_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_view
        {
            get => getRelationItem(nameof(estate_view), estate_view_id);
            set => setPropertyId(nameof(estate_view), value, id => estate_view_id = id);
        }

        public int? estate_direction_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_direction
        {
            get => getRelationItem(nameof(estate_direction), estate_direction_id);
            set => setPropertyId(nameof(estate_direction), value, id => estate_direction_id = id);
        }

        /// <summary>
        /// The id behind estate_floor_item. It is separate from the numeric estate_floor column,
        /// and estate_floor_label combines the two.
        /// </summary>
        public int? estate_floor_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_floor_item
        {
            get => getRelationItem(nameof(estate_floor_item), estate_floor_id);
            set => setPropertyId(nameof(estate_floor_item), value, id => estate_floor_id = id);
        }

        [SqlKata.IgnoreAttribute]
        public string estate_floor_label
        {
            get
            {
                // When estate_floor_id is null this is a fresh instance, not null, so the name
                // check alone decides whether the enum label is used.
                var item = estate_floor_item;
                if (item != null && !string.IsNullOrWhiteSpace(item.name))
                {
                    return item.name;
                }
                // Falls back to the plain number and shows 0 as empty. With no enum name,
                // estate_floor 3 gives "3" and estate_floor 0 gives "".
                return estate_floor == 0 ? "" : estate_floor.ToString();
            }
        }

        public int? estate_condition_building_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_condition_building
        {
            get => getRelationItem(nameof(estate_condition_building), estate_condition_building_id);
            set => setPropertyId(nameof(estate_condition_building), value, id => estate_condition_building_id = id);
        }

        public int? sale_price_per_meter_based_on_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel sale_price_per_meter_based_on
        {
            get => getRelationItem(nameof(sale_price_per_meter_based_on), sale_price_per_meter_based_on_id);
            set => setPropertyId(nameof(sale_price_per_meter_based_on), value, id => sale_price_per_meter_based_on_id = id);
        }

        public int? sale_type_document_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel sale_type_document
        {
            get => getRelationItem(nameof(sale_type_document), sale_type_document_id);
            set => setPropertyId(nameof(sale_type_document), value, id => sale_type_document_id = id);
        }

        public int? estate_type_estate_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_type_estate
        {
            get => getRelationItem(nameof(estate_type_estate), estate_type_estate_id);
            set => setPropertyId(nameof(estate_type_estate), value, id => estate_type_estate_id = id);
        }

        public int? estate_total_area_type_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_total_area_type
        {
            get => getRelationItem(nameof(estate_total_area_type), estate_total_area_type_id);
            set => setPropertyId(nameof(estate_total_area_type), value, id => estate_total_area_type_id = id);
        }

        public int? estate_key_location_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel estate_key_location
        {
            get => getRelationItem(nameof(estate_key_location), estate_key_location_id);
            set => setPropertyId(nameof(estate_key_location), value, id => estate_key_location_id = id);
        }

        public int? sale_density_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateEnumItemModel sale_density
        {
            get => getRelationItem(nameof(sale_density), sale_density_id);
            set => setPropertyId(nameof(sale_density), value, id => sale_density_id = id);
        }
        public int? estate_state_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public ZoneModel estate_state
        {
            // Unlike the enum items, the zone relations call getRelation directly. A null id
            // therefore reaches getRelation with no fallback instance, and the getter returns
            // whatever getRelation gives for it.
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
        public int? estate_zone_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public ZoneModel estate_zone
        {
            get => getRelation<ZoneModel>(nameof(estate_zone), estate_zone_id);
            set => setPropertyId(nameof(estate_zone), value, id => estate_zone_id = id);
        }

        public int? cat_id { get; set; }
        [SqlKata.IgnoreAttribute]
        public EstateCatModel cat
        {
            // The category also goes straight to getRelation, so there is no fallback instance for
            // a null cat_id.
            get => getRelation<EstateCatModel>(nameof(cat), cat_id);
            set => setPropertyId(nameof(cat), value, id => cat_id = id);
        }

        [SqlKata.IgnoreAttribute]
        public string code_id
        {
            // Falls back to the numeric id only when code is null or empty: code "" with id 42
            // gives "42". A code made only of whitespace is returned as it is.
            get => string.IsNullOrEmpty(code) ? id.ToString() : code;
        }

        [SqlKata.IgnoreAttribute]
        public string presale_presale_amount_format
        {
            // "N0" formats with group separators and no decimals, rounding any fraction, in the
            // current culture; 1234567.8 becomes "1,234,568" under an English culture. The four
            // *_format properties below use the same format.
            get => presale_presale_amount.ToString("N0");
        }

        [SqlKata.IgnoreAttribute]
        public string presale_prepaid_amount_format
        {
            get => presale_prepaid_amount.ToString("N0");
        }

        [SqlKata.IgnoreAttribute]
        public string mortgagerent_mortgage_amount_format
        {
            get => mortgagerent_mortgage_amount.ToString("N0");
        }

        [SqlKata.IgnoreAttribute]
        public string sale_selling_price_format
        {
            get => sale_selling_price.ToString("N0");
        }

        [SqlKata.IgnoreAttribute]
        public string mortgagerent_rent_amount_format
        {
            get => mortgagerent_rent_amount.ToString("N0");
        }

        [SqlKata.IgnoreAttribute]
        public string createdAtPersionStr
        {
            get
            {
                // A DateTime that was never set equals DateTime.MinValue, whose year is 1. This
                // check therefore returns an empty string for an unset created_at instead of
                // formatting year 1.
                if (created_at.Year <= 1)
                    return "";

                // The conversion goes through Core.Carbon: Parse first, then
                // convertToPersionOnlyDate with a yyyy-MM-dd pattern. presale_delivery_date_format
                // repeats the same two steps.
                var raw = Core.Carbon.Parse(created_at);
                return Core.Carbon.convertToPersionOnlyDate(raw, "yyyy-MM-dd");
            }
        }

        [SqlKata.IgnoreAttribute]
        public string presale_delivery_date_format
        {
            get
            {
                // Only null is screened here. Unlike createdAtPersionStr, a present value equal to
                // DateTime.MinValue is still handed to Carbon.
                if (presale_delivery_date == null)
                    return "";

                var raw1 = Core.Carbon.Parse(presale_delivery_date.Value);
                return Core.Carbon.convertToPersionOnlyDate(raw1, "yyyy-MM-dd");
            }
        }

        [SqlKata.IgnoreAttribute]
        public string direction_type_label
        {
            get
            {
                // Plain string ==, so matching is ordinal and case-sensitive. Null or an unknown
                // code falls through to "-".
                if (estate_direction_type == "sale")
                    return "فروش";
                else if (estate_direction_type == "mortgage_rent")
                    return "رهن و اجاره";
                else if (estate_direction_type == "presale")
                    return "پیش فروش";
                else if (estate_direction_type == "compensation")
                    return "معاوضه";
                else
                    return "-";
            }
        }


        public EstateModel()
        {
            // Sets the inherited table member to "estates"; each child model sets its own table
            // name the same way.
            table = "estates";
        }

        /// <summary>
        /// Child sets are found by matching this row's id against the estate_id column of the child
        /// table through hasMany.
        /// </summary>
        public IEnumerable<EstateShareModel> share()
        {
            return hasMany<EstateShareModel>(id, "estate_id");
        }
        public IEnumerable<EstateFloorModel> floors()
        {
            return hasMany<EstateFloorModel>(id, "estate_id");
        }
        public IEnumerable<EstateFileModel> files()
        {
            return hasMany<EstateFileModel>(id, "estate_id");
        }

        /// <summary>
        /// limit is passed through to hasMany; delete() calls this with no argument and so gets the
        /// 99999 default.
        /// </summary>
        public IEnumerable<EstateMortgagerentRentTransferModel> mortgagerentRentTransferModel(int limit = 99999)
        {
            return hasMany<EstateMortgagerentRentTransferModel>(id, "estate_id", limit);
        }

        /// <summary>
        /// Memoized through _features: the first call's result, including the limit it used, is
        /// kept and returned by every later call on this instance.
        /// </summary>
        public IEnumerable<EstateFeatureModel> features(int limit = 99999)
        {
            if (_features != null) return _features;
            return _features = hasMany<EstateFeatureModel>(id, "estate_id", limit);
        }

        protected EstateEnumItemModel getRelationItem(string name, int? _id = null)
        {
            // A null id never reaches getRelation; the caller gets a new EstateEnumItemModel
            // instead.
            if (!_id.HasValue)
                return new EstateEnumItemModel();
            // The cast keeps a null result null, so the non-null guarantee holds only when the id
            // is unset.
            return (EstateEnumItemModel)getRelation<EstateEnumItemModel>(name, _id);
        }
        

        /// <summary>
        /// Removes this row first through base.delete, then deletes each child of features, files,
        /// floors and rent transfers one by one. Rows listed by share() are not deleted here.
        /// </summary>
        public bool delete()
        {
            base.delete();

            // features() may return the sequence cached by an earlier call rather than run a fresh
            // query.
            features().ForEach(item => item.delete());
            files().ForEach(item => item.delete());
            floors().ForEach(item => item.delete());
            mortgagerentRentTransferModel().ForEach(item => item.delete());
            
            // The return value does not depend on the deletions; it is true whenever the method
            // finishes.
            return true;
        }


    }
}
