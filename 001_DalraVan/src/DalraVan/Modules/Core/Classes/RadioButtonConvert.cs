using System;
using System.Globalization;
using System.Windows.Data;

namespace DalraVan.Modules.Core.Classes
{
    public class RadioButtonConvert : IValueConverter
    {
        /// <summary>
        /// Checked when the bound string equals ConverterParameter. A non-string value throws
        /// InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return (string)parameter == (string)value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Unchecking writes null back; checking writes the parameter.
            return (bool)value ? parameter : null;
        }
    }
}
