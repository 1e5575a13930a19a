/*
 * A dialog form that creates or edits a check and its optional one-time reminder. The constructor
 * loads the bank list before fillForm runs, because fillForm picks the bank out of that list.
 * insertBankItem validates the form, inserts or updates the row, and then deletes or upserts the
 * reminder tied to the check's table and id. It then calls callbackClose and closes the dialog.
 */
using Modules.Bank.Model;
using Modules.Check.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Bank.Views;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Setting.Model;
using HandyControl.Interactivity;

namespace DalraVan.Modules.Check.Views
{
    /// <summary>
    /// Interaction logic for FormCheck.xaml
    /// </summary>
    public partial class FormCheck : Border
    {
        public  CheckModel checkItem;
        public Action callbackClose;
        public ReminderModel reminder = null;
        /// <summary>
        /// check is cast to CheckModel, so passing any other non-null type throws. A null check
        /// opens an empty form for a new check.
        /// </summary>
        public FormCheck(object check=null)
        {
            InitializeComponent();
            refreshCheck();
            checkItem = (CheckModel)check;
            if (checkItem != null)
            {
                fillForm(checkItem);
            }
        }

        protected void refreshCheck()
        {
            input_bank.ItemsSource = BankModel.All();
        }
       

      

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertBankItem();
        }

        /// <summary>
        /// On success, insertBankItem has already run callbackClose and closed this dialog. A fresh
        /// empty form then opens with the same callback, so another check can be entered at once.
        /// </summary>
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            if (insertBankItem())
            {
                var fc = new FormCheck();
                fc.callbackClose = this.callbackClose;
                HandyControl.Controls.Dialog.Show(fc);

            }
        }

        /// <summary>
        /// Returns false, after showing a message, when the receiver, bank or collection date is
        /// empty, or when the reminder box is ticked without a date. Otherwise it saves and returns
        /// true.
        /// </summary>
        protected bool insertBankItem()
        {
            if (input_reciver.Text == "")
            {
                Core.Classes.MessageBoxC.Show("دریافت کننده چک الزامی می باشد");
                return false;
            }

            BankModel bank = input_bank.SelectedItem as BankModel;
            if (bank == null)
            {
                Core.Classes.MessageBoxC.Show("بانک الزامی است");
                return false;
            }
            if (input_end_date.Text == "")
            {
                Core.Classes.MessageBoxC.Show("تاریخ وصول الزامی است");
                return false;
            }
            if (input_reminder_bool.IsChecked.Value && !input_reminder.SelectedDateTime.HasValue)
            {
                Core.Classes.MessageBoxC.Show("تاریخ یادآوری خورد را مشخص کنید");
                return false;
            }
            // The same values serve both insert and update. amount is the NumberBox Value, which
            // is null for unparsable text. created_at is rewritten on every save, edits included.
            var data = new
            {
                user_id = global::Modules.Login.Auth.userId, 
                sender = this.input_sender.Text,
                reciver = this.input_reciver.Text,
                bank_id = bank.id,
                type = input_type.SelectedIndex,
                amount = input_amount.Value,
                code = input_code.Text,
                status = input_status.SelectedIndex,
                end_date = Core.Carbon.convertObjectStr(input_end_date.SelectedDate,"yyyy-MM-dd HH:mm:ss"),
                bank_account = input_bank_account.Text,
                description = input_description.Text,
                created_at = Core.Carbon.NowDateDB("")
            };
            CheckModel savedCheck;
            if (checkItem == null)
            {
                savedCheck = new CheckModel().InsertGet<CheckModel>(data);
            }
            else
            {
                // An edit updates by id and then rereads the row, so savedCheck holds the stored
                // values used in the reminder description.
                new CheckModel().Query().Where("id", checkItem.id).Update(data);
                savedCheck = new CheckModel().find<CheckModel>(checkItem.id);
            }

            // A bare model carrying only the saved id supplies the id for removal and the table
            // name.
            var checkInfo = new CheckModel();
            checkInfo.id = savedCheck.id;
            if (!input_reminder_bool.IsChecked.Value)
            {
                new ReminderModel().removeByModel(checkInfo);
            }
            else
            {
                // Reuses the reminder that fillForm found when editing, and builds a new one only
                // when none exists.
                if (reminder == null)
                {
                    reminder = new ReminderModel();

                }
                reminder.user_id = global::Modules.Login.Auth.userId;
                reminder.end_date = Core.Carbon.convertObject(input_reminder.SelectedDateTime.Value, "yyyy-MM-dd HH:mm:ss");
                reminder.table_name = checkInfo.table;
                reminder.table_id = savedCheck.id;
                reminder.title = "یادآوری چک";
                reminder.status = true;
                reminder.cat_name = "چک ها";
                reminder.type = ReminderModel.TYPE_ONE;
                reminder.description = "صادر کننده چک: "+savedCheck.sender+"\nدریافت کننده چک: "+ savedCheck.reciver+ "\nمبلغ: "+savedCheck.amount+"\nتاریخ وصول: "+ Core.Carbon.convertToPersionFormat(savedCheck.end_date);
                new ReminderModel().insertUpdateByModel(reminder);


            }
            if (callbackClose != null) {
                callbackClose();
            }
            ControlCommands.Close.Execute(this, this);
            return true;


        }


        protected void fillForm(CheckModel item) {
            // Looks up the check's reminder first. When one exists, the box is ticked and its date
            // shown; otherwise both are reset.
            this.reminder = new ReminderModel().findByModel(item);
            input_reminder_bool.IsChecked = false;
            input_reminder.SelectedDateTime = null;
            if (reminder != null)
            {
                input_reminder_bool.IsChecked = true;
                input_reminder.SelectedDateTime = reminder.end_date;
            }
            
            this.input_sender.Text = item.sender;
            this.input_reciver.Text = item.reciver;
            // Needs the list set by refreshCheck. If no bank matches bank_id, nothing is selected.
            this.input_bank.SelectedItem = input_bank.ItemsSource.Cast<BankModel>().FirstOrDefault(b => b.id == item.bank_id);
            // type and status hold an index as text. Null maps to the first item, and non-numeric
            // text makes int.Parse throw.
            this.input_type.SelectedIndex = item.type == null ? 0 : int.Parse(item.type);
            this.input_amount.Text = item.amount.ToString();
            this.input_code.Text = item.code;
            this.input_status.SelectedIndex = item.status == null ? 0 : int.Parse(item.status);
            this.input_end_date.SelectedDate = item.end_date;
            this.input_bank_account.Text = item.bank_account;
            this.input_description.Text = item.description;

        }

        /// <summary>
        /// After the bank form's ShowDialog returns, the bank list is reloaded so a new bank can be
        /// picked.
        /// </summary>
        private void btn_new_bank(object sender, RoutedEventArgs e)
        {
            new FormBank().ShowDialog();
            refreshCheck();
            
        }
    }
}
