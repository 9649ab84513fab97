/*
 * Extension helpers for DateTime that clamp to DateTime.MinValue or MaxValue instead of throwing.
 * They cover truncating and rounding to calendar components, shifting by components, converting
 * between time zones and between client and server clock frames, comparing by component, and
 * mapping times to and from pixel offsets. Floor is the core: Ceiling adds one unit or uses Offset
 * on a Floor result, and Round picks whichever of Floor and Ceiling is nearer. Conversions that
 * apply a clock skew go through AddSafe and SubtractSafe, so a large skew clamps instead of
 * throwing. Culture lookups fall back from the UI culture to the current culture, then to the
 * invariant culture.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
namespace System {
	
	[Guid( "434040D6-10E7-4162-B5F9-4C55ABE1A075" )]
	public static class DateTimeExtensions {
		/// <summary>
		/// Fixed durations, created once when the type is initialized and never reassigned.
		/// </summary>
		public static readonly TimeSpan DURATION_1sec   = TimeSpan.FromSeconds(1         );
		public static readonly TimeSpan DURATION_5sec   = TimeSpan.FromSeconds(5         );
		public static readonly TimeSpan DURATION_10sec  = TimeSpan.FromSeconds(10        );
		public static readonly TimeSpan DURATION_15sec  = TimeSpan.FromSeconds(15        );
		public static readonly TimeSpan DURATION_20sec  = TimeSpan.FromSeconds(20        );
		public static readonly TimeSpan DURATION_30sec  = TimeSpan.FromSeconds(30        );
		public static readonly TimeSpan DURATION_1min   = TimeSpan.FromMinutes(1         );
		public static readonly TimeSpan DURATION_5min   = TimeSpan.FromMinutes(5         );
		public static readonly TimeSpan DURATION_10min  = TimeSpan.FromMinutes(10        );
		public static readonly TimeSpan DURATION_15min  = TimeSpan.FromMinutes(15        );
		public static readonly TimeSpan DURATION_20min  = TimeSpan.FromMinutes(20        );
		public static readonly TimeSpan DURATION_30min  = TimeSpan.FromMinutes(30        );
		public static readonly TimeSpan DURATION_1hr    = TimeSpan.FromHours  (1         );
		public static readonly TimeSpan DURATION_6hr    = TimeSpan.FromHours  (6         );
		public static readonly TimeSpan DURATION_12hr   = TimeSpan.FromHours  (12        );
		public static readonly TimeSpan DURATION_1d     = TimeSpan.FromDays   (1         );
		public static readonly TimeSpan DURATION_2d     = TimeSpan.FromDays   (2         );
		public static readonly TimeSpan DURATION_7d     = TimeSpan.FromDays   (7         );
		/// <summary>
		/// The calendar-like durations are fixed day counts: a month is 30 days, three months 91,
		/// six months 182 and a year 365. They ignore real month lengths and leap days.
		/// </summary>
		public static readonly TimeSpan DURATION_1mon   = TimeSpan.FromDays   (1 *   30  );
		public static readonly TimeSpan DURATION_2mon   = TimeSpan.FromDays   (2 *   30  );
		public static readonly TimeSpan DURATION_3mon   = TimeSpan.FromDays   (91        );
		public static readonly TimeSpan DURATION_6mon   = TimeSpan.FromDays   (182       );
		public static readonly TimeSpan DURATION_1yr    = TimeSpan.FromDays   (1 *  365  );
		public static readonly TimeSpan DURATION_5yr    = TimeSpan.FromDays   (5 *  365  );
		public static readonly TimeSpan DURATION_10yr   = TimeSpan.FromDays   (10*  365  );
		public static readonly TimeSpan DURATION_100yr  = TimeSpan.FromDays   (100* 365  );
		/// <summary>
        /// Safe version of AddTicks that will never throw an exception on account
        /// of overflow or underflow and just peg instead to DateTime's boundaries.
        /// </summary>
        public static DateTime AddSafe(this DateTime instance, TimeSpan value)
        {
            // Tests instance + value > MaxValue in rearranged form, so the sum is never computed
            // and cannot overflow. Example: with instance at MaxValue.Ticks - 10 and value at 11
            // ticks, 11 > 10, so the result is MaxValue.
            if (value.Ticks > DateTime.MaxValue.Ticks - instance.Ticks)
            {
                return DateTime.MaxValue;
            }
            else if (value.Ticks < -instance.Ticks)
            {
                // A negative value larger in magnitude than instance.Ticks would go below tick
                // zero. Since Ticks is never negative, -instance.Ticks cannot overflow.
                return DateTime.MinValue;
            }
            else
            {
                // AddTicks keeps the instance's Kind.
                return instance.AddTicks(value.Ticks);
            }            
        }

        /// <summary>
        /// Safe version of subtract that returns DateTime instead of TimeSpan and
        /// will never throw an exception on account of overflow or underflow and
        /// just pegs instead to DateTime's range.
        /// </summary>
        public static DateTime SubtractSafe(this DateTime instance, TimeSpan value)
        {
            // Subtracting more ticks than the instance holds would go below tick zero, so the
            // result pegs to the minimum.
            if (instance.Ticks < value.Ticks)
            {
                return DateTime.MinValue;
            }
            else if (instance.Ticks - DateTime.MaxValue.Ticks > value.Ticks)
            {
                // Rearranged form of instance - value > MaxValue, which can only hold for a
                // negative value. Example: instance at MaxValue.Ticks - 5 and value -6 gives -5 >
                // -6, so the result is MaxValue.
                return DateTime.MaxValue;
            }
            else
            {
                // Built from raw ticks so the original Kind carries over.
                return new DateTime(instance.Ticks - value.Ticks, instance.Kind);
            }
        }

        /// <summary>
        /// Delegates directly to DateTime.Subtract, so this overload returns the plain difference
        /// with no clamping.
        /// </summary>
        public static TimeSpan SubtractSafe(this DateTime instance, DateTime value)
        {
            return instance.Subtract(value);
        }

        /// <summary>
        /// Clamps into the inclusive range from bounds.Start to bounds.End; a value equal to either
        /// bound is returned unchanged.
        /// </summary>
        public static DateTime Constrain(this DateTime instance, DateTimeRange bounds)
        {
            if (instance < bounds.Start)
            {
                return bounds.Start;
            }
            else if (instance > bounds.End)
            {
                return bounds.End;
            }
            else
            {
                return instance;
            }
        }

        /// <summary>
        /// Truncates to the start of the given component and keeps Kind. For example, 1987-06-15
        /// 10:37 gives 1900-01-01 for Century, 1980-01-01 for Decade and 1987-06-01 for Month.
        /// Components without a case come back unchanged, and any constructor failure yields
        /// MinValue.
        /// </summary>
        public static DateTime Floor(this DateTime instance, DateTimeComponent component)
        {
            try
            {
                switch (component)
                {
                    case DateTimeComponent.Century:
                        // Math.Max keeps years 1 to 99 from rounding down to year 0, which
                        // DateTime rejects; for example, year 57 floors to year 1 for both Century
                        // and Decade.
                        return new DateTime(Math.Max(1, instance.Year - instance.Year % 100), 1, 1, 0, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Decade:
                        return new DateTime(Math.Max(1, instance.Year - instance.Year % 10), 1, 1, 0, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Year:
                        return new DateTime(instance.Year, 1, 1, 0, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Month:
                        return new DateTime(instance.Year, instance.Month, 1, 0, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Day:
                        return new DateTime(instance.Year, instance.Month, instance.Day, 0, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Hour:
                        return new DateTime(instance.Year, instance.Month, instance.Day, instance.Hour, 0, 0, 0, instance.Kind);
                    case DateTimeComponent.Minute:
                        return new DateTime(instance.Year, instance.Month, instance.Day, instance.Hour, instance.Minute, 0, 0, instance.Kind);
                    case DateTimeComponent.Second:
                        return new DateTime(instance.Year, instance.Month, instance.Day, instance.Hour, instance.Minute, instance.Second, 0, instance.Kind);
                    case DateTimeComponent.Millisecond:
                        // Rebuilding from whole milliseconds drops the sub-millisecond ticks.
                        return new DateTime(instance.Year, instance.Month, instance.Day, instance.Hour, instance.Minute, instance.Second,
                            instance.Millisecond,
                            instance.Kind);

                    default: return instance;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
            catch (OverflowException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Floors to a multiple of value units of the component. Each branch chooses its own
        /// alignment anchor: the century start, the culture's first day of week, or year
        /// remainders. Failures return MinValue.
        /// </summary>
        public static DateTime Floor(this DateTime instance, int value, DateTimeComponent component)
        {
            try
            {
                // The sign of value is ignored. Values 0 and 1 both mean a single-unit floor, so
                // the modulo below never divides by one unit count of zero.
                value = Math.Abs(value);

                if (value <= 1)
                {
                    return Floor(instance, component);
                }

                // Components whose enum value is below Month's take the span-based path. It
                // measures the time elapsed since the century start and removes the remainder
                // modulo value fixed-length units taken from GetTimeSpan. Example: Minute with
                // value 15 at 10:37:20. The century starts at midnight, so the remainder is 7m20s
                // and the result is 10:30:00.
                if ((int)component < (int)DateTimeComponent.Month)
                {
                    DateTime unit = Floor(instance, DateTimeComponent.Century);
                    TimeSpan diff = SubtractSafe(instance, unit);
                    TimeSpan span = GetTimeSpan(component, value);

                    return instance.AddTicks(-(diff.Ticks % span.Ticks));
                }

                if (component == DateTimeComponent.Day)
                {                    
                    // The Day path aligns to the week start of the current culture instead of the
                    // century.
                    DateTime flat = DateTimeExtensions.Floor(instance, DateTimeComponent.Day);
                    DayOfWeek weekStart = DateTimeExtensions.GetCurrentDateTimeFormat().FirstDayOfWeek;

                    int diff = 0;

                    if (flat.DayOfWeek != weekStart)
                    {
                        // Days since the week start, reduced modulo value. Example: with a Sunday
                        // week start, a Thursday is 4 days in. For value 2 the result is 4 % 2 =
                        // 0, so Thursday stays; for value 3 the result is 1, so it moves back to
                        // Wednesday.
                        diff = (((int)instance.DayOfWeek - (int)weekStart + 7) % 7) % value;
                    }

                    return flat.AddDays(-diff);
                }

                if (component == DateTimeComponent.Month)
                {
                    DateTime unit = Floor(instance, DateTimeComponent.Century);

                    // Months elapsed since the century start. Example: August 2023 from January
                    // 2000 is 12*23 + 7 = 283. For value 3 this gives 3*(283/3) = 282, so the
                    // result lands on July 2023, and quarters align to Jan, Apr, Jul and Oct.
                    int diff = 12 * (instance.Year - unit.Year) + instance.Month - 1;

                    return unit.AddMonths(value * (diff / value));
                }

                if (component == DateTimeComponent.Year)
                {
                    int diff = 0;

                    // Year multiples use fixed steps: values 2 to 4 align to even years, 5 to 9 to
                    // multiples of 5, and 10 or more to multiples of 10. For example, 2023 with
                    // value 3 has diff 1 and floors to 2022.
                    if (value < 5)
                    {
                        diff = instance.Year % 2;
                    }
                    else if (value >= 10)
                    {
                        diff = instance.Year % 10;
                    }
                    else
                    {
                        diff = instance.Year % 5;
                    }

                    return Floor(instance, DateTimeComponent.Year).AddYears(-diff);
                }               

                // Components not handled above fall back to the single-unit floor and ignore
                // value.
                return Floor(instance, component);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
            catch (OverflowException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Adds one unit to the floor, so an already aligned value still moves a full unit. For
        /// example, 10:00:00 with Hour gives 11:00:00. Overflow past the last representable date
        /// yields MaxValue.
        /// </summary>
        public static DateTime Ceiling(this DateTime instance, DateTimeComponent component)
        {
            try
            {
                switch (component)
                {
                    case DateTimeComponent.Century: return Floor(instance, DateTimeComponent.Century).AddYears(100);
                    case DateTimeComponent.Decade: return Floor(instance, DateTimeComponent.Decade).AddYears(10);
                    case DateTimeComponent.Year: return Floor(instance, DateTimeComponent.Year).AddYears(1);
                    case DateTimeComponent.Month: return Floor(instance, DateTimeComponent.Month).AddMonths(1);
                    case DateTimeComponent.Day: return Floor(instance, DateTimeComponent.Day).AddDays(1);
                    case DateTimeComponent.Hour: return Floor(instance, DateTimeComponent.Hour).AddHours(1);
                    case DateTimeComponent.Minute: return Floor(instance, DateTimeComponent.Minute).AddMinutes(1);
                    case DateTimeComponent.Second: return Floor(instance, DateTimeComponent.Second).AddSeconds(1);
                    case DateTimeComponent.Millisecond: return Floor(instance, DateTimeComponent.Millisecond).AddMilliseconds(1);
                    
                    default: return instance;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MaxValue;
            }
            catch (OverflowException)
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Floors to the value-unit multiple, then steps forward by value units. Example: 10:37
        /// with Minute and 15 floors to 10:30, then Offset gives 10:45. Offset already clamps its
        /// own out-of-range results.
        /// </summary>
        public static DateTime Ceiling(this DateTime instance, int value, DateTimeComponent component)
        {
            try
            {
                value = Math.Abs(value);

                return Floor(instance, value, component).Offset(value, component);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MaxValue;
            }
            catch (OverflowException)
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Picks the nearer of Floor and Ceiling, and ties go to the floor. Example: 10:30:00 with
        /// Hour is 30 minutes from both 10:00 and 11:00, so it returns 10:00.
        /// </summary>
        public static DateTime Round(this DateTime instance, DateTimeComponent component)
        {
            DateTime floor = instance.Floor(component);
            DateTime ceiling = instance.Ceiling(component);

            TimeSpan diffFloor = instance.Subtract(floor);
            TimeSpan diffCeiling = ceiling.Subtract(instance);

            return (diffFloor <= diffCeiling) ? floor : ceiling;
        }

        /// <summary>
        /// Shifts by value whole units of the component. Decade and Century become 10 and 100
        /// years, and components without a case return the instance unchanged.
        /// </summary>
        public static DateTime Offset(this DateTime instance, int value, DateTimeComponent component)
        {
            try
            {
                switch (component)
                {
                    case DateTimeComponent.Year: return instance.AddYears(value);
                    case DateTimeComponent.Month: return instance.AddMonths(value);
                    case DateTimeComponent.Day: return instance.AddDays(value);
                    case DateTimeComponent.Hour: return instance.AddHours(value);
                    case DateTimeComponent.Minute: return instance.AddMinutes(value);
                    case DateTimeComponent.Second: return instance.AddSeconds(value);
                    case DateTimeComponent.Millisecond: return instance.AddMilliseconds(value);
                    case DateTimeComponent.Ticks: return instance.AddTicks(value);

                    case DateTimeComponent.Decade: return instance.AddYears(10 * value);
                    case DateTimeComponent.Century: return instance.AddYears(100 * value);

                    default: return instance;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // On out-of-range results, clamps in the direction of the shift. A zero shift
                // cannot overflow, so the instance comes back as is.
                if (value > 0) return     DateTime.MaxValue;
                if (value < 0) return     DateTime.MinValue;
                return         instance;
            }
        }

        /// <summary>
        /// Converts a component count into a fixed-length TimeSpan. Calendar units become days: a
        /// year is 365, a month 30, a decade 3650 and a century 36500. This approximation is the
        /// basis of Floor's span path.
        /// </summary>
        public static TimeSpan GetTimeSpan(this DateTimeComponent component, int value)
        {
            try
            {
                switch (component)
                {
                    case DateTimeComponent.Century: return new TimeSpan(36500 * value, 0, 0, 0, 0);
                    case DateTimeComponent.Decade: return new TimeSpan(3650 * value, 0, 0, 0, 0);
                    case DateTimeComponent.Year: return new TimeSpan(365 * value, 0, 0, 0, 0);
                    case DateTimeComponent.Month: return new TimeSpan(30 * value, 0, 0, 0, 0);
                    case DateTimeComponent.Day: return new TimeSpan(value, 0, 0, 0, 0);
                    case DateTimeComponent.Hour: return new TimeSpan(0, value, 0, 0, 0);
                    case DateTimeComponent.Minute: return new TimeSpan(0, 0, value, 0, 0);
                    case DateTimeComponent.Second: return new TimeSpan(0, 0, 0, value, 0);
                    case DateTimeComponent.Millisecond: return new TimeSpan(0, 0, 0, 0, value);
                }
            }
            catch (OverflowException)
            {
                // Constructor overflow saturates to the TimeSpan extreme with the same sign as
                // value.
                if (value > 0) return TimeSpan.MaxValue;
                if (value < 0) return TimeSpan.MinValue;
            }
            catch (ArgumentOutOfRangeException)
            {
                if (value > 0) return TimeSpan.MaxValue;
                if (value < 0) return TimeSpan.MinValue;
            }

            // Reached for components with no case, such as Ticks, and for a failed construction
            // when value is 0.
            return TimeSpan.Zero;
        }
		
		// COMPARE

        public static DateTime Min(DateTime a, DateTime b)
        {
            // DateTime.Compare looks only at ticks and ignores Kind. When the two are equal, b is
            // returned.
            return DateTime.Compare(a, b) < 0 ? a : b;
        }

        public static DateTime Max(DateTime a, DateTime b)
        {
            // As in Min, equal instants return b.
            return DateTime.Compare(a, b) > 0 ? a : b;
        }

        public static TimeSpan GetUtcOffset(this DateTime dateTime, String timeZoneId)
        {
            // Throws from the lookup when the id is unknown to the system.
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            DateTime zoneDateTime = dateTime;

            // Utc and Unspecified values are treated as UTC and moved into the zone first. Local
            // values are passed straight through, because ConvertTimeFromUtc rejects Local kind.
            if (dateTime.Kind != DateTimeKind.Local)
            {
                zoneDateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZoneInfo);
            }

            return timeZoneInfo.GetUtcOffset(zoneDateTime);
        }

        /// <summary>
        /// Applies the javascript timezoneBias and daylightBias to UTC DateTime
        /// to produce a local DateTime -
        /// instead of assigning the .Kind property of date without moving the date object to match local time.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="timezoneBias"></param>
        /// <param name="daylightBias"></param>
        /// <returns></returns>
        public static DateTime ToLocalTime(this DateTime instance, int timezoneBias, int daylightBias)
        {
            // Shifts the clock by the sum of both biases in minutes, then stamps the result as
            // Local. Example: 12:00 with biases 120 and 60 gives 15:00 Local.
            return new DateTime(instance.AddMinutes(timezoneBias + daylightBias).Ticks, DateTimeKind.Local);
        }

        // CONVERT

        public static DateTime Convert(this DateTime instance, TimeZoneInfo timezone)
        {
            // A null zone means the machine's local zone. ConvertTime reads the source zone from
            // the instance's Kind.
            if (timezone == null) timezone = TimeZoneInfo.Local;

            return TimeZoneInfo.ConvertTime(instance, timezone);
        }

        public static DateTime Convert(this DateTime instance, TimeZoneInfo from, TimeZoneInfo to)
        {
            // Either zone left null defaults to the machine's local zone.
            if (from == null) from = TimeZoneInfo.Local;
            if (to == null) to = TimeZoneInfo.Local;

            return TimeZoneInfo.ConvertTime(instance, from, to);
        }

        public static DateTime Convert(this DateTime instance, RelativeDateTimeKind from, RelativeDateTimeKind to)
        {
            // Defaults to the machine's local zone as the server zone and applies no skew.
            return Convert(instance, from, to, TimeZoneInfo.Local, TimeSpan.Zero);
        }

        public static DateTime Convert(this DateTime instance, RelativeDateTimeKind from, RelativeDateTimeKind to, TimeZoneInfo timezone)
        {
            // Same conversion as the full overload, with no skew.
            return Convert(instance, from, to, timezone, TimeSpan.Zero);
        }

        /// <summary>
        /// Moves a value between client and server frames. Skew is the client clock minus the
        /// server clock, and it is only applied when crossing between the client and server sides.
        /// The result's Kind is stamped to match the target frame.
        /// </summary>
        public static DateTime Convert(this DateTime instance, RelativeDateTimeKind from, RelativeDateTimeKind to, TimeZoneInfo timezone, TimeSpan skew) 
        {
            // Identical frames return the instance unchanged, with no skew applied and the
            // original Kind kept.
            if (from == to) return instance;

            if (timezone == null)
                timezone = TimeZoneInfo.Local;

            // Both UTC frames map to UTC, ClientLocal maps to the machine's local zone, and
            // ServerLocal maps to the supplied zone.
            TimeZoneInfo zfrom = TimeZoneInfo.Utc;
            switch (from)
            {
                case RelativeDateTimeKind.ClientUtc: zfrom = TimeZoneInfo.Utc;   break;
                case RelativeDateTimeKind.ClientLocal: zfrom = TimeZoneInfo.Local; break;
                case RelativeDateTimeKind.ServerUtc: zfrom = TimeZoneInfo.Utc;   break;
                case RelativeDateTimeKind.ServerLocal: zfrom = timezone; break;
            }

            TimeZoneInfo zto = TimeZoneInfo.Utc;
            switch (to)
            {
                case RelativeDateTimeKind.ClientUtc: zto = TimeZoneInfo.Utc; break;
                case RelativeDateTimeKind.ClientLocal: zto = TimeZoneInfo.Local; break;
                case RelativeDateTimeKind.ServerUtc: zto = TimeZoneInfo.Utc; break;
                case RelativeDateTimeKind.ServerLocal: zto = timezone; break;
            }

            // Resetting Kind to Unspecified avoids the ArgumentException that ConvertTime raises
            // when a Local or Utc kind disagrees with the source zone.
            DateTime result = new DateTime(instance.Ticks, DateTimeKind.Unspecified);

            // Going from server to client adds the skew. For example, with a skew of +5 min, 12:00
            // ServerUtc becomes 12:05 ClientUtc. AddSafe clamps instead of throwing.
            if (from == RelativeDateTimeKind.ServerUtc || from == RelativeDateTimeKind.ServerLocal)
            {
                if (to == RelativeDateTimeKind.ClientUtc || to == RelativeDateTimeKind.ClientLocal)
                {
                    result = result.AddSafe(skew);
                }
            }

            if (from == RelativeDateTimeKind.ClientUtc || from == RelativeDateTimeKind.ClientLocal)
            {
                if (to == RelativeDateTimeKind.ServerUtc || to == RelativeDateTimeKind.ServerLocal)
                {
                    // The reverse direction removes the skew, and SubtractSafe clamps at the
                    // DateTime range.
                    result = result.SubtractSafe(skew);
                }
            }

            DateTime converted = TimeZoneInfo.ConvertTime(result, zfrom, zto);

            // The converted ticks are relabelled so that Kind agrees with the target frame.
            if ((to == RelativeDateTimeKind.ClientUtc) ||
                (to == RelativeDateTimeKind.ServerUtc))
            {
                return new DateTime(converted.Ticks, DateTimeKind.Utc);
            }
            else if ((to == RelativeDateTimeKind.ClientLocal) ||
                     (to == RelativeDateTimeKind.ServerLocal))
            {
                return new DateTime(converted.Ticks, DateTimeKind.Local);
            }
            else
            {
                return converted;
            }
        }

        // COMPARE

        public static int CompareByYear(this DateTime a, DateTime b)
        {
            // Positive when b falls in a later calendar year; months and days are ignored.
            return b.Year - a.Year;
        }

        public static int CompareByMonth(this DateTime a, DateTime b)
        {
            // Difference in calendar months. Example: a = 2023-11 and b = 2024-02 give 24290 -
            // 24287 = 3.
            return (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month);
        }

        public static int CompareByDate(this DateTime a, DateTime b)
        {
            // Whole days from a to b, floored. Example: b 1.5 days before a gives -2.
            return (int)Math.Floor((b - a).TotalDays);
        }

        public static int CompareByHour(this DateTime a, DateTime b)
        {
            // Floored hour count from a to b; negative when b is earlier.
            return (int)Math.Floor((b - a).TotalHours);
        }

        public static int CompareByMinute(this DateTime a, DateTime b)
        {
            return (int)Math.Floor((b - a).TotalMinutes);
        }

        public static int CompareBySecond(this DateTime a, DateTime b)
        {
            return (int)Math.Floor((b - a).TotalSeconds);
        }

        public static int CompareByTime(this DateTime a, DateTime b)
        {
            // Compares time of day only, in seconds, ignoring the date and milliseconds. Example:
            // 23:00 against 01:00 gives -79200.
            return (int)(new DateTime(1, 1, 1, b.Hour, b.Minute, b.Second) - new DateTime(1, 1, 1, a.Hour, a.Minute, a.Second)).TotalSeconds;
        }

        public static bool IsClose(this DateTime a, DateTime b, long epsilon)
        {
            // Strict comparison in ticks, so an epsilon of 0 is never satisfied. The sign of
            // epsilon is ignored.
            return Math.Abs(a.Ticks - b.Ticks) < Math.Abs(epsilon);
        }

        /// <summary>
        /// Returns the first non-null format from the UI culture, then the current culture, then
        /// the invariant culture.
        /// </summary>
        public static DateTimeFormatInfo GetCurrentDateTimeFormat()
        {
            DateTimeFormatInfo format = null;
            CultureInfo info = null;

            info = CultureInfo.CurrentUICulture;
            if (info != null)
            {
                format = info.DateTimeFormat;
                if (format != null) return format;
            }

            info = CultureInfo.CurrentCulture;
            if (info != null)
            {
                format = info.DateTimeFormat;
                if (format != null) return format;
            }

            info = CultureInfo.InvariantCulture;
            if (info != null)
            {
                format = info.DateTimeFormat;
                if (format != null) return format;
            }

            // Final fallback if every culture lookup comes back null.
            return DateTimeFormatInfo.InvariantInfo;
        }

        /// <summary>
        /// Same fallback chain as GetCurrentDateTimeFormat, but for the calendar.
        /// </summary>
        public static Calendar GetCurrentCalendar()
        {
            Calendar calendar = null;
            CultureInfo info = null;

            info = CultureInfo.CurrentUICulture;
            if (info != null)
            {
                calendar = info.Calendar;
                if (calendar != null) return calendar;
            }

            info = CultureInfo.CurrentCulture;
            if (info != null)
            {
                calendar = info.Calendar;
                if (calendar != null) return calendar;
            }

            info = CultureInfo.InvariantCulture;
            if (info != null)
            {
                calendar = info.Calendar;
                if (calendar != null) return calendar;
            }

            // A fresh Gregorian calendar is the last resort.
            return new GregorianCalendar();
        }

        /// <summary>
        /// Expands a standard format letter into the equivalent custom pattern of the current
        /// culture. Strings it does not recognise, including custom patterns, are returned
        /// unchanged.
        /// </summary>
        public static string GetCustomFormatString(string standardFormatString)
        {
            DateTimeFormatInfo culture = GetCurrentDateTimeFormat();

            if (culture == null) return "MM/dd/yyyy - HH:mm:ss";

            switch (standardFormatString)
            {
                case "d": return culture.ShortDatePattern;
                case "D": return culture.LongDatePattern;
                case "f": return string.Format("{0} {1}", culture.LongDatePattern, culture.ShortTimePattern);
                case "F": return culture.FullDateTimePattern;
                case "g": return string.Format("{0} {1}", culture.ShortDatePattern, culture.ShortTimePattern);
                case "G": return string.Format("{0} {1}", culture.ShortDatePattern, culture.LongTimePattern);
                // The "ht" key yields "ht" when the culture's short time pattern contains the
                // AM/PM designator "t", and otherwise yields the 24-hour "HH".
                case "ht": return culture.ShortTimePattern.Contains("t") ? "ht" : "HH";
                case "m": return culture.MonthDayPattern;
                case "M": return culture.MonthDayPattern;
                // The round-trip and sortable patterns are fixed and do not depend on culture.
                case "o": return "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
                case "r": return culture.RFC1123Pattern;
                case "R": return culture.RFC1123Pattern;
                case "s": return "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
                case "t": return culture.ShortTimePattern;
                case "T": return culture.LongTimePattern;
                case "u": return culture.UniversalSortableDateTimePattern;
                case "U": return culture.FullDateTimePattern;
                case "y": return culture.YearMonthPattern;
                case "Y": return culture.YearMonthPattern;
            }

            return standardFormatString;
        }
		
		/// <summary>
		/// Looks up a zone by id and falls back to the given timezone, which may be null, when the
		/// id is null or empty or when the lookup throws for any reason.
		/// </summary>
		public static TimeZoneInfo FindSystemTimeZoneByIdSafe(this TimeZoneInfo timezone, String id)
        {
            if (string.IsNullOrEmpty(id)) return timezone;

            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch
            {
                return timezone;
            }
        }

        /// <summary>
        /// Converts a pixel offset to a time, where scale is ticks per pixel. Example: with scale
        /// 10000 (1 ms per pixel), 250 pixels is 2,500,000 ticks, or 250 ms after zero.
        /// </summary>
        public static DateTime ToDateTime(double pixels, DateTime zero, double scale)
        {
            // A NaN scale cannot be mapped, so the origin is returned.
            if (Double.IsNaN(scale)) return zero;

            long distance = (long)Math.Round(scale * pixels);
            distance = Math.Max(Math.Min(distance, long.MaxValue), long.MinValue);

            // AddSafe pegs offsets that run past the DateTime range.
            return zero.AddSafe(new TimeSpan(distance));
        }

        /// <summary>
        /// Inverse of ToDateTime: returns the tick distance from zero divided by ticks per pixel. A
        /// NaN or zero scale yields NaN instead of dividing.
        /// </summary>
        public static double ToPixels(this DateTime time, DateTime zero, double scale)
        {
            if (Double.IsNaN(scale)) return Double.NaN;
            if (scale == 0) return Double.NaN;

            return (time.Ticks - zero.Ticks) / scale;
        }
	}
}
