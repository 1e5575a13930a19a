/*
 * Runs a background crawl loop for active subscription rows. When switched on, it groups the rows
 * with divar_status set by city, zone and request types, and crawls each group in turn. It then
 * recounts the matches for every active row and turns off any row over its limit. Each pass
 * schedules the next one itself. A shared generation counter stops an older chain of passes from
 * rescheduling after the loop is switched off and on again.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.EstateSubscription.Views;
using HandyControl.Tools.Extension;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DalraVan.Modules.EstateSubscription.Classes
{
    public class CrawlRun
    {
        public static bool isRun = false;
        protected static DispatcherTimer timer = null;
        /// <summary>
        /// Bumped on each switch-on; a pass reschedules only if the value it captured still
        /// matches, so a quick off/on leaves one chain rather than two.
        /// </summary>
        private static volatile int generation = 0;

        public static bool toggle()
        {
            isRun = !isRun;
            if (isRun)
            {
                generation++;
                // Fired before the first pass so listeners refresh counts right away.
                Event.fire("set_count_crawl");
                Task.Run(run);
            }

            return isRun;
        }


        protected static async Task run()
        {
            int gen = generation;
            try
            {
                await runCheckRequestCustomer();
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
                if (isRun)
                {
                    await Task.Delay(10 * 1000);
                    // After a failure, retry in 10 seconds, but only if still on and not
                    // superseded by a newer toggle.
                    if (gen == generation) Task.Run(run);
                }
            }
        }


        protected static async Task runCheckRequestCustomer()
        {
            CoreHelper.debug("start runCheckRequestCustomer");
            int gen = generation;

            // Grouping gives one row per distinct city, zone and request-type combination, so
            // subscriptions sharing a combination are crawled once.
            var items = new CustomerCommunicationModel().disableCacheConnection().Query().Where("divar_status", true).Select("estate_city_id", "estate_zone_id", "request_type", "request_type2").GroupBy("estate_city_id", "estate_zone_id", "request_type", "request_type2").Get<CustomerCommunicationModel>();

            if (items.Count() == 0)
            {
                if (isRun)
                {
                    // No active rows: poll again in 10 seconds instead of the usual 2.
                    await Task.Delay(10 * 1000);
                    if (gen == generation) Task.Run(run);
                }
                return;
            }

            foreach (var item in items)
            {
                await new DivarCrawl().loop(item);
            }

            new CustomerCommunicationModel().disableCacheConnection().Query().Where("divar_status", true).Get<CustomerCommunicationModel>().ForEach(item =>
            {
                // Example: a count of 120 with divar_limit 100 turns the row off, dropping it from
                // the next grouping query; a count of exactly 100 keeps it active.
                item.divar_count = EstateSubscriptionItems.getQuery(item).Count<int>();
                if (item.divar_count > item.divar_limit)
                {
                    item.divar_status = false;
                }

                item.save<CustomerCommunicationModel>();
            });

            Event.fire("set_count_crawl");

            if (isRun)
            {
                await Task.Delay(2 * 1000);
                if (gen == generation) Task.Run(run);
            }

            CoreHelper.debug("end runCheckRequestCustomer");
        }
    }
}
