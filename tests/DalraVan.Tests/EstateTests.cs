/*
 * Exercises the estate module against the shared migrated database. It covers saving an estate
 * with its child rows and deleting them all, the search query, the grid column setting, share
 * rows, seeded option groups, template rendering, rent and sale contracts, the sale backfill
 * migration and the subscription API client. newEstate stores an owner and an estate the way the
 * forms do, using enumId to turn a group key and a Persian item name into an option id. Most tests
 * add rows and leave them in place, so their assertions rely on unique codes, Contains or Single
 * on their own rows. The subscription test starts its own local HTTP server on a free port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Estate.Model.Traits;
using DalraVan.Modules.Setting.Model;
using Newtonsoft.Json.Linq;
using SubscriptionApi;

namespace DalraVan.Tests;

/// <summary>
/// Shares the recreated database, including the demo rows the migrations seed.
/// </summary>
[Collection("db")]
public class EstateTests
{
    /// <summary>
    /// First has no default, so a missing group or item name throws here instead of storing id 0.
    /// </summary>
    static int enumId(string key, string name) =>
        new EstateEnumGroupModel().findByKey(key).items().First(i => i.name == name).id;

    /// <summary>
    /// The owner's mobile is 0912 followed by the code, keeping owners distinct per estate. price
    /// fills only sale_selling_price.
    /// </summary>
    static EstateModel newEstate(string code, string type = "sale", double price = 0)
    {
        // As EstateOwnerForm and EstateForm store them.
        var owner = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = 1, name = "مالک " + code, mobile = "0912" + code });
        var estate = new EstateModel
        {
            user_id = 1, created_at = DateTime.Now, code = code, owner_id = owner.id, estate_direction_type = type,
            estate_type_estate_id = enumId("type_estate", "آپارتمان"), sale_selling_price = price,
        };
        estate.save<EstateModel>();
        return estate;
    }

    // Job 1: an estate with its owner, features, floors, files and rent-transfer rows; delete removes them all.
    [Fact]
    public void Estate_saves_with_its_rows_and_delete_cascades()
    {
        var estate = newEstate("T-1");
        var feature = new EstateEnumGroupModel().findByKey("estate_features").items().First();
        // With value true, the feature is saved as a row for this estate, read back below through
        // features().
        new CheckBoxFeatures(feature) { value = true }.save(estate);
        new EstateFloorModel { estate_id = estate.id, floor_id = enumId("floor", "1"), has_store = true }.save<EstateFloorModel>();
        new EstateFileModel { estate_id = estate.id, name = "a.jpg", type = "jpg", path = "assets\\estate\\none\\a.jpg" }.save<EstateFileModel>();
        new EstateMortgagerentRentTransferModel { estate_id = estate.id, item_id = enumId("mortgagerent_rent_transfer", "خانواده") }.save<EstateMortgagerentRentTransferModel>();

        // Reloads from the database so the owner, the option and every child relation are read
        // back rather than taken from memory.
        var back = new EstateModel().find<EstateModel>(estate.id);
        Assert.Equal("مالک T-1", back.owner.name);
        Assert.Equal("آپارتمان", back.estate_type_estate.name);
        Assert.Equal(feature.id, back.features().Single().item_id);
        Assert.Equal("1", back.floors().Single().floor.name);
        Assert.Single(back.files());
        Assert.Single(back.mortgagerentRentTransferModel());

        // After delete, the estate row is gone and each of the four child tables has no row left
        // for its estate_id, counted directly on the tables.
        back.delete();
        Assert.Null(new EstateModel().find<EstateModel>(estate.id));
        foreach (var table in new[] { "estate_features", "estate_floors", "estate_files", "estate_mortgagerent_rent_transfer" })
            Assert.Equal(0, new DalraVan.Modules.Core.Database.DB().Query(table).Where("estate_id", estate.id).Count<int>());
    }

    static List<string> search(EstateSearchModel form)
    {
        // The query EstateIndex.refreshGrid builds (owner joined) with the search model applied.
        var e = new EstateModel();
        var o = new EstateOwnerModel();
        // Selects only the estate table's columns, so rows map back to EstateModel while the owner
        // table stays available to the search conditions.
        var q = e.Query().LeftJoin(o.table, j => j.On(o.table + ".id", e.table + ".owner_id")).Select(e.table + ".*");
        // Only codes are returned. They are unique per test, so demo rows and rows from other
        // tests cannot disturb the assertions.
        return form.query(q).Get<EstateModel>().Select(i => i.code).ToList();
    }

    // Job 2: search by deal type, archived state, advanced fields, owner and id.
    [Fact]
    public void Search_filters_estates_by_tab()
    {
        newEstate("S-100", "sale", 500);
        newEstate("S-200", "mortgage_rent");
        // Archived after the first save. With the default archived filter it drops out of the sale
        // search even though 900 is above the minimum.
        var archived = newEstate("S-300", "sale", 900);
        archived.is_archived = true;
        archived.save<EstateModel>();

        // S-100 passes as a sale with 500 ≥ 100, S-200 fails on deal type, and S-300 fails on
        // being archived.
        var sale = search(new EstateSearchModel { searchByTab = "advanced", estate_direction_type = "sale", sale_selling_price_min = 100 });
        Assert.Contains("S-100", sale);
        Assert.DoesNotContain("S-200", sale);
        Assert.DoesNotContain("S-300", sale);
        // estate_id S-3 finds code S-300 as a partial code, and only_archived keeps it even though
        // it is archived.
        Assert.Equal(new[] { "S-300" }, search(new EstateSearchModel { searchByTab = "id", estate_id = "S-3", archived = "only_archived" }));
        Assert.Equal(new[] { "S-200" }, search(new EstateSearchModel { searchByTab = "owner", owner_full = "مالک S-200" }));
        // "all" (the list's first choice) adds no deal-type condition.
        var all = search(new EstateSearchModel { searchByTab = "advanced", estate_direction_type = "all", archived = "" });
        // The empty archived value lets the archived S-300 through alongside the mortgage_rent
        // S-200.
        Assert.Contains("S-200", all);
        Assert.Contains("S-300", all);
    }

    // Job 3: the grid columns chooser.
    [Fact]
    public void Grid_fields_save_the_checked_columns()
    {
        // before records the columns checked before the test, so finally can put them back even
        // when an assertion fails.
        var fields = EstateGridFields.itemsWithState();
        var before = fields.Where(f => f.isChecked).Select(f => f.key).ToList();
        try
        {
            // Leaves only owner_mobile checked, so the saved setting holds exactly that one key.
            fields.ForEach(f => f.isChecked = f.key == "owner_mobile");
            EstateGridFields.save(fields);
            Assert.True(EstateGridFields.isVisible("owner_mobile"));
            Assert.False(EstateGridFields.isVisible("owner_name"));
            Assert.Equal("owner_mobile", SettingLocalModel.get(EstateGridFields.SETTING_KEY));
        }
        finally
        {
            fields.ForEach(f => f.isChecked = before.Contains(f.key));
            EstateGridFields.save(fields);
        }
    }

    // Job 5: a category shared with a user, and an estate shared with a user.
    [Fact]
    public void Category_and_estate_share_rows()
    {
        // save returns the saved model, cast back so its id can be used for the share row.
        var cat = (EstateCatModel)new EstateCatModel { name = "زونکن آزمون", color = "#000" }.save<EstateCatModel>();
        new EstateCatShareModel().Insert(new { cat_id = cat.id, user_id = 7 });
        Assert.Equal(7, cat.share().Single().user_id);
        var estate = newEstate("SH-1");
        new EstateShareModel().Insert(new { user_id = 7, estate_id = estate.id });
        Assert.Equal(7, estate.share().Single().user_id);
    }

    // Job 6: every group the forms look up by key exists on a fresh database, with items.
    [Fact]
    public void Option_groups_are_seeded()
    {
        // Every group the forms look up by key must exist on the fresh database and hold at least
        // one item.
        foreach (var key in new[] { "estate_features", "type_estate", "condition_building", "direction", "view", "floor_covering", "kitchen_service",
                     "water", "power", "gas", "tel", "wall", "total_area_type", "floor", "density", "selling_price_per_meter_based_on",
                     "selling_type_document", "mortgagerent_rent_transfer", "commercial", "key_location" })
            Assert.NotEmpty(new EstateEnumGroupModel().findByKey(key).items());
        // The demo estates find their options.
        var demo = new EstateModel().Query().Where("code", "1001").First<EstateModel>();
        // Code 1001 is a demo estate from the migrations, and its type option must resolve by id.
        Assert.Equal("آپارتمان", demo.estate_type_estate.name);
        Assert.Equal("sale", demo.estate_direction_type);
    }

    // Job 9: a template rendered with the estate's values, as EstateSms / EstateTelegram do; a variable unknown to the catalog keeps its own text.
    [Fact]
    public void Social_network_template_renders_estate_values()
    {
        var estate = newEstate("SN-1", "sale", 1500);
        estate.sale_type_document_id = enumId("selling_type_document", "ملکی");
        // Builds a placeholder as it is stored in a template body: the variable's JSON between
        // double square brackets. text is what a key unknown to the catalog shows.
        string v(string key, string text = null) => "[[" + JsonSerializer.Serialize(new ListSocialNetworkVar { name = "x", key = key, text = text }) + "]]";
        var temp = new EstateSocialNetworkModel { name = "قالب", type = "text", by = "telegram", body = "کد " + v("code") + " مالک " + v("owner.name") + " " + v("nope", "ثابت") + " سند " + v("sale_type_document") };
        temp.save<EstateSocialNetworkModel>();

        // Reads the template back so the body stored in the table is the one rendered.
        var item = new EstateSocialNetworkModel().Query().Where("by", "telegram").Get<EstateSocialNetworkModel>().Last();
        // render fills the catalog that find searches by key. A placeholder with no match renders
        // itself, so nope gives its own text ثابت.
        SocialNetworkVars.render();
        var text = TempSocialNetworkRender.render(item.body, var => (SocialNetworkVars.find(var.key) ?? var).renderValue(estate));
        // Trace: code gives SN-1, owner.name gives مالک SN-1 from newEstate, nope gives ثابت, and
        // sale_type_document gives the option ملکی set above.
        Assert.Equal("کد SN-1 مالک مالک SN-1 ثابت سند ملکی", text);
    }

    // Job 10: rent and sale contracts saved with their parties and template fields, reopened intact, deleted.
    [Fact]
    public void Rent_and_sale_contracts_reopen_with_customers_and_vars()
    {
        // A contract with no stored vars gives an empty list rather than throwing.
        Assert.Empty(new RentModel().getVars());
        // The forms store their template fields as {key, value}.
        var rent = (RentModel)new RentModel { user_id = 1, template_id = 1, created_at = DateTime.Now,
            vars = JsonSerializer.Serialize(new List<object> { new { key = "ماده_2#ادرس", value = "تهران" } }) }.save<RentModel>();
        // The tenant row links to the contract through rent_id. The empty strings fill the other
        // customer fields.
        new RentCustomerModel { rent_id = rent.id, user_id = 1, type = "tenant", name = "علی", family = "نوری", full_name = "علی نوری",
            father = "", code = "", place_issue = "", national_code = "1", address = "", phone = "", mobile = "" }.save<RentCustomerModel>();
        var sale = (SaleModel)new SaleModel { user_id = 1, template_id = 1, created_at = DateTime.Now,
            vars = JsonSerializer.Serialize(new List<object> { new { key = "ماده_2#مساحت_(مترمربع)", value = "120" } }) }.save<SaleModel>();
        new SaleCustomerModel { sale_id = sale.id, user_id = 1, type = "buyer", name = "سعید", family = "رستمی", full_name = "سعید رستمی",
            father = "", code = "", place_issue = "", national_code = "2", address = "", phone = "", mobile = "" }.save<SaleCustomerModel>();

        var rentBack = new RentModel().find<RentModel>(rent.id);
        var saleBack = new SaleModel().find<SaleModel>(sale.id);
        // getVars parses the stored JSON back into key and value items.
        Assert.Equal(("تهران", "علی نوری"), (rentBack.getVars().Single().value, rentBack.customers().Single().full_name));
        Assert.Equal(("120", "سعید رستمی"), (saleBack.getVars().Single().value, saleBack.customers().Single().full_name));
        rentBack.delete();
        saleBack.delete();
        // The reloaded contracts list no customers after delete, so their customer rows went with
        // them.
        Assert.Empty(rentBack.customers());
        Assert.Empty(saleBack.customers());
    }

    // Job 10: backfilling the sales' summary fields keeps each sale's own creation time.
    [Fact]
    public void Sale_backfill_keeps_the_creation_time()
    {
        // A fixed 2020 creation time makes any rewrite of created_at by the backfill visible.
        var sale = (SaleModel)new SaleModel { user_id = 1, template_id = 1, created_at = new DateTime(2020, 1, 2) }.save<SaleModel>();
        // The backfill rewrites every sale: the others are put back as they were.
        DbFixture.Sql($"CREATE TABLE {DbFixture.Name}.sales_copy AS SELECT * FROM {DbFixture.Name}.estate_sales");
        DateTime created;
        // The copy of the table is restored in finally even if the migration throws, so other
        // tests and the demo contracts keep their sales. created is read before the restore and
        // checked after it.
        try
        {
            new global::Modules.Estate.Migrations.SeedSaleTable().addFieldV1();
            created = new SaleModel().find<SaleModel>(sale.id).created_at;
        }
        finally { DbFixture.Sql($"USE {DbFixture.Name}; DELETE FROM estate_sales; INSERT INTO estate_sales SELECT * FROM sales_copy; DROP TABLE sales_copy;"); }
        Assert.Equal(new DateTime(2020, 1, 2), created);
    }

    // Job 10: the demo contracts carry their fields under the keys the forms read.
    [Fact]
    public void Demo_contracts_carry_their_fields()
    {
        // For the demo rent, the address column and the ماده_2#ادرس var must hold the same text.
        // For the demo sale, the area column and the area var must match.
        var rent = new RentModel().Query().Where("tenant_name", "الهام نوری").First<RentModel>();
        Assert.Equal(rent.estate_address, rent.getVars().Single(i => i.key == "ماده_2#ادرس").value);
        var sale = new SaleModel().Query().Where("buyer_name", "سعید رستمی").First<SaleModel>();
        Assert.Equal(sale.estate_area, sale.getVars().Single(i => i.key == "ماده_2#مساحت_(مترمربع)").value);
    }

    // Job 13: the subscription screen's client reads the stand-in's zones and items.
    [Fact]
    public void Subscription_items_are_read_from_the_api()
    {
        // Port 0 lets the system pick a free port, which is read and released for the server.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        // Two zones and two items, one of type sale-residential and one of type rent-residential.
        var data = JObject.Parse("""
            {"zones":[{"id":1,"name":"تهران","parent_id":null},{"id":2,"name":"تهران","parent_id":1}],
             "items":[{"id":5,"token":"T5","type":"sale-residential","city_id":2,"moterazh":80,"parking":true},
                      {"id":6,"token":"T6","type":"rent-residential","city_id":2,"moterazh":60}]}
            """);
        using var server = new SubscriptionApiServer(url + "/", data);
        server.Start();

        // The program's client reads the zones and the items, and names each item's deal from its type.
        Assert.Equal(2, Api.get<ApiZone>(url + "/api/zone-all").items.Count);
        var res = Api.get<ApiEstateSubscriptionItem>(url + "/api/search");
        // type_final turns each item's type into a deal: sale-residential becomes sale and
        // rent-residential becomes mortgage_rent. Sorting makes the check independent of response
        // order.
        Assert.Equal(new[] { "mortgage_rent", "sale" }, res.items.Select(i => i.type_final).OrderBy(t => t));
    }
}
