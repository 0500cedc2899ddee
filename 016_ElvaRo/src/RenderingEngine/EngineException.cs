/*
 * Carries a rendering engine failure along with its engine message type, a description made from
 * that type, free-text details, a timestamp and the exception that caused it. The full constructor
 * builds the standard Exception message as the type's text, a colon and the details. It also
 * stores every value in fields that the properties read and write directly, so later assignments
 * change the properties but never the Message that was already built.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Exception for rendering engine errors.
    /// </summary>
    class EngineException : Exception
    {
        #region Private fields

        /// <summary>
        /// Time of the exception.		
        /// </summary>
        internal DateTime m_dtTimeStamp;

        /// <summary>
        /// Message type of the exception.
        /// </summary>
        internal ElvaRo.WPF.BindableCharting.EngineMessageType 
            m_enumEngineMessageType;
        
        /// <summary>
        /// Explaining message of this exception.
        /// </summary>
        internal string m_strErrorDesc;
        
        /// <summary>
        /// Details of this exception.
        /// </summary>
        internal string m_strDetails;
        
        /// <summary>
        /// Internal exception that cause this exception.
        /// </summary>
        internal Exception m_excInnerException;

        #endregion

        #region Public methods

        /// <summary>
        /// Time stamp of this exception.
        /// </summary>
        [
            Description("Time stamp of exception.")
        ]
        public DateTime TimeStamp
        {
            get { return m_dtTimeStamp; }
            set { m_dtTimeStamp = value; }
        }

        /// <summary>
        /// Message type of this exception.
        /// </summary>
        [
            Description("Engine message type.")
        ]
        public ElvaRo.WPF.BindableCharting.EngineMessageType 
            MessageType
        {
            get { return m_enumEngineMessageType; }
            set { m_enumEngineMessageType = value; }
        }
        
        /// <summary>
        /// Error description of this exception.
        /// </summary>
        [
            Description("Error description.")
        ]
        public string ErrorDescription
        {
            get { return m_strErrorDesc; }
            set { m_strErrorDesc = value; }
        }

        /// <summary>
        /// Details of this exception.
        /// </summary>
        [
            Description("Error details.")
        ]
        public string Details
        {
            get { return m_strDetails; }
            set { m_strDetails = value; }
        }

        /// <summary>
        /// Inner exception that cause this EngineException.
        /// </summary>
        [
            Description("Source exception of the this EngineException.")
        ]
        public new Exception InnerException
        {
            // Returns this class's own field, not the base Exception.InnerException; only the full
            // constructor also passes the inner exception to the base, and assigning this property
            // leaves the base value unchanged.
            get { return m_excInnerException; }
            set { m_excInnerException = value; }
        }
        
        /// <summary>
        /// Constructor for the engine exception.
        /// </summary>
        public EngineException() : base()
        {
            // The parameterless constructor stamps local time at construction, whereas the full
            // constructor takes the timestamp from the caller.
            m_dtTimeStamp = DateTime.Now;
            m_enumEngineMessageType =
                ElvaRo.WPF.BindableCharting.EngineMessageType.Unknown;
            // The description comes from the same text conversion of the message type that the
            // full constructor uses, so both constructors describe errors consistently; details
            // start empty rather than null.
            m_strErrorDesc = ElvaRo.WPF.BindableCharting.SharedExtensions.ToString(
                ElvaRo.WPF.BindableCharting.EngineMessageType.Unknown);
            m_strDetails = "";
        }
        
        /// <summary>
        /// Constructor for the engine exception.
        /// </summary>
        /// <param name="messageType">Type of this exception.</param>
        /// <param name="details">Description of this exception.</param>
        /// <param name="timeStamp">Timestamp of the exception.</param>
        /// <param name="innerException">Source exception that may have caused
        /// this exception. Set to null if there is no source exception.
        /// </param>
        public EngineException(ElvaRo.WPF.BindableCharting.EngineMessageType messageType,
            string details,
            DateTime timeStamp,
            Exception innerException = null) : base (
            ElvaRo.WPF.BindableCharting.SharedExtensions.ToString(messageType) + ": " + details,
            innerException)
        {
            // The base Message has already been built from messageType and details by the base
            // call, so these assignments only fill the fields behind the properties.
            m_enumEngineMessageType = messageType;
            m_strDetails = details;
            m_dtTimeStamp = timeStamp;
            m_excInnerException = innerException;
            // ErrorDescription holds only the type's text, without the details that Message also
            // contains.
            m_strErrorDesc = ElvaRo.WPF.BindableCharting.SharedExtensions.ToString(messageType);
        }
        #endregion
    }
}
