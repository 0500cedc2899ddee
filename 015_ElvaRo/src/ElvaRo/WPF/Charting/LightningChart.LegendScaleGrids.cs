/*
 * Draws the vertical color-scale part of a legend box with the GDI renderer, for 3D surface,
 * waterfall and intensity series. DrawLegendBoxVerticalScaleGDI splits the scale height into one
 * rectangle per palette step. It fills each rectangle through DrawLegendBoxVerticalScaleFillGDI
 * and overlays a wireframe sample through DrawWireframeLegendBoxVerticalGDI, which turns the
 * series' wireframe setting into line draw data using the MakeWireframe… builders. Between steps
 * it can draw thin separator bars, and around the whole scale it draws a frame. Value labels are
 * only queued into caller-owned lists, not drawn here. Every draw saves the m_rdGDI clip
 * rectangle, narrows it to the item and restores it afterwards; m_viewXY.rblup is also set before
 * each fill.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Primitives;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// drawDownwards true lays step 0 at the top and moves down; false starts at the bottom of
        /// the scale and moves up. Each label is added as a pair: a TextWithDimensions goes into
        /// labelRects, then a BatchTextDrawItem goes into labels, referencing that entry's
        /// m_rectTextMeasured. The method returns without drawing or adding anything when the
        /// palette has no steps, or when separators use up the whole height.
        /// </summary>
        private void DrawLegendBoxVerticalScaleGDI(int offsetX, int offsetY, int spacing, object series, bool drawDownwards, double defaultSeparatorHeight, ColorRD baseColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt position, List<ElvaRo.RenderingDefinitions.TextWithDimensions> labelRects, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels)
        {
            LegendBoxSurfaces surfaces = GetLegendBoxScale(legendBox);
            ColorRD labelColor = legendBox.m_colorSeriesValue;
            global::ElvaRo.RenderingDefinitions.SharedFont labelFont = legendBox.m_fontValueText;
            int scaleBorderWidth = surfaces.m_iScaleBorderWidth;
            SizeDoubleXY gridSize = surfaces.m_sizeGrid;
            // The scale starts spacing pixels below the given position; frameWidth is added again
            // below to step inside the border.
            float top = (float)(position.Y + spacing);
            // Series types other than the four checked below keep the caller's default separator
            // height.
            float separatorHeight = (float)defaultSeparatorHeight;
            float frameWidth = scaleBorderWidth;
            // Dim2 is used as the scale's width and Dim1 as its height.
            float scaleWidth = surfaces.m_iScaleSizeDim2;
            float scaleHeight = surfaces.m_iScaleSizeDim1;
            float innerLeft = position.X + frameWidth;
            float currentY = top + frameWidth;
            // For these series a separator is exactly 1 pixel when contour lines are on (nonzero
            // style/type) and 0 otherwise, so separators mark contour boundaries.
            if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfall = series as WaterfallSeries3D;
                separatorHeight = (float)((waterfall.m_contourLineStyle != 0) ? 1 : 0);
            }
            else if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surfaceGrid = series as SurfaceGridSeries3D;
                separatorHeight = (float)((surfaceGrid.m_contourLineType != 0) ? 1 : 0);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surfaceMesh = series as SurfaceMeshSeries3D;
                separatorHeight = (float)((surfaceMesh.m_contourLineType != 0) ? 1 : 0);
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensity = series as IntensitySeriesBase;
                separatorHeight = (float)((intensity.m_contourLineType != 0) ? 1 : 0);
            }
            // When drawing upward, the cursor starts at the bottom edge of the scale and each step
            // first moves it up by its own height.
            if (!drawDownwards)
            {
                currentY += scaleHeight;
            }
            float scaleLeft = offsetX + innerLeft;
            // If rblhf's count differs from the count of m_listSteps (null counts as 0), rblhk is
            // called before rblhg is read.
            if (palette.rblhf.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }
            List<PaletteStep> steps = palette.rblhg;
            int stepCount = steps.Count;
            if (stepCount < 1)
            {
                return;
            }
            // Linear value range of the whole scale: from the palette minimum to the last step's
            // maximum.
            double valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            // Separators only go between steps, so there are stepCount - 1 of them. Example: scale
            // height 200, 5 steps, separator 1 gives 196 pixels to share among the steps.
            double availableHeight = scaleHeight - (stepCount - 1) * separatorHeight;
            string label = "";
            RectangleRD labelBounds = RectangleRD.Empty;
            if (availableHeight <= 0.0)
            {
                return;
            }
            // Logarithmic allocation is used only when the palette mode asks for it and rblhl()
            // also returns true; otherwise the linear branch applies.
            bool isLogarithmic = palette.rblhl();
            double stepSpan = 1.0;
            double fraction = 0.0;
            LegendLabelShowMode showMode = palette.m_LegendLabelShowMode;
            // Each branch sets the first step's pixel height in fraction. Here the height is
            // proportional to log2(step0 max) - log2(min), out of log2(last max) - log2(min), so
            // each doubling of value gets equal height.
            if (showMode == LegendLabelShowMode.ValueDependedLogarithmical && isLogarithmic)
            {
                valueSpan = Math.Log(steps[stepCount - 1].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0);
                stepSpan = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0));
                fraction = availableHeight * stepSpan / valueSpan;
            }
            else if (showMode == LegendLabelShowMode.EquidistantAllocation)
            {
                // Equidistant mode ignores values: with 196 pixels and 5 steps, every step gets
                // 39.2.
                fraction = availableHeight / stepCount;
            }
            else
            {
                // Linear mode: with min 0, last max 100 and first step max 20, the first step gets
                // 196 * 20 / 100 = 39.2 pixels.
                valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
                stepSpan = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
                fraction = availableHeight * stepSpan / valueSpan;
            }
            // Rectangles need whole pixels, so the height is truncated and the leftover kept in
            // fraction. Example: 39.2 gives a 39 pixel step and 0.2 carried into later steps.
            float stepHeight = (float)(int)fraction;
            fraction -= stepHeight;
            if (!drawDownwards)
            {
                // Upward drawing moves the cursor first so that currentY is the top of the step
                // rectangle in both directions.
                currentY -= stepHeight;
            }
            // Bottom of the first step and initial top of the scale, used for the frame; both are
            // replaced after the loop where the drawing direction needs it.
            float scaleBottom = offsetY + currentY + stepHeight;
            float scaleTop = offsetY + top;
            RectangleRD stepRect = new RectangleRD((float)(int)scaleLeft, (float)(int)(offsetY + currentY), (float)(int)scaleWidth, (float)(int)stepHeight);
            // This single Fill object is reused for separators, disposed before each new step's
            // fill is created, and disposed at the end.
            Fill fill = GetSurfaceFill(fillStyle, palette, steps, baseColor, 0, false, drawDownwards);
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;
            RectangleRD clipRect = stepRect;
            // Drawing happens only when ClipToLegendContent returns true; the pixel-snapped result
            // it leaves in clipRect becomes m_viewXY.rblup and the GDI clip.
            if (ClipToLegendContent(legendBox, ref clipRect, true))
            {
                RectangleRD pixelRect = new RectangleRD((float)(int)clipRect.X, (float)(int)clipRect.Y, (float)(int)clipRect.Width, (float)(int)clipRect.Height);
                m_viewXY.rblup = pixelRect;
                DrawLegendBoxVerticalScaleFillGDI(fillStyle, stepRect, fill, pixelRect);
                RectangleRD previousClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                // The wireframe builders draw from y upward by height, so y is passed as the
                // step's bottom edge and height as one pixel less than the step.
                DrawWireframeLegendBoxVerticalGDI(series, scaleLeft, offsetY + currentY + stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, 0, drawDownwards);
                // Restoring the previous clip keeps later legend items from being cut to this
                // step.
                m_rdGDI.SetClipRect(previousClip);
            }
            // Upward: the separator goes directly above the first step. Downward: the cursor first
            // moves past the step, so the separator goes directly below it.
            if (0f < separatorHeight)
            {
                if (!drawDownwards)
                {
                    currentY -= separatorHeight;
                }
                else
                {
                    currentY += stepHeight;
                }
                stepRect = new RectangleRD((float)(int)scaleLeft, (float)(int)(offsetY + currentY), (float)(int)scaleWidth, (float)(int)separatorHeight);
                // The separator reuses the step's fill object but switches it to a plain solid
                // color taken from the series' marker color for this step.
                fill.m_color = GetLegendMarkerColor(series, steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                RectangleRD separatorClip = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                if (ClipToLegendContent(legendBox, ref separatorClip, true))
                {
                    // m_viewXY.rblup is set to the separator's clipped rectangle only while
                    // filling it, then put back.
                    RectangleRD previousRect = m_viewXY.rblup;
                    m_viewXY.rblup = new RectangleRD((float)(int)separatorClip.X, (float)(int)separatorClip.Y, (float)(int)separatorClip.Width, (float)(int)separatorClip.Height);
                    RenderFill(stepRect, fill, true);
                    m_viewXY.rblup = previousRect;
                }
                // Downward drawing advances past the separator here; upward drawing already moved
                // above it before drawing.
                if (drawDownwards)
                {
                    currentY += separatorHeight;
                }
            }
            else if (drawDownwards)
            {
                currentY += stepHeight;
            }
            // Label for the palette minimum, requested with index -1. It sits at the bottom edge
            // when drawing upward and at the top edge when drawing downward, and is queued only if
            // m_bShowMinValueLegendLabel is set.
            label = global::taweo.rblma(series, palette, -1);
            labelBounds = rbjbe(label, labelFont);
            // Every label starts to the right of the scale, separated by spacing plus the frame
            // width.
            float labelX = scaleLeft + scaleWidth + spacing + frameWidth;
            float labelY = offsetY + top + scaleHeight + frameWidth;
            if (drawDownwards)
            {
                labelY = offsetY + top + frameWidth;
            }
            labelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
            if (palette.m_bShowMinValueLegendLabel)
            {
                labelRects.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(label, labelBounds, false));
                // The ref points at the entry just added to labelRects, so that entry must be
                // added first and the list read at Count - 1.
                labels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, label, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured));
            }
            // Step 0 was drawn above; each later step repeats the same fill, wireframe and
            // separator sequence and queues the label for the boundary with the previous step.
            for (int i = 1; i < stepCount; i++)
            {
                // The mode is read again for every step, so it decides each step's height the same
                // way as the first step's.
                showMode = palette.m_LegendLabelShowMode;
                double stepPixels;
                if (showMode == LegendLabelShowMode.ValueDependedLogarithmical && isLogarithmic)
                {
                    // Log mode: the height comes from the log2 distance between this step's
                    // maximum and the previous step's maximum, scaled by the log range in
                    // valueSpan.
                    stepSpan = Math.Log(steps[i].m_dMaxValue, 2.0) - Math.Log(steps[i - 1].m_dMaxValue, 2.0);
                    stepPixels = stepSpan * availableHeight / valueSpan;
                }
                else if (showMode == LegendLabelShowMode.EquidistantAllocation)
                {
                    stepPixels = availableHeight / stepCount;
                }
                else
                {
                    stepSpan = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                    stepPixels = stepSpan * availableHeight / valueSpan;
                }
                // The truncated remainder is added to the running fraction, and when it reaches a
                // full pixel this step gets one extra. With 39.2 per step, the 0.2 remainders add
                // up until one step gets 40, so the steps fill the 196 pixels.
                stepHeight = (float)(int)stepPixels;
                stepPixels -= stepHeight;
                fraction += stepPixels;
                if (1.0 <= fraction)
                {
                    stepHeight += 1f;
                    fraction -= 1.0;
                }
                if (!drawDownwards)
                {
                    currentY -= stepHeight;
                }
                // labelY here is just the top of the step rectangle; it is recomputed for the
                // label further down.
                labelY = offsetY + currentY;
                stepRect = new RectangleRD((float)(int)scaleLeft, (float)(int)labelY, (float)(int)scaleWidth, (float)(int)stepHeight);
                // Dispose the previous step's fill (also used for its separator) before creating
                // this step's fill.
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = GetSurfaceFill(fillStyle, palette, steps, baseColor, i, false, drawDownwards);
                RectangleRD stepClip = stepRect;
                if (ClipToLegendContent(legendBox, ref stepClip, true))
                {
                    RectangleRD stepPixelRect = new RectangleRD((float)(int)stepClip.X, (float)(int)stepClip.Y, (float)(int)stepClip.Width, (float)(int)stepClip.Height);
                    m_viewXY.rblup = stepPixelRect;
                    DrawLegendBoxVerticalScaleFillGDI(fillStyle, stepRect, fill, stepPixelRect);
                    RectangleRD stepPreviousClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(stepClip);
                    // The wireframe is again anchored at the step's bottom edge, labelY +
                    // stepHeight.
                    DrawWireframeLegendBoxVerticalGDI(series, scaleLeft, labelY + stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, i, drawDownwards);
                    m_rdGDI.SetClipRect(stepPreviousClip);
                }
                // After the step, the upward cursor moves above the separator slot; the downward
                // cursor moves past the step, where the separator starts.
                if (!drawDownwards)
                {
                    currentY -= separatorHeight;
                }
                else
                {
                    currentY += stepHeight;
                }
                labelY = offsetY + currentY;
                // No separator after the last step, so the scale ends exactly at its outer edge.
                if (0f < separatorHeight && i < stepCount - 1)
                {
                    stepRect = new RectangleRD((float)(int)scaleLeft, (float)(int)labelY, (float)(int)scaleWidth, (float)(int)separatorHeight);
                    fill.m_color = GetLegendMarkerColor(series, steps, i);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    stepClip = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                    if (ClipToLegendContent(legendBox, ref stepClip, true))
                    {
                        RectangleRD stepPreviousRect = m_viewXY.rblup;
                        m_viewXY.rblup = new RectangleRD((float)(int)stepClip.X, (float)(int)stepClip.Y, (float)(int)stepClip.Width, (float)(int)stepClip.Height);
                        RenderFill(stepRect, fill, true);
                        m_viewXY.rblup = stepPreviousRect;
                    }
                }
                labelY = offsetY + currentY;
                // The boundary between steps i-1 and i is labelled with step i-1's value.
                label = global::taweo.rblma(series, palette, i - 1);
                labelBounds = rbjbe(label, labelFont);
                // Upward: currentY + separator + step height + half separator is the middle of the
                // separator below step i. Downward: the cursor is back at step i's top, offset by
                // half a separator.
                if (!drawDownwards)
                {
                    labelY += separatorHeight + stepHeight + separatorHeight / 2f;
                }
                else
                {
                    labelY += 0f - stepHeight + separatorHeight / 2f;
                }
                labelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // Intermediate labels are skipped if they overlap any label already queued in
                // labelRects, or if step i-1 hides its legend label.
                if (i < stepCount - 1 && !Intersect(labelRects, labelBounds))
                {
                    if (steps[i - 1].m_bShowLegendLabel)
                    {
                        labelRects.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(label, labelBounds, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem stepLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, label, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                        // m_rectFTextMeasured is replaced with a fresh measurement of the label
                        // text.
                        stepLabel.m_rectFTextMeasured = rbjbe(label, labelFont);
                        labels.Add(stepLabel);
                    }
                }
                else if (i == stepCount - 1)
                {
                    string lastLabel = global::taweo.rblma(series, palette, stepCount - 1);
                    RectangleRD lastLabelBounds = rbjbe(lastLabel, labelFont);
                    float lastLabelY = offsetY + top + spacing;
                    if (drawDownwards)
                    {
                        lastLabelY += lastLabelBounds.Height / 2f;
                    }
                    else
                    {
                        lastLabelY -= lastLabelBounds.Height / 2f;
                    }
                    lastLabelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)lastLabelY);
                    if (steps[stepCount - 1].m_bShowLegendLabel && !Intersect(labelRects, labelBounds) && !Intersect(new List<ElvaRo.RenderingDefinitions.TextWithDimensions>
                    {
                        new ElvaRo.RenderingDefinitions.TextWithDimensions(label, labelBounds, false)
                    }, lastLabelBounds))
                    {
                        labelRects.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(label, labelBounds, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem stepLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, label, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                        stepLabel.m_rectFTextMeasured = rbjbe(label, labelFont);
                        labels.Add(stepLabel);
                    }
                }
                // Downward drawing skips past the separator slot after each step; this also
                // happens on the last step, where no separator is drawn.
                if (drawDownwards)
                {
                    currentY += separatorHeight;
                }
            }
            // stepRect now holds the last rectangle built. That is the last step whenever the loop
            // ran. With a single step and a separator, it is that separator.
            if (!drawDownwards)
            {
                // Upward: the last step is at the top, so its top edge closes the frame and
                // carries the maximum label.
                scaleTop = stepRect.Y;
                labelY = scaleTop;
            }
            else
            {
                // Downward: the frame top is moved inside the border, and the last step's bottom
                // edge closes the frame and carries the maximum label.
                scaleTop += frameWidth;
                scaleBottom = stepRect.Y + stepRect.Height;
                labelY = scaleBottom;
            }
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                label = global::taweo.rblma(series, palette, stepCount - 1);
                labelBounds = rbjbe(label, labelFont);
                // The maximum label's labelRects entry holds an empty rectangle, so later
                // Intersect checks do not see it. It only supplies the m_rectTextMeasured slot
                // that the draw item refers to.
                labelRects.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(label, RectangleRD.Empty, false));
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem maxLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, label, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                maxLabel.m_rectFTextMeasured = rbjbe(label, labelFont);
                labels.Add(maxLabel);
            }
            // The frame line is centered on the scale edges, so each edge sits half the frame
            // width outside the colored area.
            float frameTop = scaleTop - frameWidth / 2f;
            float frameLeft = scaleLeft - frameWidth / 2f;
            float frameRight = scaleLeft + scaleWidth + frameWidth / 2f;
            float frameBottom = scaleBottom + frameWidth / 2f;
            RectangleRD frameRect = new RectangleRD(frameLeft, frameTop, frameRight - frameLeft + 1f, frameBottom - frameTop + 1f);
            if (ClipToLegendContent(legendBox, ref frameRect, true))
            {
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.m_color = surfaces.m_scaleBorderColor;
                lineStyle.m_dWidth = frameWidth;
                lineStyle.m_enumPattern = LinePattern.Solid;
                lineStyle.m_enumAntiAliasing = LineAntialias.None;
                lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                RectangleRD previousFrameClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(frameRect);
                // Taken in pairs, the eight points give the top, right, bottom and left edges. The
                // top and bottom edges reach half a frame width further on each side so the
                // corners are covered.
                PointFloat topLeftOuter = new PointFloat(frameLeft - frameWidth / 2f, frameTop);
                PointFloat topRightOuter = new PointFloat(frameRight + frameWidth / 2f, frameTop);
                PointFloat topRight = new PointFloat(frameRight, frameTop);
                PointFloat bottomRight = new PointFloat(frameRight, frameBottom);
                PointFloat bottomLeftOuter = new PointFloat(frameLeft - frameWidth / 2f, frameBottom);
                PointFloat bottomRightOuter = new PointFloat(frameRight + frameWidth / 2f, frameBottom);
                PointFloat bottomLeft = new PointFloat(frameLeft, frameBottom);
                PointFloat topLeft = new PointFloat(frameLeft, frameTop);
                PointFloat[] borderPoints = new PointFloat[8]
                {
                    topLeftOuter,
                    topRightOuter,
                    topRight,
                    bottomRight,
                    bottomLeftOuter,
                    bottomRightOuter,
                    bottomLeft,
                    topLeft
                };
                // The GDI clip is narrowed to the frame rectangle while the border lines are drawn
                // and restored afterwards.
                m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(borderPoints.ToRenderingType(), true, lineStyle, false), true);
                m_rdGDI.SetClipRect(previousFrameClip);
                lineStyle.Dispose();
            }
            // Disposes the Fill left from the last step or separator.
            if (fill != null)
            {
                fill.Dispose();
            }
        }

        /// <summary>
        /// Picks the wireframe setting of whichever of the four series types is passed. Nothing is
        /// drawn when the type is not matched, when the wireframe setting is 0, or when the builder
        /// returns null. The gradient flag is set when the series palette's type is Gradient. The
        /// waterfall call uses the overload that takes WaterfallWireframeType and passes the grid
        /// size twice. The intensity call converts its wireframe type with To3DType first.
        /// </summary>
        private void DrawWireframeLegendBoxVerticalGDI(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex, bool reversed)
        {
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> primitives = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surfaceGrid = series as SurfaceGridSeries3D;
                if (surfaceGrid.m_wireframeType != 0)
                {
                    primitives = MakeWireframeLegendBoxVerticalScaleGDI(x, y, width, height, (LineStyle)surfaceGrid.m_lineStyleWireframe, surfaceGrid.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceGrid.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surfaceMesh = series as SurfaceMeshSeries3D;
                if (surfaceMesh.m_wireframeType != 0)
                {
                    primitives = MakeWireframeLegendBoxVerticalScaleGDI(x, y, width, height, (LineStyle)surfaceMesh.m_lineStyleWireframe, surfaceMesh.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceMesh.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfall = series as WaterfallSeries3D;
                if (waterfall.m_wireframeStyle != 0)
                {
                    primitives = MakeWireframeLegendBoxVerticalScaleGDI(x, y, width, height, gridWidth, gridHeight, (LineStyle)waterfall.m_lineStyleWireframe, waterfall.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfall.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensity = series as IntensitySeriesBase;
                if (intensity.m_wireframeType != 0)
                {
                    primitives = MakeWireframeLegendBoxVerticalScaleGDI(x, y, width, height, intensity.m_lineStyleWireframe, global::ElvaRo.Common.InternalExtensions.InternalExtensions.To3DType(intensity.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensity.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            if (primitives != null)
            {
                // The primitives are drawn in the order the builder produced them, under whatever
                // clip the caller set.
                foreach (global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi primitive in primitives)
                {
                    m_rdGDI.DrawWithDrawData(primitive, true);
                }
            }
        }

        /// <summary>
        /// Returns at once when the legend hides checkboxes. For 3D and XY series, the checkbox
        /// rectangle is stored on the series' m_legendBoxObject before clipping, so it is recorded
        /// even if nothing is drawn. The check mark reflects m_bVisible. For other series types the
        /// box is drawn unchecked and no rectangle is stored.
        /// </summary>
        private void DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(object series, int left, int top, int rowHeight, LegendBoxBase legendBox)
        {
            if (!legendBox.m_bShowCheckboxes)
            {
                return;
            }
            bool isVisible = false;
            int checkboxX = left;
            int checkboxY = top;
            if (series is SeriesBase3D)
            {
                isVisible = (series as SeriesBase3D).m_bVisible;
                (series as SeriesBase3D).m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD(checkboxX, checkboxY, legendBox.m_iCheckBoxSize, legendBox.m_iCheckBoxSize);
            }
            else if (series is SeriesBaseXY)
            {
                isVisible = (series as SeriesBaseXY).m_bVisible;
                (series as SeriesBaseXY).m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD(checkboxX, checkboxY, legendBox.m_iCheckBoxSize, legendBox.m_iCheckBoxSize);
            }
            RectangleRD checkboxRect = new RectangleRD(checkboxX, checkboxY, legendBox.m_iCheckBoxSize, legendBox.m_iCheckBoxSize);
            if (ClipToLegendContent(legendBox, ref checkboxRect, true))
            {
                // The clip is narrowed to the checkbox only while it is drawn, then restored for
                // the next legend item.
                RectangleRD previousClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(checkboxRect);
                m_rdGDI.DrawCheckBox(checkboxX, checkboxY, legendBox.m_iCheckBoxSize, legendBox.m_iCheckBoxBorderWidth, isVisible, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
                m_rdGDI.SetClipRect(previousClip);
            }
        }

        /// <summary>
        /// Copies color, pattern and width into a fresh LineStyle with mitered joints, which is
        /// disposed before returning. Line types go to the line-grid builders. Dot types go to the
        /// dots builders with the top edge (y - height) and a width reduced by half a grid cell.
        /// Types not listed in the switch yield null.
        /// </summary>
        private List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> MakeWireframeLegendBoxVerticalScaleGDI(float x, float y, float width, float height, LineStyle wireframeStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool reversed)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeStyle.m_color;
            lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
            lineStyle.m_dWidth = wireframeStyle.m_dWidth;
            // WireframePalettedByY takes the current step's color, with stepIndex checked against
            // the step count.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
            {
                lineStyle.m_color = steps[stepIndex].m_color;
            }
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> result = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.WireframePalettedByValue:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.Wireframe:
                    result = MakeWireframeLegendBoxVerticalDDGDI(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    result = MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(x, y, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByValue:
                case SurfaceWireframeType3D.DotsPalettedByY:
                    result = MakeWireframeLegendBoxFrameDDDotsGDI(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, reversed);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    result = MakeWireframeLegendBoxDDDotsSourcePointColoredGDI(false, x, y - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
                    break;
                case SurfaceWireframeType3D.Dots:
                    // Plain dots always pass false for the gradient flag, whatever the palette
                    // type.
                    result = MakeWireframeLegendBoxFrameDDDotsGDI(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, false, reversed);
                    break;
            }
            lineStyle.Dispose();
            return result;
        }

        /// <summary>
        /// Waterfall variant: maps the three waterfall wireframe types to their 3D equivalents and
        /// builds line grids from gridWidth and gridHeight. Any other waterfall type yields null.
        /// </summary>
        private List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> MakeWireframeLegendBoxVerticalScaleGDI(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle wireframeStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, float cellWidth, float cellHeight, bool gradient, bool reversed)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeStyle.m_color;
            lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
            lineStyle.m_dWidth = wireframeStyle.m_dWidth;
            // Unlike the 3D overload, stepIndex is used here without a range check.
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                lineStyle.m_color = steps[stepIndex].m_color;
            }
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> result = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    result = MakeWireframeLegendBoxVerticalDDGDI(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    result = MakeWireframeLegendBoxVerticalDDGDI(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    result = MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
                    break;
            }
            lineStyle.Dispose();
            return result;
        }

        private List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(float x, float y, float width, float height, float gridWidth, float gridHeight, SurfaceWireframeType3D wireframeType, LineStyle wireframeStyle)
        {
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> list = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
            PointFloat[] points = new PointFloat[2];
            // Lines are drawn one pixel above the given bottom edge.
            y -= 1f;
            int colorCount = ColorSpectrumArray.Length;
            float segmentWidth = width / (colorCount - 1);
            float segmentStart = x;
            int colorIndex = 0;
            // Vertical lines go every gridWidth from the left edge; the right edge itself is
            // excluded.
            for (float lineX = x; lineX < x + width; lineX += gridWidth)
            {
                // The segment index advances when the line passes the end of the current segment;
                // it moves by at most one segment per line.
                if (segmentStart + segmentWidth < lineX)
                {
                    segmentStart += segmentWidth;
                    colorIndex++;
                }
                double percent = (lineX - segmentStart) / segmentWidth * 100f;
                ColorRD startColor = ColorSpectrumArray[colorIndex];
                ColorRD endColor = ColorSpectrumArray[colorIndex + 1];
                points[0] = new PointFloat(lineX, y);
                points[1] = new PointFloat(lineX, y - height);
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.m_color = startColor.CalculateGradient(endColor, percent);
                lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                lineStyle.m_dashStyle = wireframeStyle.m_dashStyle;
                lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                lineStyle.m_dWidth = wireframeStyle.m_dWidth;
                lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, lineStyle, false));
                lineStyle.Dispose();
            }
            // Horizontal rows go every gridHeight from the bottom upward, stopping before the top
            // edge. Each row is built from gridWidth-long pieces, each colored by its start
            // position.
            for (float lineY = y; y - height < lineY; lineY -= gridHeight)
            {
                segmentStart = x;
                colorIndex = 0;
                for (float segmentX = x; segmentX < x + width; segmentX += gridWidth)
                {
                    // A piece that would run past the right edge is shifted back so it ends
                    // exactly at x + width; the next increment then ends the row.
                    if (x + width < segmentX + gridWidth)
                    {
                        segmentX = x + width - gridWidth;
                    }
                    if (segmentStart + segmentWidth < segmentX)
                    {
                        segmentStart += segmentWidth;
                        colorIndex++;
                    }
                    double percent = (segmentX - segmentStart) / segmentWidth * 100f;
                    ColorRD startColor = ColorSpectrumArray[colorIndex];
                    ColorRD endColor = ColorSpectrumArray[colorIndex + 1];
                    points[0] = new PointFloat(segmentX, lineY);
                    points[1] = new PointFloat(segmentX + gridWidth, lineY);
                    LineStyle segmentStyle = new LineStyle(null);
                    segmentStyle.m_color = startColor.CalculateGradient(endColor, percent);
                    segmentStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                    segmentStyle.m_dashStyle = wireframeStyle.m_dashStyle;
                    segmentStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                    segmentStyle.m_dWidth = wireframeStyle.m_dWidth;
                    segmentStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                    list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, segmentStyle, false));
                    segmentStyle.Dispose();
                }
            }
            return list;
        }

        /// <summary>
        /// Builds vertical and horizontal grid lines for one palette step. With a gradient, colors
        /// run from the previous step's color at the bottom to this step's color at the top; step 0
        /// uses its own color at both ends. Without a gradient, every line uses a single color.
        /// </summary>
        private List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> MakeWireframeLegendBoxVerticalDDGDI(float x, float y, float width, float height, float gridWidth, float gridHeight, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle lineStyle, bool gradient, bool reversed)
        {
            List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> list = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
            ColorRD color = steps[stepIndex].m_color;
            ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].m_color : color;
            double lineIndex = 0.0;
            double lineCount = height / gridHeight;
            // Plain wireframe ignores the palette: no gradient and the style's own color.
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                color = lineStyle.m_color;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted types set the shared style to the step color. When reversed (downward
                // scales), the endpoints are swapped so the gradient runs the other way.
                lineStyle.m_color = color;
                if (reversed)
                {
                    ColorRD swap = color;
                    color = previousColor;
                    previousColor = swap;
                }
            }
            PointFloat[] points = new PointFloat[2];
            y -= 1f;
            // gridHeight may be shrunk for the vertical pass below; the saved value is restored
            // before the horizontal rows.
            float originalGridHeight = gridHeight;
            for (float lineX = x; lineX < x + width; lineX += gridWidth)
            {
                if (gradient)
                {
                    lineIndex = 0.0;
                    // A step shorter than one grid cell gets a single segment as tall as the step.
                    if (height < gridHeight)
                    {
                        gridHeight = height;
                    }
                    bool continueSegments = true;
                    // Each vertical line is cut into gridHeight pieces from bottom to top, colored
                    // at 100 * piece index / (height / gridHeight) percent. Example: height 40 and
                    // gridHeight 10 give 0, 25, 50 and 75 percent.
                    for (float segmentY = y; y - height < segmentY && continueSegments; segmentY -= gridHeight)
                    {
                        // The last piece is pulled down so it ends exactly at the top edge, and
                        // the loop stops after it.
                        if (segmentY - gridHeight < y - height)
                        {
                            segmentY = y - height + gridHeight;
                            continueSegments = false;
                        }
                        double percent = 100.0 * lineIndex / lineCount;
                        points[0] = new PointFloat(lineX, segmentY);
                        points[1] = new PointFloat(lineX, segmentY - gridHeight);
                        LineStyle segmentStyle = new LineStyle(null);
                        segmentStyle.m_color = previousColor.CalculateGradient(color, percent);
                        segmentStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                        segmentStyle.m_dashStyle = lineStyle.m_dashStyle;
                        segmentStyle.m_enumPattern = lineStyle.m_enumPattern;
                        segmentStyle.m_dWidth = lineStyle.m_dWidth;
                        segmentStyle.m_iPatternScale = lineStyle.m_iPatternScale;
                        list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, segmentStyle, false));
                        lineIndex += 1.0;
                        segmentStyle.Dispose();
                    }
                }
                else
                {
                    // Without a gradient, each vertical line is one full-height segment in the
                    // shared style.
                    points[0] = new PointFloat(lineX, y);
                    points[1] = new PointFloat(lineX, y - height);
                    list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, lineStyle, false));
                }
            }
            lineIndex = 0.0;
            gridHeight = originalGridHeight;
            // Horizontal rows go every gridHeight from the bottom upward, excluding the top edge.
            // With a gradient, each row takes the next gradient percent in the same way as the
            // vertical pieces.
            for (float lineY = y; y - height < lineY; lineY -= gridHeight)
            {
                LineStyle rowStyle = new LineStyle(null);
                rowStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                rowStyle.m_dashStyle = lineStyle.m_dashStyle;
                rowStyle.m_enumPattern = lineStyle.m_enumPattern;
                rowStyle.m_dWidth = lineStyle.m_dWidth;
                rowStyle.m_iPatternScale = lineStyle.m_iPatternScale;
                points[0] = new PointFloat(x, lineY);
                points[1] = new PointFloat(x + width, lineY);
                if (gradient)
                {
                    double rowPercent = 100.0 * lineIndex / lineCount;
                    rowStyle.m_color = previousColor.CalculateGradient(color, rowPercent);
                    list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, rowStyle, false));
                    lineIndex += 1.0;
                }
                else
                {
                    rowStyle.m_color = lineStyle.m_color;
                    list.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, rowStyle, false));
                }
                rowStyle.Dispose();
            }
            return list;
        }

        /// <summary>
        /// FromSurfacePoints splits the rectangle into Length - 1 equal columns. Each column gets
        /// m_color and m_colorGradient set from two neighbouring ColorSpectrumArray entries, which
        /// changes the caller's Fill. Example: 7 colors over 60 pixels give six 10-pixel columns.
        /// Any other style renders the Fill once over the whole rectangle.
        /// </summary>
        private void DrawLegendBoxVerticalScaleFillGDI(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float segmentWidth = rect.Width / (float)(ColorSpectrumArray.Length - 1);
                float segmentX = rect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD segmentRect = new RectangleRD(segmentX, rect.Y, segmentWidth, rect.Height);
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i + 1];
                    RenderFill(segmentRect, fill, true);
                    segmentX += segmentWidth;
                }
            }
            else
            {
                RenderFill(rect, fill, true);
            }
        }
    }
}
