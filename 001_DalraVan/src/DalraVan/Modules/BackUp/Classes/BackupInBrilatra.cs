/*
 * Talks to the cloud backup service: it lists stored backups, uploads a zipped dump, and downloads
 * and unpacks one for restore. Every request goes to a path under domain and sends the same args
 * dictionary, built in the constructor from the device serial, the license_id setting and the app
 * name.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Setting.Model;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace DalraVan.Modules.BackUp.Classes
{
    public class BackupInBrilatra
    {
        // The service address comes from the backup_cloud_url setting; by default the vendor host.
        public string domain = SettingModel.get("backup_cloud_url", "https://cloud-backup.example");
        public Dictionary<string, string> args = new Dictionary<string, string>();
        public BackupInBrilatra()
        {
           args = new Dictionary<string, string>
            {
                { "device_id", LicenseHelper.getSerial() },
                { "licence_id", SettingModel.get("license_id") },

                { "app_name", "DalraVan" }
            };
        }

        public List<ApiFileBackup> files()
        {


            // The list comes from the files field of the /backup/files response.
            var result = Api.get<ApiBackupStatus>(domain + "/backup/files", args);
            return result.files;
        }

        /// <summary>
        /// pathFile supplies only the file name for the temporary download; link is the source.
        /// Only the first zip entry is extracted, always to the same temporary file. The old copy
        /// is deleted first because ExtractToFile without overwrite throws when the target exists.
        /// Returns that file's path, or an empty string when the download fails or the archive has
        /// no entries.
        /// </summary>
        public string download(string pathFile,string link)
        {

            string file = FileSystem.pathTemp(@"backup-download\"+Path.GetFileName(pathFile));
            string extractedFile = FileSystem.pathTemp("extract-backup-download.mysql");

            if (File.Exists(extractedFile))
            {
                File.Delete(extractedFile);
            }

            FileSystem.createDir(file,false);

            bool downloadStatus=Api.downloadFile(link, file);
            if (downloadStatus)
            {
                ZipArchive archive = System.IO.Compression.ZipFile.Open(file, ZipArchiveMode.Read);
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    entry.ExtractToFile(extractedFile);
                    return extractedFile;
                }
            }

            return "";
           
        }
        /// <summary>
        /// Zips the given dump under its own file name and posts the archive as the file field to
        /// /backup/upload, returning the status the service reports.
        /// </summary>
        public bool upload(string file)
        {
           
            // The name has only the date, so an earlier archive of the same day is replaced and
            // the archive holds only the latest dump.
            string zipPath = FileSystem.pathTemp("backup-" + Carbon.NowPersion().ToString("yyyy-MM-dd")+".zip");
            // Deleting first makes the Update-mode open create a new archive rather than add to an
            // old one. File.Delete does nothing when the file is missing.
            File.Delete(zipPath);

            using (var archive = System.IO.Compression.ZipFile.Open(zipPath, ZipArchiveMode.Update))
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }



            Dictionary<string, string> upFiles = new Dictionary<string, string>
            {
                { "file",zipPath }
            };

            var result = Api.post<ApiBackupStatus>(domain + "/backup/upload", args, upFiles);


            return result.status;
        }
    }
}
