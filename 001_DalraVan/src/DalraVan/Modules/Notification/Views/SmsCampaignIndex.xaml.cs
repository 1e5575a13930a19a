/*
 * Lists SMS campaigns, newest first, and sends the toolbar buttons to the bulk-send page, the
 * group, automatic-setting and blacklist dialogs, and the message log. Each row button reads its
 * campaign from the button's DataContext through row. Cancelling writes a new status and reloads
 * the grid. Retrying failed recipients runs on a background task, then reports back through
 * CoreHelper.ui before reloading the grid.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Model;
using HandyControl.Controls;
using SqlKata;
using SqlKata.Execution;
using System.Windows.Controls;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsCampaignIndex : Page
    {
        public SmsCampaignIndex() {
            InitializeComponent();
            refreshGrid();
        }
        public void refreshGrid() {
            // Rows are sorted by id descending and capped at 500, so once there are more than 500
            // campaigns the oldest ones no longer appear in the grid.
            itemsGrid.ItemsSource = new SmsCampaignModel().Query()
                .OrderByDesc("id").Limit(500).Get<SmsCampaignModel>();
        }
        private SmsCampaignModel row(object sender) =>
            (sender as Button).DataContext as SmsCampaignModel;

        private void btn_new_click(object sender, System.Windows.RoutedEventArgs e) {
            Router.Navigate(new SmsBulkSend());
        }
        private void btn_groups_click(object sender, System.Windows.RoutedEventArgs e) {
            Dialog.Show(new SmsGroupIndex());
        }
        private void btn_auto_click(object sender, System.Windows.RoutedEventArgs e) {
            Dialog.Show(new SmsAutoSetting());
        }
        private void btn_blacklist_click(object sender, System.Windows.RoutedEventArgs e) {
            Dialog.Show(new SmsBlacklist());
        }
        private void btn_sms_log_click(object sender, System.Windows.RoutedEventArgs e) {
            Router.Navigate(new SmsIndex());
        }
        private void btn_refresh_click(object sender, System.Windows.RoutedEventArgs e) => refreshGrid();

        private void btn_detail_click(object sender, System.Windows.RoutedEventArgs e) {
            // Opens the message log filtered to this campaign's id instead of the full log.
            Router.Navigate(new SmsIndex(this.row(sender).id));
        }
        private void btn_cancel_click(object sender, System.Windows.RoutedEventArgs e) {
            SmsCampaignModel campaign = this.row(sender);
            MessageBoxC.ShowYesNo("ارسال زمان‌بندی‌شده لغو شود؟", () => {
                // Only the status column is written, and the grid is then reloaded so the row
                // shows the new status.
                campaign.update(new { status = SmsCampaignModel.STATUS_CANCELED });
                this.refreshGrid();
            });
        }
        private void btn_retry_click(object sender, System.Windows.RoutedEventArgs e) {
            SmsCampaignModel campaign = this.row(sender);
            // Retry is refused while the campaign is sending or scheduled, so only campaigns in
            // other statuses reach the failed-recipient count.
            if (campaign.status == SmsCampaignModel.STATUS_SENDING || campaign.status == SmsCampaignModel.STATUS_SCHEDULED) {
                MessageBoxC.Show("این ارسال هنوز تمام نشده است");
                return;
            }
            // The failed list is used here only for its count, which appears in the confirm
            // prompt; a count of zero ends the handler without asking.
            int count = Notification.Classes.SmsBulkSender.failedRecipients(campaign).Count;
            if (count == 0) {
                MessageBoxC.Show("گیرنده‌ی ناموفقی وجود ندارد");
                return;
            }
            MessageBoxC.ShowYesNo("ارسال دوباره برای " + count + " گیرنده‌ی ناموفق؟", () => {
                CoreHelper.loadingShow("در حال ارسال پیامک");
                // The retry runs off the UI thread, and both outcomes hide the loader inside
                // CoreHelper.ui. An exception returns early, so the grid is not reloaded and only
                // the exception's message is shown.
                System.Threading.Tasks.Task.Run(() => {
                    try {
                        Notification.Classes.SmsBulkSender.retryFailed(campaign);
                    } catch (System.Exception ex) {
                        CoreHelper.ui(() => {
                            CoreHelper.loadingHide();
                            MessageBoxC.Show(ex.Message);
                        });
                        return;
                    }
                    CoreHelper.ui(() => {
                        CoreHelper.loadingHide();
                        this.refreshGrid();
                        MessageBoxC.Show("ارسال‌شده: " + campaign.sent + "\nناموفق: " + campaign.failed);
                    });
                });
            });
        }
    }
}
