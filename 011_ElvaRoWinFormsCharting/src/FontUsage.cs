using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
		AxisXUnits,
		AxisYUnits,
		Axis3DTitle,
		Axis3DUnits,
		BandTitle,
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
