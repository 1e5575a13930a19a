/*
 * Wraps one page of list items with the counts a client needs to page through the rest.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// ساختار استاندارد صفحه‌بندی برای لیست‌ها.
    /// </summary>
    public class PaginatedResult<T>
    {
        [JsonProperty("items")]
        public IEnumerable<T> items { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("per_page")]
        public int per_page { get; set; }

        [JsonProperty("total")]
        public long total { get; set; }

        [JsonProperty("total_pages")]
        public int total_pages { get; set; }

        [JsonProperty("has_next")]
        public bool has_next { get; set; }

        [JsonProperty("has_prev")]
        public bool has_prev { get; set; }

        public PaginatedResult(IEnumerable<T> items, long total, int page, int perPage)
        {
            this.items = items;
            this.total = total;
            this.page = page;
            this.per_page = perPage;
            // Ceiling division, for example total 45 and perPage 20 give (45+19)/20 = 3; total 0
            // gives 0 pages.
            this.total_pages = perPage > 0 ? (int)((total + perPage - 1) / perPage) : 0;
            // On page 3 of 3, or any page past the end, has_next is false.
            this.has_next = page < total_pages;
            this.has_prev = page > 1;
        }
    }
}
