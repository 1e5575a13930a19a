/*
 * An empty class with no members, used as an event-argument type.
 */
namespace DalraVan.Modules.Core.UserControls
{
    public class TextBoxEventArgs
    {
    }
}
