/*
 * A widget holds a type string, a condition list, an id and a JSON payload that is kept unparsed.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class Widget
{
    public string? WidgetType { get; set; }
    /// <summary>
    /// JsonElement is a struct, so if this is never set it holds the default value, whose ValueKind
    /// is Undefined.
    /// </summary>
    public JsonElement Data { get; set; }
    public List<object>? VisibilityCondition { get; set; }
    public string? Uid { get; set; }
}
