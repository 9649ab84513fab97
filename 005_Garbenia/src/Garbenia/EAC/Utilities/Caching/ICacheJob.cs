/*
 * Bundles a cache key, its time-to-live and the function that produces the value.
 */
using System;

namespace Garbenia.EAC.Utilities.Caching
{
    public interface ICacheJob<T>
    {
        string Key { get; }

        TimeSpan TimeToLive { get; }

        T GetValue();
    }
}
