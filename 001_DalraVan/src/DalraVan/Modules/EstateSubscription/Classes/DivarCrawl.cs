using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.Setting.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DalraVan.Modules.EstateSubscription.Classes
{
    /// <summary>
    /// Collects Divar listings for a request: reads the search results for the request's city,
    /// district and category, and stores each post not stored before.
    /// </summary>
    public class DivarCrawl
    {
        /// <summary>
        /// Divar's API address; the local setting divar_api_url points the program elsewhere.
        /// </summary>
        public static string apiUrl => SettingLocalModel.get("divar_api_url", "https://api.divar.ir").TrimEnd('/');

        protected static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(45) };

        /// <summary>
        /// One pass of the background crawl: up to 5 new posts from the first result page.
        /// </summary>
        public Task<int> loop(CustomerCommunicationModel request)
        {
            return loop(request, 5, CancellationToken.None, false);
        }

        /// <summary>
        /// Stores up to count new posts and returns how many were stored. The first result page is
        /// read; withPages goes on to the next pages while the site says there are more. A request
        /// without a city is not searched.
        /// </summary>
        public async Task<int> loop(CustomerCommunicationModel request, int count, CancellationToken token, bool withPages)
        {
            if (!request.estate_city_id.HasValue) return 0;
            int stored = 0;
            for (int page = 1; ; page++)
            {
                token.ThrowIfCancellationRequested();
                Event.fire("divar_crawl_log", "کاوش در دیوار، صفحه " + page);
                var result = JObject.Parse(await send(HttpMethod.Post, "/v8/postlist/w/search", searchBody(request, page), token));

                foreach (var item in result.SelectTokens("list_widgets[*].data.action.payload.token"))
                {
                    var postToken = item.ToString();
                    if (DivarModel.existsByToken(postToken)) continue;
                    token.ThrowIfCancellationRequested();

                    var json = await send(HttpMethod.Get, "/v8/posts-v2/web/" + postToken, null, token);
                    DivarModel model;
                    try
                    {
                        model = DivarParser.ParseDivar(json);
                    }
                    catch (Exception e)
                    {
                        // A post the parser can't read is skipped; the others are still stored.
                        BugReport.LogError(e);
                        continue;
                    }
                    model.token = postToken;
                    model.data = json;
                    model.created_at = model.updated_at = Carbon.Now();
                    model.thumb = model.gallery_items?.FirstOrDefault()?.thumbnail_url ?? "";
                    DivarModel.insertByToken(postToken, model.title);
                    new DivarModel().disableCacheConnection().Query().Where("token", postToken).Update(model);

                    stored++;
                    Event.fire("divar_crawl_log", "فایل جدید: " + model.title);
                    Event.fire("divar_crawl_new", postToken);
                    if (stored >= count) return stored;
                }

                if (!withPages || result.SelectToken("pagination.has_next_page")?.Value<bool>() != true) break;
            }
            Event.fire("divar_crawl_log", "کاوش دیوار: " + stored + " فایل جدید");
            return stored;
        }

        /// <summary>
        /// The search asks for one city, its district when the request names one, and the category
        /// of the request type, e.g. sale and residential give "buy-residential".
        /// </summary>
        protected static string searchBody(CustomerCommunicationModel request, int page)
        {
            var data = new JObject { ["category"] = new JObject { ["str"] = new JObject { ["value"] = category(request) } } };
            if (request.estate_zone_id > 0)
            {
                data["districts"] = new JObject { ["repeated_string"] = new JObject { ["value"] = new JArray(request.estate_zone_id.ToString()) } };
            }
            return new JObject
            {
                ["city_ids"] = new JArray(request.estate_city_id.ToString()),
                ["search_data"] = new JObject { ["form_data"] = new JObject { ["data"] = data } },
                ["pagination_data"] = new JObject { ["page"] = page },
            }.ToString(Formatting.None);
        }

        public static string category(CustomerCommunicationModel request)
        {
            var type2 = string.IsNullOrEmpty(request.request_type2) ? "residential" : request.request_type2;
            switch (request.request_type)
            {
                case "sale":
                    return "buy-" + type2;
                case "mortgage_rent":
                    return "rent-" + type2;
                case "presale":
                    return "pre-sell-home";
            }
            return "real-estate";
        }

        protected static async Task<string> send(HttpMethod method, string path, string body, CancellationToken token)
        {
            var message = new HttpRequestMessage(method, apiUrl + path);
            if (body != null)
            {
                message.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            var response = await client.SendAsync(message, token).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
