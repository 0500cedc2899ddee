/*
 * Exception type for rendering failures that the engine treats as fatal. Besides the usual message
 * and inner-exception constructors, it can carry a device-removed code as an int.
 */
using System;
using System.Runtime.Serialization;

namespace ElvaRo.RenderingEngine {
    /// <summary>
    /// Errors that are fatal to the rendering engine and will require total reset are
    /// thrown as RenderEngineException.
    /// </summary>
    internal class RenderEngineException : Exception {
        /// <summary>
        /// Stays 0 unless the constructor that takes a code, or the internal setter, supplies one,
        /// so 0 means no code was given.
        /// </summary>
        private int m_DevRemovedCode = 0;

        /// <summary>
        /// Initializes a new instance of the RenderEngineException class.
        /// </summary>
        public RenderEngineException() {
        }

        /// <summary>
        /// Initializes a new instance of the RenderEngineException class.
        /// </summary>
        /// <param name="str">Exception message.</param>
        public RenderEngineException(string str)
            : base(str) {
        }

        /// <summary>
        /// Initializes a new instance of the RenderEngineException class.
        /// </summary>
        public RenderEngineException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }

        /// <summary>
        /// Initializes a new instance of the RenderEngineException class.
        /// </summary>
        /// <param name="str">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public RenderEngineException(string str, Exception innerException)
            : base(str, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the RenderEngineException class.
        /// </summary>        
        /// <param name="innerException">Inner exception.</param>
        /// <param name="DevRemovedCode">device removed error code.</param>
        public RenderEngineException(string str, int DevRemovedCode, Exception innerException = null)
            : base(str, innerException) {            
            m_DevRemovedCode = DevRemovedCode;
        }

        /// <summary>
        /// Anyone can read the code, but only code in this assembly can change it after
        /// construction.
        /// </summary>
        public int DeviceRemovedCode {
            get {
                return m_DevRemovedCode;
            }
            internal set {
                this.m_DevRemovedCode = value;
            }
        }

    }
}
