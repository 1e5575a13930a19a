/*
 * Mirrors files to an FTP server through one shared FluentFTP client. connectToFtp must run first:
 * it reads the server address and credentials from local settings, connects, and sets up the
 * progress relay, and the other methods use client without a null check. Uploads go to a temporary
 * name that is then moved over the target, and downloads land in a temporary local file that is
 * then moved into place, so neither side shows a half-written file under its real name. Reads and
 * play download only when the local copy is missing, so an existing local file is used even if the
 * server copy differs.
 */
using FluentFTP;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Setting.Model;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace DalraVan.Modules.Core
{
    public class FileSystemNetwork
    {

   


        public static FluentFTP.FtpClient client;

        /// <summary>
        /// Optional listener that receives each progress report together with the percent as text;
        /// 42.7 becomes "42%".
        /// </summary>
        public static Action<FluentFTP.FtpProgress, string> callbackProcess;
        static Action<FluentFTP.FtpProgress> callbackProcessMain;
        public static void connectToFtp()
        {
            String ip = SettingLocalModel.get("network_ftp_ip");
            String user = SettingLocalModel.get("network_ftp_username");
            String pass = SettingLocalModel.get("network_ftp_password");


            client = new FtpClient(ip);

            client.Credentials = new System.Net.NetworkCredential(user, pass);



            client.Config.RetryAttempts = 4;

            client.Connect();
            callbackProcessMain = (FluentFTP.FtpProgress p) =>
            {
                if (callbackProcess != null)
                {
                    callbackProcess(p, ((int)p.Progress).ToString() + "%");
                }
            };
        }


        public static string getContents(String path)
        {
            if (!FileSystem.exists(path) && client.FileExists(path))
            {
                    // FtpLocalExists.Resume continues a temporary file left by an interrupted
                    // earlier download instead of starting over.
                    client.DownloadFile(FileSystem.path(path) + ".notcomplate", path, FtpLocalExists.Resume, FtpVerify.None, callbackProcessMain);



                // The local-exists check above means the final name is absent here, so the move
                // does not collide with an existing file.
                System.IO.File.Move(FileSystem.path(path) + ".notcomplate", FileSystem.path(path));




                }



            return FileSystem.getContents(path);

        }





        public static bool putContents(String path, String txt)
        {
            // The true argument asks FluentFTP to create any missing remote directories.
            client.UploadBytes(System.Text.Encoding.UTF8.GetBytes(txt), path + ".notcomplate", FtpRemoteExists.Overwrite, true, callbackProcessMain);


            client.MoveFile(path + ".notcomplate", path, FtpRemoteExists.Overwrite);


            return true;
        }


        public static bool putContentsByte(String path, byte[] txt)
        {



            client.UploadBytes(txt, path + ".notcomplate", FtpRemoteExists.Overwrite, true, callbackProcessMain);
            client.MoveFile(path + ".notcomplate", path, FtpRemoteExists.Overwrite);


            return true;
        }






        /// <summary>
        /// Returns true whether or not the file existed.
        /// </summary>
        public static bool delete(String path)
        {


            if (FileSystemNetwork.exists(path))
            {
                client.DeleteFile(path);

            }


            return true;

        }

        public static bool exists(String path)
        {


            return client.FileExists(path);
        }

        public static bool copy(String path, String dest, Boolean removeExists = false)
        {
               var file = path;




            // Both the upload and the move use overwrite mode, so an existing remote dest is
            // always replaced.
            client.UploadFile(file, dest+ ".notcomplate", FtpRemoteExists.Overwrite,true,FtpVerify.None,callbackProcessMain);
            client.MoveFile(dest + ".notcomplate", dest, FtpRemoteExists.Overwrite);


            return true;
        }




        /// <summary>
        /// A drive-qualified path is opened locally with no transfer.
        /// </summary>
        public static void play(String path)
        {
            if(path.Contains(":\\"))
            {
                FileSystem.play(path);
                return;
            }

            if (!FileSystem.exists(path) && client.FileExists(path))
            {
                client.DownloadFile(FileSystem.path(path) + ".notcomplate", path, FtpLocalExists.Resume, FtpVerify.None, callbackProcessMain);



                System.IO.File.Move(FileSystem.path(path) + ".notcomplate", FileSystem.path(path));




            }

            FileSystem.play(path);
           
        }

    }
}
