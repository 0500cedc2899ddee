// IUiSettings: the members that ChartNode's SettingsChartNode calls and that UiSettings implements.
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
