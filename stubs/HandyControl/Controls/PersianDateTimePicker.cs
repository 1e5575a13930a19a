// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HandyControl.Controls
{
    /// <summary>Shows SelectedDateTime as a Persian (solar hijri) date "yyyy-MM-dd HH:mm:ss" in its
    /// PART_TextBox and reads a typed date back (time optional, empty text = no date).</summary>
    public class PersianDateTimePicker : Control
    {
        private WatermarkTextBox textBox;

        static PersianDateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PersianDateTimePicker), new FrameworkPropertyMetadata(typeof(PersianDateTimePicker)));
        }

        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            nameof(SelectedDateTime), typeof(DateTime?), typeof(PersianDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PersianDateTimePicker)d).ShowDate()));

        public DateTime? SelectedDateTime
        {
            get => (DateTime?)GetValue(SelectedDateTimeProperty);
            set => SetValue(SelectedDateTimeProperty, value);
        }

        public override void OnApplyTemplate()
        {
            if (textBox != null)
            {
                textBox.LostKeyboardFocus -= textBox_LostKeyboardFocus;
                textBox.KeyDown -= textBox_KeyDown;
            }
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as WatermarkTextBox;
            if (textBox != null)
            {
                textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
                textBox.KeyDown += textBox_KeyDown;
            }
            ShowDate();
        }

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => Commit();

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) Commit();
        }

        /// <summary>Numbers in the text are year, month, day[, hour, minute, second]; a date that
        /// does not exist shows the old value again.</summary>
        private void Commit()
        {
            var parts = Regex.Matches(Digits.ToLatin(textBox.Text), "[0-9]+").Cast<Match>().Select(m => m.Value).ToArray();
            try
            {
                if (parts.Length == 0)
                    SelectedDateTime = null;
                else if (parts.Length >= 3)
                {
                    var n = parts.Select(int.Parse).Concat(new[] { 0, 0, 0 }).ToArray();
                    SelectedDateTime = new PersianCalendar().ToDateTime(n[0], n[1], n[2], n[3], n[4], n[5], 0);
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is OverflowException)
            {
            }
            ShowDate();
        }

        private void ShowDate()
        {
            if (textBox == null) return;
            var calendar = new PersianCalendar();
            if (SelectedDateTime is not DateTime date || date < calendar.MinSupportedDateTime)
            {
                textBox.Text = "";
                return;
            }
            textBox.Text = string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
                calendar.GetYear(date), calendar.GetMonth(date), calendar.GetDayOfMonth(date),
                date.Hour, date.Minute, date.Second);
        }
    }
}
