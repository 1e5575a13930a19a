/*
 * Shape of the JSON inside a template variable marker. render reads only id, label, type and
 * typeClass, and typeClass defaults to "var" when the JSON omits it.
 */
namespace DalraVan.Modules.EmailTemplate.Classes
{
    public class TempVar
    {
        public string id { get; set; }
        public string label { get; set; }
        public string typeClass { get; set; } = "var";
        public int group_id { get; set; }
        public bool bold { get; set; } = false;
        public bool italic { get; set; } = false;
        public bool underline { get; set; } = false;

        public string color { get; set; }
        public string bgColor { get; set; }
        public string type { get; set; }
        public double fontSize { get; set; } = 14;
        public string fontFamily { get; set; } = "Vazirmatn";
    }


    
}
