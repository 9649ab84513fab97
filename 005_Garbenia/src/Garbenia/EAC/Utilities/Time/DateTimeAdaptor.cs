/*
 * Supplies the current UTC time through IDateTime.
 */
using System;

namespace Garbenia.EAC.Utilities.Time
{
    public class DateTimeAdaptor : IDateTime
    {
        public DateTime GetNowAsUtc()
        {
            return DateTime.UtcNow;
        }
    }
}
