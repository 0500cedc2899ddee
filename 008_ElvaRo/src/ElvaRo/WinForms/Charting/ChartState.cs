namespace ElvaRo.WinForms.Charting
{
    internal enum ChartState
    {
        Idle
    }
}
