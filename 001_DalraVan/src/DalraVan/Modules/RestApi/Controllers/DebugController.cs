using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.RestApi.Debug;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // DebugController — نظارت بر لاگ درخواست‌های API.
    // ----------------------------------------------------------------
    // مسیرها:
    //   GET   /api/v1/_debug/status       خلاصهٔ وضعیت لاگ
    //   GET   /api/v1/_debug/logs         بلاک‌های اخیر
    //                                      ?limit=100   تعداد (تا ۳۰۰)
    //                                      ?errors=true فقط خطاها
    //   GET   /api/v1/_debug/logs/{id}    یک بلاک خاص
    //   DELETE /api/v1/_debug/logs        پاک کردن کل لاگ

    [ApiAuthorize]
    [RoutePrefix("api/v1/_debug")]
    public class DebugController : BaseApiController
    {
        [HttpGet]
        [Route("status")]
        public IHttpActionResult Status() => ApiOk(ApiLogStore.Status());

        [HttpGet]
        [Route("logs")]
        public IHttpActionResult Logs()
        {
            // Falls back to 100 when limit is absent; the bounds keep a page between 1 and 300
            // entries.
            int limit = ReadInt("limit", 100, 1, 300);
            // Only the exact strings "true" and "1" switch to errors-only. "True", "yes" or an
            // empty value all return every entry.
            bool errors = QueryValue("errors") == "true" || QueryValue("errors") == "1";
            return ApiOk(ApiLogStore.Recent(limit, errors));
        }

        [HttpGet]
        [Route("logs/{id:long}")]
        public IHttpActionResult Show(long id)
        {
            // An unknown id yields 404 rather than an empty 200.
            var entry = ApiLogStore.Find(id);
            return entry == null ? ApiNotFound() : ApiOk(entry);
        }

        [HttpDelete]
        [Route("logs")]
        public IHttpActionResult Clear()
        {
            ApiLogStore.Clear();
            return ApiOk(null, "پاک شد");
        }
    }
}
