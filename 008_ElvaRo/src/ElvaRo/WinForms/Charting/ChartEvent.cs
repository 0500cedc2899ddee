namespace ElvaRo.WinForms.Charting
{
    internal class ChartEvent
    {
    }
}
