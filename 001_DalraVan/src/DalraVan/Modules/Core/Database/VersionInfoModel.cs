/*
 * Reads FluentMigrator's version table through BaseModel. version finds a row by its Description
 * and returns its Version, or 0 when none matches.
 */
using SqlKata.Execution;
using System.Linq;

namespace DalraVan.Modules.Core.Database
{
    public class VersionInfoModel : BaseModel
    {
        public long Version { get; set; }
        public System.DateTime AppliedOn { get; set; }
        public string Description { get; set; }

        public VersionInfoModel()
        {
            this.table = "VersionInfo";
        }

        public static long version(string table)
        {
            // With several matching rows, the first one the database returns wins, since no order
            // is applied.
            var result = new VersionInfoModel().Query().Where("Description", table).Get<VersionInfoModel>();
            if (result.Count() > 0)
            {
                return result.First().Version;
            }
            return 0;
        }
    }
}
