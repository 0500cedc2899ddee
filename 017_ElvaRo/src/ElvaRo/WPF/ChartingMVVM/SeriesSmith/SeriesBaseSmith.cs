/*
 * Keeps a series of Smith chart points, draws it and answers data cursor queries against it.
 * Setting the Points dependency property copies the array reference into m_aPoints and its length
 * into mtrbu under m_lockDataPoints. The draw method mtyqa then maps every point to pixels through
 * m_axis, caches the pixels in m_PreCalculatedPF and builds line and marker draw data. Cursor
 * lookup (muehy) reads that cache, so it only sees positions from the last draw, and maps the
 * chosen pixel back to a value through the axis. Attaching to a parent (muegn) binds m_View and
 * m_axis, which drawing and lookups need.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.RenderingDefinitions;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM.SeriesSmith
{
    /// <summary>
    /// PolarSeries base class.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesBaseRound, IDisposable, ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>
    {
        #region Dependency Property System.

        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SmithSeriesPoint[] Points
        {
            get
            {
                // The cast matches the type registered for PointsProperty, so the stored value is
                // either a SmithSeriesPoint array or null.
                return (SmithSeriesPoint[])GetValue(PointsProperty);
            }

            set
            {
                SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Points dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(global::jjkxj.mudtt(65481), typeof(SmithSeriesPoint[]), typeof(SeriesBaseSmith),
                                            new PropertyMetadata(null, new PropertyChangedCallback(OnPointsChanged)));

        /// <summary>
        /// Stores only the array reference, not a copy, so later edits to the caller's array
        /// elements reach m_aPoints without passing through this callback.
        /// </summary>
        internal static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseSmith series = d as SeriesBaseSmith;
            lock (series.m_lockDataPoints)
            {
                SmithSeriesPoint[] newPoints = e.NewValue as SmithSeriesPoint[];
                // Assigning the identical array again returns here without updating the count or
                // calling mtvhe.
                if (series.m_aPoints == newPoints)
                {
                    return;
                }

                series.m_aPoints = newPoints;
                // A null array gives a count of 0, so draw and lookup loops run zero times; a
                // 5-element array gives 5.
                series.mtrbu = series.m_aPoints != null ? series.m_aPoints.Length : 0;
                // SetCurrentValue updates PointCount while leaving any binding or local value
                // source on that property in place.
                series.SetCurrentValue(SeriesBaseSmith.PointCountProperty, series.mtrbu);
            }

            // Called after the lock is released, so the lock is never held during this call.
            series.mtvhe(32u, null);
        }

        /// <summary>
        /// Gets or sets the number of series points. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(global::jjkxj.mudtt(65057), typeof(Int32), typeof(SeriesBaseSmith),
                                            new PropertyMetadata(0, new PropertyChangedCallback(UserInteractiveObject.mtwms)));

        #endregion

        #region Private Members.

        /// <summary>
        /// The axis is left out of serialization; muegn picks up the view's axis again whenever
        /// m_axis is null.
        /// </summary>
        [NonSerialized]
        internal AxisSmith m_axis = null;

        // Stores points for one series.
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];

        /// <summary>
        /// Pixel positions written by mtyqa and read by muehy; after a draw its length equals
        /// mtrbu.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        #endregion

        #region Initialization.

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected SeriesBaseSmith()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="owner">Owner ViewRound.</param>
        /// <param name="axisSmith">Axis of parent.</param>
        protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith)
            : base((ViewRoundBase)owner)
        {
            // May be replaced by the view's own axis when muegn runs with a new parent.
            m_axis = axisSmith;
        }

        #endregion

        /// <summary>
        /// Lets the base attach first, then re-binds view and axis whenever the parent changed or
        /// no axis is set yet. Returns false if mtqcj is still null, and true whenever the
        /// re-binding block completes, even with a null parent.
        /// </summary>
        internal override bool muegn(IChartNodeInt parent)
        {
            IChartNodeInt previousParent = mtucu;
            bool bWasAdded = base.muegn(parent);
            // Comparing against the parent captured before the base call shows whether that call
            // changed mtucu.
            if (previousParent != mtucu || m_axis == null)
            {
                if (mtqcj == null)
                {
                    return false;
                }

                // With a null parent the existing m_View and m_axis are kept.
                if (parent != null)
                {
                    ViewSmith view = mtucu as ViewSmith;
                    if (view == null)
                    {
                        // A parent that is not a ViewSmith is rejected here, before m_View or
                        // m_axis change.
                        throw new ArgumentException(global::jjkxj.mudtt(65470));
                    }

                    m_View = view;
                    m_axis = view.Axis;
                }

                bWasAdded = true;
            }

            return bWasAdded;
        }

        #region Internal Methods.

        // Draw series, all types are drawn inside this method.
        internal override void mtyqa(double value)
        {
            // The value is discarded; the read still dereferences m_View, so a view must be bound
            // before drawing.
            _ = m_View.mtyiv;
            // Returning here comes before the disposals below, so draw data from the previous pass
            // is kept.
            if (m_axis == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
            {
                return;
            }

            // Highlighting widens the line by 2: a style width of 1.5 draws at 3.5.
            float highlightOffset = 0;
            if (IsHighlighted())
            {
                highlightOffset = 2;
            }

            // Previous draw data is released before the new data is built, so each pass starts
            // from null handles.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muarn);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muaro);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muarp);

            // The count is read without taking m_lockDataPoints.
            Int32 count = mtrbu;
            Debug.Assert(count >= 0);

            PointFloat[] coords = null;
            coords = new PointFloat[count];

            Int32 i = 0;

            Single xsum = 0;
            Single ysum = 0;

            // The cache is reallocated only when the count changes; otherwise its elements are
            // overwritten in place.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != mtrbu)
            {
                m_PreCalculatedPF = new PointFloat[mtrbu];
            }

            while (i < count)
            {
                SmithSeriesPoint point = m_aPoints[i];

                // The axis writes straight into the coords element through the out parameters.
                m_axis.ValueToCoord(point.RealValue, point.ImgValue, out coords[i].X, out coords[i].Y, false);

                m_PreCalculatedPF[i].X = coords[i].X;
                m_PreCalculatedPF[i].Y = coords[i].Y;

                xsum += coords[i].X;
                ysum += coords[i].Y;

                i++;
            }

            if (m_title.m_bVisible)
            {
                // The title sits at the centroid: points at (10,20) and (30,40) give (20,30). With
                // a count of 0 both sums are 0 and float division yields NaN.
                mtyip = new PointFloat(xsum / mtrbu, ysum / mtrbu);
            }

            if (m_bLineVisible)
            {
                muaro = mtqcj.m_rd.mudwd(coords, false, (float)m_lineStyle.m_dWidth + highlightOffset, global::jjkrh.mttmf(m_lineStyle.m_enumPattern), m_lineStyle.m_iPatternScale, (global::jjkmx)m_lineStyle.m_enumAntiAliasing, m_lineStyle.mtsnw.mtssf(), m_lineStyle.mtwja, true, false, false);
            }

            if (m_bPointsVisible)
            {
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    // The bitmap is loaded when no index is stored yet (negative) or when mtrqc
                    // returns true for the stored one; the new index is kept in mtqro.
                    if (m_pointStyle.mtqro < 0 || mtqcj.m_rd.mtrqc(m_pointStyle.mtqro))
                    {
                        m_pointStyle.mtqro = mtqcj.m_rd.mtqig(m_pointStyle.mtubm, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }

                if (IsHighlighted())
                {
                    ColorRD highlightColor;
                    // Blink mode increments mtqcj.mtuqz on each draw and takes mtuqh; other modes
                    // use a fixed default color.
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        mtqcj.mtuqz++;
                        highlightColor = mtqcj.mtuqh;
                    }
                    else
                    {
                        highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
                    }

                    // Highlighted markers are 2 wider and 2 taller than the style, with their
                    // colors blended 50 toward the highlight color.
                    global::jjkok pointStructure = new global::jjkok((global::jjkmt)m_pointStyle.m_enumShape, (float)(m_pointStyle.m_dWidth + 2.0), (float)(m_pointStyle.m_dHeight + 2.0), m_pointStyle.mtubx.mtssg(highlightColor, 50).mtssf(), m_pointStyle.mtuby.mtssg(highlightColor, 50).mtssf(), m_pointStyle.mtwnz.mtssg(highlightColor, 50).mtssf(), m_pointStyle.mtwny.mtssf(), (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness);

                    pointStructure.mtsro = (global::jjkms)m_pointStyle.m_enumGradientFill;
                    pointStructure.mtsrp = (global::jjkmp)m_pointStyle.m_enumLinearGradientDirection;
                    pointStructure.mtsri = m_pointStyle.mtqro;
                    pointStructure.mtsrt = m_pointStyle.mtwoa.mtssg(highlightColor, 50).mtssf();
                    mtqcj.m_rd.mttdy(ref muarp, coords, pointStructure, !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
                else
                {
                    // Unhighlighted markers use the style converted by jjkrh.mttlf; both calls
                    // pass !m_bUserInteraction.
                    mtqcj.m_rd.mttdy(ref muarp, coords, global::jjkrh.mttlf(m_pointStyle), !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
            }

            // Cleared only after a full pass; the early return above leaves mtyin unchanged.
            mtyin = false;
        }

        /// <summary>
        /// Resets muars to 0, then lets the axis's view search for the nearest point, which sets
        /// muars and the value outputs. Success is judged only by the returned squared distance not
        /// being NaN.
        /// </summary>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            AxisSmith axis = m_axis;
            ViewRoundBase view = null;
            muars = 0;
            if (axis != null)
            {
                view = axis.m_ViewBase;
            }

            if (view != null)
            {
                double distSquared = 0;

                double real;
                double imag;
                muars = view.muehq(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out distSquared, out real, out imag);

                nearestRealComponent = real;
                nearestImaginaryComponent = imag;

                return !Double.IsNaN(distSquared);
            }
            else
            {
                // We do not have View here yet
                nearestRealComponent = Double.NaN;
                nearestImaginaryComponent = Double.NaN;
                return false;
            }
        }


        /// <summary>
        /// Returns the cursor value with a sample index in Z, or all NaN when nothing is found.
        /// Markers are tried first, then the line, and a hit from either path is converted back to
        /// a value at the end.
        /// </summary>
        PointDouble3D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>.muehy(PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out PointFloat cursorPosition, out Single distance)
        {
            cursorPosition = new PointFloat(Single.NaN, Single.NaN);

            distance = 0;

            // Stays -1 when the interpolated-segment case wins, and ends up as Z of the result.
            double rmin = -1;

            // This early return leaves cursorPosition at NaN and distance at 0.
            if (m_bEnableCursorTracking == false || m_bVisible == false)
            {
                return new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);
            }

            PointDouble3D pnt3DResult = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);

            SmithSeriesPoint[] points = m_aPoints;
            pnt3DResult = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);

            Boolean bFoundPoint = false;

            // Starts at the maximum so the final conversion runs only if some candidate lowered
            // it.
            Single distH = Single.MaxValue;

            if (m_bPointsVisible)
            {
                // A successful snap returns at once with Z NaN and the Tag at m_aPoints[muars]; a
                // failed snap falls through to the line search.
                if (mtqcj.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double nearX;
                    double nearY;
                    if (SolverNearestDataPointByCoord(position.X, position.Y, out nearX, out nearY))
                    {
                        // return to pixel space to handle cursor visual
                        PointFloat pnt = m_axis.ValueToCoord(new PointSmith(nearX, nearY, null), false);

                        cursorPosition = new PointFloat(pnt.X, pnt.Y);
                        pnt3DResult = new PointDouble3D(nearX, nearY, double.NaN);
                        pnt3DResult.Tag = m_aPoints[muars].Tag;
                        return pnt3DResult;
                    }
                }
                else
                {
                    // The hit box is half the width plus half the border plus 2 if highlighting is
                    // on: width 8, border 2, highlight on gives 4 + 1 + 2 = 7 pixels either side
                    // of the truncated X.
                    Int32 iStrokeOffset = 0;
                    if (m_mouseHighlight != Highlight.Off)
                    {
                        iStrokeOffset = 2;
                    }

                    // Bounding by the cache length keeps indexing inside a cache built by an
                    // earlier draw with fewer points; a later matching marker overwrites an
                    // earlier one.
                    for (int i = 0; i < Math.Min(mtrbu, m_PreCalculatedPF.Length); i++)
                    {
                        PointFloat pt2 = m_PreCalculatedPF[i];

                        if ((int)pt2.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iStrokeOffset) < position.X &&
                            (int)pt2.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iStrokeOffset) > position.X)
                        {
                            if ((int)pt2.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + iStrokeOffset) < position.Y &&
                                (int)pt2.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + iStrokeOffset) > position.Y)
                            {
                                cursorPosition = new PointFloat(position.X, position.Y);
                                pnt3DResult = new PointDouble3D(points[i].m_Img, points[i].m_Real, Double.NaN);
                                pnt3DResult.Tag = points[i].Tag;
                                // cursorPosition equals position, so distH becomes 0, and
                                // bFoundPoint makes the interpolating line search skip.
                                distH = MathRoutines.mtwka(position, cursorPosition);
                                rmin = i;
                                muars = i;
                                bFoundPoint = true;
                            }
                        }
                    }
                }
            }

            if (m_bLineVisible)
            {
                // Compares both vertices of every segment; rmin records the vertex index that is
                // closest.
                if (mtqcj.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    // Search real points and return those coordinates.
                    for (int ii = 0; ii < Math.Min(mtrbu, m_PreCalculatedPF.Length) - 1; ii++)
                    {
                        PointFloat pt = m_PreCalculatedPF[ii];
                        PointFloat pt2 = m_PreCalculatedPF[ii + 1];

                        Single t1d = MathRoutines.mtwka(pt, position);
                        Single t3d = MathRoutines.mtwka(pt2, position);

                        if (t1d <= distH)
                        {
                            distH = t1d;
                            cursorPosition = pt;
                            rmin = ii;
                            muars = ii;
                        }

                        if (t3d < distH)
                        {
                            distH = t3d;
                            cursorPosition = pt2;
                            rmin = ii + 1;
                            muars = ii;

                        }
                    }
                }
                else
                {
                    // Runs only when no marker was hit above.
                    if (!bFoundPoint)
                    {
                        // Search real samples and interpolate between them and return interpolated coordinates
                        for (int ii = 0; ii < Math.Min(mtrbu, m_PreCalculatedPF.Length) - 1; ii++)
                        {
                            PointFloat pt = m_PreCalculatedPF[ii];
                            PointFloat pt2 = m_PreCalculatedPF[ii + 1];

                            PointFloat pd;
                            // Per the comment above, yields a distance and an interpolated point
                            // pd on the segment; a NaN distance falls back to the two vertex
                            // distances.
                            Single t1d = MathRoutines.mtwkd(pt, pt2, position, out pd, out _);
                            if (!Single.IsNaN(t1d) && t1d < distH)
                            {
                                if (t1d < distH)
                                {
                                    distH = t1d;
                                    cursorPosition = new PointFloat(pd.X, pd.Y);
                                    muars = ii;
                                }
                            }
                            else
                            {
                                Single t1d2 = MathRoutines.mtwka(pt, position);
                                Single t3d2 = MathRoutines.mtwka(pt2, position);

                                if (t1d2 <= distH)
                                {
                                    distH = t1d2;
                                    cursorPosition = pt;
                                    rmin = ii;
                                    muars = ii;
                                }

                                if (t3d2 < distH)
                                {
                                    distH = t3d2;
                                    cursorPosition = pt2;
                                    rmin = ii + 1;
                                    muars = ii;
                                }
                            }
                        }
                    }
                }
            }

            // Any hit, including a marker hit, is recomputed from cursorPosition through the axis,
            // so this replaces the earlier pnt3DResult.
            if (distH < Single.MaxValue)
            {
                PointSmith result = m_axis.CoordToValue(global::jjkrh.mtrcw(cursorPosition), false);
                pnt3DResult = new PointDouble3D(result.mtwpg, result.mtwpf, rmin);
                // Tag comes from the point at muars when muars is not negative.
                pnt3DResult.Tag = 0 <= muars ? m_aPoints[muars].Tag : null;
            }

            return pnt3DResult;
        }

        #endregion
    }
}
