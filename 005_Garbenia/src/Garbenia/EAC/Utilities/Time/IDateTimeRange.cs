/*
 * Describes a span of time by its Start and End DateTime values.
 */
using System;

namespace Garbenia.EAC.Utilities.Time
{
    public interface IDateTimeRange
    {
        DateTime Start { get; }
        DateTime End { get; }
    }
}
