/*
 * Live preview of a rent/sale contract. setData attaches the template, the form's field groups,
 * optional custom variables and collections to watch. A 400 ms timer, collection changes and the
 * refresh button all call refresh. refresh compares a signature of all values and rebuilds only
 * when something changed or the call is forced. loadTemplateParagraphs decodes the template's DOCX
 * once per template id into plain paragraphs and expands band placeholders. renderParagraphs turns
 * each paragraph into a TextBlock with coloured runs for variables. Clickable field runs are
 * indexed in keyRuns and keyBlocks, which scrollToKey, applyHighlight and keyClick rely on.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Themes;
using Scriban;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xceed.Words.NET;

namespace DalraVan.Modules.Estate.Views.RentSale {
    /// <summary>
    /// RentSalePreview.xaml - پیش‌نمایش انتهایِ فرم اجاره/فروش.
    /// قالبِ باز شده را همان‌جا نشان می‌دهد؛ فیلدهای فرم و بندهای جدول به‌جای
    /// متغیرها قرار می‌گیرند (مقدار = آبی). با کلیک روی مقدار، به فیلد مربوط در
    /// فرم می‌رویم.
    /// </summary>
    public partial class RentSalePreview : UserControl {
        protected EmailTemplateModel template;
        protected ObservableCollection<RentSaleGroupItem> groupItems;
        protected Func<Dictionary<string, string>> customVars;

        /// <summary>کلیک روی یک مقدار: کلید متغیر.</summary>
        public Action<string> keyClick;
        /// <summary>
        /// جدول‌های مشخصات طرفین به تفکیک کلید.
        /// </summary>
        public Func<Dictionary<string, List<RentCustomerModel>>> partyTables;

        /// <summary>
        /// Polls refresh unforced, so typing in the form updates the preview without any change
        /// events.
        /// </summary>
        protected DispatcherTimer timer;
        /// <summary>
        /// -1 means no template has been loaded yet, so the first refresh always loads paragraphs.
        /// </summary>
        protected int cachedTemplateId = -1;
        /// <summary>
        /// Flat paragraph texts after band expansion; an empty string renders as a spacer.
        /// </summary>
        protected List<string> templateParagraphs = new List<string>();

        /// <summary>
        /// The capturing group makes Regex.Split keep the tokens in its output. The non-greedy
        /// match keeps two tokens on one line separate, and Singleline lets a token span line
        /// breaks.
        /// </summary>
        protected static readonly Regex tokenRegex = new Regex(@"(\[\[.*?\]\]|\{\{.*?\}\})", RegexOptions.Singleline);
        protected static readonly Brush valueBrush = new SolidColorBrush(Color.FromRgb(0x15, 0x65, 0xC0));
        protected static readonly Brush emptyBrush = new SolidColorBrush(Color.FromRgb(0xE6, 0x7E, 0x22));
        protected static readonly Brush tableBrush = new SolidColorBrush(Color.FromRgb(0x82, 0x82, 0x82));
        protected static readonly Brush highlightBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0xF3, 0xB0));

        // بندهای قالبِ باز شده و بند سیستمی شرایط طرفین
        protected List<EmailTemplateItemModel> templateItems = new List<EmailTemplateItemModel>();
        /// <summary>
        /// The first system band with key "parties" and a non-empty body; null when the template
        /// has none.
        /// </summary>
        protected EmailTemplateItemModel partiesBand;
        /// <summary>
        /// Values of system variables from BandSystem.values, recomputed on every refresh.
        /// </summary>
        protected Dictionary<string, string> partyValues = new Dictionary<string, string>();

        // پایه‌ی نقشه‌ی ناوبری: هر TextBlock نگهدارنده‌ی یک کلید + Run های آبی داخلش.
        protected Dictionary<string, List<Run>> keyRuns = new Dictionary<string, List<Run>>();
        /// <summary>
        /// The first TextBlock that contains each key; used as the scroll target.
        /// </summary>
        protected Dictionary<string, TextBlock> keyBlocks = new Dictionary<string, TextBlock>();
        protected string highlightKey = null;

        // کش امضای مقادیر برای تشخیص فیلدی که تغییر کرده
        protected string lastSignature = null;
        /// <summary>
        /// Values of the last rebuild, compared by findChangedKey.
        /// </summary>
        protected Dictionary<string, string> lastValues = null;

        public RentSalePreview() {
            InitializeComponent();
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            timer.Tick += (s, e) => refresh();
            // Polling runs only while the control is in the visual tree.
            Loaded += (s, e) => timer.Start();
            Unloaded += (s, e) => timer.Stop();
        }

        /// <summary>اتصال به فرم: قالب باز شده + فیلدهای فعلی + رویداد تغییر.</summary>
        public void setData(EmailTemplateModel template, ObservableCollection<RentSaleGroupItem> groupItems, Func<Dictionary<string, string>> customVars = null, params INotifyCollectionChanged[] watchCollections) {
            this.template = template;
            this.groupItems = groupItems;
            this.customVars = customVars;
            // Removing the handler before adding it keeps repeated setData calls from attaching it
            // twice to the same collection.
            foreach (var c in watchCollections) {
                c.CollectionChanged -= watch_collection_changed;
                c.CollectionChanged += watch_collection_changed;
            }
            refresh(true);
        }

        protected void watch_collection_changed(object sender, NotifyCollectionChangedEventArgs e) {
            refresh(true);
        }

        private void btn_refresh_click(object sender, RoutedEventArgs e) {
            refresh(true);
        }

        /// <summary>بازسازی پیش‌نمایش — تنها در صورت تغییر داده‌ها یا اجبار.</summary>
        public void refresh(bool force = false) {
            // اگر تمپلیت یا فیلدها تغییر نکردند، صفحه دوباره ساخته نمی‌شود.
            if (template == null || groupItems == null) {
                // With no data there is nothing to render. Clearing the signature makes the next
                // call with data rebuild.
                paragraphsHost.Children.Clear();
                emptyHint.Visibility = Visibility.Visible;
                lastSignature = null;
                lastValues = null;
                return;
            }

            // Computed before the signature because buildSignature reads partyValues.
            partyValues = BandSystem.values(partyTables != null ? partyTables() : null);
            var values = buildValues();
            var signature = buildSignature(values);
            // Timer ticks land here unforced and stop when nothing changed.
            if (!force && signature == lastSignature)
                return;

            // Must run before lastValues is overwritten, since it compares against the previous
            // rebuild.
            var changedKey = findChangedKey(values);
            lastSignature = signature;
            lastValues = values;

            emptyHint.Visibility = Visibility.Collapsed;
            // Paragraphs must be loaded before rendering. Rendering recreates every run, so any
            // highlight has to be applied after it.
            loadTemplateParagraphs();
            renderParagraphs();

            // Scrolls to the field that just changed. Otherwise the existing highlight is
            // reapplied to the newly created runs.
            if (changedKey != null) {
                scrollToKey(changedKey);
            } else if (highlightKey != null) {
                applyHighlight(highlightKey);
            }
        }

        /// <summary>آخرین مقدارهای فیلدها به‌صورت دیکشنری (اولین آیتمِ هر کلید).</summary>
        protected Dictionary<string, string> buildValues() {
            // The first occurrence of a key across groups wins and null becomes "". For example,
            // if two groups both hold key "a", the first group's value is used.
            var values = new Dictionary<string, string>();
            foreach (var group in groupItems) {
                foreach (var item in group.items) {
                    if (!values.ContainsKey(item.key))
                        values[item.key] = item.value ?? "";
                }
            }
            return values;
        }

        /// <summary>
        /// Concatenates the template id, field pairs, party pairs and custom pairs. Custom pairs
        /// get a "{" prefix so they differ from a field with the same key. Any changed value yields
        /// a different string.
        /// </summary>
        protected string buildSignature(Dictionary<string, string> values) {
            var sb = new StringBuilder();
            sb.Append(template.id);
            foreach (var kv in values)
                sb.Append('|').Append(kv.Key).Append('=').Append(kv.Value);
            foreach (var kv in partyValues)
                sb.Append('|').Append(kv.Key).Append('=').Append(kv.Value);
            if (customVars != null)
                foreach (var kv in customVars())
                    sb.Append("|{").Append(kv.Key).Append('=').Append(kv.Value);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the first key, in enumeration order, whose value is new or differs from the last
        /// rebuild. It returns null on the first rebuild or when no value changed; removed keys are
        /// not reported.
        /// </summary>
        protected string findChangedKey(Dictionary<string, string> values) {
            if (lastValues == null)
                return null;
            foreach (var kv in values) {
                string old;
                if (!lastValues.TryGetValue(kv.Key, out old) || old != kv.Value)
                    return kv.Key;
            }
            return null;
        }

        protected void loadTemplateParagraphs() {
            // Paragraphs and band items are cached by template id, so they are reloaded only when
            // a different template id is attached.
            if (cachedTemplateId == template.id)
                return;

            templateParagraphs = new List<string>();
            try {
                templateItems = template.items().ToList();
                // بند سیستمی شرایط طرفین (مثل سایر بندها با مقدار سفارشی ویرایش می‌شود)
                partiesBand = templateItems.FirstOrDefault(q => q.system_key == "parties" && !string.IsNullOrEmpty(q.body));

                // The template body is a base64-encoded DOCX; only the plain text of each
                // paragraph is kept.
                var rawData = Convert.FromBase64String(template.body);
                using (var stream = new MemoryStream(rawData)) {
                    var doc = DocX.Load(stream);
                    var paragraphs = doc.Paragraphs.Select(p => p.Text).ToList();

                    var partiesPlaceholder = "{{band_parties}}";
                    // Decides where the parties band goes: at {{band_parties}} if the template has
                    // it, else at the first paragraph holding a table key.
                    var hasInlineParties = paragraphs.Any(text => text.Contains(partiesPlaceholder));
                    bool emittedParties = false;
                    var tableKeys = BandSystem.tableKeys();

                    foreach (var text in paragraphs) {
                        // بندهای قرارداد — متن بندهای عادی قالب
                        if (text.Contains("{{band_gharardad}}")) {
                            // One placeholder paragraph expands into the lines of all normal
                            // bands.
                            templateParagraphs.AddRange(bandParagraphs());
                            continue;
                        }

                        // لوگو در پیش‌نمایش نشان داده نمی‌شود
                        if (text.Contains("{{logo}}"))
                            continue;

                        bool hasPartiesToken = text.Contains(partiesPlaceholder);

                        // جدول مشخصات طرفین: متن کاملِ بند سیستمی، در جای پلیس‌هولدرِ
                        // درون قالب رندر می‌شود؛ اگر بند سیستمی نباشد،
                        // پیش‌فرضِ مشخصات طرفین.
                        var hasTableKeyToken = tableKeys
                            .Any(key => text.Contains("{{" + key + "}}"));
                        // Without a parties band, {{band_parties}} becomes the default side
                        // headings and tables, and a lone table-key paragraph stays as is. With a
                        // band, its lines are emitted exactly once at the chosen spot. Every other
                        // parties or table-key paragraph is dropped.
                        if (hasPartiesToken || hasTableKeyToken) {
                            if (partiesBand == null) {
                                if (hasPartiesToken)
                                    templateParagraphs.AddRange(defaultPartiesParagraphs());
                                else
                                    templateParagraphs.Add(text);
                            } else if ((hasInlineParties ? hasPartiesToken : !emittedParties) && !emittedParties) {
                                templateParagraphs.AddRange(bandLines(partiesBand));
                                emittedParties = true;
                            }
                            continue;
                        }

                        templateParagraphs.Add(text);
                    }
                }
            } catch {
                // Any failure in decoding, loading or parsing lands here. Paragraphs collected
                // before the failure stay, followed by this message.
                templateParagraphs.Add("خطا در بارگذاری قالب قرارداد");
            }
            // Set even after a failure, so a broken template is not retried until another id is
            // attached.
            cachedTemplateId = template.id;
        }

        /// <summary>پیش‌فرضِ مشخصات طرفین: برای هر طرف، عنوان و جدول مشخصات.</summary>
        protected List<string> defaultPartiesParagraphs() {
            // For each side of the template type, adds a label paragraph and a paragraph holding
            // its table token. The renderer shows that token as a grey note.
            var result = new List<string>();
            foreach (var side in BandSystem.sides(template.type)) {
                result.Add(side.label);
                result.Add("{{" + side.tableKey + "}}");
            }
            return result;
        }

        /// <summary>متن کاملِ بندهای عادی (non-system) به‌ترتیب نزولیِ order.</summary>
        protected List<string> bandParagraphs() {
            var result = new List<string>();
            // Only non-system bands, highest order first; bands with an empty body are skipped.
            var items = templateItems
                .Where(q => !q.isSystem)
                .OrderByDescending(q => q.order)
                .ToList();
            foreach (var item in items) {
                if (string.IsNullOrEmpty(item.body))
                    continue;
                result.AddRange(bandLines(item));
            }
            return result;
        }

        /// <summary>سطرهای متن یک بند؛ متغیرهای [[...]] به شناسه یا متن سبک تبدیل می‌شوند.</summary>
        protected List<string> bandLines(EmailTemplateItemModel item) {
            var result = new List<string>();
            // Each [[json]] token becomes its text when typeClass is "style". Otherwise it becomes
            // [[id]] so the renderer can look up the field; for example [[{"id":"x"}]] becomes
            // [[x]]. Invalid JSON leaves the token unchanged, and a missing id keeps the raw JSON
            // inside the brackets.
            var body = Regex.Replace(item.body, @"\[\[(.*?)\]\]", m => {
                var raw = m.Groups[1].Value;
                try {
                    var doc = System.Text.Json.JsonDocument.Parse(raw);
                    var typeClass = doc.RootElement.TryGetProperty("typeClass", out var tc) ? tc.GetString() : "var";
                    if (string.Equals(typeClass, "style", StringComparison.OrdinalIgnoreCase))
                        return doc.RootElement.TryGetProperty("text", out var txt) ? (txt.GetString() ?? "") : "";
                    var id = doc.RootElement.TryGetProperty("id", out var id2) ? id2.GetString() : raw;
                    return "[[" + id + "]]";
                } catch {
                    return m.Value;
                }
            }, RegexOptions.Singleline);
            // Splitting on \n and trimming \r handles both LF and CRLF bodies, one paragraph per
            // line.
            foreach (var line in body.Split(new[] { "\n" }, StringSplitOptions.None))
                result.Add(line.TrimEnd('\r'));
            // This empty line renders as an 8 px spacer between bands.
            result.Add(""); // فاصله پس از بند
            return result;
        }

        protected void renderParagraphs() {
            // Same first-occurrence rule as buildValues, but it keeps the whole item so
            // formatValue can see its type.
            var fieldMap = new Dictionary<string, RentSaleVarItem>();
            foreach (var group in groupItems) {
                foreach (var item in group.items) {
                    if (!fieldMap.ContainsKey(item.key))
                        fieldMap[item.key] = item;
                }
            }
            var customMap = customVars != null ? customVars() : new Dictionary<string, string>();
            var tableKeys = BandSystem.tableKeys();
            // Runs are recreated on every render, so the click and scroll index is rebuilt from
            // scratch.
            paragraphsHost.Children.Clear();
            keyRuns.Clear();
            keyBlocks.Clear();

            foreach (var paragraphText in templateParagraphs) {
                if (paragraphText.Trim() == "") {
                    paragraphsHost.Children.Add(new Border { Height = 8 });
                    continue;
                }

                var textBlock = new TextBlock {
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Justify,
                    FontSize = 13,
                    Margin = new Thickness(0, 0, 0, 6)
                };

                // For example, "A [[k]] B {{c}}" splits into "A ", "[[k]]", " B ", "{{c}}", "".
                // The empty pieces at the edges are skipped below.
                var tokens = tokenRegex.Split(paragraphText);
                foreach (var token in tokens) {
                    if (token == "")
                        continue;

                    if (token.StartsWith("[[") && token.EndsWith("]]")) {
                        var key = token.Substring(2, token.Length - 4);
                        // System variables come from partyValues and are not clickable, because no
                        // key is passed. Form fields are passed their key, which makes them
                        // clickable.
                        if (BandSystem.isSystemVar(key)) {
                            addValueRun(textBlock, partyValues.ContainsKey(key) ? partyValues[key] : "");
                        } else {
                            addValueRun(textBlock, fieldMap.ContainsKey(key) ? formatValue(fieldMap[key]) : "", key);
                        }
                    } else if (token.StartsWith("{{") && token.EndsWith("}}")) {
                        var key = token.Substring(2, token.Length - 4);
                        // Table keys are not expanded here; only a grey italic note stands in
                        // their place.
                        if (tableKeys.Contains(key)) {
                            // متن به‌جای جدول مشخصات طرفین
                            textBlock.Inlines.Add(new Run("— جدول مشخصات طرفین، هنگام پرینت نمایش داده می‌شود —") {
                                Foreground = tableBrush,
                                FontStyle = FontStyles.Italic
                            });
                        } else {
                            // Custom variables show their value but are not clickable.
                            addValueRun(textBlock, customMap.ContainsKey(key) ? customMap[key] : "");
                        }
                    } else {
                        textBlock.Inlines.Add(new Run(token));
                    }
                }

                paragraphsHost.Children.Add(textBlock);
            }
        }

        protected void addValueRun(TextBlock textBlock, string value, string key = null) {
            Run run;
            // Empty values show as orange underscores, so missing fields stand out in the text.
            if (string.IsNullOrEmpty(value)) {
                run = new Run("_______") { Foreground = emptyBrush };
            } else {
                run = new Run(value) { Foreground = valueBrush, FontWeight = FontWeights.Bold };
            }
            textBlock.Inlines.Add(run);

            if (key != null) {
                // Only the first TextBlock holding a key becomes its scroll target, while every
                // run is collected for highlighting.
                if (!keyRuns.ContainsKey(key)) {
                    keyRuns[key] = new List<Run>();
                    keyBlocks[key] = textBlock;
                }
                keyRuns[key].Add(run);
                run.Cursor = System.Windows.Input.Cursors.Hand;
                run.ToolTip = "رفتن به فیلد مربوطه در فرم";
                // A click highlights all runs of the key, then tells the form which field to
                // focus.
                run.MouseLeftButtonDown += (s, e) => {
                    applyHighlight(key);
                    keyClick?.Invoke(key);
                };
            }
        }

        /// <summary>اسکرول به محل فیلد در پیش‌نمایش (و هایلایت آن).</summary>
        public void scrollToKey(string key) {
            // Does nothing for keys without a clickable run, such as system variables or fields
            // absent from the template.
            if (key == null || !keyBlocks.ContainsKey(key))
                return;
            applyHighlight(key);
            var block = keyBlocks[key];
            // Deferred to Loaded priority so the freshly built TextBlock is laid out before
            // TranslatePoint. The 60 px offset leaves some context above it, and errors such as a
            // detached block are ignored.
            Dispatcher.BeginInvoke((Action)(() => {
                try {
                    var point = block.TranslatePoint(new Point(0, 0), paragraphsHost);
                    scrollHost.ScrollToVerticalOffset(Math.Max(0, point.Y - 60));
                } catch { }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        protected void applyHighlight(string key) {
            // Only the previous key's runs are cleared, and only when switching to a different
            // key.
            if (highlightKey != null && highlightKey != key && keyRuns.ContainsKey(highlightKey)) {
                foreach (var run in keyRuns[highlightKey])
                    run.Background = null;
            }
            // The key is kept even when it has no runs now, so a later render can reapply it.
            highlightKey = key;
            if (key != null && keyRuns.ContainsKey(key)) {
                foreach (var run in keyRuns[key])
                    run.Background = highlightBrush;
            }
        }

        /// <summary>قالب‌بندی مقدار فیلد: تاریخ شمسی و مبلغ با جداکننده.</summary>
        protected string formatValue(RentSaleVarItem item) {
            // Empty values return "" and so render as the placeholder.
            var value = item.value;
            if (string.IsNullOrEmpty(value))
                return "";
            try {
                if (item.type == "date") {
                    // Parsed with Carbon and shown in the Persian calendar as yyyy/MM/dd.
                    return Carbon.convertToPersionFormat(Carbon.Parse(value), "yyyy/MM/dd");
                }
                if (item.type == "dateltr") {
                    var persian = Carbon.convertToPersionFormat(Carbon.Parse(value), "yyyy/MM/dd");
                    // Reverses the date parts, e.g. "Y/M/D" becomes "D/M/Y", for left-to-right
                    // display.
                    return string.Join("/", persian.Split('/').Reverse());
                }
                if (item.isPrice) {
                    // Prices get group separators, e.g. "1500000" becomes "1,500,000" under a
                    // culture that uses commas.
                    if (double.TryParse(value, out var number))
                        return number.ToString("N0");
                }
            } catch { }
            // Reached by unknown types, unparsable prices and any exception thrown while
            // formatting, which all return the raw value.
            return value;
        }
    }
}
