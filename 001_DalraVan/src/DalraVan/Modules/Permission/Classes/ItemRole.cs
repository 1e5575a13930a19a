/*
 * Bindable role entry holding a key, a display label, an is_active flag and its sub-actions as
 * ActionRole items.
 */
namespace DalraVan.Modules.Permission.Classes;

public class ItemRole
{
    public string key { get; set; }
    
    public string label { get; set; }
    
    public bool is_active { get; set; }

    public List<DalraVan.Modules.Permission.Views.ActionRole> actions { get; set; }
}
