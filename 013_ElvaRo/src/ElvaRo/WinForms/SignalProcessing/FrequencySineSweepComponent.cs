using System;
using System.Linq;
using System.ComponentModel;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Sine frequency sweep waveform component. Runs with constant amplitude, from frequency to another, during given duration.
    /// </summary>
    [Serializable]
    [Description("Sine frequency sweep waveform component. Runs with constant amplitude, from frequency to another, during given duration.")]
    public class FrequencySineSweepComponent : IWaveFormComponent
    {
        #region Private fields
        /// <summary>
        /// m_dFrequencyFrom defaults to 0, so by default the sweep runs from 0 to 10000 Hz at
        /// amplitude 10 over 5 s.
        /// </summary>
        internal double m_dAmplitude = 10;
        internal double m_dFrequencyFrom;
        internal double m_dFrequencyTo = 10000;
        internal double m_dOffset = 0;
        internal double m_dDurationMs = 5000;
        internal bool m_bEnabled = true;
        private bool m_bIsModified = false;
        private Guid m_id;
        #endregion

        #region Constructors
        /// <summary></summary>
        public FrequencySineSweepComponent()
        {
            this.m_bIsModified = false;
            this.m_id = Guid.NewGuid();
        }

        /// <summary></summary>
        public FrequencySineSweepComponent(FrequencySineSweepComponent source)
        {
            this.m_bEnabled = source.m_bEnabled;
            this.m_bIsModified = false;
            this.m_dAmplitude = source.m_dAmplitude;
            this.m_dFrequencyFrom = source.m_dFrequencyFrom;
            this.m_dFrequencyTo = source.m_dFrequencyTo;
            this.m_dOffset = source.m_dOffset;
            this.m_dDurationMs = source.m_dDurationMs;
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
        /// Amplitude of sine.
        /// </summary>
        [Description("Amplitude of sine.")]
        public double Amplitude
        {
            get
            {
                return this.m_dAmplitude;
            }
            set
            {
                this.m_dAmplitude = value;
                // The flag is set before OnChange, so handlers that call HasChanged see the
                // change.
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
        /// Duration of sine sweep in ms. Runs from starting frequency to end frequency during this duration.
        /// </summary>
        [Description("Duration of sine sweep in ms. Runs from starting frequency to end frequency during this duration.")]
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
        /// Start frequency of sine sweep.
        /// </summary>
        [Description("Start frequency of sine sweep.")]
        public double FrequencyFrom
        {
            get
            {
                return this.m_dFrequencyFrom;
            }
            set
            {
                this.m_dFrequencyFrom = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// End frequency of sine sweep.
        /// </summary>
        [Description("End frequency of sine sweep.")]
        public double FrequencyTo
        {
            get
            {
                return this.m_dFrequencyTo;
            }
            set
            {
                this.m_dFrequencyTo = value;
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
        /// Each event carries a full snapshot of every setting. Nothing is raised when there are no
        /// subscribers.
        /// </summary>
        private void OnChange()
        {
            if (this.PropertyChanged != null)
            {
                FrequencySineSweepChangedEventArgs args = new FrequencySineSweepChangedEventArgs(this.m_dAmplitude, this.m_bEnabled, 
                    this.m_dFrequencyFrom, this.m_dFrequencyTo, this.m_dOffset, this.m_dDurationMs, this.m_id);
                // A handler that throws stops the setter after the new value is already stored.
                this.PropertyChanged(this, args);
            }
        }
        #endregion

        #region Implementation of IWaveFormComponent

        /// <summary>
        /// Creates a copy of this object instance.
        /// </summary>
        /// <returns></returns>
        public IWaveFormComponent CreateCopy()
        {
            // This copy does not keep the event subscribers.
            return new FrequencySineSweepComponent(this);
        }

        /// <summary>
        /// Is the component modified from the time it was created or when the last method of this interface was called.
        /// This method resets this flag!
        /// </summary>
        /// <returns>true, if it was modified, false, if it was not modified since last reset by calling this method.</returns>
        internal bool HasChanged()
        {
            // This reads and clears the flag in one call, so only the first caller after a change
            // sees true.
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
    public class FrequencySineSweepChangedEventArgs : EventArgs
    {
        /// <summary></summary>
        public double Amplitude, FrequencyFrom, FrequencyTo, DurationMs, Offset;
        /// <summary></summary>
        public bool Enabled;
        /// <summary></summary>
        public Guid Id;
        /// <summary></summary>
        public FrequencySineSweepChangedEventArgs(double amplitude, bool enabled, double frequencyFrom, double frequencyTo, double offset, double durationMs, Guid id)
        {
            Amplitude = amplitude;
            Enabled = enabled;
            FrequencyFrom = frequencyFrom;
            FrequencyTo = frequencyTo;
            DurationMs = durationMs;
            Offset = offset;
            Id = id;
        }
    }
}
