/*
 * Panel that displays the current version from CoreHelper.getVersion and has one button that opens
 * the application's update web page.
 */
using DalraVan.Modules.Core.Classes;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Dashboard.Views
{
    /// <summary>
    /// Interaction logic for UpdateSuccessPage.xaml
    /// </summary>
    public partial class UpdateSuccessPage : Border
    {
        public UpdateSuccessPage()
        {
            InitializeComponent();
            label_version.Text = CoreHelper.getVersion();
            
        }

        private void btn_site_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://estate-app.example/update-app");
        }
    }
}
