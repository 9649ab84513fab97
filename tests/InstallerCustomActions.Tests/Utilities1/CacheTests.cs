/*
 * Exercises the named Cache. A value from GetOrAdd is kept until it is removed or its time to live
 * runs out, and a factory that throws leaves no entry behind. Each cache gets a name made unique
 * with a new Guid, so the two tests never see each other's keys.
 */
using System;
using System.Threading;
using Garbenia.EAC.Utilities.Caching;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class CacheTests
    {
        [Fact]
        public void Cache_returns_the_cached_value_until_it_is_removed()
        {
            var cache = new Cache("b1-" + Guid.NewGuid().ToString("N"));

            Assert.Equal(1, cache.GetOrAdd("key", () => 1));
            // The second factory is ignored because the key is already present.
            Assert.Equal(1, cache.GetOrAdd("key", () => 2));
            Assert.True(cache.HasKey("key"));

            cache.Remove("key");

            Assert.False(cache.HasKey("key"));
            Assert.Equal(3, cache.GetOrAdd("key", () => 3));
        }

        [Fact]
        public void Cache_expiry_is_absolute_and_a_failing_factory_is_not_kept()
        {
            var cache = new Cache("b1-" + Guid.NewGuid().ToString("N"));
            var timeToLive = TimeSpan.FromMilliseconds(1000);

            Assert.Equal(1, cache.GetOrAdd("key", () => 1, timeToLive));
            // Worked timing with a 1000 ms lifetime: at about 600 ms the entry is still there and
            // the call returns 1. Because expiry is absolute, that read does not push it back. By
            // about 1200 ms it has expired, so the factory returning 3 runs.
            Thread.Sleep(600);
            Assert.Equal(1, cache.GetOrAdd("key", () => 2, timeToLive));
            Thread.Sleep(600);
            Assert.Equal(3, cache.GetOrAdd("key", () => 3, timeToLive));

            // The explicit int is needed because a lambda that only throws gives no return type to
            // infer.
            Assert.Throws<InvalidOperationException>(() => cache.GetOrAdd<int>("failing", () => throw new InvalidOperationException()));
            Assert.False(cache.HasKey("failing"));
            Assert.Equal(4, cache.GetOrAdd("failing", () => 4));
        }
    }
}
