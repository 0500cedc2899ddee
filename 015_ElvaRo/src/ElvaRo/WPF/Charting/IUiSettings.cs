// IUiSettings: joined from 018_ElvaRoWPFChartingMVVM/src/IUiSettings.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.Windows;
namespace ElvaRo.WPF.Charting
{
    internal interface IUiSettings
    {
        /// <summary>
        /// global:: resolves UiSettingsData from the global namespace, not this one.
        /// </summary>
        void ApplyUiSettings(global::UiSettingsData settings);
        bool IsUiSettingsChanged(global::UiSettingsData settings);
    }

 
}
