/*
 * Maps a row of estate_cats: a named, coloured category with default and delete flags, plus
 * sharing fields used only for display, which SqlKata skips on insert and update. share() reaches
 * the category's share rows by passing this id and the cat_id column name to hasMany.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Login.Model;
using HandyControl.Tools.Extension;
using SqlKata;
using System.Collections.Generic;
using Humanizer;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateCatModel : BaseModel
    {
        #region property 

        /// <summary>
        /// Ignored, so inserts and updates built from this object never write the key column.
        /// </summary>
        [SqlKata.Ignore]
        public int id { get; set; }

        public string color { get; set; }

        public string name { get; set; }

        public bool is_default { get; set; }

        public bool is_delete { get; set; }

        [SqlKata.Ignore]
        public string share_users_name { get; set; }

        [SqlKata.Ignore]
        public bool has_share_users { 
            // True whenever share_users_name holds text; null and "" both give false.
            get => !string.IsNullOrEmpty(share_users_name);
        }

        [SqlKata.Ignore]
        public bool is_share_active { get; set; }

        #endregion

        public EstateCatModel()
        {
            table = "estate_cats";
        }

        public IEnumerable<EstateCatShareModel> share()
        {
            return hasMany<EstateCatShareModel>(id, nameof(EstateCatShareModel.cat_id));
        }
    }
}
