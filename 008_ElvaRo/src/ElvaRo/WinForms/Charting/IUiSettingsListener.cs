// IUiSettingsListener, implemented by SettingsChartNode (ChartNode.cs).
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Receives the changes of the UI settings it registered to.
	/// </summary>
	internal interface IUiSettingsListener
	{
		void UiSettingsChanged(IUiSettings uiSettings);
	}
}
