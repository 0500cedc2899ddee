/*
 * Draws one legend-box entry of an XY chart: an icon that imitates the series' look, its title
 * text and an optional visibility check box. The single method picks a branch by the series'
 * runtime type. Most branches build the icon's draw data once, keep it in a field of the series,
 * and rebuild it only when that field is null, when the legend box was dragged, or (in the
 * line-based branches) when a legend scroll bar reports a user change. Icons are drawn inside the
 * legend content rectangle, and the previous clip rectangle and any changed antialias setting are
 * put back afterwards. The title is appended to the caller's batch list rather than drawn here,
 * and the visible title and check-box rectangles are stored on the series' m_legendBoxObject, or
 * set to Empty when clipped away.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders the legend row for one series from precomputed integer positions. The icon spans
        /// iconX to iconX + iconWidth and is centred vertically on iconY. checkBoxX and checkBoxY
        /// give the check box's top-left corner and checkBoxSize its side. title and color are
        /// value parameters, so the local truncation and highlight colour below never reach the
        /// caller. items only receives the title as a batch text entry.
        /// </summary>
        private void DrawLegendBoxSeriesItem(Views.LegendBoxBase legendBox, SeriesBaseXY series, string title, ColorRD color, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int titleX, int titleY, int reserved, bool showCheckBox, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items)
        {
            // When icons are switched off, the whole type dispatch is skipped and only the title
            // and the check box are produced.
            if (legendBox.m_bShowIcons)
            {
                // recreate records a user change on either legend scroll bar. The line and point
                // branches treat it like a drag and rebuild their cached draw data, because that
                // data was built from the absolute iconX and iconY of an earlier call.
                bool recreate = false;

                // Recreate icon if scrollbars are used
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none) recreate = true;
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none) recreate = true;

                // AreaSeries and HighLowSeries are kept out of this branch even when they derive
                // from PointLineSeriesBase, so they fall through to the later type tests. The
                // order of these else-if tests therefore decides which icon a series gets.
                if (series is PointLineSeriesBase && !(series is AreaSeries)
                    && !(series is HighLowSeries))
                {
                    PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
                    if (pointLineSeries.m_bLineVisible)
                    {
                        // The line icon is cached in rbnek and rebuilt when it is missing, after a
                        // legend drag or after a scroll change. The old draw data is released and
                        // nulled first, so the series holds only one instance.
                        if (pointLineSeries.rbnek == null || legendBox.m_bDraggedByUser || recreate)
                        {
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref pointLineSeries.rbnek);

                            // The icon line is a single horizontal segment from (iconX, iconY) to
                            // (iconX + iconWidth, iconY), through the vertical middle of the icon.
                            // Width, pattern, antialiasing and colour come from the series'
                            // m_lineStyle, while the joint is always Mitered here.
                            pointLineSeries.rbnek = m_rd.MakeLegendIconLineDrawData((int)iconWidth, (new PointFloat[] { new PointFloat((float)iconX, (float)iconY), new PointFloat((float)(iconX + iconWidth), (float)iconY) }).ToRenderingType(),
                                false, (float)pointLineSeries.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(pointLineSeries.m_lineStyle.m_enumPattern), (global::ElvaRo.RenderingDefinitions.LineAntialias)pointLineSeries.m_lineStyle.m_enumAntiAliasing,
                                 pointLineSeries.m_lineStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);                        
                        }
                        // Drawing is clipped to the legend's content area, so an icon scrolled
                        // partly out of view is cut off. A clip with zero width or zero height
                        // means nothing is visible, and the draw is skipped entirely.
                        RectangleRD lineClip = GetLegendContentRectangle(legendBox, false);
                        if (lineClip.Width > 0 && lineClip.Height > 0)
                        {
                            // The current clip is saved and restored around the draw, so the
                            // drawing that follows keeps its own clip.
                            RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(lineClip);
                            m_rd.DrawWithDrawData(pointLineSeries.rbnek);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                    if (pointLineSeries.m_bPointsVisible)
                    {
                        // Bitmap-shaped points need a texture. A negative rbkrd means none has
                        // been created yet, and IsTextureDisposed catches a texture released since
                        // it was made. In both cases the texture is created again from
                        // m_renderingBitmap with the style's alpha level.
                        if (pointLineSeries.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            // bitmap has been disposed
                            if (pointLineSeries.m_pointStyle.rbkrd < 0 || m_rd.IsTextureDisposed(pointLineSeries.m_pointStyle.rbkrd))
                            {
                                pointLineSeries.m_pointStyle.rbkrd = m_rd.CreateTexture(pointLineSeries.m_pointStyle.m_renderingBitmap, pointLineSeries.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }
                        // The point icon is cached in rbnum under the same rebuild rules as the
                        // line icon. To build it, the series' own m_pointStyle is resized for the
                        // icon, the draw data is made from it, and then the saved width, height
                        // and border width are written back, so the series keeps its settings.
                        if (pointLineSeries.rbnum == null || legendBox.m_bDraggedByUser || recreate)
                        {
                            float savedWidth = (float)pointLineSeries.m_pointStyle.m_dWidth;
                            float savedHeight = (float)pointLineSeries.m_pointStyle.m_dHeight;
                            float savedBorderWidth = (float)pointLineSeries.m_pointStyle.m_dBorderWidth;
                            // The longer side of the point is set to half of the icon's matching
                            // dimension, and the other side is scaled by the style's ratio.
                            // Example for a 30 x 16 icon: a 10 x 5 style gives aspect 2, so width
                            // 15 and height 0.5 * 16 / 2 = 4. A 5 x 10 style gives aspect 0.5, so
                            // width 0.5 * 30 * 0.5 = 7.5 and height 8. A square style takes the
                            // else branch and gets 15 x 8.
                            float aspectRatio = savedWidth / savedHeight;
                            if (aspectRatio < 1f)
                            {
                                pointLineSeries.m_pointStyle.m_dWidth = 0.5f * iconWidth * aspectRatio;
                                pointLineSeries.m_pointStyle.m_dHeight = 0.5f * iconHeight;
                            }
                            else
                            {
                                pointLineSeries.m_pointStyle.m_dWidth = 0.5f * iconWidth;
                                pointLineSeries.m_pointStyle.m_dHeight = 0.5f * iconHeight / aspectRatio;
                            }
                            // Any positive border is drawn at a fixed 2 pixels in the icon. A zero
                            // border stays zero, so a borderless point stays borderless.
                            if (0 < pointLineSeries.m_pointStyle.m_dBorderWidth)
                            {
                                pointLineSeries.m_pointStyle.m_dBorderWidth = 2f;
                            }
                            int pointX = iconX;
                            int pointY = iconY;

                            // Flag shapes are shifted by a quarter of a vector of length
                            // iconHeight, rotated by the flag's angle. At angle 0 the rotation is
                            // the identity, so the offset is (0, iconHeight / 4): with iconHeight
                            // 16, pointY grows by 4 and pointX does not change. The int casts
                            // truncate the float offsets toward zero.
                            if (pointLineSeries.m_pointStyle.m_enumShape == Shape.Flag
                                || pointLineSeries.m_pointStyle.m_enumShape == Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(pointLineSeries.m_pointStyle.m_dAngle);
                                Vector2 offset = new Vector2(0f, iconHeight);
                                // Only the X and Y components of the transformed vector are used.
                                Vector4 rotated = Vector2.Transform(offset, Matrix.RotationZ(angle));
                                offset.X = rotated.X / 4f;
                                offset.Y = rotated.Y / 4f;
                                pointX -= (int)offset.X;
                                pointY += (int)offset.Y;                                
                            }

                            // Makes sure a bitmap shape has a texture index before the shape data
                            // is built from the style.
                            if (pointLineSeries.m_pointStyle.m_enumShape == Shape.Bitmap && pointLineSeries.m_pointStyle.rbkrd < 0)
                            {
                                pointLineSeries.m_pointStyle.rbkrd = m_rd.CreateTexture(pointLineSeries.m_pointStyle.m_renderingBitmap, pointLineSeries.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                            // The single point is placed at the icon's horizontal middle, pointX +
                            // iconWidth / 2, at pointY. MakeShapeListDrawData fills rbnum through
                            // ref, and PointColoringTarget.Off is passed for point colouring.
                            m_rd.MakeShapeListDrawData(ref pointLineSeries.rbnum, (new PointFloat[] { new PointFloat((float)(pointX + iconWidth / 2), (float)pointY) }).ToRenderingType(), global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointLineSeries.m_pointStyle),
                                true, false, null, PointColoringTarget.Off.ToRenderingType());                            
                            // These writes restore the values saved before the temporary icon
                            // sizing. They must stay after the draw data is made, or the icon
                            // would be built at the series' real point size.
                            pointLineSeries.m_pointStyle.m_dWidth = savedWidth;
                            pointLineSeries.m_pointStyle.m_dHeight = savedHeight;
                            pointLineSeries.m_pointStyle.m_dBorderWidth = savedBorderWidth;
                        }
                        RectangleRD pointClip = GetLegendContentRectangle(legendBox, false);
                        if (pointClip.Width > 0 && pointClip.Height > 0)
                        {
                            RectangleRD previousClip = m_rd.GetClipRect();
                            // Points are drawn with antialiasing forced on. The earlier setting is
                            // read first and restored after the clip, reversing the order in which
                            // the two were changed.
                            bool previousAntiAliasing = m_rd.AntiAliasActive();
                            m_rd.EnableAntiAlias(true);
                            m_rd.SetClipRect(pointClip);
                            m_rd.DrawWithDrawData(pointLineSeries.rbnum);
                            m_rd.SetClipRect(previousClip);
                            m_rd.EnableAntiAlias(previousAntiAliasing);
                        }                        
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase blockSeries = series as BlockSeriesBase;
                    if (blockSeries.m_bVisible)
                    {
                        // Block series use the same cached-line pattern as point-line series and
                        // are drawn only while m_bVisible is set. They take a Solid pattern,
                        // Normal antialiasing and the series' m_dLineWidth and m_color instead of
                        // a line style.
                        if (blockSeries.rbnek == null || legendBox.m_bDraggedByUser || recreate)
                        {
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref blockSeries.rbnek);

                            blockSeries.rbnek = m_rd.MakeLegendIconLineDrawData((int)iconWidth, (new PointFloat[] { new PointFloat((float)iconX, (float)iconY), new PointFloat((float)(iconX + iconWidth), (float)iconY) }).ToRenderingType(),
                                false, (float)blockSeries.m_dLineWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, global::ElvaRo.RenderingDefinitions.LineAntialias.Normal, blockSeries.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, 
                                true, false);
                        }
                        RectangleRD blockClip = GetLegendContentRectangle(legendBox, false);
                        if (blockClip.Width > 0 && blockClip.Height > 0)
                        {
                            RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(blockClip);
                            m_rd.DrawWithDrawData(blockSeries.rbnek);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is LineCollection)
                {
                    LineCollection lineCollection = series as LineCollection;
                    // A LineCollection keeps its icon in m_ddLegendBoxIcon and is drawn without
                    // any visibility check. The icon is rebuilt under the usual conditions:
                    // missing, dragged or scrolled.
                    if (lineCollection.m_ddLegendBoxIcon == null || legendBox.m_bDraggedByUser || recreate)
                    {
                        // The LineJointMitering value held in m_dashStyle is set to Mitered while
                        // the icon is built and written back afterwards. The icon then always has
                        // mitered joints, and the series' own joint setting is unchanged once this
                        // block ends.
                        global::ElvaRo.RenderingDefinitions.LineJointMitering savedDirection = lineCollection.m_lineStyle.m_dashStyle;
                        lineCollection.m_lineStyle.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;                        
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(lineCollection.m_ddLegendBoxIcon);

                        lineCollection.m_ddLegendBoxIcon = m_rd.MakeLegendIconLineDrawData((int)iconWidth, (new PointFloat[] { new PointFloat((float)iconX, (float)iconY), new PointFloat((float)(iconX + iconWidth), (float)iconY) }).ToRenderingType(),
                            false, (float)lineCollection.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineCollection.m_lineStyle.m_enumPattern), (global::ElvaRo.RenderingDefinitions.LineAntialias)lineCollection.m_lineStyle.m_enumAntiAliasing,
                            lineCollection.m_lineStyle.m_color.ToArgb(), lineCollection.m_lineStyle.m_dashStyle, true, false);

                        lineCollection.m_lineStyle.m_dashStyle = savedDirection;                        
                    }
                    RectangleRD collectionClip = GetLegendContentRectangle(legendBox, false);
                    if (collectionClip.Width > 0 && collectionClip.Height > 0)
                    {
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(collectionClip);
                        m_rd.DrawWithDrawData(lineCollection.m_ddLegendBoxIcon);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is ConstantLine)
                {
                    ConstantLine constantLine = series as ConstantLine;
                    if (constantLine.rbnek == null || legendBox.m_bDraggedByUser || recreate)
                    {
                        global::ElvaRo.RenderingDefinitions.LineJointMitering savedDirection = constantLine.m_lineStyle.m_dashStyle;
                        float savedWidth = (float)constantLine.m_lineStyle.m_dWidth;
                        // The icon's line width is iconHeight / 4 in integer division, not the
                        // line's real width; for example 4 for an iconHeight of 16 and also for
                        // 18. The width and the joint are both put back after building.
                        constantLine.m_lineStyle.m_dWidth = iconHeight / 4;
                        constantLine.m_lineStyle.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;                        
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref constantLine.rbnek);

                        constantLine.rbnek = m_rd.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat((float)iconX, (float)iconY), new PointFloat((float)(iconX + iconWidth), (float)iconY) }).ToRenderingType(),
                            false, (float)constantLine.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(constantLine.m_lineStyle.m_enumPattern), (global::ElvaRo.RenderingDefinitions.LineAntialias)constantLine.m_lineStyle.m_enumAntiAliasing,
                            constantLine.m_lineStyle.m_color.ToArgb(), constantLine.m_lineStyle.m_dashStyle, true, false);

                        constantLine.m_lineStyle.m_dashStyle = savedDirection;
                        constantLine.m_lineStyle.m_dWidth = savedWidth;
                    }
                    RectangleRD constantLineClip = GetLegendContentRectangle(legendBox, false);
                    if (constantLineClip.Width > 0 && constantLineClip.Height > 0)
                    {
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(constantLineClip);
                        m_rd.DrawWithDrawData(constantLine.rbnek);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is BarSeries)
                {
                    BarSeries barSeries = series as BarSeries;

                    // Bar icons are rebuilt only when m_fillLegendIcon is null or the legend box
                    // was dragged; a scroll change alone does not rebuild them. Any previous icon
                    // fill is disposed before a new Fill is created for the series.
                    if (barSeries.m_fillLegendIcon == null || legendBox.m_bDraggedByUser)
                    {
                        if (barSeries.m_fillLegendIcon != null) barSeries.m_fillLegendIcon.Dispose();

                        // The new fill's bitmap fill is swapped for one derived from m_fill's
                        // bitmap fill. The colour, gradient and style fields are then copied one
                        // by one, so the icon matches the bar fill as it was when the icon was
                        // rebuilt.
                        barSeries.m_fillLegendIcon = new Fill(barSeries);
                        if (barSeries.m_fillLegendIcon.m_bitmapFill != null) barSeries.m_fillLegendIcon.m_bitmapFill.Dispose();
                        barSeries.m_fillLegendIcon.m_bitmapFill = BitmapFill.HandleBitmapFill(barSeries.m_fill.m_bitmapFill, true);

                        barSeries.m_fillLegendIcon.m_bitmapSmoothingFilter = barSeries.m_fill.m_bitmapSmoothingFilter;
                        barSeries.m_fillLegendIcon.m_color = barSeries.m_fill.m_color;

                        barSeries.m_fillLegendIcon.m_colorGradient = barSeries.m_fill.m_colorGradient;
                        barSeries.m_fillLegendIcon.m_dGradientDirection = barSeries.m_fill.m_dGradientDirection;
                        barSeries.m_fillLegendIcon.m_enumGradientFillType = barSeries.m_fill.m_enumGradientFillType;

                        barSeries.m_fillLegendIcon.m_enumStyle = barSeries.m_fill.m_enumStyle;
                        // A bitmap-style icon gets Stretch layout in place of the bar fill's own
                        // layout.
                        if (barSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            barSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // iconRect is the full icon box centred on iconY. It is clipped to the legend
                    // content and, if any of it remains, passed to FillShape as the clip. The fill
                    // itself covers the check-box row, narrowed by 3 pixels on each side.
                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        FillShape(new RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), barSeries.m_fillLegendIcon, true, iconRect);

                        // A 2-pixel black line follows the fill. For vertical bars it lies along
                        // the bottom of the check-box row. For horizontal bars it is a vertical
                        // strip at iconX + 1. Example for horizontal bars: iconWidth 30 and
                        // checkBoxSize 12 give a strip 30 tall starting 9 pixels above checkBoxY,
                        // so it extends 9 pixels past the box at each end.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            RectangleRD previousClip = m_rd.GetClipRect();
                            RectangleRD legendClip = GetLegendContentRectangle(legendBox, false);
                            m_rd.SetClipRect(legendClip);
                            m_rd.DrawRect(new RectangleRD(iconX, checkBoxY + checkBoxSize - 2, iconWidth, 2), ColorRD.Black);
                            m_rd.SetClipRect(previousClip);
                        }
                        else
                        {
                            RectangleRD previousClip = m_rd.GetClipRect();
                            RectangleRD legendClip = GetLegendContentRectangle(legendBox, false);
                            m_rd.SetClipRect(legendClip);
                            m_rd.DrawRect(new RectangleRD(iconX + 1, checkBoxY - (iconWidth - checkBoxSize) / 2, 2, iconWidth), ColorRD.Black);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is Band)
                {
                    Band band = series as Band;

                    // The band's icon fill is built once, on first use, and is never rebuilt on a
                    // drag or scroll. Fill.HandleFill derives it from the band's m_fill, and a
                    // bitmap style gets Stretch layout.
                    if (band.m_fillLegendIcon == null)
                    {
                        band.m_fillLegendIcon = Fill.HandleFill(band.m_fill, true);
                        if (band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        // As with bars, the fill covers the check-box row inset by 3 pixels at
                        // each side, clipped to the visible part of the icon box.
                        FillShape(new RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), band.m_fillLegendIcon, true, iconRect);
                    }
                }
                else if (series is StockSeries)
                {
                    StockSeries stockSeries = series as StockSeries;

                    // Separate icon fills for the up and down items are built once each, from
                    // m_fillUp and m_fillDown, with Stretch layout for bitmap styles. They are not
                    // rebuilt on a drag or scroll.
                    if (stockSeries.m_fillUpIcon == null)
                    {
                        stockSeries.m_fillUpIcon = Fill.HandleFill(stockSeries.m_fillUp, true);
                        if (stockSeries.m_fillUpIcon.m_enumStyle == RectFillStyle.Bitmap)
                            stockSeries.m_fillUpIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    if (stockSeries.m_fillDownIcon == null)
                    {
                        stockSeries.m_fillDownIcon = Fill.HandleFill(stockSeries.m_fillDown, true);
                        if (stockSeries.m_fillDownIcon.m_enumStyle == RectFillStyle.Bitmap)
                            stockSeries.m_fillDownIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        // bodyWidth is just under half the icon, which leaves a gap between the
                        // two bodies. With iconWidth 30 it is (30 - 2) / 2 = 14, so the up body
                        // covers iconX to iconX + 14 and the down body starts at iconX + 15.
                        int bodyWidth = (iconWidth - 2) / 2;
                        // Candlestick styles draw two sticks, each centred on a quarter point of
                        // the icon (iconWidth / 4 in from the left or the right edge, one more
                        // pixel to the left), with a body over each. Each body is 3 * iconHeight /
                        // 4 tall and starts iconHeight / 3 + 1 above iconY.
                        if ((StockStyle.CandleStick == stockSeries.m_style) || (stockSeries.m_style == StockStyle.OptimizedCandleStick))
                        {
                            RectangleRD stickRect = new RectangleRD(iconX + iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1, checkBoxY - 2, stockSeries.m_iStickWidth, iconHeight - 1);
                            // Each stick is clipped to the legend content on its own and skipped
                            // when none of it is visible.
                            if (ClipToLegendContent(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickUp);
                            }
                            // The body is filled after its stick is drawn, so it covers the middle
                            // of the stick. FillShape receives the clipped iconRect as its clip.
                            FillShape(new RectangleRD(iconX, iconY - iconHeight / 3 - 1, bodyWidth, 3 * iconHeight / 4), stockSeries.m_fillUpIcon, true, iconRect);

                            stickRect = new RectangleRD(iconX + iconWidth - iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1, checkBoxY - 2, stockSeries.m_iStickWidth, iconHeight - 1);
                            if (ClipToLegendContent(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickDown);
                            }
                            FillShape(new RectangleRD(iconX + iconWidth / 2, iconY - iconHeight / 3 - 1, bodyWidth, 3 * iconHeight / 4), stockSeries.m_fillDownIcon, true, iconRect);
                        }
                        else
                        {
                            // Other styles draw each item as a 2-pixel stick with a short tick on
                            // each side. For the up item the left tick is iconHeight - 6 below
                            // checkBoxY and the right tick 9 below. For the down item the left
                            // tick moves to 3 below and the right tick to iconHeight - 6.
                            int stickX = iconX + iconWidth / 4 - 2;
                            RectangleRD stickRect = new RectangleRD(stickX, checkBoxY - 2, 2, iconHeight - 1);
                            if (ClipToLegendContent(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickUp);
                            }
                            // The tick draw data is temporary. It is built for this call, drawn
                            // clipped to the clipped iconRect, and disposed at once, unlike the
                            // cached icons of the other branches.
                            global::ElvaRo.RenderingEngine.DrawData ticks = m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(stickX - 3, checkBoxY + iconHeight - 6), new PointFloat(stickX, checkBoxY + iconHeight - 6),
                                new PointFloat(stickX+1, checkBoxY +  9), new PointFloat(stickX + 5, checkBoxY + 9)}).ToRenderingType(), true, 2, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                                stockSeries.m_colorStickUp.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false);
                            RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(iconRect);
                            m_rd.DrawWithDrawData(ticks);
                            global::ElvaRo.RenderingEngine.DrawData.Dispose(ticks);
                            m_rd.SetClipRect(previousClip);

                            // The down stick mirrors the up stick and is placed iconWidth / 4 in
                            // from the right edge, 2 pixels further left.
                            stickX = iconX + iconWidth - iconWidth / 4 - 2;
                            stickRect = new RectangleRD(stickX, checkBoxY - 2, 2, iconHeight - 1);
                            if (ClipToLegendContent(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickDown);
                            }
                            ticks = m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(stickX - 3, checkBoxY + 3), new PointFloat(stickX, checkBoxY + 3),
                                new PointFloat(stickX+1, checkBoxY +  iconHeight - 6), new PointFloat(stickX + 5, checkBoxY + iconHeight - 6)}).ToRenderingType(), true, 2, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, 
                                global::ElvaRo.RenderingDefinitions.LineAntialias.None, stockSeries.m_colorStickDown.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false);
                            previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(iconRect);
                            m_rd.DrawWithDrawData(ticks);
                            global::ElvaRo.RenderingEngine.DrawData.Dispose(ticks);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
                    // Icon geometry is in integer pixels. Example: iconX 10, iconWidth 30, iconY
                    // 50 and iconHeight 20 give left 10, centerX 25, right 40, top 40,
                    // upperQuarter 45, centerY 50, lowerQuarter 55 and bottom 60.
                    int left = iconX;
                    int centerX = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int centerY = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;

                    // The clip box reaches 2 pixels past the icon's right and bottom edges, which
                    // leaves room for strokes lying on those edges.
                    RectangleRD iconRect = new RectangleRD(left, top, iconWidth + 2, iconHeight + 2);

                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        // This clip and the antialiasing enabled below stay in force for the area,
                        // the lines and the points. Both are restored at the end of the block.
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(iconRect);

                        PointFloat[] areaPoints = new PointFloat[0];
                        // The twelve vertices are listed as four groups of three. For
                        // HighLowSeries the area's lower edge runs from (left, bottom) through
                        // (centerX, lowerQuarter) to (right, lowerQuarter), matching the low line.
                        // Other high-low series fill down to bottom, so their area reaches the
                        // icon's lower edge.
                        if (series is HighLowSeries)
                        {
                            areaPoints = new PointFloat[] { new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(centerX, lowerQuarter), new PointFloat(left, upperQuarter), new PointFloat(centerX, lowerQuarter), new PointFloat(centerX, top),
                            new PointFloat(centerX, lowerQuarter), new PointFloat(right, centerY), new PointFloat(centerX, top), new PointFloat(centerX, lowerQuarter), new PointFloat(right, lowerQuarter), new PointFloat(right, centerY) };
                        }
                        else
                        {
                            areaPoints = new PointFloat[] { new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(centerX, bottom), new PointFloat(left, upperQuarter), new PointFloat(centerX, bottom), new PointFloat(centerX, top),
                            new PointFloat(centerX, bottom), new PointFloat(right, bottom), new PointFloat(centerX, top), new PointFloat(centerX, top), new PointFloat(right, bottom), new PointFloat(right, centerY) };
                        }
                        int pointCount = areaPoints.Length;
                        ColorRD[] areaColors = new ColorRD[pointCount];
                        // Each vertex is coloured by its height above bottom, as a percentage of
                        // iconHeight. With top 40, bottom 60 and iconHeight 20, a vertex at top
                        // gets 100, one at upperQuarter 45 gets 75, and one at bottom gets 0.
                        // Because Y is a float, the division is not integer division.
                        for (int i = 0; i < pointCount; i++)
                        {
                            const float percentScale = 100f;
                            double percent = percentScale * ((bottom - areaPoints[i].Y) / iconHeight);
                            areaColors[i] = highLowSeries.m_fill.m_color.CalculateGradient(highLowSeries.m_fill.m_colorGradient, percent);
                        }
                        bool previousAntiAliasing = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);

                        global::ElvaRo.RenderingEngine.DrawData area = null;

                        // The gradient area is built, drawn and disposed on every call rather than
                        // cached.
                        m_rd.MakeTriangleDrawData(ref area, areaPoints.ToRenderingType(), areaColors, false);
                        m_rd.DrawWithDrawData(area);
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(area);

                        // The low line is drawn only for HighLowSeries and is cached in rbnki
                        // under the null, drag and scroll rebuild rules. While it is built, the
                        // joint is set to Mitered and widths above 2 are capped at 2 (a 5-pixel
                        // low line shows as 2 pixels). Both values are restored afterwards.
                        if (highLowSeries.m_bLineVisibleLow && series is HighLowSeries)
                        {
                            if (highLowSeries.rbnki == null || legendBox.m_bDraggedByUser || recreate)
                            {
                                global::ElvaRo.RenderingDefinitions.LineJointMitering savedDirection = highLowSeries.m_lineStyleLow.m_dashStyle;
                                highLowSeries.m_lineStyleLow.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                float savedWidth = (float)highLowSeries.m_lineStyleLow.m_dWidth;
                                if (savedWidth > 2)
                                {
                                    highLowSeries.m_lineStyleLow.m_dWidth = 2;
                                }
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(highLowSeries.rbnki);
                                // The low line runs from the bottom-left corner through (centerX,
                                // lowerQuarter) to the right edge at lowerQuarter, along the lower
                                // edge of the HighLowSeries area.
                                highLowSeries.rbnki = m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(left, bottom), new PointFloat(centerX, lowerQuarter), new PointFloat(right, lowerQuarter) }).ToRenderingType(), false, (float)highLowSeries.m_lineStyleLow.m_dWidth,
                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(highLowSeries.m_lineStyleLow.m_enumPattern), highLowSeries.m_lineStyleLow.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)highLowSeries.m_lineStyleLow.m_enumAntiAliasing,
                                    highLowSeries.m_lineStyleLow.m_color.ToArgb(), highLowSeries.m_lineStyleLow.m_dashStyle, true, false);                                    
                                highLowSeries.m_lineStyleLow.m_dashStyle = savedDirection;
                                highLowSeries.m_lineStyleLow.m_dWidth = savedWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeries.rbnki);
                        }
                        if (highLowSeries.m_bLineVisible)
                        {
                            // The high line is cached in rbnek and uses the same width cap and
                            // restore. It runs through upperQuarter at the left, top at the centre
                            // and centerY at the right, the upper edge of the area.
                            if (highLowSeries.rbnek == null || legendBox.m_bDraggedByUser || recreate)
                            {
                                global::ElvaRo.RenderingDefinitions.LineJointMitering savedDirection = highLowSeries.m_lineStyle.m_dashStyle;
                                float savedWidth = (float)highLowSeries.m_lineStyle.m_dWidth;
                                if (2 < savedWidth)
                                {
                                    highLowSeries.m_lineStyle.m_dWidth = 2;
                                }
                                highLowSeries.m_lineStyle.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(highLowSeries.rbnek);
                                highLowSeries.rbnek = m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(left, upperQuarter), new PointFloat(centerX, top), new PointFloat(right, centerY) }).ToRenderingType(), false, (float)highLowSeries.m_lineStyle.m_dWidth,
                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(highLowSeries.m_lineStyle.m_enumPattern), highLowSeries.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)highLowSeries.m_lineStyle.m_enumAntiAliasing,
                                    highLowSeries.m_lineStyle.m_color.ToArgb(), highLowSeries.m_lineStyle.m_dashStyle, true, false);                                    
                                highLowSeries.m_lineStyle.m_dashStyle = savedDirection;
                                highLowSeries.m_lineStyle.m_dWidth = savedWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeries.rbnek);
                        }
                        // High-low points are sized from half the icon width instead of the icon's
                        // width and height. iconWidth 30 gives halfIconWidth 15, so a style with
                        // aspect 2 becomes 7.5 x 3.75 and a square style 7.5 x 7.5.
                        float halfIconWidth = (float)(((float)iconWidth) / 2);
                        // Low points follow the point-line pattern: the texture is checked for
                        // bitmap shapes, and the data is cached in rbnkj and built from a
                        // temporarily resized m_pointStyleLow that is restored afterwards.
                        if (highLowSeries.m_bPointsVisibleLow)
                        {
                            if (highLowSeries.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                            {
                                // bitmap has been disposed
                                if (highLowSeries.m_pointStyleLow.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(highLowSeries.m_pointStyleLow.m_iBitmapResourceIndex))
                                {
                                    highLowSeries.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeries.m_pointStyleLow.m_renderingBitmap, highLowSeries.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                            }
                            if (highLowSeries.rbnkj == null || legendBox.m_bDraggedByUser || recreate)
                            {
                                float savedWidth = (float)highLowSeries.m_pointStyleLow.m_dWidth;
                                float savedHeight = (float)highLowSeries.m_pointStyleLow.m_dHeight;
                                float savedBorderWidth = (float)highLowSeries.m_pointStyleLow.m_dBorderWidth;
                                float aspectRatio = savedWidth / savedHeight;
                                if (aspectRatio < 1)
                                {
                                    highLowSeries.m_pointStyleLow.m_dWidth = 0.5f * halfIconWidth * aspectRatio;
                                    highLowSeries.m_pointStyleLow.m_dHeight = 0.5f * halfIconWidth;
                                }
                                else
                                {
                                    highLowSeries.m_pointStyleLow.m_dWidth = 0.5f * halfIconWidth;
                                    highLowSeries.m_pointStyleLow.m_dHeight = 0.5f * halfIconWidth / aspectRatio;
                                }
                                if (0 < highLowSeries.m_pointStyleLow.m_dBorderWidth)
                                {
                                    highLowSeries.m_pointStyleLow.m_dBorderWidth = 2f;
                                }

                                int pointX = iconX;
                                int pointY = iconY;

                                if (highLowSeries.m_pointStyleLow.m_enumShape == Shape.Flag
                                    || highLowSeries.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                                {
                                    float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleLow.m_dAngle);
                                    Vector2 offset = new Vector2(0f, iconHeight);
                                    Vector4 rotated = Vector2.Transform(offset, Matrix.RotationZ(angle));
                                    offset.X = rotated.X / 4f;
                                    offset.Y = rotated.Y / 4f;
                                    pointX -= (int)offset.X;
                                    // For the low point, a flag's shifted Y is also reduced by 4
                                    // pixels, which the high point below does not get.
                                    pointY += (int)offset.Y - 4;                                        
                                }

                                if (highLowSeries.m_pointStyleLow.m_enumShape == Shape.Bitmap && highLowSeries.m_pointStyleLow.m_iBitmapResourceIndex < 0)
                                {
                                    highLowSeries.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeries.m_pointStyleLow.m_renderingBitmap, highLowSeries.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                                // The low point sits at the icon's horizontal middle, iconHeight /
                                // 2 below pointY. Without a flag shift that is the icon's bottom
                                // edge, the same place where the low line starts.
                                m_rd.MakeShapeListDrawData(ref highLowSeries.rbnkj, (new PointFloat[] { new PointFloat(pointX + iconWidth / 2, pointY + iconHeight / 2) }).ToRenderingType(),
                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(highLowSeries.m_pointStyleLow),
                                true, false, null, PointColoringTarget.Off.ToRenderingType());                                    
                                highLowSeries.m_pointStyleLow.m_dWidth = savedWidth;
                                highLowSeries.m_pointStyleLow.m_dHeight = savedHeight;
                                highLowSeries.m_pointStyleLow.m_dBorderWidth = savedBorderWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeries.rbnkj);
                        }
                        // High points repeat the low-point steps with m_pointStyleHigh and the
                        // cache rbnum.
                        if (highLowSeries.m_bPointsVisibleHigh)
                        {
                            if (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                            {
                                // bitmap has been disposed
                                if (highLowSeries.m_pointStyleHigh.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(highLowSeries.m_pointStyleHigh.m_iBitmapResourceIndex))
                                {
                                    highLowSeries.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeries.m_pointStyleHigh.m_renderingBitmap, highLowSeries.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                            }
                            if (highLowSeries.rbnum == null || legendBox.m_bDraggedByUser || recreate)
                            {
                                float savedWidth = (float)highLowSeries.m_pointStyleHigh.m_dWidth;
                                float savedHeight = (float)highLowSeries.m_pointStyleHigh.m_dHeight;
                                float savedBorderWidth = (float)highLowSeries.m_pointStyleHigh.m_dBorderWidth;
                                float aspectRatio = savedWidth / savedHeight;
                                if (aspectRatio < 1)
                                {
                                    highLowSeries.m_pointStyleHigh.m_dWidth = 0.5f * halfIconWidth * aspectRatio;
                                    highLowSeries.m_pointStyleHigh.m_dHeight = 0.5f * halfIconWidth;
                                }
                                else
                                {
                                    highLowSeries.m_pointStyleHigh.m_dWidth = 0.5f * halfIconWidth;
                                    highLowSeries.m_pointStyleHigh.m_dHeight = 0.5f * halfIconWidth / aspectRatio;
                                }
                                if (0 < highLowSeries.m_pointStyleHigh.m_dBorderWidth)
                                {
                                    highLowSeries.m_pointStyleHigh.m_dBorderWidth = 2f;
                                }

                                int pointX = iconX;
                                int pointY = iconY;

                                if (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Flag
                                    || highLowSeries.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                                {
                                    float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleHigh.m_dAngle);
                                    Vector2 offset = new Vector2(0f, iconHeight);
                                    Vector4 rotated = Vector2.Transform(offset, Matrix.RotationZ(angle));
                                    offset.X = rotated.X / 4f;
                                    offset.Y = rotated.Y / 4f;
                                    pointX -= (int)offset.X;
                                    pointY += (int)offset.Y;
                                }

                                if (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Bitmap && highLowSeries.m_pointStyleHigh.m_iBitmapResourceIndex < 0)
                                {
                                    highLowSeries.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeries.m_pointStyleHigh.m_renderingBitmap, highLowSeries.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                // The high point is placed iconHeight / 2 above pointY, which is
                                // the icon's top edge when no flag shift applies.
                                m_rd.MakeShapeListDrawData(ref highLowSeries.rbnum, (new PointFloat[] { new PointFloat(pointX + iconWidth / 2, pointY - iconHeight / 2) }).ToRenderingType(), 
                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(highLowSeries.m_pointStyleHigh),
                                true, false, null, PointColoringTarget.Off.ToRenderingType());                                    
                                highLowSeries.m_pointStyleHigh.m_dWidth = savedWidth;
                                highLowSeries.m_pointStyleHigh.m_dHeight = savedHeight;
                                highLowSeries.m_pointStyleHigh.m_dBorderWidth = savedBorderWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeries.rbnum);
                        }
                        // Antialiasing is restored before the clip, reversing the order in which
                        // they were set at the start of the block.
                        m_rd.EnableAntiAlias(previousAntiAliasing);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is PolygonSeries)
                {
                    // Polygon icons reuse the high-low geometry. The area's lower edge runs along
                    // bottom to the centre and then rises to lowerQuarter at the right. Its upper
                    // edge is the same as the high line's.
                    PolygonSeries polygonSeries = series as PolygonSeries;
                    int left = iconX;
                    int centerX = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int centerY = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;

                    RectangleRD iconRect = new RectangleRD(left, top, iconWidth + 2, iconHeight + 2);

                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(iconRect);

                        // Four vertex triples, each coloured by its height percentage as in the
                        // high-low branch, are drawn as a temporary triangle area and disposed
                        // right away.
                        PointFloat[] areaPoints = new PointFloat[] { new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(centerX, bottom), new PointFloat(left, upperQuarter), new PointFloat(centerX, bottom), new PointFloat(centerX, top),
                            new PointFloat(centerX, bottom), new PointFloat(right, centerY), new PointFloat(centerX, top), new PointFloat(centerX, bottom), new PointFloat(right, lowerQuarter), new PointFloat(right, centerY) };
                        int pointCount = areaPoints.Length;
                        ColorRD[] areaColors = new ColorRD[pointCount];
                        for (int i = 0; i < pointCount; i++)
                        {
                            const float percentScale = 100f;
                            double percent = percentScale * ((bottom - areaPoints[i].Y) / iconHeight);
                            areaColors[i] = polygonSeries.m_fill.m_color.CalculateGradient(polygonSeries.m_fill.m_colorGradient, percent);
                        }
                        bool previousAntiAliasing = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);

                        global::ElvaRo.RenderingEngine.DrawData area = null;

                        m_rd.MakeTriangleDrawData(ref area, areaPoints.ToRenderingType(), areaColors, false);
                        m_rd.DrawWithDrawData(area);
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(area);

                        if (polygonSeries.m_bBorderVisible)
                        {
                            // The border outline is cached in rbnqw and rebuilt only when it is
                            // missing or after a legend drag. It traces the area's outline from
                            // bottom-left back to bottom-left, with the joint set to Mitered and
                            // the width capped at 2. Both values are restored afterwards.
                            if (polygonSeries.rbnqw == null || legendBox.m_bDraggedByUser)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(polygonSeries.rbnqw);
                                {
                                    global::ElvaRo.RenderingDefinitions.LineJointMitering savedDirection = polygonSeries.m_lineStyle.m_dashStyle;
                                    polygonSeries.m_lineStyle.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                    float savedWidth = (float)polygonSeries.m_lineStyle.m_dWidth;
                                    if (savedWidth > 2)
                                    {
                                        polygonSeries.m_lineStyle.m_dWidth = 2;
                                    }
                                    polygonSeries.rbnqw = m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(left, bottom), new PointFloat(left, upperQuarter), new PointFloat(centerX, top), new PointFloat(right, centerY), new PointFloat(right, lowerQuarter), new PointFloat(centerX, bottom), new PointFloat(left, bottom) }).ToRenderingType(), false, (float)polygonSeries.m_lineStyle.m_dWidth,
                                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(polygonSeries.m_lineStyle.m_enumPattern), polygonSeries.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)polygonSeries.m_lineStyle.m_enumAntiAliasing,
                                        polygonSeries.m_lineStyle.m_color.ToArgb(), polygonSeries.m_lineStyle.m_dashStyle, true, false);                                    
                                    polygonSeries.m_lineStyle.m_dashStyle = savedDirection;
                                    polygonSeries.m_lineStyle.m_dWidth = savedWidth;
                                }
                            }
                            if (polygonSeries.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
                            {
                                m_rd.DrawWithDrawData(polygonSeries.rbnqw);
                            }
                            else
                            {
                                m_rd.EnableAntiAlias(true);
                                m_rd.DrawWithDrawData(polygonSeries.rbnqw);
                            }
                        }
                        // This restores the antialias state read before the area was drawn,
                        // including after the border branch switched it on.
                        m_rd.EnableAntiAlias(previousAntiAliasing);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.ImageLayer)
                {
                    ElvaRo.WPF.Charting.SeriesXY.ImageLayer imageLayer = series as ElvaRo.WPF.Charting.SeriesXY.ImageLayer;
                    // Image-layer icons come from points and colours that the layer computes for
                    // the icon box. MakeTriangleDrawData turns them into data cached in
                    // m_ddLegendBoxIcon, rebuilt only when it is missing or after a drag.
                    if (imageLayer.m_ddLegendBoxIcon == null || legendBox.m_bDraggedByUser)
                    {
                        imageLayer.CreateLegendBoxIconDrawData(iconX, iconY, iconWidth, iconHeight, out var imagePoints, out var imageColors);
                        m_rd.MakeTriangleDrawData(ref imageLayer.m_ddLegendBoxIcon, imagePoints, imageColors, false);
                    }

                    // The clip box again reaches 2 pixels past the right and bottom of the icon.
                    // The image is drawn with antialiasing on, and the previous setting is
                    // restored straight after.
                    RectangleRD iconRect = new RectangleRD((float)iconX, (float)(iconY - iconHeight / 2), (float)(iconWidth + 2), (float)(iconHeight + 2));
                    if (ClipToLegendContent(legendBox, ref iconRect, false))
                    {
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(iconRect);                        

                        bool previousAntiAliasing = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        m_rd.DrawWithDrawData(imageLayer.m_ddLegendBoxIcon);
                        m_rd.EnableAntiAlias(previousAntiAliasing);

                        m_rd.SetClipRect(previousClip);
                    }
                }
            }

            // itemBounds is passed by ref to the batch item constructor and starts out Empty.
            RectangleRD itemBounds = RectangleRD.Empty;
            LegendBoxXY legendBoxXY = legendBox as LegendBoxXY;

            // The title takes the legend's highlight colour in two cases. The first is when the
            // series is in the IdleOver state and the legend enables highlighting on title hover.
            // The second is when IsHighlighted is true. && binds tighter than ||, so IsHighlighted
            // alone is enough.
            if (series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxXY.m_bHighlightSeriesWhenMouseOverTitle
                || series.IsHighlighted())
            {
                color = legendBoxXY.m_colorHighlightSeriesTitle;
            }

            // rbjbe supplies the title's measured rectangle, and the title box is placed at
            // (titleX, titleY) with that size. If clipping to the legend content narrows the box,
            // TruncateTextToFit receives the title and titleRect by ref to shorten the text.
            RectangleRD titleSize = rbjbe(title, titleFont);
            RectangleRD titleRect = new RectangleRD(titleX, titleY, titleSize.Width, titleSize.Height);
            if (ClipToLegendContent(legendBox, ref titleRect, false))
            {
                if (titleRect.Width < titleSize.Width)
                {
                    TruncateTextToFit(ref title, titleFont, rbjbe, ref titleRect, titleX);
                }
                // The title is queued in items with Far and Center alignment at titleY +
                // titleSize.Y / 2; this method only adds it to the list.
                items.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, title, new ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY + titleSize.Y / 2), titleFont, color, global::ElvaRo.RenderingDefinitions.Alignment.Far,
                    global::ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref itemBounds));

                // The stored title rectangle is truncated to whole pixels and shifted up by half
                // the measured height. When no part of the title is visible, Empty is stored
                // instead.
                series.m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD((int)titleRect.X, (int)titleRect.Y - titleSize.Height / 2, (int)titleRect.Width, (int)titleRect.Height);
            }
            else
            {
                series.m_legendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
            }

            // box
            if (showCheckBox)
            {
                // The check box shows the series' m_bVisible as its checked state. It is drawn
                // with the legend's border width, colours and check-mark style, and clipped to its
                // own visible part.
                RectangleRD checkBoxRect = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if (ClipToLegendContent(legendBox, ref checkBoxRect, false))
                {
                    RectangleRD previousClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxRect);                    
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBox.m_iCheckBoxBorderWidth, series.m_bVisible, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark, legendBox.m_checkMarkStyle);
                    m_rd.SetClipRect(previousClip);

                    // The visible check-box rectangle is stored truncated to whole pixels, or
                    // Empty when fully clipped. When showCheckBox is false, the stored rectangle
                    // is left unchanged.
                    series.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)checkBoxRect.X, (int)checkBoxRect.Y, (int)checkBoxRect.Width, (int)checkBoxRect.Height);
                }
                else
                {
                    series.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
                }
            }
        }
    }
}
