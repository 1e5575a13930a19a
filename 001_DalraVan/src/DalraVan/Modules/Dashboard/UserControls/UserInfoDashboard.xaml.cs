using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// The logged-in user at the top of the menu, and the button that folds the menu.
    /// </summary>
    public partial class UserInfoDashboard : UserControl
    {
        public UserInfoDashboard()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                var user = global::Modules.Login.Auth.user();
                label_name.Text = user?.full_name;
                label_mobile.Text = user?.mobile;
            };
        }

        private void btn_toggle_menu_click(object sender, RoutedEventArgs e)
        {
            Router.getWindow().toggleMenu();
        }
    }
}
