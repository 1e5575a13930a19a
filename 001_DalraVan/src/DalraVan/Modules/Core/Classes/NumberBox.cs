/*
 * A text box for numeric entry. It filters typed and pasted characters, and regroups the integer
 * part with commas while keeping the caret beside the same digit. It turns empty text into 0 when
 * focus leaves. Value reads the text back as a number. AllowNegative permits one leading minus,
 * and UseSeparator turns the grouping off. UnitText returns the currency from SettingModel.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Core.Classes
{
    public class NumberBox : TextBox
    {
        
        // ================= Use Separator =================
        public static readonly DependencyProperty UseSeparatorProperty =DependencyProperty.Register("UseSeparator",typeof(bool),typeof(NumberBox),new PropertyMetadata(true, OnUseSeparatorChanged));
        // ================= Allow Negative =================
        public static readonly DependencyProperty AllowNegativeProperty =DependencyProperty.Register("AllowNegative",typeof(bool),typeof(NumberBox),new PropertyMetadata(false));
        
        // ================= Show Unit =================
        public static readonly DependencyProperty ShowUnitProperty =DependencyProperty.Register("ShowUnit",typeof(bool),typeof(NumberBox),new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.AffectsRender));
        
        // ================= Value =================
        public double? Value
        {
            // Drops commas and parses with the current culture, giving null for empty or
            // unparsable text. The setter formats with N0, so 1234.6 becomes "1,235", with
            // decimals rounded away.
            get => double.TryParse(Text.Replace(",", ""), out double parsed) ? parsed : (double?)null;
            set => Text = value?.ToString("N0") ?? "";
        }

        public bool UseSeparator
        {
            get => (bool)GetValue(UseSeparatorProperty);
            set => SetValue(UseSeparatorProperty, value);
        }

        public bool AllowNegative
        {
            get => (bool)GetValue(AllowNegativeProperty);
            set => SetValue(AllowNegativeProperty, value);
        }

        public bool ShowUnit
        {
            get => (bool)GetValue(ShowUnitProperty);
            set => SetValue(ShowUnitProperty, value);
        }
        public  string UnitText => SettingModel.getCurrency();
        private bool _isEditing;

        public NumberBox()
        {
            PreviewTextInput += OnPreviewTextInput;
            TextChanged += OnTextChanged;
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;

            TextAlignment = TextAlignment.Center;
            DataObject.AddPastingHandler(this, OnPaste);
        }
        private static void OnUseSeparatorChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
           
        }


        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A minus is accepted only when negatives are allowed, the caret is at 0 and there is
            // no minus yet.
            if (e.Text == "-")
            {
                e.Handled =
                    !(AllowNegative && CaretIndex == 0)
                    || Text.StartsWith("-");
            }
            else
            {
                // The pattern is unanchored, so input passes if any character is a digit or a dot.
                // Commas are blocked here and are added only by OnTextChanged.
                e.Handled = !Regex.IsMatch(e.Text, @"[\d\.]");
            }
           
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string data = (string)e.DataObject.GetData(typeof(string));

                // Pasted text must be entirely digits and dots, with an optional leading minus
                // when allowed. "1,000" is rejected, and non-text data is always cancelled.
                string pattern = AllowNegative ? @"^-?[\d\.]+$" : @"^[\d\.]+$";

                if (!Regex.IsMatch(data, pattern))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // A zero such as "0" or "0.00" is cleared on focus, so typing does not append to it.
            if (decimal.TryParse(Text.Replace(",", ""),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out decimal current))
            {
                if (current == 0)
                    Clear();
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text or a lone minus becomes "0", which OnGotFocus clears again.
            if (string.IsNullOrWhiteSpace(Text) || Text.Trim() == "-")
            {
                Text = "0";
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text below raises TextChanged again, and this flag makes that nested call
            // return at once.
            if (_isEditing)
                return;

            _isEditing = true;

            int originalCaret = CaretIndex;

            // تعداد کاما تا قبل از نشانگر
            int commasBeforeCaret = CountCommasBefore(Text, originalCaret);

            // Commas are stripped and digits are passed through
            // CoreHelper.convertToEnglishNumbers. An empty result leaves the text untouched.
            string raw = Text.Replace(",", "");

            raw = CoreHelper.convertToEnglishNumbers(raw);
            if (string.IsNullOrWhiteSpace(raw))
            {
                _isEditing = false;
                return;
            }

            // ----------- مدیریت منفی -----------
            string sign = "";
            if (raw.StartsWith("-"))
            {
                raw = raw.Substring(1);
                sign = "-";
            }

            // اگر فقط منفی موندیم
            if (raw == "")
            {
                Text = sign;
                CaretIndex = Text.Length;
                _isEditing = false;
                return;
            }

            // 1️⃣ ابتدا فرمت
            string newText = raw;

            if (UseSeparator)
            {
                // Only the part before the first dot is regrouped, and the part after it is kept
                // as typed. A trailing dot survives, so "12." can be continued, and text after a
                // second dot is dropped. If the integer part does not parse, as in ".5", the text
                // stays unformatted.
                if (raw.Contains("."))
                {
                    var parts = raw.Split('.');

                    if (decimal.TryParse(parts[0], out decimal intPart))
                    {
                        string formattedInt = intPart.ToString("#,##0",
                            System.Globalization.CultureInfo.InvariantCulture);

                        string decimalPart = parts.Length > 1 ? parts[1] : "";

                        newText = decimalPart.Length > 0
                            ? formattedInt + "." + decimalPart
                            : formattedInt + ".";
                    }
                }
                else
                {
                    if (decimal.TryParse(raw, out decimal number))
                    {
                        newText = number.ToString("#,##0",
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // برگرداندن منفی
            newText = sign + newText;

            Text = newText;

            // ----------- محاسبه اصلاح موقعیت -----------
            int newCommasBeforeCaret = CountCommasBefore(newText, originalCaret);
            int diff = newCommasBeforeCaret - commasBeforeCaret;

            int newIndex = originalCaret + diff;

            if (newIndex < 0) newIndex = 0;
            if (newIndex > Text.Length) newIndex = Text.Length;

            CaretIndex = newIndex;

            _isEditing = false;
        }

        private int CountCommasBefore(string text, int index)
        {
            if (index > text.Length)
                index = text.Length;

            // The index is clamped to the text length. Splitting on commas yields one more piece
            // than there are commas.
            return text.Substring(0, index).Split(',').Length - 1;
        }
      
    }
}
