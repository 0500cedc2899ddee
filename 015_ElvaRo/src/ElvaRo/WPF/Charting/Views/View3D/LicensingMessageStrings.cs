// Missing resource, filled in its plainest working form: TransparencyRenderItem reports its OrderingTriangles performance
// notice with a text from a class LicensingMessageStrings that no part declares (008 Rectangle3D reads the same notice from
// its LcMessages). The text is the 016/018 TransparencyRenderItem twin literal for the same notice.
namespace ElvaRo.WPF.Charting.Views.View3D
{
    internal static class LicensingMessageStrings
    {
        internal const string TransparencyRenderModeOdering = "OrderingTriangles TransparencyRenderMode can cause severe performance drop when data amount is large.";
    }
}
