namespace System
{
    /// <summary>
    /// The parts of a date and time, from the smallest to the largest. DateTimeExtensions.Floor
    /// compares the ordinals with Month, so the order is part of the contract: steps of Ticks to
    /// Day count from the century start, Month and Year steps have their own branches.
    /// </summary>
    public enum DateTimeComponent
    {
        Ticks,
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year,
        Decade,
        Century
    }
}
