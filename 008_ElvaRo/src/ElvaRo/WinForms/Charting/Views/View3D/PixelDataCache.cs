namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class PixelDataCache
    {
    }
}
