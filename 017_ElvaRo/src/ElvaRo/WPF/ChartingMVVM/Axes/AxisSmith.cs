/*
 * Builds the render items of a Smith chart axis: the outer ring, the horizontal real axis with its
 * arrow nib, and the circles and rotated labels of the real and imaginary grids.
 * UpdateRendererItems drives the grid work. In the custom mode it fills a Styles object, collects
 * its GridInfo records and turns each one into a line with CreateGridLineItem and a label with
 * CreateGridLabel. In the division-count mode it gets rounded grid values from ConstructGridValues
 * and draws every circle and label through the DrawGridsAndLabels overloads. Per-axis dirty flags
 * and mVisibilityChanged decide when cached lists are disposed and rebuilt. UpdateRendererRanges
 * separately lays out the axis line and its nib.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.RenderingDefinitions;
using ChartExtensions = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

    /// <summary>
    /// Smith axis class.
    /// </summary>
    [Serializable()]
    [Description("Smith axis class.")]
    public class AxisSmith : AxisSmithBase 
    {
        #region Private Fields
        /// <summary>
        /// Not serialized, so OnDeserialized has to rebuild it; the custom-grid path of
        /// UpdateRendererItems reads it and needs it to be non-null.
        /// </summary>
        [NonSerialized]
        Styles mStyles;
        /// <summary>
        /// Static, so this value is shared by every AxisSmith instance, and each call to Construct
        /// on any instance resets it to 2. UpdateRendererItems copies it into the Styles object
        /// before generating the grid.
        /// </summary>
        static double m_limitFactor;
        /// <summary>
        /// Shared by all instances like m_limitFactor; Construct sets it to -1 and the custom-grid
        /// path hands it to Styles as mLimitInc.
        /// </summary>
        static double m_limitInc;
        /// <summary>
        /// Stored as a double but truncated to int when copied into Styles.mLimitSkip; Construct
        /// sets it to 2 for all instances.
        /// </summary>
        static double m_limitSkip;
    #endregion


        #region Construction

        /// <summary>
        /// AxisSmith constructor for internal use
        /// </summary>
        /// <param name="owner"></param>
        public AxisSmith(ViewSmithBase owner) : base(owner) { }

        /// <summary>
        /// AxisSmith default constructor.
        /// </summary>
        public AxisSmith() { }

        #region Serialization
        /// <summary>
        /// Called when the object is deserialized. Recreates the grid styles.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // The styles object is recreated with a NaN second argument, the same way Construct
            // creates it, because the serialized stream does not carry it.
            mStyles = new Styles(this, double.NaN);
            // Each grid orientation's custom line list is put into the slot that Logic.ToIndex
            // gives for that orientation, so later Styles calls see the deserialized lists.
            mStyles.mCustomGridLines[Logic.ToIndex(GridLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            mStyles.mCustomGridLines[Logic.ToIndex(GridLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }
        #endregion

        #endregion

        #region Construct / Dispose
        /// <summary>
        /// Constructs this object
        /// </summary>
        protected override void Construct()
        {
            // Created before base.Construct runs, so mStyles already exists while the base class
            // sets up its state.
            mStyles = new Styles(this, double.NaN);
            // These assignments write static fields, so building a second axis resets the limit
            // values that an existing axis also reads.
            m_limitFactor = 2;
            GridDivSpacing = 80;
            m_limitSkip = 2;
            m_limitInc = -1;
            // The custom grid lists are read only after this call, so they reflect whatever grid
            // options the base construction leaves in place.
            base.Construct();
            // Links the Styles slots to the same custom-line lists the grid options hold, matching
            // what OnDeserialized does after deserialization.
            mStyles.mCustomGridLines[Logic.ToIndex(GridLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            mStyles.mCustomGridLines[Logic.ToIndex(GridLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }

        /// <summary>
        /// Disposes of all resources started by the object
        /// </summary>
        /// <param name="disposing">this indicates whether this object is
        /// actually being disposed of - as in explicitly disposed of by the
        /// user. If it is false it could mean that the class is being disposed
        /// of by its finaliser</param>
        protected override void Dispose(bool disposing)
        {
            // The styles reference is dropped before base disposal; any later custom-grid update
            // would then fail on the null mStyles.
            mStyles = null;
            base.Dispose(disposing);
        }
        #endregion



        #region Construct grid geometry

        /// <summary>
        /// Returns the grid values for one orientation: the first entry is 1 (and -1 for
        /// imaginary), and each later value is found by stepping the circle radius inward and
        /// rounding the matching value up. Imaginary arrays hold value pairs (v, -v), so they are
        /// twice as long as count.
        /// </summary>
        private double[] ConstructGridValues(double diameter, GridIndex gridIndex)
        {
            // When the Normal source flag is missing for the requested orientation, no generated
            // values are wanted and an empty array is returned.
            if (gridIndex == GridIndex.imag && !m_GridOptionsImg.m_GridSource.HasFlag(GridLineSource.Normal) ||
                gridIndex == GridIndex.real && !m_GridOptionsReal.m_GridSource.HasFlag(GridLineSource.Normal))
            {
                return new double[0];
            }

            // Example: m_iGridDivCount = 4 gives halfCount 2, so real gets count 5 and imaginary
            // gets count 6 with a 12-entry array. A div count of 0 or 1 gives halfCount 0, count 0
            // and an empty array.
            int halfCount = m_iGridDivCount / 2;
            double gridValue = 0;
            double previousValue = 0;
            // The imaginary axis gets one more step than the real axis.
            int extra = gridIndex == GridIndex.imag ? 2 : 1;
            int count = halfCount != 0 ? halfCount * 2 + extra : 0;

            var values = new double[count * (gridIndex == GridIndex.imag ? 2 : 1)];
            for (int i = 0; i < count; i++)
            {
                // The first grid value is fixed at 1, with its mirrored -1 in slot 1 for the
                // imaginary axis.
                if (i == 0)
                {
                    values[0] = 1;
                    if (gridIndex == GridIndex.imag)
                        values[1] = -1;
                }
                else
                {
                    // The first halfCount steps share the radius range above 0.5, and the later
                    // steps share the whole remaining radius.
                    bool innerHalf = i <= halfCount;
                    // Each new radius is derived from the previously rounded value, not from the
                    // raw one, so rounding carries forward into the following steps.
                    double previousRadius = AxisSmithBase.RealCircleRadius(previousValue, 1.0);
                    double remaining = previousRadius;
                    // Example with halfCount 2: for i = 1, steps = 5 and then becomes 3 in the
                    // inner half, so the step is (previousRadius - 0.5) / 3. For i = 3, steps = 3
                    // and the step is previousRadius / 3.
                    double steps = halfCount * 2 + 1 - i + 1;
                    if (innerHalf)
                    {
                        remaining -= 0.5;
                        steps -= halfCount;
                    }
                    double radiusStep = remaining / steps;
                    // Converts the smaller target radius back into a grid value on the unit
                    // circle, before any rounding.
                    double rawValue = AxisSmithBase.RealValueFromRadius(previousRadius - radiusStep, 1);
                    double divider = 0.0;
                    // The divider sets the rounding grain within each decade: a tenth of the
                    // decade up to 1, a fifth up to 2, and a half above that.
                    if (rawValue <= 1)
                    {
                        divider = 10;
                    }
                    else if (rawValue <= 2)
                    {
                        divider = 5;
                    }
                    else if (rawValue <= 5)
                    {
                        divider = 2;
                    }
                    else
                    {
                        divider = 2;
                    }
                    // Examples: 0.37 gives a decade of 0.1 and grain 0.01, so it stays 0.37. 1.43
                    // gives grain 0.2 and rounds up to 1.6. 3.3 gives grain 0.5 and rounds up to
                    // 3.5.
                    double rounding = Math.Pow(10, Math.Floor(Math.Log10(rawValue))) / divider;
                    // Math.Ceiling always rounds up, so a rounded value is never smaller than its
                    // raw value.
                    gridValue = Math.Ceiling(rawValue / rounding) * rounding;
                    previousValue = gridValue;
                    if (gridIndex == GridIndex.imag)
                    {
                        // Positive and negative imaginary values sit next to each other, so entry
                        // i fills indices 2i and 2i+1.
                        values[i * 2    ] = gridValue;
                        values[i * 2 + 1] = -gridValue;
                    }
                    else
                    {
                        values[i] = gridValue;
                    }
                }
            }

            return values;
        }
        #endregion

        /// <summary>
        /// Rebuilds cached grid lines and labels for the current GridType and then the angular
        /// grid. The cached lists are disposed and replaced only when visibility changed or an
        /// axis's settings are dirty; otherwise the existing items are kept.
        /// </summary>
        internal void UpdateRendererItems()
        {
            // A NaN plot width means layout has not produced a size, and the method throws instead
            // of computing a NaN geometry.
            if (double.IsNaN(m_View.mPlotAreaWidth))
            {
                throw new ArgumentException(ChartLocalization.smith11);
            }

            // An invisible axis, or a missing chart, text service or renderer, ends the update
            // without touching the caches or clearing the dirty flags.
            if (!m_bVisible || CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_chart.mTexts) || CheckIfInvalidRefAndComplain(m_chart.m_rd))
            {
                return;
            }

            double plotWidth = m_View.mPlotAreaWidth;
            double plotRadius = plotWidth / 2;

            // Measures a text with the label font before any label is built; the returned bounds
            // are not kept here.
            m_chart.mTexts.Invoke(ChartLocalization.smith13, m_labelsFont);
            RectangleRD plotRect = m_ViewBase.mPlotAreaRect;
            // A plot narrower than one unit has no room for a grid, so nothing is rebuilt and
            // mVisibilityChanged stays set.
            if (plotWidth < 1)
            { return; }

            if (m_bAngularAxisCircleVisible)
            {
                PointFloat[] circlePoints = null;
                RectangleRD circleBounds = new RectangleRD();
                double thickness = m_iAxisThickness;
                // The ring is drawn around mCenter at half the plot width plus the axis thickness,
                // so it sits just outside the plot circle. Its polyline is reused through
                // mPolylineRangeRing.
                m_chart.m_rd.UpdateArcByCenterAndRadius(mCenter, 0.0, 2 * Math.PI, 0.0, 0.0, (plotWidth / 2) + thickness, mAxisColor, mAxisColor, m_iAxisThickness, ref circlePoints, ref circleBounds, ref mPolylineRangeRing);
            }
            double[] realValues = null;
            double[] imagValues = null;
            PointFloat[] realPoints = null;
            PointFloat[] imagPoints = null;

            switch (GridType)
            {
                case GridTypeSmith.CustomGridOptions:
                    // In this mode a change to either axis rebuilds both axes, because one
                    // GridInfo list from Styles holds lines of both orientations.
                    if (mVisibilityChanged || m_GridOptionsReal.m_bIsGridlineSettingsDirty || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                    {
                        mRealGridLines.DisposeAllAndClear();
                        mImgGridValArrays.DisposeAllAndClear();
                        mImagGridLines.DisposeAllAndClear();
                        mImagGridValArrays.DisposeAllAndClear();
                        // These two shared styles apply to every grid line that has no
                        // GridOptionsRtOriginal, and both are disposed after the loop.
                        var realLineStyle = new LineStyle(null)
                        {
                            mPenLineColor                   = m_GridOptionsReal.mPenLineColor,
                            m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA,
                            m_enumPattern                   = m_GridOptionsReal.m_enumPattern,
                            m_iPatternScale                 = m_GridOptionsReal.m_iPatternScale,
                            m_dWidth                        = m_GridOptionsReal.m_dLineWidth,
                        };
                        var imagLineStyle = new LineStyle(null)
                        {
                            mPenLineColor                   = m_GridOptionsImg.mPenLineColor,
                            m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA,
                            m_enumPattern                   = m_GridOptionsImg.m_enumPattern,
                            m_iPatternScale                 = m_GridOptionsImg.m_iPatternScale,
                            m_dWidth                        = m_GridOptionsImg.m_dLineWidth,
                        };

                        // The Styles object is filled with the current radius, reference value,
                        // spacing and limit settings before GenerateGrid so the grid matches this
                        // layout.
                        Styles styles = mStyles;
                        styles.mRadius = plotRadius;
                        styles.mRefValue = m_dRefValue;
                        styles.mGridSpacing = GridDivSpacing;
                        styles.mLimitFactor = m_limitFactor;
                        styles.mLimitInc = m_limitInc;
                        styles.mLimitSkip = (int)m_limitSkip;
                        // When the grid may not extend outside, Styles is asked to draw the
                        // bounding circle; signed values are shown unless absolute values are
                        // requested.
                        styles.mDrawCircle = !m_bDrawGridOutside;
                        styles.mShowSignedValues = !ShowAbsoluteValues;
                        styles.mDrawingCustomGridLines = true;
                        styles.GenerateGrid(plotRect);

                        // Order of entries decides drawing order: generated real lines, custom
                        // real lines, generated imaginary lines, then custom imaginary lines, each
                        // only when its axis is visible and its source flag is set.
                        var gridInfos = new GridInfoCollection();
                        if (m_GridOptionsReal.Visible)
                        {
                            if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Normal))
                            {
                                // Index 0 of mGridInfos holds the generated real lines and index 1
                                // the imaginary ones.
                                gridInfos.AddList(styles.mGridInfos[0]);
                            }
                            
                            if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Custom))
                            {
                                gridInfos.AddList(styles.GenerateExtraGridInfos(GridLineType.Real, plotRect));
                            }
                        }
                        if (m_GridOptionsImg.Visible)
                        {
                            if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Normal))
                            {
                                gridInfos.AddList(styles.mGridInfos[1]);
                            }
                            if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Custom))
                            {
                                gridInfos.AddList(styles.GenerateExtraGridInfos(GridLineType.Imaginary, plotRect));
                            }
                        }
                        PolylineCacheItem gridLine = null;
                        RendererText gridLabel = null;
                        var lines = new List<PolylineCacheItem>();
                        var labels = new List<RendererText>();
                        GridOptionsSmith gridOptions = null;
                        foreach (GridInfo gridInfo in gridInfos)
                        {
                            if (gridInfo.mVisible)
                            {
                                // Hidden GridInfo entries are skipped entirely. For visible ones,
                                // the options of the matching orientation decide whether a label
                                // is made and supply its default text color.
                                gridOptions = gridInfo.mOrientation == GridLineType.Imaginary ? m_GridOptionsImg : m_GridOptionsReal;

                                LineStyle lineStyle;
                                ColorRD textColor;
                                // An entry with its own original options gets a dedicated style
                                // and text color built from those options; other entries use the
                                // shared style of their orientation.
                                if (gridInfo.GridOptionsRtOriginal != null)
                                {
                                    GridOptionsRound originalOptions = gridInfo.GridOptionsRtOriginal;
                                    lineStyle = new LineStyle(null) {
                                        mPenLineColor                   = originalOptions.mPenLineColor,
                                        m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA,
                                        m_enumPattern                   = originalOptions.m_enumPattern,
                                        m_iPatternScale                 = originalOptions.m_iPatternScale,
                                        m_dWidth                        = originalOptions.m_dLineWidth,
                                    };
                                    textColor = gridInfo.GridOptionsRtOriginal.m_ColorText;
                                }
                                else
                                {
                                    lineStyle = (gridInfo.mOrientation == GridLineType.Imaginary ? imagLineStyle : realLineStyle);
                                    textColor = gridOptions.m_ColorText;
                                }

                                gridLine = CreateGridLineItem(gridInfo, lineStyle);

                                // A label is created only when the orientation's options have
                                // labels switched on; CreateGridLabel can still return null.
                                gridLabel = gridOptions.LabelsVisible ? CreateGridLabel(gridInfo, m_labelsFont, textColor, plotRect) : null;

                                if (gridLine != null)
                                {
                                    lines.Add(gridLine);
                                }

                                if (gridLabel != null)
                                {
                                    labels.Add(gridLabel);
                                }

                                // Only the per-entry style built above is disposed here; the
                                // shared real and imaginary styles stay alive until the loop ends.
                                if (gridInfo.GridOptionsRtOriginal != null)
                                {
                                    lineStyle.Dispose();
                                }
                            }
                        }
                        realLineStyle.Dispose();
                        imagLineStyle.Dispose();

                        // Clearing both dirty flags means the next update reuses these lists until
                        // a setting or visibility changes again.
                        m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                        m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;

                        // The new lists replace the caches; labels from both orientations are
                        // stored in mImgGridValArrays in this mode.
                        mRealGridLines = lines;
                        mImgGridValArrays = labels;
                    }
                    break;
                case GridTypeSmith.DivCount:

                    // In this mode each axis is rebuilt on its own, so a change to the real
                    // options leaves the imaginary cache untouched.
                    if (mVisibilityChanged || m_GridOptionsReal.m_bIsGridlineSettingsDirty)
                    {
                        mRealGridLines.DisposeAllAndClear();
                        // mImgGridValArrays is checked for null here before it is cleared.
                        if (mImgGridValArrays != null)
                        mImgGridValArrays.DisposeAllAndClear();
                        if (m_GridOptionsReal.m_bVisible)
                        {
                            var lineStyle = new LineStyle(null);
                            lineStyle.mPenLineColor = m_GridOptionsReal.mPenLineColor;
                            lineStyle.m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA;
                            lineStyle.m_enumPattern = m_GridOptionsReal.m_enumPattern;
                            lineStyle.m_iPatternScale = m_GridOptionsReal.m_iPatternScale;
                            lineStyle.m_dWidth = m_GridOptionsReal.m_dLineWidth;

                            // Fills mRealGridLines and mImgGridValArrays with new lists and puts
                            // the circle radii and centers into realValues and realPoints.
                            DrawGridsAndLabels(GridIndex.real, lineStyle, m_labelsFont, m_GridOptionsReal.m_ColorText, plotRect, plotRadius, out mRealGridLines, out mImgGridValArrays, ref realValues, out realPoints);
                            lineStyle.Dispose();
                            lineStyle = null;
                        }
                        // The flag is cleared even when the real grid is hidden, so the lists
                        // emptied above stay empty until the next change.
                        m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                    }

                    if (mVisibilityChanged || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                    {
                        mImagGridLines.DisposeAllAndClear();
                        mImagGridValArrays.DisposeAllAndClear();
                        if (m_GridOptionsImg.m_bVisible)
                        {
                            var lineStyle = new LineStyle(null);                
                            lineStyle.m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA;
                            lineStyle.mPenLineColor = m_GridOptionsImg.mPenLineColor;
                            lineStyle.m_enumPattern = m_GridOptionsImg.m_enumPattern;
                            lineStyle.m_iPatternScale = m_GridOptionsImg.m_iPatternScale;
                            lineStyle.m_dWidth = m_GridOptionsImg.m_dLineWidth;
                            // Replaces the imaginary caches; the style is disposed right after
                            // drawing.
                            DrawGridsAndLabels(GridIndex.imag, lineStyle, m_labelsFont, m_GridOptionsImg.m_ColorText, plotRect, plotRadius, out mImagGridLines, out mImagGridValArrays, ref imagValues, out imagPoints);
                            lineStyle.Dispose();
                            lineStyle = null;
                        }
                        m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
                    }
                    break;
                default:
                    // Any grid type other than the two handled modes throws.
                    throw new NotImplementedException(ChartLocalization.smith12);
            }

            // The angular grid is rebuilt on every update that gets this far, whether or not the
            // circle grids were rebuilt.
            RebuildAngularGrid();
            mVisibilityChanged = false;
        }

        /// <summary>
        /// Turns one GridInfo circle into a polyline item. The center is mapped from chart values
        /// to screen coordinates, the radius is scaled by the entry's scale, and the start and end
        /// angles are converted from degrees to radians.
        /// </summary>
        internal PolylineCacheItem CreateGridLineItem(GridInfo gridInfo, LineStyle lineStyle)
        {
            PointFloat center = Logic.Convert(m_View.UCValueToCoord(Logic.Convert(gridInfo.mCircle.mCenter), false));
            // The product may be negative; the absolute value is passed to the renderer so the arc
            // is always drawn with a positive radius.
            double radius = gridInfo.mCircle.mRadius * gridInfo.mScale.mRadius;
            PointFloat[] points = null;
            RectangleRD pointsBounds = new RectangleRD();

            PolylineCacheItem item = null;
            m_chart.m_rd.UpdatePolylineArrayByCenterAndRadius(center, ChartExtensions.DegToRad(gridInfo.mCircle.mStartAngle),
                ChartExtensions.DegToRad(gridInfo.mCircle.mEndAngle), 0.0, 0.0, Math.Abs(radius), lineStyle.mPenLineColor, lineStyle.mPenLineColor, lineStyle.m_dWidth, false, Logic.Convert(lineStyle.Pattern), lineStyle.PatternScale, ref points, ref pointsBounds, ref item);

            return item;
        }



        /// <summary>
        /// Builds extra midpoints between neighbouring points of a grid of pointCount-wide rows,
        /// taking two rows per source row and picking neighbours by column position. The output
        /// array is sized for capacity squared points and is shrunk to the number actually written.
        /// </summary>
        private void SubdividePolyline(PointFloat[] drawPos, ref float[] xValues, ref float[] yValues, float maxDistance, int pointCount, out PointFloat[] result)
        {
            // Example: pointCount 4 gives capacity 64 for the coordinate arrays and room for 4096
            // result points.
            int capacity = pointCount * pointCount * pointCount;
            int sourceIndex = 0;

            result = new PointFloat[capacity * capacity];

            xValues = new float[capacity];
            yValues = new float[capacity];

            int resultCount = 0;
            // Runs (pointCount - 1) * 2 passes over pointCount columns, and sourceIndex advances
            // once per column.
            for (int row = 0; row < (pointCount - 1) * 2; row++)
            {
                for (int column = 0; column < pointCount; column++)
                {
                    if (column == 0)
                    {
                        SubdivideSegment(drawPos[(row + 1) * pointCount], drawPos[row * pointCount + 2], maxDistance, ref resultCount, ref result);
                        sourceIndex += 1;
                    }
                    else if (column == pointCount / 2 - 1 || column == pointCount / 2)
                    {
                        SubdivideSegment(drawPos[sourceIndex + 1], drawPos[row * pointCount + 1], maxDistance, ref resultCount, ref result);
                        sourceIndex += 1;
                    }
                    else if (column == pointCount - 1)
                    {
                        // The last column compares against drawPos[0], and at most one midpoint is
                        // added for that pair.
                        if (Norm2(drawPos[sourceIndex], drawPos[0]) >= maxDistance)
                        {
                            result[resultCount++] = new PointFloat((float)((drawPos[sourceIndex].X + drawPos[0].X) / 2f), (float)((drawPos[sourceIndex].Y + drawPos[0].Y) / 2f));
                        }
                        sourceIndex += 1;
                    }
                    else if (column > pointCount / 2 && column < pointCount - 1)
                    {
                        SubdivideSegment(drawPos[sourceIndex + 1], drawPos[sourceIndex], maxDistance, ref resultCount, ref result);
                        sourceIndex += 1;
                    }
                    else
                    {
                        SubdivideSegment(drawPos[sourceIndex + 1], drawPos[sourceIndex + 2], maxDistance, ref resultCount, ref result);
                        sourceIndex += 1;
                    }
                }
            }

            // Trims the buffer to the points written, because the capacity is a generous upper
            // bound.
            if (sourceIndex != resultCount)
            {
                Array.Resize(ref result, resultCount);
            }
        }

        /// <summary>
        /// Returns the squared distance, so callers compare it against squared thresholds. Example:
        /// (0,0) to (3,4) gives 25.
        /// </summary>
        private float Norm2(PointFloat start, PointFloat end)
        { return (float)((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y)); }

        /// <summary>
        /// Recursively adds midpoints in pre-order while the squared length exceeds maxDistance.
        /// Example: (0,0) to (3,4) with limit 4 writes (1.5,2), then (0.75,1), then (2.25,3); the
        /// quarter segments have squared length 1.5625 and stop.
        /// </summary>
        private void SubdivideSegment(PointFloat start, PointFloat end, float maxDistance, ref int resultCount, ref PointFloat[] result)
        {
            if (Norm2(start, end) > maxDistance)
            {
                PointFloat mid = new PointFloat((end.X + start.X) / 2f, (end.Y + start.Y) / 2f);
                result[resultCount++] = mid;
                SubdivideSegment(start, mid, maxDistance, ref resultCount, ref result);
                SubdivideSegment(mid, end, maxDistance, ref resultCount, ref result);
            }
        }



        /// <summary>
        /// Wraps the single-value DrawGridsAndLabels. It passes through the line, the circle radius
        /// and the circle center, reports no label and always returns true.
        /// </summary>
        internal bool DrawGridLine(double value, GridIndex gridIndex, LineStyle gridLineStyle, FontInfo font, ColorRD labelTextColor, RectangleRD bounds, double radius, out PolylineCacheItem line, out RendererText label, ref double outValue, out PointFloat point)
        {
            double circleRadius = 0;
            PolylineCacheItem drawnLine;
            RendererText drawnLabel;
            PointFloat drawnPoint;
            DrawGridsAndLabels(value, gridIndex, gridLineStyle, font, labelTextColor, bounds, radius, out drawnLine, out drawnLabel, ref circleRadius, out drawnPoint);
            line = drawnLine;
            label = null;
            outValue = circleRadius;
            point = drawnPoint;
            return true;
        }

        /// <summary>
        /// Draws one grid circle for a real or imaginary value and, when labels are on, builds its
        /// rotated label. Through outSingleValue and point it returns the absolute circle radius
        /// and the circle center; it returns false only for a NaN value.
        /// </summary>
        private bool DrawGridsAndLabels(double value, GridIndex gridIndex, LineStyle lineStyle, FontInfo font, ColorRD labelTextColor, RectangleRD bounds, double radius, out PolylineCacheItem myLine, out RendererText labelOut, ref double outSingleValue, out PointFloat point)
        {
            labelOut = null;
            myLine = null;
            outSingleValue = 0;
            point = new PointFloat();
            // Vector (radius, 0), used as the rightmost point of the plot circle relative to its
            // center when clipping imaginary arcs.
            var plotRadius = new PointFloat(1f, 0f) * (float)radius;
            if (double.IsNaN(value))
            {
                return false;
            }

            PointFloat circleCenter;
            double circleRadius;
            ChartingMVVM.PointFloat gammaPoint;
            double endAngle = 360;
            double startAngle = 0;
            GridOptionsSmith gridOptions;

            // A real circle's center is moved left by its own radius from the right edge, so every
            // real circle touches the point (mCenter.X + radius, mCenter.Y).
            if (gridIndex == GridIndex.real)
            {
                circleRadius = AxisSmithBase.RealCircleRadius(value, radius);
                circleCenter = new PointFloat((float)(mCenter.X + radius - circleRadius), mCenter.Y);
                gammaPoint = SmithToGamma(new PointSmith(value, 0d, false, null)) * (float)radius;
                outSingleValue = circleRadius;
                point = circleCenter;
                gridOptions = m_GridOptionsReal;
            }
            else
            {
                // An imaginary circle is centered straight above or below the right edge point;
                // the sign of circleRadius picks the side, and the reported value is made
                // positive.
                circleRadius = AxisSmithBase.ImagCircleRadius(value, 1) * radius;
                circleCenter = new PointFloat((float)(mCenter.X + radius), (float)(mCenter.Y - circleRadius));

                if (circleRadius < 0)
                {
                    outSingleValue = -1 * circleRadius;
                }
                else
                {
                    outSingleValue = circleRadius;
                }
                point = circleCenter;
                // The label anchor is the value's point on the outer circle, scaled from unit size
                // to the plot radius.
                gammaPoint = SmithToGamma(new PointSmith(0.0, -value, null)) * (float)radius;
                // Without outside drawing, the arc is cut so only the part inside the plot circle
                // is drawn. Example: an end angle of -30 with gamma Y above zero becomes start 90
                // and end 330. An end angle of 30 otherwise becomes start -330 and end -90, which
                // the modulo keeps as they are.
                if (!m_bDrawGridOutside)
                {
                    endAngle = ChartExtensions.RadToDeg(Math.Atan2(-1f * gammaPoint.Y - circleRadius, (double)(gammaPoint.X - plotRadius.X)));
                    if (gammaPoint.Y > 0f)
                    {
                        endAngle += 360;
                        startAngle = 90;
                    }
                    else
                    {
                        startAngle = endAngle - 360;
                        endAngle = -90;
                    }
                    endAngle %= 360;
                    startAngle %= 360;
                }
                gridOptions = m_GridOptionsImg;
            }

            var visible = gridOptions.m_bLabelsVisible;
            var labelText = "";
            PointFloat labelPosition = new PointFloat();
            double textAngle = 0;
            RectangleRD labelRect = new RectangleRD();

            if (visible)
            {
                PointFloat gammaPosition = Logic.ToRD(gammaPoint) + mCenter;
                double polarAngle = 0;
                labelPosition = gammaPosition;

                // Absolute display takes AbsReal of the value, so mirrored imaginary lines can
                // show the same text.
                double shownValue = m_bShowAbsValues ? AbsReal(value) : value;
                labelText = shownValue.ToString(ChartLocalization.smith17);

                // When auto formatting is off, the text goes through AxisEventToString with real
                // or imaginary event args, and whatever string the handler leaves in the args
                // becomes the label.
                if (!m_bAutoFormatLabels)
                {
                    if (gridIndex == GridIndex.imag)
                    {
                        var imgArgs = new SupplyCustomImgStringEventArgs(shownValue, this);
                        imgArgs.ImgValueAsString = labelText;
                        AxisEventToString(this, imgArgs);
                        labelText = imgArgs.ImgValueAsString;
                    }
                    else if (gridIndex == GridIndex.real)
                    {
                        var realArgs = new SupplyCustomRealStringEventArgs(shownValue, this);
                        realArgs.RealValueAsString = labelText;
                        AxisEventToString(this, realArgs);
                        labelText = realArgs.RealValueAsString;
                    }
                }

                RectangleRD textBounds = m_chart.mTexts.Invoke(labelText, font);

                if (gridIndex == GridIndex.real)
                {
                    // Real labels are turned 90 degrees and placed above the axis by their width
                    // plus the axis line height, centered on the anchor's X.
                    labelRect = new RectangleRD(gammaPosition.X - (textBounds.Height / 2f), gammaPosition.Y - textBounds.Width - mAxisLine.Height, textBounds.Height, textBounds.Width);
                    polarAngle = 0;
                    textAngle = 90;
                }
                else
                {
                    // The angle of the anchor seen from the imaginary circle's center gives the
                    // text rotation. Example: polar 45 gives text -45 and polar -60 gives text 30,
                    // so text runs along the circle.
                    polarAngle = ChartExtensions.RadToDeg(Math.Atan2((-1 * circleRadius) - (gammaPosition.Y - mCenter.Y), gammaPosition.X - mCenter.X - radius));
                    textAngle = polarAngle + (90 * (polarAngle > 0 ? -1 : 1));
                    labelRect = m_chart.m_rd.GetRotatedBounds(textBounds.Size, textAngle, new PointFloat(0.5f, 0.5f), labelPosition);

                    // Moves the label out from the circle by half its rotated extent, on the side
                    // matching the sign of gamma Y.
                    double offset = (Logic.GetExtent(labelRect) / 2f).ToDouble();
                    double sign = gammaPoint.Y > 0f ? 1 : -1;
                    labelPosition.X += (float)(offset * Math.Sin(ChartExtensions.DegToRad(polarAngle)) * sign);
                    labelPosition.Y += (float)(offset * Math.Cos(ChartExtensions.DegToRad(polarAngle)) * sign);

                    labelRect = Logic.PositionAtPoint(labelRect, labelPosition);
                }

                labelPosition = Logic.GetCenter(labelRect);

                // A label falling outside the bounds is moved to the nearest point where the
                // circle crosses the bounds shrunk by the text's largest side, then rotated again
                // for its new place. It is kept only if its center stays inside the plot circle.
                if (!bounds.ContainsRectangle(labelRect))
                {
                    labelPosition = Logic.ClosestPoint(Logic.IntersectCircle(Logic.Deflate(bounds, Logic.GetLargestSide(textBounds).ToDouble()), circleCenter, Math.Abs(circleRadius)), labelPosition);

                    polarAngle = ChartExtensions.RadToDeg(Math.Atan2((double)(-1f * (labelPosition.Y - circleCenter.Y)), (double)(labelPosition.X - circleCenter.X)));
                    textAngle = polarAngle + (90 * (polarAngle > 0 ? -1 : 1));

                    labelRect = m_chart.m_rd.GetRotatedBounds(textBounds.Size, textAngle, new PointFloat(0.5f, 0.5f), labelPosition);
                    labelPosition = Logic.GetCenter(labelRect);

                    visible = labelPosition.DistanceSquared(mCenter) < Math.Pow(radius, 2);
                }
            }

            PointFloat[] drawPos = null;
            RectangleRD drawBounds = new RectangleRD();
            // The arc is drawn whether or not the label is shown; myLine is filled through the ref
            // argument.
            m_chart.m_rd.UpdatePolylineArrayByCenterAndRadius(circleCenter, ChartExtensions.DegToRad(startAngle), ChartExtensions.DegToRad(endAngle), 0.0, 0.0, Math.Abs(circleRadius), lineStyle.mPenLineColor, lineStyle.mPenLineColor, lineStyle.m_dWidth, false, Logic.Convert(lineStyle.Pattern), lineStyle.m_iPatternScale, ref drawPos, ref drawBounds, ref myLine);

            if (visible)
            {
                // labelRect is replaced by fresh text measurement before being passed by ref into
                // RendererText.
                labelRect = m_chart.mTexts.Invoke(labelText, font);

                labelOut = new RendererText(
                    m_AngularTickStyle               ,
                    null                             ,
                    labelText                        ,
                    labelPosition                    ,
                    Logic.GetFont(m_labelsFont)      ,
                    labelTextColor                   ,
                    TextAlign.Center                 ,
                    TextAlign.Center                 ,
                    textAngle                        ,
                    ref labelRect);
            }
            return true;
        }


        /// <summary>
        /// Draws a whole axis: generated values from ConstructGridValues first, then every custom
        /// extra line when the Custom source flag is set and the list exists. Each entry fills
        /// outVals and points at its own index with its circle radius and center.
        /// </summary>
        private bool DrawGridsAndLabels(GridIndex iAxis, LineStyle gridLineStyle, FontInfo font, ColorRD labelTextColor, RectangleRD bounds, double radius, out List<PolylineCacheItem> retListLines, out List<RendererText> retListTexts, ref double[] outVals, out PointFloat[] points)
        {

            // A non-finite radius would make every circle invalid, so it throws before any list is
            // built.
            if (double.IsInfinity(radius) || double.IsNaN(radius))
            {
                throw new ArgumentException(ChartLocalization.smith23);
            }

            // For an unknown axis the lists are empty and false is returned; outVals is left as
            // the caller passed it.
            if (iAxis == GridIndex.unknown)
            {
                retListLines = new List<PolylineCacheItem>();
                retListTexts = new List<RendererText>();
                points = new PointFloat[] { };
                return false;
            }

            double[] valsToDraw = ConstructGridValues(radius * 2, iAxis);

            int number = valsToDraw.Length;
            GridOptionsSmith gridOptions = iAxis == GridIndex.real ? m_GridOptionsReal : m_GridOptionsImg;
            int gridExtraLinesLength = gridOptions.m_GridSource.HasFlag(GridLineSource.Custom) && gridOptions.CustomGridLines != null ? gridOptions.CustomGridLines.Count : 0;
            // Example: 12 generated imaginary values plus 3 custom lines give 15 slots in outVals
            // and points.
            int totalCount = number + gridExtraLinesLength;

            retListLines = new List<PolylineCacheItem>();
            retListTexts = new List<RendererText>();
            outVals = new double[totalCount];
            points = new PointFloat[totalCount];
            PolylineCacheItem line;
            RendererText label;
            double gridValue;

            for (int i = 0; i < totalCount; i++)
            {
                bool res = false;
                if (i < number)
                {
                    gridValue = valsToDraw[i];
                    res = DrawGridsAndLabels(gridValue, iAxis, gridLineStyle, font, labelTextColor, bounds, radius, out line, out label, ref outVals[i], out points[i]);
                }
                else
                {
                    GridOptionsSmithExtraLine extraLine = gridOptions.CustomGridLines[i - number];
                    // A custom line's value is passed through NormReal, and the line gets its own
                    // style and uses its own text color for the label.
                    gridValue = NormReal(extraLine.Value);
                    var lineColor = extraLine.m_ColorText;
                    var lineStyle = new LineStyle(null)
                    {
                        mPenLineColor                   = extraLine.mPenLineColor,
                        m_enumPattern                   = extraLine.m_enumPattern,
                        m_iPatternScale                 = extraLine.m_iPatternScale,
                        m_dWidth                        = extraLine.m_dLineWidth,
                        m_enumPlotAreaColorMarkingStyle = PlotAreaColorMarkingStyle.NA 
                    };
                    res = DrawGridsAndLabels(gridValue, iAxis, lineStyle, font, lineColor, bounds, radius, out line, out label, ref outVals[i], out points[i]);
                }

                // Only a true result adds items, so a NaN grid value leaves a default entry in
                // outVals and points with no line or label.
                if (res)
                {
                    if (line != null) retListLines.Add(line);
                    if (label != null) retListTexts.Add(label);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the label for one GridInfo, or null when the entry is hidden, its scale is not
        /// finite, its charted value is NaN, or the final position falls outside the plot circle.
        /// </summary>
        private RendererText CreateGridLabel(GridInfo gridInfo, FontInfo font, ColorRD labelTextColor, RectangleRD bounds)
        {
            if (!gridInfo.mVisible) return null;
            if (double.IsInfinity(gridInfo.mScale.mRadius) || double.IsNaN(gridInfo.mScale.mRadius)) return null;
            double chartedValue = gridInfo.mChartedValue;
            if (double.IsNaN(chartedValue)) return null;
            string labelText = gridInfo.mText;

            double shownValue = m_bShowAbsValues ? AbsReal(chartedValue) : chartedValue;

            // The entry's own text wins; only a null or empty text falls back to the formatted
            // value.
            if (string.IsNullOrEmpty(labelText))
            {
                labelText = shownValue.ToString(ChartLocalization.smith18);
            }

            // As in the drawing path, turning off auto formatting lets AxisEventToString replace
            // the text through the event args.
            if (!m_bAutoFormatLabels)
            {
                if (gridInfo.mOrientation == GridLineType.Imaginary)
                {
                    var imgArgs = new SupplyCustomImgStringEventArgs(shownValue, this);
                    imgArgs.ImgValueAsString = labelText;
                    AxisEventToString(this, imgArgs);
                    labelText = imgArgs.ImgValueAsString;
                }
                else
                {
                    var realArgs = new SupplyCustomRealStringEventArgs(shownValue, this);
                    realArgs.RealValueAsString = labelText;
                    AxisEventToString(this, realArgs);
                    labelText = realArgs.RealValueAsString;
                }
            }

            double radius = gridInfo.mScale.mRadius;
            double circleRadius = gridInfo.mCircle.mRadius * radius;
            // Both the label point and the circle center are converted from chart values to screen
            // coordinates before any angle is measured.
            PointFloat labelPosition = m_View.GetValueAsCoordinate(gridInfo.mLabelPoint, false);
            PointFloat circleCenter = m_View.GetValueAsCoordinate(gridInfo.mCircle.mCenter, false);
            bool visible = true;

            RendererText label = null;
            RectangleRD textBounds = m_chart.mTexts.Invoke(labelText, font);
            RectangleRD labelRect;
            double polarAngle;
            double textAngle;

            if (gridInfo.mOrientation == GridLineType.Real)
            {
                labelRect = new RectangleRD(labelPosition.X - textBounds.Height / 2f, labelPosition.Y - textBounds.Width - mAxisLine.Height, textBounds.Height, textBounds.Width);
                polarAngle = 0;
                textAngle = 90;
            }
            else
            {
                polarAngle = ChartExtensions.RadToDeg(Math.Atan2(-1 * circleRadius - (labelPosition.Y - mCenter.Y), labelPosition.X - mCenter.X - radius));
                textAngle = polarAngle + (90 * (polarAngle > 0 ? -1 : 1));
                labelRect = m_chart.m_rd.GetRotatedBounds(textBounds.Size, textAngle, new PointFloat(0.5f, 0.5f), labelPosition);

                double offset = (Logic.GetExtent(labelRect) / 2f).ToDouble();
                // The outward side is chosen by the entry's direction: a negative Y moves the
                // label along the positive offset.
                double sign = gridInfo.mDirection.Y < 0f ? 1 : -1;
                labelPosition.X += (float)(offset * Math.Sin(ChartExtensions.DegToRad(polarAngle)) * sign);
                labelPosition.Y += (float)(offset * Math.Cos(ChartExtensions.DegToRad(polarAngle)) * sign);
                labelRect = Logic.PositionAtPoint(labelRect, labelPosition);
            }

            labelPosition = Logic.GetCenter(labelRect);

            if (!bounds.ContainsRectangle(labelRect))
            {
                labelPosition = Logic.ClosestPoint(Logic.IntersectCircle(Logic.Deflate(bounds, Logic.GetLargestSide(textBounds).ToDouble()), circleCenter, Math.Abs(circleRadius)), labelPosition);
                // After clamping, the text angle is taken from AngleTo from the circle center,
                // negated to match the sign used above.
                polarAngle = ChartExtensions.RadToDeg(circleCenter.AngleTo(labelPosition, false)) * -1;
                textAngle = polarAngle + (90 * (polarAngle > 0 ? -1 : 1));
                visible = labelPosition.DistanceSquared(mCenter) < Math.Pow(radius, 2);
                // The rotated bounds are recomputed only for a label that stays visible, since a
                // hidden one is dropped.
                if (visible)
                {
                    labelRect = m_chart.m_rd.GetRotatedBounds(textBounds.Size, textAngle, new PointFloat(0.5f, 0.5f), labelPosition);
                    labelPosition = Logic.GetCenter(labelRect);
                }
            }

            if (visible)
            {
                m_chart.mTexts.Invoke(labelText, font);

                label = new RendererText(
                    gridInfo                    ,
                    null                        ,
                    labelText                   ,
                    labelPosition               ,
                    Logic.GetFont(m_labelsFont) ,
                    labelTextColor              ,
                    TextAlign.Center            ,
                    TextAlign.Center            ,
                    textAngle                   ,
                    ref labelRect);
            }

            return label;
        }

        /// <summary>
        /// Draws a solid line at once and disposes the polyline item right after drawing, so
        /// nothing is cached.
        /// </summary>
        void DrawLine(PointFloat start, PointFloat end, ColorRD color)
        {
            var line = CreateLine(start, end, color);
            m_View.m_chart.m_rd.DrawPolyLine(line);
            line.Dispose();
        }

        PolylineCacheItem CreateLine(PointFloat start, PointFloat end, ColorRD color)
        {
            var points = new PointFloat[] { start, end };

            // The line width is fixed at 5 and solid, whatever the axis style settings are.
            return m_View.m_chart.m_rd.CreatePolyLine(points, false, 5f, LineType2D.Solid, 1, LineEndStyle.None, color.ToUInt(), PlotAreaColorMarkingStyle.NA, false, false, true);
        }

        /// <summary>
        /// Lays out the horizontal real axis across the plot's effective width, its arrow nib at
        /// the right end and a fresh axis polyline. It returns early for a missing chart or view,
        /// an invisible axis or a width below one unit.
        /// </summary>
        internal virtual void UpdateRendererRanges()
        {
            if (CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_View))
            {
                return;
            }

            m_chart.mTexts.Invoke(ChartLocalization.ledge36, m_labelsFont);

            double plotWidth = mPlotAreaWidthEffective;

            if (!m_bVisible || plotWidth < 1)
            {
                return;
            }

            PointFloat[] axisPoints = new PointFloat[2];

            double axisLength = plotWidth;
            // Rotation is zero, so both Rotate calls leave their points where they are and the nib
            // angle stays 0 degrees.
            double rotation = 0.0;

            axisPoints[0] = new PointFloat((float)(mCenter.X - axisLength / 2), (float)mCenter.Y);
            axisPoints[1] = new PointFloat((float)(mCenter.X + axisLength / 2), (float)mCenter.Y);

            // The rectangle's X is axisPoints[0].X plus half the length, which equals mCenter.X;
            // its height is the axis thickness. Label placement adds this height above the axis.
            mAxisLine = new RectangleRD(axisPoints[0].X + (float)axisLength / 2f, axisPoints[0].Y, (float)axisLength, (float)m_iAxisThickness);
            PointFloat axisLocation = new PointFloat(mAxisLine.X, mAxisLine.Y);
            AxisRoundBase.Rotate(mCenter, ref axisLocation, rotation);
            mAxisLine.Location = new PointFloat(axisLocation.X, axisLocation.Y);
            float nibWidth = (float)m_scaleNib.m_size.m_dWidth;
            float nibHeight = (float)m_scaleNib.m_size.m_dHeight;
            // Centers the nib horizontally on the right end point and lowers it by half its height
            // less 2.
            PointFloat nibLocation = new PointFloat(axisPoints[1].X - nibWidth / 2f, axisPoints[1].Y + nibHeight / 2f - 2f);
            AxisRoundBase.Rotate(mCenter, ref nibLocation, rotation);
            mAxisArrowHead = new RectangleRD(nibLocation.X, nibLocation.Y, nibWidth, nibHeight);
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(rotation);

            // The previous axis polyline is disposed before being replaced so repeated layout
            // passes do not keep old items.
            Logic.DisposeIfNotNull(mPolylineAxis);
            mPolylineAxis = m_chart.m_rd.CreatePolyLine(axisPoints, true, (float)m_iAxisThickness, LineType2D.Solid, 1, LineEndStyle.Arrow, mAxisColor.ToUInt(), PlotAreaColorMarkingStyle.NA, true, false, true);

            bShowDial = false;
        }

        /// <summary>
        /// Chooses a number format for a value from its power of ten, a tick step inc, and the
        /// global real range. Wide ranges get a format that is refined until neighbouring ticks
        /// print differently; small or negative-exponent values get a fixed format plus one smith10
        /// piece per digit.
        /// </summary>
        string LogGridToLabel(double val)
        {
            double logValue = Math.Log10(val);
            double inc = logValue / 10;
            // The cast truncates toward zero. Example: 250 gives log 2.39 and num 2, while 0.05
            // gives log -1.30 and num -1, which the sign flip then makes 1.
            int num = (int)logValue;
            double number = Math.Pow(10, num - 1);
            bool negative = num < 0;
            if (negative)
            {
                num = -num;
            }

            string format = ChartLocalization.smith10;

            int i = 0;
            // The loop multiplies number by 10^i each pass, so it grows fast. Example for 0.05:
            // number 0.01, then 0.1, where 0.05 is not below 0.05 and so inc becomes 0.1.
            while (true)
            {
                number = Math.Pow(10, i) * number;
                if (val < number)
                {
                    if (val < (number * 0.1)) { inc = (number * 0.1); break; }
                    if (val < number * 0.2) { inc = ((number) * 0.2); break; }
                    if (val < number * 0.5) { inc = ((number) * 0.5); break; }
                    if (val < number * 1) { inc = ((number) * 1); }
                    break;
                }
                i++;
            }

            // Values under 1 get one more digit. Example: 0.05 ends with num 2, so two smith10
            // pieces are added below.
            if (val < 1) { num = num + 1; }
            double rightLog = Math.Log10(Math.Abs(AxisSmithBase.m_dMinRealVal));
            double leftLog = Math.Log10(Math.Abs(AxisSmithBase.m_dMaxRealVal));
            // The wide-range branch is taken when the value's exponent or either end of the real
            // range reaches six decades.
            if (6 <= num || 6 <= rightLog || 6 <= leftLog)
            {
                format = ChartLocalization.ivmsz;
                // Snaps the first tick to a multiple of inc above the range minimum, and gid
                // becomes the last tick after div whole steps.
                double min = (AxisSmithBase.m_dMinRealVal + inc) - (AxisSmithBase.m_dMinRealVal + inc) % inc;

                var div = (int)((AxisSmithBase.m_dMaxRealVal - AxisSmithBase.m_dMinRealVal) / inc);
                var gid = min + div * inc;
                var x1 = min.ToString(format);
                var x2 = (min + inc).ToString(format);
                var x3 = gid.ToString(format);
                var x4 = (gid - inc).ToString(format);
                // If the first two ticks or the last two ticks print the same text, the format is
                // lengthened one smith10 step at a time, up to 12 tries, until both pairs differ.
                if (x1 == x2 || x3 == x4)
                {
                    format = ChartLocalization.irjkb;
                    for (int j = 0; j < 12; j++)
                    {
                        string a1 = min.ToString(format + ChartLocalization.skksw);
                        x2 = (min + inc).ToString(format + ChartLocalization.skksw);
                        x3 = gid.ToString(format + ChartLocalization.skksw);
                        x4 = (gid - inc).ToString(format + ChartLocalization.skksw);

                        if (a1 != x2 && x3 != x4)
                        {
                            if (rightLog < 0) format += ChartLocalization.smith10;
                            format += ChartLocalization.skksw;
                            return format;
                        }

                        format += ChartLocalization.smith10;
                    }
                    format += ChartLocalization.skksw;
                }

                return format;
            }
            else if (negative || val < 0.5) 
            {
                format += ChartLocalization.uylz;
                for (int j = 0; j < num; j++)
                { format += ChartLocalization.smith10; }

            }
            return format;
        }


        /// <summary>
        /// Picks the grid orientation; unknown makes the list-drawing overload return empty lists.
        /// </summary>
        internal enum GridIndex
        { real, imag, unknown }
    }
}
