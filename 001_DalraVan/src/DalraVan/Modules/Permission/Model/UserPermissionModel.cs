using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Permission.Model
{
    /// <summary>
    /// Row model for user_permissions: each row grants one permission key to the role in role_id,
    /// and id is excluded from writes.
    /// </summary>
    public class UserPermissionModel: BaseModel
    {
        
        public UserPermissionModel()
        {
            table = "user_permissions";
        }

        [IgnoreAttribute]
        public int id { get; set; }
        
        
        public int role_id { get; set; }
        
        
        public string permission { get; set; }

    }
}
