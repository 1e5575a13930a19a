/*
 * Shows a dialog form for creating or editing a phone-book category and for choosing its parent
 * from a tree of categories. The constructor stores the category being edited (null for a new one)
 * before buildCat runs, and buildCat loads the root categories and either selects the current
 * parent or expands the tree. Picking a tree item sets phoneBookCatSelectId. insertCat validates
 * the input, inserts a new row or updates the existing one by id, runs callbackClose and then
 * closes the dialog. The save-and-new button opens an empty form that carries the same callback.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using Modules.PhoneBook.Model;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;
using Modules.Login;

namespace DalraVan.Modules.PhoneBook.Views
{
    public partial class FormCat : Border
    {
        public global::Modules.PhoneBook.Model.PhoneBookCat phoneBookCat;

        /// <summary>
        /// Parent chosen in the tree. A value of 0 means no parent and is saved as a null
        /// parent_id.
        /// </summary>
        public int? phoneBookCatSelectId = 0;

        public Action callbackClose;

        public FormCat(object cat = null)
        {
            InitializeComponent();

            // Must be assigned before buildCat, which reads it to decide whether to select the
            // existing parent or expand the whole tree.
            phoneBookCat = (global::Modules.PhoneBook.Model.PhoneBookCat)cat;

            buildCat();

            if (cat != null)
            {
                input_title.Text = phoneBookCat.title;
                if (phoneBookCat.parent_id != 0)
                {
                    phoneBookCatSelectId = phoneBookCat.parent_id;
                    label_cat_selected.Text = phoneBookCat.parent().title;
                }
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertCat();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (insertCat())
            {
                // Runs only when the save passed validation. The new form gets this form's
                // callback, so the caller is still notified of later saves.
                HandyControl.Controls.Dialog.Show(new FormCat() { callbackClose = this.callbackClose }, "");
            }
        }

        protected void buildCat()
        {
            // Only root categories are loaded; nested ones are expected to be reached through each
            // item's items for the tree.
            var phoneBookCatsCollection = new global::Modules.PhoneBook.Model.PhoneBookCat().Query().WhereNull("parent_id").Get<global::Modules.PhoneBook.Model.PhoneBookCat>();

            var treeViewCat = new DalraVan.Modules.Core.TreeView.ViewModel.TreeViewCat();
            if (phoneBookCat != null && phoneBookCat.parent_id != 0)
            {
                treeViewCat.selectById(phoneBookCat.parent_id, phoneBookCatsCollection);
            }
            else
            {
                treeViewCat.expandedAll(phoneBookCatsCollection);
            }

            cat_items.ItemsSource = phoneBookCatsCollection;
        }

        protected bool insertCat()
        {
            // Choosing the category itself, or one of its descendants, as its parent is refused.
            if (phoneBookCat != null && phoneBookCat.findAllCatIdItems().Split(',').Contains(phoneBookCatSelectId.ToString()))
            {
                Modules.Core.Classes.MessageBoxC.Show("نمی توانید زیر دسته را خوده دسته قرار دهید");
                // A failed check returns false and leaves the dialog open, so the save, the
                // callback and the close are all skipped.
                return false;
            }

            if (input_title.Text == "")
            {
                Modules.Core.Classes.MessageBoxC.Show("لطفا عنوان را پر کنید");
                return false;
            }

            // A selection of 0 becomes null, which stores the category as a root; buildCat loads
            // only those root rows.
            var dataInsert = new
            {
                title = input_title.Text,
                user_id = Auth.userId,
                parent_id = phoneBookCatSelectId != 0 ? phoneBookCatSelectId : null
            };

            if (phoneBookCat == null)
            {
                new global::Modules.PhoneBook.Model.PhoneBookCat().Insert(dataInsert);
            }
            else
            {
                // Editing updates the existing row by its id, writing the same title, user and
                // parent fields that an insert would write.
                new global::Modules.PhoneBook.Model.PhoneBookCat().Query().Where("id", phoneBookCat.id).Update(dataInsert);
            }

            if (callbackClose != null)
            {
                callbackClose();
            }

            // Closes the hosting dialog only after the callback has run.
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
            return true;
        }

        private void cat_items_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            btn_cat.IsChecked = false;

            // This local variable hides the field, so the category being edited stays unchanged
            // and only the label and the selected id follow the pick.
            var phoneBookCat = (global::Modules.PhoneBook.Model.PhoneBookCat)e.NewValue;
            label_cat_selected.Text = phoneBookCat.title;
            phoneBookCatSelectId = phoneBookCat.id;
        }
    }
}
