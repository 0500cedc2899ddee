/*
 * Appends optionally timestamped text lines to a log file at a settable path, retrying each write
 * for about a second; Clear empties that file if it exists.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ElvaRo.WPF.BindableCharting.Diag
{
    static class Logger
    {
        static public string Path = @"c:\temp\LC_DEBUG_LOG.txt";

        static public bool InsertTime = true;
        /// <summary>
        /// Minutes, seconds and milliseconds only, so a line starts like "07:42.315 - " before the
        /// message.
        /// </summary>
        static public string TimeFormat = @"mm:ss.fff";
        static public void Clear()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.WriteAllText(@Path, string.Empty);
            }
        }

        static public void WriteLine(string msg)
        {
            int startTime = Environment.TickCount;
            bool success = false;
            var sb = new StringBuilder();
            if (Logger.InsertTime)
            {
                sb.Append(DateTime.Now.ToString(Logger.TimeFormat));
                sb.Append(@" - ");
            }
            sb.Append(msg);
            sb.Append(Environment.NewLine);
            string output = sb.ToString();

            // Retries the append until it succeeds or about 1000 ms of TickCount pass; exceptions
            // such as a locked file are swallowed, so an unwritten line is silently lost.
            while (success == false && Environment.TickCount < startTime + 1000)
            {
                 try
                {
                    // Open the log file and append to it.
                     using (StreamWriter stream = File.AppendText(@Logger.Path))
                    {
                        // Write the line.
                        stream.Write(output);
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
