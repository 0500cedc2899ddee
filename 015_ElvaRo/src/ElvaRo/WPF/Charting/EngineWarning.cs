// EngineWarning: joined from 018_ElvaRoWPFChartingMVVM/src/EngineWarning.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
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
