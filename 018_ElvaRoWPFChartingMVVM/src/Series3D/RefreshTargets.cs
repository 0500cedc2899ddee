namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	/// <summary>
	/// Flags that SurfaceGridSeries3D's property callbacks pass to InvalidateChart (lighted side, contour line width,
	/// wireframe-through and ranges 32; contour line type and wireframe type 64; smooth shading 96; fill and bitmap fill 0).
	/// </summary>
	internal static class RefreshTargets
	{
		internal const uint None = 0;
		internal const uint InvalidateViews = 32;
		internal const uint RebuildData = 64;
	}
}
