/*
 * Brings the MySQL database up to date at startup by running each FluentMigrator migration, found
 * in the assembly of AddTestMigrationTable, whose version is not yet recorded. Run builds the
 * service provider, resolves the runner inside a scope, and hands it to UpdateDatabase.
 * UpdateDatabase walks the migrations in ascending version order and reports progress through the
 * static callbackProcess. Any exception is logged and shown in a message box on the UI thread, and
 * then the process exits.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using FluentMigrator.Infrastructure;
using FluentMigrator.Runner;
using FluentMigrator.Runner.VersionTableInfo;
using FluentMigrator.Runner.Versioning;
using Microsoft.Extensions.DependencyInjection;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Modules.Core
{
    class OnStartupMigration
    {
        /// <summary>
        /// Static, so every instance shares it. Assign it before Run to receive progress text;
        /// while it is null, runCallbackProcess drops the messages.
        /// </summary>
        public static Action<string> callbackProcess;

        public void Run()
        {
            try
            {
                using (var serviceProvider = CreateServices())
                {
                    // Put the database update into a scope to ensure
                    // that all resources will be disposed.
                    using (var scope = serviceProvider.CreateScope())
                    {
                        UpdateDatabase(scope.ServiceProvider);
                    }
                }
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
                // Exit is called inside the UI callback after MessageBox.Show returns, so the user
                // sees the error before the process ends with code 0.
                CoreHelper.ui(() =>
                {

                    MessageBox.Show(e.Message);
                    Environment.Exit(0);
                });

            }

        }

        private ServiceProvider CreateServices()
        {

            // DB.createDatabase is called before the DB instance supplies the connection string
            // that the runner is configured with.
            DB.createDatabase();
            var db = new DB();

            return new ServiceCollection()
                .AddFluentMigratorCore()
                .ConfigureRunner(rb =>
                {
                    // For MySQL database
                    rb.AddMySql5()
                        .WithGlobalConnectionString(db.connectionString);

                    // The assembly containing the migrations
                    Modules(rb);
                })
                .AddScoped<IVersionTableMetaData, DalraVan.Modules.Core.Database.DefaultVersionTableMetaData>()
                .AddScoped<IVersionInfo,VersionInfo>()
                // Enable logging to console in the FluentMigrator way
                .AddLogging(lb => lb.AddFluentMigratorConsole())

                .BuildServiceProvider(false);
        }

        protected void Modules(IMigrationRunnerBuilder rb)
        {
            rb.ScanIn(

                typeof(AddTestMigrationTable).Assembly

            ).For.Migrations();
        }



        /// <summary>
        /// Update the database
        /// </summary>
        private void UpdateDatabase(IServiceProvider serviceProvider)
        {
            // Instantiate the runner
            var runner = serviceProvider.GetRequiredService<IMigrationRunner>();

            var versionInfo = serviceProvider.GetRequiredService<IVersionInfo>();

            var loader = runner.MigrationLoader;
            // LoadMigrations returns a SortedList keyed by version, so the loop visits migrations
            // from the lowest version up, for example AddBankTable before SeedBankTable.
            SortedList<long, IMigrationInfo> migrations = loader.LoadMigrations();

            List<VersionInfoModel> list = new List<VersionInfoModel>();

            int count = migrations.Count;
            int index = 1;

            try
            {
                // Applied versions are read only once, before the loop. If the query throws, the
                // exception is ignored, the list stays empty, and every migration is treated as
                // pending.
                list = new VersionInfoModel().disableCacheConnection().Query().Get<VersionInfoModel>().ToList();
            }
            catch (Exception)
            {
            }

            
            

            runCallbackProcess("شروع فرآیند ساخت دیتابیس");

            foreach (var item in migrations)
            {
                long version = item.Key;
                var item2 = item.Value;

                string migrationName = item2.Migration.GetType().Name;
                runCallbackProcess($"🔄 [{index}/{count}] بررسی جدول: {migrationName} ({version})");

                // A migration is pending when no recorded row has its Version, and
                // MigrateUp(version) asks the runner to migrate up to that version. With 11
                // migrations, the third reports [3/11] whether it runs or not.
                if (list.FirstOrDefault(x => x.Version == version) == null)
                {
                    runCallbackProcess($"⏳ [{index}/{count}] در حال اعمال جدول {migrationName} ...");
                    runner.MigrateUp(version);
                    runCallbackProcess($"✅ [{index}/{count}] جدول {migrationName} با موفقیت اعمال شد.");
                }

                index++;

            }

            runCallbackProcess("✅ تمام جدول‌ها بررسی و در صورت نیاز اعمال شدند.");

        }
        protected void runCallbackProcess(string str)
        {

            if (callbackProcess == null) return;

            callbackProcess(str);
        }


    }
}
