/*
 * Runs integration tests for users, settings, connection checks, the job queue, error reporting,
 * permissions, parallel inserts, the Persian date and the trial licence against the shared test
 * database. The class fixture creates one vendor server for all tests in the class and stores its
 * URL under the local setting vendor_api_url. Code that posts to the vendor therefore reaches that
 * server, and tests check what it received through Registered or Reports. xUnit builds and
 * disposes the class once per test, so the constructor makes the admin the current user and
 * Dispose puts user 1 back afterwards.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Job.Helper;
using DalraVan.Modules.Job.Model;
using DalraVan.Modules.License;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Permission.Model;
using DalraVan.Modules.Setting.Model;
using Modules.Login;
using VendorApi;

namespace DalraVan.Tests;

/// <summary>The vendor API stand-in on 127.0.0.1, reached through setting vendor_api_url.</summary>
public class VendorApiFixture : IDisposable
{
    /// <summary>
    /// Created once per test class by xUnit and shared by all its tests.
    /// </summary>
    public readonly VendorApiServer Server = new VendorApiServer();
    /// <summary>
    /// Writes the URL into the local settings, not the database settings, before any test in the
    /// class runs.
    /// </summary>
    public VendorApiFixture() => SettingLocalModel.set("vendor_api_url", Server.Url);
    public void Dispose() => Server.Dispose();
}

/// <summary>
/// Joins the db collection, so the recreated and migrated database already exists and these tests
/// never run in parallel with other classes in that collection.
/// </summary>
[Collection("db")]
public class CoreTests : IClassFixture<VendorApiFixture>, IDisposable
{
    // Other areas' tests run as the desktop user 1.
    public void Dispose() => Auth.userId = 1;

    readonly VendorApiServer api;

    /// <summary>
    /// DbFixture is taken only so the collection fixture is built first. admin() returns user 1, or
    /// a newly saved admin when row 1 is missing.
    /// </summary>
    public CoreTests(DbFixture db, VendorApiFixture vendor)
    {
        api = vendor.Server;
        Auth.userId = admin().id;
    }

    /// <summary>
    /// Saves a user whose username equals the mobile and whose password is secret. The default
    /// roleId 0 gives a user with no role, which the no-role test relies on.
    /// </summary>
    static UserModel user(string name, string mobile, int roleId = 0)
    {
        var u = new UserModel { full_name = name, mobile = mobile, username = mobile, password = "secret", role_id = roleId };
        u.save<UserModel>();
        return u;
    }

    static UserModel admin() => new UserModel().find<UserModel>(1) ?? user("مدیر", "09120000001");

    /// <summary>
    /// Saves the role, then one permission row per name. Returns the role id for passing to user().
    /// </summary>
    static int role(string name, params string[] permissions)
    {
        var r = new UserRoleModel { name = name };
        r.save<UserRoleModel>();
        foreach (var p in permissions) new UserPermissionModel().Insert(new { role_id = r.id, permission = p });
        return r.id;
    }

    static JobModel job(int id) => new JobModel().find<JobModel>(id);

    // ---- jobs ----

    [Fact]
    public void User_edited_with_empty_password_keeps_the_old_one()
    {
        var u = user("رضا", "09121230001");

        // Saves a reloaded copy with only the name changed. The assertion expects the stored
        // password to stay secret rather than be replaced by what the edit carries.
        var edit = new UserModel().find<UserModel>(u.id);
        edit.full_name = "رضا احمدی";
        edit.save<UserModel>();

        var stored = new UserModel().find<UserModel>(u.id);
        Assert.Equal(("رضا احمدی", "secret"), (stored.full_name, stored.password));
    }

    [Fact]
    public void Settings_are_stored_encrypted_and_read_back()
    {
        Assert.Null(SettingModel.get("currency")); // none stored: the next caller's default still applies
        Assert.Equal("تومان", SettingModel.getCurrency());
        SettingModel.set("currency", "ریال");
        // reset drops the cached values, so the following get has to read the row from the table.
        SettingModel.reset();

        Assert.Equal("ریال", SettingModel.get("currency"));
        // The row is keyed by the encrypted key, so the lookup encrypts currency itself. The
        // stored value must differ from the plain text, and no row may carry the plain key.
        var row = new SettingModel().Query().Where("key", StringEncoder.Encrypt("currency")).First<SettingModel>();
        Assert.NotEqual("ریال", (string)row.value);
        Assert.DoesNotContain(new SettingModel().Query().Get<SettingModel>(), r => r.key == "currency");
    }

    [Fact]
    public void Network_database_and_ftp_tests_pass_against_local_servers()
    {
        // Points the FTP check at the local server. Deleting testftp.txt first means the read
        // below can only see the file written by this run.
        SettingLocalModel.set("network_ftp_ip", "127.0.0.1");
        SettingLocalModel.set("network_ftp_username", "dalravanftp");
        SettingLocalModel.set("network_ftp_password", "dalravan");
        File.Delete("/tmp/dalravan-ftp/testftp.txt");

        // The combined MySQL and FTP messages become the failure text.
        Assert.True(TestConnectionNetwork.testAll(), TestConnectionNetwork.messageMysql + TestConnectionNetwork.messageFtp);
        Assert.Equal("test", File.ReadAllText("/tmp/dalravan-ftp/testftp.txt"));

        // A database just named (as after installing the server) is created by the connection test.
        string fresh = DbFixture.Name + "-new";
        SettingLocalModel.set("network_db_name", fresh);
        // finally restores the fixture database name even if the assertion fails, so later tests
        // keep using it, and drops the database the check created.
        try { Assert.True(TestConnectionNetwork.testMysql(), TestConnectionNetwork.messageMysql); }
        finally { SettingLocalModel.set("network_db_name", DbFixture.Name); DbFixture.Sql($"DROP DATABASE IF EXISTS `{fresh}`;"); }
    }

    [Fact]
    public void Queued_register_job_runs_once_and_is_removed()
    {
        // Empties the queue so the only job present is the one queued here.
        new JobModel().Query().Delete();
        var u = user("سارا", "09121230002");
        JobModel.job("user_register", new { userId = u.id });
        int before = api.Registered.Count;

        // The second run must find nothing left: Registered grows by exactly one, and the queue
        // ends empty.
        new ScheduleJob().onRun();
        new ScheduleJob().onRun();

        Assert.Empty(new JobModel().Query().Get<JobModel>());
        Assert.Equal(before + 1, api.Registered.Count);
        Assert.Equal(("سارا", "09121230002"), (api.Registered.Last()["name"], api.Registered.Last()["mobile"]));
    }

    [Fact]
    public void Errors_are_logged_and_reported_to_the_vendor()
    {
        // The log file sits beside the test assembly. Deleting it makes the Contains check see
        // only this error.
        var log = AppDomain.CurrentDomain.BaseDirectory + "error_log.txt";
        File.Delete(log);
        var ex = new InvalidOperationException("خطای آزمایشی");

        BugReport.LogError(ex);
        // sendReport posts first, then shows the error on the UI thread (absent here).
        try { typeof(BugReport).GetMethod("sendReport", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(new BugReport(), [ex]); }
        catch (System.Reflection.TargetInvocationException) { }

        // The report sent to the vendor must carry both the message and the version from
        // CoreHelper.getVersion.
        Assert.Contains("خطای آزمایشی", File.ReadAllText(log));
        Assert.Contains(api.Reports, r => r["message"].Contains("خطای آزمایشی") && r["version_app"] == CoreHelper.getVersion());
    }

    // ---- rules ----

    [Fact]
    public void User_with_a_role_is_refused_what_the_role_lacks()
    {
        // The role grants only EstateSale. reset clears cached permissions so the new Auth.userId
        // takes effect.
        Auth.userId = user("مشاور", "09121230004", role("فروش", "EstateSale")).id;
        PermissionHelper.reset();

        Assert.True(PermissionHelper.hasRole());
        Assert.True(PermissionHelper.can("EstateSale"));
        Assert.False(PermissionHelper.can("User"));
    }

    [Fact]
    public void No_role_or_a_deleted_role_gives_full_access()
    {
        // A user with no role, and later one whose role row was deleted, both report no role and
        // may still reach Setting.
        Auth.userId = user("بدون نقش", "09121230005").id;
        PermissionHelper.reset();
        Assert.True(PermissionHelper.can("Setting") && !PermissionHelper.hasRole());

        int gone = role("حذف شده", "Estate");
        new UserRoleModel().find<UserRoleModel>(gone).delete();
        Auth.userId = user("نقش حذف شده", "09121230006", gone).id;
        PermissionHelper.reset();
        Assert.True(PermissionHelper.can("Setting") && !PermissionHelper.hasRole());
    }

    [Fact]
    public void Failed_or_broken_jobs_stay_queued_and_stuck_jobs_are_retried()
    {
        new JobModel().Query().Delete();
        JobModel.job("user_register", new { userId = user("بی موبایل", "").id });   // the vendor refuses it
        JobModel.job("user_register", new { other = 1 });                        // no userId: throws inside the job
        // hourAgo is a yyyyMMddHHmmss number, the same form the stored date_start is compared in.
        long hourAgo = long.Parse(Carbon.Now().AddHours(-1).ToString("yyyyMMddHHmmss"));
        // Started seven hours ago, this job is treated as stuck and restarted with a newer
        // date_start. The one started an hour ago keeps its value.
        int stuck = new JobModel().InsertGetId<JobModel>(new { type = "unknown", date_start = Carbon.Now().AddHours(-7).ToString("yyyyMMddHHmmss") });
        int recent = new JobModel().InsertGetId<JobModel>(new { type = "unknown", date_start = hourAgo });

        new ScheduleJob().onRun();

        // Both failed register jobs stay queued with date_start cleared, ready for the next run.
        Assert.Equal(2, new JobModel().Query().Where("type", "user_register").WhereNull("date_start").Count<int>());
        Assert.True(job(stuck).date_start > hourAgo);
        Assert.Equal(hourAgo, job(recent).date_start);
    }

    [Fact]
    public void Inserted_row_is_read_back_while_other_clients_insert()
    {
        // Forty inserts run on four threads, each model without a cached connection. Each
        // InsertGet must return its own row, so the names match their indexes in order.
        var rows = new UserRoleModel[40];
        Parallel.For(0, rows.Length, new ParallelOptions { MaxDegreeOfParallelism = 4 },
            i => rows[i] = new UserRoleModel().disableCacheConnection().InsertGet<UserRoleModel>(new { name = "insert " + i }));
        Assert.Equal(Enumerable.Range(0, rows.Length).Select(i => "insert " + i), rows.Select(r => r.name));
    }

    [Fact]
    public void Persian_now_is_in_the_persian_calendar()
    {
        var calendar = new System.Globalization.PersianCalendar();
        // Compares only year and month of the Persian date.
        var now = Carbon.NowPersion();
        Assert.Equal((calendar.GetYear(DateTime.Now), calendar.GetMonth(DateTime.Now)), (now.Year, now.Month));
    }

    [Fact]
    public void Trial_runs_out_and_is_extended_once()
    {
        // Clears the FTP address and the extended flag before dating the trial start ten days
        // back.
        SettingLocalModel.set("network_ftp_ip", "");
        SettingModel.set("license_trial_extended", "");
        SettingModel.set("license_date_trial", Carbon.Now().AddDays(-10));

        // Ten days back leaves isTrial true with zero days left. The first extendTrial succeeds
        // and grants trialExtendDays, and the second is refused.
        Assert.Equal((true, 0), (LicenseHelper.isTrial(), LicenseHelper.getTrialDays()));
        Assert.True(LicenseHelper.extendTrial());
        Assert.Equal(LicenseHelper.trialExtendDays, LicenseHelper.getTrialDays());
        Assert.False(LicenseHelper.extendTrial());
    }
}
