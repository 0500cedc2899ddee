namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum TitleAutoPlacementState
    {
        None
    }
}
