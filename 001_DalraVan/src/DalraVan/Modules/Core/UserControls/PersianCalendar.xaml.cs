/*
 * A WPF control that shows one Persian-calendar month as a grid of day cells. The constructor
 * binds pageData and schedules init on a task after 200 ms. init resets the month offset and calls
 * build, and the previous, next and today buttons change that offset and rebuild. build loads the
 * month's events from a per-year JSON file and fills a list of anonymous cell objects. It then
 * raises eventBuild and hands the label and ItemsSource updates to CoreHelper.ui. Badges come from
 * the badgeAction subscriber, and a clicked cell's object is passed to eventClickDay.
 */
using DalraVan.Modules.Core.Classes;
using MD.PersianDateTime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalraVan.Modules.Core.UserControls
{
    /// <summary>
    /// Interaction logic for PersianCalendar.xaml
    /// </summary>
    public partial class PersianCalendar : UserControl
    {
        public PersianCalendar()
        {
            this.DataContext = pageData;

            InitializeComponent();

            // The continuation runs on a thread-pool thread, so init and build start off the UI
            // thread.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(200)).ContinueWith(task => init());
        }

        protected CurrentPageData pageData = new CurrentPageData();

        protected void init()
        {
            currentMonth = 0;
            currentDate = DateTime.Today;

            this.build();
        }

        private int currentMonth;
        private DateTime currentDate;

        public List<DateItemData> events = new List<DateItemData>();

        private void items_size_change(object sender, SizeChangedEventArgs e)
        {
            // Seven cells per week row, less one pixel each. An ActualWidth of 700 gives 99.
            pageData.itemWidth = (float)(items.ActualWidth / 7) - 1;
            this.DataContext = pageData;
        }

        private void onPrevMonth(object sender, RoutedEventArgs e)
        {
            // currentMonth is an offset in months from today's month, so -1 shows the previous
            // month.
            currentMonth = currentMonth - 1;
            this.build();
        }

        private void onNextMonth(object sender, RoutedEventArgs e)
        {
            currentMonth = currentMonth + 1;
            this.build();
        }

        private void onToday(object sender, RoutedEventArgs e)
        {
            currentMonth = 0;
            this.build();
        }

        protected void setCurrentEvents(PersianDateTime current)
        {
            // Events come from the JSON file named after the shown year, under the key m plus the
            // month number, e.g. m7. If the file is absent, the list stays empty.
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\Modules\Core\Assets\date\" + current.Year.ToString() + ".json";
            events = new List<DateItemData>();
            if (File.Exists(fileName))
            {
                string jsonFile = File.ReadAllText(fileName);
                Dictionary<string, List<DateItemData>> items = JsonSerializer.Deserialize<Dictionary<string, List<DateItemData>>>(jsonFile)!;
                events = items["m" + current.Month.ToString()];
            }
        }

        public event Func<PersianDateTime, BadgeModel>? badgeAction;

        /// <summary>
        /// Without a subscriber, an empty BadgeModel is returned. With several subscribers, the
        /// delegate call returns the value of the last one.
        /// </summary>
        protected BadgeModel getBadge(PersianDateTime date)
        {
            if (badgeAction is not null)
            {
                return badgeAction(date);
            }
            return new BadgeModel();
        }


        public event Action<PersianCalendar, object>? eventClickDay;

        public event Action<PersianCalendar>? eventBuild;

        public void build()
        {
            DateTime now = Carbon.Now();
            PersianDateTime persionCurrent = Carbon.convertToPersion(now).AddMonths(currentMonth);
            PersianDateTime current = persionCurrent;
            this.setCurrentEvents(persionCurrent);
            // The previous month's last day, which the leading filler cells count back from.
            current = current.AddMonths(-1);
            current = new PersianDateTime(current.Year, current.Month, current.GetMonthDays);
            pageData.persionCurrent = (DateTime)persionCurrent;
            System.Globalization.PersianCalendar currentCalendar = new System.Globalization.PersianCalendar();
            DateTime currentD = new DateTime(now.Year, now.Month, 1);
            PersianDateTime dtp = new PersianDateTime(persionCurrent.Year, persionCurrent.Month, 1);
            // The weekday of day 1, taken as an integer, is the number of filler cells placed
            // before it.
            Int32 numb_start = (Int32)dtp.PersianDayOfWeek;
            Int32 numb_end = dtp.GetMonthDays;
            List<dynamic> calendar = [];

            DateTime now2 = Carbon.Now();

            // Example: a weekday value of 3 and 31 days give i from 1 to 34. Cells 1 to 3 hold the
            // previous month's last three days, and cells 4 to 34 hold days 1 to 31.
            for (int i = 1; i <= numb_end + numb_start; i++)
            {

                if (i <= numb_start)
                {
                    PersianDateTime p = current.AddDays(-numb_start + i);

                    calendar.Add(new
                    {
                        color = "#FFF1F1F1",
                        displayDay = "inactive",
                        datetime = p,
                        number = p.Day,
                        Class = "",
                        events = new List<DateItemData>(),
                        badge = getBadge(p)
                    });
                }
                else if (i <= numb_end + numb_start)
                {
                    int day = i - numb_start;
                    PersianDateTime p = new PersianDateTime(persionCurrent.Year, persionCurrent.Month, day);

                    var holidays = events
                        .Where(q => q.isHoliday)
                        .Where(q => !q.isDisable)
                        .Where(q => q.day == day);

                    // Marked today only when the day, month and year all match the current date
                    // under the .NET Persian calendar.
                    string Class = p.Day == currentCalendar.GetDayOfMonth(now2) && p.Month == currentCalendar.GetMonth(now2) && p.Year == currentCalendar.GetYear(now2) ? "today" : "";

                    bool isHolyday = holidays.Any();

                    // A Friday is red even with no holiday entry. Other days need an enabled entry
                    // flagged as a holiday.
                    if (p.PersianDayOfWeek == PersianDayOfWeek.Friday)
                    {
                        isHolyday = true;
                    }

                    string bgcolor = "#f9f9f9";
                    if (Class != "")
                    {
                        bgcolor = "#ddffea";
                    }

                    string color = "#FF000000";
                    if (isHolyday)
                    {
                        color = "#f00";
                    }

                    // number is the grid position and day is the day of the month. The events list
                    // includes every entry for that day, holiday or not.
                    calendar.Add(new
                    {
                        color = bgcolor,
                        holyDay = color,
                        Class,
                        day,
                        number = i,
                        events = events.Where(q => q.day == day).ToList(),
                        datetime = p,
                        badge = getBadge(p)
                    });
                }
                else
                {
                    calendar.Add(new
                    {
                        color = "#FFF1F1F1",
                        displayDay = "inactive",
                        events = new List<DateItemData>(),
                        day = (currentCalendar.AddMonths(currentD, 1) + TimeSpan.FromDays(i - numb_end - numb_start)).Day,
                        number = i
                    });
                }
            }

            // Subscribers run before the new cells are assigned to ItemsSource.
            if (eventBuild is not null)
            {
                eventBuild.Invoke(this);
            }

            CoreHelper.ui(() =>
            {
                currentDataLabel.Text = persionCurrent.Year.ToString() + "/" + persionCurrent.Month.ToString() + "/" + persionCurrent.Day.ToString();

                currentMonthLabel.Text = persionCurrent.MonthName;

                items.ItemsSource = calendar;
            });
        }

        private void btn_day_click(object sender, MouseButtonEventArgs e)
        {
            // The clicked Border's DataContext is the anonymous cell object built in build.
            Border a = sender as Border;
            var b = a!.DataContext;

            if (eventClickDay is not null)
            {
                eventClickDay.Invoke(this, b);
            }
        }
    }
}
