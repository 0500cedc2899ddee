using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ElvaRo.WPF.ChartingMVVM.Debug
{
    /// <summary>
    /// Helper class to do diagnostic output to a text file.
    /// </summary>
    static class DiagnosticTextFile
    {
        public static string FilePath = @"C:\Temp\LCMVVMDiagnostic.txt";
        public static bool WriteTimestamp = true;
        public static string TimestampFormat = "yyyy-MM-dd HH:mm:ss:fff";

        public static void Clear()
        {
            // Only empties a file that already exists. It never creates one.
            if (File.Exists(FilePath))
            {
                File.WriteAllText(FilePath, "");
            }
        }
        public static void Append(string value)
        {
            // Custom appendix with 1000ms latest timestamp, because usual file lock situation is that it is locked for some
            // time.
            var stopTimestamp = Environment.TickCount;
            bool success = false;

            StringBuilder sb = new StringBuilder();

            // The timestamp uses local time.
            if (WriteTimestamp)
            {
                sb.Append(DateTime.Now.ToString(TimestampFormat));
                sb.Append(": ");
            }

            sb.Append(value);
            sb.Append(Environment.NewLine);

            string valueWithMessage = sb.ToString();

            // The file may be locked for a short time, so writing is retried for up to 1000 ms.
            // Exceptions are swallowed, and the line is dropped if time runs out.
            while (!success && Environment.TickCount < (stopTimestamp + 1000))
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(FilePath))
                    {
                        sw.Write(valueWithMessage);
                    }
                    success = true;
                }
                catch
                {
                }
            }
        }
    }
}
