/*
 * Holds points with an X, a low and a high value and turns them into pixel data and cursor answers
 * for a HighLowSeries, or for an AreaSeries, whose base value stands in for every low. mtzzr and
 * mtzzp map the visible points to pixels. mtzzp also merges points that land on the same pixel
 * into columns and stores them per viewport as cursor sections. SolveYCoordAtXCoord, mtzsb and
 * FindNearestSourcePointRD then answer cursor queries from those sections, while
 * SolveYValueAtXValue works on the raw points. The points and the resume indices are read under
 * m_lockDataPoints, and the sections under m_lockCursorResolverData; FreeDrawData clears the
 * sections, so cursor queries find nothing until the next draw rebuilds them.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    /// <summary>
    /// Only fields without NonSerialized are serialized: the points, fills, styles, limits and UI
    /// colours. Draw-data lists, cursor sections and render colours are rebuilt by OnDeserialized.
    /// Most settings exist twice: as a WPF dependency property and as a plain field that the code
    /// here reads, and each property's change callback copies the new value into its field.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.Description("HighLow series.")]
    public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader, ISingleLineSeriesSolveResultReturningSeries, ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>
    {
        // No regression or other point-derived cache in this series; the stored indices are shifted by
        // the caller.
        internal void OnPointsChanged() { }
        // Set by HighLowSeries whenever its points change; nothing reads it.
        [NonSerialized] internal bool m_bPointsChanged;
        /// <summary>
        /// Leaves m_axisX and m_axisY null; while they are, mtzzr returns null and mtzzp returns an
        /// empty list.
        /// </summary>
        public HighLowSeriesBase()
        {
        }

        /// <summary>
        /// Stores both axes before calling muans(owner); m_points starts as a zero-length array.
        /// </summary>
        public HighLowSeriesBase(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY owner, ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY) : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            muans(owner);
        }

        /// <summary>
        ///   Initializes the object.</summary>
        protected override void Construct()
        {
            // Order matters: base.Construct runs first, then both fills are created, and only then
            // does SyncUIColors copy the render colours into their UI twins. The SetCurrentValue
            // calls push those UI colours into the dependency properties. Their callbacks (muaaa,
            // muaab, muaae) convert each colour back, find it equal to the stored render colour
            // and return without invalidating the chart.
            base.Construct();
            CreateFill();
            CreateReversedFill();
            SyncUIColors();
            SetCurrentValue(ExceedColorProperty, m_colorExceedUI);
            SetCurrentValue(DeceedColorProperty, m_colorDeceedUI);
            SetCurrentValue(SimpleHighlightColorProperty, m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Each of these setters keeps the WPF colour and its ColorRD copy in step; the change
        /// callbacks call them instead of writing one field alone, so the two copies stay equal.
        /// </summary>
        private void SetDeceedColorUI(System.Windows.Media.Color color)
        {
            m_colorDeceedUI = color;
            m_colorDeceed = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorDeceedUI);
        }

        private void SetExceedColorUI(System.Windows.Media.Color color)
        {
            m_colorExceedUI = color;
            m_colorExceed = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorExceedUI);
        }

        private void SetSimpleHighlightColorUI(System.Windows.Media.Color color)
        {
            m_colorSimpleHighlightUI = color;
            m_colorSimpleHighlight = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Copies the render colours into the WPF fields. Construct uses it so the dependency
        /// properties start from the field initializers: red for exceed, green for deceed and white
        /// at alpha 128 for simple highlight.
        /// </summary>
        private void SyncUIColors()
        {
            m_colorDeceedUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorDeceed);
            m_colorExceedUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorExceed);
            m_colorSimpleHighlightUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorSimpleHighlight);
        }

        /// <summary>
        /// This is the reverse of SyncUIColors. OnDeserialized relies on it because the UI colour
        /// fields are serialized, while the ColorRD copies are marked NonSerialized and are not
        /// restored.
        /// </summary>
        private void SyncRenderColors()
        {
            m_colorDeceed = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorDeceedUI);
            m_colorExceed = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorExceedUI);
            m_colorSimpleHighlight = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Replaces the normal fill with a yellow one owned by this series, disposing any earlier
        /// instance first. The final SetCurrentValue on FillProperty runs mtxhx, which sees m_fill
        /// already equal to the new value and returns, so SetFill does not run again and no redraw
        /// is requested. SetFill calls this method when it is given null, so a cleared Fill
        /// property falls back to a fresh default.
        /// </summary>
        protected virtual void CreateFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = new Fill(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ElvaRo.RenderingDefinitions.ColorRD.Yellow, ref m_fill.m_colorUI);
            m_fill.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_fill.m_color));
            SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// Builds the purple fill that FreeDrawData consults, together with m_fill, when it chooses
        /// the drawing mode of a HighLowSeries. Unlike CreateFill it sets no dependency property of
        /// this series, so only m_fillReverse refers to it.
        /// </summary>
        protected virtual void CreateReversedFill()
        {
            if (m_fillReverse != null)
            {
                m_fillReverse.Dispose();
            }

            m_fillReverse = new Fill(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fillReverse.m_color, ElvaRo.RenderingDefinitions.ColorRD.Purple, ref m_fillReverse.m_colorUI);
            m_fillReverse.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_fillReverse.m_color));
        }

        /// <summary>
        ///   Initializes the line style.</summary>
        protected override void CreateLineStyle()
        {
            // Defaults for the high line are width 2, normal antialiasing and lime. Each field is
            // written first and then mirrored into the matching LineStyle dependency property with
            // SetCurrentValue. That call changes the effective value without replacing a binding,
            // so bindings read what the renderer uses.
            base.CreateLineStyle();
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ElvaRo.RenderingDefinitions.ColorRD.Lime, ref m_lineStyle.m_colorUI);
            m_lineStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
            m_lineStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_lineStyle.m_color));
        }

        /// <summary>
        ///   Initializes title.</summary>
        protected override void CreateTitle()
        {
            // Default title: no shadow, right and top alignment, text from jjkxj.mudtt and black
            // text. The previous platform font reference is disposed before a new one is made from
            // DefaultFonts, so calling this twice releases the first one. As with the line style,
            // every field is set before it is mirrored into its dependency property, and the title
            // is finally placed in PointLineSeriesBase.TitleProperty.
            base.CreateTitle();
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = jjkxj.mudtt(56707);
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            if (m_title.m_fontRef != null)
            {
                m_title.m_fontRef.Dispose();
            }

            m_title.m_font = DefaultFonts.Create(FontUsage.HighLowSeriesBaseTitle);
            m_title.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_title.m_font, m_title);
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.FontProperty, m_title.m_fontRef);
            m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_color));
            SetCurrentValue(PointLineSeriesBase.TitleProperty, m_title);
        }

        /// <summary>
        /// The title text is always returned through the out parameter; only the return value says
        /// whether the legend box shows it.
        /// </summary>
        internal override bool IsTitleShownInLegendBox(out string text)
        {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ElvaRo.RenderingDefinitions.ColorRD GetTitleTextColor()
        {
            return m_title.m_color;
        }

        // Returns X, low (or base value for area series) and high value of a point.
        internal void GetSeriesDataXFromIndex(int index, out double x, out double yLow, out double yHigh)
        {
            // There is no bounds check, and m_points can be longer than the number of valid points
            // (DeletePointsBeforeX allocates spare room), so index must lie below m_iPointCount.
            // For an AreaSeries the low is the series base value for every point; other series use
            // the point's own YLow.
            x = m_points[index].X;
            AreaSeries areaSeries = this as AreaSeries;
            if (areaSeries != null)
                yLow = areaSeries.m_dBaseValue;
            else
                yLow = m_points[index].YLow;
            yHigh = m_points[index].YHigh;
        }

        /// <summary>
        /// Turns a solved cursor column into the pixel Y of the low and high lines at pixel x.
        /// Without interpolation, or when x sits exactly on the column, the result is the column's
        /// CoordBottom and CoordTop. Otherwise the two data points around x are mapped to pixels
        /// and both lines are interpolated linearly between them. x is passed by reference and is
        /// moved to NearestX whenever the result snaps to the column.
        /// </summary>
        internal void CalculateYCoordinate(ref float x, LineSeriesCoordinateSolveResult solveResult, bool interpolate, ref float lowCoord, ref float highCoord, double viewportMin, double viewportMax)
        {
            int pointCount = m_iPointCount;
            if (interpolate)
            {
                float leftX = solveResult.NearestX;
                float rightX = solveResult.NearestX;

                if (x == solveResult.NearestX)
                {
                    lowCoord = solveResult.CoordBottom;
                    highCoord = solveResult.CoordTop;
                    return;
                }

                // True when x lies on the side of the column where earlier points are drawn: left
                // of it on a normal axis, right of it on a reversed one. Example on a normal axis
                // with NearestX 120: x 117 uses the pair MinIndex−1 and MinIndex, while x 123 uses
                // MinIndex and MinIndex+1. && binds tighter than ||, so each axis direction is
                // tested on its own.
                bool useLeftNeighbour = solveResult.NearestX < x && m_axisX.m_bReversed || x < solveResult.NearestX && !m_axisX.m_bReversed;

                // The viewport that contains x is found first; mtyav then maps each neighbour's X
                // value into pixels of that same viewport, so both ends of the interpolation share
                // one scale.
                int viewportIndex = m_axisX.muddq(x);
                global::tasqq viewport = m_axisX.mudej((int)x, 0, viewportIndex, true);
                int index;
                double pointX, pointLow, pointHigh;
                float leftLow, leftHigh, rightLow, rightHigh, dx;

                if (useLeftNeighbour)
                {
                    // MinIndex is the first point in the column, so the previous point is one
                    // below it. When the column starts at the first point there is nothing further
                    // back, and the result snaps to the column.
                    index = solveResult.MinIndex - 1;
                    if (index < 0)
                    {
                        x = solveResult.NearestX;
                        lowCoord = solveResult.CoordBottom;
                        highCoord = solveResult.CoordTop;
                        return;
                    }

                    // index + 1 must still be a stored point for the pair to exist; otherwise the
                    // result snaps to the column below.
                    if (index < pointCount - 1)
                    {
                        GetSeriesDataXFromIndex(index, out pointX, out pointLow, out pointHigh);
                        leftX = m_axisX.mtyav(pointX, false, viewport);
                        leftLow = m_axisY.ValueToCoordNonDPI(pointLow);
                        leftHigh = m_axisY.ValueToCoordNonDPI(pointHigh);

                        GetSeriesDataXFromIndex(index + 1, out pointX, out pointLow, out pointHigh);
                        rightX = m_axisX.mtyav(pointX, false, viewport);
                        rightLow = m_axisY.ValueToCoordNonDPI(pointLow);
                        rightHigh = m_axisY.ValueToCoordNonDPI(pointHigh);

                        // Two points that map to the same pixel would cause a division by zero, so
                        // the left point's pixels are used as they are.
                        dx = rightX - leftX;
                        if (dx == 0)
                        {
                            lowCoord = leftLow;
                            highCoord = leftHigh;
                            return;
                        }
                        // This is a linear blend in pixel space. Example: leftX 100, rightX 110
                        // and x 104 give a ratio of 0.4. With leftLow 200 and rightLow 180, the
                        // low line is at 200 + 0.4 × (−20) = 192.
                        lowCoord = leftLow + (((x - leftX) / dx) * (rightLow - leftLow));
                        highCoord = leftHigh + (((x - leftX) / dx) * (rightHigh - leftHigh));
                        return;
                    }

                    x = solveResult.NearestX;
                    lowCoord = solveResult.CoordBottom;
                    highCoord = solveResult.CoordTop;
                    return;
                }

                // The cursor is on the side of later points, so the blend runs between the
                // column's first point and the one after it. The arithmetic repeats the
                // left-neighbour case with the pair shifted up by one index.
                index = solveResult.MinIndex;
                if (index < pointCount - 1)
                {
                    GetSeriesDataXFromIndex(index, out pointX, out pointLow, out pointHigh);
                    leftX = m_axisX.mtyav(pointX, false, viewport);
                    leftLow = m_axisY.ValueToCoordNonDPI(pointLow);
                    leftHigh = m_axisY.ValueToCoordNonDPI(pointHigh);

                    GetSeriesDataXFromIndex(index + 1, out pointX, out pointLow, out pointHigh);
                    rightX = m_axisX.mtyav(pointX, false, viewport);
                    rightLow = m_axisY.ValueToCoordNonDPI(pointLow);
                    rightHigh = m_axisY.ValueToCoordNonDPI(pointHigh);

                    dx = rightX - leftX;
                    if (dx == 0)
                    {
                        lowCoord = leftLow;
                        highCoord = leftHigh;
                        return;
                    }
                    lowCoord = leftLow + (((x - leftX) / dx) * (rightLow - leftLow));
                    highCoord = leftHigh + (((x - leftX) / dx) * (rightHigh - leftHigh));
                    return;
                }
            }
            else
            {
                // Snap mode, which FindNearestSourcePointRD requests when the data cursor snaps to
                // data points: x jumps to the column and the column extremes are returned
                // unchanged.
                x = solveResult.NearestX;
                lowCoord = solveResult.CoordBottom;
                highCoord = solveResult.CoordTop;
            }
        }

        /// <summary>
        ///   Disposes the object.</summary>
        /// <param name="disposing">
        ///   Disposing flag.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is true, every owned child is disposed and FreeDrawData(false)
            // releases the cached drawing data before the references are cleared.
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }

                if (m_fillReverse != null)
                {
                    m_fillReverse.Dispose();
                }

                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }

                if (m_lineStyleLow != null)
                {
                    m_lineStyleLow.Dispose();
                }

                if (m_pointStyleHigh != null)
                {
                    m_pointStyleHigh.Dispose();
                }

                if (m_pointStyleLow != null)
                {
                    m_pointStyleLow.Dispose();
                }

                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }

                FreeDrawData(false);
            }

            // These are cleared whether or not disposing is true, so the fields do not keep
            // pointing at children from before disposal.
            m_fill = null;
            m_fillReverse = null;
            m_fillLegendIcon = null;
            m_vbPageLowLine0 = null;
            m_vbPageHighLine0 = null;
            m_lineStyleLow = null;
            m_pointStyleHigh = null;
            m_pointStyleLow = null;

            base.Dispose(disposing);
        }

        /// <summary>
        ///   Invalidates data.</summary>
        public override void InvalidateData()
        {
            // Refreshes the X range statistics from the first and last points, which relies on
            // m_points being in ascending X order. With no points, the old XMin and XMax are left
            // as they were.
            if (m_iPointCount > 0)
            {
                m_stat.XMin = m_points[0].X;
                m_stat.XMax = m_points[m_iPointCount - 1].X;
            }

            base.InvalidateData();
        }

        /// <summary>
        /// Assigning the same instance does nothing, so a repeated property callback cannot dispose
        /// a fill that is still in use. A different fill causes the previous one to be disposed,
        /// and the new one is adopted as a child. Null makes CreateFill build a new yellow default
        /// and publish it through FillProperty.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (m_fill == fill)
            {
                return;
            }

            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = fill;
            if (m_fill != null)
            {
                m_fill.SetSubNodeOwners(this);
            }
            else
            {
                CreateFill();
            }
        }

        /// <summary>
        ///   Tells what part of the series is coloured for each point when <b>IndividualPointColoring</b> is not <b>Off</b>.</summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget => m_eColoringSource;

        /// <summary>
        ///   Frees all necessary dynamic resources.</summary>
        /// <param name="freeDeviceResources">
        ///   <b>True</b> to free also device bound resources.</param>
        internal override void FreeDrawData(bool freeDeviceResources = false)
        {
            // Releases every cached drawing object. This covers the paged and plain draw-data
            // lists, the cursor column sections, the fills' device data, the legend icon data, the
            // new-data draw data and both page vertex buffers. It then decides whether the next
            // draw needs separate drawing and stores that choice in mtzze before the base class
            // frees its own data. The lists are cleared, not recreated, so mtzzx can add pages to
            // them again.
            ExtensionsClass.DisposeAllAndClear(m_ddAreaList0);
            ExtensionsClass.DisposeAllAndClear(m_ddAreaList0Reversed);
            ExtensionsClass.DisposeAllAndClear(mtzyl);
            ExtensionsClass.DisposeAllAndClear(mtzyn);
            ExtensionsClass.DisposeAllAndClear(m_ddLineList0);
            ExtensionsClass.DisposeAllAndClear(m_ddLineList1);
            ExtensionsClass.DisposeAllAndClear(m_ddLineListHigh0);
            ExtensionsClass.DisposeAllAndClear(mtzyj);
            ExtensionsClass.DisposeAllAndClear(mtzyg);
            ExtensionsClass.DisposeAllAndClear(mtzyh);
            ExtensionsClass.DisposeAllAndClear(m_ddPointsList0);
            ExtensionsClass.DisposeAllAndClear(m_ddPointsList1);
            ExtensionsClass.DisposeAllAndClear(mtzyu);
            ExtensionsClass.DisposeAllAndClear(mtzyv);
            ExtensionsClass.DisposeAllAndClear(m_ddPointsListLow0);
            ExtensionsClass.DisposeAllAndClear(mtzyt);

            // With the sections gone, SolveYCoordAtXCoord and mtzsb report NoPointsFound until
            // mtzzp builds new sections on the next draw.
            if (m_aCursorResolverDataPage0 != null)
            {
                m_aCursorResolverDataPage0.Clear();
            }

            if (m_aCursorResolverDataPage1 != null)
            {
                m_aCursorResolverDataPage1.Clear();
            }

            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            if (m_fillReverse != null)
            {
                m_fillReverse.Dispose();
            }

            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
            }

            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIconLine);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzyq);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIconPoint);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzyr);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_ddLineNewData);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(mtzyx);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(mtzyw);
            // Vertex buffers can only be returned through the chart's renderer. When that renderer
            // is missing but HasUnreleasedDeviceResources still finds device data, the static
            // mtvjh(1, true) is called instead.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_rd != null)
            {
                m_chart.m_rd.DisposeVertexBuffer(ref m_vbPageLowLine0);
                m_chart.m_rd.DisposeVertexBuffer(ref m_vbPageHighLine0);
            }
            else if (HasUnreleasedDeviceResources())
            {
                LightningChart.mtvjh(1, true);
            }

            // Bitmap textures of the fills are released after their draw data, through mtzzo.
            mtzzo();
            m_vbPageLowLine0 = null;
            m_vbPageHighLine0 = null;
            m_ddLineNewData = null;
            mtzyx = null;
            mtzyw = null;
            // The resume state is not reset here; only m_iNextContinuousPointIndex returns to -1.
            m_iNextContinuousPointIndex = -1;

            // Separate drawing is chosen in this order: never with a palette, always when clip
            // areas exist, for an AreaSeries whenever its fill is more than a plain colour without
            // gradient, and for a HighLowSeries according to both fills. Examples: both fills
            // ColorOnly with gradient type 0 give false, and a normal fill whose style is not
            // ColorOnly gives true. A plain normal fill together with a reverse fill that has a
            // gradient also gives true.
            bool useSeparateDrawing;
            if (m_bUsePalette)
            {
                useSeparateDrawing = false;
            }
            else if (m_aClipAreas != null && m_aClipAreas.Count > 0)
            {
                useSeparateDrawing = true;
            }
            else if (this is AreaSeries && m_fill != null && !(m_fill.m_enumStyle == RectFillStyle.ColorOnly && m_fill.m_enumGradientFillType == 0))
            {
                useSeparateDrawing = true;
            }
            else if (this is HighLowSeries && m_fill != null)
            {
                if (m_fill.m_enumStyle == RectFillStyle.ColorOnly && (m_fill.m_enumGradientFillType == 0 || m_fillReverse.m_enumStyle == RectFillStyle.ColorOnly))
                {
                    useSeparateDrawing = m_fillReverse.m_enumGradientFillType != 0;
                }
                else
                {
                    useSeparateDrawing = true;
                }
            }
            else
            {
                useSeparateDrawing = false;
            }

            mtzze = useSeparateDrawing;
            mtzzf = false;
            base.FreeDrawData(freeDeviceResources);
        }

        /// <summary>
        /// Reports whether anything still holds device-side data. That means the draw or stencil
        /// data of any of the three fills, either page vertex buffer, one of the legend icon draw
        /// data, or the new-data draw data. FreeDrawData asks this only when no renderer is
        /// available to release them.
        /// </summary>
        private bool HasUnreleasedDeviceResources()
        {
            bool result = false;
            if (m_fill != null)
            {
                result = m_fill.m_ddFill != null || m_fill.m_ddStencil != null;
            }

            if (m_fillReverse != null)
            {
                result |= m_fillReverse.m_ddFill != null || m_fillReverse.m_ddStencil != null;
            }

            if (m_fillLegendIcon != null)
            {
                result |= m_fillLegendIcon.m_ddFill != null || m_fillLegendIcon.m_ddStencil != null;
            }

            if (m_vbPageLowLine0 != null)
            {
                result = true;
            }

            if (m_vbPageHighLine0 != null)
            {
                result = true;
            }

            if (m_ddLegendIconLine != null)
            {
                result = true;
            }

            if (mtzyq != null)
            {
                result = true;
            }

            if (m_ddLegendIconPoint != null)
            {
                result = true;
            }

            if (mtzyr != null)
            {
                result = true;
            }

            if (m_ddLineNewData != null)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Only bitmap fills holding a non-negative mtqro are passed to ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture.
        /// </summary>
        internal void mtzzo()
        {
            if (m_fill != null && m_fill.m_bitmapFill != null && 0 <= m_fill.m_bitmapFill.m_iResourceId)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_fill.m_bitmapFill.m_iResourceId);
            }

            if (m_fillReverse != null && m_fillReverse.m_bitmapFill != null && 0 <= m_fillReverse.m_bitmapFill.m_iResourceId)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_fillReverse.m_bitmapFill.m_iResourceId);
            }

            if (m_fillLegendIcon != null && m_fillLegendIcon.m_bitmapFill != null && 0 <= m_fillLegendIcon.m_bitmapFill.m_iResourceId)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_fillLegendIcon.m_bitmapFill.m_iResourceId);
            }
        }

        /// <summary>
        /// Frees the base legend data, then mtzyq and mtzyr; FreeDrawData frees these two as well,
        /// together with m_ddLegendIconLine and m_ddLegendIconPoint.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzyq);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzyr);
        }

        /// <summary>
        /// Uses the first and last stored points, so it assumes ascending X. With no points it
        /// returns false and both outputs are 0.
        /// </summary>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            if (m_iPointCount <= 0)
            {
                return false;
            }

            xMin = m_points[0].X;
            xMax = m_points[m_iPointCount - 1].X;
            return true;
        }

        /// <summary>
        /// Scans from the point at or just before xRangeMin up to the last point with X ≤
        /// xRangeMax, folding both the high and the low value into one range. With ignoreZeros,
        /// values equal to zero are left out. Example with points X 0 (1..5), X 1 (2..8) and X 2
        /// (0..3), a range of 0.5–2 and ignoreZeros: the seek starts at index 0 and the values give
        /// 1 and 8. The zero low of the last point is skipped, so the result is 1..8.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // When there are no points, or every point lies before xRangeMin, the outputs are the
            // inverted extremes MaxValue and MinValue and the method returns false.
            int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (startIndex < 0)
            {
                yMin = double.MaxValue;
                yMax = double.MinValue;
                return false;
            }

            double min = double.MaxValue;
            double max = double.MinValue;
            double high, low;
            bool found = false;
            for (int i = startIndex; i < m_iPointCount; i++)
            {
                if (m_points[i].X > xRangeMax)
                    break;

                high = m_points[i].YHigh;

                if (!ignoreZeros || high != 0)
                {
                    if (high > max)
                    {
                        max = high;
                    }

                    if (high < min)
                    {
                        min = high;
                    }
                }

                low = m_points[i].YLow;

                if (!ignoreZeros || low != 0)
                {
                    if (low > max)
                    {
                        max = low;
                    }

                    if (low < min)
                    {
                        min = low;
                    }
                }

                found = true;
            }

            yMin = min;
            yMax = max;
            return found;
        }

        /// <summary>
        /// Maps the points visible between minX and maxX to pixel positions. The return value holds
        /// the high values and lowPoints the low values; lowPoints is filled only for a
        /// HighLowSeries and stays null otherwise. colors has one entry per output point and stays
        /// zero unless per-point colouring is on. The method resumes after the last sample of the
        /// previous call when one is recorded, rewinds by backStepCount, skips data-break points
        /// and stops one point past maxX. It updates m_stat and the resume fields so the next call
        /// continues where this one ended.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] mtzzr(double minX, double maxX, int areaWidth, int marginLeft, int marginRight, int viewportIndex, double startX, int backStepCount, out ElvaRo.RenderingDefinitions.PointFloat[] lowPoints, double xShift, out int[] colors)
        {
            colors = new int[0];
            lowPoints = null;
            // Missing axes, a missing chart or no points give null, with lowPoints null and an
            // empty colors array.
            if (m_axisY == null || m_axisX == null || m_chart == null || m_iPointCount < 1)
            {
                return null;
            }

            float segmentTop, segmentHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

            bool xReversed = m_axisX.m_bReversed;
            bool yReversed = m_axisY.m_bReversed;
            double left = marginLeft;
            double right = areaWidth - marginRight;

            // On a reversed axis, values are measured leftward from right, which is pulled in by
            // one so the last drawable pixel is areaWidth − marginRight − 1.
            if (xReversed)
            {
                right--;
            }

            double width = areaWidth - left - marginRight;
            double yMin = m_axisY.m_dMinimum;
            double yMax = m_axisY.m_dMaximum;
            bool yLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool xLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
            double logMinX = m_axisX.LogClamp(minX);
            double logMaxX = m_axisX.LogClamp(maxX);

            double xScale = 1;
            double yScale = 1;
            // This is pixels per X unit. Example: areaWidth 1000, margins 50 and 50 and an X range
            // of 0–100 give (1000 − 1 − 100) / 100 = 8.99. A zero range leaves the factor at 1, so
            // no division by zero occurs.
            if (maxX - minX != 0)
            {
                xScale = (areaWidth - 1 - marginLeft - marginRight) / (maxX - minX);
            }

            // This is pixels per Y unit over the stack segment height. The −1 puts the minimum on
            // the last pixel row and the maximum on the first; for example, height 401 and a Y
            // range of 0–100 give 4.
            if (yMax - yMin != 0)
            {
                yScale = (segmentHeight - 1f) / (yMax - yMin);
            }

            // For the first viewport, when the axis has an active range and drawing settings,
            // their rectangle, factor and limits replace the values derived from the arguments, so
            // minX and maxX are overwritten here.
            if (viewportIndex == 0 && m_axisX.m_activeAxisRange != null && m_axisX.m_drawingSettings != null)
            {
                left = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                right = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                xScale = m_axisX.m_drawingSettings.PageSettings0.XFactor;
                width = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                minX = m_axisX.m_activeAxisRange.Minimum;
                maxX = m_axisX.m_activeAxisRange.Maximum;
            }

            int startIndex = -1;
            ElvaRo.RenderingDefinitions.PointFloat[] highPoints = null;
            bool perPointColors = m_eColoringSource != PointColoringTarget.Off;
            lock (m_lockDataPoints)
            {
                double seekX = Math.Max(minX, startX);

                // If even the last point lies left of the start, nothing is visible.
                if (m_points[m_iPointCount - 1].X < seekX)
                {
                    return null;
                }

                // A value of −1 in m_iPointsPreviousUpdateLastSampleIndex means no earlier call
                // left a resume point. The start is then sought by X, from the index cached for
                // this viewport and never before the last X drawn previously. Otherwise drawing
                // continues right after the last sample of the previous call.
                if (m_iPointsPreviousUpdateLastSampleIndex == -1)
                {
                    seekX = Math.Max(seekX, m_dPointsPreviousUpdateLastPointX);
                    int knownStartIndex = m_iPointsLastRangeSeekStartPointIndex0;
                    if (viewportIndex == 1)
                    {
                        knownStartIndex = m_iPointsLastRangeSeekStartPointIndex1;
                    }

                    startIndex = SeekVisibleRangeStartPointIndex(seekX, knownStartIndex);
                }
                else
                {
                    startIndex = m_iPointsPreviousUpdateLastSampleIndex + 1;
                }

                // Rewinds by backStepCount so a few points are processed again, clamped at 0.
                // Example: a start of 10 with a step of 3 gives 7, and a start of 2 gives 0.
                if (startIndex < backStepCount)
                {
                    startIndex = 0;
                }
                else
                {
                    startIndex -= backStepCount;
                }

                // When m_axisX.mudds reports true for this viewport, the resume shortcut is
                // dropped and the start is sought again from minX, using the point before the
                // current start as the hint.
                if (m_axisX.mudds(viewportIndex))
                {
                    startIndex = SeekVisibleRangeStartPointIndex(minX, 0 < startIndex ? startIndex - 1 : 0);
                }

                if (startIndex < 0)
                {
                    return null;
                }

                // Caches the start per viewport so the next seek for the same viewport can begin
                // near it.
                if (viewportIndex == 1)
                {
                    m_iPointsLastRangeSeekStartPointIndex1 = startIndex;
                }
                else
                {
                    m_iPointsLastRangeSeekStartPointIndex0 = startIndex;
                }

                m_stat.PointCount = m_iPointCount;
                if (startIndex <= m_iPointCount - 1)
                {
                    m_stat.VisibleXMin = m_points[startIndex].X;
                }

                // Any series that is not a HighLowSeries is cast to AreaSeries here; its base
                // value then stands in for every low.
                bool isHighLow = this is HighLowSeries;
                double baseValue = 0;

                if (!isHighLow)
                {
                    baseValue = (this as AreaSeries).m_dBaseValue;
                }

                // One slot for each point from the start to the end, plus one; unused slots are
                // cut off by Array.Resize after the loop.
                int capacity = m_iPointCount - startIndex + 1;

                highPoints = new ElvaRo.RenderingDefinitions.PointFloat[capacity];
                colors = new int[capacity];

                if (isHighLow)
                {
                    lowPoints = new ElvaRo.RenderingDefinitions.PointFloat[capacity];
                }

                int outIndex = 0;
                double visibleYMin = double.MaxValue;
                double visibleYMax = double.MinValue;

                UpdateVisibleStatistics(this, ref visibleYMin, ref visibleYMax, m_iPointCount - 1);
                // visibleCount counts every point the loop visits, including those skipped as data
                // breaks.
                int visibleCount = 0;
                bool stoppedAtMax = false;
                double x = 0;
                double yHigh = 0;
                double yLow = 0;

                if (!isHighLow)
                {
                    yLow = baseValue;
                }

                float lastCoordX = 0;
                double roundedX = 0;
                double yRange = segmentHeight - 1d;
                bool useBreaking = IsDataBreakingEnabled();
                bool breakOnNaN = useBreaking && m_dataBreaking.m_bValueIsNaN;
                for (int i = startIndex; i < m_iPointCount; i++)
                {
                    visibleCount++;
                    float coordHigh = 0;
                    float coordLow = 0;
                    x = m_points[i].X;
                    yHigh = m_points[i].YHigh;

                    // Data breaking skips a point when its X or high value equals the break value,
                    // or is NaN while NaN breaking is on. The low value is tested separately
                    // below, once it has been read.
                    if (useBreaking && (breakOnNaN && ChartTools.IsNaN(yHigh) || breakOnNaN && ChartTools.IsNaN(x) || yHigh == m_dataBreaking.m_dValue || x == m_dataBreaking.m_dValue))
                    {
                        continue;
                    }

                    if (isHighLow)
                    {
                        yLow = m_points[i].YLow;
                    }

                    // The same test is applied to the low value. A low equal to the break value is
                    // ignored when it is also the base value, so an area whose base line equals
                    // the break value is not broken at every point. NaN lows are tested only for a
                    // HighLowSeries.
                    if (useBreaking && (breakOnNaN && isHighLow && ChartTools.IsNaN(yLow) || breakOnNaN && ChartTools.IsNaN(x) || yLow == m_dataBreaking.m_dValue && yLow != baseValue || x == m_dataBreaking.m_dValue))
                    {
                        continue;
                    }

                    // Example on a linear normal axis: left 50, xScale 8.99, minX 0 and x 25 give
                    // 274.75, which is rounded below to 275. Logarithmic axes map LogClamp(x) over
                    // the log range onto width − 1 pixels.
                    double coordX;
                    if (xLogarithmic)
                    {
                        if (xReversed)
                        {
                            coordX = right - ((m_axisX.LogClamp(x) - logMinX) * (width - 1) / (logMaxX - logMinX));
                        }
                        else
                        {
                            coordX = left + ((m_axisX.LogClamp(x) - logMinX) * (width - 1) / (logMaxX - logMinX));
                        }
                    }
                    else
                    {
                        if (xReversed)
                        {
                            coordX = right - ((x - minX) * xScale);
                        }
                        else
                        {
                            coordX = left + ((x - minX) * xScale);
                        }
                    }

                    // Screen Y grows downward, so on a normal axis each value is measured up from
                    // the segment bottom. Example: top 0, height 401, range 0–100 and scale 4 map
                    // the value 25 to 400 − 100 = 300; on a reversed axis it becomes 0 + 100 =
                    // 100.
                    if (yLogarithmic)
                    {
                        if (yReversed)
                        {
                            coordHigh = segmentTop + (float)((m_axisY.LogClamp(yHigh) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            coordLow = segmentTop + (float)((m_axisY.LogClamp(yLow) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else
                        {
                            coordHigh = segmentTop + segmentHeight - 1f - (float)((m_axisY.LogClamp(yHigh) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            coordLow = segmentTop + segmentHeight - 1f - (float)((m_axisY.LogClamp(yLow) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                    }
                    else
                    {
                        if (yReversed)
                        {
                            coordLow = segmentTop - (float)((yLow - yMin) * -yScale);
                            coordHigh = segmentTop - (float)((yHigh - yMin) * -yScale);
                        }
                        else
                        {
                            coordLow = segmentTop + segmentHeight - 1f - (float)((yLow - yMin) * yScale);
                            coordHigh = segmentTop + segmentHeight - 1f - (float)((yHigh - yMin) * yScale);
                        }
                    }

                    // xShift is added before rounding half away from zero: 274.75 becomes 275, 2.5
                    // becomes 3 and −2.5 becomes −3.
                    roundedX = coordX + xShift;
                    if (roundedX < 0)
                    {
                        roundedX = (int)(roundedX - 0.5);
                    }
                    else
                    {
                        roundedX = (int)(roundedX + 0.5);
                    }

                    float pixelX = (float)roundedX;
                    // The stop test looks at the previous point, so the first point at or past
                    // maxX is still emitted and the loop ends on the one after it. The resume
                    // fields then point at that last emitted point, and lastCoordX is its
                    // unshifted, unrounded X coordinate.
                    if (i > 0 && m_points[i - 1].X >= maxX)
                    {
                        m_stat.VisibleXMax = m_points[i - 1].X;
                        m_dPointsPreviousUpdateLastPointX = m_points[i - 1].X;
                        m_fPointsPreviousUpdateCoordX = lastCoordX;
                        m_iPointsPreviousUpdateLastSampleIndex = i - 1;
                        stoppedAtMax = true;
                        break;
                    }

                    highPoints[outIndex].X = pixelX;
                    highPoints[outIndex].Y = coordHigh;
                    if (perPointColors)
                    {
                        // Per-point colouring needs every point to implement IColorPointInt for
                        // this cast.
                        colors[outIndex] = ((IColorPointInt)m_points[i]).ColorInt;
                    }

                    if (isHighLow)
                    {
                        lowPoints[outIndex].X = pixelX;
                        lowPoints[outIndex].Y = coordLow;
                    }

                    outIndex++;
                    // The visible Y extremes include both values. For an AreaSeries the low is the
                    // base value, so the base is always part of the visible range.
                    if (yHigh < visibleYMin)
                    {
                        visibleYMin = yHigh;
                    }

                    if (yHigh > visibleYMax)
                    {
                        visibleYMax = yHigh;
                    }

                    if (yLow < visibleYMin)
                    {
                        visibleYMin = yLow;
                    }

                    if (yLow > visibleYMax)
                    {
                        visibleYMax = yLow;
                    }

                    lastCoordX = (float)coordX;
                }

                // When the loop ran to the end, the resume point is the last stored point, so the
                // next call with resume state starts at m_iPointCount and handles only points
                // added since.
                if (m_iPointCount > 0 && !stoppedAtMax)
                {
                    m_dPointsPreviousUpdateLastPointX = m_points[m_iPointCount - 1].X;
                    m_fPointsPreviousUpdateCoordX = lastCoordX;
                    m_iPointsPreviousUpdateLastSampleIndex = m_iPointCount - 1;
                }

                m_stat.VisibleYMax = visibleYMax;
                m_stat.VisibleYMin = visibleYMin;
                m_stat.VisiblePointCount = visibleCount;
                // Cuts the arrays down to the points actually written; skipped break points and
                // the early stop both leave unused slots.
                Array.Resize(ref highPoints, outIndex);
                Array.Resize(ref colors, outIndex);
                if (lowPoints != null)
                {
                    Array.Resize(ref lowPoints, outIndex);
                }
            }

            return highPoints;
        }

        /// <summary>
        /// Gathers the drawn items, taking from each PagedDrawData list only its first entry. It reports
        /// the smallest value from muebc on a normal X axis and the largest on a reversed one. It
        /// returns false when no item reports a value.
        /// </summary>
        internal bool mtzzs(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, out float coord)
        {
            bool seekMin = !axisX.m_bReversed;
            float min = float.MaxValue;
            float max = float.MinValue;
            float value;

            // The plain DrawData lists are added whole, alongside the first page of each paged
            // list. m_chart.m_rd is used below without a check, so the chart and its renderer must
            // exist.
            List<global::ElvaRo.RenderingEngine.DrawData> items = new List<global::ElvaRo.RenderingEngine.DrawData>();
            if (m_ddAreaList0 != null && 0 < m_ddAreaList0.Count && m_ddAreaList0[0].ListDrawData != null)
            {
                items.AddRange(m_ddAreaList0[0].ListDrawData);
            }

            if (mtzyl != null)
            {
                items.AddRange(mtzyl);
            }

            if (m_ddAreaList0Reversed != null && 0 < m_ddAreaList0Reversed.Count && m_ddAreaList0Reversed[0].ListDrawData != null)
            {
                items.AddRange(m_ddAreaList0Reversed[0].ListDrawData);
            }

            if (mtzyn != null)
            {
                items.AddRange(mtzyn);
            }

            if (mtzyg != null && 0 < mtzyg.Count && mtzyg[0].ListDrawData != null)
            {
                items.AddRange(mtzyg[0].ListDrawData);
            }

            if (mtzyh != null)
            {
                items.AddRange(mtzyh);
            }

            if (m_ddLineListHigh0 != null && 0 < m_ddLineListHigh0.Count && m_ddLineListHigh0[0].ListDrawData != null)
            {
                items.AddRange(m_ddLineListHigh0[0].ListDrawData);
            }

            if (mtzyj != null)
            {
                items.AddRange(mtzyj);
            }

            if (mtzyu != null && 0 < mtzyu.Count && mtzyu[0].ListDrawData != null)
            {
                items.AddRange(mtzyu[0].ListDrawData);
            }

            if (mtzyv != null)
            {
                items.AddRange(mtzyv);
            }

            if (m_ddPointsListLow0 != null && 0 < m_ddPointsListLow0.Count && m_ddPointsListLow0[0].ListDrawData != null)
            {
                items.AddRange(m_ddPointsListLow0[0].ListDrawData);
            }

            if (mtzyt != null)
            {
                items.AddRange(mtzyt);
            }

            if (m_ddLineList0 != null && 0 < m_ddLineList0.Count && m_ddLineList0[0].ListDrawData != null)
            {
                items.AddRange(m_ddLineList0[0].ListDrawData);
            }

            if (m_ddLineList1 != null)
            {
                items.AddRange(m_ddLineList1);
            }

            if (m_ddPointsList0 != null && 0 < m_ddPointsList0.Count && m_ddPointsList0[0].ListDrawData != null)
            {
                items.AddRange(m_ddPointsList0[0].ListDrawData);
            }

            if (m_ddPointsList1 != null)
            {
                items.AddRange(m_ddPointsList1);
            }

            for (int i = 0; i < items.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = items[i];
                if (m_chart.m_rd.GetFirstXCoord(item, out value))
                {
                    if (seekMin && value < min)
                    {
                        min = value;
                    }
                    else if (!seekMin && max < value)
                    {
                        max = value;
                    }
                }
            }

            if (seekMin)
            {
                coord = min;
                return coord < float.MaxValue;
            }
            else
            {
                coord = max;
                return coord > float.MinValue;
            }
        }

        /// <returns>
        ///   Index to the points array, else -1.</returns>
        /// <param name="startXValue">
        ///   Start point X value.</param>
        /// <param name="currentRangeStartPointIndex">
        ///   What is the current known start point index - use 0 if not known.</param>
        protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
        {
            // Linear search from a hint. If the point at the hint lies right of startXValue, the
            // search walks left to the first point at or before it. Otherwise it walks right to
            // the first point at or past it, then steps back one when that point is strictly past.
            // The result is the last point with X ≤ startXValue, or 0 when startXValue precedes
            // every point. Example: for X values 0, 1 and 2, a start of 1.5 gives index 1 and a
            // start of −3 gives 0.
            int index = 0;
            int knownIndex = currentRangeStartPointIndex;
            if (m_iPointCount == 0)
            {
                return -1;
            }

            // The method also returns −1 when every point lies left of startXValue, so callers can
            // tell that nothing is visible apart from an index of 0.
            if (m_points[m_iPointCount - 1].X < startXValue)
            {
                return -1;
            }

            int searchStart = 0;
            bool found = false;
            // A hint at or beyond the stored count is ignored and the search starts at 0.
            if (knownIndex < m_iPointCount)
            {
                searchStart = knownIndex;
            }

            if (m_points[searchStart].X > startXValue)
            {
                for (int i = searchStart; i >= 0; i--)
                {
                    if (m_points[i].X <= startXValue)
                    {
                        index = i;
                        found = true;
                        break;
                    }
                }
            }
            else
            {
                for (int i = searchStart; i < m_iPointCount; i++)
                {
                    if (startXValue <= m_points[i].X)
                    {
                        index = i;
                        if (startXValue < m_points[i].X && 0 < index)
                        {
                            index--;
                        }
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                return 0;
            }

            return index;
        }

        /// <summary>
        ///   Gets the Y coordinate solving result at given X coordinate with optimizations.</summary>
        /// <param name="x">
        ///   X coordinate relative the graphics area.</param>
        /// <param name="useDIP">
        ///   True to apply the X calculation into device independent pixels, false will use raw pixels (dots).</param>
        /// <returns>
        ///   The result containing the found nearest segmentation Y values.</returns>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            int viewportIndex = -1;
            int pointsSectionIndex = -1;

            if (useDIP)
            {
                x = DpiHelper.DipToPx(x, true);
            }

            // The cursor lock is held only while the viewport and section are found; mtzsb takes
            // the same lock again to read the columns. After the optional DIP conversion, x is in
            // pixels.
            lock (m_lockCursorResolverData)
            {
                // A negative viewport index means x lies outside every viewport.
                viewportIndex = m_axisX.muddq(x);
                if (viewportIndex < 0)
                {
                    return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                List<DrawColumnsOnAxisRange<DrawColumnForArea>> srcDataSections = viewportIndex == 0 ? m_aCursorResolverDataPage0 : m_aCursorResolverDataPage1;

                if (srcDataSections != null && 0 < srcDataSections.Count)
                {
                    for (int i = 0; i < srcDataSections.Count; i++)
                    {
                        DrawColumnsOnAxisRange<DrawColumnForArea> section = srcDataSections[i];

                        // Sections are checked in list order, and the first whose pixel span
                        // contains x is used.
                        if (section.MinX <= x && x <= section.MaxX)
                        {
                            pointsSectionIndex = i;
                            break;
                        }
                    }
                }
            }

            if (pointsSectionIndex == -1)
            {
                return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            else
            {
                // mtzsb is given the section found here, so it searches only that section instead
                // of comparing all of them.
                return mtzsb(x, viewportIndex, pointsSectionIndex);
            }
        }

        /// <summary>
        /// Trims drawn data left of the pixel coordinate of xValue, or right of it on a reversed
        /// axis, from every paged and plain draw-data list. It then drops the viewport-0 cursor
        /// sections that start before that coordinate and clears the viewport-1 sections
        /// completely. The DrawData objects stay in their lists; only their rendering data is cut.
        /// </summary>
        internal void mtzss(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double xValue)
        {
            float coord = axisX.ValueToCoord(xValue, true);
            if (m_ddAreaList0 != null)
            {
                for (int i = 0; i < m_ddAreaList0.Count; i++)
                {
                    for (int j = 0; j < m_ddAreaList0[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddAreaList0[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyl != null)
            {
                for (int i = 0; i < mtzyl.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyl[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (m_ddAreaList0Reversed != null)
            {
                for (int i = 0; i < m_ddAreaList0Reversed.Count; i++)
                {
                    for (int j = 0; j < m_ddAreaList0Reversed[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddAreaList0Reversed[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyn != null)
            {
                for (int i = 0; i < mtzyn.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyn[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (mtzyg != null)
            {
                for (int i = 0; i < mtzyg.Count; i++)
                {
                    for (int j = 0; j < mtzyg[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = mtzyg[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyh != null)
            {
                for (int i = 0; i < mtzyh.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyh[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (m_ddLineListHigh0 != null)
            {
                for (int i = 0; i < m_ddLineListHigh0.Count; i++)
                {
                    for (int j = 0; j < m_ddLineListHigh0[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddLineListHigh0[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyj != null)
            {
                for (int i = 0; i < mtzyj.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyj[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (mtzyu != null)
            {
                for (int i = 0; i < mtzyu.Count; i++)
                {
                    for (int j = 0; j < mtzyu[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = mtzyu[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyv != null)
            {
                for (int i = 0; i < mtzyv.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyv[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (m_ddPointsListLow0 != null)
            {
                for (int i = 0; i < m_ddPointsListLow0.Count; i++)
                {
                    for (int j = 0; j < m_ddPointsListLow0[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddPointsListLow0[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (mtzyt != null)
            {
                for (int i = 0; i < mtzyt.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = mtzyt[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (m_ddLineList0 != null)
            {
                for (int i = 0; i < m_ddLineList0.Count; i++)
                {
                    for (int j = 0; j < m_ddLineList0[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddLineList0[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (m_ddLineList1 != null)
            {
                for (int i = 0; i < m_ddLineList1.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = m_ddLineList1[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            if (m_ddPointsList0 != null)
            {
                for (int i = 0; i < m_ddPointsList0.Count; i++)
                {
                    for (int j = 0; j < m_ddPointsList0[i].ListDrawData.Count; j++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = m_ddPointsList0[i].ListDrawData[j];
                        if (axisX.m_bReversed)
                        {
                            m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                        }
                        else
                        {
                            m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                        }
                    }
                }
            }

            if (m_ddPointsList1 != null)
            {
                for (int i = 0; i < m_ddPointsList1.Count; i++)
                {
                    global::ElvaRo.RenderingEngine.DrawData item = m_ddPointsList1[i];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
                    }
                }
            }

            // Example: sections with MinX 10, 50 and 90 and coord 60 give index 2 as the first
            // kept section. That section is moved to the front, and RemoveRange(1, 2) leaves one
            // section. When no section starts at or past coord (−1), or the first one already does
            // (0), nothing is removed.
            if (m_aCursorResolverDataPage0 != null)
            {
                if (m_aCursorResolverDataPage0 != null && 0 < m_aCursorResolverDataPage0.Count)
                {
                    int firstKept = -1;
                    for (int i = 0; i < m_aCursorResolverDataPage0.Count; i++)
                    {
                        if (coord <= m_aCursorResolverDataPage0[i].MinX)
                        {
                            firstKept = i;
                            break;
                        }
                    }

                    if (0 < firstKept)
                    {
                        for (int i = firstKept; i < m_aCursorResolverDataPage0.Count; i++)
                        {
                            m_aCursorResolverDataPage0[i - firstKept] = m_aCursorResolverDataPage0[i];
                        }

                        m_aCursorResolverDataPage0.RemoveRange(m_aCursorResolverDataPage0.Count - firstKept, firstKept);
                    }
                }

                if (m_aCursorResolverDataPage1 != null)
                {
                    m_aCursorResolverDataPage1.Clear();
                }
            }
        }

        /// <param name="x">
        ///   X coordinate relative to the plot area</param>
        /// <param name="viewportIndex">
        ///   1 for the second viewport, otherwise the first one.</param>
        /// <param name="sectionIndex">
        ///   Index of the known section, or -1 to search all sections.</param>
        internal LineSeriesCoordinateSolveResult mtzsb(float x, int viewportIndex, int sectionIndex = -1)
        {
            // Solves the column nearest to pixel x. With a known section, only that section is
            // searched, and sectionIndex must be valid for the chosen viewport's list because it
            // is indexed directly. Otherwise every section whose span holds x is searched, and the
            // successful result nearest to x is kept. With no points, or when no section yields a
            // result, the status is NoPointsFound and all coordinates are 0.
            LineSeriesCoordinateSolveResult result = default(LineSeriesCoordinateSolveResult);
            result.CoordTop = 0;
            result.CoordBottom = 0;
            result.NearestX = 0;
            if (m_iPointCount < 1)
            {
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }

            lock (m_lockCursorResolverData)
            {
                if (0 <= sectionIndex)
                {
                    if (viewportIndex == 1)
                    {
                        SolveNearestInSection((int)x, ref result, m_aCursorResolverDataPage1[sectionIndex].DrawColumns);
                    }
                    else
                    {
                        SolveNearestInSection((int)x, ref result, m_aCursorResolverDataPage0[sectionIndex].DrawColumns);
                    }
                    return result;
                }

                List<DrawColumnsOnAxisRange<DrawColumnForArea>> sections = null;
                if (viewportIndex == 1)
                {
                    sections = m_aCursorResolverDataPage1;
                }
                else
                {
                    sections = m_aCursorResolverDataPage0;
                }

                if (sections != null && 0 < sections.Count)
                {
                    // Only a strictly smaller distance replaces the current best, so on a tie the
                    // earlier section wins.
                    float nearestDistance = int.MaxValue;
                    LineSeriesCoordinateSolveResult nearest = result;
                    // first find closest match
                    for (int i = 0; i < sections.Count; i++)
                    {
                        DrawColumnsOnAxisRange<DrawColumnForArea> section = sections[i];
                        if (section.MinX <= x && x <= section.MaxX)
                        {
                            DrawColumnForArea[] sectionPoints = section.DrawColumns;
                            if (sectionPoints != null && sectionPoints.Length != 0)
                            {
                                SolveNearestInSection((int)x, ref result, sectionPoints);
                                if (result.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    float distance = Math.Abs(result.NearestX - x);
                                    if (distance < nearestDistance)
                                    {
                                        nearestDistance = distance;
                                        nearest = result;
                                    }
                                }
                            }
                        }
                    }

                    if (nearest.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        return nearest;
                    }
                }

                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }
        }

        /// <summary>
        /// Binary search over the columns' pixel X. Columns run left to right on a normal axis and
        /// right to left on a reversed one, so the roles of low and high swap. An x beyond either
        /// end snaps to the end column; otherwise the range narrows until two neighbours remain and
        /// the closer one wins, with ties going to the high index. Example on a normal axis with
        /// columns at 10, 14, 20 and 27 and x 22: the search ends on 20 and 27, and 20 is chosen
        /// because 2 &lt; 5.
        /// </summary>
        private void SolveNearestInSection(int x, ref LineSeriesCoordinateSolveResult result, DrawColumnForArea[] sectionPoints)
        {
            if (sectionPoints != null)
            {
                int low = 0;
                int high = sectionPoints.Length - 1;
                bool reversed = m_axisX.m_bReversed;
                if (reversed)
                {
                    if (sectionPoints[low].iX <= x)
                    {
                        ApplyCoordinateResult(ref result, sectionPoints[low]);
                        return;
                    }

                    if (x <= sectionPoints[high].iX)
                    {
                        ApplyCoordinateResult(ref result, sectionPoints[high]);
                        return;
                    }
                }
                else
                {
                    if (x <= sectionPoints[low].iX)
                    {
                        ApplyCoordinateResult(ref result, sectionPoints[low]);
                        return;
                    }

                    if (sectionPoints[high].iX <= x)
                    {
                        ApplyCoordinateResult(ref result, sectionPoints[high]);
                        return;
                    }
                }

                // The first midpoint is high / 2 because low is still 0.
                int mid = high / 2;
                while (true)
                {
                    DrawColumnForArea midPoint = sectionPoints[mid];
                    if (x < midPoint.iX)
                    {
                        if (reversed)
                        {
                            low = mid;
                        }
                        else
                        {
                            high = mid;
                        }
                    }
                    else if (midPoint.iX < x)
                    {
                        if (reversed)
                        {
                            high = mid;
                        }
                        else
                        {
                            low = mid;
                        }
                    }
                    else
                    {
                        ApplyCoordinateResult(ref result, midPoint);
                        return;
                    }

                    if (high - low < 2)
                    {
                        if (Math.Abs(sectionPoints[low].iX - x) < Math.Abs(sectionPoints[high].iX - x))
                        {
                            ApplyCoordinateResult(ref result, sectionPoints[low]);
                            return;
                        }
                        else
                        {
                            ApplyCoordinateResult(ref result, sectionPoints[high]);
                            return;
                        }
                    }

                    mid = (high + low) / 2;
                }
            }

            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
        }

        /// <summary>
        /// Copies the column into the solve result. iReverseCount is mtzzp's tally per column: +1
        /// for each point whose low value is above its high value and −1 for every other point. It
        /// is therefore non-negative when such points make up at least half of the column; for
        /// example, three points with one such point give −1. That sign picks which extremes become
        /// CoordTop and CoordBottom, except for an AreaSeries on a reversed Y axis, which uses only
        /// the high extremes.
        /// </summary>
        private void ApplyCoordinateResult(ref LineSeriesCoordinateSolveResult result, DrawColumnForArea point)
        {
            result.MinIndex = point.iMinIndex;
            result.NearestX = point.iX;
            result.PointCount = point.iPointsInColumn;
            result.SolveStatus = LineSeriesSolveStatus.OK;
            if (m_axisY.m_bReversed)
            {
                if (this is HighLowSeries)
                {
                    if (0 <= point.iReverseCount)
                    {
                        // normal polarity
                        result.CoordTop = point.fHighMinY;
                        result.CoordBottom = point.fLowMaxY;
                    }
                    else
                    {
                        // reverse polarity
                        result.CoordTop = point.fLowMinY;
                        result.CoordBottom = point.fHighMaxY;
                    }
                }
                else
                {
                    result.CoordTop = point.fHighMaxY;
                    result.CoordBottom = point.fHighMinY;
                }
            }
            else
            {
                // On a normal Y axis, a smaller pixel Y is higher on screen, so CoordTop takes a
                // minimum and CoordBottom a maximum.
                if (0 <= point.iReverseCount)
                {
                    // normal polarity
                    result.CoordTop = point.fLowMinY;
                    result.CoordBottom = point.fHighMaxY;
                }
                else
                {
                    // reverse polarity
                    result.CoordTop = point.fHighMinY;
                    result.CoordBottom = point.fLowMaxY;
                }
            }
        }

        /// <summary>
        ///   Solves all the Y values at given X value.</summary>
        /// <param name="x">
        ///   Target X axis (domain) value.</param>
        /// <returns>
        ///   Solved Y values (range).</returns>
        public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            // Binary search over the stored points under the data lock. An exact X match gathers
            // the lowest low and highest high of all points sharing that X. Otherwise the search
            // narrows to two neighbours, interpolates both values between the points around x, and
            // sets NearestDataPointIndex to the closer point. Example with X 0, 10 and 20 and x
            // 12: the bracket becomes 10 and 20, the ratio is 0.2 and the nearest index is 1. An x
            // before the first point or after the last, a NaN x or no points gives NoPointsFound.
            LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);

            if (m_iPointCount < 1 || ChartTools.IsNaN(x))
            {
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }

            result.SolveStatus = LineSeriesSolveStatus.OK;
            int left = 0;
            int right = m_iPointCount - 1;
            double currDataPointX = 0;
            int mid;

            lock (m_lockDataPoints)
            {
                while (true)
                {
                    mid = (left + right) / 2;
                    currDataPointX = m_points[mid].X;

                    if (currDataPointX == x)
                    {
                        result.NearestX = currDataPointX;
                        result.NearestDataPointIndex = mid;
                        CollectValuesAtSameX(mid, ref result);
                        return result;
                    }

                    // mid equals left only once the bracket is one or two points wide. Integer
                    // division never picks the right point, so it is checked here as well.
                    if (mid == left)
                    {
                        if (left + 1 == right)
                        {
                            // test right value too, because it may be the match.
                            double rightX = m_points[right].X;
                            double leftX = m_points[mid].X;
                            if (rightX == x)
                            {
                                result.NearestX = x;
                                result.NearestDataPointIndex = right;
                                result.YMin = m_points[right].YLow;
                                result.YMax = m_points[right].YHigh;
                                return result;
                            }
                            else if (Math.Abs(rightX - x) < Math.Abs(leftX - x))
                            {
                                mid = right;
                            }
                        }

                        int lastIndex = m_iPointCount - 1;
                        double leftDataPointX = 0;
                        double leftDataPointLow = 0, leftDataPointHigh = 0;
                        double rightDataPointX = 0, rightDataPointLow = 0, rightDataPointHigh = 0;

                        if (m_points[mid].X < x)
                        {
                            leftDataPointX = m_points[mid].X;
                            leftDataPointLow = m_points[mid].YLow;
                            leftDataPointHigh = m_points[mid].YHigh;

                            if (mid < lastIndex)
                            {
                                rightDataPointX = m_points[mid + 1].X;
                                rightDataPointLow = m_points[mid + 1].YLow;
                                rightDataPointHigh = m_points[mid + 1].YHigh;

                                result = InterpolateValues(x, result, leftDataPointX, rightDataPointX, leftDataPointLow, rightDataPointLow, leftDataPointHigh, rightDataPointHigh);

                                // The nearer of the two points becomes NearestDataPointIndex; on a
                                // tie the right point is chosen.
                                if (Math.Abs(leftDataPointX - x) < Math.Abs(rightDataPointX - x))
                                {
                                    result.NearestDataPointIndex = mid;
                                }
                                else
                                {
                                    result.NearestDataPointIndex = mid + 1;
                                }

                                return result;
                            }
                            else
                            {
                                result.NearestX = double.NaN;
                                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                return result;
                            }
                        }
                        else
                        {
                            if (0 < mid)
                            {
                                leftDataPointX = m_points[mid - 1].X;
                                leftDataPointLow = m_points[mid - 1].YLow;
                                leftDataPointHigh = m_points[mid - 1].YHigh;
                                rightDataPointX = m_points[mid].X;
                                rightDataPointLow = m_points[mid].YLow;
                                rightDataPointHigh = m_points[mid].YHigh;

                                result = InterpolateValues(x, result, leftDataPointX, rightDataPointX, leftDataPointLow, rightDataPointLow, leftDataPointHigh, rightDataPointHigh);

                                if (Math.Abs(leftDataPointX - x) < Math.Abs(rightDataPointX - x))
                                {
                                    result.NearestDataPointIndex = mid - 1;
                                }
                                else
                                {
                                    result.NearestDataPointIndex = mid;
                                }

                                return result;
                            }
                            else
                            {
                                result.NearestX = double.NaN;
                                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                return result;
                            }
                        }
                    }

                    if (currDataPointX < x)
                    {
                        left = mid;
                    }
                    else if (x < currDataPointX)
                    {
                        right = mid;
                    }
                }
            }
        }

        /// <summary>
        /// Linear interpolation of both values. Example: left X 10 (low 2, high 6), right X 20 (low
        /// 4, high 10) and x 12 give 2.4 and 6.8. When the two X values are equal, the midpoint of
        /// each pair is returned. NearestX is set to the requested x, not to a data X.
        /// </summary>
        private LineSeriesValueSolveResult InterpolateValues(double x, LineSeriesValueSolveResult result, double leftX, double rightX, double leftLow, double rightLow, double leftHigh, double rightHigh)
        {
            double dx = rightX - leftX;
            double dLow = rightLow - leftLow;
            double dHigh = rightHigh - leftHigh;
            result.NearestX = x;
            if (dx != 0)
            {
                result.YMin = leftLow + (((x - leftX) / dx) * dLow);
                result.YMax = leftHigh + (((x - leftX) / dx) * dHigh);
            }
            else
            {
                result.YMin = leftLow + dLow / 2;
                result.YMax = leftHigh + dHigh / 2;
            }

            return result;
        }

        /// <summary>
        /// Relies on equal X values being adjacent, as in sorted data. Example: three points at X 5
        /// with lows 1, 3 and 0 and highs 4, 9 and 2 give YMin 0 and YMax 9.
        /// </summary>
        private void CollectValuesAtSameX(int index, ref LineSeriesValueSolveResult result)
        {
            double x = m_points[index].X;
            result.YMax = double.MinValue;
            result.YMin = double.MaxValue;

            // go down to left.
            for (int i = index; 0 <= i && m_points[i].X == x; i--)
            {
                if (result.YMax < m_points[i].YHigh)
                {
                    result.YMax = m_points[i].YHigh;
                }

                if (m_points[i].YLow < result.YMin)
                {
                    result.YMin = m_points[i].YLow;
                }
            }

            // go up to right
            for (int i = index + 1; i < m_iPointCount && m_points[i].X == x; i++)
            {
                if (result.YMax < m_points[i].YHigh)
                {
                    result.YMax = m_points[i].YHigh;
                }

                if (m_points[i].YLow < result.YMin)
                {
                    result.YMin = m_points[i].YLow;
                }
            }
        }

        /// <summary>
        ///   Handles the object deserialization.</summary>
        /// <param name="context">
        ///   Serialization context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Recreates every NonSerialized list, which deserialization leaves null because field
            // initializers do not run for deserialized objects. It then sets mtzze back to true
            // and restores the render colours from the serialized UI colours.
            m_ddAreaList0 = new List<PagedDrawData>();
            mtzyl = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_ddAreaList0Reversed = new List<PagedDrawData>();
            mtzyn = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_ddLineList0 = new List<PagedDrawData>();
            m_ddLineList1 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_ddLineListHigh0 = new List<PagedDrawData>();
            mtzyj = new List<global::ElvaRo.RenderingEngine.DrawData>();
            mtzyg = new List<PagedDrawData>();
            mtzyh = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_ddPointsList0 = new List<PagedDrawData>();
            m_ddPointsList1 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            mtzyu = new List<PagedDrawData>();
            mtzyv = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_ddPointsListLow0 = new List<PagedDrawData>();
            mtzyt = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_aCursorResolverDataPage0 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();
            m_aCursorResolverDataPage1 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();
            mtzze = true;
            SyncRenderColors();
        }

        /// <summary>
        ///   Registers child chart objects to this series.</summary>
        /// <param name="parent">
        ///   Parent chart node.</param>
        /// <returns>
        ///   True if the chart has changed (redraw).</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            // While m_bIsDisposedByOwner is set, no children are registered and no change is reported.
            if (m_bIsDisposedByOwner)
            {
                return false;
            }

            // The base class registers its children first. Each child below adds its own change
            // flag, so a single changed child is enough to report a change.
            bool changed = base.SetSubNodeOwners(parent);

            if (m_pointStyleHigh != null)
            {
                changed |= m_pointStyleHigh.SetSubNodeOwners(this);
            }

            if (m_pointStyleLow != null)
            {
                changed |= m_pointStyleLow.SetSubNodeOwners(this);
            }

            if (m_title != null)
            {
                changed |= m_title.SetSubNodeOwners(this);
            }

            if (m_fill != null)
            {
                changed |= m_fill.SetSubNodeOwners(this);
            }

            if (m_fillReverse != null)
            {
                changed |= m_fillReverse.SetSubNodeOwners(this);
            }

            if (m_listSeriesEventMarkers != null)
            {
                foreach (var marker in m_listSeriesEventMarkers)
                {
                    if (marker != null)
                    {
                        changed |= marker.SetSubNodeOwners(this);
                    }
                }
            }

            return changed;
        }

        /// <returns>
        ///   True if the given position is over the chart item and false if not.</returns>
        /// <param name="y">
        ///   Y coordinate in pixels.</param>
        /// <param name="x">
        ///   X coordinate in pixels.</param>
        /// <param name="useDIP">
        ///   True to apply the X, Y calculation into device independent pixels, false will use raw pixels (dots).</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Cheap rejections come first: the axis test in muaoa, the stack segment when Y is
            // limited to it, a missing chart or renderer, and the view margins. Only then are the
            // drawn areas, lines and point shapes hit-tested, and the first hit ends the search.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }

            if (SeriesBaseXY.muaoa(x, y, m_axisX) == false)
            {
                return false;
            }

            if (m_bLimitYToStackSegment && m_axisY != null)
            {
                float segmentTop, segmentHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // A Y outside the band from segmentTop to segmentTop + segmentHeight cannot be on
                // this series.
                if (y < segmentTop || segmentTop + segmentHeight < y)
                {
                    return false;
                }
            }

            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY view = m_owner as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
            if (view != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                // Positions in the margins around the plot area are rejected only when the owner
                // is a ViewXY and the chart is valid.
                if (y < view.m_iMarginTop || m_chart.m_iClientSizeH - view.m_iMarginBottom < y || x < view.m_iMarginLeft || m_chart.m_iClientSizeW - view.m_iMarginRight < x)
                {
                    return false;
                }
            }

            int hitIndex = 0;
            for (int i = 0; i < m_ddAreaList0.Count; i++)
            {
                for (int j = 0; j < m_ddAreaList0[i].ListDrawData.Count; j++)
                {
                    if (m_ddAreaList0[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1f, out hitIndex))
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < m_ddAreaList0Reversed.Count; i++)
            {
                for (int j = 0; j < m_ddAreaList0Reversed[i].ListDrawData.Count; j++)
                {
                    if (m_ddAreaList0Reversed[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1f, out hitIndex))
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < mtzyl.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyl[i];
                if (m_chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyn.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyn[i];
                if (m_chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
                {
                    return true;
                }
            }

            // The paged line lists are tested with IsPointInside and the plain ones with
            // IsMouseOverDrawData, while areas and point shapes use the triangle tests at
            // tolerance 1.
            for (int i = 0; i < m_ddLineListHigh0.Count; i++)
            {
                if (m_ddLineListHigh0[i].IsPointInside(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyj.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyj[i];
                if (m_chart.m_rd.IsMouseOverDrawData(item, x, y))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyg.Count; i++)
            {
                if (mtzyg[i].IsPointInside(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyh.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyh[i];
                if (m_chart.m_rd.IsMouseOverDrawData(item, x, y))
                {
                    return true;
                }
            }

            for (int i = 0; i < m_ddPointsListLow0.Count; i++)
            {
                if (m_ddPointsListLow0[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1f, out hitIndex))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyu.Count; i++)
            {
                if (mtzyu[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1f, out hitIndex))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyt.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyt[i];
                if (m_chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
                {
                    return true;
                }
            }

            for (int i = 0; i < mtzyv.Count; i++)
            {
                global::ElvaRo.RenderingEngine.DrawData item = mtzyv[i];
                if (m_chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Raises OldDataDropped with the minimum X still held and the X before which points were
        /// dropped. The handler is copied to a local first, so an unsubscription between the null
        /// check and the call cannot lead to a call through null.
        /// </summary>
        internal void mtzpp(double existingMinX, double droppedBeforeX)
        {
            OldDataDroppedEventHandler handler = OldDataDropped;
            if (handler != null)
            {
                OldDataDroppedHighLowSeriesBaseEventArgs args = new OldDataDroppedHighLowSeriesBaseEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingMinX;
                args.Series = this;
                handler(this, args);
            }
        }

        /// <summary>
        ///   Deletes the points before the given X value.</summary>
        /// <param name="xValue">
        ///   Delete before this x value.</param>
        public void DeletePointsBeforeX(double xValue)
        {
            lock (m_lockDataPoints)
            {
                // Nothing is deleted when the first point is already at or past xValue.
                if (m_iPointCount < 1 || m_points == null || xValue <= m_points[0].X)
                {
                    return;
                }

                // Binary search for the last point with X ≤ xValue, so points equal to xValue are
                // deleted too. The rounded-up midpoint makes low move each round, so the loop
                // ends. Example: X 0, 1, 2, 3, 4 with xValue 2.5 ends at low 2, so three points go
                // and 3 and 4 remain.
                int low = 0;
                int high = m_iPointCount - 1;

                while (low != high)
                {
                    int mid = (int)Math.Ceiling(((double)low + (double)high) / 2);
                    if (xValue < m_points[mid].X)
                    {
                        high = mid - 1;
                    }
                    else
                    {
                        low = mid;
                    }
                }

                int deleteCount = low + 1;
                // The new array has half again as much room as the remaining points: 2 remaining
                // points give 6 × 2 / 4 = 3 slots. When every point is deleted, the new array is
                // empty.
                int newCapacity = 6 * (m_iPointCount - deleteCount) / 4;
                HighLowSeriesPoint[] tmpCopy = null;
                try
                {
                    tmpCopy = new HighLowSeriesPoint[newCapacity];
                }
                catch (OutOfMemoryException)
                {
                    GC.Collect();
                    try
                    {
                        tmpCopy = new HighLowSeriesPoint[newCapacity];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                        {
                            m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, jjkxj.mudtt(56377), ex.StackTrace, false, ex);
                        }
                        return;
                    }
                }

                Array.Copy(m_points, deleteCount, tmpCopy, 0, m_iPointCount - deleteCount);
                m_points = tmpCopy;
                m_iPointCount -= deleteCount;
                m_stat.PointCount = m_iPointCount;
                if (m_iPointCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointCount - 1].X;
                }

                OnPointsChanged();
                // The resume indices of mtzzr and mtzzp are positions in m_points, so they move
                // down by the number deleted. Any value that would fall below −1 becomes −1, which
                // means there is no resume point, so the next draw seeks by X.
                m_iLinePreviousUpdateLastSampleIndex -= deleteCount;
                if (m_iLinePreviousUpdateLastSampleIndex < -1)
                {
                    m_iLinePreviousUpdateLastSampleIndex = -1;
                }

                m_iPointsPreviousUpdateLastSampleIndex -= deleteCount;
                if (m_iPointsPreviousUpdateLastSampleIndex < -1)
                {
                    m_iPointsPreviousUpdateLastSampleIndex = -1;
                }
            }
        }

        /// <summary>
        /// Makes sure paged draw data exists for the X axis's active range and returns the page
        /// index to draw into. Without an X axis the result is −1. In any scroll mode, one page per
        /// list is enough and 0 is returned. Otherwise, if no list has a page containing the active
        /// range, a page for it is appended to both area lists and to each visible line or point
        /// list; the method then returns the last index of m_ddAreaList0.
        /// </summary>
        internal int mtzzx()
        {
            if (m_axisX == null)
            {
                return -1;
            }

            if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
            {
                // Area pages are always kept, while line and point pages are kept only for the
                // kinds currently visible.
                if (m_ddAreaList0.Count < 1)
                {
                    m_ddAreaList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_ddAreaList0Reversed.Count < 1)
                {
                    m_ddAreaList0Reversed.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bLineVisible && m_ddLineListHigh0.Count < 1)
                {
                    m_ddLineListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bLineVisibleLow && mtzyg.Count < 1)
                {
                    mtzyg.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bPointsVisibleHigh && mtzyu.Count < 1)
                {
                    mtzyu.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bPointsVisibleLow && m_ddPointsListLow0.Count < 1)
                {
                    m_ddPointsListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                return 0;
            }

            int result = -1;
            if (0 < m_ddAreaList0.Count)
            {
                for (int i = 0; i < m_ddAreaList0.Count; i++)
                {
                    if (m_ddAreaList0[i].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = i;
                        break;
                    }
                }
            }

            if (result < 0)
            {
                for (int j = 0; j < m_ddAreaList0Reversed.Count; j++)
                {
                    if (m_ddAreaList0Reversed[j].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = j;
                        break;
                    }
                }
            }

            if (result < 0 && m_bLineVisible)
            {
                for (int l = 0; l < m_ddLineListHigh0.Count; l++)
                {
                    if (m_ddLineListHigh0[l].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = l;
                        break;
                    }
                }
            }

            if (result < 0 && m_bLineVisibleLow)
            {
                for (int n = 0; n < mtzyg.Count; n++)
                {
                    if (mtzyg[n].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = n;
                        break;
                    }
                }
            }

            if (result < 0 && m_bPointsVisibleHigh)
            {
                for (int p = 0; p < mtzyu.Count; p++)
                {
                    if (mtzyu[p].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = p;
                        break;
                    }
                }
            }

            if (result < 0 && m_bPointsVisibleLow)
            {
                for (int r = 0; r < m_ddPointsListLow0.Count; r++)
                {
                    if (m_ddPointsListLow0[r].Contains(m_axisX.m_activeAxisRange))
                    {
                        result = r;
                        break;
                    }
                }
            }

            if (result < 0)
            {
                m_ddAreaList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                m_ddAreaList0Reversed.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                if (m_bLineVisible)
                {
                    m_ddLineListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bLineVisibleLow)
                {
                    mtzyg.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bPointsVisibleHigh)
                {
                    mtzyu.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }

                if (m_bPointsVisibleLow)
                {
                    m_ddPointsListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }
            }

            return m_ddAreaList0.Count - 1;
        }

        double IDataReader.getX(int index)
        {
            // A null array or an index outside the array gives NaN.
            if (m_points != null && 0 <= index && index < m_points.Length)
            {
                return m_points[index].X;
            }

            return double.NaN;
        }

        double IDataReader.getY(int index)
        {
            // The Y this reader reports is the high value.
            if (m_points != null && 0 <= index && index < m_points.Length)
            {
                return m_points[index].YHigh;
            }

            return double.NaN;
        }

        // Binary search across sections, then across the points of the found section.
        private int FindNearestPointIndex(float x, List<DrawColumnsOnAxisRange<DrawColumnForArea>> sections, out int sectionIndex)
        {
            sectionIndex = -1;
            if (sections == null)
            {
                return -1;
            }

            // Sections are assumed to be ordered along the axis. On a normal axis, the search
            // finds the last section whose first column is at or left of x; on a reversed axis, it
            // finds the last section whose last column lies right of x. The rounded-up midpoint
            // guarantees progress.
            int highSection = sections.Count - 1;
            int lowSection = 0;
            if (m_axisX.m_bReversed)
            {
                while (lowSection != highSection)
                {
                    int mid = (int)Math.Ceiling((lowSection + (double)highSection) / 2);
                    if (x < sections[mid].DrawColumns[sections[mid].DrawColumns.Length - 1].iX)
                    {
                        lowSection = mid;
                    }
                    else
                    {
                        highSection = mid - 1;
                    }
                }
            }
            else
            {
                while (lowSection != highSection)
                {
                    int mid = (int)Math.Ceiling((lowSection + (double)highSection) / 2);
                    if (x < sections[mid].DrawColumns[0].iX)
                    {
                        highSection = mid - 1;
                    }
                    else
                    {
                        lowSection = mid;
                    }
                }
            }

            sectionIndex = lowSection;

            // Inside that section the same kind of search finds the last column at or left of x,
            // or on a reversed axis the last column right of x. The return value is a column index
            // within the section, not a data point index; sectionIndex says which section it
            // belongs to.
            DrawColumnForArea[] sectionPoints = sections[lowSection].DrawColumns;
            int low = 0;
            int high = sectionPoints.Length - 1;
            if (m_axisX.m_bReversed)
            {
                while (low != high)
                {
                    int mid = (int)Math.Ceiling((low + (double)high) / 2);
                    if (x < sectionPoints[mid].iX)
                    {
                        low = mid;
                    }
                    else
                    {
                        high = mid - 1;
                    }
                }
            }
            else
            {
                while (low != high)
                {
                    int mid = (int)Math.Ceiling((low + (double)high) / 2);
                    if (x < sectionPoints[mid].iX)
                    {
                        high = mid - 1;
                    }
                    else
                    {
                        low = mid;
                    }
                }
            }

            return low;
        }

        internal override ElvaRo.RenderingDefinitions.ColorRD GetDataCursorLabelColor()
        {
            // The label takes the low line's colour only when FindNearestSourcePointRD last
            // snapped to the low line and a low line style exists; otherwise it takes the high
            // line's colour.
            if (m_cursorTrackedLine != TrackedLine.Low || m_lineStyleLow == null)
            {
                return m_lineStyle.m_color;
            }

            return m_lineStyleLow.m_color;
        }

        // The data cursor hands the chart's PointFloat (IDataCursor, as DataCursorXY/Polar/Smith call it); the search below works on the
        // engine point, so the interface member converts at the boundary (RDConv) and calls it.
        PointDouble2D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>.findNearestSourcePoint(ElvaRo.WPF.ChartingMVVM.PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.WPF.ChartingMVVM.PointFloat nearest, out float score)
        {
            ElvaRo.RenderingDefinitions.PointFloat nearestRD;
            PointDouble2D result = FindNearestSourcePointRD(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(position), cursor, out nearestRD, out score);
            nearest = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(nearestRD);
            return result;
        }
        private PointDouble2D FindNearestSourcePointRD(ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.RenderingDefinitions.PointFloat snappedPosition, out float distance)
        {
            // Resolves the cursor pixel to a point on the nearer of the two lines. The column at
            // the cursor X is solved first. With no column, no viewport, a cursor beyond the first
            // or last data point, or a snapped position inside a clip area, the value returned is
            // NaN, NaN. Otherwise CalculateYCoordinate gives the low and high line pixels, the one
            // nearer in Y is kept and recorded in m_cursorTrackedLine, and the snapped pixel is
            // converted back to axis values.
            distance = float.MaxValue;
            snappedPosition = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            PointDouble2D value = new PointDouble2D(double.NaN, double.NaN);
            LineSeriesCoordinateSolveResult solveResult = SolveYCoordAtXCoord(position.X, false);
            int viewportIndex = m_axisX.muddq(position.X);
            global::tasqq viewport = m_axisX.mudej((int)position.X, 0, viewportIndex, true);

            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK && viewport != null)
            {
                float cursorX = position.X;
                // The first index of the solved column is stored in muanp before any of the early
                // returns below.
                muanp = solveResult.MinIndex;

                // A cursor on the outer side of the column that holds the first point, or of the
                // column that ends at the last point, yields no value. On a normal axis, outer
                // means left of the first point and right of the last, and a reversed axis swaps
                // the sides. Example: with 100 points, a last column with MinIndex 95 and
                // PointCount 5 ends at index 99, so a cursor right of it on a normal axis gets
                // NaN.
                if (m_axisX.m_bReversed)
                {
                    if (cursorX < solveResult.NearestX && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
                    {
                        return value;
                    }

                    if (solveResult.NearestX < cursorX && solveResult.MinIndex == 0)
                    {
                        return value;
                    }
                }
                else
                {
                    if (cursorX < solveResult.NearestX && solveResult.MinIndex == 0)
                    {
                        return value;
                    }

                    if (solveResult.NearestX < cursorX && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
                    {
                        return value;
                    }
                }

                float lowCoord = 0f;
                float highCoord = 0f;

                CalculateYCoordinate(ref cursorX, solveResult, !cursor.m_bSnapToNearestDataPoint, ref lowCoord, ref highCoord, viewport.Minimum, viewport.Maximum);
                snappedPosition.X = cursorX;

                // Ties go to the high line: a cursor Y of 100 with low 90 and high 110 is 10 from
                // both and snaps to 110.
                if (Math.Abs(position.Y - lowCoord) < Math.Abs(position.Y - highCoord))
                {
                    // Using low line (YLow)
                    snappedPosition.Y = lowCoord;
                    m_cursorTrackedLine = TrackedLine.Low;
                }
                else
                {
                    // Using high line (YHigh)
                    snappedPosition.Y = highCoord;
                    m_cursorTrackedLine = TrackedLine.High;
                }

                double valueX, valueY;
                ClipArea clipArea;
                // A snapped point under a clip area returns NaN values, although
                // m_cursorTrackedLine has already been updated.
                if (IsClipAreaOverlapping(snappedPosition.RDConv(), out clipArea))
                {
                    return value;
                }

                m_axisX.muddw((int)snappedPosition.X, out valueX, false);
                m_axisY.CoordToValueInternal(snappedPosition.Y, out valueY);
                value.m_X = valueX;
                value.m_Y = valueY;
            }

            return value;
        }

        /// <summary>
        ///   Occurs when old data points have been dropped.</summary>
        [field: NonSerialized]
        [System.ComponentModel.Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// The property callbacks below share one pattern: cast the sender, return early when the
        /// stored field already holds the new value, and otherwise store it and invalidate the
        /// chart. Antialias, scrolling, fill, colour and limit changes pass 32u to InvalidateChart,
        /// while cursor tracking, point colouring and the scale-break flag pass 0u.
        /// </summary>
        internal static void mtyrz(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            bool value = (bool)e.NewValue;

            if (s.m_bAntialias == value)
            {
                return;
            }

            s.m_bAntialias = value;
            s.InvalidateChart(32u, null);
        }

        /// <summary>
        /// ScrollingStabilizing is stored in the field m_bScrollModeShiftPixelRounding.
        /// </summary>
        internal static void mtzzz(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            bool value = (bool)e.NewValue;

            if (s.m_bScrollModeShiftPixelRounding == value)
            {
                return;
            }

            s.m_bScrollModeShiftPixelRounding = value;
            s.InvalidateChart(32u, null);
        }

        /// <summary>
        /// This compares references, so only a different Fill instance reaches SetFill. The
        /// callback also runs for the SetCurrentValue in CreateFill, where it returns early.
        /// </summary>
        internal static void mtxhx(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            Fill value = (Fill)e.NewValue;

            if (s.m_fill == value)
            {
                return;
            }

            s.SetFill(value);
            s.InvalidateChart(32u, null);
        }

        /// <summary>
        /// The comparison is made after conversion to ColorRD, so a WPF colour that converts to the
        /// stored render colour causes no redraw.
        /// </summary>
        internal static void muaaa(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            ElvaRo.RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((System.Windows.Media.Color)e.NewValue);

            if (s.m_colorExceed == value)
            {
                return;
            }

            s.SetExceedColorUI((System.Windows.Media.Color)e.NewValue);
            s.InvalidateChart(32u, null);
        }

        internal static void muaab(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            ElvaRo.RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((System.Windows.Media.Color)e.NewValue);

            if (s.m_colorDeceed == value)
            {
                return;
            }

            s.SetDeceedColorUI((System.Windows.Media.Color)e.NewValue);
            s.InvalidateChart(32u, null);
        }

        internal static void mtzow(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            bool value = (bool)e.NewValue;

            if (s.m_bUseLimits == value)
            {
                return;
            }

            s.m_bUseLimits = value;
            s.InvalidateChart(32u, null);
        }

        /// <summary>
        /// The exceed and deceed limits are stored as given; no ordering between them is enforced
        /// here.
        /// </summary>
        internal static void muaac(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            double value = (double)e.NewValue;

            if (s.m_dExceedLimit == value)
            {
                return;
            }

            s.m_dExceedLimit = value;
            s.InvalidateChart(32u, null);
        }

        internal static void muaad(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            double value = (double)e.NewValue;

            if (s.m_dDeceedLimit == value)
            {
                return;
            }

            s.m_dDeceedLimit = value;
            s.InvalidateChart(32u, null);
        }

        internal static void muaae(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            ElvaRo.RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((System.Windows.Media.Color)e.NewValue);

            if (s.m_colorSimpleHighlight == value)
            {
                return;
            }

            s.SetSimpleHighlightColorUI((System.Windows.Media.Color)e.NewValue);
            s.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Unlike the other callbacks, this one stores the value without comparing it and requests
        /// no redraw.
        /// </summary>
        internal static void mtzso(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            int value = (int)e.NewValue;

            s.m_iScrollModePointsKeepLevel = value;
        }

        internal static void CursorTrackEnabledChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            bool value = (bool)e.NewValue;

            if (s.m_bEnableCursorTracking == value)
            {
                return;
            }

            s.m_bEnableCursorTracking = value;
            s.InvalidateChart(0u, null);
        }

        internal static void mtzwp(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            PointColoringTarget value = (PointColoringTarget)e.NewValue;

            if (s.m_eColoringSource == value)
            {
                return;
            }

            s.m_eColoringSource = value;
            s.InvalidateChart(0u, null);
        }

        internal static void muaaf(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase s = (HighLowSeriesBase)d;

            bool value = (bool)e.NewValue;

            if (s.m_bContinuousOverScaleBreak == value)
            {
                return;
            }

            s.m_bContinuousOverScaleBreak = value;
            s.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Coercion keeps the level at 1 or more: 0 or a negative value becomes 1, and values from
        /// 1 to 100 pass unchanged.
        /// </summary>
        private static object CoerceScrollModePointsKeepLevel(System.Windows.DependencyObject d, object baseValue)
        {
            int value = (int)baseValue;

            if (value > 100)
            {
                value = 10;
            }

            if (value < 1)
            {
                value = 1;
            }

            return value;
        }

        /// <summary>
        /// The default is false, the same as the uninitialized m_bAntialias field.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AntialiasProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56460), typeof(bool), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(mtyrz)));

        /// <summary>
        ///   Gets or sets if draw antialiased. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if draw antialiased. This is a dependency property.")]
        public bool Antialias
        {
            get
            {
                return (bool)GetValue(AntialiasProperty);
            }
            set
            {
                SetValue(AntialiasProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty ScrollingStabilizingProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56553), typeof(bool), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(mtzzz)));

        /// <summary>
        ///   Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        public bool ScrollingStabilizing
        {
            get
            {
                return (bool)GetValue(ScrollingStabilizingProperty);
            }
            set
            {
                SetValue(ScrollingStabilizingProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty FillProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56574), typeof(Fill), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)null, new System.Windows.PropertyChangedCallback(mtxhx)));

        /// <summary>
        ///   Gets or sets normal fill. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets normal fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// The default Red matches the m_colorExceed initializer, so the value Construct pushes in
        /// through SetCurrentValue equals the registered default.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ExceedColorProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56563), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)System.Windows.Media.Colors.Red, new System.Windows.PropertyChangedCallback(muaaa)));

        /// <summary>
        ///   Gets or sets exceed color. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets exceed color. This is a dependency property..")]
        public System.Windows.Media.Color ExceedColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ExceedColorProperty);
            }
            set
            {
                SetValue(ExceedColorProperty, value);
            }
        }

        /// <summary>
        /// The default Green matches the m_colorDeceed initializer.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DeceedColorProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56527), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)System.Windows.Media.Colors.Green, new System.Windows.PropertyChangedCallback(muaab)));

        /// <summary>
        ///   Gets or sets deceed fill. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets deceed fill. This is a dependency property.")]
        public System.Windows.Media.Color DeceedColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(DeceedColorProperty);
            }
            set
            {
                SetValue(DeceedColorProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty UseLimitsProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56539), typeof(bool), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(mtzow)));

        /// <summary>
        ///   Gets or sets if use limits. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if use limits. This is a dependency property.")]
        public bool UseLimits
        {
            get
            {
                return (bool)GetValue(UseLimitsProperty);
            }
            set
            {
                SetValue(UseLimitsProperty, value);
            }
        }

        /// <summary>
        /// The defaults, 100 here and 10 for DeceedLimit, repeat the initializers of m_dExceedLimit
        /// and m_dDeceedLimit, so each field and its property agree before any change.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ExceedLimitProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(56533), typeof(double), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)100d, new System.Windows.PropertyChangedCallback(muaac)));

        /// <summary>
        ///   Gets or sets exceed limit. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets exceed limit. This is a dependency property.")]
        public double ExceedLimit
        {
            get
            {
                return (double)GetValue(ExceedLimitProperty);
            }
            set
            {
                SetValue(ExceedLimitProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty DeceedLimitProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(57121), typeof(double), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)10d, new System.Windows.PropertyChangedCallback(muaad)));

        /// <summary>
        ///   Gets or sets deceed limit (value "of below"). This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets deceed limit (value \"of below\"). This is a dependency property.")]
        public double DeceedLimit
        {
            get
            {
                return (double)GetValue(DeceedLimitProperty);
            }
            set
            {
                SetValue(DeceedLimitProperty, value);
            }
        }

        /// <summary>
        /// White at alpha 128, built from the WPF White channels, mirrors the render-side
        /// initializer ColorRD.FromArgb(128, White).
        /// </summary>
        public static readonly System.Windows.DependencyProperty SimpleHighlightColorProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(57149), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B), new System.Windows.PropertyChangedCallback(muaae)));

        /// <summary>
        ///   Gets or sets simple highlight color when user interactive device is over. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets simple highlight color when user interactive device is over. This is a dependency property.")]
        public System.Windows.Media.Color SimpleHighlightColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(SimpleHighlightColorProperty);
            }
            set
            {
                SetValue(SimpleHighlightColorProperty, value);
            }
        }

        /// <summary>
        /// When this is anything but Off, mtzzr writes each visible point's packed colour into its
        /// colors output. The value reaches drawing through m_eColoringSource, which mtzwp sets.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            get
            {
                return (PointColoringTarget)GetValue(IndividualPointColoringProperty);
            }
            set
            {
                SetValue(IndividualPointColoringProperty, value);
            }
        }

        /// <summary>
        /// Registered through ChartNode.RegisterDependencyProperty with default 5 and
        /// CoerceScrollModePointsKeepLevel, so mtzso receives the coerced value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ScrollModePointsKeepLevelProperty = ChartNode.RegisterDependencyProperty<int, HighLowSeriesBase>(jjkxj.mudtt(57090), 5, new System.Windows.PropertyChangedCallback(mtzso), new ChartNode.CoerceValueDelegate(CoerceScrollModePointsKeepLevel), null);

        /// <summary>
        ///   Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                return (int)GetValue(ScrollModePointsKeepLevelProperty);
            }
            set
            {
                SetValue(ScrollModePointsKeepLevelProperty, value);
            }
        }

        /// <summary>
        /// The default is true, so cursor tracking is on unless it is turned off.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CursorTrackEnabledProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(57196), typeof(bool), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)true, new System.Windows.PropertyChangedCallback(CursorTrackEnabledChanged)));

        /// <summary>
        ///   Gets or sets if cursor tracking is enabled. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
            set
            {
                SetValue(CursorTrackEnabledProperty, value);
            }
        }

        /// <summary>
        /// This is declared after the IndividualPointColoring property that reads it. Static fields
        /// are initialized in textual order, but the property reads this field only at run time, so
        /// the order has no effect.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IndividualPointColoringProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(57215), typeof(PointColoringTarget), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)PointColoringTarget.Off, new System.Windows.PropertyChangedCallback(mtzwp)));

        /// <summary>
        /// The default is false; changes reach m_bContinuousOverScaleBreak through muaaf.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ContinuousOverScaleBreakProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(57159), typeof(bool), typeof(HighLowSeriesBase), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(muaaf)));

        /// <summary>
        ///   Gets or sets if draw a connecting area when drawing over an ExcludeRange gap. This is a dependency property.</summary>
        [System.ComponentModel.Description("Draws a connecting area over ExcludeRange gap, if this flag is set. This is a dependency property.")]
        public bool ContinuousOverScaleBreak
        {
            get
            {
                return (bool)GetValue(ContinuousOverScaleBreakProperty);
            }
            set
            {
                SetValue(ContinuousOverScaleBreakProperty, value);
            }
        }

        internal bool m_bAntialias;
        /// <summary>
        /// m_fill is the normal fill and m_fillReverse its counterpart. FreeDrawData checks both
        /// styles to choose separate drawing for a HighLowSeries, and this series disposes both.
        /// </summary>
        internal Fill m_fill;
        internal Fill m_fillReverse;
        internal bool m_bUseLimits;
        private System.Windows.Media.Color m_colorSimpleHighlightUI;
        private System.Windows.Media.Color m_colorExceedUI;
        private System.Windows.Media.Color m_colorDeceedUI;
        protected const int ciPointInitialSize = 0;
        /// <summary>
        /// Page vertex buffers for the low and high lines, typed as object; they are released only
        /// through the chart renderer's DisposeVertexBuffer.
        /// </summary>
        [NonSerialized]
        internal object m_vbPageLowLine0;
        [NonSerialized]
        internal object m_vbPageHighLine0;
        internal Fill m_fillLegendIcon;
        /// <summary>
        /// Legend icon draw data, freed both by FreeLegendBoxIconData and by FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtzyq;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtzyr;
        /// <summary>
        /// Draw data that FreeDrawData disposes and nulls together with m_ddLineNewData.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtzyw;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtzyx;
        /// <summary>
        /// The point shapes and the low line style are children of this series: SetSubNodeOwners
        /// registers the two point styles, and Dispose disposes all three.
        /// </summary>
        internal PointShapeStyle m_pointStyleHigh;
        internal PointShapeStyle m_pointStyleLow;
        /// <summary>
        /// Visibility flags that mtzzx reads to decide which point and line lists need a page; the
        /// low-line flag follows below.
        /// </summary>
        internal bool m_bPointsVisibleLow;
        internal bool m_bPointsVisibleHigh;
        internal LineStyle m_lineStyleLow;
        [NonSerialized]
        internal float mtzyy;
        [NonSerialized]
        internal float mtzyz;
        [NonSerialized]
        internal bool mtzza;
        [NonSerialized]
        internal float mtzzb;
        [NonSerialized]
        internal float mtzzc;
        [NonSerialized]
        internal DrawColumnForArea mtzzd;
        [NonSerialized]
        internal bool mtzzf;
        /// <summary>
        /// Copied from IndividualPointColoring by mtzwp; mtzzr fills per-point colours unless it is
        /// Off. Because it is NonSerialized, it is not restored with the series.
        /// </summary>
        [NonSerialized]
        internal PointColoringTarget m_eColoringSource;
        /// <summary>
        /// The line the data cursor last snapped to; FindNearestSourcePointRD writes it and
        /// GetDataCursorLabelColor reads it.
        /// </summary>
        [NonSerialized]
        private TrackedLine m_cursorTrackedLine;
        internal double m_dExceedLimit = 100;
        internal double m_dDeceedLimit = 10;
        internal int m_iScrollModePointsKeepLevel = 5;
        /// <summary>
        /// The render colours are NonSerialized; OnDeserialized rebuilds them from the UI colour
        /// fields with SyncRenderColors.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorSimpleHighlight = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(128, ElvaRo.RenderingDefinitions.ColorRD.White);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorExceed = ElvaRo.RenderingDefinitions.ColorRD.Red;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorDeceed = ElvaRo.RenderingDefinitions.ColorRD.Green;
        /// <summary>
        /// Cursor column sections per viewport: Page0 for viewport 0 and Page1 otherwise. mtzzp
        /// appends one section per container it builds, and the solve methods read them under
        /// m_lockCursorResolverData. mtzss trims Page0 and clears Page1, and FreeDrawData empties
        /// both.
        /// </summary>
        [NonSerialized]
        internal List<DrawColumnsOnAxisRange<DrawColumnForArea>> m_aCursorResolverDataPage0 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();
        [NonSerialized]
        internal List<DrawColumnsOnAxisRange<DrawColumnForArea>> m_aCursorResolverDataPage1 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();
        /// <summary>
        /// These twelve draw-data lists are all disposed and cleared by FreeDrawData, trimmed by
        /// mtzss, hit-tested by IsPositionOver and recreated by OnDeserialized. mtzzx adds pages to
        /// the six paged ones.
        /// </summary>
        [NonSerialized]
        internal List<PagedDrawData> mtzyg = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyh = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddLineListHigh0 = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyj = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddAreaList0 = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyl = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddAreaList0Reversed = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyn = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddPointsListLow0 = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyt = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized]
        internal List<PagedDrawData> mtzyu = new List<PagedDrawData>();
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> mtzyv = new List<global::ElvaRo.RenderingEngine.DrawData>();
        internal bool m_bLineVisibleLow = true;
        /// <summary>
        /// FreeDrawData sets this from the palette, clip areas and fill styles, and OnDeserialized
        /// sets it to true.
        /// </summary>
        [NonSerialized]
        internal bool mtzze = true;

        /// <summary>
        ///   Points.</summary>
        internal HighLowSeriesPoint[] m_points = new HighLowSeriesPoint[0];

        // Splits the points into columns under the name its callers use (LanneRen.25 :126, LanneRen.32 :441): the column
        // container is jmokf (Columns = muaag) and mudds tells whether the X axis has overlapping enabled scale breaks.
        internal List<jmokf> mtzzp(double xAxisMin, double xAxisMax, int chartWidth, int graphMarginLeft, int graphMarginRight,
            int sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError = 0)
        {
            // Builds the drawing columns for the visible range. Consecutive points that round to
            // the same pixel X merge into one column, which holds the first, last, minimum and
            // maximum pixel Y of both lines. A data break closes the current container and marks
            // the next one as starting after a break. Like mtzzr it resumes from a stored index,
            // but it keeps its own line resume fields, so the two methods track their progress
            // separately. Every container is also registered as a cursor section for the viewport.
            List<jmokf> containers = new List<jmokf>();
            if (m_axisY == null || m_axisX == null || m_chart == null || m_iPointCount < 1)
            {
                return containers;
            }
            // The axis maximum is recorded once the inputs pass the first checks, before any later
            // early return.
            m_dLineXAxisMaxPreviousRound = xAxisMax;

            float graphTop;
            float graphHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
            bool reversedX = m_axisX.m_bReversed;
            bool reversedY = m_axisY.m_bReversed;
            // graphMiddle is the left edge of the drawing area and graphEnd its right edge; the
            // same viewport-0 override as in mtzzr replaces them below.
            double graphMiddle = graphMarginLeft;
            double graphEnd = chartWidth - graphMarginRight;
            if (reversedX)
            {
                graphEnd--;
            }
            double graphSize = chartWidth - graphMiddle - graphMarginRight;
            double supportMin = m_axisY.m_dMinimum;
            double supportMax = m_axisY.m_dMaximum;
            bool logarithmicY = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool logarithmicX = m_axisX.m_scaleType == ScaleType.Logarithmic;
            double valueToCoordFactor = 1;
            double supportFactor = 1;
            if (xAxisMax - xAxisMin != 0)
            {
                valueToCoordFactor = (chartWidth - 1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
            }
            if (supportMax - supportMin != 0)
            {
                supportFactor = (graphHeight - 1) / (supportMax - supportMin);
            }
            if (sweepPageIndex == 0 && null != m_axisX.m_activeAxisRange && null != m_axisX.m_drawingSettings)
            {
                graphMiddle = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                graphEnd = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                valueToCoordFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
                graphSize = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                xAxisMin = m_axisX.m_activeAxisRange.Minimum;
                xAxisMax = m_axisX.m_activeAxisRange.Maximum;
            }
            double exponentMin = m_axisX.LogClamp(xAxisMin);
            double exponentMax = m_axisX.LogClamp(xAxisMax);
            double yFactor = graphHeight - 1;

            // The Y mapping of PointsToCoords, for the high and the low alike.
            Func<double, float> valueToCoordY = value =>
            {
                double offset = logarithmicY
                    ? (m_axisY.LogClamp(value) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)
                    : (value - supportMin) * supportFactor;
                return reversedY ? graphTop + (float)offset : graphTop + graphHeight - 1 - (float)offset;
            };

            lock (m_lockDataPoints)
            {
                double dStartX = System.Math.Max(xAxisMin, firstValueToDraw);
                if (m_points[m_iPointCount - 1].X < dStartX)
                {
                    return containers;
                }

                int pointIndex;
                // Here any negative index means there is no resume point; otherwise drawing
                // restarts after the last sample of the previous call. The seek hint is cached
                // separately for each of the two sweep pages.
                if (m_iLinePreviousUpdateLastSampleIndex < 0)
                {
                    dStartX = System.Math.Max(dStartX, m_dLinePreviousUpdateLastPointX);
                    pointIndex = SeekVisibleRangeStartPointIndex(dStartX, sweepPageIndex == 1 ? m_iLineLastRangeSeekStartPointIndex1 : m_iLineLastRangeSeekStartPointIndex0);
                }
                else
                {
                    pointIndex = m_iLinePreviousUpdateLastSampleIndex + 1;
                }
                // Rewinds by seekStartPointsRewind, clamped at 0, as mtzzr does.
                pointIndex = pointIndex < seekStartPointsRewind ? 0 : pointIndex - seekStartPointsRewind;
                if (m_axisX.mudds(sweepPageIndex))
                {
                    pointIndex = SeekVisibleRangeStartPointIndex(xAxisMin, (pointIndex > 0) ? pointIndex - 1 : 0);
                }
                if (pointIndex < 0)
                {
                    return containers;
                }
                if (sweepPageIndex == 1)
                {
                    m_iLineLastRangeSeekStartPointIndex1 = pointIndex;
                }
                else
                {
                    m_iLineLastRangeSeekStartPointIndex0 = pointIndex;
                }

                bool isHighLowSeries = this is HighLowSeries;
                double dBaseLine = isHighLowSeries ? 0 : ((AreaSeries)this).m_dBaseValue;
                bool dataBreaking = IsDataBreakingEnabled();
                bool dataBreakingWithNaN = dataBreaking && m_dataBreaking.m_bValueIsNaN;
                List<DrawColumnForArea> columns = new List<DrawColumnForArea>();
                bool startAfterBreak = false;
                bool drawingLimitReached = false;
                float lastCoordX = 0;

                for (int index = pointIndex; index < m_iPointCount; ++index)
                {
                    double dx = m_points[index].X;
                    double dyh = m_points[index].YHigh;
                    double dyl = isHighLowSeries ? m_points[index].YLow : dBaseLine;

                    // The break test of PointsToCoords: X or high (and, for a HighLowSeries, a low other than
                    // the base line) equal to the break value, or NaN while NaN breaking is on.
                    if (dataBreaking &&
                        ((dataBreakingWithNaN && (ChartTools.IsNaN(dx) || ChartTools.IsNaN(dyh) || (isHighLowSeries && ChartTools.IsNaN(dyl)))) ||
                        dx == m_dataBreaking.m_dValue || dyh == m_dataBreaking.m_dValue || (dyl == m_dataBreaking.m_dValue && dyl != dBaseLine)))
                    {
                        // Example: with points 0–4 and point 2 at the break value, the first
                        // container holds points 0 and 1, and a second container holds 3 and 4
                        // with its flag set to true.
                        if (0 < columns.Count)
                        {
                            containers.Add(new jmokf(columns.ToArray(), startAfterBreak));
                            columns.Clear();
                        }
                        startAfterBreak = true;
                        continue;
                    }

                    // As in PointsToCoords, the first sample at or past the axis maximum is still taken.
                    if (index > 0 && m_points[index - 1].X >= xAxisMax)
                    {
                        m_dLinePreviousUpdateLastPointX = m_points[index - 1].X;
                        m_fLinePreviousUpdateCoordX = lastCoordX;
                        m_iLinePreviousUpdateLastSampleIndex = index - 1;
                        drawingLimitReached = true;
                        break;
                    }

                    double coordX;
                    if (logarithmicX)
                    {
                        double offset = (m_axisX.LogClamp(dx) - exponentMin) * (graphSize - 1) / (exponentMax - exponentMin);
                        coordX = reversedX ? graphEnd - offset : graphMiddle + offset;
                    }
                    else
                    {
                        coordX = reversedX ? graphEnd - (dx - xAxisMin) * valueToCoordFactor : graphMiddle + (dx - xAxisMin) * valueToCoordFactor;
                    }
                    // oldShiftError is added before rounding half away from zero, so every column
                    // sits on a whole pixel.
                    double shifted = coordX + oldShiftError;
                    int iX = shifted < 0 ? (int)(shifted - 0.5) : (int)(shifted + 0.5);
                    float highY = valueToCoordY(dyh);
                    float lowY = valueToCoordY(dyl);
                    // The polarity tally counts +1 when the low value lies above the high value
                    // and −1 otherwise; ApplyCoordinateResult uses its sign.
                    int reverse = dyl > dyh ? 1 : -1;

                    int last = columns.Count - 1;
                    // Example: three points rounding to pixel 100 with high Y values 50, 40 and 45
                    // form one column. It has fFirstHighY 50, fLastHighY 45, fHighMinY 40,
                    // fHighMaxY 50 and a count of three, and iMinIndex is the index of the first
                    // of the three.
                    if (0 <= last && columns[last].iX == iX)
                    {
                        DrawColumnForArea c = columns[last];
                        c.iPointsInColumn++;
                        c.iReverseCount += reverse;
                        c.fLastHighY = highY;
                        c.fLastLowY = lowY;
                        c.fHighMinY = System.Math.Min(c.fHighMinY, highY);
                        c.fHighMaxY = System.Math.Max(c.fHighMaxY, highY);
                        c.fLowMinY = System.Math.Min(c.fLowMinY, lowY);
                        c.fLowMaxY = System.Math.Max(c.fLowMaxY, lowY);
                        columns[last] = c;
                    }
                    else
                    {
                        DrawColumnForArea c = new DrawColumnForArea();
                        c.iX = iX;
                        c.iPointsInColumn = 1;
                        c.iMinIndex = index;
                        c.iReverseCount = reverse;
                        c.fFirstHighY = c.fLastHighY = c.fHighMinY = c.fHighMaxY = highY;
                        c.fFirstLowY = c.fLastLowY = c.fLowMinY = c.fLowMaxY = lowY;
                        columns.Add(c);
                    }
                    lastCoordX = (float)coordX;
                }

                // After a full pass, the resume point is the last stored point.
                if (false == drawingLimitReached)
                {
                    m_dLinePreviousUpdateLastPointX = m_points[m_iPointCount - 1].X;
                    m_fLinePreviousUpdateCoordX = lastCoordX;
                    m_iLinePreviousUpdateLastSampleIndex = m_iPointCount - 1;
                }
                if (0 < columns.Count)
                {
                    containers.Add(new jmokf(columns.ToArray(), startAfterBreak));
                }
            }

            // Sections are appended without replacing earlier ones; FreeDrawData and mtzss are
            // what remove old ones. MinX and MaxX take the lesser and greater pixel X of the first
            // and last column, so the span is correct for both axis directions.
            lock (m_lockCursorResolverData)
            {
                List<DrawColumnsOnAxisRange<DrawColumnForArea>> cursorPage = sweepPageIndex == 1 ? m_aCursorResolverDataPage1 : m_aCursorResolverDataPage0;
                foreach (jmokf container in containers)
                {
                    DrawColumnsOnAxisRange<DrawColumnForArea> range = new DrawColumnsOnAxisRange<DrawColumnForArea>();
                    range.DrawColumns = container.muaag;
                    range.MinX = System.Math.Min(container.muaag[0].iX, container.muaag[container.muaag.Length - 1].iX);
                    range.MaxX = System.Math.Max(container.muaag[0].iX, container.muaag[container.muaag.Length - 1].iX);
                    cursorPage.Add(range);
                }
            }
            return containers;
        }

        /// <summary>
        /// Result container of mtzzp: muaag holds the columns in drawing order, and muaah is true
        /// when a data break came before them.
        /// </summary>
        internal struct jmokf
        {
            public DrawColumnForArea[] muaag;
            public bool muaah;
            public jmokf(DrawColumnForArea[] items, bool flag = false)
            {
                muaag = items;
                muaah = flag;
            }
        }

        /// <summary>
        /// Signature of OldDataDropped, which mtzpp raises.
        /// </summary>
        [System.ComponentModel.Description("Delegate for event OldDataDroppedHandler.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

        /// <summary>
        /// The line FindNearestSourcePointRD snapped to; High is chosen when both lines are equally
        /// close.
        /// </summary>
        private enum TrackedLine : int
        {
            Low = 0,
            High = 1,
        }
    }
}
