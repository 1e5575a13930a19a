/*
 * A bordered form that creates or edits a notebook group. The constructor fills the title and
 * description boxes when it is given an existing group. The insert button needs a non-empty title.
 * It then either inserts a new row owned by the logged-in user or updates the existing row by id.
 * Finally it runs the optional close callback and closes the hosting window through HandyControl's
 * Close command.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Interactivity;
using Modules.NoteBook.Model;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Modules.NoteBook.Views.Group
{
    public partial class FormGroup : Border
    {
        protected NoteBookGroup noteBookGroup;
        public Action  callbackClose;

        public FormGroup(object group = null)
        {
            InitializeComponent();
            // A null argument stays null and means create mode; a non-null object of another type
            // makes this cast throw InvalidCastException.
            noteBookGroup = (NoteBookGroup)group;
            if(noteBookGroup != null)
            {
                input_title.Text = noteBookGroup.title;
                input_dic.Text = noteBookGroup.dic;
            }
            
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(input_title.Text))
            {
                MessageBoxC.Show("عنوان الزامی است");
                return;
            }


            if (noteBookGroup == null)
            { 
                new NoteBookGroup().Insert(
               new
               {
                   user_id = Login.Auth.userId,
                   title = input_title.Text,
                   dic = input_dic.Text
               }
               );
            }
            else
            {
                // Edit mode changes only title and dic, so user_id keeps its original value.
                new NoteBookGroup().Query().Where("id", noteBookGroup.id).Update(
                new
                {
                    title = input_title.Text,
                    dic = input_dic.Text
                });
            }

            // The callback runs before the close command, while this form is still open.
            if (callbackClose != null)
            {
                callbackClose();
            }

            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
   
        }
    }
}
