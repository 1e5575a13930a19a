/*
 * Supplies tutorial guides for the notification screens, keyed by a screen identifier: the SMS
 * log, the campaign list and the bulk-send form. Each entry is a single guide that TutorialBuilder
 * builds from a list of steps. Each step pairs a title and explanatory text with the name of a
 * control on that screen.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Notification.Tutorial
{
    public static class NotificationTutorial
    {
        /// <summary>
        /// Builds a new dictionary on every call. Keys must stay unique, because a repeated key in
        /// a collection initializer throws ArgumentException when the dictionary is built.
        /// </summary>
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            return new()
            {
                {
                    "SmsIndex",
                    TutorialBuilder.single(
                        "پیامک‌ها",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "پیامک‌ها",
                                "سوابق پیامک‌های ارسالی به مالکان و مشتریان اینجا نگهداری می‌شود.",
                                "itemsGrid"
                            )
                        )
                    )
                },
                {
                    "SmsCampaignIndex",
                    TutorialBuilder.single(
                        "ارسال گروهی پیامک",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "ارسال‌های گروهی",
                                "هر ارسال گروهی یا خودکار اینجا با تعداد موفق و ناموفق ثبت می‌شود. با «ارسال مجدد ناموفق‌ها» فقط به کسانی که پیامک به دستشان نرسیده دوباره ارسال می‌شود.",
                                "itemsGrid"
                            )
                        )
                    )
                },
                {
                    "SmsBulkSend",
                    TutorialBuilder.single(
                        "ارسال گروهی پیامک",
                        TutorialBuilder.list(
                            TutorialBuilder.step(
                                "منبع مخاطبان",
                                "یکی از بخش‌ها (مالکان، مستاجران، موجران، درخواست‌ها، دفترچه تلفن) یا یک گروه ذخیره‌شده را انتخاب کنید و به لیست اضافه کنید. شماره‌های تکراری و نامعتبر خودکار حذف می‌شوند.",
                                "input_source"
                            ),
                            TutorialBuilder.step(
                                "گیرندگان",
                                "تیک هر نفر را که نمی‌خواهید بردارید. می‌توانید انتخاب‌شده‌ها را به‌عنوان گروه ذخیره کنید.",
                                "itemsGrid"
                            ),
                            TutorialBuilder.step(
                                "متن پیام",
                                "با دکمه‌ی «نام گیرنده» متن برای هر نفر شخصی می‌شود. تعداد پیامک زیر متن نمایش داده می‌شود.",
                                "input_body"
                            )
                        )
                    )
                }
            };
        }
    }
}
