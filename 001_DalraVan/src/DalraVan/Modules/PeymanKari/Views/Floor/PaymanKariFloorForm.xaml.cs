/*
 * Edits one floor record that is bound directly as the DataContext, so field edits land on the
 * passed model before any save. Saving checks the name, saves the model, runs callbackClose and
 * closes the dialog. "Save and new" then opens a blank form for the same peyman_kari_id that
 * reuses the same callback.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Pepole;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Windows;

namespace DalraVan.Modules.PeymanKari.Views.Floor
{
    public partial class PaymanKariFloorForm
    {
        public Action callbackClose;
        PaymanKariFloorModel formData;
        public PaymanKariFloorForm(PaymanKariFloorModel item)
        {
            InitializeComponent();
            formData = item;
            this.DataContext = formData;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            this.onSave();
        }

        /// <summary>
        /// Returns true when the name check stops the save, and false once the record is saved and
        /// the dialog closed, so callers read true as "stay here".
        /// </summary>
        protected bool onSave()
        {
            // A null or empty name is rejected; a name of spaces passes this check.
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام را پر کنید");
                return true;
            }

            formData.save<PaymanKariFloorModel>();

            if (callbackClose != null)
                callbackClose();

            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {

            if (this.onSave())
                return;

            PaymanKariFloorModel newData = new PaymanKariFloorModel();
            // Only the parent id carries over, and the new form shares callbackClose so the list
            // behind it refreshes after each save.
            newData.peyman_kari_id = formData.peyman_kari_id;
            PaymanKariFloorForm form = new PaymanKariFloorForm(newData);
            form.callbackClose = this.callbackClose;
            Dialog.Show(form, "");

        }
    }
}
