/*
 * Wraps calls to a remote panel API in blocking HttpClient requests. getUrl turns a relative path
 * into a full URL, and get, post and postJson each build a request, wait for it, and fold the
 * outcome into a T derived from ApiStatus. Each of the three starts from a result with
 * status_internet false and a default Persian failure message. A success status replaces that
 * result with the deserialized body, sets status_200 and keeps the raw text in res. A failing
 * status keeps the raw body and sets message to the reason phrase, and an exception sets message
 * to its text. downloadFile and getStatusCode return plain values instead, false or 0 on failure.
 */
using DalraVan.Modules.Core.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;


namespace DalraVan.Modules.Core.Classes
{
    public class Api
    {
        public static string baseUrl = "https://panel.vendor.example";
        /// <summary>
        /// Fallback prefix that getUrl uses when the vendor_api_url local setting has no value.
        /// </summary>
        public static string baseUrlApi = "https://panel.vendor.example/api/v1";

        public static string getUrl(string url)
        {
            // Any string that starts with "http", which includes https, is treated as absolute.
            // Otherwise the path is appended with no separator, so "/users" becomes the API base
            // followed by "/users", and relative paths need their own leading slash.
            if (url.StartsWith("http"))
            {
                return url;
            }
            return Setting.Model.SettingLocalModel.get("vendor_api_url", baseUrlApi) + url;
        }

        /// <summary>
        /// Reports the first response's raw status, or 0 if the request throws. Redirects are not
        /// followed, so a 301 or 302 is returned rather than the target's code.
        /// </summary>
        public static int getStatusCode(string url)
        {
            try
            {
                // تنظیمات برای جلوگیری از دنبال کردن ریدایرکت
                HttpClientHandler handler = new HttpClientHandler
                {
                    AllowAutoRedirect = false
                };

                HttpClient client = new HttpClient(handler);
                // درخواست GET برای دریافت پاسخ سرور
                HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
                return (int)response.StatusCode;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// data is sent as a query string, headers go on the client's default headers, and the
        /// result rules are those of the overview.
        /// </summary>
        public static T get<T>(string url, Dictionary<string, string> data = null, Dictionary<string, string> headers = null) where T : ApiStatus, new()
        {
            var result = new T
            {
                status_internet = false,
                message = "لطفا اینترنت خود را بررسی کنید"
            };

            HttpClientHandler handler = new HttpClientHandler();

            using (HttpClient client = new HttpClient(handler))
            {
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // This call does not throw on values the strict parser rejects, and its
                        // return value is ignored, so a header that cannot be added is silently
                        // skipped.
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                string q = "";
                if (data != null)
                {
                    var content = new FormUrlEncodedContent(data);
                    // Form encoding joins the pairs with '&' and escapes them, so {a:"1", b:"x y"}
                    // gives "a=1&b=x+y".
                    q = content.ReadAsStringAsync().Result;
                }

                try
                {
                    // The '?' is added only when the encoded query is non-empty, so a null or
                    // empty dictionary leaves the URL unchanged.
                    string full_url = $"{Api.getUrl(url)}{(string.IsNullOrEmpty(q) ? "" : "?" + q)}";
                    HttpResponseMessage response = client.GetAsync(full_url).Result;

                    // The body is read before the status check, so res also carries the server's
                    // error text on failure.
                    result.res = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        // On success the deserialized object replaces result entirely, so message
                        // and status_internet now come from the JSON body or T's defaults.
                        T json = getJson<T>(response);
                        json.status_200 = true;
                        json.res = result.res;
                        return json;
                    }

                    result.message = response.ReasonPhrase;
                }
                catch (Exception ex)
                {
                    // A body that fails to deserialize also ends up here, with res already holding
                    // the raw text.
                    result.message = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the body as a general JSON value, then converts that value into T through a
        /// dynamic call, so the Deserialize overload is chosen at run time.
        /// </summary>
        protected static T getJson<T>(HttpResponseMessage res)
        {
            return (T)JsonSerializer.Deserialize<T>((dynamic)res.Content.ReadFromJsonAsync<object>().Result);
        }

        /// <summary>
        /// files maps a form field name to a local file path. When files is given, the request is
        /// multipart, and otherwise it is URL-encoded from args.
        /// </summary>
        public static T post<T>(string url, Dictionary<string, string> args = null, Dictionary<string, string> files = null,
                                Dictionary<string, string> headers = null) where T : ApiStatus, new()
        {

            var client = new HttpClient();
            HttpContent content;
            if (files != null)
            {
                var multipartContent = new MultipartFormDataContent();
                if (args != null)
                {
                    // Add string parameters
                    foreach (var post_item in args)
                    {
                        multipartContent.Add(new StringContent(post_item.Value), post_item.Key);
                    }
                }

                // Add file data
                foreach (var file in files)
                {
                    // These reads run before the try block, so a missing or unreadable file throws
                    // out of post instead of being folded into result.message. Each file is loaded
                    // fully into memory.
                    var fileContent = new ByteArrayContent(File.ReadAllBytes(file.Value));
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    // The part's file name is the last segment of the path, for example
                    // "C:\docs\a.pdf" gives "a.pdf".
                    multipartContent.Add(fileContent, file.Key, Path.GetFileName(file.Value));
                }
                content = multipartContent;
            }
            else
            {
                // With neither files nor args, an empty form body is still sent.
                content = new FormUrlEncodedContent(args ?? new Dictionary<string, string>());
            }

            T result = new T
            {
                status_internet = false,
                message = "لطفا اینترنت خود را بررسی کنید"
            };

            try
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, Api.getUrl(url))
                {
                    Content = content
                };

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Unlike get, this uses the validating Add, so a malformed value or a
                        // content header such as Content-Type throws and is caught below.
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }
                }

                HttpResponseMessage response = client.SendAsync(requestMessage).Result;

                // Read the response content as a string
                result.res = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    // The raw text is read again after deserializing so res is kept on the object
                    // that replaces result.
                    result = (T)getJson<T>(response);
                    result.status_200 = true;
                    // Read the response content as a string
                    result.res = response.Content.ReadAsStringAsync().Result;
                    return result;
                }
                result.message = response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// jsonData is sent unchanged, so the caller must pass already-serialized JSON. Response
        /// handling matches post.
        /// </summary>
        public static T postJson<T>(string url, string jsonData, Dictionary<string, string> headers = null) where T : ApiStatus, new()
        {
            var client = new HttpClient();

            T result = new T
            {
                status_internet = false,
                message = "لطفا اینترنت خود را بررسی کنید"
            };

            try
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, Api.getUrl(url))
                {
                    Content = new StringContent(jsonData, Encoding.UTF8, "application/json")
                };

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }
                }

                HttpResponseMessage response = client.SendAsync(requestMessage).Result;

                result.res = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    result = (T)getJson<T>(response);
                    result.status_200 = true;
                    result.res = response.Content.ReadAsStringAsync().Result;

                    return result;
                }
                result.message = response.ReasonPhrase;
            }
            catch (Exception exception)
            {
                result.message = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns true only after a success status and a completed write to savePath. A failing
        /// status or any exception gives false.
        /// </summary>
        public static bool downloadFile(string url, string savePath, Dictionary<string, string> data = null)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string q = "";
                    if (data != null)
                    {
                        var content = new FormUrlEncodedContent(data);
                        q = content.ReadAsStringAsync().Result;
                    }

                    string full_url = $"{Api.getUrl(url)}";
                    if (q != "")
                    {
                        full_url += "?" + q;
                    }

                    HttpResponseMessage response = client.GetAsync(full_url).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        byte[] fileBytes = response.Content.ReadAsByteArrayAsync().Result;
                        // WriteAllBytes replaces any existing file at savePath with the full body,
                        // which was already held in memory.
                        File.WriteAllBytes(savePath, fileBytes);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged to the console. The caller sees false and no exception.
                Console.WriteLine("خطا در دانلود فایل: " + ex.Message);
            }

            return false;
        }
    }
}
