/*
 * Turns one JSON listing document into a DivarModel. Its sections are found by section_name, and a
 * small dotted-path selector walks into each section. The BREADCRUMB, MAP, LIST_DATA and
 * DESCRIPTION sections are read into local variables. The LIST_DATA rows go into an ordered
 * key/value list, and later model fields read that list by exact title through lData, where the
 * first entry added wins. The parsed city and district are used to look up a zone id through a
 * SqlKata query on ZoneModel before the model is filled and returned.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.Zone.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.EstateSubscription.Classes
{
    public static class DivarParser
    {
        public static DivarModel ParseDivar(string dataJson)
        {
            CoreHelper.debug("dataJson:"+dataJson);
            // JObject.Parse throws on malformed JSON or when the root is not an object, so callers
            // get an exception rather than a partial model.
            var json = JObject.Parse(dataJson);

            // A missing or non-array "sections" becomes an empty array, so every section lookup
            // below simply finds nothing.
            var sections = json["sections"] as JArray ?? new JArray();

            
            // Returns a lazy sequence, so each call rescans all sections and keeps their document
            // order; null sections and sections without a name are skipped.
            Func<string, IEnumerable<JToken>> findSectionsByName = name =>
                sections.Where(s => s != null && s["section_name"] != null && s["section_name"].ToString() == name);

            
            // Divar path: 'a.b.c' supports wildcards:
            //   '*' — all children of array or all object values
            //   index — specific array element
            // e.g.: 'data.*.widgets' — for each element of data, get its widgets
            Func<JToken, string, List<JToken>> selectTokens = (obj, path) =>
            {
                // A null start token (for example FirstOrDefault of a missing section) yields an
                // empty list, so callers can chain lookups without null checks.
                var results = new List<JToken>();
                if (obj == null) return results;
                var segments = path.Split('.').ToList();
                Action<JToken, List<string>> collect = null;
                collect = (current, remaining) =>
                {
                    // All segments are consumed, so the current token is a match; collecting
                    // recurses depth-first, so results keep document order.
                    if (remaining.Count == 0)
                    {
                        if (current != null)
                            results.Add(current);
                        return;
                    }
                    var key = remaining[0];
                    var rest = remaining.Skip(1).ToList();
                    // A wildcard fans out over array items or object property values; on a scalar
                    // it matches nothing and that branch ends.
                    if (key == "*")
                    {
                        if (current is JArray arr)
                        {
                            foreach (var item in arr)
                            {
                                collect(item, rest);
                            }
                        }
                        else if (current is JObject jObj)
                        {
                            foreach (var val in jObj.Values())
                            {
                                collect(val, rest);
                            }
                        }
                        return;
                    }
                    // Numeric index or key name
                    JToken child = null;
                    // A segment on an array must parse as an in-range index, so
                    // "widgets.0.data.title" takes the first widget; on an object the same "0" is
                    // treated as a property name.
                    if (current is JArray jArr)
                    {
                        if (int.TryParse(key, out var idx) && idx >= 0 && idx < jArr.Count)
                            child = jArr[idx];
                    }
                    else if (current is JObject jObj)
                    {
                        if (jObj[key] != null)
                            child = jObj[key];
                    }
                    // A missing key or bad index quietly drops this branch instead of throwing.
                    if (child == null) return;
                    collect(child, rest);
                };
                collect(obj, segments);
                return results.Count > 0 ? results : new List<JToken>();
            };

            // variables
            var estateType = "";
            // Stays empty when no breadcrumb title matches a case below; the same holds for
            // estateType.
            var estateType2 = "";
            // Stays 0 unless the city/district lookup further down finds a row.
            var zoneId = 0;

            /* type and type2 */

            var breadCrumb = selectTokens(findSectionsByName("BREADCRUMB").FirstOrDefault(),"widgets.*.data.*.*.title");

            // The path reads each widget's data, then each value of that data object, then each
            // element inside it, and takes its title; blank titles are dropped.
            var alltitles = breadCrumb.Select(t => t != null ? t.ToString().Trim() : "").Where(t => !string.IsNullOrWhiteSpace(t));

            foreach (var data in alltitles)

            {

                // Titles are matched exactly after trimming. The first group of cases sets the
                // deal kind and the second sets the property kind. Unknown titles are ignored, and
                // when several titles hit the same group, the last one wins.
                switch(data)
                {
                    case "فروش مسکونی":
                        estateType = "sale";
                        break;
                    case "اجارهٔ مسکونی":
                        estateType = "rent";
                        break;
                    case "فروش دفتر اداری و تجاری":
                        estateType = "sale";
                        break;
                    case "اجارهٔ دفتر اداری و تجاری":
                        estateType = "rent";
                        break;
                    case "اجارهٔ کوتاه‌مدت":
                        estateType = "rent";
                        break;
                    case "پروژه‌های ساخت‌وساز":
                        estateType = "estate-services";
                        break;

                    case "اجارهٔ آپارتمان" : case "فروش آپارتمان": 
                        estateType2 = "apartment"; 
                        break;
                    case "فروش خانه و ویلا" : case "اجارهٔ خانه و ویلا": 
                        estateType2 = "villa"; 
                        break;
                    case "فروش زمین و ملک کلنگی": 
                        estateType2 = "old-house"; 
                        break;
                    case "فروش دفتر کار، اتاق اداری، مطب" : case "اجارهٔ دفتر کار، اتاق اداری، مطب": 
                        estateType2 = "office"; 
                        break;
                    case "فروش مغازه و غرفه" : case "اجارهٔ مغازه و غرفه": 
                        estateType2 = "store"; 
                        break;
                    case "فروش دفتر صنعتی، کشاورزی، تجاری" : case "اجارهٔ دفتر صنعتی، کشاورزی، تجاری": 
                        estateType2 = "industrial-agricultural-property"; 
                        break;
                    case "اجارهٔ کوتاه‌مدت آپارتمان و سوئیت":
                        estateType2 = "temporary-suite-apartment";
                        break;
                    case "اجارهٔ کوتاه‌مدت ویلا و باغ":
                        estateType2 = "temporary-villa";
                        break;
                    case "اجارهٔ کوتاه‌مدت دفتر کار و فضای آموزشی":
                        estateType2 = "temporary-workspace";
                        break;
                    case "مشارکت در ساخت املاک":
                        estateType2 = "contribution-construction";
                        break;
                    case "پیش‌فروش املاک":
                        estateType2 = "pre-sell-home";
                        break;

                }


            }


            /* lat and longitude */
            double? latitude = null;
            double? longitude = null;

            // Set once a point is found, so the outer loop over MAP sections stops at the first
            // widget that has both coordinates.
            var find = false;
            foreach(var data in findSectionsByName("MAP"))
            {                
                if (find) break;
                var widgets = data["widgets"] as JArray;


                if (widgets == null) continue;               


                foreach(var widget in widgets)
                {

                    JToken locData = null;
                    // Every level is null-checked, so a widget missing any part of
                    // data.location.exact_data.point is skipped rather than throwing.
                    if (widget != null && widget["data"] != null && widget["data"]["location"] != null && widget["data"]["location"]["exact_data"] != null && widget["data"]["location"]["exact_data"]["point"] != null)
                    {
                        locData = widget["data"]["location"]["exact_data"]["point"];
                    }

                    if (locData != null && locData["latitude"] != null && locData["longitude"] != null)
                    {
                        // The nullable casts give null for a JSON null value instead of throwing.
                        latitude = (double?)locData["latitude"];                        
                        longitude = (double?)locData["longitude"];
                        find = true;
                        break;
                    }                   

                }


            }


            // Turns a display string into a number, or null when it holds no usable digits.
            Func<string, long?> parseAdNumber = v =>
            {
                if (string.IsNullOrWhiteSpace(v))
                    return null;

                // This exact label is matched before digit filtering and stands for a price of 0.
                if (v == "رایگان")
                    return 0L;

                // Keeps only digits and minus signs; char.IsDigit also accepts Persian digits, so
                // "۱۲۰ متر" becomes "۱۲۰", and "1,200,000" loses its separators to become
                // "1200000".
                var digits = new string(v.Where(c => char.IsDigit(c) || c == '-').ToArray());

                if (string.IsNullOrEmpty(digits))
                    return null;

                // A lone minus sign, such as a dash placeholder, is not a number.
                if (digits == "-")
                    return null;

                string persianDigits = "۰۱۲۳۴۵۶۷۸۹";
                string englishDigits = "0123456789";

                // Maps each Persian digit to its ASCII digit so long.TryParse can read it: "۱۲۰"
                // becomes "120", giving 120.
                for (int i = 0; i < 10; i++)
                {
                    digits = digits.Replace(persianDigits[i], englishDigits[i]);
                }

                if (long.TryParse(digits, out long num))
                    return num;

                return null;
            };



            /* list data*/
            var listData = new List<KeyValuePair<string, object>>();
            var listDataSections = findSectionsByName("LIST_DATA");
            // Entries are added in section and widget order, and lData returns the first match, so
            // when titles repeat, the earliest row decides the field.
            foreach (var ldSection in listDataSections)
            {
                var widgets = ldSection["widgets"] as JArray;
                if (widgets == null) continue;

                foreach (var widget in widgets)
                {
                    var widgetType = widget != null && widget["widget_type"] != null ? widget["widget_type"].ToString() : null;

                    // Info rows keep the raw JToken value under the trimmed title, so later "as
                    // string" reads of these keys give null and ToString is used instead.
                    if (widgetType == "GROUP_INFO_ROW")
                    {
                        var items = widget["data"] != null ? widget["data"]["items"] as JArray : null;
                        if (items == null) continue;

                        foreach (var item in items)
                        {
                            if (item["title"] != null && item["value"] != null)
                            {
                                var title = item["title"].ToString().Trim();
                                listData.Add(new KeyValuePair<string, object>(title, item["value"]));
                            }
                        }
                    }
                    else if (widgetType == "GROUP_FEATURE_ROW")
                    {
                        var items = widget["data"] != null ? widget["data"]["items"] as JArray : null;
                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                // Feature items with an "available" flag store a real bool, which
                                // is the only form the parking/storage/elevator/balcony fields
                                // accept below.
                                if (item["available"] != null)
                                {
                                    var titleToken = item["title"] != null ? item["title"].ToString().Trim() : "";
                                    listData.Add(new KeyValuePair<string, object>(titleToken, (bool)item["available"]));
                                }
                                else if (item["title"] != null && item["title"].Type == JTokenType.String)
                                {
                                    var titleStr = item["title"].ToString();
                                    var titleParts = titleStr.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                                    // Without a flag, a title of the form "<name> <word>" whose
                                    // second word is this fixed word stores true under just the
                                    // first word; longer names lose their later words.
                                    if (titleParts.Length >= 2 && titleParts[1] == "دارد")
                                    {
                                        listData.Add(new KeyValuePair<string, object>(titleParts[0].Trim(), true));
                                    }
                                }
                            }
                        }

                        // The expanded feature list sits under the widget's action payload; only
                        // the first widget_list found is used.
                        var widgetList = selectTokens(widget, "data.action.payload.*.widget_list").FirstOrDefault() as JArray;
                        if (widgetList != null && widgetList.Count > 0)
                        {
                            var knownPrefixes = new[] { "جنس کف", "سرویس بهداشتی", "سرمایش", "گرمایش", "تامین‌کننده آب گرم", "تأمین‌کننده آب گرم", "تأمین‌کننده آب گرم" };

                            foreach (var wItem in widgetList)
                            {
                                var data = wItem["data"];
                                if (data == null) continue;

                                var rawTitle = data["title"]?.ToString()?.Trim();
                                if (string.IsNullOrWhiteSpace(rawTitle))
                                    continue;

                                var title = rawTitle;
                                object value = data["value"]?.ToString()?.Trim();

                                var titleParts = title.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                                // A title ending in this fixed word is stored as false under the
                                // title without that word.
                                if (titleParts.Length >= 2 && titleParts[titleParts.Length - 1] == "ندارد")
                                {
                                    value = false;
                                    title = string.Join(" ", titleParts, 0, titleParts.Length - 1).Trim();
                                }

                                // An empty or missing value means the feature is simply present,
                                // so it is stored as true.
                                if (value == null || value == "")
                                {
                                    value = true;
                                }

                                if (listData.Where(eI => (object)eI.Key == value).Count() == 0)
                                {
                                    listData.Add(new KeyValuePair<string, object>(title, value));
                                }

                                // Titles that start with a known prefix are also stored under the
                                // bare prefix. The value is the rest of the title, or false when
                                // that rest ends with the negation word. For example, "<prefix>
                                // <kind>" adds (prefix, "<kind>"), which the string fields below
                                // read.
                                foreach (var prefix in knownPrefixes)
                                {
                                    if (!title.StartsWith(prefix)) continue;

                                    var suffix = title.Substring(prefix.Length).Trim();
                                    if (string.IsNullOrWhiteSpace(suffix)) continue;

                                    var suffixParts = suffix.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                                    object suffixValue = (suffixParts.Length > 0 && suffixParts[suffixParts.Length - 1] == "ندارد")
                                        ? (object)false
                                        : (object)suffix;

                                    listData.Add(new KeyValuePair<string, object>(prefix, suffixValue));
                                }
                            }
                        }
                    }
                    else if (widgetType == "UNEXPANDABLE_ROW")
                    {
                        // Stored with the untrimmed title and the raw JToken value.
                        if (widget["data"] != null && widget["data"]["title"] != null && widget["data"]["value"] != null)
                        {
                            listData.Add(new KeyValuePair<string, object>(
                                widget["data"]["title"].ToString(),
                                widget["data"]["value"]));
                        }
                    }
                    else if (widgetType == "RENT_SLIDER")
                    {
                        // Either part may be missing; parseAdNumber then receives null and yields
                        // null for the matching bound.
                        var creditInfo = widget["data"] != null ? widget["data"]["credit"] : null;
                        var rentInfo = widget["data"] != null ? widget["data"]["rent"] : null;

                        // Deposit min comes from credit.transformed_value and deposit max from
                        // credit.value; for rent, min comes from value and max from
                        // transformed_value.
                        var data2 = new {
                            exchange = true,
                            vadie_min = parseAdNumber(creditInfo != null && creditInfo["transformed_value"] != null ? creditInfo["transformed_value"].ToString() : null),
                            vadie_max = parseAdNumber(creditInfo != null && creditInfo["value"] != null ? creditInfo["value"].ToString() : null),
                            monthly_rent_min = parseAdNumber(rentInfo != null && rentInfo["value"] != null ? rentInfo["value"].ToString() : null),
                            monthly_rent_max = parseAdNumber(rentInfo != null && rentInfo["transformed_value"] != null ? rentInfo["transformed_value"].ToString() : null)
                        };

                        // Stored as an anonymous object under a fixed key; its presence is what
                        // sets the convertible-amount fields at the end.
                        listData.Add(new KeyValuePair<string, object>("مبلغ قابل تبدیل", data2));
                    }
                    
                }

            }


            // FirstOrDefault on a missing key returns a default pair whose Value is null, so every
            // absent title reads as null.
            Func<string, object> lData = title =>
            {
                var result = listData.FirstOrDefault(x => x.Key == title).Value;

                return result;
            };

            /* description*/

            var description = "";

            var descSections = findSectionsByName("DESCRIPTION");
            var descSection = descSections.FirstOrDefault();

            // Only the first DESCRIPTION section is read, and the text of all its widgets except
            // TITLE_ROW is joined with no separator.
            if (descSection != null) {
            var widgets = descSection["widgets"] as JArray;
            if (widgets != null)
            {                
                foreach(var widget in widgets)
                {
                    var widgetType = widget["widget_type"] != null ? widget["widget_type"].ToString() : null;

                    if (widgetType == "TITLE_ROW")
                        continue;

                    if (widget["data"] != null && widget["data"]["text"] != null)
                        description += widget["data"]["text"].ToString();
                }            

            }
            }



            /* get zoneId */


            int? cityId = (json["city"] != null && json["city"]["city_id"] != null) ? (int?)json["city"]["city_id"] : null;            
            // Stays empty, along with zoneId 0, when the city id or the district name is missing.
            string zoneLabel = "";
            // First throws when seo.web_info.city_persian is absent, so the input must carry that
            // path.
            string cityLabel = selectTokens(json["seo"], "web_info.city_persian").First().ToString();

            // zone finding
            if (cityId != null && selectTokens(json["seo"], "web_info.district_persian").Count() != 0)
            {
                zoneLabel = selectTokens(json["seo"], "web_info.district_persian").First().ToString();
                // Finds the zone row whose parent is the city and whose name equals the district
                // text exactly; when no row exists, the id is 0.
                zoneId = new ZoneModel().Query()
                    .Where("parent_id", cityId)
                    .Where("name", zoneLabel)
                    .FirstOrDefault()?.id ?? 0;
            }

            //create model

            var model = new DivarModel();

            model.type = estateType;
            model.type2 = estateType2;
            // Each lookup reads the first widget of the first TITLE section and yields null when
            // either is missing.
            model.title = selectTokens(findSectionsByName("TITLE").FirstOrDefault(), "widgets.0.data.title").FirstOrDefault() != null ? selectTokens(findSectionsByName("TITLE").FirstOrDefault(), "widgets.0.data.title").First().ToString() : null;
            model.subtitle = selectTokens(findSectionsByName("TITLE").FirstOrDefault(), "widgets.0.data.subtitle").FirstOrDefault() != null ? selectTokens(findSectionsByName("TITLE").FirstOrDefault(), "widgets.0.data.subtitle").First().ToString() : null;
            // The city's parent_id is read as int before widening to long.
            model.state_id = (json["city"] != null && json["city"]["parent_id"] != null)
                ? (long?)(int?)json["city"]["parent_id"] : null;
            model.city_id = cityId != null ? (long?)cityId : null;
            model.zone_id = (long?)zoneId;
            model.city_label = cityLabel;
            model.zone_label = zoneLabel;
            // Coordinates are formatted with the current culture's ToString.
            model.latitude = latitude.HasValue ? latitude.ToString() : null;
            model.longitude = longitude.HasValue ? longitude.ToString() : null;
            model.description = description;
            // Only the presence of business_ref counts; its value is not read.
            model.is_business = json["webengage"] != null && json["webengage"]["business_ref"] != null;
            // The value is parsed twice, once to test for null and again to cast to int.
            model.moterazh=parseAdNumber(lData("متراژ")!=null?lData("متراژ").ToString():null)!=null ? (int?)parseAdNumber(lData("متراژ").ToString()):null;
            model.ghimet_kel=parseAdNumber(lData("قیمت کل")!=null?lData("قیمت کل").ToString():null);
            // True only when the stored value's text equals this fixed answer; a missing row gives
            // false.
            model.is_original_image= lData("تصویر‌ها برای همین ملک است؟")?.ToString() == "بله";
            model.ghimet_npar_moter = parseAdNumber(lData("قیمت هر متر") != null ?lData("قیمت هر متر").ToString():null);
            model.year = parseAdNumber(lData("ساخت") != null?lData("ساخت").ToString():null) != null ? (int?)parseAdNumber(lData("ساخت").ToString()):null;
            model.otagh= parseAdNumber(lData("اتاق") != null ?lData("اتاق").ToString():null) != null? (int?)parseAdNumber(lData("اتاق").ToString()):null;
            // The text is cut at the first occurrence of this separator word before parsing, so "۳
            // از ۵" becomes "۳ " and then 3; without the cut, the digits would merge into 35.
            model.tabagheh= parseAdNumber(lData("طبقه") != null ?lData("طبقه").ToString().Split(new[] {"از"}, StringSplitOptions.None)[0]:null) != null? (int?)parseAdNumber(lData("طبقه").ToString().Split(new[] {"از"}, StringSplitOptions.None)[0]):null;
            model.moterazh_zamin= parseAdNumber(lData("متراژ زمین") != null ?lData("متراژ زمین").ToString():null) != null? (int?)parseAdNumber(lData("متراژ زمین").ToString()):null;

            model.vadie = parseAdNumber(lData("ودیعه") != null ?lData("ودیعه").ToString():null);
            model.monthly_rent = parseAdNumber(lData("اجارهٔ ماهانه") != null ?lData("اجارهٔ ماهانه").ToString():null);
            model.ruzemaye_adi_rent = parseAdNumber(lData("روزهای عادی") != null ?lData("روزهای عادی").ToString():null);
            model.akhar_hafte_rent = parseAdNumber(lData("آخر هفته") != null ?lData("آخر هفته").ToString():null);
            model.tatilat_menasbateya_rent = parseAdNumber(lData("تعطیلات و مناسبت‌ها") != null ?lData("تعطیلات و مناسبت‌ها").ToString():null);
            model.hzineh_nfr_ezafeh_rent = parseAdNumber(lData("هزینهٔ هر نفرِ اضافه") != null ?lData("هزینهٔ هر نفرِ اضافه").ToString():null);

            // Only a stored bool counts, so JToken or string values and missing rows all give
            // false.
            model.parking= (lData("پارکینگ") is bool b) ? b:false;
            model.anbari= (lData("انباری") is bool b2) ? b2:false;
            model.asansor= (lData("آسانسور") is bool b3) ? b3:false;
            model.balekan= (lData("بالکن") is bool b4) ? b4:false;
            // Only string entries (from the expanded feature list or prefix splits) pass the "as
            // string" cast; JToken values from info rows give null.
            model.johat_sakhtaman= lData("جهت ساختمان") as string;
            model.sarvis_bahdashti = lData("سرویس بهداشتی") as string;
            model.jens_kof = lData("جنس کف") as string;
            model.sarmayesh = lData("سرمایش") as string;
            model.garmayesh = lData("گرمایش") as string;
            // Both spellings of the key are tried, and the first non-null string is used.
            model.taminkonandeh_ab_garam= lData("تأمین‌کننده آب گرم") as string ?? lData("تامین‌کننده آب گرم") as string;
            // Collects every image token of the first IMAGE section's first widget and stores them
            // as a JSON array string, which is "[]" when none are found.
            model.gallery = JsonConvert.SerializeObject(selectTokens(findSectionsByName("IMAGE").FirstOrDefault(), "widgets.0.data.items.*.image"));
            // Only a rent slider adds this key, so a non-null value is always the anonymous object
            // above, and its members are read dynamically.
            dynamic transVal = lData("مبلغ قابل تبدیل");
            if (transVal != null)
            {
                model.is_mobolgh_ghabel_tabadil = true;
                model.vadie_min = transVal.vadie_min;
                model.vadie_max = transVal.vadie_max;
                model.monthly_rent_min = transVal.monthly_rent_min;
                model.monthly_rent_max = transVal.monthly_rent_max;
                model.vadie_min = transVal.vadie_min;
            }

            return model;
        }
    }
}
