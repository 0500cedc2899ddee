/*
 * Draws every visible bar series bound to one X axis, working through the XY view's Y axes one at
 * a time. For each Y axis it collects the matching series and hands them to qbtyc, qbtxy and
 * qbtxx, which work out bar count, stacking values and zero levels. It then makes three passes
 * over those series: shadows, then fills with temporary highlight colours and gradient flips, then
 * value labels. Labels for any stacking mode other than Regular are queued in parallel lists and
 * drawn in a last pass, after every series of that Y axis is filled. The renderer clip is changed
 * often and restored to the clip captured on entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;

using System.Linq;
using System.ComponentModel.Design;


namespace ElvaRo.WinForms.Charting
{
	#region LightningChart

	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region BarManager

		/// <summary>
		/// Renders the bar series assigned to the given X axis, one Y axis at a time:
		/// shadows, fills with mouse highlighting, and value labels.
		/// </summary>
		private void qbuhe(ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphArea, bool resetBarRects, tcxab animation = null)
		{
			// Refilled for each Y axis by GetGraphSegmentTopAndHeight. Used for segment clipping,
			// qbuda calls and stack-segment label placement.
			float yieldTop = 0;
			float yieldHeight = 0;

			// The axis range is the default; a non-null animation replaces both ends with its own
			// values before any layout is done.
			double minimum = axisX.m_dMinimum;
			double maximum = axisX.m_dMaximum;
			if (animation != null)
			{
				minimum = animation.esqoj;
				maximum = animation.esqok;
			}
			// The clip in force on entry is kept so it can be put back after each series' shadows
			// and labels.
			ElvaRo.RenderingDefinitions.RectangleRD clip = m_rd.mcrjw();

			// A null Y axis list gives zero iterations, so nothing is drawn at all.
			int count = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
			for (int yAxisIndex = 0; yAxisIndex < count; yAxisIndex++)
			{
				ElvaRo.WinForms.Charting.Axes.AxisY yAxis = m_viewXY.m_listYAxes[yAxisIndex];

				// Form list of series, which have Y axis = current Y axis
				yAxis.GetGraphSegmentTopAndHeight(out yieldTop, out yieldHeight);

				// Holds the series that pass every check below for the current X and Y axis pair.
				// All three drawing passes walk this list in the same order.
				var ynAll = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();

				// Longest value array among the collected series. For example, series with 5 and 8
				// values give 8, which is passed to qbtyc as the bar count to plan for.
				int iMaxYValues = 0;

				// 1. Create list sr of bar series that have the Y axis = mySeriesY & X axis mySeriesX

				var iYAxisZero = yAxis.umqea(0, yieldTop, yieldHeight);

				{
					// A null bar series list is treated as empty.
					int numberOfSeries = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
					// Declared once for the whole series loop and passed by reference to fofqd. A
					// true value after that call keeps the series out of ynAll.
					bool yBrejo = false;
					for (int barSeriesIndex = 0; barSeriesIndex < numberOfSeries; barSeriesIndex++)
					{
						ElvaRo.WinForms.Charting.SeriesXY.BarSeries sr = m_viewXY.m_listBarSeries[barSeriesIndex];

						if (sr.m_bVisible)
						{
							// When fofpu reports false for this view, ysrit is run before the axis
							// checks below.
							if (!sr.fofpu(m_viewXY))
							{
								sr.ysrit(m_viewXY);
							}

							// A failing rovpr check throws instead of skipping the series, so one
							// misconfigured series stops rendering of all bars.
							if (!m_viewXY.rovpr(sr))
							{
								// Invalid X axis was assigned for series
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(46269), false);
							}

							// Only series whose nvjfz equals the X axis being drawn go on. Others
							// are left for calls made with their own X axis.
							if (sr.nvjfz == axisX)
							{
								// A second check, rovps, also throws ChartException on failure.
								if (!m_viewXY.rovps(sr))
								{
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(46328), false);
								}

								// Series on another Y axis are left for that axis' iteration. A
								// null value array excludes the series.
								if (sr.nvjga == yAxis && sr.m_aValues != null)
								{
									sr.fofqd(ref yBrejo);

									if (!yBrejo)
									{
										ynAll.Add(sr);

										// Dimensions have to be updated
										if (resetBarRects)
										{
											// With resetBarRects set, dmxud runs and the phitv and
											// phity lists are emptied, so they start over for this
											// render.
											sr.dmxud(graphArea);
											sr.nvjuu.phitv.Clear();
											sr.nvjuu.phity.Clear();
										}

										// We might have different number of Y values (just in case we get exception when cursor in ValueCrossHairAxis
										// Can occur when we have values in one series but not other series, this just sets necessary bar count
										int iTemp = (sr.m_aValues).Length;
										if (iTemp > iMaxYValues)
										{
											iMaxYValues = iTemp;
										}
									}
								}
							}
						}
					}
				}

				// qbtyc fills ynStackedAxisValuesAdded through the ref parameter and returns the
				// bar count. Both results feed qbtxy and qbtxx below.
				var ynStackedAxisValuesAdded = new List<tcwzk>(); ;
				int iCountBars = qbtyc(
					 ynAll, //LIST SERIES
					 iMaxYValues, //NUMBER OF VALUES IN SERIES 
					 ref ynStackedAxisValuesAdded, //LIST STACKED SERIES
					 minimum, maximum);

				// The stacked-value list built for this Y axis is stored on it as nvkvm.
				yAxis.nvkvm = ynStackedAxisValuesAdded;

				// Its result, together with iYAxisZero from umqea(0, ...), is passed to qbtxx with
				// the segment top and height.
				var iYAxisOldZeroNew = qbtxy(

					axisX,
					iCountBars, ynStackedAxisValuesAdded, animation);

				qbtxx(axisX,
					yieldTop, yieldHeight,
					yAxis, iYAxisOldZeroNew, iCountBars, iYAxisZero, ynStackedAxisValuesAdded);

				// Store the first and last tick to the axis
				yAxis.nvktv = null;
				// Both ends are cleared first. They are set to the first and last entries of the
				// stacked list only when iCountBars is positive, which relies on that list being
				// non-empty then.
				yAxis.nvktw = null;
				if (iCountBars > 0)
				{
					yAxis.nvktv = ynStackedAxisValuesAdded[0];
					yAxis.nvktw = ynStackedAxisValuesAdded[ynStackedAxisValuesAdded.Count - 1];
				}



				#region Render to buffers
				// 2. Create buffer objects for bar series
				float x1 = graphArea.Left;
				// x1..y2 are the graph bounds used for the shadow and label visibility tests
				// below.
				float x2 = graphArea.Right;
				float y1 = graphArea.Top;
				float y2 = graphArea.Bottom;

				// Layered is the default when there is no layout object. Only Stacked and
				// Segmented switch on clipping to the Y axis segment.
				YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}

				int countSeriesInList = ynAll.Count;
				// First pass: shadows for every collected series.
				for (int barSeriesCount = 0; barSeriesCount < countSeriesInList; barSeriesCount++)
				{
					ElvaRo.WinForms.Charting.SeriesXY.BarSeries ynSR = ynAll[barSeriesCount];

					// dmxud is called again for each series with the current graph area before its
					// rectangles are read.
					ynSR.dmxud(graphArea);

					tcwpc fillInfo = null;
					// A non-null nvkdy selects a masked drawing path. qbuda builds a buffer,
					// mcrgk/mcrim open the mask state, and the matching mcrid comes at the end of
					// this iteration.
					bool isPointerTypeDel = ynSR.nvkdy != null;

					if (isPointerTypeDel)
					{
						fillInfo = qbuda(ynSR, minimum, maximum, yieldTop, yieldHeight);

						m_rd.mcrgk(oapeu, 0);
						m_rd.mcrim(oapjc);
					}
					else
					{
						// Without nvkdy, any earlier nvkdz value is cleared.
						ynSR.nvkdz = null;
					}

					#region Shadows
					// Shadows
					if (ynSR.m_shadow.m_bVisible)
					{
						// Clip to the graph area while building the shadow buffer.
						m_rd.mcroc(graphArea);

						if (ynSR.nvjuu == null)
						{
							// This return leaves the whole method, so no later series, Y axis or
							// labels are drawn in this call.
							return;
						}

						// One shadow rectangle per bar rectangle, at the same index.
						ElvaRo.RenderingDefinitions.RectangleRD[] tempRectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD[ynSR.nvjuu.phitv.Count];
						{
							ElvaRo.RenderingDefinitions.RectangleRD bar_rect;
							for (int i = 0; i < ynSR.nvjuu.phitv.Count; i++)
							{
								bar_rect = ynSR.nvjuu.phitv[i];

								#region If the shadow would not display in provided rectangle, then skip it
								// Overlap test of the bar rectangle, stretched by the shadow
								// offset, against the graph area. Example: bar Left 100, Right
								// 120, offset X -5, graph x1 0, x2 110 gives max(115,120)=120 >= 0
								// and 110 >= min(100,95)=95, so the shadow is kept.
								if ((Math.Max(bar_rect.Right + ynSR.m_shadow.m_offset.m_iX, bar_rect.Right) >= x1 &&
									x2 >= Math.Min(bar_rect.Left, bar_rect.Left + ynSR.m_shadow.m_offset.m_iX)) &&
									(Math.Max(bar_rect.Bottom, bar_rect.Bottom + ynSR.m_shadow.m_offset.m_iY) >= y1 &&
									y2 >= Math.Min(bar_rect.Top, bar_rect.Top + ynSR.m_shadow.m_offset.m_iY)))
								{
									tempRectangleRD[i].X = bar_rect.X + ynSR.m_shadow.m_offset.m_iX;
									tempRectangleRD[i].Y = bar_rect.Y + ynSR.m_shadow.m_offset.m_iY;
									tempRectangleRD[i].Width = bar_rect.Width;
									tempRectangleRD[i].Height = bar_rect.Height;
								}
								else
								{
									// A hidden shadow keeps its default position and gets zero
									// width.
									tempRectangleRD[i].Width = 0;
								}
								#endregion
							}
						}

						// The previous shadow buffer is released before a new one replaces it on
						// the series.
						tcwpc.fdmrp(ynSR.nvjut);
						// Built with the shadow colour nvjes for all three colour arguments.
						ynSR.nvjut = m_rd.mcrmy(tempRectangleRD, ynSR.m_shadow.nvjes, ynSR.m_shadow.nvjes, tcwsx.kvung, 0f, ynSR.m_shadow.nvjes);

						// If the bars are limited to y axis segment, align them there
						if (ynSR.m_bLimitYToStackSegment &&
							(enumYAxesLayout == YAxesLayout.Stacked ||
							enumYAxesLayout == YAxesLayout.Segmented))
						{
							// The segment band of this Y axis is adjusted by jowis against
							// graphArea and used as the clip, so shadows stay inside their own
							// segment.
							ElvaRo.RenderingDefinitions.RectangleRD yChartGraphArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
							yChartGraphArea.jowis(graphArea);

							m_rd.mcroc(yChartGraphArea);

							if (isPointerTypeDel)
							{
								#region Fill mask color
								// For the masked path, a white rectangle over the clip area is
								// drawn with mcrim, then mcrgj is applied with fillInfo, and the
								// temporary buffer is released.
								tcwpc buf5 = m_rd.mcrmy(new ElvaRo.RenderingDefinitions.RectangleRD[] { yChartGraphArea },
									ElvaRo.RenderingDefinitions.ColorRD.White,
									ElvaRo.RenderingDefinitions.ColorRD.White,
									tcwsx.kvung,
									0f,
									ElvaRo.RenderingDefinitions.ColorRD.White
									);

								m_rd.mcrim(buf5);
								//draw here
								m_rd.mcrgj(fillInfo);

								tcwpc.fdmrp(buf5);
								#endregion
							}
						}
						else
						{
							m_rd.mcroc(graphArea);

							if (isPointerTypeDel)
							{
								#region Fill mask color
								tcwpc buf5 = m_rd.mcrmy(new ElvaRo.RenderingDefinitions.RectangleRD[] { graphArea },
									ElvaRo.RenderingDefinitions.ColorRD.White,
									ElvaRo.RenderingDefinitions.ColorRD.White,
									tcwsx.kvung,
									0f,
									ElvaRo.RenderingDefinitions.ColorRD.White
									);

								m_rd.mcrim(buf5);
								//draw here
								m_rd.mcrgj(fillInfo);

								tcwpc.fdmrp(buf5);
								#endregion
							}
						}
						// The shadow buffer is drawn under the chosen clip, then the entry clip is
						// restored.
						m_rd.mcrje(ynSR.nvjut);
						m_rd.mcroc(clip);
					}
					else
					{
						// With shadows turned off, the series' stored shadow buffer is released
						// and cleared.
						tcwpc.fdmrp(ynSR.nvjut);
						ynSR.nvjut = null;
					}
					#endregion

					if (isPointerTypeDel)
					{
						m_rd.mcrid();
					}
					// fillInfo is released after every series, including when it is null because
					// nvkdy was not set.
					tcwpc.fdmrp(fillInfo);
				}
				#endregion

				#region Bar fills, mouse highlighting
				// 3. add fill to ynAll

				// Temporary containers for title formatting
				List<List<tcwui>> allBarStringsLIST = new List<List<tcwui>>();
				List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> iv_BarSeriesListFORTITLE = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();
				List<ElvaRo.RenderingDefinitions.RectangleRD> re = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
				List<ElvaRo.RenderingDefinitions.RectangleRD> re2 = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
				List<bool> isStackBar = new List<bool>();

				// Second pass: bar fills and mouse highlighting.
				for (int barSeriesCount = 0; barSeriesCount < countSeriesInList; barSeriesCount++)
				{
					ElvaRo.WinForms.Charting.SeriesXY.BarSeries ynSR = ynAll[barSeriesCount];

					tcwpc fillInfo = null;
					bool bIsDataPointerTypeDelegate = ynSR.nvkdy != null;

					if (bIsDataPointerTypeDelegate)
					{
						fillInfo = qbuda(ynSR, minimum, maximum, yieldTop, yieldHeight);
					}
					else
					{
						ynSR.nvkdz = null;
					}



					#region Add fill
					// Zero bar rectangles skip all fill work, and the label loop below then runs
					// zero times too.
					var allBarsCount = ynSR.nvjuu.phitv.Count;
					if (0 < allBarsCount)
					{
						// The series fill colours, mask colour, gradient angle and type are saved
						// first. The highlight colours below are always mixed from these saved
						// values, and the saved colours are written back after drawing.
						bool isCursorOver = ynSR.IsHighlighted();

						#region temp colors, temp fill highlights
						ElvaRo.RenderingDefinitions.ColorRD tempFillgetter_Color1 = ynSR.m_fill.nvjes;
						ElvaRo.RenderingDefinitions.ColorRD tempFillgetter_Color2 = ynSR.m_fill.nvjew;
						ElvaRo.RenderingDefinitions.ColorRD tempFillgetter_bitmap_colorMask = ynSR.m_fill.m_bitmapFill.nvjef;

						double tempGradAngle = ynSR.m_fill.m_dGradientDirection;
						GradientFill tempFillgetter_enumType = ynSR.m_fill.m_enumGradientFillType;


						var highlight = ynSR.m_mouseHighlight;
						if (isCursorOver)
						{

							if (highlight == Highlight.Blink)
							{
								// oapcf goes up once for each highlighted Blink series on each
								// render.
								oapcf++;
							}

							ynSR.nvjge.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);

						}
						// nvjfa records whether the series was drawn highlighted this time.
						ynSR.nvjfa = isCursorOver;

						#endregion

						#region < FillStyle update bitmap (rezize and alpha) >
						// The bitmap image is refreshed through mcrhi, from nvjek and the image
						// alpha, when the style uses a bitmap, an image exists, and either the
						// stored nvjej is negative or mcrla returns true for it.
						if ((ynSR.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
							ynSR.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) &&
							ynSR.m_fill.m_bitmapFill.m_image != null &&
							(ynSR.m_fill.m_bitmapFill.nvjej < 0 || m_rd.mcrla(
																ynSR.m_fill.m_bitmapFill.nvjej
																)
																))
						{
							ynSR.m_fill.m_bitmapFill.nvjej = m_rd.mcrhi(
									ynSR.m_fill.m_bitmapFill.nvjek,
									ynSR.m_fill.m_bitmapFill.m_iImageAlpha
									);
						}
						#endregion


						// phitx is grown with copies from Fill.twyms until there is one fill per
						// bar. It is never shrunk here.
						while (ynSR.nvjuu.phitx.Count < allBarsCount)
						{
							ynSR.nvjuu.phitx.Add(Fill.twyms(ynSR.m_fill, true));
						}


						#region RepeatToRefresh
						// xblck is called on the nvjev and nvjex objects of every fill that has
						// them.
						foreach (Fill currentBarFill in ynSR.nvjuu.phitx)
						{

							if (currentBarFill.nvjev != null)
							{
								currentBarFill.nvjev.xblck();
							}
							if (currentBarFill.nvjex != null)
							{
								currentBarFill.nvjex.xblck();
							}
						}
						#endregion
						if (ynSR.nvjuu.phitx.Count > ynSR.nvjuu.phitv.Count)
						{
							for (int i = ynSR.nvjuu.phitv.Count; i < ynSR.nvjuu.phitx.Count; i++)
							{
								// Called with the current bar count and the surplus of fills. For
								// example, 5 bars and 7 fills give dmxue(5, 2).
								ynSR.dmxue(ynSR.nvjuu.phitv.Count, ynSR.nvjuu.phitx.Count - ynSR.nvjuu.phitv.Count);
							}
						}
						var fillCount = ynSR.nvjuu.phitx.Count;

						#region Highlight Stuff

						if (isCursorOver)
						{
							var highlightMouse = ynSR.m_mouseHighlight;
							// Blink mixes each saved colour with oapbn at 50 and Simple with the
							// default simple-highlight colour. Starting from the saved originals
							// keeps the tint from building up over repeated frames.
							if (highlightMouse == Highlight.Blink)
							{
								for (int ipaka = 0; ipaka < fillCount; ipaka++)
								{
									ynSR.nvjuu.phitx[ipaka].nvjes = tempFillgetter_Color1.vhurk(oapbn, 50);
									ynSR.nvjuu.phitx[ipaka].nvjew = tempFillgetter_Color2.vhurk(oapbn, 50);

									ynSR.nvjuu.phitx[ipaka].m_bitmapFill.nvjef = tempFillgetter_bitmap_colorMask.vhurk(oapbn, 50);
									ynSR.nvjuu.phitx[ipaka].m_enumGradientFillType = tempFillgetter_enumType;

								}
							}
							else if (highlightMouse == Highlight.Simple)
							{
								for (int ipaka = 0;
								ipaka < fillCount;
								ipaka++)
								{
									ynSR.nvjuu.phitx[ipaka].nvjes = tempFillgetter_Color1.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
									ynSR.nvjuu.phitx[ipaka].nvjew = tempFillgetter_Color2.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);

									ynSR.nvjuu.phitx[ipaka].m_bitmapFill.nvjef = tempFillgetter_bitmap_colorMask.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
									ynSR.nvjuu.phitx[ipaka].m_enumGradientFillType = tempFillgetter_enumType;
								}
							}

						}
						#endregion

						#region < TransformGradientAngle; fix for bar series gradient direction of negative bars >

						// Each fill's gradient direction is saved. For bars whose phitw value is
						// negative, the direction becomes 360 minus the series angle mod 360; for
						// example, 90 turns into 270. The saved values are restored after drawing,
						// and phitw must have at least as many entries as phitx.
						var tempListCount = ynSR.nvjuu.phitx.Count;
						List<double>? tempListDirections = null;
						if (0 < tempListCount)
						{
							tempListDirections = new List<double>(tempListCount);

							for (int i = 0; i < tempListCount; i++)
							{
								tempListDirections.Add(ynSR.nvjuu.phitx[i].m_dGradientDirection);
							}

							for (int y = 0; y < tempListCount; y++)
							{

								if (ynSR.nvjuu.phitw[y] < 0)
								{
									ynSR.nvjuu.phitx[y].m_dGradientDirection = 360 - tempGradAngle % 360;
								}

							}

						}
						#endregion


						#region Fill the bars with temp colors

						// Same segment clipping rule as the shadows. On the masked path, the bar
						// rectangles are drawn in white with the border width as the mask before
						// mcrgj applies fillInfo.
						if (ynSR.m_bLimitYToStackSegment &&
							(enumYAxesLayout == YAxesLayout.Stacked ||
							enumYAxesLayout == YAxesLayout.Segmented))
						{
							ElvaRo.RenderingDefinitions.RectangleRD yChartGraphArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
							yChartGraphArea.jowis(graphArea);
							m_rd.mcroc(yChartGraphArea);


							if (bIsDataPointerTypeDelegate)
							{
								m_rd.mcrgk(oapeu, 0);


								tcwpc buf6 = m_rd.mcrmy(
								ynSR.nvjuu.phitv.ToArray(),
								ElvaRo.RenderingDefinitions.ColorRD.White,
								ElvaRo.RenderingDefinitions.ColorRD.White,
								tcwsx.kvung,
								(float)ynSR.m_dBorderWidth,
								ElvaRo.RenderingDefinitions.ColorRD.White
								);


								m_rd.mcrim(buf6);
								m_rd.mcrgj(fillInfo);

								tcwpc.fdmrp(buf6);
							}
						}
						else
						{
							m_rd.mcroc(graphArea);
							if (bIsDataPointerTypeDelegate)
							{
								m_rd.mcrgk(oapeu, 0);

								tcwpc buf1 = m_rd.mcrmy(
									ynSR.nvjuu.phitv.ToArray(),
									ElvaRo.RenderingDefinitions.ColorRD.White,
									ElvaRo.RenderingDefinitions.ColorRD.White,
									tcwsx.kvung,
									(float)ynSR.m_dBorderWidth,
									ElvaRo.RenderingDefinitions.ColorRD.White
									);
								m_rd.mcrim(buf1);
								m_rd.mcrgj(fillInfo);
								tcwpc.fdmrp(buf1);
							}
						}

						#endregion

						#region Fill and border
						// qbugz draws the bar rectangles with their per-bar fills, the border
						// width, nvjge and the masked-path flag.
						qbugz(
							ynSR.nvjuu.phitv,
							ynSR.nvjuu.phitx,
							0,
							(float)ynSR.m_dBorderWidth,
							ynSR.nvjge,
							bIsDataPointerTypeDelegate
							);
						#endregion

						#region Temporary color remove
						// Closes the mask state opened by mcrgk above.
						if (bIsDataPointerTypeDelegate)
						{
							m_rd.mcrid();
						}

						if (tempListDirections != null)
						{
							for (int y = 0; y < tempListCount; y++)
							{
								ynSR.nvjuu.phitx[y].m_dGradientDirection = tempListDirections[y];
							}
						}

						// Only highlighted series had their colours changed, so only they need the
						// saved colours written back to the series fill and to every per-bar fill.
						if (isCursorOver)
						{
							ynSR.m_fill.nvjes = tempFillgetter_Color1;
							ynSR.m_fill.nvjew = tempFillgetter_Color2;

							for (int jj = 0;
								jj < fillCount;
								jj++)
							{
								ynSR.nvjuu.phitx[jj].nvjes = tempFillgetter_Color1;
								ynSR.nvjuu.phitx[jj].nvjew = tempFillgetter_Color2;

								ynSR.nvjuu.phitx[jj].m_bitmapFill.nvjef = tempFillgetter_bitmap_colorMask;
							}
						}
						#endregion

					}
					#endregion
					#region Release fill buffer
					tcwpc.fdmrp(fillInfo);
					#endregion

					// The clip is cleared before labels are placed. Each label then sets its own
					// clip.
					m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

					#region Draw title text

					// Third pass: value labels. phity maps a bar to its value index, and a
					// negative entry means the bar index itself is used.
					for (int barIndex = 0; barIndex < allBarsCount; barIndex++)
					{
						ElvaRo.RenderingDefinitions.RectangleRD ynBarCurrent = ynSR.nvjuu.phitv[barIndex];
						int indexOfBarValue = ynSR.nvjuu.phity[barIndex];

						if (indexOfBarValue < 0)
						{
							indexOfBarValue = barIndex;
						}

						// A label is drawn only when labels are visible and the value has
						// non-empty text.
						if (ynSR.m_labelStyle.m_bVisible &&
							ynSR.m_aValues[indexOfBarValue].Text != null &&
							ynSR.m_aValues[indexOfBarValue].Text.Length > 0)
						{
							tcwut textStyle = ynSR.m_labelStyle.nvjet;
							// The measured text box is cached on the value. It is measured again
							// through oapfv only when the cache is empty or was made with a
							// different style key, lckit.
							if (ynSR.m_aValues[indexOfBarValue].jxhbc == ElvaRo.RenderingDefinitions.RectangleRD.Empty ||
								ynSR.m_aValues[indexOfBarValue].jxhbd != textStyle.lckit)
							{
								ynSR.m_aValues[indexOfBarValue].jxhbc = oapfv.Invoke(ynSR.m_aValues[indexOfBarValue].Text, textStyle);
								ynSR.m_aValues[indexOfBarValue].jxhbd = textStyle.lckit;
							}

							ElvaRo.RenderingDefinitions.RectangleRD ynTextBox = ynSR.m_aValues[indexOfBarValue].jxhbc;
							double ynValue = ynSR.m_aValues[indexOfBarValue].Value;

							// For a rotated label, the box size is replaced by the extents that
							// mcrds returns for that angle.
							if (ynSR.m_labelStyle.m_dAngle % 360 != 0)
							{
								// If the title angle is altering, then we need to store the actual measured size here
								float Gleft, Gright, Gbottom, Gtop;

								float angleRadians = SharpDX.MathUtil.DegreesToRadians((float)ynSR.m_labelStyle.m_dAngle);
								ElvaRo.RenderingEngine.RenderingEngineBase.mcrds(ynTextBox.Width, ynTextBox.Height, angleRadians, out Gleft, out Gright, out Gbottom, out Gtop);

								ynTextBox.Width = Gleft - Gright;
								ynTextBox.Height = Gbottom - Gtop;
							}

							Alignment Halign = Alignment.Center;
							Alignment Valign = Alignment.Center;

							int xx = 0;
							float yy = 0;
							bool StackBar = false;
							bool DrawLater = false;

							// BarCenter anchors the label to the vertical middle of the bar.
							if (ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								yy = MathRoutines.RoundToInt(ynBarCurrent.Y + ynBarCurrent.Height / 2);
								Valign = Alignment.Center;
							}
							else
							{
								if ((ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop ||
									ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom))
								{
									bool BarPlaceTop = false;
									int dist = ynSR.m_labelStyle.m_iDistance;
									float OuterBarOffset = (float)ynSR.m_labelStyle.m_border.m_dWidth;

									// For Regular and Stack stacking, which edge is used depends
									// on the value's sign and on whether the axis is reversed. For
									// example, BarTop on a normal axis uses the top edge for
									// values of zero or more and the bottom edge for negative
									// values. Other stacking modes look only at the alignment and
									// the reversal.
									if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Regular ||
										m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
									{
										if (ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop &&
											!ynSR.nvjga.m_bReversed && 0 <= ynValue ||
											ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop &&
											ynSR.nvjga.m_bReversed &&
											ynValue < 0 ||
											ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom &&
											ynSR.nvjga.m_bReversed &&
											 0 <= ynValue ||
											ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom &&
											!ynSR.nvjga.m_bReversed &&
											ynValue < 0)
										{
											BarPlaceTop = true;
										}
										else
										{
											BarPlaceTop = false;
										}
									}
									else
									{
										if (ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop &&
											!ynSR.nvjga.m_bReversed ||
											ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom &&
											ynSR.nvjga.m_bReversed)
										{
											BarPlaceTop = true;
										}
										else
										{
											BarPlaceTop = false;
										}
									}

									// Every stacking mode other than Regular defers its BarTop and
									// BarBottom labels to the last pass.
									DrawLater = !(m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Regular);


									if (BarPlaceTop)
									{
										yy = MathRoutines.RoundToInt(ynBarCurrent.Y);
									}
									else
									{
										// At the bottom edge, the text height is subtracted when
										// the label is inside and added when outside. Distance and
										// border offset are negated so the shared code below moves
										// the other way. Example: Y 50, height 100, text 12,
										// inside, distance 4 gives 150-12=138, then 138+(-4)=134.
										yy = MathRoutines.RoundToInt(ynBarCurrent.Y + ynBarCurrent.Height);

										if (ynSR.m_labelStyle.m_bOutside == false)
										{
											yy -= ynTextBox.Height;
										}
										else
										{
											yy += ynTextBox.Height;
										}

										dist = -dist;
										OuterBarOffset = -OuterBarOffset;
									}

									// Outside labels are pushed away from the bar by the distance,
									// and by the border width for Outer borders. Inside labels are
									// pulled toward it.
									if (ynSR.m_labelStyle.m_bOutside)
									{
										Valign = Alignment.Near;
										yy -= dist;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy -= OuterBarOffset;
										}
									}
									else
									{
										Valign = Alignment.Far;
										yy += dist;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy += OuterBarOffset;
										}
									}
								}
								else if (ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
								{
									// Stack-segment alignments anchor to the top or bottom of this
									// Y axis segment rather than to the bar, and they mark the
									// label as StackBar.
									StackBar = true;
									yy = yieldTop;

									if (ynSR.m_labelStyle.m_bOutside)
									{
										Valign = Alignment.Near;
										yy -= ynSR.m_labelStyle.m_iDistance;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy -= (float)ynSR.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										Valign = Alignment.Far;
										yy += ynSR.m_labelStyle.m_iDistance;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy += (float)ynSR.m_labelStyle.m_border.m_dWidth;
										}
									}
								}
								else if (ynSR.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
								{
									StackBar = true;
									yy = yieldTop + yieldHeight;

									if (ynSR.m_labelStyle.m_bOutside)
									{
										Valign = Alignment.Far;
										yy += ynSR.m_labelStyle.m_iDistance;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy += (float)ynSR.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										Valign = Alignment.Near;
										yy -= ynSR.m_labelStyle.m_iDistance;

										if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
										{
											yy -= (float)ynSR.m_labelStyle.m_border.m_dWidth;
										}
									}
								}
							}

							// Horizontal anchor. Left and right edges move outward by distance and
							// border width when the label is outside and inward when it is inside.
							// Center ignores both.
							if (ynSR.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
							{
								xx = MathRoutines.RoundToInt(ynBarCurrent.X);
								if (ynSR.m_labelStyle.m_bOutside)
								{
									Halign = Alignment.Near;
									xx -= ynSR.m_labelStyle.m_iDistance;

									if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xx -= (int)ynSR.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									Halign = Alignment.Far;
									xx += ynSR.m_labelStyle.m_iDistance;

									if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xx += (int)ynSR.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (ynSR.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								xx = MathRoutines.RoundToInt(ynBarCurrent.X + ynBarCurrent.Width / 2);
								Halign = Alignment.Center;
							}
							else if (ynSR.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
							{
								xx = MathRoutines.RoundToInt(ynBarCurrent.X + ynBarCurrent.Width);
								if (ynSR.m_labelStyle.m_bOutside)
								{
									Halign = Alignment.Far;
									xx += ynSR.m_labelStyle.m_iDistance;

									if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xx += (int)ynSR.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									Halign = Alignment.Near;
									xx -= ynSR.m_labelStyle.m_iDistance;

									if (ynSR.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xx -= (int)ynSR.m_labelStyle.m_border.m_dWidth;
									}
								}
							}

							// The user offset is added after all alignment steps.
							xx += ynSR.m_labelStyle.m_offset.m_iX;
							yy += ynSR.m_labelStyle.m_offset.m_iY;

							ElvaRo.RenderingDefinitions.RectangleRD yLineFillBoxPrev = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

							// StackBar labels save the current clip and draw unclipped, because
							// they may sit outside the graph segment. The saved clip is restored
							// at the end of this label.
							if (StackBar)
							{
								yLineFillBoxPrev = m_rd.mcrjw();
								m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
							}
							else
							{
								m_rd.mcroc(graphArea);
							}

							List<tcwui> ytArray = new List<tcwui>();
							// Passed by reference to the tcwui constructor. Its width and height
							// after that call size the label rectangle.
							ElvaRo.RenderingDefinitions.RectangleRD yRectangleStackValues = ynSR.m_aValues[indexOfBarValue].jxhbc;

							tcwui ynMyStr = new tcwui(
								ynSR,
								null,
								ynSR.m_aValues[indexOfBarValue].Text,
								new ElvaRo.RenderingDefinitions.PointFloat(xx, yy),
								textStyle,
								ynSR.m_labelStyle.nvjes,
								(tcwsy)Halign,
								(tcwsy)Valign,
								ynSR.m_labelStyle.m_dAngle,
								ref yRectangleStackValues);

							//This is to make the title "aligned" best with the bar (into the center)
							ElvaRo.RenderingDefinitions.PointFloat ynTextBoxCenter = qbtxw(ynMyStr, oapfv);

							// qbtxw yields the label centre. The rectangle is centred on that
							// point.
							ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(
								ynTextBoxCenter.X - (yRectangleStackValues.Width / 2),
								ynTextBoxCenter.Y - (yRectangleStackValues.Height / 2),
								yRectangleStackValues.Width,
								yRectangleStackValues.Height);

							// Labels fully left or right of the graph, above 0 or below oapch are
							// skipped. Kept labels are re-anchored at their rectangle centre.
							if (!(titleRect.Right < x1 || x2 < titleRect.Left || titleRect.Bottom < 0 || oapch < titleRect.Top))
							{
								ynMyStr.fppvq.X = titleRect.X + titleRect.Width / 2;
								ynMyStr.fppvq.Y = titleRect.Y + titleRect.Height / 2;

								ynMyStr.fppvt = tcwsy.ucyji; // CenterAlign
								ynMyStr.fppvu = tcwsy.ucyji;

								// Deferred labels store their series, rectangle, saved clip and
								// StackBar flag at matching indices. allBarStringsLIST gets its
								// entry further down under the same condition, so all five lists
								// stay index-aligned for the last pass.
								if (DrawLater)
								{
									// Add to list
									iv_BarSeriesListFORTITLE.Add(ynSR);
									re.Add(titleRect);
									re2.Add(yLineFillBoxPrev);
									isStackBar.Add(StackBar);
								}
								else
								{
									// If the bars are limited to y axis segment, then align it there
									if (ynSR.m_bLimitYToStackSegment)
									{
										if (enumYAxesLayout == YAxesLayout.Stacked ||
											enumYAxesLayout == YAxesLayout.Segmented)
										{
											ElvaRo.RenderingDefinitions.RectangleRD Yclip = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
											m_rd.mcroc(Yclip);
										}
									}

									#region < DrawTitleClearBox >

									// qbuej draws the label background and border box. The last
									// argument is false here, while the deferred pass passes the
									// series' masked-path flag.
									qbuej(
										titleRect,
										new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),

										ynSR.m_labelStyle.m_fill,
										!ynSR.m_labelStyle.m_bOutside,
										m_viewXY.nvjlz,
										ynSR.m_labelStyle.m_dAngle,
										ynSR.m_labelStyle.m_border.m_style,
										(float)ynSR.m_labelStyle.m_border.m_dWidth,
										ynSR.m_labelStyle.m_border.nvjel,
										ynSR.m_labelStyle.m_border.nvjem,
										false
									);
									#endregion

								}

								// Shadow text from ufraw is added to the list ahead of the label
								// itself.
								if (ynSR.m_labelStyle.m_shadow != null)
								{
									ytArray.AddRange(ynSR.m_labelStyle.m_shadow.ufraw(ynMyStr));
								}

								ytArray.Add(ynMyStr);

								if (DrawLater)
								{
									allBarStringsLIST.Add(ytArray);
								}
								else
								{
									// If the bars are limited to y axis segment, then align it there
									if (ynSR.m_bLimitYToStackSegment &&
										(enumYAxesLayout == YAxesLayout.Stacked ||
										enumYAxesLayout == YAxesLayout.Segmented))
									{
										ElvaRo.RenderingDefinitions.RectangleRD yieQ = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
										yieQ.jowis(graphArea);
										m_rd.mcroc(yieQ);
									}
									else
									{
										// Outside labels with no segment limit draw with no clip,
										// so they can extend past the graph area.
										if (ynSR.m_labelStyle.m_bOutside)
										{
											m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
										}
									}

									#region < DrawText >
									// Immediate labels are drawn now, with the clip chosen above.
									m_rd.mcriv(ytArray, false);

									#endregion
								}


							}
							if (StackBar)
							{
								m_rd.mcroc(yLineFillBoxPrev);
							}
						}
					}

					// The entry clip is put back after each series' labels.
					m_rd.mcroc(clip);

				}
				#endregion
				#endregion

				#region CatchTextz
				//SECOND RUN FOR STACKED (IT DOESNT FETCH FOLLOWING BARS TO NEXT SEGMENT)
				//BECAUSE OF CURRENT STACK REALIZATION


				if (0 < iv_BarSeriesListFORTITLE.Count)
				{
					// Last pass over the deferred labels, in the order they were queued across all
					// series of this Y axis.
					int fetchSeriesCount = iv_BarSeriesListFORTITLE.Count;
					for (int i = 0; i < fetchSeriesCount; i++)
					{
						ElvaRo.WinForms.Charting.SeriesXY.BarSeries tempBarSeries = iv_BarSeriesListFORTITLE[i];
						ElvaRo.RenderingDefinitions.RectangleRD yTitle = re[i];

						List<tcwui> tempTextDrawInfo = allBarStringsLIST[i];

						bool tempBarIsStacked = isStackBar[i];

						ElvaRo.RenderingDefinitions.RectangleRD prevYLine = re2[i];

						tcwpc yoF = null;

						bool bIsSeriesDataPointerTypeDelegate = tempBarSeries.nvkdy != null;

						if (bIsSeriesDataPointerTypeDelegate)
						{
							// The masked path is set up again for the series with a fresh qbuda
							// buffer. That buffer is released once the clip is set, and mcrid
							// closes the path at the end of the iteration.
							yoF = qbuda(tempBarSeries, minimum, maximum, yieldTop, yieldHeight);

							m_rd.mcrgk(oapeu, 0);
							m_rd.mcrim(oapjc);
							m_rd.mcrgj(yoF);
						}
						else
						{
							tempBarSeries.nvkdz = null;
						}

						// If the bars are limited to y axis segment, then align it there
						if (tempBarSeries.m_bLimitYToStackSegment &&
							(enumYAxesLayout == YAxesLayout.Stacked ||
							enumYAxesLayout == YAxesLayout.Segmented))
						{
							ElvaRo.RenderingDefinitions.RectangleRD Yclip = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
							m_rd.mcroc(Yclip);
						}
						else
						{
							// Otherwise the clip saved when the label was queued is used; it is
							// Empty unless the label was a StackBar label.
							m_rd.mcroc(prevYLine);
						}
						tcwpc.fdmrp(yoF);
						#region < DrawTitleClearBox >

						qbuej(
							yTitle,
							new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
							tempBarSeries.m_labelStyle.m_fill,
							!tempBarSeries.m_labelStyle.m_bOutside,
							m_viewXY.nvjlz,
							tempBarSeries.m_labelStyle.m_dAngle,
							tempBarSeries.m_labelStyle.m_border.m_style,
							(float)tempBarSeries.m_labelStyle.m_border.m_dWidth,
							tempBarSeries.m_labelStyle.m_border.nvjel,
							tempBarSeries.m_labelStyle.m_border.nvjem,
							bIsSeriesDataPointerTypeDelegate
						);
						#endregion

						// If the bars are limited to y axis segment, then align it there
						if (tempBarSeries.m_bLimitYToStackSegment)
						{
							if (enumYAxesLayout == YAxesLayout.Stacked ||
								enumYAxesLayout == YAxesLayout.Segmented)
							{
								ElvaRo.RenderingDefinitions.RectangleRD yChartGraphArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, yieldTop, graphArea.Width, yieldHeight);
								yChartGraphArea.jowis(graphArea);
								m_rd.mcroc(yChartGraphArea);
							}
						}
						#region < DrawText >
						// Draws the queued shadow and label strings for this entry.
						m_rd.mcriv(tempTextDrawInfo, false);
						#endregion

						if (tempBarIsStacked)
						{
							m_rd.mcroc(prevYLine);
						}
						if (bIsSeriesDataPointerTypeDelegate)
						{
							m_rd.mcrid();
						}

					}
				}
				#endregion
			}

		}


		#endregion
	}

	#endregion
}
