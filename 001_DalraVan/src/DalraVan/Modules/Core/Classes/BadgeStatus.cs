/*
 * Lists three badge display states, stored as ushort values from zero.
 */
namespace DalraVan.Modules.Core.Classes;

public enum BadgeStatus : ushort
{
    Processing,

    Dot,

    Text
}
