// Uncalled members of LanneRen.39.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// they run on names no part declares (the AxisX/series members afpuv, atnta, atntc, the chart's ibjbf); the chart draws high-low series through LanneRen.30/.31.
// (CreateErrorBarGeometries, first commit ibjal, went back to LanneRen.39.cs: LanneRen.38's DrawLineSeries calls it.)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws every high-low series on axisX. Per series the order is fills, reverse fills,
        /// clip-area mask, low then high lines, low then high points, then event markers. Nothing
        /// is drawn without a renderer or without series.
        /// </summary>
        private void DrawHighLowSeries(AxisX axisX, double xMin, double xMax, int segmentIndex, double xOffset, int segmentCount, bool drawHidden)
        {
            if (this.lmtlq == null)
            {
                return;
            }
            IList<HighLowSeriesBase> highLowSeriesOfAxisX = this.m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (highLowSeriesOfAxisX.Count <= 0)
            {
                return;
            }
            RectangleRD graphArea;
            // Segment 0 uses navbl and any other segment uses navbm.
            if (segmentIndex == 0)
            {
                graphArea = axisX.navbl;
            }
            else
            {
                graphArea = axisX.navbm;
            }
            // Layered is used when there is no axis layout object.
            YAxesLayout yaxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yaxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            using (IEnumerator<HighLowSeriesBase> enumerator = highLowSeriesOfAxisX.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    HighLowSeriesBase highLowSeriesBase = enumerator.Current;
                    if (highLowSeriesBase != null)
                    {
                        highLowSeriesBase.ChangeParentChartNode(this.m_viewXY);
                    }
                    if (!highLowSeriesBase.m_bVisible && !drawHidden)
                    {
                        continue;
                    }
                    if (highLowSeriesBase.natkq == null)
                    {
                        continue;
                    }
                    if (highLowSeriesBase.nauip)
                    {
                        continue;
                    }
                    if (!highLowSeriesBase.opjyo(this.m_viewXY))
                    {
                        highLowSeriesBase.ChangeParentChartNode(this.m_viewXY);
                    }
                    if (!this.m_viewXY.ContainsXAxisIndex(highLowSeriesBase))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
                    }
                    if (!this.m_viewXY.ContainsYAxisIndex(highLowSeriesBase))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "", false);
                    }
                    // In Layered layout the index is forced to 0, so the series draws even if its
                    // Y axis is not in m_listYAxes. Otherwise an unlisted Y axis, or no list at
                    // all, skips the series.
                    int yAxisIndex = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(highLowSeriesBase.natkq) : -1;
                    if (yaxesLayout == YAxesLayout.Layered)
                    {
                        yAxisIndex = 0;
                    }
                    if (yAxisIndex < 0)
                    {
                        continue;
                    }

                    bool reversed = highLowSeriesBase.natkp.m_bReversed;
                    List<Geometry> fillGeometries = new List<Geometry>();
                    List<Geometry> reverseFillGeometries = new List<Geometry>();
                    List<Geometry> lowLineGeometries = new List<Geometry>();
                    List<Geometry> highLineGeometries = new List<Geometry>();
                    List<Geometry> lowPointGeometries = new List<Geometry>();
                    List<Geometry> highPointGeometries = new List<Geometry>();
                    List<HighLowSeriesBase.afpuv> graphParts = highLowSeriesBase.atnta(xMin, xMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xOffset, 1, 0.0);
                    if (graphParts != null)
                    {
                        for (int j = 0; j < graphParts.Count; j++)
                        {
                            Cartesian3Graph[] graph = graphParts[j].rvxpk;
                            if (graph != null)
                            {
                                List<Geometry> reverseFills = null;
                                List<Geometry> fills = this.lmtlq.dyclk(graph, highLowSeriesBase.naues, highLowSeriesBase.nauer, reversed, highLowSeriesBase.nauex || highLowSeriesBase.nauey, highLowSeriesBase.m_fill.m_color, highLowSeriesBase.m_fillReverse.m_color, out reverseFills);
                                fillGeometries.AddRange(fills);
                                reverseFillGeometries.AddRange(reverseFills);
                                if (highLowSeriesBase.m_bLineVisible || highLowSeriesBase.m_bLineVisibleLow)
                                {
                                    bool bLineVisible = highLowSeriesBase.m_bLineVisible;
                                    bool bLineVisibleLow = highLowSeriesBase.m_bLineVisibleLow;
                                    // Entry 0 is the low line and entry 1 the high line; either
                                    // may be null and is then left out.
                                    List<Geometry> lineGeometries = this.lmtlq.dycln(graph, bLineVisibleLow, bLineVisible, highLowSeriesBase.m_lineStyleLow, highLowSeriesBase.m_lineStyle);
                                    if (lineGeometries[0] != null)
                                    {
                                        lowLineGeometries.Add(lineGeometries[0]);
                                    }
                                    if (lineGeometries[1] != null)
                                    {
                                        highLineGeometries.Add(lineGeometries[1]);
                                    }
                                }
                            }
                            // Points are handled per graph part. A part is skipped when neither
                            // point set is visible or neither style is set.
                            if (!highLowSeriesBase.m_bPointsVisibleHigh && !highLowSeriesBase.m_bPointsVisibleLow)
                            {
                                continue;
                            }
                            if (highLowSeriesBase.m_pointStyleHigh == null && highLowSeriesBase.m_pointStyleLow == null)
                            {
                                continue;
                            }
                            PointFloat[] pointPositionLow = null;
                            int[] pointColorIndices = null;
                            PointFloat[] pointPositionsHigh = highLowSeriesBase.atntc(xMin, xMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xMin, 1, out pointPositionLow, 0.0, out pointColorIndices);
                            if (pointPositionsHigh == null)
                            {
                                continue;
                            }
                            // AreaSeries never draws low points, even with m_bPointsVisibleLow
                            // set.
                            PointShapeStyle lowPointStyle = highLowSeriesBase.m_bPointsVisibleLow ? ((!(highLowSeriesBase is AreaSeries)) ? highLowSeriesBase.m_pointStyleLow : null) : null;
                            PointShapeStyle highPointStyle = highLowSeriesBase.m_bPointsVisibleHigh ? highLowSeriesBase.m_pointStyleHigh : null;
                            // Low and high points share one coloring target and one color index
                            // array.
                            PointColoringTarget pointColoringPointTargetHigh = ((IPerPointColoredSeries)highLowSeriesBase).PointColoringTaget;
                            if (lowPointStyle != null)
                            {
                                lowPointGeometries.Add(this.lmtlq.dycld(pointPositionLow, RenderConverter.cwncs(lowPointStyle), pointColoringPointTargetHigh, pointColorIndices));
                            }
                            if (highPointStyle != null)
                            {
                                highPointGeometries.Add(this.lmtlq.dycld(pointPositionsHigh, RenderConverter.cwncs(highPointStyle), pointColoringPointTargetHigh, pointColorIndices));
                            }
                        }
                    }
                    highLowSeriesBase.natkq.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                    RectangleRD clipRect = graphArea;
                    // Limiting to the stack segment applies only in Stacked or Segmented layout.
                    // The rectangle is reduced with cqfdg against graphArea.
                    if (highLowSeriesBase.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                    {
                        RectangleRD rectangle = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                        rectangle.Intersect(graphArea);
                        clipRect = rectangle;
                    }
                    // On segment 0 with a valid scale-break segment, this clip replaces the
                    // stack-segment clip above. With continuous drawing the width grows by the
                    // gap. On a reversed X axis the growth goes left: X 200, width 100, gap 10
                    // gives 190..300 instead of 200..310.
                    if (segmentIndex == 0 && axisX.xqrnb(segmentIndex) && 0 <= axisX.navbn && axisX.navbn < axisX.navbq.yxkhn.Count)
                    {
                        AxisSegment axisSegment = axisX.navbq.yxkhn[axisX.navbn];
                        RectangleRD rectangle2 = axisSegment.oqoit;
                        if (highLowSeriesBase.m_bContinuousOverScaleBreak && 0 <= axisSegment.oqois)
                        {
                            float scaleBreakGap = (float)axisX.navcc[axisSegment.oqois].m_dGap;
                            rectangle2.Width += scaleBreakGap;
                            if (axisX.m_bReversed)
                            {
                                rectangle2.X -= scaleBreakGap;
                            }
                        }
                        rectangle2.Intersect(graphArea);
                        clipRect = rectangle2;
                    }
                    Geometry clipGeometry = null;
                    if (highLowSeriesBase.m_aClipAreas != null)
                    {
                        clipGeometry = this.ibjbf(highLowSeriesBase, xMin, xMax, segmentTop, segmentHeight);
                    }
                    bool useLimitColoring = highLowSeriesBase.nauey || highLowSeriesBase.nauex;
                    // Limit coloring has two paths. When the level is not PolylineGraphics, the
                    // fill geometries only build a mask and FillHighLowLimitArea paints rectangles
                    // through it. With PolylineGraphics the same geometries are drawn directly,
                    // each with a solid m_fill brush.
                    bool fillWithRectangles = this.m_dcGDI.botgm != Direct3D.Level.PolylineGraphics;
                    if (0 < fillGeometries.Count)
                    {
                        if (!useLimitColoring)
                        {
                            this.lmtlq.dycla(clipRect);
                            this.lmtlq.dycjx(fillGeometries);
                        }
                        else
                        {
                            if (fillWithRectangles)
                            {
                                this.lmtlq.dycla(clipRect);
                            }
                            // dyckd and dycke bracket the mask. It holds the fill geometries plus
                            // clipGeometry when the series has clip areas.
                            this.lmtlq.dyckd();
                            this.AddMaskGeometries(fillGeometries);
                            if (clipGeometry != null)
                            {
                                this.lmtlq.dyckf(clipGeometry);
                            }
                            this.lmtlq.dycke();
                            if (fillWithRectangles)
                            {
                                this.FillHighLowLimitArea(highLowSeriesBase, false);
                            }
                            else
                            {
                                this.lmtlq.dycla(clipRect);
                                foreach (Geometry fillGeometry in fillGeometries)
                                {
                                    // Each geometry gets a new SolidBrush in place of apfop, so
                                    // this path draws the flat m_fill color.
                                    fillGeometry.m_brush = new SolidBrush(RenderConverter.cwndr(highLowSeriesBase.m_fill.m_color));
                                }
                                this.lmtlq.dycjx(fillGeometries);
                            }
                        }
                    }
                    // dyckg runs after each fill pass whenever limit coloring is on, even when
                    // that pass had no geometries.
                    if (useLimitColoring)
                    {
                        this.lmtlq.dyckg();
                    }
                    if (0 < reverseFillGeometries.Count)
                    {
                        if (!useLimitColoring)
                        {
                            this.lmtlq.dycla(clipRect);
                            this.lmtlq.dycjx(reverseFillGeometries);
                        }
                        else
                        {
                            if (fillWithRectangles)
                            {
                                this.lmtlq.dycla(clipRect);
                            }
                            this.lmtlq.dyckd();
                            this.AddMaskGeometries(reverseFillGeometries);
                            if (clipGeometry != null)
                            {
                                this.lmtlq.dyckf(clipGeometry);
                            }
                            this.lmtlq.dycke();
                            if (fillWithRectangles)
                            {
                                this.FillHighLowLimitArea(highLowSeriesBase, true);
                            }
                            else
                            {
                                this.lmtlq.dycla(clipRect);
                                foreach (Geometry reverseFillGeometry in reverseFillGeometries)
                                {
                                    reverseFillGeometry.m_brush = new SolidBrush(RenderConverter.cwndr(highLowSeriesBase.m_fillReverse.m_color));
                                }
                                this.lmtlq.dycjx(reverseFillGeometries);
                            }
                        }
                    }
                    if (useLimitColoring)
                    {
                        this.lmtlq.dyckg();
                    }
                    if (fillWithRectangles)
                    {
                        this.lmtlq.dycla(clipRect);
                    }
                    // With clip areas, a mask is built from the full control rectangle plus
                    // clipGeometry, and the lines and points below are drawn with it in place.
                    if (clipGeometry != null)
                    {
                        Geometry fullAreaGeometry = this.lmtlq.dyckt(new RectangleRD(0f, 0f, this.lmtct, this.lmtcs), 0.0, ColorRD.White, ColorRD.White, 0.0);
                        this.lmtlq.dyckd();
                        this.lmtlq.dyckc(fullAreaGeometry);
                        this.lmtlq.dyckf(clipGeometry);
                        this.lmtlq.dycke();
                    }
                    // In rectangle mode the clip rectangle was set just above, so only the
                    // polyline path sets it here.
                    if (!fillWithRectangles)
                    {
                        this.lmtlq.dycla(clipRect);
                    }
                    if (0 < lowLineGeometries.Count)
                    {
                        this.lmtlq.dycjx(lowLineGeometries);
                    }
                    if (0 < highLineGeometries.Count)
                    {
                        this.lmtlq.dycjx(highLineGeometries);
                    }
                    if (highLowSeriesBase.m_bPointsVisibleLow || highLowSeriesBase.m_bPointsVisibleHigh)
                    {
                        if (0 < lowPointGeometries.Count)
                        {
                            this.lmtlq.dycjx(lowPointGeometries);
                        }
                        if (0 < highPointGeometries.Count)
                        {
                            this.lmtlq.dycjx(highPointGeometries);
                        }
                    }
                    this.DrawSeriesEventMarkers(xMin, xMax, highLowSeriesBase, 0);
                }
            }
            // Resets the clip to the full control so drawing after this method is not limited to
            // the last series' clip.
            this.lmtlq.dyckg();
            this.lmtlq.dycla(new RectangleRD(0f, 0f, this.lmtct, this.lmtcs));
        }

    }
}
