// ZoomPanOptionsBase: a member that nothing calls: HandleThemeChange, moved verbatim from
// ZoomPanOptionsBase.cs. No file in any part calls it (018's copy is uncalled too), and the Fill.HandleThemeChange it calls
// is declared in no part. Kept out of the build (exclude.txt); the README names it as an uncalled member on names no part declares.
namespace ElvaRo.WPF.Charting.Views
{
	public partial class ZoomPanOptionsBase : ChartNode
	{
		/// <summary>
		/// Handle theme changes on request.
		/// </summary>
		internal void HandleThemeChange()
		{
			// Only the two fills are told about theme changes. The line styles keep their colors.
			if (m_zoomOutRectFill != null) { m_zoomOutRectFill.HandleThemeChange(); }
			if (m_zoomRectFill != null) { m_zoomRectFill.HandleThemeChange(); }
		}
	}
}
