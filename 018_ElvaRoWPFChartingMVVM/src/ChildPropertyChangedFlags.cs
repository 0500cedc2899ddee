using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// ChildPropertyChanged flags.
	/// </summary>
	[DescriptionAttribute("ChildPropertyChanged flags.")]
	public enum ChildPropertyChangedFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
		/// <summary>
		/// All series draw data must be freed, so root level can reconstruct it.
		/// </summary>
		[DescriptionAttribute("All series draw data must be freed, so root level can reconstruct it.")]
		FreeAllSeriesDrawData = 1,
		/// <summary>
		/// Update chart title.
		/// </summary>
		[DescriptionAttribute("Update chart title.")]
		UpdateChartTitle = 2,
		/// <summary>
		/// Disable zooming.
		/// </summary>
		[DescriptionAttribute("Disable zooming.")]
		DisableZoom = 4,
		/// <summary>
		/// Do auto Y fit now.
		/// </summary>
		[DescriptionAttribute("Do auto Y fit now.")]
		DoAutoYFit = 8,
		/// <summary>
		/// Free all series legendbox icon.
		/// </summary>
		[DescriptionAttribute("Free all series legendbox icon.")]
		FreeAllSeriesLegendIcons = 0x10,
		/// <summary>
		/// Draw data of certain series must be freed, so root level can reconstruct it.
		/// </summary>
		[DescriptionAttribute("Draw data of certain series must be freed, so root level can reconstruct it.")]
		FreeSeriesDrawData = 0x20,
		/// <summary>
		/// Free a series legendbox icon.
		/// </summary>
		[DescriptionAttribute("Free a series legendbox icon.")]
		FreeSeriesLegendIcon = 0x40,
		/// <summary>
		/// All series draw data of certain axis must be freed, so root level can reconstruct it.
		/// </summary>
		[DescriptionAttribute("All series draw data of certain axis must be freed, so root level can reconstruct it.")]
		FreeAllSeriesDrawDataOfAxis = 0x80,
		/// <summary>
		/// Free certain draw data synchronized to main thread.
		/// </summary>
		[DescriptionAttribute("Free certain draw data synchronized to main thread. Use this to make LanneRenPro free draw data from object finalizer.")]
		FreeCertainDrawDataSynchronized = 0x100,
		/// <summary>
		/// Free scrollbar draw data.
		/// </summary>
		[DescriptionAttribute("Free scrollbar draw data.")]
		FreeScrollBarDrawData = 0x200,
		/// <summary>
		/// Free everything.
		/// </summary>
		[DescriptionAttribute("Free everything.")]
		FreeAllDrawData = 0x400,
		/// <summary>
		/// Free all draw data of 3D series where this 3D axis is bound.
		/// </summary>
		[DescriptionAttribute("Free all draw data of 3D series where this 3D axis is bound.")]
		FreeAllSeriesDrawDataOf3DAxis = 0x800,
		/// <summary>
		/// Surface palette sorting must be updated.
		/// </summary>
		[DescriptionAttribute("Surface palette sorting must be updated.")]
		InvalidateSurfacePaletteSorting = 0x1000,
		/// <summary>
		/// Annotation order must be changed in list of annotations.
		/// </summary>
		[DescriptionAttribute("Annotation order must be changed in list of annotations.")]
		ChangeAnnotationOrder = 0x2000,

		/// <summary>
		/// Free map draw data.
		/// </summary>
		[DescriptionAttribute("Free map draw data.")]
		FreeMapData = 0x4000,

		/// <summary>
		/// Cancel rendering.
		/// </summary>
		[DescriptionAttribute("Cancel rendering.")]
		CancelRendering = 0x8000,

		/// <summary>
		/// Recalculate autolabel.
		/// </summary>
		[DescriptionAttribute("Recalculate autolabel.")]
		RecalculateAutolabel = 0x10000,

		/// <summary>
		/// Free annotation bound to this axis.
		/// </summary>
		[DescriptionAttribute("Free annotation bound to this axis.")]
		FreeAnnotationsOfAxis = 0x20000,

		/// <summary>
		/// Free non-shiftable series draw data.
		/// </summary>
		[DescriptionAttribute("Free non-shiftable series draw data.")]
		FreeNonShiftableSeriesDrawDataOfAxis = 0x40000,

		/// <summary>
		/// Free annotation bound to this axis.
		/// </summary>
		[DescriptionAttribute("Free annotation bound to this axis.")]
		DirtyDrawData = 0x80000,

		/// <summary>
		/// Update LegendBox as some related property has changed.
		/// </summary>
		[DescriptionAttribute("Update LegendBox as some related property has changed.")]
		UpdateLegendBox = 0x100000,

		/// <summary>
		/// View3D rotation or zoom has changed.
		/// </summary>
		[DescriptionAttribute("View3D rotation or zoom has changed.")]
		View3DRotationAndOrZoomChanged = 0x200000
	}
}
