using DalraVan.Modules.Login.Model;
using SqlKata.Execution;
using System.Linq;
using System.Threading;

namespace Modules.Login
{
    class Auth
    {
        /// <summary>
        /// AsyncLocal keeps an API caller's id within its own async flow, so concurrent requests do
        /// not see each other's user.
        /// </summary>
        private static readonly AsyncLocal<int?> apiUserId = new AsyncLocal<int?>();

        private static int desktopUserId = 1;

        /// <summary>API sets AsyncLocal; desktop uses field.</summary>
        public static int userId
        {
            // Falls back to the desktop user whenever no API id is set; the desktop user defaults
            // to 1.
            get => apiUserId.Value ?? desktopUserId;
            // The setter changes only the desktop id; API ids go through setApiUserId.
            set => desktopUserId = value;
        }

        public static void setApiUserId(int? id) => apiUserId.Value = id;

        /// <summary>The user whose username (the mobile) and stored password match, or null.</summary>
        public static UserModel find(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return null;
            // The password is compared here, not in SQL, where the collation ignores letter case.
            return new UserModel().disableCacheConnection().Query().Where("username", username).Get<UserModel>().FirstOrDefault(u => u.password == password);
        }

        /// <summary>
        /// On a match of find, the user becomes the desktop user and the permissions are read again
        /// for him; null otherwise.
        /// </summary>
        public static UserModel login(string username, string password)
        {
            var found = find(username, password);
            if (found == null) return null;
            userId = found.id;
            DalraVan.Modules.Permission.Classes.PermissionHelper.reset();
            return found;
        }

        /// <summary>
        /// First-run registration: saves the user with his mobile as username, queues the
        /// "user_register" job (ScheduleJob reads its userId) and makes him the desktop user.
        /// </summary>
        public static void register(UserModel user)
        {
            user.username = user.mobile;
            user.save<UserModel>();
            DalraVan.Modules.Job.Model.JobModel.job("user_register", new { userId = user.id });
            userId = user.id;
        }

        public static UserModel user()
        {
            return new UserModel().find<UserModel>(userId);
        }
    }
}
