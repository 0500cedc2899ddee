// Missing resource, filled in its plainest working form: the Y-axis mini scale (DrawHorizAxisMiniScales) reads
// these two texts from a class Strings: the separator between the scale value and the axis units (" "), and the
// log-axis notice.

namespace ElvaRo.WPF.Charting
{
    internal static class Strings
    {
        internal const string TICK_LABEL_UNIT_INTERVAL = " ";
        internal const string OPERATION_MINISCALE_LOGAXIS = "Can't use miniscale, because the axis is logarithmic.";
    }
}
