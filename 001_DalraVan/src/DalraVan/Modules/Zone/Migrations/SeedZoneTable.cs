/*
 * Fills the zone table from a bundled SQL script. The migration is numbered to run after the table
 * is created, and it skips the script when the table already holds more than 100 rows.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using FluentMigrator;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Text.Json;
using DalraVan.Modules.Zone.Model;

namespace DalraVan.Modules.Zone.Migrations;

[Migration(20250101010138, TransactionBehavior.Default)]
public class SeedZoneTable : FluentMigrator.Migration
{
    public override void Up()
    {
        var zoneModel = new ZoneModel();
        var sql = FileSystem.getContents("Modules\\Zone\\Migrations\\FileSql\\zone.sql",false);
        if (zoneModel.Query().Count<int>() > 100) return;
        Execute.Sql(sql);
    }

    public override void Down()
    {

    }

}
