/*
 * Turns search-form values into filter clauses on a SqlKata Query. query picks one tab filter by
 * searchByTab ("advanced", "owner" or "id"), then applies the archive filter, and returns the same
 * Query it was given, changed in place. Each filter adds a clause only when its field holds a
 * non-default value, so fields left untouched do not restrict results. The owner tab names columns
 * prefixed with the owner table's name, so the incoming query must already make that table
 * available.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Zone.Model;
using MD.PersianDateTime.Standard;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Linq;

namespace DalraVan.Modules.Estate.Classes
{
    public class EstateSearchModel
    {
        /// <summary>
        /// One static instance that every caller reaching formData shares, so form state set
        /// through it stays in place between searches.
        /// </summary>
        public static EstateSearchModel formData = new EstateSearchModel();

        public string GdirectionTab { get; set; } = "همه موارد";
        /// <summary>
        /// Any value other than "advanced", "owner" or "id", including this empty default, adds no
        /// tab filters, and only the archive filter runs.
        /// </summary>
        public string searchByTab { get; set; } = "";
        /// <summary>
        /// "no_archived" hides archived rows and "only_archived" shows only them; any other value
        /// applies no archive filter, so both kinds are returned.
        /// </summary>
        public string archived { get; set; } = "no_archived";
        public bool advancedMoreItems = false;
        public int currentPage = 1;
        /// <summary>
        /// queryTabAdvanced filters by category only when this object's id is non-zero, so a
        /// category without an id leaves all categories in the results.
        /// </summary>
        public EstateCatModel estate_cat { get; set; } = new EstateCatModel() { name = "همه" };
        public EstateEnumItemModel sale_price_per_meter_based_on { get; set; }
        public EstateEnumItemModel estate_condition_building { get; set; }
        public EstateEnumItemModel estate_type_estate { get; set; }
        public EstateEnumItemModel estate_direction { get; set; }
        public EstateEnumItemModel estate_view { get; set; }
        public EstateEnumItemModel estate_floor_covering { get; set; }
        public EstateEnumItemModel estate_kitchen_service { get; set; }
        public EstateEnumItemModel estate_tel { get; set; }
        public EstateEnumItemModel estate_wall { get; set; }
        public EstateEnumItemModel sale_type_document { get; set; }
        public ZoneModel estate_state { get; set; }
        public ZoneModel estate_city { get; set; }
        public ZoneModel estate_zone { get; set; }

        #region advanced-search
        public string estate_direction_type { get; set; }
        public bool estate_has_store { get; set; }
        public bool estate_has_parking { get; set; }
        public bool estate_is_deadendroad { get; set; }
        public bool estate_has_elevator { get; set; }
        public bool estate_is_independent { get; set; }
        public bool estate_has_balcony { get; set; }
        public bool estate_has_yard { get; set; }
        public bool estate_has_independent_entrance { get; set; }
        public string estate_number_sleeps { get; set; }
        public string estate_floor { get; set; }
        public string estate_age { get; set; }
        /// <summary>
        /// Every min/max pair below follows one rule: if max &gt; 0 the column must lie between min
        /// and max; else if min &gt; 0 it must be at least min; if both are 0 nothing is added. For
        /// example, min 80 and max 0 gives area &gt;= 80, and min 0 and max 120 gives area between
        /// 0 and 120.
        /// </summary>
        public double estate_estate_area_min { get; set; }
        public double estate_estate_area_max { get; set; }
        public double estate_foundation_min { get; set; }
        public double estate_foundation_max { get; set; }
        public double sale_selling_price_min { get; set; }
        public double sale_selling_price_max { get; set; }
        public double mortgagerent_mortgage_amount_min { get; set; }
        public double mortgagerent_mortgage_amount_max { get; set; }
        public double mortgagerent_rent_amount_min { get; set; }
        public double mortgagerent_rent_amount_max { get; set; }
        public double presale_presale_amount_min { get; set; }
        public double presale_presale_amount_max { get; set; }
        public double sale_price_per_meter_based_on_amount_min { get; set; }
        public double sale_price_per_meter_based_on_amount_max { get; set; }
        /// <summary>
        /// created_at is filtered only when both dates are set; a single date on its own is
        /// ignored.
        /// </summary>
        public DateTime? date_start { get; set; }
        public DateTime? date_end { get; set; }
        /// <summary>
        /// 0 means no owner id filter.
        /// </summary>
        public int owner_id { get; set; }
        /// <summary>
        /// Matched against the owner's name, mobile and tel together, so a hit in any one of them
        /// is enough.
        /// </summary>
        public string owner_full { get; set; }
        public string owner_name { get; set; }
        public string owner_mobile { get; set; }
        public string owner_tel { get; set; }
        public string estate_id { get; set; }
        public string estate_custom_notes { get; set; }
        #endregion


        /// <summary>
        /// Mutates and returns the caller's query. The tab filter runs first and the archive filter
        /// after it, so every tab, and no tab at all, still respects the archived setting.
        /// </summary>
        public Query query(Query q)
        {
            switch (searchByTab)
            {
                case "advanced":
                    queryTabAdvanced(q);
                    break;

                case "owner":
                    queryTabOwner(q);
                    break;

                case "id":
                    queryTabId(q);
                    break;
            }

            setArchived(q);

            return q;
        }

        /// <summary>
        /// Adds at most one is_archived condition, chosen by the archived string.
        /// </summary>
        protected void setArchived(Query q)
        {
            switch (archived)
            {
                case "no_archived":
                    q.Where("is_archived", false);
                    break;

                case "only_archived":
                    q.Where("is_archived", true);
                    break;
            }
        }

        /// <summary>
        /// Each non-empty owner field adds its own AND condition. Text fields match as substrings,
        /// because the value is wrapped in % on both sides, while owner_id must match exactly.
        /// </summary>
        protected void queryTabOwner(Query q)
        {
            var ownerT = new EstateOwnerModel().table;

            if (owner_id != 0)
            {
                q.Where($"{ownerT}.id", owner_id);
            }

            if (string.IsNullOrEmpty(owner_name) == false)
            {
                q.WhereLike($"{ownerT}.name", "%" + owner_name + "%");
            }


            if (string.IsNullOrEmpty(owner_mobile) == false)
            {
                q.WhereLike($"{ownerT}.mobile", "%" + owner_mobile + "%");
            }

            if (string.IsNullOrEmpty(owner_tel) == false)
            {
                q.WhereLike($"{ownerT}.tel", "%" + owner_tel + "%");
            }

            if (string.IsNullOrEmpty(owner_full) == false)
            {
                // The three ORs are grouped inside a nested Where so they form one parenthesized
                // condition and do not loosen the AND conditions added above. For example,
                // owner_full "0912" keeps rows whose name, mobile or tel contains "0912".
                q.Where(e =>
                {
                    e.OrWhereLike($"{ownerT}.name", "%" + owner_full + "%");
                    e.OrWhereLike($"{ownerT}.mobile", "%" + owner_full + "%");
                    e.OrWhereLike($"{ownerT}.tel", "%" + owner_full + "%");

                    return e;
                });
            }
        }
        /// <summary>
        /// Builds one grouped OR condition: a numeric id prefix match and a code substring match,
        /// so a row passes if either one hits.
        /// </summary>
        protected void queryTabId(Query q)
        {
            var modeEstate = new EstateModel();
            q.Where(e =>
            {
                // The text first goes through convertToEnglishNumbers, and the id test below is
                // added only when the result is non-empty and isNumber accepts it.
                var estate_id = CoreHelper.convertToEnglishNumbers(this.estate_id);
                if (string.IsNullOrEmpty(estate_id) == false && CoreHelper.isNumber(estate_id))
                {
                    // A prefix match on id: "12" matches ids 12, 120 and 1234.
                    e.OrWhere($"{modeEstate.table}.id", "like", $"{estate_id}%");
                }

                // The code substring test is added whether or not the text is numeric, so a
                // non-numeric search term can still match through code.
                e.OrWhere($"{modeEstate.table}.code", "like", $"%{estate_id}%");

                return e;
            });
        }
        /// <summary>
        /// Adds an AND condition for each filled advanced field. Lookup-type fields filter on their
        /// id only when the object is non-null and its id is non-zero.
        /// </summary>
        protected void queryTabAdvanced(Query q)
        {
            if (string.IsNullOrWhiteSpace(this.estate_custom_notes) == false)
            {
                // Each space-separated word must appear somewhere in the notes, in any order. For
                // example, "sea view" adds two LIKE conditions, one for "%sea%" and one for
                // "%view%".
                foreach (var note in this.estate_custom_notes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    q.WhereLike($"estate_custom_notes", "%" + note + "%");
                }
            }
            if (estate_cat != null && estate_cat.id != 0)
            {
                q.Where("cat_id", estate_cat.id);
            }

            if (estate_type_estate != null && estate_type_estate.id != 0)
            {
                q.Where("estate_type_estate_id", estate_type_estate.id);
            }
            if (estate_state != null && estate_state.id != 0)
            {
                q.Where("estate_state_id", estate_state.id);
            }
            if (estate_city != null && estate_city.id != 0)
            {
                q.Where("estate_city_id", estate_city.id);
            }
            if (estate_zone != null && estate_zone.id != 0)
            {
                q.Where("estate_zone_id", estate_zone.id);
            }

            if (estate_estate_area_max > 0)
            {
                q.WhereBetween("estate_estate_area", estate_estate_area_min, estate_estate_area_max);
            }
            else if (estate_estate_area_min > 0)
            {
                q.Where("estate_estate_area", ">=", estate_estate_area_min);
            }

            if (estate_foundation_max > 0)
            {
                q.WhereBetween("estate_foundation", estate_foundation_min, estate_foundation_max);
            }
            else if (estate_foundation_min > 0)
            {
                q.Where("estate_foundation", ">=", estate_foundation_min);
            }
            if (estate_condition_building != null && estate_condition_building.id != 0)
            {
                q.Where("estate_condition_building_id", estate_condition_building.id);
            }

            if (estate_direction != null && estate_direction.id != 0)
            {
                q.Where("estate_direction_id", estate_direction.id);
            }
            if (string.IsNullOrEmpty(estate_number_sleeps) == false)
            {
                q.Where("estate_number_sleeps", estate_number_sleeps);
            }
            if (string.IsNullOrEmpty(estate_floor) == false)
            {
                // Floor and age act as upper bounds (<=), not exact matches, unlike
                // estate_number_sleeps just above, which must be equal.
                q.Where("estate_floor", "<=", estate_floor);
            }
            if (string.IsNullOrEmpty(estate_age) == false)
            {
                q.Where("estate_age", "<=", estate_age);
            }

            // Skipped when estate_direction_type is null or "all", so every direction type passes.
            if (this.estate_direction_type != "all" && this.estate_direction_type != null)
            {
                q.Where("estate_direction_type", estate_direction_type);
            }
            // Price ranges are applied only for the direction type they belong to. Sale bounds set
            // while another type is selected are ignored.
            if (estate_direction_type == "sale")
            {
                if (sale_selling_price_max > 0)
                {
                    q.WhereBetween("sale_selling_price", sale_selling_price_min, sale_selling_price_max);
                }
                else if (sale_selling_price_min > 0)
                {
                    q.Where("sale_selling_price", ">=", sale_selling_price_min);
                }

                // Tracks whether a per-meter amount bound was added, because the basis id below is
                // applied only when one was. For example, basis id 3 with both per-meter bounds at
                // 0 adds no condition at all.
                var selectPriceMeter = false;
                if (sale_price_per_meter_based_on_amount_max > 0)
                {
                    selectPriceMeter = true;
                    q.WhereBetween("sale_price_per_meter_based_on_amount", sale_price_per_meter_based_on_amount_min, sale_price_per_meter_based_on_amount_max);
                }
                else if (sale_price_per_meter_based_on_amount_min > 0)
                {
                    selectPriceMeter = true;
                    q.Where("sale_price_per_meter_based_on_amount", ">=", sale_price_per_meter_based_on_amount_min);
                }
                if (selectPriceMeter && sale_price_per_meter_based_on != null && sale_price_per_meter_based_on.id > 0)
                {
                    q.Where("sale_price_per_meter_based_on_id", sale_price_per_meter_based_on.id);
                }
            }
            // Mortgage and rent ranges are independent, so each one may be set without the other.
            if (estate_direction_type == "mortgage_rent")
            {
                if (mortgagerent_mortgage_amount_max > 0)
                {
                    q.WhereBetween("mortgagerent_mortgage_amount", mortgagerent_mortgage_amount_min, mortgagerent_mortgage_amount_max);
                }
                else if (mortgagerent_mortgage_amount_min > 0)
                {
                    q.Where("mortgagerent_mortgage_amount", ">=", mortgagerent_mortgage_amount_min);
                }

                if (mortgagerent_rent_amount_max > 0)
                {
                    q.WhereBetween("mortgagerent_rent_amount", mortgagerent_rent_amount_min, mortgagerent_rent_amount_max);
                }
                else if (mortgagerent_rent_amount_min > 0)
                {
                    q.Where("mortgagerent_rent_amount", ">=", mortgagerent_rent_amount_min);
                }
            }

            // Presale amount range, applied only while presale is the selected type.
            if (estate_direction_type == "presale")
            {
                if (presale_presale_amount_max > 0)
                {
                    q.WhereBetween("presale_presale_amount", presale_presale_amount_min, presale_presale_amount_max);
                }
                else if (presale_presale_amount_min > 0)
                {
                    q.Where("presale_presale_amount", ">=", presale_presale_amount_min);
                }
            }

            // The remaining lookup fields each add an exact id match when they are set.
            if (estate_view != null && estate_view.id != 0)
            {
                q.Where("estate_view_id", estate_view.id);
            }
            if (estate_floor_covering != null && estate_floor_covering.id != 0)
            {
                q.Where("estate_floor_covering_id", estate_floor_covering.id);
            }

            if (estate_kitchen_service != null && estate_kitchen_service.id != 0)
            {
                q.Where("estate_kitchen_service_id", estate_kitchen_service.id);
            }

            if (estate_wall != null && estate_wall.id != 0)
            {
                q.Where("estate_wall_id", estate_wall.id);
            }

            if (sale_type_document != null && sale_type_document.id != 0)
            {
                q.Where("sale_type_document_id", sale_type_document.id);
            }

            if (estate_tel != null && estate_tel.id != 0)
            {
                q.Where("estate_tel_id", estate_tel.id);
            }

            // WhereBetween includes both ends, so a row created exactly at date_start or date_end
            // still matches.
            if (date_start != null && date_end != null)
            {
                q.WhereBetween("created_at", date_start, date_end);
            }
        }


    }
}
