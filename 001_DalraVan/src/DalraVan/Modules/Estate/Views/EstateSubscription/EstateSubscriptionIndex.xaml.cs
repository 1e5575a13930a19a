/*
 * Lists estate subscription items in a grid, with the filter form held in the static
 * EstateSubscriptionIndexModel.form that this page and pageForm share. A search clears the grid
 * and binds every DivarModel row from the local database, highest id first. searchApi builds query
 * arguments from the same form and calls the remote search endpoint at apiUrl. It can also probe
 * each result's url_api, report tokens that answer 404 or 410 through apiSendToken400, and append
 * the remaining results to the grid through CoreHelper.ui. Scrolling to the bottom shows a
 * load-more panel only when the last API response reported more posts and the main loading panel
 * is collapsed.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Estate.Views.EstateSubscription.UserControls;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.EstateSubscription.Model;

using HandyControl.Data;

using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DalraVan.Modules.Estate.Views.EstateSubscription
{
    public partial class EstateSubscriptionIndex : Page
    {
        public Thread taskRenderItems;
        public CustomerCommunicationModel request=null;
        // Address of the subscription API; the setting points it elsewhere (e.g. a stand-in on this machine).
        public string apiUrl = SettingModel.get("subscription_api_url", "http://10.37.129.2:8000");
        /// <summary>
        /// Tokens whose url_api already answered with a status other than 404 or 410; later
        /// searches on this page do not probe them again.
        /// </summary>
        public List<string> statusOk = new List<string>();
        /// <summary>
        /// When true, the next appended result switches bTabs to index 1 once and then clears the
        /// flag.
        /// </summary>
        public bool flagTab = false;




        /// <summary>
        /// Cursor for paging: the id of the last item of the previous API page, sent as after_id. A
        /// value of 0 means the request starts from the beginning and after_id is not sent.
        /// </summary>
        public int lastPostId = 0;
        /// <summary>
        /// Copied from the API's has_more flag; it decides whether ScrollViewer_ScrollChanged may
        /// show the load-more panel.
        /// </summary>
        public bool hasMorePost = false;
        public EstateSubscriptionIndex(CustomerCommunicationModel _req)
        {
            InitializeComponent();
            pageForm.pageIndex=this;
            request=_req;
            // Binding to the static form instance means the filter values outlive this page.
            DataContext = EstateSubscriptionIndexModel.form;
        }
        public void btn_reset_filters(object sender, RoutedEventArgs e)
        {
            EstateSubscriptionIndexModel f = EstateSubscriptionIndexModel.form;
            // Replaces the static form with a fresh one but carries over state and city, so a
            // reset clears every other filter and keeps the location. Both this page and pageForm
            // are rebound because they still hold the old instance.
            EstateSubscriptionIndexModel.form = new EstateSubscriptionIndexModel();
            EstateSubscriptionIndexModel.form.state = f.state;
            EstateSubscriptionIndexModel.form.city = f.city;
            this.DataContext = EstateSubscriptionIndexModel.form;
            pageForm.DataContext = EstateSubscriptionIndexModel.form;
        }
        public void btn_search(object sender, RoutedEventArgs e)
        {
            // ItemsSource is set to null before Items.Clear because WPF rejects direct changes to
            // Items while a source is bound.
            itemsGrid.ItemsSource = null;
            itemsGrid.Items.Clear();
            lastPostId=0;
            handleSearch(0);
        }
        public void handleSearch(int afterId = 0)
        {
            // Replaces the grid's source with all DivarModel rows, ordered by id descending.
            itemsGrid.ItemsSource = new DivarModel().Query().OrderByDesc("id").Get<DivarModel>();
        }

        public void apiSendToken400(List<string> tokens)
        {
            // An empty list sends nothing.
            if (tokens.Count == 0)
            {
                return;
            }
            var dic = new Dictionary<string, string>();
            // Tokens travel as one comma-separated value; for example, tokens a and b are sent as
            // "a,b".
            dic["tokens"] = string.Join(",", tokens);
            DalraVan.Modules.Core.Classes.Api.post<DalraVan.Modules.Core.Api.ApiStatus>($"{apiUrl}/api/callback-400",dic);
            // Clears the caller's list, so a batch that was already sent is not reported again by
            // the final call in searchApi.
            tokens.Clear();
        }

        private void itemsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The ScrollViewer sits inside the grid's template, so it can only be found by walking
            // the visual tree after the control has loaded.
            var scrollViewer = FindVisualChild<ScrollViewer>(itemsGrid);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            // Check if we are at the bottom
            bool isAtEnd = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;

            // The load-more visibility changes only while the main loading panel is collapsed, so
            // it stays as it is during a full search.
            if (loadingPanel.Visibility == Visibility.Collapsed)
            {
                // Show loading more
                if (isAtEnd && hasMorePost)
                {
                    loadingMore.Visibility = Visibility.Visible;
                }
                else
                {
                    loadingMore.Visibility = Visibility.Collapsed;
                }
            }


        }

        /// <summary>
        /// Depth-first search: it checks each child in order and recurses into that child before
        /// moving to the next sibling. It returns the first match, or null if none is found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T correctlyTyped)
                {
                    return correctlyTyped;
                }

                var foundChild = FindVisualChild<T>(child);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }
            return null;
        }

        private void btn_more(object sender, RoutedEventArgs e)
        {
            // Hides the load-more panel and reloads through handleSearch.
            loadingMore.Visibility = Visibility.Collapsed;
            handleSearch(0);
        }

        public static List<ApiZoneItem> zoneItems = new List<ApiZoneItem>();
        private async void searchApi()
        {
            var form = EstateSubscriptionIndexModel.form;
            // Every filter is sent as text. A null city or type2 becomes an empty string, and
            // booleans become "True" or "False".
            var args = new Dictionary<string, string>() { 
                {"device_id",LicenseHelper.getSerial()},
                { "licence_id", SettingModel.get("license_id") },
                { "state_id", form.state.id+"" },
                { "city_id", form.city?.id+"" },
                { "jens_kof", form.jens_kof.id },
                { "type", form.type.id },
                { "type2", form.type2?.id ?? "" },
                { "johat_sakhtaman", form.johat_sakhtaman.id },
                { "sarvis_bahdashti", form.sarvis_bahdashti.id },
                { "sarmayesh", form.sarmayesh.id },
                { "garmayesh", form.garmayesh.id },
                { "moterazh_min", form.moterazh_min+"" },
                { "moterazh_max", form.moterazh_max+"" },
                { "ghimet_kel_min", form.ghimet_kel_min+"" },
                { "ghimet_kel_max", form.ghimet_kel_max+"" },
                { "ghimet_npar_moter_min", form.ghimet_npar_moter_min+"" },
                { "ghimet_npar_moter_max", form.ghimet_npar_moter_max+"" },
                { "year_min", form.year_min+"" },
                { "year_max", form.year_max+"" },
                { "otagh_min", form.otagh_min+"" },
                { "otagh_max", form.otagh_max+"" },
                { "tabagheh_min", form.tabagheh_min+"" },
                { "tabagheh_max", form.tabagheh_max+"" },
                { "moterazh_zamin_min", form.moterazh_zamin_min+"" },
                { "moterazh_zamin_max", form.moterazh_zamin_max+"" },
                { "vadie_min", form.vadie_min+"" },
                { "vadie_max", form.vadie_max+"" },
                { "monthly_rent_min", form.monthly_rent_min+"" },
                { "monthly_rent_max", form.monthly_rent_max+"" },
                { "is_original_image", form.is_original_image+"" },
                { "anbari", form.anbari+"" },
                { "parking", form.parking+"" },
                { "balekan", form.balekan+"" },
                { "asansor", form.asansor+"" },
            };

            if (lastPostId != 0)
            {
                args.Add("after_id", lastPostId.ToString());
            }

            // Drops every pair whose value is "False" or "false", so an unchecked boolean filter
            // is left out of the request instead of being sent.
            args=args.Where(kv => kv.Value != "False" && kv.Value != "false").ToDictionary(kv => kv.Key, kv => kv.Value);
            var res = Api.get<ApiEstateSubscriptionItem>($"{apiUrl}/api/search", args);

            // A failed response that carries a link label hides both loading panels and shows the
            // server message. The message has one button that opens linkHref and one that just
            // closes it, and no items are processed.
            if(!res.status && res.linkLabel != null)
            {
                var buttons = new List<MessageBoxCustomButton>() {
                    new MessageBoxCustomButton() {
                        action=new Func<bool>(()=> { return CoreHelper.openLink(res.linkHref); }),
                        label=res.linkLabel
                    },
                    new MessageBoxCustomButton() {
                        action=new Func<bool>(()=> {return true; }),
                        label="بستن"
                    }
                };
                CoreHelper.ui(new Action(() =>
                {
                    loadingPanel.Visibility = Visibility.Collapsed;
                    pageForm.loadingPanel2.Visibility = Visibility.Collapsed;
                    MessageBoxC.Show(res.message, buttons);

                }));
                return;
            }

            hasMorePost=res.has_more;

            // If items is null and no link label was given, the failure is reported to the user as
            // a connection problem.
            if (res.items == null)
            {
                CoreHelper.ui(new Action(() =>
                {
                    loadingPanel.Visibility = Visibility.Collapsed;
                    pageForm.loadingPanel2.Visibility = Visibility.Collapsed;
                    MessageBoxC.Show("لطفا اینترنت خود را بررسی کنید");

                }));
                return;
            }

            if (res.items.Count() != 0)
            {
                // Remembers the last item's id as the cursor for the next request; an empty page
                // leaves the cursor unchanged.
                lastPostId = res.items.Last().id;
            }

            var item400 = new List<string>();
            foreach (var item in res.items)
            {
                // Only when only_amlak_exsits is set, each token not yet in statusOk is probed,
                // with a one-second wait before each request. A 404 or 410 marks the item as gone,
                // and it is not added to the grid.
                if (!statusOk.Contains(item.token) && form.only_amlak_exsits)
                {
                    Thread.Sleep(1000);
                    var status = Api.getStatusCode(item.url_api);
                    if (status == 410 || status == 404)
                    {
                        item400.Add(item.token);
                        continue;
                    }
                    statusOk.Add(item.token);

                }
                // Once ten gone tokens have accumulated, they are sent and the list is cleared, so
                // reports go out in batches of ten.
                if (item400.Count >= 10)
                {
                    apiSendToken400(item400);
                }

                if (flagTab) { flagTab = false; CoreHelper.ui(new Action(() => bTabs.SelectedIndex = 1)); }
                // Each surviving result is appended to Items one at a time through CoreHelper.ui.
                CoreHelper.ui(new Action(() => itemsGrid.Items.Add(item)));
            }

            CoreHelper.ui(new Action(() =>
            {
                loadingPanel.Visibility = Visibility.Collapsed;
                pageForm.loadingPanel2.Visibility = Visibility.Collapsed;
                // The "nothing found" text is set only after every result has been processed and
                // the grid is still empty.
                if (itemsGrid.Items.Count == 0)
                {
                    pageForm.box_message_search.Text = "هیچ ملکی پیدا نشد";
                }

            }));

            // Sends any remaining gone tokens that did not reach the batch size of ten.
            apiSendToken400(item400);
        }
    }
}
