namespace ElvaRo.WinForms.Charting.Views
{
    [System.Flags]
    internal enum RenderingStatus
    {
        None = 0,
        LayoutDirty = 1
    }
}
