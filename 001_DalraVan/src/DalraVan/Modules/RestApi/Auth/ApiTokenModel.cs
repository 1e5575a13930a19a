/*
 * Maps rows of the api_tokens table and issues, finds, deletes and timestamps tokens. Each row
 * holds the owning user_id, and the user property loads that user through belongsTo when it is
 * read.
 */
using System;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;
using SqlKata.Execution;
using System.Linq;

namespace DalraVan.Modules.RestApi.Auth
{
    public class ApiTokenModel : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string token { get; set; }
        public string device { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? last_used_at { get; set; }

        [SqlKata.Ignore]
        public UserModel user => belongsTo<UserModel>(user_id);

        public ApiTokenModel()
            : base()
        {
            table = "api_tokens";
            disableCacheConnection();
        }

        // ساخت توکن جدید برای کاربر
        public static string Issue(int userId, string device = null)
        {
            byte[] bytes = new byte[32];
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                rng.GetBytes(bytes);
            // The 32 random bytes become 64 lowercase hex characters: BitConverter gives
            // "AB-0F-...", and removing the dashes and lowering the case yields "ab0f...".
            string tk = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
            var m = new ApiTokenModel();
            m.Insert(new { user_id = userId, token = tk, device = device, created_at = DateTime.Now, last_used_at = DateTime.Now });
            return tk;
        }

        public static ApiTokenModel FindByToken(string token)
        {
            // Blank input returns null without a query. Otherwise the first row with exactly this
            // token is returned, or null if none matches.
            if (string.IsNullOrWhiteSpace(token)) return null;
            return new ApiTokenModel().Query()
                        .Where("token", token)
                        .FirstOrDefault<ApiTokenModel>();
        }

        public static void Revoke(string token)
        {
            if (string.IsNullOrWhiteSpace(token)) return;
            // Deletes every row holding this token; an unknown token deletes nothing.
            new ApiTokenModel().Query()
                .Where("token", token)
                .Delete();
        }

        /// <summary>
        /// Updates only the row whose id this instance holds, so it must be a loaded row.
        /// </summary>
        public void TouchLastUsed()
        {
            Query()
                .Where("id", id)
                .Update(new { last_used_at = DateTime.Now });
        }
    }
}
