/*
 * Edits one PaymanKariCatModel inside a HandyControl dialog. The form binds either to the item it
 * is given or to a new model, and on save it stores that model, runs the opener's callback, then
 * closes itself. The "save and new" button chains a fresh empty form that reuses the same
 * callback, so whatever the opener refreshes keeps refreshing after each save.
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
    /// Interaction logic for PaymanKariCatForm.xaml
    /// </summary>
    public partial class PaymanKariCatForm : Border
    {
        /// <summary>
        /// The opener sets this before showing the dialog. It runs after a save and before the
        /// close; when it is null it is skipped.
        /// </summary>
        public Action callbackClose;
        PaymanKariCatModel formData = new PaymanKariCatModel();
        /// <summary>
        /// With no item, the form works on the model created at the field. With an item, the
        /// bindings edit the caller's own object.
        /// </summary>
        public PaymanKariCatForm(PaymanKariCatModel item = null)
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
        /// Returns true when the name check stops the save. Returns false only after the model is
        /// saved, the callback has run and the dialog is closed. btn_insert_new_Click depends on
        /// this true-means-stopped result.
        /// </summary>
        protected Boolean onSave()
        {
            // A null or empty name is rejected; a name of spaces passes this check.
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام را پر کنید");
                return true;
            }
            formData.save<PaymanKariCatModel>();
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
            // This is reached only after a successful save has closed this dialog. The new form
            // starts empty and hands the same callback on.
            var form = new PaymanKariCatForm();
            form.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(form);
        }
    }
}
