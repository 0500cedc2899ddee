namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Flags that a 3D series passes to InvalidateChart: a rebuild of its draw data, or only new
	/// rendering parameters, which need a redraw and no rebuild.
	/// </summary>
	internal static class RefreshEventType
	{
		internal const uint RenderParameterSetting = 0;
		internal const uint RenderParametersChain = 0;
		internal const uint DrawDataRebuilding = (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDataList;
	}
}
