/*
 * Copies a city's districts from a remote places API into the zone table. Each city is marked in a
 * shared set before the fetch, so later calls skip it unless forced, and failures remove the mark
 * so the city can be retried. New districts are inserted, and existing ones not flagged custom are
 * updated to this city and name. fixRecords then rewrites labels and city or state ids on records
 * tied to renamed or moved zones.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.Zone.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.Zone.Classes
{
    public static class DivarZoneSync
    {
        /// <summary>
        /// Shared by all callers and guarded by locking on the set itself.
        /// </summary>
        private static readonly HashSet<int> _syncedCities = new HashSet<int>();
        /// <summary>
        /// One client serves the process; the 45 second timeout applies per request, and the user
        /// agent header is sent with every call.
        /// </summary>
        private static readonly HttpClient _httpClient = createClient();

        private static HttpClient createClient()
        {
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(45) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd(
                "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/139.0.0.0 Safari/537.36");
            return client;
        }

        // once per city unless forced
        public static async Task syncCityAsync(int cityId, bool force = false, CancellationToken cancellationToken = default)
        {
            if (cityId <= 0) return;
            lock (_syncedCities)
            {
                // The city is marked inside the same lock as the check, so a second call for that
                // city returns at once while the first is still fetching. force refetches
                // regardless.
                if (!force && _syncedCities.Contains(cityId)) return;
                _syncedCities.Add(cityId);
            }

            try
            {
                var response = await _httpClient.GetAsync($"{EstateSubscription.Classes.DivarCrawl.apiUrl}/v8/places/cities/{cityId}/districts", cancellationToken)
                    .ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // A non-success status removes the mark. An empty or missing district list
                    // below returns with the mark kept.
                    forget(cityId);
                    return;
                }

                var json = await response.Content.ReadFromJsonAsync<JsonObject>().ConfigureAwait(false);
                var districts = json?["districts"]?.AsArray();
                if (districts == null || districts.Count == 0) return;

                var items = new Dictionary<int, string>();
                foreach (var district in districts)
                {
                    var id = (int?)district?["id"];
                    var name = (string)district?["name"];
                    // Entries without a positive id or a non-blank name are skipped, and a
                    // repeated id keeps the last name.
                    if (id is null or <= 0 || string.IsNullOrWhiteSpace(name)) continue;
                    items[id.Value] = name.Trim();
                }
                if (items.Count == 0) return;

                // the fetch may take time so read zones right before writing
                var current = new ZoneModel().disableCacheConnection().Query()
                    .WhereIn("id", items.Keys)
                    .Get<ZoneModel>().ToDictionary(item => item.id);

                var movedIds = new List<int>();
                var renamedItems = new Dictionary<int, string>();
                foreach (var item in items)
                {
                    // Unknown ids are inserted under this city with the fetched name and are not
                    // counted as moved or renamed.
                    if (!current.TryGetValue(item.Key, out var zone))
                    {
                        new ZoneModel().disableCacheConnection().Query().Insert(new
                        {
                            id = item.Key,
                            parent_id = cityId,
                            name = item.Value
                        });
                        continue;
                    }

                    // Custom zones are never overwritten, and unchanged zones issue no update.
                    if (zone.is_custom) continue;
                    if (zone.parent_id == cityId && zone.name == item.Value) continue;

                    if (zone.parent_id != cityId) movedIds.Add(item.Key);
                    // A zone can land in both lists; for example, zone 7 named A under city 3,
                    // fetched for city 5 as B, is both moved and renamed. One update writes the
                    // parent and name together.
                    if (zone.name != item.Value) renamedItems[item.Key] = item.Value;

                    new ZoneModel().disableCacheConnection().Query()
                        .Where("id", item.Key).Update(new { parent_id = cityId, name = item.Value });
                }

                // subscription settings and records referring to a zone become stale once the zone moves city
                fixRecords(cityId, movedIds, renamedItems);
            }
            catch (Exception ex)
            {
                // Cancellation through the caller's token removes the mark without logging; any
                // other error removes it and is reported.
                if (cancellationToken.IsCancellationRequested)
                {
                    forget(cityId);
                    return;
                }

                forget(cityId);
                BugReport.LogError(ex);
            }
        }

        /// <summary>
        /// Runs after all zone writes. Renames refresh zone_label on DivarModel rows by zone id.
        /// Moves need the city row, whose parent_id is written as the state id.
        /// </summary>
        private static void fixRecords(int cityId, List<int> movedIds, Dictionary<int, string> renamedItems)
        {
            foreach (var item in renamedItems)
            {
                new DivarModel().disableCacheConnection().Query()
                    .Where("zone_id", item.Key)
                    .Update(new { zone_label = item.Value });
            }

            if (movedIds.Count == 0) return;
            var city = new ZoneModel().disableCacheConnection().Query().Where("id", cityId).FirstOrDefault<ZoneModel>();
            if (city == null) return;

            // Only rows whose city differs or is null are touched. Example: zone 42 moved to city
            // 5, whose parent is 2, gets estate_city_id 5 and estate_state_id 2 on estates not
            // already on city 5.
            new EstateModel().disableCacheConnection().Query()
                .WhereIn("estate_zone_id", movedIds)
                .Where(q => q.WhereNot("estate_city_id", cityId).OrWhereNull("estate_city_id"))
                .Update(new { estate_city_id = cityId, estate_state_id = city.parent_id });
            new CustomerCommunicationModel().disableCacheConnection().Query()
                .WhereIn("estate_zone_id", movedIds)
                .Where(q => q.WhereNot("estate_city_id", cityId).OrWhereNull("estate_city_id"))
                .Update(new { estate_city_id = cityId, estate_state_id = city.parent_id });
            // DivarModel rows also receive the city's name as city_label.
            new DivarModel().disableCacheConnection().Query()
                .WhereIn("zone_id", movedIds)
                .Where(q => q.WhereNot("city_id", cityId).OrWhereNull("city_id"))
                .Update(new { city_id = cityId, state_id = city.parent_id, city_label = city.name });
        }

        private static void forget(int cityId)
        {
            // Removing the mark lets a later call fetch the city again.
            lock (_syncedCities) _syncedCities.Remove(cityId);
        }
    }
}
