using System.Globalization;
using System.Linq;
using JalteTo.Mobile.Core.Helpers;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class DateSourceTests
    {
        [Theory]
        [InlineData(2, 2021, 28)]
        [InlineData(2, null, 29)]
        public void DaysFollowMonthAndYear(int month, int? year, int days)
        {
            Assert.Equal(Enumerable.Range(1, days), Functions.GetDaysSource(month, year));
        }

        [Fact]
        public void DaysWithoutMonthAreThoseOfJanuary()
        {
            Assert.Equal(Enumerable.Range(1, 31), Functions.GetDaysSource());
        }

        [Fact]
        public void YearsAreNewestFirst()
        {
            Assert.Equal(new[] { 2026, 2025, 2024 }, Functions.GetYearsSouce(2024, 2026));
        }

        [Fact]
        public void MonthsAreNumberedOneToTwelveInCultureOrder()
        {
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var months = Functions.GetMonthsSouce();
                Assert.Equal(Enumerable.Range(1, 12), months.Select(m => m.ID));
                Assert.Equal("January", months[0].Description);
                Assert.Equal("December", months[11].Description);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
