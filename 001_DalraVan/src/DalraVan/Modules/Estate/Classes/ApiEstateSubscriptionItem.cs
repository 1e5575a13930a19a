/*
 * Holds one page of estate subscription results on top of the ApiStatus fields: the items, a flag
 * for more pages, and a link.
 */
using DalraVan.Modules.Core.Api;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DalraVan.Modules.Estate.Classes
{
    public class ApiEstateSubscriptionItem : ApiStatus
    {
        public List<EstateSubscriptionItem> items { get; set; }
        public bool has_more { get; set; }
        public string linkHref { get; set; }
        public string linkLabel { get; set; }

    }
}
