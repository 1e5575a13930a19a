using DalraVan.Modules.Core.Database;
using DalraVan.Modules.RestApi.Auth;
using Newtonsoft.Json.Linq;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Results;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>
    /// CRUD عمومی برای تمام مدل‌های موجود (مشتق از BaseModel + SqlKata).
    /// کنترلرهای مدل فقط سه چیز معرفی می‌کنند: فیلدهای جستجو، قوانین اعتبارسنجی
    /// و فیلترهای اختیاری؛ CRUD پایه و صفحه‌بندی به‌صورت خودکار است.
    /// </summary>
    public abstract class CrudApiController<TModel> : BaseApiController where TModel : BaseModel, new()
    {
        /// <summary>فیلدهای قابل جستجو (نام ستون‌های دیتابیس)</summary>
        protected abstract string[] SearchColumns { get; }

        /// <summary>ساخت داده قابل ذخیره. کنترلر مشخص می‌کند چه فیلدهایی معتبرند.</summary>
        protected abstract object BuildData(JObject input, Validator validator, TModel existing);

        /// <summary>ستون مرتب‌سازی پیش‌فرض</summary>
        protected virtual string OrderColumn => "id";

        /// <summary>مرتب‌سازی نزولی</summary>
        protected virtual bool OrderDesc => true;

        /// <summary>
        /// محدودسازی رکوردها به کاربر توکن (user_id در قوانین امنیت API).
        /// </summary>
        protected virtual bool ScopeToUser => false;

        protected virtual string UserColumn => "user_id";

        /// <summary>فیلتر سفارشی شما روی کوئری لیست</summary>
        protected virtual void ApplyFilters(SqlKata.Query query)
        {
        }

        /// <summary>عملیات پس از ذخیره موفق (مثلاً همگام‌سازی قرارداد/یادآور)</summary>
        protected virtual void AfterSave(TModel item, JObject input, bool isCreate)
        {
        }

        /// <summary>
        /// Adds an equality filter only when the parameter parses as an int; otherwise it is
        /// ignored rather than rejected.
        /// </summary>
        protected void FilterByInt(SqlKata.Query query, string param, string column = null)
        {
            var v = QueryValue(param);
            if (!string.IsNullOrEmpty(v) && int.TryParse(v, out var n))
                query.Where(column ?? param, n);
        }

        /// <summary>
        /// User scope and custom filters apply before search, and the search terms are grouped in
        /// one nested OR so they cannot widen past those filters.
        /// </summary>
        protected SqlKata.Query BaseQuery()
        {
            var query = new TModel().disableCacheConnection().Query();

            if (ScopeToUser)
                query.Where(UserColumn, ApiAuth.UserId(Request));

            ApplyFilters(query);

            var search = Search();
            if (!string.IsNullOrEmpty(search) && SearchColumns != null && SearchColumns.Length > 0)
            {
                query.Where(sub =>
                {
                    foreach (var col in SearchColumns)
                        sub.OrWhereLike(col, "%" + search + "%", true);
                    return sub;
                });
            }

            return query;
        }

        /// <summary>پاسخ استاندارد لیست صفحه‌بندی شده</summary>
        protected System.Web.Http.IHttpActionResult ListResult()
        {
            var page = Page();
            var perPage = PerPage();
            // Built twice so the count carries no ordering or paging; both queries share the same
            // filters so total matches the items.
            var total = BaseQuery().Count<long>();
            IEnumerable<TModel> items = BaseQuery()
                .When(OrderDesc, q => q.OrderByDesc(OrderColumn))
                .When(!OrderDesc, q => q.OrderBy(OrderColumn))
                .ForPage(page, perPage)
                .Get<TModel>();

            return ApiPaginated(items, total, page, perPage);
        }

        /// <summary>پاسخ استاندارد یک رکورد.</summary>
        protected System.Web.Http.IHttpActionResult FindResult(int id)
        {
            var item = FindScoped(id);
            if (item == null)
            {
                return ApiNotFound("موردی یافت نشد");
            }
            return ApiOk(item);
        }

        /// <summary>ایجاد با همگام‌سازی‌های کنترلر</summary>
        protected System.Web.Http.IHttpActionResult CreateResult(JObject input)
        {
            // A missing body counts as an empty object so BuildData can validate required fields;
            // validation throws before anything is written.
            input = input ?? new JObject();
            var v = new Validator();
            var data = BuildData(input, v, null);
            v.ThrowIfInvalid();

            var item = new TModel().disableCacheConnection().InsertGet<TModel>(data);
            AfterSave(item, input, true);
            return ApiCreated(item);
        }

        /// <summary>به‌روزرسانی با همگام‌سازی‌های کنترلر</summary>
        protected System.Web.Http.IHttpActionResult UpdateResult(int id, JObject input)
        {
            input = input ?? new JObject();
            var item = FindScoped(id);
            if (item == null) return ApiNotFound("موردی یافت نشد");

            var v = new Validator();
            var data = BuildData(input, v, item);
            v.ThrowIfInvalid();

            // The update itself is not user-scoped; scope is enforced by the FindScoped check
            // above.
            var q = new TModel().disableCacheConnection().Query().Where("id", id);

            // A dictionary from AutoData is passed as key/value pairs so its keys become column
            // names.
            if (data is System.Collections.Generic.IReadOnlyDictionary<string, object> dict)
            {
                q.Update(dict.Select(kv => new System.Collections.Generic.KeyValuePair<string, object>(kv.Key, kv.Value)).ToList());
            }
            else
            {
                q.Update(data);
            }

            // Re-read after the update so the reply and AfterSave see stored values, including
            // database defaults.
            var fresh = FindScoped(id);
            AfterSave(fresh, input, false);
            return ApiOk(fresh, "با موفقیت ویرایش شد");
        }

        /// <summary>حذف رکورد از طریق متد delete مدل (حذف نرم/سخت مدل)</summary>
        protected System.Web.Http.IHttpActionResult DeleteResult(int id)
        {
            var item = FindScoped(id);
            if (item == null) return ApiNotFound("موردی یافت نشد");

            item.disableCacheConnection();
            InvokeModelDelete(item);

            return ApiOk(null, "با موفقیت حذف شد");
        }

        /// <summary>
        /// Walks up from the concrete model and calls the most derived public parameterless delete,
        /// so a model's own delete runs instead of the base one. With none found nothing is
        /// deleted, yet the reply still reports success.
        /// </summary>
        private static void InvokeModelDelete(TModel item)
        {
            // باید متدِ شخصی خود مدل (مانند orderModel.delete) صدا زده شود،
            // نه BaseModel.delete که اشتراک مرکزی است
            var t = typeof(TModel);
            MethodInfo m = null;
            while (t != null && m == null)
            {
                m = t.GetMethod("delete",
                    BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance,
                    null, System.Type.EmptyTypes, null);
                t = t.BaseType;
            }
            m?.Invoke(item, null);
        }

        /// <summary>
        /// داده خودکار برای ذخیره: فیلدهای ورودی (بر اساس نام خصوصیت مدل).
        /// نوع مقدار از روی نوع خصوصیت .NET استنتاج می‌شود.
        /// </summary>
        protected Dictionary<string, object> AutoData(JObject input, TModel existing,
            IDictionary<string, object> extra = null)
        {
            // Only readable, writable string or value-type properties are taken; id and the table
            // key are never written from input.
            var data = new Dictionary<string, object>();
            var probe = new TModel();
            var props = typeof(TModel).GetProperties();
            foreach (var p in props)
            {
                if (!p.CanRead || !p.CanWrite) continue;
                var name = p.Name;
                if (name == "id" || name == probe.tableId) continue;
                // فقط ستون‌هایی که در دیتابیس وجود دارند
                if (p.GetCustomAttributes(typeof(SqlKata.IgnoreAttribute), true).Length > 0) continue;

                var pt = p.PropertyType;
                var underlying = Nullable.GetUnderlyingType(pt) ?? pt;
                bool eligible = underlying == typeof(string) || underlying.IsValueType;
                if (!eligible) continue;

                // A present, non-null input value wins; on update a missing field keeps its
                // current value, so an update never clears a field by omission.
                if (input.TryGetValue(name, out var jv) && jv.Type != JTokenType.Null)
                {
                    data[name] = ConvertToken(name, jv, pt, underlying);
                }
                else if (existing != null)
                {
                    data[name] = p.GetValue(existing); // در ویرایش: حفظ مقدار فعلی
                }
                else
                {
                    // در ایجاد: فقط فیلدهای اجباری (non-nullable و value type) با مقدار پیش‌فرض می‌آیند.
                    if (underlying != typeof(string)
                        && underlying != typeof(System.DateTime)
                        && Nullable.GetUnderlyingType(pt) == null)
                    {
                        // برای خصوصیات با مقدار پیش‌فرض در مدل (مثل bool = true)
                        // از نمونه جدید مدل بخوانیم
                        data[name] = p.GetValue(probe);
                    }
                    // در غیر این صورت مقدار پیش‌فرض DB اعمال می‌شود
                }
            }
            // Extra values are applied last and override input, e.g. user_id cannot be set by the
            // client.
            if (extra != null)
            {
                foreach (var kv in extra) data[kv.Key] = kv.Value;
            }
            return data;
        }

        /// <summary>
        /// Strings are normalised to English digits and trimmed before conversion; a blank string
        /// gives the type's default for non-nullable types or null otherwise. Any conversion
        /// failure becomes a 422 naming the field.
        /// </summary>
        private static object ConvertToken(string name, JToken token, System.Type type, System.Type underlying)
        {
            try
            {
                // تبدیل رشته به نوع هدف در صورت نیاز (مثلاً bool/int که از اپ به‌صورت رشته می‌آیند)
                if (token.Type == JTokenType.String && underlying != typeof(string))
                {
                    var txt = Modules.Core.Classes.CoreHelper.convertToEnglishNumbers(token.ToString()).Trim();
                    if (txt.Length == 0)
                    {
                        return underlying.IsValueType && Nullable.GetUnderlyingType(type) == null
                            ? Activator.CreateInstance(underlying)
                            : null;
                    }
                    token = new JValue(txt);
                }
                return token.ToObject(type);
            }
            catch (System.Exception)
            {
                throw new ApiException("اطلاعات ورودی نامعتبر است", 422,
                    new Dictionary<string, string[]> { [name] = new[] { "مقدار واردشده معتبر نیست" } });
            }
        }

        /// <summary>رکورد بر اساس شناسه با محدودسازی کاربر (در صورت فعال بودن)</summary>
        protected TModel FindScoped(int id)
        {
            // When ScopeToUser is on, a record of another user looks the same as a missing one.
            var q = new TModel().disableCacheConnection().Query().Where("id", id);
            if (ScopeToUser)
                q.Where(UserColumn, ApiAuth.UserId(Request));
            return q.FirstOrDefault<TModel>();
        }
    }
}
