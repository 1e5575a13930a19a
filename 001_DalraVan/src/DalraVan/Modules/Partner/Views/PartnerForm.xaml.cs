/*
 * Dialog for adding or editing one partner, bound straight to a PartnerModel, so edits change the
 * object that was passed in. Both save buttons run onSave. It checks the title, stamps the current
 * user, saves, runs callbackClose and closes the dialog. The "save + new" button then opens a
 * fresh empty form that reuses the same callback, so the list keeps refreshing after each entry.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Partner.Model;
using HandyControl.Tools;
using Modules.Login;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Partner.Views
{
    /// <summary>
    /// Interaction logic for PartnerForm.xaml
    /// </summary>
    public partial class PartnerForm : Border
    {

        private PartnerModel formData = new PartnerModel();
        public Action callbackClose;
        public PartnerForm(PartnerModel item=null)
        {
            InitializeComponent();
            if (item != null)
            {
                formData = item;
            }
            this.DataContext = formData;

        }
        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            onSave();
        }
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // If validation fails, this dialog stays open and no second form is opened.
            if (!onSave()) return;
            var partnerForm = new PartnerForm();
            partnerForm.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(partnerForm);

        }
        private bool onSave()
        {

            if (string.IsNullOrEmpty(formData.title))
            {
                MessageBoxC.Show("نام را پر کنید");
                return false;
            }
            // user_id is replaced with the logged-in user on every save, including edits of an
            // existing partner.
            formData.user_id = Auth.userId;
            formData.save<PartnerModel>();
            callbackClose?.Invoke();
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
            return true;
        }
    }
}
