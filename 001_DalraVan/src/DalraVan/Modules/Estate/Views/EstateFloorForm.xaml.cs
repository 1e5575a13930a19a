/*
 * Edits one floor record in a dialog. The combo boxes are filled from keyed enum groups, the form
 * binds to formData, and confirming runs callbackClose and then closes the dialog. A model passed
 * in becomes formData itself; with none, a new empty model is bound.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using HandyControl.Interactivity;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views
{
    /// <summary>
    /// Interaction logic for EstateFloorForm.xaml
    /// </summary>
    public partial class EstateFloorForm : Border
    {

        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        public EstateFloorModel formData = new EstateFloorModel();
        public System.Action callbackClose = null;

        public EstateFloorForm(EstateFloorModel item = null)
        {
            // The caller's model object itself becomes formData and the data context, not a copy.
            if (item != null) { formData = item; }
            InitializeComponent();
            setInputs();
            // Set only after the combo boxes have their items and default selections.
            this.DataContext = formData;
        }

        /// <summary>
        /// set data in combaoBoxes
        /// </summary>
        protected void setInputs()
        {
            setComboBoxItems(input_water, "water");
            setComboBoxItems(input_power, "power");
            setComboBoxItems(input_gas, "gas");
            setComboBoxItems(input_tel, "tel");
            setComboBoxItems(input_floor, "floor");
            setComboBoxItems(input_commercial, "commercial");
        }

        protected void setComboBoxItems(ComboBox comboBox, string key, bool cache = true)
        {
            // Selects the first item flagged is_default; if no item is flagged, the selection is
            // left as it was.
            comboBox.ItemsSource = newGroup.findByKey(key).items();
            int i = -1;
            foreach (EstateEnumItemModel item in comboBox.ItemsSource)
            {
                i++;
                if (item.is_default)
                {
                    comboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // insertItem returns true when validation fails, so the form stays open and no new one
            // appears. On success, a fresh form opens with the same close callback.
            if (insertItem()) { return; }
            EstateFloorForm estateFloorForm = new EstateFloorForm();
            estateFloorForm.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(estateFloorForm);
        }

        protected bool insertItem()
        {
            // Only the floor is required; no other field is checked.
            if (formData.floor == null)
            {
                MessageBoxC.Show("طبقه مورد نظر را انتخاب کنید");
                return true;
            }
            else
            {
                if (callbackClose != null)
                {
                    // The callback runs before the dialog is closed.
                    callbackClose();
                }
                ControlCommands.Close.Execute(this, this);
                return false;
            }
        }
    }
}
