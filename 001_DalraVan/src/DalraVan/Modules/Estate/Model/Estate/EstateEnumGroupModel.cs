/*
 * Maps a row of estate_enum_groups, a keyed list owned by a user whose entries are
 * EstateEnumItemModel rows linked back through group_id.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateEnumGroupModel : BaseModel
    {
        public int id { get; set; }

        public int user_id { get; set; }

        public string name { get; set; }

        public string key { get; set; }

        public EstateEnumGroupModel()
        {
            table = "estate_enum_groups";
        }

        public IEnumerable<EstateEnumItemModel> items()
        {
            return hasMany<EstateEnumItemModel>(id, nameof(EstateEnumItemModel.group_id));
        }

        public EstateEnumGroupModel findByKey(string key)
        {
            // nameof(key) names the parameter and yields the column name "key"; the query filters
            // on it and returns the first matching row.
            return Query().Where(nameof(key), key).First<EstateEnumGroupModel>();
        }
        
    }
}
