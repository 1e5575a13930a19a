/*
 * Registers one recipient source for each module that holds customer contacts and looks them up by
 * key. Each source queries its table and maps rows to Recipient with a display name and the first
 * number MobileHelper.first can normalize. Mobile is left null when no number qualifies. Only
 * RequestSource and PhoneBookSource read the RecipientFilter; the others return every row of their
 * table, or every row of one type.
 */
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.Notification.Classes
{
    ///<summary>منابع انتخاب گیرنده پیامک گروهی (هر ماژول که مشتری دارد یک منبع)</summary>
    public static class RecipientSources
    {
        /// <summary>
        /// Keys must stay unique, since find returns the first match; the two rent entries and the
        /// two sale entries share a class and differ only by the type column value.
        /// </summary>
        public static readonly List<IRecipientSource> all = new List<IRecipientSource>
        {
            new OwnerSource(),
            new RentCustomerSource("rent_tenant", "مستاجران", "tenant"),
            new RentCustomerSource("rent_lessor", "موجران", "lessor"),
            new SaleCustomerSource("sale_buyer", "خریداران", "buyer"),
            new SaleCustomerSource("sale_seller", "فروشندگان", "seller"),
            new RequestSource(),
            new PhoneBookSource(),
        };

        /// <summary>
        /// Returns null for an unknown or null key.
        /// </summary>
        public static IRecipientSource find(string key)
        {
            return all.FirstOrDefault(e => e.Key == key);
        }
    }

    ///<summary>صاحبان ملک</summary>
    public class OwnerSource : IRecipientSource
    {
        public string Key => "owners";
        public string Title => "صاحبان ملک";
        public IEnumerable<Recipient> Fetch(RecipientFilter filter)
        {
            var model = new Estate.Model.Estate.EstateOwnerModel();
            // The mobile field is preferred over tel; a null result is left for MobileHelper.clean
            // to count as invalid.
            return model.Query().Get<Estate.Model.Estate.EstateOwnerModel>()
                .Select(e => new Recipient(Key, e.id, e.name, MobileHelper.first(e.mobile, e.tel)));
        }
    }

    ///<summary>مستاجر یا موجر قراردادهای اجاره</summary>
    public class RentCustomerSource : IRecipientSource
    {
        private readonly string type;
        public string Key { get; }
        public string Title { get; }

        public RentCustomerSource(string key, string title, string type)
        {
            Key = key;
            Title = title;
            this.type = type;
        }

        public IEnumerable<Recipient> Fetch(RecipientFilter filter)
        {
            var model = new Estate.Model.Rent.RentCustomerModel();
            // Rows are filtered by the type column value given at construction, such as tenant or
            // lessor.
            return model.Query().Where("type", type).Get<Estate.Model.Rent.RentCustomerModel>()
                .Select(e => new Recipient(Key, e.id, customerName(e.full_name, e.name, e.family, e.company_name),
                    MobileHelper.first(e.mobile, e.phone)));
        }

        /// <summary>
        /// Shared with SaleCustomerSource and SmsAutoReminder: a non-blank full name wins, then
        /// name and family joined, then company. For example, (null, "A", null, "X") gives "A".
        /// </summary>
        public static string customerName(string fullName, string name, string family, string company)
        {
            if (!string.IsNullOrWhiteSpace(fullName)) return fullName.Trim();
            var n = (name + " " + family).Trim();
            // When both name parts are blank, company is returned as is and may itself be null or
            // blank.
            return n != "" ? n : company;
        }
    }

    ///<summary>خریدار یا فروشنده معاملات</summary>
    public class SaleCustomerSource : IRecipientSource
    {
        private readonly string type;
        public string Key { get; }
        public string Title { get; }

        public SaleCustomerSource(string key, string title, string type)
        {
            Key = key;
            Title = title;
            this.type = type;
        }

        public IEnumerable<Recipient> Fetch(RecipientFilter filter)
        {
            var model = new Estate.Model.Sale.SaleCustomerModel();
            return model.Query().Where("type", type).Get<Estate.Model.Sale.SaleCustomerModel>()
                .Select(e => new Recipient(Key, e.id, RentCustomerSource.customerName(e.full_name, e.name, e.family, e.company_name),
                    MobileHelper.first(e.mobile, e.phone)));
        }
    }

    ///<summary>درخواست\u200Cهای ثبت شده مشتریان</summary>
    public class RequestSource : IRecipientSource
    {
        public string Key => "requests";
        public string Title => "درخواست مشتریان";
        public IEnumerable<Recipient> Fetch(RecipientFilter filter)
        {
            var model = new CustomerCommunication.Model.CustomerCommunicationModel();
            var query = model.Query();

            // A null filter applies no conditions.
            if (filter != null && filter.OnlyActive)
                query = query.Where("status", true);

            // An empty request type keeps all types.
            if (filter != null && !string.IsNullOrEmpty(filter.RequestType))
                query = query.Where("request_type", filter.RequestType);

            return query.Get<CustomerCommunication.Model.CustomerCommunicationModel>()
                .Select(e => new Recipient(Key, e.id, e.name, MobileHelper.first(e.tel)));
        }
    }

    ///<summary>مخاطبان دفترچه تلفن</summary>
    public class PhoneBookSource : IRecipientSource
    {
        public string Key => "phonebook";
        public string Title => "دفترچه تلفن";
        public IEnumerable<Recipient> Fetch(RecipientFilter filter)
        {
            var model = new global::Modules.PhoneBook.Model.PhoneBookItem();
            var query = model.Query();

            // Zero means every category; an id with no matching category also leaves the query
            // unrestricted.
            if (filter != null && filter.PhoneBookCatId != 0)
            {
                var cat = new global::Modules.PhoneBook.Model.PhoneBookCat().find<global::Modules.PhoneBook.Model.PhoneBookCat>(filter.PhoneBookCatId);
                // The comma-separated id string from findAllCatIdItems is split, with empty
                // entries dropped, into the WhereIn list.
                if (cat != null)
                    query = query.WhereIn("cat_id", cat.findAllCatIdItems().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            }

            return query.Get<global::Modules.PhoneBook.Model.PhoneBookItem>().Select(e => fromItem(e));
        }

        public static Recipient fromItem(global::Modules.PhoneBook.Model.PhoneBookItem e)
        {
            // This is static and keyed by the literal phonebook so SmsAutoReminder can build
            // recipients from rows it loads itself; the first of the three phone fields that
            // normalizes wins.
            return new Recipient("phonebook", e.id, e.name, MobileHelper.first(e.phone, e.phone_2, e.phone_other));
        }
    }
}
