using System;
using System.Diagnostics;
using System.Runtime.Caching;
using Garbenia.EAC.Utilities.Log;
using log4net;

namespace Garbenia.EAC.Utilities.Caching
{
    /// <summary>
    ///     This is a singleton pattern that implements the ICache interface.
    ///     It is syncronized and fail forward.
    /// </summary>
    public class Cache : ICache
    {
        #region Singleton and Lazy constructor

        /// <summary>
        ///     Default expiration time of cached items
        /// </summary>
        public static readonly TimeSpan DefaultExpiration = new TimeSpan(0, 0, 20);

        /// <summary>
        /// Names both the MemoryCache and the log4net logger of the singleton, so its log lines are
        /// tied to this name.
        /// </summary>
        private const string DefaultCacheName = "DefaultBlackjackCache";

        // Thread safe and lazy singleton instance of a cache
        private static readonly Lazy<Cache> Lazy = new Lazy<Cache>(() => new Cache());

        // Class instance type
        private readonly MemoryCache _cache;

        // Logger
        private readonly ILog _logger;

        // This is used to anonymously lock writes and deletes
        private static readonly object Padlock = new object();

        /// <summary>
        ///     Singleton instance of Cache object
        /// </summary>
        public static ICache Instance => Lazy.Value;

        /// <summary>
        /// Private so that callers share the single instance through Instance; the public name
        /// constructor still allows separate, independently named caches.
        /// </summary>
        private Cache()
            : this(DefaultCacheName)
        {
        }

        public Cache(string name)
        {
            _cache = new MemoryCache(name);

            // The logger is keyed by the cache name, so each named cache can be given its own log
            // level in the log4net configuration.
            _logger = LogManager.GetLogger(name);
            _logger.Verbose("Cache '" + name + "' initialized");
            _logger.Verbose("Software Version " +
                            FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion);
        }

        #endregion

        #region ICache Members

        /// <summary>
        ///     Get an item from the cache or add and initialize it to the cache.
        /// </summary>
        /// <typeparam name="T">Type of object to return</typeparam>
        /// <param name="job">Job to execute if object does not exist in the cache</param>
        /// <returns>The value you need</returns>
        public T GetOrAdd<T>(ICacheJob<T> job)
        {
            // The job's TimeToLive becomes an absolute expiration counted from this call, not a
            // sliding one.
            return GetOrAdd(job.Key, job.GetValue, job.TimeToLive);
        }

        /// <summary>
        ///     Overridden method that returns a value from the cache if it exists or calls the func to create one and set an
        ///     expiration time.
        /// </summary>
        /// <typeparam name="T">Type of object to return.</typeparam>
        /// <param name="key">Unique key to retrieve object</param>
        /// <param name="valueFunction">Delegate to create value to add if the key is not used. You can use inline func() here.</param>
        /// <returns>The value you need</returns>
        public T GetOrAdd<T>(string key, Func<T> valueFunction)
        {
            // Falls back to DefaultExpiration, so an item added this way is evicted 20 seconds
            // after it is added, even if it is read often.
            return GetOrAdd(key, valueFunction, DefaultExpiration);
        }

        /// <summary>
        ///     Overridden method that returns a value from the cache if it exists or calls the func to create one and set an
        ///     expiration time.
        /// </summary>
        /// <typeparam name="T">Type of object to return.</typeparam>
        /// <param name="key">Unique key to retrieve object</param>
        /// <param name="valueFactory">Delegate to create value to add if the key is not used. You can use inline func() here.</param>
        /// <param name="expiration">How long after creation to automatically remove item from cache.</param>
        /// <returns>The value you need</returns>
        public T GetOrAdd<T>(string key, Func<T> valueFactory, TimeSpan expiration)
        {
            // The expiration is fixed when the policy is built. With an expiration of 5 minutes at
            // 10:00:00, the item is evicted at 10:05:00 however often it is read.
            var policy = new CacheItemPolicy
            {
                 AbsoluteExpiration  = DateTimeOffset.Now.Add(expiration)
            };

            return GetOrAdd(key, valueFactory, policy);
        }

        /// <summary>
        ///     Overridden method that returns a value from the cache if it exists or calls the func to create one and set an
        ///     expiration time.
        /// </summary>
        /// <typeparam name="T">Type of object to return.</typeparam>
        /// <param name="key">Unique key to retrieve object</param>
        /// <param name="valueFactory">Delegate to create value to add if the key is not used. You can use inline func() here.</param>
        /// <param name="policy">Policy for the cache item.</param>
        /// <returns>The value you need</returns>
        public T GetOrAdd<T>(string key, Func<T> valueFactory, CacheItemPolicy policy)
        {
            // Add eviction logging, if not already defined
            if (policy.RemovedCallback == null)
            {
                // A callback already set by the caller is kept. The policy object is changed in
                // place, so passing the same instance again reuses the logging callback set here.
                policy.RemovedCallback =
                    args => _logger.Verbose(string.Format("Cache DELE '{0}' ({1})", args.CacheItem.Key,
                        args.RemovedReason));
            }

            // The cache stores a Lazy wrapper rather than the value itself. A racing thread whose
            // add loses then throws its wrapper away unevaluated, so valueFactory runs at most
            // once per cached entry.
            var newValue = new Lazy<T>(valueFactory);
            //try to add new cached item; AddorGetExisting returns existing item or null
            var oldValue = _cache.AddOrGetExisting(key, newValue, policy) as Lazy<T>;
            try
            {
                // AddOrGetExisting returns null when our wrapper was stored. The "as" cast also
                // yields null when the key holds an entry of a different type than Lazy<T>, and
                // then the new value is returned without ever being cached.
                if (oldValue == null)
                {
                    _logger.Verbose("Cache MISS on '" + key + "'");
                    return newValue.Value; //Lazy<T> handles the locking itself
                }
                _logger.Verbose("Cache HIT on '" + key + "'");
                return oldValue.Value;
            }
            catch (Exception exc)
            {
                //while the .Net MemoryCache handles all locking and exception bubbling, this removes bad cached objects
                _cache.Remove(key);
                // The entry is removed before rethrowing, so the next call retries the factory
                // instead of the cached Lazy rethrowing the same failure.
                _logger.Error(nameof(GetOrAdd), exc);
                throw;
            }
        }

        /// <summary>
        ///     Remove an item using its key from the cache.
        /// </summary>
        /// <param name="key">Unique key to retrieve object</param>
        public void Remove(string key)
        {
            // HasKey and Remove are only atomic against other Remove calls. GetOrAdd does not take
            // Padlock.
            lock (Padlock)
            {
                if (!HasKey(key))
                    return;

                _cache.Remove(key);
            }
        }

        /// <summary>
        ///     Tell if something has the key called.
        /// </summary>
        /// <param name="key">Unique key</param>
        /// <returns>true if object with that key exists in cache</returns>
        public bool HasKey(string key)
        {
            return _cache.Contains(key);
        }

        #endregion
    }
}
