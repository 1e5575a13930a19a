using DalraVan.Modules.Setting.Model;
using MySql.Data.MySqlClient;

namespace DalraVan.Tests;

/// <summary>
/// A fresh database (`dalravan_test`, or $DALRAVAN_TEST_DB) on the MariaDB that .ci/services starts, created and built by the program's
/// own start-up migrations; setting.json beside the test assembly points the program at it.
/// </summary>
public class DbFixture
{
    public const string Server = "server=127.0.0.1;port=3306;user=dalravan;password=dalravan;SslMode=None;charset=utf8mb4";

    public static readonly string Name = Environment.GetEnvironmentVariable("DALRAVAN_TEST_DB") ?? "dalravan_test";

    public DbFixture()
    {
        SettingLocalModel.set("network_db_ip", "127.0.0.1");
        SettingLocalModel.set("network_db_username", "dalravan");
        SettingLocalModel.set("network_db_password", "dalravan");
        SettingLocalModel.set("network_db_name", Name);
        Sql($"DROP DATABASE IF EXISTS {Name};");
        Migrate();
    }

    /// <summary>Runs the start-up migrations as the start window does; a failure is rethrown.</summary>
    public static void Migrate()
    {
        var log = AppDomain.CurrentDomain.BaseDirectory + "error_log.txt";
        File.Delete(log);
        try { new global::Modules.Core.OnStartupMigration().Run(); }
        catch (Exception e) when (File.Exists(log)) { throw new Exception(File.ReadAllText(log), e); }
    }

    public static void Sql(string sql)
    {
        using var c = new MySqlConnection(Server);
        c.Open();
        new MySqlCommand(sql, c).ExecuteNonQuery();
    }
}

[CollectionDefinition("db")]
public class DbCollection : ICollectionFixture<DbFixture> { }
