/*
 * FluentMigrator migrations that build the phone book tables, seed them with starting categories,
 * and then add the floor and people tables plus a link column on peyman_kari_items. They run in
 * ascending order of their version numbers. Each Up first checks whether its table, column or data
 * already exists, so running it again skips work that is already done.
 */
using FluentMigrator;
using Modules.Login;
using Modules.PhoneBook.Model;
using Modules.PeymanKari.Migrations;
using SqlKata.Execution;

namespace Modules.Book.Migrations
{
	/// <summary>
	/// This version is lower than the seed migration's, so the tables exist before the seeding
	/// runs.
	/// </summary>
	[Migration(20250101010130)]
	public class AddPhoneBookTable : Migration
	{
		public override void Up()
		{
			// Only phonebook_cats is checked: if it exists, phonebook_items is not created either.
			if (Schema.Table("phonebook_cats").Exists())
			{
				return;
			}
			Create.Table("phonebook_cats")
				.WithColumn("id").AsInt32().PrimaryKey().Identity()
				.WithColumn("parent_id").AsInt64().Indexed().Nullable()
				.WithColumn("user_id").AsInt64().Indexed()
				.WithColumn("title").AsString(255);

			// Each contact row refers to a category through cat_id and to an owner through
			// user_id, and every field after name is optional.
			Create.Table("phonebook_items")
				.WithColumn("id").AsInt32().PrimaryKey().Identity()
				.WithColumn("cat_id").AsInt64().Indexed()
				.WithColumn("user_id").AsInt64().Indexed()
				.WithColumn("name").AsString(255)
				.WithColumn("national_code").AsString().Nullable()
				.WithColumn("date_birth").AsDate().Nullable()
				.WithColumn("phone_house").AsString().Nullable()
				.WithColumn("phone_house_2").AsString().Nullable()
				.WithColumn("phone_workplace").AsString().Nullable()
				.WithColumn("phone_workplace_2").AsString().Nullable()
				.WithColumn("phone").AsString().Nullable()
				.WithColumn("phone_2").AsString().Nullable()
				.WithColumn("phone_other").AsString().Nullable()
				.WithColumn("fax").AsString().Nullable()
				.WithColumn("website").AsString().Nullable()
				.WithColumn("mail").AsString().Nullable()
				.WithColumn("postcode").AsString().Nullable()
				.WithColumn("address_house").AsString().Nullable()
				.WithColumn("address_workplace").AsString().Nullable()
				.WithColumn("image").AsString().Nullable()
				.WithColumn("notification").AsBoolean().Nullable();



		}

		public override void Down()
		{
			Delete.Table("phonebook_cats");
			Delete.Table("phonebook_items");

		}
	}

	[Migration(20250101010131)]
	public class SeedPhoneBookTable : Migration
	{
		public override void Up()
		{
			// Seeding runs only when the category table is empty, so any existing row, whoever
			// owns it, skips all three inserts.
			if (new PhoneBookCat().Query().Count<int>() > 0)
			{
				return;
			}
			var model = new PhoneBookCat();
			// All seeded categories belong to whatever Auth.userId holds when the migration runs.
			model.Insert(new { user_id = Auth.userId, title = "همکاران" });
			model.Insert(new { user_id = Auth.userId, title = "مشتریان" });
			model.Insert(new { user_id = Auth.userId, title = "خانواده" });

		}

		public override void Down()
		{
		}
	}
}
namespace Modules.PeymanKari.Migrations
{
	[Migration(20250908120529)]
	public class AddPeymanKariFloorPepoleTable : Migration
	{
		public override void Up()
		{
			// The floor and people tables are created together under one check on
			// peyman_kari_floor.
			if (!Schema.Table("peyman_kari_floor").Exists())
			{
				Create.Table("peyman_kari_floor")
					.WithColumn("id").AsInt32().PrimaryKey().Identity()
					.WithColumn("name").AsString()
					.WithColumn("peyman_kari_id").AsInt32();

				Create.Table("peyman_kari_pepole")
					.WithColumn("id").AsInt32().PrimaryKey().Identity()
					.WithColumn("peyman_kari_id").AsInt32()
					.WithColumn("name").AsString()
					.WithColumn("national_code").AsString().Nullable()
					.WithColumn("mobile").AsString().Nullable()
					.WithColumn("mobile_2").AsString().Nullable()
					.WithColumn("date_start").AsDate().Nullable()
					.WithColumn("dic").AsString().Nullable()
					.WithColumn("peyman_kari_floor_id").AsInt32();

			}
			// This check is separate, so the link column is still added when both tables already
			// existed.
			if (!Schema.Table("peyman_kari_items").Column("peyman_kari_pepole_id").Exists())
			{
				Alter.Table("peyman_kari_items").AddColumn("peyman_kari_pepole_id").AsInt32();
			}


		}

		public override void Down()
		{
		}
	}

}
