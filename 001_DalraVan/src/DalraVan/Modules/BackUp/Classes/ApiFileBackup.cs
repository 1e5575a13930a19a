/*
 * Describes one cloud backup entry: its path, download url and a Unix timestamp in seconds, which
 * date turns into a Persian date string.
 */
using DalraVan.Modules.Core;
using System;

namespace DalraVan.Modules.BackUp.Classes
{
    public class ApiFileBackup
    {
       public string path { get; set; }
       public string url { get; set; }
       public long timestamp { get; set; }

       public string date
        {
            get
            {
                // FromUnixTimeSeconds gives a UTC offset, so this DateTime holds the UTC clock
                // time before Carbon converts it.
                DateTime dateTime=DateTimeOffset.FromUnixTimeSeconds(timestamp).DateTime;
                return Carbon.convertToPersionFormat(dateTime, "yyyy-MM-dd HH:mm:ss");
            }
        }
    }
}
