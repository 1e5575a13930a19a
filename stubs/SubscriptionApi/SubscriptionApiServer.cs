// Stand-in for the estate subscription API that EstateSubscriptionIndex and SubscribeSearchForm call
// (/api/zone-all, /api/search, /api/callback-400): only those paths, served from the data it is given
// on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SubscriptionApi
{
    public class SubscriptionApiServer : IDisposable
    {
        /// <summary>Items per search page; the client pages on with after_id (the last id it got).</summary>
        const int pageSize = 20;
        readonly HttpListener listener = new HttpListener();
        readonly JArray zones;
        readonly List<JObject> items;

        /// <summary>data: {"zones":[{id,name,parent_id}], "items":[listings with the fields of EstateSubscriptionItem]}.</summary>
        public SubscriptionApiServer(string prefix, JObject data)
        {
            zones = (JArray)data["zones"] ?? new JArray();
            items = ((JArray)data["items"] ?? new JArray()).Cast<JObject>().OrderByDescending(i => (int)i["id"]).ToList();
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(loop) { IsBackground = true }.Start();
        }

        void loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                JObject answer;
                try { answer = handle(ctx.Request); }
                catch (Exception e) { answer = new JObject { ["status"] = false, ["message"] = e.Message }; }
                ctx.Response.StatusCode = answer == null ? 404 : 200;
                if (answer != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                ctx.Response.Close();
            }
        }

        JObject handle(HttpListenerRequest req)
        {
            switch (req.Url.AbsolutePath)
            {
                case "/api/zone-all":
                    return new JObject { ["status"] = true, ["items"] = zones };
                case "/api/search":
                    return search(req.QueryString);
                case "/api/callback-400":
                    var body = HttpUtility.ParseQueryString(new StreamReader(req.InputStream).ReadToEnd());
                    var tokens = (body["tokens"] ?? "").Split(',');
                    lock (items) items.RemoveAll(i => tokens.Contains((string)i["token"]));
                    return new JObject { ["status"] = true };
            }
            return null;
        }

        JObject search(System.Collections.Specialized.NameValueCollection q)
        {
            IEnumerable<JObject> found;
            lock (items) found = items.ToList();
            // Choice fields match exactly; an empty value means any.
            foreach (var key in new[] { "state_id", "city_id", "type", "type2", "jens_kof", "johat_sakhtaman", "sarvis_bahdashti", "sarmayesh", "garmayesh" })
            {
                var v = q[key];
                if (!string.IsNullOrEmpty(v)) found = found.Where(i => (string)i[key] == v);
            }
            // Ranges: each bound applies when it is a number above zero.
            foreach (var key in new[] { "moterazh", "ghimet_kel", "ghimet_npar_moter", "year", "otagh", "tabagheh", "moterazh_zamin", "vadie", "monthly_rent" })
            {
                if (double.TryParse(q[key + "_min"], out var min) && min > 0) found = found.Where(i => (double?)i[key] >= min);
                if (double.TryParse(q[key + "_max"], out var max) && max > 0) found = found.Where(i => (double?)i[key] <= max);
            }
            // Flags are sent only when checked ("True").
            foreach (var key in new[] { "is_original_image", "anbari", "parking", "balekan", "asansor" })
            {
                if (q[key] == "True") found = found.Where(i => (bool?)i[key] == true);
            }
            if (int.TryParse(q["after_id"], out var afterId)) found = found.Where(i => (int)i["id"] < afterId);

            var list = found.ToList();
            return new JObject
            {
                ["status"] = true,
                ["items"] = new JArray(list.Take(pageSize)),
                ["has_more"] = list.Count > pageSize,
            };
        }

        public void Dispose() => listener.Close();
    }
}
