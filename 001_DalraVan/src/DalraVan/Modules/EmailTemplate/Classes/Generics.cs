/*
 * Plain string-property records; only BandSystemSide adds logic, a table key derived from its key.
 */
namespace DalraVan.Modules.EmailTemplate.Classes;

public class BandSystemItem
{
    public string key {  get; set; }
    public string label { get; set; }
}

public class BandSystemSide
{
    public string key { get; set; }
    public string label { get; set; }
    /// <summary>
    /// Read-only and recomputed on each access: key "abc" gives "abc_table", and a null key gives
    /// "_table".
    /// </summary>
    public string tableKey { get => key + "_table"; }
}

public class BandSystemVar
{
    public string id { get; set; }    
    public string label { get; set; }
    public string sideLabel{ get; set; }
    public string fieldLabel{ get; set; }
}
