/*
 * Exception carrying an engine message type, a description derived from that type, free-text
 * details, a timestamp and an inner exception. The parameterized constructor builds the base
 * Message as the type text, ": " and the details, and passes the inner exception to the base
 * class. The default constructor instead stamps the current local time and uses the Unknown type.
 * All values sit in internal fields behind settable properties.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// EngineException is an exception class used to send LanneRen rendering engine related exceptions.
    /// </summary>
    class EngineException : Exception
    {
        #region Public interface
        /// <summary>
        /// Time stamp of exception.
        /// </summary>
        [Description("Time stamp of exception.")]
        public DateTime TimeStamp
        {
            get { return m_dtTimeStamp; }
            set { m_dtTimeStamp = value; }
        }

        /// <summary>
        /// Engine message type.
        /// </summary>
        [Description("Engine message type.")]
        public EngineMessageType MessageType
        {
            get { return m_enumEngineMessageType; }
            set { m_enumEngineMessageType = value; }
        }

        /// <summary>
        ///  Error description.
        ///  </summary>
        [Description("Error description.")]
        public string ErrorDescription
        {
            get { return m_strErrorDesc; }
            set { m_strErrorDesc = value; }
        }

        /// <summary>
        ///  Error details.
        ///  </summary>
        [Description("Error details.")]
        public string Details
        {
            get { return m_strDetails; }
            set { m_strDetails = value; }
        }

        /// <summary>
        /// Source exception of the this EngineException.
        /// </summary>
        [Description("Source exception of the this EngineException.")]
        public new Exception InnerException
        {
            // The new keyword hides Exception.InnerException, so setting this changes only the
            // field; code reading through an Exception reference still sees the value given to the
            // base constructor.
            get { return m_excInnerException; }
            set { m_excInnerException = value; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EngineException()
        {
            // Local time. This constructor passes nothing to the base, so the base Message keeps
            // its default text.
            m_dtTimeStamp = DateTime.Now;
            m_enumEngineMessageType = EngineMessageType.Unknown;
            // The description holds only the type text, without any details.
            m_strErrorDesc = SharedExtensions.ToString(EngineMessageType.Unknown);
            m_strDetails = "";
        }

        /// <summary>
        /// Constructor for exception message.
        /// </summary>
        public EngineException(EngineMessageType messageType, string details,
                               DateTime timeStamp, Exception innerException = null)
            : base(SharedExtensions.ToString(messageType) + ": " + details, innerException)
        {
            // The base Message is already built here; for details "buffer lost" it is the type
            // text followed by ": buffer lost".
            m_enumEngineMessageType = messageType;
            m_strDetails = details;
            m_dtTimeStamp = timeStamp;
            m_excInnerException = innerException;
            m_strErrorDesc = SharedExtensions.ToString(messageType);
        }
        #endregion

        #region Internal variables
        /// <summary>
        /// Internal, so code in the same assembly can set these directly without the properties.
        /// </summary>
        internal DateTime m_dtTimeStamp;
        internal EngineMessageType m_enumEngineMessageType;
        internal string m_strErrorDesc,
                        m_strDetails;
        internal Exception m_excInnerException;
        #endregion
    }
}
