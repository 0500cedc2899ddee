/*
 * Draws the XY view's polygon series and line collections for one X axis and one drawing layer per
 * call, and draws the polygon titles. DrawPolygonSeries walks the polygons, in Z-index order when
 * that is enabled, and binds each to its axes. It rebuilds cached geometry when needed, fills it
 * through the stencil, draws its outline and queues a title label for the auto-placement locator
 * or the view's polygon title list. DrawPolygonSeriesTitle draws one such label with its
 * background, border and shadow copies. DrawLineCollections repeats the axis binding, segment
 * clipping and rebuild steps for line collections, and CheckMapDDFreeingStatus frees map resources
 * flagged for update.
 */
using System;
namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, global::ElvaRo.WPF.Charting.IChartNode, global::ElvaRo.WPF.Charting.IChartNodeInt, global::System.IDisposable
	{
		/// <summary>
		/// The mode argument selects the cached geometry: 0 uses the paged lists indexed by
		/// rbnlp(), and 1 uses the single DrawData fields. Each series sets its own clip rect and
		/// anti-alias. Only anti-alias is restored at the end, so the clip rect stays at the last
		/// drawn series' area.
		/// </summary>
		private void DrawPolygonSeries(global::ElvaRo.WPF.Charting.Axes.AxisX axisX, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, double minX, double maxX, int mode, global::ElvaRo.RenderingDefinitions.RectangleRD graphArea, bool segmented)
		{
			// The label list is cleared only on the Behind pass. A later pass on the same frame
			// adds to it instead of clearing it.
			if (layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind)
			{
				this.m_viewXY.m_listPolygonSeriesTitles.Clear();
			}
			// A null or empty list returns before any renderer state is touched.
			if (((this.m_viewXY.m_listPolygonSeries != null) ? this.m_viewXY.m_listPolygonSeries.Count : 0) < 1)
			{
				return;
			}
			this.m_rd.SetClipRect(graphArea);
			// Saved so it can be restored after the loop, since each series applies its own
			// anti-alias setting.
			bool antialias = this.m_rd.AntiAliasActive();
			// Built from the components, so later reassignments of graphArea don't change it, and
			// every series starts again from the full area.
			global::ElvaRo.RenderingDefinitions.RectangleRD fullArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(graphArea.X, graphArea.Y, graphArea.Width, graphArea.Height);
			// Layered is the default when there is no axis layout. Only Stacked and Segmented let
			// a series clip to its own Y segment.
			global::ElvaRo.WPF.Charting.YAxesLayout yAxesLayout = global::ElvaRo.WPF.Charting.YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// With culling off, polygon triangles are rasterized whatever their winding direction.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
			// With m_bApplyZIndex set, the loop runs over a sorted copy in ascending m_iZIndex
			// order, so higher values draw later and on top. OrderBy is stable, so equal values
			// keep list order.
			foreach (global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries series in ((!this.m_viewXY.m_bApplyZIndex) ? this.m_viewXY.m_listPolygonSeries : global::System.Linq.Enumerable.ToList<global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>(global::System.Linq.Enumerable.OrderBy<global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, int>(this.m_viewXY.m_listPolygonSeries, (global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries sr) => sr.m_iZIndex))))
			{
				// Series with no points or a negative axis index are skipped entirely, and their
				// titles are left untouched in the locator.
				if (series.m_iPointCount != 0 && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
				{
					if (!series.CanHighlight(this.m_viewXY))
					{
						series.SetNewParent(this.m_viewXY);
					}
					// A failed axis binding throws ChartException, which ends the whole pass with
					// the clip rect and cull mode as already set.
					if (!this.m_viewXY.AssignSeriesXAxis(series))
					{
						throw new global::ElvaRo.WPF.Charting.ChartException(this, global::ElvaRo.WPF.Charting.MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(75146), false);
					}
					if (!this.m_viewXY.AssignSeriesYAxis(series))
					{
						throw new global::ElvaRo.WPF.Charting.ChartException(this, global::ElvaRo.WPF.Charting.MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(75080), false);
					}
					if (series.m_axisX != null && series.m_axisY != null)
					{
						// On the Behind pass only series with m_bBehind set are drawn, and on every
						// other layer only series without it, so each series is drawn once per
						// frame.
						if ((layer != global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind) ? (!series.m_bBehind) : series.m_bBehind)
						{
							if (!series.m_bVisible)
							{
								// A hidden series pulls its title out of the auto-placement
								// locator so no stale label remains.
								this.m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
							}
							else
							{
								bool skipSeries = false;
								// A handler can set skipSeries to draw nothing for this series. A
								// series bound to another X axis is also skipped here and waits
								// for the call made with its own axis.
								series.RaiseBeforeSeriesRenderingEvent(ref skipSeries);
								if (series.m_axisX == axisX && !skipSeries)
								{
									float offset;
									float size;
									// offset is the top of the Y axis segment and size is its
									// height. Both feed the clip rect, the geometry rebuild, the
									// clip areas and the title clamping.
									series.m_axisY.GetGraphSegmentTopAndHeight(out offset, out size);
									graphArea = fullArea;
									// Example: fullArea spans Y 0 to 400 and the segment has
									// offset 100 and size 150. The clip becomes Y 100 to 250,
									// intersected with fullArea so it never reaches outside the
									// graph.
									if (series.m_bLimitYToStackSegment && (yAxesLayout == global::ElvaRo.WPF.Charting.YAxesLayout.Stacked || yAxesLayout == global::ElvaRo.WPF.Charting.YAxesLayout.Segmented))
									{
										graphArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(fullArea.Left, offset, fullArea.Width, size);
										graphArea.Intersect(fullArea);
									}
									this.m_rd.SetClipRect(graphArea);
									this.m_rd.EnableAntiAlias(series.m_bAntialias);
									bool blinking = false;
									// A Blink highlight uses the rbiwn colour, increments rbixa
									// and forces a geometry rebuild. Any other highlight takes its
									// colour from rbnjt.
									if (series.IsHighlighted() && this.rbiwy != null)
									{
										if (series.m_mouseHighlight == global::ElvaRo.WPF.Charting.Highlight.Blink)
										{
											series.m_bIsDrawnHighlighted = true;
											this.rbiwy.m_color = this.rbiwn;
											this.rbixa++;
											blinking = true;
										}
										else
										{
											series.m_bIsDrawnHighlighted = true;
											this.rbiwy.m_color = series.rbnjt;
										}
									}
									else
									{
										series.m_bIsDrawnHighlighted = false;
									}
									// Geometry is rebuilt when the series is blinking, its state
									// changed or the X axis scrolls. It is also rebuilt when the
									// cache for the current mode is missing: an empty rbnwi in
									// mode 0, or a null rbnwj in mode 1.
									bool recompute = blinking || series.m_bCurrentStateChanged || series.m_axisX.m_enumScrollMode != XAxisScrollMode.None || (mode == 0 && series.rbnwi.Count < 1) || (mode == 1 && series.rbnwj == null);
									// In a segmented mode-0 pass, a non-negative
									// m_iVisibleRangeIndex0 always forces a rebuild.
									if (!recompute && segmented && mode == 0 && 0 <= axisX.m_iVisibleRangeIndex0)
									{
										recompute = true;
									}
									if (recompute)
									{
										series.rbmkd(offset, size, minX, maxX, mode, graphArea);
									}
									// When rbnwq is false, nothing is drawn and the title is
									// removed from the locator.
									if (series.rbnwq)
									{
										// In mode 0, index selects the entry in rbnwi, rbnwm,
										// rbnwk and rbnwo. A negative index skips the mode-0 fill.
										int index = series.rbnlp();
										// The stencil is rebuilt for each series. The rbnwi and
										// rbnwm geometry is drawn into it and any clip-area
										// geometry is removed, and only then is the fill drawn.
										this.m_rd.ClearStencil(this.rbjad, 0);
										bool highlighted = series.IsHighlighted();
										global::ElvaRo.RenderingEngine.DrawData clipGeometry;
										// Clip geometry is built only when the series has clip
										// areas. Otherwise the internal clip-area copy is cleared.
										if (series.m_aClipAreas != null)
										{
											clipGeometry = this.CreateClipAreaData(series, minX, maxX, offset, size);
										}
										else
										{
											series.m_aClipAreasInternal = null;
											clipGeometry = null;
										}
										if (mode == 0)
										{
											if (0 <= index)
											{
												if (series.rbnwi != null && series.rbnwi.Count > 0 && series.rbnwi[index].ListDrawData.Count > 0)
												{
													this.m_rd.DrawDataAsStencil(series.rbnwi[index].ListDrawData[0]);
												}
												if (series.rbnwm != null && series.rbnwm.Count > 0 && series.rbnwm[index].ListDrawData.Count > 0)
												{
													this.m_rd.DrawDataAsStencil(series.rbnwm[index].ListDrawData[0]);
												}
												if (clipGeometry != null)
												{
													this.m_rd.ClearDataFromStencil(clipGeometry);
												}
												// The fill is drawn once with the series fill, then
												// again with the rbiwy fill on top when the series
												// is highlighted.
												this.FillShape(series.rbnwo[index], series.m_fill, false, graphArea);
												if (highlighted)
												{
													this.FillShape(series.rbnwo[index], this.rbiwy, false, graphArea);
												}
											}
										}
										else if (series.rbnwj != null)
										{
											this.m_rd.DrawDataAsStencil(series.rbnwj);
											this.m_rd.DrawDataAsStencil(series.rbnwn);
											if (clipGeometry != null)
											{
												this.m_rd.ClearDataFromStencil(clipGeometry);
											}
											this.FillShape(series.rbnwp, series.m_fill, false, graphArea);
											if (highlighted)
											{
												this.FillShape(series.rbnwp, this.rbiwy, false, graphArea);
											}
										}
										// Disposed right after the stencil work. Here clipGeometry
										// may be null, when the series has no clip areas.
										global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clipGeometry);
										series.m_bIsDrawnHighlighted = highlighted;
										// The outline uses the first DrawData of rbnwk[index] in
										// mode 0, or rbnwl in mode 1, drawn with the line style's
										// anti-alias setting.
										global::ElvaRo.RenderingEngine.DrawData lineGeometry = null;
										if (mode == 0 && series.rbnwk != null && series.rbnwk.Count > 0 && series.rbnwk[index].ListDrawData.Count > 0)
										{
											lineGeometry = series.rbnwk[index].ListDrawData[0];
										}
										else if (mode == 1 && series.rbnwl != null)
										{
											lineGeometry = series.rbnwl;
										}
										if (lineGeometry != null)
										{
											this.m_rd.EnableAntiAlias((uint)series.m_lineStyle.m_enumAntiAliasing != 0u);
											this.m_rd.DrawWithDrawData(lineGeometry);
										}
										// Disabled only after the outline is drawn, so the next
										// series and later drawing start without the stencil.
										this.m_rd.DisableStencil();
										if (series.rbnwq && series.m_title.m_bVisible)
										{
											// Auto placement needs both the title's own flag and
											// the view-wide switch.
											bool autoPlacement = series.m_title.m_bAutoPlacement && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
											global::ElvaRo.WPF.Charting.Titles.PolygonSeriesTitle title = series.m_title;
											global::ElvaRo.WPF.Charting.Alignment horizAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											global::ElvaRo.WPF.Charting.Alignment vertAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											global::ElvaRo.RenderingDefinitions.PointFloat titlePosition = new global::ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
											// An Outer border pulls Left, Right, Top and Bottom
											// anchors inward by the border width. Example: bounds
											// Left 50 and Width 200 with a 2-pixel border give a
											// Right anchor at titleX 248.
											bool drawAsBorder = title.m_border.m_style == global::ElvaRo.WPF.Charting.BorderType.Outer;
											float rdWidth = (float)title.m_border.m_dWidth;
											global::ElvaRo.RenderingDefinitions.SharedFont font = title.m_font;
											// The text is measured once and cached in
											// m_rectTextMeasured until that is reset to Empty.
											if (title.m_rectTextMeasured == global::ElvaRo.RenderingDefinitions.RectangleRD.Empty)
											{
												title.m_rectTextMeasured = this.rbjbe.Invoke(title.m_strTitleText, font);
											}
											float titleX = 0f;
											float titleY = 0f;
											// Mode 1 takes its bounds from rbnwp instead of the
											// paged rbnwo entry.
											global::ElvaRo.RenderingDefinitions.RectangleRD polygonBounds = series.rbnwo[index];
											if (mode == 1)
											{
												polygonBounds = series.rbnwp;
											}
											// The horizontal title alignment fixes titleX, and
											// CenterOfGravity takes it from rbnwr. The vertical
											// title alignment sets the horizAlign text value: Top
											// gives Far, Bottom gives Near, and Center or
											// CenterOfGravity give Center.
											if (series.m_title.m_enumHorizAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentHorizontal.Left)
											{
												titleX = polygonBounds.Left;
												if (drawAsBorder)
												{
													titleX += rdWidth;
												}
											}
											else if (series.m_title.m_enumHorizAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentHorizontal.Right)
											{
												titleX = polygonBounds.Left + polygonBounds.Width;
												if (drawAsBorder)
												{
													titleX -= rdWidth;
												}
											}
											else if (series.m_title.m_enumHorizAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentHorizontal.Center)
											{
												titleX = polygonBounds.Left + polygonBounds.Width / 2f;
												vertAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											}
											else if (series.m_title.m_enumHorizAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentHorizontal.CenterOfGravity)
											{
												titleX = series.rbnwr.X;
												vertAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											}
											if (series.m_title.m_enumVertAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentVertical.Top)
											{
												titleY = polygonBounds.Top;
												if (drawAsBorder)
												{
													titleY += rdWidth;
												}
												// Example: the segment top is at 100, the text
												// height is 20 and the computed titleY is 90. The
												// title is pulled down to 110, so its centre sits
												// half a text height inside the segment.
												if (series.m_bLimitYToStackSegment && titleY < offset)
												{
													titleY = offset + title.m_rectTextMeasured.Height / 2f;
												}
												horizAlign = global::ElvaRo.WPF.Charting.Alignment.Far;
											}
											else if (series.m_title.m_enumVertAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentVertical.Bottom)
											{
												titleY = polygonBounds.Top + polygonBounds.Height;
												if (drawAsBorder)
												{
													titleY -= rdWidth;
												}
												// Example: offset 100, size 150 and text height 20
												// with titleY 260 give 240, so the label stays
												// inside the segment bottom at 250.
												if (series.m_bLimitYToStackSegment && offset + size < titleY)
												{
													titleY = offset + size - title.m_rectTextMeasured.Height / 2f;
												}
												horizAlign = global::ElvaRo.WPF.Charting.Alignment.Near;
											}
											else if (series.m_title.m_enumVertAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentVertical.Center)
											{
												titleY = polygonBounds.Top + polygonBounds.Height / 2f;
												// The centre is clamped to the range from offset
												// plus half the text height to offset plus size
												// minus half the text height.
												if (series.m_bLimitYToStackSegment)
												{
													float halfHeight = title.m_rectTextMeasured.Height / 2f;
													if (titleY < offset + halfHeight)
													{
														titleY = offset + halfHeight;
													}
													else if (offset + size - halfHeight < titleY)
													{
														titleY = offset + size - halfHeight;
													}
												}
												horizAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											}
											else if (series.m_title.m_enumVertAlign == global::ElvaRo.WPF.Charting.PolygonTitleAlignmentVertical.CenterOfGravity)
											{
												titleY = series.rbnwr.Y;
												horizAlign = global::ElvaRo.WPF.Charting.Alignment.Center;
											}
											// The user offset is added after alignment and
											// clamping, so it can move the title past the segment
											// edge.
											titleX += title.m_offset.m_iX;
											titleY += title.m_offset.m_iY;
											titlePosition = new global::ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY);
											// A title the user has dragged takes its position from
											// GetPropagatedTitlePosition, which replaces the
											// computed point and may change both alignments.
											if (title.m_bDraggedByUser)
											{
												titlePosition = this.GetPropagatedTitlePosition(title, ref horizAlign, ref vertAlign).ToRenderingType();
											}
											global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, new global::ElvaRo.RenderingDefinitions.PointFloat(titlePosition.X, titlePosition.Y), font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlign, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, title.m_dAngle, ref title.m_rectTextMeasured);
											// The draw rectangle is the measured size centred on
											// the position from rbjol, truncated to whole pixels.
											// Example: position (120.7, 80.4) with a 40x16 text
											// gives Left 100 and Top 72.
											global::ElvaRo.RenderingDefinitions.PointFloat position = this.rbjol(label, this.rbjbe);
											global::ElvaRo.RenderingDefinitions.RectangleRD titleRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(position.X - title.m_rectTextMeasured.Width / 2f, position.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
											title.m_rectDraw = new global::ElvaRo.RenderingDefinitions.RectangleRD((float)((int)titleRect.Left), (float)((int)titleRect.Top), (float)((int)titleRect.Width), (float)((int)titleRect.Height));
											title.m_rectDrawDX = title.m_rectDraw;
											// Auto-placed labels go to the locator. Dragged or
											// manually placed labels go to the view's title list,
											// which is cleared only on the Behind pass.
											if (autoPlacement && !title.m_bDraggedByUser)
											{
												this.m_viewXY.m_autoLabelLocator.AddItem(new global::ElvaRo.WPF.Charting.Titles.AutoLabelItem(label));
											}
											else
											{
												this.m_viewXY.m_listPolygonSeriesTitles.Add(label);
											}
										}
										else
										{
											this.m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
										}
									}
									else
									{
										this.m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
									}
								}
							}
						}
					}
				}
			}
			// Only anti-alias is restored here, not the clip rect or the cull mode.
			this.m_rd.EnableAntiAlias(antialias);
		}
		/// <summary>
		/// Draws one label built by DrawPolygonSeries, all in one batch: the background and border
		/// over title.m_rectDraw, then any shadow copies, then the text. label.m_objectRelated is
		/// expected to be a PolygonSeries, since series is used without a null check.
		/// </summary>
		private void DrawPolygonSeriesTitle(global::ElvaRo.RenderingDefinitions.RectangleRD graphArea, global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label)
		{
			System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);
			global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries series = label.m_objectRelated as global::ElvaRo.WPF.Charting.SeriesXY.PolygonSeries;
			global::ElvaRo.RenderingDefinitions.PointFloat position = label.m_pnLocation;
			global::ElvaRo.WPF.Charting.Titles.PolygonSeriesTitle title = series.m_title;
			global::ElvaRo.RenderingDefinitions.Alignment horizAlign = label.m_enumVerticalAlign;
			global::ElvaRo.RenderingDefinitions.Alignment vertAlign = label.m_enumHorizontalAlign;
			global::ElvaRo.RenderingDefinitions.RectangleRD titleRect = title.m_rectDraw;
			float x = position.X;
			float y = position.Y;
			// Saved so the clip can be put back after drawing, but only in the segment-limited
			// case.
			global::ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rd.GetClipRect();
			global::ElvaRo.RenderingDefinitions.SharedFont font = title.m_font;
			// With the segment limit on, the clip is narrowed to the Y axis segment. Without a Y
			// axis it falls back to the top margin and the height left by rbixc minus both
			// margins. GetGraphSegmentTopAndHeight writes a height into bottom, and that is used
			// as the rectangle height.
			if (series.m_bLimitYToStackSegment)
			{
				global::ElvaRo.RenderingDefinitions.RectangleRD segmentRect = default(global::ElvaRo.RenderingDefinitions.RectangleRD);
				float top = this.m_viewXY.m_iMarginTop;
				float bottom = (float)this.rbixc - top - (float)this.m_viewXY.m_iMarginBottom;
				if (series.m_axisY != null)
				{
					series.m_axisY.GetGraphSegmentTopAndHeight(out top, out bottom);
				}
				segmentRect.X = graphArea.X;
				segmentRect.Y = top;
				segmentRect.Width = graphArea.Width;
				segmentRect.Height = bottom;
				this.m_rd.SetClipRect(segmentRect);
			}
			else
			{
				this.m_rd.SetClipRect(graphArea);
			}
			// The background is drawn rotated by the title angle about the rectangle centre (0.5,
			// 0.5), with the title's border style, width and colours.
			this.FillShape(titleRect, new global::ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), title.m_fill, false, graphArea, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
			if (title.m_shadow.m_style == global::ElvaRo.WPF.Charting.TextShadowStyle.DropShadow)
			{
				// A DropShadow adds one copy of the text, shifted by the shadow offset and drawn
				// in the shadow colour.
				global::ElvaRo.RenderingDefinitions.PointFloat shadowPosition = new global::ElvaRo.RenderingDefinitions.PointFloat(x + title.m_shadow.m_offset.m_iX, y + title.m_shadow.m_offset.m_iY);
				global::ElvaRo.RenderingDefinitions.RectangleRD shadowSize = default(global::ElvaRo.RenderingDefinitions.RectangleRD);
				list.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, shadowPosition, font, title.m_shadow.m_color, vertAlign, horizAlign, title.m_dAngle, ref shadowSize));
			}
			else if (title.m_shadow.m_style == global::ElvaRo.WPF.Charting.TextShadowStyle.HighContrast)
			{
				global::ElvaRo.RenderingDefinitions.RectangleRD shadowSize = default(global::ElvaRo.RenderingDefinitions.RectangleRD);
				// A HighContrast shadow adds eight copies one pixel away, paired by index to cover
				// every neighbour around the text, all in the contrast colour.
				int[] offsetsX = new int[]
				{
					1,
					1,
					1,
					0,
					-1,
					-1,
					-1,
					0
				};
				int[] offsetsY = new int[]
				{
					-1,
					0,
					1,
					1,
					1,
					0,
					-1,
					-1
				};
				for (int i = 0; i < 8; i++)
				{
					global::ElvaRo.RenderingDefinitions.PointFloat shadowPosition = new global::ElvaRo.RenderingDefinitions.PointFloat(x + offsetsX[i], y + offsetsY[i]);
					list.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, shadowPosition, font, title.m_shadow.m_contrastColor, vertAlign, horizAlign, title.m_dAngle, ref shadowSize));
				}
			}
			// While the mouse is over a highlightable title, the label's own colour is replaced
			// with the value from rbjwa.
			if (this.m_viewXY.mibMouseOn.Item == title && title.m_mouseHighlight != global::ElvaRo.WPF.Charting.Highlight.None)
			{
				label.m_color = this.rbjwa(title);
			}
			// Added last so the text draws on top of its shadow copies.
			list.Add(label);
			this.m_rd.DrawRotatedStringBatch(list, false);
			if (series.m_bLimitYToStackSegment)
			{
				this.m_rd.SetClipRect(previousClip);
			}
			// The whole batch, shadows included, is registered with the locator as non-movable.
			this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(list);
		}
		/// <summary>
		/// Follows the same steps as DrawPolygonSeries for line collections, with a behind flag
		/// instead of a layer. Visibility is filtered up front, no titles are produced, and neither
		/// the cull mode nor the anti-alias state is saved or set for the pass.
		/// </summary>
		private void DrawLineCollections(global::ElvaRo.WPF.Charting.Axes.AxisX axisX, double minX, double maxX, int mode, global::ElvaRo.RenderingDefinitions.RectangleRD graphArea, bool behind, bool segmented)
		{
			if (((this.m_viewXY.m_listLineCollections != null) ? this.m_viewXY.m_listLineCollections.Count : 0) < 1)
			{
				return;
			}
			bool skipSeries = false;
			global::ElvaRo.RenderingDefinitions.RectangleRD fullArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(graphArea.X, graphArea.Y, graphArea.Width, graphArea.Height);
			global::ElvaRo.WPF.Charting.YAxesLayout yAxesLayout = global::ElvaRo.WPF.Charting.YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (global::ElvaRo.WPF.Charting.SeriesXY.LineCollection collection in ((!this.m_viewXY.m_bApplyZIndex) ? this.m_viewXY.m_listLineCollections : global::System.Linq.Enumerable.ToList<global::ElvaRo.WPF.Charting.SeriesXY.LineCollection>(global::System.Linq.Enumerable.OrderBy<global::ElvaRo.WPF.Charting.SeriesXY.LineCollection, int>(this.m_viewXY.m_listLineCollections, (global::ElvaRo.WPF.Charting.SeriesXY.LineCollection sr) => sr.m_iZIndex))))
			{
				if (collection != null && collection.m_bBehind == behind && collection.m_bVisible)
				{
					// Every matching collection is reattached to the view before its axis indexes
					// are checked.
					collection.SetNewParent(this.m_viewXY);
					if (collection.m_iAssignXAxisIndex >= 0 && collection.m_iAssignYAxisIndex >= 0)
					{
						if (!this.m_viewXY.AssignSeriesXAxis(collection))
						{
							throw new global::ElvaRo.WPF.Charting.ChartException(this, global::ElvaRo.WPF.Charting.MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(74194), false);
						}
						if (!this.m_viewXY.AssignSeriesYAxis(collection))
						{
							throw new global::ElvaRo.WPF.Charting.ChartException(this, global::ElvaRo.WPF.Charting.MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(74145), false);
						}
						// If binding left either axis null, the collection is reattached once
						// more, and drawing then needs a non-null Y axis.
						if (collection.m_axisX == null || collection.m_axisY == null)
						{
							collection.SetNewParent(this.m_viewXY);
						}
						if (!(collection.m_axisX != axisX | skipSeries))
						{
							global::ElvaRo.WPF.Charting.Axes.AxisY axisY = collection.m_axisY;
							if (axisY != null)
							{
								collection.RaiseBeforeSeriesRenderingEvent(ref skipSeries);
								if (skipSeries)
								{
									continue;
								}
								graphArea = fullArea;
								float offset;
								float size;
								axisY.GetGraphSegmentTopAndHeight(out offset, out size);
								if (collection.m_bLimitYToStackSegment && (yAxesLayout == global::ElvaRo.WPF.Charting.YAxesLayout.Stacked || yAxesLayout == global::ElvaRo.WPF.Charting.YAxesLayout.Segmented))
								{
									graphArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(fullArea.Left, offset, fullArea.Width, size);
									graphArea.Intersect(fullArea);
								}
								this.m_rd.SetClipRect(graphArea);
								if (collection.IsHighlighted())
								{
									if (collection.m_mouseHighlight == global::ElvaRo.WPF.Charting.Highlight.Blink)
									{
										// A blinking collection frees its draw data for the
										// current mode and increments rbixa.
										collection.FreeDrawData(mode, false);
										this.rbixa++;
									}
									collection.m_bIsDrawnHighlighted = true;
								}
								else
								{
									collection.m_bIsDrawnHighlighted = false;
								}
								bool forceUpdate = false;
								if (segmented && mode == 0 && 0 <= axisX.m_iVisibleRangeIndex0)
								{
									forceUpdate = true;
								}
								// A rebuild happens when the current mode's dirty flag is set, or
								// when a segmented mode-0 pass forces one.
								if ((mode == 0 && collection.m_bDrawDataDirty0) || forceUpdate)
								{
									collection.RebuildDrawData(minX, maxX, mode);
								}
								else if (mode == 1 && collection.m_bDrawDataDirty1)
								{
									collection.RebuildDrawData(minX, maxX, mode);
								}
								bool outOfView = false;
								// Valid statistics allow a cheap skip. Example: with minX 0 and
								// maxX 10, a collection whose VisibleXMin is 12 is never drawn.
								// The Y test applies only with the segment limit, against the axis
								// minimum and maximum.
								if (collection.m_stat.StatDataValid && (collection.m_stat.VisibleXMax < minX || collection.m_stat.VisibleXMin > maxX || (collection.m_bLimitYToStackSegment && (collection.m_stat.VisibleYMax < axisY.m_dMinimum || collection.m_stat.VisibleYMin > axisY.m_dMaximum))))
								{
									outOfView = true;
								}
								if (!outOfView)
								{
									global::ElvaRo.RenderingEngine.DrawData lines = null;
									if (mode == 0 && collection.m_ddLines0 != null)
									{
										foreach (global::ElvaRo.WPF.Charting.PagedDrawData segment in collection.m_ddLines0)
										{
											// In segmented mode the first page containing the
											// axis's active range is drawn. Otherwise the first
											// page is used.
											if (!segmented || segment.Contains(collection.m_axisX.m_activeAxisRange))
											{
												lines = segment.ListDrawData[0];
												break;
											}
										}
									}
									else if (mode == 1 && collection.m_ddLines1 != null)
									{
										lines = collection.m_ddLines1;
									}
									if (lines != null)
									{
										this.m_rd.EnableAntiAlias((uint)collection.m_lineStyle.m_enumAntiAliasing != 0u);
										// With clip areas, the stencil is cleared and rbjem is
										// drawn into it as the base. The clip geometry is then
										// removed from the stencil and disposed at once. The
										// stencil is disabled only in this case.
										if (collection.m_aClipAreas != null)
										{
											this.m_rd.ClearStencil(this.rbjad, 0);
											this.m_rd.DrawDataAsStencil(this.rbjem);
											global::ElvaRo.RenderingEngine.DrawData clipGeometry = this.CreateClipAreaData(collection, minX, maxX, offset, size);
											this.m_rd.ClearDataFromStencil(clipGeometry);
											global::ElvaRo.RenderingEngine.DrawData.Dispose(clipGeometry);
										}
										else
										{
											collection.m_aClipAreasInternal = null;
										}
										this.m_rd.DrawWithDrawData(lines);
										if (collection.m_aClipAreas != null)
										{
											this.m_rd.DisableStencil();
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Without a view this only sets rbjed. Otherwise a map flagged for update frees its
		/// resources and the flag is cleared, so the freeing happens once per update.
		/// </summary>
		private void CheckMapDDFreeingStatus()
		{
			if (this.m_viewXY == null)
			{
				this.rbjed = true;
				return;
			}
			global::ElvaRo.WPF.Charting.Maps.Map map = this.m_viewXY.m_map;
			if (map != null && map.m_bNeedsUpdate)
			{
				map.FreeResources();
				map.m_bNeedsUpdate = false;
			}
		}
	}
}
