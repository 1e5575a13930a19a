/*
 * One news entry, holding its title and its link.
 */
namespace DalraVan.Modules.Dashboard
{
    public class ApiNewsItem
    {
        public string title { get; set; }
        public string link { get; set; }
    }
}
