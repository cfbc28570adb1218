using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalteTo.Mobile.Controls.Converters
{
    /// <summary>
    /// A DateTimeOffset shown as local date and time, e.g. "05 Mar 2024 14:30".
    /// </summary>
    public class DateTimeOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a DateTimeOffset, null included, gives null. Month names follow
            // the current thread culture, not the culture argument.
            return value is DateTimeOffset date ? date.ToLocalTime().ToString("dd MMM yyyy HH:mm") : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
