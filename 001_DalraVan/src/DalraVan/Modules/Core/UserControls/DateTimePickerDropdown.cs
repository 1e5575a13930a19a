/*
 * A dropdown date-and-time picker that shows a nullable SelectedDate as five text boxes (year,
 * month, day, hour, minute) and a summary line. Data moves both ways. A property change rewrites
 * the boxes through UpdateUIFromSelectedDate and raises the bubbling SelectedDateChanged event.
 * Typing, Enter, auto-advance on full fields and loss of focus clamp month and day, then parse the
 * boxes back into SelectedDate through UpdateSelectedDate. Both paths share the _updatingUI flag,
 * and the Show* properties only show or collapse single boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.CodeDom.Compiler;
using System.Windows.Markup;

namespace DalraVan.Modules.Core.UserControls
{
    public partial class DateTimePickerDropdown : UserControl
    {
        /// <summary>
        /// True only inside the try of UpdateUIFromSelectedDate. The finally clears it even if a
        /// text write throws.
        /// </summary>
        private bool _updatingUI;

        public DateTimePickerDropdown()
        {
            InitializeComponent();
            // The boxes are filled once on Loaded, so the default null date shows the placeholder
            // even when SelectedDate never changes and no change callback runs.
            this.Loaded += DateTimePickerDropdown_Loaded;
        }

        private void DateTimePickerDropdown_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateUIFromSelectedDate();
        }

        /// <summary>
        /// Nullable, null by default, and two-way by default, so a binding written without Mode
        /// still pushes typed dates back to its source.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DateTimePickerDropdown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDateChanged));

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public static readonly RoutedEvent SelectedDateChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble,
                typeof(EventHandler<SelectionChangedEventArgs>), typeof(DateTimePickerDropdown));

        public event EventHandler<SelectionChangedEventArgs> SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }

        /// <summary>
        /// Dependency property callbacks run only when the stored value really changes. The
        /// callback refreshes the boxes and summary, then raises the event with empty added and
        /// removed lists, so handlers must read SelectedDate themselves.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (DateTimePickerDropdown)d;
            ctrl.UpdateUIFromSelectedDate();
            ctrl.RaiseEvent(new SelectionChangedEventArgs(SelectedDateChangedEvent, new object[0], new object[0]));
        }

        /// <summary>
        /// All five Show* flags default to true and share OnVisibilityChanged, which re-applies
        /// every flag at once.
        /// </summary>
        public static readonly DependencyProperty ShowYearProperty =
            DependencyProperty.Register("ShowYear", typeof(bool), typeof(DateTimePickerDropdown), new PropertyMetadata(true, OnVisibilityChanged));
        
        public bool ShowYear
        {
            get { return (bool)GetValue(ShowYearProperty); }
            set { SetValue(ShowYearProperty, value); }
        }

        public static readonly DependencyProperty ShowMonthProperty =
            DependencyProperty.Register("ShowMonth", typeof(bool), typeof(DateTimePickerDropdown), new PropertyMetadata(true, OnVisibilityChanged));
        
        public bool ShowMonth
        {
            get { return (bool)GetValue(ShowMonthProperty); }
            set { SetValue(ShowMonthProperty, value); }
        }

        public static readonly DependencyProperty ShowDayProperty =
            DependencyProperty.Register("ShowDay", typeof(bool), typeof(DateTimePickerDropdown), new PropertyMetadata(true, OnVisibilityChanged));
        
        public bool ShowDay
        {
            get { return (bool)GetValue(ShowDayProperty); }
            set { SetValue(ShowDayProperty, value); }
        }

        public static readonly DependencyProperty ShowHourProperty =
            DependencyProperty.Register("ShowHour", typeof(bool), typeof(DateTimePickerDropdown), new PropertyMetadata(true, OnVisibilityChanged));
        
        public bool ShowHour
        {
            get { return (bool)GetValue(ShowHourProperty); }
            set { SetValue(ShowHourProperty, value); }
        }

        public static readonly DependencyProperty ShowMinuteProperty =
            DependencyProperty.Register("ShowMinute", typeof(bool), typeof(DateTimePickerDropdown), new PropertyMetadata(true, OnVisibilityChanged));
        
        public bool ShowMinute
        {
            get { return (bool)GetValue(ShowMinuteProperty); }
            set { SetValue(ShowMinuteProperty, value); }
        }

        private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerDropdown)d).UpdateVisibility();
        }

        /// <summary>
        /// Collapsed takes no layout space. A hidden year, month or day box is still read by
        /// UpdateSelectedDate, which needs all three to parse.
        /// </summary>
        private void UpdateVisibility()
        {
            YearTextBox.Visibility = ShowYear ? Visibility.Visible : Visibility.Collapsed;
            MonthTextBox.Visibility = ShowMonth ? Visibility.Visible : Visibility.Collapsed;
            DayTextBox.Visibility = ShowDay ? Visibility.Visible : Visibility.Collapsed;
            HourTextBox.Visibility = ShowHour ? Visibility.Visible : Visibility.Collapsed;
            MinuteTextBox.Visibility = ShowMinute ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Rewriting the text here raises TextChanged on each box, which can move focus; parsing
        /// is skipped meanwhile, so the property does not change a second time.
        /// </summary>
        private void UpdateUIFromSelectedDate()
        {
            _updatingUI = true;
            try
            {
                if (SelectedDate.HasValue)
                {
                    var date = SelectedDate.Value;
                    // Year is written unpadded and the rest are padded, e.g. 2024-03-05 09:07
                    // gives 2024, 03, 05, 09, 07. Full-length writes still reach the TextChanged
                    // handlers, which may move focus or clamp the month, but their
                    // UpdateSelectedDate call returns early.
                    YearTextBox.Text = date.Year.ToString();
                    MonthTextBox.Text = date.Month.ToString("D2");
                    DayTextBox.Text = date.Day.ToString("D2");
                    HourTextBox.Text = date.Hour.ToString("D2");
                    MinuteTextBox.Text = date.Minute.ToString("D2");
                }
                else
                {
                    // With no date every box is emptied, and UpdateDisplayText below shows the
                    // placeholder.
                    YearTextBox.Clear();
                    MonthTextBox.Clear();
                    DayTextBox.Clear();
                    HourTextBox.Clear();
                    MinuteTextBox.Clear();
                }
            }
            finally
            {
                _updatingUI = false;
            }
            UpdateDisplayText();
        }

        /// <summary>
        /// Builds the date from the boxes. Year, month and day must all parse, or the date becomes
        /// null. Hour and minute default to 0 when they don't parse, and seconds are always 0.
        /// </summary>
        private void UpdateSelectedDate()
        {
            if (_updatingUI) return;
            if (!int.TryParse(YearTextBox.Text, out int y) ||
                !int.TryParse(MonthTextBox.Text, out int m) ||
                !int.TryParse(DayTextBox.Text, out int d))
            {
                // If a date was held before, the change callback then clears all five boxes,
                // including any text typed so far.
                SelectedDate = null;
                return;
            }

            // Clamped rather than rejected, e.g. hour "75" becomes 23 and an empty hour becomes 0.
            int h = int.TryParse(HourTextBox.Text, out int hh) ? Math.Max(0, Math.Min(23, hh)) : 0;
            int min = int.TryParse(MinuteTextBox.Text, out int mm) ? Math.Max(0, Math.Min(59, mm)) : 0;

            try
            {
                // The constructor throws for impossible values such as year 0, month 13 or 31
                // February, and the catch turns that into null. A successful set rewrites the
                // boxes in padded form, e.g. hour "7" becomes "07".
                SelectedDate = new DateTime(y, m, d, h, min, 0);
            }
            catch
            {
                SelectedDate = null;
            }
        }

        private void UpdateDisplayText()
        {
            if (SelectedDate.HasValue)
            {
                // Three spaces separate date and time, e.g. 2024/03/05   09:07. In a custom format
                // "/" is the current culture's date separator.
                DisplayText.Text = SelectedDate.Value.ToString("yyyy/MM/dd   HH:mm");
            }
            else
            {
                // Placeholder text shown when no date is set.
                DisplayText.Text = "انتخاب تاریخ و زمان";
            }
        }

        /// <summary>
        /// Each typed chunk must parse as an integer, so only ASCII digits get through from the
        /// keyboard.
        /// </summary>
        private void Numeric_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !int.TryParse(e.Text, out _);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter advances like a completed field and commits, since MoveToNextField ends with
            // UpdateSelectedDate. On the minute box it only commits.
            if (e.Key == Key.Return)
            {
                MoveToNextField(sender as TextBox);
            }
        }

        private void YearTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Advances after the fourth year digit, e.g. typing 2024 moves focus to the month box.
            if (YearTextBox.Text.Length == 4) MoveToNextField(YearTextBox);
        }

        private void MonthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // On the second digit the month is clamped, e.g. "00" becomes "01" and "15" becomes
            // "12". Writing the clamped text re-enters this handler once, which then finds a valid
            // month.
            if (MonthTextBox.Text.Length == 2)
            {
                ValidateMonth();
                MoveToNextField(MonthTextBox);
            }
        }

        private void DayTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DayTextBox.Text.Length == 2) MoveToNextField(DayTextBox);
        }

        private void TimeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the hour box auto-advances here, so text changes in the minute box do nothing
            // in this handler.
            if (sender == HourTextBox && HourTextBox.Text.Length == 2) MoveToNextField(HourTextBox);
        }

        private void MoveToNextField(TextBox current)
        {
            // Fields are told apart by their Tag text. A box with any other tag, such as minute,
            // moves no focus but still commits below.
            switch (current?.Tag?.ToString())
            {
                case "Year":
                    MonthTextBox.Focus();
                    break;
                case "Month":
                    // The day is clamped against the month just entered, e.g. day 31 with month 04
                    // of a valid year becomes 30.
                    ValidateDay();
                    DayTextBox.Focus();
                    break;
                case "Day":
                    HourTextBox.Focus();
                    break;
                case "Hour":
                    MinuteTextBox.Focus();
                    break;
            }
            // Commits on every advance, so SelectedDate updates as soon as year, month and day all
            // parse.
            UpdateSelectedDate();
        }

        private void ValidateMonth()
        {
            if (int.TryParse(MonthTextBox.Text, out int m))
            {
                // Empty or unparsable month text is left as it is.
                if (m < 1) MonthTextBox.Text = "01";
                if (m > 12) MonthTextBox.Text = "12";
            }
        }

        private void ValidateDay()
        {
            // Needs a year in 1–9999 and a month in 1–12, the range DaysInMonth accepts. Otherwise
            // the day is left untouched.
            if (!int.TryParse(YearTextBox.Text, out int y) || !int.TryParse(MonthTextBox.Text, out int m)) return;
            if (y < 1 || y > 9999 || m < 1 || m > 12) return;
            // E.g. year 2024, month 02 gives 29, so day 30 is rewritten to 29. Year 2023 gives 28.
            int maxDays = DateTime.DaysInMonth(y, m);
            if (int.TryParse(DayTextBox.Text, out int d))
            {
                if (d < 1) DayTextBox.Text = "01";
                if (d > maxDays) DayTextBox.Text = maxDays.ToString("D2");
            }
        }

        /// <summary>
        /// Each lost-focus handler clamps what its field affects before it commits. The year can
        /// change February's length, the month runs both checks, and the day only its own range.
        /// </summary>
        private void YearTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidateDay();
            UpdateSelectedDate();
        }

        private void MonthTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidateMonth();
            ValidateDay();
            UpdateSelectedDate();
        }

        private void DayTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidateDay();
            UpdateSelectedDate();
        }

        /// <summary>
        /// Time boxes need no validation here because UpdateSelectedDate clamps hour and minute
        /// itself.
        /// </summary>
        private void TimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateSelectedDate();
        }

        private void HeaderBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the header toggles the popup open or closed.
            DropdownPopup.IsOpen = !DropdownPopup.IsOpen;
        }

        private void DropdownPopup_Closed(object sender, EventArgs e)
        {
        }

        private void TodayButton_Click(object sender, RoutedEventArgs e)
        {
            // Local time is kept with its seconds, although the boxes show only minutes, so a
            // later parse from the boxes drops the seconds. The setter already refreshes the boxes
            // through the change callback.
            SelectedDate = DateTime.Now;
            UpdateUIFromSelectedDate();
        }
    }
}
