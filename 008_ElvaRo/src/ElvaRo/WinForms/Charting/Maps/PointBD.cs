namespace ElvaRo.WinForms.Charting.Maps
{
    internal struct PointBD
    {
    }
}
