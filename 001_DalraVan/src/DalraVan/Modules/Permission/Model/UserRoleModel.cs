/*
 * Row model for user_roles holding a role name; permissions() loads that role's user_permissions
 * rows through role_id.
 */
using System.Collections.Generic;
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Permission.Model
{
    public class UserRoleModel: BaseModel
    {
        
        public UserRoleModel()
        {
            table = "user_roles";
        }

        [IgnoreAttribute]
        public int id { get; set; }
        
        
        public string name { get; set; }
        
        
        public IEnumerable<UserPermissionModel> permissions()
        {
            // Matches rows whose role_id equals this id, so call it only on a role loaded from the
            // table; a fresh instance still has id 0.
            return this.hasMany<UserPermissionModel>(id, "role_id", 0);
        }

    }
}
