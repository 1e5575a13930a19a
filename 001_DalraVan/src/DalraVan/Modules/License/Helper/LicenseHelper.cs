/*
 * Decides the license type and enforces trial or paid-license rules. The type is trial unless the
 * local setting network_ftp_ip is set; then it is read from the stored license_type, with "free"
 * treated as trial. checkAll routes trial installs to checkTrial, which records the trial start
 * and opens the buy form once the days run out. Other installs go to checkLicense, which asks the
 * server about the stored license id. The shared isActiveLicenseForm flag stops a second license
 * form from opening.
 */
using DalraVan.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.License.Views;
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using SqlKata.Execution;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.License.Helper
{
    public class LicenseHelper
    {
        /// <summary>
        /// Set when a blocking license form opens; LicenseForm clears it after a successful save or
        /// extension.
        /// </summary>
        public static bool isActiveLicenseForm = false;
        public static int trialDays = 5;
        public static int trialExtendDays = 3;

        // برای دسترسی کدام نسخه
        public static bool canAccess(string type)
        {
            string licenseType = getLicenseType();
            // Trial and network get every type; base and pro match only their own name, e.g.
            // canAccess("pro") is false on base.
            if (licenseType == "network" || licenseType == "trial")
            {
                return true;
            }
            return type == licenseType;
        }

        // اگر نسخه شبکه یا رایگان تستی باشید
        public static bool isNetwork()
        {
            string licenseType = getLicenseType();
            return licenseType == "network" || licenseType == "trial";
        }

        // نسخه رایگان تستی
        public static bool isTrial()
        {
            return getLicenseType() == "trial";
        }
        
        // بالاتر از پایه
        public static bool isProUp()
        {
            string licenseType = getLicenseType();
            return licenseType == "pro" || licenseType == "network" || licenseType == "trial";
        }
        public static string getSerial()
        {
            return LicenseSerial.getSerial();
        }

        // نوع لایسنس
        public static string getLicenseType(bool fa = false)
        {
            string type = "trial";

            // With no FTP IP saved locally, the stored license_type is never read and the result
            // is trial.
            if (!string.IsNullOrEmpty(SettingLocalModel.get("network_ftp_ip")))
            {
                type = SettingModel.get("license_type", "trial");
            }

            if (type == "free")
            {
                type = "trial";
            }

            if (!fa)
            {
                return type;
            }
            // Persian display label; any unknown type falls back to the trial label.
            switch (type)
            {
                case "trial" :
                    return "رایگان تستی";
                case "base":
                    return "پایه";
                case "pro":
                    return "پیشرفته";
                case "network":
                    return "شبکه";
                default:
                    return "رایگان تستی";
            }
        }

        public static void checkAll()
        {
            string type = getLicenseType();
            if (type == "trial")
            {
                checkTrial();
            }
            else
            {
                checkLicense();
            }
        }
        // ورژن تستی
        public static void checkTrial()
        {
            // With no users yet, nothing is recorded, so the trial does not start until a user
            // exists.
            if (new User().disableCacheConnection().Query().Count<int>() == 0)
            {
                return;
            }
            string date = SettingModel.get("license_date_trial");
            if (string.IsNullOrEmpty(date))
            {
                // ثبت تاریخ فعال سازی ترایل
                SettingModel.set("license_date_trial", Carbon.Now());
            }
            else
            {
                if (getTrialDays() <= 0)
                {
                    // ورژن تستی به اتمام رسید فرم خرید باز شود
                    showBuyForm();
                }
            }
        }
        public static int getTrialDays()
        {
            string date = SettingModel.get("license_date_trial");
            if (string.IsNullOrEmpty(date))
            {
                return trialDays;
            }
            // Whole days elapsed, cut toward zero by the int cast. Started 2.7 days ago: days=2,
            // so 5-2=3 days remain; never below 0.
            int days = (int)(Carbon.Now() - Carbon.Parse(date)).TotalDays;
            return Math.Max(0, trialDays - days);
        }

        // افزایش مهلت دوران تستی
        public static bool extendTrial()
        {
            // Extension is allowed once, only on trial, and is marked by license_trial_extended.
            if (!isTrial() || !string.IsNullOrEmpty(SettingModel.get("license_trial_extended")))
            {
                return false;
            }
            string date = SettingModel.get("license_date_trial");
            // Moves the start date forward by trialExtendDays. Started 2 days ago: start+3 leaves
            // days=-1, so 5-(-1)=6 remain.
            DateTime now = string.IsNullOrEmpty(date)
                ? Carbon.Now()
                : Carbon.Parse(date);
            // Expired trials are based on now-5 days first, so +3 leaves exactly 3 days. Otherwise
            // a long-expired start would stay expired.
            if (getTrialDays() <= 0)
            {
                // اگر مهلت به اتمام رسیده باشد
                now = Carbon.Now().AddDays(-trialDays);
            }
            SettingModel.set("license_date_trial", now.AddDays(trialExtendDays));
            SettingModel.set("license_trial_extended", Carbon.Now());
            return true;
        }
        // نمایش فرم خرید لایسنس
        public static void showBuyForm()
        {
            if (isActiveLicenseForm)
            {
                return;
            }
            isActiveLicenseForm = true;

            // Built on the UI thread. Closing the buy form ends the process, so an expired trial
            // cannot continue.
            CoreHelper.ui(() =>
            {
                var licenseForm = new LicenseForm();
                licenseForm.selectTab("buy");
                licenseForm.setCallbackClose(() =>
                {
                    Environment.Exit(0);
                });
                CoreHelper.showWinUi(licenseForm);
            });
        }
        
        // نمایش پیامی برای کاربر 
        public static async void checkLicense()
        {
            if (isActiveLicenseForm)
                return;

            string licenceId = SettingModel.get("license_id");
            if (string.IsNullOrEmpty(licenceId))
            {
                return;
            }
            // device_id is the same encrypted disk serial shown in LicenseForm, paired with the
            // stored license id.
            var res = Api.get<ApiLicenseStatus>("/licence/check", new()
            {
                { "device_id", LicenseHelper.getSerial() },
                { "licence_id", licenceId }
            });
            if (res.status_internet)
            {
                // Other listeners get the result only when the server was reached.
                Core.Event.fire("licence_check", res);
            }

            // If the server is unreachable, the app keeps running; only a reachable server
            // reporting a bad license blocks it.
            if (!res.status_internet || res.status)
                return;

            isActiveLicenseForm = true;

            CoreHelper.ui(() =>
            {
                var licenseForm = new LicenseForm();
                licenseForm.selectTab("message");
                licenseForm.label_message.Text = res.message;
                // Without a link label the link button is hidden; otherwise its Tag carries the
                // link for btn_message_click.
                if (string.IsNullOrEmpty(res.linkLabel))
                {
                    licenseForm.btn_message.Visibility = Visibility.Collapsed;
                }
                else
                {
                    licenseForm.btn_message.Content = res.linkLabel;
                    licenseForm.btn_message.Tag = res.linkHref;
                }
                licenseForm.setCallbackClose(() =>
                {
                    Environment.Exit(0);
                });

                Dialog.Show(licenseForm, "");
            });
        }

    }
}
