using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;

namespace DalraVan.Modules.CustomerCommunication.Model
{
    /// <summary>
    /// Gives a user access to a customer request; one row per request and user.
    /// </summary>
    public class CustomerCommunicationShareModel : BaseModel
    {
        [SqlKata.IgnoreAttribute]
        public int id { get; set; }

        public int customer_communiction_id { get; set; }

        public int user_id { get; set; }

        [SqlKata.IgnoreAttribute]
        public UserModel user
        {
            get => getRelation<UserModel>(nameof(user), user_id);
            set => setProperty(nameof(user), value, false);
        }

        public CustomerCommunicationShareModel()
        {
            table = "customer_communication_share";
        }
    }
}
