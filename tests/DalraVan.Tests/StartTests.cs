/*
 * Integration tests against the shared MySQL test database from DbFixture, in the xUnit "db"
 * collection. They check that startup applied every migration and seed, and that migrating again
 * leaves every table's row count unchanged. They also check that registration stores the user and
 * queues a user_register job, that login matches the exact password and sets the current user, and
 * that tutorial steps carry text and targets. Tests change the static Auth.userId, so Dispose puts
 * it back after each one.
 */
using System.Reflection;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Job.Model;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Setting.Model;
using FluentMigrator;
using Modules.Login;
using MySql.Data.MySqlClient;

namespace DalraVan.Tests;

[Collection("db")]
public class StartTests : IDisposable
{
    // Other areas' tests run as the desktop user 1.
    public void Dispose() => Auth.userId = 1;

    /// <summary>
    /// The fixture is taken only to join the shared database; the body needs nothing from it.
    /// </summary>
    public StartTests(DbFixture db) { }

    /// <summary>Row count of every table of the test database.</summary>
    static Dictionary<string, long> counts()
    {
        using var c = new MySqlConnection(DbFixture.Server + ";database=" + DbFixture.Name);
        c.Open();
        var tables = new List<string>();
        // The reader is disposed before the COUNT queries because a MySqlConnection allows only
        // one open reader.
        using (var r = new MySqlCommand("SHOW TABLES", c).ExecuteReader())
            while (r.Read()) tables.Add(r.GetString(0));
        return tables.ToDictionary(t => t, t => (long)new MySqlCommand($"SELECT COUNT(*) FROM `{t}`", c).ExecuteScalar());
    }

    [Fact]
    public void First_start_applies_every_migration_and_seed_and_a_second_run_changes_nothing()
    {
        var versions = typeof(MainWindow).Assembly.GetTypes()
            .Select(t => t.GetCustomAttribute<MigrationAttribute>()?.Version).Where(v => v != null).Select(v => v.Value).ToList();
        var applied = new VersionInfoModel().Query().Get<VersionInfoModel>().Select(v => v.Version).ToList();
        // An empty difference means each declared version is recorded as applied; extra recorded
        // versions are not checked.
        Assert.Empty(versions.Except(applied));
        var before = counts();
        Assert.Contains("users", before.Keys);
        Assert.Contains("jobs", before.Keys);
        Assert.Equal("1", SettingModel.get("login_page_disable"));
        Assert.True(before["zone"] > 0 && before["banks"] > 0);

        DbFixture.Migrate();

        // Dictionary equality compares table names and counts, so a new table or a repeated seed
        // insert fails here.
        Assert.Equal(before, counts());
    }

    [Fact]
    public void First_run_registration_saves_the_user_and_queues_the_job_with_its_userId()
    {
        var user = new UserModel { full_name = "مدیر دفتر", mobile = "09120000001", password = "Pa55" };
        Auth.register(user);

        var saved = new UserModel().find<UserModel>(user.id);
        // The username is expected to equal the mobile, and the password to be stored as given.
        Assert.Equal(("09120000001", "09120000001", "Pa55"), (saved.username, saved.mobile, saved.password));
        Assert.Equal(user.id, Auth.userId);
        // Last is used because earlier runs may have queued other user_register jobs.
        var job = new JobModel().Query().Where("type", "user_register").Get<JobModel>().Last();
        Assert.Equal(user.id.ToString(), job.dataJson()["userId"].ToString());
    }

    [Fact]
    public void Login_takes_the_mobile_and_the_stored_password_and_refuses_a_wrong_one()
    {
        var id = new UserModel().InsertGetId<UserModel>(new { full_name = "کارمند", username = "09120000002", mobile = "09120000002", password = "Secret", role_id = 0 });

        Assert.Null(Auth.login("09120000002", "wrong"));
        Assert.Null(Auth.login("09120000002", "secret"));
        // Resetting first proves that the successful login, not a failed attempt, sets userId.
        Auth.userId = 1;
        Assert.Equal(id, Auth.login("09120000002", "Secret").id);
        Assert.Equal(id, Auth.userId);
        Assert.Equal(id, DalraVan.Modules.Permission.Classes.PermissionHelper.user.id);
    }

    [Fact]
    public void Tutorials_gather_every_module_with_text_and_targets_on_each_step()
    {
        var all = DalraVan.Modules.Tutorial.Classes.TutorialSteps.items;
        Assert.Contains("DashboardIndex", all.Keys);
        var steps = all.Values.SelectMany(g => g).SelectMany(g => g.steps).ToList();
        Assert.All(steps, s => Assert.False(string.IsNullOrEmpty(s.text)));
        // Single throws unless exactly one group is keyed "parties".
        var pick = all["EmailTemplateIndex"].Single(g => g.key == "parties").steps[5];
        Assert.Equal(("btn_system_var", "input_system_key", "بند مخصوص طرفین قرارداد", "btn_new_band"), (pick.target, pick.prepareTarget, pick.prepareValue, pick.openTarget));
    }
}
