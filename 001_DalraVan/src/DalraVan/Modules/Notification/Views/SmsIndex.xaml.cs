/*
 * Lists stored SMS messages newest first, limited to one campaign when a campaign id is given, and
 * lets a row show its body or be sent again.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Model;
using SqlKata;
using SqlKata.Execution;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsIndex : Page
    {
        public SmsIndex(int? campaignId = null) {
            InitializeComponent();
            this.campaignId = campaignId;
            this.refreshGrid();
        }
        /// <summary>
        /// Null selects the unfiltered log; refreshGrid adds the campaign_id condition through When
        /// only when a value is present, and no row limit is applied.
        /// </summary>
        private readonly int? campaignId;

        public void refreshGrid() {
            itemsGrid.ItemsSource = new SmsModel().Query()
                .When(campaignId.HasValue, q => q.Where("campaign_id", campaignId))
                .OrderByDesc("id")
                .Get<SmsModel>();
        }
        private void btn_item_view_click(object sender, RoutedEventArgs e) {

            Button btn = sender as Button;
            SmsModel data = btn.DataContext as SmsModel;
            MessageBox.Show(data.body);

        }
        private void btn_item_send_click(object sender, RoutedEventArgs e) {
            Button btn = sender as Button;
            SmsModel data = btn.DataContext as SmsModel;
            CoreHelper.loadingShow("در حال ارسال اس ام اس");
            Task.Run(() => {
                // The send runs on a background task and returns whether it succeeded. On failure,
                // FarazsmsSms.lastMessage supplies the reason shown, and the grid is reloaded
                // either way.
                bool sent = FarazsmsSms.text(data.mobile, data.body, data.campaign_id, data.name);
                CoreHelper.ui(() => {
                    CoreHelper.loadingHide();
                    this.refreshGrid();
                    MessageBoxC.Show(sent ? "پیام ارسال شد" : "پیام ارسال نشد\n" + FarazsmsSms.lastMessage);
                });
            });
        }
    }
}
