namespace ElvaRo.WinForms.Charting
{
    internal class GridLabel
    {
    }
}
