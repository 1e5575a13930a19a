/*
 * Maps a file attached to an estate in estate_files, keeping a stored path that FileSystem
 * resolves to a full path and uses for existence checks and deletion. The image flags are worked
 * out on every read, and server and original_path are held in memory only.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using SqlKata;
using System;
using System.Linq;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateFileModel : BaseModel
    {
        #region property 

        [SqlKata.Ignore]
        public int id { get; set; }

        public int estate_id { get; set; }

        public string type { get; set; }

        public string path { get; set; }

        public string name { get; set; }

        [SqlKata.Ignore]
        public bool isImage {
            get
            {
                  // A file missing on disk is never treated as an image, whatever its extension.
                  if(!FileSystem.exists(path)) return false;

                if (string.IsNullOrWhiteSpace(path)) return false;
                // The extension is lower-cased, so "PHOTO.JPG" gives ".jpg" and matches; a path
                // with no extension gives "" and is not an image.
                string extension = System.IO.Path.GetExtension(path).ToLower();
                string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".tiff", ".svg" };
                return imageExtensions.Contains(extension);
            }
        }

        [SqlKata.Ignore]
        public bool isNotImage
        {
            get
            {
                return !isImage;
            }
        }

        [SqlKata.Ignore]
        public string full_path { get => FileSystem.path(path, false); }


        [SqlKata.Ignore]
        private string _server;
        [SqlKata.Ignore]
        public string server { get => _server; set => Set(ref _server, value); }

        [SqlKata.Ignore]
        public string original_path { get; set; }
        #endregion

        public EstateFileModel()
        {
            table = "estate_files";
        }

        /// <summary>
        /// The file on disk is removed before the database row, and the returned value reflects
        /// only the row deletion.
        /// </summary>
        public bool delete()
        {
            FileSystem.delete(path);
            return base.delete();
        }
    }
}
