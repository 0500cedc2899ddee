/*
 * Appends lines of text to a file whose name is held in a static field, optionally prefixed with
 * the current time, and retries failed writes for up to one second. Clear empties the file when it
 * exists.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ElvaRo;

namespace ElvaRo
{
	internal static class tawem
	{
		public static void Clear()
		{
			if (File.Exists(szFileName))
				File.WriteAllText(szFileName, "");
		}

		public static string szFileName = global::tawgm.rbqwg(16740);
		public static bool bEnabled = true;
		public static string szTimeFormat = global::tawgm.rbqwg(16669);

		public static void writeLine(string sMessage)
		{
			int iTickMax = Environment.TickCount;
			// Attempt to write the file for max 1000 milliseconds
			bool bWriteDone = false;

			var sb = new System.Text.StringBuilder();
			// bEnabled only controls the timestamp prefix; the message is written either way.
			if (bEnabled)
			{
				sb.Append(DateTime.Now.ToString(szTimeFormat));
				sb.Append(global::tawgm.rbqwg(16760));
			}
			sb.Append(sMessage);
			sb.Append(System.Environment.NewLine);

			string content = sb.ToString();

			// Any exception from opening or writing is swallowed and retried immediately, with no
			// pause, until a write succeeds or 1000 ms of tick count pass; after that the message
			// is dropped silently.
			while (true)
			{
				if (bWriteDone || Environment.TickCount >= iTickMax + 1000)
					break;
				try
				{
					using (StreamWriter sw = File.AppendText(szFileName))
					{
						sw.Write(content);
					}
					bWriteDone = true;
				}
				catch
				{ //file in use?
				}
			}
		}
	}
}
