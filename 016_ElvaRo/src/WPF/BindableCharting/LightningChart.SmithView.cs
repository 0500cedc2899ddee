/*
 * Renders the Smith view of the chart: its axis with title, units, axis bar and scale nib, the
 * Smith line series, grid label text, event markers, annotations and the legend box. Each method
 * reads state from m_viewSmith and its axis and draws through the renderer m_rd. Text is collected
 * into BatchTextDrawItem lists and drawn with one DrawRotatedStringBatch call instead of one call
 * per string. Mouse-over and drag state kept on the axis and series choose the highlight colors,
 * and each blink highlight adds to m_iActiveEffectCount. Cached draw data is rebuilt only when its
 * dirty flag, the mouse or highlighting calls for it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using System.Xml.Serialization;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.SeriesSmith;
using System.Windows;
using System.Linq;
using ElvaRo.WPF.BindableCharting.SeriesRound;
using ElvaRo.Common.InternalExtensions;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private Smith Drawing Methods
        /// <summary>
        /// Draws the Smith axis. With no axis nothing happens, and a hidden axis only clears its
        /// real-label list. Otherwise the title and units backgrounds are drawn and their text is
        /// queued. The axis draw data is rebuilt if dirty, the bar and optional scale nib are drawn
        /// in colors chosen from mouse state, and the queued text is drawn last as one batch.
        /// </summary>
        private void DrawSmithAxes() {
            ViewSmith view = this.m_viewSmith;
            AxisSmith smithAxis = view.Axis;
            if (smithAxis == null)
            {
                return;
            }
            if (!smithAxis.Visible)
            {
                // Clearing the real-label list leaves DrawGridLabels no real labels to draw for
                // this axis; the imaginary-label list is left as it is.
                smithAxis.m_listRealLabels.Clear();
                return;
            }
            // The view center and diameter are passed to AddRoundAxisTitleTextToTextBatch to place
            // the title and units text around the chart.
            PointFloat drawCenter = view.DrawingCenter.ToChartType();
            double d = view.Diameter;
            double dFirstLabelAngle = 0;
            double dInitialAngle = dFirstLabelAngle;
            // One full turn in radians, about 6.283.
            const double dEdgeAngle = 2.0f * Math.PI;

            if (smithAxis != null)
            {
                smithAxis.SetSubNodeOwners(view);
            }
            // The view's round-axis title list is emptied on every call and refilled from this
            // call's batch, so items from earlier frames do not pile up.
            view.m_listRoundAxisTitles.Clear();

            // Shared by the title and units: both AddRoundAxisTitleTextToTextBatch calls append to
            // it by ref, and it is drawn once at the end, after the axis bar.
            var listBatchTextsTemp = new List<BatchTextDrawItem>();
            // Both angle terms are zero, so dLabelAngle is 0 radians and each rotation below
            // equals the text's own m_dAngle; a title angle of 90 gives a 90 degree rotation.
            double dLabelAngle = dInitialAngle + dFirstLabelAngle;
            bool bOneTitleDataDirty = false;

            //Draw axis title.
            if (smithAxis.m_title != null && smithAxis.m_title.m_bVisible)
            {
                // Text is measured only while the cached measurement is Empty, so the measure call
                // runs once until m_rectTextMeasured is set back to Empty.
                if (smithAxis.m_title.m_rectTextMeasured == RectangleRD.Empty)
                {
                    smithAxis.m_title.m_rectTextMeasured = m_measureString(smithAxis.m_title.m_strTitleText, smithAxis.m_title.m_font);
                }

                //Add text to batch.
                BatchTextDrawItem batchItemText = AddRoundAxisTitleTextToTextBatch(view, smithAxis,
                    smithAxis.m_title, drawCenter, d, dLabelAngle, 0, ref listBatchTextsTemp);
                // At this point the shared list holds the title item just queued, and that item is
                // recorded in the view's title list.
                view.m_listRoundAxisTitles.AddRange(listBatchTextsTemp);

                // The background is centered on the queued text's center point and sized by the
                // measured text; a center of (200, 40) with a 60 by 14 measurement gives a
                // rectangle at (170, 33), 60 wide and 14 high.
                PointFloat pfCenter = CalcCenterPointOfBatchTextDrawItem(batchItemText,
                         m_measureString).ToChartType();
                RectangleRD rTitle = new RectangleRD(
                    pfCenter.X - smithAxis.m_title.m_rectTextMeasured.Width / 2,
                    pfCenter.Y - smithAxis.m_title.m_rectTextMeasured.Height / 2,
                    smithAxis.m_title.m_rectTextMeasured.Width,
                    smithAxis.m_title.m_rectTextMeasured.Height);

                // Each edge is cast through int, which truncates toward zero, so 170.6 becomes 170
                // and -2.7 becomes -2. UpdateDrawRectWPF is called only after m_rectDraw holds
                // this value.
                smithAxis.m_title.m_rectDraw = new RectangleRD((float)((int)rTitle.Left), (float)((int)rTitle.Top), (float)((int)rTitle.Width), (float)((int)rTitle.Height));
                smithAxis.m_title.UpdateDrawRectWPF();

                // Rotation is in degrees: the title's own angle plus the label angle converted
                // from radians.
                double dRotation = smithAxis.m_title.m_dAngle + MathRoutines.RadiansAsDegrees(dLabelAngle);

                //Draw background.
                DrawRectFillRotatedBordered(rTitle, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
                                            smithAxis.m_title.m_fill, false,
                                            RectangleRD.Empty, dRotation,
                                            smithAxis.m_title.m_border.m_style,
                                            (float)smithAxis.m_title.m_border.m_dWidth,
                                            smithAxis.m_title.m_border.m_color1,
                                            smithAxis.m_title.m_border.m_color2,
                                            false);

                // The rotation used for the background is kept on the title as m_dDrawAngle.
                smithAxis.m_title.m_dDrawAngle = dRotation;
            }

            //Draw axis units.
            if (smithAxis.m_units != null && smithAxis.m_units.m_bVisible)
            {
                // Units follow the same steps as the title: measure once, queue the text at the
                // same label angle, center a background on it, truncate the draw rectangle and
                // store the rotation.
                if (smithAxis.m_units.m_rectTextMeasured == RectangleRD.Empty)
                {
                    smithAxis.m_units.m_rectTextMeasured = m_measureString(smithAxis.m_units.m_strTitleText, smithAxis.m_units.m_font);
                }

                //Add text to batch.
                BatchTextDrawItem batchItemText = AddRoundAxisTitleTextToTextBatch(view, smithAxis,
                    smithAxis.m_units, drawCenter, d, dLabelAngle, 0, ref listBatchTextsTemp);
                view.m_listRoundAxisTitles.AddRange(listBatchTextsTemp);

                PointFloat pfCenter = CalcCenterPointOfBatchTextDrawItem(batchItemText,
                         m_measureString).ToChartType();

                RectangleRD r = new RectangleRD(
                    pfCenter.X - smithAxis.m_units.m_rectTextMeasured.Width / 2,
                    pfCenter.Y - smithAxis.m_units.m_rectTextMeasured.Height / 2,
                    smithAxis.m_units.m_rectTextMeasured.Width,
                    smithAxis.m_units.m_rectTextMeasured.Height);

                smithAxis.m_units.m_rectDraw = new RectangleRD((float)((int)r.Left),
                    (float)((int)r.Top), (float)((int)r.Width), (float)((int)r.Height));
                smithAxis.m_units.UpdateDrawRectWPF();

                double dRotation = smithAxis.m_units.m_dAngle
                    + MathRoutines.RadiansAsDegrees(dLabelAngle);

                //Draw background.
                DrawRectFillRotatedBordered(r, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
                                            smithAxis.m_units.m_fill, false,
                                            RectangleRD.Empty, dRotation,
                                            smithAxis.m_units.m_border.m_style,
                                            (float)smithAxis.m_units.m_border.m_dWidth,
                                            smithAxis.m_units.m_border.m_color1,
                                            smithAxis.m_units.m_border.m_color2,
                                            false);

                smithAxis.m_units.m_dDrawAngle = dRotation;
            }

            //Draw axis
            bOneTitleDataDirty = false;
            // Cached axis draw data is rebuilt only when flagged dirty; otherwise the draw data
            // and rectangles from the last rebuild are used below.
            if (smithAxis.m_bIsAxisDrawDataDirty)
            {
                smithAxis.RebuildAxisDrawData();
            }
            else
            {
                bOneTitleDataDirty = true;
            }

            // The axis bar and nib use the axis's own anti-aliasing setting.
            m_rd.EnableAntiAlias(smithAxis.m_bAntialiasing);
            // The axis draw data, bar and scale nib are drawn only when m_bDiamAxisLineVisible is
            // set. The title and units above do not depend on it.
            if (smithAxis.m_bDiamAxisLineVisible)
            {
                if (smithAxis.m_ddAxis != null)
                {
                    m_rd.DrawWithDrawData(smithAxis.m_ddAxis);
                }

                // (0.5, 0.5) is passed as the rotation center argument, the same value used for
                // the title and units backgrounds.
                PointFloat drawCenter2 = new PointFloat(0.5f, 0.5f);
                // The bar's location and size come from the axis's m_rectAxisLine.
                PointFloat axisLineLocation = new PointFloat((float)smithAxis.m_rectAxisLine.X, (float)smithAxis.m_rectAxisLine.Y);
                SizeFloat axisLineSize = new SizeFloat((float)smithAxis.m_rectAxisLine.Width, (float)smithAxis.m_rectAxisLine.Height);

                // colGradient keeps the raw axis color only when highlighting is on with a mode
                // other than Simple or Blink. Every other path below mixes it 50 toward another
                // color.
                ColorRD colGradient = smithAxis.m_axisColor;

                //highlight scale if mouse is over it
                if (smithAxis.m_bUserInteraction && smithAxis.m_mouseHighlight != Highlight.None)
                {
                    // The axis counts as hot while it is being dragged, or when the pointer is
                    // over it with no drag running and mouse scaling allowed. A hot axis is mixed
                    // toward white for Simple or toward the blink color for Blink; otherwise it is
                    // darkened toward black.
                    if (smithAxis.m_state == AxisRoundBase.State.DragAxis ||
                           (smithAxis.m_mouseOverState == AxisRoundBase.MouseOverState.OverAxis &&
                            smithAxis.m_state == AxisRoundBase.State.None &&
                            smithAxis.m_bAllowMouseScaling))
                    {

                        if (smithAxis.m_mouseHighlight == Highlight.Simple)
                        {
                            colGradient = smithAxis.m_axisColor.CalculateGradient(
                                ColorRD.White, 50);
                        }
                        else if (smithAxis.m_mouseHighlight == Highlight.Blink)
                        {
                            // Each blink-highlighted item drawn adds one to m_iActiveEffectCount.
                            m_iActiveEffectCount++;
                            colGradient = smithAxis.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50);
                        }
                    }
                    else
                    {
                        colGradient = smithAxis.m_axisColor.CalculateGradient(
                            ColorRD.Black, 50);
                    }
                }
                else
                {
                    // With user interaction off or highlighting set to None, the bar is always
                    // darkened 50 toward black, as in the not-hot case.
                    colGradient = smithAxis.m_axisColor.CalculateGradient(
                        ColorRD.Black, 50);
                }

                //draw the main axis

                m_rd.DrawRotatedRectBordered(
                    drawCenter2.ToRenderingType(), axisLineLocation.ToRenderingType(), axisLineSize.ToRenderingType(),
                    colGradient, colGradient,
                    Direction.None.ToRenderingType(), smithAxis.AmplitudeAxisRenderedAngle,
                    BorderType.Outer.ToRenderingType(), 0f, smithAxis.m_axisColor, smithAxis.m_axisColor);

                //draw the axis anchor
                if (smithAxis.m_bAllowMouseScaling)
                {
                    // The nib is drawn only when mouse scaling is allowed. It is placed at
                    // m_rectScaleNibMax's top-left and rotated by m_dAngleScaleNib.
                    axisLineLocation = new PointFloat((float)smithAxis.m_rectScaleNibMax.Left, (float)smithAxis.m_rectScaleNibMax.Top);
                    // Reusing drawCenter as the (0.5, 0.5) rotation center is safe because the
                    // view center is not read again after the titles.
                    drawCenter = new PointFloat(0.5f, 0.5f);
                    // This size from m_rectScaleNibMin is replaced before the draw call by the
                    // m_rectScaleNibMax size, so the nib is drawn at the max nib's size.
                    axisLineSize = new SizeFloat(smithAxis.m_rectScaleNibMin.Size.Width, smithAxis.m_rectScaleNibMin.Size.Height);

                    ColorRD col;
                    // With user interaction on, the nib is lightened toward white while its max
                    // end is dragged, or hovered with no drag running; otherwise it is darkened
                    // toward black.
                    if (smithAxis.m_bUserInteraction &&
                            (smithAxis.m_state == AxisRoundBase.State.DragScaleMax ||
                            (smithAxis.m_mouseOverState == AxisRoundBase.MouseOverState.OverScaleNibMax &&
                            smithAxis.m_state == AxisRoundBase.State.None)))
                    {
                        col = smithAxis.m_scaleNib.m_color.CalculateGradient(
                            ColorRD.White, 50);
                    }
                    else
                    {
                        col = smithAxis.m_scaleNib.m_color.CalculateGradient(
                            ColorRD.Black, 50);
                    }

                    axisLineSize = new SizeFloat(smithAxis.m_rectScaleNibMax.Size.Width, smithAxis.m_rectScaleNibMax.Size.Height);

                    // Unlike the bar, which has border width 0, the nib gets border width 1 in the
                    // nib's own color.
                    m_rd.DrawRotatedRectBordered(
                        drawCenter.ToRenderingType(), axisLineLocation.ToRenderingType(), axisLineSize.ToRenderingType(),
                        col, col,
                        Direction.None.ToRenderingType(), smithAxis.m_dAngleScaleNib,
                        BorderType.Outer.ToRenderingType(), 1f, smithAxis.m_scaleNib.m_color,
                        smithAxis.m_scaleNib.m_color);
                }
            }


            //Draw all axis titles
            if (0 < listBatchTextsTemp.Count)
            {
                // Queued title and units text is drawn after the bar and nib, in one batch.
                // Nothing is drawn when neither text was queued.
                m_rd.DrawRotatedStringBatch(listBatchTextsTemp, false);
            }

            if (bOneTitleDataDirty) dLabelAngle += dEdgeAngle;
        }
        
        /// <summary>
        /// Draws every visible Smith line series bound to the view's axis. Highlighted series are
        /// recolored for this frame. Draw data is rebuilt when needed, and output is optionally
        /// limited to the axis content-area mask through the stencil. Each visible series title is
        /// drawn too.
        /// </summary>
        private void DrawSmithSeries()
        {
            // csIn is the round series under the mouse, or null when the moused object is anything
            // else. Any non-null value makes every drawn series rebuild its draw data below.
            SeriesBaseRound csIn = null;
            if (m_viewSmith.m_mousedObject.Item is SeriesBaseRound)
                csIn = (SeriesBaseRound)m_viewSmith.m_mousedObject.Item;

            AxisSmith axAmp = m_viewSmith.Axis;
            // A hidden axis does not stop its series from drawing; only its real-label list is
            // cleared.
            if (!axAmp.Visible)
            {
                axAmp.m_listRealLabels.Clear();
            }

            foreach (SeriesBaseSmith series2 in m_viewSmith.m_listSmithLineSeries)
            {
                // Only visible series whose m_axisSmith is this same axis object are drawn; series
                // bound to another axis are skipped.
                if (series2.m_bVisible && series2.m_axisSmith == axAmp)
                {
                    if (series2 != null)
                    {
                        series2.SetSubNodeOwners(m_viewSmith);
                    }
                    bool m_bHighlighted = false;

                    // Violet is never applied: colOriginalLine is written back only when the
                    // series was highlighted, and by then it holds the saved line color.
                    ColorRD colOriginalLine = ColorRD.Violet;
                    bool bSeriesHighlight = series2.IsHighlighted();
                    if (bSeriesHighlight)
                    {
                        m_bHighlighted = true;
                        // The real line color is saved before m_lineStyle.m_color is mixed 50
                        // toward the fade color, and it is put back after drawing.
                        colOriginalLine = series2.m_lineStyle.m_color;
                        ColorRD colorHighlightFade;
                        // Blink uses the chart's blink gradient and counts an active effect; any
                        // other highlight mode uses the default simple highlight gradient.
                        if (series2.m_mouseHighlight == Highlight.Blink)
                        {
                            m_iActiveEffectCount++;
                            series2.m_bIsDrawnHighlighted = true;
                            colorHighlightFade = m_colorBlinkGradient;
                        }
                        else
                        {
                            series2.m_bIsDrawnHighlighted = true;
                            colorHighlightFade = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        }
                        series2.m_lineStyle.m_color = colOriginalLine.CalculateGradient(
                            colorHighlightFade, 50);
                    }
                    else
                    {
                        series2.m_bIsDrawnHighlighted = false;
                    }

                    // A highlighted series is rebuilt after its color was changed above. A dirty
                    // series is rebuilt too, and so is every series while a round series is under
                    // the mouse.
                    if (series2.m_bIsDrawDataDirty || csIn != null || bSeriesHighlight)
                    {
                        series2.RebuildDrawData(0);
                    }
                    if (series2.ClipInsideGraph)
                    {
                        // With ClipInsideGraph, the stencil is cleared with m_colorStencilClear
                        // and value 0, then the axis content-area mask is drawn into it. It stays
                        // active for the line, point and title drawing until DisableStencil.
                        DrawData ddLeftCirlcMask = ViewSmith.GetContentAreaMask(axAmp, true, false);
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(ddLeftCirlcMask);
                    }

                    // Anti-aliasing is on only for LineAntialias.Normal. It is switched off again
                    // after the line and point data, so the title is drawn without it.
                    m_rd.EnableAntiAlias(
                        series2.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                    // Line data and point data are drawn separately, each only if it has been
                    // built, with points drawn after lines.
                    if (series2.m_ddLineData != null)
                        m_rd.DrawWithDrawData(series2.m_ddLineData);
                    if (series2.m_ddpointData != null)
                        m_rd.DrawWithDrawData(series2.m_ddpointData);

                    m_rd.EnableAntiAlias(false);
                    //Draw series title if visible
                    if (series2.m_title.m_bVisible)
                    {
                        if (series2.m_title != null)
                        {
                            series2.m_title.SetSubNodeOwners(series2);
                        }
                        // The title is drawn before DisableStencil is called for a clipped series.
                        DrawRoundSeriesTitle(axAmp, series2);
                    }

                    if (m_bHighlighted)
                    {
                        // The saved color goes back into the style, so the mixed highlight color
                        // lives only for this draw.
                        series2.m_lineStyle.m_color = colOriginalLine;
                    }
                    if (series2.ClipInsideGraph)
                    {
                        m_rd.DisableStencil();
                    }
                    // A series drawn highlighted stays marked dirty, so the next call rebuilds it
                    // from the restored color; for any other series the flag is cleared after
                    // drawing.
                    series2.m_bIsDrawDataDirty = m_bHighlighted;
                }//if visible
            }//foreach
        }

        /// <summary>
        /// Draws the axis's real and imaginary grid label batches, each only when its list exists.
        /// This method does not fill the lists, it only renders them.
        /// </summary>
        private void DrawGridLabels()
        {
            //get the labels
            AxisSmith axis = m_viewSmith.Axis;

            if (axis.m_listRealLabels != null)
            {
                m_rd.DrawRotatedStringBatch(axis.m_listRealLabels, false);
            }
            if (axis.m_listImgLabels != null)
            {
                m_rd.DrawRotatedStringBatch(axis.m_listImgLabels, false);
            }
        }

        /// <summary>
        /// Draws all visible Smith event markers. Positions are updated first if the view flags
        /// them dirty, and each marker's text is collected into one list that is drawn as a single
        /// batch.
        /// </summary>
        private void DrawSmithChartAxisEventMarkers()
        {
            List<BatchTextDrawItem> listBatchTexts = new List<BatchTextDrawItem>();
            PointFloat anchor = new PointFloat(0.5f, 0.5f);
            ViewSmith view = m_viewSmith;

            // Positions are refreshed before the loop, so every marker in this pass is drawn from
            // updated positions.
            if (view.EventMarkerPositionsDirty)
                view.UpdateEventMarkerPositions();

            foreach (RoundEventMarkerBase marker in view.m_listEventMarkers)
            {
                if (marker != null)
                {
                    marker.SetSubNodeOwners(view);
                }
                if (marker.m_bVisible)
                {
                    // Each marker gets a fresh temporary list, which is then appended to the
                    // combined list.
                    List<BatchTextDrawItem> listBatchTextsTemp = new List<BatchTextDrawItem>();
                    DrawSmithChartAxisEventMarker(marker as SmithEventMarker, listBatchTextsTemp, anchor);
                    listBatchTexts.AddRange(listBatchTextsTemp);
                }

            }

            // The batch call is skipped when no marker produced text.
            if (listBatchTexts.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(listBatchTexts, false);
            }
        }

        /// <summary>
        /// Draws one Smith event marker at its coordinates plus offset. Disposed markers are
        /// skipped, and so are markers outside the unit circle when ClipInsideGraph is set. The
        /// drawn symbol's top-left is then stored as integer non-bind coordinates.
        /// </summary>
        private void DrawSmithChartAxisEventMarker(SmithEventMarker marker,
            List<BatchTextDrawItem> listBatchTexts, PointFloat anchor)
        {
            if (marker.IsDisposed)
            {
                return;
            }
            // The marker's offset is added to its computed coordinates before the clip test and
            // drawing.
            PointFloat drawCoords = (marker.m_pointCoords + marker.m_offset.ToPF()).ToChartType();

            // Coordinates are converted back to chart values and the marker is skipped when their
            // squared sum exceeds 1, that is, when it lies outside the unit circle; (0.6, 0.9)
            // gives 0.36 + 0.81 = 1.17 and is skipped.
            if (marker.ClipInsideGraph && ViewSmith.CoordsToUCValue(drawCoords, false).ToPF().SqSum() > 1.0)
                return;

            // Any text the marker produces is appended to listBatchTexts by ref; the caller draws
            // it later in one batch.
            DrawEventMarker<PointShapeStyle>(drawCoords.X, drawCoords.Y, marker, 0, ref listBatchTexts, false, true, null);
            // The symbol rectangle's position is truncated to int, so an X of 101.8 is stored as
            // 101.
            marker.m_iNonBindXCoordinate = (int)marker.m_rectSymbolPage0.X;
            marker.m_iNonBindYCoordinate = (int)marker.m_rectSymbolPage0.Y;
        }

        /// <summary>
        /// Draws chart annotations.
        /// </summary>
        private void DrawSmithAnnotations()
        {
            // Without an annotation list nothing is drawn, not even an empty batch.
            if (m_viewSmith.m_listAnnotations == null)
            {
                return;
            }
            List<BatchTextDrawItem> listBatchTexts = new List<BatchTextDrawItem>();
            foreach (AnnotationBase anno in m_viewSmith.m_listAnnotations)
            {
                if (anno != null)
                {
                    anno.SetSubNodeOwners(m_viewSmith);
                }
                // Only visible annotations bound to a Smith axis are drawn; visible ones with a
                // null m_axisSmith are skipped.
                if (anno.m_bVisible)
                {
                    if (null != anno.m_axisSmith)
                    {
                        DrawAnnotationRound(anno, ref listBatchTexts);
                    }
                }
            }
            // The batch is drawn even when it is empty.
            m_rd.DrawRotatedStringBatch(listBatchTexts, false);
        }

        /// <summary>
        /// Draws legend box if legend box is enabled, and one or more series are added to legend box.
        /// </summary>
        private void DrawSmithViewLegendBox(LegendBoxRenderingSpecsBase specs)
        {
            // Nothing is drawn without a renderer or a legend box, or when the legend is hidden.
            if (m_rd == null || m_viewSmith.m_legendBox == null)
                return;
            if (!m_viewSmith.m_legendBox.m_bVisible)
                return;

            // The legend frame, items and text are all drawn without anti-aliasing.
            m_rd.EnableAntiAlias(false);
            LegendBoxRound legend = m_viewSmith.m_legendBox;

            if (legend != null)
            {
                legend.SetSubNodeOwners(m_viewSmith);
            }

            // The frame is drawn first, with position, size and bounds from specs, so the items
            // land on top of it.
            DrawLegendBoxFrame(legend, specs.iX, specs.iY, specs.iW, specs.iH, specs.iBounds, false);

            int iSeriesIndex = 0;
            List<TextWithDimensions> texts = new List<TextWithDimensions>();
            // texts and seriesReferences are filled together, one entry each per series shown in
            // the legend. index advances for every cell, while iSeriesIndex advances only when
            // bItemDrawn is set.
            List<object> seriesReferences = new List<object>();

            int index = 0;
            bool bItemDrawn;
            ColorRD colItem;

            List<RoundItemBase> listSeries = m_viewSmith.GetAllSeries();

            if (listSeries.Count > 0)
            {
                foreach (SeriesBaseRound series in listSeries)
                {
                    // A disposed series ends the method at once, before any item is drawn and
                    // before the clip rectangle is cleared at the end.
                    if (series.IsDisposed)
                        return;

                    // Series with m_bShowInLegendBox off are left out of both lists.
                    if (series.m_bShowInLegendBox)
                    {
                        texts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesReferences.Add(series);
                    }
                }

                PointInt pintCurHorItemTopLeftPosClient = new PointInt();
                // Horizontal layouts fill cells row by row and vertical layouts column by column.
                // With 2 rows and 3 columns, index 3 lands at row 1, column 0 horizontally but at
                // column 1, row 1 vertically.
                if (legend.m_layout == LegendBoxLayout.HorizontalWrapping || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll bar values become integer pixel offsets, 0 when the legend has no
                    // scroll bar.
                    int iHorOffX = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int iVerOffY = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> texts2 = new List<BatchTextDrawItem>();

                    for (int y = 0; y < specs.iRowCount; y++)
                    {
                        for (int x = 0; x < specs.iColumnCount; x++)
                        {
                            // The break leaves only the inner loop; once the items run out, each
                            // later inner loop breaks at once.
                            if (index >= texts.Count)
                                break;

                            // Category entries go through AddCategoryText, which sets bItemDrawn
                            // and adds its text to texts2.
                            if (texts[index].m_bCategoryTitle)
                            {
                                AddCategoryText(legend,
                                    specs.iX, specs.iY,
                                    x, y, specs.iColumnW, specs.iRowH,
                                    iHorOffX, iVerOffY,
                                    specs.iBounds,
                                    specs.fontSeriesTitle, legend.m_colorCategory,
                                    texts, index,
                                    out bItemDrawn,
                                    texts2);
                            }
                            else
                            {
                                bItemDrawn = true;
                                colItem = legend.m_colorSeriesTitle;
                                // With m_bUseSeriesTitlesColors, a SeriesBaseRound's own title
                                // color replaces the legend-wide series title color.
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    if (seriesReferences[iSeriesIndex] is SeriesBaseRound cs)
                                    {
                                        colItem = cs.m_title.m_color;
                                    }
                                }

                                // Cell positions for the check box, icon and text are computed
                                // from the cell's row and column, the scroll offsets and specs;
                                // pintCurHorItemTopLeftPosClient is carried by ref from cell to
                                // cell.
                                PrecalculateHorizontalItemPositions(legend,
                                    specs.iX, specs.iY,
                                    specs.iBounds,
                                    iHorOffX, iVerOffY, y, x,
                                    specs.iRowH, specs.iColumnW, specs.iItemTextH, false, false,
                                    out int iCheckBoxLeft, out int iCheckBoxTop,
                                    out int iSignLeft, out int iSignTop,
                                    out int iTextLeft, out int iTextTop, out int iTextWidth,
                                    out int iBottomY, ref pintCurHorItemTopLeftPosClient);

                                DrawLegendBoxRoundSeriesItem(m_viewSmith.m_legendBox,
                                      seriesReferences[iSeriesIndex], texts[index].m_strText, colItem,
                                     specs.fontSeriesTitle,
                                     iTextLeft, iTextTop,
                                     legend.m_iLegendBoxCheckBoxSize,
                                     iSignLeft, iSignTop,
                                     legend.m_iLegendBoxIconWidth,
                                     legend.m_iLegendBoxIconHeight,
                                     iCheckBoxLeft, iCheckBoxTop,
                                     legend.m_bShowCheckboxes, ref texts2);
                            }

                            if (bItemDrawn)
                                iSeriesIndex += 1;
                            index += 1;
                        }
                    }
                    // Item text is drawn clipped to the legend client area and the previous clip
                    // is put back. With zero or negative width or height, no item text is drawn.
                    RectangleRD rLeg = CalculateLegendBoxClientAreaRectangle(legend, false);
                    if (rLeg.Height > 0F && rLeg.Width > 0F)
                    {
                        RectangleRD clip = m_rd.GetClipRect();
                        m_rd.SetClipRect(rLeg);
                        m_rd.DrawRotatedStringBatch(texts2, false);
                        m_rd.SetClipRect(clip);
                    }

                }
                else if (legend.m_layout == LegendBoxLayout.Vertical || legend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Same scroll offsets as the horizontal layouts: integer scroll bar values, 0
                    // when a bar is absent.
                    int iHorOffX = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int iVerOffY = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> texts2 = new List<BatchTextDrawItem>();

                    for (int x = 0; x < specs.iColumnCount; x++)
                    {
                        for (int y = 0; y < specs.iRowCount; y++)
                        {
                            if (index >= texts.Count)
                                break;

                            if (texts[index].m_bCategoryTitle)
                            {
                                AddCategoryText(legend,
                                    specs.iX, specs.iY,
                                    x, y, specs.iColumnW, specs.iRowH,
                                    iHorOffX, iVerOffY,
                                    specs.iBounds,
                                    specs.fontSeriesTitle, legend.m_colorCategory,
                                    texts, index,
                                    out bItemDrawn,
                                    texts2);
                            }
                            else
                            {
                                bItemDrawn = true;
                                colItem = legend.m_colorSeriesTitle;
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    // Same color rule as the horizontal layouts: a
                                    // SeriesBaseRound's title color is used when
                                    // m_bUseSeriesTitlesColors is set.
                                    if (seriesReferences[iSeriesIndex] is SeriesBaseRound cs)
                                    {
                                        colItem = cs.m_title.m_color;
                                    }
                                }

                                // The outs come as text, check box, icon and item position; the names are
                                // crossed as at LanneRen.PieAndPolar's call, and each value reaches the matching
                                // DrawLegendBoxRoundSeriesItem parameter (check box, icon, text).
                                PrecalculateVerticalItemPositions(legend,
                                    specs.iX, specs.iY,
                                    specs.iBounds,
                                    iHorOffX, iVerOffY, y, x,
                                    specs.iRowH, specs.iColumnW, specs.iItemTextH, false, false,
                                    out int iCheckBoxLeft, out int iCheckBoxTop,
                                    out int iTextLeft, out int iTextTop,
                                    out int iSignLeft, out int iSignTop,
                                    out int iItemLeft, out int iItemTop, ref pintCurHorItemTopLeftPosClient);

                                DrawLegendBoxRoundSeriesItem(m_viewSmith.m_legendBox,
                                      seriesReferences[iSeriesIndex], texts[index].m_strText, colItem,
                                     specs.fontSeriesTitle,
                                     iTextLeft, iTextTop,
                                     legend.m_iLegendBoxCheckBoxSize,
                                     iSignLeft, iSignTop,
                                     legend.m_iLegendBoxIconWidth,
                                     legend.m_iLegendBoxIconHeight,
                                     iCheckBoxLeft, iCheckBoxTop,
                                     legend.m_bShowCheckboxes, ref texts2);
                            }

                            if (bItemDrawn)
                                iSeriesIndex += 1;
                            index += 1;
                        }
                    }
                    // Same clipping as the horizontal layouts: text is drawn only inside a client
                    // area with positive size, and the old clip is put back.
                    RectangleRD rLeg = CalculateLegendBoxClientAreaRectangle(legend, false);
                    if (rLeg.Height > 0f && rLeg.Width > 0f)
                    {
                        RectangleRD clip = m_rd.GetClipRect();
                        m_rd.SetClipRect(rLeg);
                        m_rd.DrawRotatedStringBatch(texts2, false);
                        m_rd.SetClipRect(clip);
                    }
                }
            }
            // This runs whether or not any series existed, but not when a disposed series ended
            // the method early.
            m_rd.SetClipRect(RectangleRD.Empty); //Disable
        }
        #endregion




    }
}
