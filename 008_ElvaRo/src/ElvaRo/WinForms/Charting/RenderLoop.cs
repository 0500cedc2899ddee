namespace ElvaRo.WinForms.Charting
{
    internal enum RenderLoop
    {
        Normal
    }
}
