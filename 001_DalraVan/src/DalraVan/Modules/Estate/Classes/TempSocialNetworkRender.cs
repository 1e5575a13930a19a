/*
 * Replaces every [[...]] token in a text body with whatever the callback returns for the variable
 * parsed from the JSON between the brackets. A token whose typeClass is "style" becomes a
 * formatted-text variable.
 */
using System;
using System.Text.Json;
using DalraVan.Modules.EmailTemplate.Classes;
using System.Text.RegularExpressions;
using System.Text.Json.Serialization;

namespace DalraVan.Modules.Estate.Classes
{
    public class TempSocialNetworkRender
    {
        public static string render(string body, Func<ListSocialNetworkVar, string> callback)
        {
            // The non-greedy match ends at the first "]]", and Singleline lets a token span
            // several lines.
            Regex regex = new Regex(@"\[\[(.*?)\]\]", RegexOptions.Singleline);

            var matches = regex.Matches(body);


            foreach (Match match in matches)
            {
                string jsonString = match.Groups[1].Value; // بدنه JSON داخل براکت‌ها

                // Invalid JSON inside a token throws here and stops the whole render.
                var json = JsonDocument.Parse(jsonString);
                string typeClass = null;
                if (json.RootElement.TryGetProperty("typeClass", out var typeClassProp))
                    typeClass = typeClassProp.GetString();

                ListSocialNetworkVar? socialNetworkVar = new();

                // The comparison ignores case, so "Style" also counts.
                if(string.Equals(typeClass, "style", StringComparison.OrdinalIgnoreCase)) {
                        var token = System.Text.Json.JsonSerializer.Deserialize<DalraVan.Modules.EmailTemplate.Classes.StyledSpanToken>(jsonString, (JsonSerializerOptions?)null);
                    socialNetworkVar = new ListSocialNetworkVar() {
                        text = token.text,
                        bold = token.bold,
                        italic = token.italic,
                        quote = token.quote,
                        underline = token.underline
                    };
                } else {
                    socialNetworkVar = System.Text.Json.JsonSerializer.Deserialize<ListSocialNetworkVar>(jsonString, (JsonSerializerOptions?)null);
                }


                // Replace swaps every identical copy at once. A repeated token's later matches
                // find nothing left to replace, but they are still parsed and still call the
                // callback.
                body = body.Replace(
                    "[[" + jsonString + "]]",
                    callback(socialNetworkVar)
                    );
            }
            
            return body;
        }
    }
}
