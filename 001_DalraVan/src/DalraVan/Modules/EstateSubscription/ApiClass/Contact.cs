/*
 * Contact settings made of two feature flags and a nullable identifier; both flags start as false
 * until set.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class Contact
{
    public bool ChatEnabled { get; set; }
    public bool ApplyEnabled { get; set; }
    public string? ContactUuid { get; set; }
}
