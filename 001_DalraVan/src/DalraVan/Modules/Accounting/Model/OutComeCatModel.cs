/*
 * Models one node in a category tree linked by parent_id, exposing the shape TreeViewCatBaseModel
 * asks for. Children load lazily through items and are cached per instance, so later database
 * changes show up only on a fresh instance. delete() walks the subtree to collect category ids,
 * deletes the records linked to this category, then removes the collected categories in one query.
 * Only IsPopUp raises PropertyChanged.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.TreeView;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DalraVan.Modules.Accounting.Model
{
    public class OutComeCatModel : BaseModel, TreeViewCatBaseModel, INotifyPropertyChanged
    {

        private bool _IsPopUp;

        public int id { get; set; }
        public int parent_id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }

        public bool IsPopUp
        {
            get
            {
                return _IsPopUp;
            }
            set
            {
                if (_IsPopUp == value)
                    return;
                _IsPopUp = value;
                OnPropertyChanged("IsPopUp");
            }
        }
        /// <summary>
        /// Backed by the public _IsExpanded property that TreeViewCatBaseModel also requires;
        /// setting either one raises no PropertyChanged, and neither does IsSelected.
        /// </summary>
        public bool IsExpanded
        {
            get => _IsExpanded;
            set => _IsExpanded = value;
        }

        public bool IsSelected
        {
            get => _IsSelected;
            set => _IsSelected = value;
        }


        public event PropertyChangedEventHandler? PropertyChanged;

        public IEnumerable<object> items
        {
            get
            {
                if (this._items == null)
                {
                    // Rows whose parent_id equals this id are loaded on the first read only; later
                    // reads reuse the cached result.
                    this._items = hasMany<OutComeCatModel>(id, "parent_id");
                }
                return this._items;
            }

        }
        private IEnumerable<OutComeCatModel> _items = null;
        public bool _IsExpanded { get; set; } = false;
        public bool _IsSelected { get; set; } = false;

        public OutComeCatModel()
        {
            table = "accounting_income_cat";
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool delete()
        {
            //delete all items 
            var catids = findAllCatIdItems().Split(',');
             
            // Records whose cat_id equals this category are deleted one by one before the
            // categories themselves.
            this.parents().ForEach(item => item.delete());
            // A single WhereIn delete removes this category together with every descendant id
            // collected above.
            Query().WhereIn("id", catids).Delete();
            return true;
        }

        public OutComeCatModel parent()
        {
            return belongsTo<OutComeCatModel>(parent_id);
        }

        public IEnumerable<OutComeModel> parents()
        {
            // Despite its name, returns the OutComeModel records whose cat_id is this id, not
            // parent categories.
            return hasMany<OutComeModel>(id, "cat_id");
        }

        /// <summary>
        /// Depth-first walk: with no argument it starts at this node and writes its id and a comma,
        /// then for each child in items writes the child's id and recurses into it, e.g. category 1
        /// with one leaf child 2 gives 1,2,2,.
        /// </summary>
        public string findAllCatIdItems(OutComeCatModel? item = null)
        {
            string items = "";
            if (item == null)
                item = this;
            items += item.id.ToString() + ',';
            foreach (OutComeCatModel subItem in item.items)
            {
                items += subItem.id.ToString() + ',';
                items += findAllCatIdItems(subItem);
            }
            return items;
        }
    }
}
