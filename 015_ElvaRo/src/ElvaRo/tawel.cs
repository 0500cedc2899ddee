using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ElvaRo;

namespace ElvaRo
{
	/// <summary>Class used for debug messages handling.</summary>
	internal static class tawel
	{
		// message categories for this run
		private static HashSet<string> m_hsDisableMessages;

		static tawel()
		{
			// The set starts empty, so category-filtered messages are dropped until categories are
			// added.
			m_hsDisableMessages = new HashSet<string>();
		}
		public static HashSet<string> hsDisableMessages { get { return m_hsDisableMessages; } }

		/// <summary>
		/// Calls are removed entirely unless LANNEREN_DEBUG is defined, including evaluation of the
		/// arguments.
		/// </summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void MarkNotImplemented(string sText)
		{
			UnimplementedMethod(sText);
		}

		/// <summary>Marks a method that is not implemented; does nothing.</summary>
		/// <param name="text">Add information about reason.</param>
		internal static void UnimplementedMethod(string text)
		{
		}

		/// <summary>Passes the message to the log.</summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void WriteInLogAndFile(string message, params object[] o)
		{
			WriteInLog(message, o);
		}

		/// <summary>Passes the message to the log, if its category is in the set.</summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void WriteInLogAndFileByCategory(string category, string message, params object[] o)
		{
			// A message is passed on only when its category is present in this set.
			if (m_hsDisableMessages != null && m_hsDisableMessages.Contains(category))
				WriteInLog(message, o);
		}

		/// <summary>Receives a log message; does nothing.</summary>
		internal static void WriteInLog(string message, params object[] o)
		{
		}

		/// <summary>
		/// This is governed by its own symbol, independent of LANNEREN_DEBUG.
		/// </summary>
		[Conditional("DEBUG_OUT_ZoomToFit_3D")]
		internal static void WriteInLogOnly(string szMessage)
		{
		}
	}
}
