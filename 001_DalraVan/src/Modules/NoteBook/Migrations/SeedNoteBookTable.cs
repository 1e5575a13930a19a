/*
 * Seeds one notebook group with one category and one item under it, linking them through the ids
 * returned by InsertGet.
 */
using FluentMigrator;
using DalraVan.Modules.Core;
using DalraVan.Modules.Login;
using Modules.NoteBook.Model;
using System;

namespace Modules.NoteBook.Migrations
{
    [Migration(20250101010141)]
    public class SeedNoteBookTable : Migration
    {
        public override void Up()
        {
            // Any existing group row skips the whole seed.
            if (new NoteBookGroup().Query().Count<int>() > 0) return;
            // The owner is Auth.userId, which during migration is the API user if one is set,
            // otherwise the desktop user field.
            var group = new NoteBookGroup().InsertGet<NoteBookGroup>(new {
                user_id = Modules.Login.Auth.userId,
                title = "گروه تستی",
                dic = "توضیحات گروه تستی"
            });
            var cat = new NoteBookCat().InsertGet<NoteBookCat>(new {
                group_id = group.id,
                title = "دسته تستی"
            });
            new NoteBookItem().Insert(new {
                cat_id = cat.id,
                group_id = group.id,
                title = "یادداشت جدید",
                body = "توضیحات",
                date = Carbon.NowStr("yyyy-MM-dd HH:mm:ss")
            });
        }
        public override void Down()
        {
        }
    }

}
