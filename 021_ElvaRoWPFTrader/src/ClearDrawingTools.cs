/*
 * Three choices for clearing drawing tools; None comes last, so the default zero value is
 * NewDataAndTimeRange.
 */
namespace ElvaRo.WPF.Trader
{
	public enum ClearDrawingTools
	{
		NewDataAndTimeRange,
		NewData,
		None
	}
}
