namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Change flags that the axis tick styles (AxisTickStyle, AxisTickStyleRound) pass to InvalidateChart:
	/// 0 for a tick line length, visibility, alignment or colour change (a redraw), 1024
	/// for a round tick mark width change (the round views free all draw data on it).
	/// </summary>
	internal static class UpdateFlags
	{
		/// <summary>
		/// Tick geometry changed: a plain redraw recalculates it.
		/// </summary>
		internal const uint WorldCoordinatesChanged = 0;
		/// <summary>
		/// The round view's layout changed: all draw data of the view is rebuilt.
		/// </summary>
		internal const uint ViewLayoutCalculation = 1024;
	}
}
