/*
 * Shows a dialog for sharing a customer communication record with another user. The constructor
 * fills the user picker with users whose role_id is not 0, leaving out the signed-in user. insert
 * checks the selection, adds a share row only for a nonzero customerId with no existing row for
 * that user, then passes the chosen user's id to callbackClose and closes. The "insert and new"
 * button reopens a fresh dialog for the same record.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model;
using DalraVan.Modules.Login.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using Modules.Login;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace DalraVan.Modules.CustomerCommunication.Views
{
    public partial class CustomerCommunicationShareFormData : Border

    {
        public CustomerCommunicationShareFormData(int _customerId = 0)
        {
            InitializeComponent();
            // Zero means no record, so insert then writes nothing but still succeeds and closes.
            customerId = _customerId;
            input_user.ItemsSource = new UserModel().Query().Where("role_id", "!=", 0).Where("id" , "!=" , Auth.userId).Get<UserModel>();
        }

        public int customerId;
        
        /// <summary>
        /// Gets the chosen user's id after every successful insert, whether or not a row was
        /// written.
        /// </summary>
        public Action<int> callbackClose = null;
        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insert();
        }
         
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            var r = insert();
            if(r == false)
            {
                return;
            }

            var d = new CustomerCommunicationShareFormData(customerId);
            // Handing over the callback keeps the caller informed about shares made in the
            // follow-up dialog.
            d.callbackClose = callbackClose;
            Dialog.Show(d);
        }

        public bool insert()
        {
            
            UserModel user = input_user.SelectedItem as UserModel;

            if(user == null)
            {
                MessageBoxC.ShowOk("لطفا کاربر مورد نظر خود را وارد کنید");
                return false;
            }


            if (customerId != 0)
            {
                var shareCheck = new CustomerCommunicationShareModel()
                    .Query()
                    .Where("user_id" , user.id)
                    .Where("customer_communiction_id" , customerId)
                    .FirstOrDefault()
                    ;

                // An existing share for this user and record is left as is, so a repeat choice
                // adds no duplicate and still returns true.
                if (shareCheck == null)
                {
                    new CustomerCommunicationShareModel().Insert(  new
                    {
                        user_id = user.id,
                        customer_communiction_id = customerId,
                    });
                }

            }
            callbackClose?.Invoke(user.id);
            ControlCommands.Close.Execute(this, this);
            return true;
        }


    }
}
