/*
 * A WPF value converter that turns a boolean into Visible or Hidden and back. Hidden keeps the
 * element's layout space, unlike Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIDETRO
{
    /// <summary>
    /// Converts true to Visible and false to Hidden
    /// </summary>
    public class BoolToVisibleOrHidden : IValueConverter
    {
        public BoolToVisibleOrHidden()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws on null or on any value that is not a boolean.
            bool estVisible = (bool)value;
            if (estVisible)
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both convert back to false; only Visible gives true.
            Visibility visibilité = (Visibility)value;
            if (visibilité == Visibility.Visible)
                return true;
            else
                return false;
        }
    }
}
