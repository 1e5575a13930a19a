/*
 * Builds the tutorial map for the dashboard. It holds one entry, under "DashboardIndex", whose
 * single guide steps through the page and the main window around it.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Dashboard.Tutorial;

/// <summary>
/// Guide for the dashboard page and the main window around it (menu, user box, top bar).
/// </summary>
public static class DashboardTutorial
{
    /// <summary>
    /// Returns a new dictionary on each call, so callers may change it freely.
    /// </summary>
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        var map = new Dictionary<string, List<TutorialGuide>>();

        // Every step after the first carries a third argument naming the element it points at,
        // such as "MenuDashboard" or "list_reminder"; the opening step names none and introduces
        // the page as a whole.
        map.Add("DashboardIndex", TutorialBuilder.single("آشنایی با داشبورد", TutorialBuilder.list(
            TutorialBuilder.step("داشبورد", "صفحه‌ی اول برنامه: یادآوری‌های پیش رو و آخرین ارتباط‌های مشتریان را یک‌جا می‌بینید."),
            TutorialBuilder.step("منوی اصلی", "همه‌ی بخش‌های برنامه از این منو باز می‌شوند. هر بخش فقط برای کاربری باز می‌شود که نقشش دسترسی آن را دارد.", "MenuDashboard"),
            TutorialBuilder.step("کاربر و جمع کردن منو", "نام کاربری که وارد شده اینجاست؛ با دکمه‌ی ☰ منو جمع یا باز می‌شود.", "UserInfoDashboard"),
            TutorialBuilder.step("نوار بالا", "اخبار برنامه و روشن و خاموش کردن دریافت فایل‌های اشتراک در این نوار است.", "TopFrameDashboard"),
            TutorialBuilder.step("یادآوری ها", "یادآوری‌های فعال شما به ترتیب نزدیک‌ترین تاریخ؛ برای ساخت و ویرایش به صفحه‌ی «یادآوری ها» بروید.", "list_reminder"),
            TutorialBuilder.step("ارتباط با مشتریان", "آخرین ارتباط‌های ثبت‌شده با مشتریان اینجا فهرست می‌شود.", "eventItems"),
            TutorialBuilder.step("درباره ما و به‌روزرسانی", "از «درباره ما» پایین منو می‌توانید نسخه‌ی تازه را بررسی و برنامه را به‌روز کنید.", "MenuBottomDashboard")
        )));

        // The map holds only the one key, "DashboardIndex".
        return map;
    }
}
