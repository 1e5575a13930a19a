/*
 * Supplies the in-app walkthrough for the password page as plain data. It holds one dictionary
 * entry keyed "PasswordPage" with two guides: an introduction ("base") and a walkthrough for
 * adding an entry ("new"). Each guide is an ordered list of steps built with TutorialBuilder.
 * Steps refer to controls by name, such as itemsGrid, input_search and btn_new, so renaming those
 * controls or changing the page's behaviour means updating these strings.
 */
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Password.Tutorial;

public static class PasswordTutorial
{
    /// <summary>
    /// Builds a new dictionary on every call, so nothing is shared between callers.
    /// </summary>
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        // Several step texts describe behaviour implemented in this module and must stay in line
        // with it. The list shows ***** as in coverdPassword. Search matches only the name, as the
        // WhereLike in refreshGrid does. An empty name gives the same message that insertItem
        // shows. Deletion asks for a single Yes/No confirmation. A new entry appears at the top
        // because the grid is ordered by id descending. The two save behaviours described, close
        // after saving and open a fresh form after saving, are those of btn_insert_Click and
        // btn_insert_new_Click.
        return new() { ["PasswordPage"] = DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guides(
                DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guide("base", "آشنایی با دفترچه رمزها", "نگهداری رمز سایت‌های ملکی و ابزارهای کاری", DalraVan.Modules.Tutorial.Classes.TutorialBuilder.list(
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("این صفحه به چه درد می‌خورد؟", "رمز عبور سایت‌های آگهی، پنل پیامک، ایمیل دفتر و هر ابزار کاری دیگر را به‌جای کاغذ و دفترچه اینجا ثبت کنید تا همیشه یک جای مشخص داشته باشد و با رفتن یک همکار، رمزها گم نشود."),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("فهرست رمزها", "هر ردیف یک رمز است: عنوان، رمز و دکمه‌های ویرایش و حذف. ستون رمز عمداً به‌صورت ***** نشان داده می‌شود تا کسی که از کنار شما رد می‌شود آن را نبیند؛ برای دیدن مقدار واقعی باید ردیف را ویرایش کنید.", "itemsGrid"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("جستجو", "وقتی تعداد رمزها زیاد شد، بخشی از عنوان را اینجا بنویسید تا فهرست همان لحظه فیلتر شود. جستجو فقط روی عنوان کار می‌کند، پس عنوان‌ها را گویا بنویسید.", "input_search"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("ویرایش رمز", "با دکمه‌ی مداد همان ردیف، فرم باز می‌شود و رمز واقعی را می‌بینید؛ هر وقت رمز سایتی را عوض کردید، همین‌جا به‌روزش کنید.", "itemsGrid"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("حذف رمز", "دکمه‌ی سطل زباله ردیف را پاک می‌کند و یک بار تأیید می‌گیرد. حذف برگشت‌پذیر نیست؛ اگر مطمئن نیستید، به‌جای حذف، عنوان را ویرایش کنید و بنویسید که دیگر استفاده نمی‌شود.", "itemsGrid"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("یک نکته‌ی مهم درباره‌ی امنیت", "پوشاندن رمز فقط برای نگاه‌های اتفاقی روی صفحه است و این فهرست جای نگهداری رمز بانکی یا رمز دوم کارت نیست. دسترسی به این صفحه را از «سطوح دسترسی» فقط به افراد مورد اعتماد بدهید و برای ویندوز خود رمز بگذارید."))),
            DalraVan.Modules.Tutorial.Classes.TutorialBuilder.guide("new", "ثبت یک رمز جدید", "پر کردن فرم رمز عبور", DalraVan.Modules.Tutorial.Classes.TutorialBuilder.list(
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("افزودن رمز", "با «افزودن رمز» فرم ثبت باز می‌شود.", "btn_new"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("نام", "عنوانی بنویسید که بعداً خودتان و همکارانتان با یک نگاه بفهمید مال کجاست؛ مثلاً «دیوار - شماره دفتر» یا «پنل پیامک فراز». این فیلد اجباری است و اگر خالی باشد پیام «فیلد نام را پر کنید» می‌گیرید. جستجوی صفحه هم روی همین نام انجام می‌شود.", "input_name", null, null, "btn_new"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("رمز عبور", "خودِ رمز را اینجا وارد کنید. اگر حساب، نام کاربری جدا هم دارد، آن را در توضیحات بنویسید.", "input_password", null, null, "btn_new"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("توضیحات", "هر چیزی که موقع استفاده لازم می‌شود اینجا بنویسید: نام کاربری، ایمیل بازیابی، شماره‌ی ثبت‌شده روی حساب، تاریخ آخرین تغییر رمز یا اینکه این حساب برای کدام همکار است.", "input_description", null, null, "btn_new"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("ذخیره", "«ذخیره + بازگشت» ثبت می‌کند و فرم را می‌بندد؛ «ذخیره + جدید» ثبت می‌کند و بلافاصله فرم خالی بعدی را باز می‌کند که برای وارد کردن چند رمز پشت سر هم مناسب است.", "btn_save_pass", null, null, "btn_new"),
                        DalraVan.Modules.Tutorial.Classes.TutorialBuilder.step("و بعد", "رمز ثبت‌شده در بالای فهرست می‌آید. اگر بعداً رمز سایتی را عوض کردید، حتماً همین‌جا هم به‌روز کنید؛ رمز قدیمی در فهرست بدتر از نبودن آن است.", "itemsGrid", null, null, null, true))) ) };
    }
}
