/*
 * Draws the parts of a round or Smith chart frame. Legend entries get icons, titles and visibility
 * check boxes, series titles are placed at their series' last point, annotations are drawn, and
 * the Smith view is rendered as a whole. m_imagingThread_DoEventsRound drives a Smith frame:
 * background, grid behind or in front of the series, axis, event markers, annotations, legend box
 * and data cursor, in that order. The methods share the renderer m_rd, and its clip rectangle and
 * anti-alias switch are set and reset around each drawing step. They write measured and drawn
 * rectangles back onto series, sectors, titles and axes so those objects hold this frame's screen
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Draws one legend row for a SeriesBaseRound or a Sector, and does nothing unless the
		/// active view is a ViewRoundBase. Icon draw data is cached on the series or sector and
		/// reused. It is rebuilt only when missing, when the user has dragged the legend box, or
		/// while either scroll bar is being used, because then the icon position changes. Title
		/// text is not drawn here: it is appended to localItemLinkColl for a later batch draw.
		/// </summary>
		private void DrawRoundLegendEntry(LegendBoxBase p_legendBox, object o, string strTitleText, ColorRD backColor, SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconCenterY, int iconWidth, int iconHeight, int textX, int textY, bool bBorder, ref List<BatchTextDrawItem> localItemLinkColl)
		{
			if (!(m_activeView is ViewRoundBase))
			{
				return;
			}
			ViewRoundBase viewRoundBase = m_activeView as ViewRoundBase;

			// === ROUND ONLY, icon  ===
			if (viewRoundBase.m_legendBox.m_bShowIcons)
			{
				// Any scroll bar that is not Idle counts as scrolling, which forces every icon to
				// be rebuilt at its new position.
				bool bScrolling = false;
				if (p_legendBox.m_horizontalScrollBar != null && p_legendBox.m_horizontalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					bScrolling = true;
				}
				if (p_legendBox.m_verticalScrollBar != null && p_legendBox.m_verticalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					bScrolling = true;
				}

				if (o is SeriesBaseRound)
				{
					SeriesBaseRound seriesBaseRound = o as SeriesBaseRound;

					if (o is AreaSeriesPolar)
					{
						// The non-short-circuit | gives the same result as ||: rebuild when no
						// cached data exists, when the box was dragged, or when scrolling.
						if ((seriesBaseRound.m_ddLegendIconArea == null || viewRoundBase.m_legendBox.m_bDraggedByUser) | bScrolling)
						{
							// Area icon
							m_rd.MakeRectangle(new PointFloat(.5f, .5f).ToRenderingType(), new PointFloat(iconX + iconWidth / 2, iconCenterY).ToRenderingType(), iconWidth, iconHeight, 0f, (o as AreaSeriesPolar).m_fillColor, (o as AreaSeriesPolar).m_fillColor, ref seriesBaseRound.m_ddLegendIconArea);
						}

						// Area icon rectangle:
						RectangleRD rectangleAreaIcon = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
						// The icon rectangle is passed by reference and cut down to its visible
						// part inside the legend box; false means nothing of it is visible, so
						// drawing is skipped.
						if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectangleAreaIcon, false))
						{
							// The current clip rectangle is saved and restored after the draw, so
							// later drawing is not confined to the icon area.
							RectangleRD rectangle = m_rd.GetClipRect();
							m_rd.SetClipRect(rectangleAreaIcon);
							m_rd.DrawWithDrawData(seriesBaseRound.m_ddLegendIconArea);
							m_rd.SetClipRect(rectangle);
						}
					}

					if (seriesBaseRound.m_bLineVisible)
					{
						if ((seriesBaseRound.m_ddLegendIconLine == null || viewRoundBase.m_legendBox.m_bDraggedByUser) | bScrolling)
						{
							// Line icon
							DrawData.DisposeAndNull(ref seriesBaseRound.m_ddLegendIconLine);
							// The line icon is a horizontal segment across the icon width at its
							// vertical centre, using the series' own line width, pattern,
							// anti-aliasing and color. The old draw data is disposed first because
							// it is replaced, not updated in place.
							seriesBaseRound.m_ddLegendIconLine = m_rd.MakeLineDrawData(new global::ElvaRo.RenderingDefinitions.PointFloat[] { new global::ElvaRo.RenderingDefinitions.PointFloat(iconX, iconCenterY), new global::ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconCenterY) }, false, (float)seriesBaseRound.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)seriesBaseRound.m_lineStyle.m_enumPattern, seriesBaseRound.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)seriesBaseRound.m_lineStyle.m_enumAntiAliasing, seriesBaseRound.m_lineStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
						}
						// line icon rectangle:
						RectangleRD rectangleLineIcon = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
						if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectangleLineIcon, false))
						{
							RectangleRD rectangle = m_rd.GetClipRect();
							m_rd.SetClipRect(rectangleLineIcon);
							m_rd.DrawWithDrawData(seriesBaseRound.m_ddLegendIconLine);
							m_rd.SetClipRect(rectangle);
						}
					}

					if (seriesBaseRound.m_bPointsVisible)
					{
						// Bitmap point shapes need a texture. It is created when the stored index
						// is negative or the texture has been disposed, and the new index is kept
						// on the point style.
						if (seriesBaseRound.m_pointStyle.m_enumShape == Shape.Bitmap)
						{
							if (seriesBaseRound.m_pointStyle.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(seriesBaseRound.m_pointStyle.m_iBitmapResourceIndex))
							{
								seriesBaseRound.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture(seriesBaseRound.m_pointStyle.m_renderingBitmap, seriesBaseRound.m_pointStyle.m_iBitmapAlphaLevel);
							}
						}

						if ((seriesBaseRound.m_ddLegendIconPoint == null || viewRoundBase.m_legendBox.m_bDraggedByUser) | bScrolling)
						{
							// The point style's real size is saved because the next lines
							// overwrite it for the icon and restore it after the draw data is
							// built.
							float fw = (float)seriesBaseRound.m_pointStyle.m_dWidth;
							float fh = (float)seriesBaseRound.m_pointStyle.m_dHeight;
							// The icon marker is two thirds of the icon box, so a 24 by 15 icon
							// gives a 16 by 10 marker, centred in the box.
							seriesBaseRound.m_pointStyle.m_dWidth = 2d * iconWidth / 3d;
							seriesBaseRound.m_pointStyle.m_dHeight = 2d * iconHeight / 3d;
							// Point icon
							m_rd.MakeShapeListDrawData(ref seriesBaseRound.m_ddLegendIconPoint, new global::ElvaRo.RenderingDefinitions.PointFloat[1] { new global::ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconCenterY) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(seriesBaseRound.m_pointStyle), !seriesBaseRound.m_bUserInteraction, false);
							seriesBaseRound.m_pointStyle.m_dWidth = fw;
							seriesBaseRound.m_pointStyle.m_dHeight = fh;
						}
						// Point icon rectangle:
						RectangleRD rectanglePointIcon = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
						if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectanglePointIcon, false))
						{
							RectangleRD rectangle = m_rd.GetClipRect();
							m_rd.SetClipRect(rectanglePointIcon);
							// Anti-aliasing is switched on only for the point marker and switched
							// off straight after.
							m_rd.EnableAntiAlias(true);
							m_rd.DrawWithDrawData(seriesBaseRound.m_ddLegendIconPoint);
							m_rd.EnableAntiAlias(false);
							m_rd.SetClipRect(rectangle);
						}
					}
				}

				// Legend icon for Sector
				else if (o is Sector)
				{
					Sector sector = o as Sector;
					// The sector's fill is cloned into a separate legend fill, and the previous
					// clone is disposed. Setting a bitmap layout on the clone leaves the sector's
					// own fill unchanged.
					if ((sector.m_fillLegendIcon == null || viewRoundBase.m_legendBox.m_bDraggedByUser) | bScrolling)
					{
						if (sector.m_fillLegendIcon != null)
							sector.m_fillLegendIcon.Dispose();
						sector.m_fillLegendIcon = Fill.Clone(sector.m_fill, true);

						if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
						{
							// Stretch bitmap 100% to legend box
							sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
						}
					}

					// Legend icon rectangle:
					RectangleRD rectanglePointIcon = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
					if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectanglePointIcon, false))
					{
						// The fill is inset 3 pixels on each side horizontally, so a 20 pixel wide
						// icon at x = 10 fills x = 13 to 27. The top comes from the clipped
						// rectangle truncated to an integer.
						FillRectangleClipped(new RectangleRD((float)(iconX + 3), (float)(int)rectanglePointIcon.Y, (float)(iconWidth - 6), (float)iconHeight), sector.m_fillLegendIcon, true, rectanglePointIcon);
					}
				}
			}

			//  Legend item colors
			if (o is SeriesBaseRound)
			{
				SeriesBaseRound seriesBaseRound = o as SeriesBaseRound;
				// && binds tighter than ||, so the highlight color applies when the item is
				// hovered and hover highlighting is enabled, or when the item reports itself
				// highlighted by any other means.
				if (seriesBaseRound.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && p_legendBox.m_bHighlightSeriesWhenMouseOverTitle || seriesBaseRound.IsHighlighted())
				{
					backColor = p_legendBox.m_colorHighlightSeriesTitle;
				}
			}
			else if (o is Sector)
			{
				Sector sector = o as Sector;
				if (sector.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && p_legendBox.m_bHighlightSeriesWhenMouseOverTitle || sector.IsHighlighted())
				{
					backColor = p_legendBox.m_colorHighlightSeriesTitle;
				}
			}
			// ----------------------------------------------
			// --- Series title name ---
			// ----------------------------------------------
			RectangleRD actualSize = amxcp(strTitleText, font);
			// The text rectangle starts at its full measured size. After clipping, a width smaller
			// than the measured width means the title runs past the visible legend area.
			RectangleRD rectText = new RectangleRD(textX, textY, actualSize.Width, actualSize.Height);
			if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectText, false))
			{
				if (rectText.Width < actualSize.Width)
				{
					// The title string and the clipped rectangle both go by reference, so
					// AppendCategIfTextLength may change the text and the rectangle used below.
					AppendCategIfTextLength(ref strTitleText, font, amxcp, ref rectText, textX);
				}
				// --- Push coords to series object: ---
				if (o is SeriesBaseRound)
				{
					(o as SeriesBaseRound).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD((float)(int)rectText.X, (float)(int)rectText.Y, (float)(int)rectText.Width, (float)(int)rectText.Height);
				}
				else if (o is Sector)
				{
					(o as Sector).m_lbMouseObject.m_rectLegendBoxTitleText = new RectangleRD((float)(int)rectText.X, (float)(int)rectText.Y, (float)(int)rectText.Width, (float)(int)rectText.Height);
				}

				// The title is queued rather than drawn, so every legend title can be rendered in
				// one batch. backColor, possibly replaced by the highlight color above, is the
				// color handed to the text item.
				localItemLinkColl.Add(new BatchTextDrawItem(p_legendBox, null, strTitleText, new PointFloat(textX, textY).ToRenderingType(), font, backColor, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0d, ref rectText));
			}
			else
			{
				// When no part of the title is visible, the stored title rectangle is set to Empty
				// so no coordinates from an earlier frame remain.
				if (o is SeriesBaseRound)
				{
					(o as SeriesBaseRound).m_legendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
				}
				else if (o is Sector)
				{
					(o as Sector).m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
				}
			}

			// ----------------------------------------------
			// --- Toggle series visibility square PART ---
			// ----------------------------------------------
			if (bBorder)
			{
				// The check mark shows the object's current visibility. The check box rectangle is
				// stored on the object before any clipping, whether or not the box turns out to be
				// visible.
				bool bVisible = false;

				if (o is SeriesBaseRound)
				{
					bVisible = (o as SeriesBaseRound).m_bVisible;

					(o as SeriesBaseRound).m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
				}
				else if (o is Sector)
				{
					bVisible = (o as Sector).m_bVisible;

					(o as Sector).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
				}

				RectangleRD rectangleBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
				if (AltLegendBoxXY_CalcIntersectedRect(p_legendBox, ref rectangleBox, false))
				{
					RectangleRD rectangle = m_rd.GetClipRect();
					m_rd.SetClipRect(rectangleBox);
					// Border width comes from the legend box passed in, while the box and mark
					// colors come from the active view's legend box.
					m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, p_legendBox.m_iLegendBoxCheckBoxBorderWidth, bVisible, viewRoundBase.m_legendBox.m_colorCheckBox, viewRoundBase.m_legendBox.m_colorCheckMark);
					m_rd.SetClipRect(rectangle);
				}
			}
		}

		/// <summary>
		/// Draws a series' title next to its last drawn point, or at the axis' stored position once
		/// the user has dragged it. The background box is painted first and the text strings after
		/// it.
		/// </summary>
		private void DrawSeriesTitleAtLastPoint(AxisRoundBase axis, SeriesBaseRound series)
		{
			PointFloat pointFrom = series.m_lastPointFloat.ToChartType();
			// Returns early when the stored last point compares unequal to itself.
			if (series.m_lastPointFloat != series.m_lastPointFloat)
				return;

			RoundSeriesTitle title = series.m_title;
			ViewRoundBase viewRoundBase = axis.m_ViewBase;

			List<BatchTextDrawItem> localItemLinkColl = new List<BatchTextDrawItem>();

			// Check & Extract size measurements
			// ===============================================================
			if (title.m_rectTextMeasured == RectangleRD.Empty)
			{
				// The text is measured only while the cached size is Empty, so later frames reuse
				// the first measurement.
				title.m_rectTextMeasured = amxcp(title.m_strTitleText, title.m_font);
			}

			// Default position is the last point plus the title's pixel offset. A last point at
			// (100, 50) with offset (5, -10) places the title at (105, 40).
			PointFloat points = new PointFloat(pointFrom.X + title.m_pointOffset.m_iX, pointFrom.Y + title.m_pointOffset.m_iY);

			Alignment drawPositionHorAlignment = Alignment.Center;
			Alignment drawPositionVerAlignment = Alignment.Center;
			if (title.m_bDraggedByUser)
			{
				points = axis.GetTitlePosition(title).ToChartType();
			}
			BatchTextDrawItem localItem = new BatchTextDrawItem(title, title, title.m_strTitleText, points.ToRenderingType(), title.m_font, title.m_color, drawPositionHorAlignment.ToRenderingType(), drawPositionVerAlignment.ToRenderingType(), title.m_dAngle, ref title.m_rectTextMeasured);
			// The highlight color replaces the title color only while the view's moused object is
			// this very title and highlighting is not None.
			if (ReferenceEquals(viewRoundBase.m_mousedObject.Item, title) && title.m_mouseHighlight != Highlight.None)
			{
				localItem.m_color = GetHighlightColor(title);
			}
			// Shadow copies are listed before the main text item and share its settings.
			localItemLinkColl.AddRange(title.m_shadow.CreateShadowTexts(localItem));
			localItemLinkColl.Add(localItem);

			PointFloat pt = GetLabelPosition(localItem, amxcp).ToChartType();
			// The box is centred on the label position. A position of (105, 40) and a measured
			// size of 60 by 20 give the rectangle (75, 30, 60, 20).
			RectangleRD rFinalTextTotal = new RectangleRD(pt.X - title.m_rectTextMeasured.Width / 2f, pt.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
			// --- Push adjusted coords to title object: ---
			title.m_rectDraw = new RectangleRD((float)(int)rFinalTextTotal.Left, (float)(int)rFinalTextTotal.Top, (float)(int)rFinalTextTotal.Width, (float)(int)rFinalTextTotal.Height);
			title.UpdateDrawRectWPF();

			// Rendering
			// =================================================================
			m_PaintRectangle(rFinalTextTotal, new PointFloat(.5f, .5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle,
				title.m_border.m_style, (float)title.m_border.m_dWidth,
				title.m_border.m_color1, title.m_border.m_color2, false);
			// Besides being drawn now, the text items are appended to the view's mtyjg list.
			viewRoundBase.mtyjg.AddRange(localItemLinkColl);

			// String rendering
			m_rd.DrawRotatedStringBatch(localItemLinkColl, false);
		}

		/// <summary>
		/// Draws one visible annotation in a round view. Its draw data is rebuilt first when the
		/// first dirty flag is set.
		/// </summary>
		private void DrawRoundViewAnnotation(AnnotationBase anno, ref List<BatchTextDrawItem> localItemLinkColl)
		{
			if (!anno.Visible)
				return;

			if (anno.m_aIsDrawDataDirty[0])
				anno.RebuildDrawData(-1d, -1d, 0);

			// The clip rectangle is set to Empty before DrawAnnotation.
			m_rd.SetClipRect(RectangleRD.Empty);
			DrawAnnotation(anno, localItemLinkColl);
		}

		/// <summary>
		/// Renders one frame of the Smith view. The renderer is initialised even when there is no
		/// Smith view, in which case nothing else happens. Any exception in the drawing sequence is
		/// reported as a warning message rather than rethrown. The later anti-alias reset and
		/// FireMarginChangeEvent still run.
		/// </summary>
		private void m_imagingThread_DoEventsRound()
		{
			m_rd.InitializeXYDraw();

			if (m_viewSmith == null)
				return;

			m_viewSmith.SetSubNodeOwners(this);
			m_viewSmith.mtyju();

			if (m_viewSmith.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
			{
				m_viewSmith.PendingFreeLegendBoxIconData();
			}
			// Anti-aliasing is on only for levels above 1: level 1 leaves it off, level 4 turns it
			// on.
			m_rd.EnableAntiAlias(1 < m_renderOptions.m_uiAntiAliasLevel);

			if (m_viewSmith.mtzeg())
				m_viewSmith.FreeAllLegendBoxIconData();

			//Draw Chart Grid and Axis
			try
			{
				if (m_bUseGDI)
				{
					// With GDI rendering, drawing is clipped to the full view size before the
					// background is filled.
					RectangleRD rectStretch = new RectangleRD(0f, 0f, m_viewSmith.ViewSize.X, m_viewSmith.ViewSize.Y);
					m_rd.SetClipRect(rectStretch);
				}
				DrawBackgroundFill();

				// --- Smith part BUFFER 1 ---
				LegendBoxLayoutContext circleMeasureBuffer1 = m_viewSmith.DrawImgBuffers(amxbu, amxcp);

				// Renderer margins are taken from the view after DrawImgBuffers has run. Its
				// returned legend layout is kept until the legend box is drawn last.
				m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
				StoreSmithDiameter();

				// The rectangle returned here is passed back into mtyjz after the event markers,
				// bracketing the grid, series, axis, zoom and marker drawing.
				RectangleRD circleTemp = m_viewSmith.mtyjz();
				RenderRoundGraphArea(m_viewSmith);
				// --- Grid Draw ---
				DrawSmithGrid(true);
				renderSmithSeries();
				renderSmithAxis();
				DrawSmithGrid(false);
				RenderZoom(m_viewSmith);
				DrawSmithAxis();
				renderSmithEventMarkers();
				m_viewSmith.mtyjz(circleTemp);
				// For Smith datacursor:
				m_viewSmith.DrawMarginEdge();
				renderSmithAnnotations();
				renderSmithLegendBox(circleMeasureBuffer1);

				// The data cursor is updated only while the mouse is over the chart, the device is
				// valid and the cursor is visible, using the last device event coordinates.
				if (m_rd != null && m_rd.IsValidDevice() && m_viewSmith != null && m_viewSmith.m_dataCursor != null && m_viewSmith.m_dataCursor.m_bVisible && m_bMouseIsOver)
				{
					PointFloat pointMouse = new PointFloat((float)m_d2UserInteractiveDeviceEventCoord.X, (float)m_d2UserInteractiveDeviceEventCoord.Y);
					m_viewSmith.m_dataCursor.SetSubNodeOwners(m_viewSmith);
					UpdateDataCursor(m_viewSmith.m_dataCursor, pointMouse, false);
				}
				m_viewSmith.mtqyw();
			}
			catch (Exception exc)
			{
				// The full exception text and stack trace go to the chart's message handler. The
				// frame is not retried.
				HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, exc.ToString(), exc.StackTrace, false, exc);
			}

			m_rd.EnableAntiAlias(false);
			m_viewSmith.FireMarginChangeEvent();
		}

		/// <summary>
		/// Draws red guide lines for the Smith view's drawing area: a centre cross and the four
		/// margin edges, then every entry in ViewSmith.mtyjd. For an 800 by 600 view with 10 pixel
		/// margins, the area is (10, 10, 780, 580) and the cross sits at x = 400, y = 300.
		/// </summary>
		private void Impl_ShowMargins()
		{
			Thickness margin = m_viewSmith.Margins;
			RectangleRD drawingSize = new RectangleRD((float)margin.Left, (float)margin.Top, (float)(m_viewSmith.ViewSize.X - margin.Right - margin.Left), (float)(m_viewSmith.ViewSize.Y - margin.Bottom - margin.Top));

			float vertLineX = drawingSize.Width / 2 + drawingSize.Left;
			float horzLineY = drawingSize.Height / 2 + drawingSize.Top;

			DrawSingleLine(new PointFloat(vertLineX, drawingSize.Top), new PointFloat(vertLineX, drawingSize.Bottom), ColorRD.Red);
			DrawSingleLine(new PointFloat(drawingSize.Left, horzLineY), new PointFloat(drawingSize.Right, horzLineY), ColorRD.Red);

			//Draw margin lines
			DrawSingleLine(new PointFloat(drawingSize.Left, drawingSize.Top), new PointFloat(drawingSize.Left, drawingSize.Bottom), ColorRD.Red);
			DrawSingleLine(new PointFloat(drawingSize.Left, drawingSize.Top), new PointFloat(drawingSize.Right, drawingSize.Top), ColorRD.Red);
			DrawSingleLine(new PointFloat(drawingSize.Left, drawingSize.Bottom), new PointFloat(drawingSize.Right, drawingSize.Bottom), ColorRD.Red);
			DrawSingleLine(new PointFloat(drawingSize.Right, drawingSize.Top), new PointFloat(drawingSize.Right, drawingSize.Bottom), ColorRD.Red);
			if (ViewSmith.mtyjd != null)
			{
				foreach (DrawData len in ViewSmith.mtyjd)
				{
					m_rd.DrawWithDrawData(len);
				}
			}
		}

		/// <summary>
		/// Copies the view's mtyiu into amxfl. It is called once per frame, right after the
		/// renderer margins are set.
		/// </summary>
		private void StoreSmithDiameter()
		{
			amxfl = m_viewSmith.mtyiu;
		}

		/// <summary>
		/// Draws the Smith grid layers when bBehindSeries matches the axis' grid order. Rebuilding
		/// dirty grid draw data happens on both calls, even when this call does not render.
		/// </summary>
		private void DrawSmithGrid(bool bBehindSeries)
		{
			AxisSmith axis = m_viewSmith.Axis;
			if (!axis.m_bVisible)
				return;

			// With order BehindSeries, the call with true renders and the call with false only
			// returns. With any other order, the reverse holds.
			bool bRenderNow = (bBehindSeries == (axis.GridVisibilityOrder == GridVisibilityOrder.BehindSeries));

			if (axis.anfhg)
				axis.RebuildGridDrawData();

			if (!bRenderNow)
				return;

			// Grid pattern layers:
			m_rd.EnableAntiAlias(axis.m_bAntialiasing);
			// Both pattern layer lists are optional and are drawn in turn before the two single
			// draw data items.
			if (axis.anfge != null)
			{
				foreach (DrawData poly in axis.anfge)
				{
					m_rd.DrawWithDrawData(poly);
				}
			}

			if (axis.anfgf != null)
			{
				foreach (DrawData poly in axis.anfgf)
				{
					m_rd.DrawWithDrawData(poly);
				}
			}
			m_rd.DrawWithDrawData(axis.anfgc);
			m_rd.DrawWithDrawData(axis.anfgd);

			// zero point line
			if (axis.m_vertexBufferCircle != null)
				m_rd.DrawWithDrawData(axis.m_vertexBufferCircle);
			// The angular grid is drawn only when its options exist and are visible and its buffer
			// has been built.
			if (axis.m_gridOptionsAngular != null && axis.m_gridOptionsAngular.m_bVisible && axis.m_vertexBufferAngularGrid != null)
				m_rd.DrawWithDrawData(axis.m_vertexBufferAngularGrid);
			if (axis.m_vertexBufferTickMarks != null)
				m_rd.DrawWithDrawData(axis.m_vertexBufferTickMarks);
			if (axis.m_tickTextDataAngular != null)
				m_rd.DrawRotatedStringBatch(axis.m_tickTextDataAngular, false);
		}

		/// <summary>
		/// Draws one solid 5 pixel line between two points. Its draw data is created, drawn and
		/// disposed on every call, so nothing is cached.
		/// </summary>
		internal void DrawSingleLine(PointFloat minPoint, PointFloat maxPoint, ColorRD color)
		{
			PointFloat[] points = new PointFloat[2] { minPoint, maxPoint };
			DrawData polyLine = m_rd.MakeLineDrawData(points.ToRenderingType(), false, 5f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.Normal.ToRenderingType(), color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
			m_rd.DrawWithDrawData(polyLine);
			polyLine.Dispose();
		}

		/// <summary>
		/// Draws the Smith axis titles, the amplitude axis line and box, and the scaling grip, then
		/// renders all queued axis text in one batch. A null axis returns at once. A hidden axis
		/// clears its list of real labels and returns.
		/// </summary>
		private void DrawSmithAxis()
		{
			ViewSmith viewSmith = m_viewSmith;

			AxisSmith axis = viewSmith.Axis;
			if (axis == null)
				return;
			if (!axis.Visible)
			{
				axis.m_listRealLabels.Clear();
				return;
			}
			PointFloat pointCenter = viewSmith.DrawingCenter.ToChartType();
			double radius = viewSmith.mtykh;

			// Both angles are zero, so angleNow is 0 and each text angle below equals the title's
			// own angle.
			double dPolarAngle = 0;
			double dRollOffAngle = 0;

			axis.SetSubNodeOwners(viewSmith);
			// The round axis title list is rebuilt from scratch on each call.
			viewSmith.m_listRoundAxisTitles.Clear();

			List<BatchTextDrawItem> localItemLinkColl = new List<BatchTextDrawItem>();
			double dPolarRotationAngleCumulative = dPolarAngle;
			double angleNow = dPolarRotationAngleCumulative + dRollOffAngle;

			// --- Title and Unit ---
			// Check & Extract size measurements
			// ===============================================================
			if (axis.m_title != null && axis.m_title.m_bVisible)
			{
				if (axis.m_title.m_rectTextMeasured == RectangleRD.Empty)
				{
					axis.m_title.m_rectTextMeasured = amxcp(axis.m_title.m_strTitleText, axis.m_title.m_font);
				}

				BatchTextDrawItem itemTitle = RenderSingleAxisTitle(viewSmith, axis, axis.m_title, pointCenter, radius, angleNow, 0d, ref localItemLinkColl);
				// RenderSingleAxisTitle adds to the shared localItemLinkColl, and the list's whole
				// contents are copied into m_listRoundAxisTitles after each title.
				viewSmith.m_listRoundAxisTitles.AddRange(localItemLinkColl);

				PointFloat pointStored = GetLabelPosition(itemTitle, amxcp).ToChartType();
				// The background box is centred on the label position using the cached measured
				// size. Coordinates are then truncated to integers for the stored draw rectangle.
				RectangleRD rFinalTextTotal = new RectangleRD(pointStored.X - axis.m_title.m_rectTextMeasured.Width / 2f,
					pointStored.Y - axis.m_title.m_rectTextMeasured.Height / 2f,
					axis.m_title.m_rectTextMeasured.Width, axis.m_title.m_rectTextMeasured.Height);
				// --- Push adjusted coords to axis object: ---
				axis.m_title.m_rectDraw = new RectangleRD((float)(int)rFinalTextTotal.Left, (float)(int)rFinalTextTotal.Top, (float)(int)rFinalTextTotal.Width, (float)(int)rFinalTextTotal.Height);
				axis.m_title.UpdateDrawRectWPF();

				double dTextAngle = axis.m_title.m_dAngle;
				dTextAngle += MathRoutines.RadiansAsDegrees(angleNow);

				m_PaintRectangle(rFinalTextTotal, new PointFloat(.5f, .5f), axis.m_title.m_fill, false, RectangleRD.Empty, dTextAngle,
					axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth,
					axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);

				// Update angle value
				axis.m_title.m_dDrawAngle = dTextAngle;
			}
			if (axis.m_units != null && axis.m_units.m_bVisible)
			{
				if (axis.m_units.m_rectTextMeasured == RectangleRD.Empty)
				{
					axis.m_units.m_rectTextMeasured = amxcp(axis.m_units.m_strTitleText, axis.m_units.m_font);
				}

				BatchTextDrawItem itemUnits = RenderSingleAxisTitle(viewSmith, axis, axis.m_units, pointCenter, radius, angleNow, 0d, ref localItemLinkColl);
				viewSmith.m_listRoundAxisTitles.AddRange(localItemLinkColl);

				PointFloat pointStoredUnits = GetLabelPosition(itemUnits, amxcp).ToChartType();
				RectangleRD rFinalTextUnits = new RectangleRD(pointStoredUnits.X - axis.m_units.m_rectTextMeasured.Width / 2f,
					pointStoredUnits.Y - axis.m_units.m_rectTextMeasured.Height / 2f,
					axis.m_units.m_rectTextMeasured.Width, axis.m_units.m_rectTextMeasured.Height);
				// --- Push adjusted coords to axis object: ---
				axis.m_units.m_rectDraw = new RectangleRD((float)(int)rFinalTextUnits.Left, (float)(int)rFinalTextUnits.Top, (float)(int)rFinalTextUnits.Width, (float)(int)rFinalTextUnits.Height);
				axis.m_units.UpdateDrawRectWPF();
				double dTextAngle = axis.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(angleNow);
				m_PaintRectangle(rFinalTextUnits, new PointFloat(.5f, .5f), axis.m_units.m_fill, false, RectangleRD.Empty, dTextAngle,
					axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth,
					axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);

				// Update angle value
				axis.m_units.m_dDrawAngle = dTextAngle;
			}

			// check if should make new data structures:
			if (axis.m_bIsAxisDirty)
			{
				// Axis draw data is rebuilt only when the axis is marked dirty. Otherwise the
				// buffers from an earlier frame are drawn again.
				axis.RebuildAxisDrawData();
			}
			m_rd.EnableAntiAlias(axis.m_bAntialiasing);

			// --- Axis Line ---
			if (axis.m_bDiamAxisLineVisible)
			{
				if (axis.m_vertexBufferAxisLine != null)
				{
					m_rd.DrawWithDrawData(axis.m_vertexBufferAxisLine);
				}
				PointFloat boxPoint = new PointFloat(.5f, .5f);
				// The second argument to DrawRotatedRectBordered is the top-left of
				// m_rectAmplitudeAxis, and the third is its size.
				PointFloat boxSize = new PointFloat(axis.m_rectAmplitudeAxis.X, axis.m_rectAmplitudeAxis.Y);
				SizeFloat sizeUsed = new SizeFloat(axis.m_rectAmplitudeAxis.Width, axis.m_rectAmplitudeAxis.Height);

				ColorRD col1, col2;
				col2 = axis.m_axisColor;

				// Mouse highlight
				if (axis.m_bUserInteraction && axis.m_mouseHighlight != Highlight.None)
				{
					// The axis box is lightened when the angular axis has been clicked, or when
					// the mouse is over the amplitude axis with nothing clicked and mouse scaling
					// allowed. With a highlight other than Simple or Blink, col2 keeps the plain
					// axis color.
					if (axis.m_dragMode == AxisRoundBase.DragMode.AngularAxisClicked || (axis.m_mouseOverState == AxisRoundBase.MouseOverState.AmplitudeAxis && axis.m_dragMode == AxisRoundBase.DragMode.NothingClicked && axis.m_bAllowMouseScaling == true))
					{
						if (axis.m_mouseHighlight == Highlight.Simple)
						{
							col2 = axis.m_axisColor.CalculateGradient(ColorRD.White, 50d);
						}
						else if (axis.m_mouseHighlight == Highlight.Blink)
						{
							// Each blinking frame advances m_iActiveEffectCount.
							m_iActiveEffectCount++;
							// Blink mixes the axis color halfway toward m_colorBlinkGradient. In
							// every non-highlighted case the color is mixed halfway toward black.
							col2 = axis.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50d);
						}
					}
					else
						col2 = axis.m_axisColor.CalculateGradient(ColorRD.Black, 50d);
				}
				else
					col2 = axis.m_axisColor.CalculateGradient(ColorRD.Black, 50d);

				m_rd.DrawRotatedRectBordered(boxPoint.ToRenderingType(), boxSize.ToRenderingType(), sizeUsed.ToRenderingType(), col2, col2, Direction.None.ToRenderingType(),
					axis.AmplitudeAxisRenderedAngle, BorderType.Outer.ToRenderingType(), 0f, axis.m_axisColor, axis.m_axisColor);

				// --- Scaling grip ---
				if (axis.m_bAllowMouseScaling)
				{
					// The grip is positioned at the top-left of m_rectNibMax and rotated by
					// m_dAngleScaleNib.
					boxSize = new PointFloat(axis.m_rectNibMax.Left, axis.m_rectNibMax.Top);
					boxPoint = new PointFloat(0.5f, 0.5f);
					sizeUsed = new SizeFloat(axis.m_rectNibMin.Size.Width, axis.m_rectNibMin.Size.Height);

					if (axis.m_bUserInteraction)
					{
						// The grip is lightened while its max arrow is being dragged, or while it
						// is hovered with nothing clicked. Otherwise it is darkened toward black.
						if (axis.m_dragMode == AxisRoundBase.DragMode.AmplitudeScaleArrowMaxClicked || (axis.m_mouseOverState == AxisRoundBase.MouseOverState.ScaleNibMax && axis.m_dragMode == AxisRoundBase.DragMode.NothingClicked))
						{
							col1 = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50d);
						}
						else
							col1 = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50d);
					}
					else
						col1 = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50d);

					// The grip is drawn at m_rectNibMax's size, which replaces the m_rectNibMin
					// size assigned above.
					sizeUsed = new SizeFloat(axis.m_rectNibMax.Size.Width, axis.m_rectNibMax.Size.Height);
					m_rd.DrawRotatedRectBordered(boxPoint.ToRenderingType(), boxSize.ToRenderingType(), sizeUsed.ToRenderingType(), col1, col1, Direction.None.ToRenderingType(),
						axis.m_dAngleScaleNib, BorderType.Outer.ToRenderingType(), 1f, axis.m_scaleNib.m_colorRD, axis.m_scaleNib.m_colorRD);
				}
			}

			int iCount = localItemLinkColl.Count;
			if (0 < iCount)
			{
				// Title and unit texts are drawn last, after the boxes and axis graphics, so they
				// appear on top.
				m_rd.DrawRotatedStringBatch(localItemLinkColl, false);
			}
		}
	}
}
