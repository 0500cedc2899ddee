using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Square waveform component.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Square waveform component.")]
    public class SquareComponent : IWaveFormComponent
    {
        private bool m_bIsModified;
        private Guid m_id;
        internal double m_dAmplitude = 10;
        internal double m_dFrequency = 10;
        internal bool m_bEnabled = true;
        /// <summary>
        /// A symmetry of 0.5 is the default; the setter keeps it within 0 to 1.
        /// </summary>
        internal double m_dSymmetry = 0.5;
        internal double m_dOffset;
        internal double m_dDelayMs;

        /// <summary>
        /// Signal property change callback.
        /// </summary>
        public event ChangedEventHandler PropertyChanged;

        /// <summary>
        /// Create a square wave component.
        /// </summary>
        public SquareComponent()
        {
            m_bIsModified = false;
            m_id = Guid.NewGuid();
        }

        /// <summary>
        /// Create a square wave component.
        /// </summary>
        /// <param name="source"></param>
        public SquareComponent(SquareComponent source)
        {
            // Copies every setting, symmetry included, and keeps the id, so the copy stands for
            // the same component. The copy starts unmodified and has no event subscribers.
            m_bEnabled = source.m_bEnabled;
            m_bIsModified = false;
            m_dAmplitude = source.m_dAmplitude;
            m_dDelayMs = source.m_dDelayMs;
            m_dFrequency = source.m_dFrequency;
            m_dOffset = source.m_dOffset;
            m_dSymmetry = source.m_dSymmetry;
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
        /// Amplitude of square component.
        /// </summary>
        [System.ComponentModel.Description("Amplitude of square component.")]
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
        /// Offset of the component.
        /// </summary>
        [System.ComponentModel.Description("Offset of square component.")]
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
        /// Delay of the component.
        /// </summary>
        [System.ComponentModel.Description("Delay of square component in ms.")]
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
        /// Frequency of square component.
        /// </summary>
        [System.ComponentModel.Description("Frequency of square component.")]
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
        /// Is the square component included in calculation of the output signal
        /// </summary>
        [System.ComponentModel.Description("Is the square component included in calculation of the output signal")]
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
        /// Square wave symmetry. Valid range is 0...1.
        /// </summary>
        [System.ComponentModel.Description("Square wave symmetry. Valid range is 0...1.")]
        public double Symmetry
        {
            get => m_dSymmetry;
            set
            {
                // Values outside 0 to 1 are clamped rather than rejected; for example 1.4 is
                // stored as 1 and -0.2 as 0. NaN passes both tests unchanged.
                if (value > 1)
                {
                    value = 1;
                }

                if (value < 0)
                {
                    value = 0;
                }

                m_dSymmetry = value;
                m_bIsModified = true;
                NotifyPropertyChanged();
            }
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
        /// Every setter calls this after storing its value, so the event args carry the full
        /// current state. The argument order differs from the sine and triangle args: id comes
        /// before offset here.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                var celA = new SquareChangedEventArgs(m_dAmplitude, m_dDelayMs, m_bEnabled,
                                                      m_dFrequency, m_id, m_dOffset, m_dSymmetry);
                PropertyChanged.Invoke(this, celA);
            }
        }

        /// <summary>
        /// Create a copy of this component. Needed when the waveform is transferred ot another process.
        /// </summary>
        /// <returns></returns>
        public IWaveFormComponent CreateCopy()
        {
            return new SquareComponent(this);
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
    /// Date object used to communicate a change in square wave signal.
    /// </summary>
    public class SquareChangedEventArgs : EventArgs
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
        /// Symmetry of the signal.
        /// </summary>
        public double Symmetry;

        /// <summary>
        /// Create a date object.
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="delayMs"></param>
        /// <param name="enabled"></param>
        /// <param name="frequency"></param>
        /// <param name="offset"></param>
        /// <param name="id"></param>
        /// <param name="symmetry"></param>
        public SquareChangedEventArgs(double amplitude, double delayMs, bool enabled,
                                      double frequency, Guid id, double offset, double symmetry)
        {
            Amplitude = amplitude;
            DelayMs = delayMs;
            Enabled = enabled;
            Frequency = frequency;
            Id = id;
            Offset = offset;
            Symmetry = symmetry;
        }
    }
}
