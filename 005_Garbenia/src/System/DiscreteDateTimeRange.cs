using System;

namespace System
{
    /// <summary>
    /// A range defined by a start time and a discrete number of time units.
    /// </summary>
    public struct DiscreteDateTimeRange : IEquatable<DiscreteDateTimeRange>, IEquatable<DateTimeRange>, ICloneable, Garbenia.EAC.Utilities.Time.IDateTimeRange
    {
        private readonly DateTime _start;
        private readonly int _discreteDuration;
        private readonly DateTimeComponent _discreteUnits;
        private readonly DateTime _end;
        private readonly TimeSpan _duration;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteDateTimeRange"/> structure.
        /// </summary>
        /// <param name="start">The start time of the range.</param>
        /// <param name="discreteDuration">The number of time units.</param>
        /// <param name="discreteUnits">The time unit.</param>
        public DiscreteDateTimeRange(DateTime start, int discreteDuration, DateTimeComponent discreteUnits)
        {
            // A negative count goes backwards from start; the ends are then swapped so Start stays
            // the earlier time.
            DateTime end = start.Offset(discreteDuration, discreteUnits);
            if (end.Ticks < start.Ticks)
            {
                this._start = end;
                this._end = start;
            }
            else
            {
                this._start = start;
                this._end = end;
            }

            this._duration = this._end.Subtract(this._start);
            // The count is kept as a positive number, so Previous and Next always step in whole
            // units.
            this._discreteDuration = Math.Abs(discreteDuration);
            this._discreteUnits = discreteUnits;
        }
        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public DateTime Start
        {
            get { return this._start; }
        }
        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>
        /// The end.
        /// </value>
        public DateTime End
        {
            get { return this._end; }
        }
        /// <summary>
        /// Gets the duration of the range.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public TimeSpan Duration
        {
            get { return this._duration; }
        }
        /// <summary>
        /// Gets a value indicating whether [is empty].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is empty]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get { return this._duration == TimeSpan.Zero; }
        }
        /// <summary>
        /// Gets the discrete duration.
        /// </summary>
        /// <value>
        /// The discrete duration.
        /// </value>
        public int DiscreteDuration
        {
            get { return this._discreteDuration; }
        }
        /// <summary>
        /// Gets the discrete units.
        /// </summary>
        /// <value>
        /// The discrete units.
        /// </value>
        public DateTimeComponent DiscreteUnits
        {
            get { return this._discreteUnits; }
        }

        /// <summary>
        /// Gets the previous.
        /// </summary>
        /// <value>
        /// The previous.
        /// </value>
        public DiscreteDateTimeRange Previous
        {
            // Previous ends where this one starts; Next starts where this one ends, so they tile
            // with no gap.
            get { return new DiscreteDateTimeRange(this._start.Offset(-this._discreteDuration, this._discreteUnits), this._discreteDuration, this._discreteUnits); }
        }
        /// <summary>
        /// Gets the next.
        /// </summary>
        /// <value>
        /// The next.
        /// </value>
        public DiscreteDateTimeRange Next
        {
            get { return new DiscreteDateTimeRange(this._end, this._discreteDuration, this._discreteUnits); }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public DiscreteDateTimeRange Clone()
        {
            return new DiscreteDateTimeRange(this._start, this._discreteDuration, this._discreteUnits);
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// Determines whether the specified <see cref="DiscreteDateTimeRange"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="DiscreteDateTimeRange"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="DiscreteDateTimeRange"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DiscreteDateTimeRange other)
        {
            // Equality uses start, count and unit, not the computed end, so the same span
            // described in other units is not equal.
            return other._start == this._start && other._discreteDuration == this._discreteDuration && other._discreteUnits == this._discreteUnits;
        }
        /// <summary>
        /// Determines whether the specified <see cref="DateTimeRange"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="DateTimeRange"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="DateTimeRange"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DateTimeRange other)
        {
            // Compared by converting to DateTimeRange, so only the actual start and end matter
            // here.
            return other == (DateTimeRange)this;
        }
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other)
        {
            if (other is DiscreteDateTimeRange)
                return this.Equals((DiscreteDateTimeRange)other);
            if (other is DateTimeRange)
                return this.Equals((DateTimeRange)other);
            return false;
        }
        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">The first object to compare.</param>
        /// <param name="b">The second object to compare.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(DiscreteDateTimeRange a, DiscreteDateTimeRange b)
        {
            return a.Equals(b);
        }
        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">The first object to compare.</param>
        /// <param name="b">The second object to compare.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(DiscreteDateTimeRange a, DiscreteDateTimeRange b)
        {
            return !a.Equals(b);
        }
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return string.Format("{0}{1}{2}", this._start.Ticks, this._discreteDuration, (int)this._discreteUnits).GetHashCode();
        }
        /// <summary>
        /// Performs an implicit conversion from <see cref="DiscreteDateTimeRange"/> to <see cref="DateTimeRange"/>.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator DateTimeRange(DiscreteDateTimeRange range)
        {
            return new DateTimeRange(range._start, range._end);
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0} ({1} {2})", this._start, this._discreteDuration, this._discreteUnits);
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public string ToString(string format)
        {
            return string.Format("{0} ({1} {2})", this._start.ToString(format), this._discreteDuration, this._discreteUnits);
        }
        /// <summary>
        /// Converts the value of the current <see cref="DiscreteDateTimeRange"/> object to a local time.
        /// </summary>
        /// <returns>A new converted <see cref="DiscreteDateTimeRange"/> object.</returns>
        public DiscreteDateTimeRange ToLocalTime()
        {
            return new DiscreteDateTimeRange(this._start.ToLocalTime(), this._discreteDuration, this._discreteUnits);
        }
        /// <summary>
        /// Converts the value of the current <see cref="DiscreteDateTimeRange"/> object to Coordinated Universal Time (UTC).
        /// </summary>
        /// <returns>A new converted <see cref="DiscreteDateTimeRange"/> object.</returns>
        public DiscreteDateTimeRange ToUniversalTime()
        {
            return new DiscreteDateTimeRange(this._start.ToUniversalTime(), this._discreteDuration, this._discreteUnits);
        }
    }
}
