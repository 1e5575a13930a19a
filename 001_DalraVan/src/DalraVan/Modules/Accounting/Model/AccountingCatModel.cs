/*
 * Represents a row of the accounting_income_cat table as a node in a category tree. A node's
 * children are the rows whose parent_id equals its id. They are loaded lazily through items, and
 * delete relies on them through a recursive id collection. getCatIdByName turns a name into an id
 * and inserts a new row for the logged-in user when no row matches.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.TreeView;
using HandyControl.Tools.Extension;
using SqlKata.Execution;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DalraVan.Modules.Accounting.Model
{
    public class AccountingCatModel : BaseModel, TreeViewCatBaseModel, INotifyPropertyChanged
    {
        public AccountingCatModel()
        {
            table = "accounting_income_cat";
        }

        public int id { get; set; }
        public int parent_id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }

        public bool _IsExpanded { get; set; } = false;

        public bool _IsSelected { get; set; } = false;

        private bool _IsPopUp;

        public bool IsPopUp
        {
            get { return _IsPopUp; }
            set
            {
                // PropertyChanged is raised only when the value actually changes; IsExpanded and
                // IsSelected below never raise it.
                if (_IsPopUp == value)
                    return;

                _IsPopUp = value;
                OnPropertyChanged();
            }
        }

        public bool IsExpanded { get => _IsExpanded; set => _IsExpanded = value; }
        public bool IsSelected { get => _IsSelected; set => _IsSelected = value; }

        public event PropertyChangedEventHandler PropertyChanged;

        private IEnumerable<AccountingCatModel> _items = null;
        public IEnumerable<object> items
        {
            get
            {
                // Children are queried once, on first access, and then cached, so this instance
                // does not see later changes to the database.
                if (_items == null)
                {
                    _items = hasMany<AccountingCatModel>(id, "parent_id");
                }

                return _items;
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool delete()
        {
            // The subtree's ids are collected before any child is deleted, while those rows still
            // exist to be read.
            var ids = findAllCatIdItems().Split(',');
            // parents() returns the children, so each child runs its own delete on its own subtree
            // first.
            this.parents().ForEach(item => item.delete());

            Query().WhereIn("id", ids).Delete();

            return true;
        }

        public AccountingCatModel parent()
        {
            return this.belongsTo<AccountingCatModel>(parent_id);
        }

        public IEnumerable<AccountingCatModel> parents()
        {
            return hasMany<AccountingCatModel>(id, "parent_id");
        }

        public string findAllCatIdItems(AccountingCatModel item = null)
        {
            string ids = "";

            if (item == null)
                item = this;

            // For node 1 with child 2 and grandchild 3, the result is "1,2,2,3,3,". Each child id
            // is added here and again by its own recursive call.
            ids += item.id + ",";

            foreach (AccountingCatModel child in item.items)
            {
                ids += child.id + ",";
                ids += findAllCatIdItems(child);
            }

            return ids;
        }

        public static int getCatIdByName(string name)
        {
            var model = new AccountingCatModel();

            // The match is on name alone, across all users, and the first matching row wins.
            var data = model.Query().Where("name", name).FirstOrDefault();

            if (data == null)
            {
                // When no row matches, one is inserted with the current user's id, and that new
                // row's id is returned.
                data = new AccountingCatModel().InsertGet<AccountingCatModel>(new { user_id = global::Modules.Login.Auth.userId, name = name });
            }

            return data.id;
        }
    }
}
