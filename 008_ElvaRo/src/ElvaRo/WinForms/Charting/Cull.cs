// Cull: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Culling of 3D triangles.
	/// </summary>
	[DescriptionAttribute("Culling of 3D triangles.")]
	public enum Cull
	{
		/// <summary>
		/// No culling, render all triangles regardless of their facing.
		/// </summary>
		[DescriptionAttribute("No culling, render all triangles regardless of their facing.")]
		None = 1,
		/// <summary>
		/// Cull clockwise defined triangles.
		/// </summary>
		[DescriptionAttribute("Cull clockwise defined triangles.")]
		Clockwise = 2,
		/// <summary>
		/// Cull counterclockwise defined triangles
		/// </summary>
		[DescriptionAttribute("Cull counterclockwise defined triangles")]
		CounterClockwise = 3
	}
}
