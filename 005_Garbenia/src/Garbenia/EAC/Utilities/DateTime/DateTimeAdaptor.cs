/*
 * Supplies the real current UTC time through the IDateTime abstraction.
 */
using System;

namespace Garbenia.EAC.Utilities.DateTime
{
    public class DateTimeAdaptor : IDateTime
    {
        public System.DateTime GetNowAsUtc()
        {
            return System.DateTime.UtcNow;
        }
    }
}
