// Joined from 018_ElvaRoWPFChartingMVVM/src/IUiSettings.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Windows;
namespace ElvaRo.WPF.BindableCharting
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
