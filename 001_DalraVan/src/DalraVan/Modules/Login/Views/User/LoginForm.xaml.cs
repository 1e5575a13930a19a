using System.Windows;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Login.Views.User
{
    /// <summary>
    /// The login asked at start when the setting login_page_disable is off: the mobile is the
    /// username, the password is the stored one. On success the main window opens.
    /// </summary>
    public partial class LoginForm : Window
    {
        public LoginForm()
        {
            InitializeComponent();
            Loaded += (s, e) => input_mobile.Focus();
        }

        private void btn_login_click(object sender, RoutedEventArgs e)
        {
            var user = global::Modules.Login.Auth.login(CoreHelper.convertToEnglishNumbers(input_mobile.Text.Trim()), input_password.Password);
            if (user == null)
            {
                MessageBoxC.Show("نام کاربری یا رمز عبور اشتباه است");
                return;
            }
            new MainWindow().Show();
            Close();
        }
    }
}
