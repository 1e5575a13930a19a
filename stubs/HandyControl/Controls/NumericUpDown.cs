// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace HandyControl.Controls
{
    /// <summary>A number box (PART_TextBox) with up/down buttons (PART_Up, PART_Down); Value is kept
    /// within Minimum..Maximum.</summary>
    public class NumericUpDown : Control
    {
        private System.Windows.Controls.TextBox textBox;
        private ButtonBase upButton, downButton;

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).ShowValue(),
                (d, v) => ((NumericUpDown)d).Clamp((double)v)));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private double Clamp(double value) => Math.Max(Minimum, Math.Min(Maximum, value));

        public override void OnApplyTemplate()
        {
            if (textBox != null)
            {
                textBox.LostKeyboardFocus -= textBox_LostKeyboardFocus;
                textBox.KeyDown -= textBox_KeyDown;
            }
            if (upButton != null) upButton.Click -= upButton_Click;
            if (downButton != null) downButton.Click -= downButton_Click;
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as System.Windows.Controls.TextBox;
            upButton = GetTemplateChild("PART_Up") as ButtonBase;
            downButton = GetTemplateChild("PART_Down") as ButtonBase;
            if (textBox != null)
            {
                textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
                textBox.KeyDown += textBox_KeyDown;
            }
            if (upButton != null) upButton.Click += upButton_Click;
            if (downButton != null) downButton.Click += downButton_Click;
            ShowValue();
        }

        /// <summary>
        /// Steps by a fixed 1 in this stub; HandyControl's NumericUpDown steps by its Increment
        /// property.
        /// </summary>
        private void upButton_Click(object sender, RoutedEventArgs e) => Value += 1;

        private void downButton_Click(object sender, RoutedEventArgs e) => Value -= 1;

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => Commit();

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) Commit();
        }

        /// <summary>Reads the typed number (Latin or Persian digits); a bad entry shows the old value again.</summary>
        private void Commit()
        {
            if (double.TryParse(Digits.ToLatin(textBox.Text), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                Value = value;
            ShowValue();
        }

        private void ShowValue()
        {
            // Shows the bare value in invariant culture in this stub; HandyControl's NumericUpDown
            // formats it through its ValueFormat and DecimalPlaces properties.
            if (textBox != null) textBox.Text = Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    internal static class Digits
    {
        /// <summary>Persian (۰-۹) and Arabic-Indic (٠-٩) digits turned into 0-9.</summary>
        internal static string ToLatin(string text)
        {
            var chars = (text ?? "").ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= '۰' && chars[i] <= '۹') chars[i] = (char)('0' + chars[i] - '۰');
                else if (chars[i] >= '٠' && chars[i] <= '٩') chars[i] = (char)('0' + chars[i] - '٠');
            }
            return new string(chars);
        }
    }
}
