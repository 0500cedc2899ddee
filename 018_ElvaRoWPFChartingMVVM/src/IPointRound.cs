// The common marker of the round views' points; the axes' ValueToCoord(IPointRound) cast it to the concrete point
// kind, so it has no members of its own.
namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Point of a round (polar or Smith) view.
    /// </summary>
    public interface IPointRound
    {
    }
}
