/*
 * Copies a file into the application base folder, first creating each missing directory of the
 * relative destination. With removeExists an existing target is deleted first; without it the copy
 * is skipped and false is returned.
 */
using FluentFTP;
using System;
using System.IO;
using System.Linq;

namespace DalraVan.Modules.Core
{
    public class FileSystemLocal
    {


        public static Boolean copy(String path, String dest, Boolean removeExists = false)
        {

       


            var targetPath = FileSystem.baseFolder;


            // dest is split on backslashes and every segment but the last is treated as a folder.
            // Example: img\bg\a.png creates img, then img\bg.
            var subdirs = dest.Split('\\');
            var fileName = subdirs.Last();
            foreach (var dir in subdirs.Take(subdirs.Count() - 1))
            {
                targetPath += "\\" + dir;
                if (!Directory.Exists(targetPath))
                    Directory.CreateDirectory(targetPath);
            }



            var destPath = FileSystem.baseFolder + dest;
            if (File.Exists(destPath))
            {
                if (removeExists)
                {
                    // Running pending finalizers first lets objects awaiting finalization release
                    // any handles they hold on the file before it is deleted.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(destPath);
                }
                else
                {
                    return false;
                }
            }

            File.Copy(path, destPath);
            return true;
        }


    }
}
