/*
 * Shows a form for creating or editing one phone book contact. The constructor casts the optional
 * item and fills the inputs from it. It then settles the category id, with the item's own cat_id
 * taking priority over the passed one, shows that category's title and builds the category tree
 * with it selected. The tree handler and the image picker store their choices in
 * phoneBookCatSelectId and imageUri. saveItem reads those fields to insert or update the row, copy
 * the picked image, run callbackClose and close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.TreeView.ViewModel;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.HandyCenter.Controls;
using Modules.Login;
using Microsoft.Win32;
using Modules.PhoneBook.Model;

namespace DalraVan.Modules.PhoneBook.Views;

public partial class FormPhone : Page
{
    /// <summary>
    /// Holds the chosen category id, where 0 means none is chosen. saveItem refuses to save while
    /// it is 0.
    /// </summary>
    public int                phoneBookCatSelectId;
    /// <summary>
    /// Null for a new contact. saveItem sets it after the first insert, so saving the same form
    /// again updates that row instead of inserting a second one.
    /// </summary>
    public PhoneBookItem      phoneBookItem;
    /// <summary>
    /// Runs after each successful save, before the close command. The list page passes its grid
    /// refresh here.
    /// </summary>
    public Action             callbackClose;
    /// <summary>
    /// Holds the path picked in the file dialog and stays null until a file is chosen. saveItem
    /// copies that file after the row is written.
    /// </summary>
    protected string          imageUri;
    public FormPhone(object item = null,int catSelectId = 0)
    {
        InitializeComponent();
        
        // A direct cast, so an object of another type throws InvalidCastException. A null item
        // gives an empty new-contact form.
        this.phoneBookItem = (PhoneBookItem)item;
        if (this.phoneBookItem != null)
        {
            this.fillForm(this.phoneBookItem);
        }
        
        // fillForm has already set the id from the item's cat_id, so the passed id applies only to
        // new contacts or items with cat_id 0. For example, FormPhone(item with cat_id 5, 3) keeps
        // 5.
        if (this.phoneBookCatSelectId == 0 && catSelectId != 0)
        {
            this.phoneBookCatSelectId = catSelectId;
        }

        if (this.phoneBookCatSelectId != 0)
        {
            // First() throws if no category row has this id.
            this.label_cat_selected.Text = (
                new PhoneBookCat().Query()
                    .Where("id",this.phoneBookCatSelectId)
                    .Get<PhoneBookCat>().First()
                ).title;            
        }
        
        this.buildCat();
    }

    protected void buildCat()
    {
        // Loads only categories whose parent_id is null as the tree's top level. expandedAll and
        // selectById receive this same list before it is bound.
        var data = new PhoneBookCat().Query().WhereNull("parent_id").Get<PhoneBookCat>();
        var t      = new TreeViewCat();
        t.expandedAll(data);
        if (this.phoneBookCatSelectId != 0)
        {
            t.selectById(this.phoneBookCatSelectId, data);
        }
        this.cat_items.ItemsSource = data;
    } 

    private void cat_items_SelectedItemChanged(
        object sender,
        RoutedPropertyChangedEventArgs<object> e)
    {
        // Resets the btn_cat toggle after each pick.
        this.btn_cat.IsChecked = false;
        // NewValue is cast without a null check, so a null value would throw at cat.title.
        PhoneBookCat cat = (PhoneBookCat)e.NewValue;
        this.label_cat_selected.Text = cat.title;
        this.phoneBookCatSelectId    = cat.id;
    }
    
    protected void fillForm(PhoneBookItem item)
    {
        this.input_name.Text                 = item.name;
        this.input_national_code.Text        = item.national_code;
        this.input_phone_house.Text          = item.phone_house;
        this.input_phone_house_2.Text        = item.phone_house_2;
        this.input_phone_workplace.Text      = item.phone_workplace;
        this.input_phone_workplace_2.Text    = item.phone_workplace_2;
        this.input_phone.Text                = item.phone;
        this.input_phone_2.Text              = item.phone_2;
        this.input_fax.Text                  = item.fax;
        this.input_website.Text              = item.website;
        this.input_mail.Text                 = item.mail;
        this.input_address_house.Text        = item.address_house;
        this.input_address_workplace.Text    = item.address_workplace;
        this.input_postcode.Text             = item.postcode;
        this.input_phone_other.Text          = item.phone_other;
        this.phoneBookCatSelectId            = item.cat_id;
        // Year 1 is the default DateTime, which is treated as no birth date. The picker is cleared
        // instead of showing 0001-01-01.
        if (item.date_birth.Year == 1)
        {
            input_date_birth.SelectedDate = null;
        }
        else
        {
            input_date_birth.SelectedDate = item.date_birth;    
        }

        // cat_id 0 means no category, so fixed text is shown and the constructor skips the title
        // lookup.
        if (item.cat_id == 0)
        {
            this.label_cat_selected.Text = "بدون زیر دسته";
        }
        
        // The image column holds a path written by saveItem. The picture is shown only when that
        // file exists.
        if (item.image != null && FileSystem.exists(item.image, true))
        {
            this.input_image.Source = new BitmapImage(new Uri(FileSystem.path(item.image, true)));
        }
    }
    private void btn_save_click(object sender, RoutedEventArgs e)
    {
        if (this.saveItem())
        {
            // The page is left only after a successful save. On a validation failure the form
            // keeps what was typed.
            Router.Navigate(new PhoneBookItemIndex(), false);
        }
    }

    private void btn_save_new_click(object sender, RoutedEventArgs e)
    {
        if (this.saveItem())
        {
            // A fresh empty form takes over callbackClose so the list still refreshes after the
            // next save.
            FormPhone form = new FormPhone();
            form.callbackClose = this.callbackClose;
            Router.Navigate(form, false);
        }
    }
    
    protected bool saveItem()
    {
        // Anonymous object whose property names match the column names used for both insert and
        // update. date_birth is null when no date is picked and a formatted string otherwise.
        var data = new
        {
            user_id            = Auth.userId,
            cat_id             = this.phoneBookCatSelectId,
            name               = this.input_name.Text,
            national_code      = this.input_national_code.Text,
            date_birth         = this.input_date_birth.SelectedDate.HasValue ? Carbon.convertObjectStr(this.input_date_birth.SelectedDate, "yyyy-MM-dd HH:mm:ss") : null,
            phone_house        = this.input_phone_house.Text,
            phone_house_2      = this.input_phone_house_2.Text,
            phone_workplace    = this.input_phone_workplace.Text,
            phone_workplace_2  = this.input_phone_workplace_2.Text,
            phone              = this.input_phone.Text,
            phone_2            = this.input_phone_2.Text,
            fax                = this.input_fax.Text,
            website            = this.input_website.Text,
            mail               = this.input_mail.Text,
            address_house      = this.input_address_house.Text,
            address_workplace  = this.input_address_workplace.Text,
            postcode           = this.input_postcode.Text,
            phone_other        = this.input_phone_other.Text
        };
        // Only an exact empty string is rejected, so a name made only of spaces passes.
        if (data.name == "")
        {
            MessageBoxC.Show("نام و نام خانوادگی الزامی می باشد");
            return false;
        }

        if (data.cat_id == 0)
        {
            MessageBoxC.Show("دسته بندی الزامی می باشد");
            return false;
        }
        
        if (this.phoneBookItem == null)
        {
            this.phoneBookItem = new PhoneBookItem().InsertGet<PhoneBookItem>(data);
        }
        else
        {
            new PhoneBookItem().Query().Where("id", this.phoneBookItem.id).Update(data);
        }

        if (this.imageUri != null)
        {
            // The file name is the text after the last backslash, prefixed with the row id. For
            // example, id 12 and C:\pics\a.png give assets\phone\12_a.png. The id exists only
            // after the insert, so the copy has to follow the save.
            var dest = "assets\\phone\\" + this.phoneBookItem.id + "_" + this.imageUri.Split('\\').Last();
            var copied = FileSystem.copy(
                this.imageUri,
                dest,
                true,
                true);
            // The image column is written only when the copy reports success. Otherwise the row
            // keeps its earlier image value.
            if (copied)
            {
                this.phoneBookItem.update(new
                {
                    image = dest
                });
            }
        }

        if (this.callbackClose != null)
        {
            this.callbackClose();
        }
        HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
        return  true;
    }

    private void btn_select_image(
        object            sender,
        System.Windows.RoutedEventArgs e)
    {
        
        OpenFileDialog op   = new OpenFileDialog();
        op.Filter           = "Image Files|*.jpg;*.jpeg;*.png;";
        // ShowDialog returns a nullable bool, and only true means a file was chosen. Cancelling
        // leaves imageUri and the preview unchanged.
        if (op.ShowDialog() == true)
        {
            this.imageUri = op.FileName;
            this.input_image.Source = new BitmapImage(new Uri(this.imageUri));
        }        
    }
}
