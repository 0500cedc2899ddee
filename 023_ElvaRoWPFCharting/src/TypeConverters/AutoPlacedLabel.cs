/*
 * Tracks a label anchored to an owner object's series and maps its positions between chart values
 * and pixels. UpdateAxes, run from the constructor, copies the axes from the owner's series, and
 * the view as well when an X axis exists. The pixel methods and OverlapsWith rely on those axes
 * being set. OverlapsWith sizes each label from its series' title and compares pixel rectangles
 * centred on the two positions. Reset clears the point arrays and moves the position to the
 * origin.
 */
using System;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.EventMarkersXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;

namespace ElvaRo.WPF.Charting.TypeConverters
{
  [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
  [System.ComponentModel.Description("Automatically positioned label item.")]
  class AutoPlacedLabel
  {
    [NonSerialized]
    internal lnexa m_owner;
    /// <summary>
    /// Count of entries in use in m_points; Reset zeroes it along with clearing the array.
    /// </summary>
    internal int m_pointCount;
    internal ElvaRo.WPF.Charting.PointDouble2D[] m_points;
    [NonSerialized]
    internal ElvaRo.RenderingDefinitions.PointFloat[] m_pixelPoints;
    internal int m_slot;
    internal ElvaRo.WPF.Charting.Axes.AxisX m_axisX;
    internal ElvaRo.WPF.Charting.Axes.AxisY m_axisY;
    private ElvaRo.WPF.Charting.Views.ViewXY.ViewXY m_view;
    /// <summary>
    /// Both positions start as NaN, which marks them as not yet placed; Reset sets m_position to
    /// (0,0), not back to NaN.
    /// </summary>
    internal ElvaRo.WPF.Charting.PointDouble2D m_position = new ElvaRo.WPF.Charting.PointDouble2D(double.NaN, double.NaN);
    internal ElvaRo.WPF.Charting.PointDouble2D m_targetPosition = new ElvaRo.WPF.Charting.PointDouble2D(double.NaN, double.NaN);
    public AutoPlacedLabel(lnexa series)
    {
      this.m_owner = series;
      UpdateAxes();
    }
    internal void UpdateAxes()
    {
      // Only series derived from SeriesBaseXY provide axes; for any other series both axes become
      // null, while m_view keeps its earlier value.
      if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
      {
        ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY seriesBaseXY = this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY;
        this.m_axisX = seriesBaseXY.wgiel;
        this.m_axisY = seriesBaseXY.wgiem;
        if (this.m_axisX != null)
        {
          this.m_view = this.m_axisX.wghqg as ElvaRo.WPF.Charting.Views.ViewXY.ViewXY;
        }
      }
      else
      {
        this.m_axisX = null;
        this.m_axisY = null;
      }
    }
    internal bool OverlapsWith(AutoPlacedLabel other)
    {
      ElvaRo.WPF.Charting.Titles.TitleBase titleBase = null;
      ElvaRo.WPF.Charting.Titles.TitleBase titleBase2 = null;
      // Only the five series kinds below carry a title; for any other kind the title stays null
      // and the method reports no overlap.
      if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase)
      {
        titleBase = (this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase).m_title;
      }
      else if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.BarSeries)
      {
        titleBase = (this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.BarSeries).m_title;
      }
      else if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.PolygonSeries)
      {
        titleBase = (this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.PolygonSeries).m_title;
      }
      else if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
      {
        titleBase = (this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.ConstantLine).m_title;
      }
      else if (this.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.Band)
      {
        titleBase = (this.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.Band).m_title;
      }

      if (other.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase)
      {
        titleBase2 = (other.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase).m_title;
      }
      else if (other.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.BarSeries)
      {
        titleBase2 = (other.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.BarSeries).m_title;
      }
      else if (other.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.PolygonSeries)
      {
        titleBase2 = (other.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.PolygonSeries).m_title;
      }
      else if (other.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
      {
        titleBase2 = (other.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.ConstantLine).m_title;
      }
      else if (other.m_owner.wgeoo is ElvaRo.WPF.Charting.SeriesXY.Band)
      {
        titleBase2 = (other.m_owner.wgeoo as ElvaRo.WPF.Charting.SeriesXY.Band).m_title;
      }

      if ((titleBase2 == null) ||
        (titleBase == null))
        return false;
      // find pixel coordinates for this portion item's marker in view
      ElvaRo.WPF.Charting.PointFloat ptfPxCoord;
      // Both labels need their axes here, so UpdateAxes must have found an XY series for each of
      // them.
      ptfPxCoord.X = this.m_axisX.ValueToCoord(this.m_position.m_X, true);
      ptfPxCoord.Y = this.m_axisY.wgjiu(this.m_position.m_Y);
      // The rectangle is centred on the pixel point: a point at (100, 50) with a 40 by 20 title
      // gives left 80, top 40, width 40 and height 20.
      ElvaRo.RenderingDefinitions.RectangleRD rectThis = new ElvaRo.RenderingDefinitions.RectangleRD(
        (int)(ptfPxCoord.X - titleBase.wgkjp.Width * 0.5f),
        (int)(ptfPxCoord.Y - titleBase.wgkjp.Height * 0.5f),
        (int)(titleBase.wgkjp.Width),
        (int)(titleBase.wgkjp.Height)
      );

      ElvaRo.WPF.Charting.PointFloat ptfPxCoord2;
      ptfPxCoord2.X = other.m_axisX.ValueToCoord(other.m_position.m_X, true);
      ptfPxCoord2.Y = other.m_axisY.wgjiu(other.m_position.m_Y);
      ElvaRo.RenderingDefinitions.RectangleRD rectArg = new ElvaRo.RenderingDefinitions.RectangleRD(
        (int)(ptfPxCoord2.X - titleBase2.wgkjp.Width * 0.5f),
        (int)(ptfPxCoord2.Y - titleBase2.wgkjp.Height * 0.5f),
        titleBase2.wgkjp.Width,
        titleBase2.wgkjp.Height
      );

      return rectThis.wgeoa(rectArg); // check for overlaps
    }

    internal void Reset()
    {
      // Only the pixel-point reference is cleared under the lock on this object; the other fields
      // are reset outside it.
      lock (this)
      {
        this.m_pixelPoints = null;
      }
      this.m_points = null;
      m_position = new ElvaRo.WPF.Charting.PointDouble2D(0, 0);
      this.m_pointCount = 0;
    }
    /// <summary>
    /// Requires m_axisX and m_axisY to be set.
    /// </summary>
    internal ElvaRo.RenderingDefinitions.PointFloat GetPixelPosition()
    {
      return new ElvaRo.RenderingDefinitions.PointFloat(this.m_axisX.ValueToCoord(this.m_position.m_X, true), this.m_axisY.wgjiu(this.m_position.m_Y));
    }
    /// <summary>
    /// Returns float.MaxValue on both coordinates as a sentinel when no points exist; otherwise
    /// index must lie within m_points.
    /// </summary>
    internal ElvaRo.RenderingDefinitions.PointFloat GetPixelPosition(int index)
    {
      if (m_points == null) {
        return new ElvaRo.RenderingDefinitions.PointFloat(float.MaxValue, float.MaxValue);
      }
      return new ElvaRo.RenderingDefinitions.PointFloat(this.m_axisX.ValueToCoord(this.m_points[index].m_X, true), this.m_axisY.wgjiu(this.m_points[index].m_Y));
    }
  }
}
