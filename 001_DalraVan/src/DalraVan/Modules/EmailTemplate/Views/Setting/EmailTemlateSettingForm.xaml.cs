/*
 * Edits the email-template settings by reading six text fields and a logo path from `SettingModel`
 * into the form, then writing them back when the user saves. The logo is picked through a file
 * dialog and only previewed at first. On save, it is copied into the app's asset folder and that
 * copy's path is stored. The stored logo is shown again when the form opens next.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Setting.Model;
using HandyControl.Interactivity;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DalraVan.Modules.EmailTemplate.Views.Setting
{
    /// <summary>
    /// Interaction logic for EmailTemlateSettingForm.xaml
    /// </summary>
    public partial class EmailTemlateSettingForm : Border
    {

        /// <summary>
        /// Holds the source path of a newly picked logo. It stays "" until the user picks one, and
        /// an empty value leaves the stored logo unchanged.
        /// </summary>
        protected string _logo = "";
        /// <summary>
        /// This is the relative target folder for copied logos, passed to `FileSystem.copy`.
        /// </summary>
        protected string asset = "assets\\email-template\\";

        public EmailTemlateSettingForm()
        {
            InitializeComponent();
            input_trade_id.Text = SettingModel.get("EmailTemplate_trade_id");
            input_id_real_estate_agent.Text = SettingModel.get("EmailTemplate_id_real_estate_agent");
            input_hologram_series.Text = SettingModel.get("EmailTemplate_hologram_series");
            input_union_phone_number.Text = SettingModel.get("EmailTemplate_union_phone_number");
            input_trade_union_address.Text = SettingModel.get("EmailTemplate_trade_union_address");
            input_estate_name.Text = SettingModel.get("EmailTemplate_estate_name");
            string logoPath = SettingModel.get("EmailTemplate_logo");
            // The image is shown only if the stored path exists, so a missing or unset logo leaves
            // the preview empty.
            if (FileSystem.exists(logoPath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // `OnLoad` reads the whole image when `EndInit` is called and then releases the
                // file. This lets a later save overwrite `logo.*` in place.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new System.Uri(FileSystem.path(logoPath));
                bitmap.EndInit();
                img_logo.Source = bitmap;
            }

        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            SettingModel.set("EmailTemplate_trade_id", input_trade_id.Text);
            SettingModel.set("EmailTemplate_id_real_estate_agent", input_id_real_estate_agent.Text);
            SettingModel.set("EmailTemplate_hologram_series", input_hologram_series.Text);
            SettingModel.set("EmailTemplate_union_phone_number", input_union_phone_number.Text);
            SettingModel.set("EmailTemplate_trade_union_address", input_trade_union_address.Text);
            SettingModel.set("EmailTemplate_estate_name", input_estate_name.Text);
            if (_logo != "")
            {
                // The copy is always named "logo" and keeps the source's extension. For example,
                // `C:\pics\brand.png` becomes `assets\email-template\logo.png`, with overwrite
                // enabled so it replaces any earlier logo that has the same extension.
                string newFile = asset + "logo" + System.IO.Path.GetExtension(_logo);
                FileSystem.copy(_logo, newFile, true);
                SettingModel.set("EmailTemplate_logo", newFile);
            }
            // Closes the hosting HandyControl dialog only after all settings have been written.
            ControlCommands.Close.Execute(this, this);
        }

        private void btn_logo(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image Files|*.jpg;*.jpeg;*.png;";
            // `ShowDialog` returns a nullable bool, and a cancelled or closed dialog counts as
            // false, which leaves `_logo` unchanged.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                _logo = dialog.FileName;
                img_logo.Source = new BitmapImage(new System.Uri(_logo));
            }
        }
    }
}
