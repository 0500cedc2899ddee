// IUiSettings: a settings object that keeps a list of listeners and tells them when it changes. Declared in no
// part under this form: 023 UiSettings.cs implements it (rjxkd registers a listener, rjxkf unregisters it, and its
// change pass calls each listener's rjxjz), 023 UiSettingsChartNode registers itself through it. The names are the
// ones those first-commit files use. (The 018 form with ApplyUiSettings(UiSettingsData), joined here earlier, has
// no caller in 015 or 023.)
namespace ElvaRo.WPF.Charting
{
    internal interface IUiSettings
    {
        /// <summary> Adds a listener that is told of setting changes. </summary>
        void rjxkd(xtpai listener);

        /// <summary> Removes a listener; false if it was not registered. </summary>
        bool rjxkf(xtpai listener);
    }

    /// <summary> A node that follows an IUiSettings object. </summary>
    internal interface xtpai
    {
        /// <summary> The followed settings changed. </summary>
        void rjxjz(IUiSettings settings);
    }
}
