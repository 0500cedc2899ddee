namespace ElvaRo.WinForms.Charting
{
    public enum LegendBoxInteractionItem
    {
        None,
        Title,
        Icon,
        CheckBox
    }
}
