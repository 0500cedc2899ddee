// Written from the callers: the debug-output classes the first commit calls and no part declares (DebugLog.Write in
// 017 View3DBase.ZoomToFit and 018 Camera3D.SetHoriz_TargetCoordinate, Log.Exception in 018 Camera3D, DebugTrace.Write in 018 ViewSmith.CalcRadius). They stand
// where 016 calls its Diag/DbgOut (016 ViewSmith :327 DbgOut.LogFormat at CalcRadius' same statement, 016 Camera3D :897),
// whose Log/LogFormat bodies are empty in 016 as well: nothing is written.
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	internal static class DebugLog
	{
		internal static void Write(string format, params object[] args)
		{
		}
	}

	internal static class Log
	{
		internal static void Exception(string msg)
		{
		}
	}
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	internal static class DebugTrace
	{
		internal static void Write(string format, params object[] args)
		{
		}
	}
}
