/*
 * Describes the JSON reply from the SMS gateway: a status string, a numeric code, error text, and
 * the id of the sent message in data.
 */
using DalraVan.Modules.Core.Api;

namespace DalraVan.Modules.Notification
{
    public class ApiSmsStatus : ApiStatus
    {
        public string status { get; set; }
        public int code { get; set; }
        public string error_message { get; set; }
        public ApiSmsData data { get; set; }
    }

    public class ApiSmsData
    {
        public int message_id { get; set; }
    }
}
