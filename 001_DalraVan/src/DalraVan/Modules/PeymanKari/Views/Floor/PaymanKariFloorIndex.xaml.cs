using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Pepole;
using HandyControl.Controls;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Dialog = HandyControl.Controls.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.PeymanKari.Views.Floor
{
    /// <summary>
    /// Interaction logic for PaymanKariFloorIndex.xaml
    /// </summary>
    public partial class PaymanKariFloorIndex : Border
    {
        /// <summary>
        /// The project whose units are listed. Its id filters the grid and is copied onto every new
        /// unit.
        /// </summary>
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
        /// <summary>
        /// Runs a fresh query on every call and replaces ItemsSource, so the grid shows rows as
        /// stored, newest id first.
        /// </summary>
        public void refreshItemsGrid()
        {
            // The first load happens in the constructor, before callbackClose can be set, so the
            // parent is not called then.
            itemsGrid.ItemsSource = new PaymanKariFloorModel().Query().OrderByDesc("id").Where("peyman_kari_id", formData.id).Get<PaymanKariFloorModel>();

            // Refresh parent floor info
            if (callbackClose != null)
                callbackClose();
        }

        /// <summary>
        /// Nothing is deleted unless the user answers Yes. The row is the grid item bound to the
        /// clicked button's DataContext.
        /// </summary>
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show("آیا از حذف این واحد مطمئن هستید", "حذف واحد", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(res != MessageBoxResult.Yes) return;
            Button btn = (Button)sender;
            PaymanKariFloorModel row = (PaymanKariFloorModel)btn.DataContext;
            row.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            PaymanKariFloorModel row = (PaymanKariFloorModel)btn.DataContext;
            // The same model instance that the grid shows is edited. Typed changes reach the row
            // before saving.
            var form = new PaymanKariFloorForm(row);
            form.DataContext = row;
            // Refreshes when the dialog closes, so saved edits appear without reopening this view.
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form);
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var row = new PaymanKariFloorModel();
            // Without this id the new unit would not match the peyman_kari_id filter and would
            // never show in this list. "Save and new" copies peyman_kari_id forward from it.
            row.peyman_kari_id = formData.id;
            var form = new PaymanKariFloorForm(row);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form);
        }
    }
}
