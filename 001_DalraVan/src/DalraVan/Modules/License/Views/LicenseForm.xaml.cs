/*
 * License dialog with tabs for buying, entering a code and showing server messages. Callers pick a
 * tab with selectTab and register a close action with setCallbackClose. Saving a code checks it
 * with the server; on success it stores the license id and type, fires license_success, clears the
 * close action and the shared form flag, then closes. While the form is loaded, Shift+Z on the
 * parent window tries a one-time trial extension.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalraVan.Modules.License.Views
{
    public partial class LicenseForm : Border
    {
        public Action callbackSuccess = null;
        protected System.Windows.Window parentWindow = null;
        public LicenseForm()
        {
            InitializeComponent();
            // The encrypted disk serial shown here is the device_id sent to the server on save.
            input_serial.Text = LicenseHelper.getSerial();
            input_code.Text = SettingModel.get("license_id", "");
            // Hides the tab headers so only code chooses the visible tab.
            GTabs.Style = (Style)FindResource("HideTabsStyle");

            // The key handler is attached to the parent window so keys are caught anywhere in it.
            // It is detached on unload so the window keeps no reference to a closed form.
            Loaded += (s, e) =>
            {
                 parentWindow = System.Windows.Window.GetWindow(this);
                if (parentWindow != null)
                {
                    parentWindow.PreviewKeyDown += window_key_down;
                }
            };

            Unloaded += (s, e) =>
            {
                if (parentWindow != null)
                {
                    parentWindow.PreviewKeyDown -= window_key_down;
                }
            };
        }

        private void window_key_down(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Shift exactly, so Ctrl+Shift+Z does not match.
            if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                e.Handled = true;
                if (LicenseHelper.extendTrial())
                {
                    // Dropped before close, so the exit action that LicenseHelper registers is not
                    // left in place when this successful close happens.
                    BoxTopModel.callbackClose = null;
                    LicenseHelper.isActiveLicenseForm = false;
                    close();
                    Core.Event.fire("license_success");
                    MessageBoxC.Show($"مهلت استفاده تستی شما {LicenseHelper.trialExtendDays} روز تمدید شد");
                }
                else
                {
                    MessageBoxC.Show("امکان تمدید فقط یک بار وجود دارد و قبلا استفاده شده است");
                }
            }
        }

        public void close()
        {
            ControlCommands.Close.Execute(this, this);
        }
        public void setCallbackClose(Action callbackClose)
        {
            // Kept on BoxTopModel, not on this form, so it must be cleared (set to null) before
            // any close that should not run it.
            BoxTopModel.callbackClose = callbackClose;
        }
        public void selectTab(string tab)
        {
            // Tabs match by header text. An unknown name leaves the current tab selected.
            var item = GTabs.Items.Cast<HandyControl.Controls.TabItem>().FirstOrDefault(item => item.Header.ToString() == tab);
            if (item != null)
            {
                GTabs.SelectedItem = item;
            }
        }
        void btn_buy(object sender, RoutedEventArgs e)
        {
            CoreHelper.openLink("https://store.example/checkout");
        }

        // ثبت لایسنس
        void btn_save(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(input_code.Text))
            {
                MessageBoxC.Show("کد فعال سازی دریافت شده خود را وارد کنید");
                return;
            }
            // Uses whatever is in the serial box, so an edited serial is checked as typed.
            var res = Api.get<ApiLicenseStatus>("/licence/check", new()
            {
                { "device_id", input_serial.Text },
                { "licence_id", input_code.Text }
            });
            if (res.status)
            {
                // Stores the server's type slug, which getLicenseType then reads as the license
                // type.
                SettingModel.set("license_id", input_code.Text);
                SettingModel.set("license_type", res.type_licence_slug);
                MessageBoxC.Show("لایسنس مورد نظر با موفقیت ثبت شد");
                if(callbackSuccess != null)
                {
                    callbackSuccess();
                }
                Core.Event.fire("license_success");
                // Clears the close action and the flag so the app carries on and a later check may
                // open a form again.
                BoxTopModel.callbackClose = null;
                LicenseHelper.isActiveLicenseForm = false;
                close();
            }
            else
            {
                if (string.IsNullOrEmpty(res.linkLabel))
                {
                    MessageBoxC.Show(res.message);
                }
                else
                {
                    // If the server sent a link, its label becomes the OK button text and the
                    // button opens the link.
                    MessageBoxC.ShowOk(res.message, () => CoreHelper.openLink(res.linkHref), res.linkLabel);
                }
            }
            // Fired on success or failure whenever the server answered.
            if (res.status_internet)
            {
                Core.Event.fire("licence_check", res);
            }
        }
        private void btn_message_click(object sender, RoutedEventArgs e)
        {
            // Tag is set by checkLicense only when a link label exists. Otherwise the button is
            // collapsed.
            CoreHelper.openLink(btn_message.Tag.ToString());
        }
    }
}
