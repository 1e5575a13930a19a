/*
 * A WPF page that builds a recipient list for a bulk SMS, lets the user tick recipients, write a
 * body with variable placeholders, and send it now, schedule it, or save the selection as a group.
 * Recipients come from registered sources with filters, from saved groups, or from typed lines.
 * Each batch passes through addRecipients, which cleans it against the blacklist and drops mobiles
 * already listed. The grid shows a collection view over the recipients, so search and check-all
 * work on what is visible. Sending creates a campaign and, unless scheduled, runs it on a
 * background task that reports progress to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Modules.PhoneBook.Model;
using SqlKata.Execution;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;

namespace DalraVan.Modules.Notification.Views
{
    /// <summary>
    /// ارسال پیامک گروهی - کاربر: گیرنده‌ها را از منبع‌های مختلف می‌سازد، آن‌ها را
    /// تیک می‌زند، متن را با متغیر می‌نویسد و ارسال می‌کند. در پایان می‌تواند
    /// گیرنده‌های انتخاب‌شده را به‌عنوان گروه ذخیره کند.
    /// </summary>
    public partial class SmsBulkSend : Page
    {
        /// <summary>
        /// Backing list for the grid; addRecipients keeps Mobile unique within it, and stats and
        /// sending read it directly rather than through the view.
        /// </summary>
        private readonly ObservableCollection<Recipient> recipients = new ObservableCollection<Recipient>();
        /// <summary>
        /// Default view of the recipients; search_started sets its Filter, and setAllChecked
        /// enumerates it, so only rows passing the search are affected.
        /// </summary>
        private readonly ICollectionView view;
        /// <summary>
        /// Replaced at the start of each immediate send; stays null until the first one, which is
        /// why btn_cancel_click uses a null-conditional call.
        /// </summary>
        private CancellationTokenSource cancel;

        public SmsBulkSend(IEnumerable<Recipient> preset = null, string body = null)
        {
            // Must run first, since every named control used below is created here.
            InitializeComponent();

            // The grid binds to the view rather than the raw collection so filtering and refresh
            // go through one object.
            this.view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.recipients);
            this.itemsGrid.ItemsSource = this.view;

            // متغیرها
            foreach (var v in SmsBulkSender.vars)
            {
                // One button per entry of SmsBulkSender.vars: the value is the visible caption and
                // the key, kept in Tag, is the text inserted into the body.
                var button = new Button
                {
                    Content = v.Value,
                    Tag = v.Key,
                    Margin = new Thickness(0, 0, 5, 5),
                    ToolTip = "افزودن " + v.Key + " به متن",
                };
                // The key is read back from the clicked button's Tag and inserted at the caret.
                button.Click += (s, e) => this.insertVar((string)((Button)s).Tag);
                this.panel_vars.Children.Add(button);
            }

            this.loadSources();

            // فیلتر دسته‌بندی دفترچه
            var cats = new List<PhoneBookCat> { new PhoneBookCat { id = 0, title = "همه‌ی دسته‌ها" } };
            // Real categories follow a sentinel with id 0; currentFilter sends 0 for the sentinel,
            // which stands for every category.
            cats.AddRange(new PhoneBookCat().Query().OrderBy("title").Get<PhoneBookCat>());
            this.input_phonebook_cat.ItemsSource = cats;
            // Starts on the all-categories sentinel.
            this.input_phonebook_cat.SelectedIndex = 0;

            // پیش فرض: یک ساعت دیگر
            this.input_schedule.SelectedDateTime = Carbon.Now().AddHours(1);

            // Preset recipients go through the same cleaning and de-duplication, so a message box
            // can appear while the page is being built.
            if (preset != null)
            {
                this.addRecipients(preset);
            }
            if (!string.IsNullOrEmpty(body))
            {
                this.input_body.Text = body;
            }

            // Counts the preset recipients, which arrive already ticked or not depending on their
            // own IsChecked.
            this.updateStats();
            // Called directly so the length and parts label is filled even when no body was
            // passed; it ignores its arguments.
            this.body_changed(null, null);
        }

        // ==================================================================
        // منبع گیرنده‌ها
        // ==================================================================

        private void loadSources()
        {
            // Registered sources come first, then saved groups with a prefix; rebuilding resets
            // the selection to the first item, which happens after saving a group or closing the
            // groups dialog.
            var options = new List<SourceOption>(
                RecipientSources.all.Select(s => new SourceOption { Title = s.Title, Source = s })
            );

            foreach (var group in new SmsGroupModel().Query().OrderBy("title").Get<SmsGroupModel>())
            {
                options.Add(new SourceOption { Title = "گروه: " + group.title, Group = group });
            }

            this.input_source.ItemsSource = options;
            this.input_source.SelectedIndex = 0;
        }

        /// <summary>
        /// Null when the combo has no selection or holds something else.
        /// </summary>
        private SourceOption selectedOption => this.input_source.SelectedItem as SourceOption;

        private void source_changed(object sender, SelectionChangedEventArgs e)
        {
            // Group options have no Source, so the key is null and both filter panels are hidden.
            var key = this.selectedOption?.Source?.Key;
            this.panel_request_filter.Visibility = key == "requests" ? Visibility.Visible : Visibility.Collapsed;
            this.panel_phonebook_filter.Visibility = key == "phonebook" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Built fresh each call from the current controls; RequestType may be null, and a category
        /// combo with no int selected gives 0.
        /// </summary>
        private RecipientFilter currentFilter()
        {
            return new RecipientFilter
            {
                OnlyActive = this.input_only_active.IsChecked == true,
                RequestType = this.input_request_type.SelectedValue as string,
                PhoneBookCatId = this.input_phonebook_cat.SelectedValue is int v ? v : 0,
            };
        }

        private void btn_add_click(object sender, RoutedEventArgs e)
        {
            var option = this.selectedOption;
            if (option == null) return;

            // A saved group expands to its stored recipients; a source is queried with the filter
            // as currently set.
            var items = option.Group != null
                ? option.Group.recipients()
                : option.Source.Fetch(this.currentFilter()).ToList();

            this.addRecipients(items);
        }

        private void btn_add_manual_click(object sender, RoutedEventArgs e)
        {
            // هر خط یک شماره - می‌تواند به‌شکل «نام,شماره» هم باشد
            var lines = (this.input_manual.Text ?? "").Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // Each line is split at the first comma, Persian comma or tab only, so a line like
            // "Sara,NUMBER" gives name Sara and that mobile; a line with no separator becomes a
            // mobile with no name.
            var items = lines.Select(line =>
            {
                var parts = line.Split(new[] { ',', '،', '\t' }, 2);
                if (parts.Length == 2)
                    return new Recipient(null, 0, parts[0].Trim(), parts[1].Trim());
                return new Recipient(null, 0, null, line.Trim());
            });
            this.addRecipients(items);
            // Cleared after adding even when some lines were dropped; the message box reports
            // those.
            this.input_manual.Text = "";
        }

        /// <summary>
        /// MobileHelper.clean handles invalid, blacklisted and in-batch duplicate numbers; the set
        /// below then rejects mobiles already in the list.
        /// </summary>
        private void addRecipients(IEnumerable<Recipient> items)
        {
            // جلوگیری از تکرار
            var existing = new HashSet<string>(this.recipients.Select(r => r.Mobile));

            var cleaned = MobileHelper.clean(items, SmsBlacklistModel.all());

            int added = 0, skippedRepeat = 0;
            foreach (var r in cleaned.Items)
            {
                // HashSet.Add returns false for a mobile already present, whether from the list or
                // earlier in this batch.
                if (!existing.Add(r.Mobile))
                {
                    skippedRepeat++;
                    continue;
                }
                this.recipients.Add(r);
                added++;
            }

            this.updateStats();

            var message = added.ToString() + " گیرنده اضافه شد.";
            // Both kinds of duplicate are summed: if clean drops one repeat inside the batch and
            // one cleaned mobile is already listed, the message says 2.
            if (cleaned.Duplicate + skippedRepeat > 0) message += "\n" + (cleaned.Duplicate + skippedRepeat).ToString() + " شماره‌ی تکراری حذف شد.";
            if (cleaned.Invalid > 0) message += "\n" + cleaned.Invalid.ToString() + " مورد شماره‌ی موبایل معتبر نداشت.";
            if (cleaned.Blacklisted > 0) message += "\n" + cleaned.Blacklisted.ToString() + " شماره در لیست سیاه بود.";
            // A batch where nothing was dropped adds silently, with no message.
            if (cleaned.Duplicate + skippedRepeat + cleaned.Invalid + cleaned.Blacklisted > 0)
            {
                MessageBoxC.Show(message);
            }
        }

        private List<Recipient> checkedRecipients()
        {
            // Pushes a checkbox edit still pending in the grid into its Recipient before IsChecked
            // is read.
            this.itemsGrid.CommitEdit();
            return this.recipients.Where(r => r.IsChecked).ToList();
        }

        private void updateStats()
        {
            // Both counts cover the whole collection, including rows hidden by the search filter.
            this.label_stats.Text = "کل: " + this.recipients.Count.ToString() +
                                    "  |  انتخاب‌شده: " + this.recipients.Count(r => r.IsChecked).ToString();
        }

        private void setAllChecked(bool value)
        {
            // Rows hidden by the search are not enumerated and keep their state; Refresh makes the
            // grid re-read the changed flags.
            foreach (Recipient r in this.view)
            {
                r.IsChecked = value;
            }
            this.view.Refresh();
            this.updateStats();
        }

        /// <summary>
        /// A checkbox toggled in a cell changes the selected count.
        /// </summary>
        private void grid_cell_changed(object sender, EventArgs e) => this.updateStats();

        private void btn_check_all_click(object sender, RoutedEventArgs e) => this.setAllChecked(true);
        private void btn_uncheck_all_click(object sender, RoutedEventArgs e) => this.setAllChecked(false);

        private void btn_remove_click(object sender, RoutedEventArgs e)
        {
            // The remove button sits in a row, so its DataContext is that row's Recipient.
            var r = (sender as Button).DataContext as Recipient;
            if (r != null)
            {
                this.recipients.Remove(r);
                this.updateStats();
            }
        }

        private void btn_clear_click(object sender, RoutedEventArgs e)
        {
            this.recipients.Clear();
            this.updateStats();
        }

        private void search_started(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            var q = (e.Info ?? "").Trim();
            // An empty query clears the filter; otherwise rows match when Name or Mobile contains
            // the text, compared case-sensitively.
            this.view.Filter = string.IsNullOrEmpty(q)
                ? (Predicate<object>)null
                : o =>
                {
                    var r = (Recipient)o;
                    return (r.Name ?? "").Contains(q) || (r.Mobile ?? "").Contains(q);
                };
        }

        // ==================================================================
        // متن
        // ==================================================================

        private void insertVar(string key)
        {
            // Inserts the key at the caret, moves the caret just past it, and returns focus so
            // typing continues after the variable.
            var caret = this.input_body.CaretIndex;
            this.input_body.Text = this.input_body.Text.Insert(caret, key);
            this.input_body.CaretIndex = caret + key.Length;
            this.input_body.Focus();
        }

        private void body_changed(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while InitializeComponent is still creating controls, before
            // label_parts exists.
            if (this.label_parts == null) return;

            var text = this.input_body.Text ?? "";
            // Parts are per recipient; a personal text is noted because it is sent to each
            // recipient one by one.
            var parts = MobileHelper.smsParts(text);
            this.label_parts.Text = text.Length.ToString() + " کاراکتر  |  " +
                                    parts.ToString() + " پیامک برای هر نفر" +
                                    (SmsBulkSender.isPersonal(text) ? "\nمتن شخصی است و برای هر نفر جداگانه ارسال می‌شود." : "");
        }

        // ==================================================================
        // ذخیره به‌عنوان گروه
        // ==================================================================

        private void btn_save_static_click(object sender, RoutedEventArgs e)
        {
            // Stores a fixed snapshot of the ticked recipients as members; later changes to the
            // list do not affect it.
            var items = this.checkedRecipients();
            if (items.Count == 0)
            {
                MessageBoxC.Show("هیچ گیرنده‌ای انتخاب نشده است");
                return;
            }

            // The callback receives the name typed in the prompt; the group row is saved before
            // its members are attached.
            SmsTextPrompt.Show("نام گروه", title =>
            {
                var group = new SmsGroupModel
                {
                    title = title,
                    type = "static",
                    created_at = Carbon.Now(),
                };
                group.save<SmsGroupModel>();
                group.saveMembers(items);

                // Reloads so the new group shows as a source; this also resets the selected source
                // to the first item.
                this.loadSources();
                MessageBoxC.Show("گروه «" + title + "» با " + items.Count.ToString() + " عضو ذخیره شد");
            });
        }

        /// <summary>
        /// A dynamic group keeps the source key and the current filter as JSON instead of members,
        /// so it needs a registered source; a saved group selected as the source is refused.
        /// </summary>
        private void btn_save_dynamic_click(object sender, RoutedEventArgs e)
        {
            var option = this.selectedOption;
            if (option == null || option.Source == null)
            {
                MessageBoxC.Show("ابتدا یکی از بخش‌ها را به‌عنوان منبع انتخاب کنید");
                return;
            }

            // The source title is also passed to the prompt.
            SmsTextPrompt.Show("نام گروه", title =>
            {
                var group = new SmsGroupModel
                {
                    title = title,
                    type = "dynamic",
                    source_key = option.Source.Key,
                    filter_json = this.currentFilter().toJson(),
                    created_at = Carbon.Now(),
                };
                group.save<SmsGroupModel>();
                this.loadSources();
            }, option.Source.Title);
        }

        private void btn_groups_click(object sender, RoutedEventArgs e)
        {
            // Sources are reloaded when the dialog closes, so groups changed there show up in the
            // combo.
            var index = new SmsGroupIndex { callbackClose = this.loadSources };
            HandyControl.Controls.Dialog.Show(index);
        }

        // ==================================================================
        // ارسال
        // ==================================================================

        private void btn_send_click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: body, ticked recipients, then the schedule time if scheduling
            // is on.
            var body = (this.input_body.Text ?? "").Trim();
            var items = this.checkedRecipients();

            if (body == "")
            {
                MessageBoxC.Show("متن پیام الزامی می باشد");
                return;
            }
            if (items.Count == 0)
            {
                MessageBoxC.Show("هیچ گیرنده‌ای انتخاب نشده است");
                return;
            }

            DateTime? scheduledAt = null;
            if (this.input_schedule_bool.IsChecked == true)
            {
                scheduledAt = this.input_schedule.SelectedDateTime;
                // The chosen time must be strictly later than now; an empty picker is refused too.
                if (scheduledAt == null || scheduledAt.Value <= Carbon.Now())
                {
                    MessageBoxC.Show("زمان ارسال باید در آینده باشد");
                    return;
                }
            }

            // A personal body is rendered for the first recipient only, so the total is an
            // estimate: 50 recipients at 2 parts each is shown as 100.
            var parts = MobileHelper.smsParts(
                SmsBulkSender.isPersonal(body)
                    ? SmsBulkSender.render(body, items[0])   // نمونه تقریبی
                    : body);

            var confirm = "ارسال به " + items.Count.ToString() + " نفر" +
                          "\nتعداد تقریبی پیامک: " + (items.Count * parts).ToString() +
                          (scheduledAt != null ? "\nزمان ارسال: " + Carbon.convertToPersionFormat(scheduledAt.Value, "yyyy-MM-dd HH:mm") : "") +
                          "\n\nادامه می‌دهید؟";

            MessageBoxC.ShowYesNo(confirm, () =>
            {
                var title = "ارسال گروهی " + Carbon.convertToPersionFormat(Carbon.Now(), "yyyy-MM-dd HH:mm");
                // The campaign is created only after the user confirms; a scheduled one is stored
                // and not run here.
                var campaign = SmsBulkSender.createCampaign(title, body, items, scheduledAt);

                if (scheduledAt != null)
                {
                    MessageBoxC.Show("پیامک زمان‌بندی شد و در زمان تعیین‌شده ارسال می‌شود");
                    return;
                }

                this.startSending(campaign);
            });
        }

        private void startSending(SmsCampaignModel campaign)
        {
            this.cancel = new CancellationTokenSource();

            this.panel_progress.Visibility = Visibility.Visible;
            this.btn_send.IsEnabled = false;
            this.btn_cancel.IsEnabled = true;
            // Maximum is at least 1 so the bar stays valid when the campaign total is 0.
            this.progress.Maximum = Math.Max(1, campaign.total);
            this.progress.Value = 0;
            this.label_progress.Text = "در حال ارسال ...";

            var token = this.cancel.Token;

            System.Threading.Tasks.Task.Run(() =>
            {
                // A failure outside the sends themselves (the campaign's own reads and writes)
                // still ends the run below, with its message.
                string error = null;
                try
                {
                    // The callback runs on the worker thread, so each update is passed to the UI
                    // thread.
                    SmsBulkSender.run(campaign, (sent, failed, total) =>
                    {
                        CoreHelper.ui(() =>
                        {
                            this.progress.Value = sent + failed;
                            this.label_progress.Text = "ارسال‌شده: " + sent.ToString() + "  |  ناموفق: " + failed.ToString() + "  |  کل: " + total.ToString();
                        });
                    }, token);
                }
                catch (Exception e)
                {
                    BugReport.LogError(e);
                    error = e.Message;
                }

                // Runs after success, cancellation or error alike; an error message takes priority
                // over cancellation, and the final counts are read from the campaign itself.
                CoreHelper.ui(() =>
                {
                    this.btn_send.IsEnabled = true;
                    this.btn_cancel.IsEnabled = false;
                    var message = error != null ? "ارسال با خطا متوقف شد: " + error : token.IsCancellationRequested ? "ارسال متوقف شد" : "ارسال تمام شد";
                    MessageBoxC.Show(message + "\nارسال‌شده: " + campaign.sent.ToString() + "\nناموفق: " + campaign.failed.ToString());
                });
            });
        }

        private void btn_cancel_click(object sender, RoutedEventArgs e)
        {
            // Only requests cancellation; the run stops when SmsBulkSender.run checks the token,
            // and the button is disabled so the request is not repeated.
            this.cancel?.Cancel();
            this.btn_cancel.IsEnabled = false;
        }

        /// <summary>
        /// loadSources sets exactly one of Source or Group on each option; Title is the text shown
        /// in the combo.
        /// </summary>
        private class SourceOption
        {
            public string Title { get; set; }
            public IRecipientSource Source { get; set; } // منبع پویا
            public SmsGroupModel Group { get; set; }     // گروه ذخیره‌شده
        }
    }
}
