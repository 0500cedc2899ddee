using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Triangle waveform component.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Triangle waveform component.")]
    public class TriangleComponent: IWaveFormComponent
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
        /// Create a triangle wave component.
        /// </summary>
        public TriangleComponent()
        {
            m_bIsModified = false;
            m_id = Guid.NewGuid();
        }

        /// <summary>
        /// Create a triangle wave component.
        /// </summary>
        /// <param name="source"></param>
        public TriangleComponent(TriangleComponent source)
        {
            // Copies every setting, symmetry included, and keeps the id, so the copy stands for
            // the same component. The copy starts unmodified and has no event subscribers.
            m_bEnabled = source.m_bEnabled;
            m_dAmplitude = source.m_dAmplitude;
            m_dDelayMs = source.m_dDelayMs;
            m_dFrequency = source.m_dFrequency;
            m_dOffset = source.m_dOffset;
            m_dSymmetry = source.m_dSymmetry;
            m_bIsModified = false;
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
        /// Amplitude of triangle component.
        /// </summary>
        [System.ComponentModel.Description("Amplitude of triangle component.")]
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
        [System.ComponentModel.Description("Offset of triangle component.")]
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
        [System.ComponentModel.Description("Delay of triangle component in ms.")]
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
        /// Frequency of triangle componentms.
        /// </summary>
        [System.ComponentModel.Description("Frequency of triangle componentms.")]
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
        /// Is the triangle component included in calculation of the output signal.
        /// </summary>
        [System.ComponentModel.Description("Is the triangle component included in calculation of the output signal.")]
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
        /// Triangle wave symmetry. Valid range is 0...1.
        /// </summary>
        [System.ComponentModel.Description("Triangle wave symmetry. Valid range is 0...1.")]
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
        /// Every setter calls this after storing its value, so the event args carry the full
        /// current state. Offset comes before id here, the reverse of the square args.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                var celA = new TriangleChangedEventArgs(m_dAmplitude, m_dDelayMs, m_bEnabled,
                                                        m_dFrequency, m_dOffset, m_id, m_dSymmetry);
                PropertyChanged.Invoke(this, celA);
            }
        }

        /// <summary>
        /// Create a copy of this component. Needed when the waveform is transferred ot another process.
        /// </summary>
        /// <returns></returns>
        public IWaveFormComponent CreateCopy()
        {
            return new TriangleComponent(this);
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
    /// Date object to communicate a change of the triangle wave signal.
    /// </summary>
    public class TriangleChangedEventArgs : EventArgs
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
        /// Is the signal enable in the calculation.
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
        public TriangleChangedEventArgs(double amplitude, double delayMs, bool enabled,
                                        double frequency, double offset, Guid id,
                                        double symmetry)
        {
            Amplitude = amplitude;
            DelayMs = delayMs;
            Enabled = enabled;
            Frequency = frequency;
            Offset = offset;
            Id = id;
            Symmetry = symmetry;
        }
    }
}
