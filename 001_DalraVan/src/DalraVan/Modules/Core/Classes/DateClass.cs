/*
 * Plain data holders: DateItem has twelve lists, m1 to m12, each of DateItemData entries. Each
 * entry computes a background and a text color from its holiday flag.
 */
using System.CodeDom;
using System.Collections.Generic;

namespace DalraVan.Modules.Core.Classes
{
    public class DateItem
    {
        public List<DateItemData> m1 { get; set; }
        public List<DateItemData> m2 { get; set; }
        public List<DateItemData> m3 { get; set; }
        public List<DateItemData> m4 { get; set; }
        public List<DateItemData> m5 { get; set; }
        public List<DateItemData> m6 { get; set; }
        public List<DateItemData> m7 { get; set; }
        public List<DateItemData> m8 { get; set; }
        public List<DateItemData> m9 { get; set; }
        public List<DateItemData> m10 { get; set; }
        public List<DateItemData> m11 { get; set; }
        public List<DateItemData> m12 { get; set; }
    }

    public class DateItemData
    {
        public bool isHoliday { get; set; }
        /// <summary>
        /// Defaults to false, so entries built without setting it are enabled.
        /// </summary>
        public bool isDisable {get;set;} = false;
        public long day { get; set; }
        public string? text { get; set; }
        /// <summary>
        /// Returns a hex color string, a light red when isHoliday is true and a light grey
        /// otherwise.
        /// </summary>
        public string bg
        {
            get
            {
                return isHoliday ? "#ffe9e9" : "#f9f9f9";
            }
        }

        /// <summary>
        /// Holiday entries get "#f00" and all others opaque black as an ARGB hex string.
        /// </summary>
        public string color
        {
            get
            {
                return isHoliday ? "#f00" : "#FF000000";
            }
        }
    }
}
