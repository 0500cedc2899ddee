/*
 * Exception for rendering-thread failures. Besides the usual message, inner exception and
 * serialization constructors, it carries a thread count.
 */
using System;

internal class RenderingThreadException : Exception
{
    private int m_iThreadCount;

    public RenderingThreadException() {}

    public RenderingThreadException(string sMessage)
        : base(sMessage) {}

    public RenderingThreadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context) {}

    public RenderingThreadException(string sMessage, Exception inner) 
        : base(sMessage, inner) {}

	/// <summary>
	/// The thread count is stored with the message, and inner defaults to null.
	/// </summary>
	public RenderingThreadException(string sMessage, int _iNumOfThreads, Exception inner = null)
        : base(sMessage, inner)
    {
        m_iThreadCount = _iNumOfThreads;
	}

	public int ThreadCount
	{
		get
		{
			return m_iThreadCount;
		}
		internal set
		{
			m_iThreadCount = value;
		}
	}
}
