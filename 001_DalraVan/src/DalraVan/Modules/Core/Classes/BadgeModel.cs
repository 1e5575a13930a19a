/*
 * Display state for a badge: its text, a show flag that starts false, a colour string and a status
 * label.
 */
namespace DalraVan.Modules.Core.Classes
{
    public class BadgeModel
    {
        public string value { get; set; }
        public bool show { get; set; } = false;
        public string bg { get; set; } = "#FF2DB84D";
        public string status { get; set; } = "Processing";
    }
}
