/*
 * Picks one of seven data templates for a field item by testing its type flags in a fixed order
 * and taking the first true one; an item with no flag set gets null.
 */
using DalraVan.Modules.Estate.Model.Estate;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Classes
{
    class FieldTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate PriceTemplate { get; set; }
        public DataTemplate NumberTemplate { get; set; }
        public DataTemplate TextareaTemplate { get; set; }
        public DataTemplate YesNoTemplate { get; set; }
        public DataTemplate YesNo2Template { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Dynamic binding resolves each flag at run time, so an item lacking one of these
            // properties throws.
            dynamic i = item;

            if (i.isText) return TextTemplate;
            if (i.isDate) return DateTemplate;
            if (i.isPrice) return PriceTemplate;
            if (i.isNumber) return NumberTemplate;
            if (i.isTextarea) return TextareaTemplate;
            if (i.isYesNo) return YesNoTemplate;
            if (i.isYesNo2) return YesNo2Template;
            return null;
        }

    }
}
