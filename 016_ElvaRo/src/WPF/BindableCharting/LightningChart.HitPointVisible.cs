// IsHitPointVisible: the 3D series hit tests (Series3D/PointLineSeries3D.cs) keep a hit only if the 3D hit point is
// visible, so segments hidden behind the view clipping are ignored. With drawing clipped to the axes range, the 3D pass
// (LanneRenBack) sets six clip planes that keep the box of the view's dimensions centred at the origin (|x| <= width / 2,
// |y| <= height / 2, |z| <= depth / 2); a world point outside that box is not drawn, so it is not hit. The series
// argument is the caller's; the box is the same for all.
using System;
using ElvaRo.WPF.BindableCharting.Series3D;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        internal bool IsHitPointVisible(SeriesBase3D series, SharpDX.Vector3 worldPoint)
        {
            // m_bClipDrawingOnAxesRange is the view setting the last 3D pass drew with.
            if (!m_bClipDrawingOnAxesRange || m_view3D == null || m_view3D.m_dimensions == null)
            {
                return true;
            }
            return Math.Abs(worldPoint.X) <= m_view3D.m_dimensions.m_dWidth / 2
                && Math.Abs(worldPoint.Y) <= m_view3D.m_dimensions.m_dHeight / 2
                && Math.Abs(worldPoint.Z) <= m_view3D.m_dimensions.m_dDepth / 2;
        }
    }
}
