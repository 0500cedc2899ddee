// The PointLineSeries3D hit tests call it. The chart's copy of the view's clip setting is rbjdq (set from
// m_view3D.m_bClipDrawingOnAxesRange before the 3D pass). With drawing
// clipped to the axes range, only the box of the view's dimensions centred at the origin is drawn, so a world point outside
// it is not hit.
using System;
using ElvaRo.WPF.Charting.Series3D;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal bool IsHitPointVisible(SeriesBase3D series, SharpDX.Vector3 worldPoint)
        {
            if (!rbjdq || m_view3D == null || m_view3D.m_dimensions == null)
            {
                return true;
            }
            return Math.Abs(worldPoint.X) <= m_view3D.m_dimensions.m_dWidth / 2
                && Math.Abs(worldPoint.Y) <= m_view3D.m_dimensions.m_dHeight / 2
                && Math.Abs(worldPoint.Z) <= m_view3D.m_dimensions.m_dDepth / 2;
        }
    }
}
