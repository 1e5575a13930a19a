/*
 * Sends the daily automatic birthday greeting and rent-end reminder SMS campaigns. Once the
 * configured hour has passed, run calls each feature whose setting is on, and each feature gathers
 * Recipient objects. sendOnce then cleans them and passes them to SmsBulkSender. A campaign title
 * encodes its date, and a title already stored is not sent again, so run can be called repeatedly.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Notification.Model;
using DalraVan.Modules.Setting.Model;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DalraVan.Modules.Notification.Classes
{
    ///<summary>ارسال خودکار روزانه پیامک تبریک تولد و یادآوری پایان اجاره</summary>
    public static class SmsAutoReminder
    {
        public const string KEY_BIRTHDAY = "sms_auto_birthday";
        public const string KEY_BIRTHDAY_TEXT = "sms_auto_birthday_text";
        public const string KEY_BIRTHDAY_HOUR = "sms_auto_birthday_hour";
        public const string KEY_RENT_END = "sms_auto_rent_end";
        public const string KEY_RENT_END_TEXT = "sms_auto_rent_end_text";
        public const string KEY_RENT_END_DAYS = "sms_auto_rent_end_days";

        public const string DEFAULT_BIRTHDAY_TEXT = "{name} عزیز، زادروزتان مبارک.";
        public const string DEFAULT_RENT_END_TEXT = "{name} عزیز، {days} روز تا پایان قرارداد اجاره\u200Cی شما باقی مانده است.";

        private static readonly PersianCalendar pc = new PersianCalendar();

        ///<summary>بررسی و ارسال پیامک\u200Cهای خودکار پس از ساعت تعیین شده</summary>
        public static void run()
        {
            try
            {
                DateTime now = Carbon.Now();

                int hour;
                // An unparsable hour setting falls back to 10; calls made before that hour return
                // without sending, and this gate covers both features.
                if (!int.TryParse(SettingModel.get(KEY_BIRTHDAY_HOUR, "10"), out hour)) hour = 10;
                if (now.Hour < hour) return;

                if (SettingModel.getBool(KEY_BIRTHDAY))
                    birthday(now);

                if (SettingModel.getBool(KEY_RENT_END))
                    rentEnd(now);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so an exception in birthday also skips
                // rentEnd for that call.
                BugReport.LogError(ex);
            }
        }

        ///<summary>اگر این کمپین خودکار قبلاً برای همین تاریخ ثبت شده باشد دیگر ارسال نمی\u200Cشود</summary>
        private static bool alreadySent(string title)
        {
            return new SmsCampaignModel().disableCacheConnection().Query()
                .Where("title", title).Get<SmsCampaignModel>().Any();
        }

        private static void sendOnce(string title, string body, List<Recipient> recipients)
        {
            // The title is the only deduplication key, and it is checked before any cleaning work
            // is done.
            if (alreadySent(title)) return;

            // Invalid, blacklisted and duplicate numbers are dropped before the campaign is
            // created.
            var clean = MobileHelper.clean(recipients, SmsBlacklistModel.all());
            var campaign = SmsBulkSender.createCampaign(title, body, clean.Items);
            SmsBulkSender.run(campaign);
        }

        //==========================================================================

        ///<summary>تولد مشتریان اجاره و فروش و مخاطبان دفترچه تلفن که تاریخ تولد دارند</summary>
        private static void birthday(DateTime now)
        {
            // Only today's Solar Hijri month and day are used, so a match recurs every year.
            int month = pc.GetMonth(now);
            int day = pc.GetDayOfMonth(now);
            var recipients = new List<Recipient>();

            //مستاجران و موجران و خریداران و فروشندگان
            foreach (var c in new RentCustomerModel().disableCacheConnection().Query().WhereNotNull("date_birth").Get<RentCustomerModel>())
            {
                // The source key becomes rent_ plus the row type, which matches RentCustomerSource
                // keys when the type is tenant or lessor.
                if (isBirthday(c.date_birth, month, day))
                    recipients.Add(new Recipient("rent_" + c.type, c.id, RentCustomerSource.customerName(c.full_name, c.name, c.family, c.company_name), MobileHelper.first(c.mobile, c.phone)));
            }

            foreach (var c in new SaleCustomerModel().disableCacheConnection().Query().WhereNotNull("date_birth").Get<SaleCustomerModel>())
            {
                if (isBirthday(c.date_birth, month, day))
                    recipients.Add(new Recipient("sale_" + c.type, c.id, RentCustomerSource.customerName(c.full_name, c.name, c.family, c.company_name), MobileHelper.first(c.mobile, c.phone)));
            }

            foreach (var p in new global::Modules.PhoneBook.Model.PhoneBookItem().disableCacheConnection().Query().WhereNotNull("date_birth").Get<global::Modules.PhoneBook.Model.PhoneBookItem>())
            {
                // Phone book birth dates are DateTime values; years up to 1900 are skipped, and
                // the rest are compared by Solar Hijri month and day.
                if (p.date_birth.Year > 1900 && pc.GetMonth(p.date_birth) == month && pc.GetDayOfMonth(p.date_birth) == day)
                    recipients.Add(PhoneBookSource.fromItem(p));
            }

            // The Solar Hijri date in the title makes this one birthday campaign per day for
            // alreadySent.
            string title = "تولد " + Carbon.convertToPersionOnlyDate(now, "yyyy-MM-dd");
            sendOnce(title, SettingModel.get(KEY_BIRTHDAY_TEXT, DEFAULT_BIRTHDAY_TEXT), recipients);
        }

        ///<summary>بررسی تاریخ زاد (شمسی YYYY/MM/DD) با تاریخ روز</summary>
        private static bool isBirthday(string value, int month, int day)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;

            // Persian digits are converted to ASCII before the value is split on slash, dash,
            // space or dot.
            string s = new string(value.Select(c => (c >= '۰' && c <= '۹') ? (char)('0' + (c - '۰')) : c).ToArray());
            var parts = s.Split(new[] { '/', '-', ' ', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3) return false;

            if (!int.TryParse(parts[0], out int y) || !int.TryParse(parts[1], out int m) || !int.TryParse(parts[2], out int d))
                return false;

            //تاریخ شمسی ذخیره شده
            if (y < 1700)
                return m == month && d == day;

            //تاریخ میلادی
            try
            {
                // Otherwise the value is read as a Gregorian year, month and day and then
                // converted; an impossible date throws and counts as no match.
                DateTime dt = new DateTime(y, m, d);
                return pc.GetMonth(dt) == month && pc.GetDayOfMonth(dt) == day;
            }
            catch { return false; }
        }

        //==========================================================================

        ///<summary>قراردادهای اجاره\u200Cای که دقیقاً N روز تا پایانشان مانده است</summary>
        private static void rentEnd(DateTime now)
        {
            int days;
            if (!int.TryParse(SettingModel.get(KEY_RENT_END_DAYS, "30"), out days)) days = 30;

            // {days} is filled in here once for all contracts, and any other placeholders are left
            // in the body.
            string body = SettingModel.get(KEY_RENT_END_TEXT, DEFAULT_RENT_END_TEXT).Replace("{days}", days.ToString());

            // All rents with a rent_date are loaded and filtered in memory, keeping those where
            // Carbon.diffDays between today's date and the rent date's date equals the setting
            // exactly.
            var rents = new RentModel().disableCacheConnection().Query().WhereNotNull("rent_date").Get<RentModel>()
                .Where(r => r.rent_date.HasValue && Carbon.diffDays(now.Date, r.rent_date.Value.Date) == days);

            foreach (var rent in rents)
            {
                var recipients = new RentCustomerModel().disableCacheConnection().Query()
                    .Where("rent_id", rent.id).Get<RentCustomerModel>()
                    .Select(e => new Recipient("rent_" + e.type, e.id, RentCustomerSource.customerName(e.full_name, e.name, e.family, e.company_name),
                        MobileHelper.first(e.mobile, e.phone)))
                    .ToList();

                // The title holds the rent id and the rent date, so each contract gets one
                // campaign for that date.
                string title = "پایان اجاره #" + rent.id + " " + Carbon.convertToPersionOnlyDate(rent.rent_date.Value, "yyyy-MM-dd");
                sendOnce(title, body, recipients);
            }
        }
    }
}
