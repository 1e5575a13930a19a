/*
 * Detects whether the office suite needed for printing is installed by looking at registry install
 * roots and at fixed executable paths. When it is found the print callback runs directly.
 * Otherwise a custom dialog offers a download link, running the callback anyway, or closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using DalraVan.Modules.Core.Views;

namespace DalraVan.Modules.Core.Classes
{
    public class CheckInstall
    {

        /// <summary>
        /// Probes each of the four path patterns with XX replaced by every number from start to end
        /// inclusive. The default range of 10 to 50 tests 164 paths, and the search stops at the
        /// first file that exists.
        /// </summary>
        public static bool IsAccessRuntimeInstalled(int start = 10, int end = 50)
        {
            // مسیرهای معمول نصب Access بر اساس نسخه اُفیس
            string[] officePaths = new[]
            {
                @"C:\Program Files\Microsoft Office\root\OfficeXX\MSACCESS.EXE",
                @"C:\Program Files (x86)\Microsoft Office\root\OfficeXX\MSACCESS.EXE",
                @"C:\Program Files\Microsoft Office\OfficeXX\MSACCESS.EXE",
                @"C:\Program Files (x86)\Microsoft Office\OfficeXX\MSACCESS.EXE",
            };

            // بازه مقادیر برای X از 10 تا 50
            for (int i = start; i <= end; i++)
            {
                foreach (var path in officePaths)
                {
                    string testPath = path.Replace("XX", i.ToString());

                    if (File.Exists(testPath))
                    {
                        return true; // Access نصب شده است
                    }
                }
            }

            return false; // Access نصب نشده یا پیدا نشد
        }


        public static bool IsInstallOfficePrint(Action callback)
        {
            // Both the native and the 32-bit registry views are checked for the 15.0 install root.
            string[] registryPaths = {
                @"SOFTWARE\Microsoft\Office\15.0\Common\InstallRoot",
                @"SOFTWARE\WOW6432Node\Microsoft\Office\15.0\Common\InstallRoot"
            };

            bool isInstalled = false;

            foreach (string regPath in registryPaths)
            {
                // OpenSubKey returns null when the key is absent, so a missing key only skips to
                // the next path.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key != null)
                    {
                        // The install is only counted when the key has a "Path" value; an empty
                        // key does not count.
                        object val = key.GetValue("Path");
                        if (val != null)
                        {
                            isInstalled = true;
                            break;
                        }
                    }
                }
            }

            // بررسی فایل اجرایی Access
            if (!isInstalled)
            {
                // Passing 15 for both bounds probes just the version-15 folder in the four
                // locations.
                isInstalled = CheckInstall.IsAccessRuntimeInstalled(15,15);
            }

            if (!isInstalled)
            {
                // Every button action returns true. Only the second button runs the callback, so
                // in that branch printing goes on only when the user chooses it.
                List<MessageBoxCustomButton> buttons = new List<MessageBoxCustomButton>
                {
                    new MessageBoxCustomButton(){label = "دانلود Office 2013",action = () =>
                    {
                        CoreHelper.openLink("https://soft98.ir/11741-Office-2013.html");
                        return true;
                    }},
                    new MessageBoxCustomButton(){label = "مهم نیست فایلو باز کن",action = () =>
                    {
                        callback.Invoke();
                        return true;
                    }},
                    new MessageBoxCustomButton(){label = "بستن پنجره",action = () => true}
                };
                // The trailing 430 is passed through to MessageBoxC.Show together with the message
                // and buttons.
                MessageBoxC.Show("برای چاپ، لازم است Microsoft Office 2013 روی سیستم شما نصب باشد.", buttons, 430);
            }

            if (isInstalled)
            {
                callback();
            }
            // The result reports detection only; it stays false even when the user goes on to run
            // the callback from the dialog.
            return isInstalled;
        }

    }
}
