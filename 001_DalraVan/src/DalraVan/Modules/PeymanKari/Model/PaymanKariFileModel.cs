/*
 * Row model for the peyman_kari_files table that links a stored path to item_id. id, pathLocal and
 * the computed name are SqlKata-ignored, so they stay out of written data.
 */
using DalraVan.Modules.Core.Database;
using Scriban.Parsing;
using SqlKata;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariFileModel : BaseModel
    {
        [SqlKata.Ignore]
        public int id { get; set; }
        public string path { get; set; }
        public int item_id { get; set; }

        [SqlKata.Ignore]
        public string pathLocal { get; set; }
        [SqlKata.Ignore]
        public string name
        {
            get
            {
                // path takes precedence over pathLocal. For example, C:\docs\rcpt.jpg gives
                // rcpt.jpg, and a value with no backslashes comes back whole.
                var filePath = path ?? pathLocal;
                if(filePath == null) { return "file"; }
                return filePath.Split('\\').Last();
            }
        }
        public PaymanKariFileModel() : base()
        {
            table = "peyman_kari_files";
        }
    }
}
