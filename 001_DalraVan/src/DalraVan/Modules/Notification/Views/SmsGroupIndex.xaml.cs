/*
 * Shows every SMS group, sorted by title, with its member count. A group can be opened in
 * SmsGroupForm for editing, or deleted together with its members after confirmation. Edits and
 * deletes reload the list, and unloading the view invokes callbackClose.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsGroupIndex : Border
    {
        public Action callbackClose;

        public SmsGroupIndex() {
            InitializeComponent();
            Unloaded += (s, e) => { callbackClose?.Invoke(); };
            refresh();
        }

        private void refresh() {
            // Each count is the number of the group's recipients left after MobileHelper.clean,
            // stored as text. A group whose stored numbers fail cleaning therefore shows fewer
            // members than it holds.
            itemsGrid.ItemsSource = new SmsGroupModel().Query().OrderBy("title")
                .Get<SmsGroupModel>().Select(g => new Row {
                    group = g,
                    count = MobileHelper.clean(g.recipients()).Items.Count.ToString()
                }).ToList();
        }

        private SmsGroupModel rowGroup(object sender) => ((sender as Button).DataContext as Row).group;
        private void btn_edit_click(object sender, RoutedEventArgs e) {
            var form = new SmsGroupForm(rowGroup(sender));
            // Passing refresh as the form's close callback reloads the counts after a save.
            form.callbackClose = refresh;
            Dialog.Show(form);
        }
        private void btn_delete_click(object sender, RoutedEventArgs e) {
            SmsGroupModel group = rowGroup(sender);
            MessageBoxC.ShowYesNo("گروه «" + group.title + "» حذف شود؟", () => {
                group.deleteWithMembers();
                refresh();
            });
        }

        // نوع محاسبه‌ای ردیف برای نمایش در جدول
        private class Row
        {
            /// <summary>
            /// Wraps a group for binding: title and type_label read through to it, and count holds
            /// the precomputed member count.
            /// </summary>
            public SmsGroupModel group;
            public string title => group.title;
            public string type_label => group.type_label;
            public string count { get; set; }
        }
    }
}
