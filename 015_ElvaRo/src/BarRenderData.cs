/*
 * Stores per-bar render data for one BarSeries as four parallel lists, where each Add appends a
 * rectangle, a value, a fill and an index at the same position. Clear empties all four and
 * disposes every fill first. Dispose also disposes the fills, then nulls every list, so Clear and
 * Add must not be called after Dispose.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WPF.Charting.Views;

 
 
class BarRenderData : IDisposable
{
  /// <summary>
  /// Not serialized; OnDeserialized replaces it with an empty list, while the other three lists
  /// keep whatever was serialized.
  /// </summary>
  [NonSerialized]
  internal List<RectangleRD> m_rectangles = new List<RectangleRD>();
  internal List<double> m_values = new List<double>();
  internal List<Fill> m_fills = new List<Fill>();
  internal List<int> m_indices = new List<int>();
  private BarSeries m_series;

  public BarRenderData(BarSeries series)
  {
    this.m_series = series;
    this.m_rectangles = new List<RectangleRD>();
    this.m_values = new List<double>();
    this.m_fills = new List<Fill>();
    this.m_indices = new List<int>();
  }

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  private void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (this.m_fills != null)
        this.m_fills.DisposeAllAndClear<Fill>();
      if (this.m_values != null)
        this.m_values.Clear();
      if (this.m_indices != null)
        this.m_indices.Clear();
      if (this.m_rectangles != null)
        this.m_rectangles.Clear();
    }
    this.m_fills = null;
    this.m_values = null;
    this.m_indices = null;
    this.m_rectangles = null;
  }

  public void Clear()
  {
    this.m_rectangles.Clear();
    this.m_values.Clear();
    foreach (Fill fill in this.m_fills)
      fill.Dispose();
    this.m_fills.Clear();
    this.m_indices.Clear();
  }

  public int Add(RectangleRD rectangle, double value, Fill fill, int index)
  {
    this.m_rectangles.Add(rectangle);
    this.m_values.Add(value);
    this.m_fills.Add(fill);
    this.m_indices.Add(index);
    // Returns the count after appending, so the first Add returns 1 and the new entry sits at the
    // returned value minus one.
    return this.m_rectangles.Count;
  }

  [OnDeserialized]
  private void OnDeserialized(StreamingContext context)
  {
    this.m_rectangles = new List<RectangleRD>();
  }
}
