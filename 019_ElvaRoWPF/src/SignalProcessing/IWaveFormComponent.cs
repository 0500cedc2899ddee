using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Base interface for a waveform component that can generate signals 
    /// of different types and functions, such as sine, square, triangle, random, etc.
    /// </summary>
    public interface IWaveFormComponent
    {
        /// <summary>
        /// Property changed event
        /// </summary>
        event ChangedEventHandler PropertyChanged;

        /// <summary>
        /// Waveform component identifier
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Create a deep copy of this component, i.e., duplicate
        /// </summary>
        /// <returns>Deep copy of this component</returns>
        IWaveFormComponent CreateCopy();
    }
}
