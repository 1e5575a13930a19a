/*
 * Plain data holder for a city record; each of its three string fields may be null.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class City
{
    public string? CityId { get; set; }
    public string? Name { get; set; }
    public string? ParentId { get; set; }
}
