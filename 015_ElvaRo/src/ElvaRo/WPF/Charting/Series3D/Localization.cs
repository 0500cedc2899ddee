// Missing resource, filled in its plainest working form: PointLineSeries3D reads its message texts and its
// title text through Localization.GetString(key), a lookup no part declares. Each value is the literal that
// the twin line of another flavour's PointLineSeries3D writes at the same spot (017 PointLineSeries3D
// messages :345 (both point-colour keys; :365, the IndividualPointColors twin, says "sizes"), :727/762/812/848/894/930/2214;
// 008 PointLineSeries3D:323 for the title text); an unknown key gives the key itself.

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
