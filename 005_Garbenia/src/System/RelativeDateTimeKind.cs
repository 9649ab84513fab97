namespace System
{
    /// <summary>
    /// Selects the time base for relative dates: client kinds are midnight, server kinds the
    /// current time. UTC and local kinds differ only by zone conversion, which can shift the date.
    /// </summary>
    public enum RelativeDateTimeKind
    {
        /// <summary>
        /// See DateTime.Today. This results in a DateTime with 12:00:00.000 AM UTC
        /// </summary>
        ClientUtc,

        /// <summary>
        /// See DateTime.UtcNow. This results in a DateTime with the current time UTC
        /// </summary>
        ServerUtc,

        /// <summary>
        /// See DateTime.Today.ToLocalTime(). This results in a DateTime with 12:00:00.000 AM Local Time
        /// </summary>
        ClientLocal,

        /// <summary>
        /// See DateTime.UtcNow.ToLocalTime(). This resulst in a DateTime with the current Local Time
        /// </summary>
        ServerLocal
    }
}
