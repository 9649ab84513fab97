/*
 * Splits a list into consecutive sublists of chunkSize elements by grouping on index divided by
 * chunkSize; the last may be shorter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class ListExtensions
    {
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
