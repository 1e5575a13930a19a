/*
 * Edits one income or expense record in a dialog. The constructor loads the category tree, bank
 * accounts and partners, then copies the given record into the inputs. fillForm must run after
 * those loads because it looks up the selected category, account and partner inside the loaded
 * sources. Saving validates the inputs, inserts or updates the record, closes the dialog and calls
 * callbackClose. The "new" buttons open sub-forms whose close callback reloads the matching list,
 * so a newly created entry becomes selectable.
 */
using DalraVan.Modules.BankAccount.Views;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.TreeView;
using DalraVan.Modules.Core.TreeView.ViewModel;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Partner.Views;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Accounting.Model;
using Modules.BankAccount.Model;
using DalraVan.Modules.Partner.Model;
using DalraVan.Modules.Core.UserControls;
namespace DalraVan.Modules.Accounting
{
    /// <summary>
    /// Interaction logic for AccountingForm.xaml
    /// </summary>
    public partial class AccountingForm : Border
    {
        /// <summary>
        /// Runs after a successful save; save-and-new passes it on to the next form, so the caller
        /// is notified for every record saved in the chain.
        /// </summary>
        public Action callbackClose = null;
        public AccountingItemModel formData = null;

        /// <summary>
        /// Set by fillForm or cat_select_item; insertItem refuses to save while it is null.
        /// </summary>
        public AccountingCatModel catSelect = null;

        public AccountingForm(AccountingItemModel item = null)
        {
            InitializeComponent();
            formData = item;
            refreshCat();
            refreshAccount();
            refreshPartner();
            fillForm();
        }

        protected void fillForm()
        {
            if (formData is null)
                return;

            // Both labels switch on type_accounting: "in" gets one wording and any other value
            // gets the other.
            box_title.title = formData.type_accounting=="in"? "ثبت درآمد":"ثبت هزینه";
            label_account.title = formData.type_accounting == "in" ? "واریز به حساب" : "برداشت از حساب";
            TreeViewCat model = new TreeViewCat();
            // Walks the loaded category tree for cat_id; if nothing matches, catSelect stays null
            // and the user must pick a category before saving.
            model.selectById(formData.cat_id, (System.Collections.Generic.IEnumerable<TreeViewCatBaseModel>)input_cat.ItemsSource);
            catSelect = model.lastSelect as AccountingCatModel;
            if( catSelect != null)
            {
                label_cat_selected.Text = catSelect.name;
            }
            // An id of 0 marks an unsaved record, which starts with the current date.
            if (formData.id == 0)
                formData.date = Carbon.Now();
            input_name.Text = formData.name;
            input_qty.Text = formData.qty.ToString();
            input_amount.Text = formData.amount.ToString();
            input_final_amount.Text = formData.final_amount.ToString();
            input_description.Text = formData.description;
            input_date.SelectedDate = formData.date;
            input_wage.Text = formData.wage.ToString();
            // Options are matched by their Tag text, so a pay_type equal to no Tag leaves the box
            // unselected.
            input_pay_type.SelectedItem = input_pay_type.Items.Cast<ComboBoxItem>().FirstOrDefault(q => q.Tag.ToString() == formData.pay_type);
            // Matched by id in the lists loaded by the constructor; an unmatched id leaves the
            // selection empty, which insertItem rejects for account but allows for partner.
            input_account_form.SelectedItem = input_account_form.ItemsSource.Cast<BankAccountModel>().FirstOrDefault(q => q.id == formData.account_id);
            input_partner.SelectedItem = input_partner.ItemsSource.Cast<PartnerModel>().FirstOrDefault(q => q.id == formData.partner_id);

        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // insertItem returns true when validation stopped the save, so only a successful save
            // goes on to open a blank form.
            if (insertItem())
                return;

            // The follow-up record keeps the type and the morph_type/morph_id link of the saved
            // one, with every other field empty.
            var newModel = new AccountingItemModel();
            newModel.type_accounting = formData.type_accounting;
            newModel.morph_type = formData.morph_type;
            newModel.morph_id = formData.morph_id;
            var nextForm = new AccountingForm(newModel);
            nextForm.callbackClose = callbackClose;

            Dialog.Show(nextForm);
        }

        /// <summary>
        /// Returns true after a failed check, when a message is shown and nothing is written, and
        /// false once the record is saved and the dialog closed. Checks run in order (category,
        /// title, pay type, account, date) and only the first failure is reported.
        /// </summary>
        protected bool insertItem()
        {
            var account = input_account_form.SelectedItem as BankAccountModel;
            var partner = input_partner.SelectedItem as PartnerModel;
            if (catSelect is null)
            {
                MessageBoxC.Show("دسته بندی را انتخاب کنید");
                return true;
            }
            if (input_name.Text == "")
            {
                MessageBoxC.Show("عنوان را وارد کنید");
                return true;
            }
            var pay_type = input_pay_type.SelectedItem as ComboBoxItem;
            if (pay_type is null)
            {
                MessageBoxC.Show("نوع پرداخت را وارد کنید");
                return true;
            }
            if (account is null)
            {
                MessageBoxC.Show(label_account.title+" را انتخاب کنید");
                return true;
            }
            if (input_date.SelectedDate is null)
            {
                MessageBoxC.Show("تاریخ را وارد کنید");
                return true;
            }
            // A missing partner becomes a null partner_id, and pay_type stores the selected
            // option's Tag.
            var data = new
            {
                type_accounting = formData.type_accounting,
                user_id = global::Modules.Login.Auth.userId,
                cat_id = catSelect.id,
                account_id = account.id,
                partner_id = partner?.id,
                name = input_name.Text,
                qty = input_qty.Value,
                amount = input_amount.Value,
                final_amount = input_final_amount.Value,
                pay_type = pay_type.Tag,
                date = Carbon.convertObjectStr(input_date.SelectedDate),
                wage = input_wage.Value,
                description = input_description.Text
            };
            if (formData.id == 0)
            {
               // formData is replaced by the inserted row, so it carries the assigned id
               // afterwards.
               formData = new AccountingItemModel().InsertGet<AccountingItemModel>(data);
            }
            else
            {
               formData.update(data); 
            }

            ControlCommands.Close.Execute(this, this);
            // The callback runs only after the write, so a list it reloads already contains the
            // saved row.
            if (callbackClose != null)
                callbackClose.Invoke();
           
            return false;
        }

      

        private void btn_new_cat_click(object sender, RoutedEventArgs e)
        {
            var formCat = new Views.AccountingCatForm();
            formCat.callbackClose = refreshCat;
            Dialog.Show(formCat);

        }

        /// <summary>
        /// Loads only top-level categories (null parent_id) as tree roots; it is also the category
        /// form's close callback.
        /// </summary>
        protected void refreshCat()
        {
            var data = new AccountingCatModel().Query()
                .WhereNull("parent_id")
                .Get<AccountingCatModel>();

            input_cat.ItemsSource = data;
        }

        protected void refreshAccount()
        {
            var data = new BankAccountModel().Query()
                .Get<BankAccountModel>();

            input_account_form.ItemsSource = data;
        }

        protected void refreshPartner()
        {
            var data = new PartnerModel().Query()
                .Get<PartnerModel>();

            input_partner.ItemsSource = data;
        }

        private void btn_new_account_click(object sender, RoutedEventArgs e)
        {
            var form = new FormBankAccount(null);
            form.callbackClose = refreshAccount;
            Dialog.Show(form);
        }


        private void btn_partner_click(object sender, RoutedEventArgs e)
        {
            var form = new PartnerForm(null);
            form.callbackClose = refreshPartner;
            Dialog.Show(form);
        }

        private void cat_select_item(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            btn_cat.IsChecked = false;
            var newValue = (AccountingCatModel)e.NewValue;
            // A null new value, such as a cleared selection, keeps the previous category.
            if (newValue is null)
                return;
            catSelect = newValue;
            label_cat_selected.Text = newValue.name;
        }

        /// <summary>
        /// Sets final amount to amount times quantity: for example, 2500 and 3 give 7500. If either
        /// text fails to parse as a double, for example when a box is empty, the final amount
        /// becomes 0.
        /// </summary>
        private void amount_change(object sender, TextChangedEventArgs e)
        {
            try
            {
                input_final_amount.Text= (double.Parse(input_amount.Text) * double.Parse(input_qty.Text)).ToString();
            }
            catch
            {
                input_final_amount.Text = "0";
            }
        }
    }
}
