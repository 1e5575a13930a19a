/*
 * Decides when and where database backups run and guards restores. startAuto compares the
 * last_auto_backup setting with the chosen period and calls start. start writes a dump through
 * BackUpMysql and, for a new dump in the default folder, uploads it through BackupInBrilatra when
 * the license allows cloud backup. restore first takes a safety dump via backupBeforeRestore, asks
 * before going on without one, loads the file and then restarts the application. Backup and
 * restore go ahead only when NetworkHelper reports a local database.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Setting.Model;
using System;
using System.IO;
using System.Windows;

namespace DalraVan.Modules.BackUp.Classes
{
    public class BackupHelper
    {
        /// <summary>
        /// Cloud-capable licenses read the period from backup_cloud_type and others from
        /// backup_type, both defaulting to day. With no stored last date the backup runs at once.
        /// Otherwise elapsed days are compared: day needs 1, week needs 7 and month needs 30, so a
        /// backup 10 days ago with week gives 10 &gt;= 7 and runs. Any other type value never
        /// triggers a backup.
        /// </summary>
        public static bool startAuto()
        {
            DateTime date = Carbon.Now();
            var last = SettingModel.get("last_auto_backup");
            
            string type;
            if (canCloud())
            {
                type= SettingModel.get("backup_cloud_type", "day");
            }else
            {
                type = SettingModel.get("backup_type", "day");
            }

            if (type == "no")
            {
                return false;
            }


            if (string.IsNullOrEmpty(last))
            {
                SettingModel.set("last_auto_backup", date);
                return start();
            }

            DateTime lastDate = Carbon.Parse(last);



            bool shouldBackup = false;

            switch (type)
            {
                case "day":
                    if ((date - lastDate).TotalDays >= 1)
                        shouldBackup = true;
                    break;

                case "week":
                    if ((date - lastDate).TotalDays >= 7)
                        shouldBackup = true;
                    break;

                case "month":
                    if ((date - lastDate).TotalDays >= 30)
                        shouldBackup = true;
                    break;
            }
            if (shouldBackup)
            {
                // The date is saved before start runs, so a failed backup still waits a full
                // period before the next automatic attempt.
                SettingModel.set("last_auto_backup", date);
                return start();
            }
            return false;
        }

        /// <summary>
        /// Cloud backup is available only for the pro and network license types.
        /// </summary>
        public static bool canCloud()
        {
            string licenseType = LicenseHelper.getLicenseType(false);
            return licenseType=="pro" || licenseType == "network";
        }

        /// <summary>
        /// An empty path means the default assets\backup folder; isDefault is captured before path
        /// is replaced. Returns false for a remote database or a failed dump, and otherwise true
        /// whether or not an upload happened or succeeded.
        /// </summary>
        public static bool start(string path="")
        {

            bool isDefault=path=="";
            if (!NetworkHelper.isLocalDb())
            {
                return false;
            }
            if (path == "")
            {
                path = FileSystem.path(@"assets\backup", false);
            }
            FileSystem.createDir(path,false);
            string status = "false";
            status = BackUpMysql.start(path);

            if (status == "false")
            {
                return false;

            }



            //ارسال به سرور
            if (status != "true" && isDefault && canCloud())
            {
                // An upload needs all four conditions: a freshly written dump (status is then its
                // path, not "true"), the default folder, a cloud license and a cloud period other
                // than no.
                string cloudType = SettingModel.get("backup_cloud_type");
                if (cloudType != "no")
                {
                    new BackupInBrilatra().upload(status);
                }
            }
            
            return true;

           
        }


        public static bool restore(string fileBk)
        {
            if (!NetworkHelper.isLocalDb())
            {
                return false;
            }

            if (!File.Exists(fileBk))
            {
                MessageBoxC.Show("فایل بکاپ پیدا نشد.");
                return false;
            }

            bool result=false;
            // A failed safety dump does not stop the restore by itself; the user must answer Yes
            // to go on.
            if (!backupBeforeRestore())
            {


                var dialogResult = HandyControl.Controls.MessageBox.Show(
                "گرفتن بکاپ از اطلاعات فعلی انجام نشد.\nاگر ادامه دهید اطلاعات فعلی بدون پشتیبان جایگزین می شود. ادامه می دهید؟",
                "بازیابی بکاپ",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
                );

                if (dialogResult != MessageBoxResult.Yes)
                {
                    return false;
                }
            }
            result = false;

            result= BackUpMysql.restore(fileBk);
            if (result)
            {
                // The restart happens only when BackUpMysql.restore returns true.
                CoreHelper.restart();
            }
            return result;
        }

        /// <summary>
        /// The name holds the Persian date and the clock time to the second. Calls in different
        /// seconds therefore get new files and do not take BackUpMysql.start's existing-file
        /// shortcut. Success needs a returned path that exists and is non-empty; any exception is
        /// logged and counts as failure.
        /// </summary>
        public static bool backupBeforeRestore()
        {
            try
            {
                string dir = FileSystem.path("assets\\backup\\before-restore", false);
                FileSystem.createDir(dir, false);

                DateTime now = Carbon.Now();
                MD.PersianDateTime.PersianDateTime dateTime = Carbon.convertToPersion(now);
                string filename =
                    "before-restore-" +
                    dateTime.ToString("yyyy-MM-dd") + "-" +
                    now.ToString("HH-mm-ss");

                string result = BackUpMysql.start(dir, filename);

                return result != "false" && File.Exists(result) && new FileInfo(result).Length > 0;
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
                return false;
            }
        }


    }
}
