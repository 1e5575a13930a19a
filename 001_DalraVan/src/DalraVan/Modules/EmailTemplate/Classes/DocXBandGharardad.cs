/*
 * Writes contract band bodies into a .docx, in the first paragraph whose text contains
 * {{band_gharardad}}. Each body is scanned for [[...]] JSON tokens. Literal text goes through
 * applyRtlFix, which swaps paired brackets for right-to-left layout while keeping {{...}} and
 * [[...]] tokens intact. Style tokens become runs with their own bold, italic, underline, size,
 * font and colour, and any other token is written back as [[id]] in its own formatting. The font
 * chosen in the constructor is the default throughout, with a default size of 12.
 */
using DalraVan.Modules.EmailTemplate.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace DalraVan.Modules.EmailTemplate.Classes
{
    public class DocXBandGharardad
    {
        /// <summary>
        /// This is the default font for every run. Tokens whose font is blank, Vazirmatn or
        /// Vazirmatnfa fall back to it through resolveFont.
        /// </summary>
        private readonly string font;

        public DocXBandGharardad(string font = "Vazirmatnfa")
        {
            this.font = string.IsNullOrWhiteSpace(font) ? "Vazirmatnfa" : font;
        }

        public void render(DocX doc, EmailTemplateModel template)
        {
            render(doc, template.items());
        }

        public void render(DocX doc, IEnumerable<EmailTemplateItemModel> templateItems)
        {
            // Only the first paragraph that contains the marker is filled, and a document without
            // the marker is left untouched.
            Paragraph paragraph = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{band_gharardad}}"));
            if (paragraph == null) return;

            // Removes the paragraph's text from index 0 to its end, so the band text replaces the
            // placeholder.
            paragraph.RemoveText(0, false);
            paragraph.Direction = Direction.RightToLeft;
            paragraph.Alignment = Alignment.left;

            // System bands are excluded here, and the remaining items are emitted from the highest
            // order to the lowest.
            List<EmailTemplateItemModel> ordered = templateItems
                .Where(q => !q.isSystem)
                .OrderByDescending(q => q.order)
                .ToList();
            if (ordered.Count == 0) return;
            // The last item in this order gets no trailing break, judged by id. Items with empty
            // bodies are skipped entirely, breaks included.
            EmailTemplateItemModel last = ordered.Last();
            foreach (EmailTemplateItemModel item in ordered)
            {
                if (string.IsNullOrEmpty(item.body)) continue;
                paragraph.Direction = Direction.RightToLeft;
                paragraph.Alignment = Alignment.left;
                // applyRtlFix is passed as a delegate so that the static walker can use this
                // instance's bracket mirroring.
                AppendBodyWithRegex(paragraph, item.body, applyRtlFix, font, 12d);
                if (last.id != item.id)
                {
                    // Two line breaks leave a blank line between consecutive bands.
                    paragraph.AppendLine();
                    paragraph.AppendLine();
                }
            }
        }

        /// <summary>
        /// Renders a resolved item's body into the already-located band_gharardad
        /// paragraph placeholder, so bracket tokens become real styled runs.
        /// </summary>
        public void renderBand(Paragraph paragraph, string body)
        {
            // The text is appended after whatever the paragraph already holds. Nothing is cleared
            // here, and no separators are added.
            if (paragraph == null || string.IsNullOrEmpty(body)) return;
            paragraph.Direction = Direction.RightToLeft;
            paragraph.Alignment = Alignment.left;
            AppendBodyWithRegex(paragraph, body, applyRtlFix, font, 12d);
        }

        /// <summary>
        /// Walk body, splitting into literal text and [[...]] tokens. Each token
        /// is rendered as a styled run using the token's bold/italic/underline/
        /// fontSize/fontFamily/color. Falls back to template defaults
        /// when a token has no explicit value.
        /// </summary>
        private static void AppendBodyWithRegex(
            Paragraph paragraph,
            string body,
            System.Func<string, string> applyRtlFix,
            string defaultFont,
            double defaultSize)
        {
            if (string.IsNullOrWhiteSpace(body)) return;

            var regex = new Regex(@"\[\[(.*?)\]\]", RegexOptions.Singleline);
            var matches = regex.Matches(body);
            // lastIndex marks the end of the previous token, so the literal text between tokens is
            // emitted in order.
            int lastIndex = 0;

            foreach (Match match in matches)
            {
                if (match.Index > lastIndex)
                {
                    string normalText = body.Substring(lastIndex, match.Index - lastIndex);
                    // Only literal text is mirrored at this point. Non-style tokens are never
                    // mirrored, and a style token's text is mirrored in AppendStyledRun.
                    AppendPlainText(paragraph, applyRtlFix(normalText), defaultFont, defaultSize);
                }

                string jsonContent = match.Groups[1].Value;
                try
                {
                    // Style tokens are emitted as:
                    //   [[{"typeClass":"style","text":"...","bold":bool, ...}]]
                    // Branching on the shape lets us render with real Xceed bold
                    // runs instead of stripping the markup and losing it.
                    using (JsonDocument probe = JsonDocument.Parse(jsonContent))
                    {
                        string typeClass = null;
                        if (probe.RootElement.TryGetProperty("typeClass", out var tc))
                            typeClass = tc.GetString();

                        if (string.Equals(typeClass, "style", StringComparison.OrdinalIgnoreCase))
                        {
                            StyledSpanToken t = JsonSerializer.Deserialize<StyledSpanToken>(jsonContent);
                            AppendStyledRun(paragraph, t, applyRtlFix, defaultFont, defaultSize);
                        }
                        else
                        {
                            // A non-style token is written back as [[id]], or as its raw JSON when
                            // it has no id property, so it stays visible as a marker in its own
                            // font, size and emphasis. For example, [[{"id":"x","bold":true}]]
                            // becomes a bold [[x]].
                            string id = probe.RootElement.TryGetProperty("id", out var idProp)
                                ? idProp.GetString()
                                : match.Groups[1].Value;
                            TempVar tempVar = JsonSerializer.Deserialize<TempVar>(jsonContent);
                            AppendPlainText(
                                paragraph,
                                "[[" + id + "]]",
                                resolveFont(tempVar.fontFamily, defaultFont),
                                tempVar.fontSize,
                                tempVar.bold,
                                tempVar.italic,
                                tempVar.underline);
                        }
                    }
                }
                catch
                {
                    // Bad JSON is written out verbatim in the default font and size, without
                    // mirroring.
                    AppendPlainText(paragraph, match.Value, defaultFont, defaultSize);
                }

                lastIndex = match.Index + match.Length;
            }

            // This covers the text after the last token, or the whole body when there are no
            // tokens.
            if (lastIndex < body.Length)
            {
                string remainingText = body.Substring(lastIndex);
                AppendPlainText(paragraph, applyRtlFix(remainingText), defaultFont, defaultSize);
            }
        }

        private static string resolveFont(string font, string templateFont)
        {
            // Treat unspecified, 'Vazirmatn' and 'Vazirmatnfa' as
            // 'default to the template's own font'.
            if (string.IsNullOrWhiteSpace(font)
                || font == "Vazirmatn"
                || font == "Vazirmatnfa")
                return templateFont;
            return font;
        }

        private static void AppendPlainText(
            Paragraph paragraph,
            string text,
            string font,
            double size,
            bool bold = false,
            bool italic = false,
            bool underline = false)
        {
            if (string.IsNullOrEmpty(text)) return;

            // Each '\n' becomes a line break inside the same paragraph rather than a new
            // paragraph.
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // With Xceed's chained calls, the formatting applied after Append affects the text
                // just appended, so font, size and emphasis are set line by line. Direction and
                // alignment are applied again after every append.
                paragraph.Append(lines[i]).Font(font).FontSize(size);
                paragraph.Direction = Direction.RightToLeft;
                paragraph.Alignment = Alignment.left;
                if (bold) paragraph.Bold(true);
                if (italic) paragraph.Italic(true);
                if (underline) paragraph.UnderlineStyle(UnderlineStyle.singleLine);
                if (i < lines.Length - 1)
                    paragraph.AppendLine();
            }
        }

        private static void AppendStyledRun(
            Paragraph paragraph,
            StyledSpanToken t,
            System.Func<string, string> applyRtlFix,
            string defaultFont,
            double defaultSize)
        {
            // A null token produces one empty run styled with the defaults.
            string text = t?.text ?? string.Empty;
            // A style token's text is mirrored before it is split into lines, so line breaks
            // survive the mirroring.
            if (applyRtlFix != null) text = applyRtlFix(text);
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                Paragraph run = paragraph.Append(lines[i]);
                paragraph.Direction = Direction.RightToLeft;
                paragraph.Alignment = Alignment.left;
                ApplyDocxStyle(run, t, defaultFont, defaultSize);
                if (i < lines.Length - 1) paragraph.AppendLine();
            }
        }

        private static void ApplyDocxStyle(Paragraph run, StyledSpanToken t, string defaultFont, double defaultSize)
        {
            run.Font(resolveFont(t?.fontFamily, defaultFont));
            // When fontSize is null, the callers' default size of 12 is used.
            run.FontSize(t?.fontSize ?? defaultSize);
            if (t?.bold ?? false) run.Bold(true);
            if (t?.italic ?? false) run.Italic(true);
            if (t?.underline ?? false) run.UnderlineStyle(Xceed.Document.NET.UnderlineStyle.singleLine);
            if (!string.IsNullOrWhiteSpace(t?.color))
            {
                try
                {
                    // Colours use HTML notation, such as "#FF0000" or "red". A value that
                    // ColorTranslator cannot parse is ignored, and the run keeps its default
                    // colour.
                    var c = System.Drawing.ColorTranslator.FromHtml(t.color);
                    run.Color(System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
                }
                catch { }
            }
        }

        /// <summary>
        /// Mirrors paired bracket characters by swapping each opening bracket with its closing
        /// partner and the reverse. For example, "(a) «b»" becomes ")a( »b«". [[...]] and {{...}}
        /// tokens are first hidden under __PH_n__ keys and restored afterwards, so their brackets
        /// stay as written.
        /// </summary>
        protected string ApplyLroPdfToBrackets(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            Dictionary<string, string> placeholders = new Dictionary<string, string>();
            // One counter across both passes keeps the keys unique. The trailing "__" stops
            // __PH_1__ from matching inside __PH_10__.
            int ph = 0;

            text = Regex.Replace(
                text,
                @"\[\[(.*?)\]\]",
                m => { string key = $"__PH_{ph++}__"; placeholders[key] = m.Value; return key; },
                RegexOptions.Singleline | RegexOptions.CultureInvariant);

            text = Regex.Replace(
                text,
                @"\{\{(.*?)\}\}",
                m => { string key = $"__PH_{ph++}__"; placeholders[key] = m.Value; return key; },
                RegexOptions.Singleline | RegexOptions.CultureInvariant);

            var pairs = new Dictionary<char, char>
            {
                { '(', ')' }, { ')', '(' },
                { '[', ']' }, { ']', '[' },
                { '{', '}' }, { '}', '{' },
                { '（', '）' }, { '）', '（' },
                { '［', '］' }, { '］', '［' },
                { '｛', '｝' }, { '｝', '｛' },
                { '«', '»' }, { '»', '«' },
                { '‹', '›' }, { '›', '‹' }
            };

            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
                sb.Append(pairs.TryGetValue(c, out var mirror) ? mirror : c);
            text = sb.ToString();

            // The keys contain no bracket characters, so mirroring leaves them intact for this
            // plain Replace.
            foreach (var kvp in placeholders)
                text = text.Replace(kvp.Key, kvp.Value);

            return text;
        }

        protected string applyRtlFix(string text)
        {
            // Mirrors brackets for RTL text while keeping {{}} and [[]] tokens intact.

            // 1️⃣ Store {{}} and [[]] temporarily before applying mirrored brackets
            Dictionary<string, string> placeholders = new Dictionary<string, string>();
            // These __PLACEHOLDER_n__ keys differ from the __PH_n__ keys in ApplyLroPdfToBrackets,
            // so the two rounds of hiding do not clash.
            int counter = 0;

            // Replace both {{}} and [[]] per character group with unique keys
            text = Regex.Replace(text, @"\[\[(.*?)\]\]", m =>
            {
                var key = $"__PLACEHOLDER_{counter++}__";
                placeholders[key] = m.Value;
                return key;
            });

            // Both patterns here run without Singleline, so a token that spans a newline is not
            // hidden at this step. ApplyLroPdfToBrackets then hides it with its own Singleline
            // patterns.
            text = Regex.Replace(text, @"\{\{(.*?)\}\}", m =>
            {
                var key = $"__PLACEHOLDER_{counter++}__";
                placeholders[key] = m.Value;
                return key;
            });

            // 2️⃣ Apply bracket mirroring for RTL
            text = ApplyLroPdfToBrackets(text);

            // 3️⃣ Restore placeholders
            foreach (var kvp in placeholders)
            {
                // Restoring after mirroring brings each token back with its original brackets.
                text = text.Replace(kvp.Key, kvp.Value);
            }

            return text;
        }
    }
}
