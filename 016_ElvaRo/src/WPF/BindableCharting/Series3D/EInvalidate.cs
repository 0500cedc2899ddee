// EInvalidate: SeriesBase3D passes these members (cast to uint) to InvalidateChart / ChildPropertyChanged:
// InvalidateData 32, ShowInLegendBox 16, Material/IncludeInAutoFit/Visible 0, axis bindings 96.
using System;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
	/// <summary>
	/// What a changed setting of a 3D series requires from the view.
	/// </summary>
	[Flags]
	internal enum EInvalidate : uint
	{
		/// <summary>Transparency (material) changed: a redraw only.</summary>
		INVALIDATE_TRANSPARENCY = 0,

		/// <summary>Autofit inclusion or visibility changed: a redraw only.</summary>
		PERFORM_AUTOFIT = 0,

		/// <summary>Only the legend box (not the series itself) is drawn again.</summary>
		INVALIDATE_DATA_GRAPHICS_NOT_SERIES = 16,

		/// <summary>The series' draw data is built again.</summary>
		INVALIDATE_DATA_GRAPHICS = 32,

		/// <summary>Set with PERFORM_AUTOFIT_NOT on an axis binding change (together 64).</summary>
		INVALIDATE_AXIS_NOT = 64,

		/// <summary>Always set with INVALIDATE_AXIS_NOT.</summary>
		PERFORM_AUTOFIT_NOT = 0
	}
}
