/*
 * Turns the text "start,end" into a DateTimeRange for code that converts through TypeConverter.
 * This matches the shape that DateTimeRange.ToString writes. Conversion to other types is left to
 * the base class.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace System
{
    public class DateTimeRangeTypeConverter : TypeConverter
    {
        private const string STRING_Format  = "{0:O},{1:O}";
        /// <summary>
        /// Round-trip "O" date strings contain no comma, so a well-formed value splits into exactly
        /// two parts.
        /// </summary>
        private const char   STRING_Split   = ',';

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string[] valueParts = (value as string).Split(STRING_Split);
                if (valueParts != null && valueParts.Length == 2)
                {
                    // RoundtripKind keeps the Kind that each string states. If the end comes
                    // before the start, the DateTimeRange constructor swaps them.
                    return new DateTimeRange(
                        DateTime.Parse(valueParts[0], culture, DateTimeStyles.RoundtripKind),
                        DateTime.Parse(valueParts[1], culture, DateTimeStyles.RoundtripKind)
                    );
                }
            }
            // Non-string input, or text without exactly one comma, falls to the base class, which
            // throws NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            if (value is DateTimeRange)
                return true;
            return base.IsValid(context, value);
        }
    }
}
