/*
 * Maps a row of estate_cat_share that pairs one category with one user by cat_id and user_id. The
 * cat and user properties load the related rows through getRelation, keyed by the property name
 * and the stored id, and their setters hand an assigned object to setProperty under the same name.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateCatShareModel : BaseModel
    {
        #region property 
        [SqlKata.Ignore]
        public int id { get; set; }

        public int cat_id { get; set; }

        public int user_id { get; set; }

        [SqlKata.Ignore]
        public EstateCatModel cat { 
            get => getRelation<EstateCatModel>(nameof(cat), cat_id);
            set => setProperty(nameof(cat), value);
        }

        [SqlKata.Ignore]
        public UserModel user
        {
            get => getRelation<UserModel>(nameof(user), user_id);
            set => setProperty(nameof(user), value);
        }
        #endregion

        public EstateCatShareModel()
        {
            table = "estate_cat_share";
        }
    }
}
