/*
 * Caches the signed-in user and that user's role permission rows in static fields, and answers
 * access checks from this cache. reset must run after Auth.userId is set. Until it runs,
 * permission is null and every check is allowed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Model;
using HandyControl.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Permission.Classes;

internal class PermissionHelper
{
    /// <summary>
    /// Shared by the whole process and replaced only by reset, so role changes take effect after
    /// the next reset.
    /// </summary>
    public static UserModel user;
    public static IEnumerable<UserPermissionModel> permission;

    public static void reset()
    {
        user = new UserModel().find<UserModel>(global::Modules.Login.Auth.userId);
        permission = user.role?.permissions();
    }

    public static bool has(string key)
    {
        // کاربری که نقشی براش تعیین نشده باشد، دسترسی کامل دارد
        if (permission == null) return true;

        // Uses an exact, case-sensitive match against stored keys such as "Estate.Create"; holding
        // "Estate" does not imply its sub-keys.
        return permission.Where(q => q.permission == key).Any();
    }

    public static bool can(string key, int userId = 0)
    {
        return has(key);
    }

    /// <summary>
    /// True once a role's permission set is loaded, even if that set is empty.
    /// </summary>
    public static bool hasRole()
    {
        return permission != null;
    }

    public static bool canMessage(string key, int userId = 0)
    {
        // The result is inverted: true means access is denied and the message was shown through
        // CoreHelper.ui, so callers should stop when it returns true.
        if (can(key, userId)) return false;

        CoreHelper.ui(() =>
        {
            MessageBox.Show("شما دسترسی به این بخش را ندارید");
        });
        return true;
    }
}
