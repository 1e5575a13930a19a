/*
 * Renders one estate entry in a list: it shows or hides the entry's field boxes and handles that
 * entry's action buttons. A box is visible only when EstateGridFields allows its key and, for
 * deal-type and archive boxes, when the matching flag on the bound EstateFormIndexModel is true;
 * this is recomputed each time the DataContext changes. Most handlers take the row bound to the
 * clicked button, reload the EstateModel by its id, and then delete, edit, send, view, share or
 * print it. Deleting refreshes the list through the static EstateIndex.selfPage.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Permission.Classes;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using HandyControl.Controls;

namespace DalraVan.Modules.Estate.Views.Estate.UserControls
{
    /// <summary>
    /// Interaction logic for EstateItemIndex.xaml
    /// </summary>
    public partial class EstateItemIndex : UserControl
    {
        public EstateItemIndex()
        {
            InitializeComponent();
            // The share button is collapsed when the database is not networked, and nothing in
            // this class makes it visible again.
            if (!DB.isNetwork)
            {
                btn_share.Visibility = Visibility.Collapsed;
            }

            // The handler covers every later rebinding, and the direct call covers the state at
            // construction, before any DataContext is set.
            this.DataContextChanged += (s, e) => applyFieldVisibility();
            applyFieldVisibility();
        }

        protected void applyFieldVisibility()
        {
            // When the DataContext is not an EstateFormIndexModel, vm is null and each `== true`
            // test gives false, so the deal-type and archived boxes collapse while the other boxes
            // follow only their settings.
            var vm = DataContext as EstateFormIndexModel;
            bool isDirectionTypeSele = vm?.is_direction_type_sele == true;
            bool isMortgageRent = vm?.is_mortgage_rent == true;
            bool isPresale = vm?.is_presale == true;

            // These calls pass no condition, so the default true leaves each box to the
            // EstateGridFields setting for its key alone.
            setFieldVisibility(box_owner_name,          "owner_name");
            setFieldVisibility(box_owner_mobile,        "owner_mobile");
            setFieldVisibility(box_owner_tel,           "owner_tel");
            setFieldVisibility(box_estate_type_estate,  "estate_type_estate");
            setFieldVisibility(box_estate_estate_area,  "estate_estate_area");
            setFieldVisibility(box_estate_foundation,    "estate_foundation");
            setFieldVisibility(box_estate_number_sleeps,"estate_number_sleeps");
            setFieldVisibility(box_estate_city,         "estate_city");
            setFieldVisibility(box_zone,                "zone");
            setFieldVisibility(box_estate_loction,      "estate_loction");
            setFieldVisibility(box_estate_floor,        "estate_floor");
            setFieldVisibility(box_estate_all_floors,   "estate_all_floors");
            setFieldVisibility(box_estate_number_unit_per_floor, "estate_number_unit_per_floor");
            setFieldVisibility(box_estate_age,          "estate_age");
            setFieldVisibility(box_estate_condition_building, "estate_condition_building");
            setFieldVisibility(box_estate_direction,    "estate_direction");
            setFieldVisibility(box_sale_type_document,  "sale_type_document");
            setFieldVisibility(box_estate_has_parking,  "estate_has_parking");
            setFieldVisibility(box_estate_has_elevator, "estate_has_elevator");
            setFieldVisibility(box_estate_has_store,    "estate_has_store");
            setFieldVisibility(box_cat,                 "cat");
            setFieldVisibility(box_created_at,          "created_at");
            setFieldVisibility(box_estate_additional_details, "estate_additional_details");
            setFieldVisibility(box_by_user,             "by_user");

            // Deal-type-dependent
            setFieldVisibility(box_sale_selling_price,  "sale_selling_price",  isDirectionTypeSele);
            // Mortgage and rent share one flag, so both amounts are shown or hidden together; the
            // three presale boxes below work the same way.
            setFieldVisibility(box_mortgagerent_mortgage_amount, "mortgagerent_mortgage_amount", isMortgageRent);
            setFieldVisibility(box_mortgagerent_rent_amount,    "mortgagerent_rent_amount",    isMortgageRent);
            setFieldVisibility(box_presale_presale_amount,      "presale_presale_amount",       isPresale);
            setFieldVisibility(box_presale_prepaid_amount,      "presale_prepaid_amount",       isPresale);
            setFieldVisibility(box_presale_delivery_date,       "presale_delivery_date",        isPresale);

            // Archived
            setFieldVisibility(box_is_archived, "is_archived", vm?.is_archived == true);
        }

        protected void setFieldVisibility(FrameworkElement element, string key, bool condition = true)
        {
            // Both tests must pass. For example, with key "sale_selling_price" and
            // isDirectionTypeSele false, the box collapses whatever isVisible returns; with the
            // condition true, isVisible decides.
            element.Visibility = condition && EstateGridFields.isVisible(key) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            // The popup holding the action buttons is closed before any check or dialog runs.
            CoreHelper.closePopup(sender as Button);
            var btn = sender as Button;
            dynamic id = btn.DataContext;
            // The bound row supplies only its id, and the record is reloaded from the database so
            // that delete acts on the stored model.
            EstateModel model = new EstateModel().find<EstateModel>(id.id);


            // A true result ends the handler. The owner's user_id is passed, so the check can
            // depend on who created the estate.
            if (PermissionHelper.canMessage("Estate.Delete", model.user_id)) return;


            var msg = HandyControl.Controls.MessageBox.Show("آیا از حذف این ملک مطمئن هستید", "حذف ملک",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer except Yes, including closing the box, cancels the delete.
            if (msg != MessageBoxResult.Yes) return;

            model.delete();
            // The grid is reloaded so the deleted row disappears; this goes through the static
            // page reference, not through this control.
            EstateIndex.selfPage.refreshGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            CoreHelper.closePopup(sender as Button);
            var btn = sender as Button;
            dynamic id = btn.DataContext;
            EstateModel model = new EstateModel().find<EstateModel>(id.id);

            var estateForm = new EstateForm(model);
            // When the form closes, a fresh EstateIndex is navigated to, so the list reflects any
            // saved edits.
            estateForm.callBackClose = () =>
            {
                Router.Navigate(new EstateIndex(), true);
            };
            Router.Navigate(estateForm);
        }

        private void btn_item_telegram_click(object sender, RoutedEventArgs e)
        {
            CoreHelper.closePopup(sender as Button);
            var btn = sender as Button;
            dynamic id = btn.DataContext;
            EstateModel model = new EstateModel().find<EstateModel>(id.id);

            // The license check runs before the permission check, so without the "pro" license the
            // user sees the license message and no permission check is made.
            if (!LicenseHelper.canAccess("pro"))
            {
                MessageBoxC.Show("لطفا نسخه پیشرفته رو تهیه کنید");
                return;
            }

            // Unlike delete, no owner id is passed here, so the result does not depend on who
            // created the estate.
            if (PermissionHelper.canMessage("Estate.SendTelegram"))return;

            EstateTelegram estateTelegram = new EstateTelegram(model);
            HandyControl.Controls.Dialog.Show(estateTelegram);
        }

        private void btn_item_sms_click(object sender, RoutedEventArgs e)
        {
            CoreHelper.closePopup(sender as Button);
            var btn = sender as Button;
            dynamic id = btn.DataContext;
            EstateModel model = new EstateModel().find<EstateModel>(id.id);

            // Same order as the Telegram handler: license first, then the SMS permission.
            if (!LicenseHelper.canAccess("pro"))
            {
                MessageBoxC.Show("لطفا نسخه پیشرفته رو تهیه کنید");
                return;
            }

            if (PermissionHelper.canMessage("Estate.SendSms"))return;

            EstateSms estateSms = new EstateSms(model);
            HandyControl.Controls.Dialog.Show(estateSms);
        }

        private void btn_item_view_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            CoreHelper.closePopup(btn);
            dynamic id = btn.DataContext;
            // The loaded model is captured by the button actions below, so whichever option is
            // chosen uses this same instance.
            dynamic model = new EstateModel().find<EstateModel>(id.id);
            var buttons = new List<MessageBoxCustomButton>()
            {
                new MessageBoxCustomButton()
                {
                    label = "نمایش",

                    action = () =>
                    {
                        Router.Navigate(new EstateView(model));
                        return true;
                    }
                },
                new MessageBoxCustomButton()
                {
                    label = "نمایش در پنجره دوم",

                    action = () =>
                    {
                        // AddTab is not called directly from the action; it is queued from a pool
                        // thread through CoreHelper.ui, so it runs after the action has returned
                        // true.
                        Task.Run(() => CoreHelper.ui(() =>
                        {
                            EstateViewWindow.AddTab(model);
                        }));

                        return true;
                    }
                },
                new MessageBoxCustomButton()
                {
                    label = "بستن",
                    action = () =>
                    {
                        return true;
                    }
                },
            };
            // The dialog offers three labelled choices: navigate in place, open in a second-window
            // tab, or close. Each action returns true.
            MessageBoxC.Show("لطفا نوع نمایش خود را انتخاب کنید", buttons, 450);
        }

        private void btn_item_share_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            CoreHelper.closePopup(btn);
            dynamic id = btn.DataContext;
            // Ownership is checked against the logged-in user on the bound row itself, without
            // reloading the record, and only the owner may open the share form.
            if (id.user_id != global::Modules.Login.Auth.userId)
            {
                MessageBoxC.ShowOk("این ملک توسط شما ایجاد نشده");
                return;
            }
            // Only the id is handed to the share form.
            var shareForm = new EstateShareForm(id.id);
            HandyControl.Controls.Dialog.Show(shareForm);
        }

        private void btn_item_print_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Printing casts the DataContext straight to EstateModel instead of reloading by id,
            // and runs without closing the popup or any license or permission check.
            var model = btn.DataContext as EstateModel;
            new PrintEstate().printA4(model);
        }


        private void btn_item_print_a5_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Identical to the A4 handler except that it calls printA5.
            var model = btn.DataContext as EstateModel;
            new PrintEstate().printA5(model);
        }
    }
}
