/*
 * Names twelve field kinds, Text through RequestType2, numbered from zero.
 */
namespace DalraVan.Modules.ExcelTransfer.Classes;

public enum ExcelFieldKind
{
    Text,
    Number,
    Bool,
    Date,
    Enum,
    Owner,
    Zone,
    Cat,
    Features,
    DirectionType,
    RequestType,
    RequestType2,
}
