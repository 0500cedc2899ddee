// DbgOut, with only the members called (Log, and LogFormat for ViewSmith.CalcRadius's trace). Its body is empty.
namespace ElvaRo.WinForms.Charting.Diag
{
    internal static class DbgOut
    {
        internal static void LogFormat(string format, params object[] args)
        {
        }

        // DbgOut.Log (empty): ChartNode.Lifetime and TouchPointCollection call it.
        internal static void Log(string msg)
        {
        }
    }
}
