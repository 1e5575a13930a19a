/*
 * Edits one SMS group in a dialog. A static group's members are listed and edited by hand, while a
 * dynamic group's members come from a chosen recipient source and filter. The constructor fills
 * the controls from the group's stored source key and filter JSON, then sets loaded so that later
 * filter_changed events rebuild the list through loadMembers. Saving writes the title plus either
 * the source and filter JSON or the member list, then closes the dialog and invokes callbackClose.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;
using HandyControl.Interactivity;
using Modules.PhoneBook.Model;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsGroupForm : Border
    {
        public Action callbackClose;
        private readonly SmsGroupModel group;
        private readonly ObservableCollection<Recipient> members = new();
        /// <summary>
        /// Stays false while the constructor sets the source, category and request-type selections.
        /// Change events raised during that setup therefore do not reload the member list before
        /// every control holds its stored value.
        /// </summary>
        private readonly bool loaded;

        private bool isDynamic => group.type == "dynamic";

        public SmsGroupForm(SmsGroupModel group) {
            InitializeComponent();
            this.group = group;
            box_title.title = "گروه «" + group.title + "» (" + group.type_label + ")";
            input_title.Text = group.title;
            itemsGrid.ItemsSource = members;

            if (isDynamic) {
                panel_dynamic.Visibility = Visibility.Visible;
                col_remove.Visibility = Visibility.Collapsed; // اعضای پویا از فیلتر می‌آیند
                RecipientFilter f = RecipientFilter.fromJson(group.filter_json);

                input_source.ItemsSource = RecipientSources.all;
                input_source.SelectedItem = RecipientSources.find(group.source_key);

                // A placeholder category with id 0 heads the list. currentFilter maps a non-int
                // selection to the same 0, so both no selection and the placeholder give
                // PhoneBookCatId 0.
                var cats = new List<PhoneBookCat> { new() { id = 0, title = "همه‌ی دسته‌ها" } };
                cats.AddRange(new PhoneBookCat().Query().OrderBy("title").Get<PhoneBookCat>());
                input_phonebook_cat.ItemsSource = cats;
                input_phonebook_cat.SelectedValue = f.PhoneBookCatId;
                input_request_type.SelectedValue = f.RequestType ?? "";
                input_only_active.IsChecked = f.OnlyActive;
            } else {
                panel_static.Visibility = Visibility.Visible;
            }
            loaded = true;
            loadMembers();
        }

        private IRecipientSource selectedSource => input_source.SelectedItem as IRecipientSource;

        /// <summary>
        /// Builds the filter from the controls each time it is called. An unchecked or
        /// indeterminate checkbox gives OnlyActive false, and a non-string request type gives null.
        /// </summary>
        private RecipientFilter currentFilter() => new() {
            OnlyActive = input_only_active.IsChecked == true,
            RequestType = input_request_type.SelectedValue as string,
            PhoneBookCatId = input_phonebook_cat.SelectedValue is int n ? n : 0
        };

        private void loadMembers() {
            members.Clear();
            IEnumerable<Recipient> rows;
            if (isDynamic) {
                string key = selectedSource?.Key;
                // The request-type panel shows only for the source key requests, and the category
                // picker only for phonebook. With no source selected, both are hidden and the list
                // is empty.
                panel_request_filter.Visibility = key == "requests" ? Visibility.Visible : Visibility.Collapsed;
                input_phonebook_cat.Visibility = key == "phonebook" ? Visibility.Visible : Visibility.Collapsed;
                rows = selectedSource == null ? new List<Recipient>()
                    : MobileHelper.clean(selectedSource.Fetch(currentFilter())).Items;
            } else {
                // Static members are shown as stored, without passing through MobileHelper.clean
                // as the dynamic rows do.
                rows = group.recipients();
            }
            foreach (Recipient recipient in rows) {
                members.Add(recipient);
            }
            updateCount();
        }
        private void updateCount() => label_count.Text = "تعداد اعضا: " + members.Count;

        private void filter_changed(object sender, RoutedEventArgs e) {
            if (loaded) {
                loadMembers();
            }
        }

        private void btn_remove_click(object sender, RoutedEventArgs e) {
            if ((sender as Button).DataContext is Recipient recipient) {
                members.Remove(recipient);
                updateCount();
            }
        }
        private void btn_add_click(object sender, RoutedEventArgs e) {
            string[] lines = (input_manual.Text ?? "").Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var added = lines.Select(line => {
                // Each line splits at its first comma, Arabic comma or tab into two trimmed parts,
                // which become the third and fourth Recipient arguments. For example "a, b" gives
                // "a" and "b". A line with no separator passes null and the whole trimmed line.
                string[] parts = line.Split(new[] { ',', '،', '\t' }, 2);
                return parts.Length == 2
                    ? new Recipient(null, 0, parts[0].Trim(), parts[1].Trim())
                    : new Recipient(null, 0, null, line.Trim());
            });
            var existing = new HashSet<string>(members.Select(m => m.Mobile));
            MobileHelper.CleanResult cleaned = MobileHelper.clean(added);
            // existing.Add returns false for a mobile already in the list or repeated earlier in
            // the same paste, so each cleaned number is added once.
            foreach (Recipient recipient in cleaned.Items.Where(r => existing.Add(r.Mobile))) {
                members.Add(recipient);
            }
            if (cleaned.Invalid > 0) {
                MessageBoxC.Show(cleaned.Invalid + " مورد شماره‌ی موبایل معتبر نداشت");
            }
            // The box is cleared even when some lines were rejected, so invalid entries are
            // reported only by their count.
            input_manual.Text = "";
            updateCount();
        }
        private void btn_save_click(object sender, RoutedEventArgs e) {
            string title = (input_title.Text ?? "").Trim();
            if (title == "") {
                MessageBoxC.Show("نام گروه الزامی می باشد");
                return;
            }
            if (isDynamic) {
                if (selectedSource == null) {
                    MessageBoxC.Show("منبع گروه را انتخاب کنید");
                    return;
                }
                group.update(new {
                    title = title,
                    source_key = selectedSource.Key,
                    filter_json = currentFilter().toJson()
                });
            } else {
                group.update(new { title = title });
                group.saveMembers(members);
            }
            // The dialog is closed before callbackClose runs, so a caller such as the group list
            // reloads afterwards.
            ControlCommands.Close.Execute(this, this);
            callbackClose?.Invoke();
        }
    }
}
