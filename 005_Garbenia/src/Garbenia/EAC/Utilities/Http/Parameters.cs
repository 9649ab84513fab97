/*
 * Collects HTTP request parameters as an ordered list of string key/value pairs in which a key may
 * repeat. Every typed Add overload turns its value into text with ToString and ends in Add(string,
 * string), which rejects a null or empty key and stores a null value as an empty string. The
 * AddIfValueExists overloads add nothing when the value is absent: null, an empty string, an empty
 * or null list, or DateTime.MinValue. A list adds one pair per element under the same key. Each
 * key/value constructor starts with capacity one and adds that single pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Http
{
    /// <summary>
    /// Http Parameters
    /// </summary>
    public sealed class Parameters : IEnumerable<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Empty string stored in place of a null value; AddIfValueExists treats it as "no value".
        /// </summary>
        private static readonly string NoValue = string.Empty;
        /// <summary>
        /// Date that AddIfValueExists(DateTime?) treats as absent.
        /// </summary>
        private static readonly DateTime DefaultNoValueDateTime = DateTime.MinValue;

        /// <summary>
        /// Shared instance created with no pairs.
        /// </summary>
        public static readonly Parameters NoParameters = new Parameters(1);

        /// <summary>
        /// Insertion order is kept, and so is every duplicate key.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> RawParameters;

        /// <summary>
        /// Default constructor for a boolean
        /// </summary>
        public Parameters(string key, bool value) : this(1)
        {
            Add(key, value);
        }

        /// <summary>
        /// Default constructor for a DateTime
        /// </summary>
        public Parameters(string key, DateTime value) : this(1)
        {
            Add(key, value);
        }

        /// <summary>
        /// Default constructor for a int
        /// </summary>
        public Parameters(string key, int value) : this(1)
        {
            Add(key, value);
        }

        /// <summary>
        /// Default constructor for a list of ints
        /// </summary>
        public Parameters(string key, List<int> values) : this(1)
        {
            Add(key, values);
        }

        /// <summary>
        /// Default constructor for a nullable int
        /// </summary>
        public Parameters(string key, int? value) : this(1)
        {
            Add(key, value);
        }

        /// <summary>
        /// Default value constructor
        /// </summary>
        public Parameters(string key, string value) : this(1)
        {
            Add(key, value);
        }

        /// <summary>
        /// Constructor specifying capacity
        /// </summary>
        public Parameters(int capacity)
        {
            RawParameters = new List<KeyValuePair<string, string>>(capacity);
        }

        public void Add(string key, string value)
        {
            // Only the key is validated; any non-null value, including an empty one, is accepted.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Key cannot be null or empty.", "key");

            // A null value still sends the key, with empty text.
            if (value == null)
                value = NoValue;

            RawParameters.Add(new KeyValuePair<string, string>(key, value));
        }

        public void AddIfValueExists(string key, string value)
        {
            // Both null and empty values are skipped, so this overload never stores an empty
            // value.
            if (value == null || value == NoValue) return;
            Add(key, value);
        }

        public void Add(string key, bool value)
        {
            // bool.ToString gives "True" or "False" with a capital letter.
            Add(key, value.ToString());
        }

        public void Add(string key, bool? value)
        {
            if (value.HasValue) { Add(key, value.Value); return; }
            // Unlike AddIfValueExists, a null bool? still adds the key with an empty value.
            Add(key, NoValue);
        }

        public void AddIfValueExists(string key, bool? value)
        {
            if (value.HasValue) { Add(key, value.Value); return; }
            // Passing NoValue to the string overload returns at once, so null adds nothing.
            AddIfValueExists(key, NoValue);
        }

        public void Add(string key, DateTime value)
        {
            // DateTime.ToString with no format follows the current thread culture, so the text can
            // differ between machines.
            Add(key, value.ToString());
        }

        public void Add(string key, DateTime? value)
        {
            if (value.HasValue) { Add(key, value.Value); return; }
            Add(key, NoValue);
        }

        public void AddIfValueExists(string key, DateTime? value)
        {
            AddIfValueExists(key, value, DefaultNoValueDateTime);
        }

        private void AddIfValueExists(string key, DateTime? value, DateTime noValue)
        {
            // E.g. DateTime.MinValue or null goes to the string overload with NoValue and adds
            // nothing; any other date is added.
            if (value.HasValue && value.Value != noValue) { Add(key, value.Value); return; }
            AddIfValueExists(key, NoValue);
        }

        public void Add(string key, int value)
        {
            Add(key, value.ToString());
        }

        public void Add(string key, int? value)
        {
            if (value.HasValue) { Add(key, value.Value); return; }
            Add(key, NoValue);
        }

        public void AddIfValueExists(string key, int? value)
        {
            if (value.HasValue) { Add(key, value.Value); return; }
            AddIfValueExists(key, NoValue);
        }

        public void Add(string key, List<string> values)
        {
            // A null or empty list still adds one pair, e.g. Add("ids", new List<string>()) stores
            // ("ids", ""); a null element becomes "".
            if (values == null || values.Count == 0) { Add(key, NoValue); return; }
            foreach (string value in values)
                Add(key, value);
        }

        public void AddIfValueExists(string key, List<string> values)
        {
            // Empty or null list adds nothing; otherwise this matches Add.
            if (values == null || values.Count == 0) return;
            Add(key, values);
        }

        public void Add(string key, List<int> values)
        {
            if (values == null || values.Count == 0) { Add(key, NoValue); return; }
            // E.g. [1, 2] stores ("ids", "1") then ("ids", "2").
            foreach (int value in values)
                Add(key, value);
        }

        public void AddIfValueExists(string key, List<int> values)
        {
            if (values == null || values.Count == 0) return;
            Add(key, values);
        }

        public void Clear()
        {
            RawParameters.Clear();
        }

        public int Count { get { return RawParameters.Count; } }

        #region IEnumerable<string>

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Enumerates the pairs in insertion order.
            return RawParameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return RawParameters.GetEnumerator();
        }

        #endregion IEnumerable<string>
    }
}
