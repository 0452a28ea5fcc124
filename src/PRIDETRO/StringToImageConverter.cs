using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PRIDETRO
{
    /// <summary>
    /// Turns a URI string into a BitmapImage for bindings. The conversion only works in one
    /// direction.
    /// </summary>
    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws NullReferenceException here and not the message below. A
            // relative or malformed string makes the Uri constructor throw.
            if (value.GetType() != typeof(String))
            {
                throw new InvalidOperationException("The value must be a string");
            }
            return new BitmapImage(new Uri((String)value));
        }

        /// <summary>
        /// Converting back always produces null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
