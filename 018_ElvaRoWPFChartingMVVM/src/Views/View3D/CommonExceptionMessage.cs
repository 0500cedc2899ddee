// The exception message class that View3D.CoordinateConversion ConvertSeriesValueRangesTo3DWorldRanges names, with the one message it reads.
namespace ElvaRo.Common
{
	internal static class CommonExceptionMessage
	{
		internal const string ExceptionValueRangeNotSupportedLogAxes = "Range can't be evaluated for logarithmic axes";
	}
}
