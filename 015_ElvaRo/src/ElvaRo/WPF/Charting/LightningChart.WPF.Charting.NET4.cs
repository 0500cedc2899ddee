/*
 * Draws parts of an XY view through the GDI rendering device m_rdGDI: constant lines assigned to
 * an X axis, XY annotations (shadow, arrow, fill, border and text rows), the major grid of an X
 * axis, and the gap of a scale break. Clipping follows one stencil sequence throughout:
 * ClearStencil, then DrawDataAsStencil or DrawMaskShape, then ExcludeDrawDataFromStencil, then
 * ApplyStencil, then the drawing, then DisableStencil. Because the clip rectangle and stencil
 * belong to the shared device, each method either restores the clip rectangle it saved or disables
 * the stencil it enabled before returning. RenderAnnotation drives the annotation helpers:
 * ApplyAnnotationClip and ReleaseAnnotationClip around the arrow, RenderAnnotationBorder for the
 * outline, and RenderAnnotationText for the rows. The pass argument picks between the primary (0)
 * and secondary stored geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Primitives;

namespace ElvaRo.WPF.Charting {
public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {
        // Print target read by the GDI device at Destination.Print; the printer helper tawfc sets it.
        internal System.Drawing.Graphics m_destinationGraphicsPrintGDI;

    /// <summary>
    ///     Renders the constant lines that are assigned to the given X axis.
    /// </summary>
    private void RenderConstantLines(ElvaRo.WPF.Charting.Axes.AxisX axisX, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter renderPhase, int pass, ElvaRo.RenderingDefinitions.RectangleRD graphArea) {
        // With no constant lines in the view, nothing is drawn and no axis assignment is
        // attempted.
        if (this.m_viewXY.m_listConstantLineSeries == null || this.m_viewXY.m_listConstantLineSeries.Count < 1) {
            return;
        }

        float segmentTop = 0;
        float segmentHeight = 0;
        float lineY;
        bool skipLine = false;
        // Layered is the default when the view has no axis layout; only Stacked and Segmented
        // later narrow the clip to the Y segment.
        YAxesLayout yAxesLayout = YAxesLayout.Layered;
        if (this.m_viewXY.m_axisLayout != null) {
            yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
        }

        // When m_bApplyZIndex is set, the lines are drawn in ascending m_iZIndex order, so a
        // higher z index paints over a lower one; OrderBy is stable, so equal z indexes keep their
        // list order, and ToList takes a snapshot to iterate.
        foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine constantLine in this.m_viewXY.m_bApplyZIndex ? this.m_viewXY.m_listConstantLineSeries.OrderBy(p => p.m_iZIndex).ToList() : this.m_viewXY.m_listConstantLineSeries) {
            // A line with a negative X or Y axis index, or one that is hidden, is skipped entirely
            // and never reaches axis assignment.
            if (constantLine.m_iAssignXAxisIndex >= 0 && constantLine.m_iAssignYAxisIndex >= 0 && constantLine.m_bVisible) {
                // A line that fails CanHighlight for this view is re-parented to it before its
                // axes are resolved.
                if (!constantLine.CanHighlight(this.m_viewXY)) {
                    constantLine.SetNewParent(this.m_viewXY);
                }

                // The X axis is resolved for every eligible line, including lines that belong to
                // other X axes, so a bad index throws here even when another axis is being drawn.
                if (!this.m_viewXY.AssignSeriesXAxis(constantLine)) {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(69057), false);
                }

                // Only lines whose resolved X axis is the axis passed in are drawn; the caller
                // runs this once per X axis.
                if (constantLine.m_axisX == axisX) {
                    if (!this.m_viewXY.AssignSeriesYAxis(constantLine)) {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(68999), false);
                    }

                    // Lines marked behind are drawn only in the Behind phase and other lines only
                    // in the OnFront phase, so any other phase draws nothing and each line is
                    // drawn in at most one phase.
                    if ((constantLine.m_bIsBehind && avwyiIsFirstPhase(renderPhase)) || (!constantLine.m_bIsBehind && renderPhase == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront)) {
                        // The segment top and height serve twice: to map the line's value to a
                        // pixel and to build the stack segment clip further down.
                        constantLine.m_axisY.GetGraphSegmentTopAndHeight(
                            out segmentTop,
                            out segmentHeight);
                        skipLine = false;
                        // skipLine is reset before each event so a handler can cancel only the
                        // current line; when it is set to true, the line is not drawn and its
                        // state is left untouched.
                        constantLine.RaiseBeforeSeriesRenderingEvent(ref skipLine);
                        if (!skipLine) {
                            // The gap stays -1 unless the active range points at a scale break
                            // through a non-negative ScaleBreakIndex.
                            float gap = -1;
                            bool reversed = axisX.m_bReversed;
                            if (0 <= axisX.m_activeAxisRange.ScaleBreakIndex) {
                                gap = (float)axisX.m_listScaleBreaks[axisX.m_activeAxisRange.ScaleBreakIndex].m_dGap;
                            }
                            // Pass 0 takes the horizontal extent from the X axis primary range
                            // rectangle, any other pass from the secondary one.
                            float left = pass == 0 ? constantLine.m_axisX.m_rectPrimaryRange.Left : constantLine.m_axisX.m_rectSecondaryRange.Left;
                            float right = pass == 0 ? constantLine.m_axisX.m_rectPrimaryRange.Right : constantLine.m_axisX.m_rectSecondaryRange.Right;
                            bool hasScaleBreak = axisX.HasScaleBreaksInRange(pass);
                            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi linePath = null;
                            // The line's Y is the pixel of m_dValue inside the Y axis segment,
                            // passed through MathRoutines.rblfn.
                            lineY = (float)MathRoutines.rblfn(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, segmentTop, segmentHeight));
                            if (axisX.m_activeAxisRange != null) {
                                // With scale breaks in range, the horizontal clip is chained
                                // across segments through rbnbt: each call stores the edge it
                                // reached, and when rbnbs is false the next call starts from that
                                // stored edge. For example, not reversed, with DrawRectangle.Right
                                // 400 and gap 10, right becomes 410 and rbnbt 410, and the next
                                // segment's left starts at 410.
                                if (hasScaleBreak) {
                                    if (reversed) {
                                        if (!constantLine.rbnbs) {
                                            right = constantLine.rbnbt;
                                        }
                                        // Reversed axes grow the other way: the left edge moves
                                        // the gap width left of the range, for example
                                        // DrawRectangle.Left 200 and gap 10 give 190, truncated to
                                        // int and stored in rbnbt.
                                        left = (int)(axisX.m_activeAxisRange.DrawRectangle.Left - gap);
                                        constantLine.rbnbt = (int)left;
                                    }
                                    else {
                                        if (!constantLine.rbnbs) {
                                            left = constantLine.rbnbt;
                                        }
                                        right = axisX.m_activeAxisRange.DrawRectangle.Right + gap;
                                        constantLine.rbnbt = (int)right;
                                    }
                                }
                            }

                            // m_rect records the line's area: it starts at rbixo, is rbixd - rbixo
                            // - rbixp wide, and is centred on lineY with the line width as height.
                            // For example, lineY 100 and width 3 give top (int)98.5 = 98 and
                            // height 3.
                            if (pass == 0) {
                                constantLine.m_rect = new RectangleRD(this.rbixo, (int)(lineY - constantLine.m_lineStyle.m_dWidth / 2d), this.rbixd - this.rbixo - this.rbixp, (int)constantLine.m_lineStyle.m_dWidth);
                            }
                            else {
                                constantLine.m_rect = new RectangleRD(this.rbixo, (int)(lineY - constantLine.m_lineStyle.m_dWidth / 2d), this.rbixd - this.rbixo - this.rbixp, (int)constantLine.m_lineStyle.m_dWidth);
                            }

                            RectangleRD clipRect;
                            RectangleRD drawRect;
                            // A highlighted line is drawn 2 pixels wider, in its own colour
                            // blended at 50 toward the highlight colour.
                            if (constantLine.IsHighlighted()) {
                                ColorRD highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient)
                                    ;
                                float extraWidth = 0;
                                // Blink takes the blend colour from rbiwi instead of the default
                                // gradient and bumps rbixa on each highlighted draw.
                                if (constantLine.m_mouseHighlight == Highlight.Blink) {
                                    constantLine.m_bIsDrawnHighlighted = true;
                                    highlightColor = this.rbiwi
                                        ;
                                    this.rbixa++;
                                    extraWidth = 2;
                                }
                                else {
                                    constantLine.m_bIsDrawnHighlighted = true;
                                    highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors
                                        .SimpleHighlightGradient);
                                    extraWidth = 2;
                                }
                                // The path spans from rbjex to rbixd - rbjez at lineY; the visible
                                // part is decided later by the clip rectangle and stencil, not by
                                // these end points.
                                linePath = this.m_rdGDI.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat (
                                    this.rbjex, lineY), new ElvaRo.RenderingDefinitions.PointFloat (this.rbixd - this.rbjez, lineY)
                                    }
                                    , false, (float)(constantLine.m_lineStyle.m_dWidth + extraWidth), ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(constantLine.m_lineStyle.m_enumPattern), constantLine.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)constantLine.m_lineStyle.m_enumAntiAliasing
                                    , constantLine.m_lineStyle.m_color.CalculateGradient(highlightColor, 50d).ToArgb(), constantLine.m_lineStyle.m_dashStyle
                                    , true, false);
                            }
                            else {
                                // m_bIsDrawnHighlighted records which look was drawn last, so it
                                // is cleared on every plain draw.
                                constantLine.m_bIsDrawnHighlighted = false;
                                linePath = this.m_rdGDI.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat (
                                    this.rbjex, lineY), new ElvaRo.RenderingDefinitions.PointFloat (this.rbixd - this.rbjez, lineY)
                                    }
                                    , false, (float)constantLine.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(constantLine.m_lineStyle.m_enumPattern), constantLine.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)constantLine.m_lineStyle.m_enumAntiAliasing
                                    , constantLine.m_lineStyle.m_color.ToArgb(), constantLine.m_lineStyle.m_dashStyle, true, false);
                            }

                            // The clip keeps the vertical extent of graphArea but takes the left
                            // and right computed above, including any scale-break extension.
                            clipRect = graphArea;
                            clipRect.X = left;
                            clipRect.Width = right - left;
                            // rbnbs is cleared after each drawn line, so the next call in a
                            // scale-break chain continues from rbnbt.
                            constantLine.rbnbs = false;
                            // Limiting to the stack segment only takes effect in Stacked or
                            // Segmented layouts; the segment band is intersected with graphArea so
                            // it cannot reach past the graph. In Layered layout the horizontal
                            // clip is used as is.
                            if (constantLine.m_bLimitYToStackSegment) {
                                if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented)) {
                                    RectangleRD segmentRect = new RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
                                    segmentRect.Intersect(graphArea);
                                    drawRect = segmentRect;
                                }
                                else {
                                    drawRect = clipRect;
                                }
                            }
                            else {
                                drawRect = clipRect;
                            }

                            // With clip areas, the stencil starts as clipRect and the clip areas
                            // are carved out of it, so the line is hidden inside them; the clip
                            // path is disposed once the stencil has been applied.
                            if (constantLine.m_aClipAreas != null) {
                                this.m_rdGDI.ClearStencil();
                                this.m_rdGDI.DrawDataAsStencil(clipRect);
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipPath = this.MakeClipAreasDrawDataGDI(constantLine, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                                this.m_rdGDI.ExcludeDrawDataFromStencil(clipPath);
                                this.m_rdGDI.ApplyStencil();
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(clipPath);
                            }

                            // The clip rectangle and the stencil both apply, so the line shows
                            // only where the two overlap.
                            this.m_rdGDI.SetClipRect(drawRect);
                            this.m_rdGDI.DrawWithDrawData(linePath, true);
                            // The stencil is disabled only when it was enabled above, so later
                            // drawing on the device is not masked by this line's clip areas.
                            if (constantLine.m_aClipAreas != null) {
                                this.m_rdGDI.DisableStencil();
                            }
                            // linePath is rebuilt on every call and belongs to this method, so it
                            // is disposed right after drawing.
                            linePath.Dispose();

                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref constantLine.rbnfn);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Tells whether the render phase is the one drawn behind the series.
    /// </summary>
    private static bool avwyiIsFirstPhase(global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter renderPhase) {
        // Only Behind counts as the first phase; OnFront and any other value return false.
        return renderPhase == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind;
    }

    /// <summary>
    ///     Renders an XY annotation: its shadow, fill, border and text.
    /// </summary>
    private ElvaRo.RenderingDefinitions.RectangleRD RenderAnnotation(
        double xValue,
        double yValue,
        int pass,
        int stage,
        ElvaRo.RenderingDefinitions.RectangleRD result,
        ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation,
        AxisRange segment = null) {
        // An annotation whose owner is not valid for this view is re-parented first, and its text
        // style is re-parented to the annotation on every call.
        if (!annotation.OwnerAndChartValid(this.m_viewXY))
            {
                annotation.SetNewParent(this.m_viewXY);
            }
            if (annotation.m_textStyle != null) {
                annotation.m_textStyle.SetNewParent(annotation);
            }

            // Axes are resolved from their assigned indexes only when not yet set, so an already
            // resolved axis is kept.
            if (annotation.m_axisX == null) {
                annotation.rbnxs(annotation.m_iAssignXAxisIndex);
            }
            if (annotation.m_axisY == null) {
                annotation.rbnxr(annotation.m_iAssignYAxisIndex);
            }

            // When rbqvg rejects this pass, stage and segment, the annotation's draw data is freed
            // and Empty is returned without drawing anything.
            if (!annotation.rbqvg(pass, stage, segment)) {
                annotation.FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }

            // With a segment, AxisValuesBoundaries sizing rebuilds from the segment itself, and
            // other sizings take the segment's Minimum and Maximum as the two values; without a
            // segment, xValue and yValue are used.
            if (segment != null) {
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries) {
                    annotation.RebuildDrawData(segment, pass, true);
                }
                else {
                    annotation.RebuildDrawDataGDI(segment.Minimum, segment.Maximum, pass);
                }
            }
            else {
                annotation.RebuildDrawDataGDI(xValue, yValue, pass);
            }
            // The draw data of this pass is flagged dirty after each rebuild.
            annotation.m_aIsDrawDataDirty[pass] = true;

            ElvaRo.WPF.Charting.Axes.AxisX axisX = null;
            bool clipOnScaleBreak = false;
            XAxisScrollMode scrollMode = XAxisScrollMode.None;
            if (annotation.m_axisX != null) {
                axisX = annotation.m_axisX;
                scrollMode = axisX.m_enumScrollMode;
                // Scale-break clipping holds only when all four conditions hold: the axis has
                // breaks in range for this pass, the annotation asks for it, the pass is 0, and
                // the axis does not scroll.
                clipOnScaleBreak = axisX.HasScaleBreaksInRange(pass) && annotation.m_bClipOnScaleBreak && (pass == 0 && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.None);
            }

            // The text area starts as the whole render area, rbixd wide and rbixc high, with the
            // background area equal to it.
            ElvaRo.RenderingDefinitions.RectangleRD textArea = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, this.rbixd, this.rbixc);
            // By default, the text area is the whole render area
            ElvaRo.RenderingDefinitions.RectangleRD backgroundArea = textArea;
            global::ElvaRo.RenderingEngine.DrawData clipRegion = null;
            bool limitedToAxis = false;
            if (axisX != null) {
                // Limit the text area inside the current axis' margins
                if (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling) {
                    if (!clipOnScaleBreak) {
                        if (annotation.m_bLimitInsideGraphMargins)
                        {
                            textArea = axisX.m_rectPrimaryRange;
                            // Limit the background drawing area to current axis' margins
                            backgroundArea = textArea;
                            limitedToAxis = true;
                        }
                    }
                }
            }
            if (!limitedToAxis) {
                // In every other case CreateAnnotationClipMask can adjust both areas through ref
                // and returns the region to cut out of the stencil, which may be null.
                clipRegion = this.CreateAnnotationClipMask(pass, stage, annotation, segment, clipOnScaleBreak, ref textArea, ref backgroundArea, false);
            }

            ElvaRo.RenderingDefinitions.PointFloat center;
            ElvaRo.RenderingDefinitions.SizeFloat size;
            ElvaRo.RenderingDefinitions.PointFloat textLocation;
            ElvaRo.RenderingDefinitions.PointFloat textAnchor;

            // The clip in force on entry is saved so the method can put it back just before
            // returning.
            ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rdGDI.GetClipRect();
            // Pass 0 reads the geometry fields ending in 0 and any other pass those ending in 1,
            // as laid down by the rebuild above.
            if (pass == 0) {
                center = annotation.m_pnRenderLocationCoord0;
                size = annotation.m_renderFillSize0;
                textLocation = annotation.m_pnTextLocation0;
                textAnchor = annotation.m_pnTextAnchor0;
            }
            else {
                center = annotation.m_pnRenderLocationCoord1;
                size = annotation.m_renderFillSize1;
                textLocation = annotation.m_pnTextLocation1;
                textAnchor = annotation.m_pnTextAnchor1;
            }
            // Arrow annotations get no shadow, and a shadow is drawn only when its fill stencil
            // exists.
            if (annotation.m_style != AnnotationStyle.Arrow) {
                if (annotation.m_shadow.m_bVisible) {
                    if (annotation.m_ddGDIShadowFillStencil != null) {
                        // The shadow rectangle is the fill size centred on the render location and
                        // shifted by the shadow offset; for example, centre (100,50), size 40x20
                        // and offset (3,3) give (83,43,40,20).
                        ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2 + annotation.m_shadow.m_offset.m_iX, center.Y - size.Height / 2 + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
                        this.m_rdGDI.SetClipRect(textArea);
                        this.m_rdGDI.ClearStencil();
                        this.DrawMaskShape(annotation.m_ddGDIShadowFillStencil);

                        // clipRegion may be null or another DrawData type, so the as cast passes
                        // null in that case.
                        this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);

                        this.m_rdGDI.ApplyStencil();
                        // A temporary solid Fill carries the shadow colour and is disposed after
                        // this single use.
                        Fill shadowFill = new Fill(null);
                        shadowFill.m_color = annotation.m_shadow.m_color;
                        shadowFill.m_enumGradientFillType = GradientFill.Solid;
                        this.RenderBorderedFill(
                            shadowRect,
                            annotation.m_pnRenderFillAnchor.ToChartType(),
                            shadowFill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent);
                        this.m_rdGDI.DisableStencil();
                        shadowFill.Dispose();
                    }
                }
            }

            // Arrow lines use the background area; for filled styles the stencil is rbjfz or rbjga
            // minus the fill shape and the clip region, so no part of the arrow shows inside the
            // filled body.
            if (annotation.m_ddGDIArrowLineDrawData != null) {
                this.m_rdGDI.SetClipRect(backgroundArea);
                if (annotation.IsFilledStyle() && annotation.m_ddGDIFillStencil != null) {
                    this.m_rdGDI.ClearStencil(this.rbjad);
                    if (annotation.m_bLimitInsideGraphMargins) {
                        this.m_rdGDI.DrawDataAsStencil(this.rbjfz);
                    }
                    else {
                        this.m_rdGDI.DrawDataAsStencil(this.rbjga);
                    }
                    this.m_rdGDI.ExcludeDrawDataFromStencil(annotation.m_ddGDIFillStencil);

                    this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);

                    this.m_rdGDI.ApplyStencil();
                }
                else {
                    // Without a filled body, only the clip region is cut out, and only when one
                    // exists.
                    this.ApplyAnnotationClip(annotation, clipRegion);
                }
                this.m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowLineDrawData);
                if (annotation.m_ddGDIArrowBeginTip != null) {
                    this.m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowBeginTip);
                }
                if (annotation.m_ddGDIArrowEndTip != null) {
                    this.m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowEndTip);
                }
                // The stencil is disabled when either the fill stencil or the clip region exists,
                // covering both branches above.
                this.ReleaseAnnotationClip(annotation.m_ddGDIFillStencil, clipRegion);
            }

            this.m_rdGDI.SetClipRect(textArea);
            // Fill, border and text are drawn unless scale-break clipping is on, in which case
            // they are drawn only when rbquy is true.
            if (!clipOnScaleBreak || annotation.rbquy) {
                // The body fill needs fill stencil data, a fill style other than None, and a
                // filled annotation style.
                if (annotation.m_ddGDIFillStencil != null) {
                    if (annotation.m_fill.m_enumStyle != RectFillStyle.None) {
                        if (annotation.IsFilledStyle()) {
                            this.m_rdGDI.ClearStencil();
                            this.DrawMaskShape(annotation.m_ddGDIFillStencil);

                            this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);
                            this.m_rdGDI.ApplyStencil();
                            // The fill rectangle is the shadow rectangle without the offset: the
                            // fill size centred on the render location.
                            ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);

                            this.RenderBorderedFill(
                                fillRect,
                                annotation.m_pnRenderFillAnchor.ToChartType(),
                                annotation.m_fill,
                                false,
                                textArea,
                                annotation.m_dAngle,
                                BorderType.None,
                                0,
                                ColorRD.Transparent,
                                ColorRD.Transparent);
                            this.m_rdGDI.DisableStencil();
                        }
                    }
                }

                // No border is drawn for Arrow style, a hidden border, or missing border data.
                if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && annotation.m_ddGDIBorder != null) {
                    this.RenderAnnotationBorder(pass, annotation, annotation.m_ddGDIBorder, clipRegion);
                }

                if (annotation.m_textStyle.m_bVisible) {
                    // ApplyAnnotationClip reports whether it enabled the stencil, so it is
                    // disabled only in that case.
                    bool clipped = this.ApplyAnnotationClip(annotation, clipRegion);
                    this.RenderAnnotationText(annotation, textLocation, textAnchor);
                    if (clipped) {
                        this.m_rdGDI.DisableStencil();
                    }
                }
            }

            // The measured text rectangle is cleared after each draw; RenderAnnotationText
            // measures again on the next call.
            annotation.m_rectTextMeasured = RectangleRD.Empty;
            // The clip region is created by this method and is disposed here once every stage is
            // done with it.
            if (clipRegion != null) {
                clipRegion.Dispose();
            }
            this.m_rdGDI.SetClipRect(previousClip);
            // On the drawn path the result argument is returned unchanged; only the skipped path
            // returns Empty.
            return result;
        }

    /// <summary>
    ///      Renders the border of an annotation.
    /// </summary>
    private void RenderAnnotationBorder(int pass, ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi borderPath, global::ElvaRo.RenderingEngine.DrawData clipRegion) {
        // An opaque border is drawn straight from its path, with the stencil used only to cut out
        // the clip region. Otherwise the border path becomes the stencil and the covered area is
        // filled once with m_fillBorder over the pass's border rectangle.
        if (annotation.m_lineStyleBorder.m_color.A == 255) {
            if (clipRegion != null) {
                this.m_rdGDI.ClearStencil(this.rbjad);
                this.m_rdGDI.DrawDataAsStencil(borderPath);
                this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);
                this.m_rdGDI.ApplyStencil();
            }
            this.m_rdGDI.DrawWithDrawData(borderPath, true);
            if (clipRegion != null) {
                this.m_rdGDI.DisableStencil();
            }
        }
        else {
            this.m_rdGDI.ClearStencil(this.rbjad);
            this.m_rdGDI.DrawDataAsStencil(borderPath);
            if (clipRegion != null) {
                this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);
            }
            this.m_rdGDI.ApplyStencil();
            ElvaRo.RenderingDefinitions.RectangleRD borderRect;
            if (pass == 0) {
                borderRect = annotation.m_rectBorder0;
            }
            else {
                borderRect = annotation.m_rectBorder1;
            }
            // m_fillBorder takes its colour from the border line colour on every call, so any
            // colour set on it earlier is replaced.
            annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;
            // The fill is anchored at its centre (0.5, 0.5) with angle 0; the rotation is already
            // in the border path used as the stencil.
            this.RenderBorderedFill(borderRect, new ElvaRo.WPF.Charting.PointFloat(0.5F, 0.5F), annotation.m_fillBorder, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent);
            this.m_rdGDI.DisableStencil();
        }
    }

    /// <summary>
    ///      Releases the clipping set for the annotation, if any was set.
    /// </summary>
    private void ReleaseAnnotationClip(global::ElvaRo.RenderingEngine.DrawData fillRegion, global::ElvaRo.RenderingEngine.DrawData clipRegion) {
        // Mirrors the stencil use in RenderAnnotation: when both regions are null no stencil was
        // enabled, and the stencil is left as it is.
        if (fillRegion != null || clipRegion != null) {
            this.m_rdGDI.DisableStencil();
        }
    }

    /// <summary>
    ///     Sets the clipping for the annotation; returns true when a clipping was set.
    /// </summary>
    private bool ApplyAnnotationClip(ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, global::ElvaRo.RenderingEngine.DrawData clipRegion) {
        // With no clip region the stencil is left alone and false is returned; on true the caller
        // must call DisableStencil after drawing.
        if (clipRegion != null) {
            this.m_rdGDI.ClearStencil(this.rbjad);
            // The base stencil is rbjfz for annotations limited inside the graph margins and rbjga
            // otherwise, and the clip region is then cut out of it.
            if (annotation.m_bLimitInsideGraphMargins) {
                this.m_rdGDI.DrawDataAsStencil(this.rbjfz);
            }
            else {
                this.m_rdGDI.DrawDataAsStencil(this.rbjga);
            }
            this.m_rdGDI.ExcludeDrawDataFromStencil(clipRegion as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi);
            this.m_rdGDI.ApplyStencil();
            return true;
        }
        return false;
    }

    /// <summary>
    ///     Renders the text rows of an annotation, with their text shadow.
    /// </summary>
    private void RenderAnnotationText(ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, ElvaRo.RenderingDefinitions.PointFloat textLocation, ElvaRo.RenderingDefinitions.PointFloat textAnchor) {
        // The location is truncated to whole pixels and is also the pivot for rotating each row.
        ElvaRo.RenderingDefinitions.PointFloat location = new ElvaRo.RenderingDefinitions.PointFloat((int)textLocation.X, (int)textLocation.Y);
        global::ElvaRo.RenderingDefinitions.SharedFont font = annotation.m_textStyle.m_font;
        // The annotation is measured before its bounds are read from m_rectTextMeasured and its
        // rows are laid out.
        annotation.MeasureAnnotation(true);
        ElvaRo.RenderingDefinitions.PointFloat rowPosition;
        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem textItem;
        ElvaRo.RenderingDefinitions.RectangleRD bounds = annotation.m_rectTextMeasured;
        // The offset moves the text block so its anchor lands on the location. For example, bounds
        // 80x30 with anchor (0,0) give offset (40,15), putting the block's top-left at the
        // location; anchor (0.5,0.5) gives no offset.
        PointFloat offset = new PointFloat(bounds.Width * (0.5F - textAnchor.X), bounds.Height * (0.5F - textAnchor.Y));
        float centerX = location.X + MathRoutines.RoundToInt(offset.X);
        float centerY = location.Y + MathRoutines.RoundToInt(offset.Y);
        float halfWidth = bounds.Width / 2;
        // leftX and rightX are the block edges used by Left and Right multi-line alignment.
        float leftX = centerX - halfWidth;
        float rightX = centerX + halfWidth;
        ElvaRo.RenderingDefinitions.PointFloat textZoomCenter = new ElvaRo.RenderingDefinitions.PointFloat(0.5F, 0.5F);
        // The angle in radians is used only by RotatePoint; the draw calls take m_dAngle in
        // degrees.
        float angle = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);
        ElvaRo.RenderingDefinitions.RectangleRD rowRect;
        rowRect = new ElvaRo.RenderingDefinitions.RectangleRD();
        // rowY starts at the block top; the first row adds half a row height so rowY becomes each
        // row's centre, and every row then adds a full height. For example, centreY 100, height 30
        // and row height 15 give row centres 92.5 and 107.5.
        float rowY = centerY - bounds.Height / 2f;
        // With no rows, nothing is drawn and no shadow is queued.
        if (0 < annotation.m_iRowCount) {
            rowRect.Height = annotation.m_fRowHeight;
            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) {
                // Text shadow needs to be drawn in separate loop, so that
                // the actual text does not get overwritten
                for (int row = 0; row < annotation.m_iRowCount; row++) {
                    // The shadow loop repeats the row layout of the text loop exactly, so each
                    // shadow lines up with its row.
                    string rowText = annotation.m_sRowStrings[row];
                    rowRect.Width = annotation.m_fRowWidths[row];
                    if (row == 0) {
                        rowY += rowRect.Height / 2f;
                    }
                    float rowX;
                    // Left alignment puts the row centre half its width right of leftX; for
                    // example, leftX 60 and row width 30 give 75.
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                        rowX = leftX + rowRect.Width / 2f;
                    }
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                        rowX = rightX - rowRect.Width / 2f;
                    }
                    else {
                        rowX = centerX;
                    }
                    rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                    rowY += rowRect.Height;
                    // A row is rotated about the location only when the angle is not a whole
                    // multiple of 360 degrees.
                    if ((annotation.m_dAngle % 360d) != 0) {
                        ElvaRo.WPF.Charting.Axes.AxisRoundBase.RotatePoint(location, ref rowPosition, angle);
                    }
                    TextShadow textShadow = annotation.m_textStyle.m_shadow;
                    if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow) {
                        // A drop shadow is the row drawn once, shifted by the shadow offset, in
                        // the shadow colour.
                        ElvaRo.RenderingDefinitions.PointFloat shadowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + textShadow.m_offset.m_iX, rowPosition.Y + textShadow.m_offset.m_iY);
                        ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.Location, rowRect.Size);
                        // With layer grouping the row goes into m_listBatchTexts with a centred
                        // anchor instead of being drawn now.
                        if (annotation.m_bLayerGrouping) {
                            textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, shadowPosition, 
                            font, annotation.m_textStyle.m_shadow.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref shadowRect);
                            textItem.m_pnAnchor = textZoomCenter;
                            annotation.m_listBatchTexts.Add(textItem);
                        }
                        else {
                            this.m_rdGDI.DrawRotatedAnchoredString(rowText, shadowPosition, textZoomCenter, 
                            global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, font, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref shadowRect);
                        }
                    }
                    else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast) {
                        // The two tables list the eight pixels surrounding the row centre, so the
                        // contrast colour outlines the text on all sides.
                        int[] offsetsX = new int[] {1, 1, 1, 0, -1, -1, -1, 0};
                        int[] offsetsY = new int[] {-1, 0, 1, 1, 1, 0, -1, -1};
                        for (int direction = 0; direction < 8; direction++) {
                            ElvaRo.RenderingDefinitions.RectangleRD contrastRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.Location, rowRect.Size);
                            ElvaRo.RenderingDefinitions.PointFloat contrastPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + offsetsX[direction], rowPosition.Y + offsetsY[direction]);
                            if (annotation.m_bLayerGrouping) {
                                // In grouped mode, the contrast copies are queued with the
                                // contrast colour too.
                                textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, contrastPosition, 
                                font, annotation.m_textStyle.m_shadow.m_contrastColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref contrastRect);
                                textItem.m_pnAnchor = textZoomCenter;
                                annotation.m_listBatchTexts.Add(textItem);
                            }
                            else {
                                this.m_rdGDI.DrawRotatedAnchoredString(rowText, contrastPosition, textZoomCenter, 
                                global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, font, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref contrastRect);
                            }
                        }
                    }
                }
                // rowY goes back to the block top so the text loop lays out the rows from the
                // start.
                rowY = centerY - bounds.Height / 2f;
            }
            // The text is drawn after every shadow, so no shadow copy covers the text.
            for (int row = 0; row < annotation.m_iRowCount; row++) {
                string rowText = annotation.m_sRowStrings[row];
                rowRect.Width = annotation.m_fRowWidths[row];
                if (row == 0) {
                    rowY += rowRect.Height / 2f;
                }
                float rowX;
                if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                    rowX = leftX + rowRect.Width / 2f;
                }
                else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                    rowX = rightX - rowRect.Width / 2f;
                }
                else {
                    rowX = centerX;
                }
                rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                rowY += rowRect.Height;
                // Blank rows still advance rowY, so the rows below keep their places, but they are
                // neither drawn nor queued.
                if (!string.IsNullOrWhiteSpace(rowText)) {
                    if ((annotation.m_dAngle % 360d) != 0) {
                        ElvaRo.WPF.Charting.Axes.AxisRoundBase.RotatePoint(location, ref rowPosition, angle);
                    }
                    if (annotation.m_bLayerGrouping) {
                        textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, rowPosition, font, 
                        annotation.m_textStyle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rowRect);
                        textItem.m_pnAnchor = textZoomCenter;
                        annotation.m_listBatchTexts.Add(textItem);
                    }
                    else {
                        this.m_rdGDI.DrawRotatedAnchoredString(rowText, rowPosition, textZoomCenter, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, font, annotation.m_textStyle.m_color, annotation.m_dAngle, ref rowRect);
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Renders the major grid of the given X axis.
    /// </summary>
    private void RenderXAxisMajorGrid(ElvaRo.WPF.Charting.Axes.AxisX axisX, int pass, int stage, double minimum, double maximum, int level, AxisRange segment) {
        // With no major grid, or a hidden one, nothing is drawn.
        if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible) {
            return;
        }
        // These lists exist only to satisfy RenderAxisX's ref parameters; the labels it collects
        // are not used afterwards.
        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> minorLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        // The grid spans from the view's top margin over the height of rbluo, and the boolean
        // arguments choose what RenderAxisX draws in this call.
        this.RenderAxisX(axisX, pass, stage, this.m_viewXY.m_iMarginTop, m_viewXY.rbluo.Height, 0, minimum, maximum, false, false, false, true, false, ref labels, ref minorLabels, ref titleLabels, false, segment);
    }

    /// <summary>
    ///     Renders the gap of a scale break on the given X axis.
    /// </summary>
    private void RenderScaleBreakGap(ElvaRo.WPF.Charting.Axes.AxisX axisX, AxisRange segment, ElvaRo.WPF.Charting.Axes.ScaleBreak scaleBreak) {
        // The gap covers the full vertical extent of rbluo.
        float top = this.m_viewXY.rbluo.Y;
        float bottom = this.m_viewXY.rbluo.Bottom;
        float gapLeft = 0;
        float gapRight = 0;
        float gapWidth = (float)scaleBreak.m_dGap;
        // Without a segment, the gap runs from the edge of rbluo to the pixel of the break end.
        // Not reversed, an X of 50 and an end pixel of 120 give width 70 and right 120; reversed,
        // it runs leftward from Right - 1.
        if (segment == null) {
            if (axisX.m_bReversed) {
                gapRight = m_viewXY.rbluo.Right - 1;
                gapWidth = (float)(gapRight - axisX.ValueToCoordPx(scaleBreak.m_dEnd, false, null));
                gapLeft = gapRight - gapWidth;
            }
            else {
                gapLeft = m_viewXY.rbluo.X;
                gapWidth = (float)(axisX.ValueToCoordPx(scaleBreak.m_dEnd, false, null) - gapLeft);
                gapRight = gapLeft + gapWidth;
            }
        }
        else {
            // With a segment, the gap sits beside the segment's draw rectangle: for reversed axes,
            // m_dGap wide to its left; otherwise from its right edge, one pixel narrower, so Right
            // 300 and gap 10 give 300 to 309.
            if (axisX.m_bReversed) {
                gapLeft = segment.DrawRectangle.Left - gapWidth;
                gapRight = segment.DrawRectangle.Left;
            }
            else {
                gapLeft = segment.DrawRectangle.Right;
                gapWidth--;
                gapRight = gapLeft + gapWidth;
            }
        }

        switch (scaleBreak.m_style) {
        case AxisRangeGapStyle.Fill:
            ElvaRo.RenderingDefinitions.RectangleRD fillRect;
            fillRect = new ElvaRo.RenderingDefinitions.RectangleRD();
            fillRect.X = gapLeft;
            fillRect.Width = gapWidth;
            fillRect.Y = m_viewXY.rbluo.Y;
            fillRect.Height = m_viewXY.rbluo.Height - 1;
            // A fill is drawn only for a positive width, so a collapsed or inverted gap draws
            // nothing.
            if (0 < fillRect.Width) {
                this.RenderFill(fillRect, scaleBreak.m_fill, true);
            }
            break;
        case AxisRangeGapStyle.DiagonalLineUp:
        case AxisRangeGapStyle.DiagonalLineDown:
            float lineSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
            // The lines start m_dGap above the top so the pattern also covers the upper corner.
            // For example, top 0, bottom 100, gap 10 and spacing 20 give lineY -10 and
            // (int)(110/20) + 1 = 6 lines, or 12 points.
            float lineY = (float)(top - scaleBreak.m_dGap);
            ElvaRo.RenderingDefinitions.PointFloat[] linePoints;
            linePoints = new ElvaRo.RenderingDefinitions.PointFloat[(int)(((bottom - lineY) / lineSpacing) + 1) * 2];
            // Each line spans gapLeft to gapRight with a vertical change of gapWidth. Up lines
            // start gapWidth lower and rise to the right; Down lines fall to the right.
            if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp) {
                lineY += gapWidth;
            }
            for (int line = 0; line < linePoints.Length / 2; line++) {
                linePoints[line * 2].X = gapLeft;
                linePoints[line * 2].Y = lineY;
                linePoints[(line * 2) + 1].X = gapRight;
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown) {
                    linePoints[(line * 2) + 1].Y = lineY + gapWidth;
                }
                else {
                    linePoints[(line * 2) + 1].Y = lineY - gapWidth;
                }
                lineY += lineSpacing;
            }
            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi linesPath = this.m_rdGDI.MakeLineDrawData(linePoints, true, (float)scaleBreak.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(scaleBreak.m_lineStyle.m_enumPattern), scaleBreak.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.m_iColorCached, scaleBreak.m_lineStyle.m_dashStyle, false, false);
            // The gap is clamped to the horizontal extent of rbluo, and the lines are drawn only
            // when some width is left, under a clip that is restored afterwards.
            if (m_viewXY.rbluo.Right < gapRight) {
                gapRight = m_viewXY.rbluo.Right;
            }
            if (gapLeft < m_viewXY.rbluo.Left) {
                gapLeft = m_viewXY.rbluo.Left;
            }
            if (gapLeft < gapRight) {
                // Limit the gap line to current axis' margins
                ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rdGDI.GetClipRect();
                this.m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(gapLeft, top, gapRight - gapLeft, bottom - top - 1));
                this.m_rdGDI.DrawWithDrawData(linesPath, true);
                this.m_rdGDI.SetClipRect(previousClip);
            }
            // The path is disposed whether or not it was drawn.
            linesPath.Dispose();
            break;
        default:
            // Any style other than the ones handled reports an information message, except None,
            // which draws nothing silently.
            if (scaleBreak.m_style != AxisRangeGapStyle.None) {
                this.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(tawgm.rbqwg(68933), scaleBreak.m_style), "", false, null);
            }
            break;
        }
    }
}
}
