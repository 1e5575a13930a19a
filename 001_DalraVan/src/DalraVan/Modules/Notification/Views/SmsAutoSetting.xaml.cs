/*
 * Loads the automatic SMS options (birthday and rent-end messages, days before rent end, send
 * hour) into the controls when constructed, and writes them back under the same keys when saved.
 * The save handler then closes the hosting dialog, so the keys in the constructor and the save
 * handler must stay identical.
 */
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Setting.Model;
using HandyControl.Interactivity;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsAutoSetting : Border
    {
        public SmsAutoSetting()
        {
            InitializeComponent();
            input_birthday.IsChecked = SettingModel.getBool("sms_auto_birthday", false);
            input_birthday_text.Text = SettingModel.get("sms_auto_birthday_text", "{name} عزیز، زادروزتان مبارک.");
            input_rent_end.IsChecked = SettingModel.getBool("sms_auto_rent_end", false);
            input_rent_end_text.Text = SettingModel.get("sms_auto_rent_end_text", "{name} عزیز، {days} روز تا پایان قرارداد اجاره\u200Cی شما باقی مانده است.");
            // If the stored text doesn't parse as a number, the default is used, so "abc" gives
            // 30.
            input_rent_end_days.Value = double.TryParse(SettingModel.get("sms_auto_rent_end_days", "30"), out var d) ? d : 30;
            input_hour.Value = double.TryParse(SettingModel.get("sms_auto_birthday_hour", "10"), out var h) ? h : 10;
        }

        private void btn_save_click(object sender, RoutedEventArgs e)
        {
            SettingModel.setBool("sms_auto_birthday", input_birthday.IsChecked.GetValueOrDefault());
            SettingModel.set("sms_auto_birthday_text", input_birthday_text.Text);
            SettingModel.setBool("sms_auto_rent_end", input_rent_end.IsChecked.GetValueOrDefault());
            SettingModel.set("sms_auto_rent_end_text", input_rent_end_text.Text);
            // The cast truncates, so 29.7 is stored as "29", which the constructor parses back as
            // 29.
            SettingModel.set("sms_auto_rent_end_days", ((int)input_rent_end_days.Value).ToString());
            SettingModel.set("sms_auto_birthday_hour", ((int)input_hour.Value).ToString());
            // Close runs only after all six keys are written.
            ControlCommands.Close.Execute(this, this);
        }
    }
}
