namespace ElvaRo.WinForms.Charting
{
    internal enum RenderPhase
    {
        None
    }
}
