// Stand-in for the unserved Microsoft.Owin.Hosting library (and its HttpListener server): only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Hosting;
using Microsoft.Owin.Cors;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Runs TStartup.Configuration(app) and listens on url ("http://+:8063/", "http://localhost:8063/").
        /// Throws when the address can't be bound; Dispose stops listening and frees the port.
        /// </summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new AppBuilder();
            try
            {
                typeof(TStartup).GetMethod("Configuration").Invoke(Activator.CreateInstance<TStartup>(), new object[] { app });
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return new ListenerHost(url, app);
        }
    }

    /// <summary>An HttpListener loop handing each request to Web API's HttpServer.</summary>
    internal class ListenerHost : IDisposable
    {
        private static readonly HashSet<string> _skippedHeaders =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Content-Length", "Content-Type", "Transfer-Encoding", "Keep-Alive", "Connection" };

        private readonly HttpListener _listener = new HttpListener();
        private readonly CorsOptions _cors;
        private readonly HttpMessageInvoker _invoker;

        public ListenerHost(string url, AppBuilder app)
        {
            _listener.Prefixes.Add(url);
            try
            {
                _listener.Start();
            }
            catch
            {
                _listener.Close();
                throw;
            }

            _cors = app.Cors;
            _invoker = new HttpMessageInvoker(new HttpServer(app.WebApi), true);
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            // Stop/Close makes GetContextAsync throw and IsListening false, which ends the loop.
            while (_listener.IsListening)
            {
                try
                {
                    var context = await _listener.GetContextAsync();
                    var _ = Serve(context);
                }
                catch
                {
                }
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (_cors.Apply(context.Request, response))
                    return;

                using (var request = await ToRequestMessage(context.Request))
                using (var answer = await _invoker.SendAsync(request, CancellationToken.None))
                {
                    response.StatusCode = (int)answer.StatusCode;
                    response.StatusDescription = answer.ReasonPhrase;
                    CopyHeaders(answer.Headers, response);
                    if (answer.Content == null)
                        return;

                    CopyHeaders(answer.Content.Headers, response);
                    if (answer.Content.Headers.ContentType != null)
                        response.ContentType = answer.Content.Headers.ContentType.ToString();
                    var body = await answer.Content.ReadAsByteArrayAsync();
                    response.ContentLength64 = body.Length;
                    await response.OutputStream.WriteAsync(body, 0, body.Length);
                }
            }
            catch
            {
                try { response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { response.Close(); } catch { }
            }
        }

        private static async Task<HttpRequestMessage> ToRequestMessage(HttpListenerRequest source)
        {
            var body = new MemoryStream();
            await source.InputStream.CopyToAsync(body);
            var request = new HttpRequestMessage(new HttpMethod(source.HttpMethod), source.Url)
            {
                Content = new ByteArrayContent(body.ToArray())
            };
            foreach (string name in source.Headers)
            {
                // Headers HttpRequestHeaders refuses (Content-*) belong to the content.
                if (!request.Headers.TryAddWithoutValidation(name, source.Headers[name]))
                    request.Content.Headers.TryAddWithoutValidation(name, source.Headers[name]);
            }
            // Read by Web API's request context (IsLocal, e.g. for error detail).
            request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() => source.IsLocal);
            // The OWIN environment Web API's Owin glue puts on the request (GetOwinEnvironment), with the caller's address.
            request.Properties["MS_OwinEnvironment"] = new Dictionary<string, object>
            {
                ["server.RemoteIpAddress"] = source.RemoteEndPoint?.Address.ToString()
            };
            return request;
        }

        private static void CopyHeaders(HttpHeaders headers, HttpListenerResponse response)
        {
            // Length, type and connection headers are set through the listener's own properties.
            foreach (var header in headers)
            {
                if (_skippedHeaders.Contains(header.Key))
                    continue;
                foreach (var value in header.Value)
                    response.AppendHeader(header.Key, value);
            }
        }

        public void Dispose()
        {
            // Stop first: Mono's Close alone leaves IsListening true, and the loop would spin.
            _listener.Stop();
            _listener.Close();
            _invoker.Dispose();
        }
    }
}
