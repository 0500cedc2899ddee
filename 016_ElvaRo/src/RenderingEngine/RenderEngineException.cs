/*
 * Exception type for rendering engine failures that can carry an integer device-removed code along
 * with the usual message and inner exception. The code stays zero unless the code-taking
 * constructor or the internal setter supplies it.
 */
using System;
using System.Runtime.Serialization;

namespace ElvaRo.RenderingEngine
{
    internal class RenderEngineException : Exception
    {
        public RenderEngineException()
        {
        }

        public RenderEngineException(string str)
            : base(str)
        {
        }

        /// <summary>
        /// Only the base exception state is restored here, since the device-removed code is not
        /// read from info and stays zero.
        /// </summary>
        public RenderEngineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public RenderEngineException(string str, System.Exception innerException)
            : base(str, innerException)
        {
        }

        /// <summary>
        /// The inner exception defaults to null, so a code can be attached without a cause.
        /// </summary>
        public RenderEngineException(string str, int DevRemovedCode, System.Exception innerException=null)
            : base(str, innerException)
        {
            m_DevRemovedCode = DevRemovedCode;
        }

        public int DeviceRemovedCode
        {
            get { return m_DevRemovedCode; }
            internal set { m_DevRemovedCode = value; }
        }
        private int m_DevRemovedCode;
    }
}
