/*
 * File helpers for paths relative to the application base folder, with an optional FTP mirror. A
 * method taking isNetwork uses FileSystemNetwork only when the caller passes true and DB.isNetwork
 * is also set. In that case the writing methods, delete and copy still act locally as well, while
 * exists answers from the server alone. FileSystemNetwork's client must already be connected
 * before any network branch runs. Besides storage, the class builds file URLs, opens paths in a
 * browser or with the shell, and creates parent directories, including under the user's temp
 * folder.
 */
using FluentFTP;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Windows;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Setting.Model;
using Path = System.IO.Path;

namespace DalraVan.Modules.Core
{
    public class FileSystem
    {
        /// <summary>
        /// AppDomain.BaseDirectory normally ends with a separator. path() and FileSystemLocal
        /// append to it directly, whereas exists, delete and the read and write methods insert a
        /// backslash of their own.
        /// </summary>
        public static String baseFolder = AppDomain.CurrentDomain.BaseDirectory;


        /// <summary>
        /// When both network flags are set, the file is uploaded first and then copied locally as
        /// well. The return value is always the local copy's result, which is false when the
        /// destination exists and removeExists is false.
        /// </summary>
        public static Boolean copy(String path, String dest, Boolean removeExists = false, bool isNetwork = false)
        {

            if (isNetwork && DB.isNetwork)
            {
                FileSystemNetwork.copy(path, dest, removeExists);
            }



            return FileSystemLocal.copy(path, dest, removeExists);
        }


        /// <summary>
        /// Plain string concatenation; the isNetwork argument has no effect here.
        /// </summary>
        public static String path(String path, bool isNetwork = false)
        {



            return baseFolder + path;
        }

        /// <summary>
        /// Places the path under the temp folder's dalravan subfolder and creates its parent
        /// folder, so callers can write to the returned path at once. The last segment itself is
        /// not created.
        /// </summary>
        public static String pathTemp(String path)
        {
            path = System.IO.Path.Combine("dalravan", path);
            path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), path);


            createDir(path, false);

            return path;
        }


        /// <summary>
        /// Returns a slash-separated absolute path in which every segment after the first is
        /// URL-escaped, while the first, the drive, stays as it is. Example: base C:\app\ plus
        /// img\a b.png gives C:/app/img/a%20b.png, with no scheme in front.
        /// </summary>
        public static String url(String pathFile, bool isNetwork = false)
        {



            // Uploads the file to the same relative path on the server before the URL is built.
            if (isNetwork && DB.isNetwork)
            {
                FileSystemNetwork.copy(pathFile, pathFile, false);
            }



            var i = -1;
            var path = FileSystem.path(pathFile).Split('\\');
            foreach (string p in path)
            {
                i++;
                if (i == 0)
                {
                    continue;
                }

                path[i] = Uri.EscapeDataString(p);
            }


            return String.Join("/", path);
        }


        /// <summary>
        /// Null or empty gives false. In network mode only the server is asked, so a file that
        /// exists locally but not remotely reports false.
        /// </summary>
        public static Boolean exists(String path, bool isNetwork = false)
        {
            if (path == "" || path == null)
            {
                return false;
            }

            if (isNetwork && DB.isNetwork)
            {
                return DalraVan.Modules.Core.FileSystemNetwork.exists(path);
            }
            else
            {
                return File.Exists(baseFolder + "\\" + path) || Directory.Exists(baseFolder + "\\" + path);
            }

        }


        /// <summary>
        /// Builds a timestamp to the second, so two calls within the same second return the same
        /// id.
        /// </summary>
        public string uniqueId()
        {
            return Carbon.Now().ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Deletes remotely when the flags allow it, then locally. The return value reflects only
        /// the local file and is false when it was not there.
        /// </summary>
        public static Boolean delete(String path, bool isNetwork = false)
        {


            if (isNetwork && DB.isNetwork)
                FileSystemNetwork.delete(path);

            if (!exists(path))
            {
                return false;
            }

            File.Delete(baseFolder + "\\" + path);
            return true;


        }

        /// <summary>
        /// The network branch downloads the file if it is missing locally and then reads the local
        /// copy. Otherwise a missing file yields an empty string instead of an exception.
        /// </summary>
        public static String getContents(String path, bool isNetwork = false)
        {



            if (isNetwork && DB.isNetwork)
            {
                return DalraVan.Modules.Core.FileSystemNetwork.getContents(path);
            }



            // The network branch was not taken if execution reaches here, so this check is local.
            if (!exists(path, isNetwork))
            {
                return "";
            }

            return File.ReadAllText(baseFolder + "\\" + path);
        }


      

        /// <summary>
        /// Returns the file's bytes as Base64. A missing file makes File.ReadAllBytes throw.
        /// </summary>
        public  static String readAllBytesToString(String path)
        {


            var read = File.ReadAllBytes(baseFolder + "\\" + path);
            return Convert.ToBase64String(read);
        }

        /// <summary>
        /// Uploads first when the flags allow, then creates the local parent folder and overwrites
        /// the local file. Returns true whenever no exception occurs.
        /// </summary>
        public static Boolean putContents(String path, String txt, bool isNetwork = false)
        {


            if (isNetwork && DB.isNetwork)
            {
                DalraVan.Modules.Core.FileSystemNetwork.putContents(path, txt);
            }



            createDir(path);

            File.WriteAllText(baseFolder + "\\" + path, txt);
            return true;
        }


        public static Boolean putContentsByte(String path, byte[] txt, bool isNetwork = false)
        {

            if (isNetwork && DB.isNetwork)
            {
                DalraVan.Modules.Core.FileSystemNetwork.putContentsByte(path, txt);
            }



            createDir(path);

            File.WriteAllBytes(baseFolder + "\\" + path, txt);
            return true;
        }



        public static void openWeb(String path)
        {
            var browsers = new[] { "msedge", "iexplore" };
            var url = "file:///" + baseFolder + path;
            if (path.Contains(":\\"))
            {
                url = path;
            }

            url = url.Replace("\\", "/");
            url = Uri.EscapeUriString(url);

            foreach (var browser in browsers)
            {
                try
                {
                    Process.Start(browser, url);
                }
                catch (Exception ex)
                {
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Creates only the parent directory of the given file path, not the path itself. Pass
        /// useMainPath as false for paths that are already absolute.
        /// </summary>
        public static void createDir(String pathStr, Boolean useMainPath = true)
        {




            if (useMainPath)
            {
                pathStr = path(pathStr);
            }

            var dirtStr = System.IO.Path.GetDirectoryName(pathStr);
            if (!string.IsNullOrEmpty(dirtStr) && !Directory.Exists(dirtStr))
            {
                Directory.CreateDirectory(dirtStr);
            }
        }


        /// <summary>
        /// Opens a file with its associated program. In network mode a relative path is first
        /// downloaded by FileSystemNetwork.play, which calls back here without isNetwork to open
        /// the local copy.
        /// </summary>
        public static void play(String path, bool isNetwork = false)
        {
            if (isNetwork && DB.isNetwork && !path.Contains(":\\"))
            {
                DalraVan.Modules.Core.FileSystemNetwork.play(path);
                return;
            }






            var path_ = baseFolder + path;
            if (path.Contains(":\\"))
            {
                path_ = path;
            }


            // .NET Core and later default UseShellExecute to false, so starting a document path
            // directly can fail. The fallback asks for shell execution, and only its error message
            // goes to MessageBoxC.Show through CoreHelper.ui.
            try
            {
                Process.Start(path_);
            }
            catch (Exception e)
            {
                try
                {
                    var process = new Process();
                    process.StartInfo = new ProcessStartInfo(path_) { UseShellExecute = true };
                    process.Start();
                }
                catch (Exception ex)
                {
                    CoreHelper.ui(() => MessageBoxC.Show(ex.Message));
                }
            }
        }
    }
}
