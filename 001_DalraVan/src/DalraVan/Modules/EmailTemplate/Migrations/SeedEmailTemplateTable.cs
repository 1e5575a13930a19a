/*
 * Seeds two default document templates, setting their types to "sale" and "rent", and rebuilds
 * their clause items. UpOld first writes both template rows by name with a docx asset body and
 * Auth.userId. addTemps then looks each row up by that name, sets its type and body, and passes it
 * with a hard-coded clause list to build. build inserts one item per clause and rewrites every
 * [[...]] placeholder in the clause body into a JSON variable descriptor carrying the new item's
 * id, so each item must exist before its body is written.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text.Json;

namespace DalraVan.Modules.EmailTemplate.Migrations;

/// <summary>
/// FluentMigrator applies migrations in ascending version order, so this runs before
/// SeedTitleEmailTemplateTable (version 20251103100402), which prepends headings to the items
/// created here.
/// </summary>
[Migration(20251027022031)]
public class SeedEmailTemplateTable : Migration
{
    public override void Up()
    {
        addTemps();
    }

    /// <summary>
    /// Order matters: the template rows must exist before they are looked up by name, and each
    /// row's id must be known before build can attach items to it.
    /// </summary>
    protected void addTemps()
    {
        // Writes both default template rows so that the name lookups further down have rows to
        // find.
        UpOld();

        // Clause bodies for the sale template. Placeholders take the form [[group#label]] or
        // [[group#label#type]]. Text in {{...}} is not matched by build's pattern and is stored
        // unchanged.
        List<EmailTemplateItemModel> saleItems = new()
        {
            new EmailTemplateItemModel()
            {
                name = "ماده 2: موضوع و مشخصات مورد معامله",
                body =
@"عبارت است از انتقال [[ماده_2#دانگ_سند]] دانگ یک [[ماده_2#نوع_دانگ_سند]] دارای پلاک ثبتی شماره [[ماده_2#پلاک_ثبتی]] فرعی از اصلی قطعه [[ماده_2#قطعه]] واقع در بخش [[ماده_2#واقع_در_بخش]] حوزه ثبتی [[ماده_2#حوزه_ثبتی]] به مساحت [[ماده_2#مساحت_(مترمربع)]] مترمربع به انضمام پارکینگ [[ماده_2#وضعیت_پارکینگ#YesNo]] و انباری [[ماده_2#وضعیت_انباری#YesNo]] دارای حق اشتراک [[ماده_2#دارای_حق_اشتراک#YesNo]] به نشانی [[ماده_2#ادرس]]"
            } ,
            new EmailTemplateItemModel()
            {
                name = "ماده 3: ثمن مورد معامله",

                body =
@"3-1 ثمن مورد معامله به طور مقطوع [[ماده_3#ثمن_مورد_معامله_به_طور_مقطوع_(ریال)#price]] ریال تعیین گردید.
3-2 همزمان با این توافق، مبلغ [[ماده_3#مبلغ_چک_(ریال)#price]] ریال معادل [[ماده_3#مبلغ_چک_(تومان)#price]] تومان نقدا طی چک شماره [[ماده_3#شماره_چک]] شعبه [[ماده_3#شعبه]] به فروشنده پرداخت گردید.باقیمانده ثمن [[ماده_3#باقیمانده_ثمن_(ریال)#price]] ریال در زمان تنظیم سند در دفتراسناد رسمی پرداخت خواهد شد."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 4: شرایط مربوط به تنظیم سند",

                body =
@"4-1 طرفین متعهد گردیدندجهت تنظیم سند، طبق قرارداد در تاریخ [[ماده_4#تاریخ_رجوع_تنظیم_سند#date]] در دفتر اسناد رسمی شماره [[ماده_4#شماره_دفتر_اسناد_رسمی]] حاضر شوند و فروشنده متعهد گردید سند را به نام خریدار یا هرکسی که خریدار معرفی میکند انتقال دهد.در ضمن، اجرای تعهد به تنظیم سند از جانب فروشنده به نام انتقال گیرنده بعدی، موکول به احراز انتقال از طریق ارائه قرارداد می باشد.در صورت عدم حضور هر یک از طرفین در دفتر اسناد رسمی برای تنظیم سند، گواهی سردفتر مثبت تخلف نامبرده است.عدم ارائه اصول ومستندات از طرف فروشنده و عدم پرداخت ثمن از طریق خریدار، در حکم عدم حضور است.سردفتر در موارد مزبور مجاز به صدور گواهی عدم حضور می باشد."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 5: شرایط تسلیم مورد معامله",

                body =
@"فروشنده موظف است مورد معامله را در تاریخ [[ماده_5#تاریخ_معامله#date]] با تمام توابع و ملحقات و منضمات آن تسلیم خریدار کند و هرگونه موانع در استیفا و بهره برداری کامل از مورد معامله را برطرف کند.
در صورتی که معلوم گردد، مورد معامله در اثر قوه قاهره قابلیت انتقال نداشته و این مورد مربوط به زمان انعقاد مبایعه نامه می باشد، عقد باطل است و فروشنده موظف است ثمن دریافتی را به خریدار مسترد کند.
در صورتی که معلوم گردد مورد معامله به هر علتی غیر از عامل قوه قهریه مانند رهن، مصادره،عملیات اجرایی دادگستری و یا اجرای اسناد رسمی، مستحق للغیر و یا غصبی بودن، قانونا قابل انتقال به خریدار نبوده، فروشنده موظف است علاوه بر استرداد ثمن معامله، معادل [[ماده_5#هزینه_خسارت_(ریال)#price]] ریال بعنوان خسارت به خریدار بپردازد.
کلیه هزینه های ناشی از تسلیم مورد معامله، بعهده فروشنده است، مگر اینکه بصورت دیگری توافق ظده باشد."
            },
            new EmailTemplateItemModel()
            {

                name = "ماده 6: آثار قرارداد",
                body =
@"6-1این قرارداد فروشنده را از هرگونه انتقال مورد قرارداد به هر عنوان و به هر دلیل به غیر ازخریدار منع می کند و در صورت تخلف و انتقال به غیر، خریدار حق خواهد داشت درخواست فسخ قرارداد را نموده و یا با اقامه دعوی ابطال بطرف فروشنده و منتقل الیه، الزام فروشنده را به انتقال مورد معامله بخواهد.
6-2در صورتی که الزام ممکن نباشد، خریدار حق فسخ معامله را دارد و فروشنده موظف است کلیه هزینه هایی را که خریدار متقبل شده بپردازد و معادل [[ماده_6#هزینه‌های_متقبل_(ریال)#price]] ریال به عنوان خسارت تخلف از عدم انجام تعهد به وی پرداخت کند.
6-3فروشنده متعهد است قبلا و یا حداکثر تا زمان مقرر برای تنظیم سند رسمی، کلیه مجوزها و مدارک لازم از مراجع مختلف در خصوص مورد معامله از قبیل مفاصا حساب شهرداری، مالیاتی و غیره اخذ کند.
6-4فروشنده موظف است کلیه بدهی های احتمالی در خصوص توابع، اعیان، مستحدثات و امکانات موجود در مورد معامله را حداکثر تا زمان تنظیم سند رسمی تسویه نماید.
6-5هزینه های نقل و انتقال اعم از دارایی و عوارض شهرداری بر عهده فروشنده، حق الثبت و حق التحریر برعهده [[ماده_6#هزینه_های_حق_الثبت_و_حق_التحریر_برعهده]] می باشد.
6-6قیمت توافق شده برای معامله در بند 1 ماده3 به هیچ عنوان و به جهت نوسان قیمت مورد معامله قابل تغییر نیست و از این حیث برای فروشنده یا برای خریدار حق ادعایی متصور نیست.
6-7کلیه خیارات از جمله خیار غبن به استثنای خیار تدلیس با توافق طرفین اسقاط گردید.
6-8در صورتی که عدم اجرای تعهد از جانب فروشنده باشد، وی مکلف است به ازای هرروز تاخیر مبلغ [[ماده_6#هزینه_خسارت_هر_روز_تاخیر_فروشنده_(ریال)#price]] ریال به عنوان خسارت تاخیراجرای تعهد به طرف مقابل پرداخت کند.خسارت مذکور علاوه بر انجام تعهد اصلی بوده و با آن قابل جمع است.
[[ماده_6#توضیحات_اضافه#textarea]]"
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 7",
                body =
@"حق الزحمه مشاور املاك طبق تعرفه كميسيون نظارت شهرستان [[ماده_7#شهرستان]] بطور جداكانه بعهده طرفين است كه همزمان با امضاى اين قرارداد مبلغ [[ماده_7#هزینه_قرارداد_(ریال)#price]] ريال پرداخت شده و رسيد دريافت نمايند؛ اين مبايعه نامه به استناد ماده 323 و 352 قانون تجارت تنظيم كرديده است و فسخ يا اقاله قرارداد تاثيرى در ميزان حق الزحمه نخواهد داشت."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 8",
                body =
@"اين قرارداد در تاريخ [[مادهـ8#تاریخ_ قرارداد#dateltr]] در دفتر مشاور املاك به نشانى {{union_trade_address}} در سه نسخه بين طرفين تنظيم و امضاء و مبادله گرديد. مشاور املاک موظف است ضمن ممهور نمودن نسخ قرارداد به مهر مخصوص دفتر املاک، نسخه دوم وسوم را به خريدار و فروشنده تسليم نمايد و نسخه اول را در دفتر مخصوص بايكانى كند و هر سه نسخه داراى اعتبار يكسان است كه با تنظيم سند رسمى از درجه اعتبار ساقط است."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 9",
                body =
@"موارد حقوقى مفاد اين قرارداد مطابق با مقررات جارى است و تاييد مى شود.
[[ماده_9#توضیحات_اضافه#textarea]]"
            }
        };

        // FirstOrDefault yields null when no row has exactly this name; the update below relies on
        // UpOld having written it.
        EmailTemplateModel saleItem = new EmailTemplateModel().Query()
          .Where("name", "مبایعه نامه (پیشفرض)")
          .FirstOrDefault<EmailTemplateModel>();

        // Sets the type and reloads the body from the sale docx asset, overwriting what UpOld
        // stored.
        saleItem.update(new
        {
            type = "sale",
            body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\sale_1.docx"),
        });

        // Replaces the sale template's items with the clauses above.
        build(saleItem, saleItems);

        // Clause bodies for the rent template, in the same placeholder format. Clause 4 repeats
        // placeholders such as [[ماده_4#شماره_چک_رهن]]; the note inside build's loop explains how
        // repeats are rewritten.
        List<EmailTemplateItemModel> rentItems = new()
        {
            new EmailTemplateItemModel()
            {
                name = "ماده 2: موضوع قرارداد",
                body =
@"عبارتست از تملیک منافع [[ماده_2#دانگ_سند]] دستگاه [[ماده_2#نوع_دانگ_سند]] به آدرس [[ماده_2#ادرس]] دارای پلاک ثبتی شماره [[ماده_2#پلاک_ثبتی]] فرعی از [[ماده_2#پلاک_ثبتی_(فرعی)]] اصلی [[ماده_2#پلاک_ثبتی_(اصلی)]] بخش [[ماده_2#پلاک_ثبتی_(بخش)]] به مساحت [[ماده_2#مساحت_(متر)]] متر مربع دارای سند مالکیت به شماره سریال [[ماده_2#شماره_سریال_سند]] صفحه [[ماده_2#صفحه_شماره_سریال_سند]] دفتر [[ماده_2#دفتر_شماره_سریال_سند]] بنام [[ماده_2#سند_بنام]] مشتمل بر [[ماده_2#تعداد_اتاق]] اتاق خواب با حق استفاده برق - اب - گاز [[ماده_2#وضعیت_برق/آب/گاز#YesNo]] - شوفاژ [[ماده_2#وضعیت_شوفاژ#YesNo]] - کولر [[ماده_2#وضعیت_کولر#YesNo]] - پارکینگ [[ماده_2#وضعیت_پارکینگ#YesNo]] - انباری [[ماده_2#وضعیت_انباری#YesNo]] - تلفن [[ماده_2#وضعیت_تلفن#YesNo]] و سایر لوازم و منصوبات و مشاعات مربوطه که جهت استفاده به رویت مستاجر/مستاجرین رسیده و مورد قبول قرار گرفته است."
            } ,
            new EmailTemplateItemModel()
            {
                name = "ماده 3: مدت اجاره",
                body =
@"مدت اجاره [[ماده_3#مدت_بصورت_روز]] روز  روز/ماه/سال شمسی از تاریخ [[ماده_3#تاریخ_شروع#date]] الی [[ماده_3#تاریخ_پایان#date]] میباشد."
            } ,
            new EmailTemplateItemModel()
            {
                name = "ماده 4: اجاره بها و نحوه پرداخت",

                body =
@"4-1میزان اجاره بها جمعاً [[ماده_4#میزان_اجاره_بها_(ریال)#price]] ریال، از قرار ماهیانه مبلغ [[ماده_4#مبلغ_قرار_ماهیانه_(ریال)#price]] ریال که در اول/آخر هر ماه به مو جب قبض رسید پرداخت می شود یا به شماره حساب/کارت [[ماده_4#واریز_به_شماره_(حساب/کارت)]] به نام [[ماده_4#واریز_به_نام]] نزد بانک [[ماده_4#واریز_نزد_بانک]] واریز خواهد شد. [[ماده_4#واریز_(توضیحات_دیگر)]]
4-2 مبلغ [[ماده_4#مبلغ _رهن_(ریال)#price]] ریال از طرف مستاجر/مستاجرین بعنوان قرض الحسنه نقداً/طی چک به شماره [[ماده_4#شماره_چک_رهن]] بانک [[ماده_4#بانک_رهن]] شعبه [[ماده_4#شعبه _رهن]] پرداخت شد و یا نقداً/طی چک شماره [[ماده_4#شماره_چک_رهن]] بانک [[ماده_4#بانک_رهن]] شعبه [[ماده_4#شعبه _رهن]] در تاریخ [[ماده_4#تاریخ_رهن#date]] به موجر پرداخت خواهد شد . معادل مبلغ پرداختی به عنوان قرض الحسنه با انقضاء مدت اجاره و یا فسخ آن همزمان با تخلیه عین مستاجره به مستاجر مسترد خواهد شد."
            } ,
            new EmailTemplateItemModel()
            {
                name = "ماده 5: تسلیم مورد اجاره",
                body =
@"موجر مکلف است در تاریخ [[ماده_5#تاریخ_تسلیم_مورد_اجاره_(ریال)#date]] مورد اجاره را با تمام توابع و ملحقات و منضمات آن جهت استیفاء به مستاجر/ مستاجرین تسلیم کند."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 6: شرایط و آثار قرارداد",
                body =
@"6-1مستاجر نمی تواند از مورد اجاره بر خلاف منطور قرارداد )مسکونی، تجاری، اداری (استفاده نماید. مستاجر مکلف است به نحو متعارف از مورد اجاره استفاده نماید. 
6-2مستاجر حق استفاده از مورد اجاره را به نحو مباشرت دارد و بایستی شخصاً از مورد اجاره استفاده کند. علاوه بر این مستاجر حق انتقال و واگذاری مورد اجاره را به غیردارد/ندارد.در صورت تخلف و انتقال به غیر ،اعتبار اجاره منوط به تنفیذ مالک خواهد بوددر صورتیکه مستاجر مورد اجاره را به غیر بدون اذن مالک تسلیم کرده باشد شخص متصرف در صورت عدم تنفیذ در برابر مالک در حدود مقررات قانونی مسئول خواهد بود.
6-3موجر باید مالک یا متصرف قانونی یا قراردادی مورد اجاره باشد و در صورتیکه به عنوان ولایت، وصایت،وکالت، قیومیت ،اجاره با حق انتقال و از این قبیل اختیار اجاره دادن داشته باشد. بایستی اسناد و مدارک مثبت حق انتقال را ضمیمه کند. 
6-4 در صورتی که مستاجر از پرداخت اجاره بها بیش از یکماه تاخیر نماید،موجر میتواند قرارداد را فسخ و تخلیه مورد اجاره را از مراجع ذی صلاح بخواهد. 
6-5 پرداخت هزنه های مصرفی آب/ برق/گاز/ تلفن/شارژ/فاضلاب شهری بر عهده مستاجر است و باید در موعد تخلیه یا فسخ قبوض پرداختی را به مستاجر ارائه نماید. 
6-6 پرداخت هزینه نگهداری آپارتمان/مغازه ) حق شارژ و غیره (و همچنین افزایش احتمالی آن بر مبنای مصوب مسئول یا مسئولین ساختمان بر عهده مستاجر است. 
6-7 پرداخت هزینه تعمیرات و هزینه های کلی از قبیل نصب و راه اندازی به منظور بهره برداری از دستگاه تهویه، ،شوفاژ ،کولر ،آسانسور و شبکه آب و برق و گاز با مالک است و هزینه های جزئی مربوط به استفاده از مورد اجاره به عهده مستاجر است و نوع هزینه ها و میزان آن را عرف تعیین میکند. 
6-8 مالیات مستغلات و تعمیرات اساسی و عوارض شهرداری با موجر است و مالیات بردرآمد و مشاغل (تجاری،اداری) بر عهده مستاجر میباشد. 
6-9 در خصوص اماکن تجاری مبلغ [[ماده_6#مبلغ _سرقفلی_عدد_(ریال)#price]] ریال به حروف [[ماده_6#مبلغ _سرقفلی_حروف]]  ریال به عنوان حق سر قفلی توسط مستاجر به موجر تسلیم و پرداخت گردیده / نگردیده است. 
6-10 مستاجر مکلف است در زمان تخلیه ، مورد اجاره را به همان وضعی که تحویل گرفته به موجر تحویل داده و رسید دریافت نماید. در صورت حدوث خسارات نسبت ب عین مستاجره . مستاجر متعهد به جبران خسارت وارده خواهد بود. 
6-11 موجر ملزم است در زمان تخلیه نهایی و با تسویه حساب بدهی های زمان اجاره ،نسبت به استرداد قرض الحسنه دریافتی از مستاجر، با اخذ رسید اقدام نماید. 
6-12 در صورتیکه موجر نسبت به پرداخت هزینه هایی که موجب انتفاع مستاجر از ملک میباشد. اقدام نکند و به مستاجر اجازه انجام تعمیرات لازم ندهد مستاجر میتواند شخصاً نسبت به انجام تعمیرات مربوطه اقدام و هزینه های مربوطه را با موجر محاسبه کند . 
6-13 تمدید قرارداد اجاره فقط با توافق طرفین قبل از انقضاء مدت قرارداد ممکن است. در صورت تمدید قرارداد اجاره الحاقی با شرایط و تغییرات مورد توتفق بخش لا ینفکی از قرارداد اجاره خواهد بود. هرگاه موجر در طول مدت قرارداد اجاره ملک خود را به شخصی بفروشد باید قبلاً مالک جدید را از وجود مستأجر و قرارداد اجاره منعقده مطلع و منافع مستأجر را در نظر نگهدارد به نحوی که مستأجر متصرفی بتواند تا پایان مدت قرارداد از عین مستأجره استیفای منافع نماید. 
6-14 مستاجر مکلف است به محض اتمام مدت اجاره، عین مستاجره را بدون هیچ عذر و بهانه ای تخلیه و به موجر تسلیم نماید ،چنانچه مستاجر مورد اجاره را راس تاریخ انقضاء قرارداد تخلیه کامل ننماید و یا به هر دلیلی از تسلسن آن به موجر خودداری نماید موظف است روزانه مبلغ [[ماده_6#مبلغ _تاخییر_تخلیه_(ریال)#price]] ریال به عنوان اجرت المثل ابام تصرف بعد از اتمام قرارداد به موجر بپردازد و تهاتر خسارت ناشی از تخلیه (اجرت المثل) با مبلغ قرض الحسنه بلا اشکال است 
[[ماده_6#توضیحات_اضافه#textarea]]"
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 7: اسقاط خیارات",
                body =
@"کلیه اختیارات ولو اختیار غبن به استثناء اختیار تدلیس از طرفین ساقط گردید."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 8: مقررات ناظر",
                body =
@"این قرارداد در سایر موارد تابع مقررات قانون مدنی و قانون روابط موجر و مستاجر مصوب سال 1376 خواهد بود."
            },
            new EmailTemplateItemModel()
            {
                name = "ماده 9: نسخ و تصدیق قرارداد",
                body =
@"این قرارداد با علم و اطلاع و رضایت کامل موجر و مستاجر نسبت به مفاد و شروط آن در 9 ماده و نسخه برابر تنظیم شده است و به امضا طرفین رسیده و توسط دو شاهد تصدیق و امضا شده است."
            }
        };

        // Same lookup as for the sale template, keyed on the rent template's exact name.
        EmailTemplateModel rentItem = new EmailTemplateModel().Query()
          .Where("name", "اجاره نامه (پیشفرض)")
          .FirstOrDefault<EmailTemplateModel>();


        // Marks the row as type rent and loads the rent docx asset as its body.
        rentItem.update(new
        {
            type = "rent",
            body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\rent_1.docx"),
        });

        // Replaces the rent template's items with the clauses above.
        build(rentItem, rentItems);
    }

    /// <summary>
    /// For each clause it inserts an item holding only the name and template id, then scans the
    /// body for [[...]] placeholders. It replaces each placeholder with a JSON-serialized TempVar
    /// tagged with that item's id, and finally saves the rewritten body onto the item.
    /// </summary>
    protected void build(EmailTemplateModel item, List<EmailTemplateItemModel> items)
    {
        // Clears the template's previous items first, so a rerun replaces them instead of leaving
        // the old items beside the new ones.
        new EmailTemplateItemModel().Query().Where("email_template_id", item.id).Delete();

        foreach (EmailTemplateItemModel temp in items)
        {
            // InsertGet returns the stored row. Its id is needed as group_id in the placeholder
            // descriptors, which is why the body is only written at the end of this loop.
            var group = new EmailTemplateItemModel().InsertGet<EmailTemplateItemModel>(new
            {
                name = temp.name,
                email_template_id = item.id
            });

            // The non-greedy (.*?) makes each bracket pair its own match when several share a
            // line: "[[a#b]] x [[c#d]]" yields "a#b" and "c#d", not one span. Without
            // RegexOptions.Singleline, a placeholder cannot span a line break.
            string pattern = @"\[\[(.*?)\]\]";
            Regex regex = new Regex(pattern);

            string text = temp.body;

            // Matches come from the original body, while text is rewritten as the loop proceeds.
            var matches = regex.Matches(text);

            foreach (Match match in matches)
            {
                // Group 1 is the content between the brackets, kept in its underscore form as the
                // descriptor id.
                var id = match.Groups[1].Value;

                // Underscores become spaces and '#' splits the parts:
                // "ماده_3#مبلغ_چک_(ریال)#price" gives ["ماده 3", "مبلغ چک (ریال)", "price"]. Every
                // placeholder needs at least one '#', or reading arr[1] throws
                // IndexOutOfRangeException.
                var arr = id.Replace("_", " ").Split('#');

                var name = arr[0];
                var label = arr[1];
                var type = "text";

                // Two-part placeholders such as [[ماده_7#شهرستان]] keep the type text; a fourth
                // part, if present, is ignored.
                if (arr.Length >= 3)
                    type = arr[2];

                // The id keeps the raw bracket text, so it still matches the "[[" + id + "]]"
                // string searched for below.
                var data = new TempVar()
                {
                    type = type,
                    label = label,
                    group_id = group.id,
                    id = id,
                };

                text = text.Replace("[[" + id + "]]", "[[" + JsonSerializer.Serialize(data) + "]]");
            }

            // Stores the rewritten body on the item inserted above.
            group.update(new
            {
                body = text
            });
        }
    }

    /// <summary>
    /// Calls updateOrCreate once per default template. The first argument holds id -1 and the name;
    /// the second holds the name, Auth.userId and the matching docx asset as body. addTemps later
    /// finds these rows by name alone.
    /// </summary>
    public void UpOld()
    {

        new EmailTemplateModel().updateOrCreate<EmailTemplateModel>(
            new
            {
                id = -1,
                name = "اجاره نامه (پیشفرض)",
            },
            new
            {
                name = "اجاره نامه (پیشفرض)",
                user_id = Auth.userId,
                body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\rent_1.docx")
            });


        // Same call for the sale template, using the sale docx asset.
        new EmailTemplateModel().updateOrCreate<EmailTemplateModel>(
           new
           {
                id = -1,
                name = "مبایعه نامه (پیشفرض)",
           },
           new
           {
                name = "مبایعه نامه (پیشفرض)",
                user_id = Auth.userId,
                body = FileSystem.readAllBytesToString("Modules\\EmailTemplate\\Assets\\temps\\sale_1.docx")
           });
    }

    /// <summary>
    /// Empty, so rolling this migration back removes neither the templates nor their items.
    /// </summary>
    public override void Down()
    {
    }
}
