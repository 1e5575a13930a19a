// Stand-in for the vendor's cloud backup service that BackupInBrilatra calls: only the routes it uses.
// GET /backup/files and multipart POST /backup/upload (device_id, licence_id, app_name, file), plus the
// download links the file list hands out. Files are kept per device_id under a folder; listens on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace CloudBackup
{
    public class CloudBackupServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;
        public string url { get; }

        public CloudBackupServer(int port, string folder)
        {
            url = "http://127.0.0.1:" + port;
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener.Prefixes.Add(url + "/");
            listener.Start();
            new Thread(loop) { IsBackground = true }.Start();
        }

        void loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                try { handle(context); }
                catch (Exception e) { write(context.Response, 500, new { status = false, message = e.Message }); }
            }
        }

        void handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "GET" && path == "/backup/files")
            {
                write(context.Response, 200, new { status = true, message = "", files = list(request.QueryString["device_id"]) });
            }
            else if (request.HttpMethod == "POST" && path == "/backup/upload")
            {
                var content = new StreamContent(request.InputStream);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
                var parts = content.ReadAsMultipartAsync().Result.Contents;
                Func<string, HttpContent> part = name => parts.FirstOrDefault(q => q.Headers.ContentDisposition?.Name?.Trim('"') == name);
                string device = part("device_id")?.ReadAsStringAsync().Result;
                var file = part("file");
                if (string.IsNullOrEmpty(device) || file == null)
                {
                    write(context.Response, 422, new { status = false, message = "device_id and file are required" });
                    return;
                }
                string name = Path.GetFileName(file.Headers.ContentDisposition.FileName.Trim('"'));
                Directory.CreateDirectory(deviceFolder(device));
                File.WriteAllBytes(Path.Combine(deviceFolder(device), name), file.ReadAsByteArrayAsync().Result);
                write(context.Response, 200, new { status = true, message = "" });
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/backup/download/"))
            {
                string[] segments = path.Substring("/backup/download/".Length).Split('/');
                string file = segments.Length == 2 ? Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(segments[0])), Path.GetFileName(Uri.UnescapeDataString(segments[1]))) : null;
                if (file == null || !File.Exists(file))
                {
                    write(context.Response, 404, new { status = false, message = "not found" });
                    return;
                }
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.ContentType = "application/zip";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            else
            {
                write(context.Response, 404, new { status = false, message = "not found" });
            }
        }

        // A device's folder name is a hash of its id, so any id is a safe folder name.
        string deviceFolder(string device)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return Path.Combine(folder, string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(device ?? "")).Select(b => b.ToString("x2"))));
        }

        object[] list(string device)
        {
            string dir = deviceFolder(device);
            if (!Directory.Exists(dir)) return new object[0];
            return new DirectoryInfo(dir).GetFiles().OrderByDescending(q => q.LastWriteTimeUtc).Select(q => (object)new
            {
                path = q.Name,
                url = url + "/backup/download/" + Path.GetFileName(dir) + "/" + Uri.EscapeDataString(q.Name),
                timestamp = new DateTimeOffset(q.LastWriteTimeUtc).ToUnixTimeSeconds()
            }).ToArray();
        }

        static void write(HttpListenerResponse response, int code, object body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            response.StatusCode = code;
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
