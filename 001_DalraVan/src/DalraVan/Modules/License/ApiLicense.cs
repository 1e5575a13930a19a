/*
 * Plain property classes for a license status: ApiLicenseStatus extends ApiStatus with the licence
 * type, a link and a list of ApiLicenseGhast entries, each holding a link, an amount and
 * preformatted amount and date text.
 */
using DalraVan.Modules.Core.Api;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;







namespace DalraVan.Modules.License
{
    public class ApiLicenseStatus : ApiStatus
    {

        public string type_licence_slug { get; set; }
        public string type { get; set; } //network/server/local
        public string linkHref { get; set; }
        public string linkLabel { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can iterate it without a null check when no entries
        /// are set.
        /// </summary>
        public List<ApiLicenseGhast> ghasts { get; set; } = new List<ApiLicenseGhast>();
    }

    public class ApiLicenseGhast
    {
        public string link { get; set; }
        public int amount { get; set; }
        public string amount_format { get; set; }
        public string date_format { get; set; }

    }
}
