/*
 * Response shapes for a news list and an app-version check, each extending ApiStatus with its
 * payload fields.
 */
using DalraVan.Modules.Core.Api;

namespace DalraVan.Modules.Dashboard
{
    public class ApiNews : ApiStatus
    {
        public ApiNewsItem[] items { get; set; }
    }
    public class ApiAppVersion : ApiStatus
    {
        public string version { get; set; }
        public string message { get; set; }
        public string file_url { get; set; }
    }
}
