/*
 * Builds the help content for the check list page under the key "CheckIndex". Unlike the bank
 * pages' single step list, it groups steps into three guides with the ids "base", "new" and
 * "reminder", each with a title, a subtitle and its own steps. Steps in "base" point at elements
 * on the list page. Steps about form fields carry openTarget "btn_new_check", naming the add
 * button that the first "new" step highlights. Steps that only explain something pass no element
 * name at all.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Check.Tutorial;

/// <summary>
/// The class holds only a static builder and keeps no state between calls.
/// </summary>
public static class CheckTutorial
{
    /// <summary>
    /// Each call builds and returns a new dictionary.
    /// </summary>
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        // With a single Add the map cannot hold a duplicate key; adding "CheckIndex" a second time
        // would throw ArgumentException.
        var map = new Dictionary<string, List<TutorialGuide>>();

        // The three guides come in this order. "base" explains the table, its days-to-due, status
        // and type columns, then search and edit or delete. "new" walks through the form fields
        // and the two save buttons. "reminder" covers the reminder checkbox and date. The first
        // "new" step targets btn_new_check itself and has no openTarget, while every later "new"
        // step sets openTarget to that button. The last reminder step is the only one that passes
        // extra positional arguments: null, null, null and true.
        map.Add("CheckIndex", TutorialBuilder.guides(
            TutorialBuilder.guide("base", "آشنایی با مدیریت چک‌ها", "خواندن جدول، وضعیت‌ها و جستجو",
                TutorialBuilder.list(
                    TutorialBuilder.step("این صفحه چه کاری می‌کند؟", "چک‌هایی که داده‌اید یا گرفته‌اید اینجا ثبت می‌شوند تا هیچ سررسیدی از دستتان نرود. برای هر چک می‌توانید یادآوری هم بگذارید تا چند روز قبل از تاریخ وصول به شما اطلاع داده شود."),
                    TutorialBuilder.step("جدول چک‌ها", "هر ردیف یک چک است: صادرکننده، دریافت‌کننده، بانک، نوع، مبلغ، شماره چک، وضعیت و تاریخ وصول همه در یک نگاه دیده می‌شوند.", "itemsGrid"),
                    TutorialBuilder.step("ستون «روز وصول»", "این ستون به زبان ساده می‌گوید چقدر تا وصول مانده: «امروز»، «+۵ باقی مانده» یا عددی با «گذشته» برای چک‌هایی که تاریخشان رد شده. اول از همه سراغ همین ردیف‌های گذشته و امروز بروید.", "itemsGrid"),
                    TutorialBuilder.step("ستون «وضعیت»", "سه حالت دارد: «پاس نشده» برای چکی که هنوز در جریان است، «پاس شده» برای چکی که وصول شده، و «برگشتی» برای چکی که پاس نشده و برگشت خورده. وضعیت خودکار عوض نمی‌شود؛ بعد از هر وصول یا برگشت، خودتان چک را باز کنید و وضعیتش را به‌روز کنید.", "itemsGrid"),
                    TutorialBuilder.step("ستون «نوع چک»", "«شخصی» یعنی چک از حساب خود دفتر و «مشتری» یعنی چکی که از مشتری گرفته‌اید. با همین تفکیک می‌فهمید کدام چک‌ها بدهی شماست و کدام‌ها طلبتان.", "itemsGrid"),
                    TutorialBuilder.step("جستجو", "جستجو روی نام صادرکننده‌ی چک انجام می‌شود، نه روی شماره چک یا دریافت‌کننده. پس نام صادرکننده را دقیق و یکدست بنویسید تا همه‌ی چک‌های یک نفر با هم پیدا شوند.", "input_search"),
                    TutorialBuilder.step("ویرایش و حذف", "دکمه‌ی مداد چک را برای ویرایش باز می‌کند و دکمه‌ی سطل زباله آن را با یک تأیید حذف می‌کند. برای چکی که وصول یا برگشت خورده، به‌جای حذف فقط وضعیتش را عوض کنید تا سابقه‌ی مالی دفتر کامل بماند.", "itemsGrid")
                )
            ),
            TutorialBuilder.guide("new", "ثبت چک جدید", "پر کردن فرم چک",
                TutorialBuilder.list(
                    TutorialBuilder.step("افزودن چک", "با این دکمه فرم اطلاعات چک باز می‌شود.", "btn_new_check"),
                    TutorialBuilder.step("صادر کننده و دریافت کننده", "صادرکننده یعنی کسی که چک را نوشته و دریافت‌کننده یعنی کسی که چک به او داده شده. دریافت‌کننده اجباری است و بدون آن پیام «دریافت کننده چک الزامی می باشد» می‌گیرید.", "input_reciver", openTarget: "btn_new_check"),
                    TutorialBuilder.step("نام بانک", "بانک از فهرست بانک‌های ثبت‌شده انتخاب می‌شود و اجباری است. اگر بانک موردنظر در فهرست نبود، با دکمه‌ی «افزودن» کنار همین کادر و بدون خروج از فرم آن را بسازید.", "input_bank", openTarget: "btn_new_check"),
                    TutorialBuilder.step("نوع چک", "«شخصی» یا «مشتری» را درست انتخاب کنید؛ همین گزینه در جدول نشان می‌دهد چک بدهی شماست یا طلبتان.", "input_type", openTarget: "btn_new_check"),
                    TutorialBuilder.step("مبلغ", "مبلغ چک را وارد کنید؛ عدد خودکار سه‌رقم‌سه‌رقم جدا می‌شود و واحد پول همانی است که در تنظیمات برنامه انتخاب کرده‌اید.", "input_amount", openTarget: "btn_new_check"),
                    TutorialBuilder.step("شماره چک و شماره حساب", "شماره‌ی روی برگه‌ی چک و شماره حساب مربوط به آن را ثبت کنید؛ هنگام پیگیری با بانک همین دو عدد به کارتان می‌آید.", "input_code", openTarget: "btn_new_check"),
                    TutorialBuilder.step("تاریخ وصول", "تاریخ روی چک را به شمسی انتخاب کنید. این فیلد اجباری است و بدون آن پیام «تاریخ وصول الزامی است» می‌گیرید. همین تاریخ ملاک ستون‌های «تاریخ وصول» و «روز وصول» در جدول است.", "input_end_date", openTarget: "btn_new_check"),
                    TutorialBuilder.step("وضعیت", "برای چک تازه معمولاً «پاس نشده» درست است. بعداً که چک وصول شد یا برگشت خورد، همین‌جا وضعیتش را عوض کنید.", "input_status", openTarget: "btn_new_check"),
                    TutorialBuilder.step("توضیحات", "هر چیزی که بعداً لازم می‌شود اینجا بنویسید: بابت کدام قرارداد یا کدام ملک است، یا با چه کسی تسویه شده.", "input_description", openTarget: "btn_new_check"),
                    TutorialBuilder.step("ذخیره", "«ذخیره چک + بازگشت» ثبت می‌کند و فرم را می‌بندد؛ «ذخیره چک + جدید» ثبت می‌کند و فرم خالی بعدی را باز می‌کند که برای وارد کردن چند چک پشت سر هم مناسب است.", "btn_save_check", openTarget: "btn_new_check")
                )
            ),
            TutorialBuilder.guide("reminder", "یادآوری سررسید چک", "تا سررسیدی از قلم نیفتد",
                TutorialBuilder.list(
                    TutorialBuilder.step("به من یادآوری شود", "با زدن این تیک در فرم چک، یک تاریخ برای یادآوری از شما خواسته می‌شود. اگر تیک بزنید و تاریخ نگذارید، پیام «تاریخ یادآوری خورد را مشخص کنید» می‌گیرید.", "input_reminder_bool", openTarget: "btn_new_check"),
                    TutorialBuilder.step("چند روز قبل، نه همان روز", "تاریخ یادآوری را چند روز قبل از تاریخ وصول بگذارید، نه دقیقاً روز وصول؛ اینطور فرصت دارید حساب را تأمین کنید یا با طرف مقابل تماس بگیرید.", "input_reminder", openTarget: "btn_new_check"),
                    TutorialBuilder.step("یادآوری کجا دیده می‌شود؟", "برنامه سر موعد، گوشه‌ی صفحه یک پیام یادآوری با عنوان «یادآوری چک» نشان می‌دهد که صادرکننده، دریافت‌کننده، مبلغ و تاریخ وصول در آن نوشته شده. همین یادآوری در صفحه‌ی «یادآوری ها» و در دسته‌ی «چک ها» هم فهرست می‌شود."),
                    TutorialBuilder.step("برداشتن یادآوری", "اگر تیک را بردارید و چک را ذخیره کنید، یادآوری آن چک حذف می‌شود. برای عوض کردن زمان یادآوری هم کافی است چک را باز کنید و تاریخ تازه بگذارید.", "input_reminder_bool", openTarget: "btn_new_check"),
                    TutorialBuilder.step("روال پیشنهادی", "همان لحظه‌ای که چکی رد و بدل می‌شود آن را با یادآوری ثبت کنید؛ بعد از وصول یا برگشت، وضعیتش را به‌روز کنید. با این دو عادت، ستون «روز وصول» همیشه تصویر درستی از چک‌های در جریان دفتر به شما می‌دهد.", "itemsGrid", null, null, null, true)
                )
            )
        ));

        // The step texts quote the form's validation messages and describe how the check page
        // behaves, for example that search matches only the issuer name and that status never
        // changes on its own. These strings are not tied to that code, so any change there needs a
        // matching change here.
        return map;
    }
}
