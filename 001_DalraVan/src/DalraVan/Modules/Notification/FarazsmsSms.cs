/*
 * Sends one text to one or more mobile numbers through an HTTP SMS gateway in a single JSON post,
 * then saves one SmsModel row per recipient recording the outcome. text wraps a single number and
 * optional name in a one-item Recipient list and delegates to textMany. The gateway reply is kept
 * in the static lastMessage, which is shared by all callers.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;
using DalraVan.Modules.Setting.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace DalraVan.Modules.Notification
{
    public class FarazsmsSms
    {
        public const string DEFAULT_LINE_NUMBER = "90008361";
        /// <summary>
        /// Set on every textMany call that gets a reply, so it only reflects the latest send.
        /// </summary>
        public static string lastMessage = "";
        public static bool text(string mobile, string txt,int? campaignId=null,string name=null)
        {
            return textMany(new List<Recipient>() {
                new Recipient(null,0,name,mobile) 
            }, txt,campaignId);

        }
        public static bool textMany(List<Recipient> recipients, string txt, int? campaignId = null)
        {

            // Line number, token and gateway URL come from settings, with shown defaults for line
            // and URL. All mobiles go in one request, so one success flag applies to every
            // recipient.
            var data = new { line_number = SettingModel.@get("farazsms_line_number", DEFAULT_LINE_NUMBER), number_format = "english", text = txt, mobiles = recipients.Select(r => r.Mobile).ToArray() };
            var json = JsonSerializer.Serialize(data);
            Dictionary<string, string>? headers = new Dictionary<string, string>
            {
                { "Api-Key", SettingModel.@get("farazsms_token") }

            };
            var str = Core.Classes.Api.postJson<ApiSmsStatus>(SettingModel.@get("sms_gateway_url", "https://api.iranpayamak.com/ws/v1/sms/sample"), json, headers);
            lastMessage= str.res?.ToString() ?? "";
            var ok = str.status == "success";

          
            foreach (var r in recipients)
            {
                var mobile = r.Mobile;
                var sms = new SmsModel();
                sms.campaign_id = campaignId;
                sms.name = r.Name;
                sms.mobile = mobile;
                sms.body = txt;
                sms.created_at = Carbon.Now();
                // Stores 2 when the gateway status was "success" and 3 otherwise. Only failed rows
                // get an error, built from the reply text and the message.
                sms.status = ok ? 2 : 3;
                if (!ok)
                {
                    sms.error = $"{lastMessage}\n{str.message}";
                }
                sms.save<SmsModel>();
            }

            return ok;
        }
    }
}
