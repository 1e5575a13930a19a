/*
 * Carries selection and expansion state across a rebuild of a category tree. buildBefore records
 * every node of the old tree, depth first, in oldCatItems. selectById then stores the target id
 * and runs buildAfter on the new tree. buildAfter copies the saved flags onto each new node that
 * has a matching id, selects the node with the target id and expands every ancestor on the way
 * back up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DalraVan.Modules.Core.TreeView.ViewModel
{
    class TreeViewCat
    {
        protected List<TreeViewCatBaseModel> oldCatItems = new List<TreeViewCatBaseModel>();

        public void selectById(int catId, IEnumerable<TreeViewCatBaseModel> items)
        {
            select_by_cat_id = catId;
            this.buildAfter(items);
        }

        public void selectFirst()
        {

        }

        /// <summary>
        /// Starts at 0, so until selectById runs, a node with id 0 is the one buildAfter selects.
        /// </summary>
        protected int select_by_cat_id = 0;

        public TreeViewCatBaseModel? lastSelect = null;

        public void buildBefore(IEnumerable<TreeViewCatBaseModel> items)
        {
            foreach (var item in items)
            {
                oldCatItems.Add(item);
                buildBefore(item.items.Cast<TreeViewCatBaseModel>());
            }
        }

        /// <summary>
        /// Returns true once the target is found, which stops the walk. Nodes after the match keep
        /// their new state. For a path A &gt; B &gt; C where C is the target, C is selected, and B
        /// and then A are expanded as the recursion unwinds.
        /// </summary>
        public bool buildAfter(IEnumerable<TreeViewCatBaseModel> items)
        {
            foreach (var item in items)
            {

                if (oldCatItems.Count() != 0)
                {
                    var old = oldCatItems.Where(q => q.id == item.id).FirstOrDefault();
                    if (old != null)
                    {
                        item.IsSelected = old._IsSelected;
                        item.IsExpanded = old._IsExpanded;
                    }
                }

                if (select_by_cat_id == item.id)
                {
                    item.IsSelected = true;
                    item.IsExpanded = true;
                    lastSelect = item;
                    return true;
                }

                var status = this.buildAfter(item.items.Cast<TreeViewCatBaseModel>());
                if (status == true)
                {
                    item.IsExpanded = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets _IsExpanded on every node at every depth, which is the field buildAfter reads from
        /// saved nodes.
        /// </summary>
        public void expandedAll(IEnumerable<TreeViewCatBaseModel> items)
        {
            foreach (var item in items)
            {

                item._IsExpanded = true;
                this.expandedAll(item.items.Cast<TreeViewCatBaseModel>());
            }
        }
    }
}
