/*
 * Page that lists partners in a grid, filtered by the search text, with buttons to add, edit and
 * delete. Add and edit open PartnerForm dialogs whose close callback is refreshItemsGrid, so the
 * grid reloads after each save. Delete asks for confirmation, then refuses if the partner is
 * referenced by any income or expense record. Those references are counted in the dedicated income
 * and expense tables and in accounting items with type_accounting "in" or "out".
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Partner.Model;
using HandyControl.Data;
using HandyControl.Tools;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Partner.Views
{
    /// <summary>
    /// Interaction logic for PartnerIndex.xaml
    /// </summary>
    public partial class PartnerIndex : Page, InterfaceHelpUrl
    {
        string InterfaceHelpUrl.helpUrl { get; set; }
        /// <summary>
        /// Starts as null. Because null != "" is true, the first load still filters, using the
        /// pattern "%%", which matches every non-null title.
        /// </summary>
        public string search;
        public PartnerIndex()
        {
            InitializeComponent();
            refreshItemsGrid();
        }
        public void refreshItemsGrid()
        {
            // A non-empty search such as "Ali" becomes a case-sensitive "%Ali%" substring match on
            // title, because true is the caseSensitive argument. An empty string skips the filter.
            itemsGrid.ItemsSource = new PartnerModel().Query().When(search!="",z=>z.WhereLike("title","%"+search+"%", true)).Get<PartnerModel>();
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var partnerForm = new PartnerForm();
            partnerForm.callbackClose = refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(partnerForm);
        }
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {

            var r = MessageBox.Show("آیا از حذف این شریک مطمئن هستید", "حذف شریک", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r != MessageBoxResult.Yes) return;
            var btn = (Button)sender;
            var item = (PartnerModel)btn.DataContext;

            // Adds the matches from both sources. Any positive total stops deletion before the
            // expense check runs.
            var inComeCount=new InComeModel().Query().Where("partner_id", item.id).Count<int>() + new AccountingItemModel().Query().Where("partner_id", item.id).Where("type_accounting", "in").Count<int>();
            if (inComeCount > 0)
            {
                MessageBox.Show("شما در بخش درآمد از این شریک استفاده کرده اید");
                return;
            }
            var outComeCount = new OutComeModel().Query().Where("partner_id", item.id).Count<int>() + new AccountingItemModel().Query().Where("partner_id", item.id).Where("type_accounting", "out").Count<int>();
            if (outComeCount > 0)
            {
                MessageBox.Show("شما در بخش هزینه از این شریک استفاده کرده اید");
                return;
            }
            // Deletes only after both counts are zero, then reloads the grid so the removed row
            // disappears.
            item.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (PartnerModel)btn.DataContext;
            var partnerForm = new PartnerForm(item);
            // The same row object is also passed to the constructor, so the form edits the grid's
            // own item in place.
            partnerForm.DataContext = item;
            partnerForm.callbackClose = refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(partnerForm);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            // Each search run replaces the stored text and requeries the database.
            search = e.Info;
            refreshItemsGrid();
        }
    }
}
