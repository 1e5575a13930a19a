/*
 * Edits one enum item bound as the DataContext: it requires a name, clears the default flag on
 * every row of the item's group when this item is marked default, saves the item, runs
 * callbackClose and closes the dialog. The "insert and new" button then opens a fresh form for the
 * same group.
 */
using System;
using System.Linq;
using System.Windows;
using SqlKata.Execution;
using HandyControl.Controls;
using HandyControl.Interactivity;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.Estate.Views.Group {
    /// <summary>
    /// EstateEnumItemForm.xaml - فرم مدیریت ایتم
    /// </summary>
    public partial class EstateEnumItemForm : System.Windows.Controls.Border {

        /// <summary>
        /// Invoked after a successful save, before the dialog closes.
        /// </summary>
        public Action callbackClose;

        public EstateEnumItemForm(EstateEnumItemModel item) {
            InitializeComponent();
            formData = item;
            DataContext = formData;
        }

        private EstateEnumItemModel formData = new EstateEnumItemModel();

        private void btn_insert_Click(object sender, RoutedEventArgs e) {
            insertItem();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e) {
            // insertItem returns true when validation fails, so a new form opens only after a save
            // went through.
            if (insertItem())
                return;

            var newFormData = new EstateEnumItemModel();
            // The group id is carried over so the next item goes into the same group.
            newFormData.group_id = formData.group_id;
            var form = new EstateEnumItemForm(newFormData);
            Dialog.Show(form, "");
        }

        protected bool insertItem() {
            if (string.IsNullOrEmpty(formData.name)) {
                MessageBoxC.Show("نام را پر کنید");
                // The return value is inverted: true means validation failed and nothing was
                // saved.
                return true;
            }
            if (formData.is_default) {
                // Resetting the whole group before the save means that, once saved, this item is
                // the only default in its group.
                formData.Query().Where("group_id", formData.group_id).Update(new { is_default = false });
            }
            formData.save<EstateEnumItemModel>();
            callbackClose?.Invoke();
            ControlCommands.Close.Execute(this, this);
            return false;
        }
    }
}
