/*
 * Gives the partial IconDataFactory class a public parameterless constructor that does nothing.
 */
using System.Windows.Markup;
using System.Xml.XPath;

namespace IconPark.Xaml
{
    partial class IconDataFactory
    {
        public IconDataFactory()
        {
            
        }
    }
}
