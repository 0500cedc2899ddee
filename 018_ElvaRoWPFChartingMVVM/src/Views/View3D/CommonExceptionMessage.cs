// Written from its caller (View3D.4 ConvertSeriesValueRangesTo3DWorldRanges), declared in no part: the exception
// message class the first commit names, with the one message it reads; the text is 016 View3D.3's at the same throw.
namespace ElvaRo.Common
{
	internal static class CommonExceptionMessage
	{
		internal const string ExceptionValueRangeNotSupportedLogAxes = "Range can't be evaluated for logarithmic axes";
	}
}
