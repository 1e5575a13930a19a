// Stand-in for Divar's web API (api.divar.ir): only the calls DalraVan makes (a city's district list,
// the post search and a post page), answered from the districts and posts it holds.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Divar
{
    public class DivarServer : IDisposable
    {
        public const int PageSize = 24;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, JArray> districts = new Dictionary<string, JArray>();
        /// <summary>Newest first: {token, category, district_id, page}, page being the post page JSON.</summary>
        readonly List<JObject> posts = new List<JObject>();

        public string Url { get; }

        public DivarServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void AddDistrict(int cityId, int id, string name)
        {
            lock (posts)
            {
                if (!districts.ContainsKey(cityId.ToString())) districts[cityId.ToString()] = new JArray();
                districts[cityId.ToString()].Add(new JObject { ["id"] = id, ["name"] = name });
            }
        }

        /// <summary>category is a search category such as "buy-residential"; districtId 0 for none.</summary>
        public void AddPost(string token, string category, int districtId, JObject page)
        {
            lock (posts) posts.Insert(0, new JObject { ["token"] = token, ["category"] = category, ["district_id"] = districtId, ["page"] = page });
        }

        void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                int status = 200;
                JToken body;
                try
                {
                    lock (posts) body = answer(ctx.Request);
                    if (body == null) status = 404;
                }
                catch (Exception e)
                {
                    status = 500;
                    body = new JObject { ["error"] = e.Message };
                }
                var bytes = Encoding.UTF8.GetBytes((body ?? new JObject()).ToString());
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        JToken answer(HttpListenerRequest request)
        {
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            // GET /v8/places/cities/{cityId}/districts
            if (request.HttpMethod == "GET" && parts.Length == 5 && parts[1] == "places" && parts[4] == "districts")
                return new JObject { ["districts"] = districts.TryGetValue(parts[3], out var list) ? list : new JArray() };
            // GET /v8/posts-v2/web/{token}
            if (request.HttpMethod == "GET" && parts.Length == 4 && parts[1] == "posts-v2")
                return posts.FirstOrDefault(p => (string)p["token"] == parts[3])?["page"];
            // POST /v8/postlist/w/search
            if (request.HttpMethod == "POST" && string.Join("/", parts) == "v8/postlist/w/search")
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    return search(JObject.Parse(reader.ReadToEnd()));
            return null;
        }

        /// <summary>Posts of the asked cities, category ("real-estate" takes all) and districts, a page at a time.</summary>
        JObject search(JObject query)
        {
            var cities = query["city_ids"].Select(c => (string)c).ToList();
            var data = query.SelectToken("search_data.form_data.data");
            var category = (string)data?.SelectToken("category.str.value") ?? "real-estate";
            var wanted = data?.SelectToken("districts.repeated_string.value")?.Select(d => (string)d).ToList();
            int page = (int?)query.SelectToken("pagination_data.page") ?? 1;

            var found = posts.Where(p => cities.Contains((string)p.SelectToken("page.city.city_id"))
                && (category == "real-estate" || (string)p["category"] == category)
                && (wanted == null || wanted.Contains((string)p["district_id"]))).ToList();
            return new JObject
            {
                ["list_widgets"] = new JArray(found.Skip((page - 1) * PageSize).Take(PageSize).Select(p => new JObject
                {
                    ["data"] = new JObject { ["action"] = new JObject { ["payload"] = new JObject { ["token"] = p["token"] } } },
                })),
                ["pagination"] = new JObject { ["has_next_page"] = found.Count > page * PageSize },
            };
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
