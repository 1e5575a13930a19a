// Stand-in for the vendor API (Api.baseUrlApi, /api/v1): the licence check (always refused), app register,
// debug report, app version and news that DalraVan calls, served on 127.0.0.1.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace VendorApi
{
    public class VendorApiServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;

        /// <summary>Registered users and debug reports received, as the fields they carried.</summary>
        public readonly List<NameValueCollection> Registered = new List<NameValueCollection>(), Reports = new List<NameValueCollection>();

        /// <summary>The address to put in setting vendor_api_url.</summary>
        public string Url => root + "/api/v1";

        public VendorApiServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(root + "/");
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                var req = ctx.Request;
                var f = HttpUtility.ParseQueryString(req.HttpMethod == "POST" ? new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd() : req.Url.Query);
                (int code, object body) reply = answer(req.HttpMethod + " " + req.Url.AbsolutePath, f);
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.body));
                ctx.Response.StatusCode = reply.code;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        (int, object) answer(string route, NameValueCollection f)
        {
            switch (route)
            {
                case "GET /api/v1/licence/check":
                    if (string.IsNullOrEmpty(f["device_id"]) || string.IsNullOrEmpty(f["licence_id"]))
                        return (422, new { status = false, message = "device_id و licence_id لازم است" });
                    return (200, new { status = false, message = "لایسنس " + f["licence_id"] + " برای این دستگاه معتبر نیست", type_licence_slug = "" });
                case "GET /api/v1/app/register":
                    if (string.IsNullOrEmpty(f["name"]) || string.IsNullOrEmpty(f["mobile"]))
                        return (200, new { status = false, message = "name و mobile لازم است" });
                    lock (Registered) Registered.Add(f);
                    return (200, new { status = true, message = "ثبت شد" });
                case "POST /api/v1/app/debug":
                    if (string.IsNullOrEmpty(f["message"])) return (422, new { status = false, message = "message لازم است" });
                    lock (Reports) Reports.Add(f);
                    return (200, new { status = true, message = "گزارش ثبت شد" });
                case "GET /api/v1/app/version":
                    return (200, new { status = true, version = "1.0.0", message = "", file_url = "" });
                case "GET /api/v1/app/news":
                    return (200, new { status = true, items = new object[0] });
            }
            return (404, new { status = false, message = "not found" });
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }
}
