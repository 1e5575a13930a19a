/*
 * Location and category strings used by Seo.WebInfo; each of them may be null.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class WebInfo
{
    public string? District { get; set; }
    public string? City { get; set; }
    public string? Category { get; set; }
}
