/*
 * Dialog form that creates or edits one zone under a given parent zone. Its fields bind to
 * formData. Saving sets parent_id to the parent's id, marks new zones as custom, writes the row,
 * runs callbackClose so the caller can refresh, and then closes the dialog.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Zone.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using HandyControl.Interactivity;


namespace DalraVan.Modules.Zone.Views
{
    /// <summary>
    /// Interaction logic for FormZone.xaml
    /// </summary>
    public partial class FormZone : Border
    {
        public Action callbackClose;
        private ZoneModel formData = new ZoneModel();
        private ZoneModel parentData = new();

        public FormZone(ZoneModel parent, ZoneModel item = null)
        {
            InitializeComponent();
            this.parentData = parent;
            if (item != null) { 
                // The given object itself becomes the binding target, so edits in the dialog
                // change it in place even before saving.
                this.formData = item;
            }
            this.DataContext = formData;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // insertItem returns true only when the name is empty. After a successful save and
            // close, a blank form opens for the same parent.
            if (insertItem()) return;
            var frm = new FormZone(parentData,null);
            HandyControl.Controls.Dialog.Show(frm);
        }

        protected bool insertItem()
        {
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام را پر کنید");
                return true;
            }
            formData.parent_id = this.parentData.id;
            // اگر محله جدید ایجاد می شود
            if (formData.id == 0)
            {
                formData.is_custom = true;
            }

            formData.save<ZoneModel>();
            // رفرش کردن دیتاگرید
            if (callbackClose != null) 
                callbackClose();

            ControlCommands.Close.Execute(this, this);
            return false;
        }
    }
}
