using System;

namespace System
{
    /// <summary>
    /// Defines how a DateTime type will be interpretted when making a date range.  Purpose: Performing date range queries
    /// </summary>
    public enum DateTimeBoundary
    {
        /// <summary>
        /// Observe the 12-hour (daily) boundary (ignores second, milliseconds, etc.)
        /// </summary>
        Exact,

        /// <summary>
        /// Sets time to 11:59:59:999 or 1969/12/31 11:59:59:999 for DateTime.MSDateTime (10000)
        /// </summary>
        Inside,

        /// <summary>
        /// Sets time to 12:00:00:000 or 1970/1/1 12:00:00:000 for DateTime.MSDateTime (10000)
        /// </summary>
        Outside
    }
}
