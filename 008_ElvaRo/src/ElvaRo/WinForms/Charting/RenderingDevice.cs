namespace ElvaRo.WinForms.Charting
{
    internal class RenderingDevice
    {
    }
}
