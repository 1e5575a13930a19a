/*
 * Reads and writes a fixed set of application settings under api/v1/settings through SettingModel.
 * Both actions iterate AllowedKeys, so no other key is read or written here. Reading hides the two
 * tokens from callers without the Setting permission, and writing requires that permission.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.Setting.Model;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>
    /// تنظیمات کلی اپ (فقط کلید/مقادیر مشخص‌شده)
    /// </summary>
    [RoutePrefix("api/v1/settings")]
    [ApiAuthorize]
    public class SettingController : BaseApiController
    {
        /// <summary>
        /// This allowlist is shared by Index and Update, so adding a key here exposes it to both
        /// reading and writing.
        /// </summary>
        private static readonly string[] AllowedKeys = new[]
        {
            "currency", "login_page_disable", "share_data",
            "farazsms_token", "telegram_bot_token", "telegram_channel_name", "telegram_url"
        };

        [HttpGet, Route("")]
        public IHttpActionResult Index()
        {
            var data = new Dictionary<string, string>();
            // The SMS and bot tokens are shown only to a user who may change the settings.
            bool canEdit = ApiPermission.Has(Request, "Setting");
            foreach (var key in AllowedKeys)
                if (canEdit || (key != "farazsms_token" && key != "telegram_bot_token"))
                    data[key] = SettingModel.get(key);
            // currency is never filtered out, so the key is always present; an empty stored value
            // is replaced by getCurrency().
            if (string.IsNullOrEmpty(data["currency"]))
                data["currency"] = SettingModel.getCurrency();
            return ApiOk(data);
        }

        [HttpPut, Route(""), ApiPermission("Setting")]
        public IHttpActionResult Update([FromBody] JObject body)
        {
            // A missing body is treated as an empty object, so nothing is written but the call
            // still succeeds.
            body = body ?? new JObject();
            var saved = new Dictionary<string, string>();
            foreach (var key in AllowedKeys)
            {
                // Keys absent from the body or sent as null are skipped, so a partial body leaves
                // other settings unchanged, and keys outside the allowlist are ignored.
                if (!body.TryGetValue(key, out var token) || token.Type == JTokenType.Null) continue;
                var value = token.ToString();
                SettingModel.set(key, value);
                saved[key] = value;
            }
            // reset runs once after all writes, even when nothing was saved; the response lists
            // only the keys actually written.
            SettingModel.reset();
            return ApiOk(saved, "تنظیمات ذخیره شد");
        }
    }
}
