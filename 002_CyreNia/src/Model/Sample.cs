using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace CyreNia.Model
{
    /// <summary>
    /// A series of equally spaced values: Interval milliseconds apart, Frequency per second. The
    /// contract name and the field names are the stored format. Between BeginUpdate and EndUpdate
    /// change notices are held back and raised once at EndUpdate.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Sample : ObservableObject
    {
        [DataMember]
        protected double frequency;

        [DataMember]
        protected double interval;

        [DataMember]
        private List<double> yValues = new List<double>();

        [DataMember]
        private double defaultTime;

        [DataMember]
        private double defaultMaxPosition;

        [DataMember]
        private double defaultMinPosition;

        private int updating;
        private List<string> pending;

        public Sample()
        {
        }

        /// <summary>
        /// Copies the spacing, the defaults and the values; the values are a copy of their own.
        /// </summary>
        public Sample(Sample sample)
        {
            if (sample == null)
            {
                return;
            }
            frequency = sample.frequency;
            interval = sample.interval;
            yValues = new List<double>(sample.YValues);
            defaultTime = sample.defaultTime;
            defaultMaxPosition = sample.defaultMaxPosition;
            defaultMinPosition = sample.defaultMinPosition;
        }

        /// <summary>
        /// Values per second; setting it sets Interval to match, e.g. 25 gives 40 ms.
        /// </summary>
        public virtual double Frequency
        {
            get { return frequency; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Frequency));
                }
                if (Set(ref frequency, value))
                {
                    interval = 1000d / value;
                    RaisePropertyChanged(nameof(Interval));
                    RaisePropertyChanged(nameof(MaxX));
                }
            }
        }

        /// <summary>
        /// Milliseconds between values; setting it sets Frequency to match, e.g. 40 gives 25.
        /// </summary>
        public virtual double Interval
        {
            get { return interval; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Interval));
                }
                if (Set(ref interval, value))
                {
                    frequency = 1000d / value;
                    RaisePropertyChanged(nameof(Frequency));
                    RaisePropertyChanged(nameof(MaxX));
                }
            }
        }

        [Browsable(false)]
        public List<double> YValues
        {
            get { return yValues ?? (yValues = new List<double>()); }
            set
            {
                yValues = value ?? new List<double>();
                SeriesChanged();
            }
        }

        [Browsable(false)]
        public int Count => YValues.Count;

        /// <summary>
        /// The time of the last value in seconds, or DefaultTime when there are no values.
        /// </summary>
        [Browsable(false)]
        public double MaxX => Count > 0 ? (Count - 1) * interval / 1000d : defaultTime;

        [Browsable(false)]
        public double MaxY => Count > 0 ? YValues.Max() : defaultMaxPosition;

        [Browsable(false)]
        public double MinY => Count > 0 ? YValues.Min() : defaultMinPosition;

        [Browsable(false)]
        public double DefaultTime
        {
            get { return defaultTime; }
            set { Set(ref defaultTime, value, new[] { nameof(MaxX) }); }
        }

        [Browsable(false)]
        public double DefaultMaxPosition
        {
            get { return defaultMaxPosition; }
            set { Set(ref defaultMaxPosition, value, new[] { nameof(MaxY) }); }
        }

        [Browsable(false)]
        public double DefaultMinPosition
        {
            get { return defaultMinPosition; }
            set { Set(ref defaultMinPosition, value, new[] { nameof(MinY) }); }
        }

        public virtual void Clear()
        {
            YValues.Clear();
            SeriesChanged();
        }

        /// <summary>
        /// Holds back change notices until the matching EndUpdate; calls may nest.
        /// </summary>
        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating == 0 || --updating > 0)
            {
                return;
            }
            List<string> names = pending;
            pending = null;
            if (names == null)
            {
                return;
            }
            foreach (string name in names)
            {
                RaisePropertyChanged(name);
            }
        }

        public override void RaisePropertyChanged(string propertyName = null)
        {
            if (updating > 0)
            {
                if (pending == null)
                {
                    pending = new List<string>();
                }
                if (!pending.Contains(propertyName))
                {
                    pending.Add(propertyName);
                }
                return;
            }
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Announces the values and everything derived from them.
        /// </summary>
        protected virtual void SeriesChanged()
        {
            RaisePropertyChanged(nameof(YValues));
            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged(nameof(MaxX));
            RaisePropertyChanged(nameof(MaxY));
            RaisePropertyChanged(nameof(MinY));
        }
    }
}
