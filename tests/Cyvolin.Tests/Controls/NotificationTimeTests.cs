/*
 * Checks the notification time converter: a moment at noon today shows as HH:mm, and one three
 * days back shows as dd MMM yyyy.
 */
using System;
using System.Globalization;
using JalteTo.Mobile.Controls.Converters;
using Xunit;

namespace Cyvolin.Tests.Controls
{
    public class NotificationTimeTests
    {
        [Theory]
        [InlineData(0, "HH:mm")]
        [InlineData(-3, "dd MMM yyyy")]
        public void Today_shows_the_time_other_days_the_date(int days, string format)
        {
            // Noon keeps the moment well inside its day.
            DateTimeOffset sent = DateTimeOffset.Now.Date.AddHours(12).AddDays(days);

            object shown = new NotificationDateTimeOffsetTimeConverter().Convert(sent, typeof(string), null, CultureInfo.CurrentCulture);

            Assert.Equal(sent.ToString(format), shown);
        }
    }
}
