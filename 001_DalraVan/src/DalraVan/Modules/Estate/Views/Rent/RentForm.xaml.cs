/*
 * Edits one rent contract in a WPF dialog. The constructor clones an existing RentModel or gives a
 * new one a uuid, splits its customers into lessor and tenant lists, and fills the combo boxes,
 * reminder and accounting controls from the database. Customer edits run on clones inside
 * RentCustomerForm dialogs, whose close callbacks write back into the observable lists. Removed
 * customers wait in separate lists until save. Choosing a template renders rentGroupItems and
 * feeds the preview panel, and field focus and preview clicks scroll each other. Saving validates
 * the form, stores the rent first so its id can be stamped on customers, reminder and accounting
 * rows, then runs callBackClose and closes the dialog.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Setting.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Estate.Views.RentSale;
using DalraVan.Modules.Permission.Classes;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DalraVan.Modules.Reminder.Model;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using Modules.BankAccount.Model;
using Modules.Login;

namespace DalraVan.Modules.Estate.Views.Rent;

public partial class RentForm : Border
{
    /// <summary>
    /// Called after a successful save, just before the dialog closes. It is invoked with the
    /// null-forgiving operator, so the caller must set it before the user can press insert.
    /// </summary>
    public Action? callBackClose;

    /// <summary>
    /// Bound as the DataContext. btn_insert_Click reassigns it from the return value of save, so
    /// every later save step reads the stored id.
    /// </summary>
    public RentModel formData = new RentModel();
    /// <summary>
    /// Reminder already linked to this rent, found by fillReminder. saveReminder reuses it so an
    /// edit updates that record instead of adding a second one. It stays null when no reminder
    /// exists.
    /// </summary>
    public ReminderModel? reminder = null;

    public ObservableCollection<RentCustomerModel> lessorItems { get; } = [];
    /// <summary>
    /// Rows removed in the UI are parked here and deleted only when the whole form is saved, so
    /// closing without saving deletes nothing.
    /// </summary>
    public ObservableCollection<RentCustomerModel> lessorItemRemoves { get; } = [];
    public ObservableCollection<RentCustomerModel> tenantItems { get; } = [];
    public ObservableCollection<RentCustomerModel> tenantItemRemoves { get; } = [];

    /// <summary>
    /// Grouped template variables the user edits. SetTemplateData.render rebuilds them,
    /// btn_insert_Click flattens them into formData.vars, and setFieldTable reads them back.
    /// </summary>
    public ObservableCollection<RentSaleGroupItem> rentGroupItems { get; } = [];

    /// <summary>
    /// Filter text for loadEstates, matched as a substring of the estate id. Empty or null lists
    /// estates without the filter.
    /// </summary>
    public String searchEstate { get; set; } = "";

    /// <summary>
    /// Stored key/value pairs from formData.getVars, handed to render so saved values refill the
    /// template fields.
    /// </summary>
    public List<RentSaleVarItem> varItems = new List<RentSaleVarItem>();
    /// <summary>
    /// With initComponent false, both the XAML setup and all database loading are skipped, leaving
    /// only the data side.
    /// </summary>
    public RentForm(RentModel? item = null, bool initComponent = true)
    {
        if (initComponent)
        {
            InitializeComponent();
            setSizeWindow();
        }

        if (item != null)
        {
            // Working on a clone leaves the caller's model untouched if the dialog is closed
            // without saving.
            formData = (item.Clone() as RentModel)!;
            fillForm();
        }
        else
        {
            // A new contract gets a generated number here. btn_insert_Click checks it for
            // uniqueness on save.
            formData.uuid = CoreHelper.uniqueIdTen();
        }

        this.DataContext = formData;
        if (initComponent)
        {
            // fillForm has already filled varItems and the customer lists, which setTemplateData
            // needs once loadEmailTemplate selects a template.
            loadEstates();
            loadEmailTemplate();
            fillReminder();
            fillInput();
            loadAccount();
        }
    }

    /// <summary>
    /// Finds accounting rows with morph_type "rent" and morph_id equal to this rent's id. With
    /// none, the view button is hidden. With some, the checkbox is hidden so commissions cannot be
    /// booked twice. saveAccount also uses the result as its existence check.
    /// </summary>
    public IEnumerable<AccountingItemModel> loadAccount()
    {
        var items = new AccountingItemModel()
            .Query()
            .Where("morph_id", formData.id)
            .Where("morph_type", "rent")
            .Get<AccountingItemModel>();
        if (items.Count() == 0)
        {
            btn_view_sale.Visibility = Visibility.Collapsed;
        }
        else
        {
            input_account_bool.Visibility = Visibility.Collapsed;
        }
        return items;
    }

    public void setSizeWindow()
    {
        // The window_size setting is the UI scale factor, defaulting to "1". double.Parse throws
        // if the stored value is not numeric.
        double settingSize = double.Parse(SettingLocalModel.get("window_size", "1"));
        ScaleTransform st = new ScaleTransform(settingSize, settingSize);
        RentFormEl.LayoutTransform = st;
        var workAreaWidth = SystemParameters.WorkArea.Width;
        var workAreaHeight = SystemParameters.WorkArea.Height;
        var mainWindow = Application.Current?.MainWindow;
        // A width above 100 is taken to mean the main window has been laid out. Otherwise the
        // screen work area is used.
        if (mainWindow != null && mainWindow.ActualWidth > 100)
        {
            workAreaWidth = mainWindow.ActualWidth;
            workAreaHeight = mainWindow.ActualHeight;
        }

        // Dividing by the scale makes the form fit after the LayoutTransform. Example: a 1600×900
        // window at scale 1.25 gives 1600/1.25−50 = 1230 wide and 900/1.25−60 = 660 high, both
        // inside the 600–1450 and 500–850 clamps.
        RentFormEl.Width = Math.Max(600, Math.Min(1450, workAreaWidth / settingSize - 50));
        RentFormEl.Height = Math.Max(500, Math.Min(850, workAreaHeight / settingSize - 60));
    }

    protected void fillInput()
    {
        // get estate types
        var group = new EstateEnumGroupModel();
        // Requires a "type_estate" group row. With the null-forgiving operator, a missing row
        // throws when items() is called.
        var query = group.Query()
            .Where("key", "type_estate")
            .FirstOrDefault<EstateEnumGroupModel>()!;

        input_type_estate.ItemsSource = query.items().ToList();
    }

    public void loadEmailTemplate()
    {
        // Templates of type "rent", newest first, so index 0 is the latest one.
        var items = new EmailTemplateModel().Query()
            .Where("type", "rent")
            .OrderByDesc("id")
            .Get<EmailTemplateModel>().ToList();
        input_template.ItemsSource = items.ToList();

        // if rent new, and have template, select template
        if (formData.id == 0 && formData.template_id == 0 && items.Count > 0)
        {
            formData.template = items[0];
            input_template.SelectedItem = items[0];
        }
    }

    protected void fillForm()
    {
        // Any customer whose type is not exactly "tenant" goes to the lessor list, including empty
        // or unknown types.
        varItems = formData.getVars();

        // var customers
        foreach (var customer in formData.customers())
        {
            if (customer.type == "tenant")
            {
                tenantItems.Add(customer);
            }
            else
            {
                lessorItems.Add(customer);
            }
        }
    }

    protected void fillReminder()
    {
        // Both controls are reset first, so the checkbox and date show a reminder only when one is
        // found for this rent.
        reminder = new ReminderModel().findByModel(formData);
        input_reminder_bool.IsChecked = false;
        input_reminder.SelectedDateTime = null;
        if (reminder != null)
        {
            input_reminder_bool.IsChecked = true;
            input_reminder.SelectedDateTime = reminder.end_date;
        }
    }

    private void btn_del_lessor_click(object sender, RoutedEventArgs e)
    {
        // After confirmation the row is only moved to the removal list. The database delete
        // happens in btn_insert_Click.
        var btn = sender as Button;
        var itm = (RentCustomerModel)btn!.DataContext;
        var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این رکورد مطمئن هستید",
            "حذف رکورد",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
        {
            lessorItemRemoves.Add(itm);
            lessorItems.Remove(itm);
        }
    }

    private void btn_edit_lessor_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var itm = (RentCustomerModel)btn!.DataContext;
        // The edit dialog works on a clone, so cancelling leaves the list row unchanged. On close,
        // the callback finds the original by reference and replaces it with the edited copy.
        var itm2 = itm.Clone() as RentCustomerModel;
        var window = new RentCustomerForm(itm2, false);

        window.callbackClose = (w) =>
        {
            var index = lessorItems.IndexOf(itm);
            lessorItems[index] = (w.DataContext as RentCustomerModel)!;
        };
        HandyControl.Controls.Dialog.Show(window);
    }
    
    private void btn_del_tenant_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var itm = (RentCustomerModel)btn!.DataContext;
        var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این رکورد مطمئن هستید",
            "حذف رکورد",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
        {
            tenantItemRemoves.Add(itm);
            tenantItems.Remove(itm);
        }
    }

    private void btn_edit_tenant_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var itm = (RentCustomerModel)btn!.DataContext;
        // Same clone-and-replace flow as btn_edit_lessor_click, applied to tenantItems.
        var itm2 = itm.Clone() as RentCustomerModel;
        var window = new RentCustomerForm(itm2, false);

        window.callbackClose = (w) =>
        {
            var index = tenantItems.IndexOf(itm);
            tenantItems[index] = (w.DataContext as RentCustomerModel)!;
        };
        HandyControl.Controls.Dialog.Show(window);
    }

    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
        // have permission user
        if (formData.user_id == 0)
            formData.user_id = Auth.userId;

        // clear uuid empty
        if (formData.uuid == 0)
            formData.uuid = null;

        // check number contract
        // if create and exists number contract
        if (formData.id == 0)
        {
            // A true result from canMessage means the action is not allowed, and the save stops
            // before any database write.
            if (PermissionHelper.canMessage("EstateRent.Create"))
                return;

            if (new RentModel()
                .Query()
                .Where("uuid", formData.uuid)
                .Exists())
            {
                MessageBoxC.Show("شماره قرارداد از قبل موجود است");
                return;
            }
        }
        // edit
        else
        {
            if (PermissionHelper.canMessage("EstateRent.Edit", formData.user_id))
                return;

            // On edit, the rent's own row is excluded, so keeping the same contract number is not
            // treated as a duplicate.
            if (new RentModel()
                .Query()
                .Where("uuid", formData.uuid)
                .Where("id", "!=", formData.id)
                .Exists())
            {
                MessageBoxC.Show("شماره قرارداد از قبل موجود است");
                return;
            }
        }

        // check template_id
        if (formData.template_id == 0)
        {
            MessageBoxC.Show("قالب قرارداد الزامی می باشد");
        }
        // check reminder if check and date empty
        else if (input_reminder_bool.IsChecked == true && !input_reminder.SelectedDateTime.HasValue)
        {
            MessageBoxC.Show("تاریخ یادآوری خورد را مشخص کنید");
        }
        // check exists tenant
        else if (tenantItems.Count() == 0)
        {
            MessageBoxC.Show("اضافه کردن حداقل یک مستاجر الزامی می باشد");
        }
        else
        {
            // Year 1 is the default DateTime, meaning the value was never set. Existing rents keep
            // their original creation time.
            if (formData.created_at.Year == 1)
                formData.created_at = Carbon.Now();
            setFieldTable();
            // Every variable from every group is flattened into one list of {key, value} objects
            // and serialized to JSON in formData.vars.
            List<dynamic> vars = [];
            foreach (var item in rentGroupItems)
            {
                foreach (var itemVar in item.items)
                {
                    vars.Add(new { key = itemVar.key, value = itemVar.value });
                }
            }
            formData.vars = JsonSerializer.Serialize(vars);
            // The rent must be saved before its children, because the returned model carries the
            // id used as rent_id and as the reminder and accounting links.
            formData = (RentModel)formData.save<RentModel>()!;


            // customers
            foreach (var customer in lessorItems)
            {
                customer.rent_id = formData.id;
                customer.user_id = Auth.userId;
                customer.save<RentCustomerModel>();
            }

            // Queued removals are deleted only now, after the rent itself has saved.
            foreach (var customer in lessorItemRemoves)
            {
                customer.delete();
            }


            foreach (var customer in tenantItems)
            {
                customer.rent_id = formData.id;
                customer.user_id = Auth.userId;
                customer.save<RentCustomerModel>();
            }

            foreach (var customer in tenantItemRemoves)
            {
                customer.delete();
            }


            // The reminder and accounting steps run last because both key their rows on
            // formData.id.
            saveReminder();

            saveAccount();

            callBackClose!();
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
        }
    }

    /// <summary>
    /// Books commission income, but only when the checkbox is ticked and no accounting row is
    /// linked to this rent yet. Each non-zero commission becomes one "in" cash row under the same
    /// category and the first bank account, which must exist. Example: commission_lessor 5,000,000
    /// and commission_tenant 0 give a single row of 5,000,000 whose name joins the lessor full
    /// names with " - ".
    /// </summary>
    protected void saveAccount()
    {
        // check account setting not empty
        if (input_account_bool.IsChecked != true)
            return;

        // check rent account not exists
        var exists = loadAccount();
        if (exists.Count() != 0)
            return;

        // check rent commission_lessor
        var catId = AccountingCatModel.getCatIdByName("درآمد کمسیون اجاره");
        var bank = new BankAccountModel().Query().FirstOrDefault<BankAccountModel>()!;
        if (formData.commission_lessor != 0)
        {
            new AccountingItemModel().Insert(new
            {
                user_id = Auth.userId,
                cat_id = catId,
                account_id = bank.id,
                name = "کمیسیون موجر (" + string.Join(" - ", lessorItems.Select(c => c.full_name)) + ")",
                qty = 1,
                amount = formData.commission_lessor,
                final_amount = formData.commission_lessor,
                pay_type = "cash",
                type_accounting = "in",
                date = Carbon.Now(),
                description = "ثبت سیستمی",
                morph_type = "rent",
                morph_id = formData.id
            });
        }

        // check rent commission_tenant
        if (formData.commission_tenant != 0)
        {
            new AccountingItemModel().Insert(new
            {
                user_id = Auth.userId,
                cat_id = catId,
                account_id = bank.id,
                name = "کمیسیون مستاجر (" + string.Join(" - ", tenantItems.Select(c => c.full_name)) + ")",
                qty = 1,
                amount = formData.commission_tenant,
                final_amount = formData.commission_tenant,
                pay_type = "cash",
                type_accounting = "in",
                date = Carbon.Now(),
                description = "ثبت سیستمی",
                morph_type = "rent",
                morph_id = formData.id
            });
        }
    }

    /// <summary>
    /// Copies chosen template values into plain columns of formData. Each value is looked up by
    /// exact key, and a missing key gives null. Only the first tenant's full name is used for
    /// tenant_name.
    /// </summary>
    protected void setFieldTable()
    {
        var varsData = rentGroupItems.SelectMany(i => i.items).ToList();

        if (tenantItems.Count() != 0)
        {
            formData.tenant_name = tenantItems.Select(i => i.full_name).FirstOrDefault();
        }
        formData.estate_address = varsData.Where(i => i.key == "ماده_2#ادرس").Select(i => i.value).FirstOrDefault();
        formData.estate_area = varsData.Where(i => i.key == "ماده_2#مساحت_(متر)").Select(i => i.value).FirstOrDefault();

        // rent_date
        var rent_date = Carbon.Parse(varsData.Where(i => i.key == "ماده_3#تاریخ_پایان#date").Select(i => i.value)
            .FirstOrDefault());
        // The end-date variable is parsed and reformatted. The Persian date is filled only when
        // the result is not the default Year 1 value.
        formData.rent_date = Carbon.convertObject(rent_date, "yyyy-MM-dd HH:mm:ss");
        formData.created_at_persian = Carbon.convertToPersionFormat(formData.created_at);
        if (formData.rent_date != null && formData.rent_date.Value.Year != 1)
            formData.rent_date_persian = Carbon.convertToPersionOnlyDate(formData.rent_date.Value);

        // amount rent
        try
        {
            // The empty catch leaves the previous amount in place when the value is missing or not
            // numeric. The mortgage amount below works the same way.
            formData.mortgagerent_rent_amount = double.Parse(varsData.Where(i => i.key == "ماده_4#میزان_اجاره_بها_(ریال)#price")
                .Select(i => i.value).FirstOrDefault()!);
        }
        catch { }

        // amount mortgage
        try
        {
            formData.mortgagerent_mortgage_amount = double.Parse(varsData.Where(i => i.key == "ماده_4#مبلغ _رهن_(ریال)#price")
                .Select(i => i.value).FirstOrDefault()!);
        }
        catch { }
    }


    /// <summary>
    /// With the checkbox cleared, any reminder linked to this rent is removed. With it ticked, one
    /// reminder is inserted or updated, reusing the record fillReminder found, and its description
    /// lists the tenants' names.
    /// </summary>
    protected void saveReminder()
    {
        if (input_reminder_bool.IsChecked != true)
        {
            new ReminderModel().removeByModel(formData);
        }
        else
        {
            if (reminder == null)
                reminder = new ReminderModel();
            reminder.user_id = Auth.userId;
            reminder.end_date = Carbon.convertObject(input_reminder.SelectedDateTime!.Value, "yyyy-MM-dd HH:mm:ss");
            reminder.table_name = formData.table;
            reminder.table_id = formData.id;
            reminder.title = "یادآوری اجاره";
            reminder.status = true;
            reminder.cat_name = "اجاره ملک ها";
            reminder.type = ReminderModel.TYPE_ONE;
            reminder.description = "اجاره خانوم/آقای: " + string.Join(", ", tenantItems.Select(i => i.name + " " + i.family));
            new ReminderModel().insertUpdateByModel(reminder);
        }
    }

    private void btn_new_lessor_click(object sender, RoutedEventArgs e)
    {
        // The customer form is opened without a model. The role is assigned in the callback when
        // the new lessor is added to the list.
        var window = new RentCustomerForm(null, false);
        window.callbackClose = (w) =>
        {
            w.formData.type = "lessor";
            lessorItems.Add(w.formData);
        };
        HandyControl.Controls.Dialog.Show(window);
    }
    private void btn_new_tenant_click(object sender, RoutedEventArgs e)
    {
        var window = new RentCustomerForm(null, false);
        window.callbackClose = (w) =>
        {
            w.formData.type = "tenant";
            tenantItems.Add(w.formData);
        };
        HandyControl.Controls.Dialog.Show(window);
    }

    private void template_change(object sender, SelectionChangedEventArgs e)
    {
        setTemplateData();
    }

    /// <summary>
    /// Marks the wheel event handled and raises a copy on the visual parent, so an outer scroll
    /// container scrolls instead of the grid swallowing it. The early return stops an already
    /// handled event from being re-raised.
    /// </summary>
    private void datagrid_mouse_wheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        if (e.Handled) return;
        e.Handled = true;
        var e2 = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        e2.RoutedEvent = UIElement.MouseWheelEvent;
        e2.Source = sender;
        var parent = VisualTreeHelper.GetParent((DependencyObject)sender as UIElement) as UIElement;
        parent?.RaiseEvent(e2);
    }

    private void field_got_focus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Focusing a field bound to a template variable scrolls the preview to that key. The
        // reverse direction goes through keyClick in setTemplateData.
        if (e.NewFocus is FrameworkElement focusedElement && focusedElement.DataContext is RentSaleVarItem varItem)
        {
            if (preview_panel != null)
                preview_panel.scrollToKey(varItem.key!);
        }
    }

    /// <summary>
    /// render rebuilds rentGroupItems from the template and the stored varItems. partyTables and
    /// previewVars are passed as method groups rather than results, so the preview can fetch the
    /// current party data whenever it calls them.
    /// </summary>
    public void setTemplateData()
    {
        new SetTemplateData().render(rentGroupItems, formData.template!, varItems);

        if (preview_panel != null)
        {
            preview_panel.partyTables = partyTables;
            preview_panel.setData(formData.template, rentGroupItems, previewVars,
                lessorItems, tenantItems);

            preview_panel.keyClick = (key) => scrollToField(key);
        }
    }

    /// <summary>
    /// Scrolls the matching field into view and focuses its first focusable control. It does
    /// nothing when no field has that key.
    /// </summary>
    public void scrollToField(String key)
    {
        var element = findFieldElement(fields_items, key);
        if (element == null) return;

        element.BringIntoView();
        var input = findFirstInput(element);
        input?.Focus();
    }

    /// <summary>
    /// Depth-first search of the visual tree. A parent is tested before its children, so the
    /// outermost element bound to the key wins.
    /// </summary>
    protected FrameworkElement? findFieldElement(DependencyObject parent, string key)
    {
        if (parent == null) return null;

        int count = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is FrameworkElement fe && fe.DataContext is RentSaleVarItem item && item.key == key)
                return fe;

            var result = findFieldElement(child, key);
            if (result != null) return result;
        }
        return null;
    }

    /// <summary>
    /// Searches only descendants of the element, not the element itself. The first focusable
    /// Control found depth-first is returned, and Labels are skipped.
    /// </summary>
    protected Control? findFirstInput(DependencyObject parent)
    {
        int count = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is Control c && c.Focusable && c is not Label)
                return c;

            var result = findFirstInput(child);
            if (result != null) return result;
        }
        return null;
    }

    /// <summary>
    /// Party names and agency settings for the preview. Unlike printCallback, it has no tracking
    /// code entries.
    /// </summary>
    protected Dictionary<String, String> previewVars()
    {
        return new Dictionary<string, string>()
        {
            { "lessor", string.Join(" - ", lessorItems.Select(c => c.full_name)) },
            { "tenant", string.Join(" - ", tenantItems.Select(c => c.full_name)) },
            { "trade_id", SettingModel.get("EmailTemplate_trade_id")! },
            { "id_real_estate_agent", SettingModel.get("EmailTemplate_id_real_estate_agent")! },
            { "hologram_series", SettingModel.get("EmailTemplate_hologram_series")! },
            { "union_phone_number", SettingModel.get("EmailTemplate_union_phone_number")! },
            { "union_trade_address", SettingModel.get("EmailTemplate_trade_union_address")! },
            { "uuid", formData.uuid.ToString() },
        };
    }

    private void btn_print_Click(object sender, RoutedEventArgs e)
    {
        print();
    }

    /// <summary>
    /// Without a template there is nothing to print. The actual printing runs in printCallback,
    /// which is handed to CheckInstall.IsInstallOfficePrint.
    /// </summary>
    public void print()
    {
        if (formData.template == null)
            return;
        CheckInstall.IsInstallOfficePrint(printCallback);
    }

    public void printCallback()
    {
        // The local variable shadows the field, and the "custom" group is added to the collection
        // returned by Clone() rather than to the field itself.
        var rentGroupItems = this.rentGroupItems.Clone();
        rentGroupItems.Add(new RentSaleGroupItem()
        {
            label = "custom",
            items =
            [
                new RentSaleVarItem
                {
                    // keyBefore and keyAfter wrap each key as a {{key}} placeholder for the print
                    // template. Both tracking code entries print blank.
                    key = "lessor",
                    value = string.Join(" - ", lessorItems.Select(c => c.full_name)), keyBefore = "{{",
                    keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "tenant",
                    value = string.Join(" - ", tenantItems.Select(c => c.full_name)), keyBefore = "{{",
                    keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "trade_id", value = SettingModel.get("EmailTemplate_trade_id")!, keyBefore = "{{",
                    keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "id_real_estate_agent", value = SettingModel.get("EmailTemplate_id_real_estate_agent")!,
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "hologram_series", value = SettingModel.get("EmailTemplate_hologram_series")!,
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "union_phone_number", value = SettingModel.get("EmailTemplate_union_phone_number")!,
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "union_trade_address", value = SettingModel.get("EmailTemplate_trade_union_address")!,
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "tracking_code", value = "",
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "tracking_code_issue_date", value = "",
                    keyBefore = "{{", keyAfter = "}}"
                },
                new RentSaleVarItem
                {
                    key = "uuid", value = formData.uuid.ToString()!,
                    keyBefore = "{{", keyAfter = "}}"
                },
            ],
        });
        new RentSalePrint().print(formData.template!, rentGroupItems, partyTables());
    }

    public Dictionary<string, List<RentCustomerModel>> partyTables()
    {
        // ToList gives the dictionary its own lists, so later changes to the observable
        // collections do not change them.
        Dictionary<string, List<RentCustomerModel>> dict = new()
        {
            { "lessor_table", lessorItems.ToList() },
            { "tenant_table", tenantItems.ToList() },
        };
        return dict;
    }

    /// <summary>
    /// Lists at most 20 estates of direction type "mortgage_rent", newest first. An id LIKE filter
    /// is added only when searchEstate is non-empty.
    /// </summary>
    protected void loadEstates()
    {
        bool search = searchEstate != "" && searchEstate != null;
        input_estate.ItemsSource = new EstateModel().Query()
            .OrderByDesc("id")
            .When(search, (q) =>
                q.Where(q2 => q2
                    .OrWhereLike("id", "%" + searchEstate + "%", true)
                ))
            .Where("estate_direction_type", "mortgage_rent")
            .Limit(20)
            .Get<EstateModel>();
    }

    private void btn_search_estate(object sender, RoutedEventArgs e)
    {
        loadEstates();
    }

    private void estate_change(object sender, SelectionChangedEventArgs e)
    {
        if (formData.estate == null)
            return;

        // Matches the selected estate's type id against the list fillInput loaded. With no match,
        // FirstOrDefault yields null and the type selection is cleared.
        input_type_estate.SelectedItem = ((IEnumerable<EstateEnumItemModel>)input_type_estate.ItemsSource)
            .Where(i => i.id == formData.estate.estate_type_estate_id).FirstOrDefault();
    }

    private void btn_view_sale_click(object sender, RoutedEventArgs e)
    {
        // Lists the accounting rows linked to this rent. loadAccount shows this button only when
        // such rows exist.
        var modal = new RentSaleAccountView(formData.id, "rent");
        HandyControl.Controls.Dialog.Show(modal);
    }
}
