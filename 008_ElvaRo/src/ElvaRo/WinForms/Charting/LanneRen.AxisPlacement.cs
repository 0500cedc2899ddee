/*
 * Computes the XY view's plot margins and the pixel positions of its axes. CalculateXAxisMargins
 * measures each X axis, stacks the axes above or below the graph, and fills the top and bottom
 * margins and lmtlc. CalculateYAxisMargins measures each Y axis gap, lays the axes out to the left
 * or right, and fills the left and right margins and lmtli. Both passes run between
 * UnscalePaddingsForDpi and RestorePaddings and add the view paddings to the margins they return.
 * The X pass sets lmtlb and lmtku, and the Y pass reads lmtlb when it calls
 * FitMarginsToXAxisLabels.
 */
namespace ElvaRo.WinForms.Charting {
    #region Using
    using System;
    using System.Collections.Generic;
    #endregion

    public sealed partial class LightningChart : global::System.Windows.Forms.UserControl, ElvaRo.WinForms.Charting.IChartNode, ElvaRo.WinForms.Charting.IChartNodeInt {
        /// <summary>
        /// Returns true when any visible X axis has navbp set. On return, marginTop and
        /// marginBottom include the view paddings. When autoMargins is true, marginLeft and
        /// marginRight are replaced by label-fitted widths. lmtku is filled here before
        /// SetXAxesPositions reads it at the end.
        /// </summary>
        private bool CalculateXAxisMargins(Views.ViewXY.AxisLayout layout, bool autoMargins, float axisSpacing, ref int marginLeft, ref int marginRight, ref int marginTop, ref int marginBottom, bool applyMinimumHeight) {
            // Save old content side margins.
            int oldLeft;
            int oldRight;
            int oldTop;
            int oldBottom;
            // The four saved values go to RestorePaddings just before the only return statement,
            // so every normal exit passes through it.
            UnscalePaddingsForDpi(m_viewXY, out oldLeft, out oldRight, out oldTop, out oldBottom);
            // The incoming margins are widened by the view paddings first. Left and right are
            // overwritten again when autoMargins is set. Top and bottom are rebuilt in both
            // branches below, and marginBottom is only used for graphBottom before that.
            marginLeft = marginLeft + m_viewXY.m_iPaddingLeft;
            marginTop = marginTop + m_viewXY.m_iPaddingTop;
            marginRight = marginRight + m_viewXY.m_iPaddingRight;
            marginBottom = marginBottom + m_viewXY.m_iPaddingBottom;
            // Without a layout the placement stays Off, so each X axis is placed from its own
            // Position percentage instead of being stacked.
            XAxisAutoPlacement enumXAxisAutoPlacement = XAxisAutoPlacement.Off;
            if (layout != null) {
                lmtld = true;
                enumXAxisAutoPlacement = layout.m_XAxisAutoPlacement;
            }
            // PrepareXAxesForPixelPlacement returns the number of X axes to walk. lmtlb bounds the
            // loops over lmtkt, lmtku and lmtlc in the X code here.
            lmtlb = PrepareXAxesForPixelPlacement();
            // lmtku gets one client size per visible axis, in axis order. The stacking loops and
            // SetXAxesPositions read it by axis index.
            lmtku.Clear();
            // FitMarginsToXAxisLabels discards the incoming left and right values and sets each to
            // half the widest end-label width plus one pixel.
            if (autoMargins) {
                FitMarginsToXAxisLabels(lmtlb, ref marginLeft, ref marginRight);
            }
            // result ORs navbp across visible axes, so a single flagged axis is enough to return
            // true.
            bool result = false;
            for (int i = 0; i < lmtlb; i++) {
                Axes.AxisX xaxis = lmtkt[i];
                if (xaxis.m_bVisible) {
                    // A cached m_clientSize above zero is reused unless lmtfo is set. Otherwise
                    // m_clientSize and nauyw are set to -1, and GetClientSize measures the axis
                    // over its current minimum and maximum.
                    if (lmtfo || xaxis.m_clientSize <= 0f) {
                        xaxis.m_clientSize = -1f;
                        xaxis.nauyw = -1f;
                        lmtku.Add(xaxis.GetClientSize(layout, i, xaxis.m_dMinimum, xaxis.m_dMaximum, lmtgt, ibitf()));
                    } else {
                        lmtku.Add(xaxis.m_clientSize);
                    }
                    result |= xaxis.navbp;
                }
            }
            // lmtlc holds one pixel row per X axis. It is reallocated only when the axis count
            // changes, so the same array is reused across layout passes.
            if (lmtlc == null || lmtlc.Length != lmtlb) {
                lmtlc = new float[lmtlb];
            }
            // These are the initial stacking origins. graphBottom is measured back from lmtcs, and
            // the title test below may move either edge.
            float graphTop = m_viewXY.m_iMarginTop + m_viewXY.m_iPaddingTop;
            float graphBottom = lmtcs - marginBottom - 1 - m_viewXY.m_iPaddingBottom;
            // This runs only with a layout, automatic margins, and a visible title the user has
            // not dragged. Alignment values 0 through 4 move the top origin to just under the
            // title; values 7 through 11 move the bottom origin to just above it, each with a 4
            // pixel gap. Other values leave both origins as set above. For example, a title 20
            // pixels tall with alignment 2 gives graphTop 24.
            if ((((layout != null) & autoMargins) && (m_title != null)) && (m_title.m_bVisible && !m_title.m_bDraggedByUser)) {
                // Only a negative cached height triggers measuring; otherwise the size already in
                // natzw is used.
                if (m_title.natzw.Height < 0f) {
                    m_title.natzw = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt);
                }
                if ((0 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 4)) {
                    graphTop = m_title.natzw.Height + 4f;
                } else if ((7 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 11)) {
                    graphBottom = lmtcs - m_title.natzw.Height - 4f;
                }
            }
            float topStart = graphTop;
            float bottomStart = graphBottom;
            // lmtle collects how far X axes reach above the top origin, and bottomExtent how far
            // they reach below the bottom origin. Both start at zero, so a layout with no overflow
            // adds nothing.
            this.lmtle = 0f;
            float bottomExtent = 0f;

            // Off uses each axis's own Position. The other modes stack the axes outward from the
            // graph edges in axis order.
            switch (enumXAxisAutoPlacement) {
                case XAxisAutoPlacement.Off:
                    for (int i = 0; i < lmtlb; i++) {
                        Axes.AxisX axis = lmtkt[i];
                        // position is graphHeight minus Position percent of it. below and above
                        // measure how far a band lmtku[i] tall passes the bottom and top edges.
                        // With height 400 and size 40: Position 100 gives position 0 and below 40;
                        // Position 0 gives position 400 and above 40; Position 25 gives position
                        // 300 and negative values, which leave both extents unchanged.
                        float graphHeight = m_viewXY.MarginsRect.Height;
                        float position = (graphHeight - ((float)axis.Position / 100f * graphHeight)) != 0f ? (graphHeight - ((float)axis.Position / 100f * graphHeight)) : 0f;
                        float below = lmtku[i] - position;
                        bottomExtent = Math.Max(bottomExtent, below);
                        // With applyMinimumHeight, a measured size below navce is replaced by
                        // navce for the bottom reach. For example, navce 50, size 40 and position
                        // 0 make bottomExtent at least 50.
                        if (applyMinimumHeight && (lmtku[i] < axis.navce)) {
                            bottomExtent = Math.Max(bottomExtent, axis.navce - position);
                        }
                        float above = position - graphHeight + lmtku[i];
                        this.lmtle = Math.Max(this.lmtle, above);
                        // The same substitution on the top side: with above 40, navce 50 and size
                        // 40, lmtle becomes at least 50.
                        if (applyMinimumHeight && (lmtku[i] < axis.navce)) {
                            this.lmtle = Math.Max(this.lmtle, above + axis.navce - lmtku[i]);
                        }
                    }
                    break;

                case XAxisAutoPlacement.AllBottom:
                case XAxisAutoPlacement.AllTop:
                case XAxisAutoPlacement.BottomThenTop:
                case XAxisAutoPlacement.TopThenBottom:
                case XAxisAutoPlacement.Explicit: {
                        // bottom starts true except for AllTop and TopThenBottom. alternate flips
                        // it after every axis in the two alternating modes, and Explicit overrides
                        // it per axis from m_eExplicitAutoPlacementSide.
                        bool bottom = (enumXAxisAutoPlacement != XAxisAutoPlacement.TopThenBottom) && (enumXAxisAutoPlacement != XAxisAutoPlacement.AllTop);
                        bool alternate = (enumXAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop) || (enumXAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom);
                        float bottomPos = bottomStart;
                        float topPos = topStart;
                        // The counters start at -1, so the first axis on each side gets no spacing
                        // and every later axis on that side is preceded by axisSpacing.
                        int topCount = -1;
                        int bottomCount = -1;
                        for (int i = 0; i < lmtlb; i++) {
                            Axes.AxisX axis = lmtkt[i];
                            if (enumXAxisAutoPlacement == XAxisAutoPlacement.Explicit) {
                                bottom = axis.m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom;
                            }
                            // bottomPos moves down past each axis, and bottomExtent keeps the
                            // largest distance from bottomStart. For example, AllBottom with sizes
                            // 30 and 20 and spacing 5 gives extents 30, then 55.
                            if (bottom) {
                                bottomCount++;
                                if (bottomCount > 0) {
                                    bottomPos += axisSpacing;
                                }
                                bottomPos += lmtku[i];
                                if (bottomExtent < (bottomPos - bottomStart)) {
                                    bottomExtent = bottomPos - bottomStart;
                                }
                                // The navce shortfall is added after the maximum is taken, so it
                                // holds only until a later axis reaches farther. For example,
                                // sizes 30 and 20, navce 40 on the first axis and spacing 5 give
                                // 40, then 55.
                                if (applyMinimumHeight && (lmtku[i] < axis.navce)) {
                                    bottomExtent += axis.navce - lmtku[i];
                                }
                            } else {
                                // This mirrors the bottom side: topPos moves upward past each
                                // axis, and lmtle keeps the largest distance above topStart.
                                topCount++;
                                if (topCount > 0) {
                                    topPos -= axisSpacing;
                                }
                                topPos -= lmtku[i];
                                if (this.lmtle < (topStart - topPos)) {
                                    this.lmtle = topStart - topPos;
                                }
                                if (applyMinimumHeight && (lmtku[i] < axis.navce)) {
                                    this.lmtle += axis.navce - lmtku[i];
                                }
                            }
                            if (alternate) {
                                bottom = !bottom;
                            }
                        }
                    }
                    break;
            }
            // Automatic margins combine the title, the stacked axis extents, the legend margins,
            // the Y axis end labels and the horizontal scroll bars. Each of these can only raise
            // the margin.
            if (autoMargins) {
                float topMargin = 0f;
                float titleHeight = 0f;
                float bottomMargin = 0f;

                // Here a non-positive cached width triggers measuring, unlike the negative-height
                // test above. The title only counts toward a margin when its text is non-empty.
                if (((m_title != null) && m_title.m_bVisible) && !m_title.m_bDraggedByUser) {
                    if (m_title.natzw.Width <= 0f) {
                        m_title.natzw = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt);
                    }
                    titleHeight = m_title.natzw.Height;
                    if ((0 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 4) && (m_title.m_strTitleText.Length > 0)) {
                        topMargin = titleHeight + 4f;
                    }
                    if ((7 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 11) && (m_title.m_strTitleText.Length > 0)) {
                        bottomMargin = titleHeight + 4f;
                    }
                }
                // With auto-sized margins and a legend calculator, the top margin is at least the
                // legend's top margin plus lmtle, plus the title height for alignments 0 through
                // 4. For example, legend 30, lmtle 25 and title 20 give at least 75.
                topMargin += this.lmtle;
                if ((0 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 4)) {
                    if ((m_viewXY.m_bAutoSizeMargins && (m_legendBoxLayoutCalculator != null)) && (topMargin < (m_legendBoxLayoutCalculator.LegendMarginTop + this.lmtle) + titleHeight)) {
                        topMargin = (m_legendBoxLayoutCalculator.LegendMarginTop + this.lmtle) + titleHeight;
                    }
                } else if ((m_viewXY.m_bAutoSizeMargins && (m_legendBoxLayoutCalculator != null)) && (topMargin < (m_legendBoxLayoutCalculator.LegendMarginTop + this.lmtle))) {
                    topMargin = m_legendBoxLayoutCalculator.LegendMarginTop + this.lmtle;
                }
                if (topMargin < this.lmtle) {
                    topMargin = this.lmtle;
                }
                // The cast truncates, so fractional pixels of the top margin are dropped.
                marginTop = (int)topMargin;
                // The bottom margin follows the same rules using bottomExtent, LegendMarginBottom
                // and alignments 7 through 11.
                bottomMargin += bottomExtent;
                if ((7 <= ((int)(m_title.m_enumAlign))) && (((int)(m_title.m_enumAlign)) <= 11)) {
                    if ((m_viewXY.m_bAutoSizeMargins && (m_legendBoxLayoutCalculator != null)) && (bottomMargin < ((m_legendBoxLayoutCalculator.LegendMarginBottom + bottomExtent) + titleHeight))) {
                        bottomMargin = (m_legendBoxLayoutCalculator.LegendMarginBottom + bottomExtent) + titleHeight;
                    }
                } else if ((m_viewXY.m_bAutoSizeMargins && (m_legendBoxLayoutCalculator != null)) && (bottomMargin < (m_legendBoxLayoutCalculator.LegendMarginBottom + bottomExtent))) {
                    bottomMargin = m_legendBoxLayoutCalculator.LegendMarginBottom + bottomExtent;
                }
                marginBottom = (int)bottomMargin;
                // For each visible Y axis, the labels formatted at its maximum and minimum are
                // measured, and half of the tallest label is reserved at each edge. For example, a
                // 14 pixel label gives a margin of at least 7.
                float labelsTop = 0f;
                float labelsBottom = 0f;
                Views.ViewXY.ViewXY chartView = m_viewXY;
                // A null Y axis list counts as no axes.
                int axisCount = chartView.m_listYAxes != null ? chartView.m_listYAxes.Count : 0;
                for (int i = 0; i < axisCount; i++) {
                    Axes.AxisY yAxis = chartView.m_listYAxes[i];
                    if (yAxis.m_bVisible) {
                        // With auto formatting, the time format is chosen from the visible range
                        // m_dMaximum minus m_dMinimum. Otherwise the axis's own time format string
                        // is used.
                        string timeFormat = yAxis.m_bAutoFormatLabels ? ElvaRo.WinForms.Charting.Axes.AxisBase.GetTimeFormatByVisibleRange(yAxis.m_dMaximum - yAxis.m_dMinimum) : yAxis.m_strLabelsTimeFormat;
                        bool labelFlag;
                        string strBeyondMaxValues = yAxis.DoFormatLabelValue(yAxis.m_dMaximum, timeFormat, yAxis.m_strLabelsNumberFormat, out labelFlag);
                        string strBehindMinValues = yAxis.DoFormatLabelValue(yAxis.m_dMinimum, timeFormat, yAxis.m_strLabelsNumberFormat, out labelFlag);
                        ElvaRo.RenderingDefinitions.SharedFont labelFont = yAxis.nauzl;
                        // On a reversed axis the minimum's label is measured for the top and the
                        // maximum's for the bottom.
                        if (yAxis.m_bReversed) {
                            labelsTop = Math.Max(labelsTop, ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(strBehindMinValues, labelFont, yAxis.m_dLabelsAngle, lmtgt).Height);
                            labelsBottom = Math.Max(labelsBottom, ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(strBeyondMaxValues, labelFont, yAxis.m_dLabelsAngle, lmtgt).Height);
                        } else {
                            labelsTop = Math.Max(labelsTop, ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(strBeyondMaxValues, labelFont, yAxis.m_dLabelsAngle, lmtgt).Height);
                            labelsBottom = Math.Max(labelsBottom, ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(strBehindMinValues, labelFont, yAxis.m_dLabelsAngle, lmtgt).Height);
                        }
                    }
                }
                marginTop = Math.Max(marginTop, (int)(labelsTop / 2f));
                marginBottom = Math.Max(marginBottom, (int)(labelsBottom / 2f));
                // A scroll bar below the graph needs its Y offset plus its height plus twice its
                // border width. A bar above the graph uses the negated offset. For example, offset
                // Y 5, height 16 and border 1 need 23 pixels below.
                if (m_listHorizontalScrollBars != null) {
                    foreach (ElvaRo.WinForms.Charting.HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars) {
                        if (horizontalScrollBar.m_alignment == HorizontalScrollBarAlignment.BelowGraph) {
                            int belowHeight = (int)((horizontalScrollBar.m_offset.Y + horizontalScrollBar.m_size.Height) + (horizontalScrollBar.m_border.m_dWidth * 2.0));
                            if (marginBottom < belowHeight) {
                                marginBottom = belowHeight;
                            }
                        }
                        if (horizontalScrollBar.m_alignment == HorizontalScrollBarAlignment.AboveGraph) {
                            int aboveHeight = (int)((-horizontalScrollBar.m_offset.Y + horizontalScrollBar.m_size.Height) + (horizontalScrollBar.m_border.m_dWidth * 2.0));
                            if (marginTop < aboveHeight) {
                                marginTop = aboveHeight;
                            }
                        }
                    }
                }
                // graphTop becomes the origin for top-stacked axes in SetXAxesPositions. It takes
                // the larger of the float topMargin and the integer marginTop, and padding is then
                // added to it and to both returned margins.
                graphTop = System.Math.Max(topMargin, marginTop);
                graphTop += m_viewXY.m_iPaddingTop;
                marginTop = marginTop + m_viewXY.m_iPaddingTop;
                marginBottom = marginBottom + m_viewXY.m_iPaddingBottom;
            } else {
                // Fixed margins are the view's own top and bottom margins plus padding. They are
                // raised to the legend margins when margins auto-size and a legend calculator
                // exists.
                marginTop = m_viewXY.m_iMarginTop + m_viewXY.m_iPaddingTop;
                marginBottom = m_viewXY.m_iMarginBottom + m_viewXY.m_iPaddingBottom;
                if (m_viewXY.m_bAutoSizeMargins && m_legendBoxLayoutCalculator != null) {
                    if (marginTop < m_legendBoxLayoutCalculator.LegendMarginTop) {
                        marginTop = (int)m_legendBoxLayoutCalculator.LegendMarginTop;
                    }
                    if (marginBottom < m_legendBoxLayoutCalculator.LegendMarginBottom) {
                        marginBottom = (int)m_legendBoxLayoutCalculator.LegendMarginBottom;
                    }
                }
                graphTop = marginTop;
            }
            // graphBottom is recomputed from the final bottom margin, so bottom-stacked axes start
            // below every adjustment made above.
            graphBottom = lmtcs - marginBottom;
            SetXAxesPositions(axisSpacing, enumXAxisAutoPlacement, graphTop, graphBottom);
            RestorePaddings(m_viewXY, oldLeft, oldRight, oldTop, oldBottom);
            return result;
        }

        /// <summary>
        /// Replaces marginLeft and marginRight with values computed from the first axisCount X
        /// axes, ignoring what was passed in; with no axes both become 0. Each side gets half the
        /// widest end label plus one pixel. For example, a 40 pixel label at the minimum gives a
        /// left margin of 21.
        /// </summary>
        private void FitMarginsToXAxisLabels(int axisCount, ref int marginLeft, ref int marginRight) {
            int left = 0;
            int right = 0;
            for (int i = 0; i < axisCount; i++) {
                Axes.AxisX xaxis = lmtkt[i];
                // lineWidth is the npnzw result over m_listLabelWidths, truncated to int. Unlike
                // the end-label widths, it applies to both sides for every axis, visible or not.
                int lineWidth = (int)MathRoutines.npnzw<float>(xaxis.m_listLabelWidths);
                if (xaxis.m_bVisible) {
                    int minLabelWidth = (xaxis.MeasureMaxWidthLabelSizeInPixel(xaxis.m_dMinimum)).Item1;
                    int maxLabelWidth = (xaxis.MeasureMaxWidthLabelSizeInPixel(xaxis.m_dMaximum)).Item1;
                    // For a reversed axis the two end labels swap sides.
                    if (xaxis.m_bReversed) {
                        left = Math.Max(left, (maxLabelWidth / 2) + 1);
                        right = Math.Max(right, (minLabelWidth / 2) + 1);
                    } else {
                        left = Math.Max(left, (minLabelWidth / 2) + 1);
                        right = Math.Max(right, (maxLabelWidth / 2) + 1);
                    }
                }
                left = Math.Max(left, (lineWidth / 2) + 1);
                right = Math.Max(right, (lineWidth / 2) + 1);
            }
            marginLeft = left;
            marginRight = right;
        }

        /// <summary>
        /// Writes lmtlc[j], the pixel row of each X axis, so lmtku and lmtlc must hold lmtlb
        /// entries. In Off mode every axis gets top plus one. Bottom axes start at bottom and step
        /// down by client size plus spacing; top axes start at top and step up. For example,
        /// AllBottom with bottom 500, sizes 30 and 20 and spacing 5 gives 500 and 535. A placement
        /// value not listed leaves lmtlc unchanged.
        /// </summary>
        private void SetXAxesPositions(float spacing, XAxisAutoPlacement placement, float top, float bottom) {
            switch (placement) {
                case XAxisAutoPlacement.Off:
                    for (int j = 0; j < lmtlb; j++) {
                        this.lmtlc[j] = top + 1f;
                    }
                    return;


                case XAxisAutoPlacement.AllBottom: {
                        float bottomPos = bottom;
                        for (int j = 0; j < lmtlb; j++) {
                            this.lmtlc[j] = bottomPos; bottomPos += lmtku[j] + spacing;
                        }
                        return;
                    }
                case XAxisAutoPlacement.AllTop: {
                        float topPos = top;
                        for (int j = 0; j < lmtlb; j++) {
                            this.lmtlc[j] = topPos; topPos -= lmtku[j] + spacing;
                        }
                        return;
                    }
                // Alternation starts on the bottom here and on the top for TopThenBottom. Each
                // side keeps its own running position, so the third axis is placed after the first
                // one on the same side.
                case XAxisAutoPlacement.BottomThenTop: {
                        bool onBottom = true; float bottomPos = bottom; float topPos = top;
                        for (int j = 0; j < lmtlb; j++) {
                            if (onBottom) {
                                this.lmtlc[j] = bottomPos; bottomPos += lmtku[j] + spacing;
                            } else {
                                this.lmtlc[j] = topPos; topPos -= lmtku[j] + spacing;
                            } onBottom = !onBottom;
                        }
                        return;
                    }
                case XAxisAutoPlacement.TopThenBottom: {
                        bool onBottom = false; float bottomPos = bottom; float topPos = top;
                        for (int j = 0; j < lmtlb; j++) {
                            if (onBottom) {
                                this.lmtlc[j] = bottomPos; bottomPos += lmtku[j] + spacing;
                            } else {
                                this.lmtlc[j] = topPos; topPos -= lmtku[j] + spacing;
                            } onBottom = !onBottom;
                        }
                        return;
                    }
                // Explicit reads each axis's side, and any value other than Bottom goes on top.
                case XAxisAutoPlacement.Explicit: {
                        float bottomPos = bottom; float topPos = top;
                        for (int j = 0; j < lmtlb; j++) {
                            if (lmtkt[j].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom) {
                                this.lmtlc[j] = bottomPos; bottomPos += lmtku[j] + spacing;
                            } else {
                                this.lmtlc[j] = topPos; topPos -= lmtku[j] + spacing;
                            }
                        }
                        return;
                    }
            }
            return;
        }
        /// <summary>
        /// Sets the left and right margins from the Y axis gaps and writes lmtli. A left-side axis
        /// sits at marginLeft minus its offset; any other axis sits at graphRight plus its offset.
        /// lmtlk ends holding the left extent. With autoMargins, the returned margins never fall
        /// below the values passed in.
        /// </summary>
        private void CalculateYAxisMargins(Views.ViewXY.AxisLayout layout, bool autoMargins, ref int marginLeft, ref int marginRight, bool applyMinimumWidth, bool updateFlag) {
            // Save old content side margins.
            int oldLeft;
            int oldRight;
            int oldTop;
            int oldBottom;
            UnscalePaddingsForDpi(m_viewXY, out oldLeft, out oldRight, out oldTop, out oldBottom);
            // lmtlk and rightExtent collect how far axes reach past the left and right graph
            // edges. leftWidth and rightWidth are the working sums the placement modes build them
            // from.
            this.lmtlk = 0f;
            float rightExtent = 0f;
            double leftWidth = 0.0;
            double rightWidth = 0.0;
            // The initial margins are kept so automatic margins can be floored to them at the end.
            int initialLeft = marginLeft;
            int initialRight = marginRight;
            // lmtkn maps a segment index to the Y axis indices in that segment. It is cleared
            // here, and SetYAxesSides rebuilds it when the layout is segmented.
            this.lmtkn.Clear();
            bool segmented = false;
            YAxisAutoPlacement enumYAxisAutoPlacement = YAxisAutoPlacement.Off;
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (layout != null) {
                segmented = layout.SegmentedYAxesOk();
                enumYAxisAutoPlacement = layout.m_YAxisAutoPlacement;
                enumYAxesLayout = layout.m_YAxesLayout;
            }
            this.lmtlj = true;
            List<double> anchors = new List<double>();
            List<double> widths = new List<double>();
            List<double> positions = new List<double>();
            // anchors, widths and positions are parallel lists. The first two entries are
            // zero-width points at positions 0 and 1, so the edge search always has a candidate at
            // each graph edge. Y axis i lives at list index i + 2.
            anchors.Add(0d); widths.Add(0d); positions.Add(0d);
            anchors.Add(1d); widths.Add(0.0); positions.Add(1d);
            // With auto-sized margins, the incoming margins are raised to the legend margins. The
            // initial values saved above are taken before this.
            if (m_viewXY.m_bAutoSizeMargins) {
                if (marginLeft < this.m_legendBoxLayoutCalculator.LegendMarginLeft) { marginLeft = (int)this.m_legendBoxLayoutCalculator.LegendMarginLeft; }
                if (marginRight < this.m_legendBoxLayoutCalculator.LegendMarginRight) { marginRight = (int)this.m_legendBoxLayoutCalculator.LegendMarginRight; }
            }
            // lmtlg keeps each axis's gap as GetGapForAdjusting returned it, before any
            // minimum-width substitution.
            this.lmtlg.Clear();
            foreach (Axes.AxisY item in this.lmtlf) {
                double anchor = 0d;
                float width = item.GetGapForAdjusting(layout, this.lmtgt, out anchor);
                this.lmtlg.Add(width);
                // The & binds first, so the test is (Off and applyMinimumWidth) and width below
                // navdy. The gap then becomes navdy with its whole width on the outer side: anchor
                // 0 for axes past 50 percent, anchor 1 otherwise. In the edge formula below,
                // anchor is the share of the width left of the position.
                if (enumYAxisAutoPlacement == YAxisAutoPlacement.Off & applyMinimumWidth && width < item.navdy) {
                    anchor = (50d < item.m_dPositionInPercents) ? 0 : 1;
                    width = item.navdy;
                }
                anchors.Add(anchor); widths.Add(width); positions.Add(item.m_dPositionInPercents / 100d);
            }
            // Off mode solves for a graph width that fits both the entry reaching farthest left
            // and the one reaching farthest right inside lmtct. An entry's left edge is
            // lmtct*position - anchor*width, and its right edge is lmtct*position + (1 -
            // anchor)*width.
            if (enumYAxisAutoPlacement == YAxisAutoPlacement.Off) {
                double chartWidth = this.lmtct;
                double minEdge = double.MaxValue;
                int minIndex = -1;
                double maxEdge = double.MinValue;
                int maxIndex = -1;
                // Even i tests the left edge and odd i the right edge of entry i/2. The first
                // entry sets the minimum to 0, so only a negative, smaller left edge replaces it
                // later. Maxima are handled the same way with Math.Max.
                for (int i = 0; i < anchors.Count * 2; i++) {
                    int index = i / 2;
                    bool leftEdge = (0 == (i % 2));
                    double position = positions[index];
                    double width = widths[index];
                    double anchor = anchors[index];
                    double sign = -1;
                    if (!leftEdge) {
                        anchor = 1d - anchor;
                        sign = 1;
                    }
                    double edge = (chartWidth * position) + ((anchor * width) * sign);
                    if (leftEdge) {
                        if (Math.Min(edge, 0d) < minEdge) {
                            minEdge = edge;
                            minIndex = index;
                        }
                    } else if (Math.Max(edge, 0d) > maxEdge) {
                        maxEdge = edge;
                        maxIndex = index;
                    }
                }
                // For example, with lmtct 1000 and one axis at position 0, width 60 and anchor 1,
                // its left edge -60 wins on the left and the right graph edge wins on the right.
                // Then graphWidth is (1000 - 60 - 0) / (0 + 1) = 940, leftWidth is 60, and
                // rightWidth is 1000 - 940 - 60 = 0.
                double graphWidth = (((chartWidth - (anchors[minIndex] * widths[minIndex])) - (((1d - anchors[maxIndex])) * widths[maxIndex])) / ((-positions[minIndex]) + positions[maxIndex]));
                leftWidth = (-positions[minIndex] * graphWidth) + (anchors[minIndex] * widths[minIndex]);
                // When nothing reaches past the left edge, leftWidth is zero or less, and all of
                // the remaining width goes to the right.
                if (leftWidth <= 0d) {
                    rightWidth = chartWidth - graphWidth;
                } else {
                    rightWidth = chartWidth - graphWidth - leftWidth;
                }
                this.lmtlk = (float)leftWidth;
                rightExtent = (float)rightWidth;
            }
            // lmtli holds one X position per Y axis and is reallocated only when lmtlh changes.
            if ((this.lmtli == null) || (this.lmtli.Length != this.lmtlh)) {
                this.lmtli = new float[this.lmtlh];
            }
            // array holds each axis's offset outward from its graph edge. Entries not assigned
            // below stay 0, as they do for every axis in Off mode and in Stacked layout.
            double[] array = new double[this.lmtlf.Count];
            // In segmented layout, the k-th left axis of each segment shares layer k. Each layer
            // is as wide as its widest member across all segments, so the layers line up from
            // segment to segment.
            if (segmented) {
                double[] leftAnchored = new double[this.lmtlf.Count];
                double[] leftRest = new double[this.lmtlf.Count];
                double[] rightRest = new double[this.lmtlf.Count];
                double[] rightAnchored = new double[this.lmtlf.Count];
                double[] rightOffsets = new double[this.lmtlf.Count];
                double[] leftOffsets = new double[this.lmtlf.Count];
                Dictionary<int, List<int>>.KeyCollection segmentKeys = null;
                SetYAxesSides(enumYAxesLayout, layout, ref segmentKeys);
                // segmentKeys is filled by SetYAxesSides only when the layout is Segmented. Any other
                // layout leaves it null here.
                foreach (int key in segmentKeys) {
                    if (enumYAxisAutoPlacement != YAxisAutoPlacement.Off) {
                        List<int> axisIndexes;
                        this.lmtkn.TryGetValue(key, out axisIndexes);
                        int leftIndex = 0;
                        int rightIndex = 0;
                        foreach (int axisIndex in axisIndexes) {
                            int listIndex = axisIndex + 2;
                            double anchored = widths[listIndex] * anchors[listIndex];
                            double rest = widths[listIndex] - anchored;
                            // Positions below 0.4 count as left-side axes, here and when offsets
                            // are assigned below. leftIndex and rightIndex restart at 0 in every
                            // segment.
                            if (positions[listIndex] < 0.4) {
                                if (anchored > leftAnchored[leftIndex]) {
                                    leftAnchored[leftIndex] = anchored;
                                }
                                if (rest > leftRest[leftIndex]) {
                                    leftRest[leftIndex] = rest;
                                }
                                leftIndex++;
                            } else {
                                if (anchored > rightAnchored[rightIndex]) {
                                    rightAnchored[rightIndex] = anchored;
                                }
                                if (rest > rightRest[rightIndex]) {
                                    rightRest[rightIndex] = rest;
                                }
                                rightIndex++;
                            }
                        }
                    }
                }
                double leftSum = leftWidth;
                double rightSum = rightWidth;
                if (enumYAxisAutoPlacement != YAxisAutoPlacement.Off) {
                    for (int j = 0; j < rightAnchored.Length; j++) {
                        // Layer offsets accumulate outward: each layer starts where the previous
                        // one ended, and once the sum is non-zero a left layer also skips its rest
                        // part and a right layer its anchored part. For example, from leftWidth 0,
                        // left layers anchored 40 and 30 with no rest give offsets 0 and 40 and a
                        // left extent of 70.
                        leftOffsets[j] = leftSum + ((leftSum == 0d) ? 0d : leftRest[j]);
                        leftSum = leftOffsets[j] + leftAnchored[j];
                        rightOffsets[j] = rightSum + ((rightSum == 0d) ? 0d : rightAnchored[j]);
                        rightSum = rightOffsets[j] + rightRest[j];
                    }
                    // The extents are the totals after all layers. Each axis then takes its
                    // layer's offset, and axes at exactly 0 or 1 with applyMinimumWidth widen the
                    // extent to offset plus navdy.
                    this.lmtlk = (float)leftSum;
                    rightExtent = (float)rightSum;
                    foreach (int key in segmentKeys) {
                        List<int> axisIndexes;
                        this.lmtkn.TryGetValue(key, out axisIndexes);
                        int leftIndex = 0;
                        int rightIndex = 0;
                        foreach (int axisIndex in axisIndexes) {
                            array[axisIndex] = (positions[axisIndex + 2] < 0.4) ? leftOffsets[leftIndex++] : rightOffsets[rightIndex++];
                            Axes.AxisY axis = this.lmtlf[axisIndex];
                            if (positions[axisIndex + 2] == 0.0) {
                                if (applyMinimumWidth && (this.lmtlk < (float)array[axisIndex] + axis.navdy)) {
                                    this.lmtlk = (float)array[axisIndex] + axis.navdy;
                                }
                            }
                            if (positions[axisIndex + 2] == 1.0) {
                                if (applyMinimumWidth && (rightExtent < (float)array[axisIndex] + axis.navdy)) {
                                    rightExtent = (float)array[axisIndex] + axis.navdy;
                                }
                            }
                        }
                    }
                }
            } else if (enumYAxisAutoPlacement != YAxisAutoPlacement.Off) {
                // In non-segmented auto placement, Stacked keeps every axis on a side at offset 0
                // and takes the largest single reach per side. Layered gives each axis an offset
                // equal to the width already used on its side and then grows that width.
                rightWidth = leftWidth = 0d;
                for (int i = 2; i < anchors.Count; i++) {
                    Axes.AxisY axisy = this.lmtlf[i - 2];
                    if (enumYAxesLayout == YAxesLayout.Stacked) {
                        leftWidth = Math.Max(leftWidth, (1d - positions[i]) * widths[i] * anchors[i]);
                        rightWidth = Math.Max(rightWidth, (positions[i]) * widths[i] * (1d - anchors[i]));
                    } else {
                        // The first axis on a side adds only its anchored share, and later axes
                        // add their whole width. For example, two axes at position 0 with widths
                        // 50 and 40 and anchor 1: the first gets offset 0 and leftWidth 50; the
                        // second gets offset 50 and leftWidth 90.
                        array[i - 2] = (leftWidth * (1d - positions[i])) + (rightWidth * positions[i]) + ((rightWidth == 0d) ? 0 : (widths[i] * anchors[i]) * positions[i]) + ((leftWidth == 0d) ? 0 : ((widths[i] * (1d - anchors[i])) * (1d - positions[i])));
                        leftWidth += (1 - positions[i]) * widths[i] * ((leftWidth == 0) ? anchors[i] : 1);
                        rightWidth += (positions[i]) * widths[i] * ((rightWidth == 0) ? (1d - anchors[i]) : 1);
                    }
                    // Only axes at exactly position 0 or 1 update lmtlk and rightExtent. Any other
                    // position still changes leftWidth and rightWidth through the weights.
                    if (positions[i] == 0.0) {
                        if (this.lmtlk < (float)leftWidth) {
                            this.lmtlk = (float)leftWidth;
                        }
                        if (applyMinimumWidth && (this.lmtlk < (float)array[i - 2] + axisy.navdy)) {
                            this.lmtlk = (float)array[i - 2] + axisy.navdy;
                        }
                    }
                    if (positions[i] == 1.0) {
                        if (rightExtent < (float)rightWidth) {
                            rightExtent = (float)rightWidth;
                        }
                        if (applyMinimumWidth && (rightExtent < (float)array[i - 2] + axisy.navdy)) {
                            rightExtent = (float)array[i - 2] + axisy.navdy;
                        }
                    }
                }
            }
            // Each automatic side margin is the larger of the truncated axis extent and the X
            // label fit, which is computed over lmtlb axes as left by the X pass. The title,
            // vertical scroll bars, legend margins and padding are then applied.
            if ((layout != null) && autoMargins) {
                float leftExtent = this.lmtlk;
                int axesLeft = 0;
                int axesRight = 0;
                FitMarginsToXAxisLabels(this.lmtlb, ref axesLeft, ref axesRight);
                if (leftExtent < axesLeft) {
                    marginLeft = axesLeft;
                } else {
                    marginLeft = (int)leftExtent;
                }
                if (rightExtent < axesRight) {
                    marginRight = axesRight;
                } else {
                    marginRight = (int)rightExtent;
                }
                // A title centered on the left or right adds its width on that side. The width is
                // remeasured unless the user dragged the title, in which case the cached width in
                // natzw is used.
                if (((autoMargins && (m_title != null)) && ((m_title.m_bVisible && (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter)) || ((m_title.m_bVisible && (m_title.m_enumAlign == ChartTitleAlignment.RightCenter)))))) {
                    float titleWidth = 0f;
                    if (((m_title != null) && m_title.m_bVisible) && !m_title.m_bDraggedByUser) {
                        m_title.natzw.Width = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt).Width;
                    }
                    titleWidth = m_title.natzw.Width;
                    if (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter) {
                        marginLeft = marginLeft + (int)titleWidth;
                    } else {
                        marginRight = marginRight + (int)titleWidth;
                    }
                }
                // A scroll bar beside the graph needs its X offset plus its width plus twice its
                // border width on its side. For example, offset 4, width 17 and border 1 need 23.
                if (m_listVerticalScrollBars != null) {
                    foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars) {
                        if (verticalScrollBar.m_alignment == VerticalScrollBarAlignment.LeftToGraph) {
                            int leftBarWidth = (int)((verticalScrollBar.m_offset.X + verticalScrollBar.m_size.Width) + (verticalScrollBar.m_border.m_dWidth * 2.0));
                            if (leftBarWidth > marginLeft) {
                                marginLeft = leftBarWidth;
                            }
                        }
                        if (verticalScrollBar.m_alignment == VerticalScrollBarAlignment.RightToGraph) {
                            int rightBarWidth = (int)((verticalScrollBar.m_offset.X + verticalScrollBar.m_size.Width) + (verticalScrollBar.m_border.m_dWidth * 2.0));
                            if (rightBarWidth > marginRight) {
                                marginRight = rightBarWidth;
                            }
                        }
                    }
                }
                // In this branch the legend margins are added to the axis margin, while the
                // fixed-margin branch uses them only as a floor.
                if (m_viewXY.m_bAutoSizeMargins) {
                    marginLeft = marginLeft + (int)m_legendBoxLayoutCalculator.LegendMarginLeft;
                    marginRight = marginRight + (int)m_legendBoxLayoutCalculator.LegendMarginRight;
                }
                marginLeft = marginLeft + m_viewXY.m_iPaddingLeft;
                marginRight = marginRight + m_viewXY.m_iPaddingRight;
            } else {
                // Without automatic margins, the view's fixed left and right margins plus padding
                // are used, raised to the legend margins when margins auto-size.
                marginLeft = m_viewXY.m_margins.Left + m_viewXY.m_iPaddingLeft;
                marginRight = m_viewXY.m_margins.Right + m_viewXY.m_iPaddingRight;
                if (m_viewXY.m_bAutoSizeMargins) {
                    if (marginLeft < (int)this.m_legendBoxLayoutCalculator.LegendMarginLeft) {
                        marginLeft = (int)this.m_legendBoxLayoutCalculator.LegendMarginLeft;
                    }
                    if (marginRight < (int)this.m_legendBoxLayoutCalculator.LegendMarginRight) {
                        marginRight = (int)this.m_legendBoxLayoutCalculator.LegendMarginRight;
                    }
                }
            }
            // graphRight is the right graph edge measured within lmtct. Left-side axes (position
            // below 0.4) sit left of marginLeft by their offset, and the others sit right of
            // graphRight by theirs.
            double graphRight = this.lmtct - marginRight;
            for (int j = 0; j < this.lmtlf.Count; j++) {
                double offset = array[j];
                this.lmtli[j] = (positions[j + 2] < 0.4) ? (float)(marginLeft - offset) : (float)(graphRight + offset);
                this.lmtlf[j].navdt = false;
            }
            // This floor is applied after lmtli has been filled, so the axis positions keep the
            // margins computed above.
            if (autoMargins) {
                if (marginLeft < initialLeft) {
                    marginLeft = initialLeft;
                }
                if (marginRight < initialRight) {
                    marginRight = initialRight;
                }
            }

            RestorePaddings(m_viewXY, oldLeft, oldRight, oldTop, oldBottom);
        }
        /// <summary>
        /// For every Y axis, nauyw is set to -1 before CalculateAxisGap runs with the given flag.
        /// The X pass writes the same value before it remeasures an axis.
        /// </summary>
        private void RecalculateYAxisGaps(bool recalculate) {
            for (int i = 0; i < lmtlh; i++) {
                Axes.AxisY axis = lmtlf[i];
                axis.nauyw = -1f;
                axis.CalculateAxisGap(recalculate);
            }
        }

        /// <summary>
        /// Fills navdw once; a non-empty navdw returns at once. Auto-formatted axes take the format
        /// from nauzc after it is computed from a step sized to the axis's graph segment height.
        /// Other axes copy their number and time formats into navcq and navcr. navdw then gets the
        /// time format for Time and DateTime and the number format for other types. It stays empty
        /// for the map coordinate types, so those repeat this work on every call.
        /// </summary>
        private void ResolveYAxisLabelFormat(Axes.AxisY axis) {
            if (!string.IsNullOrEmpty(axis.navdw))
                return;

            if (axis.m_bAutoFormatLabels) {
                // The string from gtbbp.ljpln and dMaxAsNum are passed by ref to
                // CalculateAutolabelsFormat. The format kept is the one read from nauzc
                // afterwards.
                string text = global::gtbbp.ljpln(85464);
                double dMaxAsNum = 0;
                float currentGraphSegmentTop, currentGraphSegmentHeight;
                axis.GetGraphSegmentTopAndHeight(out currentGraphSegmentTop, out currentGraphSegmentHeight);
                int segmentInfo;
                double valueAtSegmentBottom = axis.CalculateStep(currentGraphSegmentHeight, out segmentInfo, lmtgt);
                axis.CalculateAutolabelsFormat(valueAtSegmentBottom, ref text, ref dMaxAsNum, double.NaN);
                axis.navdw = axis.nauzc;
                return;
            }

            axis.navcq = axis.m_strLabelsNumberFormat;
            axis.navcr = axis.m_strLabelsTimeFormat;
            switch (axis.m_valueType) {
                case AxisValueType.Time:
                case AxisValueType.DateTime:
                    axis.navdw = axis.m_strLabelsTimeFormat;
                    break;
                case AxisValueType.MapCoordsDegrees:
                case AxisValueType.MapCoordsDegNESW:
                case AxisValueType.MapCoordsDegMinSecNESW:
                case AxisValueType.MapCoordsDegPadMinSecNESW:
                    break;
                default:
                    axis.navdw = axis.m_strLabelsNumberFormat;
                    break;
            }

        }
        /// <summary>
        /// Groups Y axes by segment and assigns each one a side. For Segmented layout with
        /// SegmentedYAxesOk true, lmtkn is rebuilt from each axis's m_iSegmentIndex without
        /// repeated indices, and segmentKeys is set to its key collection, which follows later
        /// changes to lmtkn. Other layouts leave segmentKeys unchanged.
        /// </summary>
        private void SetYAxesSides(YAxesLayout yAxesLayout, Views.ViewXY.AxisLayout layout, ref Dictionary<int, List<int>>.KeyCollection segmentKeys) {
            YAxisAutoPlacement enumYAxisAutoPlacement = YAxisAutoPlacement.Off;
            bool segmented = false;
            if (layout != null) {
                enumYAxisAutoPlacement = layout.m_YAxisAutoPlacement;
                segmented = layout.SegmentedYAxesOk();
            }
            if (yAxesLayout == YAxesLayout.Segmented) {
                if (segmented) {
                    lmtkn.Clear();
                    for (int i = 0; i < lmtlh; i++) {
                        int dictionaryId = this.lmtlf[i].m_iSegmentIndex;
                        if (!lmtkn.ContainsKey(dictionaryId)) {
                            lmtkn.Add(dictionaryId, new List<int>());
                        }
                        if (!lmtkn[dictionaryId].Contains(i)) {
                            lmtkn[dictionaryId].Add(i);
                        }
                    }
                }
                segmentKeys = lmtkn.Keys;
                // In segmented layout, j restarts at 0 in each segment, so LeftThenRight puts the
                // first axis of every segment on the left and the second on the right.
                foreach (int key in segmentKeys) {
                    List<int> axisIndexes;
                    lmtkn.TryGetValue(key, out axisIndexes);
                    int axisCount = axisIndexes.Count;
                    for (int j = 0; j < axisCount; j++) {
                        int axisIndex = axisIndexes[j];
                        Axes.AxisY axisy = this.m_viewXY.m_listYAxes[axisIndex];
                        // An axis goes right for AllRight, for odd j under LeftThenRight, for even
                        // j under RightThenLeft, or when Explicit marks it Right. Every other case
                        // goes left.
                        bool placeRight =
                            (enumYAxisAutoPlacement == YAxisAutoPlacement.AllRight) ||
                            ((enumYAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight) && ((j % 2) == 1)) ||
                            ((enumYAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft) && ((j % 2) == 0)) ||
                            ((enumYAxisAutoPlacement == YAxisAutoPlacement.Explicit) && (axisy.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right));
                        AlignAutoPlacedYAxis(axisy, layout, placeRight);
                    }
                }
            } else {
                // Non-segmented layouts alternate by axis index across the whole list.
                for (int k = 0; k < this.lmtlh; k++) {
                    Axes.AxisY axis = this.lmtlf[k];
                    bool placeRight =
                        (enumYAxisAutoPlacement == YAxisAutoPlacement.AllRight) ||
                        ((enumYAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight) && ((k % 2) == 1)) ||
                        ((enumYAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft) && ((k % 2) == 0)) ||
                        ((enumYAxisAutoPlacement == YAxisAutoPlacement.Explicit) && (axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right));
                    AlignAutoPlacedYAxis(axis, layout, placeRight);
                }
            }
        }
        /// <summary>
        /// layout must not be null, since its m_YAxisAutoPlacement is read first. With auto
        /// placement on, the axis and its tick styles get Far for the right side or Near for the
        /// left, and m_dPositionInPercents becomes (1 - ToFactor(alignment)) * 100. With placement
        /// Off, the major tick alignment is only read.
        /// </summary>
        private void AlignAutoPlacedYAxis(Axes.AxisY axis, Views.ViewXY.AxisLayout layout, bool placeRight) {
            ElvaRo.WinForms.Charting.Alignment alignment = ElvaRo.WinForms.Charting.Alignment.Center;
            bool hasAlignment = axis.m_majorTickStyle != null;
            if (layout.m_YAxisAutoPlacement != YAxisAutoPlacement.Off) {
                alignment = placeRight ? ElvaRo.WinForms.Charting.Alignment.Far : ElvaRo.WinForms.Charting.Alignment.Near;
                if (hasAlignment) {
                    axis.m_majorTickStyle.m_enumAlignment = alignment;
                }
                if (axis.m_minorTickStyle != null) {
                    axis.m_minorTickStyle.m_enumAlignment = alignment;
                }
                axis.m_dPositionInPercents = ((1.0 - ChartExtensions.ToFactor(alignment)) * 100.0);
                axis.m_enumAlignment = (AlignmentHorizontal)(alignment);
                hasAlignment = true;
            } else if (hasAlignment) {
                alignment = axis.m_majorTickStyle.m_enumAlignment;
            }
            // When m_bYAxisTitleAutoplacement is set, the axis title and units follow the
            // alignment chosen or read above.
            if (hasAlignment && layout.m_bYAxisTitleAutoplacement) {
                if (axis.m_title != null) {
                    axis.m_title.m_enumHorizAlign = ChartExtensions.ToTitleAlignment(alignment);
                }
                if (axis.m_units != null) {
                    axis.m_units.m_enumHorizAlign = ChartExtensions.ToTitleAlignment(alignment);
                }
            }
        }
        /// <summary>
        /// Clamps a segment index into 0 to count minus 1 of m_listYAxisSegments. For example, with
        /// 3 segments, 5 becomes 2 and -2 becomes 0. An empty list yields 0, because count minus 1
        /// is -1 and the second test raises it.
        /// </summary>
        private static int ClampSegmentIndex(Views.ViewXY.AxisLayout layout, int segmentIndex) {
            if (layout.m_listYAxisSegments.Count <= segmentIndex) {
                segmentIndex = layout.m_listYAxisSegments.Count - 1;
            }
            if (segmentIndex < 0) {
                segmentIndex = 0;
            }
            return segmentIndex;
        }
    }
}
