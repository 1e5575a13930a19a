using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalraVan.Modules.Notification
{
    /// <summary>
    /// Turns the light Markdown typed in a message into the HTML that Telegram's HTML parse mode
    /// accepts (b, i, u, s, a, code, pre); all other text is escaped and line breaks stay as they are.
    /// </summary>
    public static class MarkdownToHtml
    {
        public static string Convert(string markdown)
        {
            if (string.IsNullOrEmpty(markdown)) return markdown ?? "";

            var text = markdown.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

            // Code and link targets are set aside first, so the emphasis rules below leave their
            // '*', '_' and '~' alone.
            var kept = new List<string>();
            string keep(string html) { kept.Add(html); return "\u0001" + (kept.Count - 1) + "\u0002"; }

            text = Regex.Replace(text, @"```[^\n`]*\n?([\s\S]*?)```", m => keep("<pre>" + m.Groups[1].Value + "</pre>"));
            text = Regex.Replace(text, @"`([^`\n]+)`", m => keep("<code>" + m.Groups[1].Value + "</code>"));
            text = Regex.Replace(text, @"\[([^\]\n]+)\]\(([^)\s]+)\)", m => keep("<a href=\"" + m.Groups[2].Value.Replace("\"", "&quot;") + "\">") + m.Groups[1].Value + "</a>");

            text = Regex.Replace(text, @"\*\*(?=\S)(.+?)(?<=\S)\*\*", "<b>$1</b>");
            text = Regex.Replace(text, @"(?<!\w)__(?=\S)(.+?)(?<=\S)__(?!\w)", "<u>$1</u>");
            text = Regex.Replace(text, @"~~(?=\S)(.+?)(?<=\S)~~", "<s>$1</s>");
            text = Regex.Replace(text, @"(?<![\w*])\*(?=\S)(.+?)(?<=\S)\*(?![\w*])", "<i>$1</i>");
            text = Regex.Replace(text, @"(?<!\w)_(?=\S)(.+?)(?<=\S)_(?!\w)", "<i>$1</i>");

            return Regex.Replace(text, "\u0001(\\d+)\u0002", m => kept[int.Parse(m.Groups[1].Value)]);
        }
    }
}
