using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// The bar above the pages: the vendor's news items, and the subscription crawl's switch and log.
    /// </summary>
    public partial class TopFrameDashboard : UserControl
    {
        public EstateSubscription.Views.EstateSubscriptionLog subscriptionLog;

        public TopFrameDashboard()
        {
            InitializeComponent();
            Loaded += (s, e) => Task.Run(() =>
            {
                var news = Api.get<ApiNews>("/app/news");
                if (news.status_200 && news.items != null)
                    CoreHelper.ui(() => list_news.ItemsSource = news.items);
            });
        }

        private void btn_news_click(object sender, RoutedEventArgs e)
        {
            var item = (ApiNewsItem)((Button)sender).DataContext;
            if (!string.IsNullOrEmpty(item.link)) CoreHelper.openLink(item.link);
        }
    }
}
