/*
 * Holds the data-space position of one automatically placed label belonging to a series, plus
 * optional marginal points, and maps them to screen coordinates through the series axes.
 * UpdateAxes, run by the constructor, caches axisX and axisY from owner.mtsob when it is a
 * SeriesBaseXY. GetCoordinate and Overlaps then read those cached axes, so they need UpdateAxes to
 * have found them. Overlaps sizes a rectangle per label from its series title's mtznt and centers
 * it on the label point. It then compares the two rectangles with mtsnk.
 */
using System;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

#pragma warning disable 1591
/// <summary>
/// Automatically positioned label item.
/// </summary>
[Description("Automatically positioned label item.")]
class PointLabelAuto
{
    /// <summary>
    /// Series that owns this label.
    /// </summary>
    [NonSerialized]
    internal jjkoa owner;

    /// <summary>
    /// Index of data in array pointSeries.
    /// </summary>
    internal int dataIndex;

    /// <summary>
    /// NaN in both coordinates marks a label that has not been positioned yet.
    /// </summary>
    internal ElvaRo.WPF.ChartingMVVM.PointDouble2D position = new ElvaRo.WPF.ChartingMVVM.PointDouble2D(double.NaN, double.NaN);

    internal ElvaRo.WPF.ChartingMVVM.PointDouble2D alternatePosition = new ElvaRo.WPF.ChartingMVVM.PointDouble2D(double.NaN, double.NaN);

    /// <summary>
    /// Marginal points.
    /// </summary>
    internal ElvaRo.WPF.ChartingMVVM.PointDouble2D[] marginalPoints;

    /// <summary>
    /// Cleared in Clear while holding the lock on this object.
    /// </summary>
    [NonSerialized]
    internal ElvaRo.RenderingDefinitions.PointFloat[] marginalCoords;

    internal int marginalIndex;

    /// <summary>
    /// Reference to series x axis.
    /// </summary>
    internal AxisX axisX;

    /// <summary>
    /// Reference to series y axis.
    /// </summary>
    internal AxisY axisY;

    private ViewXY view;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">Series that owns this label.</param>
    public PointLabelAuto(jjkoa owner)
    {
        // owner must not be null, since UpdateAxes dereferences it right away.
        this.owner = owner;
        UpdateAxes();
    }


    /// <summary>
    /// Call again when the owning series changes axes, because every coordinate method reads the
    /// cached references.
    /// </summary>
    internal void UpdateAxes()
    {
        if (owner.mtsob is SeriesBaseXY)
        {
            SeriesBaseXY series = owner.mtsob as SeriesBaseXY;
            axisX = series.mtwmv;
            axisY = series.mtwmw;
            // view becomes null if mtucu is not a ViewXY, and keeps its old value when axisX is
            // null.
            if (axisX != null)
                view = axisX.mtucu as ViewXY;
        }
        else
        {
            // For owners that are not SeriesBaseXY both axes are cleared, so GetCoordinate and
            // Overlaps need an XY owner.
            axisX = null;
            axisY = null;
        }
    }

    /// <summary>
    /// Checks if this label overlaps the other label.
    /// </summary>
    /// <param name="other">Other label.</param>
    internal bool Overlaps(PointLabelAuto other)
    {
        // The five series types are tested in order and the first match supplies the title; any
        // other owner type leaves it null.
        TitleBase myTitle = null, otherTitle = null;
        if (owner.mtsob is PointLineSeriesBase)
            myTitle = (owner.mtsob as PointLineSeriesBase).m_title;
        else if (owner.mtsob is BarSeries)
            myTitle = (owner.mtsob as BarSeries).m_title;
        else if (owner.mtsob is PolygonSeries)
            myTitle = (owner.mtsob as PolygonSeries).m_title;
        else if (owner.mtsob is ConstantLine)
            myTitle = (owner.mtsob as ConstantLine).m_title;
        else if (owner.mtsob is Band)
            myTitle = (owner.mtsob as Band).m_title;

        if (other.owner.mtsob is PointLineSeriesBase)
            otherTitle = (other.owner.mtsob as PointLineSeriesBase).m_title;
        else if (other.owner.mtsob is BarSeries)
            otherTitle = (other.owner.mtsob as BarSeries).m_title;
        else if (other.owner.mtsob is PolygonSeries)
            otherTitle = (other.owner.mtsob as PolygonSeries).m_title;
        else if (other.owner.mtsob is ConstantLine)
            otherTitle = (other.owner.mtsob as ConstantLine).m_title;
        else if (other.owner.mtsob is Band)
            otherTitle = (other.owner.mtsob as Band).m_title;

        // A label whose series has no title counts as not overlapping, and this check runs before
        // either axis is touched.
        if (otherTitle == null || myTitle == null)
            return false;

        ElvaRo.WPF.ChartingMVVM.PointFloat labelPoint;
        labelPoint.X = axisX.ValueToCoord(position.m_X, true);
        labelPoint.Y = axisY.mtyav(position.m_Y);
        // The rectangle is centered on the label point: a point at (100, 50) with a 40 by 20 mtznt
        // gives left 80, top 40, width 40, height 20, with the int casts truncating fractions.
        RectangleRD ownRect = new RectangleRD((int)(labelPoint.X - myTitle.mtznt.Width / 2), (int)(labelPoint.Y - myTitle.mtznt.Height / 2), (int)myTitle.mtznt.Width, (int)myTitle.mtznt.Height);
        ElvaRo.WPF.ChartingMVVM.PointFloat otherLabelPoint;
        otherLabelPoint.X = other.axisX.ValueToCoord(other.position.m_X, true);
        otherLabelPoint.Y = other.axisY.mtyav(other.position.m_Y);
        RectangleRD others = new RectangleRD((int)(otherLabelPoint.X - otherTitle.mtznt.Width / 2), (int)(otherLabelPoint.Y - otherTitle.mtznt.Height / 2), otherTitle.mtznt.Width, otherTitle.mtznt.Height);
        // The answer is whatever mtsnk reports for the two rectangles.
        return ownRect.mtsnk(others);
    }

    /// <summary>
    /// Clear position data.
    /// </summary>
    internal void Clear()
    {
        // Only marginalCoords is cleared under the lock; the other fields are reset after it is
        // released.
        lock (this)
        {
            marginalCoords = null;
        }
        marginalPoints = null;
        // Clear resets position to (0, 0), not to the NaN pair set at construction.
        position = new ElvaRo.WPF.ChartingMVVM.PointDouble2D(0, 0);
        dataIndex = 0;
    }

    /// <summary>
    /// Gets the label position in screen coordinates.
    /// </summary>
    internal PointFloat GetCoordinate()
    {
        return new PointFloat(axisX.ValueToCoord(position.m_X, true), axisY.mtyav(position.m_Y));
    }

    /// <summary>
    /// Gets a marginal point in screen coordinates.
    /// </summary>
    /// <param name="index">Marginal point index.</param>
    internal PointFloat GetCoordinate(int index)
    {
        // Without marginal points, float.MaxValue in both coordinates is returned instead of
        // throwing. Otherwise index is not range-checked, so an index out of range throws
        // IndexOutOfRangeException.
        if (marginalPoints == null)
        {
            return new PointFloat(float.MaxValue, float.MaxValue);
        }
        return new PointFloat(axisX.ValueToCoord(marginalPoints[index].m_X, true), axisY.mtyav(marginalPoints[index].m_Y));
    }
}
#pragma warning restore 1591
