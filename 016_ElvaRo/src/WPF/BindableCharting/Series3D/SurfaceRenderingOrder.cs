// View3D (Views/View3D/View3D.Components.cs) splits the surface series by it.
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// No explicit values: BeforePointLineSeries is 0 and is the default.
    /// </summary>
    public enum SurfaceRenderingOrder
    {
        BeforePointLineSeries,
        AfterPointLineSeries
    }
}
