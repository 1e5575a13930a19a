/*
 * Backs up and restores the configured MySQL database by running the mysqldump and mysql
 * command-line tools that MySqlPathFinder locates. start streams the dump's standard output into a
 * .mysql file and reports the outcome as a string: "false" on failure, "true" when the target file
 * already exists, otherwise the new file's path. restore pipes a file's text into mysql's standard
 * input. Both read the user name, password and database name from SettingLocalModel and pass each
 * one through quoteArg so it stays a single argument.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;

namespace DalraVan.Modules.BackUp.Classes
{
    public class BackUpMysql
    {
        /// <summary>
        /// Without a fileName the name is db- plus the Persian date in yyyy-MM-dd form, so each
        /// folder gets one dump per day. Later calls that day hit the File.Exists check and return
        /// "true" without running mysqldump again.
        /// </summary>
        public static string start(string path,string fileName=null)
        {


            string dump = FindMySqlPath("mysqldump.exe");

            if(dump == null)
            {
                CoreHelper.ui(() =>
                {
                    MessageBoxC.Show("mysqldump پیدا نشد");
                });
                // Callers compare against the literal string "false", so failure is signalled that
                // way rather than with null.
                return "false";
            }

            string user = SettingLocalModel.get("network_db_username", "root");
            string password = SettingLocalModel.get("network_db_password");
            string database = SettingLocalModel.get("network_db_name", "amlak");
            DateTime datetime = Carbon.Now();
            var date = Carbon.convertToPersion(datetime);

            if (string.IsNullOrEmpty(fileName)) { 
                 fileName = "db-" +date.ToString("yyyy-MM-dd");
            }

            string file = path + @"\" + fileName + ".mysql";
           

            if (File.Exists(file))
            {
                return "true";
            }

            FileSystem.createDir(file,false);

            // The password flag is left out when the password is blank, because mysqldump treats a
            // bare -p as a request to prompt. The value is attached directly to -p because mysql
            // does not accept a space there.
            string dumpArgs = $"--protocol=tcp --default-character-set=utf8mb4 -u {quoteArg(user)} {(string.IsNullOrWhiteSpace(password) ? "" : "-p" + quoteArg(password))} {quoteArg(database)}";

            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = dump,
                    Arguments = dumpArgs,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    StandardOutputEncoding =Encoding.UTF8
                }
            };

            try
            {
                using (var sw = new StreamWriter(file,false, Encoding.UTF8))
                {
                    process.Start();
                    // All output is read before WaitForExit, because waiting first could block
                    // once the redirected pipe buffer fills. The whole dump is held in memory as
                    // one string before it is written.
                    string result = process.StandardOutput.ReadToEnd();
                    sw.Write(result);
                    process.WaitForExit();
                }
                // A non-zero exit code means the dump failed. The partly written file is deleted
                // so that a later call that day does not find it and return "true".
                if (process.ExitCode != 0)
                {
                    File.Delete(file);
                    return "false";
                }
            }catch(Exception e)
            {
                CoreHelper.ui(() =>
                {
                    MessageBox.Show(e.Message);
                });
                return "false";
            }
            return file;
        }

        /// <summary>
        /// Returns false only when mysql.exe is not found. Once the process has run it returns
        /// true; stderr text other than the command-line password warning is shown to the user but
        /// does not change the result.
        /// </summary>
        public static bool restore(string backupFile)
        {
            string pathFileMysql=FindMySqlPath("mysql.exe");

            if(pathFileMysql == null)
            {
                CoreHelper.ui(() =>
                {
                    MessageBoxC.Show("mysqld پیدا نشد");
                });
                return false;
            }

            string user = SettingLocalModel.get("network_db_username", "root");
            string password = SettingLocalModel.get("network_db_password");
            string database = SettingLocalModel.get("network_db_name", "amlak");

            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = pathFileMysql,
                    Arguments = $"--protocol=tcp -u {quoteArg(user)} {(string.IsNullOrWhiteSpace(password) ? "" : "-p" + quoteArg(password))} {quoteArg(database)}",
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();

            // Disposing this writer closes mysql's standard input, which ends the SQL stream so
            // mysql can finish; without that, the reads below would keep waiting.
            // UTF8Encoding(false) writes no byte-order mark ahead of the SQL.
            using (var sw = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)))
            {
                sw.Write(File.ReadAllText(backupFile,Encoding.UTF8));
            }
            string result = process.StandardOutput.ReadToEnd();

            string error = process.StandardError.ReadToEnd();
             process.WaitForExit();

            // 🔥 نمایش خطاهای واقعی
            if (!string.IsNullOrWhiteSpace(error) &&
                !error.Contains("Using a password on the command line interface"))
            {
                CoreHelper.ui(() =>
                {
                    MessageBoxC.Show("⚠️ خطا:\n" + error);
                });
            }

            return true;
        }

        public static string FindMySqlPath(string appName)
        {
            return MySqlPathFinder.FindMySqlPath(appName);
        }

        /// <summary>
        /// Wraps a value in double quotes following the Windows argument-parsing rules. Backslashes
        /// stay as they are unless they come before a quote or the closing quote; there they are
        /// doubled, and an inner quote gets one more backslash. For example ab"c becomes "ab\"c",
        /// x\ becomes "x\\", and null is treated as empty and gives "".
        /// </summary>
        private static string quoteArg(string value)
        {
            if (value == null)
            {
                value = "";
            }
            var sb = new StringBuilder("\"");
            int slashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    slashes++;
                    continue;
                }
                if (ch == '"')
                {
                    sb.Append('\\', slashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', slashes);
                }
                sb.Append(ch);
                slashes = 0;
            }
            sb.Append('\\', slashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }

}
