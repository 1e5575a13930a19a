/*
 * Maps a row of estate_share that pairs an estate with a user. The estate and user getters resolve
 * the two ids through getRelation. Their setters call setProperty with false and pass no id
 * callback, unlike EstateModel's setPropertyId calls. EstateModel.share() lists these rows by
 * estate_id, but EstateModel.delete leaves them in place.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateShareModel : BaseModel
    {

        [SqlKata.IgnoreAttribute]
        public int id { get; set; }

        public int estate_id { get; set; }

        public int user_id { get; set; }


        [SqlKata.IgnoreAttribute]
        public EstateModel estate
        {
            get => getRelation<EstateModel>(nameof(estate), estate_id);
            set => setProperty(nameof(estate), value, false);
        }

        [SqlKata.IgnoreAttribute]
        public UserModel user
        {
            get => getRelation<UserModel>(nameof(user), user_id);
            set => setProperty(nameof(user), value, false);
        }

        public EstateShareModel()
        {
            table = "estate_share";
        }

    }
}
