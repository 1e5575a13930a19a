/*
 * Maps a row of estate_social_network with name, type, by and body text columns; SqlKata's Ignore
 * attribute keeps id out of written columns.
 */
using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateSocialNetworkModel : BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string by { get; set; }
        public string body { get; set; }

        public EstateSocialNetworkModel()
        {
            table = "estate_social_network";
        }
    }
}
