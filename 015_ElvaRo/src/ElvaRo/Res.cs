// The chart's message resource class: LanneRen.StockLinesBands reads these by plain property name when a constant line or band
// has an invalid axis index.
namespace ElvaRo
{
    internal static class Res
    {
        internal static string AtLeastOneAssignedAxisIndexOfConstantLineIsInvalid { get { return "Invalid x-axis or index for ConstantLine."; } }

        internal static string ConstantLineIndicesAreInvalid { get { return "Invalid y-axis or index for ConstantLine."; } }

        internal static string AtLeastOneAxisIndexOfXAxisBandIsInvalid { get { return "Invalid x-axis/index for Band."; } }

        internal static string AtLeastOneAxisIndexOfYAxisBandIsInvalid { get { return "Invalid y-axis/index for Band."; } }

        internal static string BandIndicesAreInvalid { get { return "Invalid y-axis/index for Band."; } }
    }
}
