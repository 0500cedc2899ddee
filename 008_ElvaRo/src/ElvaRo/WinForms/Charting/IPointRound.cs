namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point of a round (polar or Smith) view.
    /// </summary>
    public interface IPointRound
    {
    }
}
