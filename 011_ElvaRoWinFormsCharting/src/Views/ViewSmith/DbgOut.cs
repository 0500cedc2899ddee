// DbgOut: joined from 016_ElvaRo/src/WPF/BindableCharting/Diag/DbgOut.cs (first commit), with only the member that this
// flavour calls (ViewSmith.CalcRadius's trace, which named it DebugTrace.Write; 016 calls DbgOut.LogFormat at the same
// statement). Its body is empty in 016 as well.
namespace ElvaRo.WinForms.Charting.Diag
{
    internal static class DbgOut
    {
        internal static void LogFormat(string format, params object[] args)
        {
        }
    }
}
