// IPointRound: the common marker of the round views' points (IPointPolar, IPointSmith, IPointUnitCircle, PointRound);
// the axes' ValueToCoord(IPointRound) cast it to the concrete point kind, so it carries no members of its own.
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Point of a round (polar or Smith) view.
    /// </summary>
    public interface IPointRound
    {
    }
}
