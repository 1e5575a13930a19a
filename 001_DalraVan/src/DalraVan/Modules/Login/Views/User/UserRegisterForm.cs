/*
 * Registration window that binds a new UserModel to the form, validates the name, mobile and
 * password, registers the user through Auth, then opens MainWindow and closes itself. It also lets
 * the user buy a license in a LicenseForm dialog. For network licenses, it can search the local
 * network for a server and restarts the app when one is found, or opens the network settings when
 * none is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Job.Model;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.License.Views;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Network.Views;
using HandyControl.Controls;

namespace DalraVan.Modules.Login.Views.User
{
    /// <summary>
    /// Interaction logic for UserRegisterForm.xaml
    /// </summary>
    public partial class UserRegisterForm : System.Windows.Window
    {

        /// <summary>
        /// Set as the window's DataContext, so values typed into the bound fields are already here
        /// when the register click reads them.
        /// </summary>
        public UserModel formData = new UserModel();

        public UserRegisterForm()
        {
            InitializeComponent();
            this.DataContext = formData;

            // For any license type other than trial, the register button's caption is replaced.
            var type = LicenseHelper.getLicenseType();
            if (type != "trial")
            {
                this.btn_register.Content = "ثبت نام";
            }
        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            // The mobile passes through convertToEnglishNumbers before it is validated and stored.
            formData.mobile = CoreHelper.convertToEnglishNumbers(formData.mobile);



            // Every failed check adds its own message. All of them are shown together, one per
            // line, and nothing is registered if any check fails.
            var errors = new List<string>();
            if (string.IsNullOrEmpty(formData.full_name)) { errors.Add("نام و نام خانوادگی الزامی است"); }
            if (!DalraVan.Modules.Core.Classes.Validation.isValidPhone(formData.mobile)) { errors.Add("شماره همراه صحیح نمی باشد"); }
            if (string.IsNullOrEmpty(formData.password)) { errors.Add("رمز عبور الزامی است"); }
            if (errors.Count() > 0)
            {
                MessageBoxC.Show(string.Join(System.Environment.NewLine, errors));
                return;
            }


            // register user as client
            global::Modules.Login.Auth.register(formData);
            new MainWindow().Show();
            this.Close();
        }

        private void btn_license_Click(object sender, RoutedEventArgs e)
        {
            var win = new LicenseForm();
            win.selectTab("buy");
            Dialog.Show(win);
            // Runs after a successful purchase. It closes the dialog and updates the button
            // caption, and only network licenses go further. If findAutoIp(255) returns a
            // non-empty address the app restarts; otherwise NetworkSettingForm opens modally.
            win.callbackSuccess = () =>
            {

                win.close();


                this.btn_register.Content = "ثبت نام";

                // if network not have auto find server and restart for check ip
                var type = LicenseHelper.getLicenseType();
                if (type != "network") return;
                var ip = NetworkHelper.findAutoIp(255);
                if (ip != "")
                {
                    CoreHelper.restart();
                }
                else
                {
                    // go to find ip
                    NetworkSettingForm settingForm = new NetworkSettingForm();
                    settingForm.ShowDialog();
                }
            };
        }

        private void btn_find_server_local_Click(object sender, RoutedEventArgs e)
        {
            CoreHelper.loadingShow("در حال پیدا سرور");

            // The search runs on a worker thread so the window stays responsive while the loading
            // indicator shows. The message box is passed through CoreHelper.ui because WPF
            // controls must be used on the UI thread.
            Task.Run(() =>
            {
                var ip = NetworkHelper.findAutoIp(255);
                // findAutoIp signals that no server was found by returning an empty string.
                if (ip == "")
                {
                    CoreHelper.loadingHide();
                    CoreHelper.ui(() =>
                    MessageBoxC.Show("سرور پیدا نشد")
                    );
                }
                else
                {
                    CoreHelper.restart();
                }

            });
        }
    }
}
