/*
 * Tests office bookkeeping: accounting categories and entries, teammate incomes and payments,
 * checks and banks, phone book and notebook categories, passwords, partners, and the seed data
 * from start-up migration. Helpers write rows with Auth.userId as owner, shaped as the forms write
 * them. Tests then query the same way the list filters and in-use guards do. Auth.userId is static
 * and shared, so the one test that changes it restores 1 in finally.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Partner.Model;
using DalraVan.Modules.Password.Model;
using DalraVan.Modules.Reminder.Model;
using Modules.Bank.Model;
using Modules.BankAccount.Model;
using Modules.Check.Model;
using Modules.NoteBook.Model;
using Modules.PhoneBook.Model;
using Modules.Teammate.Model;
using Modules.TeammateIncome.Model;
using Modules.TeammatePayment.Model;
using Auth = Modules.Login.Auth;

namespace DalraVan.Tests;

[Collection("db")]
public class OfficeTests
{
    /// <summary>
    /// Taking DbFixture makes sure the database is created and migrated before any test runs; the
    /// parameter isn't used.
    /// </summary>
    public OfficeTests(DbFixture db) { }

    /// <summary>
    /// Today shifted by days, as a string in Carbon's object format, as the forms store dates.
    /// </summary>
    static string now(int days = 0) => Carbon.convertObjectStr(Carbon.Now().AddDays(days));

    /// <summary>
    /// A null parent makes a top-level category. The new row's id is returned.
    /// </summary>
    static int cat(string name, int? parent = null) =>
        new AccountingCatModel().InsertGet<AccountingCatModel>(new { user_id = Auth.userId, parent_id = parent, name }).id;

    // As AccountingForm writes an entry.
    static AccountingItemModel entry(string type, int catId, int accountId, double amount, int? partnerId = null) =>
        new AccountingItemModel().InsertGet<AccountingItemModel>(new
        {
            type_accounting = type, user_id = Auth.userId, cat_id = catId, account_id = accountId, partner_id = partnerId,
            name = "entry", qty = 1, amount, final_amount = amount, pay_type = "card_to_card", date = now(), wage = 0, description = ""
        });

    // ---- jobs ----

    [Fact]
    public void Income_is_saved_with_its_category_and_account_and_found_by_the_parent_category()
    {
        int parent = cat("office"), child = cat("rent", parent);
        var account = new BankAccountModel().Query().First<BankAccountModel>();
        entry("in", child, account.id, 1500);

        // findAllCatIdItems yields the comma-separated ids of the category and its descendants.
        // Empty pieces are dropped before WhereIn, so an entry under child is found from parent.
        var ids = new AccountingCatModel().find<AccountingCatModel>(parent).findAllCatIdItems().Split(',').Where(v => v != "");
        var found = new AccountingItemModel().Query().Where("type_accounting", "in").Where("account_id", account.id)
            .WhereIn("cat_id", ids).Get<AccountingItemModel>().Single();
        // card_to_card is labelled "کارت به کارت" and type "in" is titled "درآمد".
        Assert.Equal(("rent", 1500d, "کارت به کارت", "درآمد"), (found.cat().name, found.final_amount, found.pay_type_label, found.type_accounting_title));
    }

    [Fact]
    public void Deleting_a_category_deletes_its_whole_subtree()
    {
        // a → b → c is one chain; other stands apart and must survive.
        int a = cat("a"), b = cat("b", a), c = cat("c", b), other = cat("other");

        new AccountingCatModel().find<AccountingCatModel>(a).delete();

        Assert.Equal(new[] { other }, new AccountingCatModel().Query().WhereIn("id", new[] { a, b, c, other }).Get<AccountingCatModel>().Select(x => x.id));
    }

    [Fact]
    public void Teammate_balance_is_incomes_minus_payments()
    {
        var t = new TeammateModel().InsertGet<TeammateModel>(new { user_id = Auth.userId, name = "علی", fmaily = "رضایی", full_name = "علی رضایی", status = "start", employee_type = "commission" });
        // Incomes 3000 + 2000 = 5000 less a 4500 payment leaves 500.
        foreach (var amount in new[] { 3000d, 2000d })
            new TeammateIncomeModel().Insert(new { user_id = Auth.userId, teammate_id = t.id, income_type = "sweets", percent = 10d, amount, income_date = now(), description = "" });
        new TeammatePaymentModel().Insert(new { user_id = Auth.userId, teammate_id = t.id, account_id = 1, amount = 4500d, payment_date = now(), description = "" });

        var incomes = new TeammateIncomeModel().Query().Where("teammate_id", t.id).Get<TeammateIncomeModel>().ToList();
        var paid = new TeammatePaymentModel().Query().Where("teammate_id", t.id).Get<TeammatePaymentModel>().Sum(p => p.amount);
        Assert.Equal(500d, incomes.Sum(i => i.amount) - paid);
        // teammate_name comes from the teammate's full_name, and "sweets" is labelled "شیرینی".
        Assert.Equal(("علی رضایی", "شیرینی"), (incomes[0].teammate_name, incomes[0].income_type_label));
    }

    [Fact]
    public void Check_shows_its_days_to_due()
    {
        // ملت is a seeded bank.
        var bank = new BankModel().Query().Where("title", "ملت").First<BankModel>();
        // As FormCheck writes a check.
        var check = new CheckModel().InsertGet<CheckModel>(new
        {
            user_id = Auth.userId, sender = "s", reciver = "r", bank_id = bank.id, type = 1, amount = 10d, code = "1", status = 0,
            end_date = Carbon.convertObjectStr(Carbon.Now().AddDays(3)), bank_account = "", description = "", created_at = Carbon.NowDateDB("")
        });

        // end_date is read back as a date at midnight three days ahead, and type 1 is titled
        // "مشتری".
        Assert.Equal((Carbon.Now().Date.AddDays(3), "ملت", "مشتری"), (check.end_date, check.bank_title, check.type_title));
        // The day count 3 gives "+3 باقی مانده". Setting a past date without saving yields "-2
        // گذشته", so the label is computed from end_date.
        Assert.Equal((3, "+3 باقی مانده"), (check.end_date_days, check.end_date_days_label));
        check.end_date = Carbon.Now().Date.AddDays(-2);
        Assert.Equal("-2 گذشته", check.end_date_days_label);
    }

    [Fact]
    public void Bank_used_by_a_check_is_in_use()
    {
        int used = new BankModel().InsertGetId<BankModel>(new { title = "used", user_id = Auth.userId });
        int free = new BankModel().InsertGetId<BankModel>(new { title = "free", user_id = Auth.userId });
        // Only the used bank has a check row, so its count is 1 and the other's 0.
        new CheckModel().Insert(new { user_id = Auth.userId, bank_id = used, type = "0", code = "2", status = "0", created_at = now() });

        // BankIndex's guard.
        Assert.Equal((1, 0), (new CheckModel().Query().Where("bank_id", used).Count<int>(), new CheckModel().Query().Where("bank_id", free).Count<int>()));
    }

    [Fact]
    public void Phone_book_category_filter_takes_its_subcategories()
    {
        // As FormCat writes a category.
        int top = new PhoneBookCat().InsertGetId<PhoneBookCat>(new { title = "top", user_id = Auth.userId, parent_id = (int?)null });
        int sub = new PhoneBookCat().InsertGetId<PhoneBookCat>(new { title = "sub", user_id = Auth.userId, parent_id = (int?)top });
        int other = new PhoneBookCat().InsertGetId<PhoneBookCat>(new { title = "other", user_id = Auth.userId, parent_id = (int?)null });
        foreach (var (c, name) in new[] { (top, "t"), (sub, "s"), (other, "o") })
            new PhoneBookItem().Insert(new { user_id = Auth.userId, cat_id = c, name });

        // PhoneBookItemIndex's filter.
        var ids = new PhoneBookCat().find<PhoneBookCat>(top).findAllCatIdItems().Split(',');
        // Ordered by id, so top's item comes before sub's; other's item is left out.
        var names = new PhoneBookItem().Query().WhereIn("cat_id", ids.Where(v => v != "")).OrderBy("id").Get<PhoneBookItem>().Select(i => i.name);
        Assert.Equal(new[] { "t", "s" }, names);

        // Deleting top also removes sub and the items in both, leaving only "o".
        new PhoneBookCat().find<PhoneBookCat>(top).delete();
        Assert.Equal(new[] { "o" }, new PhoneBookItem().Query().WhereIn("cat_id", new[] { top, sub, other }).Get<PhoneBookItem>().Select(i => i.name));
    }

    [Fact]
    public void Deleting_a_notebook_group_deletes_its_categories_and_notes()
    {
        // As FormGroup writes a group.
        var group = new NoteBookGroup().InsertGet<NoteBookGroup>(new { user_id = Auth.userId, title = "g", dic = "" });
        var c = new NoteBookCat().InsertGet<NoteBookCat>(new { group_id = group.id, title = "c" });
        new NoteBookItem().Insert(new { cat_id = c.id, group_id = group.id, title = "n", body = "b", date = now() });
        // count_items is a string: "1" for the one note.
        Assert.Equal("1", group.count_items);

        // deleteById removes the group along with its categories and notes.
        new NoteBookGroup().deleteById(group.id);

        Assert.Equal((0, 0, 0), (new NoteBookGroup().Query().Where("id", group.id).Count<int>(),
            new NoteBookCat().Query().Where("group_id", group.id).Count<int>(), new NoteBookItem().Query().Where("group_id", group.id).Count<int>()));
    }

    [Fact]
    public void Password_entry_is_saved_for_its_user()
    {
        // The change is reverted in finally, since other tests expect user 1.
        Auth.userId = 7;
        try
        {
            // As PasswordForm saves.
            var p = new PassPackModel { name = "panel", password = "secret" };
            p.user_id = Auth.userId;
            p.save<PassPackModel>();

            var row = new PassPackModel().find<PassPackModel>(p.id);
            Assert.Equal((7, "panel", "secret"), (row.user_id, row.name, row.password));
        }
        finally { Auth.userId = 1; }
    }

    [Fact]
    public void Partner_used_by_an_accounting_entry_is_in_use()
    {
        int used = new PartnerModel().InsertGetId<PartnerModel>(new { user_id = Auth.userId, title = "used" });
        int free = new PartnerModel().InsertGetId<PartnerModel>(new { user_id = Auth.userId, title = "free" });
        // An expense entry names the used partner; the category is new and the account is 1.
        entry("out", cat("p"), 1, 10, used);

        // PartnerIndex's guard, expense side.
        int inUse(int id) => new OutComeModel().Query().Where("partner_id", id).Count<int>()
            + new AccountingItemModel().Query().Where("partner_id", id).Where("type_accounting", "out").Count<int>();
        Assert.Equal((1, 0), (inUse(used), inUse(free)));
    }

    // ---- rules ----

    [Fact]
    public void Office_seeds_ran_on_the_fresh_database()
    {
        // Seeds: the "خانه" category has 5 items, صندوق belongs to the current user, and that user
        // has 2 password entries.
        var home = new AccountingCatModel().Query().Where("name", "خانه").First<AccountingCatModel>();
        Assert.Equal(5, home.items.Count());
        Assert.Equal(Auth.userId, new PartnerModel().Query().Where("title", "صندوق").First<PartnerModel>().user_id);
        Assert.Equal(2, new PassPackModel().Query().Where("user_id", Auth.userId).Count<int>());
        // The first two seeded sample entries, by id, are an income then an expense.
        Assert.Equal(new[] { "in", "out" }, new AccountingItemModel().Query().WhereLike("description", "%نمونه%").OrderBy("id").Get<AccountingItemModel>().Select(i => i.type_accounting).Take(2));
        // The first two seeded teammate incomes are property_sale and property_rental.
        Assert.Equal(new[] { "property_sale", "property_rental" }, new TeammateIncomeModel().Query().OrderBy("id").Limit(2).Get<TeammateIncomeModel>().Select(i => i.income_type));
    }

    [Fact]
    public void Teammate_salary_reminder_is_linked_and_deleted_with_the_teammate()
    {
        // As FormTeammate's reminder button and save do.
        var reminder = new ReminderModel().insertUpdateByModel(new ReminderModel
        {
            user_id = Auth.userId, title = "حقوق", end_date = Carbon.Now(), status = true, cat_name = "پرداخت حقوق", type = ReminderModel.TYPE_MONTHLY
        });
        // The teammate stores the reminder id, and update then points the reminder back at the
        // teammate's table and id.
        var t = new TeammateModel().InsertGet<TeammateModel>(new { user_id = Auth.userId, reminder_id = reminder.id, name = "x", full_name = "x", status = "start" });
        reminder.update(new { table_name = t.table, table_id = t.id });

        var linked = t.reminder();
        // The teammate table name is "teammates".
        Assert.Equal(("teammates", t.id), (linked.table_name, linked.table_id));
        // Deleting the teammate also deletes its linked reminder.
        t.delete();
        Assert.Null(new ReminderModel().find<ReminderModel>(reminder.id));
    }

    [Fact]
    public void Category_by_name_is_found_or_made()
    {
        // The first call creates the category and the second returns the same id instead of a
        // second row.
        int id = AccountingCatModel.getCatIdByName("by-name");
        Assert.Equal(id, AccountingCatModel.getCatIdByName("by-name"));
        Assert.Equal("by-name", new AccountingCatModel().find<AccountingCatModel>(id).name);
    }
}
