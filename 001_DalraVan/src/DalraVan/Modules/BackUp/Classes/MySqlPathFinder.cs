using System; // ✅ اضافه شده برای Console.WriteLine
using System.IO;

namespace DalraVan.Modules.BackUp.Classes
{
    public static class MySqlPathFinder
    {
        /// <summary>
        /// مسیر برنامه mysqldump.exe را به ترتیب در مکان‌های جدید و قدیمی پیدا می‌کند.
        /// </summary>
        /// <param name="appName">mysqldump.exe یا mariadb-dump.exe</param>
        /// <returns>مسیر کامل فایل اجرایی در صورت وجود؛ در غیر این صورت null</returns>
        public static string FindMySqlPath(string appName = "mysqldump.exe")
        {
            // ۱. روش قدیمی: بررسی فولدرهای ثابت و زیرپوشه‌ها
            string path = FindInOldHardcodedPaths(appName);
            // The first hit wins, so fixed folders take priority over the registry, and the
            // registry over PATH; reordering changes which install is used when several exist.
            if (path != null) return path;

            // ۲. روش قدیمی: رجیستری سیستم‌عامل
            // Where there is no Windows registry the lookup throws; it then counts as not found.
            try { path = FindViaRegistry(appName); } catch { path = null; }
            if (path != null) return path;

            // ۳. جستجو در متغیر PATH سیستم (روش جدید – اضافه‌شده)
            path = FindInSystemPath(appName);
            if (path != null) return path;

            // Callers must handle null; nothing here throws when the tool is absent.
            return null; // در نهایت پیدا نشد
        }

        #region متدهای خصوصی

        /// <summary>
        /// جستجو در فولدرهای ثابت مشخص‌شده و زیرفولدرهای آن‌ها (روش قدیمی)
        /// </summary>
        private static string FindInOldHardcodedPaths(string appName)
        {
            // Roots that don't exist are skipped, so adding a drive or folder here costs only a
            // Directory.Exists check.
            string[] possibleRoots = new string[]
            {
                @"C:\MariaDB\bin",           // مستقیماً bin
                @"C:\laragon\bin\mysql",     // لاراگان
                @"C:\xampp\mysql\bin",       // XAMPP
                @"C:\wamp64\bin\mysql",      // WAMP 64
                @"C:\wamp\bin\mysql",        // WAMP 32
                @"D:\laragon\bin\mysql",     // لاراگان D
                @"E:\laragon\bin\mysql",     // لاراگان E
            };

            foreach (var root in possibleRoots)
            {
                if (!Directory.Exists(root))
                    continue;

                // ابتدا بررسی زیرپوشه‌ها (مثلاً C:\laragon\bin\mysql\mariadb-11.8.3-winx64\bin)
                try
                {
                    // Versioned subfolders are checked before the root itself, in the order the
                    // file system returns them, so with two versions installed either one may be
                    // chosen.
                    var subDirs = Directory.GetDirectories(root);
                    foreach (var sub in subDirs)
                    {
                        // Expects the layout root\<version>\bin\appName, e.g.
                        // C:\laragon\bin\mysql\<version>\bin\mysqldump.exe.
                        string candidate = Path.Combine(sub, "bin", appName);
                        if (File.Exists(candidate))
                            return candidate;
                    }
                }
                catch
                {
                    // در صورت خطا در دسترسی به زیرپوشه‌ها، ادامه می‌دهیم
                }

                // اگر در زیرپوشه‌ها نبود، خود فولدر ثابت را چک می‌کنیم (مثلاً C:\MariaDB\bin\mysqldump.exe)
                string directPath = Path.Combine(root, appName);
                if (File.Exists(directPath))
                    return directPath;
            }

            return null;
        }

        /// <summary>
        /// جستجو از طریق رجیستری سیستم‌عامل (روش قدیمی)
        /// </summary>
        private static string FindViaRegistry(string appName = "mysqldump.exe")
        {
            string[] valueNames = new[] { "Location", "INSTALLDIR", "InstallDir", "BaseDir", "MYSQL_ROOT" };
            // Both the 64-bit and 32-bit registry views are searched, so an installer that wrote
            // to either view is found.
            var regViews = new[] { Microsoft.Win32.RegistryView.Registry64, Microsoft.Win32.RegistryView.Registry32 };

            foreach (var view in regViews)
            {
                using (var root = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, view))
                {
                    // ۱. تلاش برای دسترسی مستقیم به MariaDB 10.4 (x64)
                    using (var exactKey = root.OpenSubKey(@"SOFTWARE\MariaDB 10.4 (x64)"))
                    {
                        // This exact key is tried first; the broad scan below would also reach it,
                        // so this only changes which match wins.
                        if (exactKey != null)
                        {
                            Console.WriteLine($"✓ کلید مستقیم پیدا شد: SOFTWARE\\MariaDB 10.4 (x64)");

                            foreach (string name in valueNames)
                            {
                                var val = exactKey.GetValue(name) as string;
                                if (!string.IsNullOrEmpty(val))
                                {
                                    // The trailing slash is trimmed before appending "bin"; a
                                    // value that already points at bin would give ...\bin\bin and
                                    // fail File.Exists.
                                    string candidate = Path.Combine(val.TrimEnd('\\', '/'), "bin", appName);
                                    if (File.Exists(candidate))
                                    {
                                        Console.WriteLine($"✓ پیدا شد: {candidate}");
                                        return candidate;
                                    }
                                }
                            }
                        }
                    }

                    // ۲. Loop برای پیدا کردن کلیدهایی که شامل "MariaDB" هستند
                    using (var softwareKey = root.OpenSubKey(@"SOFTWARE"))
                    {
                        if (softwareKey == null)
                            continue;

                        foreach (string subName in softwareKey.GetSubKeyNames())
                        {
                            // Case-insensitive substring match, so any SOFTWARE subkey containing
                            // "MariaDB" counts, whatever its version suffix.
                            if (subName.IndexOf("MariaDB", StringComparison.OrdinalIgnoreCase) < 0)
                                continue;

                            Console.WriteLine($"کلید پیدا شد → {subName}");

                            using (var subKey = softwareKey.OpenSubKey(subName))
                            {
                                if (subKey == null)
                                    continue;

                                foreach (string name in valueNames)
                                {
                                    var val = subKey.GetValue(name) as string;
                                    if (!string.IsNullOrEmpty(val))
                                    {
                                        string candidate = Path.Combine(val.TrimEnd('\\', '/'), "bin", appName);
                                        if (File.Exists(candidate))
                                        {
                                            Console.WriteLine($"✓ از رجیستری پیدا شد: {candidate}");
                                            return candidate;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// جستجو در متغیر PATH سیستم (روش جدید اضافه‌شده)
        /// </summary>
        private static string FindInSystemPath(string appName)
        {
            try
            {
                string pathEnv = Environment.GetEnvironmentVariable("PATH") ?? "";
                // Each PATH entry is trimmed and tried separately; an entry with invalid path
                // characters throws inside the inner try and is skipped without stopping the
                // search.
                string[] directories = pathEnv.Split(';', Path.PathSeparator, '\u0001');
                // Outside Windows the tools have no ".exe", and MariaDB also names them
                // mariadb-dump and mariadb.
                string bare = Path.GetFileNameWithoutExtension(appName);
                string[] names = { appName, bare, bare == "mysqldump" ? "mariadb-dump" : bare == "mysql" ? "mariadb" : bare };
                foreach (string dir in directories)
                {
                    foreach (string name in names)
                    {
                        try
                        {
                            string candidate = Path.Combine(dir.Trim(), name);
                            if (File.Exists(candidate))
                                return candidate;
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return null;
        }

        #endregion
    }
}
