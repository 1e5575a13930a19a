/*
 * Loads images by URL through two cache levels before falling back to a download. First comes an
 * in-memory dictionary keyed by file name and decode width. Next is a file in a temp folder named
 * from a hash of the URL, and only then a web download that is written to that folder. Files
 * always hold the full downloaded bytes, so any decode width can be produced from them later.
 * Bitmaps are frozen after loading, so they can be used on threads other than the one that loaded
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace DalraVan.Modules.Core.Classes
{
    public static class ImageCacheManager
    {
        private static readonly string CacheDir;
        /// <summary>
        /// Keys are the cache file name, an underscore and the decode width. Only widths from 1 to
        /// 799 are stored, so full-size and large images are decoded again on each call.
        /// </summary>
        private static readonly Dictionary<string, BitmapImage> MemoryCache;

        /// <summary>
        /// Runs once before the first use and makes sure the cache folder exists, so later file
        /// writes need no check.
        /// </summary>
        static ImageCacheManager()
        {
            CacheDir = Path.Combine(Path.GetTempPath(), "BrilatraImageCache");
            MemoryCache = new Dictionary<string, BitmapImage>();

            if (!Directory.Exists(CacheDir))
                Directory.CreateDirectory(CacheDir);
        }

        public static async Task<BitmapImage?> GetOrDownloadImageAsync(string? url, int decodeWidth = 0)
        {
            // A null or empty URL gives null without touching either cache.
            if (string.IsNullOrEmpty(url)) return null;

            // The key is a SHA-256 hex of the URL plus the extension of its path, without any
            // query string or fragment.
            string cacheKey = GetCacheKey(url);
            string filePath = Path.Combine(CacheDir, cacheKey);
            // The same URL at width 200 and at width 400 gets two memory entries, for example
            // "<hash>.png_200" and "<hash>.png_400", but shares one file.
            string memKey = cacheKey + "_" + decodeWidth;

            // بررسی کش در RAM
            if (MemoryCache.TryGetValue(memKey, out BitmapImage? memImage))
                return memImage;

            // بارگذاری فایل از دیسک
            if (File.Exists(filePath))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open and
                // ClearCache can delete it.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                if (decodeWidth > 0) bitmap.DecodePixelWidth = decodeWidth;
                bitmap.UriSource = new Uri(filePath, UriKind.Absolute);
                bitmap.EndInit();
                bitmap.Freeze();
                // Width 0 means full size and is not kept in memory.
                if(decodeWidth > 0 && decodeWidth < 800 ) MemoryCache[memKey] = bitmap;
                return bitmap;
            }

            // دانلود دستی بدون ایجاد فایل .tmp در کش
            byte[] data = await DownloadDataAsync(url);
            // A failed download gives null from DownloadDataAsync, so nothing is written and no
            // bitmap is built.
            if (data == null || data.Length == 0) return null;

            // ذخیره مستقیم بایت‌ها در کش
            File.WriteAllBytes(filePath, data);

            // لود تصویر نهایی
            var ms = new MemoryStream(data);
            // The bitmap is decoded from the bytes already in memory, so the file just written is
            // not read back.
            var bitmapFromStream = new BitmapImage();
            bitmapFromStream.BeginInit();
            bitmapFromStream.CacheOption = BitmapCacheOption.OnLoad;
            if (decodeWidth > 0) bitmapFromStream.DecodePixelWidth = decodeWidth;
            bitmapFromStream.StreamSource = ms;
            bitmapFromStream.EndInit();
            bitmapFromStream.Freeze();
            if (decodeWidth > 0 && decodeWidth < 800) MemoryCache[memKey] = bitmapFromStream;
            return bitmapFromStream;
        }

        private static string GetCacheKey(string url)
        {
            using var sha256 = SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(url));
            string hash = BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            // The query and fragment are cut off before taking the extension, so "a.png?v=2" keeps
            // ".png".
            string extension = Path.GetExtension(url.Split('?', '#')[0]) ?? ".jpg";
            return hash + extension;
        }

        private static async Task<byte[]?> DownloadDataAsync(string url)
        {
            using var wc = new System.Net.WebClient();
            try
            {
                return await wc.DownloadDataTaskAsync(url);
            }
            catch
            {
                // Every download error, such as a network failure or an HTTP error status, becomes
                // a null result.
                return null;
            }
        }

        // برای پاک کردن کل کش اگر نیاز شد
        public static void ClearCache()
        {
            // The folder is recreated after deletion, so the disk path that
            // GetOrDownloadImageAsync expects keeps existing.
            if (Directory.Exists(CacheDir))
                Directory.Delete(CacheDir, true);
            MemoryCache.Clear();
            Directory.CreateDirectory(CacheDir);
        }
    }
}
