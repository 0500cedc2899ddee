// Out of the build: first-commit field declarations of SeriesBaseRound.cs (018 SeriesRound), kept verbatim. They repeat
// RoundItemBase's fields (017 Views/ViewRound/RoundItemBase.cs :389-399) now that SeriesBaseRound derives RoundItemBase
// (lead, session 12; 016 and 017 SeriesBaseRound derive it and declare none of these): the class's statements read the
// base's fields, so readers through RoundItemBase (data cursor, legend, views) see the same title, palette and flags.
namespace ElvaRo.WPF.ChartingMVVM.SeriesRound
{
	using ElvaRo.WPF.ChartingMVVM.Titles;

	public abstract partial class SeriesBaseRound
	{
		/// <summary>
		/// This is the inverse of ClipInsideGraph. Its default of false matches the property
		/// default of true, meaning the series is clipped.
		/// </summary>
		private bool m_bDrawOutside;
		internal int m_iAssignPolarAxisIndex;
		internal RoundSeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal string m_strUnitsText;
		private bool m_bIncludeInAutoFit = true;
		internal bool m_bShowInLegendBox = true;
		internal string m_strLegendBoxValuesFormat = "y1: {Y1:F4}";
	}
}
