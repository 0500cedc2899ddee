namespace ElvaRo.WinForms.Charting.Titles
{
    internal class ChartTextItem
    {
    }
}
