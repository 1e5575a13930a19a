/*
 * Covers customer requests against the shared test database: saving and cascading deletes, estate
 * matching, the Divar crawl, district sync, zone listing and grid-field settings. A single
 * DivarServer is started on a free loopback port when the class is first used, and its URL is
 * written to the divar_api_url local setting, so each DivarCrawl and DivarZoneSync call in the
 * class reaches it. Each test makes its own city zone and posts pages with unique tokens into that
 * server. Its counts therefore include only rows it made itself, even though the "db" collection
 * shares one database.
 */
using DalraVan.Modules.CustomerCommunication.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.CustomerCommunication.Model.Traits;
using DalraVan.Modules.CustomerCommunication.Views;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.EstateSubscription.Classes;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.EstateSubscription.Views;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Zone.Classes;
using DalraVan.Modules.Zone.Model;
using Divar;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DalraVan.Tests;

/// <summary>Customer requests, matching, the Divar crawl against the stand-in, districts and zones.</summary>
[Collection("db")]
public class CustomerTests
{
    /// <summary>
    /// Static, so the server and the divar_api_url setting are set up once per class before any
    /// crawl reads them.
    /// </summary>
    static readonly DivarServer divar = startDivar();
    /// <summary>
    /// Shared by every test in the class and bumped with Interlocked in post, so each token number
    /// is distinct.
    /// </summary>
    static int seq = 0;

    static DivarServer startDivar()
    {
        // Port 0 lets the operating system choose a free port. The listener is stopped at once so
        // DivarServer can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new DivarServer(port);
        // The crawl and district sync read this setting to find the server, so it must be written
        // before either runs.
        SettingLocalModel.set("divar_api_url", server.Url);
        return server;
    }

    /// <summary>A city of this test alone, under a seeded province, so rows other tests add don't count.</summary>
    static int newCity(int province = 100001)
    {
        // A six-character random suffix keeps names distinct between tests. The default province
        // 100001 is the seeded تهران zone that Zones_seeded_and_hidden_neighbourhoods_left_out
        // checks.
        var city = new ZoneModel { name = "شهر " + Guid.NewGuid().ToString("N").Substring(0, 6), parent_id = province };
        city.save<ZoneModel>();
        return city.id;
    }

    /// <summary>
    /// The default sale/residential pair is what Crawl_stores_new_posts_once relies on to pick up
    /// buy-residential posts and skip rent-residential ones.
    /// </summary>
    static CustomerCommunicationModel request(int city, string type = "sale", string type2 = "residential")
    {
        var r = new CustomerCommunicationModel { name = "مشتری", tel = "0912", request_type = type, request_type2 = type2, estate_city_id = city, divar_status = true };
        r.save<CustomerCommunicationModel>();
        return r;
    }

    /// <summary>
    /// Builds a post page with city ids, SEO city and district names, a TITLE, a BREADCRUMB and
    /// LIST_DATA rows for total price and floor. Braces are doubled because the string is
    /// interpolated. The breadcrumb apartment entry and the floor "۲ از ۴" are what the crawl test
    /// later expects back as type2 "apartment" and tabagheh 2.
    /// </summary>
    static JObject page(int city, string title, string district, long price) => JObject.Parse($@"{{
        ""city"": {{ ""city_id"": {city}, ""parent_id"": 100001 }},
        ""seo"": {{ ""web_info"": {{ ""city_persian"": ""تهران"", ""district_persian"": ""{district}"" }} }},
        ""sections"": [
          {{ ""section_name"": ""TITLE"", ""widgets"": [ {{ ""data"": {{ ""title"": ""{title}"" }} }} ] }},
          {{ ""section_name"": ""BREADCRUMB"", ""widgets"": [ {{ ""data"": {{ ""items"": [ {{ ""title"": ""فروش مسکونی"" }}, {{ ""title"": ""فروش آپارتمان"" }} ] }} }} ] }},
          {{ ""section_name"": ""LIST_DATA"", ""widgets"": [ {{ ""widget_type"": ""UNEXPANDABLE_ROW"", ""data"": {{ ""title"": ""قیمت کل"", ""value"": ""{price} تومان"" }} }},
            {{ ""widget_type"": ""UNEXPANDABLE_ROW"", ""data"": {{ ""title"": ""طبقه"", ""value"": ""۲ از ۴"" }} }} ] }}
        ] }}");

    static string post(int city, string category, int district, string districtName, long price = 1000)
    {
        // A token looks like "t3_1a2b3c": the counter value plus a random suffix, so it repeats
        // neither within a run nor between tests.
        var token = "t" + Interlocked.Increment(ref seq) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // The category and district id decide which requests' crawls list this post.
        divar.AddPost(token, category, district, page(city, "آگهی " + token, districtName, price));
        return token;
    }

    [Fact]
    public void Request_is_saved_and_read_back_with_features_and_shares()
    {
        var item = new EstateEnumItemModel().InsertGet<EstateEnumItemModel>(new { group_id = 0, name = "استخر", is_default = false, is_delete = false });
        var r = request(1);
        r.maximum_budget = 5000; r.estate_number_sleeps = 2; r.estate_has_parking = true; r.divar_limit = 7;
        r.save<CustomerCommunicationModel>();
        new CheckBoxFeatures(item) { value = true }.save(r);
        new CustomerCommunicationShareModel { customer_communiction_id = r.id, user_id = 9 }.save<CustomerCommunicationShareModel>();
        // The reminder is tied to the request through table_name and table_id, which the delete
        // check at the end of the test relies on.
        new ReminderModel().Query().Insert(new { user_id = 1, cat_id = 1, type = "one", title = "r", end_date = DateTime.Now, status = true, table_name = r.table, table_id = r.id });

        var back = new CustomerCommunicationModel().find<CustomerCommunicationModel>(r.id);
        Assert.Equal(("0912", 5000d, 2, true, 7), (back.tel, back.maximum_budget, back.estate_number_sleeps, back.estate_has_parking, back.divar_limit));
        Assert.Equal(item.id, back.features().Single().item_id);
        Assert.Equal(9, back.share().Single().user_id);

        // Unticking removes the feature row; deleting the request removes its shares and reminder too.
        new CheckBoxFeatures(item, back.features().Single()) { value = false }.save(back);
        Assert.Empty(back.features());
        back.delete();
        // A direct query checks that the row itself is gone after delete.
        Assert.Null(new CustomerCommunicationModel().Query().Where("id", r.id).FirstOrDefault<CustomerCommunicationModel>());
        Assert.Empty(back.share());
        Assert.False(new ReminderModel().Query().Where("table_name", r.table).Where("table_id", r.id).Exists());
    }

    [Fact]
    public void Matching_scores_estates_and_finds_requests_of_an_estate()
    {
        // A fresh city means this is the only request that can match the two estates below.
        int city = newCity();
        var r = request(city);
        r.estate_number_sleeps = 3; r.minimum_budget = 100; r.maximum_budget = 900;
        r.save<CustomerCommunicationModel>();
        // near meets the request: 3 sleeps and a price of 500 inside the 100–900 budget. far has 1
        // sleep and 5000 is above the budget.
        var near = new EstateModel().InsertGet<EstateModel>(new { user_id = 1, created_at = DateTime.Now, owner_id = 0, estate_type_estate_id = 0, estate_direction_type = "sale", estate_city_id = city, estate_number_sleeps = 3, sale_selling_price = 500 });
        var far = new EstateModel().InsertGet<EstateModel>(new { user_id = 1, created_at = DateTime.Now, owner_id = 0, estate_type_estate_id = 0, estate_direction_type = "sale", estate_city_id = city, estate_number_sleeps = 1, sale_selling_price = 5000 });

        Assert.True(new EstateItem(near, r).percent > new EstateItem(far, r).percent);
        // Counts requests matching each estate: only this city's request matches near, and none
        // matches far.
        Assert.Equal(1, CustomerCommunicationFindEstate.findByEstateCount(near));
        Assert.Equal(0, CustomerCommunicationFindEstate.findByEstateCount(far));
    }

    [Fact]
    public async Task Crawl_stores_new_posts_once()
    {
        int city = newCity();
        var r = request(city);
        // Only a and b should be stored. The rent-residential post fails the request type and the
        // last post is in a different city.
        var a = post(city, "buy-residential", 0, "");
        var b = post(city, "buy-residential", 0, "");
        post(city, "rent-residential", 0, "");
        // The fourth argument decides whether later pages are crawled (see the next test). The
        // first run stores 2 new posts. The second run stores 0 because both tokens already exist.
        post(newCity(), "buy-residential", 0, "");

        Assert.Equal(2, await new DivarCrawl().loop(r, 10, CancellationToken.None, true));
        Assert.Equal(0, await new DivarCrawl().loop(r, 10, CancellationToken.None, true));
        var stored = new DivarModel().Query().Where("token", b).First<DivarModel>();
        // city_id is cast to int and tabagheh to int? so the tuple types match the expected
        // values.
        Assert.Equal(("sale", "apartment", 1000L, city, (int?)2), (stored.type, stored.type2, stored.ghimet_kel, (int)stored.city_id, stored.tabagheh));
        Assert.True(DivarModel.existsByToken(a));
        // The subscription query for the request sees the same two stored posts.
        Assert.Equal(2, EstateSubscriptionItems.getQuery(r).Count<int>());
    }

    [Fact]
    public async Task Crawl_honours_count_pages_and_cancellation()
    {
        int city = newCity();
        var r = request(city, "mortgage_rent", "temporary");
        // PageSize + 2 posts means the server's listing needs a second page.
        for (int i = 0; i < DivarServer.PageSize + 2; i++) post(city, "rent-temporary", 0, "");

        // A limit of 1 stores one post. With false the crawl stays on the first page, leaving
        // PageSize - 1 new posts there. With true it follows later pages and finds the last 2.
        Assert.Equal(1, await new DivarCrawl().loop(r, 1, CancellationToken.None, false));
        Assert.Equal(DivarServer.PageSize - 1, await new DivarCrawl().loop(r, 100, CancellationToken.None, false));
        Assert.Equal(2, await new DivarCrawl().loop(r, 100, CancellationToken.None, true));
        // An already cancelled token makes the crawl throw OperationCanceledException or a
        // subclass before it stores anything.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new DivarCrawl().loop(r, 1, new CancellationToken(true), true));
        // A request with no city and no saved id yields no posts.
        Assert.Equal(0, await new DivarCrawl().loop(new CustomerCommunicationModel { request_type = "sale" }, 5, CancellationToken.None, true));
    }

    [Fact]
    public async Task District_sync_adds_renames_and_moves_zones()
    {
        // other lies under province 100006, which the move check at the end expects as
        // estate_state_id.
        int city = newCity(), other = newCity(100006);
        divar.AddDistrict(city, 70001, "ولیعصر");
        // Sync creates zone 70001 under city from the server's district list.
        await DivarZoneSync.syncCityAsync(city);
        Assert.Equal(city, new ZoneModel().find<ZoneModel>(70001).parent_id);

        // A crawled post in the district gets its zone; a rename reaches the stored posts.
        var r = request(city);
        r.estate_zone_id = 70001;
        r.save<CustomerCommunicationModel>();
        // The post carries district 70001, so the crawl stores it with that zone_id.
        var token = post(city, "buy-residential", 70001, "ولیعصر");
        await new DivarCrawl().loop(r, 5, CancellationToken.None, false);
        Assert.Equal(70001L, new DivarModel().Query().Where("token", token).First<DivarModel>().zone_id);
        divar.AddDistrict(city, 70001, "ولیعصر شمالی");
        // With true the sync also writes the new district name into zone_label on stored posts.
        await DivarZoneSync.syncCityAsync(city, true);
        Assert.Equal("ولیعصر شمالی", new DivarModel().Query().Where("token", token).First<DivarModel>().zone_label);

        // Listed under another city, the district moves there with the requests that name it.
        divar.AddDistrict(other, 70001, "ولیعصر شمالی");
        // Listing 70001 under other re-parents the zone and moves requests with estate_zone_id
        // 70001 to that city and its province.
        await DivarZoneSync.syncCityAsync(other);
        var moved = new CustomerCommunicationModel().find<CustomerCommunicationModel>(r.id);
        Assert.Equal((other, 100006), (moved.estate_city_id, moved.estate_state_id));
    }

    [Fact]
    public void Zones_seeded_and_hidden_neighbourhoods_left_out()
    {
        // Seeds: zone 100001 is تهران and zone 1 sits under it.
        Assert.Equal(("تهران", 100001), (new ZoneModel().find<ZoneModel>(100001).name, new ZoneModel().find<ZoneModel>(1).parent_id));
        var city = new ZoneModel().find<ZoneModel>(newCity());
        var shown = new ZoneModel { name = "کیانپارس", parent_id = city.id, is_custom = true };
        shown.save<ZoneModel>();
        var hidden = new ZoneModel { name = "پادادشهر", parent_id = city.id, is_hidden = true };
        hidden.save<ZoneModel>();

        // The city is new, so its only children are the two zones here. activeItems leaves out the
        // hidden one.
        Assert.Equal(new[] { shown.id }, city.activeItems().Select(z => z.id));
        // Passing an id brings that hidden zone back into the list.
        Assert.Contains(hidden.id, city.activeItems(hidden.id).Select(z => z.id));
    }

    [Fact]
    public void Grid_fields_saved_choice_is_shown()
    {
        // The grid choice is a global setting, so it is captured here and restored in finally to
        // keep it from reaching other tests.
        var before = CustomerCommunicationGridFields.itemsWithState();
        try
        {
            var items = CustomerCommunicationGridFields.itemsWithState();
            // Only divar_count stays ticked, so budget must come back hidden.
            items.ForEach(i => i.isChecked = i.key == "divar_count");
            CustomerCommunicationGridFields.save(items);
            var map = CustomerCommunicationGridFields.visibleMap();
            Assert.True(map["divar_count"]);
            Assert.False(map["budget"]);
        }
        finally
        {
            CustomerCommunicationGridFields.save(before);
        }
    }
}
