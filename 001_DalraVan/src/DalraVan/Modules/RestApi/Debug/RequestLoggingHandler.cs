/*
 * Wraps each REST request to record it in ApiLogStore. Before passing a request on, it fills a new
 * entry with the method, path, query, caller IP and a trimmed, masked body. It then stores the
 * entry in the request properties under LogKey and times the inner handlers. In finally it adds
 * the status, duration, user and reason phrase and commits the entry, so failed requests are
 * logged as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DalraVan.Modules.RestApi.Auth;

namespace DalraVan.Modules.RestApi.Debug
{
    /// <summary>
    /// The request is archived in the log store before processing and completed after processing (including the user ID/error).
    /// </summary>
    public class RequestLoggingHandler : DelegatingHandler
    {
        public const string LogKey = "api.debug.log";
        /// <summary>
        /// Group 1 keeps the quoted key and colon, and the quoted value is replaced. For example,
        /// {"Token" : "abc"} becomes {"Token" : "***"}. Values that are not quoted strings are left
        /// as they are.
        /// </summary>
        private static readonly Regex PasswordRegex =
            new Regex(@"(""(?:password|pass|token)""\s*:\s*)""[^""]*""", RegexOptions.IgnoreCase);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // With logging off, no entry is created at all.
            if (!ApiLogStore.Enabled)
                return await base.SendAsync(request, cancellationToken);

            var entry = ApiLogStore.Create();
            entry.method = request.Method.Method;
            entry.path = request.RequestUri.AbsolutePath;
            entry.query = request.RequestUri.Query;
            // The OWIN host hands the caller's address over in its environment.
            if (request.Properties.TryGetValue("MS_OwinEnvironment", out var env) && env is IDictionary<string, object> owin
                && owin.TryGetValue("server.RemoteIpAddress", out var ip))
                entry.ip = ip as string;

            if (request.Content != null)
            {
                try
                {
                    var body = await request.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(body))
                    {
                        // The body is cut to 4000 characters before masking, so the mask runs on
                        // the shortened text.
                        if (body.Length > 4000) body = body.Substring(0, 4000) + " …(بریده شد)";
                        entry.request_body = Redact(body);
                    }
                }
                catch { }
            }

            // Stored here so code further down the pipeline can reach the same entry.
            request.Properties[LogKey] = entry;

            var sw = Stopwatch.StartNew();
            HttpResponseMessage response = null;
            try
            {
                response = await base.SendAsync(request, cancellationToken);
                return response;
            }
            catch (Exception ex)
            {
                // An error already written to the entry is kept in place of this exception's text.
                entry.error = entry.error ?? ex.ToString();
                throw;
            }
            finally
            {
                sw.Stop();
                entry.duration_ms = sw.ElapsedMilliseconds;
                // When an exception left no response, the entry records 0.
                entry.status_code = response != null ? (int)response.StatusCode : 0;
                // Read after the inner handlers have run, which include the token authentication
                // handler registered after this one.
                entry.user_id = ApiAuth.UserId(request);
                entry.response_summary = response?.ReasonPhrase;
                ApiLogStore.Commit(entry);
            }
        }

        private static string Redact(string body)
        {
            try
            {
                return PasswordRegex.Replace(body, m => m.Groups[1].Value + "\"***\"");
            }
            catch { return body; }
        }
    }
}
