using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 日期转换（年-月-日 时:分）
    /// </summary>
    public class DateConverter : IValueConverter
    {
        protected virtual string Format => "yyyy-MM-dd HH:mm";

        /// <summary>
        /// A DateTime or DateTime? becomes text in Format; null becomes an empty text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString(Format) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTime.TryParse(value as string, out DateTime date) ? date : (DateTime?)null;
        }
    }

    /// <summary>
    /// 日期转换（年-月-日）
    /// </summary>
    public class DateConverter2 : DateConverter
    {
        protected override string Format => "yyyy-MM-dd";
    }
}
