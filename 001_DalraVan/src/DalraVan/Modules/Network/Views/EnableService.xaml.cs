using System;
using System.Threading.Tasks;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Job.Model;
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Network.Views
{
    public partial class EnableService : Window
    {
        /// <summary>
        /// Created in the constructor with this window and shared by the install and change-server
        /// flows for the administrator restart and the file download.
        /// </summary>
        public NetFtpMysql netFtpMysql;
        /// <summary>
        /// When true, PerformMainTasks skips the network search even if no local database is found;
        /// nothing in this class sets it, so callers must set it before PerformMainTasks runs.
        /// </summary>
        public bool skipNetworkCheck = false;

        public EnableService()
        {
            InitializeComponent();
            netFtpMysql = new NetFtpMysql(this);

            // The change and remove server buttons start collapsed, so the window shows only
            // install and scan by default.
            this.btn_change_server_b.Visibility = System.Windows.Visibility.Collapsed;
            this.btn_remove_server_b.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btn_install(object sender, RoutedEventArgs e)
        {
            if (!NetFtpMysql.IsRunningAsAdministrator())
            {
                netFtpMysql.RestartAsAdministrator();
                // Exiting right after the restart call means PerformMainTasks never runs in the
                // non-administrator process.
                Environment.Exit(0);
            }
            else
            {
                this.PerformMainTasks();
            }
        }

        // بدون نصب، فقط شبکه را اسکن می‌کند و سرورهای پیدا شده را لیست می‌کند
        private void btn_scan_network(object sender, RoutedEventArgs e)
        {
            // Both buttons stay disabled while the scan runs so no second scan or install can
            // start; the UI callback at the end of the task turns them back on whether or not
            // servers were found.
            btn_scan_network_el.IsEnabled = false;
            btn_install_el.IsEnabled = false;
            input_log.Text = "";
            setLog("در حال اسکن شبکه ...");

            Task.Run(() =>
            {
                // Each progress message from scanServers is forwarded to the log, and 255 is
                // passed through as is.
                var servers = NetworkHelper.scanServers(255, message => setLog(message));
                setLog("\n----------------------------\n");

                // For example, two servers log a count line, then for each one a bulleted title,
                // an indented description and a blank line.
                if (servers.Count == 0)
                {
                    setLog("هیچ سروری روی شبکه پیدا نشد");
                }
                else
                {
                    setLog(servers.Count + " سرور روی شبکه پیدا شد:");
                    setLog("");
                    foreach (NetworkServerInfo server in servers)
                    {
                        setLog("• " + server.title);
                        setLog("   " + server.description);
                        setLog("");
                    }
                }

                CoreHelper.ui(() =>
                {
                    btn_scan_network_el.IsEnabled = true;
                    btn_install_el.IsEnabled = true;
                });
            });
        }

        public void PerformMainTasks()
        {
            // The button text and log are reset on the UI thread before the background task
            // starts.
            btn_install_el.Content = "در حال بررسی شبکه ...";
            input_log.Text = "";

            Task.Run(async () =>
            {
                // The local check runs first and always logs, and the network search runs only
                // when skipNetworkCheck is false and MySQL is not already local, because the &&
                // chain stops at the first false.
                bool localInstalled = this.checkLocalBeforeInstall();

                // اگر دیتابیس از قبل روی همین سیستم نصب باشد، بررسی شبکه انجام نمی‌شود
                if (!skipNetworkCheck && !localInstalled && !this.checkNetworkBeforeInstall())
                {
                    // Returning here ends the task with nothing downloaded;
                    // checkNetworkBeforeInstall has already restored the button text and shown the
                    // message.
                    return;
                }

                CoreHelper.ui(() => btn_install_el.Content = "در حال نصب ...");

                // If the download fails, no install step runs.
                if (!await netFtpMysql.downloadFilesAsync()) return;
                setLog("\n----------------------------\n");
                // MySQL installs synchronously and FTP is awaited, so the firewall step and
                // setup() start only after both have finished.
                new NetMysqlInstall(this).start();
                setLog("\n----------------------------\n");
                await new NetFtpInstall(this).start();
                setLog("\n----------------------------\n");

                this.setupFirewall();
                setLog("\n----------------------------\n");
                this.setup();
            });
        }

        // بررسی می‌کند که دیتابیس و ftp از قبل روی همین سیستم نصب شده‌اند یا نه
        protected bool checkLocalBeforeInstall()
        {
            // The result depends only on MySQL: true whenever it is installed here, whatever the
            // FTP state, which changes only the log message.
            if (!NetMysqlInstall.isInstalled())
            {
                return false;
            }

            setLog("دیتابیس روی همین سیستم از قبل نصب شده، سرور همین سیستم است");

            if (NetFtpInstall.isInstalled())
            {
                setLog("ftp هم روی همین سیستم نصب است، فقط تنظیمات دوباره اعمال می شود");
            }
            else
            {
                setLog("ftp روی این سیستم پیدا نشد (حذف شده)، دوباره نصب می شود");
            }

            return true;
        }

        // روی کل شبکه می‌گردد؛ اگر سرور دیگری پیدا شد، نصب را متوقف می‌کند
        protected bool checkNetworkBeforeInstall()
        {
            setLog("در حال بررسی کل شبکه برای پیدا کردن سرور ...");

            // A null or empty result means no server was found; any other string is taken as an
            // existing server and stops the install.
            string server = NetworkHelper.findServer(255, message => setLog(message));
            if (String.IsNullOrEmpty(server))
            {
                setLog("سرور دیگری روی شبکه پیدا نشد، نصب ادامه پیدا می کند");
                return true;
            }

            setLog("سرور پیدا شد: " + server);
            setLog("\n----------------------------\n");
            setLog("نصب انجام نشد: سرور از قبل روی شبکه نصب شده است");
            setLog("برای وصل شدن به همین سرور، از گزینه «بررسی شبکه» استفاده کنید");

            // This method runs on the background task, so the button reset and the message box go
            // through CoreHelper.ui.
            CoreHelper.ui(() =>
            {
                btn_install_el.Content = "شروع نصب سرور";
                MessageBoxC.Show(
                    "سرور از قبل روی شبکه نصب شده است (" + server + ")" + Environment.NewLine +
                    "نصب دوباره ی سرور لازم نیست و باعث جدا شدن اطلاعات می شود." + Environment.NewLine +
                    "برای وصل شدن به همین سرور، از گزینه «بررسی شبکه» استفاده کنید."
                );
            });

            return false;
        }

        // پورت‌ها و برنامه‌ها به فایروال ویندوز اضافه می‌شوند تا بقیه سیستم‌ها به سرور دسترسی داشته باشند
        protected void setupFirewall()
        {
            setLog("در حال تنظیم فایروال");
            // The firewall result only picks the log message; installation continues either way.
            if (NetFirewallChecker.setup())
            {
                setLog("پورت های 3306 و 21 و برنامه های سرویس به فایروال اضافه شدند");
            }
            else
            {
                setLog("تنظیم فایروال انجام نشد، از داخل شبکه ممکن است اتصال برقرار نشود");
            }
        }

        protected void setup()
        {
            setLog("در حال راه اندازی سرویس ها");

            // Starts true and becomes false on any failed test; both tests always run, so both
            // results are logged.
            bool statusCheck = true;

            // بعد از نصب، برنامه روی همین سیستم برای دیتابیس و فایل‌ها از آدرس خودش استفاده می‌کند
            SettingLocalModel.set("network_db_ip", "127.0.0.1");
            SettingLocalModel.set("network_db_username", "root");
            SettingLocalModel.set("network_db_name", "amlak");
            // Each service's settings are written before its test runs, with passwords taken from
            // NetServiceChecker using the setting key.
            SettingLocalModel.set("network_db_password", NetServiceChecker.password("network_db_password"));

            if (TestConnectionNetwork.testMysql())
            {
                setLog("mysql با موفقیت انجام شد");
            }
            else
            {
                statusCheck = false;
                setLog("mysql انجام نشد");
            }

            SettingLocalModel.set("network_ftp_ip", "127.0.0.1");
            SettingLocalModel.set("network_ftp_username", "amlak");
            SettingLocalModel.set("network_ftp_password", NetServiceChecker.password("network_ftp_password"));

            if (TestConnectionNetwork.testFtp())
            {
                setLog("ftp با موفقیت انجام شد");
            }
            else
            {
                statusCheck = false;
                setLog("ftp انجام نشد");
            }

            if (statusCheck)
            {
                SettingLocalModel.setBool("network_status", true);
                CoreHelper.messageUi("سرویس ها با موفقیت نصب شدن برنامه نیاز هست ریستارت بشه");
                CoreHelper.restart();
            }
        }


        /// <summary>
        /// Callable from any thread, because the append runs through CoreHelper.ui. With br false
        /// no newline is added, so setLog("a") then setLog("b", false) leaves "a\nb" and the next
        /// text continues on that line.
        /// </summary>
        public void setLog(string txt, bool br = true)
        {
            CoreHelper.ui(() =>
            {
                input_log.Text += txt;
                if (br)
                {
                    input_log.Text += "\n";
                }
                input_log.ScrollToEnd();
            });
        }

        // قبل از جایگزینی سرور، از سرور اصلی پشتیبان گرفته می‌شود و تا پایان آن منتظر می‌ماند
        protected void backup()
        {
            setLog("درحال بکاب گیری از سرور اصلی");

            // The message is cleared before the job is queued so that an old value starting with
            // "end:" cannot end the wait below at once.
            SettingModel.set("backupInServer_message", "");
            JobModel.job("backup_in_server");
            MessageBox.Show("توجه داشته باشید برنامه املاک در سرور اصلی در حال اجرا باشه");

            bool statusCheck = true;
            string lastMessage = "";
            // The loop leaves only when the message starts with "end:". Empty values are ignored
            // and a repeated value is logged once, so the sequence "", "copy", "copy", "end:ok"
            // logs "copy" and then the done line.
            while (statusCheck)
            {
                string message = SettingModel.get("backupInServer_message");
                if (String.IsNullOrEmpty(message))
                {

                }
                else if (message.StartsWith("end:"))
                {
                    statusCheck = false;
                    setLog("بکاب گیری انجام شد");
                }
                else if (message != lastMessage)
                {
                    lastMessage = message;
                    setLog(message);
                }
            }
        }

        // یادآوری استفاده از گزینه حذف سرویس ها روی سرور اصلی پیش از جایگزینی
        protected void checkRemoveServer()
        {
            MessageBox.Show("لطفا رو سرور اصلی دکمه حذف سرویس های شبکه را بزنید ");
        }

        private void btn_change_server(object sender, RoutedEventArgs e)
        {
            // The administrator check works as in btn_install.
            if (!NetFtpMysql.IsRunningAsAdministrator())
            {
                netFtpMysql.RestartAsAdministrator();
                Environment.Exit(0);
            }
            else
            {
                input_log.Text = "";

                // This repeats the install order of PerformMainTasks without the local and network
                // checks, with a backup of the main server and a reminder placed between the
                // download and the MySQL install.
                Task.Run(async () =>
                {
                    if (!await netFtpMysql.downloadFilesAsync())
                    {
                        return;
                    }

                    //backup
                    this.backup();

                    //check
                    this.checkRemoveServer();



                    setLog("\n----------------------------\n");
                    new NetMysqlInstall(this).start();
                    setLog("\n----------------------------\n");
                    await new NetFtpInstall(this).start();
                    setLog("\n----------------------------\n");

                    this.setupFirewall();
                    setLog("\n----------------------------\n");
                    this.setup();
                });
            }
        }

        private void btn_remove_server(object sender, RoutedEventArgs e)
        {
        }
    }
}
