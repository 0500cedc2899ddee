// Missing resource, filled in its plainest working form: the Y-axis mini scale (LightningChartAPI.Built.cs
// DrawHorizAxisMiniScales) reads these two texts from a class Strings that no part declares. The values are the
// twin's literals (016 LanneRen.20 DrawMiniScale): the separator between the scale value and the axis units is
// " ", and the log-axis notice is 016's two per-axis messages in one.

namespace ElvaRo.WPF.Charting
{
    internal static class Strings
    {
        internal const string TICK_LABEL_UNIT_INTERVAL = " ";
        internal const string OPERATION_MINISCALE_LOGAXIS = "Can't use miniscale, because the axis is logarithmic.";
    }
}
