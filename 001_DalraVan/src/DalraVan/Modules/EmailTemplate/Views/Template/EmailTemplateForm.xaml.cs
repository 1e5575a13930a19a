/*
 * Dialog that creates or edits an EmailTemplateModel together with its bands
 * (EmailTemplateItemModel). The model is the DataContext, items is the editable band list, and
 * bands deleted in the UI wait in itemRemove until save. The template body is a base64 .docx.
 * Opening Word writes it to a working file named in tempPath, and later reads (save, placeholder
 * check, reopening Word) prefer that file so edits made in Word are picked up. Adding and editing
 * bands go through BandGharardadForm, whose callback rejects a second system band with the same
 * system_key. Saving writes the model, then each band with the model's id, then deletes removed
 * bands.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.EmailTemplate.Views.Setting;
using HandyControl.Controls;
using HandyControl.Interactivity;
using Modules.Login;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Words.NET;
using static System.Net.WebRequestMethods;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    /// <summary>
    /// Interaction logic for EmailTemplateForm.xaml
    /// </summary>
    public partial class EmailTemplateForm : Border
    {
        /// <summary>
        /// Called after a successful save, before the dialog closes; the index page passes its
        /// refresh here.
        /// </summary>
        public Action callbackClose;

        EmailTemplateModel model = new EmailTemplateModel();
        public ObservableCollection<EmailTemplateItemModel> items { get; set; } = new ObservableCollection<EmailTemplateItemModel>();
        /// <summary>
        /// Only entries with a non-zero id (already stored) are deleted on save; unsaved ones are
        /// simply dropped.
        /// </summary>
        public ObservableCollection<EmailTemplateItemModel> itemRemove { get; set; } = new ObservableCollection<EmailTemplateItemModel>();
        /// <summary>
        /// Relative name of the Word working file, empty until btn_open_word runs; once set, its
        /// content overrides model.body wherever the body is read.
        /// </summary>
        public string tempPath = "";

        public EmailTemplateForm(EmailTemplateModel item = null)
        {
            InitializeComponent();

            setSizeWindow();

            if (item != null)
            {
                model = item;
            }
            // id 0 means an unsaved template, so there are no stored bands to load.
            if (model.id != 0)
            {
                foreach (EmailTemplateItemModel itm in model.items())
                {
                    items.Add(itm);
                }
            }

            if (string.IsNullOrWhiteSpace(model.font))
            {
                // ملاحظه مستندات قدیمی بدون فونت
                model.font = "Vazirmatnfa";
            }
            this.DataContext = model;
        }

        // فونت قالب را روی همهٔ بندها اعمال می‌کند
        private void btn_apply_font_click(object sender, RoutedEventArgs e)
        {
            string font = model.fontOrDefault();
            int changed = 0;
            // Only bodies that applyFontToBody actually changes are counted, so the message
            // reports none when no band uses the Vazirmatn font.
            foreach (EmailTemplateItemModel itm in items)
            {
                string newBody = applyFontToBody(itm.body, font);
                if (newBody != itm.body)
                {
                    itm.body = newBody;
                    changed++;
                }
            }
            MessageBoxC.Show(changed == 0
                ? "بندی با فونت وزیر برای تغییر پیدا نشد"
                : "فونت " + changed + " بند تغییر کرد؛ برای ثبت، ذخیره کنید");
        }

        // فونت وزیر را در بدن بند با فونت انتخاب‌شده جایگزین می‌کند
        public static string applyFontToBody(string body, string font)
        {
            if (string.IsNullOrEmpty(body)) return body;
            // Matches a "fontFamily": "Vazirmatn" or "Vazirmatnfa" pair, allowing whitespace
            // around the colon, and swaps only the font name. For example, "fontFamily":
            // "Vazirmatnfa" with font Tahoma becomes "fontFamily": "Tahoma"; other font names are
            // left alone.
            return Regex.Replace(
                body,
                "(\"fontFamily\"\\s*:\\s*\")Vazirmatn(fa)?(\")",
                m => m.Groups[1].Value + font + m.Groups[3].Value);
        }

        public void setSizeWindow()
        {
            // window_size defaults to "1" and scales the whole form uniformly, so 1.25 enlarges it
            // by a quarter; double.Parse throws on a non-numeric value.
            double size = double.Parse(DalraVan.Modules.Setting.Model.SettingLocalModel.get("window_size", "1"));
            ScaleTransform sizeW = new ScaleTransform(size, size);
            EmailTemplateFormEl.LayoutTransform = sizeW;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            // Only a null name is rejected here.
            if (model.name == null)
            {
                MessageBoxC.Show("نام صفحه را وارد کنید");
                return;
            }
            model.user_id = Auth.userId;
            if (tempPath != "")
            {
                // Pulls the Word-edited file back into the model so the saved body includes the
                // last Word session's edits.
                model.body = FileSystem.readAllBytesToString(tempPath);
            }
            // The bands read model.id only after the model is saved, so this order matters for a
            // new template whose id starts at 0.
            model.save<EmailTemplateModel>();
            foreach (EmailTemplateItemModel item in items)
            {
                item.email_template_id = model.id;
                item.save<EmailTemplateItemModel>();
            }

            foreach (EmailTemplateItemModel item in itemRemove)
            {
                if (item.id != 0)
                {
                    item.delete();
                }
            }

            if (callbackClose != null)
            {
                callbackClose();
            }

            ControlCommands.Close.Execute(this, this);
        }

        private void template_change(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btn_open_word(Object sender, RoutedEventArgs e)
        {
            ComboBoxItem item = input_type.SelectedItem as ComboBoxItem;
            string body = model.body;
            // An earlier Word session may hold edits not yet saved to the model.
            if (tempPath != "")
            {
                try
                {
                    body = FileSystem.readAllBytesToString(tempPath);
                }
                catch
                {
                    // فایل موقت قابل خواندن نیست؛ بر اساس بدن ذخیره‌شده حل می‌شود
                }
            }
            if (item == null)
            {
                System.Windows.MessageBox.Show("لطفا نوع قالب خود را انتخاب کنید");
                return;
            }
            // With no stored or edited body, a bundled starter docx is used: rent_1 when the
            // selected type's Tag is "rent", otherwise sale_1.
            if (body == null || body == "")
            {
                if ((item.Tag as string) == "rent")
                {
                    body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\rent_1.docx");
                }
                else
                {
                    body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\sale_1.docx");
                }
            }
            // Body must be base64 text; anything else makes Convert.FromBase64String throw
            // FormatException.
            byte[] bytes = Convert.FromBase64String(body);
            using (MemoryStream stream = new MemoryStream(bytes))
            using (DocX doc = DocX.Load(stream))
            {
                // The same file name is reused each time, so reopening overwrites the previous
                // working copy, whose content was already read into body above.
                tempPath = "trash-email-temp-edit.docx";
                string path = FileSystem.path(tempPath, false);
                doc.SaveAs(path);
                // UseShellExecute opens the .docx with the app the system associates with it; the
                // method returns without waiting for that app to close.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
        }

        private void btn_del_item_click(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            EmailTemplateItemModel target = (EmailTemplateItemModel)btn.DataContext;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این رکورد مطمئن هستید", "حذف رکورد", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            // Deletion from storage is deferred until the form is saved.
            itemRemove.Add(target);
            items.Remove(target);
        }

        private void btn_edit_item_click(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            EmailTemplateItemModel target = (EmailTemplateItemModel)btn.DataContext;
            // The band dialog works on a clone, so the original item stays unchanged unless the
            // callback replaces it.
            EmailTemplateItemModel newItem = target.Clone() as EmailTemplateItemModel;
            BandGharardadForm form = new BandGharardadForm(
                newItem,
                model.type,
                hasPartiesPlaceholder(),
                model.fontOrDefault()
            );
            form.callbackClose = (w) =>
            {
                // target is passed as ignore so the edited band is not counted as a duplicate of
                // itself.
                if (hasOtherSystemBand(w, target)) return;
                int idx = items.IndexOf(target);
                // Replacing by index keeps the list order, with the clone taking the original's
                // place.
                items[idx] = w;
            };

            Dialog.Show(form);
        }

        private void btn_new_band_click(Object sender, RoutedEventArgs e)
        {
            EmailTemplateItemModel newItem = new EmailTemplateItemModel();
            BandGharardadForm form = new BandGharardadForm(
                newItem,
                model.type,
                hasPartiesPlaceholder(),
                model.fontOrDefault()
            );
            form.callbackClose = (w) =>
            {
                if (hasOtherSystemBand(w)) return;
                items.Add(w);
            };

            Dialog.Show(form);
        }

        // قالب فعلی (فایل موقت در حال ویرایش یا بدن ذخیره‌شده) حاوی جایگذار طرفین هست یا نه
        protected bool hasPartiesPlaceholder()
        {
            string body = model.body;
            if (tempPath != "")
            {
                try
                {
                    body = FileSystem.readAllBytesToString(tempPath);
                }
                catch
                {
                    // فایل موقت قابل خواندن نیست؛ بر اساس بدن ذخیره‌شده حل می‌شود
                }
            }
            // The result is handed to BandGharardadForm when a band dialog opens.
            return BandSystem.templateHasPlaceholder(body, "band_parties");
        }

        // بند سامانه‌ای تکراری در یک قالب مجاز نیست
        protected bool hasOtherSystemBand(EmailTemplateItemModel item, EmailTemplateItemModel ignore = null)
        {
            if (item == null || !item.isSystem) return false;
            // The object casts force reference comparison, so only the exact item being edited is
            // skipped, even if the model type defines its own equality.
            bool duplicate = items.Any(q => q.isSystem && q.system_key == item.system_key && (object)q != (object)ignore);
            if (duplicate)
            {
                MessageBoxC.Show("برای این قالب، بند «" + item.system_label + "» از قبل ثبت شده است");
            }
            return duplicate;
        }
    }
}
