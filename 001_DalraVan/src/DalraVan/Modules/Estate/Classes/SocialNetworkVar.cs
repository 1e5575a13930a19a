/*
 * Describes named groups of placeholders that render text from an EstateModel, each with
 * formatting flags.
 */
using DalraVan.Modules.Estate.Model.Estate;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DalraVan.Modules.Estate.Classes
{
    public class ListSocialNetworkVars
    {
        public string name { get; set; }
        public List<ListSocialNetworkVar> items { get; set; }
    }

    public class ListSocialNetworkVar
    {
        public string name { get; set; }
        public string key { get; set; }
        public string text { get; set; }

        /// <summary>
        /// The delegate is left out of JSON, so after deserializing only text is restored and value
        /// has to be assigned again.
        /// </summary>
        [JsonIgnore]
        public Func<EstateModel, string> value { get; set; }

        public string renderValue(EstateModel item)
        {
            // A non-empty text wins over the delegate; otherwise value computes the output from
            // the estate.
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return value(item);
        }

        public bool bold { get; set; } = false;
        public bool italic { get; set; } = false;
        public bool underline { get; set; } = false;
        public bool quote { get; set; } = false;

    }
}
