/*
 * Carries an HTTP status code and, for validation failures, per-field error lists inside an
 * ordinary exception. The static helpers fix the status for common cases: 404, 401 and 403 carry
 * only a message, and 422 also carries the error lists.
 */
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// The result is formatted as ApiException as ApiResult&lt;object&gt; (Success=false) and a unique status code.
    /// </summary>
    public class ApiException : Exception
    {
        public int StatusCode { get; }
        /// <summary>
        /// Null unless errors are passed in; of the helpers, only Validation sets it.
        /// </summary>
        public IDictionary<string, string[]> Errors { get; }

        /// <summary>
        /// With no status given, the exception stands for a 400.
        /// </summary>
        public ApiException(string message, int statusCode = 400, IDictionary<string, string[]> errors = null)
            : base(message)
        {
            StatusCode = statusCode;
            Errors = errors;
        }

        public static ApiException NotFound(string message = "موردی یافت نشد") => new ApiException(message, 404);
        public static ApiException Unauthorized(string message = "احراز هویت نشده‌اید") => new ApiException(message, 401);
        public static ApiException Forbidden(string message = "دسترسی مجاز نیست") => new ApiException(message, 403);
        public static ApiException Validation(IDictionary<string, string[]> errors, string message = "اطلاعات ورودی نامعتبر است")
            => new ApiException(message, 422, errors);
    }
}
