/*
 * Keeps a Smith-chart series' points, turns them into line and marker draw data, and finds the
 * point nearest a cursor position. The Points callback attaches the collection to the series
 * through a weak owner reference and a change subscription, caches its count in
 * m_iActualPointCount and invalidates the chart. RebuildDrawData maps each point through the Smith
 * axis to screen coordinates and also keeps them in m_PreCalculatedPF. The cursor search reads
 * that array, so its hits reflect the last rebuild, not later edits. SetSubNodeOwners supplies the
 * view and axis when the series is placed under a ViewSmith.
 */
using ElvaRo.WPF.BindableCharting.SeriesRound;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls; 

using System.Xml.Serialization;
using System.Windows.Media.Media3D;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.Common.InternalExtensions;



namespace ElvaRo.WPF.BindableCharting.SeriesSmith
{
    /// <summary>
    /// PolarSeries base class.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesBaseRound, IDataCursor<PointDouble3D>
    {
        #region DependencyProperty
        #region points
        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SmithSeriesPointCollection Points
        {
            get { return GetValue(PointsProperty) as SmithSeriesPointCollection; }
            set { SetValue(PointsProperty, value); }
        }



        public static readonly DependencyProperty PointsProperty =
         DependencyProperty.Register("Points", typeof(SmithSeriesPointCollection), typeof(SeriesBaseSmith),
         new PropertyMetadata(null, new PropertyChangedCallback(PointsChanged)));



        internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseSmith owner = d as SeriesBaseSmith;

            SmithSeriesPointCollection oldValue = e.OldValue as SmithSeriesPointCollection;
            SmithSeriesPointCollection newValue = e.NewValue as SmithSeriesPointCollection;

            // Re-setting the same collection instance invalidates the chart only when its count
            // equals the count recorded on it and its changed-callback is not suppressed;
            // otherwise nothing happens.
            if (newValue == oldValue)
            {
                if (newValue.m_iPreviousCount == newValue.Count && !newValue.m_bIgnoreChangedCallback)
                {
                    owner.InvalidateChart(32u, null);
                    return;
                }
            }
            else
            {
                // The outgoing collection loses its owner and its change subscription, so later
                // edits to it no longer reach this series.
                if (oldValue != null)
                {
                    oldValue.m_ownerWeakReference.Target = null; // m_owner = null
                    oldValue.UnsubscribeFromCollectionChanged();
                }

                if (newValue != null)
                {
                    newValue.m_ownerWeakReference.Target = owner;  // m_owner = this
                    newValue.SubscribeToCollectionChanged();
                    // RebuildDrawData and the cursor search loop over this cached count, not over
                    // the collection itself.
                    owner.m_iActualPointCount = newValue.Count;
                }
                else
                {
                    owner.m_iActualPointCount = 0;
                }

                // The field mirrors the dependency property so rendering can read it directly; 32u
                // is the same flag value StockSeriesDataCollection passes for collection changes.
                owner.m_aPoints = newValue;
                owner.InvalidateChart(32u, null);
            }
        }
        #endregion
        #endregion



        #region Constructors
        protected SeriesBaseSmith()
            : base()
        {
        }



        /// <summary>
        /// The parameterless constructor leaves m_axisSmith null; SetSubNodeOwners then takes the
        /// axis from the owning view.
        /// </summary>
        protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith)
            : base(owner)
        {
            m_axisSmith = axisSmith;
        }
        #endregion



        #region NonPublic Members


        /// <summary>
        /// The base call updates m_owner. When the owner changed or no axis is set yet, this
        /// returns false without a chart and throws if the new owner is not a ViewSmith. Otherwise
        /// it takes the view and its axis and reports true. A null ownerNode leaves m_View and
        /// m_axisSmith unchanged.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            IChartNodeInt oldOwner = m_owner;
            bool present =  base.SetSubNodeOwners(ownerNode);

            if (oldOwner != m_owner || m_axisSmith == null)
            {
                if (m_chart == null)
                {
                    return false;
                }

                if (ownerNode != null)
                {
                    ViewSmith newOwner = m_owner as ViewSmith;
                    if (newOwner == null)
                    {
                        throw new ArgumentException("SeriesBaseSmith parent must be Smith view.");
                    }

                    m_View = newOwner;
                    m_axisSmith = newOwner.Axis;
                }

                present = true;
            }

            return present;
        }

        internal SmithSeriesPointCollection m_aPoints;

        [NonSerialized]
        internal AxisSmith m_axisSmith;
        /// <summary>
        /// Starts empty, so both cursor loops run zero times before the first rebuild.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_PreCalculatedPF = new ElvaRo.RenderingDefinitions.PointFloat[0];

        /// <summary>
        /// The argument is not used. An early return leaves m_bIsDrawDataDirty set, so the rebuild
        /// is tried again later.
        /// </summary>
        internal override void RebuildDrawData(double ignored)
        {
            double diameter = m_View.m_dContentDiameter;

            if (m_axisSmith == null || m_lineStyle == null || m_pointStyle == null ||
                this.m_title == null)
            {
                return;
            }

            // Highlighting widens the line and the markers by 2 pixels; e.g. a 1.5 line width
            // draws as 3.5.
            int highlightSizeIncrease = 0;

            if (this.IsHighlighted())
                highlightSizeIncrease = 2;

            // The old draw data is freed before new data is built. Area data is freed here but not
            // rebuilt by this method.
            DrawData.DisposeAndNull(ref m_ddAreaData);
            DrawData.DisposeAndNull(ref m_ddLineData);
            DrawData.DisposeAndNull(ref m_ddpointData);


           
            int iPointsCount = this.m_iActualPointCount;
            ElvaRo.RenderingDefinitions.PointFloat[] aPointFCoords = null;
   
            aPointFCoords = new ElvaRo.RenderingDefinitions.PointFloat[iPointsCount];

            int i = 0;
            float centerx = 0, centery = 0;

            // The cache is reallocated only when the count changes, so index i always matches
            // point i of m_aPoints.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iActualPointCount)
            {
                m_PreCalculatedPF = new ElvaRo.RenderingDefinitions.PointFloat[m_iActualPointCount];
                
            }

            // get x and y coordinates
            while (i < iPointsCount)
            {
                SmithSeriesPoint p = this.m_aPoints[i];

                // ValueToCoord writes the screen position straight into the array slot for this
                // point.
                m_axisSmith.ValueToCoord(p.RealValue, p.ImgValue, out aPointFCoords[i].X, out aPointFCoords[i].Y);

                m_PreCalculatedPF[i].X = aPointFCoords[i].X;
                m_PreCalculatedPF[i].Y = aPointFCoords[i].Y;
                centerx += aPointFCoords[i].X;
                centery += aPointFCoords[i].Y;
                i++;
            }

            if (m_title.m_bVisible)
            {
                // The title goes to the mean of the point positions; with zero points the
                // division gives NaN.
                this.m_titleLocation = new PointFloat(centerx / this.m_iActualPointCount,
                centery / this.m_iActualPointCount);
            }

            // make line drawdata
            if (m_bLineVisible)
            {
                // One polyline joins all points in collection order, so the line's shape follows
                // the order of the points.
                this.m_ddLineData = this.m_chart.m_rd.MakeLineDrawData(
                    aPointFCoords,
                    false,
                    (float)m_lineStyle.m_dWidth + highlightSizeIncrease,
                    (ElvaRo.RenderingDefinitions.LinePattern)(int)m_lineStyle.m_enumPattern,
                    m_lineStyle.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)(int)m_lineStyle.m_enumAntiAliasing,
                    m_lineStyle.m_color.ToArgb(),
                    m_lineStyle.m_enumJointMitering,
                    true,false);
            }

            // make point drawdata
            if (m_bPointsVisible)
            {
                // The bitmap texture id is stored on the point style, so a texture is created only
                // when the id is negative or the renderer has disposed it.
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if(m_pointStyle.m_texture < 0  || m_chart.m_rd.IsTextureDisposed(m_pointStyle.m_texture))
                    {
                        m_pointStyle.m_texture = this.m_chart.m_rd.CreateTexture(m_pointStyle.m_bitmapData,
                        m_pointStyle.m_iBitmapAlphaLevel);
                    }          
                }


                ColorRD colorToApply;
                // When highlighted, each marker colour is blended 50 with either the chart's blink
                // gradient or the simple highlight gradient. A Blink highlight also raises the
                // chart's active effect count on every rebuild.
                if (this.IsHighlighted())
                {
                    if (this.m_mouseHighlight == ElvaRo.WPF.BindableCharting.Highlight.Blink)
                    {
                        this.m_chart.m_iActiveEffectCount++;
                        colorToApply = m_chart.m_colorBlinkGradient;
                    }
                    else
                    {
                        colorToApply = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    }


                    PointShapeData std = new PointShapeData(
                   (ElvaRo.RenderingDefinitions.Shape)(int)m_pointStyle.m_enumShape,
                    (float)(m_pointStyle.m_dWidth + highlightSizeIncrease),
                    (float)(m_pointStyle.m_dHeight + highlightSizeIncrease),
                    m_pointStyle.m_color1.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_color2.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_color3.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_colorBorder.ToArgb(),
                    (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle,
                    (float)m_pointStyle.m_dBodyThickness);

                    std.gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)m_pointStyle.m_enumGradientFill;
                    std.gradientDirection = (ElvaRo.RenderingDefinitions.Direction)m_pointStyle.m_enumLinearGradientDirection;
                    std.textureID = this.m_pointStyle.m_texture;
                    std.colorBitmapTint = m_pointStyle.m_colorBitmapImageTint.CalculateGradient(colorToApply, 50).ToArgb();

                    m_chart.m_rd.MakeShapeListDrawData(ref m_ddpointData, aPointFCoords, std,
                      !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
                else
                {
                    m_chart.m_rd.MakeShapeListDrawData(ref m_ddpointData, aPointFCoords,
                      this.m_pointStyle.ToPointShapeData(),
                      !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
            }


            // The dirty flag is cleared only after the full rebuild has run.
            this.m_bIsDrawDataDirty = false;
        }

        #endregion



        #region IDataCursor

        /// <summary>
        /// Finds minimum and maximum values from axis X range.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            // Always reports no range: both outputs are NaN and the result is false.
            yMin = double.NaN;
            yMax = double.NaN;
            return false;
        }

        /// <summary>
        /// Finds the nearest point for a given loaction.
        /// </summary>
        /// <param name="xCoordinate">The x coordinate.</param>
        /// <param name="yCoordinate">The y coordinate.</param>
        /// <param name="nearestRealComponent">Returns real component of nearest point.</param>
        /// <param name="nearestImaginaryComponent">Returns imaginary component of nearest point</param>
        /// <returns>True if a nearest point was found.</returns>
        public Boolean SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            // The search needs both the axis and its view; without them no point is reported.
            if (this.m_axisSmith == null || this.m_axisSmith.m_ViewBase == null)
            {
                nearestRealComponent = Double.NaN;
                nearestImaginaryComponent = Double.NaN;
                return false;
            }


            double z1, z2, z3;
            // A NaN first output counts as no match; the second and third outputs are returned as
            // the real and imaginary components.
            this.m_axisSmith.m_ViewBase.FindClosestDataPoint(new ElvaRo.RenderingDefinitions.PointFloat((float)xCoordinate, (float)yCoordinate), this,
            out z1, out z2, out z3);
            nearestRealComponent = z2;
            nearestImaginaryComponent = z3;
            return !double.IsNaN(z1);
        }

    

        // IDataCursor takes the public PointFloat; the search (GetNearestDataPointRD) works in the engine's.
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(ElvaRo.WPF.BindableCharting.PointFloat pos, global::ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor, out ElvaRo.WPF.BindableCharting.PointFloat screenCoordinates, out float distance)
        {
            // Converts between the public and the rendering PointFloat types on the way in and
            // out.
            PointDouble3D value = GetNearestDataPointRD(pos.ToRenderingType(), cursor, out ElvaRo.RenderingDefinitions.PointFloat coord, out distance);
            screenCoordinates = coord.ToChartType();
            return value;
        }

        /// <summary>
        /// The result is NaN when tracking is off or the series is hidden. Snap mode with visible
        /// markers returns the solver's point directly. Otherwise markers are hit-tested first,
        /// then the line is searched, and a found screen position is mapped back through the axis.
        /// The search uses the cached coordinates from the last RebuildDrawData.
        /// </summary>
        private PointDouble3D GetNearestDataPointRD(ElvaRo.RenderingDefinitions.PointFloat pos, DataCursor.DataCursor cursor,
        out ElvaRo.RenderingDefinitions.PointFloat screenCoordinates, out float distance)
        {


            screenCoordinates = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            distance = 0;
            double index = -1;

            if (!m_bEnableCursorTracking || !m_bVisible)
            {
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            }

            PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            SmithSeriesPointCollection pnts = m_aPoints;
            result = new PointDouble3D(double.NaN, double.NaN, double.NaN);


            bool pointsFound = false;
            float minDistance = float.MaxValue;

            if (m_bPointsVisible)
            {
                if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double x, y;
                    if (SolverNearestDataPointByCoord(pos.X, pos.Y, out x, out y))
                    {

                        PointFloat point = m_axisSmith.ValueToCoord(new PointSmith(x, y));

                        screenCoordinates = new ElvaRo.RenderingDefinitions.PointFloat(point.X,point.Y);
                        result = new PointDouble3D(x, y, double.NaN);

                        return result;
                    }


                }
                else
                {
                    int highlightSizeIncrease;

                    highlightSizeIncrease = 0;
                    // The widening here depends on m_mouseHighlight alone, not on IsHighlighted as
                    // in RebuildDrawData.
                    if (m_mouseHighlight != Highlight.Off)
                    {
                        highlightSizeIncrease = 2;
                    }


                    for (int i = 0; i < Math.Min(m_iActualPointCount, m_PreCalculatedPF.Length); ++i)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat pt = m_PreCalculatedPF[i];

                        // Box hit test around each marker centre, with the centre truncated to
                        // int. With width 10, border 2 and highlight, the half-extent is 5+1+2=8,
                        // so a marker at X 100 accepts pos.X strictly between 92 and 108. A later
                        // hit overwrites an earlier one, so the last matching point wins.
                        if (((int)pt.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + highlightSizeIncrease) < pos.X &&
                          (int)pt.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + highlightSizeIncrease) > pos.X
                          && (int)pt.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + highlightSizeIncrease) < pos.Y
                          && (int)pt.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + highlightSizeIncrease) > pos.Y))
                        {
                            screenCoordinates = new ElvaRo.RenderingDefinitions.PointFloat(pt.X, pt.Y);
                            result = new PointDouble3D(pnts[i].ImgValue, pnts[i].RealValue, double.NaN);

                            // The distance is from pos to the marker centre; any marker hit
                            // skips the line search below.
                            minDistance = MathRoutines.RelativeDistanceOfPoints(pos, screenCoordinates);
                            index = i;
                            pointsFound = true;
                        }
                    }

                }
            }


            // In snap mode this runs even when markers are hidden or the solver found nothing, and
            // it compares only vertices. A tie with the current best moves to a segment's start
            // vertex but not to its end vertex.
            if (m_bLineVisible)
            {
                if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    //find nearest point (mouse based search) assumption that data is row from left to right and top to bottom
                    for (int i = 0; i < Math.Min(m_iActualPointCount, m_PreCalculatedPF.Length) - 1; i++)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat start = m_PreCalculatedPF[i];
                        ElvaRo.RenderingDefinitions.PointFloat end = m_PreCalculatedPF[i + 1];


                        float distToStart = MathRoutines.RelativeDistanceOfPoints(start, pos);
                        float distToEnd = MathRoutines.RelativeDistanceOfPoints(end, pos);

                        if (distToStart <= minDistance) { minDistance = distToStart; screenCoordinates = start; index = i; }
                        if (distToEnd < minDistance) { minDistance = distToEnd; screenCoordinates = end; index = i + 1; }
                    }
                }
                else if (!pointsFound)
                {
                    // Runs only when no marker was hit. Each segment gives the squared distance to
                    // its closest point. If that is not NaN and beats the best so far, the closest
                    // point on the segment is taken, leaving index unchanged. If not, the two end
                    // vertices are compared instead.
                    for (int i = 0; i < Math.Min(m_iActualPointCount, m_PreCalculatedPF.Length) - 1; ++i)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat pt1, pt2;
                        pt1 = m_PreCalculatedPF[i];
                        pt2 = m_PreCalculatedPF[i + 1];

                        ElvaRo.RenderingDefinitions.PointFloat nearestPointOnSegment;
                        float t;

                        float squareDistance = MathRoutines.RDPointDistanceFromLineSquared(pt1, pt2, pos,
                          out nearestPointOnSegment, out t);

                        bool nonCornerPointFound = false;

                        if (!float.IsNaN(squareDistance) && (squareDistance < minDistance))
                        {
                            if (squareDistance < minDistance)
                            {
                                minDistance = squareDistance;
                                screenCoordinates = new ElvaRo.RenderingDefinitions.PointFloat(nearestPointOnSegment.X, nearestPointOnSegment.Y);
                            }

                            nonCornerPointFound = true;
                        }

                        if (!nonCornerPointFound)
                        {
                            float distToPt1 = MathRoutines.RelativeDistanceOfPoints(pt1, pos);
                            float distToPt2 = MathRoutines.RelativeDistanceOfPoints(pt2, pos);



                            if (distToPt1 <= minDistance) { minDistance = distToPt1; screenCoordinates = pt1; index = i; }
                            if (distToPt2 < minDistance) { minDistance = distToPt2; screenCoordinates = pt2; index = i + 1; }
                        }


                    }
                }
            }
            // Any hit is mapped from its screen position back to Smith values through
            // CoordToValue, with the point index as the third component, or -1 when no vertex
            // index was set. This replaces the value set during the marker test.
            if (minDistance < float.MaxValue)
            {
                
                PointSmith c =  m_axisSmith.CoordToValue(screenCoordinates.ToPointFloat());

                result = new PointDouble3D(c.m_Real,c.m_Img, index);
            }
            return result;
        }

    #endregion
    }
}
