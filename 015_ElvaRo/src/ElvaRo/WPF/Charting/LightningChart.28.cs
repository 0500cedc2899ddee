/*
 * Draws the visible bar series bound to one X axis, one Y axis at a time, onto the m_rdGDI surface
 * after painting a white background. For each Y axis it gathers the matching series, lays them out
 * into groups with PrepareBarSeriesGrouping, CalculateBarLayoutPositions and DrawSeriesBarsLayout,
 * which fill each series' rectangle list. It then draws the shadows, the bar fills and the value
 * labels, in that order and optionally sorted by Z index. Labels of stacked bars are queued and
 * drawn after all bars of that Y axis. Clip rectangles are saved and restored around each stage,
 * and highlight colors overwrite the per-bar fills only for the duration of the fill draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Frame = System.Windows.Controls.Frame;
using Size = System.Windows.Size;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Line = System.Windows.Shapes.Line;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;

namespace ElvaRo.WPF.Charting
{
	#region public class LightningChart

	/// <summary>
	///		<para> 
	///		Chart control.
	///		</para>
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// When maxAxisXBounds is given, its bounds replace the left margin and the rbixd right
		/// limit in the label range test.
		/// </summary>
		private void DrawBarCharts(AxisX axisX, RectangleRD graphRectangle, AxisXBounds maxAxisXBounds = null)
		{
			// Starting value only; each Y axis pass overwrites it through
			// GetGraphSegmentTopAndHeight before it is read.
			float top = graphRectangle.Top;

			// Paints a white rectangle at the origin, rbixd wide and rbixc high, with zero-width
			// borders, before any bar is drawn.
			m_rdGDI.DrawRectangle(new RectangleRD(0f, 0f, rbixd, rbixc),
				0d,
				ColorRD.White,
				ColorRD.White, 0d);

			// Layered is the default when no axis layout object exists; the layout decides whether
			// shadows, bars and labels are clipped to their own Y segment.
			YAxesLayout yaxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				yaxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

			// A null axis list counts as zero axes, so only the background is drawn.
			int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;

			// zLibrary is true for any non-hardware device and only changes the order in which the
			// clip rectangle and clip area are applied.
			bool zLibrary = rbjfw.DeviceType != RenderDeviceType.Hardware;
			for (int yAxisIndex = 0; yAxisIndex < yAxisCount; yAxisIndex++)
			{
				AxisY yAxis = m_viewXY.m_listYAxes[yAxisIndex];
				// Holds only the series of this Y axis, because a series is selected when its
				// m_axisY is this axis.
				List<BarSeries> selectedBarSeries = new List<BarSeries>();
				float graphSegmentHeight;
				yAxis.GetGraphSegmentTopAndHeight(out top, out graphSegmentHeight);
				// The longest m_aValues among the selected series, e.g. series with 5 and 8 values
				// give 8, which is passed to the grouping step.
				int maxValueCount = 0;
				// Pixel coordinate of X value 0, handed to DrawSeriesBarsLayout.
				float xAxisAbsZeroCoord = axisX.ValueToCoord(0, true);
				bool visibleBarsAreLessThanSpecified = false;
				int barSeriesCount = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
				for (int iSeriesIndex = 0; iSeriesIndex < barSeriesCount; iSeriesIndex++)
				{
					BarSeries series = m_viewXY.m_listBarSeries[iSeriesIndex];
					if (series.m_bVisible)
					{
						series?.UpdateGraphStyleSegmentIfNeeded(m_viewXY);
						// The X index check runs before the axis comparison, so a visible series
						// with a bad X index throws even while another Y axis is being drawn.
						if (m_viewXY.AxisXIndexExists(series) == false)
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
								"AxisXIndex with " + series.m_axisXIndex +
								" value is out of range. Series is not visible.", false);
						if (series.m_axisX == axisX)
						{
							if (m_viewXY.AxisYIndexExists(series) == false)
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
									"AxisYIndex with " + series.m_axisYIndex +
									" value is out of range. Series is not visible.", false);
							if (series.m_axisY == yAxis)
							{
								// The flag is passed by ref and is not reset inside this loop, so
								// once it turns true, later matching series in this Y axis pass
								// are not selected either.
								series.CheckSeriesOnView(ref visibleBarsAreLessThanSpecified);
								if (visibleBarsAreLessThanSpecified == false)
								{
									// Rectangles from the previous draw are cleared so the layout
									// step refills them from scratch.
									series.m_BarSeriesDrawData.m_rectangles.Clear();
									selectedBarSeries.Add(series);

									int valueCount = series.m_aValues.Length;
									if (valueCount > maxValueCount)
										maxValueCount = valueCount;
								}
							}
						}
					}
				}

				// prepare grouping (calculate bars layout)
				List<BarGroupInfo> groupsInfos = new List<BarGroupInfo>();
				// Returns the group count and fills groupsInfos; zero groups skips layout and bar
				// positioning entirely.
				int groupCount = PrepareBarSeriesGrouping(selectedBarSeries, maxValueCount, ref groupsInfos);
				// clear visible x axis indices
				axisX.m_iIndexMinVisible = null;
				axisX.m_iIndexMaxVisible = null;

				if (groupCount > 0)
				{
					yAxis.m_groupParameters = groupsInfos;
					// barLeft is rbixc minus the bottom margin; CalculateBarLayoutPositions
					// returns the barBottom that DrawSeriesBarsLayout uses.
					int barLeft = rbixc - m_viewXY.m_iMarginBottom;
					int barBottom = CalculateBarLayoutPositions(yAxis, groupCount, groupsInfos, barLeft);
					DrawSeriesBarsLayout(axisX, yAxis, groupCount, xAxisAbsZeroCoord, groupsInfos, barBottom, maxAxisXBounds);
					// Stores the first and last group entries as the visible index range of the X
					// axis.
					axisX.m_iIndexMinVisible = groupsInfos[0];
					axisX.m_iIndexMaxVisible = groupsInfos[groupsInfos.Count - 1];
				}

				// Cached edges used by the shadow culling and the label range test.
				float graphRectLeft = graphRectangle.Left;
				float graphRectRight = graphRectangle.Right;
				float graphRectTop = graphRectangle.Top;
				float graphRectBottom = graphRectangle.Bottom;

				// Draw shadows
				foreach (BarSeries series in (m_viewXY.m_bApplyZIndex ? selectedBarSeries.OrderBy(s => s.m_iZIndex).ToList() : selectedBarSeries))
				{
					int seriesRectangleCount = series.m_BarSeriesDrawData.m_rectangles.Count;
					// Refreshes top and graphSegmentHeight for this series; both feed the clip
					// area and the segment limit rectangle.
					series.m_axisY.GetGraphSegmentTopAndHeight(out top, out graphSegmentHeight);

					ClipArea clipArea = null;
					// A clip area is built only for series that define clip areas.
					if (series.m_aClipAreas != null)
						clipArea = ClipSeriesWithAxisY(series, axisX.m_dMinimum, axisX.m_dMaximum, top, graphSegmentHeight);

					if (series.m_shadow.m_bVisible)
					{
						//store clip data
						RectangleRD clBackup = m_rdGDI.GetClipRect();
						RectangleRD[] shadowRects = new RectangleRD[seriesRectangleCount];
						RectangleRD rect;
						for (int count = 0; count < seriesRectangleCount; count++)
						{
							rect = series.m_BarSeriesDrawData.m_rectangles[count];
							float offsetX = series.m_shadow.m_offset.m_iX;
							float offsetY = series.m_shadow.m_offset.m_iY;
							// A shadow is kept when the span covering both the bar and its offset
							// copy overlaps the graph rectangle; e.g. bar Right 95, offsetX 10,
							// graph Left 100: Max(105, 95) = 105 >= 100, so it passes that test.
							if (Math.Max(rect.Right + offsetX, rect.Right) >= graphRectLeft &&
								Math.Min(rect.Left, rect.Left + offsetX) <= graphRectRight
								&& Math.Max(rect.Bottom, rect.Bottom + offsetY) >= graphRectTop
								&& Math.Min(rect.Top, rect.Top + offsetY) <= graphRectBottom)
							{
								shadowRects[count].X = rect.X + offsetX;
								shadowRects[count].Y = rect.Y + offsetY;
								shadowRects[count].Width = rect.Width;
								shadowRects[count].Height = rect.Height;
							}
							else
								shadowRects[count].Width = 0f;
						}

						// The shadow color is used for both fill and border with a solid fill; the
						// returned areas are drawn only after clipping is set up.
						var shAreaSeries = m_rdGDI.DrawRectangles(shadowRects, series.m_shadow.m_color, series.m_shadow.m_color, GradientFillRD.Solid, 0f, series.m_shadow.m_color);

						RectangleRD limitRect;

						// Shadows are limited to the segment only in Stacked layout, while bars
						// and labels also accept Segmented.
						if (series.m_bLimitYToStackSegment && yaxesLayout == YAxesLayout.Stacked)
						{
							limitRect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
							limitRect.CopyClippingOf(graphRectangle);
						}
						else
							limitRect = graphRectangle;

						// Non-hardware devices set the clip rectangle before the clip area;
						// hardware devices set it after.
						if (zLibrary)
							m_rdGDI.SetClipRect(limitRect);

						//clipping
						if (clipArea != null)
						{
							m_rdGDI.SetClipArea(clipArea);
							m_rdGDI.ResetClipArea();
						}

						if (zLibrary == false)
							m_rdGDI.SetClipRect(limitRect);

						m_rdGDI.DrawAreas(shAreaSeries, true);

						// Restore clip areas
						m_rdGDI.SetClipRect(clBackup);
					}
					else
					{
						// A series without a visible shadow drops its cached shadow graphics.
						series.m_cachedBarSeriesShadowGraphics = null;
					}
				}

				// Five parallel lists, one entry per deferred label: index i in each list belongs
				// to the same label, so they are appended together in the same branch.
				var deferredLabelInfos = new List<List<AreaInfo>>();
				var deferredLabelSeries = new List<BarSeries>();
				var deferredLabelRects = new List<RectangleRD>();
				var deferredClipBackups = new List<RectangleRD>();
				var deferredExactPositioning = new List<bool>();

				// Draw series
				foreach (BarSeries series in (m_viewXY.m_bApplyZIndex ? selectedBarSeries.OrderBy(s => s.m_iZIndex).ToList() : selectedBarSeries))
				{
					float seriesTop;
					series.m_axisY.GetGraphSegmentTopAndHeight(out seriesTop, out graphSegmentHeight);

					//clipping
					ClipArea clipArea = null;
					if (series.m_aClipAreas != null)
					{
						clipArea = ClipSeriesWithAxisY(series, axisX.m_dMinimum, axisX.m_dMaximum, seriesTop, graphSegmentHeight);
					}
					// Restored after this series' labels, undoing the clips set for bars and
					// labels.
					var tbackup = m_rdGDI.GetClipRect();
					// The highlight state is computed once and recorded on the series for the fill
					// and restore steps below.
					bool highLighted = series.IsHighlighted();
					if (highLighted)
					{
						series.m_highLightColor.ChangeBrightnessRelative(ColorRD.Black, 50d);
					}
					series.m_bIsSeriesCurrentlyHighlighted = highLighted;
					int seriesRectangleCount = series.m_BarSeriesDrawData.m_rectangles.Count;

					if (seriesRectangleCount > 0)
					{
						//ensure there are enough bar fills
						while (series.m_BarSeriesDrawData.m_fills.Count < seriesRectangleCount)
						{
							series.m_BarSeriesDrawData.m_fills.Add(Fill.CloneWithoutGradientStops(series.m_fill, true));
						}

						// When there are more fills than rectangles, the surplus from the
						// rectangle count onward is removed through RemoveRectangles.
						if (series.m_BarSeriesDrawData.m_fills.Count > series.m_BarSeriesDrawData.m_rectangles.Count)
						{
							for (int i = series.m_BarSeriesDrawData.m_rectangles.Count; i < series.m_BarSeriesDrawData.m_fills.Count; i++)
							{
								series.RemoveRectangles(series.m_BarSeriesDrawData.m_rectangles.Count, series.m_BarSeriesDrawData.m_fills.Count - series.m_BarSeriesDrawData.m_rectangles.Count);
							}
						}

						// bCount is the fill count after trimming and bounds the highlight and
						// restore loops.
						int bCount = series.m_BarSeriesDrawData.m_fills.Count;

						// Original colors and gradient type are kept so the per-bar fills can be
						// reset after the highlighted draw.
						ColorRD backupStartColor = series.m_fill.m_color;
						ColorRD backupEndColor = series.m_fill.m_endColor;
						ColorRD backupBitmapFill = series.m_fill.m_bitmapFill.m_color;
						GradientFill oldgf = series.m_fill.m_enumGradientFillType;

						// Highlight
						if (highLighted)
						{
							// Blink increments rbixa and shifts the colors 50 toward rbiwi; Simple
							// shifts them 50 toward DefaultColors.SimpleHighlightGradient.
							if (series.m_mouseHighlight == Highlight.Blink)
							{
								rbixa++;
								for (int i = 0; i < bCount; i++)
								{
									series.m_BarSeriesDrawData.m_fills[i].m_color = backupStartColor.ChangeBrightnessRelative(rbiwi, 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_endColor = backupEndColor.ChangeBrightnessRelative(rbiwi, 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_bitmapFill.m_color = backupBitmapFill.ChangeBrightnessRelative(rbiwi, 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_enumGradientFillType = oldgf;
								}
							}
							else if (series.m_mouseHighlight == Highlight.Simple)
							{
								for (int i = 0; i < bCount; i++)
								{
									series.m_BarSeriesDrawData.m_fills[i].m_color = backupStartColor.ChangeBrightnessRelative(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_endColor = backupEndColor.ChangeBrightnessRelative(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_bitmapFill.m_color = backupBitmapFill.ChangeBrightnessRelative(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									series.m_BarSeriesDrawData.m_fills[i].m_enumGradientFillType = oldgf;
								}
							}
						}

						RectangleRD limitRect;

						// The segment limit spans the full graph width but only from top over the
						// Y segment height.
						if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
						{
							limitRect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
							limitRect.CopyClippingOf(graphRectangle);
						}
						else
						{
							limitRect = graphRectangle;
						}

						// Same device-dependent clip order as for shadows.
						if (zLibrary)
							m_rdGDI.SetClipRect(limitRect);
						// bar clipping
						if (clipArea != null)
						{
							m_rdGDI.SetClipArea(clipArea);
							m_rdGDI.ResetClipArea();
						}

						if (zLibrary == false)
							m_rdGDI.SetClipRect(limitRect);

						DrawBarFills(series.m_BarSeriesDrawData.m_rectangles, series.m_BarSeriesDrawData.m_fills, 0, (float)series.m_dBorderWidth, series.m_highLightColor, false);

						// color restoration
						if (highLighted)
						{
							series.m_fill.m_color = backupStartColor;
							series.m_fill.m_endColor = backupEndColor;

							for (int i = 0; i < bCount; i++)
							{
								series.m_BarSeriesDrawData.m_fills[i].m_color = backupStartColor;
								series.m_BarSeriesDrawData.m_fills[i].m_endColor = backupEndColor;
								series.m_BarSeriesDrawData.m_fills[i].m_bitmapFill.m_color = backupBitmapFill;
							}
						}
					}

					// draw bar labels
					for (int i = 0; i < seriesRectangleCount; i++)
					{
						RectangleRD barArea = series.m_BarSeriesDrawData.m_rectangles[i];

						// Bars narrower than one pixel get no label.
						if (barArea.Width < 1)
							continue;
						int valueIndex = series.m_BarSeriesDrawData.m_dataIndexs[i];
						// A negative data index falls back to the rectangle index.
						if (valueIndex < 0)
							valueIndex = i;
						// A label needs a visible label style and non-empty text for its value.
						if (series.m_labelStyle.m_bVisible && series.m_aValues[valueIndex].Text != null && series.m_aValues[valueIndex].Text.Length > 0)
						{
							double value = series.m_aValues[valueIndex].Value;
							Alignment alignHoriz = Alignment.Center;
							Alignment alignVert = Alignment.Center;
							int coordH = 0;
							float coordV = 0f;
							bool exactPositioning = false;

							// Example for Bar, outside: barArea.Y 120, distance 5, outer border
							// width 2 gives coordV 120 - 5 - 2 = 113 with Near alignment; inside
							// adds them instead. Values not handled leave coordV 0 with centered
							// alignment.
							switch (series.m_labelStyle.m_enumVertAlign)
							{
								case BarsTitleVerticalAlign.Bar:
									coordV = MathRoutines.RoundToInt(barArea.Y);
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignVert = Alignment.Near;
										coordV -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignVert = Alignment.Far;
										coordV += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV += (float)series.m_labelStyle.m_border.m_dWidth;
									}
									break;
								case BarsTitleVerticalAlign.BarCenter:
									coordV = MathRoutines.RoundToInt(barArea.Y + barArea.Height / 2f);
									alignVert = Alignment.Center;
									break;
								case BarsTitleVerticalAlign.BarBottom:
									coordV = MathRoutines.RoundToInt(barArea.Y + barArea.Height);
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignVert = Alignment.Far;
										coordV += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV += (float)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignVert = Alignment.Near;
										coordV -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
									break;
								case BarsTitleVerticalAlign.StackSegmentTop:
									// Segment-based positions set exactPositioning, so the current
									// clip is saved and restored around this label.
									exactPositioning = true;
									coordV = top;
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignVert = Alignment.Near;
										coordV -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignVert = Alignment.Far;
										coordV += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV += (float)series.m_labelStyle.m_border.m_dWidth;
									}
									break;
								case BarsTitleVerticalAlign.StackSegmentBottom:
									exactPositioning = true;
									coordV = top + graphSegmentHeight;
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignVert = Alignment.Far;
										coordV += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV += (float)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignVert = Alignment.Near;
										coordV -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordV -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
									break;
							}

							bool useBackupFordrawing = false;

							if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								coordH = MathRoutines.RoundToInt(barArea.X + barArea.Width / 2f);
								alignHoriz = Alignment.Center;
							}
							else
							{
								bool leftAlignment;
								BarsTitleHorizontalAlign horizAlign = series.m_labelStyle.m_enumHorizAlign;
								bool reversed = series.m_axisX.m_bReversed;
								// Without stacking the side also depends on the value sign; e.g.
								// BarLeft, not reversed, value -3 matches no clause, so the label
								// anchors at the right edge.
								if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
								{
									leftAlignment = (horizAlign == BarsTitleHorizontalAlign.BarLeft && !reversed && value >= 0d)
										|| (horizAlign == BarsTitleHorizontalAlign.BarLeft && reversed && value < 0d)
										|| (horizAlign == BarsTitleHorizontalAlign.BarRight && reversed && value >= 0d)
										|| (horizAlign == BarsTitleHorizontalAlign.BarRight && !reversed && value < 0d);
								}
								else
								{
									// With stacking the sign is ignored and the label is queued to
									// be drawn after all bars.
									leftAlignment = (horizAlign == BarsTitleHorizontalAlign.BarLeft && !reversed)
										|| (horizAlign == BarsTitleHorizontalAlign.BarRight && reversed);
									useBackupFordrawing = true;
								}

								if (leftAlignment == true)
								{
									coordH = MathRoutines.RoundToInt(barArea.X);
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignHoriz = Alignment.Near;
										coordH -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordH -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignHoriz = Alignment.Far;
										coordH += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordH += (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									coordH = MathRoutines.RoundToInt(barArea.X + barArea.Width);
									if (series.m_labelStyle.m_bOutside == true)
									{
										alignHoriz = Alignment.Far;
										coordH += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordH += (int)series.m_labelStyle.m_border.m_dWidth;
									}
									else
									{
										alignHoriz = Alignment.Near;
										coordH -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
											coordH -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							// The user offset is added after the alignment and distance
							// adjustments.
							coordH += series.m_labelStyle.m_offset.m_iX;
							coordV += series.m_labelStyle.m_offset.m_iY;

							// rbjgb is the default backup; the current clip replaces it only for
							// exact positioning.
							RectangleRD clipBackup = rbjgb;
							if (exactPositioning)
							{
								clipBackup = m_rdGDI.GetClipRect();
							}

							List<AreaInfo> drawingInfos = new List<AreaInfo>();
							// Labels are measured and drawn at 90% of the font size.
							TextStyle textStyle = new TextStyle(series.m_labelStyle.m_textFont, series.m_labelStyle.m_textFont.m_fSize * 0.9f);
							RectangleRD original = series.m_labelStyle.m_jTextLayout;
							string labelText = series.m_aValues[valueIndex].Text;
							// The style's layout is temporarily replaced by this text's measured
							// layout, which AreaInfo receives by ref; original is kept to put it
							// back.
							series.m_labelStyle.m_jTextLayout = rbjbe(labelText, textStyle);

							AreaInfo tInfo = new AreaInfo(series, null, labelText, new PointFloat(coordH, coordV), textStyle, series.m_labelStyle.m_color, (TextAlignmentRD)alignHoriz, (TextAlignmentRD)alignVert, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.m_jTextLayout);
							tInfo.m_textBounds = rbjbe(labelText, textStyle);

							// The center accounts for the label angle; the rectangle is the layout
							// size centered on it.
							PointFloat center = GetRotatedLabelCenter(tInfo, rbjbe);

							RectangleRD rectangleRD = new RectangleRD(center.X - series.m_labelStyle.m_jTextLayout.Width / 2f, center.Y - series.m_labelStyle.m_jTextLayout.Height / 2f,
								series.m_labelStyle.m_jTextLayout.Width, series.m_labelStyle.m_jTextLayout.Height);

							float rightLimit = rbixd;
							float leftLimit = m_viewXY.m_iMarginLeft;
							if (maxAxisXBounds != null)
							{
								leftLimit = maxAxisXBounds.m_bounds.Left;
								rightLimit = maxAxisXBounds.m_bounds.Right;
							}

							// The left edge must lie within the left and right limits, so a label
							// starting at 40 with limit 50 is skipped even if partly visible;
							// vertically it only has to overlap the graph rectangle.
							bool visibleInRange =
										rectangleRD.Right >= 0f &&
										rectangleRD.Left <= rightLimit &&
										rectangleRD.Left >= leftLimit &&
										rectangleRD.Bottom >= graphRectTop &&
										rectangleRD.Top <= graphRectBottom;

							if (visibleInRange)
							{
								if (useBackupFordrawing)
								{
									deferredLabelSeries.Add(series);
									deferredLabelRects.Add(rectangleRD);
									deferredClipBackups.Add(clipBackup);
									deferredExactPositioning.Add(exactPositioning);
								}
								else
								{
									// The background is clipped to the label rectangle, combined
									// with the Y segment through CopyClippingOf when the series is
									// limited to it.
									if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
									{
										RectangleRD tmpcliprect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
										tmpcliprect.CopyClippingOf(rectangleRD);
										m_rdGDI.SetClipRect(tmpcliprect);
									}
									else
										m_rdGDI.SetClipRect(rectangleRD);

									DrawLabelBackground(rectangleRD, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.LabelAntialiasing,
										series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth,
										series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
								}

								// Shadow areas are added before the text so they are drawn beneath
								// it.
								if (series.m_labelStyle.m_shadow != null)
								{
									drawingInfos.AddRange(series.m_labelStyle.m_shadow.GetShadowAreaInfoFromPlainArea(tInfo));
								}
								drawingInfos.Add(tInfo);

								if (useBackupFordrawing)
								{
									deferredLabelInfos.Add(drawingInfos);
								}
								else
								{
									// Text is clipped to the graph rectangle or its Y segment, not
									// to the label rectangle used for the background.
									if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
									{
										RectangleRD tmpcliprect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
										tmpcliprect.CopyClippingOf(graphRectangle);
										m_rdGDI.SetClipRect(tmpcliprect);
									}
									else
										m_rdGDI.SetClipRect(graphRectangle);

									m_rdGDI.DrawTexts(drawingInfos);
								}

								series.m_labelStyle.m_jTextLayout = original;
							}

							if (exactPositioning)
							{
								m_rdGDI.SetClipRect(clipBackup);
							}
						}
					}

					m_rdGDI.SetClipRect(tbackup);
					// Frees the series draw data once its bars and labels are done; deferred
					// labels use the rectangles and AreaInfo lists stored in the deferred lists.
					series.FreeDrawData(false);
				}

				// Draw labels of stacked bars after all bars
				if (deferredLabelSeries.Count > 0)
				{
					for (int index = 0, count = deferredLabelSeries.Count; index < count; index++)
					{
						BarSeries series = deferredLabelSeries[index];
						// A series without a Y axis gets its segment updated; top and
						// graphSegmentHeight are refreshed only when an axis exists.
						if (series.m_axisY == null)
							series.UpdateGraphStyleSegmentIfNeeded(m_viewXY);
						if (series.m_axisY != null)
							series.m_axisY.GetGraphSegmentTopAndHeight(out top, out graphSegmentHeight);

						RectangleRD labelRect = deferredLabelRects[index];
						List<AreaInfo> drawingInfos = deferredLabelInfos[index];
						bool exactPositioning = deferredExactPositioning[index];
						RectangleRD clipBackup = deferredClipBackups[index];

						// Same clip sequence as the immediate path: background clipped to the
						// label rectangle, then text clipped to the graph rectangle or segment.
						if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD tmpcliprect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
							tmpcliprect.CopyClippingOf(labelRect);
							m_rdGDI.SetClipRect(tmpcliprect);
						}
						else
							m_rdGDI.SetClipRect(labelRect);

						DrawLabelBackground(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.LabelAntialiasing,
							series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth,
							series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);

						if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD tmpcliprect = new RectangleRD(graphRectangle.Left, top, graphRectangle.Width, graphSegmentHeight);
							tmpcliprect.CopyClippingOf(graphRectangle);
							m_rdGDI.SetClipRect(tmpcliprect);
						}
						else
							m_rdGDI.SetClipRect(graphRectangle);

						m_rdGDI.DrawTexts(drawingInfos);

						// Restores the clip saved when the label was queued, for
						// segment-positioned labels only.
						if (exactPositioning)
						{
							m_rdGDI.SetClipRect(clipBackup);
						}
					}
				}
			}
		}
	}

	#endregion
}
