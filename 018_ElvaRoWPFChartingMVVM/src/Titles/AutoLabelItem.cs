using System;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Serialization;
using ElvaRo.RenderingEngine;
using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    // Most of the information that AutoLabelItem class contains is derived from certain BatchTextDrawItem.

    /// <summary>
    /// Automatically positioned label item.
    /// </summary>
    [DescriptionAttribute("Automatically positioned label item.")]
    internal class AutoLabelItem
    {
        #region Members
        // Reference to original BatchTextDrawItem.
        [System.NonSerialized]
        internal BatchTextDrawItem m_drawItem; 


        // The possible positions as XY values.
        internal PointDouble2D[] m_aAvailableLocationsAsValues;

        #region Locations as display coordinates
        // The computed positions as display coordinates.


        [System.NonSerialized]
        internal PointFloat[] m_aAvailableLocations = null;
        #endregion

        // The best fit location as XY values.
        internal PointDouble2D m_locationCenterAsValue = new PointDouble2D(double.NaN, double.NaN);

        // Index of recently used center location.
        internal int m_iCenterIndex = 0;

        // The best fit location for the form as XY values.
        internal PointDouble2D m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);

        // Index of recently used form switch location.
        internal int m_iSwitchIndex = 0;


        // Contains associated axisX if any or null.
        internal AxisX m_axisX = null;
        // Contains associated axisY if any or null.
        internal AxisY m_axisY = null;
        // Contains associated view if any or null.
        private ViewXY m_viewXY = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="drawitem">BatchTextDrawItem instance where this object is based upon.</param>
        public AutoLabelItem(BatchTextDrawItem drawitem)
        {
            // SetAxes dereferences m_drawItem right away, so a null draw item throws here.
            m_drawItem = drawitem;
            SetAxes();
        }

        /// <summary>
        /// Sets axes into variables that actually doesn't belong
        /// to this objects responsibillity.
        /// </summary>
        internal void SetAxes()
        {
            // Only XY series carry axes; for any other related object both axes are null, and
            // Overlap and the coordinate getters cannot be used.
            if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series = m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY;
                m_axisX = series.m_axisX;
                m_axisY = series.m_axisY;
                // The view is only looked up through the X axis, and m_viewXY keeps its previous
                // value when the axis is null.
                if (m_axisX != null)
                    m_viewXY = m_axisX.m_owner as ViewXY;
            }
            else
            {
                m_axisX = null;
                m_axisY = null;
            }
        }
        #endregion

        /// <summary>
        /// Check whether autoLabelItem overlaps with another autoLabelItems.
        /// </summary>
        /// <param name="autoLabelItem">AutoLabelItem to be compared with.</param>
        /// <returns>True if overlap has been detected false otherwise.</returns>
        internal bool Overlap(AutoLabelItem autoLabelItem)
        {
            ElvaRo.WPF.ChartingMVVM.Titles.TitleBase thisTitle = null;
            ElvaRo.WPF.ChartingMVVM.Titles.TitleBase autolabelTitle = null;

            if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
                thisTitle = (m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
            else if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries)
                thisTitle = (m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries).m_title;
            else if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries)
                thisTitle = (m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries).m_title;
            else if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine)
                thisTitle = (m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine).m_title;
            else if (m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.Band)
                thisTitle = (m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.Band).m_title;

            if (autoLabelItem.m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
                autolabelTitle = (autoLabelItem.m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
            else if (autoLabelItem.m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries)
                autolabelTitle = (autoLabelItem.m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries).m_title;
            else if (autoLabelItem.m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries)
                autolabelTitle = (autoLabelItem.m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries).m_title;
            else if (autoLabelItem.m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine)
                autolabelTitle = (autoLabelItem.m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine).m_title;
            else if (autoLabelItem.m_drawItem.m_objectRelated is ElvaRo.WPF.ChartingMVVM.SeriesXY.Band)
                autolabelTitle = (autoLabelItem.m_drawItem.m_objectRelated as ElvaRo.WPF.ChartingMVVM.SeriesXY.Band).m_title;

            PointFloat thisCenterN;
            PointFloat autoLabelCenterN;

            // Labels whose related object has no title, or is not one of the listed series types,
            // never count as overlapping.
            if (autolabelTitle==null || thisTitle == null)
                return false;

            RectangleRD thisRectRD;
            RectangleRD autolblRectRD;

            // X is converted with the flag set to true while Y uses the non-DPI variant; both
            // rectangles are built the same way so they can be compared with each other.
            thisCenterN.X = m_axisX.ValueToCoord(m_locationCenterAsValue.X, true);
            thisCenterN.Y = m_axisY.ValueToCoordNonDPI(m_locationCenterAsValue.Y);

            autoLabelCenterN.X = autoLabelItem.m_axisX.ValueToCoord(autoLabelItem.m_locationCenterAsValue.X, true);
            autoLabelCenterN.Y = autoLabelItem.m_axisY.ValueToCoordNonDPI(autoLabelItem.m_locationCenterAsValue.Y);

            // Each rectangle is centred on the label point and truncated to whole pixels; a 41 x
            // 15 title centred at (100.7, 50.2) gives left (int)80.2 = 80 and top (int)42.7 = 42.
            thisRectRD = new RectangleRD((float)(int)(thisCenterN.X - (float)thisTitle.m_rectDraw.Width / 2.0f),
                                        (float)(int)(thisCenterN.Y - (float)thisTitle.m_rectDraw.Height / 2.0f),
                                        (float)(int)thisTitle.m_rectDraw.Width,
                                        (float)(int)thisTitle.m_rectDraw.Height);

            // Unlike this item's rectangle, the other rectangle keeps its width and height
            // untruncated.
            autolblRectRD = new RectangleRD((float)(int)(autoLabelCenterN.X - (float)autolabelTitle.m_rectDraw.Width / 2.0f),
                                            (float)(int)(autoLabelCenterN.Y - (float)autolabelTitle.m_rectDraw.Height / 2.0f),
                                            autolabelTitle.m_rectDraw.Width,
                                            autolabelTitle.m_rectDraw.Height);

            return thisRectRD.IntersectsWith(autolblRectRD);
        }


        /// <summary>
        /// Resets available locations.
        /// </summary>
        internal void ResetAvailableLocations()
        {
            // Only the display-coordinate array is cleared under the lock, since it may be read
            // from another thread; the value array and the centre are reset outside the lock.
            lock (this)
            {
                m_aAvailableLocations = null;
            }
            m_aAvailableLocationsAsValues = null;

            // After a reset the centre is (0, 0), not the NaN set at construction.
            m_locationCenterAsValue = new PointDouble2D(0.0, 0.0);
            m_iCenterIndex = 0;
        }

        /// <summary>
        /// Gets location of center as display coordinates.
        /// </summary>
        /// <returns>Center in display coordinates.</returns>
        internal PointFloat GetCenterAsDisplayCoords()
        {
            return new PointFloat(m_axisX.ValueToCoord(m_locationCenterAsValue.X, true),
                    m_axisY.ValueToCoordNonDPI(m_locationCenterAsValue.Y));
        }

        /// <summary>
        /// Gets location of an available position as display coordinates.
        /// </summary>
        /// <param name="index">Index of the available location.</param>
        /// <returns>Location in display coordinates, or maximum values if no locations are available.</returns>
        internal PointFloat GetCenterAsDisplayCoords(int index)
        {
            // With no locations the result is far off-screen at float.MaxValue, so any distance
            // check ranks it last; index is not range-checked when locations exist.
            if (m_aAvailableLocationsAsValues == null)
                return new PointFloat(float.MaxValue, float.MaxValue);
            return new PointFloat(m_axisX.ValueToCoord(m_aAvailableLocationsAsValues[index].X, true),
            m_axisY.ValueToCoordNonDPI(m_aAvailableLocationsAsValues[index].Y));
        }
    } 
}
