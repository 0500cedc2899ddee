// FreeformPointLineSeries: members that nothing reads: moved verbatim from
// FreeformPointLineSeries.cs. m_linePen is read by no file in 015/023; its only writer, UpdateLinePen, calls
// ChartTools.GetAntialiasModes, whose MultisampleModes / LineStyle.AntiAliasType / AntialiasType are declared in no part.
// UpdateLinePen stays in FreeformPointLineSeries.cs with an empty body (SeriesBaseXY calls it on a LineStyle change).
// Kept out of the build (exclude.txt); the README names it as uncalled members on names no part declares.
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	public partial class FreeformPointLineSeries
	{
		[NonSerialized] internal MultisampleModes m_linePen;

		internal void UpdateLinePen() => m_linePen = ChartTools.GetAntialiasModes(m_lineStyle);
	}
}
