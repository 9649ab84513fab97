/*
 * Extension methods that format a DateTime with milliseconds. They either use a fixed
 * month/day/year 12-hour layout or add '.fff' after the seconds in the current culture's patterns.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace garbenia.IA.InstallHelper
{
    public static class CustomActonExtensions
    {
        public static string ToShortDateMilliseconds(this DateTime d)
        {
            return d.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
        }

        public static string ToDateMilliseconds(this DateTime d)
        {
            var pattern = DateTimeFormatInfo.CurrentInfo.FullDateTimePattern;
            // Only patterns containing ':s' or ':ss' gain milliseconds. Other patterns pass
            // through unchanged.
            pattern = Regex.Replace(pattern, "(:ss|:s)", "$1.fff");
            return d.ToString(pattern);
        }

        public static string ToTimeMilliseconds(this DateTime d)
        {
            var pattern = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            pattern = Regex.Replace(pattern, "(:ss|:s)", "$1.fff");
            return d.ToString(pattern);
        }
    }
}
