using System;
using System.Linq;

namespace CyreNia.Model
{
    /// <summary>
    /// Snapshot of a recorded sample: its interval and copies of its position, speed and torque
    /// values, compared to tell whether a recording has unsaved changes.
    /// </summary>
    public class RecordedSampleMemento : IMemento, IEquatable<RecordedSampleMemento>
    {
        public RecordedSampleMemento(RecordedSample sample)
        {
            Id = Guid.Empty;
            Interval = sample.Interval;
            YValues = sample.YValues.ToArray();
            SpeedValues = sample.Speed.YValues.ToArray();
            TorqueValues = sample.Torque.YValues.ToArray();
        }

        public Guid Id { get; private set; }

        public double Interval { get; private set; }

        public double[] YValues { get; private set; }

        public double[] SpeedValues { get; private set; }

        public double[] TorqueValues { get; private set; }

        /// <summary>
        /// Equal when the intervals match and each series holds the same number of values, each about
        /// equal to the other's.
        /// </summary>
        public bool Equals(RecordedSampleMemento other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Utilities.AboutEqual(Interval, other.Interval) &&
                   SameValues(YValues, other.YValues) &&
                   SameValues(SpeedValues, other.SpeedValues) &&
                   SameValues(TorqueValues, other.TorqueValues);
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && Equals((RecordedSampleMemento)obj);
        }

        public override int GetHashCode() => Interval.GetHashCode();

        private static bool SameValues(double[] a, double[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (!Utilities.AboutEqual(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
