// IVisible, implemented by SeriesBaseXY, SeriesBase3D, Sector and PieSlice, and called by
// SeriesBaseXY and ViewBase.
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
