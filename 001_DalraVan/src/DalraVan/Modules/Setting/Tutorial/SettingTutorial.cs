/*
 * Supplies the step-by-step help content for the settings page as a map from page class name to
 * its guides. The GlobalSettingForm entry holds three guides, general, sms and network, each with
 * an id, a Persian title, a subtitle and a list of steps. Most steps carry a third string that
 * matches the name of a control the form's code-behind uses, such as input_currency or
 * api_server_enable; the first step has none.
 */
using DalraVan.Modules.Tutorial.Classes;

namespace DalraVan.Modules.Setting.Tutorial;

/// <summary>
/// آموزش گام‌به‌گام بخش تنظیمات — کلید: نام صفحه.
/// </summary>
public static class SettingTutorial
{
    /// <summary>
    /// Builds a fresh dictionary on each call, so every caller gets its own instance.
    /// </summary>
    public static Dictionary<string, List<Modules.Tutorial.Model.TutorialGuide>> items()
    {
        // The key must stay equal to the page's class name, and each control name must follow
        // renames in GlobalSettingForm, since nothing here checks them. btn_network and
        // input_share_data (inside box_share_data) are listed here, although the form collapses
        // those controls unless the license type is network.
        return new Dictionary<string, List<Modules.Tutorial.Model.TutorialGuide>> {

            {
                // همان نام کلاس Page
                "GlobalSettingForm",
                TutorialBuilder.guides(

                    TutorialBuilder.guide( "general", "تنظیمات عمومی", "ورود، واحد پول، اندازه‌ی نمایش و آموزش", TutorialBuilder.list(

                        TutorialBuilder.step( "تنظیمات برنامه",
                            "رفتار کلی برنامه از این صفحه تنظیم می‌شود. بعد از هر تغییر، حتماً دکمه‌ی ذخیره را بزنید." ),

                        TutorialBuilder.step( "صفحه‌ی ورود",
                            "تعیین کنید هنگام اجرای برنامه، ورود با نام کاربری خواسته شود یا نه.",
                            "input_login_page" ),

                        TutorialBuilder.step( "واحد پول",
                            "واحد پول نمایش مبالغ (تومان یا ریال) را انتخاب کنید.",
                            "input_currency" ),

                        TutorialBuilder.step( "اندازه‌ی نمایش",
                            "اگر متن‌ها برای شما ریز یا درشت است، بزرگ‌نمایی برنامه را از اینجا تغییر دهید.",
                            "label_window_size" ),

                        TutorialBuilder.step( "آموزش گام‌به‌گام",
                            "نمایش خودکار آموزش را می‌توانید خاموش کنید، یا با دکمه‌ی کناری همه‌ی آموزش‌ها را دوباره فعال کنید.",
                            "input_tutorial_auto" )
                    ) ),
                    TutorialBuilder.guide( "sms", "پیامک و تلگرام", "اتصال سرویس پیامکی و کانال تلگرام", TutorialBuilder.list(

                        TutorialBuilder.step( "سرویس پیامک",
                            "برای ارسال پیامک به مالکان و مشتریان، توکن سرویس پیامکی خود را اینجا وارد کنید.",
                            "farazsms_token" ),

                        TutorialBuilder.step( "ربات تلگرام",
                            "برای ارسال خودکار فایل‌ها به کانال، ابتدا یک ربات بسازید و توکن آن را اینجا بگذارید.",
                            "telegram_bot_token" ),

                        TutorialBuilder.step( "نام کانال",
                            "نام کانالی که فایل‌ها باید در آن منتشر شوند را وارد کنید.",
                            "telegram_channel_name" ),

                        TutorialBuilder.step( "آدرس نمایش",
                            "تعیین کنید در پیام تلگرام چه لینکی برای مشاهده‌ی ملک قرار بگیرد.",
                            "telegram_url" )
                    ) ),
                    TutorialBuilder.guide( "network", "شبکه و اشتراک اطلاعات", "کار چند سیستم روی یک پایگاه داده", TutorialBuilder.list(

                        TutorialBuilder.step( "حالت شبکه",
                            "اگر چند سیستم در دفتر روی یک پایگاه داده کار می‌کنند، تنظیمات شبکه را از این بخش انجام دهید.",
                            "btn_network" ),

                        TutorialBuilder.step( "اشتراک‌گذاری اطلاعات",
                            "با فعال کردن این گزینه، فایل‌های شما برای همکاران قابل مشاهده می‌شود.",
                            "input_share_data" ),

                        TutorialBuilder.step( "سرور API",
                            "برای اتصال برنامه‌های دیگر (مثل اپلیکیشن موبایل) به این سیستم، سرور API را روشن کنید.",
                            "api_server_enable" )
                    ) )
                )
            }

        };
    }
}
