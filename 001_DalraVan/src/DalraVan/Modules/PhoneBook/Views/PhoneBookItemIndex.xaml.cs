/*
 * Lists phone book contacts beside a category tree, filtered by the selected category and a search
 * text. refreshCats rebuilds the tree with an extra entry prepended and selects a category. Tree
 * selection, searching and a change of search type store their state in the three public fields,
 * then call refreshItemsGrid, which runs the contact query. Category and contact buttons open
 * FormCat dialogs or FormPhone pages with refreshCats or refreshItemsGrid as callbackClose, so the
 * relevant list reloads after a save.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.TreeView.ViewModel;
using Modules.Login;
using DalraVan.Modules.Notification;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Views;
using HandyControl.Data;
using HandyControl.Interactivity;
using HandyControl.Tools;
using HandyControl.Tools.Extension;
using Modules.PhoneBook.Model;

namespace DalraVan.Modules.PhoneBook.Views;

public partial class PhoneBookItemIndex : Page
{
    /// <summary>
    /// When this is 0, refreshItemsGrid applies no category filter.
    /// </summary>
    public int                phoneBookCatSelectId = 0;
    public string             phoneBookItemSearch  = "";
    /// <summary>
    /// Last seen search_type index, kept so search_type_change re-queries only on a real change.
    /// </summary>
    public int                phoneBookItemSearchGroup = 0;

    public PhoneBookItemIndex()
    {
        InitializeComponent();
        // Only the tree is built here; the constructor itself does not query the grid.
        this.refreshCats();
    }

    private void btn_new_cat(object sender, RoutedEventArgs e)
    {
        FormCat frm = new  FormCat();
        frm.callbackClose = this.refreshCats;
        HandyControl.Controls.Dialog.Show(frm);
    }

    public void refreshCats()
    {
        var t = new TreeViewCat();
        
        var data = new PhoneBookCat().Query().WhereNull("parent_id").Get<PhoneBookCat>();
        // Prepend returns a new sequence, so the result must be assigned back. The prepended entry
        // sets only a title and leaves its id unset.
        data     = data.Prepend(new PhoneBookCat
        {
            title = "همه شماره ها"
        });
        t.expandedAll(data);
        // Keeps the previous selection across refreshes. Category delete resets the id to 0 first,
        // so the first entry is selected instead.
        if (this.phoneBookCatSelectId != 0)
        {
            t.selectById(this.phoneBookCatSelectId, data);
        }
        else if (data.Count() != 0)
        {
            data.First()._IsSelected = true;
            this.phoneBookCatSelectId = data.First().id;
        }
        this.cat_items.ItemsSource = data;
    }

    public void refreshItemsGrid()
    {
        // When no row matches the id, catIds stays a one-element array holding null.
        string[] catIds = new string[1];
        var    getCat   = new PhoneBookCat().Query().Where("id", this.phoneBookCatSelectId).Get<PhoneBookCat>();
        if (getCat.Count() != 0)
        {
            // The category's own id and its descendants' ids come back joined by commas.
            // Empty pieces are dropped in the query.
            catIds = getCat.First().findAllCatIdItems().Split(',');
        }
        var hasCat = false;
        // The category filter applies when there is no search text or the search type is not the
        // first option. For example, text "09" with index 0 searches every category and ignores
        // the selected one.
        if (this.phoneBookItemSearch == "" || this.search_type.SelectedIndex != 0)
        {
            hasCat = this.phoneBookCatSelectId != 0;
        }
        // When adds a clause only if its condition is true. The grouped Where keeps the OR'd LIKE
        // matches together, so they combine with the category filter as one condition.
        this.itemsGrid.ItemsSource = new PhoneBookItem().Query()
            .When(hasCat, q => q.WhereIn("cat_id", catIds.Where(val => val != "")))
            .When(
                this.phoneBookItemSearch != "", 
                q   => q.Where(
                        q2 =>q2.OrWhereLike("name", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("national_code", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_house", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_house_2", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_workplace", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_workplace_2", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_2", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("phone_other", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("fax", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("website", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("mail", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("postcode", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("address_house", "%" +this.phoneBookItemSearch + "%", true)
                               .OrWhereLike("address_workplace", "%" +this.phoneBookItemSearch + "%", true)
                    ) 
             )
            .Get<PhoneBookItem>();
    }

    private void btn_sms_click(object sender, RoutedEventArgs e)
    {
        // Uses the selected rows if there are any, otherwise every row currently in the grid.
        var items = this.itemsGrid.SelectedItems.Count > 0 ? this.itemsGrid.SelectedItems.Cast<PhoneBookItem>() : this.itemsGrid.Items.Cast<PhoneBookItem>();
        Router.Navigate(new SmsBulkSend(items.Select(PhoneBookSource.fromItem).ToList(), null), true);
    }

    private void btn_cat_edit_click(object sender, RoutedEventArgs e)
    {
        var  button   =(Button)sender;
        var cat  = (PhoneBookCat)button.DataContext;
        FormCat frm = new  FormCat(cat);
        frm.callbackClose = this.refreshCats;
        HandyControl.Controls.Dialog.Show(frm);
    }
    
    private void btn_cat_del_click(object sender, RoutedEventArgs e)
    {
        var  button   =(Button)sender;
        var cat  = (PhoneBookCat)button.DataContext;
        // Only a Yes answer deletes.
        MessageBoxResult result =  HandyControl.Controls.MessageBox.Show("آیا از حذف این دسته بندی مطمئن هستید","حذف دسته بندی", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
        {
            // The id is reset before deleting so refreshCats does not try to reselect the removed
            // category and falls back to the first entry.
            this.phoneBookCatSelectId = 0;
            cat.delete();
            this.refreshCats();
        }        
    }

    private void btn_new_phone_click(object sender, RoutedEventArgs e)
    {
        // Passes the current category so the form opens with it preselected; 0 leaves the form
        // without a category.
        FormPhone form= new FormPhone(null, this.phoneBookCatSelectId);
        form.callbackClose = this.refreshItemsGrid;
        Router.Navigate(form, false);
    }

    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        // The user confirms before the row's DataContext is read.
        MessageBoxResult result =  HandyControl.Controls.MessageBox.Show("آیا از حذف این مخاطب مطمئن هستید","حذف مخاطب", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result != MessageBoxResult.Yes)
        {
            return;
        }
        var  button   =(Button)sender;
        var item = (PhoneBookItem)button.DataContext;
        // Deletes by id through a query rather than through the bound object.
        new PhoneBookItem().Query().Where("id", item.id).Delete();
        this.refreshItemsGrid();
    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var  button    =(Button)sender;
        var item  = (PhoneBookItem)button.DataContext;
        // Passes 0 so the category comes from the item's own cat_id.
        FormPhone form = new FormPhone(item,0);
        form.callbackClose = this.refreshItemsGrid;
        Router.Navigate(form, false);
    }

    private void select_cat_click(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        PhoneBookCat cat = (PhoneBookCat)e.NewValue;
        // A null new value is ignored and leaves the grid as it was.
        if (cat == null)
        {
            return;
        }
        this.phoneBookCatSelectId = cat.id;
        this.refreshItemsGrid();
    }

    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        // e.Info carries the search text. An empty string turns off the text filter.
        this.phoneBookItemSearch = e.Info;
        this.refreshItemsGrid();
    }

    private void search_type_change(object sender, SelectionChangedEventArgs e)
    {
        // Skips the query when the index has not changed.
        if (this.phoneBookItemSearchGroup == this.search_type.SelectedIndex)
        {
            return;
        }

        this.phoneBookItemSearchGroup = this.search_type.SelectedIndex;
        this.refreshItemsGrid();
    }
}
