/*
 * Converts a bound value to bool by parsing its text, so "True" or "false" parse. ConvertBack
 * casts the value back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 类型bool转换
    /// </summary>
    public class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text other than true or false, in any letter case, throws FormatException.
            return bool.Parse(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value;
        }
    }
}
