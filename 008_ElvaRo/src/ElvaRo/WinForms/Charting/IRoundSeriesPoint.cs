namespace ElvaRo.WinForms.Charting
{
    public interface IRoundSeriesPoint
    {
    }
}
