using System;

using ElvaRo.WPF.ChartingMVVM.tools.ErrorHandling;

namespace ElvaRo.WPF.ChartingMVVM.tools.ErrorHandling
{
    /// <summary>
    /// Engine exception class.
    /// </summary>
    internal class EngineException :
      Exception
    {
        [System.ComponentModel.DescriptionAttribute("Time stamp of exception.")]
        public DateTime TimeStamp { get; set; }

        [System.ComponentModel.DescriptionAttribute("Engine message type.")]
        public EngineMessageType MessageType { get; set; }

        [System.ComponentModel.DescriptionAttribute("Error description.")]
        public string Description { get; set; }

        [System.ComponentModel.DescriptionAttribute("Error details.")]
        public string Details { get; set; }

        [System.ComponentModel.DescriptionAttribute("Source exception of the this EngineException.")]
        public Exception SourceException { get; set; }

        /// <summary>
        /// Initializes a new instance of the EngineException
        /// </summary>
        public EngineException()
        {
            // The parameterless form takes the local time and the Unknown type, with empty
            // details.
            TimeStamp = DateTime.Now;
            MessageType = EngineMessageType.Unknown;
            Description =
              tasrc.amzue(EngineMessageType.Unknown);
            Details = "";
        }

        /// <summary>
        /// Initializes a new instance of the EngineException
        /// </summary>
        /// <param name="type">Message type.</param>
        /// <param name="message">Error details.</param>
        /// <param name="ts">Time stamp.</param>
        /// <param name="ex">The specified exception that created this exception</param>
        public EngineException(EngineMessageType type, string message, DateTime ts, Exception ex = null)
          : base(tasrc.amzue(type) +
              " occurred: " + message, ex)
        {
            this.MessageType =
              type;
            this.Details =
              message;
            this.TimeStamp =
              ts;
            this.SourceException =
              ex;
            this.Description =
              tasrc.amzue(type);
        }

    }
}
