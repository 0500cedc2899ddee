namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum ComponentFont
    {
        Default,
        PointValue
    }
}
