// ILegendBoxItem: the members the chart's legend box rendering and LegendBoxLayoutCalculator use, implemented explicitly by
// the legend box items.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// An item that a legend box lists: its title, units, palette scale and icon.
	/// </summary>
	internal interface ILegendBoxItem
	{
		bool IsValid { get; }
		bool IsShownInLegendBox { get; }
		bool IsVisible { get; }
		bool IsHighlighted { get; }
		bool RenderWithScale { get; }
		bool IsPaletted { get; }
		bool HasWireframeEnabled { get; }
		int LegendBoxIndex { get; }
		int LegendBoxOrderIndex { get; }
		BorderedFilledTitle Title { get; }
		BorderedFilledTitle YAxisUnits { get; }
		string UnitsText { get; }
		ValueRangePalette Palette { get; }
		ColorRD ToneColor { get; }
		SurfaceFillStyle SurfaceFillStyle { get; }
		double ContourLineWidth { get; }
		ColorRD ContourLineColor { get; }
		double WireframeLineWidth { get; }
		ColorRD WireframeLineColor { get; }
		LinePattern WireframeLinePattern { get; }
		SurfaceWireframeType3D WireframeType3D { get; }
		UserInteractiveObject.InteractionState InteractionState { get; }

		/// <summary>
		/// Rectangle of the item's text.
		/// </summary>
		void whdeu(RectangleRD rect);

		/// <summary>
		/// Rectangle of the whole item (its check box area).
		/// </summary>
		void whdev(RectangleRD rect);

		/// <summary>
		/// Rectangle of the item's icon.
		/// </summary>
		void whdew(RectangleRD rect);

		/// <summary>
		/// Draws the item's icon with the rendering engine.
		/// </summary>
		void whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox);

		/// <summary>
		/// Draws the item's icon with the GDI helper.
		/// </summary>
		void whdey(int x, int y, int width, int height, gtawf graphics, LegendBoxBase legendBox);
	}
}
