// IUiSettings: a settings object that keeps a list of listeners and tells them when it changes. UiSettings
// implements it (rjxkd registers a listener, rjxkf unregisters it, and its change pass calls each listener's
// rjxjz), and UiSettingsChartNode registers itself through it.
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
