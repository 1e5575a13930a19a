/*
 * Carries a message, a payload and three flags. Internet defaults to true, and both success flags
 * default to false.
 */
namespace DalraVan.Modules.Core.Api
{
    public class ApiStatus
    {
        public string message { get; set; }
        public object res { get; set; }
        public bool status_internet { get; set; } = true;
        public bool status { get; set; } = false;
        public bool status_200 { get; set; } = false;
    }
}
