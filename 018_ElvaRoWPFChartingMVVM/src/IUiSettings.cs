using System.Windows;
namespace ElvaRo.WPF.ChartingMVVM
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
