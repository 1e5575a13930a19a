/*
 * Holds the data shapes for estate subscription listings and for the zone list they refer to.
 * EstateSubscriptionItem carries the raw listing values, nullable where a value may be absent. It
 * adds read-only properties that turn those values into display text: thousands-grouped amounts,
 * presence flags, a category code, zone names and a formatted creation time. Its zone names are
 * looked up in the static zoneItems list of EstateSubscriptionIndex, which holds ApiZoneItem
 * entries, so a label is null whenever no entry in that list matches.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Api;
using DalraVan.Modules.Estate.Views.EstateSubscription;
using Humanizer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Instrumentation;
using System.Media;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace DalraVan.Modules.Estate.Classes
{
    /// <summary>
    /// Nullable numbers and flags let a missing value be told apart from zero or false, and the
    /// is_* properties below depend on that difference.
    /// </summary>
    public class EstateSubscriptionItem
     {
        public int id { get; set; }
        public List<Gallery> gallery { get; set; }

        public String taminkonandeh_ab_garam { get; set; }
        public String description { get; set; }
        public String garmayesh { get; set; }
        public String sarmayesh { get; set; }

        public bool? asansor { get; set; }
        public double? vadie { get; set; }
        public double? moterazh_zamin { get; set; } // مترازهای زمین
        public int? tabagheh { get; set; }
        public int? otagh { get; set; }

        public int? year { get; set; }
        public double? ghimet_npar_moter { get; set; }
        public double? ghimet_kel { get; set; }
        public double? monthly_rent { get; set; }
        public double? moterazh { get; set; }

        public String jens_kof { get; set; }
        public String sarvis_bahdashti { get; set; }
        public String johat_sakhtaman { get; set; }
        public String type { get; set; }
        public String type2 { get; set; }

        public bool? balekan { get; set; }
        public bool? anbari { get; set; }
        public bool? parking { get; set; }
        public bool? is_original_image { get; set; }
        public bool? is_business { get; set; }

        public string longitude { get; set; }
        public string latitude { get; set; }
        public string phone { get; set; }

        public int? city_id { get; set; }
        public int? state_id { get; set; }
        public string title { get; set; }
        public string token { get; set; }
        public string subtitle { get; set; }
        public string url_api { get; set; }

        public DateTime created_at { get; set; }

        public double? ruzemaye_adi_rent { get; set; }
        public double? akhar_hafte_rent { get; set; }
        public double? tatilat_menasbateya_rent { get; set; }
        public double? hzineh_nfr_ezafeh_rent { get; set; }

        public double? vadie_min { get; set; }
        public double? vadie_max { get; set; }
        public double? monthly_rent_min { get; set; }
        public double? monthly_rent_max { get; set; }
        public bool is_mobolgh_ghabel_tabadil { get; set; }
        /// <summary>
        /// type is checked first: both sale types give "sale" and the three rent types give
        /// "mortgage_rent". type2 is consulted only when type matches none of these, so type
        /// "sale-residential" with type2 "pre-sell-home" gives "sale", not "presale"; anything else
        /// gives an empty string.
        /// </summary>
        public string type_final
        {
            get
            {
                switch (type)
                {
                    case "sale-residential":
                    case "sale-commercial-property":
                        return "sale";
                    case "rent-residential":
                    case "rent-commercial-property":
                    case "rent-temporary":
                        return "mortgage_rent";
                }
                if (type2 == "pre-sell-home") return "presale";
                return "";
            }
        }

        /// <summary>
        /// "N0" groups thousands with no decimals using the current culture, so 2500000 becomes
        /// "2,500,000"; a null amount gives null rather than text.
        /// </summary>
        public string vadie_min_format => vadie_min?.ToString("N0");
        public string vadie_max_format => vadie_max?.ToString("N0");
        public string monthly_rent_min_format => monthly_rent_min?.ToString("N0");
        public string monthly_rent_max_format => monthly_rent_max?.ToString("N0");

        public string ghimet_npar_moter_format => ghimet_npar_moter?.ToString("N0");
        public string ghimet_kel_format => ghimet_kel?.ToString("N0");
        /// <summary>
        /// A zero rent shows a fixed label instead of "0"; null is not equal to zero, so a missing
        /// rent still yields null.
        /// </summary>
        public string monthly_rent_format => (monthly_rent == 0) ? "رایگان" : monthly_rent?.ToString("N0");
        public string vadie_format => vadie?.ToString("N0");

        public string ruzemaye_adi_rent_format => ruzemaye_adi_rent?.ToString("N0");
        public string akhar_hafte_rent_format => akhar_hafte_rent?.ToString("N0");
        public string tatilat_menasbateya_rent_format => tatilat_menasbateya_rent?.ToString("N0");
        public string hzineh_nfr_ezafeh_rent_format => hzineh_nfr_ezafeh_rent?.ToString("N0");

        /// <summary>
        /// These flags are true whenever the amount is present, including zero, so a zero monthly
        /// rent still counts as given.
        /// </summary>
        public bool is_monthly_rent => monthly_rent != null;
        public bool is_ghimet_kel => ghimet_kel != null;
        public bool is_vadie => vadie != null;
        public bool is_ruzemaye_adi_rent => ruzemaye_adi_rent != null;
        public bool is_akhar_hafte_rent => akhar_hafte_rent != null;
        public bool is_tatilat_menasbateya_rent => tatilat_menasbateya_rent != null;
        public bool is_hzineh_nfr_ezafeh_rent => hzineh_nfr_ezafeh_rent != null;
        /// <summary>
        /// Scans the shared zone list on every read and returns the name of the first entry whose
        /// id equals state_id, or null if none does; the same list is searched for city_id below,
        /// so it holds both levels.
        /// </summary>
        public string state_label => EstateSubscriptionIndex.zoneItems.Where(i => i.id == state_id).Select(i => i.name).FirstOrDefault();
        public string city_label => EstateSubscriptionIndex.zoneItems.Where(i => i.id == city_id).Select(i => i.name).FirstOrDefault();

        public string url()
        {
            // Builds the listing's web address by appending token to a fixed base; a null token
            // leaves just the base.
            return "https://divar.ir/v/" + token;
        }

        /// <summary>
        /// Recomputed on each read from created_at with the given pattern; an unset created_at is
        /// its default value and is still formatted.
        /// </summary>
        public string createdAtPersionStr => Carbon.convertToPersionFormat(created_at, "yyyy-MM-dd HH:mm:ss");
    }


    /// <summary>
    /// One listing image: full-size and thumbnail addresses plus alternative text.
    /// </summary>
    public class Gallery
        {
        public string url { get; set; }
        public string thumbnail_url { get; set; }
        public string alt { get; set; }

    }



    /// <summary>
    /// Zone response: the status fields come from ApiStatus, and items holds the zones.
    /// </summary>
    public class ApiZone : ApiStatus
    {
        public List<ApiZoneItem> items { get; set; }
    }

    /// <summary>
    /// A zone entry; id is the value that state_id and city_id are matched against.
    /// </summary>
    public class ApiZoneItem
    {
        public string name { get; set; }

        public int? id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// The backing fields are hidden from the debugger, so only the id and parent_id properties
        /// show when an entry is inspected.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int? _id;

        public int? parent_id
        {
            get
            {
                return _parent_id;
            }
            set
            {
                _parent_id = value;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int? _parent_id;




    }
}
