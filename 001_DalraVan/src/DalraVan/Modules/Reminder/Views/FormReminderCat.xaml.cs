/*
 * Window that creates or renames a reminder category, with the title as its only input and the
 * logged-in user recorded as owner. With no item passed it inserts a row; with an item it updates
 * that row by its id.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Reminder.Model;
using Modules.Login;
using SqlKata.Execution;
using System.Windows;

namespace DalraVan.Modules.Reminder.Views
{
    /// <summary>
    /// Interaction logic for FormReminderCat.xaml
    /// </summary>
    public partial class FormReminderCat : Window
    {
        private ReminderCat? reminderCat = null;
        public FormReminderCat(ReminderCat? item = null)
        {
            InitializeComponent();
            reminderCat = item;
            if (reminderCat != null)
            {
                input_title.Text = item.title;
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when the save passed validation.
            if(insertCat())
            {
                Close();
            }
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            // "Save and new": the form is cleared and reminderCat set to null even if validation
            // failed, so the next save inserts a new category instead of updating the same one.
            insertCat();
            input_title.Text = "";
            reminderCat = null;
        }

        protected bool insertCat()
        {
            // Only an exactly empty title is rejected; a title of spaces passes.
            if(input_title.Text == "")
            {
                MessageBoxC.Show("لطفا عنوان را پر کنید");
                return false;
            }
            var insertData = new { 
                title = input_title.Text,
                user_id = Auth.userId
            };
            if (reminderCat == null)
            {
                new ReminderCat().Insert(insertData);
            }
            else
            {
                new ReminderCat().Query().Where("id",reminderCat.getId())
                    .Update(insertData);
            }
            return true;
        }
    }
}
