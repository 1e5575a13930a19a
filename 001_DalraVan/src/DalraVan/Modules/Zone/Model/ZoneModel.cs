using DalraVan.Modules.Core.Database;
using Microsoft.Win32;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;

namespace DalraVan.Modules.Zone.Model;

public class ZoneModel : BaseModel
{
    [SqlKata.Ignore]
    public int id { get; set; }
    public int parent_id { get; set; } = 0;
    public string name { get; set; }
    /// <summary>
    /// مخفی شدن این ایتم از دید
    /// </summary>
    public bool is_hidden { get; set; } = false;
    /// <summary>
    /// اگر توسط خود مدیریت ایجاد شده باشد تیک می خورد
    /// </summary>
    public bool is_custom { get; set; } = false;
    /// <summary>
    /// در صورتی که از طوف مدیر تغییراتی داشته باشیم نام را تغییر می دهیم
    /// </summary>
    public string? custom_name { get; set; }


    [SqlKata.Ignore]
    /// <summary>
    /// برای تیک کلیک در دیتاگرید
    /// </summary>
    public bool is_show
    {
        // is_show is the inverse of the stored is_hidden column and is not stored itself.
        get => !is_hidden;

        set
        {
            is_hidden = !value;
            // Raises change notice so the list checkbox follows changes made by the "all" box.
            RaisePropertyChanged("is_show");
        }
    }

    [SqlKata.Ignore]
    /// <summary>
    /// گرفتن نام برای نمایش ( اگر توسط مدیر اسم تغییر کرده بود نام جدید را نمایش می دهد )
    /// </summary>
    public string display_name => string.IsNullOrWhiteSpace(custom_name) ? name : custom_name;

    public ZoneModel()
    {
        this.table = "zone";
    }

    public IEnumerable<ZoneModel> items()
    {
        // Ordinal ordering compares character codes, not culture-aware alphabetical order.
        return hasMany<ZoneModel>(id, "parent_id")
            .OrderBy(item => item.display_name, StringComparer.Ordinal).ToList();
    }

    /// <summary>
    /// دیتاگرید فقط باید محله هایی که قابل نمایش هستند و روستا های استانی را برای هر شهر نشون بدهد
    /// </summary>
    public IEnumerable<ZoneModel> activeItems(int? keepId = null)
    {
        // keepId keeps one given row in the result even when it is hidden, for example a value
        // already selected.
        return new ZoneModel().disableCacheConnection()
            .Query()
            .Where("parent_id", id)
            .Where(q => q.Where("is_hidden", false)
                    .OrWhere("id", keepId ?? 0))
            .Get<ZoneModel>()
            .OrderBy(item => item.display_name, StringComparer.Ordinal).ToList();
    }
}
