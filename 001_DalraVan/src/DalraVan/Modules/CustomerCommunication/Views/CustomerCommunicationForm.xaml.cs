/*
 * Drives a WPF page for creating or editing a customer request, keeping the bound model in
 * formData and a snapshot of the passed-in record in formDataMain. The constructor fills the
 * request-type lists and reminder state, then loads enum combo boxes, zone lists and feature
 * checkboxes from the database. Selecting a state or city loads the next zone level into the
 * following list. On save, insertItem checks permissions and required fields, then writes the
 * record, its features, its reminder and, on a networked database, its share list. Share rows that
 * are added or removed stay in memory until that save.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.CustomerCommunication.Model.Traits;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.Estate;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Zone.Model;
using DalraVan.Modules.Zone.Views;
using HandyControl.Controls;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.CustomerCommunication.Views
{
    /// <summary>
    /// Interaction logic for CustomerCommunicationForm.xaml
    /// </summary>
    public partial class CustomerCommunicationForm : Page
    {
        /// <summary>
        /// The passed model itself becomes formData, so edits go straight into the caller's object;
        /// the clone keeps the values as they were before binding. DataContext is set before
        /// InitializeComponent so the XAML bindings attach to formData. flagLoadingFirst stays true
        /// until all lists are filled, so selection events raised during setup do not rebuild the
        /// subtype list.
        /// </summary>
        public CustomerCommunicationForm(CustomerCommunicationModel data = null)
        {
            if (data != null)
            {
                formDataMain = (CustomerCommunicationModel)data.Clone();
            }

            formData = data;
            if (formData == null)
            {
                formData = new CustomerCommunicationModel();
            }

            this.DataContext = formData;

            InitializeComponent();

            if (formData.id != 0)
            {
                fillForm();
            }
            else
            {
                handleSelectedType();
            }
            setInputs();
            fillInputs();
            flagLoadingFirst = false;
        }

        /// <summary>
        /// Rows bound to the share list; they are written only by onSaveShare.
        /// </summary>
        public ObservableCollection<CustomerCommunicationShareModel> shareItems { get; } = new ObservableCollection<CustomerCommunicationShareModel>();
        /// <summary>
        /// Share rows removed in the UI and waiting to be deleted on save.
        /// </summary>
        public List<CustomerCommunicationShareModel> shareRemove = new List<CustomerCommunicationShareModel>();
        /// <summary>
        /// Used as a query handle for enum groups and for findByKey; it carries no record data.
        /// </summary>
        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        protected Dictionary<string, IEnumerable<EstateEnumItemModel>> _comboBoxItems = new Dictionary<string, IEnumerable<EstateEnumItemModel>>();
        public Action callbackClose = null;
        /// <summary>
        /// One checkbox wrapper per "estate_features" item, filled once by fillInputs and saved one
        /// by one after the record.
        /// </summary>
        public List<CheckBoxFeatures> estateFeatures = new List<CheckBoxFeatures>();
        protected bool flagLoadingFirst = true;
        private CustomerCommunicationModel formData = null;
        /// <summary>
        /// Only set when a model was passed in; fillForm reads request_type2 from it.
        /// </summary>
        private CustomerCommunicationModel formDataMain = null;
        private ReminderModel reminder = null;

        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();

        /// <summary>
        /// Pairs each feature item with its stored feature row, which is null for new records or
        /// unchecked features. Entries are appended, so a second call would duplicate the
        /// checkboxes.
        /// </summary>
        protected void fillInputs()
        {
            foreach (EstateEnumItemModel item in newGroup.findByKey("estate_features").items())
            {
                CustomerCommunictionFeatureModel estateFeature = null;
                if (formData.id != 0)
                {
                    estateFeature = formData.features().FirstOrDefault(q => q.item_id == item.id);
                }

                estateFeatures.Add(new CheckBoxFeatures(item, estateFeature));
            }

            input_estate_features.ItemsSource = estateFeatures;
        }

        /// <summary>
        /// Loads every enum group and item in two queries, then each combo box filters from those
        /// lists. Each lambda is used only for new records, to write the default item into
        /// formData.
        /// </summary>
        protected void setInputs()
        {
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();
            estateEnumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>();
            setComboBoxItems(input_condition_building, "condition_building", (EstateEnumItemModel val) => formData.estate_condition_building = val);
            setComboBoxItems(input_type_estate, "type_estate", (EstateEnumItemModel val) => formData.estate_type_estate = val);
            setComboBoxItems(input_direction, "direction", (EstateEnumItemModel val) => formData.estate_direction = val);
            setComboBoxItems(input_view, "view", (EstateEnumItemModel val) => formData.estate_view = val);
            setComboBoxItems(input_floor_covering, "floor_covering", (EstateEnumItemModel val) => formData.estate_floor_covering = val);
            setComboBoxItems(input_kitchen_service, "kitchen_service", (EstateEnumItemModel val) => formData.estate_kitchen_service = val);
            setComboBoxItems(input_water, "water", (EstateEnumItemModel val) => formData.estate_water = val);
            setComboBoxItems(input_power, "power", (EstateEnumItemModel val) => formData.estate_power = val);
            setComboBoxItems(input_gas, "gas", (EstateEnumItemModel val) => formData.estate_gas = val);
            setComboBoxItems(input_wall, "wall", (EstateEnumItemModel val) => formData.estate_wall = val);
            setComboBoxItems(input_estate_tel, "tel", (EstateEnumItemModel val) => formData.estate_tel = val);
            setComboBoxItems(input_total_area_type, "total_area_type", (EstateEnumItemModel val) => formData.estate_total_area_type = val);
            // Only top-level zones, those with no parent, are offered as states.
            input_state.ItemsSource = new ZoneModel().Query().WhereNull("parent_id").Get<ZoneModel>();
            if (formData.id != 0)
            {
                // A stored request shows its state and city; selecting them fills the city and
                // zone lists.
                var state = ((IEnumerable<ZoneModel>)input_state.ItemsSource).FirstOrDefault(i => i.id == formData.estate_state_id);
                if (state != null)
                    input_state.SelectedItem = state;
                // The city list may still be empty here if no state matched, hence the
                // null-conditional lookup.
                var city = (input_city.ItemsSource as IEnumerable<ZoneModel>)?.FirstOrDefault(i => i.id == formData.estate_city_id);
                if (city != null)
                    input_city.SelectedItem = city;
            }
            // On a non-networked database the share box is hidden, and onSaveShare and fillForm
            // skip shares too.
            if (!Core.Database.DB.isNetwork)
            {
                box_share.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Expects estateEnumGroups to contain a group with this key. For a new record only the
        /// first item flagged is_default is passed to action, and nothing is set when no item is
        /// flagged.
        /// </summary>
        protected void setComboBoxItems(System.Windows.Controls.ComboBox comboBox, string key, Action<EstateEnumItemModel> action)
        {
            EstateEnumGroupModel group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList();
            if (formData.id != 0)
            {
                // A stored request keeps its own value: the list item with the stored id (the
                // bound property's name plus "_id") is selected instead of the default.
                var path = comboBox.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty).ParentBinding.Path.Path;
                var stored = ((List<EstateEnumItemModel>)comboBox.ItemsSource).FirstOrDefault(i => i.id == formData.getAttribute<int?>(path + "_id"));
                if (stored != null)
                    comboBox.SelectedItem = stored;
                return;
            }
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                if (item.is_default)
                {
                    action(item);
                    break;
                }
            }
        }

        private void state_selected(object sender, SelectionChangedEventArgs e)
        {
            // Reads the bound state from formData instead of the sender, then loads the cities
            // whose parent_id is that state's id.
            var data = formData.estate_state;
            if (data == null)
                return;
            input_city.ItemsSource = new ZoneModel().Query().Where("parent_id", data.id).Get<ZoneModel>();
        }

        private void city_selected(object sender, SelectionChangedEventArgs e)
        {
            var data = input_city.SelectedItem as ZoneModel;
            if (data == null)
                return;
            // Passes the stored zone id to activeItems so the request's current zone can be
            // included in the list.
            input_zone.ItemsSource = data.activeItems(formData.estate_zone_id);
        }

        private void btn_insert_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            insertItem();
        }

        /// <summary>
        /// insertItem returns true when it stops without saving, in which case the page stays open
        /// with its input. After a save, the index is navigated again and a fresh empty form that
        /// keeps the same close callback is opened on top.
        /// </summary>
        private void btn_insert_new_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (insertItem())
            {
                return;
            }

            var form = new CustomerCommunicationForm();
            form.callbackClose = this.callbackClose;
            Router.Navigate(new CustomerCommunicationIndex(), true);
            Router.Navigate(form);
        }

        /// <summary>
        /// Returns true when the save was stopped (permission message or missing field) and false
        /// once everything was written. Owner and creation time are set only for new records, so
        /// editing never changes who created the request.
        /// </summary>
        protected bool insertItem()
        {
            if (formData.id == 0)
            {
                formData.user_id = global::Modules.Login.Auth.userId;
                formData.created_at = Carbon.Now();
            }

            if (formData.id == 0)
            {
                // A true result from canMessage means the action is not allowed; the method stops
                // and reports failure.
                if (PermissionHelper.canMessage("CustomerCommunication.Create"))
                {
                    return true;
                }
            }
            else
            {
                if (PermissionHelper.canMessage("CustomerCommunication.Edit", formData.user_id))
                {
                    return true;
                }
            }

            formData.request_type = input_request_type.SelectedValue?.ToString();
            // request_type2 is overwritten only when a subtype is selected, so an empty selection
            // keeps the earlier value.
            if (input_request_type2.SelectedValue != null)
            {
                formData.request_type2 = input_request_type2.SelectedValue.ToString();
            }

            if (string.IsNullOrEmpty(formData.name))
            {
                Core.Classes.MessageBoxC.Show("نام و نام خانوادگی الزامی است");
                return true;
            }
            if (string.IsNullOrEmpty(formData.request_type))
            {
                Core.Classes.MessageBoxC.Show("نوع درخواستی الزامی است");
                return true;
            }
            // The record is saved first; features, reminder and shares are written afterwards
            // because they use formData and its id.
            formData.save<CustomerCommunicationModel>();
            estateFeatures.ForEach(item => item.save(formData));
            handleReminder();
            onSaveShare();

            Router.Navigate(new CustomerCommunicationIndex(), true);
            if (callbackClose != null)
            {
                callbackClose();
            }
            return false;
        }

        /// <summary>
        /// Pending removals are deleted first, then every remaining row, including ones already
        /// stored, is linked to this record's id and saved.
        /// </summary>
        public void onSaveShare()
        {
            if (!Core.Database.DB.isNetwork)
                return;
            shareRemove.ForEach(a => a.delete());
            foreach (CustomerCommunicationShareModel item in shareItems)
            {
                item.customer_communiction_id = formData.id;
                item.save<CustomerCommunicationShareModel>();
            }
        }

        /// <summary>
        /// Unchecking the reminder box deletes any reminder tied to this record. Otherwise the
        /// reminder loaded in fillForm is reused, so an existing reminder is updated rather than
        /// duplicated. The reminder is always a single-run (TYPE_ONE) item that ends on the chosen
        /// date.
        /// </summary>
        protected void handleReminder()
        {
            if (!input_reminder_bool.IsChecked.Value)
            {
                new ReminderModel().removeByModel(formData);
                return;
            }
            if (reminder == null)
            {
                reminder = new ReminderModel();
            }
            reminder.user_id = global::Modules.Login.Auth.userId;

            reminder.end_date = input_date_end.SelectedDateTime.convertObject();
            reminder.table_name = formData.table;
            reminder.table_id = formData.id;
            reminder.title = "یادآوری درخواست مشتری";
            reminder.status = true;
            reminder.cat_name = "درخواست مشتریان";
            reminder.type = ReminderModel.TYPE_ONE;
            reminder.description = "مشتری: " + formData.name;
            new ReminderModel().insertUpdateByModel(reminder);
        }

        /// <summary>
        /// The reminder checkbox is checked exactly when a reminder exists for this record.
        /// </summary>
        protected void fillForm()
        {
            reminder = new ReminderModel().findByModel(formData);
            input_reminder_bool.IsChecked = false;
            if (reminder != null)
            {
                input_reminder_bool.IsChecked = true;
            }
            // Items are matched by their Tag string against the stored request type.
            input_request_type.SelectedItem = input_request_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == formData.request_type);

            // The subtype list is rebuilt for the stored type before its selection is restored,
            // because addType2 clears the list.
            addType2(formData.request_type);
            input_request_type2.SelectedItem = input_request_type2.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == formDataMain.request_type2);

            
            if (Core.Database.DB.isNetwork)
            {
                foreach (CustomerCommunicationShareModel item in formData.share())
                {
                    shareItems.Add(item);
                }
            }
        }

        /// <summary>
        /// A city must be chosen first, because the new zone is created under that city.
        /// </summary>
        private void addZone(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!formData.estate_city_id.HasValue)
            {
                Core.Classes.MessageBoxC.Show("شهر مورد نظر خود را انتخاب کنید");
                return;
            }

            var form = new FormZone(formData.estate_city);
            Dialog.Show(form);
            // After the zone dialog closes, the zone list is reloaded from the selected city so
            // the new zone appears.
            form.callbackClose = () =>
            {
                var data = input_city.SelectedItem as ZoneModel;
                if (data == null)
                    return;
                input_zone.ItemsSource = data.activeItems(formData.estate_zone_id);
            };
        }

        private void btn_del_share_click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Each row's button has the share row as its DataContext.
            CustomerCommunicationShareModel dataModel = (CustomerCommunicationShareModel)button.DataContext;
            MessageBoxResult dialogResult = HandyControl.Controls.MessageBox.Show("آیا از حذف این کاربر مطمئن هستید  (" + dataModel.user.full_name + ")", "حذف کاربر از درخواست به اشتراک گذاشته شده", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if ((dialogResult != MessageBoxResult.Yes))
            {
                return;
            }

            // The row only leaves the visible list here; the database delete waits for
            // onSaveShare.
            shareRemove.Add(dataModel);
            shareItems.Remove(dataModel);
        }

        private void btn_new_share_click(object sender, System.Windows.RoutedEventArgs e)
        {
            var form = new EstateShareForm(0);
            Dialog.Show(form);
            // The dialog returns a user id; a user who is already in the list is not added twice.
            form.callbackClose = (int userId) =>
            {
                CustomerCommunicationShareModel item = shareItems.Where(u => u.user_id == userId).FirstOrDefault();
                if (item == null)
                {
                    shareItems.Add(new CustomerCommunicationShareModel() { user_id = userId });
                }
            };
        }

        private void change_type(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes raised while the constructor is still filling the form.
            if (flagLoadingFirst)
                return;
            handleSelectedType();

        }

        /// <summary>
        /// Returns without change when the subtype list or the main type selection is absent.
        /// </summary>
        protected void handleSelectedType()
        {
            if (input_request_type2 == null)
                return;
            ComboBoxItem item = input_request_type.SelectedItem as ComboBoxItem;
            if (item == null)
                return;
            addType2(item.Tag.ToString());
        }

        /// <summary>
        /// Rebuilds the subtype list for a main type: "mortgage_rent" gives three choices and
        /// "sale" gives two. Any other value leaves the list empty.
        /// </summary>
        public void addType2(string selected)
        {
            input_request_type2.Items.Clear();
            switch (selected)
            {
                case "mortgage_rent":
                    input_request_type2.Items.Add(new ComboBoxItem() { Tag = "residential", Content = "مسکونی" });
                    input_request_type2.Items.Add(new ComboBoxItem() { Tag = "commercial-property", Content = "اداری و تجاری" });
                    input_request_type2.Items.Add(new ComboBoxItem() { Tag = "temporary", Content = "کوتاه‌مدت" });
                    break;
                case "sale":
                    input_request_type2.Items.Add(new ComboBoxItem() { Tag = "residential", Content = "مسکونی" });
                    input_request_type2.Items.Add(new ComboBoxItem() { Tag = "commercial-property", Content = "اداری و تجاری" });
                    break;
            }
        }


    }
}
