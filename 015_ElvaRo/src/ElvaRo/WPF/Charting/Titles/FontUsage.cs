// FontUsage: the titles, nags, axes and legend boxes use it.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Where a default font is used. DefaultFonts.Create gives the font for each value.
	/// </summary>
	[Description("Where a default font is used.")]
	internal enum FontUsage
	{
		Default,
		AnnotationBase,
		AnnotationMapPowered,
		AxisBaseLabels,
		AxisPolarBaseLabels,
		AxisSmithBaseLabels,
		AxisXTitle,
		AxisYTitle,
		AxisYUnits,
		Axis3DTitle,
		Axis3DUnits,
		BandTitle,
		BarLabel,
		BarSeries3DLabels,
		BarSeries3DTitle,
		ChartHint,
		ChartTitle,
		ContourLineTextStyle,
		DataCursorLabel,
		DataCursorResultTableRow,
		DataCursorResultTableTitle,
		EvaluationNag,
		HighLowSeriesBaseTitle,
		HighLowSeriesTitle,
		ImageLayerTitle,
		LegendBox3DCategory,
		LegendBoxItemTitle,
		LegendBoxPolarCategory,
		LegendBoxXYCategory,
		PieSliceTitle,
		PolarSectorTitle,
		PolygonSeriesTitle,
		RenderingDebugInfo,
		SeriesBaseRoundTitle,
		SeriesTitle,
		SubscriptionEndedNag
	}
}
