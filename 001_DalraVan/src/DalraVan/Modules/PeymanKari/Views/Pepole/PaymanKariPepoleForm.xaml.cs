/*
 * Edits one person record of a contract record and lets the user pick its floor from that record's
 * floors. The model is the DataContext for the text fields, but the floor choice lives only in
 * input_floor and is copied into peyman_kari_floor_id at save time. Saving checks the name, saves
 * the model, runs callbackClose and closes the dialog. "Save and new" chains a fresh form for the
 * same record, and a button adds a floor inline and then reloads the floor list.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Floor;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Windows;

namespace DalraVan.Modules.PeymanKari.Views.Pepole
{
    public partial class PaymanKariPepoleForm
    {
        public Action callbackClose;
        /// <summary>
        /// This initial instance is replaced by the constructor argument.
        /// </summary>
        PaymanKariPepoleModel formData = new PaymanKariPepoleModel();
        public PaymanKariPepoleForm(PaymanKariPepoleModel item)
        {
            InitializeComponent();
            formData = item;
            this.DataContext = formData;
            refreshFloor();
            // Must come after refreshFloor, because SelectedValue can only match once the list
            // holds the floors.
            input_floor.SelectedValue = formData.peyman_kari_floor_id;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            this.onSave();
        }

        protected void refreshFloor()
        {
            var query = new PaymanKariFloorModel().Query().Where("peyman_kari_id", formData.peyman_kari_id).Get<PaymanKariFloorModel>();

            input_floor.ItemsSource = query;
        }

        protected bool onSave()
        {
            // A null or empty name is rejected; a name of spaces passes this check.
            if (string.IsNullOrEmpty(formData.name))
            {
                MessageBoxC.Show("نام را پر کنید");
                return true;
            }

            // A missing or non-int selection stores 0, which means no floor.
            formData.peyman_kari_floor_id = input_floor.SelectedValue is int floorId ? floorId : 0;
            formData.save<PaymanKariPepoleModel>();

            if (callbackClose != null)
                callbackClose();

            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (this.onSave())
                return;

            PaymanKariPepoleModel newData = new PaymanKariPepoleModel();
            newData.peyman_kari_id = formData.peyman_kari_id;
            PaymanKariPepoleForm form = new PaymanKariPepoleForm(newData);
            form.callbackClose = this.callbackClose;
            Dialog.Show(form, "");

        }

        private void btn_new_floor_click(object sender, RoutedEventArgs e)
        {
            PaymanKariFloorModel newData = new PaymanKariFloorModel();
            newData.peyman_kari_id = formData.peyman_kari_id;
            Floor.PaymanKariFloorForm form = new Floor.PaymanKariFloorForm(newData);
            // Only the floor list reloads, and the new floor is not selected automatically.
            form.callbackClose = () => refreshFloor();
            Dialog.Show(form, "");
        }
    }
}
