/*
 * Page metadata holder; WebInfo is declared non-nullable but has no initializer, so it is null
 * until assigned.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class Seo
{
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? AndroidPackageName { get; set; }
    public WebInfo WebInfo { get; set; }
}
