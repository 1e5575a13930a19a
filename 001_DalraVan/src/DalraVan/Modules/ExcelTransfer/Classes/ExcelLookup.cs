/*
 * Resolves Excel cell text to database records and back, for enum items, zones, estate categories,
 * owners and estate feature links. Each record type is loaded whole through a SqlKata query on
 * first use and kept in a field for the life of the instance. Later lookups scan that list in
 * memory. Records created by the find methods are saved and then appended to the same list, so
 * later rows of one import find them instead of inserting duplicates. Name matching compares
 * ExcelValue.normalize output on both sides. Zones resolve as a chain: the state id narrows
 * findCity, and the city id is required by findZone.
 */
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Zone.Model;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// Nothing in this class reloads a list once it is filled, so rows changed elsewhere after
    /// first use are not seen by this instance.
    /// </summary>
    public class ExcelLookup {
        // enum items cache
        protected List<EstateEnumGroupModel> groups;
        protected List<EstateEnumItemModel> enumItems;
        // zones cache
        protected List<ZoneModel> zones;
        // estate cats cache
        protected List<EstateCatModel> cats;
        // owners cache
        protected List<EstateOwnerModel> owners;

        /// <summary>
        /// Returns the cache list itself, deleted items included, so additions made by enumFind are
        /// visible to every later caller.
        /// </summary>
        public List<EstateEnumItemModel> allEnumItems() {
            if (enumItems == null) {
                enumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>().ToList();
            }
            return enumItems;
        }
        public List<EstateEnumGroupModel> allGroups() {
            if (groups == null) {
                groups = new EstateEnumGroupModel().Query().Get<EstateEnumGroupModel>().ToList();
            }
            return groups;
        }
        public string enumName(int? id) {
            // Null and 0 both mean "no value" and give "", as does an id missing from the cache;
            // deleted items are still named.
            if (!id.HasValue || id == 0) {
                return "";
            }
            var item = allEnumItems().FirstOrDefault(q => q.id == id);
            return item == null ? "" : item.name;
        }
        /// <summary>
        /// find enum item by its group key and name
        /// create it when not found and create is true
        /// </summary>
        public EstateEnumItemModel enumFind(string groupKey, string name, bool create) {
            // A blank name or an unknown groupKey returns null even when create is true, since
            // there is no group to attach a new item to.
            if (string.IsNullOrWhiteSpace(name)) {
                return null;
            }
            var group = allGroups().FirstOrDefault(q => q.key == groupKey);
            if (group == null) {
                return null;
            }
            string search = ExcelValue.normalize(name);
            // Only non-deleted items of that group are matched, and the first one in load order
            // wins.
            var item = allEnumItems().Where(q => q.group_id == group.id && !q.is_delete).FirstOrDefault(q => ExcelValue.normalize(q.name) == search);
            if (item != null || !create) {
                return item;
            }
            // The new item stores the trimmed original text, not the normalized search string.
            item = new EstateEnumItemModel() {
                group_id = group.id,
                name = name.Trim()
            };
            item.save<EstateEnumItemModel>();
            // An id still 0 after save is treated as failure: nothing is cached, so the next call
            // with the same name tries the insert again.
            if (item.id == 0) {
                return null;
            }
            allEnumItems().Add(item);
            return item;
        }

        //zone

        public List<ZoneModel> allZones() {
            if (zones == null) {
                zones = new ZoneModel().Query().Get<ZoneModel>().ToList();
            }
            return zones;
        }
        /// <summary>
        /// find zone by id any level
        /// </summary>
        public ZoneModel zoneById(int? id) {
            // Null and 0 are both "no zone"; the lookup checks every level, not just states.
            if (!id.HasValue || id == 0) {
                return null;
            }
            return allZones().FirstOrDefault(q => q.id == id);
        }

        public string zoneName(int? id) {
            var item = zoneById(id);
            // Returns display_name, which may differ from the name and custom_name values used for
            // matching.
            return item == null ? "" : item.display_name;
        }

        /// <summary>
        /// The search argument must already be normalized; a zone matches on either its name or its
        /// custom_name.
        /// </summary>
        protected bool zoneMatch(ZoneModel item, string search) {
            return ExcelValue.normalize(item.name) == search || ExcelValue.normalize(item.custom_name) == search;
        }
        /// <summary>
        /// find state by name
        /// </summary>
        public ZoneModel findState(string name) {
            if (string.IsNullOrWhiteSpace(name)) {
                return null;
            }
            string search = ExcelValue.normalize(name);
            // States are the zones with parent_id 0.
            return allZones().Where(q => q.parent_id == 0).FirstOrDefault(q => zoneMatch(q, search));
        }

        /// <summary>
        /// find city by name and state id
        /// </summary>
        public ZoneModel findCity(string name, int? stateId) {
            if (string.IsNullOrWhiteSpace(name)) {
                return null;
            }
            string search = ExcelValue.normalize(name);
            // With a state id, only that state's direct children are searched.
            if (stateId.HasValue && stateId != 0) {
                return allZones().Where(q => q.parent_id == stateId).FirstOrDefault(q => zoneMatch(q, search));
            }
            // Without a state, any zone whose parent is a state counts as a city, so a city name
            // found under two states resolves to whichever was loaded first.
            var stateIds = new HashSet<int>(allZones().Where(q => q.parent_id == 0).Select(q => q.id));
            return allZones().Where(q => stateIds.Contains(q.parent_id)).FirstOrDefault(q => zoneMatch(q, search));
        }

        /// <summary>
        /// find zone(region) by name and city id
        /// create it as custom region when not found and create is true
        /// </summary>
        public ZoneModel findZone(string name, int? cityId, bool create) {
            // Unlike findCity there is no fallback without a parent: a missing city id gives null,
            // even when create is true.
            if (string.IsNullOrWhiteSpace(name) || !cityId.HasValue || cityId == 0) {
                return null;
            }
            string search = ExcelValue.normalize(name);
            var item = allZones().Where(q => q.parent_id == cityId).FirstOrDefault(q => zoneMatch(q, search));
            if (item != null || !create) {
                return item;
            }
            // New regions are marked custom and hang directly under the city, so a later findZone
            // with the same name and city finds them through zoneMatch.
            item = new ZoneModel() {
                parent_id = cityId.Value,
                name = name.Trim(),
                is_custom = true
            };
            item.save<ZoneModel>();
            if (item.id == 0) {
                return null;
            }
            allZones().Add(item);
            return item;
        }
        //cats
        public List<EstateCatModel> allCats() {
            if (cats == null) {
                cats = new EstateCatModel().Query().Get<EstateCatModel>().ToList();
            }
            return cats;
        }
        public string catName(int? id) {
            if (!id.HasValue || id == 0) {
                return "";
            }
            var item = allCats().FirstOrDefault(q => q.id == id);
            return item == null ? "" : item.name;
        }
        /// <summary>
        /// find estate cat(department) by its name
        /// create it when not found and create is true
        /// </summary>
        public EstateCatModel findCat(string name, bool create) {
            if (string.IsNullOrWhiteSpace(name)) {
                return null;
            }
            string search = ExcelValue.normalize(name);
            // Deleted categories are skipped for matching, though catName still returns their
            // names.
            var item = allCats().Where(q => !q.is_delete).FirstOrDefault(q => ExcelValue.normalize(q.name) == search);
            if (item != null || !create) {
                return item;
            }
            item = new EstateCatModel() {
                name = name.Trim(),
                color = "#DCF1F8"
            };
            item.save<EstateCatModel>();
            if (item.id == 0) {
                return null;
            }
            allCats().Add(item);
            return item;
        }
        //owners
        public List<EstateOwnerModel> allOwners() {
            if (owners == null) {
                owners = new EstateOwnerModel().Query().Get<EstateOwnerModel>().ToList();
            }
            return owners;
        }

        public EstateOwnerModel ownerById(int id) {
            // The id is not nullable here, so 0 is the only "no owner" value.
            if (id == 0) {
                return null;
            }
            return allOwners().FirstOrDefault(q => q.id == id);
        }
        /// <summary>
        /// find owner by mobile, then by name
        /// create it when not found; empty fields of existing owners are filled in
        /// </summary>
        public EstateOwnerModel findOwner(string name, string mobile, string tel, string nationalCode, string address) {
            bool hasName = !string.IsNullOrWhiteSpace(name);
            bool hasMobile = !string.IsNullOrWhiteSpace(mobile);
            bool hasTel = !string.IsNullOrWhiteSpace(tel);
            // Tel alone is enough to continue but is never used for matching, so a call with only
            // a tel always creates a new owner whose name is that tel.
            if (!hasName && !hasMobile && !hasTel) {
                return null;
            }
            EstateOwnerModel item = null;
            // match by mobile first
            if (hasMobile) {
                string searchMobile = ExcelValue.normalize(mobile);
                item = allOwners().FirstOrDefault(q => ExcelValue.normalize(q.mobile) == searchMobile);
            }
            // then by name
            if (item == null && hasName) {
                string searchName = ExcelValue.normalize(name);
                // When a mobile was given, only owners without a mobile match by name. An existing
                // owner with the same name but another mobile is skipped, and a new owner is
                // created.
                item = allOwners().FirstOrDefault(q => ExcelValue.normalize(q.name) == searchName && (!hasMobile || string.IsNullOrWhiteSpace(q.mobile)));
            }
            if (item != null) {
                // Found owners only get their blank fields filled; existing values are never
                // overwritten.
                fillOwner(item, name, mobile, tel, nationalCode, address);
                return item;
            }
            // The new owner is tied to Modules.Login.Auth.userId. Its name falls back to the
            // mobile, then the tel; one of the three is non-blank by the check above.
            item = new EstateOwnerModel() {
                user_id = global::Modules.Login.Auth.userId,
                name = hasName ? name.Trim() : (hasMobile ? mobile.Trim() : tel.Trim())
            };
            // Name is passed as null because it is already set. fillOwner does not save here
            // because id is still 0, so the single insert happens on the next line.
            fillOwner(item, null, mobile, tel, nationalCode, address);
            item.save<EstateOwnerModel>();
            if (item.id == 0) {
                return null;
            }
            allOwners().Add(item);
            return item;
        }

        /// <summary>
        /// Copies each trimmed argument into the matching field only where that field is blank. It
        /// saves only when something changed and the record already exists.
        /// </summary>
        protected void fillOwner(EstateOwnerModel item, string name, string mobile, string tel, string nationalCode, string address) {
            bool dirty = false;
            if (string.IsNullOrWhiteSpace(item.name) && !string.IsNullOrWhiteSpace(name)) {
                item.name = name.Trim();
                dirty = true;
            }
            if (string.IsNullOrWhiteSpace(item.mobile) && !string.IsNullOrWhiteSpace(mobile)) {
                item.mobile = mobile.Trim();
                dirty = true;
            }
            if (string.IsNullOrWhiteSpace(item.tel) && !string.IsNullOrWhiteSpace(tel)) {
                item.tel = tel.Trim();
                dirty = true;
            }
            if (string.IsNullOrWhiteSpace(item.national_code) && !string.IsNullOrWhiteSpace(nationalCode)) {
                item.national_code = nationalCode.Trim();
                dirty = true;
            }
            if (string.IsNullOrWhiteSpace(item.address) && !string.IsNullOrWhiteSpace(address)) {
                item.address = address.Trim();
                dirty = true;
            }
            if (dirty && item.id != 0) {
                item.save<EstateOwnerModel>();
            }
        }
        // feature ids cache: table => (estate id => item ids)
        protected Dictionary<string, Dictionary<int, List<int>>> featureIds = new Dictionary<string, Dictionary<int, List<int>>>();
        /// <summary>
        /// The first call for a table loads all of its checked rows, aliasing the given foreign key
        /// column to estate_id so one model can hold rows of any feature table. The cache is keyed
        /// by table alone, so a different foreignKey in a later call for the same table is ignored.
        /// A known id returns the cached list itself; an unknown id gets a fresh empty list.
        /// </summary>
        public List<int> featuresOf(string table, string foreignKey, int id) {
            if (!featureIds.ContainsKey(table)) {
                var map = new Dictionary<int, List<int>>();
                var rows = new EstateFeatureModel().newDB().Query(table)
                    .Where("is_checked", true)
                    .Select(foreignKey + " as estate_id", "item_id")
                    .Get<EstateFeatureModel>();
                foreach (var row in rows) {
                    if (!map.ContainsKey(row.estate_id)) {
                        map[row.estate_id] = new List<int>();
                    }
                    map[row.estate_id].Add(row.item_id);
                }
                featureIds[table] = map;
            }
            var dict = featureIds[table];
            return dict.ContainsKey(id) ? dict[id] : new List<int>();
        }

        public string featureNames(string table, string foreignKey, int id) {
            // Item ids with no enum name are dropped before the remaining names are joined with
            // the separator literal below.
            var names = featuresOf(table, foreignKey, id).Select(q => enumName(q)).Where(q => !string.IsNullOrEmpty(q));
            return string.Join("، ", names);
        }
    }
}
