/*
 * Dashboard panel listing the ten most recent customer communication records, each of which opens
 * its edit form when clicked. If the user lacks the CustomerCommunication permission, the
 * constructor hides the panel. Otherwise it starts refreshGrid on a background task, and
 * refreshGrid runs the query off the UI thread, then hands the result to CoreHelper.ui to bind
 * eventItems.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.CustomerCommunication.Views;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Setting.Model;
using Modules.Login;
using SqlKata;
using SqlKata.Execution;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// Interaction logic for CustomerCommunicationDashboard.xaml
    /// </summary>
    public partial class CustomerCommunicationDashboard : UserControl
    {
        public CustomerCommunicationDashboard()
        {
            InitializeComponent();

            if (PermissionHelper.can("CustomerCommunication"))
            {
                Task.Run(refreshGrid);
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

        }




        public void refreshGrid()
        {

            // On a networked database with share_data on, a user whose role_id is not 0 sees only
            // their own records or ones shared with them. The nested Where keeps both OrWhere
            // clauses grouped together.
            var lastItems = new CustomerCommunicationModel().Query().OrderByDesc("id").When(DB.isNetwork && SettingModel.getBool("share_data"), q => q.Where(qb =>
                  {
                      if (Auth.user().role_id == 0) return qb;
                      qb.OrWhereIn("id", new CustomerCommunicationShareModel().Query().Where("user_id", Auth.userId).Select("customer_communiction_id"));
                      qb.OrWhere("user_id", Auth.userId);
                      return qb;
                  })).Limit(10).Get<CustomerCommunicationModel>();


            CoreHelper.ui(() =>
            {
                if (lastItems != null)
                    eventItems.ItemsSource = lastItems;
            });

        }




        private void btn_item_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The row's model comes from the clicked button's DataContext and is passed to a new
            // form, which Router then navigates to.
            var model = btn.DataContext as CustomerCommunicationModel;
            CustomerCommunicationForm eForm = new(model);
            Router.Navigate(eForm, true);
        }




    }
}
