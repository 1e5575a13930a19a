/*
 * Reads and writes model properties by name through reflection, so callers can map sheet columns
 * to any public property without per-model code. Every getter goes through property and get. Each
 * returns a neutral fallback ("", 0, false or null) when the model, name or property is missing,
 * or when the value can't be converted. set reports success as a bool instead of throwing.
 */
using SqlKata.Execution;
using System;
using System.Reflection;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// Access estate model properties without touching the models themselves.
    /// new model properties are automatically available here
    /// </summary>
    public static class ExcelModelAccess {
        public static PropertyInfo property(object model, string name) {
            if (model == null || string.IsNullOrEmpty(name)) {
                return null;
            }
            return model.GetType().GetProperty(name);
        }

        public static bool has(object model, string name) {
            return property(model, name) != null;
        }

        public static object get(object model, string name) {
            var prop = property(model, name);
            return prop == null ? null : prop.GetValue(model);
        }

        public static string getText(object model, string name) {
            var value = get(model, name);
            return value == null ? "" : value.ToString();
        }

        public static double getDouble(object model, string name) {
            var value = get(model, name);
            if (value == null) {
                return 0;
            }
            try {
                return Convert.ToDouble(value);
            } catch (Exception) {
                return 0;
            }
        }

        public static bool getBool(object model, string name) {
            var value = get(model, name);
            // Only an actual boolean true counts; an int 1 or the string "true" gives false.
            return value is bool b && b;
        }

        public static DateTime? getDate(object model, string name) {
            var value = get(model, name);
            if (value == null) {
                return null;
            }
            if (value is DateTime d) {
                // A DateTime in year 1, such as DateTime.MinValue, is treated as no date; values
                // of any other type give null.
                return d.Year > 1 ? d : (DateTime?)null;
            }
            return null;
        }

        public static int? getId(object model, string name) {
            var value = get(model, name);
            if (value == null) {
                return null;
            }
            try {
                int id = Convert.ToInt32(value);
                // 0 becomes null, matching the null-or-0 "no id" convention used by ExcelLookup.
                return id == 0 ? (int?)null : id;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// set property value; convert automatically and skip when property doesn't exist
        /// </summary>
        public static bool set(object model, string name, object value) {
            var prop = property(model, name);
            if (prop == null || !prop.CanWrite) {
                return false;
            }
            var propType = prop.PropertyType;
            bool nullable = Nullable.GetUnderlyingType(propType) != null;
            // Nullable<T> is unwrapped so conversion targets T; for an int? property the value
            // goes through Convert.ChangeType(value, typeof(int)).
            Type type = nullable ? Nullable.GetUnderlyingType(propType) : propType;
            try {
                if (value == null) {
                    // Null is written only to nullable or reference-type properties; for a plain
                    // value type set returns false and leaves the property unchanged.
                    if (nullable || !type.IsValueType) {
                        prop.SetValue(model, null);
                        return true;
                    }
                    return false;
                }
                if (type == typeof(string)) {
                    prop.SetValue(model, value.ToString());
                    return true;
                }
                if (type.IsEnum) {
                    // Enum.Parse accepts a member name or a numeric string; an unknown name throws
                    // and is caught below as false.
                    prop.SetValue(model, Enum.Parse(type, value.ToString()));
                    return true;
                }
                // A failed conversion, such as "abc" into an int, throws and is reported as false,
                // not propagated.
                prop.SetValue(model, Convert.ChangeType(value, type));
                return true;
            } catch (Exception) {
                return false;
            }
        }
    }
}
