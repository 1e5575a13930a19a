/*
 * Tests SMS sending, bulk campaigns, automatic birthday and rent-end messages, recipient groups,
 * Telegram messages, reminders and contract balances. NotifyServersFixture starts one SMS gateway
 * and one Telegram Bot API server on loopback for the class. Each test's constructor writes their
 * URLs and keys into settings and turns both automatic SMS kinds off, so a test that breaks a key
 * or enables a reminder affects only itself. Results are checked both in what the servers Received
 * and in the sms rows. Received grows across tests, so tests read only what came after a count
 * taken beforehand.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Notification;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Setting.Model;
using Modules.PhoneBook.Model;
using NotifyServers;

namespace DalraVan.Tests;

/// <summary>The SMS gateway and Telegram Bot API stand-ins, on 127.0.0.1 for the whole class.</summary>
public class NotifyServersFixture : IDisposable
{
    /// <summary>
    /// The gateway accepts only this key; the wrong-key tests expect its "invalid api key" error.
    /// </summary>
    public readonly SmsGateway Sms = new SmsGateway("sms-key");
    /// <summary>
    /// The bot token has the form id:key and shows up in each request path, as in
    /// /bot42:bot-key/sendMessage.
    /// </summary>
    public readonly TelegramApi Telegram = new TelegramApi("42:bot-key");
    public void Dispose() { Sms.Dispose(); Telegram.Dispose(); }
}

/// <summary>
/// Joining the "db" collection supplies DbFixture and runs these tests one after another with the
/// other database classes.
/// </summary>
[Collection("db")]
public class NotifyTests : IClassFixture<NotifyServersFixture>
{
    readonly NotifyServersFixture s;

    /// <summary>
    /// xUnit builds a new instance for each test, so these settings are reset before every test,
    /// undoing any test's own changes.
    /// </summary>
    public NotifyTests(DbFixture db, NotifyServersFixture servers)
    {
        s = servers;
        SettingModel.set("sms_gateway_url", s.Sms.Url);
        SettingModel.set("farazsms_token", s.Sms.Token);
        SettingModel.set("telegram_api_url", s.Telegram.Url);
        // "1" selects the direct telegram_api_url. Telegram_relay_is_reached_through_its_setting
        // shows that "0" switches to the relay.
        SettingModel.set("telegram_url", "1");
        SettingModel.set("telegram_bot_token", s.Telegram.Token);
        SettingModel.set("telegram_channel_name", "@office");
        SettingModel.setBool(SmsAutoReminder.KEY_BIRTHDAY, false);
        SettingModel.setBool(SmsAutoReminder.KEY_RENT_END, false);
    }

    /// <summary>
    /// Each test uses its own mobile numbers, so filtering by mobile keeps other tests' sms rows
    /// out.
    /// </summary>
    static List<SmsModel> rows(params string[] mobiles) =>
        new SmsModel().Query().WhereIn("mobile", mobiles).Get<SmsModel>().ToList();

    static SmsCampaignModel campaign(int id) => new SmsCampaignModel().find<SmsCampaignModel>(id);

    static int phoneBookItem(int catId, string name, string phone, DateTime? birth = null) =>
        new PhoneBookItem().InsertGetId<PhoneBookItem>(new { cat_id = catId, user_id = 1, name, phone, date_birth = birth });

    // ---- jobs ----

    [Fact]
    public void Sms_sent_is_recorded_as_sent()
    {
        // text returns true when the gateway accepts. The sent row then stores the recipient name
        // given here.
        Assert.True(FarazsmsSms.text("09121110001", "سلام", null, "علی"));

        var got = s.Sms.Received.Last();
        Assert.Equal("09121110001", got.Fields["mobiles"]);
        Assert.Equal("سلام", got.Fields["text"]);
        Assert.Equal(FarazsmsSms.DEFAULT_LINE_NUMBER, got.Fields["line_number"]);
        var row = rows("09121110001").Single();
        // Status 2 is the sent state, stored with the name and body.
        Assert.Equal((2, "علی", "سلام"), (row.status, row.name, row.body));
    }

    [Fact]
    public void Sms_refused_by_the_gateway_is_recorded_as_failed_for_each_recipient()
    {
        // Only this test sees the wrong key; the next constructor restores it.
        SettingModel.set("farazsms_token", "wrong-key");

        // One refused request fails every recipient, so each gets a status 3 row carrying the
        // gateway error.
        Assert.False(FarazsmsSms.textMany(new List<Recipient> { new(null, 0, "a", "09121110002"), new(null, 0, "b", "09121110003") }, "x"));

        var failed = rows("09121110002", "09121110003");
        Assert.Equal(2, failed.Count);
        Assert.All(failed, r => { Assert.Equal(3, r.status); Assert.Contains("invalid api key", r.error); });
    }

    [Fact]
    public void Bulk_send_to_a_phone_book_category_skips_blacklisted_numbers()
    {
        int cat = new PhoneBookCat().InsertGetId<PhoneBookCat>(new { title = "sms-bulk", user_id = 1, parent_id = 0 });
        // This number uses Persian digits and the next uses a +98 prefix; both come out as 0912…
        // numbers. 021-555 counts as invalid, and the item in category 0 is outside the filter.
        phoneBookItem(cat, "مریم", "۰۹۱۲۱۱۱۰۰۱۱");
        phoneBookItem(cat, "رضا", "+989121110012");
        phoneBookItem(cat, "بلاک", "09121110013");
        phoneBookItem(cat, "بی‌شماره", "021-555");
        phoneBookItem(0, "بیرون", "09121110014");
        new SmsBlacklistModel { mobile = "09121110013", created_at = Carbon.Now() }.save<SmsBlacklistModel>();

        // The phonebook source returns the category's items. clean drops the blacklisted and
        // invalid numbers and counts each kind (1 and 1 here).
        var found = RecipientSources.find("phonebook").Fetch(new RecipientFilter { PhoneBookCatId = cat });
        var clean = MobileHelper.clean(found, SmsBlacklistModel.all());
        // {name} is replaced for each recipient, so each message text differs.
        var c = SmsBulkSender.createCampaign("bulk", "{name} عزیز، سلام", clean.Items);
        int before = s.Sms.Received.Count;
        SmsBulkSender.run(c);

        Assert.Equal((1, 1), (clean.Blacklisted, clean.Invalid));
        // Two requests with one mobile each: recipients with different texts are sent apart.
        var sent = s.Sms.Received.Skip(before).Select(r => r.Fields["mobiles"] + ":" + r.Fields["text"]).ToList();
        Assert.Equal(new[] { "09121110011:مریم عزیز، سلام", "09121110012:رضا عزیز، سلام" }, sent);
        c = campaign(c.id);
        // The campaign ends done with total 2, sent 2, failed 0.
        Assert.Equal((SmsCampaignModel.STATUS_DONE, 2, 2, 0), (c.status, c.total, c.sent, c.failed));
    }

    [Fact]
    public void Tick_sends_a_due_campaign_and_leaves_a_later_one()
    {
        var to = new List<Recipient> { new(null, 0, "x", "09121110021") };
        // The optional fourth argument is the send time: one campaign was due a minute ago, the
        // other is due in an hour.
        var due = SmsBulkSender.createCampaign("due", "یادآوری", to, Carbon.Now().AddMinutes(-1));
        var later = SmsBulkSender.createCampaign("later", "یادآوری", to, Carbon.Now().AddHours(1));

        // tick sends only campaigns whose time has passed; the later one stays scheduled.
        SmsBulkSender.tick();

        Assert.Equal((SmsCampaignModel.STATUS_DONE, 1), (campaign(due.id).status, campaign(due.id).sent));
        Assert.Equal(SmsCampaignModel.STATUS_SCHEDULED, campaign(later.id).status);
    }

    [Fact]
    public void Retry_sends_only_the_failed_recipients_again()
    {
        var c = SmsBulkSender.createCampaign("retry", "متن", new List<Recipient> { new(null, 0, "a", "09121110031"), new(null, 0, "b", "09121110032") });
        SettingModel.set("farazsms_token", "wrong-key");
        SmsBulkSender.run(c);
        Assert.Equal((0, 2), (campaign(c.id).sent, campaign(c.id).failed));

        SettingModel.set("farazsms_token", s.Sms.Token);
        // Only the two failed recipients are resent. They share one text, so they go in a single
        // request as "09121110031,09121110032".
        SmsBulkSender.retryFailed(c);

        Assert.Equal((2, 0), (campaign(c.id).sent, campaign(c.id).failed));
        Assert.Equal("09121110031,09121110032", s.Sms.Received.Last().Fields["mobiles"]);
    }

    [Fact]
    public void Birthday_sms_is_sent_once_a_day()
    {
        SettingModel.setBool(SmsAutoReminder.KEY_BIRTHDAY, true);
        SettingModel.set(SmsAutoReminder.KEY_BIRTHDAY_HOUR, "0");
        var pc = new System.Globalization.PersianCalendar();
        // Born on this day 30 Persian years ago. The next item is a day off, so it must be
        // skipped.
        phoneBookItem(0, "سارا", "09121110041", pc.AddYears(Carbon.Now(), -30));
        phoneBookItem(0, "دیروز", "09121110042", pc.AddYears(Carbon.Now().AddDays(-1), -30));

        // The second run must not send again: one campaign titled with today's Persian date, one
        // sms.
        SmsAutoReminder.run();
        SmsAutoReminder.run();

        var title = "تولد " + Carbon.convertToPersionOnlyDate(Carbon.Now(), "yyyy-MM-dd");
        Assert.Single(new SmsCampaignModel().Query().Where("title", title).Get<SmsCampaignModel>());
        Assert.Single(rows("09121110041"));
        Assert.Empty(rows("09121110042"));
        Assert.StartsWith("سارا عزیز", rows("09121110041")[0].body);
    }

    [Fact]
    public void Rent_end_sms_goes_to_the_contract_customers_once()
    {
        SettingModel.setBool(SmsAutoReminder.KEY_RENT_END, true);
        SettingModel.set(SmsAutoReminder.KEY_BIRTHDAY_HOUR, "0");
        SettingModel.set(SmsAutoReminder.KEY_RENT_END_DAYS, "30");
        // The rent date falls exactly KEY_RENT_END_DAYS (30) days from today.
        new DalraVan.Modules.Estate.Model.Rent.RentModel().Insert(new { user_id = 1, template_id = 0, rent_date = Carbon.Now().Date.AddDays(30) });
        // The newest id is the rent just inserted, since Insert returns no id.
        int rent = new DalraVan.Modules.Estate.Model.Rent.RentModel().Query().Max<int>("id");
        new DalraVan.Modules.Estate.Model.Rent.RentCustomerModel().Insert(new
        {
            user_id = 1, rent_id = rent, type = "tenant", name = "امیر", family = "", full_name = "", father = "", code = "",
            place_issue = "", national_code = "", address = "", phone = "", mobile = "09121110061"
        });

        SmsAutoReminder.run();
        SmsAutoReminder.run();

        var sent = rows("09121110061");
        Assert.Single(sent);
        // The body starts with the tenant's name and the day count.
        Assert.StartsWith("امیر عزیز، 30 روز", sent[0].body);
    }

    [Fact]
    public void Static_group_keeps_its_members_and_dynamic_group_follows_its_source()
    {
        int cat = new PhoneBookCat().InsertGetId<PhoneBookCat>(new { title = "sms-group", user_id = 1, parent_id = 0 });
        phoneBookItem(cat, "نیما", "09121110071");
        // A dynamic group stores only its source key and filter, so members are read when needed
        // and ندا, added later, is included.
        var dynamic = new SmsGroupModel { title = "پویا", type = SmsGroupModel.TYPE_DYNAMIC, source_key = "phonebook", filter_json = new RecipientFilter { PhoneBookCatId = cat }.toJson(), created_at = Carbon.Now() };
        dynamic.save<SmsGroupModel>();
        var fixedGroup = new SmsGroupModel { title = "دستی", type = SmsGroupModel.TYPE_STATIC, created_at = Carbon.Now() };
        fixedGroup.save<SmsGroupModel>();
        // A static group keeps the members saved. The second saveMembers replaces the first list,
        // leaving only 09121110074.
        fixedGroup.saveMembers(new[] { new Recipient(null, 0, "a", "09121110072") });

        phoneBookItem(cat, "ندا", "09121110073");
        fixedGroup.saveMembers(new[] { new Recipient(null, 0, "b", "09121110074") });

        Assert.Equal(new[] { "09121110071", "09121110073" }, dynamic.recipients().Select(r => r.Mobile));
        Assert.Equal(new[] { "09121110074" }, fixedGroup.recipients().Select(r => r.Mobile));
        // Deleting the group with members also removes its member rows.
        fixedGroup.deleteWithMembers();
        Assert.Empty(new SmsGroupMemberModel().Query().Where("group_id", fixedGroup.id).Get<SmsGroupMemberModel>());
    }

    [Fact]
    public void Contract_print_templates_ship_beside_the_program()
    {
        foreach (var name in new[] { "list.html", "pay.html" })
        {
            // The templates must be copied to Modules/PeymanKari/Print in the output folder and
            // contain both placeholders.
            var html = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "PeymanKari", "Print", name));
            Assert.Contains("{{row_data_table}}", html);
            Assert.Contains("{{page_title}}", html);
        }
    }

    [Fact]
    public void Telegram_text_arrives_as_html()
    {
        // Markdown becomes HTML: ** gives <b>, angle brackets are escaped and the link becomes an
        // anchor.
        Assert.True(new TelegramBot().text("**فایل جدید** <ویژه> [دیدن](https://divar.ir/v/a_b_c)"));

        var got = s.Telegram.Received.Last();
        Assert.Equal("/bot42:bot-key/sendMessage", got.Path);
        Assert.Equal(("@office", "HTML"), (got.Fields["chat_id"], got.Fields["parse_mode"]));
        Assert.Equal("<b>فایل جدید</b> &lt;ویژه&gt; <a href=\"https://divar.ir/v/a_b_c\">دیدن</a>", got.Fields["text"]);
    }

    [Fact]
    public void Telegram_images_go_as_a_media_group_and_documents_apart()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "notify-tg")).FullName;
        string photo = Path.Combine(dir, "a.jpg"), doc = Path.Combine(dir, "b.pdf");
        File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
        File.WriteAllBytes(doc, new byte[] { 4, 5 });
        int before = s.Telegram.Received.Count;

        // The jpg goes in a sendMediaGroup call, the pdf by sendDocument, and the missing png is
        // skipped while the call still returns true. The caption's _…_ becomes <i>.
        Assert.True(new TelegramBot().images(new List<string> { photo, doc, Path.Combine(dir, "missing.png") }, "_ملک_"));

        var got = s.Telegram.Received.Skip(before).ToList();
        Assert.Equal(new[] { "/bot42:bot-key/sendMediaGroup", "/bot42:bot-key/sendDocument" }, got.Select(r => r.Path));
        Assert.Contains("\"caption\":\"<i>ملک</i>\"", got[0].Fields["media"]);
        // The upload fields are file0 in the media group and document for the single file.
        Assert.Equal(("a.jpg", "b.pdf"), (got[0].Files["file0"], got[1].Files["document"]));
    }

    [Fact]
    public void Due_reminder_is_found_until_viewed_today()
    {
        // A daily reminder whose end time passed an hour ago counts as due.
        int id = new ReminderModel().InsertGetId<ReminderModel>(new
        {
            user_id = 1, cat_id = 1, type = ReminderModel.TYPE_DAILY, title = "تماس با مالک", description = "",
            end_date = Carbon.Now().AddHours(-1), status = true
        });
        var reminder = new ReminderModel().find<ReminderModel>(id);

        Assert.Contains(dueReminders(), r => r.id == id);
        // After markViewed it is no longer due for the rest of the day.
        reminder.markViewed();
        Assert.DoesNotContain(dueReminders(), r => r.id == id);

        // A reminder put off to tomorrow is not due, though its end date has passed.
        int later = new ReminderModel().InsertGetId<ReminderModel>(new
        {
            user_id = 1, cat_id = 1, type = ReminderModel.TYPE_ONE, title = "بعدا", end_date = Carbon.Now().AddDays(-2),
            repeat_date = Carbon.Now().AddDays(1), status = true
        });
        // repeat_date tomorrow keeps it off the list despite the end date two days back.
        Assert.DoesNotContain(dueReminders(), r => r.id == later);
    }

    [Fact]
    public void Contract_balance_follows_its_payments_and_receipts()
    {
        var contract = new PaymanKariModel { name = "برج" };
        contract.save<PaymanKariModel>();
        // Worked through below: action 2 of 1000 against action 1 of 300 gives status 1 and amount
        // 700. Adding 900 on side 1 (1200 against 1000) gives status 2 and 200. Adding 200 on side
        // 2 evens both at 1200, giving status 0, amount 0 and "تسویه شده".
        void item(int action, double amount) =>
            new PaymanKariItemModel { name = "ردیف", amount = amount, action = action, type = 1, peyman_kari_id = contract.id, created_at = Carbon.Now() }.save<PaymanKariItemModel>();

        item(2, 1000); item(1, 300);
        // onUpdateStatus recomputes status and amount from the items and stores them, which the
        // find further down reads back.
        contract.onUpdateStatus();
        Assert.Equal((1, 700.0), (contract.status, contract.amount));

        item(1, 900);
        contract.onUpdateStatus();
        Assert.Equal((2, 200.0), (contract.status, contract.amount));

        item(2, 200);
        contract.onUpdateStatus();
        var stored = new PaymanKariModel().find<PaymanKariModel>(contract.id);
        Assert.Equal((0, 0.0, "تسویه شده"), (stored.status, stored.amount, stored.status_label));
    }

    // ---- rules ----

    /// <summary>The reminders ScheduleReminder would show now.</summary>
    class Due : DalraVan.Modules.Reminder.Helper.ScheduleReminder { public List<ReminderModel> items() => getItems().ToList(); }
    /// <summary>
    /// The Due subclass exists only to reach ScheduleReminder's getItems, the reminders that would
    /// be shown now.
    /// </summary>
    static List<ReminderModel> dueReminders() => new Due().items();

    [Fact]
    public void Shared_text_goes_in_batches_of_100()
    {
        // 150 recipients with no names and one shared text: 09122000000 through 09122000149.
        var to = Enumerable.Range(0, 150).Select(i => new Recipient(null, 0, null, "0912200" + i.ToString("0000"))).ToList();
        int before = s.Sms.Received.Count;

        SmsBulkSender.run(SmsBulkSender.createCampaign("batches", "اطلاعیه", to));

        // The shared text goes as one request of 100 mobiles and one of 50.
        Assert.Equal(new[] { 100, 50 }, s.Sms.Received.Skip(before).Select(r => r.Fields["mobiles"].Split(',').Length));
    }

    [Fact]
    public void Cancelled_run_stops_before_the_next_send()
    {
        var cancel = new CancellationTokenSource();
        // Through {name} each recipient gets a separate send, so the run can be stopped between
        // the two.
        var c = SmsBulkSender.createCampaign("cancel", "{name}", new List<Recipient> { new(null, 0, "a", "09121110051"), new(null, 0, "b", "09121110052") });

        // The progress callback cancels after the first send. The run then stops before the
        // second: status canceled, sent 1, no row for 09121110052.
        SmsBulkSender.run(c, c.recipients(), (sent, failed, total) => cancel.Cancel(), cancel.Token);

        Assert.Equal((SmsCampaignModel.STATUS_CANCELED, 1), (campaign(c.id).status, campaign(c.id).sent));
        Assert.Empty(rows("09121110052"));
    }

    [Fact]
    public void Daily_reminder_done_moves_to_tomorrow_and_one_time_reminder_switches_off()
    {
        int daily = new ReminderModel().InsertGetId<ReminderModel>(new { user_id = 1, cat_id = 1, type = "daily", title = "d", end_date = Carbon.Now().AddHours(-2), status = true });
        int once = new ReminderModel().InsertGetId<ReminderModel>(new { user_id = 1, cat_id = 1, type = "one", title = "o", end_date = Carbon.Now().AddHours(-2), status = true });

        // submit on a daily reminder moves its end date ahead a day. On a one-time reminder it
        // switches status off, and neither stays due.
        new ReminderModel().find<ReminderModel>(daily).submit();
        new ReminderModel().find<ReminderModel>(once).submit();

        Assert.True(new ReminderModel().find<ReminderModel>(daily).end_date > Carbon.Now().AddHours(23));
        Assert.False(new ReminderModel().find<ReminderModel>(once).status);
        Assert.DoesNotContain(dueReminders(), r => r.id == daily || r.id == once);
    }

    [Fact]
    public void Deleting_a_reminder_deletes_its_reports_only()
    {
        int a = new ReminderModel().InsertGetId<ReminderModel>(new { user_id = 1, cat_id = 1, type = "one", title = "a", end_date = Carbon.Now(), status = true });
        int b = new ReminderModel().InsertGetId<ReminderModel>(new { user_id = 1, cat_id = 1, type = "one", title = "b", end_date = Carbon.Now(), status = true });
        // a gets two reports and b one, so deleting a must leave b's single report.
        foreach (var r in new[] { a, a, b })
            new ReminderReport().Insert(new { user_id = 1, reminder_id = r, created_at = Carbon.Now(), description = "تماس گرفتم" });

        Assert.Equal(2, new ReminderModel().find<ReminderModel>(a).reminderReports().Count());
        new ReminderModel().find<ReminderModel>(a).delete();

        Assert.Empty(new ReminderReport().Query().Where("reminder_id", a).Get<ReminderReport>());
        Assert.Single(new ReminderModel().find<ReminderModel>(b).reminderReports());
    }

    [Fact]
    public void Markdown_becomes_telegram_html()
    {
        // ** gives bold, _ italic, ~~ strike and __ underline, and nesting is kept.
        Assert.Equal("<b>bold <i>it</i></b> <s>old</s> <u>under</u>", MarkdownToHtml.Convert("**bold _it_** ~~old~~ __under__"));
        // Markers inside a code span stay literal, and underscores within a word don't start
        // italics.
        Assert.Equal("<code>a*b*c</code> and snake_case_name", MarkdownToHtml.Convert("`a*b*c` and snake_case_name"));
        // A fenced block becomes <pre> with its asterisks untouched.
        Assert.Equal("<pre>x **y**\n</pre>", MarkdownToHtml.Convert("```\nx **y**\n```"));
    }

    [Fact]
    public void Telegram_refuses_a_wrong_token()
    {
        // The API refuses the token and text returns false; the next constructor restores the key.
        SettingModel.set("telegram_bot_token", "0:wrong");
        Assert.False(new TelegramBot().text("سلام"));
    }

    [Fact]
    public void Telegram_relay_is_reached_through_its_setting()
    {
        // telegram_url "0" switches to the relay host, whose address is the setting telegram_relay_url.
        SettingModel.set("telegram_relay_url", s.Telegram.Url);
        // Port 9 makes the direct route unusable, so a delivered message shows the relay setting
        // was used. finally restores both settings.
        SettingModel.set("telegram_url", "0");
        SettingModel.set("telegram_api_url", "http://127.0.0.1:9/bot");
        try
        {
            Assert.True(new TelegramBot().text("رله"));
            Assert.Contains("رله", s.Telegram.Received.Last().Fields["text"]);
        }
        finally { SettingModel.set("telegram_url", "1"); SettingModel.set("telegram_api_url", s.Telegram.Url); }
    }
}
