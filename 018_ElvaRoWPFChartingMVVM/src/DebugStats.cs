// DebugStats: the chart's debug trace (LanneRen.InputAndLifetime Log/LogTime; LanneRen.ControlOverrides calls the same format-and-arguments form
// under the scrambled name tasre.amzuo): the message goes to the debugger output.
namespace ElvaRo.WPF.ChartingMVVM
{
    internal static class DebugStats
    {
        internal static void Log(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        internal static void LogTime(string format, object[] args)
        {
            System.Diagnostics.Debug.WriteLine(string.Format(format, args));
        }
    }
}
