/*
 * Code-behind for the backup page: two combo boxes for the local and cloud backup periods, buttons
 * for manual backup and restore, and a grid of cloud backups. The constructor selects combo items
 * from the stored settings, then loads the cloud list on a worker thread. Backups run on worker
 * tasks and touch controls only through CoreHelper.ui. File and cloud restores run on the UI
 * thread that raised the click.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using System.Windows.Controls;
using System.Windows;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.BackUp.Classes;
using System.Linq;

namespace DalraVan.Modules.BackUp.Views
{
    /// <summary>
    /// Interaction logic for BackUpPage.xaml
    /// </summary>
    public partial class BackUpPage : Page
    {
        protected string backupPath;
        
        public BackUpPage()
        {
            InitializeComponent();
            fillData();
            // The cloud list is fetched off the UI thread, so the page opens without waiting for
            // the service.
            _ = System.Threading.Tasks.Task.Run(cloudItems);
        }
        /// <summary>
        /// Hides the cloud box when the license lacks cloud backup. Otherwise it calls the service
        /// on the current thread and assigns the list to the grid on the UI thread. It is also
        /// called after each successful manual backup to refresh the grid.
        /// </summary>
        public async void cloudItems()
        {


            if (!BackupHelper.canCloud())
            {
                CoreHelper.ui(() =>
                {
                    box_cloud.Visibility = Visibility.Collapsed;
                });
                return;
            }

            var items=new BackupInBrilatra().files();
            CoreHelper.ui(() =>
            {
                itemsGrid.ItemsSource = items;
            });


        }
        protected void fillData()
        {

            // تنظیم مقدار ComboBoxItem
            string normalTag = SettingModel.get("backup_type", "day");
            // Items are matched by Tag. When no Tag equals the stored value, FirstOrDefault gives
            // null and the combo shows no selection.
            ComboBoxItem selectedItem = input_backup_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == normalTag);
            input_backup_type.SelectedItem = selectedItem;


             normalTag = SettingModel.get("backup_cloud_type", "day");
             selectedItem = input_backupcloud_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == normalTag);
            input_backupcloud_type.SelectedItem = selectedItem;



        }
        private void btn_backup_click(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            var result = dlg.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
               return;
            }
            CoreHelper.loadingShow("در حال پشتیبان گیری");
            // A folder other than the default makes BackupHelper.start skip the cloud upload. A
            // failure shows no message here, and the loading indicator is hidden in either case.
            _ = System.Threading.Tasks.Task.Run(() =>
            {
                var status = BackupHelper.start(dlg.SelectedPath);
                CoreHelper.loadingHide();
                if (status)
                {
                    CoreHelper.ui(() =>
                    {
                        _ = System.Windows.Forms.MessageBox.Show("پشتیبان گیری انجام شد");
                    });
                    cloudItems();
                }
            });
        }

        private void btn_backup_default_click(object sender, RoutedEventArgs e)
        {
            
            CoreHelper.loadingShow("در حال پشتیبان گیری");
            _ = System.Threading.Tasks.Task.Run(() =>
            {
                // The empty path selects the default folder, the only case in which a new dump may
                // also be uploaded.
                var status = BackupHelper.start("");
                CoreHelper.loadingHide();
                if (status)
                {
                    CoreHelper.ui(() =>
                    {
                        _ = System.Windows.Forms.MessageBox.Show("پشتیبان گیری انجام شد");
                    });
                    cloudItems();
                }
            });


        }

        private void btn_restore_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog();
            f.Filter = "Backup|*.mysql";
          var result= f.ShowDialog();
            if(result== System.Windows.Forms.DialogResult.OK)
            {
                // Runs on the UI thread; on success BackupHelper.restore restarts the application.
                BackupHelper.restore(f.FileName);
            }
        }

        /// <summary>
        /// Each grid row's button has that row's ApiFileBackup as its DataContext. The download
        /// runs on the UI thread and returns an empty string on failure, which File.Exists rejects,
        /// so the error message is shown.
        /// </summary>
        private void btn_cloud_restore_click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var item=button.DataContext as ApiFileBackup;
            string file=FileSystem.pathTemp("cloud-restore.zip");
            var status=new BackupInBrilatra().download(file,item.url);
            if (!System.IO.File.Exists(status))
            {
                MessageBoxC.Show("فایل بکاپ صحیح نمی باشد");
            }else
            {
                BackupHelper.restore(status);
            }
        }

        private void bk_status_change_click(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem typeItem = input_backup_type.SelectedItem as ComboBoxItem;
            ComboBoxItem typeCloudItem = input_backupcloud_type.SelectedItem as ComboBoxItem;
            // Nothing is saved until both combos have a selection; then both periods are written
            // together.
            if (typeItem == null || typeCloudItem == null)
            {
                return;
            }
            SettingModel.set("backup_type", typeItem.Tag.ToString());
            SettingModel.set("backup_cloud_type", typeCloudItem.Tag.ToString());
        }





    }
}
