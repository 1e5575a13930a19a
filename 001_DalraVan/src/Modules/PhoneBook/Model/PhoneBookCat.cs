/*
 * Maps a phone book category row in phonebook_cats; categories form a tree through parent_id, with
 * expand and select flags and lazily loaded children for a tree view. delete() gathers this
 * category's id and those of all its descendants with findAllCatIdItems, then removes their
 * contacts and the categories themselves.
 */
using System;
using System.Collections.Generic;
using SqlKata.Execution;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.TreeView;

namespace Modules.PhoneBook.Model
{
    public class PhoneBookCat : BaseModel, TreeViewCatBaseModel
    {
        public int id { get; set; }
        public int parent_id { get; set; }
        public string title { get; set; }

        public bool _IsExpanded { get; set; } = false;
        public bool IsExpanded { get => _IsExpanded; set => _IsExpanded = value; }

        public bool _IsSelected { get; set; } = false;
        public bool IsSelected { get => _IsSelected; set => _IsSelected = value; }

        private IEnumerable<PhoneBookCat> _items = null;
        public IEnumerable<object> items
        {
            get
            {
                if (_items == null)
                {
                    // Children are queried once and cached, so rows added or removed later are not
                    // seen through this instance.
                    return _items = new PhoneBookCat().Query().Where("parent_id", id).Get<PhoneBookCat>();
                }
                else
                    return _items;
            }
        }

        public PhoneBookCat() { table = "phonebook_cats"; }

        public bool delete()
        {
            string[] ids = this.findAllCatIdItems().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Contacts are removed first so none is left pointing at a deleted category id.
            new PhoneBookItem().Query().WhereIn("cat_id", ids).Delete();
            this.Query().WhereIn("id", ids).Delete();
            return true;
        }

        public PhoneBookCat parent()
        {
            return this.belongsTo<PhoneBookCat>(this.parent_id);
        }

        /// <summary>
        /// Builds a comma-terminated id list recursively. For root 1 with child 2, whose child is
        /// 3, it returns "1,2,2,3,3,", because each child id is appended in the loop and again by
        /// that child's own call. Split in delete() drops the trailing empty entry.
        /// </summary>
        public string findAllCatIdItems(PhoneBookCat item = null){
            string values = "";
            if (item == null)
            {
                item = this;
            }
            values = values + item.id.ToString() + ",";
            foreach (PhoneBookCat child in item.items)
            {
                values = values + child.id.ToString() + ",";
                values += findAllCatIdItems(child);
            }
            return values;
        }
    }
}
