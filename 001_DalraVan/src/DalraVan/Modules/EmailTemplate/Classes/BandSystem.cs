/*
 * Defines the system contract bands and the variables they expose. At present the only system band
 * is the one for the contract parties. For each side of a sale or rent template and each customer
 * field, vars builds an id of the form sys#parties#side#field. values computes the same ids from
 * per-side customer tables, and resolveBody swaps the matching [[...]] tokens in a band body for
 * style tokens that hold those values and keep each token's formatting. options, label and sides
 * feed selection lists, and templateHasPlaceholder checks a base64 .docx template for a {{key}}
 * marker.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Rent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xceed.Words.NET;

namespace DalraVan.Modules.EmailTemplate.Classes
{
    public class BandSystem
    {
        /// <summary>
        /// Every system variable id starts with this prefix, and isSystemVar relies on it to tell
        /// these ids apart from ordinary template variables.
        /// </summary>
        public const string PREFIX = "sys#";

        public const string KEY_PARTIES = "parties";

        public const string PLACEHOLDER_PARTIES = "band_parties";

        /// <summary>
        /// There is a single system band, parties, and vars produces variables only for this key.
        /// </summary>
        public static List<BandSystemItem> items()
        {
            return new List<BandSystemItem>
            {
                new BandSystemItem { key = KEY_PARTIES, label = "بند مخصوص طرفین قرارداد" }
            };
        }

        /// <summary>
        /// The selection list starts with an entry whose key is empty, meaning an ordinary band,
        /// followed by the system bands from items().
        /// </summary>
        public static List<BandSystemItem> options()
        {
            List<BandSystemItem> result = new List<BandSystemItem>
            {
                new BandSystemItem { key = "", label = "بند عادی" }
            };
            result.AddRange(items());
            return result;
        }

        public static string label(string systemKey)
        {
            // A null, empty or blank key means an ordinary band, and an unknown key is returned
            // unchanged as its own label.
            if (string.IsNullOrWhiteSpace(systemKey)) return "عادی";
            BandSystemItem item = items().FirstOrDefault(q => q.key == systemKey);
            return item != null ? item.label : systemKey;
        }

        public static List<BandSystemSide> sides(string templateType)
        {
            if (templateType == "sale")
            {
                return new List<BandSystemSide>
                {
                    new BandSystemSide { key = "seller", label = "فروشنده/فروشندگان" },
                    new BandSystemSide { key = "buyer", label = "خریدار/خریداران" }
                };
            }
            if (templateType == "rent")
            {
                return new List<BandSystemSide>
                {
                    new BandSystemSide { key = "lessor", label = "موجر/موجرین" },
                    new BandSystemSide { key = "tenant", label = "مستاجر/مستاجرین" }
                };
            }
            // Any other type, including null, gets all four sides in this order: lessor, tenant,
            // seller, buyer.
            List<BandSystemSide> both = sides("rent");
            both.AddRange(sides("sale"));
            return both;
        }

        public static List<string> tableKeys()
        {
            // Passing null selects the combined four-side list, so the keys cover both template
            // types in rent-then-sale order.
            return sides(null).Select(q => q.tableKey).ToList();
        }

        /// <summary>
        /// The order of these keys sets the order of the variables in vars and the keys that values
        /// writes. fieldValue reads each key from a customer, through reflection on the property of
        /// the same name unless the key has its own handling.
        /// </summary>
        protected static List<KeyValuePair<string, string>> fields()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("full_name", "نام و نام خانوادگی"),
                new KeyValuePair<string, string>("name", "نام"),
                new KeyValuePair<string, string>("family", "نام خانوادگی"),
                new KeyValuePair<string, string>("father", "نام پدر"),
                new KeyValuePair<string, string>("code", "شماره شناسنامه"),
                new KeyValuePair<string, string>("place_issue", "صادره از"),
                new KeyValuePair<string, string>("national_code", "کد ملی"),
                new KeyValuePair<string, string>("date_birth", "تاریخ تولد"),
                new KeyValuePair<string, string>("address", "نشانی (ساکن)"),
                new KeyValuePair<string, string>("phone", "تلفن"),
                new KeyValuePair<string, string>("mobile", "موبایل"),
                new KeyValuePair<string, string>("company_name", "نام شرکت"),
                new KeyValuePair<string, string>("registration_number", "شماره ثبت شرکت"),
                new KeyValuePair<string, string>("national_id", "شناسه ملی شرکت")
            };
        }

        public static bool templateHasPlaceholder(string body, string key)
        {
            // An empty body counts as already containing the placeholder.
            if (string.IsNullOrEmpty(body)) return true;
            try
            {
                // body is read as base64-encoded .docx bytes. A bad base64 string, or a file that
                // DocX cannot load, falls into the catch and yields false.
                byte[] bytes = Convert.FromBase64String(body);
                using (MemoryStream memoryStream = new MemoryStream(bytes))
                {
                    DocX doc = DocX.Load(memoryStream);
                    return doc.Text.Contains("{{" + key + "}}");
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: varId("parties", "buyer", "name") gives "sys#parties#buyer#name".
        /// </summary>
        public static string varId(string systemKey, string sideKey, string field)
        {
            return PREFIX + systemKey + "#" + sideKey + "#" + field;
        }

        public static bool isSystemVar(string id)
        {
            return id != null && id.StartsWith(PREFIX);
        }

        public static List<BandSystemVar> vars(string systemKey, string templateType)
        {
            List<BandSystemVar> list = new List<BandSystemVar>();
            // Any key other than parties yields an empty list.
            if (systemKey != KEY_PARTIES) return list;
            // There is one variable per side and field, so a rent template gives 2 sides × 14
            // fields = 28 variables.
            foreach (BandSystemSide side in sides(templateType))
            {
                foreach (KeyValuePair<string, string> field in fields())
                {
                    list.Add(new BandSystemVar
                    {
                        id = varId(systemKey, side.key, field.Key),
                        sideLabel = side.label,
                        fieldLabel = field.Value,
                        label = side.label + " - " + field.Value,
                    });
                }
            }
            return list;
        }

        public static Dictionary<string, string> values(Dictionary<string, List<RentCustomerModel>> tables)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (tables == null) return result;
            foreach (KeyValuePair<string, List<RentCustomerModel>> tableEntry in tables)
            {
                // A table key may end in "_table". For example, "tenant_table" becomes side
                // "tenant", matching the side part of the ids built by vars.
                string sideKey = tableEntry.Key.EndsWith("_table")
                    ? tableEntry.Key.Substring(0, tableEntry.Key.Length - "_table".Length)
                    : tableEntry.Key;
                // A null customer list still produces every field id, each mapped to an empty
                // string.
                List<RentCustomerModel> customers = tableEntry.Value ?? new List<RentCustomerModel>();
                foreach (KeyValuePair<string, string> field in fields())
                {
                    // Blank values are dropped before joining, so tenants named A and B give "A -
                    // B", and all-blank customers give "". If two table keys reduce to the same
                    // side, the later one overwrites the earlier one's entries.
                    List<string> parts = customers.Select(customer => fieldValue(customer, field.Key))
                        .Where(part => !string.IsNullOrWhiteSpace(part)).ToList();
                    result[varId(KEY_PARTIES, sideKey, field.Key)] = string.Join(" - ", parts);
                }
            }
            return result;
        }

        protected static string fieldValue(RentCustomerModel customer, string field)
        {
            if (customer == null) return "";
            if (field == "full_name")
            {
                // When full_name is blank, the result is name and family joined by a space and
                // trimmed, so a missing half leaves no stray space.
                if (!string.IsNullOrWhiteSpace(customer.full_name)) return customer.full_name;
                return (customer.name + " " + customer.family).Trim();
            }
            if (field == "date_birth")
            {
                if (string.IsNullOrWhiteSpace(customer.date_birth)) return "";
                // The date is parsed through Carbon and reformatted as yyyy/MM/dd. A date that
                // cannot be parsed is returned as stored.
                try
                {
                    return DalraVan.Modules.Core.Carbon.convertToPersionFormat(
                        DalraVan.Modules.Core.Carbon.Parse(customer.date_birth), "yyyy/MM/dd");
                }
                catch
                {
                    return customer.date_birth;
                }
            }
            // Any other key is read from the public property with that exact (case-sensitive)
            // name. A key with no such property yields "", and a non-null value goes through
            // ToString.
            PropertyInfo prop = typeof(RentCustomerModel).GetProperty(field);
            if (prop == null) return "";
            object value = prop.GetValue(customer);
            return value != null ? value.ToString() : "";
        }

        public static string resolveBody(string body, Dictionary<string, string> values, string emptyValue = "_______")
        {
            // A null or empty body is returned as it is.
            if (string.IsNullOrEmpty(body)) return body;
            // The text inside each [[...]] token is JSON. The lazy match, with Singleline, ends at
            // the first "]]" and may span several lines.
            return Regex.Replace(body, @"\[\[(.*?)\]\]", match =>
            {
                string jsonContent = match.Groups[1].Value;
                try
                {
                    using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(jsonContent))
                    {
                        // A token without a typeClass is treated as a variable.
                        string typeClass = doc.RootElement.TryGetProperty("typeClass", out var tcProp) ? tcProp.GetString() : "var";
                        // Style tokens live in the bracket grammar but are rendered elsewhere;
                        // never expand or strip them here.
                        if (string.Equals(typeClass, "style", StringComparison.OrdinalIgnoreCase)) return match.Value;
                    }
                    // Tokens whose id lacks the sys# prefix, including tokens with no id, are
                    // returned unchanged.
                    TempVar token = System.Text.Json.JsonSerializer.Deserialize<TempVar>(jsonContent);
                    if (!isSystemVar(token.id)) return match.Value;
                    string replaceValue;
                    // A missing dictionary, an unknown id or a blank value all print emptyValue,
                    // so the band never shows an empty gap.
                    if (values == null || !values.TryGetValue(token.id, out replaceValue) || string.IsNullOrWhiteSpace(replaceValue))
                        replaceValue = emptyValue;
                    // The variable becomes a style token that holds the value as its text and
                    // carries over the token's formatting. DocXBandGharardad renders such a token
                    // as a styled run.
                    StyledSpanToken styledSpanToken = new StyledSpanToken
                    {
                        typeClass = "style",
                        text = replaceValue,
                        bold = token.bold,
                        italic = token.italic,
                        underline = token.underline,
                        fontSize = token.fontSize,
                        fontFamily = token.fontFamily,
                        color = token.color,
                        bgColor = token.bgColor,
                    };
                    return "[[" + System.Text.Json.JsonSerializer.Serialize(styledSpanToken) + "]]";
                }
                catch
                {
                    // Malformed JSON, or any other failure, keeps the token's original text.
                    return match.Value;
                }
            }, RegexOptions.Singleline);
        }
    }
}
