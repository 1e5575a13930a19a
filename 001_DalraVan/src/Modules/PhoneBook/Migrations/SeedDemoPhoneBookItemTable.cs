/*
 * Seeds two sample phone book contacts once, only on an empty phonebook_items table, both owned by
 * the current Auth.userId and filed under one category. It looks up that category through
 * PhoneBookCat and then inserts the rows through the PhoneBookItem model's query builder.
 */
using FluentMigrator;
using SqlKata.Execution;
using DalraVan.Modules.Core.Database;
using Modules.PhoneBook.Model;
using Modules.Login;

namespace Modules.PhoneBook.Migrations
{
    [Migration(20260907100001)]
    public class SeedDemoPhoneBookItemTable : Migration
    {
        public override void Up()
        {
            var PhoneBookItemModel = new PhoneBookItem();

            // Any existing contact, seeded or entered by a user, stops the seed, so rerunning it
            // never adds duplicate rows.
            if (PhoneBookItemModel.Query().Count<int>() > 0)
            {
                return;
            }

            // Prefers the category with this fixed title and otherwise takes whichever category
            // the query returns first; with no categories at all, catId stays 0.
            var cat = new PhoneBookCat().Query().Where("title", "مشتریان").FirstOrDefault<PhoneBookCat>() ?? new PhoneBookCat().Query().FirstOrDefault<PhoneBookCat>();
            int catId = cat == null ? 0 : cat.id;

            PhoneBookItemModel.Insert(new
            {
                user_id = Auth.userId,
                cat_id = catId,
                name = "رضا محمدی",
                national_code = "0079458213",
                phone = "09121234567",
                phone_house = "02188223344",
                phone_workplace = "02188556677",
                mail = "reza.mohammadi@example.com",
                postcode = "1466913120",
                address_house = "تهران، سعادت‌آباد، خیابان بهزاد، پلاک ۱۲، واحد ۳",
                address_workplace = "تهران، میدان ونک، برج نگین، طبقه ۵",
                notification = false,
            });

            // The second contact leaves the workplace phone and workplace address unset.
            PhoneBookItemModel.Insert(new
            {
                user_id = Auth.userId,
                cat_id = catId,
                name = "مریم کریمی",
                national_code = "0064128877",
                phone = "09359876543",
                phone_house = "02177889900",
                mail = "maryam.karimi@example.com",
                postcode = "1789643215",
                address_house = "تهران، تهرانپارس، فلکه دوم، خیابان ۱۹۶ شرقی، پلاک ۴۵",
                notification = false,
            });
        }

        public override void Down()
        {
        }
    }
}
