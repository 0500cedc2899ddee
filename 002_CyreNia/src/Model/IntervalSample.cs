/*
 * A sample defined by an interval, whose frequency is derived as 1000 divided by the interval; for
 * example, an interval of 250 gives a frequency of 4.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using CyreNia.Localization;
using CyreNia.Properties;

namespace CyreNia.Model
{
    [DataContract(Namespace="")]
    public class IntervalSample : Sample
    {
        public IntervalSample()
        {
            this.interval = Settings.Default.DefaultInterval;
            this.frequency = 1000d/interval;
        }

        public IntervalSample(IntervalSample ints)
            : base(ints)
        {
            // Only the copy path checks the interval; a non-positive value throws instead of
            // becoming a zero or negative divisor.
            if (ints.Interval <= 0)
            {
                throw new ArgumentOutOfRangeException(ErrorStrings.IntervalLessThanMin);
            }
            this.interval = ints.Interval;
            this.frequency = 1000d/interval;
        }

        [Browsable(false)]
        public override double Frequency
        {
            get { return base.Frequency; }
        }
    }
}
