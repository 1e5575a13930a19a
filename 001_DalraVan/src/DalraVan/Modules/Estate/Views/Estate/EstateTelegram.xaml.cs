/*
 * Lets the user post one or more estates to Telegram. The constructor loads the templates whose by
 * is "telegram" and selects the first. change_temp renders the selected template once per estate
 * into input_body, and the user can edit the result. btn_send takes that edited text, gathers
 * image paths when the box is checked, and posts on a worker thread behind a loading overlay, then
 * reports the outcome in a message box.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Notification;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Estate
{
    /// <summary>
    /// Twin of EstateSms: renders an estate_social_network template of the "telegram" kind for the
    /// estate(s) and posts it to the configured Telegram channel, with the estates' images when
    /// asked.
    /// </summary>
    public partial class EstateTelegram : System.Windows.Controls.Border
    {
        /// <summary>
        /// Chains to the single-model constructor with models[0], so the list must not be empty;
        /// with one model it returns early and estates stays null.
        /// </summary>
        public EstateTelegram(List<EstateModel> models) : this(models[0])
        {
            if (models.Count < 2) return;
            estates = models;
            box_title.title = "ارسال " + models.Count + " ملک به تلگرام";
            // Renders again now that estates is set; any render during the chained constructor saw
            // estates as null and covered only models[0].
            change_temp(input_temp, null);
        }

        public EstateModel formData;
        List<EstateModel> estates;

        public EstateTelegram(EstateModel model)
        {
            InitializeComponent();

            formData = model;
            // If no telegram template exists, nothing gets selected, change_temp returns on the
            // null item, and the body stays empty.
            input_temp.ItemsSource = new EstateSocialNetworkModel().Query()
                .Where("by", "telegram")
                .Get<EstateSocialNetworkModel>();
            input_temp.SelectedIndex = 0;
        }

        private void btn_send(object sender, RoutedEventArgs e)
        {
            var body = input_body.Text;
            if (string.IsNullOrEmpty(body))
            {
                MessageBoxC.Show("پیام الزامی می باشد");
                return;
            }

            // With no estates list, the single formData estate stands in as a one-item list.
            var list = estates ?? new List<EstateModel> { formData };
            // Image paths are resolved on the UI thread; only files that are images are sent.
            var images = input_images.IsChecked == true
                ? list.SelectMany(i => i.files()).Where(f => f.isImage).Select(f => f.full_path).ToList()
                : new List<string>();

            CoreHelper.loadingShow("در حال ارسال به تلگرام");
            Task.Run(() =>
            {
                bool response;
                try
                {
                    var bot = new TelegramBot();
                    // With at least one image, the text is passed together with the image paths;
                    // otherwise the text goes alone.
                    response = images.Count != 0 ? bot.images(images, body) : bot.text(body);
                }
                catch (System.Exception ex)
                {
                    BugReport.LogError(ex);
                    // Any exception is logged and counted as a failed send, so the overlay is
                    // always hidden and a message is always shown.
                    response = false;
                }

                CoreHelper.ui(() =>
                {
                    CoreHelper.loadingHide();
                    MessageBoxC.Show(response
                        ? "پیام به تلگرام ارسال شد"
                        : "پیام به تلگرام ارسال نشد");
                });
            });
        }

        private void change_temp(object sender, SelectionChangedEventArgs e)
        {
            // Guards calls that arrive before input_temp has been assigned.
            if (input_temp == null) return;
            var item = (sender as ComboBox).SelectedItem as EstateSocialNetworkModel;
            if (item == null) return;
            // Runs before the find lookups below on every render.
            SocialNetworkVars.render();

            var list = estates ?? new List<EstateModel> { formData };
            // For example, three estates give three rendered, trimmed blocks separated by one
            // blank line.
            input_body.Text = string.Join("\n\n",
                list.Select(estate =>
                    TempSocialNetworkRender.render(item.body, var =>
                    {
                        var value = SocialNetworkVars.find(var.key);
                        // A template variable with no match in SocialNetworkVars renders itself
                        // for the estate instead.
                        if (value == null) value = var;
                        return value.renderValue(estate);
                    }).Trim()));
        }
    }
}
