/*
 * Edits one contract clause body in a WPF RichTextBox, turning the stored string into inline
 * content and back again. renderVars splits the body at [[...]] markers: JSON whose typeClass is
 * "style" becomes a formatted Run, other JSON becomes a clickable variable button built by
 * createBtnVar, and text that cannot be parsed stays as literal text. GetRichTextWithTokens walks
 * the document the other way, writing plain Runs as text, formatted Runs as style tokens and
 * variable buttons as their TempVar JSON. btn_save_Click then stores that string in formData.body.
 * Toolbar handlers change both the selected text and the TempVar objects of selected variable
 * buttons, and canChangeData keeps the toolbar refresh in RtbEditor_SelectionChanged from feeding
 * back into those handlers.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.EmailTemplate.Classes;
using HandyControl.Controls;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    /// <summary>
    /// Interaction logic for BandGharardadForm.xaml
    /// </summary>
    public partial class BandGharardadForm : Border
    {
        /// <summary>
        /// The model being edited and also the DataContext; its body is rewritten on save and its
        /// system_key by the system key combo.
        /// </summary>
        public EmailTemplateItemModel formData;
        /// <summary>
        /// Invoked by btn_save_Click with formData after its body has been rebuilt, before the
        /// dialog is closed.
        /// </summary>
        public Action<EmailTemplateItemModel> callbackClose;
        /// <summary>
        /// Only passed on to BandSystemVarForm when the user picks a system variable.
        /// </summary>
        public string templateType = null;
        /// <summary>
        /// When true, the copy-placeholder hint stays hidden even if a system key is selected.
        /// </summary>
        public bool hasPlaceholder = false;
        public string templateFont = "Vazirmatnfa";
        // رنگ پس زمینه متغیرهای سیستمی (متمایز از متغیر دستی)؛ متغیر دستی سیاه است.
        protected static readonly Brush systemVarBrush = new SolidColorBrush(Color.FromRgb(21, 101, 192));
        /// <summary>
        /// Maps the stored default font names to the current template font, so saved content
        /// follows the template. Example: with templateFont "Tahoma", a fontFamily of "Vazirmatn",
        /// "Vazirmatnfa" or blank is shown in Tahoma, while "Arial" stays Arial.
        /// </summary>
        protected string displayFont(string font)
        {
            if (string.IsNullOrWhiteSpace(font) || font == "Vazirmatn" || font == "Vazirmatnfa")
            {
                return this.templateFont;
            }
            return font;
        }
        public BandGharardadForm(EmailTemplateItemModel form, string templateType = null, bool hasPlaceholder = false, string templateFont = null)
        {
            // Must run first, because every named control used below (rtbEditor, input_system_key,
            // the toolbar buttons and combos) is created by it.
            InitializeComponent();
            this.templateFont = string.IsNullOrWhiteSpace(templateFont)
                ? "Vazirmatnfa"
                : templateFont;
            // Sets the editor's own font, which GetRichTextWithTokens later treats as the
            // baseline; runs with this font are saved as plain text.
            rtbEditor.FontFamily = new FontFamily(this.templateFont);
            this.templateType = templateType;
            this.hasPlaceholder = hasPlaceholder;
            var systemKey = string.IsNullOrWhiteSpace(form.system_key) ? "" : form.system_key;
            // formData is assigned before SelectedValue is set, so if that assignment raises
            // input_system_key_changed, the handler can already write to the model.
            this.DataContext = form;
            this.formData = form;
            this.input_system_key.ItemsSource = BandSystem.options();
            // A blank or missing system_key selects the option whose value is the empty string.
            this.input_system_key.SelectedValue = systemKey;
            this.renderSystemState();
            // Fills the editor from formData.body, replacing any document content the XAML
            // created.
            this.renderVars();
            // This handler is attached to double-clicks, not single presses. Double-clicking a
            // variable button raises its Click and opens its editor.
            rtbEditor.PreviewMouseDoubleClick += new MouseButtonEventHandler(this.RtbEditor_PreviewMouseLeftButtonDown);
            // بروزرسانی نوار ابزار با حرکت مکان‌نما/انتخاب، با قفل جلوگیری از بازنویسی داده‌های متغیر
            rtbEditor.SelectionChanged += RtbEditor_SelectionChanged;
        }

        /// <summary>
        /// Shows the system-variable button whenever a system key is chosen. The placeholder hint
        /// appears only when, in addition, the template has no placeholder.
        /// </summary>
        protected void renderSystemState()
        {
            // Returns early while the button field is still null, so a combo event raised during
            // loading does not reach controls that are not yet created.
            if (btn_system_var == null) return;
            var hasSystem = !string.IsNullOrWhiteSpace(this.systemKey());
            btn_system_var.Visibility = (hasSystem) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            hint_system.Visibility = (hasSystem && !this.hasPlaceholder) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Reads SelectedValue as a string; no selection or a non-string value gives null, which
        /// callers treat the same as blank.
        /// </summary>
        protected string systemKey()
        {
            return (this.input_system_key != null) ? this.input_system_key.SelectedValue as string : null;
        }

        private void input_system_key_changed(object sender, SelectionChangedEventArgs e)
        {
            if (this.formData != null)
            {
                var key = this.systemKey();
                // A blank selection is stored as null rather than as an empty string.
                this.formData.system_key = (string.IsNullOrWhiteSpace(key)) ? null : key;
            }
            this.renderSystemState();
        }

        private void hint_copy_placeholder_click(object sender, RoutedEventArgs e)
        {
            const string placeholder = "{{band_parties}}";
            // If the clipboard call throws, the user is instead told to type the placeholder into
            // the Word file by hand.
            try
            {
                Clipboard.SetText(placeholder);
                MessageBoxC.Show($"عبارت {placeholder} کپی شد، آن را در فایل word جای‌گذاری کنید");
            }
            catch
            {
                MessageBoxC.Show($"کپی انجام نشد، عبارت {placeholder} را دستی در فایل word بنویسید");
            }
        }

        private void btn_system_var_Click(object sender, RoutedEventArgs e)
        {
            // Without a system key there is no list of system variables to choose from, so nothing
            // opens.
            if (string.IsNullOrWhiteSpace(this.systemKey()))
            {
                return;
            }
            var form = new BandSystemVarForm(this.systemKey(), this.templateType);
            // The chosen system variable is wrapped in a TempVar tied to this clause through
            // group_id. createBtnVar then decides the button's colour and whether it can be edited
            // from BandSystem.isSystemVar on this id.
            form.callBackSelect = (systemVar) =>
            {
                TempVar variabel = new TempVar()
                {
                    group_id = this.formData.id,
                    id = systemVar.id,
                    label = systemVar.label,
                    type = "text"
                };
                rtbEditor.InsertInline(createBtnVar(variabel));
                rtbEditor.Focus();
            };
            Dialog.Show(form);
        }

        /// <summary>
        /// Refreshes the bold, italic, underline, size and font controls from the current
        /// selection. canChangeData is cleared first because setting SelectedItem on the size and
        /// font combos raises their SelectionChanged handlers. Without the flag, those handlers
        /// would reapply the displayed value to the selection and overwrite variable data.
        /// </summary>
        private void RtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            FontFamily ff = null;
            // تا بروزرسانی نوار ابزار، داده‌های متغیر بازنویسی نشوند
            canChangeData = false;
            TextSelection sel = rtbEditor.Selection;
            // مقادیر نمایش‌داده‌شده کنترل‌های نوار ابزار
            object weight = sel.GetPropertyValue(TextElement.FontWeightProperty);
            object style = sel.GetPropertyValue(TextElement.FontStyleProperty);
            object decor = sel.GetPropertyValue(Inline.TextDecorationsProperty);
            object size = sel.GetPropertyValue(TextElement.FontSizeProperty);
            object family = sel.GetPropertyValue(TextElement.FontFamilyProperty);
            double sizeVal = 0;
            // The loop breaks after its first pass, so only the first selected variable button
            // counts. Its stored TempVar flags, size and font replace the values read from the
            // surrounding text.
            foreach (var btnVar in GetSelectedVarButtons())
            {
                // متغیر تک‌انتخاب‌شده: نمایش مقدار ذخیره‌اش به‌جای ارث‌بری محیط
                if (btnVar.DataContext is TempVar info)
                {
                    weight = info.bold ? FontWeights.Bold : DependencyProperty.UnsetValue;
                    style = info.italic ? FontStyles.Italic : DependencyProperty.UnsetValue;
                    decor = info.underline ? TextDecorations.Underline : DependencyProperty.UnsetValue;
                    size = info.fontSize;
                    family = new FontFamily(displayFont(info.fontFamily));
                }
                break;
            }
            if (sel == null || sel.IsEmpty)
            {
                return;
            }
            // GetPropertyValue returns UnsetValue when the selection mixes values, and a mixed
            // selection shows the toggle as off.
            btnBold.IsChecked = weight != DependencyProperty.UnsetValue && weight.Equals(FontWeights.Bold);
            btnItalic.IsChecked = style != DependencyProperty.UnsetValue && style.Equals(FontStyles.Italic);
            btnUnder.IsChecked = decor != DependencyProperty.UnsetValue && decor.Equals(TextDecorations.Underline);
            // The assignment inside the condition keeps sizeVal for the lookup and fallbacks
            // below. A size of zero or less goes to the else branch, which clears the size combo.
            if (size != DependencyProperty.UnsetValue && size is double && (sizeVal = (double)size) > 0)
            {
                ComboBoxItem realSize = null;
                // Items whose content does not parse as a number are skipped. A match only needs
                // to be within 0.1, so 13.95 selects an item "14".
                foreach (ComboBoxItem item in cmbFontSize.Items.OfType<ComboBoxItem>())
                {
                    // اندازه‌های عنوان مثل «متن» همانند عدد عبور نکنند
                    if (double.TryParse(System.Convert.ToString(item.Content), out var down) && Math.Abs(down - sizeVal) < 0.1)
                    {
                        realSize = item;
                        break;
                    }
                }
                if (realSize != null)
                {
                    cmbFontSize.SelectedItem = realSize;
                }
                else
                {
                    // نبودن اندازه در فهرست: تصمیم بر پایه سازگاری نوع آیتم‌ها
                    if (cmbFontSize.IsEditable)
                    {
                        // Math.Round rounds halves to even, so 12.5 shows as 12 and 13.5 shows as
                        // 14.
                        cmbFontSize.Text = ((int)Math.Round(sizeVal)).ToString();
                        cmbFontSize.SelectedItem = null;
                    }
                    else
                    {
                        // فهرست عنوان دارد: اندازه ناب به بالای فهرست اضافه شود
                        var realItem = new ComboBoxItem() { Content = ((int)Math.Round(sizeVal)).ToString() };
                        // The inserted item parses as a number, so the next time the same size is
                        // shown, the loop above finds it instead of inserting it again.
                        cmbFontSize.Items.Insert(0, realItem);
                        cmbFontSize.SelectedItem = realItem;
                    }
                }
            }
            else
            {
                cmbFontSize.SelectedIndex = -1;
            }
            // Picks the listed entry with the same Source, ignoring case. If none is listed, the
            // FontFamily object itself is assigned as the selection.
            if (family != DependencyProperty.UnsetValue && (ff = family as FontFamily) != null)
            {
                var match = cmbFontFamily.Items.OfType<FontFamily>()
                    .FirstOrDefault(f => string.Equals(f.Source, ff.Source, StringComparison.OrdinalIgnoreCase));
                if (match != null) cmbFontFamily.SelectedItem = match;
                else cmbFontFamily.SelectedItem = ff;
            }
            else
            {
                cmbFontFamily.SelectedItem = null;
            }
            canChangeData = true;
        }

        private void RtbEditor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(rtbEditor);

            // The hit test gives the topmost visual under the pointer, and the owning Button is
            // then found by walking up from that visual.
            HitTestResult result = VisualTreeHelper.HitTest(rtbEditor, mousePos);
            if (result == null)
            {
                return;
            }

            // تبدیل ضربه خورده به visual
            DependencyObject hit = result.VisualHit;

            // پیدا کردن Button مرتبط
            Button btn = FindVisualParent<Button>(hit);
            if (btn != null)
            {
                // اجرای عملکرد کلیک به صورت دستی
                btn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                // Marking the event handled stops the double-click from also being processed by
                // the editor.
                e.Handled = true; // جلوگیری از دو بار اجرا
            }
        }
        /// <summary>
        /// Walks up the visual tree starting at the child's parent and returns the nearest ancestor
        /// of type T, or null if it reaches the root without one.
        /// </summary>
        private static T FindVisualParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is T typed)
                    return typed;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the whole document as a single Paragraph from formData.body, and line breaks in
        /// the body stay inside the Run text. Example: "Hi [[{style json}]] and [[{var json}]]"
        /// becomes Run "Hi ", a styled Run, Run " and " and a variable button.
        /// </summary>
        public void renderVars()
        {
            rtbEditor.Document.Blocks.Clear();
            if (string.IsNullOrEmpty(this.formData?.body))
            {
                // An empty or null body still gets one empty paragraph, so the document is never
                // left without a block.
                rtbEditor.Document.Blocks.Add(new Paragraph(new Run("")));
            }
            else
            {
                string text = this.formData.body;
                Paragraph paragraph = new Paragraph();

                int index = 0;
                while (index < text.Length)
                {
                    // پیدا کردن پیشوند [[
                    int start = text.IndexOf("[[", index);
                    // With no further [[, the remaining text becomes one final Run.
                    if (start == -1)
                    {
                        // بقیه متن
                        string lastText = text.Substring(index);
                        if (!string.IsNullOrEmpty(lastText))
                            paragraph.Inlines.Add(new Run(lastText));
                        break;
                    }

                    // متن قبل از [[
                    string beforeText = text.Substring(index, start - index);
                    if (!string.IsNullOrEmpty(beforeText))
                        paragraph.Inlines.Add(new Run(beforeText));

                    // پیدا کردن پسوند ]]
                    int end = text.IndexOf("]]", start);
                    // An opening [[ with no closing ]] keeps everything from it onward as plain
                    // text and ends parsing.
                    if (end == -1)
                    {
                        // اگر پسوند پیدا نشد، بقیه را اضافه کن
                        string rest = text.Substring(start);
                        paragraph.Inlines.Add(new Run(rest));
                        break;
                    }

                    // مقدار داخل براکت ها
                    string varValue = text.Substring(start + 2, end - (start + 2));

                    try
                    {
                        // Only the typeClass property chooses the branch. JSON without it, or with
                        // any value other than "style", is read as a TempVar.
                        var doc = JsonDocument.Parse(varValue);
                        string typeClass = null;
                        if (doc.RootElement.TryGetProperty("typeClass", out var tc))
                        {
                            typeClass = tc.GetString();
                        }

                        if (typeClass == "style")
                        {
                            var styled = JsonSerializer.Deserialize<StyledSpanToken>(varValue);
                            paragraph.Inlines.Add(CreateRunFromStyledToken(styled));
                        }
                        else
                        {
                            // مسیر قدیمی: متغیر مدیریت‌شده
                            var temp = JsonSerializer.Deserialize<TempVar>(varValue);
                            paragraph.Inlines.Add(createBtnVar(temp)); // UI تولید شده
                        }
                    }
                    catch (Exception)
                    {
                        // Text that is not valid JSON, or that fails to deserialize, is kept
                        // verbatim as a Run, brackets included.
                        paragraph.Inlines.Add(new Run(text.Substring(start, end - start + 2)));
                    }

                    // ادامه کار بعد از پسوند
                    index = end + 2;
                }

                rtbEditor.Document.Blocks.Add(paragraph);
            }

        }

        /// <summary>
        /// Turns a style token back into a Run; a null token yields an empty Run with no
        /// formatting. Bold, italic and underline are only ever switched on, never forced off.
        /// </summary>
        private Run CreateRunFromStyledToken(StyledSpanToken t)
        {
            var run = new Run(t?.text ?? string.Empty);
            if (t == null) return run;

            if (t.bold) run.FontWeight = FontWeights.Bold;
            if (t.italic) run.FontStyle = FontStyles.Italic;
            if (t.underline) run.TextDecorations = TextDecorations.Underline;
            // Size is always taken from the token, unlike font and colours. Tokens written by
            // BuildStyledTokenIfNeeded carry 16 when the run's size matched the editor's.
            run.FontSize = t.fontSize;
            if (!string.IsNullOrWhiteSpace(t.fontFamily))
                run.FontFamily = new FontFamily(displayFont(t.fontFamily));
            if (!string.IsNullOrWhiteSpace(t.color))
                run.Foreground = BrushFrom(t.color, Brushes.Black);
            if (!string.IsNullOrWhiteSpace(t.bgColor))
                run.Background = BrushFrom(t.bgColor, Brushes.Transparent);

            return run;
        }

        /// <summary>
        /// Converts a colour string such as "#FF000000" or a colour name with BrushConverter. A
        /// blank string, a failed conversion or a null result gives the fallback brush.
        /// </summary>
        private static Brush BrushFrom(string s, Brush fallback)
        {
            if (string.IsNullOrWhiteSpace(s)) return fallback;
            try
            {
                var bc = new BrushConverter();
                return (Brush)(bc.ConvertFromString(s) ?? fallback);
            }
            catch
            {
                return fallback;
            }
        }
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {

            // The rebuilt body replaces formData.body before the callback sees it; HandyControl's
            // Close command then closes the hosting dialog.
            string text = GetRichTextWithTokens(this.rtbEditor);
            this.formData.body = text;
            this.callbackClose?.Invoke(this.formData);
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
        }
        /// <summary>
        /// Serializes the editor back into the body format that renderVars reads. Only Paragraph
        /// blocks are written, with a line break between paragraphs and none after the last. Inside
        /// a paragraph, only Runs and button containers produce output; other inline types add
        /// nothing.
        /// </summary>
        public static string GetRichTextWithTokens(RichTextBox rtb)
        {
            var sb = new StringBuilder();

            // defaults برای مقایسه run با «پس‌زمینه بدون style» (متن ساده داخل قالب)
            double defSize = rtb.FontSize;
            FontFamily defFamily = rtb.FontFamily;
            FontWeight defWeight = FontWeights.Normal;
            FontStyle defStyle = FontStyles.Normal;
            // A brush that is not a SolidColorBrush gives null here, so any solid run colour then
            // counts as a difference.
            string defFg = (rtb.Foreground as SolidColorBrush)?.Color.ToString();
            string defBg = (rtb.Background as SolidColorBrush)?.Color.ToString();

            var blocks = rtb.Document.Blocks.ToList();

            foreach (var block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    foreach (var inline in paragraph.Inlines)
                    {
                        // ۱) run های styled (بولد/ایتالیک/زیرخط/سایز/خانواده/رنگ/پس‌زمینه‌ی محلی)
                        if (inline is Run run)
                        {
                            var token = BuildStyledTokenIfNeeded(run, defSize, defFamily, defWeight, defStyle, defFg, defBg);
                            if (token == null)
                            {
                                sb.Append(run.Text);
                            }
                            else
                            {
                                // Null fields, meaning an unchanged font or colour, are left out
                                // of the JSON.
                                string json = JsonSerializer.Serialize(token, new JsonSerializerOptions
                                {
                                    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
                                });
                                sb.Append("[[").Append(json).Append("]]");
                            }
                            continue;
                        }

                        // ۲) متغیر مدیریت‌شده (TempVar) که قبلاً هم به‌صورت [[{json}]] ذخیره میشد
                        if (inline is InlineUIContainer container && container.Child is Button btn)
                        {
                            // Buttons whose DataContext is not a TempVar add nothing to the
                            // output.
                            if (btn.DataContext is TempVar temp)
                            {
                                string varJson = JsonSerializer.Serialize(temp);
                                sb.Append("[[").Append(varJson).Append("]]");
                            }
                        }
                    }

                    // Last() is compared by reference, so every paragraph except the final one is
                    // followed by a line break.
                    if (block != blocks.Last())
                    {
                        sb.AppendLine();
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// The 0.1 tolerance treats 14.05 and 14 as the same size.
        /// </summary>
        private static bool AreClose(double a, double b) => Math.Abs(a - b) < 0.1;

        /// <summary>
        /// Returns null when a Run needs no markup; otherwise it returns a token with the Run's
        /// text and each difference from the defaults. Bold, italic and underline count whenever
        /// they are set, whatever the defaults passed in.
        /// </summary>
        private static StyledSpanToken BuildStyledTokenIfNeeded(
            Run run,
            double defSize,
            FontFamily defFamily,
            FontWeight defWeight,
            FontStyle defStyle,
            string defFg,
            string defBg)
        {
            bool bold = run.FontWeight == System.Windows.FontWeights.Bold;
            bool ital = run.FontStyle == System.Windows.FontStyles.Italic;
            bool under = run.TextDecorations == TextDecorations.Underline;

            // A size of zero or less never counts as a difference.
            bool sizeDiff = run.FontSize > 0 && !AreClose(run.FontSize, defSize);
            bool famDiff = run.FontFamily != null && run.FontFamily.Source != defFamily?.Source;

            var fgStr = (run.Foreground as SolidColorBrush)?.Color.ToString();
            var bgStr = (run.Background as SolidColorBrush)?.Color.ToString();

            bool fgDiff = !string.IsNullOrWhiteSpace(fgStr) && fgStr != defFg;
            // A background that prints as "#00FFFFFF" has alpha 00, so it is fully transparent and
            // treated as no background.
            bool bgDiff = !string.IsNullOrWhiteSpace(bgStr) && bgStr != defBg && bgStr != "#00FFFFFF";

            bool needsStyle = bold || ital || under || sizeDiff || famDiff || fgDiff || bgDiff;
            if (!needsStyle) return null;

            return new StyledSpanToken
            {
                typeClass = "style",
                text = run.Text,

                bold = bold,
                italic = ital,
                underline = under,

                fontSize = sizeDiff ? run.FontSize : 16,
                fontFamily = famDiff ? run.FontFamily?.Source : null,

                color = fgDiff ? fgStr : null,
                bgColor = bgDiff ? bgStr : null
            };
        }

        /// <summary>
        /// Creates a manual variable with a unique id and a placeholder label, then opens the
        /// variable form on it.
        /// </summary>
        private void btn_insert_var_Click(object sender, RoutedEventArgs e)
        {
            TempVar variabel = new TempVar()
            {
                group_id = this.formData.id,
                id = CoreHelper.uniqueId().ToString(),
                label = "متغییر جدید"
            };
            BandGharardadٰVarForm form = new BandGharardadٰVarForm(variabel);
            form.callBackClose = (var) =>
            {
                // A variable whose label comes back blank is dropped without being inserted.
                if (string.IsNullOrWhiteSpace(var.label))
                    return;
                rtbEditor.InsertInline(createBtnVar(var));
                rtbEditor.Focus();
            };
            Dialog.Show(form);
        }
        /// <summary>
        /// Builds the inline button for a variable. Its DataContext holds the TempVar that
        /// GetRichTextWithTokens serializes, so changes to that object are what gets saved. System
        /// variables get the blue brush, a read-only tooltip and a click that only shows a message;
        /// other variables open the variable form.
        /// </summary>
        public InlineUIContainer createBtnVar(TempVar var)
        {
            bool isSystemVar = BandSystem.isSystemVar(var.id);
            Button varButton = new Button
            {
                Content = var.label,
                Foreground = Brushes.White,
                Background = isSystemVar ? BandGharardadForm.systemVarBrush : Brushes.Black,
                Padding = new Thickness(2),
                DataContext = var,
                Focusable = false,
                Cursor = System.Windows.Input.Cursors.Hand,
                FontWeight = var.bold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = var.italic ? FontStyles.Italic : FontStyles.Normal,
                FontFamily = new FontFamily(displayFont(var.fontFamily)),
                ToolTip = isSystemVar
                    ? "متغییر مخصوص طرفین قرارداد؛ مقدارش از اطلاعات طرفین خوانده می شود و قابل ویرایش نیست"
                    : "برای ویرایش کلیک کنید"
            };
            varButton.Click += (s, args) =>
            {
                // متغییر مخصوص طرفین قابل ویرایش نیست؛ برداشته شدن متغییر هم
                // عمداً تنها از طریق حذف خود آن از متن ممکن است، نه منوی کلیک راست
                if (isSystemVar)
                {
                    MessageBoxC.Show(
                        "این متغییر مخصوص طرفین قرارداد است و قابل ویرایش نیست."
                        + Environment.NewLine + "مقدار آن هنگام چاپ از اطلاعات طرفین (اجاره/فروش) خوانده می شود."
                        + Environment.NewLine + "برای برداشتن آن، از داخل متن حذفش کنید.");
                    return;
                }
                // Edits the same TempVar. On close, the button takes the returned object as its
                // DataContext and its label as Content, so the next save writes the updated
                // variable.
                var form = new BandGharardadٰVarForm(var);
                form.callBackClose = (updated) =>
                {
                    varButton.DataContext = updated;
                    varButton.Content = updated.label;
                };
                Dialog.Show(form);
            };
            // Centering on the baseline keeps the button level with the surrounding text line.
            return new InlineUIContainer(varButton)
            {
                BaselineAlignment = BaselineAlignment.Center
            };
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
        /// Toggles underline on the text based on its current state, then flips the underline flag
        /// of each selected variable. The button's appearance is not changed here, only the flag
        /// that is saved.
        /// </summary>
        private void btnUnder_Click(object sender, RoutedEventArgs e)
        {
            TextSelection sel = rtbEditor.Selection;
            if (sel == null || sel.IsEmpty) return;

            object value = sel.GetPropertyValue(Inline.TextDecorationsProperty);
            bool isUnder = value != DependencyProperty.UnsetValue && object.Equals(value, TextDecorations.Underline);
            sel.ApplyPropertyValue(Inline.TextDecorationsProperty, isUnder ? null : TextDecorations.Underline);
            foreach (var btnVar in GetSelectedVarButtons())
            {
                if (btnVar.DataContext is TempVar vr)
                {
                    vr.underline = !vr.underline;
                }
            }
        }

        /// <summary>
        /// Applies onValue to the selected text unless the whole selection already has it, in which
        /// case offValue is applied. Each selected variable then flips its own bold or italic flag
        /// and look on its own. Example: if a bold variable sits inside plain selected text, the
        /// text becomes bold while the variable becomes normal.
        /// </summary>
        private void ToggleSelectionProperty(DependencyProperty prop, object onValue, object offValue)
        {
            TextSelection sel = rtbEditor.Selection;
            if (sel == null || sel.IsEmpty) return;

            object current = sel.GetPropertyValue(prop);
            bool isOn = current != DependencyProperty.UnsetValue && current.Equals(onValue);
            sel.ApplyPropertyValue(prop, isOn ? offValue : onValue);

            foreach (var btnVar in GetSelectedVarButtons())
            {
                if (prop == TextElement.FontStyleProperty)
                {
                    if (btnVar.DataContext is TempVar vr)
                    {
                        isOn = !vr.italic;
                        btnVar.FontStyle = isOn ? (FontStyle)onValue : (FontStyle)offValue;
                        vr.italic = isOn;
                    }
                }
                if (prop == TextElement.FontWeightProperty)
                {
                    if (btnVar.DataContext is TempVar vr)
                    {
                        isOn = !vr.bold;
                        btnVar.FontWeight = isOn ? (FontWeight)onValue : (FontWeight)offValue;
                        vr.bold = isOn;
                    }
                }
            }
        }
        // تا بروزرسانی کادرها داده‌های متغیر بازنویسی نشوند
        public bool canChangeData = true;
        /// <summary>
        /// Does nothing while canChangeData is false, that is, during the toolbar refresh. Entries
        /// whose content is not a number do nothing either. Otherwise the size goes to the selected
        /// text and to every selected variable button and its TempVar.
        /// </summary>
        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!canChangeData) return;
            if (rtbEditor == null) return;

            if (cmbFontSize.SelectedItem is ComboBoxItem item &&
                double.TryParse(item.Content.ToString(), out double size))
            {
                // اعمال روی متن معمولی
                TextSelection sel = rtbEditor.Selection;
                if (sel != null && !sel.IsEmpty)
                {
                    sel.ApplyPropertyValue(TextElement.FontSizeProperty, size);
                }
                // اعمال روی متغیر انتخاب شده
                foreach (var btnVar in GetSelectedVarButtons())
                {
                    btnVar.FontSize = size;
                    if (btnVar.DataContext is TempVar temp)
                    {
                        temp.fontSize = size;
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order. It
        /// returns null when root is null or no such descendant exists.
        /// </summary>
        private static T FindDescendant<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T typed) return typed;
                var inner = FindDescendant<T>(child);
                if (inner != null) return inner;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields each variable button whose element overlaps the selection, meaning it
        /// starts before the selection end and ends after its start. For an empty selection, start
        /// equals end, so a button matches only if its element strictly encloses the caret. Each
        /// enumeration rescans every paragraph.
        /// </summary>
        private IEnumerable<Button> GetSelectedVarButtons()
        {
            var sel = rtbEditor.Selection;
            if (sel == null) yield break;

            var start = sel.Start;
            var end = sel.End;

            // همه ی پاراگراف ها
            foreach (var paragraph in rtbEditor.Document.Blocks.OfType<Paragraph>())
            {
                foreach (var inline in paragraph.Inlines)
                {
                    if (inline is InlineUIContainer container && container.Child is Button btn)
                    {
                        if (inline.ElementStart.CompareTo(end) < 0 &&
                            inline.ElementEnd.CompareTo(start) > 0)
                        {
                            yield return btn;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The full list of system fonts, sorted by name, kept so the search filter in
        /// cmbFontFamily_KeyUp can restore it.
        /// </summary>
        private List<FontFamily> allFonts = new List<FontFamily>();
        /// <summary>
        /// Selects the template font if it is installed; otherwise FirstOrDefault leaves nothing
        /// selected.
        /// </summary>
        private void cmbFontFamily_Loaded(object sender, RoutedEventArgs e)
        {
            allFonts = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            cmbFontFamily.ItemsSource = allFonts;
            cmbFontFamily.SelectedItem = allFonts.FirstOrDefault(f => f.Source == this.templateFont);
        }
        // انتخاب قلم برای متن و متغیر
        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during the toolbar refresh, so that displaying a variable's font does not
            // rewrite it.
            if (!canChangeData)
            {
                return;
            }
            if (rtbEditor == null) { return; }
            if (cmbFontFamily.SelectedItem is FontFamily selectedFont)
            {
                // متن غیر متغیر
                var sel = rtbEditor.Selection;
                if (sel != null && !sel.IsEmpty) sel.ApplyPropertyValue(TextElement.FontFamilyProperty, selectedFont);

                foreach (var btn in GetSelectedVarButtons())
                {
                    if (btn.DataContext is TempVar vr)
                    {
                        // Variables store the font's Source name. On reload, displayFont maps the
                        // default names back to the template font.
                        vr.fontFamily = selectedFont.Source;
                        btn.FontFamily = new FontFamily(vr.fontFamily);
                    }
                }
            }
        }
        // ComboBox فونت‌ها
        private void cmbFontFamily_KeyUp(object sender, KeyEventArgs e)
        {
            // Filters the font list on every key release by a case-insensitive substring of the
            // typed text, and blank text restores the full list. Example: typing "sans" keeps
            // every family whose name contains "Sans".
            string searchText = cmbFontFamily.Text?.Trim() ?? "";

            if (string.IsNullOrWhiteSpace(searchText))
            {
                cmbFontFamily.ItemsSource = allFonts; // نمایش همه
            }
            else
            {
                var filteredFonts = allFonts
                    .Where(f => f.Source.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();

                cmbFontFamily.ItemsSource = filteredFonts; // فقط نتایج مطابق
            }

            // Opens the drop-down so the filtered matches stay visible while typing.
            cmbFontFamily.IsDropDownOpen = true;
            cmbFontFamily.Items.Refresh();
        }
    }
}
