/*
 * Maps rows of the users table onto BaseModel, resolving the role through role_id and deriving
 * admin status from the id.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Permission.Model;
using SqlKata;

namespace DalraVan.Modules.Login.Model
{
    public class UserModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }
        public string mobile { get; set; }
        public string full_name { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string password_hint { get; set; }


        /// <summary>
        /// Marked ignored so only role_id is stored; the getter loads the role through belongsTo
        /// using role_id, and the setter copies the given role's id into role_id.
        /// </summary>
        [IgnoreAttribute]
        public UserRoleModel role
        {
            get => this.belongsTo<UserRoleModel>(this.role_id);
            set => this.role_id = value.id;
        }

        [IgnoreAttribute]
        public bool is_admin
        {
            // Only the user whose id is 1 counts as admin, whatever role it has.
            get =>this.id == 1;
        }

        public int role_id { get; set; } = 0; // 0 mean is full access

        public UserModel()
        {
            this.table = "users";
        }
    }
}
