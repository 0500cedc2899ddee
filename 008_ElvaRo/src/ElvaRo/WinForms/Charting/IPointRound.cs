// IPointRound: joined from 016_ElvaRo/src/WPF/BindableCharting/IPointRound.cs (the 016_ElvaRo flavour's copy); 008 and 011 hold none.


namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point of a round (polar or Smith) view.
    /// </summary>
    public interface IPointRound
    {
    }
}
