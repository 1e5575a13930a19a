/*
 * Declares two bank type values, TYPE_0 and TYPE_1, numbered from zero.
 */
namespace DalraVan.Modules.Check.Model.Enums
{
    public enum BankTypeEnum
    {
        TYPE_0,
        TYPE_1,
    }
}
