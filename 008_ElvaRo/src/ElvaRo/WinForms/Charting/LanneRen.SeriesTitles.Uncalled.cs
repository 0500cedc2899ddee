/*
 * Draws the titles of every XY series in the view, one Y axis at a time, and hands auto-placed
 * titles to m_viewXY.m_autoLabelLocator instead of drawing them. For each visible series whose X
 * and Y indices are both non-negative, it picks a placement mode from the title's manual, auto,
 * lock and locator settings. It then works out an anchor point and alignment, builds a
 * TextRenderItem, and queues it in one of three lists according to how it must be clipped. After
 * the walk, each list is drawn under its own clip rectangle, and the previous clip is restored.
 * Titles keep MeasuredTextRect, TitleRect, LastTitleRect and AutoPlacementData between calls, so
 * later passes reuse them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// xlen, ywid, tpf, tiver and thorz are declared once for the whole walk, so a value left
		/// by one series is still present when the next series is handled.
		/// </summary>
		private void RenderSeriesTitlesXY()
		{
			float xlen, ywid;
			Alignment tiver = Alignment.Center;
			Alignment thorz = Alignment.Center;
			PointFloat tpf = new PointFloat(0, 0);
			// ltd is drawn with the clip unchanged, m is drawn item by item clipped to the owning
			// series' Y-axis segment, and ta is clipped to the graph area; m2 points at whichever
			// of them the current title goes into.
			List<TextRenderItem> ltd = new List<TextRenderItem>();
			List<TextRenderItem> ta = new List<TextRenderItem>();
			List<TextRenderItem> m = new List<TextRenderItem>();
			List<TextRenderItem> m2 = ltd;
			// The previous pass's items are disposed and cleared, so this list holds only titles
			// added during this pass.
			m_viewXY.m_listSeriesTitleItems.DisposeAllAndClear();
			if (m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY iaye in m_viewXY.m_listYAxes)
				{
					IList<SeriesBaseXY> nyli = m_viewXY.GetSeriesOfAxisY(iaye);
					float czgui, tsnli;
					// czgui and tsnli receive the top and height of this axis's segment; the Top,
					// Center and Bottom positions below are measured from them.
					iaye.GetGraphSegmentTopAndHeight(out czgui, out tsnli);
					foreach (SeriesBaseXY ser in nyli)
					{
						BorderedFilledTitle
							sert = null;
						bool limw = true;
						// A hidden series has its title taken out of the auto-positioned title
						// lists; nine series types are checked to find the title.
						if (ser.m_bVisible == false)
						{
							BorderedFilledTitle d = null;
							if (ser is PointLineSeriesBase)
								d = (ser as PointLineSeriesBase).m_title;
							else if (ser is BarSeries)
								d = (ser as BarSeries).m_title;
							else if (ser is StockSeries)
								d = (ser as StockSeries).m_title;
							else if (ser is IntensitySeriesBase)
								d = (ser as IntensitySeriesBase).m_title;
							else if (ser is ConstantLine)
								d = (ser as ConstantLine).m_title;
							else if (ser is Band)
								d = (ser as Band).m_title;
							else if (ser is PolygonSeries)
								d = (ser as PolygonSeries).m_title;
							else if (ser is LineCollection)
								d = (ser as LineCollection).m_title;
							else if (ser is BlockSeriesBase)
								d = (ser as BlockSeriesBase).m_title;
							if (d != null)
								m_viewXY.m_autoLabelLocator.RemoveSeriesTitleFromAutoPositionedTitleLists(d);
						}
						else
						{
							// A visible series that is not yet on an X axis of the view is
							// assigned one before its indices are checked.
							if (!ser.IsOnXAxis(m_viewXY))
								ser.AssignXAxis(m_viewXY);

							// A series with a negative X or Y index is skipped without drawing,
							// while an index that is non-negative but names no existing axis
							// throws ChartException.
							if (ser.m_iAssignXAxisIndex >= 0 && ser.m_iAssignYAxisIndex >= 0)
							{
								if (!m_viewXY.ExistsAxisXIndex(ser))
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Strings_Error.SeriesNotOnValidXAxis, false);
								if (!m_viewXY.ExistsAxisYIndex(ser))
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Strings_Error.SeriesNotOnValidYAxis, false);

								bool polygon = false;
								_AutoPlacementStatus status = _AutoPlacementStatus.NORM;
								TextProperties
									sertf;
								TextRenderItem gr;
								// Six series types share one SeriesTitle path; PolygonSeries,
								// ConstantLine and Band each get their own branch below.
								if (ser is PointLineSeriesBase ||
									ser is BarSeries ||
									ser is StockSeries ||
									ser is IntensitySeriesBase ||
									ser is LineCollection ||
									ser is BlockSeriesBase)
								{
									SeriesTitle
										sti = null;
									if (ser is PointLineSeriesBase)
										sti = (ser as PointLineSeriesBase).m_title;
									else if (ser is BarSeries)
										sti = (ser as BarSeries).m_title;
									else if (ser is StockSeries)
										sti = (ser as StockSeries).m_title;
									else if (ser is IntensitySeriesBase)
										sti = (ser as IntensitySeriesBase).m_title;
									else if (ser is LineCollection)
										sti = (ser as LineCollection).m_title;
									else if (ser is BlockSeriesBase)
										sti = (ser as BlockSeriesBase).m_title;

									// Stack-segment limiting wins over graph-margin limiting: a
									// series limited to its stack segment sends the title to m
									// even if the title is also set to stay inside the margins.
									if (ser.m_bLimitYToStackSegment)
									{
										m2 = m;
									}
									else if (sti.m_bLimitInsideGraphMargins)
									{
										m2 = ta;
									}
									else m2 = ltd;

									// A hidden title needs clean-up only when the locator does
									// auto placement; in that case the series' markers, line
									// points or blocks are removed from auto positioning. Either
									// way the series is skipped.
									if (sti.m_bVisible == false)
									{
										if (!m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
											continue;
										if (ser is PointLineSeriesBase)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedPointLineSeriesMarkers(ser as PointLineSeriesBase);
										else if (ser is LineCollection)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedLinePositionsPoints(ser as LineCollection);
										else if (ser is BlockSeriesBase)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedBlockSeriesBlocks(ser as BlockSeriesBase);
										continue;
									}
									sert = sti;
									limw = sti.m_bLimitInsideGraphMargins;
									// Mode order: a manual position gives NORMAUTO. Otherwise,
									// with both locator and title auto placement on, the mode is
									// LOCKED if the position is locked and ON if not. Every other
									// case gives OFF, and only OFF computes a position here.
									if (sti.UsesManualPosition)
										status = _AutoPlacementStatus.NORMAUTO;
									else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (sti.m_bAutoPlacement)
										{
											if (sti.m_bLockAutoPosition)
												status = _AutoPlacementStatus.LOCKED;
											else status = _AutoPlacementStatus.ON;
										}
										else status = _AutoPlacementStatus.OFF;
									}
									else status = _AutoPlacementStatus.OFF;

									// With placement OFF, the anchor comes from the title's
									// alignments: horizontally from the margins and lmtct,
									// vertically from the axis segment, and then it is shifted by
									// the title's offset.
									if (status == _AutoPlacementStatus.OFF)
									{
										bool borded = sti.m_border.m_style == BorderType.Outer;
										float spew = (float)sti.m_border.m_dWidth;
										limw = sti.m_bLimitInsideGraphMargins;

										xlen = 0;
										ywid = 0;

										if (sti.m_enumHorizAlign == AlignmentHorizontal.Left)
										{
											// Left places the anchor one pixel in from the left
											// margin, plus the border width when the border style
											// is Outer.
											xlen = m_viewXY.m_iMarginLeft + 1;
											if (borded)
												xlen += spew;
											thorz = Alignment.Far;
										}
										else if (sti.m_enumHorizAlign == AlignmentHorizontal.Center)
										{
											// Center is the midpoint between the margins; for
											// example, margins 40 and 20 with lmtct 640 give (40 +
											// 640 - 20) / 2 = 330.
											xlen = (m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2;
											thorz = Alignment.Center;
										}
										else
										{
											// Right mirrors Left: one pixel inside the right
											// margin, less the border width when the border style
											// is Outer.
											xlen = lmtct - m_viewXY.m_iMarginRight - 1;
											if (borded)
												xlen -= spew;
											thorz = Alignment.Near;
										}

										// With segment top 50 and height 200, Top gives 50 plus
										// any Outer border width, Center gives (50 + 50 + 200) / 2
										// = 150, and Bottom gives 250 less any Outer border width.
										if (sti.m_enumVertAlign == AlignmentVertical.Top)
										{
											ywid = czgui;
											if (borded)
												ywid += spew;
											tiver = Alignment.Far;
										}
										else if (sti.m_enumVertAlign == AlignmentVertical.Center)
										{
											// For Center, ywid is left unchanged when the series
											// is a PolygonSeries and the horizontal alignment is
											// Center.
											if (!(ser is PolygonSeries) || sti.m_enumHorizAlign != AlignmentHorizontal.Center)
												ywid = (float)(czgui + czgui + tsnli) / 2;
											tiver = Alignment.Center;
										}
										else
										{
											ywid = czgui + tsnli;
											if (borded)
												ywid -= spew;
											tiver = Alignment.Near;
										}
										// The offsets are added after the alignment point and
										// border adjustment, so they move the title relative to
										// that point.
										xlen += sti.m_offset.m_iX;
										ywid += sti.m_offset.m_iY;
										tpf = new PointFloat(xlen, ywid);
									}

								}
								else if (ser is PolygonSeries)
								{
									// PolygonSeries titles get a mode but no list choice and no
									// alignment-based position. Setting polygon keeps them out of
									// the TitleRect update and out of the drawing lists further
									// down.
									polygon = true;
									status = _AutoPlacementStatus.NORM;

									PolygonSeriesTitle
										pst = (ser as PolygonSeries).m_title;
									if (pst.m_bVisible == false)
										continue;

									sert = pst;
									if (pst.UsesManualPosition)
										status = _AutoPlacementStatus.NORMAUTO;
									else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (pst.m_bAutoPlacement)
										{
											if (pst.m_bLockAutoPosition)
												status = _AutoPlacementStatus.LOCKED;
											else status = _AutoPlacementStatus.ON;
										}
										else status = _AutoPlacementStatus.OFF;
									}
									else status = _AutoPlacementStatus.OFF;
								}
								else if (ser is ConstantLine)
								{
									// ConstantLine titles follow the same list choice and mode
									// rules, but the Y anchor is the line's own value on its Y
									// axis rather than the segment's top, middle or bottom.
									ConstantLine
										cl = ser as ConstantLine;

									SeriesTitle
										sti = cl.m_title;
									if (sti.m_bVisible == false)
										continue;

									if (ser.m_bLimitYToStackSegment)
									{
										m2 = m;
									}
									else if (sti.m_bLimitInsideGraphMargins)
									{
										m2 = ta;
									}
									else m2 = ltd;

									sert = sti;
									limw = sti.m_bLimitInsideGraphMargins;
									if (sti.UsesManualPosition)
										status = _AutoPlacementStatus.NORMAUTO;
									else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (sti.m_bAutoPlacement)
										{
											if (sti.m_bLockAutoPosition)
												status = _AutoPlacementStatus.LOCKED;
											else status = _AutoPlacementStatus.ON;
										}
										else status = _AutoPlacementStatus.OFF;
									}
									else status = _AutoPlacementStatus.OFF;

									if (status == _AutoPlacementStatus.OFF)
									{
										if (sti.m_enumHorizAlign == AlignmentHorizontal.Left)
										{
											xlen = m_viewXY.m_iMarginLeft + 1;
											if (sti.m_border.m_style == BorderType.Outer)
												xlen += (float)sti.m_border.m_dWidth;
											thorz = Alignment.Far;
										}
										else if (sti.m_enumHorizAlign == AlignmentHorizontal.Center)
										{
											xlen = (m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2;
											thorz = Alignment.Center;
										}
										else
										{
											xlen = lmtct - m_viewXY.m_iMarginRight - 1;
											if (sti.m_border.m_style == BorderType.Outer)
												xlen -= (float)sti.m_border.m_dWidth;
											thorz = Alignment.Near;
										}

										// ValueToSegmentCoordinate maps m_dValue into the segment
										// given by czgui and tsnli, and MathRoutines.RealArrondi
										// rounds the result.
										ywid = (float)MathRoutines.RealArrondi(cl.AssignedAxisY.ValueToSegmentCoordinate(cl.m_dValue, czgui, tsnli));

										// Here Top maps to Alignment.Near and Bottom to Far, the
										// reverse of the mapping used for the other series types.
										// An Outer border width moves the anchor down for Top and
										// up for Bottom.
										if (sti.m_enumVertAlign == AlignmentVertical.Top)
										{
											tiver = Alignment.Near;
											if (sti.m_border.m_style == BorderType.Outer)
												ywid += (float)sti.m_border.m_dWidth;
										}
										else if (sti.m_enumVertAlign == AlignmentVertical.Center)
										{
											tiver = Alignment.Center;
										}
										else
										{
											tiver = Alignment.Far;
											if (sti.m_border.m_style == BorderType.Outer)
												ywid -= (float)sti.m_border.m_dWidth;
										}

										// When the line is limited to its stack segment, a title
										// whose Y lies more than half its text height outside the
										// segment is skipped. With top 50, height 200 and text
										// height 20, d is 10, so ywid must lie between 40 and 260.
										if (cl.m_bLimitYToStackSegment)
										{
											TextProperties cvertd = sert.RenderTextProperties;
											// The text is measured only while MeasuredTextRect is
											// Empty, and the result is cached on the title.
											if (sert.MeasuredTextRect == RectangleRD.Empty)
												sert.MeasuredTextRect = lmtgt(sert.m_strTitleText, cvertd);

											float d = (float)sert.MeasuredTextRect.Height / 2;
											if (ywid < czgui - d || czgui + tsnli + d < ywid)
												continue;
										}

										xlen += sti.m_offset.m_iX;
										ywid += sti.m_offset.m_iY;
										tpf = new PointFloat(xlen, ywid);
									}

								}
								else if (ser is Band)
								{
									// Band is handled like PolygonSeries: polygon is set, so the
									// title is neither stored in TitleRect nor drawn here, and
									// only the mode is decided.
									polygon = true;

									Band
										b = (ser as Band);

									SeriesTitle
										sti = b.m_title;

									if (sti.m_bVisible == false)
										continue;

									sert = sti;
									if (sti.UsesManualPosition)
										status = _AutoPlacementStatus.NORMAUTO;
									else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (sti.m_bAutoPlacement)
										{
											if (sti.m_bLockAutoPosition)
												status = _AutoPlacementStatus.LOCKED;
											else status = _AutoPlacementStatus.ON;
										}
										else status = _AutoPlacementStatus.OFF;
									}
									else status = _AutoPlacementStatus.OFF;
								}

								// Every branch above either sets sert to a visible title or skips
								// the series, so sert is still null only for a series type that no
								// branch matched.
								if (sert != null && sert.m_bVisible)
								{
									// A manually positioned title is removed from the
									// auto-positioned lists, together with its series' markers,
									// line points or blocks, so that it is no longer among the
									// auto-positioned items.
									if (status == _AutoPlacementStatus.NORMAUTO && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										m_viewXY.m_autoLabelLocator.RemoveSeriesTitleFromAutoPositionedTitleLists(sert);
										if (ser is PointLineSeriesBase)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedPointLineSeriesMarkers(ser as PointLineSeriesBase);
										else if (ser is LineCollection)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedLinePositionsPoints(ser as LineCollection);
										else if (ser is BlockSeriesBase)
											m_viewXY.m_autoLabelLocator.RemoveAutoPositionedBlockSeriesBlocks(ser as BlockSeriesBase);
									}

									sertf = sert.RenderTextProperties;
									if (sert.MeasuredTextRect == RectangleRD.Empty)
										sert.MeasuredTextRect = lmtgt(sert.m_strTitleText, sertf);

									// When a rectangle from the last pass exists, TitleRect starts
									// from it before GetTitlePosition or the later TitleRect
									// update runs.
									if (sert.LastTitleRect != RectangleRD.Empty)
										sert.TitleRect = sert.LastTitleRect;

									if (status == _AutoPlacementStatus.NORMAUTO)
									{
										// GetTitlePosition also updates tiver and thorz through
										// their ref parameters.
										tpf = GetTitlePosition(sert, ref tiver, ref thorz);
									}
									else if (status == _AutoPlacementStatus.LOCKED)
									{
										// A locked title is placed at its stored value position,
										// converted through the assigned X axis and the Y segment
										// and truncated to whole pixels, and it is anchored at its
										// centre.
										tpf.X = (int)ser.AssignedAxisX.ValueToCoordinate(sert.LockedValuePosition.ValueX, false, null);
										tpf.Y = (int)ser.AssignedAxisY.ValueToSegmentCoordinate(sert.LockedValuePosition.ValueY, czgui, tsnli);
										thorz = Alignment.Center;
										tiver = Alignment.Center;
									}

									// The anchors are cast from Alignment to TextAnchor, and
									// MeasuredTextRect is passed by ref.
									gr = new TextRenderItem(ser,
										sert,
										sert.m_strTitleText,
										new PointFloat(tpf.X, tpf.Y),
										sertf,
										sert.RenderTextColor,
										(TextAnchor)thorz,
										(TextAnchor)tiver,
										sert.m_dAngle,
										ref sert.MeasuredTextRect,
										false);
									// rectt has the measured size and is centred on the item's
									// text centre; for example, centre (100, 60) and size 80 × 20
									// give left 60 and top 50.
									PointFloat ptt = GetTextCenter(gr, lmtgt);
									RectangleRD rectt = new RectangleRD(
										ptt.X - (float)sert.MeasuredTextRect.Width / 2,
										ptt.Y - (float)sert.MeasuredTextRect.Height / 2,
										(float)sert.MeasuredTextRect.Width,
										(float)sert.MeasuredTextRect.Height);

									// Non-polygon titles store the rectangle truncated to integers
									// and keep it as LastTitleRect for the next pass, while
									// polygon and band titles keep the TitleRect they already had.
									if (!polygon)
									{
										sert.TitleRect = new RectangleRD(
											(float)(int)rectt.Left,
											(float)(int)rectt.Top,
											(float)(int)rectt.Width,
											(float)(int)rectt.Height);
										sert.LastTitleRect = sert.TitleRect;
									}

									// drawing
									RectangleRD iur;
									// ON titles and polygon or band titles get no item here, so gr
									// becomes null and nothing is queued or registered for them.
									if (!polygon && status != _AutoPlacementStatus.ON)
									{
										m_rd.GetClipRect();
										// iur spans the graph area's width across the current axis
										// segment. A stack-limited series passes it with limiting
										// forced to true, and others pass the whole graph area
										// with the title's own limw.
										iur = new RectangleRD(m_viewXY.GraphArea.X, czgui, m_viewXY.GraphArea.Width, tsnli);

										if (ser.m_bLimitYToStackSegment)
											calc_drawtitle(
											 rectt,
											 new PointFloat(0.5f, 0.5f),
											 sert.m_fill,
											 true,
											 iur,
											 sert.m_dAngle,
											 sert.m_border.m_style,
											 (float)sert.m_border.m_dWidth,
											 sert.m_border.LightColor,
											 sert.m_border.DarkColor,
											 false,
											 false
											 );
										else calc_drawtitle(
										 rectt,
										 new PointFloat(0.5f, 0.5f),
										 sert.m_fill,
										 limw,
										 m_viewXY.GraphArea,
										 sert.m_dAngle,
										 sert.m_border.m_style,
										 (float)sert.m_border.m_dWidth,
										 sert.m_border.LightColor,
										 sert.m_border.DarkColor,
										 false,
										 false
										 );

										// The highlighted title gets the highlight colour only
										// when its m_mouseHighlight is not None.
										if (sert == m_viewXY.MouseTracker.HighlightedObject && sert.m_mouseHighlight != MouseHighlight.None)
											gr.TextColor = GetHighlightColor(sert);

										// The shadow items go into the list ahead of the text item
										// itself.
										m2.AddRange(sert.m_shadow.CreateShadowItems(gr));

										m2.Add(gr);
									}
									else gr = null;
									// end drawing

									_AutoPlacementData
										autoplacdt = null;

									// limru copies TitleRect because the TextRenderItem
									// constructor takes the rectangle by ref.
									RectangleRD
										limru = new RectangleRD(sert.TitleRect.X, sert.TitleRect.Y, sert.TitleRect.Width, sert.TitleRect.Height);

									if (ser is PointLineSeriesBase ||
										ser is BarSeries ||
										ser is StockSeries ||
										ser is IntensitySeriesBase ||
										ser is LineCollection ||
										ser is BlockSeriesBase)
									{
										SeriesTitle
											sti = null;
										if (ser is PointLineSeriesBase)
											sti = (ser as PointLineSeriesBase).m_title;
										else if (ser is BarSeries)
											sti = (ser as BarSeries).m_title;
										else if (ser is StockSeries)
											sti = (ser as StockSeries).m_title;
										else if (ser is IntensitySeriesBase)
											sti = (ser as IntensitySeriesBase).m_title;
										else if (ser is LineCollection)
											sti = (ser as LineCollection).m_title;
										else if (ser is BlockSeriesBase)
											sti = (ser as BlockSeriesBase).m_title;

										// For ON and LOCKED titles, the auto placement data is
										// created once with a centred item and refreshed on later
										// passes from the title's current colour, angle, font,
										// owner and text.
										if (status == _AutoPlacementStatus.ON || status == _AutoPlacementStatus.LOCKED)
										{
											if (sti.AutoPlacementData == null)
												sti.AutoPlacementData = new _AutoPlacementData(
													new TextRenderItem(ser,
														sti,
													 sti.m_strTitleText,
													 new PointFloat(),
													 sertf,
													 sti.RenderTextColor,
													 TextAnchor.Center,
													 TextAnchor.Center,
													 sti.m_dAngle,
													 ref limru,
													 false));
											else
											{
												sti.AutoPlacementData.Item.TextColor = sti.RenderTextColor;
												sti.AutoPlacementData.Item.Angle = sti.m_dAngle;
												sti.AutoPlacementData.Item.Font = sertf;
												sti.AutoPlacementData.Item.Owner = ser;
												sti.AutoPlacementData.Item.Text = sti.m_strTitleText;
												sti.AutoPlacementData.Item.Title = sti;

												// Unless the position is locked, Position is reset
												// to NaN and PlacementCell to null, which clears any
												// earlier placement.
												if (!sti.m_bLockAutoPosition)
												{
													sti.AutoPlacementData.Position = new PointDouble2D(double.NaN, double.NaN);
													sti.AutoPlacementData.PlacementCell = null;
												}

											}

											autoplacdt = sti.AutoPlacementData;
										}
									}
									else if (ser is ConstantLine)
									{
										// ConstantLine titles go through the same
										// create-or-refresh of auto placement data as the six
										// shared series types.
										SeriesTitle
											sti = (ser as ConstantLine).m_title;

										if (status == _AutoPlacementStatus.ON || status == _AutoPlacementStatus.LOCKED)
										{
											if (sti.AutoPlacementData == null)
												sti.AutoPlacementData = new _AutoPlacementData(
													new TextRenderItem(ser,
														sti,
													 sti.m_strTitleText,
													 new PointFloat(),
													 sertf,
													 sti.RenderTextColor,
													 TextAnchor.Center,
													 TextAnchor.Center,
													 sti.m_dAngle,
													 ref limru,
													 false));
											else
											{
												sti.AutoPlacementData.Item.TextColor = sti.RenderTextColor;
												sti.AutoPlacementData.Item.Angle = sti.m_dAngle;
												sti.AutoPlacementData.Item.Font = sertf;
												sti.AutoPlacementData.Item.Owner = ser;
												sti.AutoPlacementData.Item.Text = sti.m_strTitleText;
												sti.AutoPlacementData.Item.Title = sti;

												if (!sti.m_bLockAutoPosition)
												{
													sti.AutoPlacementData.Position = new PointDouble2D(double.NaN, double.NaN);
													sti.AutoPlacementData.PlacementCell = null;
												}

											}

											autoplacdt = sti.AutoPlacementData;
										}
									}

									// ON titles only get their grid entry refreshed in the
									// locator, while other drawn titles are registered in the
									// locator's grids and recorded in m_listSeriesTitleItems.
									if (status == _AutoPlacementStatus.ON)
									{
										if (autoplacdt != null)
										{
											m_viewXY.m_autoLabelLocator.ForceGridUpdateOfItem(autoplacdt);
										}
									}
									else if (gr != null)
									{
										m_viewXY.m_autoLabelLocator.GetOrAddGridsIndex(gr);
										m_viewXY.m_listSeriesTitleItems.Add(gr);
									}
								}
							}
						}
					}
				}
			}

			// Titles in ltd are drawn in one call with the clip unchanged and then disposed.
			if (ltd.Count > 0)
			{
				m_rd.DrawTextItems(ltd, false);
				ltd.DisposeAllAndClear();
			}

			// Each item in m is drawn on its own, clipped to the segment of its series' Y axis;
			// the clip in force before is saved and restored afterwards.
			if (m.Count > 0)
			{
				RectangleRD
					iy1 = m_rd.GetClipRect();
				foreach (TextRenderItem y in m)
				{
					SeriesBaseXY
						sb = (y.Title as SeriesTitle).ParentNode as SeriesBaseXY;
					if (sb != null)
					{
						// Without an assigned Y axis, the clip starts at the top margin, and tyu
						// is lmtcs less both the top and bottom margins.
						float
							df = m_viewXY.m_iMarginTop,
							tyu = lmtcs - df - m_viewXY.m_iMarginBottom;
						if (sb.AssignedAxisY != null)
							sb.AssignedAxisY.GetGraphSegmentTopAndHeight(out df, out tyu);

						m_rd.SetClipRect(new RectangleRD(m_viewXY.GraphArea.X, df, m_viewXY.GraphArea.Width, tyu));
						m_rd.DrawTextItem(y);
					}
				}
				m_rd.SetClipRect(iy1);

				m.DisposeAllAndClear();
			}

			// Titles in ta are drawn clipped to the whole graph area, after which the earlier clip
			// is restored and the items are disposed.
			if (ta.Count > 0)
			{
				RectangleRD
					aiy = m_rd.GetClipRect();
				m_rd.SetClipRect(m_viewXY.GraphArea);

				m_rd.DrawTextItems(ta, false);

				m_rd.SetClipRect(aiy);

				ta.DisposeAllAndClear();
			}

		}
	}
}
