/*
 * Response type that adds an integer code to whatever fields it inherits from ApiStatus.
 */
namespace DalraVan.Modules.EstateSubscription.ApiClass;

public class ApiDivarSingle : Core.Api.ApiStatus
{
    public int code { get; set; }
}
