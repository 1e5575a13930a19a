/*
 * Database migration that seeds four starter roles. For each role it writes one user_roles row and
 * one user_permissions row per permission key. It does nothing when user_roles already has rows,
 * so existing databases keep their own roles.
 */
using DalraVan.Modules.Permission.Model;
using FluentMigrator;
using SqlKata.Execution;

namespace DalraVan.Modules.Permission.Migrations;

/// <summary>
/// FluentMigrator records this version number once applied, so the seed runs at most once per
/// database.
/// </summary>
[Migration(20260910100001)]
public class SeedUserRoleTable : Migration
{
    /// <summary>
    /// Only the last role receives keys such as Password, User, Setting, BackUp and the Delete
    /// actions for estates. The other roles omit them, so has() denies those sections to users in
    /// those roles.
    /// </summary>
    public override void Up()
    {
        // اگر از قبل نقشی ثبت شده باشد، دست نمی‌زنیم
        if (new UserRoleModel().Query().Count<int>() > 0) return;

        // ========== منشی: ورودی اطلاعات و پاسخ به مشتری ==========
        role("منشی",
            "PhoneBook", "NoteBook", "Reminder",
            "CommissionCalculator",
            "Estate", "Estate.Create", "Estate.Edit", "Estate.CustomerList",
            "CustomerCommunication", "CustomerCommunication.Create", "CustomerCommunication.Edit");

        // ========== مشاور املاک: کار کامل روی ملک و مشتری ==========
        role("مشاور املاک",
            "PhoneBook", "NoteBook", "Reminder", "DivarSearch", "EstateSubscription",
            "EmailTemplate", "CommissionCalculator",
            "Estate", "Estate.Create", "Estate.Edit",
            "Estate.SendSms", "Estate.SendTelegram", "Estate.CustomerList",
            "CustomerCommunication", "CustomerCommunication.Create", "CustomerCommunication.Edit",
            "CustomerCommunication.Delete",
            "EstateRent", "EstateRent.Create", "EstateRent.Edit", "EstateRent.CustomerList",
            "EstateSale", "EstateSale.Create", "EstateSale.Edit", "EstateSale.CustomerList");

        // ========== حسابدار: مالی ==========
        role("حسابدار",
            "Accounting", "Check", "Bank", "BankAccount",
            "Partner", "Teammate", "PaymanKari", "Report", "CommissionCalculator",
            "PhoneBook");

        // ========== مدیر دفتر: همه‌چیز ==========
        role("مدیر دفتر",
            "Estate", "Estate.Create", "Estate.Edit", "Estate.Delete",
            "Estate.SendSms", "Estate.SendTelegram", "Estate.Enums", "Estate.Cat",
            "Estate.SocialNetwork", "Estate.CustomerList", "Estate.GridFields",
            "EstateRent", "EstateRent.Create", "EstateRent.Edit", "EstateRent.Delete", "EstateRent.CustomerList",
            "EstateSale", "EstateSale.Create", "EstateSale.Edit", "EstateSale.Delete", "EstateSale.CustomerList",
            "CustomerCommunication", "CustomerCommunication.Create", "CustomerCommunication.Edit",
            "CustomerCommunication.Delete",
            "DivarSearch", "EstateSubscription", "EmailTemplate",
            "NoteBook", "PhoneBook", "Reminder", "Password",
            "Bank", "BankAccount", "Check", "Accounting",
            "Partner", "Teammate", "PaymanKari", "Report", "SmsReport",
            "CommissionCalculator", "ExcelTransfer", "ExcelTransfer.Export",
            "ExcelTransfer.Import", "User", "Setting", "BackUp");
    }

    /// <summary>
    /// Down is empty, so rolling this migration back leaves the seeded rows in place.
    /// </summary>
    public override void Down()
    {
    }

    /// <summary>
    /// Inserts the role first to get its generated id, then adds one permission row per key exactly
    /// as given. A repeated key would create repeated rows. An empty list would create a role with
    /// no permissions, whose users pass hasRole but are refused by every has check.
    /// </summary>
    protected void role(string name, params string[] permissions)
    {
        var roleId = new UserRoleModel().InsertGet<UserRoleModel>(new
        {
            name = name
        }).id;

        foreach (var permission in permissions)
        {
            new UserPermissionModel().Insert(new
            {
                role_id = roleId,
                permission = permission
            });
        }
    }
}
