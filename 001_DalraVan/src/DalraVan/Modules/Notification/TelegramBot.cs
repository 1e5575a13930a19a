/*
 * Posts HTML-formatted text and local files to one Telegram chat through the Bot HTTP API. The
 * base URL, token and chat come from settings when the object is constructed. images sorts files
 * by MIME type and extension into media-group items (photos, animations, videos) and documents.
 * The group goes out as one sendMediaGroup request, and each document goes out separately through
 * sendDocument. text, SendMediaGroup and SendDocument block on .Result and report success from the
 * HTTP status alone. One HttpClient is shared by every request of an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Notification
{

    /// <summary>
    /// One file chosen for sending: its path, the Telegram media kind, the MIME type used as its
    /// Content-Type, and its position in the caller's list.
    /// </summary>
    public class MediaInfo
    {
        public string FilePath { get; set; }
        public string Type { get; set; }
        public string MimeType { get; set; }
        public int Index { get; set; }
    }

    public class TelegramBot
    {
        String botUrl = SettingModel.@get("telegram_api_url", "https://api.telegram.org/bot");
        string _botToken;
        string _channelId;

        private HttpClient _httpClient;
        public TelegramBot()
        {
            _botToken = SettingModel.@get("telegram_bot_token");
            _channelId = SettingModel.@get("telegram_channel_name");
            var telegram_url = SettingModel.@get("telegram_url", "");
            _httpClient = new HttpClient();
            // An empty or "0" telegram_url setting switches every request of this instance to the
            // relay base read from telegram_relay_url.
            if (telegram_url == "" || telegram_url == "0")
            {
                botUrl = SettingModel.@get("telegram_relay_url", "https://telegram-relay.example/bot");
            }

        }

        public bool text(string message)
        {
            // Markdown is converted to HTML so it matches the parse_mode HTML sent with the
            // message.
            message = MarkdownToHtml.Convert(message);
            string url = $"{botUrl}{_botToken}/sendMessage";
            var requestContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("chat_id", _channelId),
                new KeyValuePair<string, string>("text", message),
                new KeyValuePair<string, string>("parse_mode", "HTML")
            });

            // Blocks the calling thread until the reply arrives. The body is read, but only the
            // status code decides the result.
            var response = _httpClient.PostAsync(url, requestContent).Result;
            var responseContent = response.Content.ReadAsStringAsync().Result;
            return response.IsSuccessStatusCode;

        }

        public bool images(List<string> filePaths, string caption = "")
        {
            // A null or empty list sends nothing and returns false.
            if (filePaths == null || filePaths.Count == 0)
            {
                return false;
            }
            caption = MarkdownToHtml.Convert(caption);

            // دسته‌بندی فایل‌ها به دو گروه: رسانه‌های استاندارد و اسناد
            var mediaGroupItems = new List<MediaInfo>();
            var documentItems = new List<MediaInfo>();

            for (int i = 0; i < filePaths.Count; i++)
            {
                string filePath = filePaths[i];
                // Missing files are skipped. If none exist, both lists stay empty, nothing is
                // posted and the method returns true.
                if (!File.Exists(filePath))
                    continue;

                var mimeType = GetMimeType(filePath);
                var telegramType = GetTelegramMediaType(mimeType, filePath);

                var mediaInfo = new MediaInfo
                {
                    FilePath = filePath,
                    Type = telegramType,
                    MimeType = mimeType,
                    Index = i
                };

                // Anything GetTelegramMediaType cannot place as photo, animation or video is sent
                // as a document, because media groups here carry only those kinds.
                if (telegramType == "document")
                    documentItems.Add(mediaInfo);
                else
                    mediaGroupItems.Add(mediaInfo);
            }

            // Starts true and is ANDed with each request's result. One failed request makes the
            // whole call false, but the remaining requests are still attempted.
            bool allSuccess = true;

            // ارسال گروه رسانه‌های استاندارد
            if (mediaGroupItems.Count > 0)
            {
                bool mediaGroupSuccess = SendMediaGroup(mediaGroupItems, caption);
                allSuccess &= mediaGroupSuccess;
            }

            // ارسال تک به تک اسناد
            if (documentItems.Count > 0)
            {
                for (int i = 0; i < documentItems.Count; i++)
                {
                    // When a media group was sent it already carries the caption, so documents go
                    // without one. With no media group, every document gets the caption.
                    bool docSuccess = SendDocument(documentItems[i].FilePath, mediaGroupItems.Count == 0 ? caption : null)
                        ;
                    allSuccess &= docSuccess;

                    // کمی تاخیر بین ارسال اسناد متعدد
                    Task.Delay(333).Wait();
                }
            }

            return allSuccess;
        }

        private bool SendMediaGroup(List<MediaInfo> medias, string caption)
        {
            string url = $"{botUrl}{_botToken}/sendMediaGroup";

            using (var form = new MultipartFormDataContent())
            {
                var mediaJson = new List<Dictionary<string, object>>();
                for (int i = 0; i < medias.Count; i++)
                {
                    var fileFieldName = $"file{i}";
                    var fileName = Path.GetFileName(medias[i].FilePath);

                    // The file stream belongs to this StreamContent, and it is disposed together
                    // with the form when the using block ends.
                    var fileContent = new StreamContent(File.OpenRead(medias[i].FilePath));
                    fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(medias[i].MimeType);
                    form.Add(fileContent, fileFieldName, fileName);

                    var mediaItem = new Dictionary<string, object>
                    {
                        ["type"] = medias[i].Type,
                        ["media"] = $"attach://{fileFieldName}"
                    };

                    // افزودن کپشن فقط به اولین آیتم (در صورت وجود)
                    if (i == 0 && !string.IsNullOrWhiteSpace(caption))
                    {
                        mediaItem["caption"] = caption;
                        mediaItem["parse_mode"] = "HTML";
                    }

                    mediaJson.Add(mediaItem);
                }

                form.Add(new StringContent(_channelId), "chat_id");
                form.Add(new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(mediaJson)), "media");
                // A top-level parse_mode is sent even when there is no caption. The per-item
                // parse_mode above is what applies to the first item's caption.
                form.Add(new StringContent("HTML"), "parse_mode");

                var response = _httpClient.PostAsync(url, form).Result;
                var responseContent = response.Content.ReadAsStringAsync();

                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Uploads one file under the document field with its guessed MIME type. caption and
        /// parse_mode are added only when the caption is not blank.
        /// </summary>
        private bool SendDocument(string filePath, string caption = null)
        {
            string url = $"{botUrl}{_botToken}/sendDocument";

            using (var form = new MultipartFormDataContent())
            {
                var fileContent = new StreamContent(File.OpenRead(filePath));
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(GetMimeType(filePath));
                form.Add(fileContent, "document", Path.GetFileName(filePath));
                form.Add(new StringContent(_channelId), "chat_id");

                if (!string.IsNullOrWhiteSpace(caption))
                {
                    form.Add(new StringContent(caption), "caption");
                    form.Add(new StringContent("HTML"), "parse_mode");
                }

                var response = _httpClient.PostAsync(url, form).Result;
                var responseContent =  response.Content.ReadAsStringAsync();

                return response.IsSuccessStatusCode;
            }
        }
        /// <summary>
        /// Adds chat_id and the serialized media list to a form the caller has built, then posts it
        /// to the named API method. The list goes under document for sendDocument and under media
        /// otherwise. parse_mode is added only if some item has a caption key. Exceptions are
        /// logged through BugReport.
        /// </summary>
        protected bool sendFiles(string type, MultipartFormDataContent form, List<Dictionary<string, object>> mediaList)
        {
            var mediaJson = JsonConvert.SerializeObject(mediaList);

            form.Add(new StringContent(_channelId), "chat_id");
            form.Add(new StringContent(mediaJson), type == "sendDocument" ? "document" : "media");
            bool hasCaption = mediaList.Any(m => m.ContainsKey("caption"));
            if (hasCaption)
            {
                form.Add(new StringContent("HTML"), "parse_mode");
            }

            string url = $"{botUrl}{_botToken}/{type}";
            try
            {
                var response = _httpClient.PostAsync(url, form).Result;
                var content = response.Content.ReadAsStringAsync().Result;

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
            return true;
        }
        /// <summary>
        /// Maps the lower-cased extension to a MIME type. For example, "Clip.MP4" becomes ".mp4",
        /// which gives video/mp4. Unlisted or missing extensions give application/octet-stream,
        /// which GetTelegramMediaType turns into document.
        /// </summary>
        private string GetMimeType(string filePath)
        {
            string extension = (Path.GetExtension(filePath) ?? "").ToLowerInvariant();
            return extension switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".mp4" => "video/mp4",
                ".webm" => "video/webm",
                ".mov" => "video/quicktime",
                ".avi" => "video/x-msvideo",
                ".mpeg" or ".mpg" => "video/mpeg",
                ".ogg" => "video/ogg",
                _ => "application/octet-stream" // برای فایل‌های ناشناس
            };
        }

        /// <summary>
        /// jpg, jpeg and png become photo; gif becomes animation; other images such as webp become
        /// document. An mp4 that passes IsLikelyGif becomes animation, any other video/ type
        /// becomes video, and everything else becomes document.
        /// </summary>
        private string GetTelegramMediaType(string mimeType, string filePath)
        {
            string extension = (Path.GetExtension(filePath) ?? "").ToLowerInvariant();

            if (mimeType.StartsWith("image/"))
            {
                return extension switch
                {
                    ".jpg" or ".jpeg" or ".png" => "photo",
                    ".gif" => "animation",
                    _ => "document"
                };
            }
            else if (mimeType.StartsWith("video/"))
            {
                return extension == ".mp4" && IsLikelyGif(filePath) ? "animation" : "video";
            }
            else
            {
                return "document";
            }
        }

        /// <summary>
        /// Judges only by size. An mp4 under 15 × 1024 × 1024 = 15,728,640 bytes counts as
        /// animation. If the length cannot be read, false is returned and the file goes out as
        /// video.
        /// </summary>
        private bool IsLikelyGif(string filePath)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                // فایل‌های کوچک MP4 معمولاً می‌توانند GIF باشند
                return fileInfo.Length < 15 * 1024 * 1024; // کمتر از 15MB
            }
            catch
            {
                return false;
            }
        }

    }
}
