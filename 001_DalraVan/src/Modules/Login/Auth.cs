using DalraVan.Modules.Login.Model;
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

        public static UserModel user()
        {
            return new UserModel().find<UserModel>(userId);
        }
    }
}
