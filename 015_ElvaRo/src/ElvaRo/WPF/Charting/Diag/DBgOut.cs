using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ElvaRo.WPF.Charting.Diag
{
	internal static class DbgOut
	{
		/// <summary>
		/// Keys are case-sensitive with the default comparer; only keys added here unlock
		/// LogFormatIntKey output.
		/// </summary>
		private static HashSet<String> m_hsEnabledKeys;
		
		static DbgOut()
		{
			m_hsEnabledKeys = new HashSet<string>();
		}
		
		public static HashSet<String> EnabledKeys
		{
			get{
				return m_hsEnabledKeys;
			}
		}

		

		[Conditional("LANNEREN_DEBUG")]
		internal static void LogInt(string msg)
		{
			DbgOut.Log(msg);
		}

		internal static void Log(string msg)
		{
			Debug.WriteLine(msg);
		}
		
		[Conditional("LANNEREN_DEBUG")]
		internal static void LogFormatInt(string format, params object[] args)
		{
			DbgOut.LogFormat(format, args);
		}
		
		[Conditional("LANNEREN_DEBUG")]
		internal static void LogFormatIntKey(string key, string format, params object[] args)
		{
			// The argument list is still built at the call site when LANNEREN_DEBUG is defined,
			// even if the key is disabled.
			if(m_hsEnabledKeys != null && m_hsEnabledKeys.Contains(key))
				DbgOut.LogFormat(format, args);
		}
		
		internal static void LogFormat(string format, params object[] args)
		{
			string str = string.Format(format, args);
			Debug.WriteLine(str);
		}
		
		/// <summary>
		/// Compiled in only when DEBUG_OUT_ZoomToFit_3D is defined, independent of LANNEREN_DEBUG.
		/// </summary>
		[Conditional("DEBUG_OUT_ZoomToFit_3D")]
		internal static void ZTFLog(string message)
		{
			string msg = @" ZTF3D:	{0}";
			Debug.WriteLine(string.Format(msg, message));
		}
	}   
}
