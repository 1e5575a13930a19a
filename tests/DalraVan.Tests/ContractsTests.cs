using System.Collections.ObjectModel;
using System.IO.Compression;
using DalraVan.Modules.BackUp.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.ExcelTransfer.Classes;
using DalraVan.Modules.Setting.Model;
using Xceed.Words.NET;

namespace DalraVan.Tests;

/// <summary>Contract templates and Word printing, Excel transfer, backups.</summary>
[Collection("db")]
public class ContractsTests
{
    static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

    static string Temp(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "dalravan-contracts-tests");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    static EmailTemplateModel Seeded(string type) =>
        new EmailTemplateModel().Query().Where("type", type).OrderBy("id").First<EmailTemplateModel>();

    // --- contract templates and printing ---

    [Fact]
    public void RentContractPrintsToWordWithItsValues()
    {
        var template = Seeded("rent");
        // A [[marker]] without '#' names no field, and the render goes on past it.
        using (var edited = DocX.Load(new MemoryStream(Convert.FromBase64String(template.body))))
        {
            edited.Paragraphs[0].Append("[[no_separator]]");
            edited.SaveAs(Temp("no-separator.docx"));
        }
        template.body = Convert.ToBase64String(File.ReadAllBytes(Temp("no-separator.docx")));
        var groups = new ObservableCollection<RentSaleGroupItem>();
        new SetTemplateData().render(groups, template, new List<RentSaleVarItem>());
        var variable = groups.SelectMany(g => g.items).First(v => v.type == "text");
        variable.value = "مقدار-آزمون";
        groups.Add(new RentSaleGroupItem { label = "custom", items = { new RentSaleVarItem { key = "uuid", value = "98765", keyBefore = "{{", keyAfter = "}}" } } });
        var tables = new Dictionary<string, List<RentCustomerModel>>
        {
            ["lessor_table"] = [new RentCustomerModel { name = "علی", family = "محمدی", national_code = "0012345678" }],
            ["tenant_table"] = [new RentCustomerModel { name = "رضا", family = "حسینی", national_code = "0087654321" }],
        };
        File.WriteAllBytes(Path.Combine(Base, "contracts-logo.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
        SettingModel.set("EmailTemplate_logo", "contracts-logo.png");
        var started = DateTime.Now.AddSeconds(-1);
        bool network = DalraVan.Modules.Core.Database.DB.isNetwork;
        DalraVan.Modules.Core.Database.DB.isNetwork = false; // as the start window sets it on a single-machine install

        try { new RentSalePrint().print(template, groups, tables); }
        catch (System.ComponentModel.Win32Exception) { } // nothing here opens .docx files; the file is saved first
        finally { DalraVan.Modules.Core.Database.DB.isNetwork = network; }

        var file = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "dalravan")).GetFiles("brilatra-amalak-estate-*.docx")
            .Where(f => f.LastWriteTime >= started).OrderByDescending(f => f.LastWriteTime).First();
        using var doc = DocX.Load(file.FullName);
        foreach (var text in new[] { "مقدار-آزمون", "98765", "0012345678", "حسینی", "موجر/موجرین", "ماده 9: نسخ و تصدیق قرارداد" })
            Assert.Contains(text, doc.Text);
        Assert.DoesNotContain("{{band_gharardad}}", doc.Text);
        Assert.DoesNotContain("{{band_parties}}", doc.Text);
        // The template's logo (relationship rId7) now points at the office logo.
        System.Xml.Linq.XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main", r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        Assert.NotEqual("rId7", (string)doc.Xml.Descendants(a + "blip").Single().Attribute(r + "embed"));
    }

    [Fact]
    public void StarterTemplatesHoldThePrintPlaceholders()
    {
        foreach (var name in new[] { "rent_1.docx", "sale_1.docx" })
        {
            string body = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Base, "Modules", "EmailTemplate", "Assets", "temps", name)));
            foreach (var key in new[] { "band_parties", "band_gharardad", "logo", "uuid", "trade_id" })
                Assert.True(BandSystem.templateHasPlaceholder(body, key), name + " lacks {{" + key + "}}");
        }
        Assert.Equal(Seeded("sale").body, Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Base, "Modules", "EmailTemplate", "Assets", "temps", "sale_1.docx"))));
    }

    [Fact]
    public void CloneCopiesTheTemplateWithItsClausesUnderAFreeName()
    {
        var source = Seeded("sale");
        var clone = source.cloneTemplate();
        try
        {
            Assert.Equal(source.name + " (کپی)", clone.name);
            Assert.Equal(source.items().Select(q => q.name), clone.items().Select(q => q.name));
            Assert.Equal(source.name + " (کپی) 2", source.cloneName());
        }
        finally
        {
            new EmailTemplateItemModel().Query().Where("email_template_id", clone.id).Delete();
            clone.delete();
        }
    }

    // --- Excel ---

    [Fact]
    public void ExportAndBlankTemplateReadBack()
    {
        new CustomerCommunicationModel().Query().Insert(new { user_id = 1, name = "مشتری خروجی", tel = "09120000001", request_type = "sale" });
        var items = new CustomerCommunicationModel().Query().Where("name", "مشتری خروجی").Get<CustomerCommunicationModel>().Cast<DalraVan.Modules.Core.Database.BaseModel>();
        string path = Temp("export.xlsx"), blank = Temp("blank.xlsx");

        Assert.Equal(1, ExcelExportService.save(path, "customer", items));
        ExcelExportService.saveTemplate(blank, "customer");

        var sheet = ExcelDocument.read(path).Single();
        Assert.Equal("درخواست ها", sheet.name);
        Assert.Equal(ExcelFieldCatalog.items("customer").Select(f => f.label), sheet.header());
        Assert.Equal("09120000001", sheet.cell(1, sheet.header().IndexOf("شماره تماس")));
        Assert.Equal(sheet.header(), ExcelDocument.read(blank).Single().header());
    }

    [Fact]
    public void ImportCreatesEstatesAndSkipsOrUpdatesDuplicates()
    {
        var labels = ExcelFieldCatalog.items("estate").ToDictionary(f => f.key, f => f.label);
        var sheet = new ExcelSheet("املاک");
        sheet.addRow([labels["code"], labels["estate_type_estate"], labels["estate_additional_details"]]);
        sheet.addRow(["IMP-1", "آپارتمان", "اول"]);
        sheet.addRow(["IMP-2", "آپارتمان", "دوم"]);
        string path = Temp("import.xlsx");
        ExcelDocument.write(path, [sheet]);
        var map = ExcelImportMapStore.find(ExcelImportMapStore.KEY_DEFAULT_ESTATE).copy();
        map.update_existing = false;

        var first = new ExcelImportService().run(new ExcelImportOptions { filePath = path, map = map });
        var again = new ExcelImportService().run(new ExcelImportOptions { filePath = path, map = map });
        map.update_existing = true;
        var update = new ExcelImportService().run(new ExcelImportOptions { filePath = path, map = map });

        Assert.Equal((2, 0, 0), (first.inserted, first.skipped, first.failed));
        Assert.Equal((0, 2), (again.inserted, again.skipped));
        Assert.Equal((0, 2), (update.inserted, update.updated));
        Assert.Equal(1, new EstateModel().Query().Where("code", "IMP-1").Count<int>());
    }

    [Fact]
    public void ReadPlacesCellsByReferenceAndResolvesSharedStrings()
    {
        string path = Temp("shared.xlsx");
        const string ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", rels = "http://schemas.openxmlformats.org/package/2006/relationships", type = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
        {
            void put(string name, string xml) { using var w = new StreamWriter(zip.CreateEntry(name).Open()); w.Write(xml); }
            put("_rels/.rels", $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"rId1\" Type=\"{type}officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            put("xl/workbook.xml", $"<workbook xmlns=\"{ns}\" xmlns:r=\"{type.TrimEnd('/')}\"><sheets><sheet name=\"فایل ها\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            put("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"rId1\" Type=\"{type}worksheet\" Target=\"/xl/worksheets/sheet1.xml\"/><Relationship Id=\"rId2\" Type=\"{type}sharedStrings\" Target=\"sharedStrings.xml\"/></Relationships>");
            put("xl/sharedStrings.xml", $"<sst xmlns=\"{ns}\"><si><t>کد</t></si><si><r><t>آپار</t></r><r><t>تمان</t></r><rPh><t>x</t></rPh></si></sst>");
            put("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{ns}\"><sheetData><row r=\"1\"><c r=\"B1\" t=\"s\"><v>0</v></c></row><row r=\"3\"><c r=\"C3\" t=\"s\"><v>1</v></c><c r=\"D3\"><v>120</v></c><c r=\"E3\" t=\"inlineStr\"><is><t>دارد</t></is></c></row></sheetData></worksheet>");
        }

        var sheet = ExcelDocument.read(path).Single();

        Assert.Equal("فایل ها", sheet.name);
        Assert.Equal(["", "کد"], sheet.row(0));
        Assert.Empty(sheet.row(1));
        Assert.Equal(["", "", "آپارتمان", "120", "دارد"], sheet.row(2));
    }

    [Fact]
    public void SavedMapOverridesABuiltinUntilRemoved()
    {
        var map = ExcelImportMapStore.find(ExcelImportMapStore.KEY_ZONKEN_CUSTOMER).copy();
        map.filter_values = "";
        ExcelImportMapStore.save(map);
        try
        {
            Assert.True(ExcelImportMapStore.isOverridden(map.key));
            Assert.Equal("", ExcelImportMapStore.find(map.key).filter_values);
            Assert.Single(ExcelImportMapStore.all(), q => q.key == map.key);
        }
        finally { ExcelImportMapStore.remove(map.key); }
        Assert.False(ExcelImportMapStore.isOverridden(map.key));
        Assert.Equal("متقاضی", ExcelImportMapStore.find(map.key).filter_values);
    }

    // --- printed reports ---

    [Fact]
    public void TeammateReportTemplatesRenderTheirRows()
    {
        var item = new { id = 9, teammate_name = "سارا", income_type_label = "پورسانت", percent = 10, amount_format = "1,500", income_date_format = "1404-01-01", account_title = "صندوق", payment_date_format = "1404-01-02", description = "شرح" };
        string income = Scriban.Template.Parse(File.ReadAllText(Path.Combine(Base, "Modules", "TeammateIncome", "Print", "print.html")))
            .Render(new { currency = "تومان", items = new[] { item }, title = "گزارش درآمد", title_desc = "کارمند: سارا", sum = "1,500" });
        string payment = Scriban.Template.Parse(File.ReadAllText(Path.Combine(Base, "Modules", "TeammatePayment", "Print", "print.html")))
            .Render(new { finalAmount = "تومان", items = new[] { item }, title = "گزارش پرداختی ها", rangeDate = "کارمند: سارا", finalAmountHeder = "1,500 تومان" });

        foreach (var html in new[] { income, payment })
        {
            Assert.Contains("<tr><td>1</td><td>سارا</td>", html); // row number, not the record's id
            Assert.Contains("کارمند: سارا", html);
            Assert.Contains("[[style]]", html); // PrintHtml puts print.css there
        }
        Assert.True(File.Exists(Path.Combine(Base, "Modules", "Core", "Assets", "print.css")));
    }

    // --- backup ---

    [Fact]
    public void BackupDumpRestoresIntoAnEmptyDatabase()
    {
        string dir = Temp("dump-" + Guid.NewGuid().ToString("N"));
        Assert.True(BackupHelper.start(dir));
        string dump = Directory.GetFiles(dir, "*.mysql").Single();
        Assert.Contains("CREATE TABLE `email_templates`", File.ReadAllText(dump));

        string restored = DbFixture.Name + "_restore";
        DbFixture.Sql($"DROP DATABASE IF EXISTS {restored}; CREATE DATABASE {restored} CHARACTER SET utf8mb4;");
        SettingLocalModel.set("network_db_name", restored);
        try { Assert.True(BackUpMysql.restore(dump)); }
        finally { SettingLocalModel.set("network_db_name", DbFixture.Name); }

        using var c = new MySql.Data.MySqlClient.MySqlConnection(DbFixture.Server + ";database=" + restored);
        c.Open();
        Assert.Equal((long)new EmailTemplateModel().Query().Count<int>(), new MySql.Data.MySqlClient.MySqlCommand("SELECT COUNT(*) FROM email_templates", c).ExecuteScalar());
        DbFixture.Sql($"DROP DATABASE {restored};");

        // A dump that fails, here of a database that does not exist, is not kept as a backup.
        string failed = Temp("dump-" + Guid.NewGuid().ToString("N"));
        SettingLocalModel.set("network_db_name", restored);
        try { Assert.Equal("false", BackUpMysql.start(failed)); }
        finally { SettingLocalModel.set("network_db_name", DbFixture.Name); }
        Assert.Empty(Directory.GetFiles(failed, "*.mysql"));
    }

    [Fact]
    public void AutoBackupRunsOncePerPeriod()
    {
        Assert.Equal("day", SettingModel.get("backup_type")); // the seed's period
        SettingModel.set("last_auto_backup", DateTime.Now.AddDays(-2));
        Assert.True(BackupHelper.startAuto());
        Assert.False(BackupHelper.startAuto());
        SettingModel.set("backup_type", "no");
        SettingModel.set("last_auto_backup", DateTime.Now.AddDays(-40));
        try { Assert.False(BackupHelper.startAuto()); }
        finally { SettingModel.set("backup_type", "day"); }
    }

    [Fact]
    public void CloudBackupStaysBehindTheLicence()
    {
        // The vendor's licence check always refuses here, so the install stays on trial: the
        // backup is written locally and nothing reaches the cloud service.
        int port = new Random().Next(20000, 40000);
        string folder = Temp("cloud-" + port);
        using var server = new CloudBackup.CloudBackupServer(port, folder);
        SettingModel.set("backup_cloud_url", server.url);
        try
        {
            Assert.False(BackupHelper.canCloud());
            Assert.True(BackupHelper.start());
            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
        }
        finally
        {
            SettingModel.set("backup_cloud_url", "https://cloud-backup.example");
        }
    }
}
