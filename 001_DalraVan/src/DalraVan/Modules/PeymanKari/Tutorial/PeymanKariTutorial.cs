/*
 * Builds the in-app tutorial content for the contracting screens as a dictionary from a view's
 * class name to its guides. Each guide is an ordered list of steps with Persian title and body
 * text. The project list view gets five guides and the project ledger view three. The item form
 * gets one guide built with TutorialBuilder.single, which takes a title but no key. Steps point at
 * screen elements through string names such as btn_new_project or itemsGrid. Some steps also pass
 * openTarget, closeTop, or prepareTarget with prepareValue, alongside text that needs a form open
 * or a dropdown on a given value.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.PeymanKari.Tutorial
{
    /// <summary>
    /// Static and stateless. All content is built as local data inside items(), so there are no
    /// fields to keep in sync and no setup call is needed before using it.
    /// </summary>
    public static class PeymanKariTutorial
    {
        /// <summary>
        /// Each call returns a new dictionary with three entries. The keys come from nameof on view
        /// types, which yields only the simple class name (for example "PaymanKariIndex", not a
        /// namespace-qualified name). Renaming a view class through the compiler therefore updates
        /// its key here as well. The target strings inside the steps are plain literals and get no
        /// such check.
        /// </summary>
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            // Entries go in through Add rather than the indexer, so a second entry under an
            // existing key throws ArgumentException instead of overwriting. Lookups under the
            // default comparer are exact and case-sensitive.
            var items = new Dictionary<string, List<TutorialGuide>>();
            // Project list screen, with five guides keyed base, create, detail, status and print.
            // The create guide walks the new-project form in seven steps. Steps 2 to 6 target its
            // inputs and carry openTarget btn_new_project. Step 1 targets that button without it,
            // and step 7 returns to itemsGrid with closeTop set. In the status guide, the three
            // input_status steps pass prepareValue "2", "1" and "0", paired in that order with the
            // texts for debtors, creditors and settled projects. Some steps, such as the
            // suggested-order and preview ones, have no target at all.
            items.Add(
                nameof(Views.PaymanKariIndex),
                TutorialBuilder.guides(
                    TutorialBuilder.guide(
                        "base",
                        "آشنایی با پیمانکاری",
                        "این بخش برای چه کاری است و چطور چیده شده",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "پیمانکاری یعنی چه؟",
                                "این بخش برای پروژه‌های ساختمانی است: برای هر پروژه (مثلاً «ساختمان نیایش») یک پرونده می‌سازید و بعد همه‌ی پرداخت‌ها و دریافت‌های آن پروژه با هر فرد (بنّا، تأسیسات، مالک، خریدار واحد) را داخل همان پرونده ثبت می‌کنید تا هر لحظه بدانید با هرکس چقدر حساب دارید."
                            ),
                            TutorialBuilder.step(
                                "افزودن پروژه جدید",
                                "هر کار از ساختن یک پروژه شروع می‌شود؛ بدون پروژه جایی برای ثبت دریافت و پرداخت ندارید.",
                                target: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "دسته بندی",
                                "دسته‌ها (مثلاً «مصالح»، «دستمزد»، «تأسیسات») یک بار ساخته می‌شوند و بعد در همه‌ی پروژه‌ها استفاده می‌شوند؛ گزارش‌هایتان بر اساس همین دسته‌ها معنی پیدا می‌کند.",
                                target: "btn_project_cats"
                            ),
                            TutorialBuilder.step(
                                "فهرست پروژه‌ها",
                                "هر سطر یک پروژه است با نام، توضیح، تلفن و موبایل. ستون «وضعیت کلی» مانده‌ی حساب کل پروژه را نشان می‌دهد.",
                                target: "itemsGrid"
                            ),
                            TutorialBuilder.step(
                                "سه آیکن هر سطر",
                                "آیکن چشم مهم‌ترین‌شان است: ریز حساب همان پروژه را باز می‌کند. آیکن مداد برای ویرایش مشخصات پروژه و سطل زباله برای حذف آن است.",
                                target: "itemsGrid"
                            ),
                            TutorialBuilder.step(
                                "جستجو",
                                "برای پیدا کردن سریع یک پروژه، نامش را در این کادر بنویسید؛ فهرست هم‌زمان با تایپ فیلتر می‌شود.",
                                target: "input_search"
                            ),
                            TutorialBuilder.step(
                                "جمع‌های پایین صفحه",
                                "پایین صفحه سه عدد دارید: جمع بدهکار، جمع بستانکار و مانده‌ی حساب‌ها. این‌ها خلاصه‌ی وضعیت همه‌ی پروژه‌هاست، نه یک پروژه.",
                                target: "label_status_final"
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "create",
                        "ساخت پروژه (گام به گام)",
                        "از دکمه‌ی افزودن پروژه تا ذخیره",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "۱- شروع",
                                "برای هر ساختمان یا کارگاه، یک پروژه‌ی جدا بسازید. «بعدی» را بزنید تا آموزش فرم را باز کند.",
                                target: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۲- نام پروژه",
                                "نام پروژه اجباری است و همان چیزی است که در فهرست می‌بینید؛ نامی بگذارید که خودتان زود بشناسید، مثل «برج آفتاب - فاز ۲».",
                                target: "input_project_name",
                                openTarget: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۳- توضیحات",
                                "یک توضیح کوتاه درباره‌ی پروژه بنویسید؛ مثلاً «۸ واحدی، شروع از فروردین».",
                                target: "input_project_dic",
                                openTarget: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۴- تلفن و موبایل",
                                "شماره‌ی تماس مسئول یا مالک پروژه را ثبت کنید تا در فهرست جلوی چشمتان باشد و برای تماس دنبال دفترچه نگردید.",
                                target: "input_project_mobile",
                                openTarget: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۵- آدرس",
                                "آدرس کارگاه یا ساختمان را اینجا بنویسید.",
                                target: "input_project_address",
                                openTarget: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۶- ذخیره",
                                "«ذخیره + بازگشت» پروژه را ثبت می‌کند. اگر چند پروژه پشت‌سرهم دارید، «ذخیره + جدید» فرم را خالی و آماده‌ی پروژه‌ی بعدی نگه می‌دارد.",
                                target: "btn_save_project",
                                openTarget: "btn_new_project"
                            ),
                            TutorialBuilder.step(
                                "۷- قدم بعد",
                                "حالا در فهرست، روی آیکن چشمِ همان پروژه بزنید تا ریز حساب باز شود و دریافت و پرداخت‌ها را ثبت کنید. آموزش «ریز حساب پروژه» توضیح می‌دهد آنجا چه خبر است.",
                                target: "itemsGrid",
                                closeTop: true
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "detail",
                        "ریز حساب پروژه",
                        "پنجره‌ای که با آیکن چشم باز می‌شود",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "آیکن چشم",
                                "قلب پیمانکاری همین است: با آیکن چشمِ هر سطر، ریز حساب همان پروژه باز می‌شود و همه‌ی دریافت‌ها و پرداخت‌ها آنجا ثبت می‌شوند.",
                                target: "itemsGrid"
                            ),
                            TutorialBuilder.step(
                                "آموزش همان پنجره",
                                "آن پنجره آموزش جداگانه‌ی خودش را دارد: بعد از باز شدنش، روی دکمه‌ی «آموزش» بالای همان پنجره (کنار عنوان) کلیک کنید تا گام‌به‌گام توضیح داده شود.",
                                target: "itemsGrid"
                            ),
                            TutorialBuilder.step(
                                "ترتیب پیشنهادی",
                                "برای هر پروژه‌ی تازه این ترتیب را رعایت کنید: اول «افراد» را تعریف کنید، بعد در صورت نیاز «واحدها»، و بعد شروع کنید به ثبت دریافت و پرداخت."
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "status",
                        "بدهکار، بستانکار و تسویه",
                        "فهمیدن اینکه با هر پروژه چقدر حساب دارید",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "معنی دو کلمه",
                                "«بدهکار» یعنی طرف مقابل به شما بدهکار است و «بستانکار» یعنی شما به او بدهکارید. «تسویه شده» یعنی حساب صاف است."
                            ),
                            TutorialBuilder.step(
                                "فقط بدهکارها",
                                "با گذاشتن این کشو روی «بدهکار»، فقط پروژه‌هایی می‌مانند که طلب دارید؛ برای پیگیری وصول از همین فهرست شروع کنید.",
                                target: "input_status",
                                prepareTarget: "input_status",
                                prepareValue: "2"
                            ),
                            TutorialBuilder.step(
                                "فقط بستانکارها",
                                "و با «بستانکار»، پروژه‌هایی که خودتان باید پرداخت کنید. قبل از پایان ماه یک بار همین فهرست را ببینید.",
                                target: "input_status",
                                prepareTarget: "input_status",
                                prepareValue: "1"
                            ),
                            TutorialBuilder.step(
                                "تسویه‌شده‌ها",
                                "«تسویه شده» پروژه‌هایی را نشان می‌دهد که حسابشان صاف است؛ برای برگشتن به همه، «تمام حساب ها» را انتخاب کنید.",
                                target: "input_status",
                                prepareTarget: "input_status",
                                prepareValue: "0"
                            ),
                            TutorialBuilder.step(
                                "جمع بدهکار",
                                "جمع کل طلب شما از همه‌ی پروژه‌های فیلترشده.",
                                target: "label_debtor"
                            ),
                            TutorialBuilder.step(
                                "جمع بستانکار",
                                "جمع کل بدهی شما به دیگران.",
                                target: "label_creditor"
                            ),
                            TutorialBuilder.step(
                                "مانده حساب ها",
                                "اختلاف این دو؛ اگر منفی بود یعنی روی هم بدهکارید. این عدد سریع‌ترین نمای وضعیت مالی پیمانکاری شماست.",
                                target: "label_status_final"
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "print",
                        "پرینت گزارش پیمانکاری",
                        "خروجی کاغذی از فهرست پروژه‌ها",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "اول فیلتر، بعد پرینت",
                                "گزارش دقیقاً همان چیزی را چاپ می‌کند که در جدول می‌بینید؛ پس اول با کشوی وضعیت و جستجو فهرست را همان‌طور که می‌خواهید دربیاورید.",
                                target: "input_status"
                            ),
                            TutorialBuilder.step(
                                "پرینت گزارش",
                                "این دکمه فهرست پروژه‌ها را با وضعیت حساب هرکدام چاپ می‌کند؛ برای جلسه با شریک یا مالک همین را بگیرید.",
                                target: "btn_print_list"
                            ),
                            TutorialBuilder.step(
                                "پیش‌نمایش",
                                "اول پیش‌نمایش باز می‌شود؛ آن را بخوانید و بعد دکمه‌ی «پرینت» بالای همان پنجره را بزنید تا به چاپگر برود (یا خروجی PDF بگیرید)."
                            ),
                            TutorialBuilder.step(
                                "گزارش یک پروژه",
                                "این گزارش کلی است. اگر ریز حساب یک پروژه‌ی خاص را می‌خواهید، پروژه را با آیکن چشم باز کنید و از دکمه‌ی «پرینت گزارش» همان پنجره استفاده کنید.",
                                target: "itemsGrid"
                            )
                        )
                    )
                )
            );
            // Project ledger screen, which the list guides say is opened through a row's eye icon.
            // It has three guides keyed base, filter and total. Some target names, such as
            // input_action, input_pepole and input_cat, also appear in the item form entry below.
            // Renaming such a control therefore means editing string literals in both entries. The
            // filter guide's action step sets prepareValue "1" on input_action, and its search
            // step points at itemsGrid rather than a search box.
            items.Add(
                nameof(Views.PaymanKariItemIndex),
                TutorialBuilder.guides(
                    TutorialBuilder.guide(
                        "base",
                        "ریز حساب پروژه",
                        "چیدمان این پنجره و کاری که با آن می‌کنید",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "این پنجره چیست؟",
                                "اینجا همه‌ی پول‌هایی که در این پروژه جابه‌جا شده ثبت و نگهداری می‌شود: به هر فرد چقدر پرداخت کرده‌اید و از هر کس چقدر گرفته‌اید."
                            ),
                            TutorialBuilder.step(
                                "اول افراد را بسازید",
                                "هر ثبت باید به یک فرد وصل باشد، پس اول با این دکمه افراد پروژه (بنّا، برقکار، مالک، خریدار واحد) را تعریف کنید.",
                                target: "btn_people"
                            ),
                            TutorialBuilder.step(
                                "واحدها",
                                "اگر ساختمان چند واحد دارد، واحدها را اینجا تعریف کنید تا بتوانید حساب هر واحد را جدا دنبال کنید.",
                                target: "btn_floors"
                            ),
                            TutorialBuilder.step(
                                "دریافت / پرداخت جدید",
                                "دکمه‌ی اصلی این پنجره؛ هر پرداخت یا دریافت با همین ثبت می‌شود. فرم آن آموزش جداگانه‌ی خودش را دارد (دکمه‌ی «آموزش» بالای همان فرم).",
                                target: "btn_new_payment"
                            ),
                            TutorialBuilder.step(
                                "جدول ریز حساب",
                                "هر سطر یک ثبت است: فرد، شرح، تاریخ، نوع پرداخت، حالت (پرداخت/دریافت)، دسته‌بندی و دو ستون بدهکار و بستانکار.",
                                target: "itemsGrid"
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "filter",
                        "فیلتر و پیدا کردن",
                        "دیدن حساب یک فرد یا یک دسته",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "فیلتر فرد",
                                "برای دیدن حساب یک نفر (مثلاً فقط بنّا)، نامش را از این کشو انتخاب کنید؛ جمع‌های پایین پنجره هم بر همان اساس دوباره حساب می‌شوند.",
                                target: "input_pepole"
                            ),
                            TutorialBuilder.step(
                                "فیلتر حالت",
                                "با «پرداخت» فقط پول‌های خارج‌شده و با «دریافت» فقط پول‌های وارد‌شده را می‌بینید؛ «هر دو حالت» یعنی همه.",
                                target: "input_action",
                                prepareTarget: "input_action",
                                prepareValue: "1"
                            ),
                            TutorialBuilder.step(
                                "فیلتر دسته‌بندی",
                                "برای دیدن هزینه‌های یک دسته (مثلاً فقط «مصالح») از این کشو استفاده کنید.",
                                target: "input_cat"
                            ),
                            TutorialBuilder.step(
                                "جستجو",
                                "اگر دنبال یک ثبت مشخص می‌گردید، بخشی از شرح آن را در کادر جستجوی بالای همین پنجره بنویسید.",
                                target: "itemsGrid"
                            )
                        )
                    ),
                    TutorialBuilder.guide(
                        "total",
                        "جمع‌ها و پرینت",
                        "وضعیت حساب پروژه و گرفتن خروجی",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "جمع پرداخت‌ها",
                                "جمع پولی که در این پروژه (با فیلترهای فعلی) پرداخت کرده‌اید.",
                                target: "label_action_status_pay"
                            ),
                            TutorialBuilder.step(
                                "جمع دریافت‌ها",
                                "جمع پولی که در همین پروژه دریافت کرده‌اید.",
                                target: "label_action_status_get"
                            ),
                            TutorialBuilder.step(
                                "وضعیت کلی",
                                "اختلاف این دو، یعنی مانده‌ی حساب پروژه. همین عدد در ستون «وضعیت کلی» فهرست پروژه‌ها هم دیده می‌شود.",
                                target: "label_action_status_final"
                            ),
                            TutorialBuilder.step(
                                "پرینت گزارش",
                                "ریز حساب این پروژه را با همان فیلترهای انتخابی چاپ می‌کند. اول فیلترها را تنظیم کنید، بعد این دکمه را بزنید؛ پیش‌نمایش باز می‌شود و از دکمه‌ی «پرینت» بالای آن به چاپگر یا PDF می‌فرستید.",
                                target: "btn_print_project"
                            )
                        )
                    )
                )
            );
            // Item form entry. Unlike the other two entries, it uses TutorialBuilder.single with
            // only a title and one step list rather than keyed guides. Its thirteen steps run in
            // this order: an untargeted intro, action (with prepareValue "1" on input_action),
            // category and its add button, description, amount, payment type, date, person and its
            // add button, bank account, attached file, and save. The ledger guide's new-payment
            // step tells users to open this tutorial from the form's own button.
            items.Add(
                nameof(Views.PaymanKariItemForm),
                TutorialBuilder.single(
                    "ثبت دریافت و پرداخت",
                    TutorialBuilder.list(
                        TutorialBuilder.step(
                            "این فرم",
                            "هر پولی که در این پروژه جابه‌جا شده با این فرم ثبت می‌شود. فیلدهای ستاره‌دار اجباری‌اند."
                        ),
                        TutorialBuilder.step(
                            "حالت: پرداخت یا دریافت",
                            "مهم‌ترین فیلد همین است. «پرداخت» یعنی پول از شما رفته و «دریافت» یعنی پول به شما رسیده. با تغییر آن، عنوان فیلد حساب هم بین «برداشت از حساب» و «واریز به حساب» عوض می‌شود.",
                            target: "input_action",
                            prepareTarget: "input_action",
                            prepareValue: "1"
                        ),
                        TutorialBuilder.step(
                            "دسته بندی",
                            "دسته‌ی این ثبت (مصالح، دستمزد، تأسیسات و...). اجباری است و گزارش‌های شما بر اساس همین ساخته می‌شوند.",
                            target: "input_cat"
                        ),
                        TutorialBuilder.step(
                            "ساخت دسته‌ی تازه",
                            "اگر دسته‌ی مناسب در فهرست نبود، لازم نیست فرم را ببندید؛ با این دکمه همان‌جا بسازید.",
                            target: "btn_new_cat_item"
                        ),
                        TutorialBuilder.step(
                            "شرح",
                            "این پول بابت چه بوده؛ مثلاً «خرید سیمان ۵۰ کیسه». اجباری است و در جدول و گزارش دیده می‌شود.",
                            target: "input_item_name"
                        ),
                        TutorialBuilder.step(
                            "مبلغ",
                            "همان عددی که در ستون بدهکار یا بستانکار می‌نشیند. اجباری است.",
                            target: "input_item_amount"
                        ),
                        TutorialBuilder.step(
                            "نوع پرداخت",
                            "نقد، چک یا کارت‌خوان. برای پیگیری بعدی چک‌ها این فیلد را درست پر کنید.",
                            target: "input_type"
                        ),
                        TutorialBuilder.step(
                            "تاریخ",
                            "روزی که پول جابه‌جا شده، نه روز ثبت؛ ترتیب ریز حساب بر همین اساس است.",
                            target: "input_date"
                        ),
                        TutorialBuilder.step(
                            "توسط فرد",
                            "این پول با چه کسی جابه‌جا شده. حساب هر فرد از همین فیلد ساخته می‌شود، پس اگر اشتباه انتخاب شود مانده‌ی افراد غلط درمی‌آید.",
                            target: "input_pepole"
                        ),
                        TutorialBuilder.step(
                            "افزودن فرد",
                            "اگر طرف حساب هنوز در فهرست نیست، با این دکمه همین‌جا ثبتش کنید.",
                            target: "btn_new_pepole"
                        ),
                        TutorialBuilder.step(
                            "حساب",
                            "حساب بانکی یا صندوقی که پول از آن خارج یا به آن وارد شده. اگر حسابی تعریف نکرده‌اید، با دکمه‌ی کنارش بسازید.",
                            target: "input_bank_account"
                        ),
                        TutorialBuilder.step(
                            "تصویر سند",
                            "عکس فیش، رسید یا فاکتور را به همین ثبت پیوست کنید؛ بعداً با «نمایش اطلاعات» بازش می‌کنید. برای اختلاف‌های بعدی خیلی به کارتان می‌آید.",
                            target: "btn_new_file"
                        ),
                        TutorialBuilder.step(
                            "ذخیره",
                            "با «ذخیره + بازگشت» ثبت انجام می‌شود و جمع‌های پایین پنجره فوری به‌روز می‌شوند؛ برای ثبت پشت‌سرهم از «ذخیره + جدید» استفاده کنید.",
                            target: "btn_save_item"
                        )
                    )
                )
            );
            // The caller receives the only reference to this freshly built dictionary. Changes it
            // makes stay with that copy and do not reach later calls.
            return items;
        }
    }
}
