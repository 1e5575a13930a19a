/*
 * Runs pending background jobs of the types "user_register" and "backup_in_server". getItems first
 * resets jobs whose date_start is at least six hours old, then returns jobs with no date_start.
 * onRun stamps each job's date_start before running it, which marks it as taken until it finishes
 * or goes stale. A handler deletes a job when it is done, or calls reset so it can run again;
 * exceptions are caught and never reach the caller.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Api;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Job.Model;
using DalraVan.Modules.Login.Model;
using HandyControl.Tools.Extension;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;

namespace DalraVan.Modules.Job.Helper
{
    public class ScheduleJob
    {
        public void onRun()
        {
            getItems().ForEach(item =>
            {
                // Waits 100 ms before each job, so ten jobs take at least one second.
                Thread.Sleep(100);
                // قفل کردن جاب که دوباره دریافت نشود
                try
                {
                    // getItems later reads this timestamp to find jobs that have been running too
                    // long.
                    item.update(
                        new { date_start = Carbon.Now().ToString("yyyyMMddHHmmss") }
                    );

                    try
                    {
                        // A job of any other type keeps its date_start and is only picked up again
                        // once getItems finds it six hours old.
                        switch (item.type)
                        {
                            case "user_register": // ثبت نام کاربر
                                user_register(item);
                                break;
                            case "backup_in_server": // بکاپ گیری از دیتابیس شبکه بصورت اتومات در پی سی سرور شبکه
                                backupInServer(item);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception from a handler resets the job, so a later run can retry it.
                        item.reset();
                    }
                }
                catch (Exception ex)
                {
                }
            });
            

        }
        protected void backupInServer(JobModel job)
        {
            string? databaseIp = DalraVan.Modules.Setting.Model.SettingLocalModel.get("network_db_ip");
            // Only the network's server, whose database is on loopback, takes the job.
            if (!DalraVan.Modules.Network.Classes.NetworkHelper.isLoopback(databaseIp)
                || !Core.Database.DB.isNetwork)
                return;

                // The job is deleted before the backup starts, so a failed backup is not retried
                // through the queue. The result is only reported through the
                // "backupInServer_message" setting.
                job.delete();

            DalraVan.Modules.Setting.Model.SettingModel.set("backupInServer_message", "در حال بکاپ گیری");
            string path = DalraVan.Modules.Core.FileSystem.path("assets\\backup", false);
            DalraVan.Modules.Core.FileSystem.createDir(path, false);
            // The backup returns the string "false" when it fails.
            string bkFile = Modules.BackUp.Classes.BackUpMysql.start(path);
            if (bkFile == "false")
            {
                DalraVan.Modules.Setting.Model.SettingModel.set("backupInServer_message", "هنگام بکاپ گیری خطای رخ داد");
                return;
            }
            // Stores the backup folder, not the backup file, after the "end:" prefix.
            DalraVan.Modules.Setting.Model.SettingModel.set("backupInServer_message", $"end:{path}");
        }



        protected System.Collections.Generic.IEnumerable<JobModel> getItems()
        {
            // The timestamps are fixed-width digit strings, so the "<=" string comparison follows
            // time order.
            new JobModel().disableCacheConnection()
                .Query()
                .WhereNotNull("date_start")
                .Where("date_start", "<=", Carbon.Now().AddHours(-6).ToString("yyyyMMddHHmmss"))
                .Get<JobModel>()
                .ForEach(job => job.reset());

            return new JobModel().disableCacheConnection()
                .Query()
                .WhereNull("date_start")
                .Get<JobModel>();
        }

        protected void user_register(JobModel job)
        {
            // First throws when the job data has no "userId" key, and int.Parse throws on a
            // non-numeric value. onRun catches either one and resets the job.
            string userId = job.dataJson().Where(q => q.Key == "userId").First().Value.ToString()!;
            var user = new UserModel().find<UserModel>(int.Parse(userId));

            if (user == null)
            {
                job.delete();
                return;
            }
            var res = Api.get<ApiStatus>("/app/register", new()
            {
                { "name", user.full_name },
                { "mobile", user.mobile! },
                { "version", DalraVan.Modules.License.Helper.LicenseHelper.getLicenseType() },
            });
            // A successful API status deletes the job. Otherwise it is reset and sent again on a
            // later run.
            if (res.status)
            {
                job.delete();
            }
            else
            {
                job.reset();
            }
        }

        protected T? getJson<T>(HttpResponseMessage res)
        {
            // Blocks on Result while the body is read as JSON, then converts it to T.
            return JsonSerializer.Deserialize<T>(res.Content.ReadFromJsonAsync<dynamic>().Result);
        }

    }
}
