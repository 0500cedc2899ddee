namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Flags that a change of surface data passes up: the series' draw data is built again.
	/// </summary>
	internal static class Chart3DDrawFlagsConstants
	{
		internal const uint DEFAULT_FOR_SURFACE_SERIES = RefreshEventType.DrawDataRebuilding;
	}
}
