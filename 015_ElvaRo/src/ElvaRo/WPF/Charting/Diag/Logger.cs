using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ElvaRo.WPF.Charting.Diag
{
    /// <summary>
    /// Logger to write log messages to file.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Path for the log file. Should be changed by user if required.
        /// </summary>
        public static string Path = @"c:\temp\LC_DEBUG_LOG.txt";
        /// <summary>
        /// Should time stamp be stamped in the message.
        /// </summary>
        public static bool InsertTime = true;
        /// <summary>
        /// Time format, if InsertTime is enabled.
        /// </summary>
        public static string TimeFormat = "mm:ss.fff";

        /// <summary>
        /// Clears log file contents if it exists.
        /// </summary>
        public static void Clear()
        {
            if (File.Exists(Path))
            {
                File.WriteAllText(Path, "");
            }
        }
        /// <summary>
        /// Writes a message to the log. New line is automaticaly added.
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLine(string msg)
        {

            // TickCount is in milliseconds and wraps after about 24.9 days, so the one-second
            // window can end early or run longer near the wrap.
            int start = Environment.TickCount;

            bool writeDone = false;
            var builder = new StringBuilder();
            if (InsertTime)
            {
                // The default mm:ss.fff stamp omits the hour, so entries an hour apart show the
                // same time.
                builder.Append(DateTime.Now.ToString(TimeFormat));
                builder.Append(" - ");
            }
            builder.Append(msg);
            builder.Append(Environment.NewLine);

            string final = builder.ToString();

            // Retries for up to one second, e.g. while another process holds the file; afterwards
            // the message is dropped without any error.
            while (!writeDone && Environment.TickCount < start + 1000)
            {
                try
                {
                    // AppendText creates the file if missing, but not a missing directory, so
                    // every attempt fails in that case.
                    using (System.IO.StreamWriter sw = File.AppendText(Path))
                    {
                        sw.Write(final);
                    }
                    writeDone = true;
                }
                catch
                {
                    //Keep trying
                }
                //if write didn't happen, try again for 1 sec max.
            }

        }


    }
}
