/*
 * Appends error records to a single log file, creating the log and configuration directories when
 * needed, and drops a record whose message equals the one most recently accepted. The last
 * accepted message is kept in a static field. A repeating ten-minute timer, started after the
 * first successful write, clears that field, so a repeated error is logged again at most once per
 * timer period.
 */
using System;
using System.IO;
using System.Timers;

namespace UHPC_Plot.Services
{
    public class LogService
    {
        #region Write to log methods



        private static string lastMessageHeader = string.Empty;
        private static System.Timers.Timer messageHeaderExpiryTimer;
        /// <summary>
        /// Any exception, including a failure to create the directory or open the file, is
        /// swallowed, so callers never learn whether the record was written. Example: the messages
        /// A, A, B, A write A, skip the second A, then write B and A.
        /// </summary>
        public static void WriteToErrorLog(string className,
            string functionName, string message, string stackTrace)
        {
            try
            {
                if (!Directory.Exists(GlobalVariables.DefaultUHPCErrorLogFileDirectory))
                {
                    createDefaultDirectory();
                }

                // The message is remembered before the file is touched, so if the write below
                // fails, the same message is still treated as a duplicate next time.
                if (IsLastMessageHeader(message))
                    return;

                // Create a file to write to.
                FileStream createFileStream = new FileStream(GlobalVariables.DefaultUHPCPlotErrorLogFilePath,
                    FileMode.OpenOrCreate, FileAccess.ReadWrite);

                StreamWriter createWriter = new StreamWriter(createFileStream);
                createWriter.Close();
                createFileStream.Close();


                FileStream fileStream = new FileStream(GlobalVariables.DefaultUHPCPlotErrorLogFilePath,
                    FileMode.Append, FileAccess.Write);
                StreamWriter writer = new StreamWriter(fileStream);

                writer.WriteLine("Product: UHPC Plot v2.18.0");
                writer.WriteLine("Date/Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                writer.WriteLine("Class: " + className);
                writer.WriteLine("FunctionName: " + functionName);
                writer.WriteLine("Message: " + message);
                writer.WriteLine("StackTrace: " + stackTrace);
                writer.WriteLine("============================================");

                writer.Close();
                fileStream.Close();
                if (!IsTimerStarted)
                    StartTimer();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Set only after the timer starts. Elapsed is raised on a thread-pool thread, so the field
        /// it clears is shared with callers on other threads.
        /// </summary>
        static bool IsTimerStarted = false;
        private static void StartTimer()
        {
            messageHeaderExpiryTimer = new System.Timers.Timer(600000);
            messageHeaderExpiryTimer.Elapsed += new
                ElapsedEventHandler(MessageHeaderExpiryTimer_Elapsed);
            messageHeaderExpiryTimer.Start();
            IsTimerStarted = true;
        }

        private static void MessageHeaderExpiryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lastMessageHeader = string.Empty;
        }

        private static bool IsLastMessageHeader(string msg)
        {
            if (msg == null)
                return false;

            if (lastMessageHeader.Equals(msg))
                return true;
            
            lastMessageHeader = msg;
            return false;            
        }

        public static void createDefaultDirectory()
        {
            if (!Directory.Exists(GlobalVariables.DefaultUHPCErrorLogFileDirectory))
            {
                Directory.CreateDirectory(GlobalVariables.DefaultUHPCErrorLogFileDirectory);
            }

            if (!Directory.Exists(GlobalVariables.DefaultConfigurationDirectory))
            {
                Directory.CreateDirectory(GlobalVariables.DefaultConfigurationDirectory);
            }
        }
        #endregion
    }
}
