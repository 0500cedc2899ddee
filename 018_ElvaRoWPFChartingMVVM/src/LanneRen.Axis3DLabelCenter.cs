// CalculateLabelEllipseAlignedCenter, which the 3D axis label pass calls (also as amxtl). The arithmetic runs on the
// engine point (the chart's PointFloat has no operators or Rotate), with MathRoutines.Rotate(engine point, angle).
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
