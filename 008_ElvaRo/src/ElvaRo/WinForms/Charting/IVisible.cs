// IVisible: declared nowhere in the repository; written from its implementers (SeriesBaseXY,
// SeriesBase3D, Sector, PieSlice) and its callers (SeriesBaseXY, ViewBase).
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// An item whose visibility the legend box check box toggles.
	/// </summary>
	internal interface IVisible
	{
		bool IsVisible { get; }

		void SetVisible(bool visible);
	}
}
