// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace HandyControl.Tools.Extension
{
    public static class EnumerableExtension
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }

    public static class CollectionExtension
    {
        /// <summary>A new collection holding the same items (a shallow copy).</summary>
        public static ObservableCollection<T> Clone<T>(this ObservableCollection<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }

    public static class CryptographyExtension
    {
        /// <summary>The Base64 form of the string's UTF-8 bytes.</summary>
        public static string EncryptStringBase64(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }
    }
}
