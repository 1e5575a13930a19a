/*
 * Formatting for a span of text, marked by typeClass "style". By default it uses font size 16 in
 * Vazirmatn, with no bold, italic, underline or quote.
 */
namespace DalraVan.Modules.EmailTemplate.Classes
{
    public class StyledSpanToken
    {
        public string text { get; set; }
        public string typeClass { get; set; } = "style";
        public bool quote { get; set; } = false;
        public bool bold { get; set; } = false;
        public bool italic { get; set; } = false;
        public bool underline { get; set; } = false;
        public string color { get; set; }
        public string bgColor { get; set; }
        public double fontSize { get; set; } = 16;
        public string fontFamily { get; set; } = "Vazirmatn";
    }

}
