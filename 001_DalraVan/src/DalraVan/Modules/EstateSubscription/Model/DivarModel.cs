/*
 * Stores scraped real-estate listings in the "divars" table through BaseModel and SqlKata, and
 * turns their raw columns into display values. Plain properties are columns; properties marked
 * IgnoreAttribute are left out of the column sets SqlKata builds from this object and are computed
 * when read. type_final reduces the raw type and type2 strings to "sale", "mortgage_rent",
 * "presale" or "", and type_final_label builds its label on that result. The *_format properties
 * turn nullable amounts into grouped strings or null, and state_label reads from a static zone
 * list that setCacheZones must fill first. existsByToken and insertByToken use token as the key
 * for each listing.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Zone.Model;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.EstateSubscription.Model
{
    public class DivarModel : BaseModel
    {
        /// <summary>
        /// id carries IgnoreAttribute, so SqlKata leaves it out of the columns it builds from this
        /// object, and save never writes it.
        /// </summary>
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }

        /// <summary>
        /// token is the listing's key: existsByToken and insertByToken check it, and url() appends
        /// it.
        /// </summary>
        public string token { get; set; } = string.Empty;
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }

        public string title { get; set; } = string.Empty;
        public string subtitle { get; set; } = string.Empty;
        public long? city_id { get; set; }
        public long? state_id { get; set; }
        public long? zone_id { get; set; }
        public string state { get; set; } = string.Empty;
        public string zone_label { get; set; } = string.Empty;
        public string city_label { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string gallery { get; set; } = string.Empty;
        public string data { get; set; } = string.Empty;
        public string phone { get; set; } = string.Empty;
        public string thumb { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the string columns around it, type and type2 have no default and stay null until
        /// set; type_final then falls through to its type2 check and returns "".
        /// </summary>
        public string type { get; set; }
        public string type2 { get; set; }
        public int? moterazh { get; set; }
        public string latitude { get; set; } = string.Empty;
        public string longitude { get; set; } = string.Empty;
        public long? ghimet_kel { get; set; }
        public long? ghimet_npar_moter { get; set; }
        public bool? is_business { get; set; }
        public string johat_sakhtaman { get; set; } = string.Empty;
        public int? year { get; set; }
        public int? otagh { get; set; }
        public int? tabagheh { get; set; }
        public string sarvis_bahdashti { get; set; } = string.Empty;
        public string sarmayesh { get; set; } = string.Empty;
        public string garmayesh { get; set; } = string.Empty;
        public string taminkonandeh_ab_garam { get; set; } = string.Empty;
        public bool? is_original_image { get; set; }
        public string jens_kof { get; set; } = string.Empty;
        /// <summary>
        /// Non-nullable with a false default, so unlike the other flags it never stays unset.
        /// </summary>
        public bool is_mobolgh_ghabel_tabadil { get; set; } = false;

        public bool? parking { get; set; }

        public bool? anbari { get; set; }

        public bool? balekan { get; set; }

        public bool? asansor { get; set; }

        public int? moterazh_zamin { get; set; }

        #region rent
        public long? vadie { get; set; }
        public long? monthly_rent { get; set; }
        public long? ruzemaye_adi_rent { get; set; }
        public long? akhar_hafte_rent { get; set; }
        public long? tatilat_menasbateya_rent { get; set; }
        public long? hzineh_nfr_ezafeh_rent { get; set; }
        public long? vadie_min { get; set; }
        public long? vadie_max { get; set; }
        public long? monthly_rent_min { get; set; }
        public long? monthly_rent_max { get; set; }
        #endregion

        #region formats

        [SqlKata.IgnoreAttribute]
        public List<Gallery> gallery_items
        {
            get
            {
                // Decodes the gallery JSON string again on every read, so a caller that uses the
                // list more than once should keep the result.
                return CoreHelper.jsonDecode<List<Gallery>>(gallery);
            }
        }

        /// <summary>
        /// Ignored by SqlKata and defaulting to 0, so it lives only on the in-memory object.
        /// </summary>
        [SqlKata.IgnoreAttribute]
        public int index_id { get; set; } = 0;

        [SqlKata.IgnoreAttribute]
        public string type_final
        {
            get
            {
                // Only exact strings match. Example: type "rent-temporary" gives "mortgage_rent".
                // Type "land" with type2 "pre-sell-home" gives "presale". type2 is checked only
                // when type matches neither list, so type "sale" with type2 "pre-sell-home" still
                // gives "sale".
                if (type == "sale" || type == "sale-residential" || type == "sale-commercial-property") {

                    return "sale";
                }
                else if (type == "rent" || type == "rent-residential" || type == "rent-commercial-property" || type == "rent-temporary") {
                    return "mortgage_rent";
                }
                else {
                    if (type2 == "pre-sell-home") {
                        return "presale";
                    }

                    return "";
                }
            }
        }

        [SqlKata.IgnoreAttribute]
        public string type_final_label
        {
            get
            {
                // Results other than "sale" and "mortgage_rent" fall through to "-" unless the
                // result is "presale" or type2 is exactly "presale".
                switch (type_final) {
                    case "sale":
                        return "فروش";
                    case "mortgage_rent":
                        return "اجاره";
                    default: {
                            if (type2 == "presale" || type_final == "presale") {
                                return "پیشفروش";
                            }

                            // Leaving the switch here reaches the fallback "-", which also covers
                            // type_final "".
                            break;
                        }
                }

                return "-";
            }
        }

        [SqlKata.IgnoreAttribute]
        public string vadie_min_format
        {
            get
            {
                // N0 adds group separators and drops decimals using the current thread culture,
                // e.g. 1500000 becomes "1,500,000" under an English culture. A missing value gives
                // null, not "".
                return vadie_min.HasValue ? vadie_min.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string vadie_max_format
        {
            get
            {
                return vadie_max.HasValue ? vadie_max.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string monthly_rent_min_format
        {
            get
            {
                return monthly_rent_min.HasValue ? monthly_rent_min.Value.ToString("N0") : null;
            }
        }
        
        [SqlKata.IgnoreAttribute]
        public string monthly_rent_max_format
        {
            get
            {
                return monthly_rent_max.HasValue ? monthly_rent_max.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string ghimet_npar_moter_format
        {
            get
            {
                return ghimet_npar_moter.HasValue ? ghimet_npar_moter.Value.ToString("N0") : null;
            }
        }
        [SqlKata.IgnoreAttribute]
        public string ghimet_kel_format
        {
            get
            {
                return ghimet_kel.HasValue ? ghimet_kel.Value.ToString("N0") : null;
            }
        }
        [SqlKata.IgnoreAttribute]
        public string monthly_rent_format
        {
            get
            {
                // For a nullable long, this comparison is false when the value is null. So null
                // reaches the next line and yields null, while 0 yields the fixed label instead of
                // "0".
                if (monthly_rent == 0) {
                    return "رایگان";
                }

                return monthly_rent?.ToString("N0");
            }
        }

        [SqlKata.IgnoreAttribute]
        public string vadie_format
        {
            get
            {
                return vadie.HasValue ? vadie.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string ruzemaye_adi_rent_format
        {
            get
            {
                return ruzemaye_adi_rent.HasValue ? ruzemaye_adi_rent.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string akhar_hafte_rent_format
        {
            get
            {
                return akhar_hafte_rent.HasValue ? akhar_hafte_rent.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string tatilat_menasbateya_rent_format
        {
            get
            {
                return tatilat_menasbateya_rent.HasValue ? tatilat_menasbateya_rent.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string hzineh_nfr_ezafeh_rent_format
        {
            get
            {
                return hzineh_nfr_ezafeh_rent.HasValue ? hzineh_nfr_ezafeh_rent.Value.ToString("N0") : null;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_monthly_rent
        {
            get
            {
                // These is_* flags only test whether an amount was given, so an amount of 0 still
                // counts. For example, monthly_rent 0 makes is_monthly_rent true and
                // monthly_rent_format the zero label.
                return monthly_rent.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_ghimet_kel
        {
            get
            {
                return ghimet_kel.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_vadie
        {
            get
            {
                return vadie.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_ruzemaye_adi_rent
        {
            get
            {
                return ruzemaye_adi_rent.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_akhar_hafte_rent
        {
            get
            {
                return akhar_hafte_rent.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_tatilat_menasbateya_rent
        {
            get
            {
                return tatilat_menasbateya_rent.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public bool is_hzineh_nfr_ezafeh_rent
        {
            get
            {
                return hzineh_nfr_ezafeh_rent.HasValue;
            }
        }

        [SqlKata.IgnoreAttribute]
        public string state_label
        {
            get
            {
                // Scans the static list on each read. It gives null when state_id is unset, when
                // no zone has that id, or when setCacheZones was never called and the list is
                // still empty.
                return cacheZoneItems.Where(i => i.id == state_id).Select(i => i.name).FirstOrDefault();
            }
        }

        #endregion

        public DivarModel()
        {
            // Every query and save started from a new instance targets "divars" because the table
            // is set here.
            table = "divars";
        }

        [SqlKata.IgnoreAttribute]
        private static List<ZoneModel> cacheZoneItems = new();

        public static void setCacheZones()
        {
            // The zone table is loaded only while the list is empty. After the first load, later
            // changes to zones are not seen. If the table itself is empty, each call queries
            // again.
            if (cacheZoneItems.Count == 0) {
                cacheZoneItems = new ZoneModel().Query().Get<ZoneModel>().ToList();
            }
        }

        public string url()
        {
            // The token is appended as is, so an empty token gives only the base address.
            return "https://divar.ir/v/" + token;
        }

        public static bool existsByToken(string token)
        {
            // Checks whether any row in the table has this exact token, without loading the row.
            return new DivarModel()
                .disableCacheConnection()
                .Query()
                .Where("token", token)
                .Exists();
        }

        public static void insertByToken(string token, string title)
        {
            // A token that is already stored ends the call quietly. The stored row's title is not
            // updated, so repeated calls leave one row with the first title.
            if (existsByToken(token)) {
                return;
            }

            // Only token and title are set. Every other column is saved with its property default:
            // empty strings, nulls, or false for is_mobolgh_ghabel_tabadil.
            new DivarModel()
            {
                token = token,
                title = title,
            }
                .disableCacheConnection()
                .save<DivarModel>();
        }

    }
}
