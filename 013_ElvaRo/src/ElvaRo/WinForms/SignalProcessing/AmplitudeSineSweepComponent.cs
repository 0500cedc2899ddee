using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Sine amplitude sweep waveform component. Runs with constant frequency, from amplitude to another, during given duration.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Description("Sine amplitude sweep waveform component. Runs with constant frequency, from amplitude to another, during given duration.")]
    public class AmplitudeSineSweepComponent : IWaveFormComponent
    {
        #region Private fields
        /// <summary>
        /// The defaults sweep from amplitude 1 to 100 over 5 s at 300 Hz.
        /// </summary>
        internal double m_dAmplitudeFrom = 1;
        internal double m_dAmplitudeTo = 100;
        internal double m_dDurationMs = 5000;
        internal double m_dFrequency = 300;
        internal double m_dOffset = 0;
        internal bool m_bEnabled = true;
        private bool m_bIsModified = false;
        /// <summary>
        /// The id is kept by copies and serves as the component's identity in change events.
        /// </summary>
        private Guid m_id;
        #endregion

        #region Constructors
        /// <summary></summary>
        public AmplitudeSineSweepComponent()
        {
            this.m_bIsModified = false;
            this.m_id = Guid.NewGuid();
        }

        /// <summary></summary>
        public AmplitudeSineSweepComponent(AmplitudeSineSweepComponent source)
        {

            this.m_bEnabled = source.m_bEnabled;
            this.m_bIsModified = false;
            this.m_dAmplitudeFrom = source.m_dAmplitudeFrom;
            this.m_dAmplitudeTo = source.m_dAmplitudeTo;
            this.m_dFrequency = source.m_dFrequency;
            this.m_dDurationMs = source.m_dDurationMs;
            this.m_dOffset = source.m_dOffset;
            // A copy shares the source's id, so it reads as the same component, and its modified
            // flag starts as false.
            m_id = source.m_id;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Id.
        /// </summary>
        public Guid Id
        {
            get
            {
                return this.m_id;
            }
            set
            {
                // Changing the id raises an event but does not set the modified flag.
                m_id = value;
                OnChange();
            }
        }

        /// <summary>
        /// Starting amplitude of sine sweep
        /// </summary>
        [Description("Starting amplitude of sine sweep")]
        public double AmplitudeFrom
        {
            get
            {
                return this.m_dAmplitudeFrom;
            }
            set
            {
                this.m_dAmplitudeFrom = value;
                // The flag is set before OnChange, so handlers that call HasChanged see the
                // change.
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// End amplitude of sine sweep
        /// </summary>
        [Description("End amplitude of sine sweep")]
        public double AmplitudeTo
        {
            get
            {
                return this.m_dAmplitudeTo;
            }
            set
            {
                this.m_dAmplitudeTo = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// Offset of sine sweep
        /// </summary>
        [Description("Offset of sine sweep")]
        public double Offset
        {
            get
            {
                return this.m_dOffset;
            }
            set
            {
                this.m_dOffset = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// Duration of sine sweep in ms. Runs from starting amplitude to end amplitude during this duration.
        /// </summary>
        [Description("Duration of sine sweep in ms. Runs from starting amplitude to end amplitude during this duration.")]
        public double DurationMs
        {
            get
            {
                return this.m_dDurationMs;
            }
            set
            {
                this.m_dDurationMs = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// Frequency of sine sweep.
        /// </summary>
        [Description("Frequency of sine sweep.")]
        public double Frequency
        {
            get
            {
                return this.m_dFrequency;
            }
            set
            {
                this.m_dFrequency = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// Is the sweep component included in calculation of the output signal.
        /// </summary>
        [Description("Is the sweep component included in calculation of the output signal.")]
        public bool Enabled
        {
            get
            {
                return this.m_bEnabled;
            }
            set
            {
                this.m_bEnabled = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Each event carries a full snapshot of every setting, not only the one that changed.
        /// Nothing is raised when there are no subscribers.
        /// </summary>
        private void OnChange()
        {
            if (this.PropertyChanged != null)
            {
                AmplitudeSineSweepChangedEventArgs args = new AmplitudeSineSweepChangedEventArgs(
                    this.m_dAmplitudeFrom, this.m_dAmplitudeTo, this.m_bEnabled, this.m_dFrequency, this.m_dOffset, this.m_dDurationMs, this.m_id);
                // A handler that throws stops the setter after the new value is already stored.
                this.PropertyChanged(this, args);
            }
        }

        #endregion

        #region Implementation of IWaveFormComponent

        /// <summary>
        /// Makes a copy of the component.
        /// </summary>
        /// <returns></returns>
        public IWaveFormComponent CreateCopy()
        {
            // This copy does not keep the event subscribers.
            return new AmplitudeSineSweepComponent(this);
        }

        /// <summary>
        /// Is the component modified from the time it was created or when the last method of this interface was called.
        /// This method resets this flag!
        /// </summary>
        /// <returns>true, if it was modified, false, if it was not modified since last reset by calling this method.</returns>
        internal bool HasChanged()
        {
            // This reads and clears the flag in one call, so only the first caller after a change
            // sees true. It is not thread-safe.
            bool bTemp = this.m_bIsModified;
            this.m_bIsModified = false;
            return bTemp;
        }

        /// <summary>
        /// Override of System.Object.ToString() function.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // This returns an empty string, not a description of the component.
            return "";
        }
        #endregion

        #region Other stuff
        /// <summary></summary>
        public event ChangedEventHandler PropertyChanged;
        #endregion
    }

    /// <summary></summary>
    public class AmplitudeSineSweepChangedEventArgs : EventArgs
    {
        /// <summary></summary>
        public double AmplitudeFrom, AmplitudeTo, Frequency, DurationMs, Offset;

        /// <summary></summary>
        public bool Enabled;

        /// <summary></summary>
        public Guid Id;

        /// <summary></summary>
        public AmplitudeSineSweepChangedEventArgs(double amplitudeFrom, double amplitudeTo, bool enabled, double frequency, double offset, double durationMs, Guid id)
        {
            AmplitudeFrom = amplitudeFrom;
            AmplitudeTo = amplitudeTo;
            Enabled = enabled;
            Frequency = frequency;
            DurationMs = durationMs;
            Offset = offset;
            Id = id;
        }
    }
}
