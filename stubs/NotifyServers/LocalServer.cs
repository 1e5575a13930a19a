// Part of the stand-ins for the SMS gateway and the Telegram Bot API: the HTTP loop on 127.0.0.1 they share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NotifyServers
{
    /// <summary>What one request carried: its path, text fields and (for multipart) file names by field.</summary>
    public class Received
    {
        public string Path;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public Dictionary<string, string> Files = new Dictionary<string, string>();
    }

    /// <summary>Listens on a free port of 127.0.0.1 and answers each request with the reply the subclass builds.</summary>
    public abstract class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<Received> received = new List<Received>();
        public string BaseUrl { get; }

        protected LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(loop) { IsBackground = true }.Start();
        }

        /// <summary>Requests received so far, oldest first (a copy).</summary>
        public List<Received> Received { get { lock (received) return new List<Received>(received); } }

        /// <summary>Reads the request into <paramref name="r"/> and gives the HTTP status and JSON reply.</summary>
        protected abstract (int status, string json) handle(HttpListenerRequest request, Received r);

        void loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                var r = new Received { Path = ctx.Request.Url.AbsolutePath };
                (int status, string json) reply;
                try { reply = handle(ctx.Request, r); }
                catch (Exception e) { reply = (400, "{\"error\":" + System.Text.Json.JsonSerializer.Serialize(e.Message) + "}"); }
                lock (received) received.Add(r);
                var bytes = Encoding.UTF8.GetBytes(reply.json);
                ctx.Response.StatusCode = reply.status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        protected static string readBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }
}
