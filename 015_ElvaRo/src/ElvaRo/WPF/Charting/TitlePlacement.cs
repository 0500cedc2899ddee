namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// How a series or axis title is placed in the XY view: the chart's title layout chooses it.
	/// </summary>
	internal enum TitlePlacement
	{
		Undefined,
		UserPositioned,
		Aligned,
		AutoLocked,
		Auto
	}
}
