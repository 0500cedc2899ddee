using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
  #region RectangleXY
  /// <summary>
  /// RECTANGLE, UNIT INDEPENDENT.
  /// </summary>
  [Serializable]
  public struct RectangleXY
  {
    /// <summary>
    /// x
    /// </summary>
    public int X;

    /// <summary>
    /// y
    /// </summary>
    public int Y;

    /// <summary>
    /// width
    /// </summary>
    public int Width;

    /// <summary>
    /// height
    /// </summary>
    public int Height;

    /// <summary>
    /// Is this rectangle XY empty.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        // Empty only when all four values are zero. A zero-size rectangle at (5, 5) is not empty.
        return (Width == 0 && Height == 0 && X == 0 && Y == 0);
      }
    }

    /// <summary>
    /// RectangleXY
    /// </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    public RectangleXY(int x, int y, int width, int height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }
  }
  #endregion

   #region RectangleXY
  /// <summary>
  /// RECTANGLE, UNIT INDEPENDENT.
  /// </summary>
  public struct RectangleXYF
  {
    /// <summary>
    /// x
    /// </summary>
    public float X;

    /// <summary>
    /// y
    /// </summary>
    public float Y;

    /// <summary>
    /// width
    /// </summary>
    public float Width;

    /// <summary>
    /// height
    /// </summary>
    public float Height;

    /// <summary>
    /// Is this rectangle XY empty.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        // Exact float comparison, so a width of 0.0001 makes the rectangle non-empty. Negative
        // zero counts as zero.
        return (Width == 0 && Height == 0 && X == 0 && Y == 0);
      }
    }

    /// <summary>
    /// RectangleXY
    /// </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    public RectangleXYF(float x, float y, float width, float height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }
  }
  #endregion
}
