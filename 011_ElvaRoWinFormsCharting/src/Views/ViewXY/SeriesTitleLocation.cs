// SeriesTitleLocation: the auto-placement entry of a series title (AutoLabelItem), used by
// AutoLabelLocator.cs.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class SeriesTitleLocation
    {
        internal PointFloat[] m_pfLocationCandidates;
        internal PointDouble2D[] m_pfLocationCandidatesValues;
        internal PointDouble2D m_pointfAnchorCoord;
        internal int m_indexInUse;
        internal AxisX m_xAxis;
        internal AxisY m_yAxis;
        internal BatchTextDrawItem m_titleBorderedFilled;
        internal PointDouble2D m_currentLocationValue;

        // AutoLabelItem(BatchTextDrawItem): locations start as NaN (none yet).
        internal SeriesTitleLocation(BatchTextDrawItem drawItem)
        {
            m_titleBorderedFilled = drawItem;
            m_currentLocationValue = new PointDouble2D(double.NaN, double.NaN);
            m_pointfAnchorCoord = new PointDouble2D(double.NaN, double.NaN);
            UpdateAxes();
        }

        // SetAxes: the axes of the XY series that the title belongs to.
        internal void UpdateAxes()
        {
            SeriesBaseXY series = m_titleBorderedFilled.m_objectRelated as SeriesBaseXY;
            m_xAxis = series != null ? series.m_xAxis : null;
            m_yAxis = series != null ? series.m_yAxis : null;
        }

        // Overlap: the titles' rectangles at their current locations intersect.
        internal bool OverlapsWith(SeriesTitleLocation other)
        {
            TitleBase thisTitle = GetTitle(m_titleBorderedFilled.m_objectRelated);
            TitleBase otherTitle = GetTitle(other.m_titleBorderedFilled.m_objectRelated);
            if (otherTitle == null || thisTitle == null)
                return false;
            PointFloat c = GetCurrentAnchorLocation();
            PointFloat o = other.GetCurrentAnchorLocation();
            RectangleRD thisRect = new RectangleRD((float)(int)(c.X - (float)thisTitle.m_rectDraw.Width / 2.0f),
                (float)(int)(c.Y - (float)thisTitle.m_rectDraw.Height / 2.0f), (float)(int)thisTitle.m_rectDraw.Width, (float)(int)thisTitle.m_rectDraw.Height);
            RectangleRD otherRect = new RectangleRD((float)(int)(o.X - (float)otherTitle.m_rectDraw.Width / 2.0f),
                (float)(int)(o.Y - (float)otherTitle.m_rectDraw.Height / 2.0f), otherTitle.m_rectDraw.Width, otherTitle.m_rectDraw.Height);
            return thisRect.IntersectsWith(otherRect);
        }

        private static TitleBase GetTitle(object related)
        {
            if (related is PointLineSeriesBase) return (related as PointLineSeriesBase).m_title;
            if (related is BarSeries) return (related as BarSeries).m_title;
            if (related is PolygonSeries) return (related as PolygonSeries).m_title;
            if (related is ConstantLine) return (related as ConstantLine).m_title;
            if (related is Band) return (related as Band).m_title;
            return null;
        }

        // ResetAvailableLocations.
        internal void ResetCurrentLocation()
        {
            lock (this)
            {
                m_pfLocationCandidates = null;
            }
            m_pfLocationCandidatesValues = null;
            m_currentLocationValue = new PointDouble2D(0.0, 0.0);
            m_indexInUse = 0;
        }

        // GetCenterAsDisplayCoords: the current location in screen coordinates.
        internal PointFloat GetCurrentAnchorLocation()
        {
            return new PointFloat(m_xAxis.ValueToCoord(m_currentLocationValue.X, true), m_yAxis.ValueToCoordNonDPI(m_currentLocationValue.Y));
        }

        // GetCenterAsDisplayCoords(index): a location candidate in screen coordinates.
        internal PointFloat GetCurrentAnchorLocation(int index)
        {
            if (m_pfLocationCandidatesValues == null)
                return new PointFloat(float.MaxValue, float.MaxValue);
            return new PointFloat(m_xAxis.ValueToCoord(m_pfLocationCandidatesValues[index].X, true), m_yAxis.ValueToCoordNonDPI(m_pfLocationCandidatesValues[index].Y));
        }
    }
}
