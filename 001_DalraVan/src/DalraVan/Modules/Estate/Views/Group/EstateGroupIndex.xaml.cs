/*
 * Lists the enum groups and shows the items of the selected group, with dialogs to add and edit
 * items and a confirmed delete. Selecting a group stores it in groupSelected and reloads the item
 * list. Each dialog close and each delete reloads the list the same way, through
 * handleChangeItemGrid. Items whose is_delete flag is true are refused for both editing and
 * deleting.
 */
using DalraVan.Modules.Estate.Model.Estate;
using SqlKata.Execution;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Group
{
    /// <summary>
    /// Interaction logic for EstateGroupIndex.xaml
    /// </summary>
    public partial class EstateGroupIndex : Border
    {
        /// <summary>
        /// Set only from SelectionChanged, so it stays null until a group is selected; this is why
        /// adding an item checks it first.
        /// </summary>
        protected EstateEnumGroupModel groupSelected;
        
        public EstateGroupIndex()
        {
            InitializeComponent();
            refreshGroups();
        }

        protected void refreshGroups()
        {
            this.list_group.ItemsSource = new EstateEnumGroupModel().Query().Get<EstateEnumGroupModel>();
            // Selecting the first group fires list_group_SelectionChanged, which fills the item
            // list.
            this.list_group.SelectedIndex = 0;
        }

        private void brn_new_item_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected group there is no group id to give the new item.
            if (this.groupSelected == null)
            {
                return;
            }
            EstateEnumItemModel item = new EstateEnumItemModel();
            item.group_id = this.groupSelected.id;
            EstateEnumItemForm form = new EstateEnumItemForm(item);
            form.callbackClose = handleChangeItemGrid;
            HandyControl.Controls.Dialog.Show(form);
        }

        private void list_group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(e.AddedItems.Count == 0)
            {
                return;
            }
            // Only the first added item is used. A deselection with nothing added returns early
            // and keeps the previous group.
            this.groupSelected = e.AddedItems[0] as EstateEnumGroupModel;
            this.handleChangeItemGrid();
        }

        protected void handleChangeItemGrid()
        {
            // Requires groupSelected to be set. It calls items() on the group again on every
            // reload.
            this.list_items.ItemsSource = this.groupSelected.items();
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این ایتم مطمئن هستید", "حذف ایتم", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if(result != MessageBoxResult.Yes)
            {
                return;
            }
            // The confirmation comes before the is_delete check, so a protected item still prompts
            // first.
            EstateEnumItemModel item = button.DataContext as EstateEnumItemModel;
            
            if(item.is_delete)
            {
                HandyControl.Controls.MessageBox.Show("این مورد قابل حذف نیست");
                return;
            }

            item.delete();
            handleChangeItemGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            EstateEnumItemModel item = button.DataContext as EstateEnumItemModel;
            if (item.is_delete)
            {
                HandyControl.Controls.MessageBox.Show("این مورد قابل ویرایش نیست");
                return;
            }
            // The form gets the result of Clone() rather than the item bound to the row, and the
            // grid is reloaded from the group when the form closes.
            EstateEnumItemForm form = new EstateEnumItemForm(item.Clone() as EstateEnumItemModel);
            form.callbackClose = handleChangeItemGrid;
            HandyControl.Controls.Dialog.Show(form);
        }
    }
}
