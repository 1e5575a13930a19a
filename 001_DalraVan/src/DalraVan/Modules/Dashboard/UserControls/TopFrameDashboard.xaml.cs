/*
 * Fills the top bar. On load, a worker thread refreshes the crawl counter and fetches the news
 * list from "/app/news". Every "set_count_crawl" event recounts. The crawl button's checked state
 * is taken from what CrawlRun.toggle returns, and the log window is opened once and afterwards
 * brought to the front.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.EstateSubscription.Classes;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// The bar above the pages: the vendor's news items, and the subscription crawl's switch, counter and log.
    /// </summary>
    public partial class TopFrameDashboard : UserControl
    {
        /// <summary>
        /// Kept after the first open so that later clicks activate the same window instead of
        /// opening another.
        /// </summary>
        public EstateSubscription.Views.EstateSubscriptionLog subscriptionLog;

        public TopFrameDashboard()
        {
            InitializeComponent();
            // Lets any code that raises "set_count_crawl" refresh the counter without holding a
            // reference to this bar.
            Event.listen("set_count_crawl", setCountCrawl);
            Loaded += (s, e) => Task.Run(() =>
            {
                // Safe from the worker thread, because setCountCrawl starts its own task and
                // writes the label through CoreHelper.ui.
                setCountCrawl();
                var news = Api.get<ApiNews>("/app/news");
                // The list is filled only on a 200 response with items; on failure it is left as
                // it was.
                if (news.status_200 && news.items != null)
                    CoreHelper.ui(() => list_news.ItemsSource = news.items);
            });
        }

        /// <summary>
        /// Shows how many listings the crawl has found for the requests still being crawled.
        /// </summary>
        public void setCountCrawl()
        {
            Task.Run(() =>
            {
                // Loads whole rows and sums in memory; for example, two active requests with
                // divar_count 12 and 30 show 42, while inactive requests add nothing.
                int count = new CustomerCommunicationModel().disableCacheConnection().Query().Where("divar_status", true)
                    .Get<CustomerCommunicationModel>().Sum(x => x.divar_count);
                CoreHelper.ui(() => label_count_crawl.Text = count.ToString());
            });
        }

        private void btn_crawl_click(object sender, RoutedEventArgs e)
        {
            // Uses the returned state rather than the click itself, so the button shows whether
            // the crawl is really running.
            btn_crawl.IsChecked = CrawlRun.toggle();
        }

        private void btn_crawl_log_click(object sender, RoutedEventArgs e)
        {
            if (subscriptionLog == null)
            {
                subscriptionLog = new EstateSubscription.Views.EstateSubscriptionLog();
                subscriptionLog.Show();
            }
            else subscriptionLog.Activate();
        }

        private void btn_news_click(object sender, RoutedEventArgs e)
        {
            var item = (ApiNewsItem)((Button)sender).DataContext;
            // News items without a link do nothing when clicked.
            if (!string.IsNullOrEmpty(item.link)) CoreHelper.openLink(item.link);
        }
    }
}
