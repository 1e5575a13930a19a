/*
 * Models notebook groups and their items; deleting a group removes its categories and items by
 * group_id, and each group reports its item count through a fresh query.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login;
using DalraVan.Modules.Setting.Model;
using Modules.NoteBook.Model;
using System;
using System.Data;
using System.Linq;

namespace Modules.NoteBook.Model
{
    public class NoteBookGroup : BaseModel
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string title { get; set; }
        public string dic { get; set; }
        /// <summary>
        /// Every read runs a COUNT over notebook_items for this group's id and returns it as text;
        /// assigned values are discarded.
        /// </summary>
        public string count_items
        {
            get
            {
                return new NoteBookItem().Query().Where("group_id", this.id).Count<long>().ToString();
            }
            set
            {

            }
        }
        public NoteBookGroup()
        {
            table = "notebook_groups";
        }
        /// <summary>
        /// Removes the group, then its categories and its items, each matched on group_id rather
        /// than through category ids; returns true.
        /// </summary>
        public bool deleteById(int id)
        {
            this.Query().Where("id", id).Delete();
            new NoteBookCat().Query().Where("group_id", id).Delete();
            new NoteBookItem().Query().Where("group_id", id).Delete();
            return true;
        }
    }
 
    public class NoteBookItem : BaseModel
    {
        public int id { get; set; }
        public int cat_id { get; set; }
        public int group_id { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public DateTime date { get; set; }
        public NoteBookItem()
        {
            table = "notebook_items";
        }

    }

}
