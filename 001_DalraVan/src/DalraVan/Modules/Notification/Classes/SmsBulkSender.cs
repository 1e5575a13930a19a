using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Model;

namespace DalraVan.Modules.Notification.Classes
{
    /// <summary>
    /// ارسال دسته‌جمعی پیامک (کمپین) — ارسال دسته‌ای (تا ۱۰۰ گیرنده در هر درخواست)
    /// یا تک‌به‌تک (وقتی پیام حاوی متغیر شخصی است).
    /// می‌توان فقط شماره‌هایِ ناموفق را دوباره فرستاد.
    /// </summary>
    public static class SmsBulkSender
    {
        /// <summary>
        /// Shared messages go out in slices of this size, so 250 recipients become three requests
        /// of 100, 100 and 50; a failed request counts its whole slice as failed.
        /// </summary>
        public const int BATCH_SIZE = 100;                 // سقف گیرنده در یک درخواست

        /// <summary>متغیرهای پیام شخصی + راهنمای نمایشی</summary>
        public static readonly Dictionary<string, string> vars = new Dictionary<string, string>
        {
            { "{name}",   "نام گیرنده" },
            { "{mobile}", "شماره گیرنده" }
        };

        private static readonly object runLock = new object();   // جلوگیری از اجرای همزمان دوباره

        /// <summary>آیا پیام شخصی است (شامل متغیر)؟</summary>
        public static bool isPersonal(string body)
        {
            // Any one placeholder makes the message personal, which switches run to one request
            // per recipient; body must not be null.
            return vars.Keys.Any(k => body.Contains(k));
        }

        /// <summary>جایگزینی متغیرها با مقدار گیرنده</summary>
        public static string render(string body, Recipient r)
        {
            // A blank or whitespace-only name becomes an empty string, and a null mobile becomes
            // empty rather than throwing.
            return body.Replace("{name}", string.IsNullOrWhiteSpace(r.Name) ? "" : r.Name.Trim())
                       .Replace("{mobile}", r.Mobile ?? "");
        }

        /// <summary>ایجاد کمپین در وضعیت انتظار (برای ارسال فوری یا زمان‌بندی)</summary>
        public static SmsCampaignModel createCampaign(string title, string body, List<Recipient> recipients, DateTime? scheduledAt = null)
        {
            var c = new SmsCampaignModel
            {
                title = title,
                body = body,
                status = SmsCampaignModel.STATUS_SCHEDULED,
                scheduled_at = scheduledAt,
                created_at = Carbon.Now()
            };
            c.setRecipients(recipients);
            c.save<SmsCampaignModel>();
            return c;
        }

        /// <summary>اجرای کمپین؛ progress هر بار صدا زده می‌شود (sent, failed, total)</summary>
        public static void run(SmsCampaignModel campaign, Action<int, int, int> progress = null, CancellationToken token = default(CancellationToken))
        {
            run(campaign, campaign.recipients(), progress, token);
        }

        /// <summary>اجرای گیرنده‌هایِ داده‌شده برای کمپین (امکان ارسال فقط بخشی از گیرنده‌ها)</summary>
        public static void run(SmsCampaignModel campaign, List<Recipient> recipients, Action<int, int, int> progress, CancellationToken token)
        {
            campaign.status = SmsCampaignModel.STATUS_SENDING;
            campaign.update(new { campaign.status });

            // Counters start from the stored totals, so a partial or retried run adds to the
            // campaign's previous sent and failed numbers.
            int sent = campaign.sent, failed = campaign.failed;
            // Progress reports total as the size of this list only, which for a retry is the
            // failed subset, not the whole campaign.
            int total = recipients.Count;

            // An exception stops the remaining recipients but is only logged; the counts so far
            // are still saved below and the status still becomes finished.
            try
            {
                if (isPersonal(campaign.body))
                {
                    // پیام شخصی → یک به یک (به‌ازای هر گیرنده متن خودش)
                    foreach (var r in recipients)
                    {
                        // Cancellation is checked before each send, so a message already in flight
                        // always completes and is counted.
                        if (token.IsCancellationRequested) break;
                        if (FarazsmsSms.text(r.Mobile, render(campaign.body, r), campaign.id, r.Name)) sent++; else failed++;
                        progress?.Invoke(sent, failed, total);
                        // The pause between requests is why a personal campaign of 1000 recipients
                        // takes at least 200 seconds.
                        Thread.Sleep(200);
                    }
                }
                else
                {
                    // پیام مشترک → دسته‌هایِ ۱۰۰ تایی
                    for (int i = 0; i < recipients.Count; i += BATCH_SIZE)
                    {
                        if (token.IsCancellationRequested) break;
                        var batch = recipients.Skip(i).Take(BATCH_SIZE).ToList();
                        if (FarazsmsSms.textMany(batch, campaign.body, campaign.id)) sent += batch.Count; else failed += batch.Count;
                        progress?.Invoke(sent, failed, total);
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
            }

            campaign.sent = sent;
            campaign.failed = failed;
            // Status 4 marks a cancelled run and 3 a completed one, including one that ended on a
            // caught exception.
            campaign.status = token.IsCancellationRequested ? SmsCampaignModel.STATUS_CANCELED : SmsCampaignModel.STATUS_DONE;
            campaign.update(new { campaign.sent, campaign.failed, campaign.status });
        }

        /// <summary>گیرنده‌هایِ پیامک‌های ناموفق یک کمپین</summary>
        public static List<Recipient> failedRecipients(SmsCampaignModel campaign)
        {
            var msgs = new SmsModel().Query().Where("campaign_id", campaign.id).Get<SmsModel>().ToList();
            // A number counts as delivered if any message in the campaign with that mobile has
            // status 2, so duplicates of a delivered number are skipped too.
            var okMobiles = new HashSet<string>(msgs.Where(e => e.status == 2).Select(e => e.mobile));
            return campaign.recipients().Where(r => !okMobiles.Contains(r.Mobile)).ToList();
        }

        /// <summary>ارسال دوباره‌ی فقط گیرنده‌هایِ ناموفق یک کمپین</summary>
        public static void retryFailed(SmsCampaignModel campaign, Action<int, int, int> progress = null)
        {
            var failedRecs = failedRecipients(campaign);
            // Only failed is reset; sent keeps its value so the retry's successes add to it, while
            // the new failures replace the old count.
            campaign.failed = 0;
            run(campaign, failedRecs, progress, default(CancellationToken));
        }

        /// <summary>بررسی کمپین‌هایِ زمان‌بندی‌شده و اجرای آنها (قفل = اجرای همزمان ندارد)</summary>
        public static void tick()
        {
            // A tick that finds a previous one still running returns at once instead of waiting,
            // so slow campaigns never stack up.
            if (!Monitor.TryEnter(runLock)) return;

            try
            {
                // بررسی یادآور خودکار
                SmsAutoReminder.run();

                var now = Carbon.Now();

                var due = new SmsCampaignModel()
                    .disableCacheConnection()
                    .Query()
                    .Where("status", SmsCampaignModel.STATUS_SCHEDULED)
                    .Get<SmsCampaignModel>()
                    .Where(c => c.scheduled_at != null && c.scheduled_at <= now)
                    .ToList();

                foreach (var c in due)
                {
                    // Due campaigns run one after another on this thread, so the lock is held for
                    // their whole duration.
                    run(c);
                }
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
            }
            finally
            {
                Monitor.Exit(runLock);
            }
        }
    }
}
