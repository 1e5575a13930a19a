/*
 * Dialog form that creates a teammate payment, or edits one when a TeammatePaymentModel is passed
 * in. The constructor loads the teammate and bank-account lists before filling the form, because
 * fillForm picks the selected items out of those loaded lists by id. Selecting a teammate records
 * it and shows their running balance. insertItem validates the selections and the date, writes the
 * row, runs callbackClose and closes the dialog, and both save buttons go through it.
 */
using DalraVan.Modules.BankAccount.Views;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Teammate.Views;
using HandyControl.Controls;
using HandyControl.Interactivity;
using Modules.BankAccount.Model;
using Modules.Login;
using Modules.Teammate.Model;
using Modules.TeammatePayment.Model;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.TeammatePayment.Views
{
    /// <summary>
    /// Interaction logic for FormTeammatePayment.xaml
    /// </summary>
    public partial class FormTeammatePayment : Border
    {
        /// <summary>
        /// Row being edited; null means the form inserts a new payment instead of updating.
        /// </summary>
        public TeammatePaymentModel formData;
        /// <summary>
        /// Run after a successful save, before the dialog closes; callers use it to refresh their
        /// lists.
        /// </summary>
        public Action callbackClose;
        /// <summary>
        /// Set by the selection handlers or fillForm; insertItem refuses to save while either
        /// selection is null.
        /// </summary>
        public TeammateModel teammateSelect = null;
        public BankAccountModel accountSelect = null;

        public String searchTeammate = "";
        public String searchAccount = "";
        public FormTeammatePayment(object data = null)
        {
            this.InitializeComponent();
            this.formData = (TeammatePaymentModel)data;
            getTeammateList();
            getListBankAccount();
            if (this.formData != null)
            {
                fillForm(this.formData);
            }
        }

        protected void getListBankAccount()
        {
            // Loads bank accounts newest first into account_list; also used as the refresh
            // callback after FormBankAccount closes.
            account_list.ItemsSource = new BankAccountModel().Query().OrderByDesc("id").When(searchAccount != "", q => q.WhereLike("national_code", "%" + searchTeammate + "%")).Get<BankAccountModel>();

        }

        protected void getTeammateList()
        {
            var nodes = new TeammateModel().Query().OrderByDesc("id").Get<TeammateModel>();

            teammate_list.ItemsSource = nodes;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }

        protected void fillForm(TeammatePaymentModel model)
        {
            // If the stored teammate or account id is not in the loaded list, that selection stays
            // null and saving is blocked until the user picks one.
            var teammate = teammate_list.Items.Cast<TeammateModel>().FirstOrDefault(i => i.id == model.teammate_id);
            if (teammate != null)
            {
                teammateSelect = teammate;
                this.teammate_list.SelectedItem = teammate;
            }

            var account = account_list.Items.Cast<BankAccountModel>().FirstOrDefault(i => i.id == model.account_id);
            if (account != null)
            {
                accountSelect = account;
                this.account_list.SelectedItem = account;
            }

            this.input_amount.Text = model.amount.ToString();
            this.input_payment_date.SelectedDateTime = model.payment_date;
            this.input_description.Text = model.description;

        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // insertItem returns false only after a successful save, so a fresh empty form opens
            // for the next entry with the same callbackClose; on a validation failure the current
            // form stays open.
            if (insertItem() == false)
            {
                FormTeammatePayment modal = new FormTeammatePayment();
                modal.callbackClose = callbackClose;
                Dialog.Show(modal, "");
            }
        }
        /// <summary>
        /// Returns true when validation stopped the save (after showing a message) and false once
        /// the row is written and the dialog closed, so the result means "not saved" rather than
        /// success.
        /// </summary>
        protected bool insertItem()
        {
            if (teammateSelect == null)
            {
                MessageBoxC.Show("لطفا کارمند را انتخاب کنید");
                return true;
            }
            if (accountSelect == null)
            {
                MessageBoxC.Show("لطفا حساب را انتخاب کنید");
                return true;
            }

            // A date in year 1 is DateTime's default value, treated here the same as no date
            // picked.
            if (input_payment_date.SelectedDateTime == null || input_payment_date.SelectedDateTime.Value.Year == 1)
            {
                MessageBoxC.Show("لطفا تاریخ را انتخاب کنید");
                return true;
            }


            // The date is stored as a "yyyy-MM-dd HH:mm:ss" string; the index page filters
            // payment_date with strings in the same format.
            var entity = new
            {
                user_id = Auth.userId,
                teammate_id = this.teammateSelect.id,
                account_id = this.accountSelect.id,
                amount = this.input_amount.Value,
                payment_date = DalraVan.Modules.Core.Carbon.convertObjectStr(input_payment_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss"),
                description = this.input_description.Text,
            };

            if (formData == null)
            {
                new TeammatePaymentModel().Insert(entity);
            }
            else
            {
                this.formData.update(entity);
            }

            if (this.callbackClose != null)
            {
                this.callbackClose();
            }

            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void teammate_list_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        private void btn_new_teannate_click(object sender, RoutedEventArgs e)
        {
            var modal = new FormTeammate();
            modal.callbackClose = getTeammateList;
            Dialog.Show(modal);
        }


        private void select_teammate_click(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            teammateSelect = e.AddedItems[0] as TeammateModel;
            // Balance is all income recorded for the teammate minus all payments to them, across
            // every date; e.g. income 5,000,000 and payments 3,000,000 show "2,000,000" plus
            // currency and the credit word, while a negative result such as -1,500 gets the debt
            // word.
            var totalIncome = new global::Modules.TeammateIncome.Model.TeammateIncomeModel().Query().Where("teammate_id", teammateSelect.id).Sum<double>("amount");
            var totalPayments = new TeammatePaymentModel().Query().Where("teammate_id", teammateSelect.id).Sum<double>("amount");
            var currency = SettingModel.getCurrency();
            var amountStatus = totalIncome - totalPayments;

            var title = amountStatus.ToString("N0") + " " + currency + " ";

            if (amountStatus >= 0)
            {
                title += "بستانکاری";
            }
            else
            {
                title += "بدهکار";
            }
            teannate_amount_status.title = title;
        }

        private void btn_new_account_click(object sender, RoutedEventArgs e)
        {
            var modal = new FormBankAccount();
            modal.callbackClose = getListBankAccount;
            Dialog.Show(modal);
        }
        private void select_account_click(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            accountSelect = e.AddedItems[0] as BankAccountModel;
        }
    }
}
