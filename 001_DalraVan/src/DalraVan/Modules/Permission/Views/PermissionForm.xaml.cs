/*
 * Builds the role editor: a list of permission sections, some with sub-actions, where the ticked
 * entries are saved as permission rows for the role. The constructor takes an existing role or
 * starts a new one, scales the form, and calls fillInputs. fillInputs joins a fixed section list
 * with per-section action lists and ticks each entry that has a stored permission string, either
 * "Section" or "Section.Action". On submit the role is saved, all of its permission rows are
 * deleted, the active entries are written back, callbackClose runs and the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;
using System.Windows.Controls;
using DalraVan.Modules.Permission.Model;
using DalraVan.Modules.Permission.Classes;
using HandyControl.Tools.Extension;
using System.Windows.Media;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Permission.Views
{
    /// <summary>
    /// Interaction logic for PermissionForm.xaml
    /// </summary>
    public partial class PermissionForm : Border
    {

        /// <summary>
        /// Runs after a successful submit and before the dialog closes; PermissionIndex sets it to
        /// its refreshGrid.
        /// </summary>
        public Action callbackClose;

        /// <summary>
        /// The role being edited; the constructor swaps in the passed item, and submit replaces it
        /// with the instance returned by save.
        /// </summary>
        public UserRoleModel formData = new UserRoleModel();

        /// <summary>
        /// One entry per section, rebuilt by fillInputs; submit reads the is_active flags from
        /// these same objects, so the form's edits must land on them.
        /// </summary>
        public List<ItemRole> itemRoles = new List<ItemRole>();

        /// <summary>
        /// A null item means a new role, so formData keeps its fresh default with id 0.
        /// </summary>
        public PermissionForm(UserRoleModel item = null)
        {
            InitializeComponent();
            setSizeWindow();
            if (item != null)
            {
                formData = item;
            }
            // DataContext is set only once, here; when submit replaces formData with the saved
            // instance, the DataContext still refers to the earlier object.
            DataContext = formData;

            // Must run after formData is settled, because fillInputs uses formData.id to decide
            // whether to load stored permissions.
            fillInputs();
        }


        public void setSizeWindow()
        {
            // The window_size setting defaults to "1". It is parsed with the current culture and
            // throws if it is not numeric; for example, 1.25 scales the form to 125%.
            var sizeWindow = double.Parse(SettingLocalModel.get("window_size", "1"));
            ScaleTransform scaleTransform = new ScaleTransform(sizeWindow, sizeWindow);
            // A LayoutTransform, unlike a RenderTransform, is applied before layout, so the scaled
            // form also takes up the scaled space.
            this.PermissionFormEl.LayoutTransform = scaleTransform;
        }

        public void fillInputs()
        {
            // Action lists per section key. Each action key is joined to its section key as
            // "Section.Action" when it is matched against stored permissions. Sections missing
            // from this map get no actions, and every key here also appears in the section list
            // below, so each of these lists is shown.
            var ActionRoles = new Dictionary<string, List<ActionRole>>
            {
                {
                    "Estate", new List<ActionRole>{
                        new ActionRole{
                            key="Create",
                            label="افزودن"
                        },
                        new ActionRole{
                            key="Edit",
                            label="ویرایش"
                        },
                        new ActionRole{
                            key="Delete",
                            label="حذف"
                        },
                        new ActionRole{
                            key="SendSms",
                            label="ارسال Sms"
                        },
                        new ActionRole{
                            key="SendTelegram",
                            label="ارسال Telegram"
                        },
                        new ActionRole{
                            key="Enums",
                            label="بخش ایتم ویژگی ها"
                        },
                        new ActionRole{
                            key="Cat",
                            label="بخش زونکن"
                        },
                        new ActionRole{
                            key="SocialNetwork",
                            label="بخش مدیریت قالب ها"
                        },
                        new ActionRole{
                            key="CustomerList",
                            label="بخش لیست اشخاص"
                        },
                        new ActionRole{
                            key="GridFields",
                            label="بخش فیلدهای نمایشی لیست"
                        },
                    }
                },
                {
                    "EstateRent", new List<ActionRole>{
                        new ActionRole{
                            key="Create",
                            label="افزودن"
                        },
                        new ActionRole{
                            key="Edit",
                            label="ویرایش"
                        },
                        new ActionRole{
                            key="Delete",
                            label="حذف"
                        },
                         new ActionRole{
                            key="CustomerList",
                            label="بخش لیست اشخاص"
                        },
                    }
                },
                {
                    "EstateSale", new List<ActionRole>{
                        new ActionRole{
                            key="Create",
                            label="افزودن"
                        },
                        new ActionRole{
                            key="Edit",
                            label="ویرایش"
                        },
                        new ActionRole{
                            key="Delete",
                            label="حذف"
                        },
                        new ActionRole{
                            key="CustomerList",
                            label="بخش لیست اشخاص"
                        },
                    }
                },
                {
                    "CustomerCommunication", new List<ActionRole>{
                        new ActionRole{
                            key="Create",
                            label="افزودن"
                        },
                        new ActionRole{
                            key="Edit",
                            label="ویرایش"
                        },
                        new ActionRole{
                            key="Delete",
                            label="حذف"
                        }
                    }
                },
                {
                    "ExcelTransfer", new List<ActionRole>{
                        new ActionRole{
                            key="Export",
                            label="گرفتن خروجی اکسل"
                        },
                        new ActionRole{
                            key="Import",
                            label="ورود اطلاعات از اکسل"
                        }
                    }
                }
            };
            // A new role (id 0) skips the database lookup, so every entry starts unticked.
            var permissions = new List<UserPermissionModel>();
            if (formData.id != 0)
            {
                permissions = formData.permissions().ToList();
            }
            // Sets which sections appear and the label of each; the rows are built by enumerating
            // this dictionary.
            var oldItems = new Dictionary<string, string>
            {
                { "Estate", "بخش ملک ها" },
                { "EstateRent", "بخش اجاره املاک" },
                { "EstateSale", "بخش فروش املاک" },
                { "CustomerCommunication", "درخواست های مشتریان" },
                { "DivarSearch", "جستجو در دیوار" },
                { "NoteBook", "دفترچه یادداشت" },
                { "PhoneBook", "دفترچه تلفن" },
                { "Reminder", "یادآوری ها" },
                { "Bank", "بانک‌ها" },
                { "BankAccount", "معرفی حساب‌ ها" },
                { "EmailTemplate", "نمونه قالب ها" },
                { "Check", "چک‌ها" },
                { "User", "کاربران" },
                { "Teammate", "کارکنان" },
                { "Accounting", "ثبت هزینه" },
                { "Password", "پسوردها" },
                { "Partner", "ثبت شرکاء" },
                { "EstateSubscription", "بخش فایلینگ" },
                { "Report", "بخش گزارش" },
                { "Setting", "تنظیمات" },
                { "BackUp", "پشتیبان گیری و بازیابی" },
                { "CommissionCalculator", "محاسبه کمیسیون" },
                { "SmsReport", "گزارش اس ام اس" },
                { "PaymanKari", "پیمانکاری" },
                { "ExcelTransfer", "ورود و خروج اکسل" },
            };

            // Clearing lets fillInputs be called again without duplicating entries; the same list
            // object is kept and rebound.
            itemRoles.Clear();
            foreach (var item in oldItems)
            {
                var key = item.Key;

                var item_role = new ItemRole()
                {
                    key = key,
                    label = item.Value,
                    is_active = false,
                    actions = new List<ActionRole>{
                    },
                };

                // For example, a stored "Estate.Edit" ticks the Edit action, and through the
                // is_active line below it also ticks Estate even when no bare "Estate" row is
                // stored.
                if (ActionRoles.ContainsKey(key)){
                    foreach (var item2 in ActionRoles[key]){
                        var permissionKey = key + "." + item2.key;
                        item_role.actions.Add(new ActionRole { 
                            key = item2.key,
                            label=item2.label,
                            is_active= permissions.Any(q => q.permission == permissionKey)
                        });
                    }

                    // For sections with actions, the section checkbox starts ticked when the bare
                    // section key or one of its actions is stored.
                    item_role.is_active = permissions.Any(q => q.permission == key) || item_role.actions.Any(q => q.is_active == true);
                } else
                {
                    // Sections without actions are ticked only by an exact match on their bare
                    // key.
                    item_role.is_active = permissions.Any(q => q.permission == key);
                }

                itemRoles.Add(item_role);
            }
            input_items.ItemsSource = itemRoles;
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty name shows a message and stops before anything is written.
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام الزامی می باشد");
                return;
            }

            // Saving comes first so that a new role has its id before the permission rows use it
            // as role_id.
            formData = (UserRoleModel)formData.save<UserRoleModel>();

            // Every existing permission of the role is deleted and the current selection is
            // written again, so an entry that was unticked leaves no row.
            formData.permissions().ForEach(permission => permission.delete());

            foreach(var element in itemRoles)
            {
                // An inactive section is skipped together with all of its actions, so an action
                // ticked under an unticked section is not stored.
                if (!element.is_active)
                {
                    continue;
                }
                // Writes the bare section key, for example "Estate".
                new UserPermissionModel().Insert(new
                {
                    role_id = formData.id,
                    permission = element.key,
                });

                if (element.actions != null && element.actions.Any())
                {
                    foreach(var element2 in element.actions)
                    {
                        if (!element2.is_active)
                        {
                            continue;
                        }
                        // Writes the joined key, for example "Estate.Delete", which fillInputs
                        // matches the next time the form opens.
                        new UserPermissionModel().Insert(new

                        {
                            role_id = formData.id,
                            permission = element.key+"."+element2.key,
                        });
                    }

                }
            }
            // The callback runs before the dialog is closed, so the caller's refresh happens while
            // the form is still shown.
            if (this.callbackClose != null)
            {
                callbackClose();
            }
            // Closes the HandyControl dialog that hosts this form, with the form itself as the
            // command target.
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
        }
    }

    /// <summary>
    /// One checkbox entry, used both for the actions inside a section and as the template values in
    /// fillInputs; is_active holds the ticked state.
    /// </summary>
    public class ActionRole
    {
        public string key { get; set; }
        public string label { get; set; }
        public bool is_active { get; set; }
    }
}
