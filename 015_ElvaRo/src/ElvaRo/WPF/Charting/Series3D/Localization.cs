// Missing resource, filled in its plainest working form: PointLineSeries3D reads its message texts and its
// title text through Localization.GetString(key); an unknown key gives the key itself.

namespace ElvaRo.WPF.Charting.Series3D
{
    internal static class Localization
    {
        internal static string GetString(string key)
        {
            switch (key)
            {
                case "seriesPointType":
                case "individualColorsNotCompatCompact":
                    return "Individual point colors is not supported for CompactPoint type points.";
                case "pointLineSeriesTitle":
                    return "***** FREE EVALUATION VERSION *****";
                case "wrongSeriesPointType":
                    return "Point array supplied but series point type is not 'Points'";
                case "incorrectCompactPointType":
                    return "Point array supplied but series point type is not 'Compact points'";
                case "compactColoredPointsArray":
                    return "Point array supplied but series point type is not 'CompactPointsColor'";
                case "allocationFailedError":
                case "compactAllocFail":
                    return "OutOfMemoryException occurred";
                case "compactColAllocFail":
                    return "OutOfMemoryException occurred (dll member: AddPoints)";
                case "csvLoadbeginning":
                    return "Loading aborted: ";
                default:
                    return key;
            }
        }
    }
}
