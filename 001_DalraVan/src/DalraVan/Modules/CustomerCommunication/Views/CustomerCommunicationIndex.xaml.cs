/*
 * Lists customer requests in a grid and sends each row button to an edit, delete, share,
 * matching-estate or subscription page. The constructor reads the license flags first, then builds
 * the column-visibility map, then loads the grid. refreshGrid rebuilds the whole query each time
 * it runs, from the shared search text, the network flag and the current user. The page is its own
 * DataContext, and its properties raise PropertyChanged, so XAML bindings to fields, isNetwork and
 * isProUp update when these are reassigned.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using HandyControl.Tools;
using SqlKata;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EstateSubscription.Views;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Login.Model;
using System.ComponentModel;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Estate.Views.Estate;
using DalraVan.Modules.Permission.Classes;
using Modules.Login;
namespace DalraVan.Modules.CustomerCommunication.Views
{
    /// <summary>
    /// Interaction logic for CustomerCommunicationIndex.xaml
    /// </summary>
    public partial class CustomerCommunicationIndex : Page, INotifyPropertyChanged
    {
        private bool _isNetwork;
        private bool _isProUp;
        /// <summary>
        /// Column key to visibility flag. refreshFields replaces this whole object instead of
        /// editing it, so bindings see a new value.
        /// </summary>
        private Dictionary<string, bool> _fields;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool isNetwork
        {
            get => _isNetwork;
            set
            {
                _isNetwork = value;
                OnPropertyChanged(nameof(isNetwork));
            }
        }

        public bool isProUp
        {
            get => _isProUp;
            set
            {
                _isProUp = value;
                OnPropertyChanged(nameof(isProUp));
            }
        }


        public Dictionary<string, bool> fields
        {
            get => _fields;
            set
            {
                _fields = value;
                OnPropertyChanged(nameof(fields));
            }
        }


        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        /// <summary>
        /// Current search text. An empty string means refreshGrid applies no text filter.
        /// </summary>
        private string search = "";

        public CustomerCommunicationIndex()
        {
            InitializeComponent();
            DataContext = this;

            // isNetwork must be set before refreshGrid, which reads it to decide on the sharing
            // filter. isProUp must be set before refreshFields, which reads it.
            isNetwork = LicenseHelper.isNetwork();
            isProUp = LicenseHelper.isProUp();
            refreshFields();
            refreshGrid();
        }

        protected void refreshFields()
        {
            var dict = CustomerCommunicationGridFields.visibleMap();
            // For example, if the stored map has divar_count true but the license is not ProUp,
            // the column is still hidden.
            if (!isProUp)
            {
                dict["divar_count"] = false;
            }
            // Assigning the property, rather than editing the old dictionary, is what raises
            // PropertyChanged for the column bindings.
            fields = dict;
        }

        private void btn_grid_fields_click(object sender, RoutedEventArgs e)
        {
            var items = CustomerCommunicationGridFields.itemsWithState();
            var dialog = new EstateGridFieldsForm(
                "فیلدهای نمایشی لیست درخواست ها",
                "هر فیلدی که تیک بخورد در لیست درخواست های مشتری نمایش داده می شود. این تنظیم فقط روی همین دستگاه اعمال می شود.",
                items,
                list => CustomerCommunicationGridFields.save(list)
            );
            // The dialog saves through the callback above. Reloading the map when it closes
            // applies the saved choices to the grid.
            dialog.callbackClose = () => refreshFields();
            HandyControl.Controls.Dialog.Show(dialog, "");
        }

        private void btn_sms_click(object sender, RoutedEventArgs e)
        {
            // Uses the selected rows if there are any, otherwise every row now in the grid. While
            // a search is active, only the filtered rows are sent.
            IEnumerable<CustomerCommunicationModel> reqs = item_grid.SelectedItems.Count > 0
                ? item_grid.SelectedItems.Cast<CustomerCommunicationModel>()
                : item_grid.Items.Cast<CustomerCommunicationModel>();

            var recipients = reqs
                .Select(r => new Modules.Notification.Classes.Recipient("requests", r.id, r.name, r.tel))
                .ToList();

            Core.Router.Navigate(new Notification.Views.SmsBulkSend(recipients), true);
        }

        protected void refreshGrid()
        {
            UserModel modeUser = new UserModel();
            CustomerCommunicationModel modelReq = new CustomerCommunicationModel();

            // The users table is joined only to read the creator's full name as by_user_full_name.
            // The left join keeps requests whose user_id has no matching user, with that name
            // null.
            List<string> columns = new List<string> {
              $"{modelReq.table}.*",
              $"{modeUser.table}.full_name as by_user_full_name",
            };

            item_grid.ItemsSource = new CustomerCommunicationModel()
              .Query()
              .OrderByDesc($"{modelReq.table}.id")
              .When(search != "", q =>
              {
                  // With the text "ali", a row matches when its name, tel or description contains
                  // it, through LIKE '%ali%'. The three ORs are grouped so they do not mix with
                  // the sharing conditions.
                  q.Where(q2 =>
                  {
                      q2.OrWhereLike($"{modelReq.table}.name", $"%{search}%");
                      q2.OrWhereLike($"{modelReq.table}.tel", $"%{search}%");
                      q2.OrWhereLike($"{modelReq.table}.description", $"%{search}%");
                      return q2;
                  });
                  return q;
              })
              .When(
                isNetwork && SettingModel.getBool("share_data", false),
                q =>
                {
                    return q.Where(qb =>
                    {
                        // For role_id 0 the group is returned empty, which adds no condition, so
                        // that user sees every row.
                        if (Auth.user().role_id == 0)
                        {
                            return qb;
                        }
                        // For any other user, a row is shown when its id is shared to that user in
                        // the share table, or when that user created it.
                        qb.OrWhereIn(
                            $"{modelReq.table}.id",
                            new CustomerCommunicationShareModel().Query()
                            .Where("user_id", Auth.userId).Select("customer_communiction_id")
                        );
                        qb.OrWhere($"{modelReq.table}.user_id", Auth.userId);
                        return qb;
                    });
                }
              )
              .LeftJoin(modeUser.table, (q) => q.On($"{modeUser.table}.id", $"{modelReq.table}.user_id", "="))
              .Select(columns)
              .Get<CustomerCommunicationModel>();
        }


        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            Button element = (Button)sender;
            CustomerCommunicationModel model = (CustomerCommunicationModel)element.DataContext;

            // When canMessage returns true, the handler stops without deleting. The check uses the
            // row's creator id.
            if (PermissionHelper.canMessage("CustomerCommunication.Delete", model.user_id))
            {
                return;
            }

            MessageBoxResult messageBoxResult = HandyControl.Controls.MessageBox.Show("آیا از حذف این درخواست مطمئن هستید", "حذف درخواست", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            // The delete happens only after a Yes answer, and the grid is then reloaded so the row
            // disappears.
            model.delete();
            refreshGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button element = (Button)sender;
            CustomerCommunicationModel model = (CustomerCommunicationModel)element.DataContext;

            if (PermissionHelper.canMessage("CustomerCommunication.Edit", model.user_id))
            {
                return;
            }

            CustomerCommunicationForm form = new CustomerCommunicationForm(model);
            Router.Navigate(form, true);
        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            // A new request has no owner to compare, so only the permission name is passed.
            if (PermissionHelper.canMessage("CustomerCommunication.Create"))
            {
                return;
            }

            CustomerCommunicationForm form = new CustomerCommunicationForm();
            Router.Navigate(form, true);
        }

        private void search_start(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            // The term from the search bar replaces the previous one, and the grid is queried
            // again.
            search = e.Info;
            refreshGrid();
        }
        private void btn_item_find_click(object sender, RoutedEventArgs e)
        {
            Button element = (Button)sender;
            CustomerCommunicationModel model = (CustomerCommunicationModel)element.DataContext;

            // Opens the matching-estate page for this request. False is passed here, where the
            // edit and new buttons pass true.
            Router.Navigate(new CustomerCommunicationEstate(model), false);
        }

        private void btn_item_share_click(object sender, RoutedEventArgs e)
        {
            Button element = sender as Button;
            dynamic model = element.DataContext;
            // Only the creator of the request may share it. Anyone else gets a message and no
            // dialog.
            if (model.user_id != Auth.userId)
            {
                MessageBoxC.ShowOk("این درخواست را شما ایجاد نکرده اید");
                return;
            }

            CustomerCommunicationShareFormData formData = new CustomerCommunicationShareFormData(model.id);
            HandyControl.Controls.Dialog.Show(formData);
        }

        private void btn_item_files_click(object sender, RoutedEventArgs e)
        {
            Button element = sender as Button;
            dynamic model = element.DataContext;

            // The subscription page needs a city, so requests without estate_city_id are stopped
            // here.
            if (model.estate_city_id == null)
            {
                MessageBoxC.ShowOk("لطفا برای درخواست شهر و استان انتخاب کنید");
                return;
            }

            Router.Navigate(new EstateSubscriptionItems(model), true);
        }

        private void btn_crawl_all_click(object sender, RoutedEventArgs e)
        {
            // A new, empty model is passed in place of a row, unlike the per-row files button.
            Router.Navigate(new EstateSubscriptionItems(new CustomerCommunicationModel()), true);
        }

    }
}
