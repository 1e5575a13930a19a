/*
 * Static helpers for a WPF app that is used all over the code. Nearly every UI touch goes through
 * ui(), which runs work synchronously on the application dispatcher, so these helpers can be
 * called from background threads. The helpers cover a single shared loading dialog, ID generation,
 * digit normalization, timers, dialogs, popups and JSON wrappers.
 */
using System;
using System.Threading.Tasks;
using System.Reflection;
using HandyControl.Controls;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Text.Json;
using System.Threading;
using DalraVan.Modules.Core.Views;
using System.Timers;
using HandyControl.Properties.Langs;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalraVan.Modules.Core.Classes
{
    public static class CoreHelper
    {
        // شمارنده جهانی (اتمیک)
        private static long _counter = DateTime.UtcNow.Ticks;

        /// <summary>
        /// Holds the one loading dialog that is open, so that loadingShow and loadingHide pair up;
        /// it is null while no dialog is shown.
        /// </summary>
        public static BoxLoading? loading;
        public static string? getVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }


        public static void loadingShow(string message = "")
        {
            // A second call while a dialog is open does nothing and keeps the first dialog and its
            // message.
            if (loading is not null)
            {
                return;
            }
            BoxLoading win = null!;
            CoreHelper.ui(() =>
            {
                win = new BoxLoading();
                win.setMessage(message);
            });
            // The field is set before the dialog is shown, so a loadingHide issued right after
            // this call finds it.
            loading = win;
            CoreHelper.ui(() =>
            {
                Dialog.Show(win);
            });

        }

        public static void loadingHide()
        {
            if (loading is null)
            {
                return;
            }
            // The field is cleared on the dispatcher thread together with the close, so a new
            // loadingShow can open a fresh dialog afterwards.
            CoreHelper.ui(() =>
            {
                loading.close();
                loading = null;
            });

        }
        public static bool isNumber(string input)
        {
            // All returns true for an empty string. char.IsDigit also accepts decimal digits of
            // other scripts, so "۱۲" passes as well.
            return input.All(char.IsDigit);
        }

        /// <summary>
        /// The counter starts at the UTC tick count of the first use of the class, and each call
        /// adds one atomically. Values are unique within a process even across threads and normally
        /// larger than any value from an earlier run.
        /// </summary>
        public static long uniqueId()
        {
            // هر نمونه یا تابع استاتیک دنیا همزمان به یک عدد یکتا می‌رسند
            return Interlocked.Increment(ref _counter);
        }

        public static long uniqueIdTen()
        {
            // The resolution is one second, so calls in the same second return the same value.
            return  DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Extension method that converts both Persian and Arabic-Indic digits; for example "۱۲٣"
        /// becomes "123". Other characters are left as they are.
        /// </summary>
        public static string convertToEnglishNumbers(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            string[] persianDigits = { "۰", "۱", "۲", "۳", "۴", "۵", "۶", "۷", "۸", "۹" };
            string[] arabicDigits = { "٠", "١", "٢", "٣", "٤", "٥", "٦", "٧", "٨", "٩" };

            for (int i = 0; i < 10; i++)
            {
                input = input.Replace(persianDigits[i], i.ToString());
                input = input.Replace(arabicDigits[i], i.ToString());
            }

            return input;
        }

        /// <summary>
        /// UseShellExecute hands the link to the shell's default handler; an exception from
        /// Process.Start propagates and true is returned otherwise.
        /// </summary>
        public static bool openLink(string link)
        {
            Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            return true;
        }

        /// <summary>
        /// The time is in seconds; for example 1.5 becomes a 1500 ms timer. The callback runs once
        /// on a thread-pool thread, not on the UI thread.
        /// </summary>
        public static System.Timers.Timer timerOneRun(double time, Action callback)
        {
            var timer = new System.Timers.Timer(time * 1000);

            timer.Elapsed += (s, e) => callback();
            timer.AutoReset = false; // تکرار نشه
            timer.Start();
            return timer;
        }

        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that creates it and repeats
        /// every interval until stopped, so it should be created on the UI thread.
        /// </summary>
        public static DispatcherTimer timer(double time, Action callback)
        {

            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += (sender, e) => callback();
            timer.Interval = TimeSpan.FromSeconds(time);
            timer.Start();

            return timer;
        }


        /// <summary>
        /// This wraps the callback in a dispatcher Invoke, so it runs on the application's UI
        /// thread even if the timer itself ticks on another dispatcher.
        /// </summary>
        public static DispatcherTimer timerUi(double time, Action callback)
        {
            return timer(time, () =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    callback();
                });
            });
        }

        public static void messageUi(string msg)
        {
            Application.Current.Dispatcher.Invoke(() => System.Windows.MessageBox.Show(msg));

        }
        public  static void messageUiNew(string msg)
        {
            Application.Current.Dispatcher.Invoke(() => MessageBoxC.Show(msg));
        }

        public static void ui(Action callback)
        {
            // Dispatcher.Invoke blocks the caller until the callback finishes and runs it in place
            // when called on the UI thread, so the caller can use values it sets right after this
            // returns.
            Application.Current.Dispatcher.Invoke(callback);
        }

        /// <summary>
        /// This returns at once; the callback later runs on the UI thread after being queued from a
        /// pool thread.
        /// </summary>
        public static void taskUi(Action callback)
        {

            Task.Run(() =>
            {
                ui(callback);
            });

        }

        public static void taskRun(Action callback)
        {

            Task.Run(callback);

        }
        public static void debug(string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg);

        }

        public static void restart()
        {
            // The restart starts a new instance first, and the exit then ends this one without
            // running further shutdown code.
            System.Windows.Forms.Application.Restart();
            Environment.Exit(0);
        }

        public static void exit()
        {
            Environment.Exit(0);
        }


        public static void showWinUi(object win)
        {
            CoreHelper.ui(() =>
            {
                Dialog.Show(win, "MainDialog");
            });
        }

        /// <summary>
        /// The action is retried for as long as the user answers Yes. A No rethrows the last
        /// exception with its original stack trace.
        /// </summary>
        public static void debugMysql(Action action)
        {
            while (true)
            {
                try
                {
                    action();
                    break; // کار با موفقیت انجام شد
                }
                catch (Exception ex)
                {
                    var result = System.Windows.MessageBox.Show("خطا در اتصال. دوباره تلاش می‌کنید؟",
                                                  "خطا", MessageBoxButton.YesNo, MessageBoxImage.Error);
                    if (result == MessageBoxResult.No)
                        throw; // کاربر تصمیم گرفت متوقف شود
                }
            }
        }

        /// <summary>
        /// This blocks on ShowDialog, so it must be called on the UI thread. It returns the typed
        /// text only when the button is used, and null when the window is closed any other way.
        /// </summary>
        public static string? prompt(string text, string title = "مقدار")
        {


            var w = new System.Windows.Window
            {
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
            };

            var panel = new StackPanel { Margin = new Thickness(20) };
            var label = new TextBlock { Text = text, Margin = new Thickness(0, 0, 0, 10) };
            var textBox = new System.Windows.Controls.TextBox { MinWidth = 250 };
            var button = new Button { Content = "تایید", Width = 80, IsDefault = true };

            // Setting DialogResult on a modal window already closes it and makes ShowDialog return
            // true.
            button.Click += (_, __) =>
            {
                w.DialogResult = true;
                w.Close();
            };

            w.FontFamily = new FontFamily("vazirmatn");
            panel.Children.Add(label);
            panel.Children.Add(textBox);
            panel.Children.Add(button);
            w.Content = panel;

            if (w.ShowDialog() == true)
                return textBox.Text;
            else
                return null;
        }

        /// <summary>
        /// Walks upward from the element and falls back to the logical parent, because elements
        /// inside a popup have no visual parent above the popup root. It stops at the first Popup
        /// found and unchecks its target when that target is a ToggleButton.
        /// </summary>
        public static void closePopup(DependencyObject? current)
        {
            while (current != null)
            {
                if (current is System.Windows.Controls.Primitives.Popup popup)
                {
                    // تغییر وضعیت باتنی که باعث باز شدن پاپ‌آپ شده
                    if (popup.PlacementTarget is System.Windows.Controls.Primitives.ToggleButton toggleButton)
                    {
                        toggleButton.IsChecked = false;
                    }
                    return;
                }

                // یک مرحله بالاتر بر اساس نوع درخت
                current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current);
            }
        }


        /// <summary>
        /// System.Text.Json defaults apply, so property names must match in case, and the text
        /// "null" gives a default value.
        /// </summary>
        public static T jsonDecode<T>(string data)
        {
            return JsonSerializer.Deserialize<T>(data);
        }

        /// <summary>
        /// A dynamic argument makes the call bind to the runtime type, so all of the object's
        /// public properties are written, not only those of a declared base type.
        /// </summary>
        public static string jsonEncode(dynamic data)
        {
            return (string)JsonSerializer.Serialize(data);
        }

    }
}
