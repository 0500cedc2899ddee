// 023 LanneRen: a member that nothing calls: MatchesStoredPoint moved verbatim from LanneRen.cs.
// No file in any part calls it, and rjpgk (its point store) is declared in no part. Kept out of the build (exclude.txt).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// This is true only when the lookup for pointId succeeds and the stored point equals the
        /// given point exactly. A failed lookup gives false whatever the point is.
        /// </summary>
        private bool MatchesStoredPoint(PointFloat point, uint pointId)
        {
            PointFloat a = default (PointFloat);
            return this.rjpgk.rjrpu(pointId, ref a) && a == point;
        }
    }
}
