using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Dashboard.Views;
using HandyControl.Controls;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// The foot of the menu: about, contact and the version. checkUpdate (called by AboutPage) asks the
    /// vendor for the latest version and keeps its download url, which startUpdate hands to Updater.exe.
    /// </summary>
    public partial class MenuBottomDashboard : UserControl
    {
        public ApiAppVersion lastVersion;

        public MenuBottomDashboard()
        {
            InitializeComponent();
            label_version.Text = "نسخه " + CoreHelper.getVersion();
        }

        /// <summary>
        /// True when the vendor's version is newer than this one.
        /// </summary>
        public bool checkUpdate()
        {
            var res = Api.get<ApiAppVersion>("/app/version", new() { { "version", CoreHelper.getVersion() } });
            if (!res.status_200 || string.IsNullOrEmpty(res.file_url)) return false;
            lastVersion = res;
            return Version.TryParse(res.version, out var remote) && remote > Version.Parse(CoreHelper.getVersion());
        }

        /// <summary>
        /// Runs Updater.exe with the download url and this program's exe name, then exits.
        /// </summary>
        public void startUpdate()
        {
            if (lastVersion == null || string.IsNullOrEmpty(lastVersion.file_url))
            {
                MessageBoxC.Show("فایل به‌روزرسانی پیدا نشد");
                return;
            }
            string exe = System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Updater.exe", $"\"{lastVersion.file_url}\" \"{exe}\"");
            Environment.Exit(0);
        }

        private void btn_about_click(object sender, RoutedEventArgs e)
        {
            Dialog.Show(new AboutPage());
        }

        private void btn_contact_click(object sender, RoutedEventArgs e)
        {
            Dialog.Show(new ContectPage());
        }
    }
}
