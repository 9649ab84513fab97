/*
 * Keyed cache contract. GetOrAdd returns the cached value, or computes it from a job or function,
 * optionally with a time-to-live.
 */
using System;

namespace Garbenia.EAC.Utilities.Caching
{
    public interface ICache
    {
        T GetOrAdd<T>(ICacheJob<T> job);

        T GetOrAdd<T>(string key, Func<T> valueFunction);

        T GetOrAdd<T>(string key, Func<T> valueFunction, TimeSpan timeToLive);

        void Remove(string key);

        bool HasKey(string key);
    }
}
