// Missing resource, filled in its plainest working form: Sector reads these two texts from a class SR
// ("Sector" as the default title text, "Invalid polar axis index" for the AssignPolarAxisIndex range check).

namespace ElvaRo.WPF.Charting.SeriesPolar
{
    internal static class SR
    {
        internal const string SR__SeriesSector = "Sector";
        internal const string SR__InvalidPolarAxisIndex = "Invalid polar axis index";
    }
}
