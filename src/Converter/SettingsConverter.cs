/*
 * Turns a bound boolean into Visibility for XAML bindings: true shows the element, false collapses
 * it; ConvertBack returns its input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace WalletAccountant.Converter
{
    public class SettingsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value makes this unboxing throw.
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
