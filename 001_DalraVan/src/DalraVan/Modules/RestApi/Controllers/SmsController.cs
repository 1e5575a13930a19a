/*
 * Read-only SMS send log under api/v1/sms, offering a list searchable by mobile and body, and a
 * show by id, both for any authorized caller.
 */
using System.Web.Http;
using DalraVan.Modules.Notification.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>
    /// گزارش ارسال پیامک (REST/v1) — فقط خواندنی
    /// </summary>
    [RoutePrefix("api/v1/sms")]
    [ApiAuthorize]
    public class SmsController : CrudApiController<SmsModel>
    {
        protected override string[] SearchColumns => new[] { "mobile", "body" };

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        protected override object BuildData(JObject input, Validator validator, SmsModel existing)
        {
            // No write routes are declared; any write that reaches BuildData fails validation with
            // this message and builds no data.
            validator.Add("sms", "گزارش پیامک فقط خواندنی است");
            return null;
        }
    }
}
