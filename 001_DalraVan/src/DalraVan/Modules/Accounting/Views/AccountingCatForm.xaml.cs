/*
 * Provides a dialog for creating or editing an accounting category, made up of a name and an
 * optional parent picked from a tree. The constructor loads the root categories into the tree and
 * then fills the fields from the item being edited. That order matters because fillForm searches
 * the tree's ItemsSource. insertItem validates the input, inserts or updates the record, closes
 * the dialog and calls callbackClose. It returns true only when validation stopped the save.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core.Classes;
using HandyControl.Interactivity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Accounting.Views
{
    /// <summary>
    /// Interaction logic for AccountingCatForm.xaml
    /// </summary>
    public partial class AccountingCatForm : Border
    {
        public Action callbackClose = null;
        /// <summary>
        /// Null means the form is creating a new category; after an insert it holds the newly
        /// created record.
        /// </summary>
        public AccountingCatModel formData = null;
        /// <summary>
        /// The chosen parent; null saves the category at the root with a null parent_id.
        /// </summary>
        public AccountingCatModel catSelect = null;
        public AccountingCatForm(AccountingCatModel item = null)
        {
            InitializeComponent();
            formData = item;
            refreshCat();
            fillForm();
        }

        public void fillForm()
        {
            if (formData == null)
                return;
            input_name.Text = formData.name;
            var temp = new Core.TreeView.ViewModel.TreeViewCat();
            // Looks up the current parent among the loaded tree nodes so the label and catSelect
            // start from the stored parent.
            temp.selectById(formData.parent_id, (IEnumerable<Core.TreeView.TreeViewCatBaseModel>)input_cat.ItemsSource);
            catSelect = temp.lastSelect as AccountingCatModel;
            if (catSelect != null)
            {
                label_cat_selected.Text = catSelect.name;
            }
        }
        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // On a validation failure the form stays open; on success this dialog has closed and a
            // blank form opens with the same callback, so categories can be added one after
            // another.
            if (insertItem() == true)
                return;
            var temp = new AccountingCatForm();
            temp.callbackClose = callbackClose;
            HandyControl.Controls.Dialog.Show(temp);

        }
        protected bool insertItem()
        {
            // This check applies only when editing: the category itself, or one of its descendants,
            // cannot be its parent. With no parent chosen, catSelect is null.
            if (formData != null && catSelect != null && formData.findAllCatIdItems().Split(',').Contains(catSelect.id.ToString()))
            {
                MessageBoxC.Show("نمی توانید زیر دسته را خوده دسته قرار دهید");
                // True tells btn_insert_new_Click that nothing was saved.
                return true;
            }
            else if (input_name.Text == "")
            {
                MessageBoxC.Show("نام دسته را وارد نماید");
                return true;
            }

            var cat = input_cat.SelectedItem as OutComeCatModel;
            var data = new
            {
                user_id = global::Modules.Login.Auth.userId,
                parent_id = catSelect?.id,
                name = input_name.Text,
            };
            if (formData == null)
            {
                formData = new AccountingCatModel().InsertGet<AccountingCatModel>(data);
            }
            else
            {
                formData.update(data);
            }

            // Closes the hosting dialog first, then lets the owner react, for example by reloading
            // its list.
            ControlCommands.Close.Execute(this, this);
            if (callbackClose != null)
            {
                callbackClose();
            }

            return false;
        }
        protected void refreshCat()
        {
            // Only categories with a null parent_id become top-level tree items.
            var cat = new AccountingCatModel().Query().WhereNull("parent_id").Get<AccountingCatModel>();
            input_cat.ItemsSource = cat;
        }

        private void cat_select_item(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            btn_cat.IsChecked = false;
            // Assumes every tree node is an AccountingCatModel; any other item type would make
            // this cast throw.
            var temp = (AccountingCatModel)e.NewValue;
            label_cat_selected.Text = temp.name;
            catSelect = temp;
        }
    }
}
