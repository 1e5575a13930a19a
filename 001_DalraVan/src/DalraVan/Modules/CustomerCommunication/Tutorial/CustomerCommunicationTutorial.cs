/*
 * Builds the Persian-language tutorial content for the customer-request screens as a static lookup
 * table. Its single method returns a dictionary keyed by screen name. Each entry comes from
 * TutorialBuilder calls that wrap step records into guides, or into one untitled single guide.
 * There is no shared state. Each call to items() builds the table again from literals, so no order
 * of calls is needed.
 */
using System;
using System.Collections.Generic;
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;

namespace DalraVan.Modules.CustomerCommunication.Tutorial
{
    /// <summary>
    /// A static holder with no fields; everything it knows lives as literals inside items(). The
    /// System import is there for the String type used in the dictionary's signature.
    /// </summary>
    public static class CustomerCommunicationTutorial
    {
        /// <summary>
        /// Returns four entries, for the keys "CustomerCommunicationIndex",
        /// "CustomerCommunicationForm", "CustomerCommunicationEstate" and
        /// "CustomerCommunicationFindEstate". Lookups must use these exact spellings, because the
        /// dictionary is created without a comparer and so compares keys with default
        /// case-sensitive string equality. The Index and Form entries pass through
        /// TutorialBuilder.guides, which receives an array of keyed guides. The Estate and
        /// FindEstate entries use TutorialBuilder.single, which receives only a title and a step
        /// list, with no guide key.
        /// </summary>
        public static Dictionary<String, List<TutorialGuide>> items()
        {
            return new Dictionary<String, List<TutorialGuide>>
            {
                {
                    "CustomerCommunicationIndex",
                    TutorialBuilder.guides(new TutorialGuide[]
                    {
                        TutorialBuilder.guide("base", "این صفحه چه کاری می‌کند؟", "از ثبت درخواست مشتری تا پیدا کردن فایل مناسبِ او", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("درخواست‌های مشتری", "هر مشتری که به دفتر مراجعه می‌کند یک «درخواست» دارد: چه نوع ملکی، در چه محله‌ای، با چه بودجه‌ای. وقتی این درخواست را اینجا ثبت کنید، برنامه می‌تواند خودش فایل‌های ملکی شما و آگهی‌های دیوار را با آن تطبیق بدهد و بگوید کدام فایل به درد این مشتری می‌خورد.", null, null, null, null, false),
                            TutorialBuilder.step("افزودن درخواست", "با این دکمه فرم ثبت درخواست باز می‌شود. هرچه فرم کامل‌تر پر شود، تطبیق دقیق‌تر است؛ در آموزش‌های همان فرم دقیقاً می‌گوییم کدام فیلدها در تطبیق اثر دارند.", "btn_new", null, null, null, false),
                            TutorialBuilder.step("فهرست درخواست‌ها", "هر کارت یک درخواست است. سمت راست کارت شماره‌ی درخواست و نوع آن (خرید/رهن و اجاره/پیش‌فروش) را می‌بینید و با کلیک روی همین دکمه فرم ویرایش باز می‌شود. بقیه‌ی کارت اطلاعات مشتری است: نام، شماره تماس، بودجه، تاریخ اتمام و... ؛ اینکه کدام اطلاعات نمایش داده شود را خودتان با دکمه‌ی «فیلدهای نمایشی لیست» انتخاب می‌کنید.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("منوی عملیات هر درخواست", "سمت چپ هر کارت روی دکمه‌ی سه‌نقطه بزنید تا منوی هر درخواست باز شود: ویرایش، حذف، «پیدا کردن ملک» و «جستجو در دیوار». کارهای اصلی این صفحه از همین منو انجام می‌شود.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("جستجو", "این کادر هم‌زمان با تایپ جستجو می‌کند و در نام، شماره تماس و توضیحات درخواست‌ها می‌گردد. برای پیدا کردن سریع مشتری‌ای که تماس گرفته، شماره‌اش را همین‌جا بزنید.", "input_search", null, null, null, false),
                            TutorialBuilder.step("تاریخ اتمام و اعتبار درخواست", "هر درخواست یک «تاریخ اتمام» دارد؛ بعد از آن مشتری معمولاً دیگر دنبال ملک نیست. اگر هنگام ثبت، گزینه‌ی یادآوری را فعال کرده باشید، در همان تاریخ یک یادآور برایتان ساخته می‌شود.", "item_grid", null, null, null, false)
                        })),
                        TutorialBuilder.guide("list", "شخصی‌سازی فهرست و انتخاب درخواست‌ها", "فیلدهای نمایشی، انتخاب چند درخواست و ارسال پیامک", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("فیلدهای نمایشی لیست", "با این دکمه پنجره‌ای باز می‌شود که همه‌ی اطلاعات قابل نمایش روی کارت‌ها را فهرست کرده است. هر فیلدی را تیک بزنید روی کارت‌ها دیده می‌شود و بقیه پنهان می‌شوند؛ با «انتخاب همه» هم یکجا همه را روشن یا خاموش کنید. بعد از «ذخیره + بازگشت» کارت‌ها فوراً به‌روز می‌شوند.", "btn_grid_fields", null, null, null, false),
                            TutorialBuilder.step("کدام فیلدها را روشن کنم؟", "به‌جز نام، تلفن و بودجه می‌توانید نوع ملک، متراژ، زیربنا، تعداد خواب، شهر، محدوده، توضیحات و... را هم روشن کنید. مبلغ اجاره فقط روی کارت درخواست‌های رهن و اجاره دیده می‌شود. اگر تعداد درخواست‌ها زیاد است، فیلدهای شهر، محدوده و نوع ملک را فقط وقتی لازم دارید روشن کنید تا فهرست سریع‌تر باز شود.", null, null, null, null, false),
                            TutorialBuilder.step("این تنظیم مخصوص همین دستگاه است", "انتخاب فیلدها روی همین کامپیوتر ذخیره می‌شود و با بستن برنامه از بین نمی‌رود؛ هر همکار در نسخه‌ی شبکه‌ای می‌تواند فهرست را به سلیقه‌ی خودش تنظیم کند. این تنظیم از تنظیم فیلدهای فایلینگ جداست.", null, null, null, null, false),
                            TutorialBuilder.step("انتخاب چند درخواست", "با تیک کنار هر کارت آن درخواست انتخاب می‌شود. با نگه داشتن Ctrl و کلیک می‌توانید چند کارت جدا از هم، و با Shift یک بازه‌ی پشت‌سرهم را انتخاب کنید.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("ارسال پیامک", "این دکمه برای درخواست‌های انتخاب‌شده پیامک می‌فرستد. اگر هیچ کارتی انتخاب نکرده باشید، پیامک برای همه‌ی درخواست‌های فهرست فعلی ارسال می‌شود؛ پس اگر فقط چند نفر مدنظرند، قبلش حتماً تیکشان را بزنید. با جستجو هم می‌توانید فهرست را محدود کنید و بعد ارسال کنید.", "btn_sms", null, null, null, false)
                        })),
                        TutorialBuilder.guide("match", "پیدا کردن فایل مناسب مشتری", "تطبیق درخواست با فایل‌های خودتان", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("«پیدا کردن ملک» کجاست؟", "روی دکمه‌ی سه‌نقطه‌ی همان کارت بزنید و «پیدا کردن ملک» را انتخاب کنید. برنامه فایل‌های ملکی خودتان را با این درخواست تطبیق می‌دهد و فهرستی مرتب‌شده بر اساس «درصد مطابقت» نشان می‌دهد.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("شرط ورود فایل به فهرست", "تطبیق فقط روی فایل‌هایی انجام می‌شود که: نوعشان با نوع درخواست یکی باشد (خرید با خرید، اجاره با اجاره)، بایگانی نشده باشند، در همان شهرِ درخواست باشند، و قیمتشان بین حداقل و حداکثر بودجه‌ی مشتری باشد. اگر برای درخواست «محدوده» هم انتخاب کرده باشید، فقط همان محدوده می‌آید.", null, null, null, null, false),
                            TutorialBuilder.step("چرا شهر و بودجه حیاتی‌اند؟", "شهر و بازه‌ی بودجه فیلترهای قطعی هستند: اگر شهر درخواست را خالی گذاشته باشید یا بودجه را اشتباه زده باشید، فهرست خالی درمی‌آید — نه به این دلیل که فایلی ندارید، بلکه چون هیچ فایلی از فیلتر رد نشده است. اولین جایی که باید بررسی کنید همین دو فیلد در فرم درخواست است.", null, null, null, null, false),
                            TutorialBuilder.step("درصد مطابقت چطور حساب می‌شود؟", "بعد از فیلتر، هر فایل با درخواست امتیاز می‌گیرد: نوع ملک، متراژ، زیربنا، تعداد خواب، طبقه، تعداد کل طبقات، تعداد واحد در طبقه، استان، شهر، محدوده، وضعیت بنا و امکانات. توجه کنید که فیلدِ پرنشده امتیاز نمی‌گیرد؛ یعنی هرچه فرم درخواست ناقص‌تر باشد، درصد مطابقت پایین‌تر نشان داده می‌شود.", null, null, null, null, false),
                            TutorialBuilder.step("جهت برعکس هم کار می‌کند", "لازم نیست همیشه از مشتری شروع کنید: وقتی یک فایل ملکی جدید ثبت می‌کنید، برنامه خودش می‌گوید چند مشتری منتظرِ چنین فایلی هستند و می‌توانید فهرستشان را ببینید.", null, null, null, null, false)
                        })),
                        TutorialBuilder.guide("divar", "درخواست‌ها و آگهی‌های دیوار", "کاوش خودکار دیوار برای هر مشتری", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("جستجوی دیوار برای یک مشتری", "از منوی سه‌نقطه‌ی هر کارت، گزینه‌ی «جستجو در دیوار» آگهی‌های دیوار را بر اساس همین درخواست کاوش می‌کند. اگر برای درخواست استان و شهر انتخاب نکرده باشید، پیام «لطفا برای درخواست شهر و استان انتخاب کنید» را می‌گیرید و کاوش شروع نمی‌شود.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("تعداد فایل‌های پیدا شده", "فیلد «فایل های دیوار» روی کارت نشان می‌دهد تا حالا چند آگهی برای این مشتری از دیوار جمع شده است. سقف این عدد را در خود فرم درخواست، با فیلد «حداکثر ملک های پیدا شده» تعیین می‌کنید.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("وضعیت درخواست", "فیلد «وضعیت» روی کارت همان فعال/غیرفعال بودن درخواست است. درخواست غیرفعال در کاوش دیوار شرکت نمی‌کند؛ برای مشتری‌ای که فعلاً منصرف شده، به‌جای حذف کردن، آن را غیرفعال کنید تا سابقه‌اش بماند.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("نمایش همه ملک های دیوار", "این دکمه فهرست کامل آگهی‌هایی را که تا حالا از دیوار جمع شده باز می‌کند، بدون اینکه به یک مشتری خاص محدود باشد.", "btn_crawl_all", null, null, null, false)
                        })),
                        TutorialBuilder.guide("share", "اشتراک‌گذاری درخواست با همکاران", "معرفی مشتری به بقیه‌ی مشاورین", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("اشتراک‌گذاری", "از منوی سه‌نقطه‌ی هر کارت، «اشتراک گذاری» را بزنید و کاربرانی را که باید این مشتری را ببینند انتخاب کنید. فقط درخواست‌هایی را می‌توانید به اشتراک بگذارید که خودتان ثبت کرده‌اید؛ در غیر این صورت پیام «این درخواست را شما ایجاد نکرده اید» را می‌بینید.", "item_grid", null, null, null, false),
                            TutorialBuilder.step("این گزینه برای همه نیست", "گزینه‌ی اشتراک‌گذاری فقط روی نسخه‌ی شبکه‌ای برنامه دیده می‌شود. اگر آن را در منو ندارید، یعنی لایسنس فعلی‌تان تک‌کاربره است.", null, null, null, null, false)
                        }))
                    })
                },
                {
                    "CustomerCommunicationForm",
                    TutorialBuilder.guides(new TutorialGuide[]
                    {
                        TutorialBuilder.guide("base", "پر کردن درست فرم درخواست", "کدام فیلدها واقعاً در تطبیق اثر دارند", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("این فرم فقط دفترچه تلفن نیست", "این فرم دو کار می‌کند: مشخصات تماس مشتری را نگه می‌دارد، و مهم‌تر از آن، «معیارهای جستجوی» او را می‌سازد. هر فیلدی که اینجا پر کنید بعداً در تطبیق با فایل‌های شما و در کاوش دیوار استفاده می‌شود؛ فیلد خالی یعنی معیار کمتر و درصد مطابقت پایین‌تر.", null, null, null, null, false),
                            TutorialBuilder.step("نام و شماره تماس", "نام اجباری است. شماره تماس را حتماً بزنید؛ جستجوی صفحه‌ی فهرست روی همین شماره هم کار می‌کند و وقتی مشتری تماس می‌گیرد سریع پیدایش می‌کنید.", "input_name", null, null, null, false),
                            TutorialBuilder.step("نوع درخواستی", "خرید، رهن و اجاره، یا پیش‌فروش. این انتخاب تعیین‌کننده‌ترین فیلد فرم است: هم فیلدهای مالیِ نمایش‌داده‌شده را عوض می‌کند، هم در تطبیق فقط فایل‌هایی با همین جهت بررسی می‌شوند.", "input_request_type", null, null, null, false),
                            TutorialBuilder.step("نوع دوم", "بعد از انتخاب نوع درخواستی، این کشو خودش پر می‌شود: «مسکونی» یا «اداری و تجاری» (و برای رهن و اجاره، «کوتاه‌مدت»). این همان دسته‌بندی‌ای است که در کاوش دیوار استفاده می‌شود؛ اگر مشتری دنبال مغازه یا دفتر است و اینجا مسکونی بماند، آگهی‌های بی‌ربط می‌گیرید.", "input_request_type2", null, null, null, false),
                            TutorialBuilder.step("تاریخ اتمام", "تا چه زمانی این درخواست معتبر است. بعد از این تاریخ مشتری معمولاً دیگر دنبال ملک نیست و در فهرست هم همین تاریخ نمایش داده می‌شود.", "input_date_end", null, null, null, false),
                            TutorialBuilder.step("یادآوری", "با فعال کردن این گزینه، برای تاریخ اتمام یک یادآور با عنوان «یادآوری درخواست مشتری» ساخته می‌شود تا پیگیری مشتری فراموش نشود. اگر تیک را بردارید، یادآور قبلی هم حذف می‌شود.", "input_reminder_bool", null, null, null, false),
                            TutorialBuilder.step("توضیح", "هر چیزی که در فیلدهای آماده جا نمی‌شود (شرایط خاص مشتری، جزئیات مکالمه) اینجا بنویسید؛ جستجوی صفحه‌ی فهرست داخل همین توضیحات هم می‌گردد.", "input_description", null, null, null, false),
                            TutorialBuilder.step("دو دکمه‌ی ذخیره", "«ذخیره + بازگشت» درخواست را ثبت می‌کند و به فهرست برمی‌گردد. «ذخیره + جدید» ثبت می‌کند و فرم خالی بعدی را باز می‌کند؛ وقتی چند مشتری را پشت سر هم وارد می‌کنید این دکمه سریع‌تر است.", "btn_insert", null, null, null, false)
                        })),
                        TutorialBuilder.guide("buy", "ثبت درخواست خرید", "مشتری خریدار: بودجه، محدوده و مشخصات ملک", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("۱- نوع درخواستی: خرید", "برای مشتری خریدار «خرید» را انتخاب کنید. با این انتخاب، تطبیق فقط روی فایل‌های فروشی انجام می‌شود و ملاک قیمت هم «قیمت فروش» فایل خواهد بود.", "input_request_type", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۲- نوع دوم", "برای خرید دو گزینه دارید: «مسکونی» یا «اداری و تجاری». اگر مشتری دنبال مغازه یا دفتر کار است، حتماً اینجا را عوض کنید.", "input_request_type2", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۳- حداقل و حداکثر بودجه", "این دو عدد فیلتر قطعیِ تطبیق‌اند: فقط فایل‌هایی نشان داده می‌شوند که قیمت فروششان بین این دو باشد. بازه را واقع‌بینانه و کمی بازتر از حرف مشتری بگذارید؛ بازه‌ی خیلی تنگ باعث می‌شود فهرست پیشنهادها خالی دربیاید.", "input_minimum_budget", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۴- استان، شهر و محدوده", "شهر اجباری‌ترین فیلترِ تطبیق است: فایل‌های شهرهای دیگر اصلاً بررسی نمی‌شوند. اول استان را انتخاب کنید تا شهرها پر شوند. «محدوده» (محله) اختیاری است، ولی اگر پرش کنید تطبیق فقط در همان محله انجام می‌شود — برای مشتری‌ای که روی محله حساس نیست خالی بگذارید.", "input_state", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۵- نوع ملک", "آپارتمان، ویلایی، زمین، مغازه و... . این فیلد در فیلتر قطعی نیست ولی یکی از امتیازهای درصد مطابقت است.", "input_type_estate", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۶- متراژ و تعداد خواب", "متراژ موردنیاز مشتری را وارد کنید؛ در تطبیق، فایل‌هایی که متراژشان از این عدد کمتر نباشد امتیاز می‌گیرند. تعداد خواب هم باید دقیقاً برابر باشد تا امتیاز بگیرد.", "input_estate_area", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۷- امکانات موردنظر", "در زبانه‌ی «امکانات ملک» هر چیزی که برای مشتری مهم است را تیک بزنید (پارکینگ، انباری، آسانسور و...). هر تیک یک امتیاز در درصد مطابقت است؛ چیزی را که برایش مهم نیست تیک نزنید.", "input_estate_features", "input_request_type", "sale", null, false),
                            TutorialBuilder.step("۸- یادآور پیگیری", "برای اینکه پیگیری این مشتری فراموش نشود، یادآوری را فعال کنید تا در تاریخ اتمام به شما اطلاع داده شود.", "input_reminder_bool", "input_request_type", "sale", null, false)
                        })),
                        TutorialBuilder.guide("rent", "ثبت درخواست رهن و اجاره", "مستأجر: توان مالی رهن و اجاره", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("۱- نوع درخواستی: رهن و اجاره", "با انتخاب «رهن و اجاره» دو فیلد اضافه‌ی «حداقل مبلغ اجاره» و «حداکثر مبلغ اجاره» ظاهر می‌شوند؛ این فیلدها فقط در همین حالت دیده می‌شوند.", "input_request_type", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۲- نوع دوم", "برای رهن و اجاره سه گزینه دارید: «مسکونی»، «اداری و تجاری» و «کوتاه‌مدت». برای اجاره‌ی روزانه و سویت، «کوتاه‌مدت» را انتخاب کنید.", "input_request_type2", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۳- بودجه = مبلغ رهن", "در حالت رهن و اجاره، «حداقل و حداکثر بودجه» به مبلغ رهن (ودیعه) اشاره دارد و با مبلغ رهنِ فایل‌ها مقایسه می‌شود.", "input_minimum_budget", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۴- حداقل و حداکثر مبلغ اجاره", "این دو فیلد جداگانه، اجاره‌ی ماهانه را محدود می‌کنند. مستأجری که رهنش جور است ولی اجاره‌اش نه، با پر کردن همین دو فیلد از فهرست پیشنهادها کنار می‌رود و وقتتان تلف نمی‌شود.", "input_rent_amount_min", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۵- استان، شهر و محدوده", "مثل خرید، شهر فیلتر قطعی است و محله اگر پر شود تطبیق را به همان محله محدود می‌کند.", "input_state", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۶- نوع ملک و مشخصات", "نوع ملک، متراژ، تعداد خواب و طبقه‌ی موردنظر مستأجر را تا جایی که می‌دانید پر کنید؛ همه در درصد مطابقت اثر دارند.", "input_type_estate", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۷- تاریخ اتمام", "برای مستأجر معمولاً تاریخ تخلیه‌ی خانه‌ی فعلی است. بعد از این تاریخ درخواست دیگر تازه نیست؛ همراهش یادآوری را هم فعال کنید.", "input_date_end", "input_request_type", "mortgage_rent", null, false),
                            TutorialBuilder.step("۸- امکانات موردنظر", "شرایط لازم مستأجر (پارکینگ، آسانسور، انباری و...) را در زبانه‌ی امکانات تیک بزنید.", "input_estate_features", "input_request_type", "mortgage_rent", null, false)
                        })),
                        TutorialBuilder.guide("presale", "ثبت درخواست پیش‌فروش", "مشتری پروژه‌های در حال ساخت", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("۱- نوع درخواستی: پیش فروش", "برای مشتری‌ای که دنبال واحد در پروژه‌ی در حال ساخت است، «پیش فروش» را انتخاب کنید. تطبیق روی فایل‌های پیش‌فروش و بر اساس «مبلغ پیش‌فروش» انجام می‌شود.", "input_request_type", "input_request_type", "presale", null, false),
                            TutorialBuilder.step("۲- بودجه", "حداقل و حداکثر بودجه با مبلغ پیش‌فروشِ فایل‌ها مقایسه می‌شود. چون قیمت پروژه‌ها معمولاً پله‌ای است، بازه را کمی بازتر بگذارید.", "input_minimum_budget", "input_request_type", "presale", null, false),
                            TutorialBuilder.step("۳- استان، شهر و محدوده", "منطقه‌ی موردنظر مشتری را مشخص کنید؛ شهر برای تطبیق اجباری است.", "input_state", "input_request_type", "presale", null, false),
                            TutorialBuilder.step("۴- نوع و مشخصات واحد", "نوع واحد، متراژ و تعداد خواب موردنظر را وارد کنید تا واحدهای مناسب‌تر بالاتر بیایند.", "input_type_estate", "input_request_type", "presale", null, false)
                        })),
                        TutorialBuilder.guide("divar", "تنظیمات کاوش دیوار این مشتری", "چه چیزی تعیین می‌کند چند آگهی بیاید", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("وضعیت درخواست", "این کشو باید «فعال» باشد تا درخواست در کاوش دیوار شرکت کند. برای مشتری‌ای که فعلاً منصرف شده، به‌جای حذف، اینجا را «غیرفعال» کنید تا سابقه‌اش بماند.", "input_orequest_type", null, null, null, false),
                            TutorialBuilder.step("حداکثر ملک های پیدا شده", "سقف تعداد آگهی‌هایی که کاوش دیوار برای این مشتری می‌آورد. وقتی به این عدد برسد کاوش خودش می‌ایستد. برای شروع عدد کوچک بگذارید تا سریع نتیجه ببینید و بعد زیادش کنید.", "input_divar_limit", null, null, null, false),
                            TutorialBuilder.step("بدون شهر، کاوشی در کار نیست", "کاوش دیوار بدون استان و شهر شروع نمی‌شود. اگر از فهرست درخواست‌ها پیام «لطفا برای درخواست شهر و استان انتخاب کنید» گرفتید، برگردید به همین فرم و این دو فیلد را پر کنید.", "input_state", null, null, null, false)
                        })),
                        TutorialBuilder.guide("share", "اشتراک‌گذاری این درخواست", "دیده شدن مشتری توسط همکاران", TutorialBuilder.list(new TutorialStep[]
                        {
                            TutorialBuilder.step("زبانه‌ی اشتراک گذاری", "در این زبانه مشخص می‌کنید کدام همکاران این درخواست را ببینند. تا وقتی کسی را اضافه نکنید، درخواست فقط برای خودتان (و مدیر) قابل مشاهده است.", "box_share", null, null, null, false),
                            TutorialBuilder.step("اضافه کردن کاربر", "با این دکمه کاربر موردنظر را انتخاب و اضافه کنید. اشتراک‌ها همراه خود درخواست ذخیره می‌شوند، پس بعد از افزودن حتماً فرم را ذخیره کنید.", "btn_new_share", null, null, null, false),
                            TutorialBuilder.step("این زبانه برای همه نیست", "اشتراک‌گذاری بخشی از نسخه‌ی شبکه‌ای برنامه است؛ روی لایسنس تک‌کاربره کاربردی ندارد.", null, null, null, null, false)
                        }))
                    })
                },
                {
                    "CustomerCommunicationEstate",
                    TutorialBuilder.single("فایل‌های پیشنهادی برای این مشتری", TutorialBuilder.list(new TutorialStep[]
                    {
                        TutorialBuilder.step("این فهرست از کجا آمده؟", "این‌ها فایل‌های ملکی خودتان هستند که با درخواست همین مشتری تطبیق داده شده‌اند: هم‌نوع (خرید/اجاره/پیش‌فروش)، بایگانی‌نشده، در همان شهر (و در صورت انتخاب، همان محدوده) و با قیمتی داخل بازه‌ی بودجه‌ی مشتری.", null, null, null, null, false),
                        TutorialBuilder.step("درصد مطابقت", "فهرست از بیشترین درصد مطابقت مرتب شده است. این درصد از مقایسه‌ی نوع ملک، متراژ، زیربنا، تعداد خواب، طبقه، تعداد واحد، استان و شهر و محدوده، وضعیت بنا و امکانات به دست می‌آید. اگر همه‌ی فایل‌ها درصد پایینی دارند، معمولاً یعنی فرم درخواستِ مشتری ناقص پر شده، نه اینکه فایل مناسبی ندارید.", "input_items", null, null, null, false),
                        TutorialBuilder.step("دیدن فایل", "با دکمه‌ی چشم در ستون عملیات، خود فایل ملکی باز می‌شود تا جزئیاتش را ببینید و به مشتری معرفی کنید.", "input_items", null, null, null, false),
                        TutorialBuilder.step("فهرست خالی است؟", "اول شهر و بازه‌ی بودجه‌ی درخواست را چک کنید؛ این دو فیلتر قطعی‌اند و اشتباه در آن‌ها شایع‌ترین دلیل خالی بودن این صفحه است. اگر محدوده (محله) هم انتخاب کرده‌اید، آن را خالی کنید تا دامنه بازتر شود.", null, null, null, null, false)
                    }))
                }
                ,
                {
                    "CustomerCommunicationFindEstate",
                    TutorialBuilder.single("مشتریان مناسب این فایل", TutorialBuilder.list(new TutorialStep[]
                    {
                        TutorialBuilder.step("جهت برعکسِ تطبیق", "این صفحه برخلاف بقیه، از فایل شروع می‌کند نه از مشتری: فایلی که تازه ثبت کرده‌اید با درخواست‌های ثبت‌شده‌ی مشتریان مقایسه شده و این‌ها مشتریانی هستند که این فایل به بودجه و منطقه‌شان می‌خورد.", null, null, null, null, false),
                        TutorialBuilder.step("فهرست مشتریان", "هر ردیف یک مشتری است با نام، شماره تماس، بازه‌ی بودجه و درصد مطابقت. همین حالا می‌توانید با شماره‌ی مقابل نامشان تماس بگیرید و فایل تازه را معرفی کنید.", "item_grid", null, null, null, false),
                        TutorialBuilder.step("شرط ورود به این فهرست", "مشتری وقتی اینجا می‌آید که نوع درخواستش با جهت فایل یکی باشد، شهرش همان شهر فایل باشد و قیمت فایل داخل بازه‌ی بودجه‌اش بیفتد؛ برای رهن و اجاره، مبلغ اجاره هم باید در بازه‌ی اجاره‌ی مشتری باشد.", null, null, null, null, false)
                    }))
                }
            };
        }
    }
}
