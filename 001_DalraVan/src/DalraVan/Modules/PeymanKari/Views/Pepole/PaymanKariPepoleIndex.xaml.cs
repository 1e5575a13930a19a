/*
 * Lists the people of one contract record, newest first, with delete, edit and new buttons. Every
 * change goes through refreshItemsGrid, which runs the query again and then calls callbackClose so
 * the owner stays in step. PaymanKariItemIndex uses that callback to reload its person combo. Edit
 * and new open PaymanKariPepoleForm with a callback that leads back into the refresh.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.ModelView;
using DalraVan.Modules.PeymanKari.Views.Floor;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Data;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;

namespace DalraVan.Modules.PeymanKari.Views.Pepole
{
    public partial class PaymanKariPepoleIndex
    {
        PaymanKariModel formData;
        public Action callbackClose;
        public PaymanKariPepoleIndex(PaymanKariModel item)
        {
            InitializeComponent();
            formData = item;
            // callbackClose is still null here, so the first load does not notify the owner.
            refreshItemsGrid();
        }


        // ITEMS
        public void refreshItemsGrid()
        {
            var query = new PaymanKariPepoleModel().Query().OrderByDesc("id")
                .Where("peyman_kari_id", this.formData.id)
                .Get<PaymanKariPepoleModel>();
            // The query runs again on each call, and the owner callback fires on every refresh,
            // including after a delete or an edit.
            itemsGrid.ItemsSource = query;

            // Refresh parent people list
            if (callbackClose != null)
                callbackClose();
        }
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این فرد مطمئن هستید", "حذف فرد", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
                return;


            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            // The row comes from the button's DataContext, which is the grid row the button sits
            // in.
            PaymanKariPepoleModel item = button.DataContext as PaymanKariPepoleModel;

            item.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            PaymanKariPepoleModel item = button.DataContext as PaymanKariPepoleModel;

            PaymanKariPepoleForm form = new PaymanKariPepoleForm(item);

            // The form constructor already sets DataContext to this same item.
            form.DataContext = item;
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form, "");
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            PaymanKariPepoleModel person = new PaymanKariPepoleModel();
            // Needed so the saved person matches this list's peyman_kari_id filter and the form's
            // floor list loads this record's floors.
            person.peyman_kari_id = formData.id;
            PaymanKariPepoleForm form = new PaymanKariPepoleForm(person);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form, "");
        }
    }
}
