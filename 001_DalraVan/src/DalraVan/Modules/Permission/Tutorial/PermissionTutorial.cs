/*
 * Supplies the walkthrough for the roles page as data. It holds one entry keyed "PermissionIndex"
 * with two guides. The "base" guide explains roles versus users, and the "new" guide walks through
 * creating a role and ticking sections and actions. Steps refer to controls such as itemsGrid,
 * btn_new_role, input_role_name, input_items and btn_role_save. The texts make promises about how
 * permissions behave, so changes to PermissionHelper or the role screen should be mirrored here.
 */
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Permission.Tutorial;

public static class PermissionTutorial
{
    /// <summary>
    /// Builds a new dictionary on each call, with the same page-key-to-guide-list shape as the
    /// password tutorial.
    /// </summary>
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        // Some claims in the text are backed by the code shown. A user without a role can reach
        // everything, because has() returns true when permission is null. A blocked section shows
        // the same message that canMessage displays. A changed role takes effect only after
        // signing in again, because permissions stay in PermissionHelper's static fields until
        // reset runs. The advice to limit Password, User, Setting and BackUp matches the seed
        // migration, which grants those keys only to its last role.
        return new() { ["PermissionIndex"] = DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guides(
                DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guide("base", "آشنایی با نقش‌ها و سطوح دسترسی", "نقش چیست و چه فرقی با کاربر دارد", DalraVan.Modules.Tutorial.Classes.TutorialBuilder.list(
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("نقش یعنی چه؟", "نقش یک بسته‌ی آماده از دسترسی‌هاست، مثل «منشی» یا «مشاور». یک بار مشخص می‌کنید این نقش به کدام بخش‌های برنامه دسترسی دارد، بعد در صفحه‌ی «کاربران» همین نقش را به هر تعداد همکار می‌دهید. اگر بعداً نظرتان عوض شد، فقط نقش را اصلاح می‌کنید و برای همه‌ی کاربرانِ آن نقش اعمال می‌شود."),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("فهرست نقش‌ها", "نقش‌هایی که ساخته‌اید اینجا فهرست می‌شوند. دکمه‌ی مداد دسترسی‌های نقش را باز می‌کند و دکمه‌ی سطل زباله نقش را با یک تأیید حذف می‌کند.", "itemsGrid"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("قبل از حذف نقش", "اگر نقشی را حذف کنید، کاربرانی که آن نقش را داشتند دیگر محدودیتی ندارند و عملاً دسترسی کامل پیدا می‌کنند. پس قبل از حذف، برای آن کاربران نقش دیگری تعیین کنید.", "itemsGrid"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("ترتیب درست کار", "اول اینجا نقش بسازید، بعد به صفحه‌ی «کاربران» بروید و برای هر همکار نقشش را انتخاب کنید. کاربری که نقش نداشته باشد، به همه‌جای برنامه دسترسی دارد."))),
            DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guide("new", "ساخت نقش و تعیین دسترسی‌ها", "انتخاب بخش‌ها و عملیات مجاز", DalraVan.Modules.Tutorial.Classes.TutorialBuilder.list(
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("افزودن نقش جدید", "با این دکمه پنجره‌ی «دسترسی ها» باز می‌شود.", "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("نام نقش", "نامی بگذارید که کارِ آن شخص را برساند، مثل «منشی» یا «مشاور فروش». این فیلد اجباری است و بدون آن پیام «نام الزامی می باشد» می‌گیرید.", "input_role_name", null, null, "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("کارت‌های بخش‌ها", "هر کارت یک بخش برنامه است: ملک‌ها، اجاره، فروش، درخواست‌های مشتریان، دفترچه تلفن، حسابداری، پشتیبان‌گیری، تنظیمات و بقیه. با تیک زدن عنوان کارت، آن بخش برای این نقش باز می‌شود و بدون تیک، کاربر با پیام «شما دسترسی به این بخش را ندارید» روبه‌رو می‌شود.", "input_items", null, null, "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("تیک‌های داخل هر کارت", "بعضی بخش‌ها زیر عنوانشان چند تیک ریزتر دارند: افزودن، ویرایش، حذف و کارهای خاص همان بخش مثل ارسال پیامک یا خروجی اکسل. با اینها می‌توانید مثلاً به منشی اجازه‌ی دیدن و افزودن ملک بدهید ولی اجازه‌ی حذف ندهید.", "input_items", null, null, "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("فهرست بلند است", "کارت‌ها زیاد هستند و پنجره اسکرول دارد؛ تا پایین بروید تا بخش‌هایی مثل تنظیمات، پشتیبان‌گیری، پسوردها و گزارش‌ها را هم ببینید. بخشی که فراموش کنید تیک بزنید، برای آن نقش بسته می‌ماند.", "input_items", null, null, "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("ذخیره", "با «ذخیره + بازگشت» نقش و همه‌ی تیک‌هایش ثبت می‌شود.", "btn_role_save", null, null, "btn_new_role"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("اعمال شدن تغییرات", "دسترسی‌ها هنگام ورود کاربر خوانده می‌شوند؛ اگر نقش همکاری را وسط کار عوض کردید، از او بخواهید یک بار از برنامه خارج و دوباره وارد شود تا تغییر را ببیند.", "itemsGrid", null, null, null, true),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("پیشنهاد عملی", "دسترسی‌های حساس را با احتیاط بدهید: «تنظیمات»، «پشتیبان گیری و بازیابی»، «کاربران» و «پسوردها» بهتر است فقط برای مدیر دفتر باز باشد. بازیابی پشتیبان اطلاعات فعلی را جایگزین می‌کند و اشتباه در آن جبران‌پذیر نیست."))) ) };
    }
}
