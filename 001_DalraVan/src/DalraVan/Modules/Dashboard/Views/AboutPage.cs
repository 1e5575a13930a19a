/*
 * About panel that shows the running version, scales itself by the local window_size setting and
 * opens external links. It also runs update checks through the main window's MenuBottomDashboard.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalraVan.Modules.Dashboard.Views
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : Border
    {
        public AboutPage()
        {
            InitializeComponent();
            label_version.Text = CoreHelper.getVersion();
            setSizeWindow();

        }
        public void setSizeWindow()
        {
            // window_size defaults to "1", which means no scaling, while 1.25 enlarges the panel
            // by a quarter on both axes. A LayoutTransform makes the surrounding layout account
            // for the new size.
            var scale = double.Parse(SettingLocalModel.get("window_size", "1"));
            ScaleTransform scaleTransform = new ScaleTransform(scale, scale);
            this.LayoutTransform = scaleTransform;
        }

        private void btn_site_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://estate-app.example");
        }
        private void btn_site_soft_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://software-maker.example");
        }

        private void telegram_click(object sender, MouseButtonEventArgs e)
        {
            CoreHelper.openLink("https://t.me/estate_app_channel");
        }
        private void btn_check_version(object sender, RoutedEventArgs e)
        {
            // The boolean from checkUpdate picks the branch. True asks the user to confirm and
            // runs startUpdate only after a yes; false shows a message that no update is
            // available.
            if (Core.Router.getWindow().MenuBottomDashboard.checkUpdate())
            {
                MessageBoxC.ShowYesNo("✨ یک به‌روزرسانی جدید منتشر شده! \r\nآیا مایلید برنامه را همین حالا به نسخه‌ی جدید ارتقا دهید؟", () =>
                {
                    Core.Router.getWindow().MenuBottomDashboard.startUpdate();
                });
            }else
                MessageBoxC.Show("فعلاً به‌روزرسانی جدیدی در دسترس نیست.");


        }
        private void btn_fix_version(object sender, RoutedEventArgs e)
        {
            // checkUpdate is called first and its result is not consulted, so startUpdate runs
            // either way.
            Core.Router.getWindow().MenuBottomDashboard.checkUpdate();
            Core.Router.getWindow().MenuBottomDashboard.startUpdate();
        }
    }
}
