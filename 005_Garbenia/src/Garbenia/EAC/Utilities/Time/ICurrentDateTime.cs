/*
 * Abstracts reading the current clock as local time, as UTC, and as today's date.
 */
using System;

namespace Garbenia.EAC.Utilities.Time
{
    public interface ICurrentDateTime
    {
        DateTime Now { get; }
        DateTime UtcNow { get; }
        DateTime Today { get; }
    }
}
