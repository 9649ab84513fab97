using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Garbenia.EAC.Utilities.Time;

namespace System
{
    /// <summary>
    /// A structure that can store a start and end DateTime value.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DateTimeRangeTypeConverter))]
    public struct DateTimeRange : IComparable, IComparable<DateTimeRange>, ICloneable, IDateTimeRange
    {
        /// <summary>
        /// Gets a range that is empty.
        /// </summary>
        public static readonly DateTimeRange Empty = new DateTimeRange(DateTime.MinValue);
        /// <summary>
        /// Gets a range at the minimum possible date.
        /// </summary>
        public static readonly DateTimeRange Min = new DateTimeRange(DateTime.MinValue);
        /// <summary>
        /// Gets a range covering the entire possible range of dates.
        /// </summary>
        public static readonly DateTimeRange Max = new DateTimeRange(DateTime.MinValue, DateTime.MaxValue);
        /// <summary>
        /// Gets a range from the earliest file time up to the maximum date.
        /// </summary>
        public static readonly DateTimeRange FileTimeMax = new DateTimeRange(DateTime.FromFileTimeUtc(0), DateTime.MaxValue.AddTicks(-1));
        /// <summary>
        /// Gets the today range.
        /// </summary>
        /// <value>
        /// The today.
        /// </value>
        public static DateTimeRange Today
        {
            get
            { 
                // The end is one tick before the next midnight, so the range covers the whole of
                // today inclusively without touching tomorrow.
                return new DateTimeRange(DateTime.Today, DateTime.Today.AddDays(1).AddTicks(-1)); 
            }
        }
        /// <summary>
        /// The fields are readonly and set only in the constructor, so duration and midpoint are
        /// computed once and stay consistent with start and end.
        /// </summary>
        private readonly DateTime _start;
        private readonly DateTime _end;
        private readonly DateTime _mid;
        private readonly TimeSpan _duration;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeRange"/> structure.
        /// </summary>
        /// <param name="time">The time.</param>
        public DateTimeRange(DateTime time) : this(time,time)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeRange"/> structure.
        /// </summary>
        /// <param name="start">The start time of the range.</param>
        /// <param name="end">The end time of the range.</param>
        public DateTimeRange(DateTime start, DateTime end)
        {
            // Arguments given in reverse order are swapped, so Start is never later than End and
            // Duration is never negative.
            if (end.Ticks < start.Ticks)
            {
                this._start = end;
                this._end = start;
            }
            else
            {
                this._start = start;
                this._end = end;
            }

            this._duration = this._end.Subtract(this._start);
            // The midpoint goes through a double, so on very large tick counts it can be rounded
            // by a few ticks; Equals compares it too.
            this._mid = new DateTime((long)(this._start.Ticks + (this._duration.Ticks / 2.0)));
        }
        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public DateTime Start
        {
            get { return this._start; }
        }
        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>
        /// The end.
        /// </value>
        public DateTime End
        {
            get { return this._end; }
        }
        /// <summary>
        /// Gets the duration of the range.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public TimeSpan Duration
        {
            get { return this._duration; }
        }
        /// <summary>
        /// Gets the mid point of the range.
        /// </summary>
        /// <value>
        /// The mid point.
        /// </value>
        public DateTime Midpoint
        {
            get { return this._mid; }
        }
        /// <summary>
        /// Gets a value indicating whether [is empty].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is empty]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get { return this._duration == TimeSpan.Zero; }
        }

        /// <summary>
        /// Determines whether this instance of <see cref="DateTimeRange"/> contains a specified time.
        /// </summary>
        /// <param name="time">The time to test.</param>
        /// <returns>
        /// <c>true</c> if this instance contains the time; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(DateTime time)
        {
            // Empty, Min and any zero-length range at DateTime.MinValue compare equal, so all of
            // them contain nothing.
            if (this == DateTimeRange.Empty)
                return false;

            return time >= this._start && time <= this._end;
        }
        /// <summary>
        /// Determines whether this instance of <see cref="DateTimeRange"/> overlaps a specified range.
        /// </summary>
        /// <param name="range">The range to test.</param>
        /// <returns>
        /// <c>true</c> if this instance overlaps the range; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(DateTimeRange range)
        {
            if (this == DateTimeRange.Empty)
                return false;

            if (range == DateTimeRange.Empty)
                return false;

            // Both ends are inclusive, so ranges that only touch at one instant count as
            // overlapping.
            return range._end >= this._start && this._end >= range._start;
        }
        /// <summary>
        /// Returns a range that combines this range with another range.
        /// </summary>
        /// <param name="range">The range to combine.</param>
        /// <returns>A <see cref="DateTimeRange"/> that represents the combination of the specified ranges.</returns>
        public DateTimeRange Combine(DateTimeRange range)
        {
            // An empty side is ignored rather than pulling the combined start back to
            // DateTime.MinValue.
            if (this == DateTimeRange.Empty)
                return range;
            if (range == DateTimeRange.Empty)
                return this;
            return new DateTimeRange(new DateTime(Math.Min(this._start.Ticks, range._start.Ticks)),
                                  new DateTime(Math.Max(this._end.Ticks, range._end.Ticks)));
        }
        /// <summary>
        /// Extends the range by moving the start back for a negative amount, or the end forward for a positive amount.
        /// </summary>
        /// <param name="amount">The amount to extend the range by.</param>
        /// <returns>A new <see cref="DateTimeRange"/>.</returns>
        public DateTimeRange Extend(TimeSpan amount)
        {
            if (amount < TimeSpan.Zero)
            {
                // The distance to DateTime.MinValue is checked first so that Add never throws; a
                // move past the limit clamps to MinValue instead.
                if (this._start.Subtract(DateTime.MinValue).Ticks > Math.Abs(amount.Ticks))
                    return new DateTimeRange(this._start.Add(amount), this._end);
                else
                    return new DateTimeRange(DateTime.MinValue, this._end);
            }
            else
            {
                // Same overflow guard at the upper end: extending past DateTime.MaxValue clamps
                // the end to MaxValue.
                if (DateTime.MaxValue.Subtract(this._end).Ticks > amount.Ticks)
                    return new DateTimeRange(this._start, this._end.Add(amount));
                else
                    return new DateTimeRange(this._start, DateTime.MaxValue);
            }
        }
        /// <summary>
        /// Returns a range that is constrained with a specified constraint.
        /// </summary>
        /// <param name="constraint">The constraint range.</param>
        /// <returns>A <see cref="DateTimeRange"/> that represents an overlapping region of this range and the constraint.</returns>
        public DateTimeRange Constrain(DateTimeRange constraint)
        {
            return Constrain(constraint.Start, constraint.End);
        }
        /// <summary>
        /// Returns a range that is constrained within a specified start and end time.
        /// </summary>
        /// <param name="start">The minimum start time.</param>
        /// <param name="end">The maximum end time.</param>
        /// <returns>A new <see cref="DateTimeRange"/> object with the start and end times constrained.</returns>
        public DateTimeRange Constrain(DateTime start, DateTime end)
        {
            // The bounds are ordered here, so callers may pass start and end in either order.
            DateTime a = new DateTime(Math.Min(start.Ticks, end.Ticks));
            DateTime b = new DateTime(Math.Max(start.Ticks, end.Ticks));
            start = this._start;
            end = this._end;

            if (start < a)
            {
                start = a;
            }
            else if (start > b)
            {
                // A range lying wholly after the bounds collapses to a zero-length range at the
                // upper bound, not an empty result.
                return new DateTimeRange(b);
            }

            if (end > b)
            {
                end = b;
            }
            else if (end < a)
            {
                // A range lying wholly before the bounds collapses to a zero-length range at the
                // lower bound.
                return new DateTimeRange(a);
            }

            return new DateTimeRange(start, end);
        }
        /// <summary>
        /// Creates a new range where the duration is constrained with a min and max bounds.
        /// </summary>
        /// <param name="min">The minimum duration.</param>
        /// <param name="max">The maximum duration.</param>
        /// <returns>A new constrained DateTimeRange.</returns>
        public DateTimeRange Constrain(TimeSpan min, TimeSpan max)
        {
            // min and max may be given in either order.
            if (max.Ticks < min.Ticks)
            {
                TimeSpan temp = min;
                min = max;
                max = temp;
            }
            // A non-positive maximum collapses the range to its midpoint.
            if (max <= TimeSpan.Zero)
            {
                return new DateTimeRange(this._mid);
            }
            else if (this._duration < min)
            {
                // Expand spreads the difference evenly, so the range grows about its midpoint; for
                // example a 2 hour range with min 4 hours gains 1 hour at each end.
                return this.Expand(min - this._duration);
            }
            else if (this._duration > max)
            {
                // The difference is negative here, so the range shrinks about its midpoint down to
                // max.
                return this.Expand(max - this._duration);
            }
            else
            {
                return this;
            }
        }
        /// <summary>
        /// Creates a new range where the duration is constrained with a min and max bounds.
        /// </summary>
        /// <param name="min">The minimum duration.</param>
        /// <param name="max">The maximum duration.</param>
        /// <param name="anchor">The anchor time.</param>
        /// <returns>
        /// A new constrained DateTimeRange.
        /// </returns>
        public DateTimeRange Constrain(TimeSpan min, TimeSpan max, DateTime anchor)
        {
            if (max.Ticks < min.Ticks)
            {
                TimeSpan temp = min;
                min = max;
                max = temp;
            }
            if (max <= TimeSpan.Zero)
            {
                return new DateTimeRange(this._mid);
            }
            else if (this._duration < min)
            {
                // Here the growth is spread in proportion around the anchor rather than the
                // midpoint.
                return this.Expand(min - this._duration, anchor);
            }
            else if (this._duration > max)
            {
                return this.Expand(max - this._duration, anchor);
            }
            else
            {
                return this;
            }
        }
        /// <summary>
        /// Returns the minimum and maximum values of the range.
        /// If the source value is outside the range, the closest min/max value is returned.
        /// </summary>
        /// <example>
        /// If the target value is less than the Start of the range, the Start value is returned.
        /// If the target value is greater than the End of the range, the End value is returned.
        /// If the target value is inside the range, the value is returned.
        /// </example>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public DateTime Constrain(DateTime value)
        {
            if (value < this.Start)
                return this.Start;
            if (value > this.End)
                return this.End;
            return value;
        }
        /// <summary>
        /// Coverts the source DateTimeRange using the specified <see cref="TimeZoneInfo"/>.
        /// </summary>
        /// <param name="timezone">The timezone.</param>
        /// <returns>A converted <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange Convert(TimeZoneInfo timezone)
        {
            // A null time zone means the local zone.
            if (timezone == null)
                timezone = TimeZoneInfo.Local;
            return new DateTimeRange(TimeZoneInfo.ConvertTime(this._start, timezone), TimeZoneInfo.ConvertTime(this._end, timezone));
        }
        /// <summary>
        /// Coverts the source DateTimeRange using the specified <see cref="TimeZoneInfo"/>.
        /// </summary>
        /// <param name="from">The from timezone.</param>
        /// <param name="to">The to timezone.</param>
        /// <returns>A converted <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange Convert(TimeZoneInfo from, TimeZoneInfo to)
        {
            if (from == null)
                from = TimeZoneInfo.Local;
            if (to == null)
                to = TimeZoneInfo.Local;

            return new DateTimeRange(TimeZoneInfo.ConvertTime(this._start, from, to), TimeZoneInfo.ConvertTime(this._end, from, to));
        }
        /// <summary>
        /// Converts the source <see cref="DateTimeRange"/> to a different <see cref="RelativeDateTimeKind"/>.
        /// </summary>
        /// <param name="from">The initial <see cref="RelativeDateTimeKind"/> of the DateTime.</param>
        /// <param name="to">The <see cref="RelativeDateTimeKind"/> to convert to.</param>
        /// <returns>A new <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange Convert(RelativeDateTimeKind from, RelativeDateTimeKind to)
        {
            return this.Convert(from, to, TimeZoneInfo.Local, TimeSpan.Zero);
        }
        /// <summary>
        /// Converts the source <see cref="DateTimeRange"/> to a different <see cref="RelativeDateTimeKind"/>.
        /// </summary>
        /// <param name="from">The initial <see cref="RelativeDateTimeKind"/> of the DateTime.</param>
        /// <param name="to">The <see cref="RelativeDateTimeKind"/> to convert to.</param>
        /// <param name="timezone">The timezone</param>
        /// <returns>A new <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange Convert(RelativeDateTimeKind from, RelativeDateTimeKind to, TimeZoneInfo timezone)
        {
            return this.Convert(from, to, timezone, TimeSpan.Zero);
        }
        /// <summary>
        /// Converts the source <see cref="DateTimeRange"/> to a different <see cref="RelativeDateTimeKind"/>.
        /// </summary>
        /// <param name="from">The initial <see cref="RelativeDateTimeKind"/> of the DateTime.</param>
        /// <param name="to">The <see cref="RelativeDateTimeKind"/> to convert to.</param>
        /// <param name="timezone">The timezone</param>
        /// <param name="skew">The skew</param>
        /// <returns>A new <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange Convert(RelativeDateTimeKind from, RelativeDateTimeKind to, TimeZoneInfo timezone, TimeSpan skew)
        {
            return new DateTimeRange(
               _start.Convert(from, to, timezone, skew),
               _end.Convert(from, to, timezone, skew)
            );
        }

        /// <summary>
        /// Offsets the range by a specified amount.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <example>
        /// Start = 11/4/2009 10:00AM
        /// End   = 11/4/2009 5:00PM
        /// offset(TimeSpan.FromMinutes(30)) would give the following result:
        /// Start = 11/4/2009 10:30AM
        /// End   = 11/4/2009 5:30PM
        /// </example>
        /// <returns>A new offset <see cref="DateTimeRange"/>.</returns>
        public DateTimeRange Offset(TimeSpan offset)
        {
            // AddSafe is used on both ends, so shifting near the DateTime limits does not throw.
            return new DateTimeRange(_start.AddSafe(offset), _end.AddSafe(offset));
        }
        /// <summary>
        /// Expands the range by a specified amount.
        /// </summary>
        /// <param name="amount">The amount to expand the range by.</param>
        /// <example>
        /// TimeSpan duration = myRange.Duration from valid range
        /// myRange.Expand(duration * -0.10) would shrink the range by 10%
        /// </example>
        /// <returns>
        /// A new expanded <see cref="DateTimeRange"/>. If the amount is
        /// negative and the range is not large enough to hold the new range, <c>Empty</c> is returned.
        /// </returns>
        public DateTimeRange Expand(TimeSpan amount)
        {
            // Half the amount goes to each end; with an odd tick count one tick is lost to integer
            // division.
            long halfAmount = amount.Ticks / 2;
            if (amount < TimeSpan.Zero)
            {
                // Shrinking by more than the duration gives Empty instead of a reversed range.
                if (this.Duration.Ticks < Math.Abs(amount.Ticks))
                    return DateTimeRange.Empty;

                // halfAmount is negative here, so start moves forward and end moves back; Kind is
                // kept on both ends.
                return new DateTimeRange(
                    new DateTime(this._start.Ticks - halfAmount, this._start.Kind),
                    new DateTime(this._end.Ticks + halfAmount, this._end.Kind));
            }

            long startValue = this._start.Ticks - halfAmount;
            long endValue = this._end.Ticks + halfAmount;

            // Growth is clamped to the valid DateTime tick range so the constructor never throws.
            if (startValue < DateTime.MinValue.Ticks)
                startValue = DateTime.MinValue.Ticks;

            if (endValue > DateTime.MaxValue.Ticks)
                endValue = DateTime.MaxValue.Ticks;

            return new DateTimeRange(new DateTime(startValue, this._start.Kind), new DateTime(endValue, this._end.Kind));
        }
        /// <summary>
        /// Expands the range by a specified amount, with a specified anchor point.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="anchor">The anchor point.</param>
        /// <returns></returns>
        public DateTimeRange Expand(TimeSpan amount, DateTime anchor)
        {
            // A zero amount returns early, which also avoids dividing by a zero duration later
            // when nothing is to change.
            if (amount == TimeSpan.Zero)
                return this;

            long targetDurationTicks = 0;
            long amountTicks = amount.Ticks;
            long offsetToAnchorTicks = anchor.Subtract(this._start).Ticks;
            long durationTicks = this.Duration.Ticks;
            if (amountTicks > 0)
            {
                // An amount that would overflow the TimeSpan range returns Max instead of
                // wrapping.
                if (Math.Abs(amountTicks) >= Math.Abs(TimeSpan.MaxValue.Ticks - durationTicks))
                    return DateTimeRange.Max; // would produce an unbounded range.

                targetDurationTicks = durationTicks + amountTicks;
            }
            else
            {
                if (Math.Abs(amountTicks) >= Math.Abs(TimeSpan.MinValue.Ticks + durationTicks))
                    return DateTimeRange.Empty; // won't produce a valid duration.

                targetDurationTicks = durationTicks + amountTicks;
            }
            // A shrink that leaves no positive duration gives Empty.
            if (targetDurationTicks <= 0)
                return DateTimeRange.Empty;

            // calculate the anchors new offset from start; a zero-length range has no proportion
            // to keep, so its start stays where it is.
            double ratio = durationTicks == 0 ? 1 : (double)targetDurationTicks / (double)durationTicks;
            // The anchor keeps its relative position: its offset from start is scaled by the
            // new/old duration ratio. Example: range 0..100, anchor at 25, target 200 gives ratio
            // 2, so the new start is 25 - 50 = -25 and end 175.
            long a = (long)((double)anchor.Ticks - ((double)offsetToAnchorTicks * ratio));
            long b = (a + targetDurationTicks);

            // clamp a (start) and b (end) to valid DateTime ranges...
            if (a < DateTime.MinValue.Ticks)
                a = DateTime.MinValue.Ticks;
            else if (a > DateTime.MaxValue.Ticks)
                a = DateTime.MaxValue.Ticks;
            if (b < DateTime.MinValue.Ticks)
                b = DateTime.MinValue.Ticks;
            else if (b > DateTime.MaxValue.Ticks)
                b = DateTime.MaxValue.Ticks;


            return new DateTimeRange(new DateTime(a, this._start.Kind), new DateTime(b, this._end.Kind));
        }
        /// <summary>
        /// Expands the specified percentage.
        /// </summary>
        /// <param name="percentage">The percentage.</param>
        /// <returns>A new expanded <see cref="DateTimeRange"/>.</returns>
        public DateTimeRange Expand(double percentage)
        {
            // percentage is a factor on the duration: 1.5 grows the range by half, 0.5 halves it.
            long targetDurationTicks = (long)((double)this._duration.Ticks * percentage);
            return this.Expand(new TimeSpan(targetDurationTicks - this._duration.Ticks));
        }
        /// <summary>
        /// Expands the specified percentage with respect to the anchor point.
        /// </summary>
        /// <param name="percentage">The percentage.</param>
        /// <param name="anchor">The anchor.</param>
        /// <returns>A new expanded <see cref="DateTimeRange"/>.</returns>
        public DateTimeRange Expand(double percentage, DateTime anchor)
        {
            long targetDurationTicks = (long)((double)this._duration.Ticks * percentage);
            return this.Expand(new TimeSpan(targetDurationTicks - this._duration.Ticks), anchor);
        }
        /// <summary>
        /// Calculates the ratio of where the specified DateTime falls within the range.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns>A ratio value of the specified time where 0.0 = start of range, 1.0 = end of range.</returns>
        public double Ratio(DateTime time)
        {
            // A zero-length range divides by zero and yields infinity or NaN; times outside the
            // range give values below 0 or above 1.
            return (double)(time.Ticks - this.Start.Ticks) / (double)this._duration.Ticks;
        }
        /// <summary>
        /// Splits the specified count.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public DateTimeRange[] Split(int count)
        {
            return this.Split(count, TimeSpan.Zero);
        }

        /// <summary>
        /// Counts whole or partial hours from start to end, then splits evenly into that many
        /// parts; a range of one hour or less is returned unchanged.
        /// </summary>
        public DateTimeRange[] SplitByHours()
        {
            int count = 0;
            for (var d = _start; d < _end; d = d.AddHours(1))
            {
                ++count;
            }

            if (count > 1) return Split(count);
            return new[] { this };
        }

        /// <summary>
        /// Splits the range into a specified number of child ranges, separated by a given margin of DateTime.
        /// </summary>
        /// <param name="count">The number of child ranges to split the range into.</param>
        /// <param name="margin">The margin between each child range.</param>
        /// <returns></returns>
        public DateTimeRange[] Split(int count, TimeSpan margin)
        {
            int index = 0;
            DateTime start, end;

            // A non-positive count returns an empty array; a negative margin is treated as zero.
            if (count <= 0)
                return new DateTimeRange[0];
            if (margin < TimeSpan.Zero)
                margin = TimeSpan.Zero;
            // Margins at both ends and between each child must fit, which needs count + 1 margins;
            // if not, nothing is returned.
            if (margin.Ticks > _duration.Ticks / (count + 1))
                return new DateTimeRange[0];

            // Example: 10 hours, count 4, margin 30 minutes gives 10h - 5 x 30m = 7.5h, so each
            // child is 1h52m30s.
            TimeSpan availDuration = new TimeSpan(_duration.Ticks - ((count + 1) * margin.Ticks));
            TimeSpan eachDuration = new TimeSpan(availDuration.Ticks / count);
            DateTimeRange[] results = new DateTimeRange[count];

            // The loop stops early if rounding pushes start past end, so trailing array slots can
            // stay at the default value.
            for (start = _start.AddSafe(margin), end = _end.SubtractSafe(margin);
                 start < end && index < count;
                 index++)
            {
                results[index] = new DateTimeRange(start, start.AddSafe(eachDuration));
                start = results[index]._end.AddSafe(margin);
            }

            return results;
        }

        /// <summary>
        /// Splits a <see cref="DateTimeRange"/> by aligning with specified boundary.
        /// </summary>
        /// <param name="alignStep">Step to adjust - if the align unit is weeks, then this value represents the number of weeks to add each split. Cannot be 0.</param>
        /// <param name="alignUnit">Component to align split to.</param>
        /// <returns>A new <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange[] Split(int alignStep, DateTimeComponent alignUnit)
        {
            return this.Split(alignStep, alignUnit, DateTimeBoundary.Exact, DateTimeBoundary.Exact);
        }
        /// <summary>
        /// Splits a <see cref="DateTimeRange"/> by aligning with specified boundary.
        /// </summary>
        /// <param name="alignStep">Step to adjust - if the align unit is weeks, then this value represents the number of weeks to add each split. Cannot be 0.</param>
        /// <param name="alignUnit">Component to align split to.</param>
        /// <param name="startBoundary">Where the initial range splits should occur.</param>
        /// <param name="endBoundary">Where the last range split should occur.</param>
        /// <returns>A new <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange[] Split(int alignStep, DateTimeComponent alignUnit, DateTimeBoundary startBoundary, DateTimeBoundary endBoundary)
        {
            // alignStep is made positive, so a negative step acts like its absolute value; only
            // zero is rejected.
            if (alignStep == 0)
                throw new ArgumentException("alignStep must be greater than zero", "alignStep");
            alignStep = Math.Abs(alignStep);

            List<DateTimeRange> results = new List<DateTimeRange>();
            DateTime spanStart = this._start;
            DateTime spanEnd = this._end;

            DateTime compare = this._start.Floor(alignStep, alignUnit);
            // Inside moves an unaligned start up to the next boundary; Outside moves it down to
            // the previous one; Exact keeps the real start.
            if (startBoundary == DateTimeBoundary.Inside)
            {
                if (this._start > compare)
                    spanStart = compare.Offset(alignStep, alignUnit);
            }
            else if (startBoundary == DateTimeBoundary.Outside)
                spanStart = compare;

            compare = this._end.Floor(alignStep, alignUnit);
            // For the end, Inside moves down to the boundary and Outside moves up to the next one;
            // Exact keeps the real end.
            if (endBoundary == DateTimeBoundary.Inside)
                spanEnd = compare;
            else if (endBoundary == DateTimeBoundary.Outside)
            {
                if (this._end > compare)
                    spanEnd = compare.Offset(alignStep, alignUnit);
            }


            DateTime stop = this._start.Ceiling(alignStep, alignUnit);
            // If the start is already on a boundary, Ceiling returns the start itself, so one more
            // step avoids a zero-length first piece.
            if (spanStart == stop)
                stop = stop.Offset(alignStep, alignUnit);
            DateTimeRange last = DateTimeRange.Empty;
            // Each loop emits one aligned piece; every piece starts where the previous one ended,
            // so the pieces tile without gaps.
            while (stop <= spanEnd)
            {
                last = new DateTimeRange(spanStart, stop);
                results.Add(last);
                spanStart = stop;
                stop = stop.Offset(alignStep, alignUnit);
            }

            // A trailing part shorter than one step is added only if at least one full piece was
            // produced; a range shorter than one step gives an empty array.
            if (!last.IsEmpty)
            {
                if (last.End < spanEnd)
                {
                    results.Add(new DateTimeRange(last.End, spanEnd));
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Splits a <see cref="DateTimeRange"/> using a collection of <see cref="DateTimeRangeScale"/> objects, testing from greatest to smallest.
        /// </summary>
        /// <param name="scales">An ordered collection of <see cref="DateTimeRangeScale"/> objects, from greatest to smallest.</param>
        /// <param name="scale">The resulting <see cref="DateTimeRangeScale"/> applied.</param>
        /// <returns>A new collection of <see cref="DateTimeRange"/> objects representing the split.</returns>
        public DateTimeRange[] Split(IEnumerable<DateTimeRangeScale> scales, out DateTimeRangeScale scale)
        {
            return this.Split(scales, DateTimeBoundary.Exact, DateTimeBoundary.Exact, out scale);
        }
        /// <summary>
        /// Splits a <see cref="DateTimeRange"/> using a collection of <see cref="DateTimeRangeScale"/> objects, testing from greatest to smallest.
        /// </summary>
        /// <param name="scales">An ordered collection of <see cref="DateTimeRangeScale"/> objects, from greatest to smallest.</param>
        /// <param name="scale">The resulting <see cref="DateTimeRangeScale"/> applied.</param>
        /// <param name="startBoundary">Where the initial range splits should occur.</param>
        /// <param name="endBoundary">Where the last range split should occur.</param>
        /// <returns>A new collection of <see cref="DateTimeRange"/> objects representing the split.</returns>
        public DateTimeRange[] Split(IEnumerable<DateTimeRangeScale> scales, DateTimeBoundary startBoundary, DateTimeBoundary endBoundary, out DateTimeRangeScale scale)
        {
            scale = null;
            // The first scale whose threshold the range does not reach is chosen, so scales must
            // be ordered from greatest to smallest.
            foreach (DateTimeRangeScale testScale in scales)
            {
                if (!testScale.IsThresholdExceeded(this))
                {
                    scale = testScale;
                    break;
                }
            }
            if (scale == null)
                return new DateTimeRange[0];

            // A range shorter than one scale step is returned whole, and the out scale is reset to
            // null to show no split was done.
            if (this.Duration < scale.ScaleDuration)
            {
                scale = null;
                return new[] { this };
            }

            return this.Split(scale.ScaleDiscreteDuration, scale.ScaleDiscreteUnits, startBoundary, endBoundary);
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public DateTimeRange Clone()
        {
            return new DateTimeRange(this.Start, this.End);
        }
        /// <summary>
        /// Compares the two specified DateTimeRange objects for sorting, using midpoint value.
        /// </summary>
        /// <param name="a">A first DateTimeRange object.</param>
        /// <param name="b">A second DateTimeRange object.</param>
        /// <returns><c>Greater than zero</c> if the midpoint of b is later than that of a; <c>Zero</c> if they are equal; <c>Less than zero</c> if the midpoint of b is earlier than that of a</returns>
        public static int Compare(DateTimeRange a, DateTimeRange b)
        {
            long av = a._mid.Ticks;
            long bv = b._mid.Ticks;
            int sign = 0;
            long distance = Math.Abs(av - bv);
            if (bv > av)
                sign = 1;
            else if (bv < av)
                sign = -1;
            else
                sign = 0;

            // The tick difference is clamped to the int range because large gaps would overflow
            // the int result.
            long result = sign * distance;

            if (result > Int32.MaxValue)
                return Int32.MaxValue;
            if (result < Int32.MinValue)
                return Int32.MinValue;

            return (int)result;
        }
        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(DateTimeRange other)
        {
            return Compare(this, other);
        }
        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(object other)
        {
            try
            {
                DateTimeRange otherRange = (DateTimeRange)other;
                return Compare(this, otherRange);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is NullReferenceException)
            {
                // Any object that is not a DateTimeRange, null included, sorts as 1 rather than
                // throwing.
                return 1;
            }
        }
        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other)
        {
            if (other is DateTimeRange)
            {
                // The midpoint is derived from start and end, so comparing start and end already
                // decides equality.
                if (this.Duration != ((DateTimeRange)other).Duration)
                    return false;
                if (this.Start != ((DateTimeRange)other).Start)
                    return false;
                if (this.Midpoint != ((DateTimeRange)other).Midpoint)
                    return false;
                if (this.End != ((DateTimeRange)other).End)
                    return false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(DateTimeRange a, DateTimeRange b)
        {
            return a.Equals(b);
        }
        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(DateTimeRange a, DateTimeRange b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses only start and end ticks, which agrees with Equals.
            return string.Format("{0}{1}", this._start.Ticks, this._end.Ticks).GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Round-trip "O" format with a comma between the ends, the same form
            // DateTimeRangeTypeConverter parses back.
            return string.Format("{0:O},{1:O}", this.Start, this.End);
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public string ToString(string format)
        {
            return string.Format("{0} - {1}", this.Start.ToString(format), this.End.ToString(format));
        }
        /// <summary>
        /// Converts the value of the current <see cref="DateTimeRange"/> object to a local time.
        /// </summary>
        /// <returns>A new converted <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange ToLocalTime()
        {
            return new DateTimeRange(this._start.ToLocalTime(), this._end.ToLocalTime());
        }

        /// <summary>
        /// Converts a UTM date/time to local time using the specified TZ/DST offsets.
        /// </summary>
        /// <param name="timezoneBias">The TZ offset.</param>
        /// <param name="daylightBias">The DST offset.</param>
        /// <returns>A new converted <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange ToLocalTime(int timezoneBias, int daylightBias)
        {
            return new DateTimeRange(this._start.ToLocalTime(timezoneBias, daylightBias), this._end.ToLocalTime(timezoneBias, daylightBias));
        }

        /// <summary>
        /// Converts the value of the current <see cref="DateTimeRange"/> object to Coordinated Universal Time (UTC).
        /// </summary>
        /// <returns>A new converted <see cref="DateTimeRange"/> object.</returns>
        public DateTimeRange ToUniversalTime()
        {
            return new DateTimeRange(this._start.ToUniversalTime(), this._end.ToUniversalTime());
        }
    }
}
