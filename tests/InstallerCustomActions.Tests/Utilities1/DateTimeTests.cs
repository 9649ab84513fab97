/*
 * Tests the DateTime extension methods Floor, Ceiling, Round, Offset and AddSafe, and the range
 * types built on them. These include splitting a DateTimeRange by scale or by step, stepping a
 * DiscreteDateTimeRange, expanding a range and round-tripping one through its type converter.
 * Every time comes from text through At, so each case reads as the exact instant it checks.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class DateTimeTests
    {
        /// <summary>
        /// Parses to the millisecond with the invariant culture, so the cases do not depend on the
        /// machine's culture settings.
        /// </summary>
        private static DateTime At(string text)
        {
            return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DateTimeExtensions_floor_ceiling_and_round_to_steps()
        {
            var time = At("2047-02-10 13:47:30.555");

            // Worked example: 13:47 with 15-minute steps floors to 13:45 and ceils to 14:00.
            Assert.Equal(At("2047-02-10 13:45:00.000"), time.Floor(15, DateTimeComponent.Minute));
            Assert.Equal(At("2047-02-10 14:00:00.000"), time.Ceiling(15, DateTimeComponent.Minute));
            // 13:47 is past the half hour, so rounding to the hour goes up.
            Assert.Equal(At("2047-02-10 14:00:00.000"), time.Round(DateTimeComponent.Hour));
            // Offsetting by a month keeps the day and the time of day.
            Assert.Equal(At("2047-03-10 13:47:30.555"), time.Offset(1, DateTimeComponent.Month));
            // One day before MaxValue plus two days would overflow; AddSafe returns MaxValue
            // instead of throwing.
            Assert.Equal(DateTime.MaxValue, DateTime.MaxValue.AddDays(-1).AddSafe(TimeSpan.FromDays(2)));
        }

        /// <summary>
        /// The rows show steps counted within the next larger unit. With 6-hour steps the
        /// boundaries are 0, 6, 12 and 18 h, so 13:47 goes to 12:00. With 2-day steps from day 1,
        /// the 10th goes to the 9th. With 2-month steps, February goes to January. With 3-month
        /// steps, August goes to July. Year steps land on multiples of the step: 2046 for 2 and
        /// 2045 for 5.
        /// </summary>
        [Theory]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Millisecond, "2047-02-10 13:47:30.555")]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Second, "2047-02-10 13:47:30.000")]
        [InlineData("2047-02-10 13:47:30.555", 6, DateTimeComponent.Hour, "2047-02-10 12:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 2, DateTimeComponent.Day, "2047-02-09 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Month, "2047-02-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 2, DateTimeComponent.Month, "2047-01-01 00:00:00.000")]
        [InlineData("2047-08-10 13:47:30.555", 3, DateTimeComponent.Month, "2047-07-01 00:00:00.000")]
        [InlineData("2047-12-31 23:59:59.999", 6, DateTimeComponent.Month, "2047-07-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 2, DateTimeComponent.Year, "2046-01-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 5, DateTimeComponent.Year, "2045-01-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Decade, "2040-01-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Century, "2000-01-01 00:00:00.000")]
        public void Floor_snaps_down_to_the_step(string time, int step, DateTimeComponent unit, string expected)
        {
            var floor = At(time).Floor(step, unit);

            Assert.Equal(At(expected), floor);
            // A floor may equal the input but is never later than it.
            Assert.True(floor <= At(time));
        }

        /// <summary>
        /// The first row's input .555 already lies on a 1 ms boundary, yet the result is .556. The
        /// ceiling is always one step above the floor, never the aligned input itself.
        /// </summary>
        [Theory]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Millisecond, "2047-02-10 13:47:30.556")]
        [InlineData("2047-02-10 13:47:30.555", 2, DateTimeComponent.Month, "2047-03-01 00:00:00.000")]
        [InlineData("2047-02-10 13:47:30.555", 1, DateTimeComponent.Year, "2048-01-01 00:00:00.000")]
        public void Ceiling_is_one_step_above_the_floor(string time, int step, DateTimeComponent unit, string expected)
        {
            var ceiling = At(time).Ceiling(step, unit);

            Assert.Equal(At(expected), ceiling);
            Assert.True(ceiling > At(time));
        }

        [Fact]
        public void DateTimeRange_splits_by_the_first_scale_whose_threshold_it_does_not_reach()
        {
            // The start is later than the end, yet the pieces run from 10:20 to 13:00, so the
            // earlier time ends up as the range start.
            var range = new DateTimeRange(At("2047-02-10 13:00:00.000"), At("2047-02-10 10:20:00.000"));
            var scales = new[]
            {
                new DateTimeRangeScale(1, DateTimeComponent.Day, 1, DateTimeComponent.Hour),
                new DateTimeRangeScale(1, DateTimeComponent.Month, 1, DateTimeComponent.Day),
            };

            // The range spans 2 h 40 min, under the first scale's one-day threshold, so that scale
            // is picked and the range splits by hours. The first piece is the partial 10:20 to
            // 11:00, and the rest fall on whole hours.
            var pieces = range.Split(scales, out var scale);

            Assert.Same(scales[0], scale);
            Assert.Equal(new[]
            {
                new DateTimeRange(At("2047-02-10 10:20:00.000"), At("2047-02-10 11:00:00.000")),
                new DateTimeRange(At("2047-02-10 11:00:00.000"), At("2047-02-10 12:00:00.000")),
                new DateTimeRange(At("2047-02-10 12:00:00.000"), At("2047-02-10 13:00:00.000")),
            }, pieces);

            // One month from January 31 ends on February 28 because the day is clamped to the
            // shorter month. Next then starts from that 28th, so it ends on March 28, not March
            // 31.
            var month = new DiscreteDateTimeRange(At("2047-01-31 00:00:00.000"), 1, DateTimeComponent.Month);
            Assert.Equal(At("2047-02-28 00:00:00.000"), month.End);
            Assert.Equal(At("2047-03-28 00:00:00.000"), month.Next.End);

            var point = At("2047-02-10 13:00:00.000");
            // A zero-length range at the point, expanded by one hour with that point as the
            // anchor, becomes the hour starting at the point.
            Assert.Equal(new DateTimeRange(point, point.AddHours(1)), new DateTimeRange(point, point).Expand(TimeSpan.FromHours(1), point));

            var converter = TypeDescriptor.GetConverter(typeof(DateTimeRange));
            Assert.True(converter.CanConvertFrom(typeof(string)));
            // The converter must turn a range into invariant text and back into an equal range.
            Assert.Equal(range, converter.ConvertFromInvariantString(converter.ConvertToInvariantString(range)));
        }

        /// <summary>
        /// The range runs February 10 to June 20, with 2-month boundaries on January 1, March 1,
        /// May 1 and July 1. Exact keeps the given ends as partial pieces. Outside widens them to
        /// January 1 and July 1. Inside drops the partial ends, leaving only March to May.
        /// </summary>
        [Theory]
        [InlineData(2, DateTimeComponent.Month, DateTimeBoundary.Exact, "2047-02-10|2047-03-01|2047-05-01|2047-06-20")]
        [InlineData(2, DateTimeComponent.Month, DateTimeBoundary.Outside, "2047-01-01|2047-03-01|2047-05-01|2047-07-01")]
        [InlineData(2, DateTimeComponent.Month, DateTimeBoundary.Inside, "2047-03-01|2047-05-01")]
        public void DateTimeRange_split_aligns_pieces_to_step_boundaries(int step, DateTimeComponent unit, DateTimeBoundary boundary, string expectedEdges)
        {
            var range = new DateTimeRange(At("2047-02-10 00:00:00.000"), At("2047-06-20 00:00:00.000"));

            var pieces = range.Split(step, unit, boundary, boundary);

            var edges = expectedEdges.Split('|');
            // The expected edges list n points for n-1 consecutive pieces.
            Assert.Equal(edges.Length - 1, pieces.Length);
            for (var i = 0; i < pieces.Length; i++)
            {
                Assert.Equal(At(edges[i] + " 00:00:00.000"), pieces[i].Start);
                Assert.Equal(At(edges[i + 1] + " 00:00:00.000"), pieces[i].End);
            }
        }
    }
}
