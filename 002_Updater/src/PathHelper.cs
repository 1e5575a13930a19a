/*
 * Computes a path relative to a base folder by turning both into Uris, calling MakeRelativeUri and
 * unescaping the result back to OS separators; if the schemes differ, the input path is returned
 * unchanged.
 */
using System;
using System.IO;

namespace Updater
{
    using System;
    using System.IO;

    public static class PathHelper
    {
        public static string GetRelativePath(string relativeTo, string path)
        {
            // The base needs a trailing separator to count as a folder, e.g. C:\App and
            // C:\App\lib\a.dll give lib\a.dll.
            var from = new Uri(AppendDirectorySeparatorChar(relativeTo));
            var to = new Uri(path);

            if (from.Scheme != to.Scheme)
                return path; // cannot create relative path

            Uri rel = from.MakeRelativeUri(to);
            string relPath = Uri.UnescapeDataString(rel.ToString());

            return relPath.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// A path that has an extension is returned unchanged.
        /// </summary>
        private static string AppendDirectorySeparatorChar(string path)
        {
            // اگر مسیر فایل است، آخر create نكن تا MakeRelativeUri درست كار كند
            if (!Path.HasExtension(path) && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return path + Path.DirectorySeparatorChar;

            return path;
        }

    }
}
