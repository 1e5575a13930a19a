/*
 * Holds the create-and-edit form for an estate category, bound directly to the model it edits.
 * When the save succeeds, it clears the default flag on every other category and writes the
 * record. It then runs the caller's callback and closes the hosting dialog.
 */
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Estate.Views.EstateCat
{
    public partial class EstateCatForm : Border
    {
        /// <summary>
        /// Set by the opener so it can refresh its view after a successful save.
        /// </summary>
        public Action callbackClose;
        public EstateCatModel formData;
        public EstateCatForm(EstateCatModel item = null)
        {
            InitializeComponent();
            // A new category starts with a colour already set, so the colour check in save does
            // not stop it.
            if (item == null)
            {
                item = new EstateCatModel();
                item.color = "#000";
            }


            formData = item;
            this.DataContext = formData;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            if (save())
            {

            }
        }
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (save())
            {

            }
            else
            {
                var win = new EstateCatForm();
                win.callbackClose = this.callbackClose;
                Dialog.Show(win);

            }
        }

        /// <summary>
        /// Returns true when a required field is empty and nothing was written. Returns false once
        /// the record is saved and the dialog is closed.
        /// </summary>
        public bool save()
        {
            if (string.IsNullOrEmpty(formData.color))
            {
                MessageBox.Show("رنگ الزامی می باشد");
                return true;
            }

            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBox.Show("نام الزامی می باشد");
                return true;
            }

            // Clears the flag on every row first, so only the row saved next keeps it set.
            if (formData.is_default)
            {
                new EstateCatModel().Query().Update(new
                {
                    is_default = false,
                });
            }

            formData.save<EstateCatModel>();

            // The callback runs before the close command, so the opener refreshes while this form
            // is still hosted.
            callbackClose?.Invoke();

            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);

            return false;
        }
    }
}
