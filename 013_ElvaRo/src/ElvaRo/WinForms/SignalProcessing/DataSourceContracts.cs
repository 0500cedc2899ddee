namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Parameterless action.
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// Raised when a property of a component has changed.
    /// </summary>
    public delegate void ChangedEventHandler(object sender, System.EventArgs args);

    /// <summary>
    /// Raised when new data has been generated.
    /// </summary>
    public delegate void DataGeneratedEventHandler(DataGeneratedEventArgs args);

    /// <summary>
    /// Raised when the end of the file has been reached.
    /// </summary>
    public delegate void EndOfFileEventHandler();

    /// <summary>
    /// Raised when a marker has been read from the file.
    /// </summary>
    public delegate void MarkerReadEventHandler(MarkerReadEventArgs args);

    /// <summary>
    /// Raised when the source has started.
    /// </summary>
    public delegate void StartedEventHandler(StartedEventArgs args);

    /// <summary>
    /// Raised when the source has stopped.
    /// </summary>
    public delegate void StoppedEventHandler();

    /// <summary>
    /// The DataGeneratedStatus enum.
    /// </summary>
    public enum DataGeneratedStatus : int
    {
        /// <summary> generation succeeded </summary>
        Ok = 0,
        /// <summary> generation failed </summary>
        UnknownError = 1
    }

    /// <summary>
    /// A source of generated data.
    /// </summary>
    public interface IDataSource
    {
        /// <summary> Raised when new data has been generated. </summary>
        event DataGeneratedEventHandler DataGenerated;

        /// <summary> Raised when the source has started. </summary>
        event StartedEventHandler Started;

        /// <summary> Raised when the source has stopped. </summary>
        event StoppedEventHandler Stopped;

        /// <summary> Connects a target to the source. </summary>
        bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped);

        /// <summary> Disconnects a target from the source. </summary>
        bool Disconnect(object target);
    }

    /// <summary>
    /// A source of data read from a file.
    /// </summary>
    public interface IFileDataSource : IDataSource
    {
        /// <summary> Raised when the end of the file has been reached. </summary>
        event EndOfFileEventHandler EndOfFile;

        /// <summary> Raised when a marker has been read. </summary>
        event MarkerReadEventHandler MarkerRead;

        /// <summary> Connects a target to the source. </summary>
        bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped, EndOfFileEventHandler endOfFile, MarkerReadEventHandler markerRead);
    }

    /// <summary>
    /// A waveform component.
    /// </summary>
    public interface IWaveFormComponent
    {
        /// <summary> Raised when a property has changed. </summary>
        event ChangedEventHandler PropertyChanged;

        /// <summary> Identifier of the component. </summary>
        System.Guid Id { get; set; }

        /// <summary> Creates a copy of the component. </summary>
        IWaveFormComponent CreateCopy();
    }
}
