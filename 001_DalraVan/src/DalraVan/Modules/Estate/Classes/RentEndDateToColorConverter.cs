/*
 * Colors a day count for display: zero is green, negative red, and null, unparsable text or any
 * other number black; for instance 1 passes no check and reaches the final Black. ConvertBack is
 * unsupported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DalraVan.Modules.Estate.Classes
{
    public class RentEndDateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Brushes.Black;

            if (int.TryParse(value.ToString(), out int day))
            {
                if (day == 0) return Brushes.Green;
                if (day > 1) return Brushes.Black;
                if (day < 0) return Brushes.Red;
            }

            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
