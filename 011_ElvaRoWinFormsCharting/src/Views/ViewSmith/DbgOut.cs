// DbgOut: joined from 016_ElvaRo/src/WPF/BindableCharting/Diag/DbgOut.cs (first commit), with only the members that this
// flavour calls (Log, and LogFormat for ViewSmith.CalcRadius's trace, which named it DebugTrace.Write; 016 calls DbgOut.LogFormat at the same
// statement). Its body is empty in 016 as well.
namespace ElvaRo.WinForms.Charting.Diag
{
    internal static class DbgOut
    {
        internal static void LogFormat(string format, params object[] args)
        {
        }

        // 016 DbgOut.Log (Diag/DbgOut.cs:37, empty there too): ChartNode.2 and TouchPointCollection call it (016's same statements).
        internal static void Log(string msg)
        {
        }
    }
}
