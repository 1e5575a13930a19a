/*
 * Dialog that adds a category to a group or renames an existing one. The constructor keeps the
 * group and, when given, the category, and prefills the title from it. Both button handlers call
 * insertCat, which inserts a row carrying the group's id when noteBookCat is null and otherwise
 * updates that category's title by id. One handler then closes the window; the other clears the
 * title and stays open.
 */
using Modules.NoteBook.Model;
using DalraVan.Modules.Core.Classes;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.NoteBook.Views.Cat
{
    /// <summary>
    /// Interaction logic for FormCat.xaml
    /// </summary>
    public partial class FormCat : Window
    {
        NoteBookGroup noteBookGroup;
        NoteBookCat noteBookCat;
        public FormCat(object item,object cat=null)
        {
            InitializeComponent();
            // Passing null for cat leaves noteBookCat null, which is insert mode; an argument of
            // any other type throws InvalidCastException here.
            noteBookGroup =(NoteBookGroup)item;
            noteBookCat = (NoteBookCat)cat;
            if (noteBookCat != null)
            {
                this.input_title.Text = noteBookCat.title;
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            insertCat();
            // Close runs even when insertCat rejected an empty title, so the window then closes
            // without saving.
            this.Close();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            insertCat();
            this.input_title.Text = "";
            // Back to insert mode, so the next title adds a category instead of renaming this one.
            noteBookCat = null;
        }
        protected void insertCat()
        {
            if (String.IsNullOrEmpty(input_title.Text))
            {
                MessageBoxC.Show("عنوان الزامی است");
                return;
            }
            if (noteBookCat == null)
            {
                if (this.input_title.Text != "")
                {
                    new NoteBookCat().Insert(new
                    {
                        group_id = noteBookGroup.id,
                        title = this.input_title.Text
                    });
                }
            }
            else
            {
                new NoteBookCat().Query().Where("id", noteBookCat.id)
                    .Update(new
                    {
                        title = this.input_title.Text
                    });
            }
        }
    }
}
