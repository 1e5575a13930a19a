using Microsoft.Win32;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using HandyControl.Data;
using System.Security.Claims;

namespace DalraVan.Modules.Core.Views
{
    /// <summary>
    /// Interaction logic for PrintDesign.xaml
    /// </summary>
    public partial class PrintDesign : Window
    {
        /// <summary>
        /// Window that previews typed HTML in a web control. On every text change it writes
        /// Internet Explorer page-setup values (0.1 margins, empty header and footer) under the
        /// current user's registry, then shows the HTML.
        /// </summary>
        public PrintDesign()
        {
            InitializeComponent();
        }

        private void html_change(object sender, TextChangedEventArgs e)
        {
            var BasePath = @"Software\Microsoft\Internet Explorer\PageSetup";


            bool Modify = true;


            // The key is opened writable. If it is absent, nothing is created and the settings
            // step is skipped.
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(BasePath, Modify);

            if (rk != null)
            {
                rk.SetValue("margin_bottom", 0.1);
                rk.SetValue("margin_top", 0.1);
                rk.SetValue("margin_right", 0.1);
                rk.SetValue("margin_left", 0.1);

                rk.SetValue("header", "");
                rk.SetValue("footer", "");
            }



            // Empty text returns here, so whatever was shown before stays on screen.
            if (html.Text == "")
            {
                return;
            }

            web.NavigateToString(html.Text);
        }
    }
}
