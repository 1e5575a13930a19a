/*
 * Dialog form that creates or edits one teammate income record. The constructor loads every
 * teammate into teammate_list and, when given an existing record, copies its values into the
 * inputs. insertItem checks that a teammate and a date are chosen, builds the column values, then
 * inserts a new row or updates the given record. After saving it runs callbackClose and closes the
 * dialog. Its return value is inverted: true means nothing was saved, which the save-and-new
 * button relies on.
 */
using HandyControl.Controls;
using HandyControl.Interactivity;
using Modules.Login;
using Modules.Teammate.Model;
using Modules.TeammateIncome.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Teammate.Views;
using System;
using System.Linq;
using System.Windows.Controls;

namespace DalraVan.Modules.TeammateIncome.Views
{
    /// <summary>
    /// Interaction Logic For FormTeammateIncome.xaml
    /// </summary>
    public partial class FormTeammateIncome : Border
    {
        /// <summary>
        /// Null means create mode; a record passed to the constructor puts the form in edit mode
        /// and is updated in place.
        /// </summary>
        public TeammateIncomeModel? formData;
        /// <summary>
        /// Set by the selection handler or by fillForm; insertItem refuses to save while it is
        /// null.
        /// </summary>
        public TeammateModel? teammateSelect = null;
        /// <summary>
        /// Run after a successful save and before the dialog closes, so the opener can reload its
        /// data.
        /// </summary>
        public Action? callbackClose;
        public string searchTeammate = "";
        public FormTeammateIncome(object? data = null)
        {
            InitializeComponent();
            // The argument must be null or a TeammateIncomeModel; any other type makes this cast
            // throw.
            formData = (TeammateIncomeModel?)data;
            // The list must be filled before fillForm runs, because fillForm finds the record's
            // teammate among teammate_list.Items.
            getTeammateList();
            if (formData != null)
            {
                fillForm(formData);
            }
        }
        protected void getTeammateList()
        {
            var data = new TeammateModel()
                .Query()
                .OrderByDesc("id")
                .Get<TeammateModel>();
            teammate_list.ItemsSource = data;
        }

        private void btn_insert_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            insertItem();
        }
        protected void fillForm(TeammateIncomeModel model)
        {
            // If the record's teammate_id is not in the list, teammateSelect stays null and saving
            // asks for a teammate again.
            var teammateItem = teammate_list.Items.Cast<TeammateModel>().FirstOrDefault(i => i.id == model.teammate_id);
            if (teammateItem != null)
            {
                teammateSelect = teammateItem;
                teammate_list.SelectedItem = teammateItem;
            }
            // Income types are matched by the ComboBoxItem Tag text, the same Tag insertItem
            // stores; an unknown value leaves the current selection unchanged.
            var typeItem = input_income_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == model.income_type);
            if (typeItem != null)
            {
                input_income_type.SelectedItem = typeItem;
            }
            input_percent.Value = model.percent;
            input_amount.Text = model.amount.ToString();
            input_income_date.SelectedDateTime = model.income_date;
            input_description.Text = model.description;
        }

        private void btn_insert_new_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A true result means validation failed, so the next form opens only after a save, and
            // that save has already closed this form.
            if (insertItem())
            {
                return;
            }
            // The follow-up form starts in create mode but keeps the same callback, so the opener
            // still refreshes after each save.
            var form = new FormTeammateIncome();
            form.callbackClose = callbackClose;
            Dialog.Show(form);
        }
        protected bool insertItem()
        {
            if (teammateSelect == null)
            {
                MessageBoxC.Show("لطفا کارمند را انتخاب کنید");
                return true;
            }
            // Year 1 catches a default DateTime (0001-01-01) as well as a missing date.
            if (input_income_date.SelectedDateTime == null || input_income_date.SelectedDateTime.Value.Year == 1)
            {
                MessageBoxC.Show("لطفا تاریخ را انتخاب کنید");
                return true;
            }
            var incomeType = input_income_type.SelectedItem as ComboBoxItem;
            // Property names become column names; the date is stored as a "yyyy-MM-dd HH:mm:ss"
            // string and the row is tied to the logged-in user.
            var data = new
            {
                user_id = Auth.userId,
                teammate_id = teammateSelect.id,
                income_type = incomeType.Tag,
                percent = input_percent.Value,
                amount = input_amount.Value,
                income_date = Carbon.convertObjectStr(input_income_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss"),
                description = input_description.Text
            };
            if (formData == null)
            {
                new TeammateIncomeModel().Insert(data);
            }
            else
            {
                formData.update(data);
            }
            if(callbackClose != null)
            {
                callbackClose();
            }
            // Closes the hosting dialog; returning false tells callers the record was saved.
            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void teammate_list_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void btn_new_teannate_click(object sender, System.Windows.RoutedEventArgs e)
        {
            var form = new FormTeammate();
            // Reloads the teammate list after the new-teammate dialog saves, so the new teammate
            // becomes selectable here.
            form.callbackClose = getTeammateList;
            Dialog.Show(form);
        }

        private void select_teammate_click(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Deselection events carry no added item and leave the previous teammateSelect in
            // place.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            teammateSelect = e.AddedItems[0] as TeammateModel;
        }
    }
}
