using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.RestApi.Auth;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using SqlKata;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// کنترلر پایه API که متد ثابت را فراهم می‌کند.
    /// </summary>
    public abstract class BaseApiController : ApiController
    {
        /// <summary>نتیجه موفق استاندارد</summary>
        protected System.Web.Http.IHttpActionResult ApiOk(object data = null, string message = "عملیات با موفقیت انجام شد")
        {
            // Every helper below wraps the body in ApiResponse so the HTTP status and the body's
            // status_code agree.
            return Content(HttpStatusCode.OK, ApiResponse.Ok(data, message));
        }

        /// <summary>نتیجه موفق با کد 201 (ایجاد موفق)</summary>
        protected System.Web.Http.IHttpActionResult ApiCreated(object data = null, string message = "با موفقیت ایجاد شد")
        {
            return Content(HttpStatusCode.Created, ApiResponse.Ok(data, message, 201));
        }

        /// <summary>پاسخ نتیجه یافت نشد (404)</summary>
        protected System.Web.Http.IHttpActionResult ApiNotFound(string message = "موردی یافت نشد")
        {
            return Content(HttpStatusCode.NotFound, ApiResponse.Error(message, 404));
        }

        /// <summary>پاسخ خطا با کد و پیام دلخواه</summary>
        protected System.Web.Http.IHttpActionResult ApiError(string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest, System.Collections.Generic.IDictionary<string, string[]> errors = null)
        {
            return Content(statusCode, ApiResponse.Error(message, (int)statusCode, errors));
        }

        /// <summary>پاسخ صفحه‌بندی شده استاندارد</summary>
        protected System.Web.Http.IHttpActionResult ApiPaginated<T>(System.Collections.Generic.IEnumerable<T> items, long total, int page, int perPage, string message = "عملیات با موفقیت انجام شد")
        {
            return ApiOk(new PaginatedResult<T>(items, total, page, perPage), message);
        }

        // ────────────────── ابزارهای کمکی queries ──────────────────

        /// <summary>شماره صفحه از پارامتر page</summary>
        protected int Page() => ReadInt("page", 1, 1, int.MaxValue);

        /// <summary>تعداد در هر صفحه از پارامتر per_page</summary>
        protected int PerPage(int def = 20) => ReadInt("per_page", def, 1, 100);

        /// <summary>متن جستجو از پارامتر search یا q</summary>
        protected string Search() => QueryValue("search") ?? QueryValue("q") ?? "";

        /// <summary>مقدار یک query param به‌صورت رشته، یا null</summary>
        protected string QueryValue(string key)
        {
            // Key match is case-sensitive and takes the first occurrence; a missing key yields a
            // default pair whose null Key is reported as null.
            var pair = Request.GetQueryNameValuePairs().FirstOrDefault(kv => kv.Key == key);
            return string.IsNullOrEmpty(pair.Key) ? null : pair.Value;
        }

        protected int ReadInt(string key, int def, int min, int max)
        {
            var v = QueryValue(key);
            if (v != null && int.TryParse(v, out var n))
            {
                if (n < min) return min;
                if (n > max) return max;
                return n;
            }
            return def;
        }
    }
}
