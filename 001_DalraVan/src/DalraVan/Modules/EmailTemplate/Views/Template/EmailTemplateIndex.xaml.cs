/*
 * Page that lists stored EmailTemplateModel records newest first, optionally filtered by name. Its
 * buttons create, edit, clone and delete templates, and open the default-settings form. Each
 * template dialog it opens gets refreshItems as its close callback, so the grid reloads after a
 * save. Delete and clone reload the grid directly.
 */
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.EmailTemplate.Views.Setting;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    /// <summary>
    /// Interaction logic for EmailTemplateIndex.xaml
    /// </summary>
    public partial class EmailTemplateIndex : Page
    {
        /// <summary>
        /// Text from the search bar; empty means no name filter.
        /// </summary>
        protected string search = "";

        public EmailTemplateIndex()
        {
            InitializeComponent();
            refreshItems();
        }

        private void btn_new_click(Object sender, RoutedEventArgs e)
        {
            EmailTemplateForm form = new EmailTemplateForm();
            form.callbackClose = refreshItems;
            Dialog.Show(form);
        }

        protected void refreshItems()
        {
            // When adds the LIKE filter only for a non-empty search, so search "rent" matches any
            // name containing "rent". Results are ordered by id, descending.
            itemsGrid.ItemsSource = new EmailTemplateModel().Query().When(search != "", q => q.WhereLike("name", "%" + search + "%")).OrderByDesc("id").Get<EmailTemplateModel>();
        }

        private void btn_item_del_click(Object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            EmailTemplateModel item = btn.DataContext as EmailTemplateModel;

            MessageBoxResult result = HandyControl.Controls.MessageBox.Show(
                "آیا از حذف این قالب مطمئن هستید  (" + item.name + ")",
                "حذف قالب",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );
            if (result != MessageBoxResult.Yes) return;
            item.delete();
            refreshItems();
        }

        private void btn_item_edit_click(Object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            EmailTemplateModel item = btn.DataContext as EmailTemplateModel;
            EmailTemplateForm form = new EmailTemplateForm(item);
            form.callbackClose = refreshItems;
            Dialog.Show(form);
        }

        private void btn_item_clone_click(Object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            EmailTemplateModel item = btn.DataContext as EmailTemplateModel;
            // cloneName supplies the proposed name shown in the confirmation before anything is
            // copied.
            string name = item.cloneName();
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show(
                "یک نسخه ی جدید با نام (" + name + ") ساخته شود؟",
                "کپی قالب",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );
            if (result != MessageBoxResult.Yes) return;
            EmailTemplateModel clone = item.cloneTemplate(name);
            // The grid refreshes before the null check, so it updates even when cloneTemplate
            // returns null; a non-null clone is then opened for editing.
            refreshItems();
            if (clone == null) return;
            EmailTemplateForm form = new EmailTemplateForm(clone);
            form.callbackClose = refreshItems;
            Dialog.Show(form);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            search = e.Info;
            refreshItems();
        }

        private void btn_edit_default_click(object sender, RoutedEventArgs e)
        {
            EmailTemlateSettingForm from = new EmailTemlateSettingForm();
            Dialog.Show(from);
        }
    }
}
