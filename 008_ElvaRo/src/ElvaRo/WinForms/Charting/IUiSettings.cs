// IUiSettings: 018_ElvaRoWPFChartingMVVM/src/IUiSettings.cs names it (008 and 011 hold none); its
// members here are the ones that 008 calls (ChartNode's SettingsChartNode) and that UiSettings implements.
namespace ElvaRo.WinForms.Charting
{
    internal interface IUiSettings
    {
        /// <summary>
        /// Adds a node that is told when the settings change.
        /// </summary>
        void Register(IUiSettingsListener node);

        /// <summary>
        /// Removes a registered node; false when it was not registered.
        /// </summary>
        bool UnRegister(IUiSettingsListener node);
    }
}
