// Out of the build: first-commit method bodies of LanneRen.HighLowAndLayers.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Reflection;
using System.Security.Cryptography;
using BindingFlags = System.Reflection.BindingFlags;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Versioning;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// mDrawSeriesHighLowMinMax (first commit)
        /// <summary>
        /// Builds cached fill, line and point rendering data for one data set of a high/low series.
        /// Data set 0 is min/max and replaces the entries at the assigned Y index. Any other data
        /// set appends to the low/high lists. At the end, the scroll step used at paint time is
        /// published.
        /// </summary>
        private void mDrawSeriesHighLowMinMax(ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase series,
            int iDataSet, double dXMin, double dXMax, double dScale, int iIndex)
        {
            if (!series.mKillAxisEventConnections(m_viewXY))
                series.mSetAxisEventConnections(m_viewXY);

            // Get axes objects.
            if (!m_viewXY.mCheckXAxisId((SeriesBaseXY)series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Keys.EXCEPTION_INVALID_X_AXIS_INDEX_ASSIGNED_TO_SERIES, false);
            if (!m_viewXY.mCheckYAxisId((SeriesBaseXY)series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Keys.EXCEPTION_INVALID_Y_AXIS_INDEX_ASSIGNED_TO_SERIES, false);
            // -1 when there is no Y axis list or the series' axis is not in it.
            int yAxisIndex = null != m_viewXY.m_listYAxes ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (null != m_viewXY.m_axisLayout)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // In the layered layout every series uses slot 0, so an axis missing from the list
            // still draws. Other layouts return on -1.
            if (enumYAxesLayout == YAxesLayout.Layered)
                yAxisIndex = 0;
            if (yAxisIndex < 0)
                return;

            // A missing X axis is resolved from m_iAssignXAxisIndex when that index is below the
            // axis count. It is written back to the series, so later calls skip the lookup.
            ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = series.m_axisX;

            if (null == axisX)
            {
                if (series.m_iAssignXAxisIndex < ((null != m_viewXY.m_listXAxes) ? m_viewXY.m_listXAxes.Count : 0))
                    axisX = series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
            }
            // Returning here, like the earlier returns, leaves mScrollStepOnPaint,
            // m_fScrollingStepCurrent and m_stat.VisibleXMin as the previous call left them.
            if (null == axisX || null == series.m_axisY)
                return;

            // Reset first because the flag is passed by ref. When the check sets it, this method
            // builds nothing for the series.
            series.m_bIsGradientShadingWithMinMaxValueData = false;
            series.mCheckGradientShadingWithMinMaxValueData(ref series.m_bIsGradientShadingWithMinMaxValueData);
            if (series.m_bIsGradientShadingWithMinMaxValueData)
                return;

            bool bMustRedrawAll = false;
            bool bMustRedrawLowHigh = false;
            bool bMustSortPoints = false;
            // series.m_xAxis and axisX refer to the same axis at this point.
            bool bReversedValueAxis = series.m_axisX.m_bReversed;

            // While the X axis scrolls with point values and a non-negative scrolling group, data
            // set 0 is marked changed on every call. This forces a rebuild each frame.
            if (axisX.IsScrolling(iDataSet) && axisX.m_listPointsValue != null && 0 < axisX.m_listPointsValue.Count && 0 == iDataSet && 0 <= axisX.m_dScrollingGroupIndex)
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[iDataSet] = true;
            }

            // Changed data on set 0 rebuilds everything. Other sets rebuild only the low/high
            // lists.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[iDataSet])
            {
                if (iDataSet == 0)
                    bMustRedrawAll = true;
                else
                    bMustRedrawLowHigh = true;
            }

            // Both conditions need a scrolling X axis, because && binds tighter than ||. The first
            // fires while m_iIndexA has not reached the last point. The second fires when the
            // visible maximum moved since the last draw. Either one forces a full rebuild with
            // sorting.
            if (series.m_iIndexA < series.m_iActualPointCount - 1 && axisX.m_bScrolling || series.m_dXMaxPrev != dXMax && axisX.m_bScrolling)
            {
                bMustRedrawAll = true;
                bMustSortPoints = true;
            }

            float fAxisScrollStep = 0f;
            bool bMustDoScrollingWithoutSelectedPoints = false;
            float fExtensionTrace = series.m_fExtensionTrace;
            bool bScrollStepComputed = false;

            if (bMustRedrawAll || bMustRedrawLowHigh)
            {
                // Every per-index cache below is indexed by this value, so those lists must hold
                // at least ixAssignedIndex + 1 entries.
                int ixAssignedIndex = series.GetAssignedYAxisSingleValueIndex();

                int iSubGroupYAxisIndex = 1;
                if (iDataSet == 0)
                {
                    if (series.mDrawDataAll[ixAssignedIndex].m_listPoints.Count == 0 && !series.m_bContinuousOverScaleBreak)
                        iSubGroupYAxisIndex = 1;
                }
                else if (iDataSet == 1 && series.mDrawDataAll2.Count == 0)
                    iSubGroupYAxisIndex = 2;

                // The compute call below can move m_dXShiftPrev, m_fXOffset and m_iIndexA. These
                // snapshots let the code detect a shifted window afterwards and put the offset
                // back when nothing is rebuilt.
                double dXShiftPrev = series.m_dXShiftPrev;
                float fPrevXOffset = series.m_fXOffset;
                int iIndexAPrev = series.m_iIndexA;
                bool bAxisScrollingChanged = false;

                List<ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase.DataVariablesHighLow> listDataPointsScreenCoordsSimple = series.mComputeHighLowMinMaxRenderingPoints_Simple(
                    dXMin, dXMax,
                    m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight,
                    iDataSet, dScale,
                    iSubGroupYAxisIndex, fExtensionTrace);

                // A moved first index means the visible window shifted, which forces regeneration
                // below.
                bAxisScrollingChanged = !(iIndexAPrev == series.m_iIndexA);

                bool bRequiresTraceWidth1Fix = series.mRequiresTraceWidth1FixSimple();

                // double.MinValue marks "no previous shift". The step is the previous shift
                // value's current pixel position minus the offset stored last time. For example,
                // 412.5 px now against 420 px before gives a step of -7.5 px.
                if (axisX.m_bScrolling && dXShiftPrev != double.MinValue)
                {
                    fAxisScrollStep = axisX.GetPixelsForValue(dXShiftPrev, false, null) - fPrevXOffset;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        fAxisScrollStep = mRoundFXAxisPixDelta(series, fAxisScrollStep);
                    }
                    // Marks the step as computed, so the point section below does not overwrite it
                    // with a value taken from the point offsets.
                    bScrollStepComputed = true;
                }

                if (null != listDataPointsScreenCoordsSimple && 0 < listDataPointsScreenCoordsSimple.Count)
                {
                    for (int dataGroupIndex = 0; dataGroupIndex < listDataPointsScreenCoordsSimple.Count; dataGroupIndex++)
                    {
                        PointFloat[] aPoints = listDataPointsScreenCoordsSimple[dataGroupIndex].m_aDataPointsLinesFill;

                        int iRenderingPass = 0;

                        // Groups flagged m_bFirstHassten use pass 0. Later groups of a
                        // non-scrolling axis with a positive first index use pass 1.
                        if (listDataPointsScreenCoordsSimple[dataGroupIndex].m_bFirstHassten)
                            iRenderingPass = 0;
                        else if (series.m_iIndexA > 0 && !axisX.IsScrolling(iDataSet))
                        {
                            iRenderingPass = 1;
                        }

                        // && binds tighter than ||, so the trace-width fix alone triggers a
                        // rebuild only together with m_bRefreshPointsCoords. A moved first index
                        // or a requested sort always rebuilds.
                        if (bAxisScrollingChanged || bMustSortPoints || bRequiresTraceWidth1Fix && series.m_bRefreshPointsCoords)
                        {
                            if (aPoints != null)
                            {
                                // Both ref buffers are filled here, then handed to the caches
                                // below.
                                m_rd.RenderMinMaxSeries(
                                    ref series.mRdDataSimple,
                                    aPoints,
                                    series.m_fRenderScrollStep,
                                    series.m_fRenderPixelDelta,
                                    bReversedValueAxis,
                                    series.m_bClosed || series.m_bContinuous,
                                    series.m_fill.m_color,
                                    series.m_fillReverse.m_color,
                                    ref series.mRdDataSimpleFillOld
                                    );

                                if (iDataSet == 0)
                                {
                                    // MIN/MAX.
                                    series.mDrawDataAll[ixAssignedIndex].mSetRenderingData(
                                        series.mRdDataSimple);
                                    series.mDrawDataOld[ixAssignedIndex].mSetRenderingData(
                                        series.mRdDataSimpleFillOld);
                                }
                                else
                                {
                                    // LOW/HIGH.
                                    if (series.mRdDataSimple != null)
                                        series.mDrawDataAll2.Add(series.mRdDataSimple);
                                    if (series.mRdDataSimpleFillOld != null)
                                        series.mDrawDataOld2.Add(series.mRdDataSimpleFillOld);
                                }
                                // Cleared so the caches are the only holders and the next group
                                // starts with fresh buffers.
                                series.mRdDataSimple = null;
                                series.mRdDataSimpleFillOld = null;

                                #region COMPUTE LINE DATA
                                if (series.m_bLineVisible || series.m_bLineVisibleLow)
                                {
                                    bool bLineVisibleHigh = series.m_bLineVisible;
                                    bool bLineVisibleLow = series.m_bLineVisibleLow;

                                    // The highlighted look uses copies of the line styles, 2 px
                                    // wider and blended 50% toward the highlight colour. A width
                                    // of 1 becomes 3. The copies are disposed once the line data
                                    // is built.
                                    if (series.IsHighlighted())
                                    {
                                        series.m_bHighlighted = true;
                                        LineStyle lineStyle = new LineStyle(null);
                                        lineStyle.m_dWidth = series.m_lineStyle.m_dWidth + 2;
                                        lineStyle.m_enumPattern = series.m_lineStyle.m_enumPattern;
                                        lineStyle.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
                                        lineStyle.m_iLinePatternStyle = series.m_lineStyle.m_iLinePatternStyle;
                                        lineStyle.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;
                                        LineStyle lineStyleLow = null;
                                        if (null != series.m_lineStyleLow)
                                        {
                                            lineStyleLow = new LineStyle(null);
                                            lineStyleLow.m_dWidth = series.m_lineStyleLow.m_dWidth + 2;
                                            lineStyleLow.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
                                            lineStyleLow.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
                                            lineStyleLow.m_iLinePatternStyle = series.m_lineStyleLow.m_iLinePatternStyle;
                                            lineStyleLow.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
                                        }
                                        // Blink increments m_iActiveEffectCount and blends toward m_colorBlinkGradient instead
                                        // of the fixed highlight colour.
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            m_iActiveEffectCount++;
                                            lineStyle.m_color = series.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50.0);
                                            if (lineStyleLow != null)
                                            {
                                                lineStyleLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(m_colorBlinkGradient, 50.0);
                                            }
                                        }
                                        else
                                        {
                                            lineStyle.m_color = series.m_lineStyle.m_color.CalculateGradient(ChartUtils.ToColorRD(DefaultColors.HighlightColor), 50.0);
                                            if (lineStyleLow != null)
                                            {
                                                lineStyleLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(ChartUtils.ToColorRD(DefaultColors.HighlightColor), 50.0);
                                            }
                                        }

                                        // Without a low style, the low line is passed as hidden
                                        // with fixed placeholder settings, and only the high line
                                        // takes real style values.
                                        List<RenderingData> renderData = null;
                                        if (lineStyleLow != null)
                                            renderData = m_rd.RenderMinMaxSeriesLine(
                                                aPoints,
                                                bLineVisibleLow,
                                                bLineVisibleHigh,
                                                bRequiresTraceWidth1Fix,
                                                (float)lineStyleLow.m_dWidth,
                                                (LinePatternRD)lineStyleLow.m_enumPattern,
                                                lineStyleLow.m_iPatternScale,
                                                (AntiAliasingRD)lineStyleLow.m_enumAntiAliasing,
                                                lineStyleLow.m_iLinePatternStyle,
                                                lineStyleLow.m_color.ToColorInt(),

                                                (float)lineStyle.m_dWidth,
                                                (LinePatternRD)lineStyle.m_enumPattern,
                                                lineStyle.m_iPatternScale,
                                                (AntiAliasingRD)lineStyle.m_enumAntiAliasing,
                                                lineStyle.m_iLinePatternStyle,
                                                lineStyle.m_color.ToColorInt(),
                                                iRenderingPass
                                            );
                                        else
                                            renderData = m_rd.RenderMinMaxSeriesLine(
                                                aPoints,
                                                false,
                                                bLineVisibleHigh,
                                                bRequiresTraceWidth1Fix,
                                                1f,
                                                LinePatternRD.Solid,
                                                1,
                                                AntiAliasingRD.Off,
                                                LinePatternStyleRD.Default,
                                                0,

                                                (float)lineStyle.m_dWidth,
                                                (LinePatternRD)lineStyle.m_enumPattern,
                                                lineStyle.m_iPatternScale,
                                                (AntiAliasingRD)lineStyle.m_enumAntiAliasing,
                                                lineStyle.m_iLinePatternStyle,
                                                lineStyle.m_color.ToColorInt(),
                                                iRenderingPass
                                            );

                                        if (null != lineStyle)
                                            lineStyle.Dispose();
                                        if (null != lineStyleLow)
                                            lineStyleLow.Dispose();

                                        // Index 0 holds the low line and index 1 the high line. A
                                        // null entry leaves that cache as it was.
                                        if (iDataSet == 0)
                                        {
                                            // MIN/MAX.
                                            if (renderData[0] != null)
                                            {
                                                series.mDrawDataLineAll[ixAssignedIndex].mSetRenderingData(renderData[0]);
                                            }
                                            if (renderData[1] != null)
                                            {
                                                series.mDrawDataLineAll2[ixAssignedIndex].mSetRenderingData(renderData[1]);
                                            }
                                        }
                                        else
                                        {
                                            // LOW/HIGH.
                                            if (renderData[0] != null)
                                                series.mDrawDataLineAll3.Add(renderData[0]);
                                            if (renderData[1] != null)
                                                series.mDrawDataLineAll4.Add(renderData[1]);
                                        }
                                    }
                                    else
                                    {
                                        series.m_bHighlighted = false;

                                        List<RenderingData> renderData = null;
                                        if (series.m_lineStyleLow != null)
                                            renderData = m_rd.RenderMinMaxSeriesLine(
                                                aPoints,
                                                bLineVisibleLow,
                                                bLineVisibleHigh,
                                                bRequiresTraceWidth1Fix,
                                                (float)series.m_lineStyleLow.m_dWidth,
                                                (LinePatternRD)series.m_lineStyleLow.m_enumPattern,
                                                series.m_lineStyleLow.m_iPatternScale,
                                                (AntiAliasingRD)series.m_lineStyleLow.m_enumAntiAliasing,
                                                series.m_lineStyleLow.m_iLinePatternStyle,
                                                series.m_lineStyleLow.m_color.ToColorInt(),

                                                (float)series.m_lineStyle.m_dWidth,
                                                (LinePatternRD)series.m_lineStyle.m_enumPattern,
                                                series.m_lineStyle.m_iPatternScale,
                                                (AntiAliasingRD)series.m_lineStyle.m_enumAntiAliasing,
                                                series.m_lineStyle.m_iLinePatternStyle,
                                                series.m_lineStyle.m_color.ToColorInt(),
                                                iRenderingPass);
                                        else
                                            renderData = m_rd.RenderMinMaxSeriesLine(
                                                aPoints,
                                                false,
                                                bLineVisibleHigh,
                                                bRequiresTraceWidth1Fix,
                                                1f,
                                                LinePatternRD.Solid,
                                                1,
                                                AntiAliasingRD.Off,
                                                LinePatternStyleRD.Default,
                                                0,

                                                (float)series.m_lineStyle.m_dWidth,
                                                (LinePatternRD)series.m_lineStyle.m_enumPattern,
                                                series.m_lineStyle.m_iPatternScale,
                                                (AntiAliasingRD)series.m_lineStyle.m_enumAntiAliasing,
                                                series.m_lineStyle.m_iLinePatternStyle,
                                                series.m_lineStyle.m_color.ToColorInt(),
                                                iRenderingPass);

                                        if (iDataSet == 0)
                                        {
                                            // MIN/MAX.
                                            if (renderData[0] != null)
                                                series.mDrawDataLineAll[ixAssignedIndex].mSetRenderingData(renderData[0]);
                                            if (renderData[1] != null)
                                                series.mDrawDataLineAll2[ixAssignedIndex].mSetRenderingData(renderData[1]);
                                        }
                                        else
                                        {
                                            // LOW/HIGH.
                                            if (renderData[0] != null)
                                                series.mDrawDataLineAll3.Add(renderData[0]);
                                            if (renderData[1] != null)
                                                series.mDrawDataLineAll4.Add(renderData[1]);
                                        }
                                    }
                                }
                                #endregion COMPUTE LINE DATA
                            }
                        }
                        else if (axisX.m_bScrolling)
                        {
                            series.m_fXOffset = fPrevXOffset;
                        }
                    }

                    #region COMPUTE POINT DATA
                    // Points are built once per call, after all groups, from their own compute
                    // pass. Points require a visibility flag and at least one style.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (null != series.m_pointStyleHigh || null != series.m_pointStyleLow))
                    {
                        // Points.
                        double dXPointPrev = series.m_dXPointPrev;
                        float fPointSeriesScroll = series.m_fXPointOffset;
                        int iIndexPrev = series.m_iIndexPrev;
                        int iRenderingPass = 0;

                        if (iDataSet == 0)
                        {
                            if (series.mDrawDataPoints.Count > 0 && series.mDrawDataPoints[ixAssignedIndex].m_listPoints.Count == 0)
                                iRenderingPass = 0;
                        }
                        else
                        {
                            if (series.mDrawDataPoints2.Count == 0)
                                iRenderingPass = 1;
                        }

                        PointFloat[] renderPointsLow = null;
                        int[] altColorComp;

                        PointFloat[] renderPointsCoords = series.mComputePointsForSimpleRendering(
                            dXMin, dXMax,
                            m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight,
                            iDataSet, dScale,
                            iRenderingPass,
                            out renderPointsLow,
                            fExtensionTrace,
                            out altColorComp);

                        // Reuses the flag, this time for the point index, so a point rebuild does
                        // not depend on the line index.
                        bAxisScrollingChanged = !(iIndexPrev == series.m_iIndexPrev);

                        if (bAxisScrollingChanged || series.m_bRefreshPointsCoords)
                        {
                            // Falls back to point offsets for the step only when the line path did
                            // not compute one, and only in Scrolling mode.
                            if (axisX.m_bScrolling && dXShiftPrev != double.MinValue && !bScrollStepComputed && (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling))
                            {
                                fAxisScrollStep = axisX.GetPixelsForValue(dXPointPrev, false, null) - fPointSeriesScroll;

                                if (series.m_bScrollModeShiftPixelRounding)
                                {
                                    fAxisScrollStep = mRoundFXAxisPixDelta(series, fAxisScrollStep);
                                }
                            }

                            if (renderPointsCoords != null)
                            {
                                // Bitmap point textures are created on demand and created again
                                // when the texture number is negative or the texture was lost.
                                if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null &&
                                    series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleHigh.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(series.m_pointStyleHigh.m_iBitmapResourceIndex))
                                        series.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateBitmapTexture(series.m_pointStyleHigh.m_bitmapFrame, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null &&
                                    series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleLow.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(series.m_pointStyleLow.m_iBitmapResourceIndex))
                                        series.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateBitmapTexture(series.m_pointStyleLow.m_bitmapFrame, series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }

                                PointColoringTarget pointColoring = PointColoringTarget.Off;
                                if (null != series)
                                    pointColoring = ((ElvaRo.WPF.ChartingMVVM.SeriesXY.IPerPointColoredSeries)series).PointColoringTaget;

                                // Area series never draw low points.
                                PointShapeStyle psminStyle = series.m_bPointsVisibleLow ? series is ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries ? null : series.m_pointStyleLow : null;
                                PointShapeStyle psmaxStyle = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;

                                // Highlighted points use style copies 2 px larger, with colours
                                // blended 50% toward the highlight colour. Bitmap fields are
                                // copied so a bitmap shape keeps its texture.
                                if (series.IsHighlighted())
                                {
                                    series.m_bHighlighted = true;
                                    int newColorBase = ExtensionsClass.ToColorInt(DefaultColors.HighlightColor);
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_iActiveEffectCount++;
                                        newColorBase = m_colorBlinkGradient.ToColorInt();
                                    }

                                    PointShapeStyle psHighLight = null;
                                    int[] minAltColorComponents = null; // LowPoint.

                                    if (null != psmaxStyle)
                                    {
                                        psHighLight = new PointShapeStyle(null,
                                                    psmaxStyle.m_enumShape,
                                                    ChartUtils.ToMediaColor(psmaxStyle.m_color.Blend((ColorRD)newColorBase, 50.0)),
                                                    ChartUtils.ToMediaColor(psmaxStyle.m_gradientFillColor.Blend((ColorRD)newColorBase, 50.0)),
                                                    ChartUtils.ToMediaColor(psmaxStyle.m_gradientEndColor.Blend((ColorRD)newColorBase, 50.0)),
                                                    psmaxStyle.BorderColor,
                                                    psmaxStyle.m_dWidth + 2, psmaxStyle.m_dHeight + 2, psmaxStyle.m_dBorderWidth,
                                                    psmaxStyle.m_dAngle, psmaxStyle.m_dBodyThickness,
                                                    psmaxStyle.m_enumGradientFill,
                                                    psmaxStyle.m_enumLinearGradientDirection,
                                                    null);

                                        minAltColorComponents = altColorComp;
                                        if (pointColoring != PointColoringTarget.Off)
                                        {
                                            int[] components = minAltColorComponents;
                                            // Above 100000 entries the blend runs in parallel.
                                            // Each index is written by one iteration only, and the
                                            // blend changes the array returned by the compute call
                                            // in place.
                                            if (100000 < components.Length)
                                            {
                                                System.Threading.Tasks.Parallel.For(0, components.Length, ParallelSettings.Options,
                                                    i => components[i] = ChartUtils.BlendArgb(components[i], newColorBase, 50.0));
                                            }
                                            else
                                            {
                                                for (int i = 0; i < components.Length; i++)
                                                {
                                                    components[i] = ChartUtils.BlendArgb(components[i], newColorBase, 50.0);
                                                }
                                            }
                                        }

                                        psHighLight.visible = false;
                                        psHighLight.m_bitmapImage = psmaxStyle.m_bitmapImage;
                                        psHighLight.m_iBitmapLoadedWidth = psmaxStyle.m_iBitmapLoadedWidth;
                                        psHighLight.m_iBitmapLoadedHeight = psmaxStyle.m_iBitmapLoadedHeight;
                                        psHighLight.m_iBitmapResourceIndex = psmaxStyle.m_iBitmapResourceIndex;
                                        psHighLight.m_bitmapColor = psmaxStyle.m_bitmapColor.Blend((ColorRD)newColorBase, 50.0);
                                    }

                                    int[] maxAltColorComponents = altColorComp; // HighPoint.
                                    PointShapeStyle psHighLightLow = null;
                                    if (null != psminStyle)
                                    {
                                        psHighLightLow = new PointShapeStyle(null,
                                                    psminStyle.m_enumShape,
                                                    ChartUtils.ToMediaColor(psminStyle.m_color.Blend((ColorRD)newColorBase, 50.0)),
                                                    ChartUtils.ToMediaColor(psminStyle.m_gradientFillColor.Blend((ColorRD)newColorBase, 50.0)),
                                                    ChartUtils.ToMediaColor(psminStyle.m_gradientEndColor.Blend((ColorRD)newColorBase, 50.0)),
                                                    psminStyle.BorderColor,
                                                    (float)(psminStyle.m_dWidth + 2), (float)(psminStyle.m_dHeight + 2), (float)psminStyle.m_dBorderWidth,
                                                    (float)(psminStyle.m_dAngle), (float)psminStyle.m_dBodyThickness,
                                                    psminStyle.m_enumGradientFill,
                                                    psminStyle.m_enumLinearGradientDirection,
                                                    null);

                                        if (pointColoring != PointColoringTarget.Off)
                                        {
                                            int[] components = maxAltColorComponents;
                                            if (100000 < components.Length)
                                            {
                                                System.Threading.Tasks.Parallel.For(0, components.Length, ParallelSettings.Options,
                                                    i => components[i] = ChartUtils.BlendArgb(components[i], newColorBase, 50.0));
                                            }
                                            else
                                            {
                                                for (int i = 0; i < components.Length; i++)
                                                {
                                                    components[i] = ChartUtils.BlendArgb(components[i], newColorBase, 50.0);
                                                }
                                            }
                                        }

                                        psHighLightLow.visible = false;
                                        psHighLightLow.m_bitmapImage = psminStyle.m_bitmapImage;
                                        psHighLightLow.m_iBitmapLoadedWidth = psminStyle.m_iBitmapLoadedWidth;
                                        psHighLightLow.m_iBitmapLoadedHeight = psminStyle.m_iBitmapLoadedHeight;
                                        psHighLightLow.m_iBitmapResourceIndex = psminStyle.m_iBitmapResourceIndex;
                                        psHighLightLow.m_bitmapColor = psminStyle.m_bitmapColor.Blend((ColorRD)newColorBase, 50.0);
                                    }

                                    if (iDataSet == 0)
                                    {
                                        if (null != psHighLightLow)
                                        {
                                            RenderingData renderData = null;
                                            // Low points take renderPointsLow and high points take
                                            // renderPointsCoords.
                                            m_rd.RenderPoints(ref renderData, renderPointsLow,
                                                ChartUtils.ToPointShapeRD(psHighLightLow),
                                                !series.m_bUserInteraction, false, minAltColorComponents, pointColoring);
                                            series.mDrawDataLowHighAll[ixAssignedIndex].mSetRenderingData(renderData);
                                        }

                                        if (null != psHighLight)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsCoords, ChartUtils.ToPointShapeRD(psHighLight),
                                                !series.m_bUserInteraction, false, maxAltColorComponents, pointColoring);
                                            series.mDrawDataHighLowAll[ixAssignedIndex].mSetRenderingData(renderData);
                                        }
                                    }
                                    else
                                    {
                                        if (null != psHighLightLow)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsLow, ChartUtils.ToPointShapeRD(psHighLightLow),
                                                !series.m_bUserInteraction, false, minAltColorComponents, pointColoring
                                                );
                                            series.mDrawDataLowHighAll3.Add(renderData);
                                        }

                                        if (null != psHighLight)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsCoords, ChartUtils.ToPointShapeRD(psHighLight),
                                                !series.m_bUserInteraction, false, maxAltColorComponents, pointColoring
                                                );
                                            series.mDrawDataHighLowAll4.Add(renderData);
                                        }
                                    }

                                    // The copies are disposed once RenderPoints has used them.
                                    if (null != psHighLightLow)
                                        psHighLightLow.Dispose();
                                    if (null != psHighLight)
                                        psHighLight.Dispose();
                                }
                                else
                                {
                                    series.m_bHighlighted = false;
                                    if (iDataSet == 0)
                                    {
                                        if (null != psminStyle)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsLow, ChartUtils.ToPointShapeRD(psminStyle), !series.m_bUserInteraction, false,
                                                altColorComp, pointColoring);
                                            series.mDrawDataLowHighAll[ixAssignedIndex].mSetRenderingData(renderData);
                                        }
                                        if (null != psmaxStyle)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsCoords, ChartUtils.ToPointShapeRD(psmaxStyle), !series.m_bUserInteraction, false,
                                                altColorComp, pointColoring);
                                            series.mDrawDataHighLowAll[ixAssignedIndex].mSetRenderingData(renderData);
                                        }
                                    }
                                    else
                                    {
                                        if (null != psminStyle)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsLow, ChartUtils.ToPointShapeRD(psminStyle),
                                                !series.m_bUserInteraction, false,
                                                altColorComp, pointColoring);
                                            series.mDrawDataLowHighAll3.Add(renderData);
                                        }
                                        if (null != psmaxStyle)
                                        {
                                            RenderingData renderData = null;
                                            m_rd.RenderPoints(ref renderData, renderPointsCoords, ChartUtils.ToPointShapeRD(psmaxStyle), !series.m_bUserInteraction, false,
                                                altColorComp, pointColoring);
                                            series.mDrawDataHighLowAll4.Add(renderData);
                                        }
                                    }
                                }
                            }
                        }
                        else if (axisX.m_bScrolling)
                        {
                            // first point offset is not changed if there is no change to the data.
                            series.m_fXPointOffset = fPointSeriesScroll;
                        }
                    }
                    #endregion COMPUTE POINT DATA
                }
            }
            else if (axisX.m_bScrolling)
            {
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // No rebuild this frame. The offset moves by the pixel distance between the
                    // previous visible minimum and the new dXMin. Example: 100 px against 96 px
                    // gives a step of 4 and the offset grows by 4. Rounding runs after the offset
                    // is updated, so only the published step is rounded.
                    fAxisScrollStep = axisX.GetPixelsForValue(series.m_stat.VisibleXMin, false, null) - axisX.GetPixelsForValue(dXMin, false, null);

                    series.m_fXOffset += fAxisScrollStep;

                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        fAxisScrollStep = mRoundFXAxisPixDelta(series, fAxisScrollStep);
                    }
                }
                // Tells the paint step to shift the existing data instead of drawing freshly built
                // data.
                bMustDoScrollingWithoutSelectedPoints = true;
            }

            // Stored on every call that gets this far, so the next frame measures its scroll step
            // from this frame's minimum.
            series.m_stat.VisibleXMin = dXMin;

            // Published for the paint step. fAxisScrollStep stays 0 when no branch computed it.
            // The pending flag is set only on the no-rebuild scrolling path.
            series.m_bMatchingDataScrollChangedPending = bMustDoScrollingWithoutSelectedPoints;
            series.mScrollStepOnPaint = fAxisScrollStep;
            series.m_fScrollingStepCurrent = fAxisScrollStep;
        }
}
}
