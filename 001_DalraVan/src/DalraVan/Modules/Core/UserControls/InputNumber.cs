/*
 * A numeric entry box that keeps a double Value dependency property and the text of NumberTextBox
 * in step in both directions. Typed text has Persian digits and the Persian decimal sign mapped to
 * ASCII and other characters stripped. It is then parsed into Value under the _isTyping flag and
 * rewritten with thousands separators. A Value set from code reformats the box through
 * OnValueChanged, and every change of Value raises ValueChanged with the new number.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HandyControl.Data;
using System.CodeDom.Compiler;
using System.Windows.Markup;

namespace DalraVan.Modules.Core.UserControls
{
    public partial class InputNumber : UserControl
    {
        public InputNumber()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Two-way by default, with a default of 0. OnValueChanged does not run for that default,
        /// so the text is not formatted until Value first changes.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(InputNumber),
                new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event EventHandler<FunctionEventArgs<double>> ValueChanged;

        /// <summary>
        /// Runs for every distinct value and raises ValueChanged each time; the box is reformatted
        /// here unless the value was set while typing, where the text handler formats it.
        /// </summary>
        private bool _isTyping;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InputNumber inputAmount = d as InputNumber;
            if (inputAmount != null)
            {
                // Formatting here while typing would turn "12." back into "12".
                if (!inputAmount._isTyping)
                    inputAmount.UpdateTextBox();
                inputAmount.OnAmountChanged((double)e.NewValue);
            }
        }

        protected virtual void OnAmountChanged(double value)
        {
            ValueChanged?.Invoke(this, new FunctionEventArgs<double>(value));
        }

        private void UpdateTextBox()
        {
            // Whole numbers go through long with group separators, e.g. 1234567 shows as
            // 1,234,567. Others use plain invariant form, e.g. 1234.5 shows as 1234.5 with no
            // separators.
            if (Value % 1 == 0)
            {
                NumberTextBox.Text = ((long)Value).ToString("N0", CultureInfo.InvariantCulture);
            }
            else
            {
                NumberTextBox.Text = Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void NumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Saved so the caret can be restored after a rewrite. It is only clamped to the
                // new length.
                int caret = textBox.CaretIndex;

                string text = textBox.Text.Replace('۰', '0')
                                           .Replace('۱', '1')
                                           .Replace('۲', '2')
                                           .Replace('۳', '3')
                                           .Replace('۴', '4')
                                           .Replace('۵', '5')
                                           .Replace('۶', '6')
                                           .Replace('۷', '7')
                                           .Replace('۸', '8')
                                           .Replace('۹', '9')
                                           .Replace('٫', '.');

                // Strips group commas and anything else, e.g. "1,2a3" becomes "123".
                string cleaned = Regex.Replace(text, @"[^0-9.]", "");
                // An empty result returns without touching Value, so clearing the box leaves the
                // previous Value in place.
                if (string.IsNullOrWhiteSpace(cleaned)) return;

                // A trailing dot, or a trailing zero after the dot, is kept as typed, so "12." can
                // become "12.5" or "12.05" instead of being reformatted back to "12".
                bool hasTrailingDot = cleaned.EndsWith(".");

                // AllowDecimalPoint allows no sign or group separators, so text like "1.2.3" fails
                // to parse and Value stays unchanged.
                if (double.TryParse(cleaned.TrimEnd('.'),
                    System.Globalization.NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture,
                    out double newValue))
                {
                    // The flag makes OnValueChanged skip its reformat, and the finally clears it
                    // even if a ValueChanged handler throws.
                    _isTyping = true;
                    try { Value = newValue; }
                    finally { _isTyping = false; }
                }

                string display;

                if (hasTrailingDot || (cleaned.Contains(".") && cleaned.EndsWith("0")))
                {
                    display = cleaned;
                }
                else
                {
                    // Otherwise the text is rebuilt from Value, e.g. "1234" becomes "1,234".
                    display = Value % 1 == 0
                        ? ((long)Value).ToString("N0", CultureInfo.InvariantCulture)
                        : Value.ToString(CultureInfo.InvariantCulture);
                }

                // The write raises TextChanged again. That pass parses "1,234" to the same value
                // and finds the text already matching, which ends the recursion.
                if (textBox.Text != display)
                {
                    textBox.Text = display;
                    textBox.CaretIndex = Math.Min(caret, textBox.Text.Length);
                }
            }
        }

        private void NumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must be one ASCII digit or a dot. Persian digits typed on the
            // keyboard are blocked here, so the digit mapping above matters for text that arrives
            // without typing, such as a paste.
            e.Handled = !Regex.IsMatch(e.Text, @"^[0-9.]$");

            // A second decimal point is refused while the box already holds one.
            if (!e.Handled && e.Text == "." && NumberTextBox.Text.Contains("."))
                e.Handled = true;
        }
    }
}
