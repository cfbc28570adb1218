/*
 * Checks the date and number helpers in Functions: day lists per month and year, years listed
 * newest first, arc distance in each unit, flooring to a number of decimals, and month numbers and
 * names.
 */
using System.Globalization;
using System.Linq;
using JalteTo.Mobile.Core.Helpers;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class DateSourceTests
    {
        /// <summary>
        /// February 2021 has 28 days. With no year, February gets 29, so a missing year is taken as
        /// one with a 29 February.
        /// </summary>
        [Theory]
        [InlineData(2, 2021, 28)]
        [InlineData(2, null, 29)]
        public void DaysFollowMonthAndYear(int month, int? year, int days)
        {
            Assert.Equal(Enumerable.Range(1, days), Functions.GetDaysSource(month, year));
        }

        /// <summary>
        /// Calling it with no month gives January's 31 days.
        /// </summary>
        [Fact]
        public void DaysWithoutMonthAreThoseOfJanuary()
        {
            Assert.Equal(Enumerable.Range(1, 31), Functions.GetDaysSource());
        }

        [Fact]
        public void YearsAreNewestFirst()
        {
            // The range from 2024 to 2026 includes both ends and is listed in descending order.
            Assert.Equal(new[] { 2026, 2025, 2024 }, Functions.GetYearsSouce(2024, 2026));
        }

        // One degree of arc is 69.09 statute miles or 111.19 km; a point to itself is 0.
        [Theory]
        [InlineData(CoreEnumerations.DistanceUnit.Mile, 1, 69.09)]
        [InlineData(CoreEnumerations.DistanceUnit.Kilometer, 1, 111.19)]
        [InlineData(CoreEnumerations.DistanceUnit.Meter, 0, 0)]
        public void DistanceIsTheArcInTheUnit(CoreEnumerations.DistanceUnit unit, double degrees, double expected)
        {
            // Only the latitude moves, so the arc runs along a meridian for exactly `degrees`. The
            // result is compared to 2 decimal places.
            Assert.Equal(expected, Functions.Distance(52.6, 13.4, 52.6 + degrees, 13.4, unit), 2);
        }

        /// <summary>
        /// 1.2699 floors to 1.26 at 2 decimals rather than rounding to 1.27, and to 1.269 at 3
        /// decimals rather than 1.270.
        /// </summary>
        [Theory]
        [InlineData(2, 1.26)]
        [InlineData(3, 1.269)]
        public void FloorKeepsTheGivenDecimals(int decimals, decimal expected)
        {
            Assert.Equal(expected, Functions.ToDecimalFloor(1.2699m, decimals));
        }

        [Fact]
        public void MonthsAreNumberedOneToTwelveInCultureOrder()
        {
            // Switches to the invariant culture for its English month names and restores the saved
            // culture in finally, so later tests on this thread keep theirs.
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
