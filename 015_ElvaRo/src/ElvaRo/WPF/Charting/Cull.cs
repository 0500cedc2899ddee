// Joined from 016_ElvaRo/src/WPF/BindableCharting/Cull.cs (this flavour holds no public copy; the core's is internal), adapted to ElvaRo.WPF.Charting.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
