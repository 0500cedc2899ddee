using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Engine warnings.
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
        /// Description.
        /// </summary>
        public string Description;

        /// <summary>
        /// Details.
        /// </summary>
        public string Details;

        /// <summary>
        /// Timestamp.
        /// </summary>
        public DateTime TimeStamp;
    }
}
