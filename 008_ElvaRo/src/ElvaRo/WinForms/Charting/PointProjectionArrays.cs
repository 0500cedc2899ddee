using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
  #region class PointProjectionArrays.
  /// <summary>
  /// Screen coordinates, values, axes and segment limits of a fixed number of points.
  /// </summary>
  internal class PointProjectionArrays
  {
    /// <summary>
    /// All the arrays have the same length, and entry i in each one describes the same point.
    /// </summary>
    public float[] m_screenX;
    public float[] m_screenY;
    public double[] m_valueX;
    public double[] m_valueY;
    public AxisX[] m_axesX;
    public AxisY[] m_axesY;
    public LimitYToSegment[] m_limits;

    /// <summary>
    /// A zero count gives empty arrays, and a negative count throws.
    /// </summary>
    public PointProjectionArrays(int count)
    {
      m_screenX = new float[count];
      m_screenY = new float[count];
      m_valueX = new double[count];
      m_valueY = new double[count];
      m_axesX = new AxisX[count];
      m_axesY = new AxisY[count];
      m_limits = new LimitYToSegment[count];
    }
  }
  #endregion
}
