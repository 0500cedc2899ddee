using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interface that must be implemented by all components that read waveform data from a file.
    /// Note, that the data source must also support <code>IDataSource</code> interface.
    /// </summary>
    public interface IFileDataSource : IDataSource
    {
        /// <summary>
        /// End of file event.
        /// The file data source should send this event when the end of file has been reached while reading data.
        /// </summary>
        event EndOfFileEventHandler EndOfFile;

        /// <summary>
        /// Marker read event. 
        /// The file data source should send this event when a marker, such as event, has been read from the data file.
        /// </summary>
        event MarkerReadEventHandler MarkerRead;
        
        /// <summary>
        /// This method should be called when the target is ready to receive waveform data.
        /// Typically the target is a chart or similar system, and this interface is implemented by waveform data generators.
        /// </summary>
        /// <param name="target">Object such as chart that receives waveform data</param>
        /// <param name="dataGenerated">Data generation callback</param>
        /// <param name="started">Start callback</param>
        /// <param name="stopped">Stop callback</param>
        /// <param name="endOfFile">End of file callback</param>
        /// <param name="markerRead">Marker read callback</param>
        /// <returns>True if the connect succeeded, otherwise false</returns>
        bool Connect(object target, DataGeneratedEventHandler dataGenerated, 
            StartedEventHandler started, StoppedEventHandler stopped, 
            EndOfFileEventHandler endOfFile, MarkerReadEventHandler markerRead);
    }
}
