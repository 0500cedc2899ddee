using System;
using System.Text;
using System.IO;

/// <summary>
/// A collection of methods to output debug trace and messages.
/// </summary>
static class TraceFileLog
{
    /// <summary>
    /// Specifies the trace file used by the charting control for logging debug messages.
    /// </summary>
    static public string TraceFile = "LCTrace.txt";

    static public bool bPrefix = true;

    static public string sDateFormat = "yyyy-MM-dd HH:mm:ss.fff";

    /// <summary>
    /// Truncates an existing file; a missing file is not created.
    /// </summary>
    static public void ClearTraceFile()
    {
        if (File.Exists(TraceFile))
        {
            File.WriteAllText(TraceFile, "");
        }
    }

    static public void AppendTrace(string message)
    {
        int tick = Environment.TickCount;
        bool b = false;

        var sb = new StringBuilder();

        if (bPrefix)
        {
            sb.Append(DateTime.Now.ToString(sDateFormat));
            sb.Append(": ");
        }

        sb.Append(message);
        sb.Append(Environment.NewLine);

        // Built once, so every retry writes the same timestamp.
        string outputlinstr = sb.ToString();

        // Retries for about one second of TickCount while the file cannot be opened; after that
        // the message is dropped without error.
        while (b == false && Environment.TickCount < tick + 1000)
        {
            try
            {
                using (StreamWriter w = File.AppendText(TraceFile))
                    w.Write(outputlinstr);
                b = true;
            }
            catch { ; }
        }
    }
}
