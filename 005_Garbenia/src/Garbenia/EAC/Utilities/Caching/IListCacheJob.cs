/*
 * Cache job whose GetValue hides the inherited one with a version that returns a collection of T.
 */
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Caching
{
    public interface IListCacheJob<T> : ICacheJob<T>
    {
        new ICollection<T> GetValue();
    }
}
