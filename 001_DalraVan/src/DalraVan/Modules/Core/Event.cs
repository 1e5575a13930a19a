using System;
using System.Collections.Generic;

namespace DalraVan.Modules.Core
{
    /// <summary>
    /// Process-wide event hub keyed by name. It has no locking, so it is meant to be used from one
    /// thread.
    /// </summary>
    public class Event
    {
        // هر رویداد یک لیست از Delegate هایی خواهد داشت که می‌توانند هر نوع پارامتر یا بدون پارامتر باشند
        private static Dictionary<string, List<Delegate>> events = new Dictionary<string, List<Delegate>>();

        // --- ثبت و حذف گوش‌دهنده برای رویدادهای بدون پارامتر ---
        public static void listen(string name, Action action)
        {
            if (string.IsNullOrWhiteSpace(name) || action == null) return;
            if (!events.ContainsKey(name)) events[name] = new List<Delegate>();
            // The same delegate is added only once per name, so registering it again does nothing.
            if (!events[name].Contains(action)) events[name].Add(action);
        }

        // --- ثبت و حذف گوش‌دهنده برای رویدادهای با یک پارامتر ---
        public static void listen<T>(string name, Action<T> action)
        {
            if (string.IsNullOrWhiteSpace(name) || action == null) return;
            if (!events.ContainsKey(name)) events[name] = new List<Delegate>();
            if (!events[name].Contains(action)) events[name].Add(action);
        }

        /// <summary>
        /// Removes by delegate equality, so it needs the same method and target that were
        /// registered.
        /// </summary>
        public static void unlisten(string name, Delegate action)
        {
            if (string.IsNullOrWhiteSpace(name) || action == null) return;
            if (events.ContainsKey(name))
            {
                events[name].Remove(action);
            }
        }

        // --- اجرای رویدادها ---
        // اجرای رویدادهای بدون پارامتر
        public static void fire(string name)
        {
            if (events.ContainsKey(name))
            {
                // کپی لیست برای اجتناب از خطای تغییر در حین تکرار
                foreach (var handler in events[name].ToArray())
                {
                    try
                    {
                        // Handlers whose delegate type does not match, such as an Action<T> for a
                        // parameterless fire, are skipped silently.
                        if (handler is Action action)
                        {
                            action.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        // لاگ کردن خطا یا مدیریت آن
                        Console.WriteLine($"Error invoking event '{name}': {ex.Message}");
                    }
                }
            }
        }

        // اجرای رویدادهای با یک پارامتر
        public static void fire<T>(string name, T arg)
        {
            if (events.ContainsKey(name))
            {
                foreach (var handler in events[name].ToArray())
                {
                    try
                    {
                        // Matching uses the exact Action<T> type, so a handler registered for
                        // object does not run when fire<string> is called.
                        if (handler is Action<T> action)
                        {
                            action.Invoke(arg);
                        }
                    }
                    catch (Exception ex)
                    {
                        // لاگ کردن خطا یا مدیریت آن
                        Console.WriteLine($"Error invoking event '{name}': {ex.Message}");
                    }
                }
            }
        }

        // --- پاکسازی ---
        public static void clear(string name)
        {
            // Empties the list but keeps the key, so the name still exists with no handlers.
            if (events.ContainsKey(name)) events[name].Clear();
        }

        public static void clearAll()
        {
            events.Clear();
        }
    }
}
