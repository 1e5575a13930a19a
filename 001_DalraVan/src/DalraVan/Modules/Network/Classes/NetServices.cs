using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Network.Views;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Network.Classes
{
    /// <summary>
    /// Whether the database or FTP server is installed here as a Windows service.
    /// </summary>
    public static class NetServiceChecker
    {
        public static readonly string[] mysqlServiceNames = { "MariaDB", "MySQL", "MySQL80" };
        public static readonly string[] ftpServiceNames = { "filezilla-server", "FileZilla Server" };

        public static bool isInstalled(string[] names)
        {
            try
            {
                return ServiceController.GetServices().Any(s => names.Contains(s.ServiceName, StringComparer.OrdinalIgnoreCase));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The password a server is installed with: the one this machine already keeps under the
        /// local setting key, else a new random one, kept there for the setup and the clients.
        /// </summary>
        public static string password(string key)
        {
            string value = SettingLocalModel.get(key);
            if (string.IsNullOrEmpty(value))
            {
                value = Guid.NewGuid().ToString("N");
                SettingLocalModel.set(key, value);
            }
            return value;
        }

        /// <summary>
        /// Runs an installer or service command hidden and waits for it; false when it can't start
        /// or ends with an error code.
        /// </summary>
        public static bool run(string file, string arguments, EnableService win)
        {
            try
            {
                win.setLog(Path.GetFileName(file) + " " + arguments);
                using var p = Process.Start(new ProcessStartInfo(file, arguments) { CreateNoWindow = true, UseShellExecute = false });
                p.WaitForExit();
                return p.ExitCode == 0;
            }
            catch (Exception e)
            {
                win.setLog(e.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// The network-server setup: administrator rights, and the installer files fetched from the
    /// vendor into the temp folder.
    /// </summary>
    public class NetFtpMysql
    {
        public static string mysqlInstaller => FileSystem.pathTemp("mariadb.msi");
        public static string ftpInstaller => FileSystem.pathTemp("filezilla-server.exe");
        protected EnableService win;

        public NetFtpMysql(EnableService win)
        {
            this.win = win;
        }

        public static bool IsRunningAsAdministrator()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        public void RestartAsAdministrator()
        {
            Process.Start(new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName) { UseShellExecute = true, Verb = "runas" });
        }

        public Task<bool> downloadFilesAsync()
        {
            return Task.Run(() =>
            {
                foreach (var file in new[] { mysqlInstaller, ftpInstaller })
                {
                    win?.setLog("در حال دانلود " + Path.GetFileName(file));
                    if (!Api.downloadFile(Api.baseUrl + "/download/" + Path.GetFileName(file), file))
                    {
                        win?.setLog("دانلود انجام نشد: " + Path.GetFileName(file));
                        return false;
                    }
                }
                return true;
            });
        }
    }

    /// <summary>
    /// Installs MariaDB as a service with the root password the setup then connects with, kept in
    /// the local setting network_db_password.
    /// </summary>
    public class NetMysqlInstall
    {
        protected EnableService win;

        public NetMysqlInstall(EnableService win)
        {
            this.win = win;
        }

        public static bool isInstalled() => NetServiceChecker.isInstalled(NetServiceChecker.mysqlServiceNames);

        public void start()
        {
            win.setLog("در حال نصب دیتابیس");
            if (isInstalled())
            {
                win.setLog("دیتابیس از قبل نصب است");
                return;
            }
            bool ok = NetServiceChecker.run("msiexec", $"/i \"{NetFtpMysql.mysqlInstaller}\" /qn SERVICENAME=MariaDB PASSWORD={NetServiceChecker.password("network_db_password")} ALLOWREMOTEROOTACCESS=true PORT=3306 INSTALLDIR=\"C:\\MariaDB\"", win);
            win.setLog(ok ? "دیتابیس نصب شد" : "نصب دیتابیس انجام نشد");
        }
    }

    /// <summary>
    /// Installs the FTP server as a service; the setup then logs in as amlak.
    /// </summary>
    public class NetFtpInstall
    {
        protected EnableService win;

        public NetFtpInstall(EnableService win)
        {
            this.win = win;
        }

        public static bool isInstalled() => NetServiceChecker.isInstalled(NetServiceChecker.ftpServiceNames);

        public Task start()
        {
            return Task.Run(() =>
            {
                win.setLog("در حال نصب ftp");
                if (!isInstalled())
                {
                    bool ok = NetServiceChecker.run(NetFtpMysql.ftpInstaller, "/S /user=amlak /password=" + NetServiceChecker.password("network_ftp_password") + " /dir=\"" + FileSystem.path("") + "\"", win);
                    win.setLog(ok ? "ftp نصب شد" : "نصب ftp انجام نشد");
                }
                NetServiceChecker.run("sc", "start filezilla-server", win);
            });
        }
    }
}
