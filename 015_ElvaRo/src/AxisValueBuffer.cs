/*
 * Allocates seven arrays of the same length, count: float screen X and Y, double values X and Y, X
 * and Y axes, and LimitYToSegment entries, all starting at their defaults.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
 
 

class AxisValueBuffer
{
  public float[] ScreenX;
  public float[] ScreenY;
  public double[] ValueX;
  public double[] ValueY;
  public AxisX[] AxesX;
  public AxisY[] AxesY;
  public LimitYToSegment[] Limits;

  public AxisValueBuffer(int count)
  {
    this.ScreenX = new float[count];
    this.ScreenY = new float[count];
    this.ValueX = new double[count];
    this.ValueY = new double[count];
    this.AxesX = new AxisX[count];
    this.AxesY = new AxisY[count];
    this.Limits = new LimitYToSegment[count];
  }
}
