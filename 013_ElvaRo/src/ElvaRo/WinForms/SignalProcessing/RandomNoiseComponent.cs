using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Random noise waveform component.
    /// </summary>
    [Serializable]
    public class RandomNoiseComponent : IWaveFormComponent
    {
        #region Private fields
        internal double m_dAmplitude = 10;
        internal double m_dOffset = 0;
        internal bool m_bEnabled = true;
        private bool m_bIsModified = false;
        private Guid m_id;
        #endregion

        #region Constructors
        /// <summary></summary>
        public RandomNoiseComponent()
        {
            this.m_bIsModified = false;
            this.m_id = Guid.NewGuid();
        }

        /// <summary></summary>
        public RandomNoiseComponent(RandomNoiseComponent source)
        {
            this.m_bEnabled = source.m_bEnabled;
            this.m_bIsModified = false;
            this.m_dAmplitude = source.m_dAmplitude;
            this.m_dOffset = source.m_dOffset;
            // A copy shares the source's id and starts unmodified. Event subscribers are not
            // copied.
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
                // Unlike the sweep components, setting the id here raises no event.
                m_id = value;
            }
        }

        /// <summary>
        /// Maximum random amplitude.
        /// </summary>
        public double Amplitude
        {
            get
            {
                return this.m_dAmplitude;
            }
            set
            {
                this.m_dAmplitude = value;
                this.m_bIsModified = true;
                OnChange();
            }
        }

        /// <summary>
        /// Offset of random noise
        /// </summary>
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
        /// Is the random noise included in calculation of the output signal.
        /// </summary>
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
        /// Creates a value that is random in range of the Amplitude property.
        /// </summary>
        /// <returns></returns>
        public double GetRandomValue()
        {
            // A new Random is created on every call. Calls made very close together may get the
            // same seed and return equal values, so the overload that takes a shared Random is
            // better for bulk generation.
            System.Random rnd = new Random();
            double peakToPeak = this.m_dAmplitude * 2;
            // The result is uniform in [offset - amplitude, offset + amplitude). With amplitude 10
            // and offset 0, NextDouble 0.25 gives 20*0.25 - 10 = -5.
            return ((peakToPeak * rnd.NextDouble()) - peakToPeak / 2) + m_dOffset;
        }

        /// <summary>
        /// The caller supplies the generator, so a series comes from one seeded sequence.
        /// </summary>
        internal double GetRandomValue(Random rnd)
        {
            double peakToPeak = this.m_dAmplitude * 2;
            return ((peakToPeak * rnd.NextDouble()) - peakToPeak / 2) + m_dOffset;
        }
        /// <summary>
        /// The event snapshot includes the current amplitude.
        /// </summary>
        private void OnChange()
        {
            if (this.PropertyChanged != null)
            {
                RandomNoiseChangedEventArgs args = new RandomNoiseChangedEventArgs(this.m_dAmplitude, this.m_bEnabled, this.m_id, this.m_dOffset);
                this.PropertyChanged(this, args);
            }
        }
        #endregion

        #region Implementation of IWaveFormComponent

        /// <summary>
        /// Creates a copy of the IWaveFormComponent that is of the same type as the instance that called this method.
        /// </summary>
        /// <returns>Copy of the object.</returns>
        public IWaveFormComponent CreateCopy()
        {
            return new RandomNoiseComponent(this);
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
    public class RandomNoiseChangedEventArgs : EventArgs
    {
        /// <summary></summary>
        public double Amplitude;
        /// <summary></summary>
        public bool Enabled;
        /// <summary></summary>
        public Guid Id;
        /// <summary></summary>
        public double Offset;

        /// <summary></summary>
        public RandomNoiseChangedEventArgs(double amplitude, bool enabled, Guid id, double offset)
        {
            Amplitude = amplitude;
            Enabled = enabled;
            Id = id;
            Offset = offset;
        }
    }
}
