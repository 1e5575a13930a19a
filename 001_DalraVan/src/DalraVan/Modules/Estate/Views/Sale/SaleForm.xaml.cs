/*
 * Code-behind for the property-sale contract form. It loads or creates a SaleModel, lets the user
 * manage buyer and seller lists, and lets them pick an estate and a contract template, fill
 * template variables, preview and print, then save. A passed sale is cloned into formData, which
 * is the DataContext, while buyers, sellers and pending removals live in separate collections
 * until btn_insert_Click writes them. Saving validates, derives summary columns from the template
 * variables, serializes the variables to JSON and saves the sale to get its id, then writes
 * customers, the reminder and optional commission accounting rows in that order. The preview panel
 * and the field list are linked both ways through setTemplateData, field_got_focus and
 * scrollToField.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Setting.Model;
using global::Modules.BankAccount.Model;
using global::Modules.Login;
using HandyControl.Controls;
using HandyControl.Interactivity;
using HandyControl.Tools.Extension;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalraVan.Modules.Estate.Views.RentSale;
using System.Windows.Markup;

namespace DalraVan.Modules.Estate.Views.Sale
{
    public partial class SaleForm : Border
    {
        
        /// <summary>
        /// Invoked after every write in btn_insert_Click has finished and just before the form
        /// closes itself; it is invoked without a null check, so it must be set before saving.
        /// </summary>
        public Action callBackClose;
        /// <summary>
        /// Working copy bound as DataContext; when editing it holds the result of Clone() on the
        /// passed sale, and after a save it is replaced by the object returned from save.
        /// </summary>
        public SaleModel formData = new SaleModel();
        /// <summary>
        /// Reminder found for this sale by fillReminder, or null; saveReminder fills this object
        /// when present, or a new one when null, before passing it to insertUpdateByModel.
        /// </summary>
        public ReminderModel reminder = null;
        public ObservableCollection<SaleCustomerModel> sellerItems { get; } = new ObservableCollection<SaleCustomerModel>();
        /// <summary>
        /// Sellers removed in the form; they are deleted from the database only on save, after the
        /// remaining sellers have been saved.
        /// </summary>
        public ObservableCollection<SaleCustomerModel> sellerItemRemoves { get; } = new ObservableCollection<SaleCustomerModel>();
        public ObservableCollection<SaleCustomerModel> buyerItems { get; } = new ObservableCollection<SaleCustomerModel>();
        /// <summary>
        /// Same role as sellerItemRemoves, for buyers.
        /// </summary>
        public ObservableCollection<SaleCustomerModel> buyerItemRemoves { get; } = new ObservableCollection<SaleCustomerModel>();
        /// <summary>
        /// Template variable groups built by setTemplateData; they feed the preview, the JSON
        /// stored in formData.vars, the summary columns in setFieldTable and the print variables.
        /// </summary>
        public ObservableCollection<RentSaleGroupItem> saleGroupItems { get; } = new ObservableCollection<RentSaleGroupItem>();
        /// <summary>
        /// Variables stored on the sale, read by fillForm and passed to the template render
        /// together with the selected template.
        /// </summary>
        public List<RentSaleVarItem> varItems = new List<RentSaleVarItem>();
        /// <summary>
        /// Search text for loadEstates; null or empty means no filter.
        /// </summary>
        public string searchEstate { get; set; } = "";
        /// <summary>
        /// Passing initComponent as false skips InitializeComponent and every load that touches
        /// controls, leaving only formData and, for an existing sale, the customer lists set up.
        /// </summary>
        public SaleForm(SaleModel item = null, bool initComponent = true)
        {
            if (initComponent)
            {
                InitializeComponent();
                setSizeWindow();
            }
            if (item != null)
            {
                // The form works on the result of Clone() rather than on the passed object.
                this.formData = item.Clone() as SaleModel;
                fillForm();
            }
            else
            {
                // A new sale starts with a generated contract number, which btn_insert_Click
                // checks for duplicates before saving.
                this.formData.uuid = CoreHelper.uniqueIdTen();
            }
            DataContext = this.formData;
            if (initComponent)
            {
                // These loads read controls and formData, so they run only after
                // InitializeComponent and after formData and DataContext are set.
                loadEstates();
                loadEmailTemplate();
                fillReminder();
                fillInput();
                loadAccount();
            }
            
        }
        /// <summary>
        /// Returns the accounting rows linked to this sale through morph_id and morph_type "sale"
        /// and toggles the UI: with no rows the view button is hidden, otherwise the checkbox that
        /// requests creating rows is hidden. saveAccount also calls it so commissions are not
        /// inserted twice.
        /// </summary>
        public IEnumerable<AccountingItemModel> loadAccount()
        {
            var items = new AccountingItemModel().Query().Where("morph_id", this.formData.id).Where("morph_type", "sale").Get<AccountingItemModel>();
            if(items.Count() == 0)
            {
                this.btn_view_sale.Visibility = Visibility.Collapsed;
            } else {
                this.input_account_bool.Visibility = Visibility.Collapsed;
            }
            return items;
        }
        public void setSizeWindow()
        {
            // The stored scale factor, default "1", is applied as a layout transform, so the
            // available size is divided by it before clamping.
            double window_size = double.Parse(SettingLocalModel.get("window_size", "1"));
            ScaleTransform scale = new ScaleTransform(window_size, window_size);
            this.SaleFormEl.LayoutTransform = scale;
            double width = System.Windows.SystemParameters.WorkArea.Width;
            double height = System.Windows.SystemParameters.WorkArea.Height;

            var parentWindow = System.Windows.Application.Current?.MainWindow;
            if (parentWindow != null && parentWindow.ActualWidth > 100)
            {
                width = parentWindow.ActualWidth;
                height = parentWindow.ActualHeight;
            }

            // Size comes from the main window once it is laid out (wider than 100), otherwise from
            // the screen work area. Example: a 1920x1040 window at scale 1 gives min(1450, 1870) =
            // 1450 wide and min(850, 980) = 850 high; at scale 1.6 it gives 1920/1.6 - 50 = 1150
            // wide and 1040/1.6 - 60 = 590 high.
            this.SaleFormEl.Width = Math.Max(600, Math.Min(1450, width / window_size - 50));
            this.SaleFormEl.Height = Math.Max(500, Math.Min(850, height / window_size - 60));
        }
        /// <summary>
        /// Lists sale templates newest first; only a new sale with no template yet gets the newest
        /// one preselected, and changing SelectedItem raises template_change, which renders the
        /// fields.
        /// </summary>
        public void loadEmailTemplate()
        {
            var items = new EmailTemplate.Model.EmailTemplateModel()
                .Query()
                .Where("type", "sale")
                .OrderByDesc("id")
                .Get<EmailTemplate.Model.EmailTemplateModel>().ToList();
            input_template.ItemsSource = items;
            if (this.formData.id == 0 && this.formData.template_id == 0 && items.Count > 0)
            {
                this.formData.template = items[0];
                this.input_template.SelectedItem = items[0];
            }
           
        }
        /// <summary>
        /// Fills the estate type combo from the enum group keyed "type_estate"; estate_change later
        /// picks from this list, so it has to be loaded first.
        /// </summary>
        protected void fillInput()
        {
            var model = new EstateEnumGroupModel();
            var group = model.Query().Where("key", "type_estate").FirstOrDefault<EstateEnumGroupModel>();
            this.input_type_estate.ItemsSource = group.items().ToList();
        }
        /// <summary>
        /// Restores stored variables and splits the sale's customers: type "buyer" goes to
        /// buyerItems, any other type to sellerItems.
        /// </summary>
        protected void fillForm()
        {
            this.varItems = this.formData.getVars();
            foreach (var item in this.formData.customers())
            {
                if(item.type == "buyer")
                {
                    this.buyerItems.Add(item);
                } else
                {
                    this.sellerItems.Add(item);
                }
            }
            
        }
        /// <summary>
        /// Clears the reminder controls first, then turns them on with the stored end date only
        /// when a reminder exists for this sale.
        /// </summary>
        protected void fillReminder()
        {
            this.reminder = new ReminderModel().findByModel(this.formData);
            this.input_reminder_bool.IsChecked = false;
            this.input_reminder.SelectedDateTime = null;
            if (this.reminder != null)
            {
                this.input_reminder_bool.IsChecked = true;
                this.input_reminder.SelectedDateTime = this.reminder.end_date;
            }
        }
        /// <summary>
        /// After confirmation the row moves from sellerItems to sellerItemRemoves; nothing is
        /// deleted until the sale is saved.
        /// </summary>
        private void btn_del_seller_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            SaleCustomerModel item = (SaleCustomerModel)button.DataContext;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show(
                "آیا از حذف این رکورد مطمئن هستید",
                "حذف رکورد",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.None
            );

            if (result == MessageBoxResult.Yes)
            {
                sellerItemRemoves.Add(item);
                sellerItems.Remove(item);
            }
        }
        /// <summary>
        /// The dialog edits a clone; the original row stays in the list until the callback puts the
        /// edited object at the original's index.
        /// </summary>
        private void btn_edit_seller_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            SaleCustomerModel item = (SaleCustomerModel)button.DataContext;
            SaleCustomerModel copyItem = item.Clone() as SaleCustomerModel;
            SaleCustomerForm form = new SaleCustomerForm(copyItem, false);
            form.callbackClose = (SaleCustomerForm w) =>
            {
                int index = sellerItems.IndexOf(item);
                sellerItems[index] = w.DataContext as SaleCustomerModel;
            };
            Dialog.Show(form, "");
        }
        /// <summary>
        /// Buyer counterpart of btn_del_seller_click.
        /// </summary>
        private void btn_del_buyer_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            SaleCustomerModel item = (SaleCustomerModel)button.DataContext;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show(
                "آیا از حذف این رکورد مطمئن هستید",
                "حذف رکورد",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.None
            );

            if (result == MessageBoxResult.Yes)
            {
                buyerItemRemoves.Add(item);
                buyerItems.Remove(item);
            }
        }
        /// <summary>
        /// Buyer counterpart of btn_edit_seller_click.
        /// </summary>
        private void btn_edit_buyer_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            SaleCustomerModel item = (SaleCustomerModel)button.DataContext;
            SaleCustomerModel copyItem = item.Clone() as SaleCustomerModel;
            SaleCustomerForm form = new SaleCustomerForm(copyItem, false);
            form.callbackClose = (SaleCustomerForm w) =>
            {
                int index = buyerItems.IndexOf(item);
                buyerItems[index] = w.DataContext as SaleCustomerModel;
            };
            Dialog.Show(form, "");
        }
        /// <summary>
        /// Saves the whole form. Checks run in order: duplicate contract number, permission,
        /// template, at least one buyer, at least one seller, reminder date; the first failing
        /// check shows a message or returns, and nothing is written.
        /// </summary>
        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            // The current user is recorded only when no owner is set; an edited sale keeps its
            // owner, which the edit permission check receives.
            if (this.formData.user_id == 0)
                this.formData.user_id = Auth.userId;
            // A zero contract number is stored as null.
            if (this.formData.uuid == 0)
                this.formData.uuid = null;
            if (this.formData.id == 0)
            {
                if (new SaleModel().Query().Where("uuid", this.formData.uuid).Exists())
                {
                    MessageBoxC.Show("شماره قرارداد از قبل موجود است", null, 0);
                    return;
                }
                else if (PermissionHelper.canMessage("EstateSale.Create", 0))
                {
                    // A true result from canMessage stops the save.
                    return;
                }
            }
            else
            {
                // When editing, the sale's own row is excluded, so keeping the same number passes.
                if (new SaleModel().Query().Where("uuid", this.formData.uuid).Where("id", "!=", this.formData.id).Exists())
                {
                    MessageBoxC.Show("شماره قرارداد از قبل موجود است", null, 0);
                    return;
                }
                else if (PermissionHelper.canMessage("EstateSale.Edit", this.formData.user_id))
                {
                    return;
                }
            }
            if (this.formData.template_id == 0)
            {
                MessageBoxC.Show("قالب قرارداد الزامی می باشد", null, 0);
                return;
            }
            if (this.buyerItems.Count() == 0)
            {
                MessageBoxC.Show("حداقل یک خریدار الزامی می باشد", null, 0);
                return;
            }
            if (this.sellerItems.Count() == 0)
            {
                MessageBoxC.Show("حداقل یک فروشنده الزامی می باشد", null, 0);
                return;
            }
            // A reminder that is switched on needs a date, because saveReminder reads
            // SelectedDateTime.Value.
            if (this.input_reminder_bool.IsChecked.Value && !this.input_reminder.SelectedDateTime.HasValue)
            {
                MessageBoxC.Show("تاریخ یادآوری خورد را مشخص کنید", null, 0);
                return;
            }

            // Year 1 means created_at still holds DateTime's default value, so a new sale gets the
            // current time while an edited one keeps its date.
            if (this.formData.created_at.Year == 1)
                this.formData.created_at = Carbon.Now();
            // setFieldTable runs before save so the summary columns go into the same write.
            this.setFieldTable();
            // Only key and value of each variable are stored; for example, two groups with two
            // fields each give a JSON array of four {key, value} objects.
            List<object> varItem = new List<object>();
            foreach (var item in this.saleGroupItems)
            {
                foreach (var item2 in item.items)
                {
                    varItem.Add(new
                    {
                        key = item2.key,
                        value = item2.value
                    });
                }
            }
            this.formData.vars = JsonSerializer.Serialize(varItem);
            // The saved model replaces formData, so the id used below is the database id, which a
            // new sale gets only here.
            this.formData = (SaleModel)this.formData.save<SaleModel>();
            // Customers are saved after the sale because they need its id; each one is stamped
            // with the current user.
            foreach (var item2 in this.sellerItems)
            {
                item2.sale_id = this.formData.id;
                item2.user_id = Auth.userId;
                item2.save<SaleCustomerModel>();
            }
            foreach (var item2 in this.sellerItemRemoves)
            {
                item2.delete();
            }
            foreach (var item2 in this.buyerItems)
            {
                item2.sale_id = this.formData.id;
                item2.user_id = Auth.userId;
                item2.save<SaleCustomerModel>();
            }
            foreach (var item2 in this.buyerItemRemoves)
            {
                item2.delete();
            }
            // Reminder and accounting run last because both link to formData.id.
            this.saveReminder();
            this.saveAccount();
            this.callBackClose.Invoke();
            ControlCommands.Close.Execute(this, this);
        }
        /// <summary>
        /// Creates commission income rows only when the checkbox is on and the sale has no linked
        /// accounting rows yet, so saving again does not add them a second time.
        /// </summary>
        protected void saveAccount()
        {
            if(!this.input_account_bool.IsChecked.Value)
            {
                return;
            }
            if (this.loadAccount().Count() != 0)
            {
                return;
            }
            // Both rows use the category found by this name and the first bank account the query
            // returns.
            int cat_id = AccountingCatModel.getCatIdByName("درآمد کمسیون فروش");
            var bank = new BankAccountModel().Query().FirstOrDefault<BankAccountModel>();
            // A zero commission adds no row, so zero, one or two rows are inserted; each name
            // lists the party names joined by " - ", and morph_type and morph_id link the row back
            // to this sale.
            if(this.formData.commission_seller != 0)
            {
                new AccountingItemModel().Insert(new
                {
                    user_id = Auth.userId,
                    cat_id = cat_id,
                    account_id = bank.id,
                    name = "کمیسیون فروشنده (" + string.Join(" - ", this.sellerItems.Select(c => c.full_name)) + ")",
                    qty = 1,
                    amount = this.formData.commission_seller,
                    final_amount = this.formData.commission_seller,
                    pay_type = "cash",
                    type_accounting = "in",
                    date = Carbon.Now(),
                    description = "ثبت سیستمی",
                    morph_type = "sale",
                    morph_id = this.formData.id
                });
            }
            if (this.formData.commission_buyer != 0)
            {
                new AccountingItemModel().Insert(new
                {
                    user_id = Auth.userId,
                    cat_id = cat_id,
                    account_id = bank.id,
                    name = "کمیسیون خریدار (" + string.Join(" - ", this.buyerItems.Select(c => c.full_name)) + ")",
                    qty = 1,
                    amount = this.formData.commission_buyer,
                    final_amount = this.formData.commission_buyer,
                    pay_type = "cash",
                    type_accounting = "in",
                    date = Carbon.Now(),
                    description = "ثبت سیستمی",
                    morph_type = "sale",
                    morph_id = this.formData.id
                });
            }
        }
        /// <summary>
        /// Copies summary values from the template variables into plain columns on formData: first
        /// buyer name, address, area, price and a Persian-formatted creation date. Keys must match
        /// the variable keys exactly, including the group prefix before "#"; a missing key gives
        /// null.
        /// </summary>
        protected void setFieldTable()
        {
            List<RentSaleVarItem> varItems = saleGroupItems.SelectMany(i => i.items).ToList();
            if(this.buyerItems.Count() != 0)
            {
                this.formData.buyer_name = this.buyerItems.Select(i => i.full_name).FirstOrDefault() ;
            }
            this.formData.estate_address = varItems.Where(i => i.key == "ماده_2#ادرس").Select(i => i.value).FirstOrDefault();
            this.formData.estate_area = varItems.Where(i => i.key == "ماده_2#مساحت_(مترمربع)").Select(i => i.value).FirstOrDefault();
            // Example: a field value "2500000000" gives sale_amount 2500000000.
            string price = varItems.Where(i => i.key == "ماده_3#ثمن_مورد_معامله_به_طور_مقطوع_(ریال)#price").Select(i => i.value).FirstOrDefault();
            // An empty, missing or non-numeric price is stored as 0.
            if(String.IsNullOrEmpty(price))
                price = "0";
            this.formData.sale_amount = double.TryParse(price, out var amount) ? amount : 0;
            // Uses created_at as already set in btn_insert_Click, so a new sale gets the Persian
            // form of the current time.
            this.formData.created_at_persian = Carbon.convertToPersionFormat(this.formData.created_at, "yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// With the checkbox off, any reminder linked to this sale is removed; otherwise the
        /// existing or a new reminder is filled in, pointed at the sale through table_name and
        /// table_id, and passed to insertUpdateByModel.
        /// </summary>
        protected void saveReminder()
        {
            if (!this.input_reminder_bool.IsChecked.Value)
            {
                new ReminderModel().removeByModel(this.formData);
                return;
            }
            if (this.reminder == null)
                this.reminder = new ReminderModel();
            this.reminder.user_id = Auth.userId;
            this.reminder.end_date = Carbon.convertObject(this.input_reminder.SelectedDateTime.Value, "yyyy-MM-dd HH:mm:ss");
            this.reminder.table_name = this.formData.table;
            this.reminder.table_id = this.formData.id;
            this.reminder.title = "یادآوری فروش";
            this.reminder.status = true;
            this.reminder.cat_name = "فروش ملک ها";
            this.reminder.type = ReminderModel.TYPE_ONE;
            // Buyers are listed as name and family, joined by ", ".
            this.reminder.description = "خریدار خانوم/آقای: " + string.Join(", ", this.buyerItems.Select(i => i.name + " " + i.family));
            new ReminderModel().insertUpdateByModel(this.reminder);
        }
        /// <summary>
        /// New customers get their type and full_name in the callback; full_name is what
        /// previewVars, printCallback and saveAccount use.
        /// </summary>
        private void btn_new_seller_click(object sender, RoutedEventArgs e)
        {
            
            SaleCustomerForm form = new SaleCustomerForm(null, false);
            form.callbackClose = (SaleCustomerForm w) =>
            {
                w.formData.type = "seller";
                w.formData.full_name = w.formData.name + " " + w.formData.family;
                this.sellerItems.Add(w.formData);
            };
            HandyControl.Controls.Dialog.Show(form, "");
        }
        /// <summary>
        /// Buyer counterpart of btn_new_seller_click.
        /// </summary>
        private void btn_new_buyer_click(object sender, RoutedEventArgs e)
        {

            SaleCustomerForm form = new SaleCustomerForm(null, false);
            form.callbackClose = (SaleCustomerForm w) =>
            {
                w.formData.type = "buyer";
                w.formData.full_name = w.formData.name + " " + w.formData.family;
                this.buyerItems.Add(w.formData);
            };
            HandyControl.Controls.Dialog.Show(form, "");
        }
        /// <summary>
        /// Re-renders the fields and preview whenever the template selection changes.
        /// </summary>
        private void template_change(object sender, SelectionChangedEventArgs e)
        {
            this.setTemplateData();
        }
        /// <summary>
        /// Marks the wheel event handled and raises a copy on the visual parent, so an ancestor
        /// receives the wheel while the pointer is over the grid; the Handled check stops an event
        /// that is already handled from being forwarded again.
        /// </summary>
        private void datagrid_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled == true)
            {
                return;
            }
            e.Handled = true;
            var mouseEventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            var parent = VisualTreeHelper.GetParent(sender as UIElement) as UIElement;

            if (parent != null)
            {
                parent.RaiseEvent(mouseEventArg);
            }
        }
        /// <summary>
        /// When focus enters a template field, the preview scrolls to the same key; scrollToField
        /// handles the opposite direction.
        /// </summary>
        private void field_got_focus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is FrameworkElement fe && fe.DataContext is RentSaleVarItem item)
            {
                if (this.preview_panel != null)
                {
                    this.preview_panel.scrollToKey(item.key);
                }
            }
        }
        /// <summary>
        /// Renders saleGroupItems from the selected template and varItems, then gives the preview
        /// the groups and parties, plus previewVars and partyTables as methods rather than their
        /// results.
        /// </summary>
        public void setTemplateData()
        {
            var run = new EmailTemplate.Classes.SetTemplateData();
            run.render(this.saleGroupItems, this.formData.template, this.varItems);

            if (this.preview_panel != null)
            {
                this.preview_panel.partyTables = this.partyTables;
                this.preview_panel.setData(this.formData.template, this.saleGroupItems,
                    this.previewVars,
                    this.sellerItems,
                    this.buyerItems);
                // Clicking a key in the preview calls scrollToField.
                this.preview_panel.keyClick = this.scrollToField;
            }
        }
        /// <summary>
        /// Finds the field bound to the key, brings it into view and focuses its first input; an
        /// unknown key does nothing.
        /// </summary>
        public void scrollToField(string key)
        {
            var field = findFieldElement(this.fields_items, key);
            if (field == null)
            {
                return;
            }
            field.BringIntoView();
            var input = findFirstInput(field);
            if(input != null)
            {
                input.Focus();
            }
        }
        /// <summary>
        /// Depth-first search of the visual tree for an element whose DataContext is the variable
        /// with this key. A parent is tested before its children, and DataContext is inherited, so
        /// the outermost element bound to that item is returned.
        /// </summary>
        protected FrameworkElement findFieldElement(DependencyObject parent, string key)
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement fe && fe.DataContext is RentSaleVarItem item)
                {
                    if(item.key == key)
                    {
                        return fe;
                    }
                }

                FrameworkElement found = findFieldElement(child, key);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
        /// <summary>
        /// Depth-first search for the first focusable Control that is not a Label; returns null
        /// when there is none.
        /// </summary>
        protected Control findFirstInput(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Control control && control.Focusable && !(control is Label))
                {
                    return control;
                }

                Control found = findFirstInput(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
        /// <summary>
        /// Placeholder values for the preview: joined party names, office settings and the contract
        /// number. The keys match those in printCallback's custom group, apart from the two
        /// tracking code keys that only printing adds.
        /// </summary>
        protected Dictionary<string, string> previewVars ()
        {
            return new Dictionary<string, string>()
            {
                {"seller", string.Join(" - ", this.sellerItems.Select(c => c.full_name)) },
                {"buyer", string.Join(" - ", this.buyerItems.Select(c => c.full_name))},
                { "trade_id", SettingModel.get("EmailTemplate_trade_id")},
                { "id_real_estate_agent", SettingModel.get("EmailTemplate_id_real_estate_agent")},
                { "hologram_series", SettingModel.get("EmailTemplate_hologram_series")},
                { "union_phone_number", SettingModel.get("EmailTemplate_union_phone_number")},
                { "union_trade_address", SettingModel.get("EmailTemplate_trade_union_address")},
                { "uuid",  this.formData.uuid.ToString()}
            };
        }
        private void btn_print_Click(object sender, RoutedEventArgs e)
        {
            print();
        }
        /// <summary>
        /// Without a selected template nothing is printed; otherwise printCallback is passed to the
        /// install check.
        /// </summary>
        public void print()
        {
            if (this.formData.template == null)
                return;
            CheckInstall.IsInstallOfficePrint(printCallback);
        }
        /// <summary>
        /// Builds the print variables from the rendered groups plus a "custom" group of fixed keys
        /// written as {{key}}; for example, {{buyer}} becomes "name1 - name2". The group is added
        /// to the result of Clone(), not to saleGroupItems. The tracking code values are always
        /// empty.
        /// </summary>
        public void printCallback ()
        {
            var items = this.saleGroupItems.Clone();
            items.Add( new RentSaleGroupItem()
            {
                label = "custom",
                items = new List<RentSaleVarItem>()
                {
                    new RentSaleVarItem()
                    {
                        key= "seller",
                        value = string.Join(" - ", this.sellerItems.Select(c => c.full_name)),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key= "buyer",
                        value= string.Join(" - ", this.buyerItems.Select(c => c.full_name)),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key= "trade_id",
                        value = SettingModel.get("EmailTemplate_trade_id"),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key= "id_real_estate_agent",
                        value = SettingModel.get("EmailTemplate_id_real_estate_agent"),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "hologram_series",
                        value = SettingModel.get("EmailTemplate_hologram_series"),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "union_phone_number",
                        value = SettingModel.get("EmailTemplate_union_phone_number"),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "union_trade_address",
                        value = SettingModel.get("EmailTemplate_trade_union_address"),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "tracking_code",
                        value = "",
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "tracking_code_issue_date",
                        value = "",
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                    new RentSaleVarItem()
                    {
                        key = "uuid",
                        value =  this.formData.uuid.ToString(),
                        keyBefore = "{{",
                        keyAfter = "}}"
                    },
                }
            });
            new DalraVan.Modules.EmailTemplate.Classes.RentSalePrint().print(this.formData.template, items, this.partyTables());

        }
        /// <summary>
        /// Party tables keyed "seller_table" and "buyer_table", converted to RentCustomerModel,
        /// which both print and preview receive.
        /// </summary>
        public Dictionary<string, List<RentCustomerModel>> partyTables()
        {
            return new Dictionary<string, List<RentCustomerModel>>()
            {
                ["seller_table"] = toCustomerList(this.sellerItems),
                ["buyer_table"] = toCustomerList(this.buyerItems),
            };
        }
        /// <summary>
        /// Field-by-field copy into RentCustomerModel; any field not listed here is not carried
        /// over.
        /// </summary>
        protected List<RentCustomerModel> toCustomerList(IEnumerable<SaleCustomerModel> items) {
            return items.Select(x => new RentCustomerModel
            {
                id = x.id,
                type = x.type,
                name = x.name,
                full_name = x.full_name,
                family = x.family,
                father = x.father,
                code = x.code,
                place_issue = x.place_issue,
                national_code= x.national_code,
                address = x.address,
                phone = x.phone,
                mobile = x.mobile,
                date_birth = x.date_birth,
                is_national = x.is_national,
                company_name = x.company_name,
                registration_number = x.registration_number,
                national_id = x.national_id,
            }).ToList();
        }
        /// <summary>
        /// Loads at most 20 sale estates, newest id first; with search text it keeps ids containing
        /// the text, so "12" matches 12, 112 and 1203.
        /// </summary>
        protected void loadEstates()
        {
            bool search_is = this.searchEstate != "" && this.searchEstate != null;
            this.input_estate.ItemsSource =
                new EstateModel().Query().OrderByDesc("id")
                .When(search_is, q => q.Where(q2 => {
                    q2.OrWhereLike("id", '%' + this.searchEstate + '%');
                    return q2;
                })).Where("estate_direction_type", "sale").Limit(20).Get<DalraVan.Modules.Estate.Model.Estate.EstateModel>();


        }
        private void btn_search_estate(object sender, RoutedEventArgs e)
        {
            this.loadEstates();
        }
        private void estate_change(object sender, SelectionChangedEventArgs e)
        {
            if (this.formData.estate == null)
                return;
            // Selects the type whose id equals the estate's type id, or clears the selection when
            // none matches; this runs only when formData.estate is set.
            this.input_type_estate.SelectedItem = (this.input_type_estate.ItemsSource as IEnumerable<EstateEnumItemModel>).Where(i => i.id == this.formData.estate.estate_type_estate_id).FirstOrDefault<EstateEnumItemModel>();
        }

        /// <summary>
        /// Opens the accounting rows for this sale; loadAccount hides this button when there are
        /// none.
        /// </summary>
        private void btn_view_sale_click(object sender, RoutedEventArgs e)
        {
            RentSaleAccountView page = new RentSaleAccountView(this.formData.id, "sale");
            HandyControl.Controls.Dialog.Show(page, "");
        }

    }
}
