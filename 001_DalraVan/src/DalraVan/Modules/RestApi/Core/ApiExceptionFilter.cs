/*
 * Turns an exception thrown by an action into the standard ApiResponse JSON. An ApiException keeps
 * its own status code, message and field errors. Any other exception becomes a generic 500 whose
 * full text goes to the debug log. If a debug log entry is stored on the request, the exception
 * text is attached to it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// تبدیل خودکار استثنا به پاسخ JSON استاندارد API.
    /// </summary>
    public class ApiExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            ApiResponse body;
            HttpStatusCode code;

            var apiEx = context.Exception as ApiException;
            if (apiEx != null)
            {
                code = (HttpStatusCode)apiEx.StatusCode;
                body = ApiResponse.Error(apiEx.Message, apiEx.StatusCode, apiEx.Errors);
            }
            else
            {
                code = HttpStatusCode.InternalServerError;
                body = ApiResponse.Error("خطای داخلی سرور رخ داد", 500);
                // The log call is wrapped so that a failure while logging cannot stop the error
                // response from being built.
                try { Modules.Core.Classes.CoreHelper.debug("API ERROR: " + context.Exception?.ToString()); } catch { }
            }

            // اگر Debug Mode فعال و درخواست لاگ شده باشد → خطا را هم ثبت کن
            try
            {
                if (context.Request.Properties.TryGetValue("api.debug.log", out var o)
                    && o is DalraVan.Modules.RestApi.Debug.ApiLogEntry le)
                {
                    le.error = context.Exception?.ToString();
                }
            }
            catch { }

            // Assigning Response replaces the failed action's result with the JSON body and status
            // code.
            context.Response = context.Request.CreateResponse(code, body);
        }
    }
}
