namespace ElvaRo.WinForms.Charting
{
    internal enum GridlineLevel
    {
        None
    }
}
