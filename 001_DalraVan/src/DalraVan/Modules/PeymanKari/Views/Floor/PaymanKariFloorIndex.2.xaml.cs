using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Floor;
using HandyControl.Controls;
using SqlKata.Execution;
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
        public PaymanKariFloorIndex(PaymanKariModel item)
        {
            InitializeComponent();
            formData = item;
            refreshItemsGrid();
        }
        /// <summary>
        /// Runs a fresh query on every call and replaces ItemsSource, so the grid shows rows as
        /// stored, newest id first.
        /// </summary>
        public void refreshItemsGrid()
        {
            itemsGrid.ItemsSource = new PaymanKariFloorModel().Query().OrderByDesc("id").Where("peyman_kari_id", formData.id).Get<PaymanKariFloorModel>();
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
            // never show in this list.
            row.peyman_kari_id = formData.id;
            var form = new PaymanKariFloorForm(row);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form);
        }
    }
}
