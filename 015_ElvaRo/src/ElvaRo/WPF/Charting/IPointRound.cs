// IPointRound: joined from 016_ElvaRo/src/WPF/BindableCharting/IPointRound.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// IPointRound: declared nowhere in the repository. It is the common marker of the round views'
// points (IPointPolar, IPointSmith, IPointUnitCircle, PointRound); the axes' ValueToCoord(IPointRound)
// cast it to the concrete point kind, so it carries no members of its own.
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Point of a round (polar or Smith) view.
    /// </summary>
    public interface IPointRound
    {
    }
}
