/*
 * Exposes phone-book contacts as a REST resource: list and show go straight to the generic CRUD
 * base, while create, update and delete also need the PhoneBook permission. The base hands
 * BuildData the parsed JSON body, a validator and, on update, the stored row, and BuildData turns
 * them into the column map to save. Each optional field takes the request value when present and
 * otherwise the stored value, so a partial PUT sends back the stored columns it omitted.
 */
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Modules.PhoneBook.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>مخاطبین تلفن همراه</summary>
    [RoutePrefix("api/v1/phonebook/items")]
    [ApiAuthorize]
    public class PhoneBookItemController : CrudApiController<PhoneBookItem>
    {
        /// <summary>
        /// Columns the list search matches free text against; phone_2 is searchable, but the house
        /// and workplace numbers are not.
        /// </summary>
        protected override string[] SearchColumns => new[] { "name", "phone", "phone_2", "national_code" };
        /// <summary>
        /// Passes cat_id to the base FilterByInt helper so lists can be narrowed to one category.
        /// </summary>
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "cat_id");

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        [HttpPost, Route(""), ApiPermission("PhoneBook")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("PhoneBook")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("PhoneBook")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PhoneBookItem existing)
        {
            string name = (string)input["name"] ?? "";
            // A missing cat_id keeps the stored category on update and becomes 0 on create, which
            // RequirePositive then rejects. For example, no cat_id with existing.cat_id 7 gives 7,
            // and with no existing row it gives 0.
            int catId = (int?)input["cat_id"] ?? (existing != null ? existing.cat_id : 0);

            validator.RequireString("name", name, "نام");
            validator.RequirePositive("cat_id", catId, "دسته‌بندی");

            var data = new Dictionary<string, object>
            {
                ["cat_id"] = catId,
                ["user_id"] = ApiAuth.UserId(Request),
                ["name"] = name,
                ["national_code"] = (string)input["national_code"] ?? existing?.national_code,
                ["phone_house"] = (string)input["phone_house"] ?? existing?.phone_house,
                ["phone_house_2"] = (string)input["phone_house_2"] ?? existing?.phone_house_2,
                ["phone_workplace"] = (string)input["phone_workplace"] ?? existing?.phone_workplace,
                ["phone_workplace_2"] = (string)input["phone_workplace_2"] ?? existing?.phone_workplace_2,
                ["phone"] = (string)input["phone"] ?? existing?.phone,
                ["phone_2"] = (string)input["phone_2"] ?? existing?.phone_2,
                ["phone_other"] = (string)input["phone_other"] ?? existing?.phone_other,
                ["fax"] = (string)input["fax"] ?? existing?.fax,
                ["website"] = (string)input["website"] ?? existing?.website,
                ["mail"] = (string)input["mail"] ?? existing?.mail,
                ["postcode"] = (string)input["postcode"] ?? existing?.postcode,
                ["address_house"] = (string)input["address_house"] ?? existing?.address_house,
                ["address_workplace"] = (string)input["address_workplace"] ?? existing?.address_workplace,
                ["image"] = (string)input["image"] ?? existing?.image,
                ["notification"] = (bool?)input["notification"] ?? existing?.notification ?? false
            };

            // date_birth is added only when it parses; an empty or unparseable value leaves the
            // key out of the map rather than writing null.
            if (input["date_birth"] != null && (string)input["date_birth"] != "" &&
                DateTime.TryParse((string)input["date_birth"], out DateTime db))
                data["date_birth"] = db;

            return data;
        }
    }
}
