/*
 * A named group of widgets; the widget list may be null rather than just empty.
 */
using System.Collections.Generic;

namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class Section
{
    public string? SectionName { get; set; }
    public List<Widget>? Widgets { get; set; }
}
