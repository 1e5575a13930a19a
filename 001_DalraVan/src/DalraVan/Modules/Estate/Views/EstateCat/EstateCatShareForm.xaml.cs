/*
 * Lets the user pick a user to share a category with, leaving out the ids already passed in. The
 * form does not write anything itself. It hands the chosen id to callbackClose and closes. The
 * save-and-new path adds that id to the excluded set and opens a fresh form, stopping once no user
 * is left to choose.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace DalraVan.Modules.Estate.Views.EstateCat
{
    public partial class EstateCatShareForm : Border
    {
        /// <summary>
        /// Receives the chosen user's id. The opener decides what to store.
        /// </summary>
        public Action<int> callbackClose = null;
        protected List<int> exceptUserIds = new List<int>();
        public bool hasUsers = false;

        public EstateCatShareForm(IEnumerable<int> _exceptUserIds = null)
        {
            InitializeComponent();
            if(_exceptUserIds != null)
            {
                this.exceptUserIds = _exceptUserIds.ToList();
            }


            // All users are loaded, and the excluded ids are filtered out in memory.
            var users = new UserModel().Query().Get<UserModel>().Where(q => !exceptUserIds.Contains(q.id)).ToList();
            input_user.ItemsSource = users;
            // The caller checks this before showing the form, so an empty picker is never shown.
            hasUsers = users.Count != 0;
        }


        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            this.insert();


        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // The selection is read before insert closes the form. If insert fails, user is null,
            // and the method returns early.
            var user = input_user.SelectedItem as UserModel;
            if (!insert())
            {
                return;
            }

            // The list grows with each chained form, so later forms also leave out users picked
            // earlier.
            exceptUserIds.Add(user.id);

            var win = new EstateCatShareForm(exceptUserIds);

            if (!win.hasUsers)
            {
                MessageBoxC.ShowOk("همه ی کاربران به این زونکن دسترسی دارند");

                return;
            }

            // Each chained form reuses the same callback, so every pick reaches the original
            // opener.
            win.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(win);
        }

        public bool insert()
        {
            var user = input_user.SelectedItem as UserModel;
            if (user == null)
            {
                MessageBoxC.ShowOk("لطفا کاربر مورد نظر خود را وارد کنید");
                return false;
            }

            callbackClose?.Invoke(user.id);

            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);

            return true;
        }

    }
}
