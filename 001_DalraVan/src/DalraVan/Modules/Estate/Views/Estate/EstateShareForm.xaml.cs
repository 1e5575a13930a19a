/*
 * Shares an estate with another user through a dialog that lists every user whose role_id is not
 * 0, except the current userId. insert checks that a user is selected and adds an EstateShareModel
 * row for the pair unless one already exists. It then passes the user's id to callbackClose and
 * closes the dialog. The insert-and-new button does the same, then opens a fresh dialog for the
 * same estate and callback.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;
using static Modules.Login.Auth;
namespace DalraVan.Modules.Estate.Views.Estate
{
    public partial class EstateShareForm : Border
    {
        public int estateId;
        /// <summary>
        /// Called with the chosen user's id even when estateId is 0, so a caller can collect a user
        /// without any row being written.
        /// </summary>
        public Action<int> callbackClose = null;
        public EstateShareForm(int _estateId = 0)
        {
            InitializeComponent();
            estateId = _estateId;
            input_user.ItemsSource = new UserModel().Query().Where("role_id", "!=", 0).Where("id", "!=", userId).Get<UserModel>();
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insert();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            var _insert = insert();
            // A fresh dialog opens only after a successful insert; on failure this one stays open.
            if (!_insert)
            {
                return;
            }

            var views = new EstateShareForm(estateId);
            views.callbackClose = this.callbackClose;
            Dialog.Show(views);
        }

        public bool insert()
        {
            var user = input_user.SelectedItem as UserModel;
            if (user is null)
            {
                MessageBoxC.ShowOk("لطفا کاربر مورد نظر خود را وارد کنید");
                return false;
            }


            // An estateId of 0 skips the database write entirely.
            if (estateId != 0)
            {
                // An existing row for the same user and estate is left as it is, and the call
                // still counts as a success.
                var query = new EstateShareModel().Query().Where("user_id", user.id).Where("estate_id", estateId).FirstOrDefault();

                if (query == null)
                {
                    new EstateShareModel().Insert(new
                    {
                        user_id = user.id,
                        estate_id = estateId
                    });
                }
            }

            if (callbackClose != null)
            {
                callbackClose(user.id);
            }


            // The dialog is closed only after the callback has run.
            ControlCommands.Close.Execute(this, this);
            return true;
        }

    }
}
