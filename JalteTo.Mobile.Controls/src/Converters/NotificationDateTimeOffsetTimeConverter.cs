using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalteTo.Mobile.Controls.Converters
{
    /// <summary>
    /// When a notification or comment was sent: only the local time ("14:30") for today, the date ("05 Mar 2024") for any other day.
    /// </summary>
    public class NotificationDateTimeOffsetTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTimeOffset date))
                return null;
            DateTimeOffset local = date.ToLocalTime();
            return local.Date == DateTime.Today ? local.ToString("HH:mm") : local.ToString("dd MMM yyyy");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
