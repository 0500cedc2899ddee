namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// How a round axis draws its angular ticks, grid and labels: filled by AxisPolarBase and
	/// AxisSmithBase (GetAngularRenderingSettings), read by AxisRoundBase.RebuildAngularGrid.
	/// </summary>
	internal struct AngularRenderSettings
	{
		/// <summary>Whether the angular tick marks are drawn.</summary>
		internal bool TicksVisible;

		/// <summary>Line width of the tick marks.</summary>
		internal int TickLineWidth;

		/// <summary>ARGB color of the tick marks.</summary>
		internal int TickColor;

		/// <summary>Length of the tick marks in pixels.</summary>
		internal int TickLength;

		/// <summary>Where the angular grid lines start, as a factor of the axis diameter.</summary>
		internal float GridLengthFactor;

		/// <summary>Whether labels that don't fit the view are moved back into it.</summary>
		internal bool ClampLabelsToView;

		/// <summary>Alignment of the tick marks against the axis circle.</summary>
		internal Alignment TickAlignment;
	}
}
