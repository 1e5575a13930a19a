/*
 * Builds the editable variable list for an email template by filling groupItems with
 * RentSaleGroupItem groups of RentSaleVarItem fields. render makes two passes over the same
 * collection. The first pass reads the template's items, whose bodies carry JSON markers. The
 * second reads the base64 Word body, whose text, footers and headers carry group#label#type
 * markers. Each field takes its saved id and value from varItems by key, or 0 and an empty string
 * when nothing matches. A key already present in a group is never added again, so the first
 * occurrence wins.
 */
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace DalraVan.Modules.EmailTemplate.Classes
{
    public class SetTemplateData
    {
        public void render(ObservableCollection<RentSaleGroupItem> groupItems, EmailTemplateModel temp,List<Estate.Classes.RentSaleVarItem> varItems)
        {
            // The collection is cleared before the null check, so a null template leaves it empty.
            groupItems.Clear();
            if (temp == null) return;
            foreach (var item in temp.items())
            {
                if (item.isSystem || item.body == null) continue;
                // The lazy .*? stops at the first ]], so two markers on one line are matched
                // separately. Each captured text must be a JSON object that deserializes to
                // TempVar.
                Regex regex = new Regex(@"\[\[(.*?)\]\]");
                MatchCollection matches = regex.Matches(item.body);
                foreach (Match match in matches)
                {
                   
                    var tempVar = JsonSerializer.Deserialize<TempVar>(match.Groups[1].Value);
                    // TempVar sets typeClass to "var" by default, so JSON without that property is
                    // kept, and any other value is skipped.
                    if (tempVar.typeClass != "var")
                        continue;
                    if (groupItems.Where(q => q.label == item.name).Count() == 0)
                    {
                        groupItems.Add(new RentSaleGroupItem() { label = item.name });
                    }
                    var groupItem = groupItems.Where(q => q.label == item.name).First();

                    if (groupItem.body == null)
                    {
                        groupItem.body = item.body;
                        // Only the first matching item sets the group's body and order. The order
                        // is the item's order plus its id, so order 3 with id 10 gives 13.
                        groupItem.order = item.order + item.id;
                    }
                    if (groupItem.items.Where(q => q.key == tempVar.id).Count() != 0)
                        continue;

                    string value = "";
                    int col_id = 0;
                    
                    if (varItems.Where(q => q.key == tempVar.id).Count() != 0)
                    {
                        var item2 = varItems.Where(q => q.key == tempVar.id).First();
                        col_id = item2.id;
                        value = item2.value;
                    }
                    groupItem.items.Add(new RentSaleVarItem()
                    {
                        id_json = match.Groups[1].Value,
                        id = col_id,
                        key = tempVar.id,
                        label = tempVar.label,
                        type = tempVar.type,
                        value = value,
                    });



                }
            }
            // temp.body holds the template document as base64. DocX loads it from memory, and
            // doc.Text supplies its plain text.
            byte[] bytes = Convert.FromBase64String(temp.body);

            var ms = new MemoryStream(bytes);
            var doc = DocX.Load(ms);
            string body = doc.Text;
            // Footer and header XML values are appended to the body so that markers placed there
            // are found too.
            if (doc.Footers != null)
            {
                if (doc.Footers.Odd != null)
                {
                    body += doc.Footers.Odd.Xml.Value;
                }
                if (doc.Footers.First != null)
                {
                    body += doc.Footers.First.Xml.Value;
                }
                if (doc.Footers.Even != null)
                {
                    body += doc.Footers.Even.Xml.Value;
                }
            }
            if (doc.Headers != null)
            {
                if (doc.Headers.Odd != null)
                {
                    body += doc.Headers.Odd.Xml.Value;
                }
                if (doc.Headers.First != null)
                {
                    body += doc.Headers.First.Xml.Value;
                }
                if (doc.Headers.Even != null)
                {
                    body += doc.Headers.Even.Xml.Value;
                }
            }

            Regex regex2 = new Regex(@"\[\[(.*?)\]\]");
            MatchCollection matches2 = regex2.Matches(body);
            foreach (Match match in matches2)
            {
                var key = match.Groups[1].Value;
                // Underscores become spaces only in group and label. For example,
                // [[Owner_Info#Full_Name#date]] yields group "Owner Info", label "Full Name" and
                // type "date", while key keeps the raw text with its underscores.
                var parts = key.Replace("_", " ").Split('#');
                // A marker without '#' names no field and is left out.
                if (parts.Length < 2)
                    continue;
                var group = parts[0];
                var label = parts[1];
                // Without a third part, the field type is text.
                var type = "text";
                if (parts.Length >=3)
                {
                     type = parts[2];

                }

                if (groupItems.Where(q => q.label == group).Count() == 0)
                {
                    groupItems.Add(new RentSaleGroupItem() { label = group });
                }
                var groupItem = groupItems.Where(q => q.label == group).First();
               
                if (groupItem.items.Where(q => q.key == key).Count() != 0)
                    continue;
                string value = "";
                int col_id = 0;
                if (varItems.Where(q => q.key == key).Count() != 0)
                {
                    var item = varItems.Where(q => q.key == key).First();
                    col_id = item.id;
                    value = item.value;
                }
                groupItem.items.Add(new RentSaleVarItem()
                {
                    id_json = col_id.ToString(),
                    id = col_id,
                    key = key,
                    label = label,
                    type = type,
                    value = value,
                });

            }

        }
    }
}
