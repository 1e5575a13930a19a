/*
 * Maps rows of the jobs table. A job is queued by inserting its type and its data serialized as
 * JSON, and that JSON is read back as a dictionary.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;
using System.Collections.Generic;
using System.Text.Json;

namespace DalraVan.Modules.Job.Model
{

    public class JobModel : BaseModel
    {
        public JobModel()
        {
            table = "jobs";
        }


        [IgnoreAttribute]
        public int id { get; set; }
        public long? date_start { get; set; }
        public string type { get; set; }
        public string data { get; set; }

        /// <summary>
        /// JsonSerializer throws when data is null, so this needs a stored JSON string. A stored
        /// "null" yields null.
        /// </summary>
        public Dictionary<string, object>? dataJson()
        {
            return JsonSerializer.Deserialize<Dictionary<string, object>>(data);
        }

        /// <summary>
        /// Clears the start time and writes the row back through save.
        /// </summary>
        public void reset()
        {
            date_start = null;
            save<JobModel>();
        }

        public static void job(string type, object data = null)
        {
            // date_start is not supplied, so a new row starts with no start time. A null data
            // argument is stored as the JSON text null.
            new JobModel().Insert(new { type, data = JsonSerializer.Serialize(data) });
        }
    }


}
