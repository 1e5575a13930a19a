/*
 * Dashboard page whose code-behind only loads its XAML, so all its content comes from the markup.
 */
using DalraVan.Modules.Core;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Dashboard.Views
{
    /// <summary>
    /// Interaction logic for DashboardIndex.xaml
    /// </summary>
    public partial class DashboardIndex : Page
    {
        public DashboardIndex()
        {
            InitializeComponent();

        }
    }
}
