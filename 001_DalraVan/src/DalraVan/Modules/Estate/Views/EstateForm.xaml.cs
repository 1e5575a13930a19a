/*
 * Edits one estate record, either new or stored: it loads the record's lookups and child rows into
 * the page, keeps track of rows added and removed in the UI, and writes everything back on save.
 * The constructor runs the steps in a fixed order. It chooses formData or the default zones, binds
 * it, fills the combo boxes, loads the owners, fills features, floors, shares and files, sets the
 * owner buttons and share visibility, then loads the reminder. Floors, shares and files each have
 * a shown collection and a removal list, and the database is only touched when saving. Saving
 * first runs insertItem on the UI thread, which validates, checks permission, saves the estate row
 * and then its dependents. It then copies files on a worker thread before navigating away. Two
 * flags mute handlers during setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Traits;
using Microsoft.Win32;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.Owner;
using DalraVan.Modules.Zone.Views;
using DalraVan.Modules.Zone.Model;
using Modules.Login;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Views.Estate;
using DalraVan.Modules.CustomerCommunication.Views;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Setting.Model;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = HandyControl.Controls.MessageBox;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;

namespace DalraVan.Modules.Estate.Views
{
    /// <summary>
    /// Interaction logic for EstateForm.xaml
    /// </summary>
    public partial class EstateForm : Page
    {
        /// <summary>
        /// Called after a successful save, just before navigating away. Both save buttons call it,
        /// and the save-and-new path also hands it to the next form.
        /// </summary>
        public Action callBackClose = null;
        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        /// <summary>
        /// Item lists for multi-select boxes, keyed by enum group key and written by
        /// setCheckComboBoxItems.
        /// </summary>
        protected Dictionary<string, IEnumerable<EstateEnumItemModel>> _comboBoxItems = new Dictionary<string, IEnumerable<EstateEnumItemModel>>();
        /// <summary>
        /// Floor rows shown on the page; removed rows move to floorItemRemoves, and onSaveFloors
        /// applies both lists only when the estate is saved.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EstateFloorModel> floorItems { get; } = new System.Collections.ObjectModel.ObservableCollection<EstateFloorModel>();
        public List<EstateFloorModel> floorItemRemoves = new List<EstateFloorModel>();
        /// <summary>
        /// One checkbox wrapper per item of the estate_features group; each one saves itself
        /// against formData after the estate row has an id.
        /// </summary>
        public List<CheckBoxFeatures> estateFeatures = new List<CheckBoxFeatures>();
        /// <summary>
        /// Only filled when DB.isNetwork is true, matching the share box that init hides otherwise.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EstateShareModel> estateShareItems { get; } = new System.Collections.ObjectModel.ObservableCollection<EstateShareModel>();
        public List<EstateShareModel> estateShareRemove = new List<EstateShareModel>();
        /// <summary>
        /// Rows with id 0 are files picked in this session that are not yet copied; onSaveFiles
        /// copies and saves them, while other rows came from the database.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EstateFileModel> estateFiles { get; } = new System.Collections.ObjectModel.ObservableCollection<EstateFileModel>();
        public List<EstateFileModel> estateFileRemoves = new List<EstateFileModel>();
        public EstateModel formData = new EstateModel();
        /// <summary>
        /// Null when the estate has no stored reminder; saveReminder creates one when the checkbox
        /// asks for it.
        /// </summary>
        public ReminderModel reminder = null;
        /// <summary>
        /// True while setInputs chooses the initial direction tab, so GdirectionChange ignores the
        /// selection events this raises; it is cleared at the end of setInputs.
        /// </summary>
        private bool flagEstateDirectionType = true;
        /// <summary>
        /// True until the Loaded event, so handleSalePricePerMeter ignores key and selection events
        /// raised while the inputs are being filled.
        /// </summary>
        private bool flagInit = true;

        /// <summary>
        /// Loaded once in setInputs, so each setComboBoxItems call filters in memory instead of
        /// querying per box.
        /// </summary>
        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();

        /// <summary>
        /// A null item means a new estate; otherwise the given model is edited in place.
        /// </summary>
        public EstateForm(EstateModel item = null)
        {
            InitializeComponent();

            if (item != null)
            {
                formData = item;
            }
            else
            {
                // Only a new estate takes the default state, city and zone from settings.
                setDefaultZone();
            }
            // The binding is set before the fill steps that select items on bound controls.
            DataContext = formData;
            // loadOwners runs while input_owner is still empty, so the owner list starts with the
            // 50 newest owners.
            setInputs();
            loadOwners();
            fillInputs();
            handleBtnOwner();
            init();
            fillReminder();
            // Recalculation of the per-meter price is enabled only after the page has loaded.
            Loaded += (sender, e) =>
            {
                flagInit = false;
            };
        }

        /// <summary>
        /// Each id is null when its setting is missing, not numeric or not positive.
        /// </summary>
        protected void setDefaultZone()
        {
            formData.estate_state_id = defaultZoneId("estate_default_state_id");
            formData.estate_city_id = defaultZoneId("estate_default_city_id");
            formData.estate_zone_id = defaultZoneId("estate_default_zone_id");
        }

        /// <summary>
        /// For example, "12" gives 12, while "0", "" or "abc" give null.
        /// </summary>
        protected int? defaultZoneId(string key)
        {
            if (int.TryParse(SettingModel.get(key), out int id) && id > 0)
            {
                return id;
            }
            return null;
        }

        /// <summary>
        /// On a non-network database the share box is hidden, and fillInputs loads no shares in
        /// that case either.
        /// </summary>
        public void init()
        {
            if (!DB.isNetwork)
            {
                box_share.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Exactly one owner button is visible: "new" when owner_id is 0, "edit" otherwise.
        /// owner_change calls this again whenever the selection changes.
        /// </summary>
        public void handleBtnOwner()
        {
            btnEditOwner.Visibility = Visibility.Collapsed;
            btnNewOwner.Visibility = Visibility.Collapsed;
            if (formData.owner_id == 0)
            {
                btnNewOwner.Visibility = Visibility.Visible;
            }
            else
            {
                btnEditOwner.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds one checkbox per feature item, paired for a stored estate with its saved feature
        /// row, or null if there is none. A new estate stops after the features and the created_at
        /// default because it has no floors, shares or files yet.
        /// </summary>
        protected void fillInputs()
        {
            foreach (var item in newGroup.findByKey("estate_features").items())
            {
                EstateFeatureModel feature = null;
                if (formData.id != 0)
                {
                    feature = formData.features().Where(q => q.item_id == item.id).FirstOrDefault();
                }
                estateFeatures.Add(new CheckBoxFeatures(item, feature));
            }

            input_estate_features.ItemsSource = estateFeatures;

            // Year 1 is the value of a DateTime that was never set, so an unset creation time
            // becomes the current time.
            if (formData.created_at.Year == 1)
            {
                formData.created_at = Carbon.Now();
            }

            if (formData.id == 0)
            {
                return;
            }
            foreach (var item in formData.floors())
            {
                floorItems.Add(item);
            }
            if (DB.isNetwork)
            {
                foreach (var item in formData.share())
                {
                    estateShareItems.Add(item);
                }
            }
            foreach (var item in formData.files())
            {
                estateFiles.Add(item);
                // On a network database, a file whose path FileSystemNetwork.exists does not find
                // gets a fixed status text in its server column.
                if (DB.isNetwork)
                {
                    if (!FileSystemNetwork.exists(item.path))
                    {
                        item.server = "دانلود نشده";
                    }
                }

            }
        }
        /// <summary>
        /// The checkbox and picker are reset first, so a missing reminder leaves them unchecked and
        /// empty.
        /// </summary>
        protected void fillReminder()
        {
            reminder = new ReminderModel().findByModel(formData);
            input_reminder_bool.IsChecked = false;
            input_reminder.SelectedDateTime = null;
            if (reminder != null)
            {
                input_reminder_bool.IsChecked = true;
                input_reminder.SelectedDateTime = reminder.end_date;
            }
        }
        /// <summary>
        /// Binds every single-select box to its enum group together with a setter. setComboBoxItems
        /// uses the setter only to apply a new estate's default.
        /// </summary>
        protected void setInputs()
        {
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();
            estateEnumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>();

            setComboBoxItems(input_condition_building, "condition_building", val => formData.estate_condition_building = val);
            setComboBoxItems(input_type_estate, "type_estate", val => formData.estate_type_estate = val);
            setComboBoxItems(input_direction, "direction", val => formData.estate_direction = val);
            setComboBoxItems(input_view, "view", val => formData.estate_view = val);
            setComboBoxItems(input_floor_covering, "floor_covering", val => formData.estate_floor_covering = val);
            setComboBoxItems(input_kitchen_service, "kitchen_service", val => formData.estate_kitchen_service = val);
            setComboBoxItems(input_water, "water", val => formData.estate_water = val);
            setComboBoxItems(input_power, "power", val => formData.estate_power = val);
            setComboBoxItems(input_gas, "gas", val => formData.estate_gas = val);
            setComboBoxItems(input_tel, "tel", val => formData.estate_tel = val);
            setComboBoxItems(input_wall, "wall", val => formData.estate_wall = val);
            setComboBoxItems(input_total_area_type, "total_area_type", val => formData.estate_total_area_type = val);

            // The default key location is applied only while estate_key_location_id has no value.
            setComboBoxItems(input_key_location, "key_location", (val) =>
            {
                if (!formData.estate_key_location_id.HasValue)
                {
                    formData.estate_key_location = val;
                }
            });


            // The default floor item is applied only when estate_floor_id is null or 0.
            setComboBoxItems(input_floor, "floor", (val) =>
            {
                if (formData.estate_floor_id == null || formData.estate_floor_id == 0)
                {
                    formData.estate_floor_item = val;
                }
            });

            setComboBoxItems(input_density, "density", val => formData.sale_density = val);
            setComboBoxItems(input_selling_price_per_meter_based_on, "selling_price_per_meter_based_on", val => formData.sale_price_per_meter_based_on = val);
            setComboBoxItems(input_selling_type_document, "selling_type_document", val => formData.sale_type_document = val);

            // The multi-select mortgage/rent/transfer box uses the cached group list; its saved
            // choices are restored below.
            setCheckComboBoxItems(input_mortgagerent_rent_transfer, "mortgagerent_rent_transfer");

            // Zones with no parent are the states; cities and zones are filled later by
            // state_selected and city_selected.
            input_state.ItemsSource = new ZoneModel().Query().WhereNull("parent_id").Get<ZoneModel>();
            input_cat.ItemsSource = new EstateCatModel().Query().Get<EstateCatModel>();

            // Each saved link is matched by item id against the box's list, and a link whose item
            // is not in the list is skipped.
            foreach (var item in formData.mortgagerentRentTransferModel())
            {
                var items = input_mortgagerent_rent_transfer.ItemsSource;
                EstateEnumItemModel selectedItem = items.Cast<EstateEnumItemModel>().FirstOrDefault(i => i.id == item.item_id);
                if (selectedItem != null)
                {
                    input_mortgagerent_rent_transfer.SelectedItems.Add(selectedItem);
                }
            }

            // Each tab's Tag holds a direction type key. The stored key selects its tab; if no tab
            // matches, the first tab's key is written to formData.
            var oneTab = GdirectionTabs.Items.Cast<HandyControl.Controls.TabItem>().FirstOrDefault(item => item.Tag.ToString() == formData.estate_direction_type);
            if (oneTab != null)
            {
                GdirectionTabs.SelectedItem = oneTab;
            }
            else
            {
                formData.estate_direction_type = GdirectionTabs.Items.Cast<HandyControl.Controls.TabItem>().First().Tag.ToString();
            }
            // From here on, tab changes made by the user update formData.estate_direction_type.
            flagEstateDirectionType = false;
        }

        /// <summary>
        /// Fills the box with the items of the group named by key. A new estate passes the first
        /// item marked is_default to action; a stored estate keeps its own value, the list item
        /// with the id of the item its bound property holds.
        /// </summary>
        protected void setComboBoxItems(ComboBox comboBox, string key, Action<EstateEnumItemModel> action)
        {
            var group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList();
            if (formData.id != 0)
            {
                // The stored choice is found through the box's SelectedItem binding path: that
                // property is read from formData, and the list item with the same id is selected,
                // so the box holds an instance from its own ItemsSource.
                var path = comboBox.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty).ParentBinding.Path.Path;
                var stored = ((List<EstateEnumItemModel>)comboBox.ItemsSource).FirstOrDefault(i => i.id == formData.getAttribute<EstateEnumItemModel>(path)?.id);
                if (stored != null)
                    comboBox.SelectedItem = stored;
                return;
            }
            // New estate: only the first item marked is_default is passed to the setter.
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                if (item.is_default)
                {
                    action(item);
                    break;
                }
            }
        }

        /// <summary>
        /// With cache true, a repeated call for the same key reuses the stored list; in both cases
        /// the list used is written back to _comboBoxItems.
        /// </summary>
        protected void setCheckComboBoxItems(CheckComboBox comboBox, string key, bool cache = true)
        {
            IEnumerable<EstateEnumItemModel> items;
            if (cache && _comboBoxItems.ContainsKey(key))
            {
                items = _comboBoxItems[key];
            }
            else
            {
                items = newGroup.findByKey(key).items();
            }
            comboBox.ItemsSource = _comboBoxItems[key] = items;
            // Only a new estate gets the default; a stored one shows its saved choices.
            if (formData.id != 0) return;
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                if (item.is_default)
                {
                    comboBox.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Refills the city list from the children of the bound state, and does nothing when the
        /// state is not a ZoneModel, such as null.
        /// </summary>
        private void state_selected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (formData.estate_state is not ZoneModel state)
            {
                return;
            }

            input_city.ItemsSource = state.items();
        }

        /// <summary>
        /// Refills the zone list for the selected city, passing the current zone id to activeItems.
        /// </summary>
        private void city_selected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (input_city.SelectedItem is not ZoneModel city)
            {
                return;
            }
            input_zone.ItemsSource = city.activeItems(formData.estate_zone_id);
        }

        /// <summary>
        /// The dialog edits a clone, so closing it without saving leaves the row unchanged. On
        /// close, the row is replaced at the index of the original instance.
        /// </summary>
        private void btn_edit_floor_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var model = (EstateFloorModel)btn.DataContext;

            var vmClone = (EstateFloorModel)model.Clone();
            var win = new EstateFloorForm(vmClone);
            win.callbackClose = () =>
            {
                int index = floorItems.IndexOf(model);
                floorItems[index] = win.DataContext as EstateFloorModel;
            };
            Dialog.Show(win);
        }

        /// <summary>
        /// After confirmation, the floor moves to floorItemRemoves and is only deleted from the
        /// database in onSaveFloors.
        /// </summary>
        private void btn_del_floor_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var model = (EstateFloorModel)btn.DataContext;

            var messageBoxResult = MessageBox.Show("آیا از حذف این طبقه مطمئن هستید  (" + model.floor.name + ")", "حذف طبقه", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            floorItemRemoves.Add(model);
            floorItems.Remove(model);
        }

        /// <summary>
        /// The new floor from the dialog is appended when its callback runs.
        /// </summary>
        private void btn_new_floor_click(object sender, RoutedEventArgs e)
        {
            var win = new EstateFloorForm();
            win.callbackClose = () =>
            {
                floorItems.Add(win.formData);
            };
            Dialog.Show(win);
        }

        /// <summary>
        /// Seeds the new owner form from the search text. Text starting with "09" goes to mobile,
        /// "044" to tel, a first digit of 1 to 9 to national code, and anything else to name. For
        /// example, "0123" gives num 0 and goes to name, and "Ali" fails to parse and also goes to
        /// name.
        /// </summary>
        private void btn_new_owner_click(object sender, RoutedEventArgs e)
        {
            if (checkAcl())
            {
                return;
            }

            var newForm = new EstateOwnerForm();
            string n = input_owner.Text;
            int? num = null;
            // Empty text or a non-digit first character throws here; the exception is caught and
            // num stays null.
            try
            {
                num = int.Parse(n[0].ToString());
            }
            catch
            {

            }
            if (n.StartsWith("09"))
            {
                newForm.formData.mobile = n;
            }
            else if (n.StartsWith("044"))
            {
                newForm.formData.tel = n;
            }
            else if (num >= 1)
            {
                newForm.formData.national_code = n;
            }
            else
            {
                newForm.formData.name = n;
            }
            // After the owner is saved, the search is cleared and the list reloaded so the new
            // owner appears, then it is selected on formData.
            newForm.callbackClose = (EstateOwnerModel model) =>
            {
                input_owner.Text = "";
                loadOwners();
                formData.owner = model;
            };
            Dialog.Show(newForm);
        }

        /// <summary>
        /// Each key press queries the database again and opens the dropdown with the results.
        /// </summary>
        private void owner_search(object sender, System.Windows.Input.KeyEventArgs e)
        {
            loadOwners();
            input_owner.IsDropDownOpen = true;
        }

        /// <summary>
        /// Returns up to 50 owners, newest id first. A non-empty search keeps owners whose name,
        /// national code, mobile or tel contains the text, combined with OR inside one group.
        /// </summary>
        protected void loadOwners()
        {
            string search = input_owner.Text;
            bool haveSearch = search != "" && search != null;
            input_owner.ItemsSource = new EstateOwnerModel()
                .Query()
                .OrderByDesc("id")
                .When(haveSearch, q => q.Where(q2 =>
                {
                    q2.OrWhereLike("name", "%" + search + "%");
                    q2.OrWhereLike("national_code", "%" + search + "%");
                    q2.OrWhereLike("mobile", "%" + search + "%");
                    q2.OrWhereLike("tel", "%" + search + "%");
                    return q2;
                })
                                 )
                .Limit(50)
                .Get<EstateOwnerModel>();
        }

        /// <summary>
        /// insertItem returns true when the save must stop. The database writes finish on the UI
        /// thread, and only the file copying runs on a worker, with UI work sent back through the
        /// dispatcher.
        /// </summary>
        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            if (insertItem())
            {
                return;
            }
            Task.Run(() =>
            {
                onSaveFiles();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The list's scroll position is saved before navigating to a new EstateIndex.
                    EstateIndex.saveScroll();
                    if (callBackClose != null) callBackClose();
                    Router.Navigate(new EstateIndex(), true);
                });
            });
        }
        /// <summary>
        /// Returns true when the caller must stop. A new estate checks Estate.Create with 0, and a
        /// stored one checks Estate.Edit with the estate's user_id.
        /// </summary>
        protected bool checkAcl()
        {
            if (formData.id == 0)
            {
                if (PermissionHelper.canMessage("Estate.Create", 0))
                {
                    return true;
                }
            }
            else
            {
                if (PermissionHelper.canMessage("Estate.Edit", formData.user_id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The selected floor item's name is converted with convertToEnglishNumbers and parsed. A
        /// name such as "3" gives 3, while no selection or a non-numeric name gives 0.
        /// </summary>
        protected void syncFloorNumber()
        {
            var number = input_floor.SelectedItem as EstateEnumItemModel;
            if (number != null && double.TryParse(number.name.convertToEnglishNumbers(), out double f))
            {
                formData.estate_floor = f;
            }
            else
            {
                formData.estate_floor = 0;
            }
        }

        /// <summary>
        /// Returns true to abort. The checks run in order: owner, estate type, permission, then the
        /// reminder date. The estate row is saved before its dependents because they copy
        /// formData.id from it.
        /// </summary>
        protected bool insertItem()
        {
            if (formData.owner_id == 0)
            {
                MessageBoxC.Show("مالک را انتخاب کنید");
                return true;
            }
            if (!formData.estate_type_estate_id.HasValue)
            {
                MessageBoxC.Show("نوع ملک را انتخاب کنید");
                return true;
            }
            // Set before checkAcl, so a stored estate with no user is checked against the current
            // user.
            if (formData.user_id == 0)
            {
                formData.user_id = Auth.userId;
            }
            if (checkAcl())
            {
                return true;
            }

            if (input_reminder_bool.IsChecked.Value && !input_reminder.SelectedDateTime.HasValue)
            {
                MessageBoxC.Show("تاریخ یادآوری خورد را مشخص کنید");
                return true;
            }

            // The code is stored with its digits normalised by convertToEnglishNumbers.
            formData.code = formData.code.convertToEnglishNumbers();

            syncFloorNumber();
            // Must precede the dependent saves; for a new estate, this is what gives formData.id a
            // value.
            formData.save<EstateModel>();
            estateFeatures.ForEach(item => item.save(formData));
            onSaveMortgagerentRentTransfer();
            onSaveFloors();
            onSaveShare();
            checkCustomerRequest();
            saveReminder();
            return false;
        }

        /// <summary>
        /// A reminder is kept only for the mortgage_rent direction type. Any other type clears the
        /// checkbox, which removes a stored reminder. Otherwise the stored reminder is reused or a
        /// new one created, filled in and upserted.
        /// </summary>
        protected void saveReminder()
        {
            if (formData.estate_direction_type != "mortgage_rent")
            {
                input_reminder_bool.IsChecked = false;
            }
            if (!input_reminder_bool.IsChecked.Value)
            {
                new ReminderModel().removeByModel(formData);
                return;
            }
            if (reminder == null)
            {
                reminder = new ReminderModel();
            }
            reminder.user_id = Auth.userId;
            // The picked date and time are stored in the "yyyy-MM-dd HH:mm:ss" format.
            reminder.end_date = Carbon.convertObject(input_reminder.SelectedDateTime.Value, "yyyy-MM-dd HH:mm:ss");
            reminder.table_name = formData.table;
            reminder.table_id = formData.id;
            reminder.title = "یادآوری اجاره بخش ملک";
            reminder.status = true;
            reminder.cat_name = "یادآوری اجاره بخش ملک";
            reminder.type = ReminderModel.TYPE_ONE;
            reminder.description = "اجاره خانوم/آقای: " + formData.owner.name + "\nکد ملک: " + formData.code_id;

            new ReminderModel().insertUpdateByModel(reminder);

        }

        /// <summary>
        /// Removed shares are deleted first, then every remaining row is saved with the estate id,
        /// including rows loaded unchanged.
        /// </summary>
        protected void onSaveShare()
        {
            foreach (var item in estateShareRemove)
            {
                item.delete();
            }
            foreach (var item in estateShareItems)
            {
                item.estate_id = formData.id;
                item.save<EstateShareModel>();
            }
        }

        /// <summary>
        /// Replaces all links: every stored link for the estate is deleted, then one row is
        /// inserted per selected item, so items that were deselected disappear.
        /// </summary>
        protected void onSaveMortgagerentRentTransfer()
        {
            new EstateMortgagerentRentTransferModel().Query().Where("estate_id", formData.id).Delete();

            var items = input_mortgagerent_rent_transfer.SelectedItems;
            if (items is null)
            {
                return;
            }
            foreach (var i in items)
            {
                var item = i as EstateEnumItemModel;
                var model = new EstateMortgagerentRentTransferModel();
                model.estate_id = formData.id;
                model.item_id = item.id;
                model.save<EstateMortgagerentRentTransferModel>();
            }
        }
        /// <summary>
        /// Runs only when the checkbox is ticked and at least one matching customer request exists.
        /// It shows the count with a close button and a button that navigates to the matching
        /// requests.
        /// </summary>
        protected void checkCustomerRequest()
        {
            if (input_customer_request.IsChecked == false)
            {
                return;
            }

            var counts = CustomerCommunicationFindEstate.findByEstateCount(formData);

            if (counts == 0)
            {
                return;
            }
            Func<bool> action = () =>
            {
                Router.Navigate(new CustomerCommunicationFindEstate(formData));
                return true;
            };
            List<MessageBoxCustomButton> buttons = new List<MessageBoxCustomButton>
            {
                new MessageBoxCustomButton
                {
                    label = "بستن",
                    action = () => true
                },
                new MessageBoxCustomButton
                {
                    label = "مشاهده درخواست ها",
                    action = action
                }
            };
            MessageBoxC.Show("تعداد درخواست های پیدا شده: " + counts.ToString(), buttons);
        }

        /// <summary>
        /// Runs on a worker thread. Removed files are deleted from disk and from the database. New
        /// rows with id 0 are copied under assets\estate\&lt;id&gt; and then saved; for estate 42,
        /// "plan.pdf" becomes assets\estate\42\plan.pdf.
        /// </summary>
        protected void onSaveFiles()
        {
            foreach (var model in estateFileRemoves)
            {
                FileSystem.delete(model.path);
                model.delete();
            }

            foreach (var model in estateFiles.Where(i => i.id == 0).ToList())
            {
                var path = "assets\\estate\\" + formData.id.ToString();
                model.path = path + '\\' + model.name;
                model.estate_id = formData.id;
                // The progress callback is a single static slot that is replaced for each file, so
                // the transfer speed shows on the file being copied.
                FileSystemNetwork.callbackProcess = (p, progress) =>
                {
                    model.server = p.TransferSpeedToString();
                };
                var itemCopy = FileSystem.copy(model.original_path, model.path);
                if (!itemCopy)
                {
                    // The bound collection is changed through the dispatcher because this loop
                    // runs off the UI thread; the failed row is never saved.
                    Application.Current.Dispatcher.Invoke(() => estateFiles.Remove(model));
                    continue;
                }
                model.save<EstateFileModel>();
            }
        }

        /// <summary>
        /// Deletes removed floors, then copies each row's lookup object ids into its id fields
        /// before saving. floor is used without a null check, so every row needs a floor.
        /// </summary>
        protected void onSaveFloors()
        {
            foreach (var item in floorItemRemoves)
            {
                item.delete();
            }
            foreach (var item in floorItems)
            {
                item.estate_id = formData.id;
                item.floor_id = item.floor.id;
                item.commercial_id = item.commercial?.id;
                item.water_id = item.water?.id;
                item.gas_id = item.gas?.id;
                item.power_id = item.power?.id;
                item.tel_id = item.tel?.id;
                item.commercial_id = item.commercial?.id;
                item.commercial_id = item.commercial?.id;
                item.save<EstateFloorModel>();
            }
        }

        /// <summary>
        /// Saves like btn_insert_Click, but then opens a fresh empty form that inherits
        /// callBackClose.
        /// </summary>
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (insertItem())
            {
                return;
            }

            Task.Run(() =>
            {
                onSaveFiles();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var win = new EstateForm();
                    win.callBackClose = this.callBackClose;
                    if (callBackClose != null) callBackClose();
                    Router.Navigate(win, true);
                });
            });
        }

        /// <summary>
        /// Adds each picked file as an unsaved row (id 0). The name is the last path segment and
        /// the type is the text after the last dot, so "C:\docs\plan.v2.pdf" gives name
        /// "plan.v2.pdf" and type "pdf".
        /// </summary>
        private void btn_new_file_click(object sender, RoutedEventArgs e)
        {
            if (checkAcl())
            {
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            bool? result = openFileDialog.ShowDialog();
            if (!result.GetValueOrDefault())
            {
                return;
            }
            foreach (string fileName in openFileDialog.FileNames)
            {
                string name = fileName.Split('\\').Last();
                EstateFileModel model = new EstateFileModel();
                model.name = name;
                model.type = name.Split('.').Last();
                model.original_path = fileName;
                estateFiles.Add(model);
            }
        }
        /// <summary>
        /// After confirmation, the file moves to estateFileRemoves; deletion from disk and the
        /// database happens in onSaveFiles.
        /// </summary>
        private void btn_del_file_click(object sender, RoutedEventArgs e)
        {
            if (checkAcl())
            {
                return;
            }
            var btn = (Button)sender;
            var btn_data = btn.DataContext as EstateFileModel;
            var messageBoxResult = MessageBox.Show("آیا از حذف این فایل مطمئن هستید  (" + btn_data.name + ")", "حذف فایل", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }
            estateFileRemoves.Add(btn_data);
            estateFiles.Remove(btn_data);
        }
        /// <summary>
        /// An unsaved file opens from its original path and a saved one from its stored path. This
        /// runs on a worker thread, with progress written to the row's server column.
        /// </summary>
        private void btn_file_view_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var model = btn.DataContext as EstateFileModel;
            FileSystemNetwork.callbackProcess = (p, progress) =>
            {
                model.server = progress;
            };
            Task.Run(() =>
            {
                if (model.original_path != null)
                {
                    FileSystem.play(model.original_path);
                }
                else
                {
                    FileSystem.play(model.path);
                }
            });
        }

        /// <summary>
        /// Does the same as btn_file_view_click, for a click on the file's panel instead of a
        /// button.
        /// </summary>
        private void btn_view_file(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var btn = (StackPanel)sender;
            var model = btn.DataContext as EstateFileModel;
            FileSystemNetwork.callbackProcess = (p, progress) =>
            {
                model.server = progress;
            };
            Task.Run(() =>
            {
                if (model.original_path != null)
                {
                    FileSystem.play(model.original_path);
                }
                else
                {
                    FileSystem.play(model.path);
                }
            });
        }

        /// <summary>
        /// Needs permission and a selected owner; after the dialog saves, the owner list is
        /// reloaded and the returned owner is selected.
        /// </summary>
        private void btn_edit_owner_click(object sender, RoutedEventArgs e)
        {
            if (checkAcl())
            {
                return;
            }
            if (formData.owner_id == 0)
            {
                MessageBoxC.Show("مالک را انتخاب کنید");
                return;
            }
            var newForm = new EstateOwnerForm(formData.owner);
            newForm.callbackClose = (EstateOwnerModel model) =>
            {
                loadOwners();
                formData.owner = model;
            };
            Dialog.Show(newForm);
        }

        /// <summary>
        /// Ignores events raised during setup and tabs without a Tag; otherwise it stores the tab's
        /// key as the direction type.
        /// </summary>
        private void GdirectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (flagEstateDirectionType)
            {
                return;
            }
            var tabControl = sender as TabControl;
            var selectedTab = (TabItem)tabControl.SelectedItem;
            if (selectedTab.Tag == null)
            {
                return;
            }
            formData.estate_direction_type = selectedTab.Tag.ToString();
        }

        /// <summary>
        /// Opens the estate's file folder; an unsaved estate (id 0) has no folder, so nothing
        /// happens.
        /// </summary>
        private void btn_open_folder_file_click(object sender, RoutedEventArgs e)
        {
            if (formData.id == 0)
            {
                return;
            }
            string path = "assets\\estate\\" + formData.id.ToString();
            FileSystem.play(path);
        }

        /// <summary>
        /// Opens the zone form for the selected city; when it closes, the zone list for the
        /// selected city is reloaded.
        /// </summary>
        private void addZone(object sender, RoutedEventArgs e)
        {
            if (checkAcl())
            {
                return;
            }
            if (!formData.estate_city_id.HasValue)
            {
                MessageBoxC.Show("شهر مورد نظر خود را انتخاب کنید");
                return;
            }
            var win = new FormZone(formData.estate_city);
            Dialog.Show(win);
            win.callbackClose = () =>
            {
                if (input_city.SelectedItem is not ZoneModel city)
                {
                    return;
                }
                input_zone.ItemsSource = city.activeItems(formData.estate_zone_id);
            };
        }

        /// <summary>
        /// Fetches each file's contents in turn on the UI thread, pointing the progress callback at
        /// that file's row before each fetch.
        /// </summary>
        private void btn_get_server_file_click(object sender, RoutedEventArgs e)
        {
            foreach (var item in estateFiles)
            {
                FileSystemNetwork.callbackProcess = (p, progress) =>
                {
                    item.server = progress;
                };
                FileSystem.getContents(item.path);
            }
            MessageBoxC.Show("دریافت فایل ها با موفقیت انجام شد");
        }

        private void owner_change(object sender, SelectionChangedEventArgs e)
        {
            handleBtnOwner();
        }

        /// <summary>
        /// Sets the per-meter price to the selling price divided by the area, rounded. The area is
        /// the estate area when the basis item's name matches the first fixed label, scaled by
        /// 10000 when the area type name matches the unit label; otherwise it is the foundation
        /// when filled. For example, a price of 5000000 over a foundation of 100 gives 50000. Any
        /// parse error ends the method silently.
        /// </summary>
        public void handleSalePricePerMeter()
        {
            if (flagInit)
            {
                return;
            }

            try
            {
                double estate_area = 0;

                if (formData.sale_price_per_meter_based_on_id == null)
                {
                    return;
                }
                if (formData.sale_price_per_meter_based_on.name == "مساحت")
                {
                    if (formData.estate_total_area_type?.name == "هکتار")
                    {
                        estate_area = double.Parse(input_estate_estate_area.Text) * 10000;
                    }
                    else
                    {
                        estate_area = double.Parse(input_estate_estate_area.Text);
                    }
                }
                else if (input_estate_foundation.Text != "")
                {
                    estate_area = double.Parse(input_estate_foundation.Text);
                }
                // Reset first, so a zero area shows an amount of 0.
                formData.sale_price_per_meter_based_on_amount = 0;
                if (estate_area > 0)
                {
                    formData.sale_price_per_meter_based_on_amount = Math.Round(double.Parse(input_sale_selling_price.Text) / estate_area);
                }

                input_sale_price_per_meter_based_on_amount.Text = formData.sale_price_per_meter_based_on_amount.ToString();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// This and the next four handlers recompute the per-meter price when an area, area type,
        /// price or basis changes.
        /// </summary>
        private void change_estate_estate_area(object sender, System.Windows.Input.KeyEventArgs e)
        {
            handleSalePricePerMeter();
        }

        private void change_estate_total_area_type(object sender, SelectionChangedEventArgs e)
        {
            handleSalePricePerMeter();
        }

        private void change_estate_foundation(object sender, System.Windows.Input.KeyEventArgs e)
        {
            handleSalePricePerMeter();
        }

        private void change_sale_selling_price(object sender, System.Windows.Input.KeyEventArgs e)
        {
            handleSalePricePerMeter();
        }

        private void change_sale_price_per_meter_based_on(object sender, SelectionChangedEventArgs e)
        {
            handleSalePricePerMeter();
        }

        /// <summary>
        /// After confirmation, the shared user moves to estateShareRemove and is deleted in
        /// onSaveShare.
        /// </summary>
        private void btn_del_share_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var model = (EstateShareModel)btn.DataContext;

            var messageBoxResult = MessageBox.Show("آیا از حذف این کاربر مطمئن هستید  (" + model.user.full_name + ")", "حذف کاربر از فایل به اشتراک گذاشته شده", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            estateShareRemove.Add(model);
            estateShareItems.Remove(model);
        }

        /// <summary>
        /// Adds a share row for the chosen user unless that user already has one, so duplicates are
        /// ignored.
        /// </summary>
        private void btn_new_share_click(object sender, RoutedEventArgs e)
        {
            var win = new EstateShareForm(0);
            Dialog.Show(win);
            win.callbackClose = (int userId) =>
            {

                var item = estateShareItems.Where(u => u.user_id == userId).FirstOrDefault();
                if (item == null)
                {
                    estateShareItems.Add(new EstateShareModel { user_id = userId });
                }
            };
        }

        /// <summary>
        /// The inverse of handleSalePricePerMeter: the selling price is set to the per-meter amount
        /// times the area, rounded. A per-meter amount of 250 over an area of 20000 gives 5000000.
        /// A zero area leaves the price as it was, but the text box is still rewritten from
        /// formData.
        /// </summary>
        private void btn_sale_price_per_meter_based_on_amount(object sender, RoutedEventArgs e)
        {
            try
            {
                double estate_area = 0;

                if (formData.sale_price_per_meter_based_on_id == null)
                {
                    return;
                }
                if (formData.sale_price_per_meter_based_on.name == "مساحت")
                {
                    if (formData.estate_total_area_type?.name == "هکتار")
                    {
                        estate_area = double.Parse(input_estate_estate_area.Text) * 10000;
                    }
                    else
                    {
                        estate_area = double.Parse(input_estate_estate_area.Text);
                    }
                }
                else if (input_estate_foundation.Text != "")
                {
                    estate_area = double.Parse(input_estate_foundation.Text);
                }
                if (estate_area > 0)
                {
                    formData.sale_selling_price = Math.Round(double.Parse(input_sale_price_per_meter_based_on_amount.Text) * estate_area);
                }

                input_sale_selling_price.Text = formData.sale_selling_price.ToString();
            }
            catch (Exception)
            {

            }
        }
    }
}
