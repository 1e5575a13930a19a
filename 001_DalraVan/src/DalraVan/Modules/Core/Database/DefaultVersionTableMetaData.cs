/*
 * Tells FluentMigrator where to record applied migrations: a VersionInfo table with Version,
 * AppliedOn and Description columns and a unique index named UC_Version.
 */
using FluentMigrator.Runner.VersionTableInfo;
using System;

namespace DalraVan.Modules.Core.Database
{
    [VersionTableMetaData]
    public class DefaultVersionTableMetaData : IVersionTableMetaData
    {
        public object ApplicationContext { get; set; }

        public string TableName
        {
            get
            {
                return "VersionInfo";
            }
        }

        public string ColumnName
        {
            get
            {
                return "Version";
            }
        }

        public string UniqueIndexName
        {
            get
            {
                return "UC_Version";
            }
        }

        public string AppliedOnColumnName
        {
            get
            {
                return "AppliedOn";
            }
        }

        public string DescriptionColumnName
        {
            get
            {
                return "Description";
            }
        }

        public string SchemaName
        {
            get
            {
                // Null keeps the version table in the connection's default schema.
                return null;
            }
        }

        public bool OwnsSchema
        {
            get
            {
                // False means the migrator does not treat the schema as its own to create or drop.
                return false;
            }
        }

        public bool CreateWithPrimaryKey
        {
            get
            {
                // The table is created without a primary key, relying on the unique index for
                // version values.
                return false;
            }
        }
    }

}
