/*
 * Builds MySQL connections from local settings and wraps each one in a SqlKata QueryFactory. The
 * constructor reads host, user, database name and password from SettingLocalModel. It also
 * installs a logger that stores each compiled query in the static lastQuery. The static flags are
 * process-wide: cache and cacheProperties hold BaseModel's relation cache between cacheStart and
 * cacheEnd, and showLog turns on debug output. Insert and InsertMany log a failure to the console
 * and then rethrow it.
 */
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Setting.Model;
using SqlKata;
using SqlKata.Compilers;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace DalraVan.Modules.Core.Database;

public class DB
{
    public string connectionString;
    public QueryFactory db;
    public string startupPath = AppDomain.CurrentDomain.BaseDirectory;
    public string driverConnection = "mysql";

    public DB()
    {
        string ip = SettingLocalModel.get("network_db_ip", null);
        // When the helper judges the stored host to be a loopback address written in some other
        // form, the setting is corrected and this connection uses 127.0.0.1.
        if (NetworkHelper.isLoopback(ip) && ip != "127.0.0.1")
        {
            NetworkHelper.fixLoopbackSetting();
            ip = "127.0.0.1";
        }
        string username = SettingLocalModel.get("network_db_username", "root");
        string dbname = SettingLocalModel.get("network_db_name", "amlak");
        string password = SettingLocalModel.get("network_db_password", null);
        // The utf8mb4 charset allows the full Unicode range, and the connection is made without
        // TLS.
        connectionString = $"server={ip};port={NetworkHelper.mysqlPort};user={username};database={dbname};password={password};charset=utf8mb4;SslMode=None";

        // The third argument is the command timeout in seconds for queries run through this
        // factory.
        db = new QueryFactory(
                new MySql.Data.MySqlClient.MySqlConnection(connectionString),
                new MySqlCompiler(),
                30
            );

        // The logger runs for every query this factory executes, so lastQuery always holds the
        // most recent one from any DB instance.
        db.Logger = (compiled) =>
        {
            lastQuery = compiled.ToString();
            if (showLog)
            {
                DalraVan.Modules.Core.Classes.CoreHelper.debug(compiled.ToString());
            }
        };
    }

    /// <summary>
    /// Creates the database named in the settings when the server lacks it, as on a first start.
    /// </summary>
    public static void createDatabase()
    {
        // The database name is removed from the connection string because connecting to a database
        // that does not exist yet would fail.
        var builder = new MySql.Data.MySqlClient.MySqlConnectionStringBuilder(new DB().connectionString);
        string name = builder.Database;
        builder.Database = "";
        using (var connection = new MySql.Data.MySqlClient.MySqlConnection(builder.ConnectionString))
        {
            connection.Open();
            // Backticks in the name are doubled so it stays a single quoted identifier.
            new MySql.Data.MySqlClient.MySqlCommand($"CREATE DATABASE IF NOT EXISTS `{name.Replace("`", "``")}` CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
        }
    }

    public static string lastQuery = "";
    public static bool showLog = false;

    public static bool cache = false;
    public static bool isNetwork = true;
    public static DB newDBConnection = null;
    public static DB newDBConnectionAccess = null;
    public static IDictionary<string, object> cacheProperties { get; set; } = new Dictionary<string, object>();


    public SqlKata.Query Query(string table)
    {
        return this.db.Query(table);
    }

    public QueryFactory Db()
    {
        return this.db;
    }

    public static void cacheStart()
    {
        cache = true;
    }

    /// <summary>
    /// Replacing the dictionary discards every cached relation, so later reads go back to the
    /// database.
    /// </summary>
    public static void cacheEnd()
    {
        cache = false;
        cacheProperties = new Dictionary<string, object>();
    }

    public bool Insert(string table, object data)
    {
        try
        {
            var _result = data is IReadOnlyDictionary<string, object> rec ? Query(table).Insert(rec) : Query(table).Insert(data);
            // True only when exactly one row is reported as inserted.
            return _result == 1;
        }
        catch (Exception e)
        {
            Console.WriteLine("خطا در افزودن رکورد: " + e.Message);
            throw e;
        }
    }

    public bool InsertMany(string table, IEnumerable<string> columns, IEnumerable<IEnumerable<object>> valuesCollection)
    {
        try
        {
            var _result = Query(table).Insert(columns, valuesCollection);
            // Returns true when at least one row is reported as inserted.
            return _result > 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("خطا در افزودن رکورد: " + e.Message);
            throw e;
        }
    }

    /// <summary>
    /// Compiles the query and runs it as a raw select with named parameters, returning rows mapped
    /// to T.
    /// </summary>
    public IEnumerable<T> runSqlKata<T>(Query query)
    {
        SqlResult compiled = this.db.Compiler.Compile(query);

        IEnumerable<T> _result = this.db.Select<T>(compiled.Sql, compiled.NamedBindings);
        return _result;
    }
}
