// Missing resource, filled in its plainest working form: TransparencyRenderItem reports its OrderingTriangles
// performance notice with a text from a class LicensingMessageStrings.
namespace ElvaRo.WPF.Charting.Views.View3D
{
    internal static class LicensingMessageStrings
    {
        internal const string TransparencyRenderModeOdering = "OrderingTriangles TransparencyRenderMode can cause severe performance drop when data amount is large.";
    }
}
