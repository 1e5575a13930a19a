/*
 * Response shape for backup service calls: an ApiStatus plus the list of backup files.
 */
using DalraVan.Modules.Core.Api;
using System.Collections.Generic;

namespace DalraVan.Modules.BackUp.Classes
{
    public class ApiBackupStatus: ApiStatus
    {
        public List<ApiFileBackup> files { get; set; }
    }
}
