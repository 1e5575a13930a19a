namespace DalraVan.Modules.Estate.Classes
{
    /// <summary>
    /// Imported with `using static` by EstateOwnerForm and EstateEnumItemForm, which use none of
    /// its members.
    /// </summary>
    public static class EstateClasses
    {
    }
}

namespace DalraVan.Modules.Estate.Connection
{
    // Imported by EstateOwnerForm, EstateEnumItemForm and RentSalePreview, which use no type from it.
}
