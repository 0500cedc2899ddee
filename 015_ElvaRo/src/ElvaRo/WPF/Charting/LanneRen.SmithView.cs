/*
 * Renders the Smith view of the LightningChart control, along with round-view pieces it shares:
 * legend box entries, round item titles, annotations, the Smith grid and axis, and red guide
 * lines. RenderViewSmith drives a frame. After the pre-render checks it draws, in a fixed order
 * through the m_rd renderer, the background, the grid behind or in front of the series, the
 * series, the axis and its titles, annotations, the legend box and the data cursor. It catches any
 * exception and reports it as a warning. The helpers keep draw data on the series, axis or title
 * objects and rebuild it only when it is missing, dirty or invalidated by user dragging or
 * scrolling. Clipped drawing saves the renderer's clip rectangle, narrows it, draws, and restores
 * it. Measured and drawn rectangles are written back onto the objects so that later steps can use
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	#region LightningChart control
	/// <summary>
	/// The LightningChart control
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl,IWeakEventListener,IChartNode,IChartNodeInt, IDisposable
	{
        // Whether the mouse is over the chart, set by the chart's mouse enter/leave handlers: the views' data cursors
        // are drawn only while it holds (LanneRen.SmithView:353, LightningChart.SmithAndViewXY:634).
        internal bool rbjdj;
        // The Smith view's outer diameter kept for the frame (written by DrawSmithInit = CacheViewSmithValue).
        internal double rbjec;
        // The polar view's diameter kept for the frame (written by UpdateRoundViewCache).
        internal double rbjdw;
        #region Private methods of render
        /// <summary>
        /// Draws one legend entry (icon, title text and optional check box) for a round series or a
        /// Sector, but only when the current view rbiwd is a ViewRoundBase. Each piece is clipped
        /// by ClipToLegendContent and skipped when that returns false. The text is not drawn here;
        /// it is appended to allElements so the caller can draw it in one batch.
        /// </summary>
        private void DrawLegendBoxItem(LegendBoxBase legendBox, Object series, String itemName, ElvaRo.RenderingDefinitions.ColorRD color, global::ElvaRo.RenderingDefinitions.SharedFont font, Int32 checkBoxX, Int32 checkBoxY, Int32 checkBoxSize, Int32 iconX, Int32 iconY, Int32 iconWidth, Int32 iconHeight, Int32 textX, Int32 textY, Boolean drawCheckBox, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> allElements)
        {
        	ViewRoundBase viewRound = null;
        	// For any other view type the call ends with nothing drawn and no legend rectangles
        	// updated.
        	if (!(rbiwd is ViewRoundBase))
        	{
        		return;
        	}
        	viewRound = rbiwd as ViewRoundBase;
        	ElvaRo.RenderingDefinitions.RectangleRD textSize, textRect;
        	if (viewRound.m_legendBox.m_bShowIcons)
            {
                // Scrolling moves the icons, so a nonzero m_changedByUser on either bar forces
                // every cached icon below to be rebuilt at the new position, just as dragging the
                // legend box does.
                Boolean scrolled = false;
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_changedByUser != 0)
                {
                    scrolled = true;
                }
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_changedByUser != 0)
                {
        		    scrolled = true;
                }
                if (series is SeriesBaseRound)
                {
                    SeriesBaseRound roundSeries = series as SeriesBaseRound;
                    // A polar area series gets a filled rectangle icon under its line and point
                    // icons. Since it is also a SeriesBaseRound, the line and point steps below
                    // still run for it.
                    if (series is AreaSeriesPolar)
                    {
                        if (roundSeries.rboau == null || viewRound.m_legendBox.m_bDraggedByUser || scrolled)
                        {
                            // The rectangle is anchored at its middle (0.5, 0.5) on the icon's
                            // horizontal center, which uses integer division: iconX 10 and
                            // iconWidth 15 give x 17.
                            m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, 0f, (series as AreaSeriesPolar).rbobc, (series as AreaSeriesPolar).rbobc, ref roundSeries.rboau);
        		        }
        		        // Icons are centered vertically on iconY, so the clip box starts half an
        		        // icon height above it.
        		        ElvaRo.RenderingDefinitions.RectangleRD areaRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                        if (ClipToLegendContent(legendBox, ref areaRect, false))
                        {
                            // The current clip rectangle is saved and restored around the draw so
                            // that later drawing in the frame is not limited to the icon.
                            ElvaRo.RenderingDefinitions.RectangleRD renderingViewport = m_rd.GetClipRect();
                            m_rd.SetClipRect(areaRect);
                            m_rd.DrawWithDrawData(roundSeries.rboau);
                            m_rd.SetClipRect(renderingViewport);
        		        }
        		    }
        		    if (roundSeries.m_bLineVisible)
                    {
        		        if (roundSeries.rbnek == null || viewRound.m_legendBox.m_bDraggedByUser || scrolled)
                        {
        		            // The previous line icon data is passed to DisposeAndNull before new
        		            // data replaces it.
        		            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref roundSeries.rbnek);
        		            // The icon is a horizontal line across the full icon width at iconY,
        		            // using the series line style's width, pattern, antialiasing and
        		            // color.
        		            roundSeries.rbnek = m_rd.MakeLegendIconLineDrawData(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconY), new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconY)}, false, (float)roundSeries.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(roundSeries.m_lineStyle.m_enumPattern), (global::ElvaRo.RenderingDefinitions.LineAntialias)roundSeries.m_lineStyle.m_enumAntiAliasing, roundSeries.m_lineStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
        		        }
        		        ElvaRo.RenderingDefinitions.RectangleRD lineRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
        		        if (ClipToLegendContent(legendBox, ref lineRect, false))
                        {
        		            ElvaRo.RenderingDefinitions.RectangleRD renderingViewport = m_rd.GetClipRect();
        		            m_rd.SetClipRect(lineRect);
        		            m_rd.DrawWithDrawData(roundSeries.rbnek);
        		            m_rd.SetClipRect(renderingViewport);
        		        }
        		    }
        		    if (roundSeries.m_bPointsVisible)
        		    {
                        if (roundSeries.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            // Bitmap points need a texture. One is created when no index has been
                            // assigned yet (negative) or when the renderer reports the old texture
                            // as disposed, and its index is stored on the point style.
                            if (roundSeries.m_pointStyle.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(roundSeries.m_pointStyle.m_iBitmapResourceIndex))
                            {
                                roundSeries.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture(roundSeries.m_pointStyle.m_renderingBitmap, roundSeries.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }
                        ElvaRo.RenderingDefinitions.RectangleRD pointRect;
        		        if (roundSeries.rbnum == null || viewRound.m_legendBox.m_bDraggedByUser || scrolled)
                        {
        		            // The point style is shrunk to two thirds of the icon size while the
        		            // marker is built, then its width and height are put back so the
        		            // series' own points keep their size. For example, an 18 by 12 icon
        		            // gives a 12 by 8 marker.
        		            float pointWidth = (float)roundSeries.m_pointStyle.m_dWidth;
        		            float pointHeight = (float)roundSeries.m_pointStyle.m_dHeight;
        		            roundSeries.m_pointStyle.m_dWidth = 2d * iconWidth / 3d;
        		            roundSeries.m_pointStyle.m_dHeight = 2d * iconHeight / 3d;
        		            m_rd.MakeShapeListDrawData(ref roundSeries.rbnum, new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconY)}, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(roundSeries.m_pointStyle), !roundSeries.m_bUserInteraction, false, null, PointColoringTarget.Off.ToRenderingType());
        		            roundSeries.m_pointStyle.m_dWidth = pointWidth;
        		            roundSeries.m_pointStyle.m_dHeight = pointHeight;
        		        }
        		        pointRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
        		        if (ClipToLegendContent(legendBox, ref pointRect, false))
                        {
        		            ElvaRo.RenderingDefinitions.RectangleRD renderingViewport = m_rd.GetClipRect();
        		            m_rd.SetClipRect(pointRect);
        		            // Antialiasing is switched on only for the marker and switched off
        		            // right after it.
        		            m_rd.EnableAntiAlias(true);
        		            m_rd.DrawWithDrawData(roundSeries.rbnum);
        		            m_rd.EnableAntiAlias(false);
        		            m_rd.SetClipRect(renderingViewport);
        		        }
        		    }
                }
                else if (series is Sector)
                {
                    Sector sector = series as Sector;
                    // Sectors draw a legend-only copy of their fill made by Fill.HandleFill. The
                    // old copy is disposed before being replaced, and the copy is rebuilt under
                    // the same conditions as the series icons.
                    if (sector.m_fillLegendIcon == null || viewRound.m_legendBox.m_bDraggedByUser || scrolled)
                    {
                        if (sector.m_fillLegendIcon != null)
                        {
                            sector.m_fillLegendIcon.Dispose();
                        }
                        sector.m_fillLegendIcon = Fill.HandleFill(sector.m_fill, true);
                        // Bitmap fills are set to stretch so the whole image fits the small icon.
                        if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD sectorRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (ClipToLegendContent(legendBox, ref sectorRect, false))
                    {
                        // The fill is drawn 3 pixels in from each side horizontally, starting at
                        // the clipped rectangle's top, with the clipped sectorRect passed along.
                        FillShape(new ElvaRo.RenderingDefinitions.RectangleRD(iconX + 3, (int)sectorRect.Y, iconWidth - 6, iconHeight), sector.m_fillLegendIcon, true, sectorRect);
                    }
                }
            }
            if (series is SeriesBaseRound)
            {
                SeriesBaseRound roundSeries = series as SeriesBaseRound;
                // The title takes the legend's highlight color when the item is highlighted, or
                // when the mouse is over it and title highlighting is enabled. Because && binds
                // tighter than ||, IsHighlighted alone is enough.
                if (roundSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || roundSeries.IsHighlighted())
                {
                    color = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            else if (series is Sector)
            {
                Sector sector = series as Sector;
                if (sector.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || sector.IsHighlighted())
                {
                    color = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            // textSize is the rectangle rbjbe returns for the name and font. textRect starts at
            // that size and is then clipped to the legend content.
            textSize = rbjbe.Invoke(itemName, font);
            textRect = new ElvaRo.RenderingDefinitions.RectangleRD(textX, textY, textSize.Width, textSize.Height);
            if (ClipToLegendContent(legendBox, ref textRect, false))
            {
                // A clipped width narrower than the measured width means the legend cuts the text,
                // so TruncateTextToFit shortens itemName to fit textRect.
                if (textRect.Width < textSize.Width)
                {
                    TruncateTextToFit(ref itemName, font, rbjbe, ref textRect, textX);
                }
                // The stored title rectangle is shifted up by half the text height and truncated
                // to whole pixels. For example, textY 40 and a height of 14 give a top of 33.
                if (series is SeriesBaseRound)
                {
                    (series as SeriesBaseRound).rbmdn.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD((int)textRect.X, (int)textRect.Y - textSize.Height / 2f, (int)textRect.Width, (int)textRect.Height);
                }
                else if (series is Sector)
                {
                    (series as Sector).m_legendBoxObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD((int)textRect.X, (int)textRect.Y - textSize.Height / 2f, (int)textRect.Width, (int)textRect.Height);
                }
                // The text is queued, not drawn. It is aligned far horizontally and centered
                // vertically, and it carries the clipped textRect.
                allElements.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, itemName, new ElvaRo.RenderingDefinitions.PointFloat(textX, textY + textSize.Y / 2f), font, color, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0d, ref textRect));
        	}
        	else if (series is SeriesBaseRound)
            {
        	    (series as SeriesBaseRound).rbmdn.m_rectLegendBoxTitleText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        	}
        	else if (series is Sector)
            {
        	    (series as Sector).m_legendBoxObject.m_rectLegendBoxTitleText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        	}
        	// The check box rectangle is stored before clipping, so it keeps full size even when
        	// partly hidden. The check state shows the item's m_bVisible. Its colors come from the
        	// view's legend box, while its border width comes from the legendBox argument.
        	if (drawCheckBox)
            {
        		// An item that is neither a round series nor a Sector is drawn unchecked.
        		Boolean visible = false;
        		if (series is SeriesBaseRound)
                {
        		    visible = (series as SeriesBaseRound).m_bVisible;
        		    (series as SeriesBaseRound).rbmdn.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
        		}
        		else if (series is Sector)
                {
        		    visible = (series as Sector).m_bVisible;
        		    (series as Sector).m_legendBoxObject.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
        		}
        		ElvaRo.RenderingDefinitions.RectangleRD position = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
        		if (ClipToLegendContent(legendBox, ref position, false))
                {
        		    ElvaRo.RenderingDefinitions.RectangleRD renderingViewport = m_rd.GetClipRect();
        		    m_rd.SetClipRect(position);
        		    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBox.m_iCheckBoxBorderWidth, visible, viewRound.m_legendBox.m_colorCheckBox, viewRound.m_legendBox.m_colorCheckMark, viewRound.m_legendBox.m_checkMarkStyle);
        		    m_rd.SetClipRect(renderingViewport);
        		}
        	}
        }

        /// <summary>
        /// Draws a round item's title at its label position plus the title's pixel offset, or at
        /// the position the axis computes once the user has dragged it. The shadow items, the
        /// title, and the fill and border beneath them are drawn in one rotated batch, and the
        /// items are also added to the view's m_listRoundSeriesTitles.
        /// </summary>
        private void DrawRoundItemTitle(AxisRoundBase axis, RoundItemBase item)
        {
        	PointFloat point = item.m_labelPosition;
        	// A position that does not equal itself, as happens for floating-point NaN
        	// coordinates, means the item has no label position and nothing is drawn.
        	if (item.m_labelPosition != item.m_labelPosition)
            {
        		return;
        	}
        	RoundSeriesTitle roundSeriesTitle = item.m_title;
        	ViewRoundBase view = axis.m_ViewBase;
        	List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> seriesTitleElements = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        	// The text is measured only while the cached rectangle is Empty; otherwise the stored
        	// measurement is reused.
        	if (roundSeriesTitle.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
            {
        	    roundSeriesTitle.m_rectTextMeasured = rbjbe.Invoke(roundSeriesTitle.m_strTitleText, roundSeriesTitle.m_font);
        	}
        	ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(point.X + roundSeriesTitle.m_pointOffset.m_iX, point.Y + roundSeriesTitle.m_pointOffset.m_iY);
        	global::ElvaRo.RenderingDefinitions.Alignment alignHorizontal = global::ElvaRo.RenderingDefinitions.Alignment.Center;
        	global::ElvaRo.RenderingDefinitions.Alignment alignVertical = global::ElvaRo.RenderingDefinitions.Alignment.Center;
        	if (roundSeriesTitle.m_bDraggedByUser)
            {
        	    position = axis.GetTitlePosition(roundSeriesTitle);
        	}
        	global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleElement = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(roundSeriesTitle, roundSeriesTitle, roundSeriesTitle.m_strTitleText, position, roundSeriesTitle.m_font, roundSeriesTitle.m_color, alignHorizontal, alignVertical, roundSeriesTitle.m_dAngle, ref roundSeriesTitle.m_rectTextMeasured);
        	// The color from rbjwa replaces the title color only while the view's mouse-on item is
        	// this title and mouse highlighting is not zero.
        	if (view.mibMouseOn.Item == roundSeriesTitle && roundSeriesTitle.m_mouseHighlight != 0)
            {
        	    titleElement.m_color = rbjwa(roundSeriesTitle);
        	}
        	// Shadow items go into the batch ahead of the title so they are drawn under its text.
        	seriesTitleElements.AddRange(roundSeriesTitle.m_shadow.MakeShadowBatchTextDrawItems(titleElement));
        	seriesTitleElements.Add(titleElement);
        	// rbjol gives the text's center. A background rectangle of the measured size is
        	// centered on it, and m_rectDraw keeps that rectangle truncated to whole pixels.
        	ElvaRo.RenderingDefinitions.PointFloat center = rbjol(titleElement, rbjbe);
        	ElvaRo.RenderingDefinitions.RectangleRD rCenter = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - roundSeriesTitle.m_rectTextMeasured.Width / 2f, center.Y - roundSeriesTitle.m_rectTextMeasured.Height / 2f, roundSeriesTitle.m_rectTextMeasured.Width, roundSeriesTitle.m_rectTextMeasured.Height);
        	roundSeriesTitle.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((int)rCenter.Left, (int)rCenter.Top, (int)rCenter.Width, (int)rCenter.Height);
        	// The fill and border are drawn before the text batch so they sit underneath, rotated
        	// by the title's angle about their middle.
        	FillShape(rCenter, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), roundSeriesTitle.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, roundSeriesTitle.m_dAngle, roundSeriesTitle.m_border.m_style, (float)roundSeriesTitle.m_border.m_dWidth, roundSeriesTitle.m_border.m_color1, roundSeriesTitle.m_border.m_color2, false);
        	view.m_listRoundSeriesTitles.AddRange(seriesTitleElements);
        	m_rd.DrawRotatedStringBatch(seriesTitleElements, false);
        }

        /// <summary>
        /// Skips hidden annotations and rebuilds the draw data when the first dirty flag is set. It
        /// then sets the clip rectangle to RectangleRD.Empty and hands the annotation and the list
        /// to the other DrawAnnotation overload.
        /// </summary>
        private void DrawAnnotation(AnnotationBase annotation, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> allElements)
        {
        	if (!annotation.m_bVisible)
        	{
        		return;
        	}
        	if (annotation.m_aIsDrawDataDirty[0])
        	{
        		annotation.RebuildDrawData(-1d, -1d, 0);
        	}
        	m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
        	DrawAnnotation(annotation, allElements);
        }

        /// <summary>
        /// Renders one frame of the Smith view, with the step order deciding which layer covers
        /// which. The grid passes surround the series, the axis is drawn over the grid and series,
        /// and the margin clipping is undone before the margin border, annotations, legend box and
        /// data cursor are drawn.
        /// </summary>
        private void RenderViewSmith()
        {
            // InitializeXYDraw runs before the null check, so the renderer is prepared even when
            // there is no Smith view to draw.
            m_rd.InitializeXYDraw();
            if (m_viewSmith == null)
            {
                return;
            }
            // The parent link and pre-render checks are set up before anything reads the view's
            // layout.
            m_viewSmith.SetNewParent(this);
            m_viewSmith.MakePreRenderChecks();
            // Legend icon data queued for freeing is released first, and all icon data is freed
            // when UpdateViewItemCount returns true.
            if (m_viewSmith.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                m_viewSmith.PendingFreeLegendBoxIconData();
            }
            // Antialiasing is enabled only for levels above 1: level 1 leaves it off, level 4
            // turns it on.
            m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
            if (m_viewSmith.UpdateViewItemCount())
            {
                m_viewSmith.FreeAllLegendBoxIconData();
            }
            try
            {
                global::LegendBoxLayout saveViewMatrix;
                ElvaRo.RenderingDefinitions.RectangleRD viewBounds;
                // For metafile output the clip rectangle is set to the whole view area, starting
                // at the origin.
                if (m_renderEMFOrSVGUsesMetafile)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD sizeRemained = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_viewSmith.m_pfViewArea.X, m_viewSmith.m_pfViewArea.Y);
                    m_rd.SetClipRect(sizeRemained);
                }
                DrawBackground();
                // The legend box layout is computed once here and kept in saveViewMatrix until
                // DrawSmithViewLegendBox uses it near the end.
                saveViewMatrix = m_viewSmith.CalculateLegendBoxRenderingSpecs(rbjaj, rbjbe);
                m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
                CacheViewSmithValue();
                // The bounds returned here are handed back to SetMarginClipping after the event
                // markers, so clipping to the margins covers only the plot content.
                viewBounds = m_viewSmith.SetMarginClipping();
                RenderGraphFillRound(m_viewSmith);
                // The grid is offered twice, before and after the series and grid labels;
                // DrawViewSmithGrid draws it on only one of the two passes.
                DrawViewSmithGrid(true);
                DrawSmithSeries();
                DrawGridLabels();
                DrawViewSmithGrid(false);
                RenderZoomRectanglesRound(m_viewSmith);
                DrawViewSmithAxis();
                DrawSmithChartAxisEventMarkers();
                m_viewSmith.SetMarginClipping(viewBounds);
                m_viewSmith.RenderMarginBorder(m_rd, false);
                DrawSmithAnnotations();
                DrawSmithViewLegendBox(saveViewMatrix);
                // The data cursor is updated only when the device is valid, the cursor exists and
                // is visible, and the mouse is over the chart; it follows the point held in rjped.
                if (m_rd != null && m_rd.IsValidDevice() && m_viewSmith != null && m_viewSmith.m_dataCursor != null && m_viewSmith.m_dataCursor.m_bVisible && rbjdj)
                {
                    ElvaRo.RenderingDefinitions.PointFloat cursorPosition = new ElvaRo.RenderingDefinitions.PointFloat((float)rjped.X, (float)rjped.Y);
                    m_viewSmith.m_dataCursor.SetNewParent(m_viewSmith);
                    UpdateDataCursor(m_viewSmith.m_dataCursor, cursorPosition.ToChartType(), false);
                }
                m_viewSmith.mtqyw();
            }
            catch (Exception e)
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, e.ToString(), e.StackTrace, false, e);
            }
            // These last steps run whether drawing succeeded or failed.
            m_rd.EnableAntiAlias(false);

            m_viewSmith.OnMarginsChanged();
            RenderCustomMessage(m_viewSmith);
        }

        /// <summary>
        /// Draws red guide lines over the area inside the view's margins: a vertical and a
        /// horizontal line through its center and its four edges. For example, a 400 by 300 view
        /// with 10-pixel margins gives the area (10, 10, 380, 280) and a center of (200, 150). Any
        /// draw data held in ViewSmith.m_DebugDD is drawn after the lines.
        /// </summary>
        private void DrawViewSmithGuides()
        {
        	Thickness dOffsets = m_viewSmith.Margins;
        	ElvaRo.RenderingDefinitions.RectangleRD area = new ElvaRo.RenderingDefinitions.RectangleRD((float)dOffsets.Left, (float)dOffsets.Top, (float)(m_viewSmith.m_pfViewArea.X - dOffsets.Right - dOffsets.Left), (float)(m_viewSmith.m_pfViewArea.Y - dOffsets.Bottom - dOffsets.Top));
        	float x = area.Width / 2f + area.Left, y = area.Height / 2f + area.Top;
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(x, area.Top), new ElvaRo.RenderingDefinitions.PointFloat(x, area.Bottom), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(area.Left, y), new ElvaRo.RenderingDefinitions.PointFloat(area.Right, y), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(area.Left, area.Top), new ElvaRo.RenderingDefinitions.PointFloat(area.Left, area.Bottom), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(area.Left, area.Top), new ElvaRo.RenderingDefinitions.PointFloat(area.Right, area.Top), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(area.Left, area.Bottom), new ElvaRo.RenderingDefinitions.PointFloat(area.Right, area.Bottom), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	DrawGuideLine(new ElvaRo.RenderingDefinitions.PointFloat(area.Right, area.Top), new ElvaRo.RenderingDefinitions.PointFloat(area.Right, area.Bottom), ElvaRo.RenderingDefinitions.ColorRD.Red);
        	if (ViewSmith.m_DebugDD != null)
            {
        	    foreach (global::ElvaRo.RenderingEngine.DrawData element in ViewSmith.m_DebugDD)
        	    {
        	        m_rd.DrawWithDrawData(element);
        	    }
        	}
        }

        /// <summary>
        /// The outer diameter is copied once per frame into rbjec.
        /// </summary>
        private void CacheViewSmithValue()
        {
        	rbjec = m_viewSmith.m_dOuterDiameter;
        }

        /// <summary>
        /// Draws the Smith grid on only one of the two calls per frame. With
        /// GridVisibilityOrder.BehindSeries, the call with true draws and the call with false
        /// returns; with any other order it is the other way round. A hidden axis ends both calls
        /// at once.
        /// </summary>
        private void DrawViewSmithGrid(Boolean behindSeries)
        {
        	AxisSmith axisSmith = m_viewSmith.Axis;
        	if (!axisSmith.m_bVisible)
            {
        		return;
        	}
        	Boolean drawNow = behindSeries == (axisSmith.GridVisibilityOrder == GridVisibilityOrder.BehindSeries);
        	// The rebuild happens before the pass check, so dirty grid data is rebuilt on the
        	// first call even when the grid is drawn on the second.
        	if (axisSmith.IsGridDrawDataDirty)
            {
        	    axisSmith.RebuildGridDrawData();
        	}
        	if (!drawNow)
            {
        	    return;
        	}
        	// The axis' antialiasing setting is applied here and left in place for the steps that
        	// follow.
        	m_rd.EnableAntiAlias(axisSmith.m_bAntialiasing);
        	if (axisSmith.m_ddGridReal != null)
            {
        	    foreach (global::ElvaRo.RenderingEngine.DrawData gridElement in axisSmith.m_ddGridReal)
        	    {
        	        m_rd.DrawWithDrawData(gridElement);
        	    }
        	}
        	if (axisSmith.m_ddGridImg != null)
            {
        	    foreach (global::ElvaRo.RenderingEngine.DrawData gridElement in axisSmith.m_ddGridImg)
                {
        	        m_rd.DrawWithDrawData(gridElement);
                }
        	}
        	m_rd.DrawWithDrawData(axisSmith.m_ddIntersection);
        	m_rd.DrawWithDrawData(axisSmith.m_ddMidIntersection);
        	if (axisSmith.m_amplitudeAxisGraphics != null)
            {
        	    m_rd.DrawWithDrawData(axisSmith.m_amplitudeAxisGraphics);
        	}
        	// The angular grid is drawn only when its options exist and are visible, in addition
        	// to its graphics being built.
        	if (axisSmith.m_gridOptionsAngular != null && axisSmith.m_gridOptionsAngular.m_bVisible && axisSmith.m_angularGridGraphics != null)
            {
        	    m_rd.DrawWithDrawData(axisSmith.m_angularGridGraphics);
        	}
        	if (axisSmith.m_angularTicksGraphics != null)
            {
        	    m_rd.DrawWithDrawData(axisSmith.m_angularTicksGraphics);
        	}
        	if (axisSmith.m_angularLabels != null)
            {
        	    m_rd.DrawRotatedStringBatch(axisSmith.m_angularLabels, false);
        	}
        }

        /// <summary>
        /// Builds a temporary two-point solid line in the given color, draws it and disposes it
        /// straight away. Nothing is cached, so every call creates new draw data.
        /// </summary>
        internal void DrawGuideLine(ElvaRo.RenderingDefinitions.PointFloat from, ElvaRo.RenderingDefinitions.PointFloat to, ElvaRo.RenderingDefinitions.ColorRD color)
        {
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[]{from, to};
            global::ElvaRo.RenderingEngine.DrawData line = m_rd.MakeLineDrawData(points, false, 5f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.Normal, color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
            m_rd.DrawWithDrawData(line);
            line.Dispose();
        }

        /// <summary>
        /// Draws the Smith axis title and units, the diameter axis line with its nib, and the
        /// second scale nib. The title texts go out last, in a single rotated batch over the axis
        /// graphics.
        /// </summary>
        private void DrawViewSmithAxis()
        {
            ElvaRo.WPF.Charting.Views.ViewSmith.ViewSmith view = m_viewSmith;
            AxisSmith axis = view.Axis;
            if (axis == null)
            {
                return;
            }
            // A hidden axis clears its real-axis labels and draws nothing.
            if (!axis.Visible)
            {
                axis.m_listRealLabels.Clear();
                return;
            }
            ElvaRo.RenderingDefinitions.PointFloat center = view.DrawingCenter;
            Double radius = view.Diameter;
            // Rotation and start angle are both zero, so angle is 0 and every text angle below
            // reduces to the text's own m_dAngle in degrees.
            Double rotation = 0d;
            Double startAngle = rotation;
            if (axis != null)
            {
                axis.SetNewParent(view);
            }
            // The view's axis title list is cleared and refilled on each call.
            view.m_listRoundAxisTitles.Clear();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleElements = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            Double angle = startAngle + rotation;
            if (axis.m_title != null && axis.m_title.m_bVisible)
            {
                if (axis.m_title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
                {
                    axis.m_title.m_rectTextMeasured = rbjbe.Invoke(axis.m_title.m_strTitleText, axis.m_title.m_font);
                }
                // CreateRoundAxisTitle fills titleElements, which is then copied into
                // view.m_listRoundAxisTitles.
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleElement = CreateRoundAxisTitle(view, axis, axis.m_title, center.ToChartType(), radius, angle, 0d, ref titleElements);
                view.m_listRoundAxisTitles.AddRange(titleElements);
                // The background rectangle is centered on the point rbjol returns. m_rectDraw
                // stores it in whole pixels, and m_dDrawAngle stores the angle used.
                ElvaRo.RenderingDefinitions.PointFloat titlePosition = rbjol(titleElement, rbjbe);
                ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(titlePosition.X - axis.m_title.m_rectTextMeasured.Width / 2f, titlePosition.Y - axis.m_title.m_rectTextMeasured.Height / 2f, axis.m_title.m_rectTextMeasured.Width, axis.m_title.m_rectTextMeasured.Height);
                axis.m_title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);
                Double titleAngle = axis.m_title.m_dAngle;
                titleAngle += MathRoutines.RadiansAsDegrees(angle);
                FillShape(titleRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, titleAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
                axis.m_title.m_dDrawAngle = titleAngle;
            }
            if (axis.m_units != null && axis.m_units.m_bVisible)
            {
                if (axis.m_units.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
                {
                    axis.m_units.m_rectTextMeasured = rbjbe.Invoke(axis.m_units.m_strTitleText, axis.m_units.m_font);
                }
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsElement = CreateRoundAxisTitle(view, axis, axis.m_units, center.ToChartType(), radius, angle, 0d, ref titleElements);
                view.m_listRoundAxisTitles.AddRange(titleElements);
                ElvaRo.RenderingDefinitions.PointFloat unitsPosition = rbjol(unitsElement, rbjbe);
                ElvaRo.RenderingDefinitions.RectangleRD unitsRect = new ElvaRo.RenderingDefinitions.RectangleRD(unitsPosition.X - axis.m_units.m_rectTextMeasured.Width / 2f, unitsPosition.Y - axis.m_units.m_rectTextMeasured.Height / 2f, axis.m_units.m_rectTextMeasured.Width, axis.m_units.m_rectTextMeasured.Height);
                axis.m_units.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((int)unitsRect.Left, (int)unitsRect.Top, (int)unitsRect.Width, (int)unitsRect.Height);
                Double unitsAngle = axis.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(angle);
                FillShape(unitsRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, unitsAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
                axis.m_units.m_dDrawAngle = unitsAngle;
            }
            // The axis draw data is rebuilt only while m_bUpdateGraphicsData is set.
            if (axis.m_bUpdateGraphicsData)
            {
                axis.RebuildAxisDrawData();
            }
            m_rd.EnableAntiAlias(axis.m_bAntialiasing);
            // The axis line and both nibs are drawn only when the diameter axis line is visible.
            if (axis.m_bDiamAxisLineVisible)
            {
                if (axis.m_ddAxis != null)
                {
                    m_rd.DrawWithDrawData(axis.m_ddAxis);
                }
                ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(axis.m_rectAxisLine.X, axis.m_rectAxisLine.Y);
                ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(axis.m_rectAxisLine.Width, axis.m_rectAxisLine.Height);
                ElvaRo.RenderingDefinitions.ColorRD nibColor = axis.m_axisColor;
                // The nib is blended 50% toward white when the interactive axis is highlighted and
                // either dragged or hovered with no drag and mouse scaling allowed. Blink
                // highlighting increments rbixa and blends toward rbiwi instead, and any other
                // highlight value leaves the plain axis color. When the condition fails, the nib
                // is blended 50% toward black.
                if (axis.m_bUserInteraction && axis.m_mouseHighlight != 0 && (axis.m_mouseDragState == AxisRoundBase.MouseDragState.AxisDrag || axis.m_mouseOverState == AxisRoundBase.MouseOverState.Axis && axis.m_mouseDragState == 0 && axis.m_bAllowMouseScaling))
                {
                    if (axis.m_mouseHighlight == Highlight.Simple)
                    {
                        nibColor = axis.m_axisColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50d);
                    }
                    else if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        rbixa++;
                        nibColor = axis.m_axisColor.CalculateGradient(rbiwi, 50d);
                    }
                }
                else
                {
                    nibColor = axis.m_axisColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50d);
                }
                // The nib rectangle is rotated by AmplitudeAxisRenderedAngle about its middle and
                // bordered in the axis color.
                m_rd.DrawRotatedRectBordered(origin, position, size, nibColor, nibColor, global::ElvaRo.RenderingDefinitions.Direction.None, axis.AmplitudeAxisRenderedAngle, global::ElvaRo.RenderingDefinitions.BorderType.Outer, 0f, axis.m_axisColor, axis.m_axisColor);
                // The second scale nib appears only when mouse scaling is allowed. It lightens
                // while dragged or while the mouse is over the top or right end with no drag.
                if (axis.m_bAllowMouseScaling)
                {
                    position = new ElvaRo.RenderingDefinitions.PointFloat(axis.m_scaleNibRect2.Left, axis.m_scaleNibRect2.Top);
                    origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    if (axis.m_bUserInteraction && (axis.m_mouseDragState == AxisRoundBase.MouseDragState.ScaleNibSecond || axis.m_mouseOverState == AxisRoundBase.MouseOverState.TopOrRight && axis.m_mouseDragState == 0))
                    {
                        nibColor = axis.m_scaleNib.m_colorRD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50d);
                    }
                    else
                    {
                        nibColor = axis.m_scaleNib.m_colorRD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50d);
                    }
                    size = new ElvaRo.RenderingDefinitions.SizeFloat(axis.m_scaleNibRect2.Size.Width, axis.m_scaleNibRect2.Size.Height);
                    m_rd.DrawRotatedRectBordered(origin, position, size, nibColor, nibColor, global::ElvaRo.RenderingDefinitions.Direction.None, axis.m_dAngleScaleNib, global::ElvaRo.RenderingDefinitions.BorderType.Outer, 1f, axis.m_scaleNib.m_colorRD, axis.m_scaleNib.m_colorRD);
                }
            }
            // Title and units text are drawn last, after all axis graphics, and only if there are
            // any.
            if (0 < titleElements.Count)
            {
                m_rd.DrawRotatedStringBatch(titleElements, false);
            }
        }
        #endregion
    }
	#endregion
}
