/*
 * Seeds two sample commission incomes for the current user against existing teammates, once and
 * only while the income table is empty. It reads at most two teammates from TeammateModel and
 * inserts through the TeammateIncomeModel query builder.
 */
using System.Linq;
using FluentMigrator;
using SqlKata.Execution;
using DalraVan.Modules.Core.Database;
using Modules.TeammateIncome.Model;
using Modules.Teammate.Model;
using Modules.Login;
using DalraVan.Modules.Core;

namespace Modules.TeammateIncome.Migrations
{
    /// <summary>
    /// سد نمونه پورسانت همکار برای حالت آزمایشی.
    /// در نبود همکار، سد کاری نمی‌کند.
    /// </summary>
    [Migration(20260907100007)]
    public class SeedDemoTeammateIncomeTable : Migration
    {
        public override void Up()
        {
            var TeammateIncome = new TeammateIncomeModel();
            if (TeammateIncome.Query().Count<int>() > 0)
            {
                return;
            }

            // Limit(2) fetches only as many teammates as the two inserts need.
            var teammates = new TeammateModel().Query().Limit(2).Get<TeammateModel>().ToList();
            if (teammates.Count == 0)
            {
                return;
            }
            var TeammateA = teammates.First();
            // With a single teammate, both incomes go to that teammate.
            var TeammateB = teammates.Count > 1 ? teammates[1] : TeammateA;

            // Percent and amount are stored as given. The sale income is dated ten days ago and
            // the rental income three days ago.
            TeammateIncome.Insert(new
            {
                user_id = Auth.userId,
                teammate_id = TeammateA.id,
                income_type = "property_sale",
                percent = 30,
                amount = 75000000,
                income_date = Carbon.Now().AddDays(-10),
                description = "نمونه‌ی آموزشی: سهم پورسانت از فروش آپارتمان سعادت‌آباد (کد ۱۰۰۱).",
            });
            TeammateIncome.Insert(new
            {
                user_id = Auth.userId,
                teammate_id = TeammateB.id,
                income_type = "property_rental",
                percent = 20,
                amount = 12000000,
                income_date = Carbon.Now().AddDays(-3),
                description = "نمونه‌ی آموزشی: سهم پورسانت از قرارداد اجاره تهرانپارس (کد ۱۰۰۲).",
            });
        }

        /// <summary>
        /// Rollback leaves the seeded incomes in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
