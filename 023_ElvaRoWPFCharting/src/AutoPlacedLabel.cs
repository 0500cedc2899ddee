/*
 * Places and tests a label that belongs to a chart item, keeping its position in axis data values
 * and turning it into screen coordinates only when needed. The constructor calls UpdateAxes, which
 * copies the axis pair from the owning XY series, so the conversions done later by Overlaps and
 * GetCoordinates depend on that call having found axes. Overlaps turns both labels' positions into
 * rectangles the size of their titles and reports whether they intersect. ClearPositions resets
 * the position state, with the float array being reset under a lock on the instance.
 */
using System;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Automatically positioned label item.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Automatically positioned label item.")]
    internal class AutoPlacedLabel
    {
        #region Fields
        /// <summary>
        /// Parent chart controller reference.
        /// </summary>
        [NonSerialized]
        internal LabelOwnerController m_controller;
        /// <summary>
        /// Number of positioned items. Also number of positions. 0 = item plotted in the single manual position.
        /// </summary>
        internal int m_positionCount;
        /// <summary>
        /// Smart positions array.
        /// </summary>
        internal PointDouble2D[] m_positions;
        /// <summary>
        /// Float smart positions array.
        /// </summary>
        [NonSerialized]
        internal RenderingDefinitions.PointFloat[] m_positionsFloat;
        /// <summary>
        /// How many regressed points present at positions array.
        /// </summary>
        internal int m_regressedCount;

        /// <summary>
        /// Taken from the owner series by UpdateAxes and used to convert the stored X and Y data
        /// values into screen coordinates.
        /// </summary>
        internal AxisX m_axisX;
        internal AxisY m_axisY;
        /// <summary>
        /// Set from the X axis's owner view only when that axis is present.
        /// </summary>
        private ViewXY m_view;

        /// <summary>
        /// Both coordinates start as NaN, which marks a position that has not been assigned yet.
        /// </summary>
        internal PointDouble2D m_position = new PointDouble2D(double.NaN, double.NaN);
        internal PointDouble2D m_manualPosition = new PointDouble2D(double.NaN, double.NaN);
        #endregion

        #region Constructors
        public AutoPlacedLabel(LabelOwnerController controller)
        {
            m_controller = controller;
            // Runs once at construction, so the axes match the owner at the time the label is
            // created.
            UpdateAxes();
        }
        #endregion

        internal void UpdateAxes()
        {
            // Only an XY series owner supplies axes; any other owner leaves both axis references
            // null.
            if (m_controller.Owner is SeriesBaseXY)
            {
                SeriesBaseXY seriesXY = m_controller.Owner as SeriesBaseXY;
                m_axisX = seriesXY.m_axisX;
                m_axisY = seriesXY.m_axisY;
                if (m_axisX != null)
                {
                    m_view = m_axisX.OwnerView as ViewXY;
                }
            }
            else
            {
                m_axisX = null;
                m_axisY = null;
            }
        }

        /// <summary>
        /// Check is two label positions are overlapping.
        /// </summary>
        internal bool Overlaps(AutoPlacedLabel anotherItem)
        {
            // Finds the title of this label's owner for five owner kinds; any other owner leaves
            // it null.
            TitleBase label1 = null;
            if (m_controller.Owner is PointLineSeriesBase)
                label1 = (m_controller.Owner as PointLineSeriesBase).m_title;
            else if (m_controller.Owner is BarSeries)
                label1 = (m_controller.Owner as BarSeries).m_title;
            else if (m_controller.Owner is PolygonSeries)
                label1 = (m_controller.Owner as PolygonSeries).m_title;
            else if (m_controller.Owner is ConstantLine)
                label1 = (m_controller.Owner as ConstantLine).m_title;
            else if (m_controller.Owner is Band)
                label1 = (m_controller.Owner as Band).m_title;

            TitleBase label2 = null;

            if (anotherItem.m_controller.Owner is PointLineSeriesBase)
                label2 = (anotherItem.m_controller.Owner as PointLineSeriesBase).m_title;
            else if (anotherItem.m_controller.Owner is BarSeries)
                label2 = (anotherItem.m_controller.Owner as BarSeries).m_title;
            else if (anotherItem.m_controller.Owner is PolygonSeries)
                label2 = (anotherItem.m_controller.Owner as PolygonSeries).m_title;
            else if (anotherItem.m_controller.Owner is ConstantLine)
                label2 = (anotherItem.m_controller.Owner as ConstantLine).m_title;
            else if (anotherItem.m_controller.Owner is Band)
                label2 = (anotherItem.m_controller.Owner as Band).m_title;

            // If either owner has no known title there is nothing to measure, so the labels are
            // treated as not overlapping.
            if (label2 == null || label1 == null)
                return false;

            PointFloat p1;
            p1.X = m_axisX.ValueToCoord(this.m_position.m_X, true);
            p1.Y = m_axisY.ValueToCoordFloat(this.m_position.m_Y);
            // The rectangle is centred on the screen point and truncated to integers, e.g. centre
            // (100, 50) with a 40×20 title gives left 80, top 40, size 40×20.
            RectangleRD rect1 = new RectangleRD((int)(p1.X - label1.m_rectangle.Width / 2), (int)(p1.Y - label1.m_rectangle.Height / 2), (int)label1.m_rectangle.Width, (int)label1.m_rectangle.Height);

            PointFloat p2;

            p2.X = anotherItem.m_axisX.ValueToCoord(anotherItem.m_position.m_X, true);
            p2.Y = anotherItem.m_axisY.ValueToCoordFloat(anotherItem.m_position.m_Y);
            RectangleRD rect2 = new RectangleRD((int)(p2.X - label2.m_rectangle.Width / 2), (int)(p2.Y - label2.m_rectangle.Height / 2), label2.m_rectangle.Width, label2.m_rectangle.Height);

            // Both labels need axes set by UpdateAxes before this line is reached, because the
            // coordinate conversions above use them.
            return rect1.IntersectsWith(rect2);
        }

        /// <summary>
        /// Clears all positions.
        /// </summary>
        internal void ClearPositions()
        {
            // Only the float array is reset while holding the lock on this instance, so code that
            // locks the same object while reading it sees either the old array or null.
            lock (this)
            {
                m_positionsFloat = null;
            }
            m_positions = null;
            // This resets to (0, 0), not to the NaN value that marks a new instance, and a count
            // of 0 means the single manual position.
            m_position = new PointDouble2D(0, 0);
            m_positionCount = 0;
        }

        /// <summary>
        /// Gets current label associated coordinates.
        /// </summary>
        internal RenderingDefinitions.PointFloat GetCoordinates()
        {
            return new RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(m_position.m_X, true), m_axisY.ValueToCoordFloat(m_position.m_Y));
        }

        /// <summary>
        /// Get label position coordinates for array index.
        /// </summary>
        internal RenderingDefinitions.PointFloat GetCoordinates(int index)
        {
            // With no positions array, a float.MaxValue pair is returned in place of a point;
            // otherwise index must lie inside the array.
            if (m_positions == null)
                return new RenderingDefinitions.PointFloat(float.MaxValue, float.MaxValue);
            else return new RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(m_positions[index].m_X, true), m_axisY.ValueToCoordFloat(m_positions[index].m_Y));
        }
    }
}
