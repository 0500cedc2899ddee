using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Severity levels for ChartMessage
    /// </summary>
    [Description("Severity levels for ChartMessage")]
    public enum MessageSeverity
    {
        /// <summary>
        /// NoMinimumLevel is only used in setting ChartMessageMinimumLevel to allow all messages to be sent to the user.
        /// Should not be used in ChartMessage events as this will cause a warning.
        /// </summary>
        [Description("NoMinimumLevel is only used in setting ChartMessageMinimumLevel to allow all messages to be sent to the user. Should not be used in ChartMessage events as this will cause a warning.")]
        NoMinimumLevel = 0,
        /// <summary>
        /// Debug message. The user is usually not interested in this.
        /// </summary>
        [Description("Debug message. The user is usually not interested in this.")]
        Debug = 10,
        /// <summary>
        /// Information, not an error. Should not require any actions from the user. 
        /// Some incorrect usage of LightningChart has happened. 
        /// </summary>
        [Description("Information, not an error. Should not require any actions from the user. Some incorrect usage of LightningChart has happened. ")]
        Information = 20,
        /// <summary>
        /// Warning, not an error. User action might be required.
        /// </summary>
        [Description("Warning, not an error. User action might be required.")]
        Warning = 30,
        /// <summary>
        /// An error happened that should have been recovered. User action might be required.
        /// User must listen to ChartMessage events or the message will be thrown as an exception.
        /// </summary>
        [Description("An error happened that should have been recovered. User action might be required. User must listen to ChartMessage events or the message will be thrown as an exception.")]
        RecoverableError = 40,
        /// <summary>
        /// An error happened in the application that the chart couldn't recover from.
        /// User must listen to ChartMessage events or the message will be thrown as an exception.
        /// </summary>
        [Description("An error happened in the application that the chart couldn't recover from. User must listen to ChartMessage events or the message will be thrown as an exception.")]
        UnrecoverableError = 50,
        /// <summary>
        /// Critical error, will result in an exception in all cases.
        /// </summary>
        [Description("Critical error, will result in an exception in all cases.")]
        Critical = 60
    }
}
