using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace CyreNia.Model
{
    /// <summary>
    /// The positions recorded for a profile, with the speed and torque the motor reported beside
    /// them. The contract name and the field names are the stored format.
    /// </summary>
    [DataContract(Name = "CyreNiaRecordedSampleV1", Namespace = "")]
    public class RecordedSample : IntervalSample
    {
        [DataMember]
        private IntervalSample speed;

        [DataMember]
        private IntervalSample torque;

        [DataMember]
        private bool showSpeed;

        [DataMember]
        private bool showTorque;

        [DataMember]
        private bool show;

        public RecordedSample()
        {
            speed = new IntervalSample();
            torque = new IntervalSample();
        }

        /// <summary>
        /// Speed values, one per position; a file without them reads as empty.
        /// </summary>
        [Browsable(false)]
        public IntervalSample Speed => speed ?? (speed = new IntervalSample());

        [Browsable(false)]
        public IntervalSample Torque => torque ?? (torque = new IntervalSample());

        [Browsable(false)]
        public bool ShowSpeed
        {
            get { return showSpeed; }
            set { Set(ref showSpeed, value); }
        }

        [Browsable(false)]
        public bool ShowTorque
        {
            get { return showTorque; }
            set { Set(ref showTorque, value); }
        }

        /// <summary>
        /// Whether the recorded curve is shown (as FixedIntervalSample.Show for the fixed curve); the
        /// record and test views read it for their defaults.
        /// </summary>
        [Browsable(false)]
        public bool Show
        {
            get { return show; }
            set { Set(ref show, value); }
        }

        /// <summary>
        /// The profile that holds this sample; set again after each load.
        /// </summary>
        [Browsable(false)]
        public Profile Parent { get; set; }

        /// <summary>
        /// Clears the positions together with their speed and torque.
        /// </summary>
        public override void Clear()
        {
            Speed.Clear();
            Torque.Clear();
            base.Clear();
        }

        /// <summary>
        /// Rebuilds the speed values from the positions at the current interval, so an edit of the
        /// positions carries over to speed.
        /// </summary>
        public void SetSpeedFromPosition()
        {
            Speed.Interval = Interval;
            Speed.YValues = Utilities.SetSpeedFromPosition(YValues.ToArray(), (int)Math.Round(Interval)).ToList();
        }

        public RecordedSampleMemento CreateMemento()
        {
            return new RecordedSampleMemento(this);
        }
    }
}
