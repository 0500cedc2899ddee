namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	/// <summary>
	/// Flag words the 3D view passes to ChildPropertyChanged for its own property changes. DataCursor
	/// is 1024: the chart then frees its draw data and repaints.
	/// </summary>
	internal static class PropertyCategory
	{
		internal const uint DataCursor = 1024;
	}
}
