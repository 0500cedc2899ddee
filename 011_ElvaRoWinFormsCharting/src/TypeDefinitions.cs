using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  #region LineSeriesCoordinateSolveResult
  /// <summary>
  /// Line series coordinate solver result.
  /// </summary>
  [Description("Line series coordinate solver result.")]
  public struct LineSeriesCoordinateSolveResult
  {
    /// <summary>
    /// Top Y-coordinate at cursor position.
    /// </summary>
    [Description("Top Y-coordinate at cursor position.")]
    public float CoordTop;

    /// <summary>
    /// Bottom Y-coordinate at cursor position.
    /// </summary>
    [Description("Bottom Y-coordinate at cursor position.")]
    public float CoordBottom;

    /// <summary>
    /// Nearest X-coordinate.
    /// </summary>
    [Description("Nearest X-coordinate.")]
    public float NearestX;

    /// <summary>
    /// Minimum data point index.
    /// </summary>
    [Description("Minimum data point index.")]
    public int MinIndex;

    /// <summary>
    /// Data point count for column.
    /// </summary>
    [Description("Data point count for column.")]
    public int PointCount;

    /// <summary>
    /// Solve status. Use result coordinates only if SolveStatus is OK.
    /// </summary>
    [Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
    public LineSeriesSolveStatus SolveStatus;

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
  #endregion

  #region DigitalLineSeriesCoordinateSolveResult
  /// <summary>
  /// DigitalLineSeries coordinate solver result.
  /// </summary>
  [Description("DigitalLineSeries coordinate solver result.")]
  public struct DigitalLineSeriesCoordinateSolveResult
  {
    /// <summary>
    /// Top Y-coordinate at cursor position.
    /// </summary>
    [Description("Top Y-coordinate at cursor position.")]
    public float CoordTop;

    /// <summary>
    /// Bottom Y-coordinate at cursor position.
    /// </summary>
    [Description("Bottom Y-coordinate at cursor position.")]
    public float CoordBottom;

    /// <summary>
    /// Nearest X-coordinate.
    /// </summary>
    [Description("Nearest X-coordinate.")]
    public float NearestX;

    /// <summary>
    /// Minimum data point index.
    /// </summary>
    [Description("Minimum data point index.")]
    public long MinIndex;

    /// <summary>
    /// Data point count for column.
    /// </summary>
    [Description("Data point count for column.")]
    public long PointCount;

    /// <summary>
    /// Solve status. Use result coordinates only if SolveStatus is OK.
    /// </summary>
    [Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
    public LineSeriesSolveStatus SolveStatus;

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
  #endregion

  #region LineSeriesValueSolveResult
  /// <summary>
  /// LineSeries value solve result.
  /// </summary>
  [Description("LineSeries value solve result.")]
  public struct LineSeriesValueSolveResult
  {
    /// <summary>
    /// Nearest X value of the searched X value.
    /// </summary>
    [Description("Nearest X value of the searched X value.")]
    public double NearestX;

    /// <summary>
    /// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
    /// </summary>
    [Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
    public int NearestDataPointIndex;

    /// <summary>
    /// Min Y value on the searched X value.
    /// </summary>
    [Description("Min Y value on the searched X value.")]
    public double YMin;

    /// <summary>
    /// Max Y value on the searched X value.
    /// </summary>
    [Description("Max Y value on the searched X value.")]
    public double YMax;

    /// <summary>
    /// Solve status. Use result values only if SolveStatus is OK.
    /// </summary>
    [Description("Solve status. Use result values only if SolveStatus is OK.")]
    public LineSeriesSolveStatus SolveStatus;

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
  #endregion

  #region DigitalLineSeriesValueSolveResult
  /// <summary>
  /// DigitalLineSeries value solve result.
  /// </summary>
  [Description("DigitalLineSeries value solve result.")]
  public struct DigitalLineSeriesValueSolveResult
  {
    /// <summary>
    /// Nearest X value of the searched X value.
    /// </summary>
    [Description("Nearest X value of the searched X value.")]
    public double NearestX;

    /// <summary>
    /// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
    /// </summary>
    [Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
    public long NearestDataPointIndex;

    /// <summary>
    /// Min Y value on the searched X value.
    /// </summary>
    [Description("Min Y value on the searched X value.")]
    public double YMin;

    /// <summary>
    /// Max Y value on the searched X value.
    /// </summary>
    [Description("Max Y value on the searched X value.")]
    public double YMax;

    /// <summary>
    /// Solve status. Use result values only if SolveStatus is OK.
    /// </summary>
    [Description("Solve status. Use result values only if SolveStatus is OK.")]
    public LineSeriesSolveStatus SolveStatus;

    public override string ToString()
    {
      return "";
    }
  }
  #endregion
}
