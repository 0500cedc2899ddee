// Out of the build: uncalled first-commit members of LightningChart.Bars3DAndPie.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): GetEllipseEdgePoint.

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class LightningChart
    {
  /// <summary>
  /// A rotation within 0.001 radians of a whole turn counts as none, and both rotations are
  /// skipped. Otherwise the direction is turned into the ellipse's frame, the edge point is found
  /// from the half-width, the half-height and the slope -X/Y, and the result is turned back.
  /// </summary>
  private ElvaRo.RenderingDefinitions.PointFloat GetEllipseEdgePoint(
    ElvaRo.RenderingDefinitions.PointFloat center,
    ElvaRo.RenderingDefinitions.PointFloat point,
    ElvaRo.RenderingDefinitions.RectangleRD rect,
    double rotation)
  {
    bool flag = Math.Abs(rotation % (2.0 * Math.PI)) > 0.001;
    ElvaRo.RenderingDefinitions.PointFloat direction = point - center;
    if (flag)
      direction.Rotate((float) rotation);
    // The sign follows direction.Y, so both halves of the ellipse can be reached.
    ElvaRo.RenderingDefinitions.PointFloat pointFloat = MathRoutines.amzam((float) ((double) rect.Width / 2.0), (float) ((double) rect.Height / 2.0), -direction.X / direction.Y) * ((double) direction.Y < 0.0 ? -1f : 1f);
    if (flag)
      pointFloat.Rotate(-(float) rotation);
    return center - pointFloat;
  }
    }
}
