using System;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Work-around WARP exception.
	/// </summary>
	public class WorkAroundWarpException : Exception
	{
		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public WorkAroundWarpException()
		{
		}

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		/// <param name="message">Message.</param>
		public WorkAroundWarpException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="inner">Inner exception.</param>
		public WorkAroundWarpException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Constructs a new instance of this class from serialized data.
		/// </summary>
		protected WorkAroundWarpException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
