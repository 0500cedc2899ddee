// LanneRen.13.joined.cs: a chart member joined from 016 (LanneRen.10.cs :41 CalculateLabelEllipseAlignedCenter). The 3D axis
// label pass calls it (first commit as amxtl, declared nowhere; LanneRen.13's joined pass by the 016 name) and no 017/018 piece
// holds it. Made to this flavour: the arithmetic runs on the engine point (this flavour's chart PointFloat has no operators or
// Rotate), with MathRoutines.Rotate(engine point, angle) for 016's PointFloat.Rotate (same formula).
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Returns the label center placed so that the text ellipse, inscribed in rectText and
        /// rotated by angleText, touches pointLocation on the side facing pointOrigin.
        /// </summary>
        private PointFloat CalculateLabelEllipseAlignedCenter(PointFloat pointLocation, PointFloat pointOrigin, RectangleRD rectText, double angleText)
        {
            bool bAngleTextIsNotZero = (Math.Abs(angleText % (2 * Math.PI)) > cdDIT);
            global::ElvaRo.RenderingDefinitions.PointFloat v = pointOrigin.ToRenderingType() - pointLocation.ToRenderingType();
            if (bAngleTextIsNotZero)
                v = MathRoutines.Rotate(v, (float)angleText);
            global::ElvaRo.RenderingDefinitions.PointFloat v2 = MathRoutines.CalcEllipseClosestPointToLine(rectText.Width / 2, rectText.Height / 2, -v.X / v.Y) * (v.Y < 0 ? -1 : 1);
            if (bAngleTextIsNotZero)
                v2 = MathRoutines.Rotate(v2, -(float)angleText);
            return (pointLocation.ToRenderingType() - v2).ToChartType();
        }
    }
}
