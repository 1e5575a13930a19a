/*
 * Code-behind for a page that shows one estate record: the constructor binds the page to an
 * EstateModel, loads the enum groups and items that fill the lookup combo boxes and the feature
 * check list, and, for a stored record (nonzero id), restores its saved selections, floors and
 * files. Lookup choices reach formData through bindings or setter callbacks, and a new record (id
 * 0) gets each group's default item. Event handlers cascade the state, city and zone lists, open
 * or download attached files with progress shown on each file row, recompute the per-meter sale
 * price, and hand the record to the edit form.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using MD.PersianDateTime;
using DalraVan.Modules.Core.Classes;
using System.Collections.ObjectModel;
using DalraVan.Modules.Estate.Model.Estate;
using HandyControl.Data;
using System.Windows.Media;
using System.Collections.Generic;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Zone.Model;
using System.Linq;
using System.Data;
using SqlKata;
using SqlKata.Execution;
using DalraVan.Modules.Estate.Model.Traits;
using System.Threading.Tasks;
using Scriban;
using Scriban.Syntax;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Estate.Views
{
    /// <summary>
    /// Interaction logic for EstateView.xaml
    /// </summary>
    public partial class EstateView : Page
    {
        /// <summary>
        /// Serves as the entry point for enum group queries, through Query and findByKey.
        /// </summary>
        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        /// <summary>
        /// Cache of check-combo item lists keyed by enum group key, filled by
        /// setCheckComboBoxItems.
        /// </summary>
        protected Dictionary<string, IEnumerable<EstateEnumItemModel>> _comboBoxItems = new();
        public ObservableCollection<EstateFloorModel> floorItems { get; } = new();
        public List<EstateFloorModel> floorItemRemoves = new List<EstateFloorModel>();
        public List<CheckBoxFeatures> estateFeatures = new List<CheckBoxFeatures>();
        public ObservableCollection<EstateFileModel> estateFiles { get; } = new();
        public List<EstateFileModel> estateFileRemoves = new List<EstateFileModel>();
        /// <summary>
        /// Defaults to a no-op so callers can invoke it without a null check.
        /// </summary>
        public Action callBackClose = () => { };
        /// <summary>
        /// With an item passed to the constructor, formData and formDataMain hold that same object;
        /// without one they are two separate empty models. formDataMain is what the edit button
        /// passes on.
        /// </summary>
        public EstateModel formData = new EstateModel();
        public EstateModel formDataMain = new EstateModel();
        /// <summary>
        /// True while setInputs runs, so tab selection changes raised during setup are not written
        /// back into formData.
        /// </summary>
        bool flagEstateDirectionType = true;
        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();
        /// <summary>
        /// The data context is bound first, then lookups and defaults are loaded, then features,
        /// floors and files, and the zoom is applied last.
        /// </summary>
        public EstateView(EstateModel item = null)
        {
            InitializeComponent();
            if(item != null)
            {
                formData = item;
                formDataMain = item;
            }
            this.DataContext = formData;
            setInputs();
            fillInputs();
            setSizeWindow();
        }

        public void setSizeWindow()
        {
            // The stored zoom factor, 1 when unset, scales the whole page; for example 1.25
            // enlarges everything by a quarter. double.Parse throws on a non-numeric setting.
            double zoomScale = double.Parse(SettingLocalModel.get("window_size", "1"));
            ScaleTransform scale = new ScaleTransform(zoomScale, zoomScale);
            this.LayoutTransform = scale;
        }
        protected void fillInputs()
        {
            // Builds one check box entry for each item of the estate_features group, paired with
            // the estate's saved feature row for that item, or with null when there is none or the
            // record is new.
            foreach (EstateEnumItemModel item in newGroup.findByKey("estate_features").items())
            {
                EstateFeatureModel? feature = null;
                if (formData.id != 0)
                {
                    feature = formData.features().FirstOrDefault(q=>q.item_id == item.id);
                }
                estateFeatures.Add(new CheckBoxFeatures(item, feature));
            }
            input_estate_features.ItemsSource = estateFeatures;
            // A year of 1 is treated as a date never set, so the current time is filled in.
            if(formData.created_at.Year == 1)
            {
                formData.created_at = Carbon.Now();
            }

            if (formData.id == 0)
            {

            }
            else
            {
                
                // A stored record loads its floors and files into the observable collections the
                // page binds to.
                foreach (EstateFloorModel floorItem in formData.floors())
                {
                    floorItems.Add(floorItem);
                }
                foreach (EstateFileModel fileItem in formData.files())
                {
                    estateFiles.Add(fileItem);
                    // On a network database, a file missing from the network store is flagged in
                    // its row's server field, which the download handlers later overwrite with
                    // progress.
                    if(DB.isNetwork && ! FileSystemNetwork.exists(fileItem.path))
                    {
                        fileItem.server = "دانلود نشده";
                    }
                }
            }
        }
        /// <summary>
        /// Loads every enum group and item once, then fills each lookup combo box from the group
        /// with the given key; the setter lambdas only run for new records.
        /// </summary>
        protected void setInputs()
        {
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();

            estateEnumItems = (new EstateEnumItemModel()).Query().Get<EstateEnumItemModel>();

            // For a new record each call writes the group's default item into formData.
            setComboBoxItems(
                input_condition_building,
                "condition_building",
                (val) =>formData.estate_condition_building =  val
            );

            setComboBoxItems(
                input_type_estate,
                "type_estate",
                (val) =>formData.estate_type_estate =  val
            );

            setComboBoxItems(
                input_direction,
                "direction",
                (val) => formData.estate_direction = val
            );

            setComboBoxItems(
                input_view,
                "view",
                (val) => formData.estate_view = val
            );

            setComboBoxItems(
                input_floor_covering,
                "floor_covering",
                (val) => formData.estate_floor_covering = val
            );
            
            setComboBoxItems(
                input_kitchen_service,
                "kitchen_service",
                (val) => formData.estate_kitchen_service = val
            );

            setComboBoxItems(
                input_water,
                "water",
                (val) => formData.estate_water = val
            );

            setComboBoxItems(
                input_power,
                "power",
                (val) => formData.estate_power = val
            );

            setComboBoxItems(
                input_gas,
                "gas",
                (val) => formData.estate_gas = val
            );

            setComboBoxItems(
                input_tel,
                "tel",
                (val) => formData.estate_tel = val
            );

            setComboBoxItems(
                input_wall,
                "wall",
                (val) => formData.estate_wall = val
            );

            setComboBoxItems(
                input_total_area_type,
                "total_area_type",
                (val) => formData.estate_total_area_type = val
            );

            setComboBoxItems(
                input_density,
                "density",
                (val) => formData.sale_density = val
            );
            setComboBoxItems(
                input_selling_price_per_meter_based_on,
                "selling_price_per_meter_based_on",
                (val) => formData.sale_price_per_meter_based_on = val
            );
            setComboBoxItems(
                input_selling_type_document,
                "selling_type_document",
                (val) => formData.sale_type_document = val
            );
            
            // The mortgage, rent and transfer choices use a multi-select box; its saved links are
            // reselected below by matching item ids against the loaded list, and links with no
            // matching item are skipped.
            setCheckComboBoxItems(input_mortgagerent_rent_transfer, "mortgagerent_rent_transfer");
            // Zones without a parent fill the state list; choosing one fills the city list through
            // state_selected.
            input_state.ItemsSource = ((new ZoneModel()).Query().WhereNull("parent_id")).Get<ZoneModel>(); 
            foreach (EstateMortgagerentRentTransferModel item in formData.mortgagerentRentTransferModel())
            {
                var items = input_mortgagerent_rent_transfer.ItemsSource;
                EstateEnumItemModel? data = items.Cast<EstateEnumItemModel>()
                    .FirstOrDefault(i=>i.id == item.item_id);

                if (data != null)
                {
                    input_mortgagerent_rent_transfer.SelectedItems.Add(data);
                }
            }

            // Selects the direction tab whose Tag text equals the stored direction type; if none
            // matches, for example on a new record, the first tab's Tag becomes the value.
            TabItem? tab = GdirectionTabs.Items.Cast<TabItem>().FirstOrDefault(item => item.Tag.ToString() == formData.estate_direction_type);
            if(tab != null)
            {
                GdirectionTabs.SelectedItem = tab;
            }
            else
            {
                formData.estate_direction_type = GdirectionTabs.Items.Cast<TabItem>().First().Tag.ToString();
            }

           
            // From here on, tab changes made by the user update formData in GdirectionChange.
            flagEstateDirectionType= false;


        }
        protected void setComboBoxItems(
            ComboBox comboBox,
            string key,
            Action<EstateEnumItemModel> action
        )
        {
            

            // Filters the preloaded items by the group's id, so no query runs per combo box.
            EstateEnumGroupModel? group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList();
            // A stored estate keeps its own value: the list item with the id of the item its bound
            // property holds is selected instead of the default.
            if (formData.id != 0)
            {
                // Reading the property by its binding path lets one method serve every box; a null
                // stored value or an unmatched id leaves the selection as it is.
                var path = comboBox.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty).ParentBinding.Path.Path;
                var stored = ((List<EstateEnumItemModel>)comboBox.ItemsSource).FirstOrDefault(i => i.id == formData.getAttribute<EstateEnumItemModel>(path)?.id);
                if (stored != null)
                    comboBox.SelectedItem = stored;
                return;
            }

            

            

            // Only the first default item is applied; if the group marks none, nothing is set.
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                if (item.is_default)
                {
                    action(item);
                    break;
                }
            }
        }
        protected void setCheckComboBoxItems(
            HandyControl.Controls.CheckComboBox comboBox,
            string key,
            bool cache = true
        )
        {
            // With cache on and the key seen before, the stored list is reused; otherwise the
            // group is queried and the result replaces the cache entry, even when cache is false.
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
            // Only a new record gets the default; a stored one shows its saved choices.
            if (formData.id != 0) return;

            // The first default item is selected and any later ones are ignored.
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                if (item.is_default)
                {
                    comboBox.SelectedItem = item;
                    break;
                }
            }
        }
        private void state_selected(object sender, SelectionChangedEventArgs e)
        {
            // Reads the state from formData, where the combo box binding puts it, rather than from
            // the event; with no state the city list keeps its items.
            ZoneModel? selectedState = formData.estate_state;
            if (selectedState == null) return;
            input_city.ItemsSource = selectedState.items();
        }
        private void city_selected(object sender, SelectionChangedEventArgs e)
        {
            ZoneModel? selectedCity = input_city.SelectedItem as ZoneModel;
            if (selectedCity == null) return;
            // The estate's current zone id is passed to activeItems along with the chosen city.
            input_zone.ItemsSource = selectedCity.activeItems(formData.estate_zone_id);
        }

        /// <summary>
        /// Deletes every existing link for this estate, then inserts one row per selected item, so
        /// deselected choices disappear; formData.id must be the saved estate's id.
        /// </summary>
        protected void onSaveMortgagerentRentTransfer()
        {
            (new EstateMortgagerentRentTransferModel()).Query().Where("estate_id",formData.id).Delete();
            if (input_mortgagerent_rent_transfer.SelectedItems == null) return;
            foreach (object item in input_mortgagerent_rent_transfer.SelectedItems)
            {
                EstateEnumItemModel? data = item as EstateEnumItemModel;
                EstateMortgagerentRentTransferModel customer = new EstateMortgagerentRentTransferModel();
                customer.estate_id = formData.id;
                customer.item_id = data.id;
                customer.save<EstateMortgagerentRentTransferModel>();
            }
        }

        private void btn_file_view_click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            EstateFileModel model = btn.DataContext as EstateFileModel;
            // The progress callback is reassigned on each click so updates land in this row's
            // server field; the play call runs on a worker thread to keep the page responsive and
            // prefers original_path over path.
            FileSystemNetwork.callbackProcess = (p, progress) =>
            {
                model.server = progress;
            };
            Task.Run(() =>
            {
                if (model.original_path != null)
                {
                    FileSystem.play(model.original_path, true);
                }
                else
                {
                    FileSystem.play(model.path, true);
                }
            });
        }
        /// <summary>
        /// Same steps as btn_file_view_click, but raised by a mouse click on the file row's panel.
        /// </summary>
        private void btn_view_file(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            StackPanel btn = (StackPanel)sender;
            EstateFileModel model = btn.DataContext as EstateFileModel;
            FileSystemNetwork.callbackProcess = (p, progress) =>
            {
                model.server = progress;
            };
            Task.Run(() =>
            {
                if (model.original_path != null)
                {
                    FileSystem.play(model.original_path, true);
                }
                else
                {
                    FileSystem.play(model.path, true);
                }
            });
        }

        private void GdirectionChange(object sender, SelectionChangedEventArgs e)
        {
            // Ignored during setup; a tab without a Tag leaves the direction type unchanged.
            if (flagEstateDirectionType == false)
            {
                TabControl? tabControl = sender as TabControl;
                TabItem? selectedTab = (TabItem)tabControl.SelectedItem;
                if (selectedTab.Tag == null) return;
                formData.estate_direction_type = selectedTab.Tag.ToString();
            }
        }

        private void btn_open_folder_file_click(object sender, RoutedEventArgs e)
        {
            if (formData.id == 0) return;
            
            // Opens the estate's folder by a relative path, for example id 42 gives
            // assets\estate\42; an unsaved record (id 0) returns early.
            string path = @"assets\estate\" + formData.id.ToString();
            FileSystem.play(path, true);
        }

        private void btn_get_server_file_click(object sender, RoutedEventArgs e)
        {
            // Files are fetched one after another on the UI thread; before each fetch the callback
            // is pointed at that file so its row shows its own progress, and the success message
            // appears after the loop.
            foreach (EstateFileModel item in estateFiles)
            {
                FileSystemNetwork.callbackProcess = (p,progress) =>
                {
                    item.server = progress;
                };
                FileSystem.getContents(item.path, true);
            }
            MessageBoxC.Show("دریافت فایل ها با موفقیت انجام شد");
        }

        /// <summary>
        /// Divides the selling price by an area chosen by the based-on option: the total estate
        /// area for the area option, otherwise the foundation field. For example 2 hectares and a
        /// price of 50,000,000 give 20,000 square meters and 2,500 per meter. An unset option
        /// returns without touching the stored amount.
        /// </summary>
        public void handleSalePricePerMeter()
        {
            double estateArea = 0;
            if (formData.sale_price_per_meter_based_on_id == null)
            {
                return;
            }
            if (formData.sale_price_per_meter_based_on.name == "مساحت")
            {
                if(formData.estate_total_area_type?.name == "هکتار")
                {
                    // One hectare is 10,000 square meters. An empty or non-numeric area counts as 0.
                    estateArea = double.TryParse(input_estate_estate_area.Text, out var area) ? area * 10000 : 0;
                }
                else
                {
                    estateArea = double.TryParse(input_estate_estate_area.Text, out var area) ? area : 0;
                }
            }
            else if (input_estate_foundation.Text != "")
            {
                // An empty foundation field keeps the area at 0, so the amount stays 0.
                estateArea = double.Parse(input_estate_foundation.Text);
            }
           
            formData.sale_price_per_meter_based_on_amount = 0;
            // An empty or non-numeric selling price leaves 0 too.
            if (estateArea > 0 && double.TryParse(input_sale_selling_price.Text, out var price))
            {
                formData.sale_price_per_meter_based_on_amount = Math.Round(price / estateArea);
            }
            // The rounded result is stored in formData and also shown in the amount text box.
            input_sale_price_per_meter_based_on_amount.Text = formData.sale_price_per_meter_based_on_amount.ToString();

        }

        private void btn_estate_edit_Click(object sender, RoutedEventArgs e)
        {
            // Passes formDataMain, the object the view was opened with, to the edit form.
            Router.Navigate(new EstateForm(formDataMain));
        }
    }
}
