using System;
using System.Globalization;
using Xamarin.Forms;

namespace ComanderoMovil.Converters
{
    /// <summary>
    /// Gives an error colour for true (an invalid field) and the normal one for false.
    /// </summary>
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Color.FromHex("#FF4A4A") : Color.FromHex("#CED3DA");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
