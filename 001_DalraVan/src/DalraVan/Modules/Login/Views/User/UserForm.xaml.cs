/*
 * Creates or edits a user in a form bound to a UserModel. The constructor keeps the passed model
 * or a fresh one, loads the role list, then sets the model as DataContext so the inputs work on
 * that object. On register, the handler normalises the mobile number, copies it into username,
 * runs every check, and either saves and closes or shows all errors at once.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Model;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.Login.Views.User
{
    /// <summary>
    /// Interaction logic for UserForm.xaml
    /// </summary>
    public partial class UserForm : Border
    {
        /// <summary>
        /// Invoked after a successful save and before the form closes; may be left null.
        /// </summary>
        public Action callbackClose;
        public UserModel formData = new UserModel();
        public UserForm(UserModel item = null)
        {
            InitializeComponent();
            if(item != null)
            {
                formData = item;
            }
            fillInputs();

            DataContext = formData;
        }

        protected void fillInputs()
        {
            // The id 0 entry lets a user have no role, and role_id 0 is the only value the check
            // for user id 1 accepts.
            var roles = new UserRoleModel().Query()
                .Get<UserRoleModel>().Prepend(new UserRoleModel() { id = 0, name = "بدون نقش" }); ;
            input_roles.ItemsSource = roles;
        }

        private void btn_register_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            List<string> errors = new List<string>();

            // Digits are converted before the copy below, so username and mobile hold the same
            // converted text.
            formData.mobile = CoreHelper.convertToEnglishNumbers(formData.mobile);

            formData.username = formData.mobile;

            if(formData.id == 1 && formData.role_id != 0)
            {
                errors.Add("نمی توانید برا ادمین نقش بزارید");
            }

            if (string.IsNullOrEmpty(formData.full_name))
            {
                errors.Add("نام و نام خانوادگی الزامی است");
            }
            if (!string.IsNullOrEmpty(formData.mobile) && !DalraVan.Modules.Core.Classes.Validation.isValidPhone(formData.mobile))
            {
                errors.Add("شماره همراه صحیح نمی باشد");
            }
            // A new user (id 0) must give a password; an existing user keeps the stored one unless
            // the password box has text.
            if (formData.id == 0 || !string.IsNullOrEmpty(input_password.Text))
            {
                formData.password = input_password.Text;
                if (string.IsNullOrEmpty(formData.password))
                {
                    errors.Add("رمز عبور الزامی است");
                }
            }

            if (errors.Count() == 0)
            {
                // Runs only when no check failed; the callback fires before the close command.
                formData.save<UserModel>();
                callbackClose?.Invoke();
                ControlCommands.Close.Execute(this, this);
            }
            else
            {
                MessageBoxC.Show(string.Join(Environment.NewLine, errors));
            }
        }
    }
}
