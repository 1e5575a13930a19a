using System;
using System.Collections.Generic;

namespace DalraVan.Modules.Core.TreeView
{
    /// <summary>
    /// بایست نام گرفته شود مشخصاتی که در
    /// cat
    /// وجود دارد
    /// مورد نمایش قرار می گیرد
    /// </summary>
    internal interface TreeViewCatBaseModel
    {
        /// <summary>
        /// Children in items must also implement this interface so the tree can bind to them
        /// recursively.
        /// </summary>
        public int id { get; set; }
        public bool _IsExpanded { get; set; }
        public bool _IsSelected { get; set; }

        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Typed as object so the tree can bind any kind of category model.
        /// </summary>
        public IEnumerable<Object> items { get; }
    }
}
