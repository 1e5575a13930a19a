/*
 * Edits one line item that belongs to a parent contract record, including its attached files. The
 * constructor fills the category, person and bank account lists before fillForm, because fillForm
 * picks selections out of those lists. Saving validates the fields, writes the item, then handles
 * files, since file paths and links use the item's id, and finally asks the parent to update its
 * status, runs the close callback and closes the dialog. Files live in an observable list for
 * display: new ones carry only a local path and id 0, while removed ones wait in fileRemoves and
 * are deleted from storage only when the form is saved.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.Views.Pepole;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SqlKata.Execution;
using global::Modules.BankAccount.Model;
using DalraVan.Modules.BankAccount.Views;
using DalraVan.Modules.HandyCenter.Controls;
using HandyControl.Interactivity;
using HandyControl.Controls;
using HandyControl.Tools.Extension;

namespace DalraVan.Modules.PeymanKari.Views
{
    /// <summary>
    /// Interaction logic for PaymanKariItemForm.xaml
    /// </summary>
    public partial class PaymanKariItemForm : System.Windows.Controls.Border
    {
        /// <summary>
        /// Bound as DataContext; a fresh model for a new item, or the passed-in item when editing.
        /// </summary>
        private PaymanKariItemModel formData = new();

        /// <summary>
        /// Parent record; its id scopes the person list and is written into the saved item.
        /// </summary>
        private PaymanKariModel currentPaymanKari;
        /// <summary>
        /// Files shown in the form; entries with id 0 are not stored yet and are copied on save.
        /// </summary>
        public ObservableCollection<PaymanKariFileModel> files { get; } = new ObservableCollection<PaymanKariFileModel>();
        /// <summary>
        /// Files the user removed, kept until save so that closing without saving deletes nothing.
        /// </summary>
        public List<PaymanKariFileModel> fileRemoves = new List<PaymanKariFileModel>();
        public Action callbackClose;
        public PaymanKariItemForm(PaymanKariModel paymanKari, PaymanKariItemModel item = null)
        {
            currentPaymanKari = paymanKari;
            if (item != null) {
                formData = item;
            }
            // A new item gets a creation time now; an edited item keeps its stored time, which
            // fillForm then shows in the date picker.
            if (item == null)
            {
                formData.created_at = Carbon.Now();
            }
            InitializeComponent();
            DataContext = formData;
            // These three fill ItemsSource lists that fillForm looks up, so they have to run
            // before it.
            refreshCats();
            refreshPepole();
            refreshAccount();
            fillForm();
        }
        protected void refreshAccount()
        {
            var accounts = new BankAccountModel()
                         .Query()
                         .Get<BankAccountModel>();
            input_bank_account.ItemsSource = accounts;
        }
        /// <summary>
        /// Only people linked to the current parent record are offered.
        /// </summary>
        protected void refreshPepole()
        {
            var pepoles = new PaymanKariPepoleModel()
                         .Query()
                         .Where("peyman_kari_id", currentPaymanKari.id)
                         .Get<PaymanKariPepoleModel>();
            input_pepole.ItemsSource = pepoles;
        }
        private void btn_new_account_click(object sender, RoutedEventArgs e)
        {
            var dialog = new FormBankAccount();
            dialog.callbackClose = refreshAccount;
            Dialog.Show(dialog);
        }
        protected void fillForm()
        {
            // Matches the combo Tag against the stored action; if nothing matches, for example a
            // new item whose action has no matching Tag, the first option is used so onSave always
            // finds an action selected.
            var selectedActionItem = input_action.Items.Cast<ComboBoxItem>().FirstOrDefault(q => q.Tag.ToString() == formData.action.ToString());
            if (selectedActionItem == null)
            {
                selectedActionItem = input_action.Items.Cast<ComboBoxItem>().First();
            }

            input_action.SelectedItem = selectedActionItem;

            //مقدار دهی نوع
            var selectedTypeItem = input_type.Items.Cast<ComboBoxItem>().FirstOrDefault(q => q.Tag.ToString() == formData.type.ToString());
            if (selectedTypeItem == null)
            {
                selectedTypeItem = input_type.Items.Cast<ComboBoxItem>().First();
            }
            input_type.SelectedItem = selectedTypeItem;
            // Left unselected when the stored person id matches no one, such as 0 for an item
            // saved without a person.
            input_pepole.SelectedItem = input_pepole.Items.Cast<PaymanKariPepoleModel>().FirstOrDefault(q => q.id == formData.peyman_kari_pepole_id);

            // id 0 marks an item not yet saved: it defaults to the first bank account and category
            // and today's date, and only stored items load their existing files.
            if (formData.id == 0)
            {
                formData.bank_account = input_bank_account.Items.Cast<BankAccountModel>().FirstOrDefault();
                formData.peyman_kari_cat = input_cat.Items.Cast<PaymanKariCatModel>().FirstOrDefault();
                input_date.SelectedDateTime = DateTime.Now;
            }
            else
            {
                input_date.SelectedDateTime = formData.created_at;
                foreach (var file in formData.files())
                {

                    files.Add(file);
                }
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            onSave();
        }
        /// <summary>
        /// Returns true when validation stops the save and false after a full save and close;
        /// btn_insert_new_Click relies on this to open a follow-up form only after success.
        /// </summary>
        protected bool onSave()
        {
            var selectedType = (ComboBoxItem)input_type.SelectedItem;
            var selectedAction = (ComboBoxItem)input_action.SelectedItem;

            if (selectedType == null)
            {
                DalraVan.Modules.Core.Classes.MessageBoxC.Show("نوع را انتخاب کنید");
                return true;
            }
            if (formData.name == "")
            {
                DalraVan.Modules.Core.Classes.MessageBoxC.Show("نام را وارد کنید");
                return true;
            }
            // An amount of 0 is rejected as missing.
            if (formData.amount == 0)
            {
                DalraVan.Modules.Core.Classes.MessageBoxC.Show("مبلغ را وارد کنید");
                return true;
            }
            formData.type = int.Parse(selectedType.Tag.ToString());
            formData.action = int.Parse(selectedAction.Tag.ToString());
            formData.peyman_kari_id = currentPaymanKari.id;
            // With no person selected the item is stored with person id 0.
            formData.peyman_kari_pepole_id = (input_pepole.SelectedItem as PaymanKariPepoleModel)?.id ?? 0;

            // The picker's date is converted to a "yyyy-MM-dd HH:mm:ss" timestamp before it is
            // stored.
            formData.created_at = Carbon.convertObject(input_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss");
            formData.save<PaymanKariItemModel>();

            // Files are handled after the item is saved because onSaveFiles builds each path and
            // item_id from formData.id.
            onSaveFiles();

            // The parent is asked to update its status after the new or changed amount is stored.
            currentPaymanKari.onUpdateStatus();
            if (callbackClose != null)
            {
                callbackClose();
            }
            ControlCommands.Close.Execute(this, this);
            return false;
        }

        /// <summary>
        /// Deletes queued removals first, then copies each new file into a folder named after the
        /// item id; for item 42 and file a.pdf the stored path is assets\payman-kari\42\a.pdf.
        /// </summary>
        protected void onSaveFiles()
        {
            foreach (PaymanKariFileModel file in fileRemoves)
            {
                file.delete();
            }
            // ToList takes a snapshot because a failed copy removes the file from the observed
            // collection inside the loop.
            foreach (PaymanKariFileModel file in files.Where(i => i.id == 0).ToList())
            {
                string saveDir = $@"assets\payman-kari\{formData.id}";
                file.path = saveDir+@"\"+file.name;
                file.item_id = formData.id;
                bool success = FileSystem.copy(file.pathLocal, file.path, false, true);
                // A file that fails to copy is dropped from the list and never saved, while the
                // rest continue.
                if (success == false)
                {
                    files.Remove(file);
                    continue;
                }
                file.save<PaymanKariFileModel>();
            }
        }

        /// <summary>
        /// Saves, and only on success opens a blank form for the same parent that reuses this
        /// form's close callback; this form is already closed by onSave.
        /// </summary>
        private void btn_insert_new_Click(object sender, RoutedEventArgs e)
        {
            var isError = onSave();
            if (isError) return;
            var form = new PaymanKariItemForm(currentPaymanKari);
            form.callbackClose = callbackClose;
            Dialog.Show(form);
        }

        private void btn_cat_click(object sender, RoutedEventArgs e)
        {
            var dialog = new PaymanKariCatForm();
            dialog.callbackClose = refreshCats;
            Dialog.Show(dialog);
        }
        protected void refreshCats()
        {
            var cats = new PaymanKariCatModel()
                        .Query()
                        .Get<PaymanKariCatModel>();
            input_cat.ItemsSource = cats;
        }

        /// <summary>
        /// The bank account label changes with the action: Tag "1" gets the withdrawal title and
        /// any other value gets the deposit title.
        /// </summary>
        private void input_action_change(object sender, SelectionChangedEventArgs e)
        {
            var selectedActionItem = (ComboBoxItem)input_action.SelectedItem;
            // Can fire during InitializeComponent before the label exists.
            if(label_bank_account == null)
            {
                return;
            }
            if(selectedActionItem.Tag.ToString() == "1")
            {
                label_bank_account.title = "برداشت از حساب";
            }
            else
            {

                label_bank_account.title = "واریز به حساب";
            }
        }

        /// <summary>
        /// Picked files are only listed here with their local path and id 0; onSaveFiles copies and
        /// stores them on save.
        /// </summary>
        private void btn_new_file_click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Multiselect = true
            };
            if(fileDialog.ShowDialog() == true)
            {
                fileDialog.FileNames.ForEach(fileName =>
                {
                    var newFile = new PaymanKariFileModel();
                    newFile.pathLocal = fileName;
                    files.Add(newFile);

                });
            }
        }
        /// <summary>
        /// Removal only updates the lists; nothing is deleted until the form is saved.
        /// </summary>
        private void btn_del_file_click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            PaymanKariFileModel file = (btn.DataContext as PaymanKariFileModel)!;
            var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این فایل مطمئن هستید  ("+ file.name + ")", "حذف فایل", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            fileRemoves.Add(file);
            files.Remove(file);
        }
        /// <summary>
        /// A file that still has a local path is opened from there; otherwise its stored path is
        /// opened, with the second argument set to true.
        /// </summary>
        private void btn_file_view_click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            PaymanKariFileModel file = (btn.DataContext as PaymanKariFileModel)!;
            if (file.pathLocal != null)
            {
                FileSystem.play(file.pathLocal, false);
            }
            else
            {
                FileSystem.play(file.path,true);
            }
        }
        /// <summary>
        /// Does the same as btn_file_view_click when the file's panel itself is clicked.
        /// </summary>
        private void btn_view_file(object sender, MouseButtonEventArgs e)
        {
            UniformSpacingPanel uniformSpacingPanel = (UniformSpacingPanel)sender;
            PaymanKariFileModel file = (uniformSpacingPanel.DataContext as PaymanKariFileModel)!;
            if (file.pathLocal != null)
            {
                FileSystem.play(file.pathLocal, false);
            }
            else
            {
                FileSystem.play(file.path,true);
            }
        }

        /// <summary>
        /// The new person is linked to the current parent before the form opens, and refreshPepole
        /// reloads the parent-scoped list when it closes.
        /// </summary>
        private void btn_new_pepole_click(object sender, RoutedEventArgs e)
        {
            var jamedar = new PaymanKariPepoleModel();
            jamedar.peyman_kari_id = currentPaymanKari.id;
            var form = new PaymanKariPepoleForm(jamedar);
            form.callbackClose = refreshPepole;
            Dialog.Show(form);
        }
    }
}
