/*
 * Works the other way round from the estate page: given one estate, it finds customer requests the
 * estate could satisfy and ranks them by match percent. customerRequestQuery builds the shared
 * filter, which requires the same direction and city, a zone that matches or is unset, and budget
 * and rent ranges that contain the estate's price. Both findItems, which fills the grid, and
 * findByEstateCount, which counts matches, use that query. Each request is scored by reusing
 * EstateItem, so both pages compute the same percentage.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.CustomerCommunication.Views
{
    public partial class CustomerCommunicationFindEstate : Page
    {
        EstateModel estate;

        public CustomerCommunicationFindEstate(
            EstateModel item
        )
        {
            InitializeComponent();
            estate = item;
            findItems();
        }

        /// <summary>
        /// Static, so the number of matching requests can be had without building the page. The
        /// count uses the same filters as the grid.
        /// </summary>
        public static int findByEstateCount
        (
            EstateModel item
        )
        {
            return customerRequestQuery(item).Count<int>();

        }
        public static Query customerRequestQuery
        (
            EstateModel item
        )
        {
            var items = new CustomerCommunicationModel().Query()
                .Where("request_type", item.estate_direction_type)
                .Where("estate_city_id", item.estate_city_id);

            // The lambda wraps the ORs in their own group so they do not break the AND chain.
            // Requests with a null or 0 zone accept any zone, and an estate with no zone applies
            // no zone filter at all.
            if (item.estate_zone_id > 0)
            {
                items.Where(q => 
                    q.Where("estate_zone_id", item.estate_zone_id)
                     .OrWhereNull("estate_zone_id")
                     .OrWhere("estate_zone_id", 0)
                );
            }

            switch (item.estate_direction_type)
            {
                case "sale":
                    whereInRange(items, "minimum_budget", "maximum_budget", item.sale_selling_price);
                    break;

                case "mortgage_rent":
                    whereInRange(items, "minimum_budget", "maximum_budget", item.mortgagerent_mortgage_amount);
                    whereInRange(items, "mortgagerent_rent_amount_min", "mortgagerent_rent_amount_max", item.mortgagerent_rent_amount);
                    break;

                case "presale":
                    whereInRange(items, "minimum_budget", "maximum_budget", item.presale_presale_amount);
                    break;
            }
            return items;
        }

        /// <summary>
        /// Keeps requests whose range contains value: a max of 0 or null means no upper limit, and
        /// a null min means no lower limit. For a price of 300, a request with min 200 and max 0
        /// stays, while one with min 400 is dropped.
        /// </summary>
        private static void whereInRange(Query request, string minColumn, string maxColumn, double value)
        {
            request.Where(q => q.Where(maxColumn, ">=", value)
                            .OrWhere(maxColumn, 0)
                            .OrWhereNull(maxColumn));
            request.Where(q => q.Where(minColumn, "<=", value)
                                .OrWhereNull(minColumn));
        }
        protected void findItems()
        {

            var items = customerRequestQuery(estate);

            var requests = items.Get<CustomerCommunicationModel>();
            var requestItems = new List<CustomerCommunicationModelItem>();
            foreach (var _request in requests)
            {
                requestItems.Add(new CustomerCommunicationModelItem(_request, estate));
            }
            item_grid.ItemsSource = requestItems.OrderByDescending(e => e.percent);

        }


        /// <summary>
        /// The button's DataContext is the row item, whose request opens in
        /// CustomerCommunicationForm.
        /// </summary>
        private void btn_view_click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var requestItem = (CustomerCommunicationModelItem)button.DataContext;
            Router.Navigate(new CustomerCommunicationForm(requestItem.request), false);
        }
    }

    /// <summary>
    /// Grid row wrapping one request. Its percent comes from an EstateItem built from the same
    /// estate and request.
    /// </summary>
    public class CustomerCommunicationModelItem : CustomerCommunicationModel
    {
        public CustomerCommunicationModel request { get; set; }

        public int percent { get; set; } = 0;
        public string percent_label { get; set; } = "%0";


        public CustomerCommunicationModelItem(
            CustomerCommunicationModel _request,
            EstateModel estate
        )
        {
            request = _request;
            var estateItem = new EstateItem(estate,request);
            percent = estateItem.percent;
            percent_label = estateItem.percent_label;
        }
    }
}
