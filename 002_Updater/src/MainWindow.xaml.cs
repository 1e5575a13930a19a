/*
 * Runs either as an update installer or as a package builder, depending on how many command-line
 * arguments it gets. With exactly two user arguments, a URL and a target file name, it downloads a
 * zip to a temp file on a worker thread and shows progress in the window. It then extracts the
 * entries over the application folder and starts the target with the argument UpdateSuccess before
 * exiting. Otherwise it tries to build update.zip from the paths listed in update-file-list.txt.
 * The fields are set in the Loaded handler and read later by the download callbacks, so they must
 * be filled before the download starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from args[1] and parsed as an absolute Uri when the download starts.
        /// </summary>
        string downloadUrl = "";
        /// <summary>
        /// Name of the program to start after installing, resolved against appDirectory.
        /// </summary>
        string targetFileName = "";
        /// <summary>
        /// A new Guid on each run gives every download its own temp file name.
        /// </summary>
        string tempDownloadPath = "";
        /// <summary>
        /// Folder of the running executable; it is both the extraction root and the source folder
        /// for packaging.
        /// </summary>
        string appDirectory = "";
        string mainExePath = "";

        public MainWindow()
        {
            InitializeComponent();
            // The work waits for Loaded so the window exists before any dialog or download begins.
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            appDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // GetCommandLineArgs puts the executable path at index 0, so a count of 3 means
            // exactly two user arguments, e.g. Updater.exe url App.exe.
            List<string> args = Environment.GetCommandLineArgs().ToList();
            if (args.Count != 3)
            {
                // Any other count, including none, means build a package; if createPackage returns
                // false, an error message is shown and the app exits.
                if (createPackage())
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    MessageBox.Show("آرگومان کافی ارسال نشده است.", "خطا", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                }
            }
            else
            {
                downloadUrl = args[1];
                targetFileName = args[2];
                tempDownloadPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + "-update.zip");
                // The download runs on a thread-pool thread, so every UI update that follows goes
                // through Dispatcher.Invoke.
                Task.Run(() => StartUpdateProcess());
            }
        }

        /// <summary>
        /// Exceptions thrown by the awaited download, such as from a malformed URL, are shown here
        /// and end the app; installing is left to the completed event.
        /// </summary>
        private async Task StartUpdateProcess()
        {
            try
            {
                Dispatcher.Invoke(() => txtStatus.Text = "در حال دانلود بروزرسانی...");

                using (WebClient client = new WebClient())
                {
                    // Both handlers are attached before the download starts so no progress report
                    // or completion is missed.
                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    client.DownloadFileCompleted += Client_DownloadFileCompleted;
                    await client.DownloadFileTaskAsync(new Uri(downloadUrl), tempDownloadPath);
                }
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() =>
                {
                    txtStatus.Text = "خطا در دانلود: " + ex.Message;
                    MessageBox.Show("خطا: " + ex.Message);
                    Application.Current.Shutdown();
                });
            }
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                progressBar.Value = e.ProgressPercentage;
                txtProgress.Text = $"{e.ProgressPercentage}%";

                // محاسبه مگابایت (همونطور که خواستید اعشاری برای حجم کلی باشه)
                double receivedMB = e.BytesReceived / 1024.0 / 1024.0;
                // Bytes become megabytes by two divisions by 1024, e.g. 5,242,880 bytes gives
                // 5.00.
                double totalMB = e.TotalBytesToReceive / 1024.0 / 1024.0;

                // تغییر فرمت متن سرعت
                txtSpeed.Text = $"{totalMB:0.00} MB / {receivedMB:#0.0} MB/s";
            });
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // When the download failed, the error is shown and the app exits without touching any
            // installed files.
            if (e.Error != null)
            {
                Dispatcher.Invoke(() =>
                {
                    txtStatus.Text = "خطا در دانلود!";
                    MessageBox.Show("خطا: " + e.Error.Message);
                    Application.Current.Shutdown();
                });
            }
            else
            {
                Dispatcher.Invoke(() => txtStatus.Text = "در حال نصب بروزرسانی...");

                try
                {
                    // استخراج فایل‌ها با جایگزینی
                    Dispatcher.Invoke(() =>
                    {
                        // Normalised root that each entry's resolved path is compared against.
                        string rootPath = Path.GetFullPath(appDirectory);
                        using (ZipArchive archive = ZipFile.OpenRead(tempDownloadPath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // GetFullPath collapses segments such as .., so an entry named
                                // ../x.dll resolves outside rootPath and is skipped by the check
                                // below.
                                string destinationPath = Path.GetFullPath(Path.Combine(appDirectory, entry.FullName));
                                if (!destinationPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                // Entry names ending in a slash are directory entries with no
                                // content, so only the folder is created.
                                if (entry.FullName.EndsWith("/"))
                                {
                                    Directory.CreateDirectory(destinationPath);
                                }
                                else
                                {
                                    // ایجاد ساختار پوشه‌ها در صورت نیاز
                                    Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                                    // ExtractToFile با پارامتر true، فایل‌های قبلی را override می‌کند
                                    entry.ExtractToFile(destinationPath, true);
                                }
                            }
                        }
                    });

                    // پایان
                    Dispatcher.Invoke(() => txtStatus.Text = "بروزرسانی با موفقیت انجام شد! در حال اجرا...");
                    // Waits 1.5 seconds so the success status stays visible before the target
                    // starts.
                    Task.Delay(1500).Wait(); // کمی صبر تا کاربر ببیند

                    // اجرای برنامه اصلی با ارسال پارامتر به آن
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = Path.Combine(appDirectory, targetFileName),
                        Arguments = "UpdateSuccess", // پارامتر پاس داده شده
                        UseShellExecute = true
                    });

                    // Shutdown has to run on the UI thread, so it is sent through the dispatcher
                    // after the process has been started.
                    Dispatcher.Invoke(() => Application.Current.Shutdown());
                }
                catch (Exception ex)
                {
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("خطا در نصب: " + ex.StackTrace);
                        Application.Current.Shutdown();
                    });
                }
            }
        }

        /// <summary>
        /// Returns false only when the list file is missing, which is the one case where the caller
        /// shows the argument error; in every other case it returns true, after showing either a
        /// success message or an exception.
        /// </summary>
        bool createPackage()
        {
            try
            {
                string outputZip = Path.Combine(appDirectory, "update.zip");
                string listFilePath = Path.Combine(appDirectory, "update-file-list.txt");

                if (!File.Exists(listFilePath))
                {
                    return false;
                }
                // Lines are trimmed, and blank lines and lines starting with # are dropped, so the
                // lines "# core", "", "App.exe" and "plugins" leave two paths.
                string[] inputPaths = File.ReadAllLines(listFilePath).Select(l => l.Trim()).Where(l => !string.IsNullOrEmpty(l) && !l.StartsWith("#")).ToArray();
                List<string> filesToZip = new List<string>();

                foreach (string relativePath in inputPaths)
                {
                    // List entries are relative to appDirectory: a file is added as written, and a
                    // folder expands to every file beneath it.
                    string fullPath = Path.Combine(appDirectory, relativePath);

                    if (File.Exists(fullPath)) // بررسی اینکه به فایل اشاره می کند یا خیر
                    {
                        filesToZip.Add(relativePath);
                    }
                    else if (Directory.Exists(fullPath)) // اینکه آیا به پوشه اشاره دارد
                    {
                        // Folder contents are turned into paths relative to appDirectory with
                        // forward slashes, the separator used in zip entry names.
                        var filesInDir = Directory.GetFiles(fullPath, "*.*", SearchOption.AllDirectories)
                            .Select(f => PathHelper.GetRelativePath(appDirectory, f)
                            .Replace("\\", "/"));

                        filesToZip.AddRange(filesInDir);
                    }
                    else
                    {
                        // A missing path only produces a warning; the package is still built from
                        // the rest.
                        MessageBox.Show("مسیر پیدا نشد: " + relativePath, "هشدار", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

                // ایجاد فایل زیپ
                if (File.Exists(outputZip))
                {
                    // Create mode needs a new file, so an earlier package is removed first.
                    File.Delete(outputZip); // حذف نسخه قبلی
                }

                using (var archive = ZipFile.Open(outputZip, ZipArchiveMode.Create))
                {
                    // Distinct keeps a path spelled the same way twice, such as a file listed both
                    // directly and through its folder, from being written twice.
                    foreach (var file in filesToZip.Distinct())
                    {
                        // کپی فایل در داخل زیپ با همان ساختار مسیر
                        archive.CreateEntryFromFile(Path.Combine(appDirectory, file), file);
                    }
                }

                // نمایش پیام
                MessageBox.Show(
                    $"پکیج آپدیت با موفقیت ساخته شد!\nتعداد فایل: {filesToZip.Count}\nمحل: {outputZip}",
                    "موفقیت",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );

            }
            catch (Exception ex)
            {
                MessageBox.Show("خطا: " + ex.Message);
            }

            return true;
        }
    }
}
