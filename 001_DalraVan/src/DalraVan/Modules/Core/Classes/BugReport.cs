/*
 * Installs process-wide handlers for unhandled exceptions from the UI dispatcher, the app domain
 * and unobserved tasks, and routes every one through the same steps. Each exception is first
 * appended to a rolling log file beside the executable, together with the app version and
 * DB.lastQuery. LogError then checks the message for the ACE OLEDB provider name. Next, a message
 * that matches the MySQL "unable to connect" text only shows a connection dialog. Any other
 * exception is posted as a report to the "/app/debug" API, or only shown in a dialog when a
 * debugger is attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.Api;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Login.Model;

namespace DalraVan.Modules.Core.Classes
{
    /// <summary>
    /// Start must run once Application.Current exists, because the dispatcher handler is attached
    /// through it; calling it twice would attach every handler twice.
    /// </summary>
    public class BugReport
    {

        public void Start()
        {
                TaskScheduler.UnobservedTaskException += UnobservedTaskExceptionEvent;
                Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        private void UnobservedTaskExceptionEvent(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            // Task exceptions arrive wrapped in an AggregateException, so the first inner
            // exception is logged when there is one; for example a faulted Task.Run surfaces its
            // own exception rather than the wrapper.
            var ex = e.Exception.InnerException ?? e.Exception;
            BugReport.LogError(ex);
            // A true result means the connection dialog has already been shown, so no report is
            // sent for a lost database connection.
            if (!checkNetworkDbFtp(ex))
            {
                this.sendReport(ex);
            }
        }
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            BugReport.LogError(e.Exception);
            // ثبت آخرین خطا در فایل
            if (!checkNetworkDbFtp(e.Exception))
            {
                this.sendReport(e.Exception);
            }

            // Marking the exception handled keeps the WPF application running after the dialog
            // instead of terminating.
            e.Handled = true; // از بسته شدن برنامه جلوگیری کن
        }


        /// <summary>
        /// The app domain handler cannot stop termination when the runtime is ending the process;
        /// it only gets to log and report first.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            BugReport.LogError((Exception)e.ExceptionObject);
            if (!checkNetworkDbFtp((Exception)e.ExceptionObject))
            {
                this.sendReport((Exception)e.ExceptionObject);
            }
        }

        /// <summary>
        /// Matching is a plain substring test on the top-level message, so a wrapped MySQL error
        /// whose outer message differs is not caught here.
        /// </summary>
        protected bool checkNetworkDbFtp(Exception e)
        {
            if (e.Message.Contains("Unable to connect to any of the specified MySQL hosts"))
            {
                CoreHelper.ui(() =>
                {
                    MessageBox.Show("اتصال به دیتابیس قطع شده لطفا ارتباط شبکه خود را بررسی کنید", "خطای اتصال به دیتابیس", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return true;
            }
            return false;
        }


        /// <summary>
        /// BaseDirectory ends with a separator, so plain concatenation gives the full path of the
        /// log file next to the executable.
        /// </summary>
        private static string LogFilePath = AppDomain.CurrentDomain.BaseDirectory + "error_log.txt";

        /// <summary>
        /// The file is rewritten on every call, and a failure to read or write it is shown in a
        /// dialog rather than thrown. Either way, the provider check below still runs.
        /// </summary>
        public static void LogError(Exception ex)
        {
            try
            {
                string version = CoreHelper.getVersion();
                // One entry spans several lines because of the embedded newlines and the full
                // ex.ToString() text.
                string logEntry = $"[{DateTime.Now}] [V{version}]\n {ex.Message}\nlastQuery:{DB.lastQuery}\n{ex.ToString()}\n";
                List<string> logs = File.Exists(LogFilePath)
                    ? File.ReadAllLines(LogFilePath).ToList()
                    : new List<string>();

                logs.Add(logEntry);

                // The cap counts lines read back from the file plus the new entry as one item. A
                // file of 150 lines plus one entry keeps the last 100 items, which can cut an
                // older entry in half and leave the file a little over 100 lines.
                if (logs.Count > 100)
                {
                    logs = logs.Skip(logs.Count - 100).ToList();
                }

                File.WriteAllLines(LogFilePath, logs);
            }
            catch (Exception logError)
            {
                CoreHelper.ui(() => { MessageBox.Show(logError.Message); });
            }

            BugReport.checkIsAccessRuntimeInstalled(ex);

        }

        /// <summary>
        /// Any exception raised while matching or dispatching the UI work is swallowed so that
        /// logging never fails because of this check.
        /// </summary>
        protected static void checkIsAccessRuntimeInstalled(Exception ex) {
            try
            {
                if (!ex.Message.Contains("Microsoft.ACE.OLEDB")) return;
                // The dialog, the installer start and the process exit all run inside one
                // synchronous dispatcher call, in that order, so the app ends right after the
                // installer is launched.
                CoreHelper.ui(() =>
                {
                    MessageBox.Show("برنامه اکسس رو سیستم شما نصب نیست در حال نصب می باشد و زمانی که نصب به اتمام رسید برنامه رو دوباره اجرا کنید");
                    FileSystem.play("files/AccessRuntime.exe", false);
                    Environment.Exit(0);
                });


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This runs inside the global handlers, so every failure here is caught and shown instead
        /// of being allowed to raise another unhandled exception.
        /// </summary>
        private void sendReport(Exception ex)
        {
            // With a debugger attached nothing is posted, and the full exception is only shown.
            if (Debugger.IsAttached)
            {
                CoreHelper.ui(() => { MessageBox.Show(ex.Message + "\n" + ex.ToString(), "....خطا....", MessageBoxButton.OK, MessageBoxImage.Error); });
                return;
            }

            try
            {
                Dictionary<string, string> body = new Dictionary<string, string>();
                // The user lookup and license lookup share one try, so if either throws, "version"
                // falls back to "trial" and "mobile" may be missing.
                try
                {
                    var user = new UserModel().find<UserModel>(global::Modules.Login.Auth.userId);
                    if (user != null)
                    {
                        body.Add("mobile", user.mobile);
                    }
                    body.Add("version", LicenseHelper.getLicenseType(false));

                }
                catch (Exception)
                {
                    body.Add("version", "trial");
                }

                var versionApp = CoreHelper.getVersion();
                body.Add("version_app", versionApp);

                // This report text carries only the stack trace, while the log file entry stores
                // the whole ex.ToString().
                string errorMessage = $"[{DateTime.Now}] [V{versionApp}]\n {ex.Message}\n{DB.lastQuery}\n{ex.StackTrace}\n";

                body.Add("message", errorMessage);
                // The returned status is not inspected; only an exception thrown by the post moves
                // control to the catch below.
                var result = Classes.Api.post<ApiStatus>("/app/debug", body);

                CoreHelper.ui(() => { MessageBox.Show(ex.Message + "\n" + ex.ToString(), "..خطا..", MessageBoxButton.OK, MessageBoxImage.Error); });
            }
            catch (Exception e)
            {
                // The dialog shows both the original exception message and the message of the
                // failure that happened while reporting.
                CoreHelper.ui(() => { MessageBox.Show(ex.Message + "\n" + e.Message + "\n" + e.ToString(), "...خطا...", MessageBoxButton.OK, MessageBoxImage.Error); });
            }
        }
    }
}
