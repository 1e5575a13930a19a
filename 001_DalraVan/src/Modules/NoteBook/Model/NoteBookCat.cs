/*
 * Maps the notebook_cats table and deletes a category together with the items that reference it.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using System.Linq;

namespace Modules.NoteBook.Model
{
    public class NoteBookCat : BaseModel
    {
        public int id { get; set; }
        public int group_id { get; set; }
        public string title { get; set; }
        public NoteBookCat()
        {
            table = "notebook_cats";
        }
        /// <summary>
        /// Deletes the category row, then every item whose cat_id matches; returns true regardless
        /// of the rows removed.
        /// </summary>
        public bool deleteById(int id)
        {
            this.Query().Where("id", id).Delete();
            new NoteBookItem().Query().Where("cat_id", id).Delete();
            return true;
        }
    }
}
