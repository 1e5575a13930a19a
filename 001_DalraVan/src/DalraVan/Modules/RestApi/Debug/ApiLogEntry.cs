using System;

namespace DalraVan.Modules.RestApi.Debug
{
    /// <summary>
    /// A request entry in the debug monitor.
    /// NOTE: The property names are snake_case (for reflection/binding), and should not be converted to PascalCase
    /// or the DataGrid columns will not be read.
    /// </summary>
    public class ApiLogEntry
    {
        public long id { get; set; }
        public DateTime time { get; set; }
        public string method { get; set; }
        public string path { get; set; }
        public string query { get; set; }
        public int status_code { get; set; }
        public long duration_ms { get; set; }
        public string ip { get; set; }
        /// <summary>
        /// 0 when the request has no authenticated user.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>Request body — a maximum of ~4000 characters and a secret mask (password/token).</summary>
        public string request_body { get; set; }
        public string response_summary { get; set; }
        public string error { get; set; }

        /// <summary>
        /// Any 4xx or 5xx counts, so 401/422 validation results also raise TotalErrors. A status of
        /// 0 (no response) does not.
        /// </summary>
        public bool is_error => status_code >= 400;
    }
}
