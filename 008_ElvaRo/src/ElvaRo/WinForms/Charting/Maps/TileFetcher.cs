namespace ElvaRo.WinForms.Charting.Maps
{
    internal class TileFetcher
    {
    }
}
