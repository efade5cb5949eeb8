/*
 * Formats a bound DateTime as a year-and-month string for display; ConvertBack hands the value
 * back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
namespace WalletAccountant.Converter
{
    public class DateConvert: IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                // The cast throws if the bound value is not a DateTime.
                DateTime dt=(DateTime)value;
                return dt.ToString("yyyy年MM月");
        
        }
     public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
     {
         return value;
     }
    }
}
