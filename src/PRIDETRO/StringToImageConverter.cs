/*
 * WPF value converter that turns a string holding an absolute URI into a BitmapImage for bindings.
 * Any non-string value throws InvalidOperationException, and ConvertBack returns null, so only
 * one-way use yields values.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PRIDETRO
{
    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or a string that is not an absolute URI, gives no image.
            if (value == null) return null;
            if (value.GetType() != typeof(String))
            {
                throw new InvalidOperationException("The value must be a string");
            }
            Uri uri;
            return Uri.TryCreate((String)value, UriKind.Absolute, out uri) ? new BitmapImage(uri) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
