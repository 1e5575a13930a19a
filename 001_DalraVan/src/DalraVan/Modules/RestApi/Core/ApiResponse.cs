using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// قالب استاندارد پاسخ API برای کاربران نهایی (اپ موبایل).
    /// همه پاسخ‌ها یکسان هستند تا کار با اپ بسیار ساده باشد.
    /// </summary>
    public class ApiResponse
    {
        /// <summary>آیا درخواست موفق بود؟</summary>
        [JsonProperty("success")]
        public bool success { get; set; }

        /// <summary>پیام قابل‌نمایش به کاربر</summary>
        [JsonProperty("message")]
        public string message { get; set; }

        /// <summary>همان status_code HTTP</summary>
        [JsonProperty("status_code")]
        public int status_code { get; set; }

        /// <summary>داده خروجی (لیست، آبجکت یا خالی)</summary>
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public object data { get; set; }

        /// <summary>خطاهای اعتبارسنجی (فیلد → پیام‌ها)</summary>
        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, string[]> errors { get; set; }

        /// <summary>
        /// Success reply; status_code should match the HTTP status actually sent, which is why
        /// ApiCreated passes 201 explicitly.
        /// </summary>
        public static ApiResponse Ok(object data = null, string message = "عملیات با موفقیت انجام شد", int statusCode = 200)
        {
            return new ApiResponse
            {
                success = true,
                message = message,
                data = data,
                status_code = statusCode
            };
        }

        /// <summary>
        /// Failure reply; a null errors map is left out of the JSON entirely, so clients must treat
        /// a missing "errors" field as no field errors.
        /// </summary>
        public static ApiResponse Error(string message, int statusCode, IDictionary<string, string[]> errors = null)
        {
            return new ApiResponse
            {
                success = false,
                message = message,
                status_code = statusCode,
                errors = errors
            };
        }
    }
}
