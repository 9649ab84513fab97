/*
 * Checks the array and list extension helpers for inserting, removing, copying, hex formatting and
 * chunking on small fixed inputs.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class CollectionExtensionsTests
    {
        [Fact]
        public void Array_and_list_extensions_insert_remove_hex_and_chunk()
        {
            var array = new[] { 1, 2, 3 };

            Assert.Equal(new[] { 1, 9, 2, 3 }, array.Insert(1, 9));
            // A negative index such as -5 puts the item at the front rather than throwing.
            Assert.Equal(new[] { 0, 1, 2, 3 }, array.Insert(-5, 0));
            Assert.Equal(new[] { 1, 3 }, array.Remove(2));
            // DeepCopy(2) keeps only the first two elements.
            Assert.Equal(new[] { 1, 2 }, array.DeepCopy(2));
            Assert.Equal("0AFF10", new byte[] { 0x0A, 0xFF, 0x10 }.ToHex());
            // Five items in chunks of 2 give two full chunks and a last one with the single
            // remainder.
            Assert.Equal(new[] { new List<int> { 1, 2 }, new List<int> { 3, 4 }, new List<int> { 5 } },
                new List<int> { 1, 2, 3, 4, 5 }.ChunkBy(2));
        }
    }
}
