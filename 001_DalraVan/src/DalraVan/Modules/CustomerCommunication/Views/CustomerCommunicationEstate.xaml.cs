/*
 * Lists estates that fit one customer request and ranks them by how closely each matches. The page
 * constructor stores the request and runs findItems, which builds a SqlKata query from the
 * request's direction, city, optional zone and a budget range whose column depends on the request
 * type, then runs it. Each returned estate is wrapped in an EstateItem, whose constructor copies
 * display fields and scores the match in checkPercent. The list is bound sorted by that score, and
 * a row's view button opens that estate's form.
 */
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views;
using DalraVan.Modules.Core;
using SqlKata;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.CustomerCommunication.Views
{
    public partial class CustomerCommunicationEstate : Page
    {
        /// <summary>
        /// The customer request being matched; it is set once in the constructor before findItems
        /// reads it.
        /// </summary>
        CustomerCommunicationModel request;

     

        public CustomerCommunicationEstate(
            CustomerCommunicationModel item
        )
        {
            InitializeComponent();
            request = item;
            findItems();
        }


        protected void findItems()
        {

            // Base filters: estates whose direction equals the request type, that are not archived
            // and are in the request's city. SqlKata adds each clause to the same query object, so
            // the later calls on items that ignore the return value still narrow this query.
            var items = new EstateModel().Query()
                .Where("estate_direction_type", request.request_type)
                .Where("is_archived", false)
                .Where("estate_city_id", request.estate_city_id);
            // A zone of 0 or less means no zone was chosen, so estates in every zone of the city
            // stay in.
            if (request.estate_zone_id>0)
            {
                items.Where("estate_zone_id", request.estate_zone_id);
            }
            var budget = "";
            // Picks which estate price column the request's budget is compared against. Any
            // request type other than the three listed leaves budget empty and skips the budget
            // filter.
            switch (request.request_type)
            {
                case "sale":
                    budget = "sale_selling_price";
                    break;
                case "mortgage_rent":
                    budget = "mortgagerent_mortgage_amount";
                    // Rent bounds follow the same pattern as the budget filter below, applied to
                    // the rent column only for mortgage_rent requests.
                    if (request.mortgagerent_rent_amount_max > 0 && request.mortgagerent_rent_amount_min > 0)
                    {
                        items.WhereBetween("mortgagerent_rent_amount", request.mortgagerent_rent_amount_min, request.mortgagerent_rent_amount_max);
                    }
                    else if (request.mortgagerent_rent_amount_max > 0)
                    {
                        items.Where("mortgagerent_rent_amount", "<=", request.mortgagerent_rent_amount_max);
                    }
                    else if (request.mortgagerent_rent_amount_min != 0)
                    {
                        items.Where("mortgagerent_rent_amount", ">=", request.mortgagerent_rent_amount_min);
                    }
                    break;
                case "presale":
                    budget = "presale_presale_amount";
                    break;
            }
            // Both bounds set gives an inclusive BETWEEN, only a maximum gives an upper cap, and
            // otherwise a nonzero minimum gives a floor. For example, min 0 and max 500 keeps
            // prices up to 500, while min 100 and max 0 keeps prices of 100 or more.
            if (budget != "")
            {
                if (request.maximum_budget > 0 && request.minimum_budget > 0)
                {
                    items.WhereBetween(budget, request.minimum_budget, request.maximum_budget);
                }
                else if (request.maximum_budget > 0)
                {
                    items.Where(budget, "<=", request.maximum_budget);
                }
                else if (request.minimum_budget != 0)
                {
                    items.Where(budget, ">=", request.minimum_budget);
                }
            }
            // Runs the query. The EstateItem constructor scores every returned estate against the
            // request.
            var estates = items.Get<EstateModel>();
            var estateItems = new List<EstateItem>();
            foreach (var estate in estates)
            {
                estateItems.Add(new EstateItem(estate, request));
            }
            // Highest match percent comes first. LINQ's ordering is stable, so ties keep the order
            // the query returned them in.
            input_items.ItemsSource = estateItems.OrderByDescending(e => e.percent);
            
        }

        /// <summary>
        /// Each row's view button has its EstateItem as DataContext, so the cast recovers that
        /// row's estate to open in EstateForm. A DataContext of any other type would make the cast
        /// throw.
        /// </summary>
        private void btn_view_click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var estateItem = (EstateItem)button.DataContext;
            Router.Navigate(new EstateForm(estateItem.estate), false);
        }
    }

    /// <summary>
    /// One result row: display values copied from the estate for binding, plus a match score
    /// against the request computed once at construction.
    /// </summary>
    public class EstateItem
    {
        public CustomerCommunicationModel request;
        public EstateModel estate;
        public string city_label { get; set; }
        public string zone_label { get; set; }
        public double estate_number_sleeps { get; set; }
        public double mortgagerent_mortgage_amount { get; set; }
        public double sale_selling_price { get; set; }
        public bool estate_has_parking { get; set; }
        public double estate_floor { get; set; }

        /// <summary>
        /// Running tallies for checkPercent: checkItems counts the criteria compared, and
        /// checkSuccess counts those that matched.
        /// </summary>
        public int checkSuccess { get; set; } = 0;
        public int checkItems { get; set; } = 0;

        public int percent { get; set; } = 0;
        public string percent_label { get; set; } = "0%";


        public EstateItem(
            EstateModel _estate,
            CustomerCommunicationModel _request
        )
        {
            estate = _estate;
            request = _request;

            // Null-conditional access leaves the label null when the estate has no loaded city or
            // zone.
            city_label = estate.estate_city?.name;

            zone_label = estate.estate_zone?.display_name;

            estate_number_sleeps = estate.estate_number_sleeps;

            mortgagerent_mortgage_amount = estate.mortgagerent_mortgage_amount;
            sale_selling_price = estate.sale_selling_price;

            estate_has_parking = estate.estate_has_parking;

            estate_floor = estate.estate_floor;
            // Scoring runs last, since it reads both estate and request assigned above.
            checkPercent();
        }

        /// <summary>
        /// Adds one item per criterion and one success when it matches. Numeric criteria score only
        /// when the request value is above 0 and either equals the estate's value or, for area,
        /// foundation and meterage, is no greater than it; area also needs the same area type. Id
        /// criteria score only when the request id is non-null and equal. An unset request field
        /// never scores but still counts, which lowers the percent.
        /// </summary>
        protected void checkPercent()
        {
            checkItems++;
            if (request.estate_type_estate_id > 0 && request.estate_type_estate_id == estate.estate_type_estate_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_number_unit_per_floor > 0 && request.estate_number_unit_per_floor == estate.estate_number_unit_per_floor)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_number_unit_per_floor > 0 && request.estate_number_unit_per_floor == estate.estate_number_unit_per_floor)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_estate_area > 0 && request.estate_estate_area <= estate.estate_estate_area && request.estate_total_area_type_id == estate.estate_total_area_type_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_number_sleeps > 0 && request.estate_number_sleeps == estate.estate_number_sleeps)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_foundation > 0 && request.estate_foundation <= estate.estate_foundation)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_floor > 0 && request.estate_floor == estate.estate_floor)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_all_floors > 0 && request.estate_all_floors == estate.estate_all_floors)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_state_id != null && request.estate_state_id == estate.estate_state_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_city_id != null && request.estate_city_id == estate.estate_city_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_zone_id != null && request.estate_zone_id == estate.estate_zone_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_condition_building_id != null && request.estate_condition_building_id == estate.estate_condition_building_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_age > 0 && request.estate_age == estate.estate_age)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_total_units > 0 && request.estate_total_units == estate.estate_total_units)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_total_assignment > 0 && request.estate_total_assignment == estate.estate_total_assignment)
            {
                checkSuccess++;
            }


            checkItems++;
            if (request.estate_commercial_area > 0 && request.estate_commercial_area == estate.estate_commercial_area)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_direction_id != null && request.estate_direction_id == estate.estate_direction_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_view_id != null && request.estate_view_id == estate.estate_view_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_floor_covering_id != null && request.estate_floor_covering_id == estate.estate_floor_covering_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_kitchen_service_id != null && request.estate_kitchen_service_id == estate.estate_kitchen_service_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_ceiling_height > 0 && request.estate_ceiling_height == estate.estate_ceiling_height)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_water_id != null && request.estate_water_id == estate.estate_water_id)
            {
                checkSuccess++;
            }


            checkItems++;
            if (request.estate_power_id != null && request.estate_power_id == estate.estate_power_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_gas_id != null && request.estate_gas_id == estate.estate_gas_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_tel_id != null && request.estate_tel_id == estate.estate_tel_id)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_wall_id != null && request.estate_wall_id == estate.estate_wall_id)
            {
                checkSuccess++;
            }

            // Store, parking and patio add a second item only when the flags are equal, both false
            // included, and then score if the request's value is no greater than the estate's.
            // Unequal flags cost one item, not two.
            checkItems++;
            if (request.estate_has_store == estate.estate_has_store)
            {
                checkSuccess++;
                checkItems++;
                if (request.estate_store_value <= estate.estate_store_value)
                {
                    checkSuccess++;
                }
            }

            checkItems++;
            if (request.estate_has_parking == estate.estate_has_parking)
            {
                checkSuccess++;
                checkItems++;
                if (request.estate_parking_value <= estate.estate_parking_value)
                {
                    checkSuccess++;
                }
            }

            checkItems++;
            if (request.estate_has_patio == estate.estate_has_patio)
            {
                checkSuccess++;
                checkItems++;
                if (request.estate_patio_value <= estate.estate_patio_value)
                {
                    checkSuccess++;
                }
            }

            // Plain flag criteria score whenever request and estate agree, so two false values
            // count as a match.
            checkItems++;
            if (request.estate_is_deadendroad == estate.estate_is_deadendroad)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_has_elevator == estate.estate_has_elevator)
            {
                checkSuccess++;
            }


            checkItems++;
            if (request.estate_is_independent == estate.estate_is_independent)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_has_balcony == estate.estate_has_balcony)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_has_yard == estate.estate_has_yard)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_has_independent_entrance == estate.estate_has_independent_entrance)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_meterage_estate > 0 && request.estate_meterage_estate <= estate.estate_meterage_estate)
            {
                checkSuccess++;
            }

            checkItems++;
            if (request.estate_meterage_width_estate > 0 && request.estate_meterage_width_estate <= estate.estate_meterage_width_estate)
            {
                checkSuccess++;
            }



            // Each requested feature adds one more item, scored when the estate's feature list has
            // an entry with the same item_id. The estate's features are fetched again for each
            // requested feature.
            foreach (var feature in request.features())
            {
                checkItems++;
                if (estate.features(99999).Where(e=>e.item_id == feature.item_id).Any())
                {
                    checkSuccess++;
                }
            }



            // Integer arithmetic truncates the result: 25 successes of 38 items gives 2500 / 38 =
            // 65. The 37 fixed criteria keep checkItems above zero.
            percent = (checkSuccess*100 / checkItems);
            percent_label = "%" + percent;
        }
    }  
}
