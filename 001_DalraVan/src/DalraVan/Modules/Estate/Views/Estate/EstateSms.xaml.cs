/*
 * A Border control for texting estate details. The single-estate constructor loads the SMS
 * templates and selects the first one. Selecting a template fills the body with it, rendered once
 * for each estate. The body is then either sent to one typed mobile number on a background thread,
 * or passed with a recipient list to the bulk-send view.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Notification;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Views;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TextBox = HandyControl.Controls.TextBox;

namespace DalraVan.Modules.Estate.Views.Estate
{
    public partial class EstateSms : System.Windows.Controls.Border
    {
        /// <summary>
        /// Chains to the single-estate constructor with models[0], so an empty list throws. A list
        /// of one behaves exactly like the single-estate form.
        /// </summary>
        public EstateSms(List<EstateModel> models) : this(models[0])
        {
            if (models.Count < 2) return;
            estates = models;
            box_title.title = "ارسال " + models.Count + " ملک با اس ام اس";
            // Selecting index 0 in the chained constructor rendered only formData, because estates
            // was still null. Rendering again now fills the body for every estate.
            change_temp(input_temp, null);
        }

        public EstateModel formData;
        /// <summary>
        /// Null in single-estate mode; each user falls back to a one-item list of formData.
        /// </summary>
        List<EstateModel> estates;

        public EstateSms(EstateModel model)
        {
            InitializeComponent();

            formData = model;
            input_temp.ItemsSource = new EstateSocialNetworkModel().Query()
                .Where("by", "sms")
                .Get<EstateSocialNetworkModel>();
            input_temp.SelectedIndex = 0;
        }

        private void btn_send(object sender, RoutedEventArgs e)
        {
            var body = input_body.Text;
            var mobile = input_mobile.Text;
            if (string.IsNullOrEmpty(body))
            {
                MessageBoxC.Show("پیام الزامی می باشد");
                return;
            }

            if (string.IsNullOrEmpty(mobile))
            {
                MessageBoxC.Show("شماره موبایل الزامی می باشد");
                return;
            }

            CoreHelper.loadingShow("در حال ارسال اس ام اس");
            // The send call runs off the UI thread. Its boolean result is marshalled back through
            // CoreHelper.ui so the loading overlay can be hidden and the outcome shown.
            Task.Run(() =>
            {
                var response = FarazsmsSms.text(mobile, body);

                CoreHelper.ui(() =>
                {
                    CoreHelper.loadingHide();
                    MessageBoxC.Show(response
                        ? "اس ام اس ارسال شد"
                        : "اس ام اس ارسال نشد");
                });
            });
        }

        private void btn_bulk_click(object sender, RoutedEventArgs e)
        {
            String text = input_body.Text;
            var recipients = new List<Recipient>();
            if (!string.IsNullOrWhiteSpace(input_mobile.Text))
            {
                // A typed number becomes the first recipient, with no owner link.
                recipients.Add(new Recipient(null, 0, null, input_mobile.Text));
            }

            var list = estates ?? new List<EstateModel> { formData };
            foreach (var estateSiteModel in list)
            {
                var owner = estateSiteModel.owner;
                // Owners with id 0 are skipped. Their number is chosen from mobile and tel by
                // MobileHelper.first.
                if (owner != null && owner.id != 0)
                    recipients.Add(new Recipient(
                        "owners",
                        owner.id,
                        owner.name,
                        MobileHelper.first(owner.mobile, owner.tel)
                    )
                    { IsChecked = false });
            }

            ControlCommands.Close.Execute(this, this);
            Router.Navigate(new SmsBulkSend(recipients, text), true);
        }

        private void change_temp(object sender, SelectionChangedEventArgs e)
        {
            // Returns while input_temp is still unassigned, so early SelectionChanged events do
            // nothing.
            if (input_temp == null) return;
            var temp_type = sender as ComboBox;
            var item = temp_type.SelectedItem as EstateSocialNetworkModel;
            if (item == null) return;
            SocialNetworkVars.render();

            var list = estates ?? new List<EstateModel> { formData };
            // Two estates give two rendered copies of the template, separated by one blank line. A
            // variable not found in SocialNetworkVars renders through its own renderValue.
            input_body.Text = string.Join("\n\n",
                list.Select(estate =>
                    TempSocialNetworkRender.render(item.body, var =>
                    {
                        var value = SocialNetworkVars.find(var.key);
                        if (value == null) value = var;
                        return value.renderValue(estate);
                    }).Trim()));
        }
    }
}
