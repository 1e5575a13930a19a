/*
 * Edits one PaymanKariModel in a HandyControl dialog, using the same pattern as the category form.
 * It binds a given or new model, saves it on a button press, calls the opener's callback and
 * closes. The "save and new" path opens another empty form that carries the same callback forward.
 */
using HandyControl.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using SqlKata.Execution;
using WinForms = System.Windows.Forms;

namespace DalraVan.Modules.PeymanKari.Views
{
    /// <summary>
    /// Interaction logic for PaymanKariForm.xaml
    /// </summary>
    public partial class PaymanKariForm : Border
    {
        /// <summary>
        /// This is optional. It is invoked after each successful save, before the dialog closes.
        /// </summary>
        public Action callbackClose;
     PaymanKariModel formData = new PaymanKariModel();
        /// <summary>
        /// Passing an item binds the form straight to that object. Otherwise the field's new model
        /// is used.
        /// </summary>
        public PaymanKariForm(PaymanKariModel item = null)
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
            this.onSave();
        }
        /// <summary>
        /// True signals that validation blocked the save. False means the save, the callback and
        /// the close have all happened.
        /// </summary>
        protected Boolean onSave()
        {
            // A null or empty name is rejected; whitespace passes.
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام را پر کنید");
                return true;
            }
            formData.save<PaymanKariModel>();
            if (this.callbackClose != null)
            {
                this.callbackClose();
            }
            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (this.onSave())
            {
                return;
            }
            // This runs only once the save succeeded and this dialog has closed. It repeats the
            // chain with a blank model.
            var form = new PaymanKariForm();
            form.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(form);
        }
    }
}
