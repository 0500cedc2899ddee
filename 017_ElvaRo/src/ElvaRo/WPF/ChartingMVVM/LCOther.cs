namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    
    /// <summary>
    /// Describes highlighting state changed events.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public delegate void HighlightedStateEventHandler(object sender, HighlightedStateEventArgs e);

    /// <summary>
    /// Messages with information about error minimum level.
    /// </summary>
    public struct EngineWarning
    {
        /// <summary>
        /// Message severity.
        /// </summary>
        public MessageSeverity MessageSeverity;
        /// <summary>
        /// Message type.
        /// </summary>
        public EngineMessageType MessageType;
        /// <summary>
        /// Description of the message.
        /// </summary>
        public string Description;
        /// <summary>
        /// Additional details.
        /// </summary>
        public string Details;
        /// <summary>
        /// TimeStamp of the message.
        /// </summary>
        public DateTime TimeStamp;
    }

    /// <summary>
    /// Severity levels for ChartMessage
    /// </summary>
    [System.ComponentModel.Description("Severity levels for ChartMessage")]
    public enum MessageSeverity
    {
        /// <summary>
        /// NoMinimumLevel is only used in setting ChartMessageMinimumLevel to allow all messages to be sent to the user. 
        /// Should not be used in ChartMessage events as this will cause a warning.
        /// </summary>
        [System.ComponentModel.Description("NoMinimumLevel is only used in setting ChartMessageMinimumLevel to allow all messages to be sent to the user. Should not be used in ChartMessage events as this will cause a warning.")]
        NoMinimumLevel = 0,
        /// <summary>
        /// Debug message. The user is usually not interested in this.
        /// </summary>
        [System.ComponentModel.Description("Debug message. The user is usually not interested in this.")]
        Debug = 10,
        /// <summary>
        /// Information, not an error. Should not require any actions from the user.
        /// Some incorrect usage of LanneRen has happened. 
        /// </summary>
        [System.ComponentModel.Description("Information, not an error. Should not require any actions from the user. Some incorrect usage of LanneRen has happened. ")]
        Information = 20,
        /// <summary>
        /// Warning, not an error. User action might be required.
        /// </summary>
        [System.ComponentModel.Description("Warning, not an error. User action might be required.")]
        Warning = 30,
        /// <summary>
        /// An error happened that should have been recovered. User action might be required. User must listen to ChartMessage events or 
        /// the message will be thrown as an exception.
        /// </summary>
        [System.ComponentModel.Description("An error happened that should have been recovered. User action might be required. User must listen to ChartMessage events or the message will be thrown as an exception.")]
        RecoverableError = 40,
        /// <summary>
        /// An error happened in the application that the chart couldn't recover from.User must listen to ChartMessage events or 
        /// the message will be thrown as an exception.
        /// </summary>
        [System.ComponentModel.Description("An error happened in the application that the chart couldn't recover from. User must listen to ChartMessage events or the message will be thrown as an exception.")]
        UnrecoverableError = 50,
        /// <summary>
        /// Critical error, will result in an exception in all cases.
        /// </summary>
        [System.ComponentModel.Description("Critical error, will result in an exception in all cases.")]
        Critical = 60
    }
}
