using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Sine waveform component.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Sine waveform component.")]
    public class SineComponent : IWaveFormComponent
    {
        private bool m_bIsModified;
        private Guid m_id;
        /// <summary>
        /// Defaults give amplitude 10 and frequency 10, enabled, with zero offset and delay.
        /// </summary>
        internal double m_dAmplitude = 10;
        internal double m_dFrequency = 10;
        internal bool m_bEnabled = true;
        internal double m_dOffset;
        internal double m_dDelayMs;

        /// <summary>
        /// Signal property change callback.
        /// </summary>
        public event ChangedEventHandler PropertyChanged;

        /// <summary>
        /// Create a sine wave component.
        /// </summary>
        public SineComponent()
        {
            m_bIsModified = false;
            m_id = Guid.NewGuid();
        }

        /// <summary>
        /// Create a sine wave component.
        /// </summary>
        /// <param name="source"></param>
        public SineComponent(SineComponent source)
        {
            // Copies every setting and the id, so the copy stands for the same component. The copy
            // starts unmodified and has no event subscribers.
            m_bEnabled = source.m_bEnabled;
            m_bIsModified = false;
            m_dAmplitude = source.m_dAmplitude;
            m_dDelayMs = source.m_dDelayMs;
            m_dFrequency = source.m_dFrequency;
            m_dOffset = source.m_dOffset;
            m_id = source.m_id;
        }

        /// <summary>
        /// Unique id of the component.
        /// </summary>
        public Guid Id
        {
            get => m_id;
            // Changing the id raises the change event but does not set the modified flag, unlike
            // the other setters.
            set
            {
                m_id = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Amplitude of sine component.
        /// </summary>
        [System.ComponentModel.Description("Amplitude of sine component.")]
        public double Amplitude
        {
            get => m_dAmplitude;
            set
            {
                m_dAmplitude = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Offset of sine component.
        /// </summary>
        [System.ComponentModel.Description("Offset of sine component.")]
        public double Offset
        {
            get => m_dOffset;
            set
            {
                m_dOffset = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Delay of sine component in ms.
        /// </summary>
        [System.ComponentModel.Description("Delay of sine component in ms.")]
        public double DelayMs
        {
            get => m_dDelayMs;
            set
            {
                m_dDelayMs = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Frequency of sine component.
        /// </summary>
        [System.ComponentModel.Description("Frequency of sine component.")]
        public double Frequency
        {
            get => m_dFrequency;
            set
            {
                m_dFrequency = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Is the sine component included in calculation of the output signal.
        /// </summary>
        [System.ComponentModel.Description("Is the sine component included in calculation of the output signal.")]
        public bool Enabled
        {
            get => m_bEnabled;
            set
            {
                m_bEnabled = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Every setter calls this after storing its value, so the event args carry the full
        /// current state, not only the changed property. Nothing is raised when there are no
        /// subscribers.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                var celA =
                    new SineChangedEventArgs(m_dAmplitude, m_dDelayMs, m_bEnabled, m_dFrequency, m_dOffset, m_id);
                PropertyChanged.Invoke(this, celA);
            }
        }

        /// <summary>
        /// Create a copy of this component. Needed when the waveform is transferred ot another process.
        /// </summary>
        /// <returns></returns>
        public IWaveFormComponent CreateCopy()
        {
            return new SineComponent(this);
        }

        /// <summary>
        /// Reads the modified flag and clears it in one call, so each change is reported once to
        /// whoever polls it. A second call with no setter in between returns false.
        /// </summary>
        internal bool HasChanged()
        {
            var bOldModified = m_bIsModified;
            m_bIsModified = false;
            return bOldModified;
        }
        /// <summary>
        /// Returns an empty string for every instance, so anything that lists components by their
        /// text shows them blank.
        /// </summary>
        public override String ToString() 
        {
            return "";
        }
    }

    /// <summary>
    /// Date object to communicate a change of the sine wave signal.
    /// </summary>
    public class SineChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Amplitude of the component.
        /// </summary>
        public double Amplitude;

        /// <summary>
        /// Delay of the component.
        /// </summary>
        public double DelayMs;

        /// <summary>
        /// Is the component enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Frequency of the component.
        /// </summary>
        public double Frequency;

        /// <summary>
        /// Id of the component.
        /// </summary>
        public Guid Id;

        /// <summary>
        /// Offset of the component.
        /// </summary>
        public double Offset;

        /// <summary>
        /// Create a date object.
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="delayMs"></param>
        /// <param name="enabled"></param>
        /// <param name="frequency"></param>
        /// <param name="offset"></param>
        /// <param name="id"></param>
        public SineChangedEventArgs(double amplitude, double delayMs, bool enabled,
                                    double frequency, double offset, Guid id)
        {
            Amplitude = amplitude;
            DelayMs = delayMs;
            Enabled = enabled;
            Frequency = frequency;
            Offset = offset;
            Id = id;
        }
    }
}
