/*
 * Shows a dialog for creating or editing one teammate record and linking it to a monthly
 * salary-payment reminder. Passing an existing model to the constructor fills the inputs and puts
 * the form in edit mode. Passing nothing leaves formData null, so saving inserts a new row. The
 * reminder button can create the reminder before the teammate is saved. insertItem then writes the
 * teammate and points the reminder back at it through the teammate's table name and id. After each
 * successful save, the caller's callbackClose runs and the dialog closes.
 */
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Reminder.Views;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Teammate.Views
{
    public partial class FormTeammate : Border
    {
        /// <summary>
        /// Null while creating a new teammate. It is set by the constructor when editing, or from
        /// the inserted row after the first save, and its id selects the row to update.
        /// </summary>
        public global::Modules.Teammate.Model.TeammateModel formData;
        /// <summary>
        /// Runs after a successful save and before the dialog closes; the callers shown pass a
        /// method that reloads their list.
        /// </summary>
        public Action callbackClose;
        /// <summary>
        /// The reminder linked to this teammate, either loaded in fillForm or created by the
        /// reminder button; its id is saved as reminder_id.
        /// </summary>
        public ReminderModel reminderData = null;

        public FormTeammate(object data = null)
        {
            InitializeComponent();
            // The cast throws for any non-null argument that is not a TeammateModel.
            formData = (global::Modules.Teammate.Model.TeammateModel)data;
            if (formData != null)
            {
                fillForm(formData);
            }
        }


        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertItem();
        }

        protected void fillForm(global::Modules.Teammate.Model.TeammateModel model)
        {
            //پیدا کردن یادآور مرتبط با این شخص
            this.reminderData = model.reminder();
            // A null reminder_id is passed as 0, so the button caption is set even when no
            // reminder is linked.
            this.handleBtnReminder(model.reminder_id ?? 0);

            input_name.Text = model.name;
            input_fmaily.Text = model.fmaily;
            input_national_code.Text = model.national_code;
            input_mobile.Text = model.mobile;
            input_phone.Text = model.phone;
            input_address.Text = model.address;
            // Year 1 is the year of DateTime's default value, so a date stored that way leaves the
            // picker empty instead of showing year 1.
            if (model.employe_date.HasValue && model.employe_date.Value.Year != 1)
            {
                input_employ_date.SelectedDate = model.employe_date;
            }

            input_status.Text = model.status;
            input_description.Text = model.description;

            // Picks the item whose Tag text equals the stored value; with no match, the combo
            // keeps whatever selection it already had.
            var itemEmployeType = input_employee_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == model.employee_type);
            if (itemEmployeType != null)
            {
                input_employee_type.SelectedItem = itemEmployeType;
            }
            var itemStatus = input_status.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == model.status);
            if (itemStatus != null)
            {
                input_status.SelectedItem = itemStatus;
            }
        }
        /// <summary>
        /// Builds a throwaway model only to look up the reminder for the given id. It shows one
        /// caption when no reminder is found and another when one exists.
        /// </summary>
        protected void handleBtnReminder(int reminderId)
        {
            var item = new global::Modules.Teammate.Model.TeammateModel();
            item.reminder_id = reminderId;
            var reminder = item.reminder();

            if (reminder == null)
            {
                btn_reminder.Content = "ثبت یادآوری پرداخت حقوق";
            }
            else
            {
                btn_reminder.Content = "مشاهده و ویرایش یادآوری پرداخت حقوق";
            }
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // On success insertItem has already closed this dialog, so a fresh empty form opens
            // for the next entry and keeps the same callback.
            if (insertItem())
            {
                FormTeammate form = new FormTeammate();
                form.callbackClose = callbackClose;
                Dialog.Show(form);
            }
        }

        protected bool insertItem()
        {
            if (input_name.Text == "")
            {
                Core.Classes.MessageBoxC.Show("نام الزامی است");
                return false;
            }

            ComboBoxItem selectedItem = input_status.SelectedItem as ComboBoxItem;

            // The anonymous object's property names are the columns written. full_name joins name
            // and family with one space, so "A" and "B" give "A B". employe_date is text in the
            // given format, or null when no date is picked.
            var data = new
            {
                user_id = global::Modules.Login.Auth.userId,
                reminder_id = this.reminderData?.id,
                name = input_name.Text,
                fmaily = input_fmaily.Text,
                full_name = input_name.Text + " " + input_fmaily.Text,
                national_code = input_national_code.Text,
                mobile = input_mobile.Text,
                phone = input_phone.Text,
                address = input_address.Text,
                employe_date = input_employ_date.SelectedDate.HasValue ? Core.Carbon.convertObjectStr(input_employ_date.SelectedDate, "yyyy-MM-dd HH:mm:ss") : null,
                status = selectedItem.Tag,
                employee_type = (input_employee_type.SelectedItem as ComboBoxItem)?.Tag,
                description = input_description.Text
            };


            if (formData == null)
            {
                // Keeping the inserted row in formData gives the reminder link below a real id and
                // makes a later save from this form an update.
                this.formData = new global::Modules.Teammate.Model.TeammateModel().InsertGet<global::Modules.Teammate.Model.TeammateModel>(data);
            }
            else
            {
                new global::Modules.Teammate.Model.TeammateModel().Query().Where("id", this.formData.id).Update(data);
            }

            // Runs after the teammate is written because table_id needs formData.id, which a new
            // record only has after the insert.
            if (this.reminderData != null)
            {
                this.reminderData.update(new
                {
                    table_name = this.formData.table,
                    table_id = this.formData.id
                });
            }


            if (callbackClose != null)
            {
                callbackClose();

            }
            ControlCommands.Close.Execute(this, this);
            return true;
        }

        private void btn_reminder_click(object sender, RoutedEventArgs e)
        {
            // The name is required here because it goes into the new reminder's description.
            if (input_name.Text == "")
            {
                Core.Classes.MessageBoxC.Show("لطفا نام را پر کنید");
                return;
            }

            if (reminderData == null)
            {
                reminderData = new ReminderModel();
                reminderData.user_id = global::Modules.Login.Auth.userId;
                reminderData.title = "یادآوری پرداخت حقوق";
                reminderData.end_date = Core.Carbon.Now();
                reminderData.status = true;
                reminderData.cat_name = "پرداخت حقوق";
                reminderData.description = "پرداخت حقوق کارمند: " + input_name.Text + " " + input_fmaily.Text;
                reminderData.type = ReminderModel.TYPE_MONTHLY;
                // The reminder is saved at once and replaced by the returned model, so its id
                // exists for the caption refresh and for reminder_id when the teammate is saved.
                reminderData = new ReminderModel().insertUpdateByModel(reminderData);
            }

            FormReminder form = new FormReminder(reminderData);
            // When the reminder dialog closes, the caption is recomputed from the saved reminder's
            // id.
            form.callbackClose = () => handleBtnReminder(reminderData.id);
            Dialog.Show(form);
        }

    }

}
