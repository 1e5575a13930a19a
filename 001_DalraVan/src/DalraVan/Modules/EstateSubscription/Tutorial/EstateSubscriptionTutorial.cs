/*
 * Builds the in-app help guides for the estate subscription pages, keyed by page name. items fills
 * a new dictionary with three entries: a five-guide set for the search page, a two-guide set for
 * the subscription page, and one single guide for the results page. Each guide is made of
 * TutorialBuilder.step calls that hold a Persian title and text, often followed by a page element
 * id such as btn_search or itemsGrid. Some steps are followed by an element name and value as
 * well. The step text repeats page labels and messages word for word, so a change to those labels
 * on a page needs the same change in the matching step here.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.EstateSubscription.Tutorial
{
    /// <summary>
    /// Holds no state; all content is rebuilt inside items.
    /// </summary>
    public static class EstateSubscriptionTutorial
    {
        /// <summary>
        /// Returns a new dictionary on each call, so callers may change it freely. Dictionary.Add
        /// throws on a repeated key, so a new page entry needs a name other than the three used
        /// below.
        /// </summary>
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            Dictionary<string, List<TutorialGuide>> tr = new();

            // The search page entry has guides with the ids base, sale, rent, results and control.
            // In sale and rent, the steps for input_request_type and input_request_type2 add the
            // pair input_request_type plus "sale" or "mortgage_rent". These are the same two
            // values DivarModel.type_final returns for sale and rent listings. The status step
            // pairs input_status with "True". Several steps in the control guide name no element
            // at all.
            tr.Add("DivarSearchIndex", TutorialBuilder.guides(
                    TutorialBuilder.guide("base", "آشنایی با جستجو در دیوار", "این ابزار چه می‌کند و چطور کار می‌کند",
                    TutorialBuilder.list(
                            TutorialBuilder.step("این صفحه چه کاری می‌کند؟", "این ابزار آگهی‌های ملکی دیوار را برای شما «کاوش» می‌کند: فیلترهایتان را می‌گذارید، برنامه آگهی‌های مطابق آن را از دیوار می‌خواند، در سیستم خودتان ذخیره می‌کند و در همین صفحه نشان می‌دهد. این‌طور به‌جای گشتن دستی در دیوار، فایل‌های تازه خودشان به سراغ شما می‌آیند."),
                            TutorialBuilder.step("دو کار جدا: جستجو و کاوش", "«جستجو» یعنی نشان دادن آگهی‌هایی که قبلاً برای شما جمع شده، و «کاوش» یعنی رفتن به دیوار و آوردن آگهی‌های تازه. با زدن دکمه‌ی جستجو هر دو با هم انجام می‌شوند: نتایج موجود فوری نشان داده می‌شوند و کاوش هم در پس‌زمینه ادامه پیدا می‌کند و آگهی‌های جدید کم‌کم به بالای فهرست اضافه می‌شوند."),
                            TutorialBuilder.step("فیلترها ذخیره می‌شوند", "آخرین فیلترهایی که استفاده کرده‌اید ذخیره می‌شود؛ دفعه‌ی بعد که وارد این صفحه شوید، همان فیلترها و نتایج قبلی نمایش داده می‌شود بدون اینکه کاوش تازه‌ای شروع شود. برای شروع کاوش، باید دکمه‌ی جستجو را بزنید.", "box_form"),
                            TutorialBuilder.step("جمع کردن فرم", "وقتی فیلترها را تنظیم کردید، با این دکمه فرم را جمع کنید تا تمام صفحه برای دیدن آگهی‌ها آزاد شود.", "btn_toggle_form"),
                            TutorialBuilder.step("پاک کردن فیلترها", "اگر فیلترها به‌هم ریخت یا می‌خواهید از نو شروع کنید، این دکمه همه‌ی تنظیمات ذخیره‌شده را پاک می‌کند و صفحه را به حالت اول برمی‌گرداند.", "btn_reset_filter")
                            )
                        ),
                    TutorialBuilder.guide("sale", "کاوش آگهی‌های فروش", "پیدا کردن فایل فروشی از دیوار، گام به گام",
                    TutorialBuilder.list(
                            TutorialBuilder.step("۱- نوع درخواستی", "برای آگهی‌های فروشی، «خرید» را انتخاب کنید. این فیلد اجباری است و تعیین می‌کند در کدام بخش دیوار کاوش شود.", "input_request_type", "input_request_type", "sale"),
                            TutorialBuilder.step("۲- نوع دوم", "بعد از انتخاب نوع درخواستی، این کشو خودش پر می‌شود: برای خرید، «مسکونی» یا «اداری و تجاری». اگر دنبال مغازه و دفتر کار هستید، حتماً اینجا را عوض کنید وگرنه فقط آگهی‌های مسکونی می‌آید.", "input_request_type2", "input_request_type", "sale"),
                            TutorialBuilder.step("۳- استان و شهر (اجباری برای کاوش)", "بدون انتخاب استان و شهر، کاوش شروع نمی‌شود و پیام «برای کاوش در دیوار، استان و شهر را انتخاب کنید» را می‌بینید. اول استان را انتخاب کنید تا فهرست شهرها پر شود.", "input_state"),
                            TutorialBuilder.step("۴- محدوده (محله)", "بعد از انتخاب شهر، محله‌های آن شهر از دیوار همگام‌سازی می‌شود؛ ممکن است چند لحظه طول بکشد. انتخاب محله اختیاری است، ولی نتایج را خیلی دقیق‌تر می‌کند.", "input_zone"),
                            TutorialBuilder.step("۵- نوع ملک", "نوع ملک خودتان (آپارتمان، ویلایی، زمین، مغازه و...) را انتخاب کنید تا فقط همان‌ها فهرست شوند.", "input_type_estate"),
                            TutorialBuilder.step("۶- متراژ و مشخصات", "در زبانه‌ی «مشخصات اصلی ملک» می‌توانید مساحت، زیربنا، تعداد خواب، طبقه و تعداد واحد را هم محدود کنید. هرچه فیلتر بیشتر، نتایج کمتر ولی مربوط‌تر.", "input_total_area_type"),
                            TutorialBuilder.step("۷- حداکثر ملک‌های پیدا شده", "این عدد سقف آگهی‌هایی است که هر کاوش برای شما می‌آورد؛ وقتی به آن برسد کاوش خودش می‌ایستد و پیام «به حداکثر تعداد ملک های پیدا شده رسیده است» را می‌بینید. برای شروع، عدد کوچک بگذارید تا سریع نتیجه ببینید.", "input_divar_limit"),
                            TutorialBuilder.step("۸- وضعیت درخواست", "این گزینه باید «فعال» باشد. اگر روی «غیرفعال» بگذارید، نه جستجو انجام می‌شود و نه کاوش؛ از آن برای کنار گذاشتن موقت یک جستجو استفاده کنید.", "input_status", "input_status", "True"),
                            TutorialBuilder.step("۹- شروع جستجو", "حالا دکمه‌ی جستجو را بزنید. نتایج موجود فوری می‌آیند و کاوش دیوار در پس‌زمینه شروع می‌شود.", "btn_search")
                            )
                        ),
                    TutorialBuilder.guide("rent", "کاوش آگهی‌های رهن و اجاره", "پیدا کردن فایل اجاره‌ای از دیوار",
                    TutorialBuilder.list(
                            TutorialBuilder.step("۱- نوع درخواستی", "برای آگهی‌های اجاره‌ای، «رهن و اجاره» را انتخاب کنید.", "input_request_type", "input_request_type", "mortgage_rent"),
                            TutorialBuilder.step("۲- نوع دوم", "برای رهن و اجاره سه گزینه دارید: «مسکونی»، «اداری و تجاری» و «کوتاه‌مدت». اگر دنبال اجاره‌ی روزانه و سویت هستید، «کوتاه‌مدت» را انتخاب کنید.", "input_request_type2", "input_request_type", "mortgage_rent"),
                            TutorialBuilder.step("۳- استان و شهر", "استان و شهر را حتماً مشخص کنید؛ بدون آن‌ها کاوش شروع نمی‌شود.", "input_state"),
                            TutorialBuilder.step("۴- محدوده (محله)", "محله‌های موردنظر مستأجر را انتخاب کنید تا فقط همان منطقه کاوش شود.", "input_zone"),
                            TutorialBuilder.step("۵- نوع ملک و مشخصات", "نوع ملک و در زبانه‌ی «مشخصات اصلی ملک»، متراژ و تعداد خواب موردنظر را محدود کنید.", "input_type_estate"),
                            TutorialBuilder.step("۶- شروع جستجو", "با زدن این دکمه، آگهی‌های اجاره‌ای مطابق فیلترهای شما جمع می‌شوند.", "btn_search"),
                            TutorialBuilder.step("۷- نکته‌ی مبلغ", "فیلتر مبلغ رهن و اجاره در همین صفحه نیست؛ آگهی‌ها را با مبلغی که روی هر کارت نوشته شده بررسی کنید، یا بعد از «اضافه به ملک ها» از فیلترهای کامل صفحه‌ی املاک استفاده کنید.", "itemsGrid")
                            )
                        ),
                    TutorialBuilder.guide("results", "کار با نتایج", "خواندن کارت آگهی، افزودن به فایل‌ها و بارگذاری بیشتر",
                    TutorialBuilder.list(
                            TutorialBuilder.step("شمارنده‌ی نتایج", "این شمارنده می‌گوید «چند آگهی نمایش داده شده از چند آگهی موجود». عدد سمت راست با پیدا شدن آگهی‌های تازه به‌صورت زنده بالا می‌رود.", "label_find_count"),
                            TutorialBuilder.step("کارت هر آگهی", "هر کارت عنوان آگهی، نوع ملک، متراژ، تعداد خواب، طبقه، سال ساخت، منطقه، امکانات و مبلغ (قیمت کل یا ودیعه و اجاره) و تاریخ ثبت را نشان می‌دهد.", "itemsGrid"),
                            TutorialBuilder.step("مشاهده ملک", "دکمه‌ی «مشاهده ملک» روی هر کارت، جزئیات کامل آگهی را باز می‌کند تا قبل از تصمیم‌گیری همه‌چیز را ببینید.", "itemsGrid"),
                            TutorialBuilder.step("اضافه به ملک ها", "با «اضافه به ملک ها» آگهی به فایلینگ خودتان منتقل می‌شود؛ از آن به بعد مثل بقیه‌ی فایل‌ها قابل ویرایش، جستجو، چاپ و اشتراک‌گذاری است.", "itemsGrid"),
                            TutorialBuilder.step("آگهی‌های تازه بالای فهرست", "تا وقتی کاوش در جریان است، آگهی‌های تازه به بالای فهرست اضافه می‌شوند؛ لازم نیست صفحه را ببندید و باز کنید.", "itemsGrid"),
                            TutorialBuilder.step("نمایش ملک های بیشتر", "با اسکرول به پایین همین فهرست، آگهی‌های بعدی خودکار بارگذاری می‌شوند و در صورت نیاز دکمه‌ی «نمایش ملک های بیشتر» هم پایین صفحه ظاهر می‌شود.", "itemsGrid"),
                            TutorialBuilder.step("اگر چیزی پیدا نشد", "پیام «هیچ ملکی پیدا نشد» پایین همین فهرست یعنی فیلترها خیلی تنگ است یا در آن محله آگهی تازه‌ای نیست. یکی‌یکی فیلترها را باز کنید: اول محله، بعد متراژ و مشخصات.", "itemsGrid")
                            )
                        ),
                    TutorialBuilder.guide("control", "مدیریت کاوش", "توقف، گزارش و نکته‌های سرعت",
                    TutorialBuilder.list(
                            TutorialBuilder.step("گزارش کاوش", "وضعیت لحظه‌ای اینجا نوشته می‌شود: «در حال کاوش در دیوار ...»، «کاوش پایان یافت»، «کاوش متوقف شد» یا پیام‌های هشدار مثل انتخاب نکردن استان و شهر. اگر نتیجه‌ای نمی‌گیرید، اول همین خط را بخوانید.", "label_crawl_log"),
                            TutorialBuilder.step("دکمه‌ی جستجو در حال کاوش", "تا وقتی کاوش در جریان است، خودِ دکمه‌ی جستجو به «توقف کاوش» تبدیل می‌شود؛ یعنی با همان دکمه هم شروع می‌کنید و هم متوقف.", "btn_search"),
                            TutorialBuilder.step("توقف کاوش", "کنار دکمه‌ی جمع کردن فرم، در حین کاوش یک دکمه‌ی «توقف کاوش» هم ظاهر می‌شود (الان که کاوشی در جریان نیست دیده نمی‌شود). با آن کاوش متوقف می‌شود و آگهی‌هایی که تا آن لحظه پیدا شده‌اند سر جایشان می‌مانند."),
                            TutorialBuilder.step("کاوش چقدر طول می‌کشد؟", "کاوش اول تا چند صفحه از دیوار جلو می‌رود و بعد هر چند ثانیه فقط صفحه‌ی اول را برای آگهی‌های تازه چک می‌کند. پس می‌توانید صفحه را باز بگذارید و به کارتان برسید؛ آگهی‌های جدید خودشان اضافه می‌شوند."),
                            TutorialBuilder.step("نکته‌ی مهم", "کاوش به اینترنت نیاز دارد و اگر خیلی محدودش کنید (فیلتر زیاد یا سقف کوچک) زود تمام می‌شود. برای رصد همیشگی و خودکار به‌جای این ابزار، از «رصد آگهی‌ها» استفاده کنید که بدون باز بودن این صفحه هم کار می‌کند.")
                            )
                        )
                ));

            // The subscription page entry has two guides, create and manage. Steps with three
            // extra strings give a target element, then "bTabs" with a Persian tab caption. That
            // caption should stay identical to the caption of the tab it refers to. The first step
            // of create names no element.
            tr.Add("EstateSubscriptionIndex", TutorialBuilder.guides(
                TutorialBuilder.guide("create", "تعریف اشتراک رصد", "تعیین شرایط آگهی‌هایی که می‌خواهید پیدا شوند",
                    TutorialBuilder.list(
                            TutorialBuilder.step("رصد آگهی‌ها", "با تعریف اشتراک، برنامه به‌صورت خودکار آگهی‌های مطابق شرایط شما را پیدا می‌کند و لازم نیست دستی جستجو کنید."),
                            TutorialBuilder.step("زبانه‌ی جستجوی پیشرفته", "شرایط اشتراک را در این زبانه تعریف می‌کنید.", "pageForm", "bTabs", "جستجوی پیشرفته"),
                            TutorialBuilder.step("فرم شرایط", "نوع ملک، محدوده‌ی قیمت و منطقه را مشخص کنید؛ فقط آگهی‌های مطابق این شرایط برای شما جمع می‌شوند.", "pageForm")
                    )
                ),
                TutorialBuilder.guide("manage", "مدیریت اشتراک‌ها", "ویرایش، غیرفعال کردن و مشاهده‌ی نتایج",
                    TutorialBuilder.list(
                            TutorialBuilder.step("زبانه‌ی ملک‌ها", "برای دیدن اشتراک‌های تعریف‌شده و نتایج آن‌ها به این زبانه بروید.", "itemsGrid", "bTabs", "مشاهده ملک ها"),
                            TutorialBuilder.step("فهرست اشتراک‌ها", "اشتراک‌های تعریف‌شده اینجا فهرست می‌شوند؛ می‌توانید هرکدام را ویرایش یا غیرفعال کنید.", "itemsGrid")
                    )
                )
            ));

            // Uses single rather than guides, so this page gets one guide with only a title and no
            // id string. Its first step has no element; the other two target label_find_count and
            // itemsGrid, the same ids used on the search page.
            tr.Add("EstateSubscriptionItems", TutorialBuilder.single("نتایج رصد", TutorialBuilder.list(
                TutorialBuilder.step("نتایج رصد", "آگهی‌های پیداشده توسط اشتراک‌های شما در این صفحه جمع می‌شود."),
                TutorialBuilder.step("تعداد یافته‌ها", "تعداد آگهی‌های جدید اینجا نمایش داده می‌شود.", "label_find_count"),
                TutorialBuilder.step("جدول آگهی‌ها", "با دوبار کلیک، جزئیات آگهی باز می‌شود و می‌توانید آن را به فایل‌های خود اضافه کنید.", "itemsGrid")
                )));

            // The dictionary is built fresh on each call and not cached here, so every
            // TutorialBuilder call above runs again whenever items is called.
            return tr;
        }
    }
}
