/*
 * Sharing data with a title plus web and image URL strings, all of them nullable.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class Share
{
    public string? Title { get; set; }
    public string? WebUrl { get; set; }
    public string? ImageUrl { get; set; }
}
