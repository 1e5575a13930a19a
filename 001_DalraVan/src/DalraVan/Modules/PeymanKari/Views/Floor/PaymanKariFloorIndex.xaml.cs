using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Pepole;
using HandyControl.Controls;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Windows;

namespace DalraVan.Modules.PeymanKari.Views.Floor
{
    public partial class PaymanKariFloorIndex
    {
        PaymanKariModel formData;
        public Action callbackClose;
        /// <summary>
        /// The list shows only floors whose peyman_kari_id matches this contract's id, newest
        /// first.
        /// </summary>
        public PaymanKariFloorIndex(PaymanKariModel item)
        {
            InitializeComponent();
            formData = item;
            refreshItemsGrid();
        }


        // ITEMS
        public void refreshItemsGrid()
        {
            // The first load happens in the constructor, before callbackClose can be set, so the
            // parent is not called then.
            var query = new PaymanKariFloorModel().Query().OrderByDesc("id")
                .Where("peyman_kari_id", this.formData.id)
                .Get<PaymanKariFloorModel>();
            itemsGrid.ItemsSource = query;

            // Refresh parent floor info
            if (callbackClose != null)
                callbackClose();
        }
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این منزل مطمئن هستید", "حذف منزل", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
                return;


            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            // The row's DataContext is the PaymanKariFloorModel shown in that row.
            PaymanKariFloorModel item = button.DataContext as PaymanKariFloorModel;

            item.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            PaymanKariFloorModel item = button.DataContext as PaymanKariFloorModel;

            // The same model instance that the grid shows is edited. Typed changes reach the row
            // before saving.
            PaymanKariFloorForm form = new PaymanKariFloorForm(item);

            form.DataContext = item;
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form, "");
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            // The new floor is tied to this contract before the form opens. "Save and new" copies
            // peyman_kari_id forward from it.
            PaymanKariFloorModel Floor = new PaymanKariFloorModel();
            Floor.peyman_kari_id = formData.id;
            PaymanKariFloorForm form = new PaymanKariFloorForm(Floor);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form, "");
        }
    }
}
