/*
 * Page for one note group, showing its categories, the notes of the selected category, and editors
 * for a note's title, body and date. Two fields hold the current selection. refreshCats picks the
 * highest-id category and hands it to refreshItems, which stores it in noteBookCat and selects
 * that category's highest-id note. list_item_SelectionChanged then copies the note into
 * noteBookItem and the editors. Button handlers act on these fields, write to the database and
 * reload the affected list, so after each change the selection returns to the highest-id row.
 */
using Modules.NoteBook.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.NoteBook.Views.Cat;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.NoteBook.Views.Item
{
    /// <summary>
    /// Interaction logic for ItemIndex.xaml
    /// </summary>
    public partial class ItemIndex : Page
    {
        NoteBookGroup noteBookGroup;
        NoteBookCat noteBookCat;
        NoteBookItem noteBookItem;
        public ItemIndex(NoteBookGroup item)
        {
            InitializeComponent();
            noteBookGroup = item;
            label_group_title.Content = item.title;
            refreshCats();
        }
        /// <summary>
        /// Starts a repeating 30-second timer (30000 ms) that writes the editors back to the
        /// selected note. Elapsed fires on a thread-pool thread, so the save goes to the UI thread
        /// through Dispatcher.Invoke because it reads the input controls. Each call starts a
        /// separate timer.
        /// </summary>
        protected void autoSave()
        {
            System.Timers.Timer timer = new System.Timers.Timer(TimeSpan.FromSeconds(30).TotalMilliseconds);
            timer.AutoReset = true;
            
            void executionAutoSave(object sender, ElapsedEventArgs e)
            {
                // Here the date is sent as a formatted string built from the picker's value.
                new NoteBookItem().Query()
                    .Where("id",noteBookItem.id)
                    .Update(new
                    {
                        title = this.input_item_title.Text,
                        body = this.input_item_body.Text,
                        date = Carbon.convertObjectStr(this.input_item_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss")
                    });
            }
            timer.Elapsed += (sender, e) =>
            {
                // Ticks while no note is selected do nothing; this check runs on the timer thread
                // before dispatching.
                if (noteBookItem == null) return;
                Application.Current.Dispatcher.Invoke(() => executionAutoSave(sender, e));
            };
            timer.Start();
        }
        protected void refreshCats()
        {
            // Descending id order puts the highest id first, which is the row selected below.
            var catList = new NoteBookCat().Query().Where("group_id", noteBookGroup.id).OrderByDesc("id").Get<NoteBookCat>();

            list_cat.ItemsSource = catList;
            // With no categories the note list is emptied and no category or note stays selected.
            if (catList.Count() != 0)
            {
                list_cat.SelectedValue = catList.First();
                refreshItems(catList.First());
            }
            else
            {
                noteBookCat = null;
                noteBookItem = null;
                list_item.ItemsSource = null;
                this.input_item_title.Text = "";
                this.input_item_body.Text = "";
            }

        }
        protected void refreshItems(NoteBookCat cat)
        {
            noteBookCat = cat;
            var noteBookItems = new NoteBookItem().Query().Where("cat_id", cat.id).OrderByDesc("id").Get<NoteBookItem>();
            list_item.ItemsSource = noteBookItems;
            if (noteBookItems.Count() != 0)
            {
                // Setting the selection raises list_item_SelectionChanged, which fills
                // noteBookItem and the editors; the else branch clears them by hand because no
                // item is added there.
                list_item.SelectedValue = noteBookItems.First();
            }
            else
            {
                noteBookItem = null;
                this.input_item_title.Text = "";
                this.input_item_body.Text = "";
            }

        }
        private void btn_new_cat_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the form closes, so refreshCats sees whatever it saved.
            new FormCat(noteBookGroup, null).ShowDialog();
            refreshCats();
        }

        private void list_cat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events that carry no added item, such as those raised when a list is
            // emptied, are ignored rather than indexing an empty collection.
            if(e.AddedItems.Count == 0) return;
            refreshItems((NoteBookCat)e.AddedItems[0]);
        }

        private void brn_new_note_Click(object sender, RoutedEventArgs e)
        {
            // noteBookCat is null when refreshCats found no categories in this group.
            if (noteBookCat == null)
            {
                HandyControl.Controls.MessageBox.Show("لطفا دسته بندی خود ایجاد کنید","اخطار");
                return;
            }
            // Inserts a placeholder note stamped with the current time; the reload below selects
            // the category's highest-id note into the editors.
            new NoteBookItem().Insert(new
            {
                cat_id = noteBookCat.id,
                group_id = noteBookGroup.id,
                title = "یادداشت جدید",
                body = "توضیحات",
                date = Carbon.NowStr("yyyy-MM-dd HH:mm:ss")
            });
            refreshItems(noteBookCat);
            input_item_title.Focus();
        }

        private void list_item_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0) return;
            NoteBookItem item = (NoteBookItem)e.AddedItems[0];
            noteBookItem = item;
            this.input_item_title.Text = item.title;
            this.input_item_body.Text = item.body;
            this.input_item_date.SelectedDateTime = item.date;
        }

        private void brn_item_note_Click(object sender, RoutedEventArgs e)
        {
            if(noteBookItem == null)
            {
                HandyControl.Controls.MessageBox.Show("لطفا یادداشت خود انتخاب کنید", "اخطار");
                return;
            }
            // Stores the editor values under the selected note's id; the reload then reselects the
            // highest-id note, which may not be the one just saved.
            new NoteBookItem().Query().Where("id", noteBookItem.id)
                .Update(new {
                    title = this.input_item_title.Text,
                    body = this.input_item_body.Text,
                    date = this.input_item_date.SelectedDateTime.Value });
            refreshItems(noteBookCat);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            if (noteBookItem == null)
            {
                HandyControl.Controls.MessageBox.Show("لطفا یادداشت خود انتخاب کنید","اخطار");
                return;
            }
            var select = HandyControl.Controls.MessageBox.Show("آیا از حذف این یادداشت مطمئن هستید", "حذف یادداشت", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (select == MessageBoxResult.Yes)
            {
                // The reload selects another item, or clears noteBookItem when the category is empty.
                new NoteBookItem().Query().Where("id", noteBookItem.id).Delete();
                refreshItems(noteBookCat);
            }
        }

        private void btn_cat_del_click(object sender, RoutedEventArgs e)
        {
            // The category comes from the clicked button's DataContext, that row's item, which can
            // differ from the selected noteBookCat.
            Button obj = (Button)sender;
            NoteBookCat uNoteBookGroup = (NoteBookCat)obj.DataContext;
            var select = HandyControl.Controls.MessageBox.Show("آیا از حذف این دسته بندی مطمئن هستید", "حذف دسته بندی", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (select == MessageBoxResult.Yes)
            {
                var model = new NoteBookCat();
                model.deleteById(uNoteBookGroup.id);
                // refreshCats then selects the highest-id remaining category.
                refreshCats();
            }
        }

        private void btn_cat_edit_click(object sender, RoutedEventArgs e)
        {
            Button obj = (Button)sender;
            NoteBookCat uNoteBookCat = (NoteBookCat)obj.DataContext;

            // Passing the row's category opens FormCat in rename mode for that category rather
            // than for the selected one.
            new FormCat(noteBookGroup, uNoteBookCat).ShowDialog();
            refreshCats();
        }
    }
}
