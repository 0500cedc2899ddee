using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Wheel action on axis.
	/// </summary>
	[DescriptionAttribute("Wheel action on axis.")]
	public enum AxisWheelAction
	{
		/// <summary>
		/// Mouse wheel action has no effect on the axis.
		/// </summary>
		None,
		/// <summary>
		/// Zoom only the axis.
		/// </summary>
		Zoom,
		/// <summary>
		/// Pan only the axis.
		/// </summary>
		Pan,
		/// <summary>
		/// Zoom all axis in same direction (X or Y).
		/// </summary>
		ZoomAll,
		/// <summary>
		/// Pan all axis in same direction (X or Y).
		/// </summary>
		PanAll,
		// Alias of None: View3D.HitTestAndWheel tests NoAction.
		NoAction = None,
	}
}
