/*
 * Builds, once per process, a static catalogue of placeholder variables that turn an EstateModel
 * into text. It holds six named groups (owner, estate details, sale, mortgage and rent, exchange,
 * presale), and each entry has a display label, a lookup key and a delegate that reads one field.
 * render fills the shared items list only while it is empty, getItems calls render and returns
 * that same list, and find searches the groups already built for an entry with a given key. The
 * delegates are only stored here and run when a caller invokes value on a concrete estate, so a
 * missing related record shows up at that point and not while the catalogue is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVan.Modules.Estate.Model.Estate;

namespace DalraVan.Modules.Estate.Classes
{

    /// <summary>
    /// Holds only static members, and all state lives in the items field, so every caller in the
    /// process sees and shares the same catalogue.
    /// </summary>
    public class SocialNetworkVars
    {
        /// <summary>
        /// Shared catalogue in insertion order, with the owner group first and the presale group
        /// last. The field is public and mutable, so anything added or removed from outside changes
        /// what getItems returns and what find can see. If the list is non-empty before render
        /// runs, render adds nothing.
        /// </summary>
        public static List<ListSocialNetworkVars> items = new List<ListSocialNetworkVars>();

        /// <summary>
        /// گرفتن لیست شبکه های اجتماعی
        /// </summary>
        /// <returns></returns>
        public static List<ListSocialNetworkVars> getItems()
        {
            // Makes sure the catalogue is filled before it is returned: the first call has render
            // build all six groups, and later calls return at once.
            render();
            // Returns the live shared list, not a copy, so a caller that modifies it changes the
            // catalogue for everyone.
            return items;
        }

        /// <summary>
        /// Appends the six groups in a fixed order. That order is the one getItems exposes and the
        /// one find searches, so when two groups hold the same key the earlier group wins.
        /// </summary>
        public static void render()
        {
            // Any non-empty list counts as already built, so repeated calls never append duplicate
            // groups. Count() here is the LINQ extension, which on a List reads its Count.
            if(items.Count() != 0) return;
            // Owner group. Each delegate follows the owner navigation property, so it expects the
            // estate's owner to be loaded; with a null owner, invoking value throws
            // NullReferenceException.
            items.Add(new ListSocialNetworkVars()
            {
                name = "مشخصات مالک",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // Keys use dotted paths for fields of related objects ("owner.name") and
                        // plain field names for fields on the estate itself ("estate_age"). The
                        // label is for display and is not unique: this group and the estate group
                        // both have a phone entry, but their keys differ.
                        name = "نام و نام خانوادگی",
                        key = "owner.name",
                        value = (EstateModel e) => e.owner.name
                    },
                    new ListSocialNetworkVar() {
                        name = "موبایل",
                        key = "owner.mobile",
                        value = (EstateModel e) => e.owner.mobile
                    },
                    new ListSocialNetworkVar() {
                        name = "تلفن",
                        key = "owner.tel",
                        value = (EstateModel e) => e.owner.tel
                    },
                }
            });
            // Estate-details group, the largest. Numeric fields go through ToString(), related
            // lookups read their name (the zone entry reads display_name), and each flag becomes
            // one of two Persian words meaning has / has not or is / is not. For example, a true
            // estate_has_parking yields the "has" word and false yields the "has not" word.
            items.Add(new ListSocialNetworkVars()
            {
                name = "مشخصات ملک",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // Falls back to the id's string form when no code is set. Code null or ""
                        // with id 42 yields "42", while code "A-7" yields "A-7" whatever the id.
                        name = "کد ملک",
                        key = "code",
                        value = (EstateModel e) => string.IsNullOrEmpty(e.code) ? e.id.ToString() : e.code
                    },
                     new ListSocialNetworkVar() {
                        name = "نوع ملک",
                        key = "estate_type_estate.name",
                        value = (EstateModel e) => e.estate_type_estate.name
                    },
                    new ListSocialNetworkVar() {
                        name = "مساحت کل",
                        key = "estate_estate_area",
                        value = (EstateModel e) => e.estate_estate_area.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "نوع مساحت کل",
                        key = "estate_total_area_type.name",
                        value = (EstateModel e) => e.estate_total_area_type.name
                    },
                    new ListSocialNetworkVar() {
                        name = "زیربنا",
                        key = "estate_foundation",
                        value = (EstateModel e) => e.estate_foundation.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "ت کل طبقات",
                        key = "estate_all_floors",
                        value = (EstateModel e) => e.estate_all_floors.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "تعدا  واحد در طبقه",
                        key = "estate_number_unit_per_floor",
                        value = (EstateModel e) => e.estate_number_unit_per_floor.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "تعداد خواب",
                        key = "estate_number_sleeps",
                        value = (EstateModel e) => e.estate_number_sleeps.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "طبقه",
                        key = "estate_floor",
                        value = (EstateModel e) => e.estate_floor_label
                    },
                    new ListSocialNetworkVar() {
                        name = "استان",
                        key = "estate_state.name",
                        value = (EstateModel e) => e.estate_state.name
                    },
                    new ListSocialNetworkVar() {
                        name = "شهر",
                        key = "estate_city.name",
                        value = (EstateModel e) => e.estate_city.name
                    },
                    new ListSocialNetworkVar() {
                        name = "محدوده",
                        key = "estate_zone.name",
                        value = (EstateModel e) => e.estate_zone.display_name
                    },
                     new ListSocialNetworkVar() {
                        name = "نشانی ملک",
                        key = "estate_loction",
                        value = (EstateModel e) => e.estate_loction
                    },
                    new ListSocialNetworkVar() {
                        name = "وضعیت بنا",
                        key = "estate_condition_building.name",
                        value = (EstateModel e) => e.estate_condition_building.name
                    },
                    new ListSocialNetworkVar() {
                        name = "سال ساخت",
                        key = "estate_age",
                        value = (EstateModel e) => e.estate_age.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "ت کل واحدها",
                        key = "estate_total_units",
                        value = (EstateModel e) => e.estate_total_units.ToString()
                    },
                     new ListSocialNetworkVar() {
                        name = "ت واگذاری",
                        key = "estate_total_assignment",
                        value = (EstateModel e) => e.estate_total_assignment.ToString()
                    },
                     new ListSocialNetworkVar() {
                        name = "متراژ تجاری",
                        key = "estate_commercial_area",
                        value = (EstateModel e) => e.estate_commercial_area.ToString()
                    },
                      new ListSocialNetworkVar() {
                        name = "جهت",
                        key = "estate_direction.name",
                        value = (EstateModel e) => e.estate_direction.name
                    },
                       new ListSocialNetworkVar() {
                        name = "نما",
                        key = "estate_view.name",
                        value = (EstateModel e) => e.estate_view.name
                    },
                        new ListSocialNetworkVar() {
                        name = "کفپوش",
                        key = "estate_floor_covering.name",
                        value = (EstateModel e) => e.estate_floor_covering.name
                    },
                         new ListSocialNetworkVar() {
                        name = "سرویس آشپزخانه",
                        key = "estate_kitchen_service.name",
                        value = (EstateModel e) => e.estate_kitchen_service.name
                    },
                    new ListSocialNetworkVar() {
                        name = "ارتفاع سقف",
                        key = "estate_ceiling_height",
                        value = (EstateModel e) => e.estate_ceiling_height.ToString()
                    },
                        new ListSocialNetworkVar() {
                        name = "آب",
                        key = "estate_water.name",
                        value = (EstateModel e) => e.estate_water.name
                    },
                         new ListSocialNetworkVar() {
                        name = "برق",
                        key = "estate_power.name",
                        value = (EstateModel e) => e.estate_power.name
                    },
                        new ListSocialNetworkVar() {
                        name = "گاز",
                        key = "estate_gas.name",
                        value = (EstateModel e) => e.estate_gas.name
                    },
                         new ListSocialNetworkVar() {
                        name = "تلفن",
                        key = "estate_tel.name",
                        value = (EstateModel e) => e.estate_tel.name
                    },
                         new ListSocialNetworkVar() {
                        name = "دیوار",
                        key = "estate_wall.name",
                        value = (EstateModel e) => e.estate_wall.name
                    },
                         new ListSocialNetworkVar() {
                        name = "انباری",
                        key = "estate_has_store",
                        value = (EstateModel e) => e.estate_has_store ? "دارد" : "ندارد"
                    },
                         new ListSocialNetworkVar() {
                        name = "اندازه انباری",
                        key = "estate_store_value",
                        value = (EstateModel e) => e.estate_store_value.ToString()
                    },
                        new ListSocialNetworkVar() {
                        name = "پارکینگ",
                        key = "estate_has_parking",
                        value = (EstateModel e) => e.estate_has_parking ? "دارد" : "ندارد"
                    },
                        new ListSocialNetworkVar() {
                        name = "تعداد پارکینگ",
                        key = "estate_parking_value",
                        value = (EstateModel e) => e.estate_parking_value.ToString()
                    },
                        new ListSocialNetworkVar() {
                        name = "پاسیو",
                        key = "estate_has_patio",
                        value = (EstateModel e) => e.estate_has_patio ? "دارد" : "ندارد"
                    },
                        new ListSocialNetworkVar() {
                        name = "تعداد پاسیو",
                        key = "estate_patio_value",
                        value = (EstateModel e) => e.estate_patio_value.ToString()
                    },
                        new ListSocialNetworkVar() {
                        name = "بن بست",
                        key = "estate_is_deadendroad",
                        value = (EstateModel e) => e.estate_is_deadendroad ? "هست" : "نیست"
                    },
                        new ListSocialNetworkVar() {
                        name = "آسانسور",
                        key = "estate_has_elevator",
                        value = (EstateModel e) => e.estate_has_elevator ? "دارد" : "ندارد"
                    },
                        new ListSocialNetworkVar() {
                        name = "مستقل",
                        key = "estate_is_independent",
                        value = (EstateModel e) => e.estate_is_independent ? "هست" : "نیست"
                    },
                        new ListSocialNetworkVar() {
                        name = "بالکن",
                        key = "estate_has_balcony",
                        value = (EstateModel e) => e.estate_has_balcony ? "دارد" : "ندارد"
                    },
                        new ListSocialNetworkVar() {
                        name = "حیاط",
                        key = "estate_has_yard",
                        value = (EstateModel e) => e.estate_has_yard ? "دارد" : "ندارد"
                    },
                        new ListSocialNetworkVar() {
                        name = "ورودی مستقل",
                        key = "estate_has_independent_entrance",
                        value = (EstateModel e) => e.estate_has_independent_entrance ? "دارد" : "ندارد"
                    },
                         new ListSocialNetworkVar() {
                        name = "متراژ بر ملک",
                        key = "estate_meterage_estate",
                        value = (EstateModel e) => e.estate_meterage_estate.ToString()
                    },
                         new ListSocialNetworkVar() {
                        name = "متراژ عرض ملک",
                        key = "estate_meterage_width_estate",
                        value = (EstateModel e) => e.estate_meterage_width_estate.ToString()
                    },
                          new ListSocialNetworkVar() {
                        name = "مناسب برای",
                        key = "estate_suitable_for",
                        value = (EstateModel e) => e.estate_suitable_for
                    },
                           new ListSocialNetworkVar() {
                        name = "توضیحات اضافی",
                        key = "estate_additional_details",
                        value = (EstateModel e) => e.estate_additional_details
                    },
                             new ListSocialNetworkVar() {
                        name = "تاریخ ایجاد",
                        key = "created_at",
                        value = (EstateModel e) => e.createdAtPersionStr
                    }
                 }
            });
            // Sale group. Its amounts go through ToString(), and the density, document type and
            // price-basis lookups are read through their name, so those related objects must be
            // loaded as well.
            items.Add(new ListSocialNetworkVars()
            {
                name = "فروش",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // The price is turned into text by plain ToString(); no grouping or
                        // currency formatting is applied here.
                        name = "مبلغ فروش",
                        key = "sale_selling_price",
                        value = (EstateModel e) => e.sale_selling_price.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "تراکم",
                        key = "sale_density.name",
                        value = (EstateModel e) => e.sale_density.name
                    },
                    new ListSocialNetworkVar() {
                        name = "مبلغ وام",
                        key = "sale_loan_amount",
                        value = (EstateModel e) => e.sale_loan_amount.ToString()
                    },
                     new ListSocialNetworkVar() {
                        name = "حاشیه",
                        key = "sale_margin",
                        value = (EstateModel e) => e.sale_margin.ToString()
                    },
                      new ListSocialNetworkVar() {
                        name = "مبلغ قسط",
                        key = "sale_amount_installment",
                        value = (EstateModel e) => e.sale_amount_installment.ToString()
                    },
                       new ListSocialNetworkVar() {
                        name = "دانگ سند",
                        key = "sale_dong_sand",
                        value = (EstateModel e) => e.sale_dong_sand.ToString()
                    },
                        new ListSocialNetworkVar() {
                        name = "نوع سند",
                        key = "sale_type_document",
                        value = (EstateModel e) => e.sale_type_document.name
                    },
                         new ListSocialNetworkVar() {
                        name = "قیمت هر متر براساس",
                        key = "sale_price_per_meter_based_on.name",
                        value = (EstateModel e) => e.sale_price_per_meter_based_on.name
                    },
                         new ListSocialNetworkVar() {
                        name = "قیمت هر متر",
                        key = "sale_price_per_meter_based_on_amount",
                        value = (EstateModel e) => e.sale_price_per_meter_based_on_amount.ToString()
                    },
                }
            });
            // Mortgage-and-rent group, with just two amount entries, both turned into text by
            // ToString().
            items.Add(new ListSocialNetworkVars()
            {
                name = "رهن و اجاره",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // Keys in this group carry the mortgagerent_ prefix, matching the
                        // EstateModel field names they read.
                        name = "مبلغ رهن",
                        key = "mortgagerent_mortgage_amount",
                        value = (EstateModel e) => e.mortgagerent_mortgage_amount.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "مبلغ اجاره",
                        key = "mortgagerent_rent_amount",
                        value = (EstateModel e) => e.mortgagerent_rent_amount.ToString()
                    },
                }
            });
            // Exchange group, holding a single entry that is read as a string straight from the
            // model without conversion.
            items.Add(new ListSocialNetworkVars()
            {
                name = "معاوضه",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // exchange_with is returned as stored, so a null value reaches the caller
                        // as null and not as an empty string.
                        name = "معاوضه با",
                        key = "exchange_with",
                        value = (EstateModel e) => e.exchange_with
                    },
                }
            });
            // Presale group, the last one added, so find reaches it only after every earlier group
            // has failed to match.
            items.Add(new ListSocialNetworkVars()
            {
                name = "پیش فروش",
                items = new List<ListSocialNetworkVar>() {
                    new ListSocialNetworkVar() {
                        // The amounts and the delivery date all go through ToString(), so the
                        // date's text depends on its type's default formatting and not on any
                        // format chosen here.
                        name = "مبلغ پیش فروش",
                        key = "presale_presale_amount",
                        value = (EstateModel e) => e.presale_presale_amount.ToString()
                    },
                    new ListSocialNetworkVar() {
                        name = "مبلغ پیش پرداخت",
                        key = "presale_prepaid_amount",
                        value = (EstateModel e) => e.presale_prepaid_amount.ToString()
                    },
                     new ListSocialNetworkVar() {
                        name = "تاریخ تحویل",
                        key = "presale_delivery_date",
                        value = (EstateModel e) => e.presale_delivery_date.ToString()
                    },
                }
            });
        }

        /// <summary>
        /// پیدا کردن آیتم
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static ListSocialNetworkVar? find(string key)
        {
            // Holds the candidate from the current group and is overwritten on each pass.
            ListSocialNetworkVar? exist = null;
            // Reads the static items directly without calling render, so before getItems or render
            // has run, the list is empty and every lookup returns null.
            foreach (var ListSocialNetworkVars in SocialNetworkVars.items)
            {
                // Compares keys with ordinal, case-sensitive string equality, so "Owner.name" does
                // not match "owner.name". A null key matches no entry unless some entry's key is
                // null.
                exist = ListSocialNetworkVars.items.FirstOrDefault(i => i.key == key);
                // Stops at the first group that has the key, so groups later in the list are not
                // searched once a match is found.
                if (exist != null) return exist;
            }
            // Reached when no group contains the key, which includes the case where the catalogue
            // is empty.
            return null;
        }
    }
}
