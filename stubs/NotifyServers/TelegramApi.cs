// Stand-in for the Telegram Bot API (/bot{token}/sendMessage, sendMediaGroup, sendDocument) that TelegramBot calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

namespace NotifyServers
{
    /// <summary>
    /// Checks the token in the path, reads form or multipart fields, refuses text whose HTML uses a
    /// tag the HTML parse mode does not take or leaves one unclosed, and answers {ok}.
    /// </summary>
    public class TelegramApi : LocalServer
    {
        public string Token;
        /// <summary>
        /// This list lacks tags the real HTML parse mode takes, such as blockquote and tg-spoiler,
        /// so text using them fails here but not with Telegram.
        /// </summary>
        static readonly HashSet<string> tags = new HashSet<string> { "b", "strong", "i", "em", "u", "ins", "s", "strike", "del", "a", "code", "pre" };

        public TelegramApi(string token) { Token = token; }

        /// <summary>The address to put in setting telegram_api_url (the token follows it).</summary>
        public string Url => BaseUrl + "bot";

        protected override (int status, string json) handle(HttpListenerRequest request, Received r)
        {
            var m = Regex.Match(r.Path, @"^/bot([^/]+)/(sendMessage|sendMediaGroup|sendDocument)$");
            if (!m.Success) return error(404, "Not Found");
            if (m.Groups[1].Value != Token) return error(401, "Unauthorized");
            readFields(request, r);
            // Any non-empty chat_id passes here; the real API refuses an unknown chat.
            if (!r.Fields.TryGetValue("chat_id", out var chat) || chat == "") return error(400, "Bad Request: chat_id is empty");

            string method = m.Groups[2].Value, text;
            if (method == "sendMessage")
            {
                if (!r.Fields.TryGetValue("text", out text) || text == "") return error(400, "Bad Request: message text is empty");
            }
            else if (method == "sendDocument")
            {
                // Only an uploaded file passes as document here; the real API also takes a file_id
                // or URL string.
                if (!r.Files.ContainsKey("document")) return error(400, "Bad Request: there is no document in the request");
                r.Fields.TryGetValue("caption", out text);
            }
            else
            {
                using (var media = JsonDocument.Parse(r.Fields["media"]))
                {
                    foreach (var item in media.RootElement.EnumerateArray())
                        if (!r.Files.ContainsKey(item.GetProperty("media").GetString().Replace("attach://", "")))
                            return error(400, "Bad Request: wrong file identifier");
                    text = media.RootElement.EnumerateArray().Select(e => e.TryGetProperty("caption", out var c) ? c.GetString() : null).FirstOrDefault(c => c != null);
                }
            }
            if (text != null && r.Fields.TryGetValue("parse_mode", out var mode) && mode == "HTML" && !validHtml(text))
                return error(400, "Bad Request: can't parse entities");

            // The real API also returns result, holding the sent message or messages; this stub
            // answers without it.
            return (200, JsonSerializer.Serialize(new { ok = true }));
        }

        /// <summary>Every '&lt;' opens an allowed tag and every tag is closed in order.</summary>
        static bool validHtml(string html)
        {
            var open = new Stack<string>();
            int at = 0;
            foreach (Match t in Regex.Matches(html, @"<(/?)([a-zA-Z]+)(\s[^<>]*)?>"))
            {
                if (html.IndexOf('<', at, t.Index - at) >= 0 || !tags.Contains(t.Groups[2].Value)) return false;
                at = t.Index + t.Length;
                if (t.Groups[1].Value == "") open.Push(t.Groups[2].Value);
                else if (open.Count == 0 || open.Pop() != t.Groups[2].Value) return false;
            }
            return html.IndexOf('<', at) < 0 && open.Count == 0;
        }

        static void readFields(HttpListenerRequest request, Received r)
        {
            if ((request.ContentType ?? "").StartsWith("multipart/form-data"))
            {
                var content = new StreamContent(request.InputStream);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
                foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
                {
                    var d = part.Headers.ContentDisposition;
                    string name = d.Name.Trim('"');
                    if (d.FileName != null) r.Files[name] = d.FileName.Trim('"');
                    else r.Fields[name] = part.ReadAsStringAsync().Result;
                }
            }
            else
            {
                var form = HttpUtility.ParseQueryString(readBody(request));
                foreach (string key in form) r.Fields[key] = form[key];
            }
        }

        static (int, string) error(int code, string description) =>
            (code, JsonSerializer.Serialize(new { ok = false, error_code = code, description }));
    }
}
