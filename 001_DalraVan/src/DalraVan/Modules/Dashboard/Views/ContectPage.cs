/*
 * Contact panel whose two buttons each open a fixed external site through CoreHelper.openLink. It
 * holds no state and does nothing beyond InitializeComponent.
 */
using DalraVan.Modules.Core.Classes;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Dashboard.Views
{
    /// <summary>
    /// Interaction logic for ContectPage.xaml
    /// </summary>
    public partial class ContectPage : Border
    {
        public ContectPage()
        {
            InitializeComponent();
        }

        private void btn_site_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://estate-app.example");
        }
        private void btn_site_soft_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://software-maker.example");
        }

    }
}
