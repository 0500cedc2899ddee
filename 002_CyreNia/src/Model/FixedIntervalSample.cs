/*
 * A frequency sample with two display flags, serialized by DataContract under the short name "fis"
 * with an empty namespace. Both flags are data members and update through the inherited Set.
 * SendToRecord is not a data member, so it is dropped on serialization and is not copied by the
 * clone constructor. CreateMemento hands the sample to FixedIntervalSampleMemento.
 */
using log4net;
using System.Runtime.Serialization;
using CyreNia.Localization;

namespace CyreNia.Model
{
    [DataContract(Name = "fis", Namespace = "")]
    public class FixedIntervalSample : FrequencySample
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FixedIntervalSample));

        [DataMember]
        private bool show;

        [DataMember]
        private bool showMarkers;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedIntervalSample"/> class.
        /// </summary>
        public FixedIntervalSample()
        {
            // Both flags start off here, whereas the frequency constructor turns both on.
            this.show = false;
            this.showMarkers = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedIntervalSample"/> class.
        /// </summary>
        /// <param name="fis">The fis instance to clone.</param>
        public FixedIntervalSample(FixedIntervalSample fis) : base(fis)
        {
            // Reads the source through its public getters after base(fis) has run; SendToRecord
            // keeps its default of false.
            this.show = fis.Show;
            this.showMarkers = fis.ShowMarkers;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedIntervalSample"/> class.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        public FixedIntervalSample(double frequency) : base(frequency)
        {
            // A sample created for a given frequency is shown, with markers, by default.
            this.show = true;
            this.showMarkers = true;
        }

        [LocalizedDisplay("FixedIntervalSamplePropertyShowDisplay")]
        [LocalizedDescription("FrequencySamplePropertyFrequencyDescription")]
        public bool Show
        {
            get { return this.show; }
            set
            {
                this.Set(ref this.show, value);
            }
        }

        [LocalizedDisplay("FixedIntervalSamplePropertyShowMarkersDisplay")]
        [LocalizedDescription("FixedIntervalSamplePropertyShowMarkersDescription")]
        public bool ShowMarkers
        {
            get { return this.showMarkers; }
            set
            {
                this.Set(ref this.showMarkers, value);
            }
        }

        [LocalizedDisplay("SendToRecordDisplay")]
        [LocalizedDescription("SendToRecordDisplayDescription")]
        public bool SendToRecord { get; set; }

        public override string ToString()
        {
            // Yields "True" when either flag is set and "False" only when both are off.
            return $"{this.ShowMarkers || this.Show}";
        }

        public FixedIntervalSampleMemento CreateMemento()
        {
            return new FixedIntervalSampleMemento(this);
        }
    }
}
