/*
 * Edits a social-network message body, storing plain text, styled spans and variable placeholders
 * together in one string. renderVars reads formData.body and splits it on [[...]] tokens: JSON
 * with typeClass "style" becomes a formatted Run, and any other JSON becomes a black button bound
 * to a ListSocialNetworkVar. GetRichTextWithTokens reverses this on save. The bold, italic,
 * underline and quote buttons change the selected text and also flip flags on any variable buttons
 * inside the selection, so that formatting is serialized with each variable. When the selection
 * changes, the toggle buttons are updated to show the current formatting.
 */
using HandyControl.Controls;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Views.Template;
using System.Windows.Media;
using System.Text.Json;
using System.Text.Json.Serialization;
using HandyControl.Interactivity;
using System.ComponentModel.Design;
using System.Windows.Media.Effects;

namespace DalraVan.Modules.Estate.Views.SocialNetwork
{
    /// <summary>
    /// Interaction logic for SocialNetworkForm.xaml
    /// </summary>
    public partial class SocialNetworkForm : Border
    {
        /// <summary>
        /// Called after a successful save and before the dialog is closed.
        /// </summary>
        public Action callbackClose;
        /// <summary>
        /// Bound as DataContext; its body holds the serialized token string that renderVars reads
        /// and btn_save_Click writes back.
        /// </summary>
        public EstateSocialNetworkModel formData;
        public bool canChangeData = true;
        /// <summary>
        /// With no item, a new model starts with by "sms" and type "text".
        /// </summary>
        public SocialNetworkForm(EstateSocialNetworkModel item = null)
        {
            InitializeComponent();

            if (item == null)
            {
                formData = new EstateSocialNetworkModel() { by = "sms", type = "text" };
            }
            else
            {
                formData = item;
            }

            DataContext = formData;

            // Must run after InitializeComponent, because it fills rtbEditor from formData.body.
            renderVars();

            rtbEditor.SelectionChanged += RtbEditor_SelectionChanged;
        }

        /// <summary>
        /// Reads bold, italic and underline from the selection; if a variable button is selected,
        /// the first button's flags replace those values, because the loop breaks after one pass.
        /// </summary>
        private void RtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            canChangeData = false;
            var sel = rtbEditor.Selection;

            object weight = sel.GetPropertyValue(TextElement.FontWeightProperty);
            object style = sel.GetPropertyValue(TextElement.FontStyleProperty);
            object deco = sel.GetPropertyValue(Inline.TextDecorationsProperty);
            var quote = false;
            foreach (var btn in GetSelectedVarButtons())
            {
                if (btn.DataContext is ListSocialNetworkVar var)
                {
                    weight = var.bold ? FontWeights.Bold : DependencyProperty.UnsetValue;
                    style = var.italic ? FontStyles.Italic : DependencyProperty.UnsetValue;
                    deco = var.underline ? TextDecorations.Underline : DependencyProperty.UnsetValue;
                    quote = var.quote;
                }
                break;
            }

            // An empty selection (just a caret) leaves the toggle buttons as they were.
            if (sel == null || sel.IsEmpty)
                return;

            // UnsetValue means the selection has mixed formatting, which shows as unchecked.
            btnBold.IsChecked = (weight != DependencyProperty.UnsetValue) && weight.Equals(FontWeights.Bold);
            btnItalic.IsChecked = (style != DependencyProperty.UnsetValue) && style.Equals(FontStyles.Italic);
            btnUnder.IsChecked = (deco != DependencyProperty.UnsetValue) && Equals(deco, TextDecorations.Underline);
            canChangeData = true;
        }

        /// <summary>
        /// Rebuilds the editor as one paragraph from body. For example, "Hi [[{...}]]!" becomes Run
        /// "Hi ", a token element, and Run "!".
        /// </summary>
        public void renderVars()
        {

            rtbEditor.Document.Blocks.Clear();

            // اگر خالی است، یک پاراگراف خالی ایجاد کن
            if (string.IsNullOrEmpty(formData?.body))
            {
                // An empty run keeps a paragraph in place so the caret has somewhere to type.
                rtbEditor.Document.Blocks.Add(new Paragraph(new Run("")));
                return;
            }

            string content = formData.body;

            Paragraph paragraph = new Paragraph();
            int index = 0;

            while (index < content.Length)
            {
                int startIndex = content.IndexOf("[[", index);
                if (startIndex == -1)
                {
                    string remainingText = content.Substring(index);
                    if (!string.IsNullOrEmpty(remainingText))
                        paragraph.Inlines.Add(new Run(remainingText));
                    break;
                }

                string normalText = content.Substring(index, startIndex - index);
                if (!string.IsNullOrEmpty(normalText))
                    paragraph.Inlines.Add(new Run(normalText));

                // Searching from startIndex ensures a "]]" that appears before the "[[" is not
                // matched.
                int endIndex = content.IndexOf("]]", startIndex);
                // An unclosed "[[" and everything after it are shown as literal text.
                if (endIndex == -1)
                {
                    string malformedText = content.Substring(startIndex);
                    paragraph.Inlines.Add(new Run(malformedText));
                    break;
                }

                // Strips both delimiters. For example, startIndex 3 and endIndex 20 give 15
                // characters starting at 5.
                string jsonText = content.Substring(startIndex + 2, endIndex - (startIndex + 2));
                try
                {
                    // --- تشخیص نوع ---
                    var doc = JsonDocument.Parse(jsonText);
                    string typeClass = null;
                    // Tokens with no typeClass are treated as variables, since the variable JSON
                    // carries no such field.
                    if (doc.RootElement.TryGetProperty("typeClass", out var tc))
                    {
                        typeClass = tc.GetString(); // "var" | "style"
                    }

                    if (typeClass == "style")
                    {
                        // ✅ Run استایل‌دار بدون دست‌بندی
                        var styled = JsonSerializer.Deserialize<StyledSpanToken>(jsonText);
                        var run = CreateRunFromStyledToken(styled);
                        paragraph.Inlines.Add(run);
                    }
                    else
                    {
                        // ✅ همان مسیر قبلی برای TagVar (بدون typeClass در مدل)
                        var tempVars = JsonSerializer.Deserialize<ListSocialNetworkVar>(jsonText);
                        paragraph.Inlines.Add(createBtnVar(tempVars));
                    }
                }
                catch (Exception)
                {
                    // در صورت خطا، متن ارور را به صورت نمایش معمولی قرار بده
                    paragraph.Inlines.Add(new Run(content.Substring(startIndex, endIndex - startIndex + 2)));
                }

                // Moves past "]]" so the next search starts after this token.
                index = endIndex + 2;
            }

            rtbEditor.Document.Blocks.Add(paragraph);


        }

        /// <summary>
        /// A null token gives an empty unformatted run; otherwise each set flag and non-blank color
        /// or font is applied.
        /// </summary>
        private Run CreateRunFromStyledToken(StyledSpanToken t)
        {
            var run = new Run(t?.text ?? string.Empty);
            if (t == null) return run;

            if (t.bold) run.FontWeight = FontWeights.Bold;
            if (t.italic) run.FontStyle = FontStyles.Italic;
            if (t.underline) run.TextDecorations = TextDecorations.Underline;

            // Saved style tokens always carry a size: either the run's differing size or 16.
            run.FontSize = t.fontSize;

            if (!string.IsNullOrWhiteSpace(t.fontFamily))
                run.FontFamily = new FontFamily(t.fontFamily);

            if (!string.IsNullOrWhiteSpace(t.color))
                run.Foreground = BrushFrom(t.color, Brushes.Black);

            if (!string.IsNullOrWhiteSpace(t.bgColor))
                run.Background = BrushFrom(t.bgColor, Brushes.Transparent);
            // The quote marks become part of the run's text, so a later save keeps them as
            // ordinary characters.
            if(t.quote) { 
                run.Text = $"“{run.Text}”";
            }

            return run;
        }

        /// <summary>
        /// Parses a color string such as "#FF0000" or a named color with BrushConverter; blank or
        /// unparseable input returns the fallback.
        /// </summary>
        private static Brush BrushFrom(string s, Brush fallback)
        {
            if (string.IsNullOrWhiteSpace(s)) return fallback;
            try
            {
                var conv = new BrushConverter();
                return (Brush)conv.ConvertFromString(s) ?? fallback;
            }
            catch { return fallback; }
        }

        /// <summary>
        /// Serializes the editor into body, saves the model, notifies the caller, then closes the
        /// hosting dialog through the HandyControl Close command.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            var content = GetRichTextWithTokens(rtbEditor);
            formData.body = content;
            formData.save<EstateSocialNetworkModel>();

            callbackClose?.Invoke();
            ControlCommands.Close.Execute(this, this);
        }

        /// <summary>
        /// Walks the paragraphs in order. Plain runs are appended as raw text, styled runs as
        /// [[json]] with typeClass "style" and null fields omitted, and variable buttons as
        /// [[json]] of their bound object. Only Run and button-container inlines produce output.
        /// </summary>
        public static string GetRichTextWithTokens(RichTextBox rtb)
        {
            var sb = new StringBuilder();

            // زمینهٔ نرمال (برای تشخیص نامساوی بودن)
            double defSize = rtb.FontSize;
            FontWeight defWeight = FontWeights.Normal;
            FontStyle defStyle = FontStyles.Normal;

            var paragraphs = rtb.Document.Blocks.ToList();
            foreach (var block in paragraphs)
            {
                if (block is Paragraph p)
                {
                    foreach (var inline in p.Inlines)
                    {
                        if (inline is Run run)
                        {
                            var token = BuildStyledTokenIfNeeded(run, defSize, defWeight, defStyle);
                            if (token == null)
                            {
                                // بدون استایل خاص → متن ساده
                                sb.Append(run.Text);
                            }
                            else
                            {
                                // دارای استایل → توکن با typeClass="style"
                                var jsonStyle = JsonSerializer.Serialize(token, new JsonSerializerOptions
                                {
                                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                                });
                                sb.Append("[[").Append(jsonStyle).Append("]]");
                            }
                        }
                        else if (inline is InlineUIContainer container &&
                                 container.Child is Button btn)
                        {
                            // ✅ TagVar دقیقاً همان فرمت قبلی (بدون typeClass)
                            var tag = btn.DataContext as ListSocialNetworkVar;
                            if (tag != null)
                            {
                                var jsonVar = JsonSerializer.Serialize(tag);
                                sb.Append("[[").Append(jsonVar).Append("]]");
                            }
                        }
                    }

                    // Compares by reference against the last block, so three paragraphs are joined
                    // by two line breaks.
                    if (block != paragraphs.Last())
                    {
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses a tolerance of 0.1, so 16.05 and 16 count as the same size.
        /// </summary>
        private static bool AreClose(double a, double b) => Math.Abs(a - b) < 0.1;
        /// <summary>
        /// Returns null when the run is not bold, italic, underlined or resized; color and font
        /// family are not examined. For example, a 20pt run with a 14pt default gives fontSize 20,
        /// and a bold run at the default size gives 16.
        /// </summary>
        private static StyledSpanToken BuildStyledTokenIfNeeded(Run run, double defSize, FontWeight defWeight, FontStyle defStyle)
        {
            bool isBold = run.FontWeight == FontWeights.Bold;
            bool isItalic = run.FontStyle == FontStyles.Italic;
            // Underline counts only when the run's collection equals TextDecorations.Underline
            // itself.
            bool isUnder = run.TextDecorations == TextDecorations.Underline;
            bool isSizeDiff = (run.FontSize > 0) && !AreClose(run.FontSize, defSize);

            bool looksStyled = isBold || isItalic || isUnder || isSizeDiff;
            if (!looksStyled) return null;

            return new StyledSpanToken
            {
                typeClass = "style",                  // ← مشخصه جدا
                text = run.Text,
                bold = isBold,
                italic = isItalic,
                underline = isUnder,
                fontSize = isSizeDiff ? run.FontSize : 16,
            };
        }

        /// <summary>
        /// Opens the variable picker as a dialog; the chosen variable is inserted as a button at
        /// the caret and focus returns to the editor.
        /// </summary>
        private void btn_insert_var_Click(object sender, RoutedEventArgs e)
        {
            SocialNetworkVarIndex index = new SocialNetworkVarIndex();
            index.callBackClose = (ListSocialNetworkVar var) =>
            {
                // درج متغیر در موقعیت مکان‌نما
                rtbEditor.InsertInline(createBtnVar(var));
                rtbEditor.Focus();
            };

            Dialog.Show(index, "");
        }
        /// <summary>
        /// The button is not focusable, so clicking it does not take the caret away. Its
        /// DataContext holds the variable so that serialization and the toggles can read and change
        /// its flags.
        /// </summary>
        public InlineUIContainer createBtnVar(ListSocialNetworkVar var)
        {

            var button = new Button
            {
                Content = var.name,
                Foreground = Brushes.White,
                Background = Brushes.Black,
                Padding = new Thickness(2),
                DataContext = var,
                Focusable = false,
                Cursor = Cursors.Hand,
                FontWeight = var.bold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = var.italic ? FontStyles.Italic : FontStyles.Normal,
                FontFamily = new FontFamily("Vazirmatn"),
            };
            // Only the label gets the curly quotes; var.name stays unquoted for serialization.
            if (var.quote)
            {
                button.Content = $"“{var.name}”";
            }
            // Centered baseline alignment keeps the button in line with the surrounding text.
            return new InlineUIContainer(button) { BaselineAlignment = BaselineAlignment.Center };

        }
        private void btnBold_Click(object sender, RoutedEventArgs e)
        {
            ToggleSelectionProperty(TextElement.FontWeightProperty, FontWeights.Bold, FontWeights.Normal);

        }
        private void btnItalic_Click(object sender, RoutedEventArgs e)
        {
            ToggleSelectionProperty(TextElement.FontStyleProperty, FontStyles.Italic, FontStyles.Normal);

        }
        /// <summary>
        /// Toggles underline on the text based on its current state, while each variable button in
        /// the selection flips its own underline flag independently.
        /// </summary>
        private void btnUnder_Click(object sender, RoutedEventArgs e)
        {
            var sel = rtbEditor.Selection;
            if (sel == null || sel.IsEmpty)
                return;

            var deco = sel.GetPropertyValue(Inline.TextDecorationsProperty);
            bool isUnderline = deco != DependencyProperty.UnsetValue && Equals(deco, TextDecorations.Underline);

            // Applying null removes all text decorations from the selection.
            sel.ApplyPropertyValue(Inline.TextDecorationsProperty, isUnderline ? null : TextDecorations.Underline);

            // بری تگ‌ها
            foreach (var btn in GetSelectedVarButtons())
            {
                if (btn.DataContext is ListSocialNetworkVar var)
                {
                    var newUnderline = !var.underline;
                    var.underline = newUnderline;
                }
            }
        }

        /// <summary>
        /// Turns the property on unless the whole selection already has onValue; mixed formatting
        /// (UnsetValue) therefore turns it on. For example, an all-bold selection becomes Normal.
        /// </summary>
        private void ToggleSelectionProperty(DependencyProperty prop, object onValue, object offValue)
        {
            var sel = rtbEditor.Selection;
            if (sel == null || sel.IsEmpty)
                return;

            // 1) اعمال روی متن
            object current = sel.GetPropertyValue(prop);
            bool isOn = (current != DependencyProperty.UnsetValue) && current.Equals(onValue);
            sel.ApplyPropertyValue(prop, isOn ? offValue : onValue);

            // 2) اعمال هم‌زمان روی همهٔ تگ‌های داخل بازهٔ انتخاب
            foreach (var btn in GetSelectedVarButtons())
            {
                if (prop == TextElement.FontStyleProperty)
                {
                    if (btn.DataContext is ListSocialNetworkVar var)
                    {
                        // The button's own flag decides the result, so selected variables with
                        // mixed states each invert rather than following the text.
                        isOn = !var.italic;
                        btn.FontStyle = (FontStyle)(isOn ? onValue : offValue);
                        var.italic = isOn;
                    }
                }
                if (prop == TextElement.FontWeightProperty)
                {
                    if (btn.DataContext is ListSocialNetworkVar var)
                    {
                        isOn = !var.bold;
                        btn.FontWeight = (FontWeight)(isOn ? onValue : offValue);
                        var.bold = isOn;
                    }
                }
            }


        }

        // util: پیدا کردن اولین فرزند از نوع T
        private static T FindDescendant<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null) return null;
            int n = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < n; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T match) return match;
                var deeper = FindDescendant<T>(child);
                if (deeper != null) return deeper;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields variable buttons whose element range overlaps the selection; strict
        /// comparisons exclude a button that only touches an edge. Only top-level paragraph inlines
        /// are scanned.
        /// </summary>
        private IEnumerable<Button> GetSelectedVarButtons()
        {
            var sel = rtbEditor.Selection;
            if (sel == null) yield break;

            var selStart = sel.Start;
            var selEnd = sel.End;

            // روی همهٔ پاراگراف‌ها و Inlineها بگرد
            foreach (var block in rtbEditor.Document.Blocks.OfType<Paragraph>())
            {
                foreach (var inline in block.Inlines)
                {
                    if (inline is InlineUIContainer container &&
                        container.Child is Button btn)
                    {
                        // آیا این UI در بازهٔ انتخاب است؟
                        bool inRange = inline.ElementStart.CompareTo(selEnd) < 0 &&
                                       inline.ElementEnd.CompareTo(selStart) > 0;
                        if (inRange) yield return btn;
                    }
                }
            }
        }

        /// <summary>
        /// With no variables selected, wraps the text in curly quotes, or strips its first and last
        /// characters if it already starts with one. For example, abc becomes “abc” and back.
        /// </summary>
        private void btnQuote_Click(object sender, RoutedEventArgs e)
        {
            var sel = rtbEditor.Selection;
            if (sel == null || sel.IsEmpty) return;

            // اگر هیچ var داخل انتخاب نیست، فقط متن را بپیچان
            var anyBtn = GetSelectedVarButtons().Any();
            if (!anyBtn)
            {
                var txt = sel.Text;
                if (string.IsNullOrEmpty(txt)) return;
                bool add = !txt.StartsWith("“");
                if (add)
                    sel.Text = $"“{txt}”";
                else
                    sel.Text = txt.Substring(1, Math.Max(0, txt.Length - 2));
            }

            // وجود var: توگل quote و نمایش نام با کوتیشن‌ها
            foreach (var btn in GetSelectedVarButtons())
            {
                // Each selected variable toggles its quote flag, and its label is redrawn with or
                // without the marks.
                if (btn.DataContext is ListSocialNetworkVar var)
                {
                    var.quote = !var.quote;

                    // برای درج داخل RichTextBox:
                    var container = btn.Parent as InlineUIContainer;
                    if (var.quote)
                    {
                        btn.Content = $"“{var.name}”";
                    }
                    else
                    {
                        btn.Content = var.name ?? "";
                    }
                }
            }

            // Gives focus back to the editor, since clicking the toolbar moved it away.
            rtbEditor.Focus();
        }



    }
}
