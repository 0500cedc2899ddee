using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interface that must be implemented by all components that generate or provide waveform data.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Data generated event.
        /// The data source should send this event, when waveform data has been generated.
        /// </summary>
        event DataGeneratedEventHandler DataGenerated;
        
        /// <summary>
        /// Started event.
        /// The data source should send this, once it has started to generate data.
        /// </summary>
        event StartedEventHandler Started;
        
        /// <summary>
        /// Stopped event.
        /// The data source should send this event, once it has stopped generating data.
        /// </summary>
        event StoppedEventHandler Stopped;

        /// <summary>
        /// This method should be called when the target is ready to receive waveform data.
        /// Typically the target is a chart or similar system,
        /// and this interface is implemented by waveform data generators.
        /// </summary>
        /// <param name="target">Object such as chart that receives waveform data</param>
        /// <param name="dataGenerated">Data generation callback</param>
        /// <param name="started">Start callback</param>
        /// <param name="stopped">Stop callback</param>
        /// <returns>True if the connect succeeded, otherwise false</returns>
        bool Connect(object target, DataGeneratedEventHandler dataGenerated, 
            StartedEventHandler started, StoppedEventHandler stopped);
        
        /// <summary>
        /// This method should be called when the target no longer wants to receive waveform data.
        /// </summary>
        /// <param name="target">Object such as chart that receives waveform data</param>
        /// <returns>True if the disconnect succeeded, otherwise false</returns>
        bool Disconnect(object target);
    }
}
