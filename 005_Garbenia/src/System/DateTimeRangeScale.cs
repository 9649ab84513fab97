/*
 * Pairs a threshold length with a smaller scale length, each held as a count of calendar units.
 * DateTimeRange.Split walks an ordered list of these, takes the first whose threshold the range
 * does not exceed, and splits the range by that scale's count and units. The constructor anchors
 * both at DateTime.MinValue only to compare their durations, and IsThresholdExceeded rebuilds the
 * threshold from each range's own start.
 */
using System;

namespace System
{
    public class DateTimeRangeScale
    {
        private readonly DiscreteDateTimeRange _scale;
        private readonly DiscreteDateTimeRange _threshold;

        /// <summary>
        /// Both fields stay at their default values, so the discrete counts read as zero.
        /// </summary>
        public DateTimeRangeScale()
        {
        }

        public DateTimeRangeScale(int thresholdDiscreteDuration, DateTimeComponent thresholdDiscreteUnits, int scaleDiscreteDuration, DateTimeComponent scaleDiscreteComponent)
        {
            if (thresholdDiscreteDuration <= 0)
                throw new ArgumentOutOfRangeException("thresholdDiscreteDuration", "threshold duration must be > 0.");
            if (scaleDiscreteDuration <= 0)
                throw new ArgumentOutOfRangeException("scaleDiscreteDuration", "scale duration must be > 0.");
            // A common anchor makes the two durations comparable; the counts are already known to
            // be positive.
            DiscreteDateTimeRange threshold = new DiscreteDateTimeRange(DateTime.MinValue, thresholdDiscreteDuration, thresholdDiscreteUnits);
            DiscreteDateTimeRange scale = new DiscreteDateTimeRange(DateTime.MinValue, scaleDiscreteDuration, scaleDiscreteComponent);
            // Equal durations pass, since only a strictly shorter threshold is rejected.
            if (threshold.Duration < scale.Duration)
                throw new ArgumentException("Specified threshold must be > specied scale");

            this._scale = scale;
            this._threshold = threshold;
        }

        public int ScaleDiscreteDuration
        {
            get { return this._scale.DiscreteDuration; }
        }
        public DateTimeComponent ScaleDiscreteUnits
        {
            get { return this._scale.DiscreteUnits; }
        }
        public TimeSpan ScaleDuration
        {
            get { return this._scale.Duration; }
        }


        public int ThresholdDiscreteDuration
        {
            get { return this._threshold.DiscreteDuration; }
        }
        public DateTimeComponent ThresholdDiscreteUnits
        {
            get { return this._threshold.DiscreteUnits; }
        }
        public TimeSpan ThresholdDuration
        {
            get { return this._threshold.Duration; }
        }

        public bool IsThresholdExceeded(DateTimeRange range)
        {
            // The threshold starts at range.Start so its units are measured from that date. The
            // test is inclusive: with a two-day threshold, a range ending exactly two days after
            // its start counts as exceeded.
            DiscreteDateTimeRange threshold = new DiscreteDateTimeRange(range.Start, this._threshold.DiscreteDuration, this._threshold.DiscreteUnits);
            return range.End >= threshold.End;
        }

        public override string ToString()
        {
            // Prints the threshold count and units, an arrow, then the scale count and units.
            return string.Format("({0} {1}) -> {2} {3}", this._threshold.DiscreteDuration, this._threshold.DiscreteUnits,
                                                         this._scale.DiscreteDuration, this._scale.DiscreteUnits);
        }
    }
}
