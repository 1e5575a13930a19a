using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// شرط می‌گذارد فقط خصوصیت‌هایی به پاسخ API وارد شوند که واقعاً نمایش داده می‌شوند.
    /// بدون این کار، همه خصوصیت‌های مدل (حتی اشاره‌گر به مدل‌های دیگر، خصوصیت‌های
    /// WPF و فهرست زیرمدل‌ها) سریالایز می‌شدند و پاسخ API بسیار بزرگ می‌شد.
    /// </summary>
    public class SafeModelContractResolver : DefaultContractResolver
    {
        private static readonly HashSet<string> SensitiveUserFields =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "password" };

        private static readonly HashSet<string> WpfUiStateMembers =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "IsPopUp", "IsExpanded", "IsSelected",
                "_IsExpanded", "_IsSelected", "IsChecked",
            };

        /// <summary>
        /// Only members of BaseModel subclasses are filtered; other types serialize normally. Each
        /// rule returns at once, so the first match hides the member.
        /// </summary>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            var declaringType = member.DeclaringType;
            if (declaringType == null || !typeof(BaseModel).IsAssignableFrom(declaringType))
                return prop;

            // خصوصیت‌های تعریف‌شده در خود BaseModel هرگز سریالایز نمی‌شوند.
            if (declaringType == typeof(BaseModel))
            {
                // Members declared on BaseModel itself are hidden for every model.
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            // فیلدهای مخصوص WPF که اینجا برای نمایش به کاربر نهایی استفاده نمی‌شوند.
            if (WpfUiStateMembers.Contains(prop.UnderlyingName ?? prop.PropertyName))
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            // هرگز رمز عبور کاربر را برای دستگاه‌های همگام ارسال نکن.
            if (declaringType == typeof(Modules.Login.Model.UserModel) && SensitiveUserFields.Contains(prop.PropertyName))
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            var propType = prop.PropertyType;

            // اشاره‌گر به مدل مربوط به خودش (مثل دسته‌بندی، والد، Contact ...)
            if (typeof(BaseModel).IsAssignableFrom(propType))
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            // خصوصیت‌های ظاهری WPF (Style/Template/UserControl/View/ViewModel)
            if (propType.Namespace != null && propType.Namespace.StartsWith("System.Windows"))
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            // خصوصیت‌های فقط-خواندنی که سازنده مدل مستقیم دارای مقداردهی می‌کرد (مثل Contact).
            if (member is PropertyInfo pi && !pi.CanWrite)
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
                return prop;
            }

            // فهرست‌های زیرمدل‌های تودرتو (مثل List<PreferModel>) در پاسخ پایه شامل نمی‌شوند.
            if (typeof(IEnumerable).IsAssignableFrom(propType) && propType != typeof(string)
                && IsModelCollection(propType))
            {
                prop.ShouldSerialize = _ => false;
                prop.Ignored = true;
            }

            return prop;
        }

        /// <summary>
        /// Only generic collections are detected; a model array or a non-generic list of models
        /// still serializes.
        /// </summary>
        private static bool IsModelCollection(Type type)
        {
            if (!type.IsGenericType)
                return false;
            foreach (var arg in type.GetGenericArguments())
            {
                if (typeof(BaseModel).IsAssignableFrom(arg))
                    return true;
            }
            return false;
        }
    }
}
