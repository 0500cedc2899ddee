/*
 * Draws the Y axes of the XY view through the GDI renderer m_rdGDI. For each visible axis it works
 * out the horizontal position, the tick geometry, the tick values and the value labels. When
 * drawGrid is set it paints grid strips and grid lines. When drawAxes is set it paints the axis
 * line, the ticks, the title, the units and the mini scale. Value labels, mini-scale labels and
 * titles are gathered into three text batches and drawn together after the loop, then disposed.
 * Per-axis results such as tick values, tick points and the axis line rectangle are written back
 * into the axis, and any exception is reported as a warning instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
	[Description("Chart control.")]
	[DefaultProperty("ChartBackground")]
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, global::System.Windows.Markup.IComponentConnector
	{

		/// <summary>
		/// The two flags are tested separately throughout, so a caller can draw only the grid, only
		/// the axes, or both in one call. drawAxes is kept in axisState.amyjr, and the later tests
		/// read that field instead of the parameter.
		/// </summary>
		private void DrawYAxesGDI(bool drawAxes, bool drawGrid)
		{
			// labelState is shared by all axes and is passed by ref to amykm together with
			// axisState. Its amykh list collects the value labels of every axis until the single
			// DrawTexts call after the loop.
			dcnek labelState = default;
			// Only the amyjr field is assigned here; it mirrors drawAxes and is handed to
			// GetCustomTickValues and amykm.
			dcnej axisState;
			axisState.amyjr = drawAxes;
			// These guards run before the try block, so a missing renderer, view or axis list
			// returns quietly without a warning message.
			if (m_rdGDI is null || (m_viewXY is null) || m_viewXY.m_listYAxes is null)
			{
				return;
			}
			try
			{
				// An empty axis list leaves nothing to lay out, so the method returns before any
				// text batch is created.
				if ((m_viewXY.m_listYAxes is not null ? m_viewXY.m_listYAxes.Count : 0) <= 0)
				{
					return;
				}
				// The vertical room is client height minus top and bottom margins. When that is
				// negative, no axis segment can be placed.
				if (m_iClientSizeH - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0)
				{
					return;
				}
				// These tick bounds are declared once for all axes. Each axis reassigns the major
				// bounds, but the minor bounds are reassigned only when that axis has a minor tick
				// style.
				string numberFormat;
				string extraFormat = "";
				int majorTickLength = 0;
				int minorTickLength = 0;
				int majorTickStart = 0;
				int majorTickEnd = 0;
				int minorTickStart = 0;
				int minorTickEnd = 0;
				labelState.amykg = 0;
				int axisX;
				double axisMin, axisMax;
				// GetCustomTickValues fills these arrays by ref. They are read later for per-tick
				// lengths, for grid line colours and for tick colours when custom ticks are
				// enabled.
				bool[] customTickFlags = null;
				double[] customTickLengths = null;
				int[] customTickStyles = null;
				double customTickMaxLength = 0.0;
				// Titles and mini-scale labels get their own lists because they are drawn with
				// clipping switched off, while value labels use the current clip.
				labelState.amykh = new global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
				global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleLabels = new();
				global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> miniScaleLabels = new();
				int maxPaletteSteps = 0;
				Views.ViewXY.AxisLayout layout;
				XYAxisGridStrips gridStrips;
				YAxisAutoPlacement autoPlacement;
				YAxesLayout yAxesLayout;
				int gridAxisIndex;
				bool titleAutoPlacement;
				global::ElvaRo.RenderingDefinitions.RectangleRD savedClip;
				if (m_viewXY.m_listYAxes is not null)
				{
					global::System.Collections.Generic.IList<Axes.AxisY> yAxes = m_viewXY.m_listYAxes;
					// This pre-pass covers every Y axis, visible or not. For each axis that uses a
					// palette with steps, it calls palette.rblhk() whenever m_listSteps and rblhf
					// differ in count, and it keeps the largest rblhf count.
					foreach (Axes.AxisY yAxis in yAxes ?? global::System.Linq.Enumerable.Empty<Axes.AxisY>())
					{
						if (yAxis.m_bUsePalette && yAxis.m_paletteSeries is not null && yAxis.m_paletteSeries.m_palette is not null)
						{
							if ((yAxis.m_paletteSeries.m_palette.m_listSteps is not null ? yAxis.m_paletteSeries.m_palette.m_listSteps.Count : 0) > 0)
							{
								ValueRangePalette palette = yAxis.m_paletteSeries.m_palette;
								if (palette.m_listSteps.Count != palette.rblhf.Count)
								{
									palette.rblhk();
								}
								if (maxPaletteSteps < palette.rblhf.Count)
								{
									maxPaletteSteps = palette.rblhf.Count;
								}
							}
						}
					}
				}
				// Without an axis layout the defaults apply: no grid strips, manual placement,
				// layered axes, grid axis 0, and no title auto placement.
				layout = m_viewXY.m_axisLayout;
				gridStrips = XYAxisGridStrips.None;
				autoPlacement = YAxisAutoPlacement.Off;
				yAxesLayout = YAxesLayout.Layered;
				gridAxisIndex = 0;
				titleAutoPlacement = false;
				if (layout is not null)
				{
					gridStrips = layout.m_axisGridStrips;
					autoPlacement = layout.m_YAxisAutoPlacement;
					yAxesLayout = layout.m_YAxesLayout;
					gridAxisIndex = layout.m_iYGridAxisIndex;
					titleAutoPlacement = layout.m_bYAxisTitleAutoplacement;
				}
				// axisIndex indexes both m_listVisibleYAxes and m_aYAxisPosition, so those two
				// arrays must line up for the first m_iVisibleYAxisCount entries.
				for (int axisIndex = 0; axisIndex < m_iVisibleYAxisCount; axisIndex++)
				{
					dcnel axisContext = new()
					{
						amykj = m_listVisibleYAxes[axisIndex]
					};
					if (axisContext.amykj is not null && axisContext.amykj.m_bVisible)
					{
						// An axis is skipped only when this is a grid pass, its major grid exists
						// and is hidden, and the strips are None or X only. For example, with
						// drawGrid on, a hidden major grid and strips set to Y, the axis is still
						// processed so that its strips can be painted.
						if (!drawGrid || axisContext.amykj.m_majorGrid is null || axisContext.amykj.m_majorGrid.m_bVisible || (gridStrips != XYAxisGridStrips.None && gridStrips != XYAxisGridStrips.X))
						{
							if (axisContext.amykj is not null)
							{
								axisContext.amykj.SetSubNodeOwners(m_viewXY);
							}
							// The format strings start from the axis settings. GetTickValues may
							// replace them through ref, and the results are stored back into the
							// axis further down.
							labelState.amyjt = axisContext.amykj.m_strLabelsTimeFormat;
							numberFormat = axisContext.amykj.m_strLabelsNumberFormat;
							majorTickLength = 0;
							minorTickLength = 0;
							labelState.amyka = axisContext.amykj.m_labelsFontColor;
							axisMin = axisContext.amykj.m_dMinimum;
							axisMax = axisContext.amykj.m_dMaximum;
							axisContext.amyjz = axisContext.amykj.m_labelsFont;
							axisContext.amyjx = default;
							// With manual placement, the position percentage is applied to the
							// plot width between the margins. For example, left margin 50, client
							// width 650, right margin 100 and 100% give 50 + round(1.0 × 500) =
							// 550, plus m_iPositionOffset.
							if (autoPlacement == YAxisAutoPlacement.Off)
							{
								axisX = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axisContext.amykj.m_dPositionInPercents / 100.0 * (m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + axisContext.amykj.m_iPositionOffset;
							}
							else
							{
								axisX = (int)m_aYAxisPosition[axisIndex];
							}
							// The next lines turn axisX into the left edge of the axis band. With
							// thickness 3, Left alignment subtracts 3. Center subtracts (int)3 / 2
							// = 1, because the cast happens before the integer division.
							if (axisContext.amykj.m_enumAlignment == AlignmentHorizontal.Left)
							{
								axisX -= (int)axisContext.amykj.m_dAxisThickness;
							}
							else if (axisContext.amykj.m_enumAlignment == AlignmentHorizontal.Center)
							{
								axisX -= (int)axisContext.amykj.m_dAxisThickness / 2;
							}
							double[] tickValues = null;
							// With custom ticks, the values come from the axis's custom tick list.
							// customTickMaxLength receives the longest custom tick and is used as
							// the major tick length below.
							if (axisContext.amykj.m_bCustomTicksEnabled)
							{
								tickValues = axisContext.amykj.GetCustomTickValues(ref customTickFlags, ref customTickLengths, ref customTickStyles, drawGrid, axisState.amyjr, ref customTickMaxLength);
							}
							if (axisContext.amykj.m_majorTickStyle is not null)
							{
								if (axisContext.amykj.m_bCustomTicksEnabled)
								{
									majorTickLength = (int)customTickMaxLength;
								}
								else
								{
									majorTickLength = axisContext.amykj.m_majorTickStyle.m_iLineLength;
								}
								// Near ticks end at the axis's right edge and grow left, with the
								// label anchor one gap further left. For example, axisX 100,
								// length 6, thickness 3 and gap 4 give start 97, end 103 and label
								// X 93.
								if (axisContext.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Near)
								{
									majorTickStart = axisX - majorTickLength + (int)axisContext.amykj.m_dAxisThickness;
									labelState.amykg = majorTickStart - (int)axisContext.amykj.m_dLabelTickGap;
									majorTickEnd = majorTickStart + majorTickLength;
								}
								else if (axisContext.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Far)
								{
									// Far ticks grow right from axisX, and the label sits one gap
									// past their end. With the same numbers this gives start 100,
									// end 106 and label X 110.
									majorTickStart = axisX;
									majorTickEnd = axisX + majorTickLength;
									labelState.amykg = majorTickEnd + (int)axisContext.amykj.m_dLabelTickGap;
								}
								else
								{
									// Centred ticks straddle the middle of the axis band, and the
									// label anchor stays at axisX. With the same numbers this
									// gives start 98, end 104 and label X 100.
									majorTickStart = axisX - majorTickLength / 2 + (int)(axisContext.amykj.m_dAxisThickness / 2.0);
									majorTickEnd = majorTickStart + majorTickLength;
									labelState.amykg = axisX;
								}
							}
							else
							{
								// Without a major tick style the tick length stays 0 and labels
								// anchor at axisX. The axis's active area is widened left by the
								// label gap plus the widest label when labels are shown.
								majorTickStart = axisX;
								majorTickEnd = majorTickStart + majorTickLength;
								labelState.amykg = axisX;
								if (axisContext.amykj.m_bLabelsVisible)
								{
									axisContext.amykj.m_rectAxisActiveArea.X -= (float)(axisContext.amykj.m_dLabelTickGap + axisContext.amykj.m_fValueLabelMaxSize);
								}
							}
							// The label X is fixed for the whole axis. Only amyjx.Y changes per
							// tick.
							axisContext.amyjx.X = labelState.amykg;
							// Minor ticks follow the same Near, Far and Center geometry as the
							// major ticks but carry no label anchor.
							if (axisContext.amykj.m_minorTickStyle is not null)
							{
								minorTickLength = axisContext.amykj.m_minorTickStyle.m_iLineLength;
								if (axisContext.amykj.m_minorTickStyle.m_enumAlignment == Alignment.Near)
								{
									minorTickStart = axisX - minorTickLength + (int)axisContext.amykj.m_dAxisThickness;
									minorTickEnd = minorTickStart + minorTickLength;
								}
								else if (axisContext.amykj.m_minorTickStyle.m_enumAlignment == Alignment.Far)
								{
									minorTickStart = axisX;
									minorTickEnd = minorTickStart + minorTickLength;
								}
								else
								{
									minorTickStart = axisX - minorTickLength / 2 + (int)(axisContext.amykj.m_dAxisThickness / 2.0);
									minorTickEnd = minorTickStart + minorTickLength;
								}
							}
							bool isLogarithmic = axisContext.amykj.m_scaleType == ScaleType.Logarithmic;
							float segmentTop = 0f;
							float segmentHeight = 0f;
							// The segment top and height define the vertical range this axis maps
							// values into. A segment shorter than 1 pixel skips all further
							// drawing for this axis.
							axisContext.amykj.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							if (!(segmentHeight < 1f))
							{
								// A negative m_fValueLabelMaxSize means no size was set, so the
								// measured maximum label width is used in its place.
								axisContext.amykj.m_iLabelsDimensionsOnAxis = axisContext.amykj.GetMaxLabelsWidth(false);
								if (axisContext.amykj.m_fValueLabelMaxSize < 0f)
								{
									axisContext.amykj.m_fValueLabelMaxSize = axisContext.amykj.m_iLabelsDimensionsOnAxis;
								}
								// Tick values are computed only when the axis has no cache. With a
								// cache present, the cached formats are taken only for non-custom
								// ticks, while the tick values come from the cache in both cases.
								if (axisContext.amykj.m_cachedTickValues is null)
								{
									tickValues = axisContext.amykj.GetTickValues(segmentHeight, ref numberFormat, ref labelState.amyjt, ref extraFormat, amxcp);
								}
								else
								{
									if (!axisContext.amykj.m_bCustomTicksEnabled)
									{
										tickValues = axisContext.amykj.m_cachedTickValues;
										labelState.amyjt = axisContext.amykj.m_strCachedTimeFormat;
										numberFormat = axisContext.amykj.m_strCachedNumberFormat;
										extraFormat = axisContext.amykj.m_strCachedDivFormat;
									}
									tickValues = axisContext.amykj.m_cachedTickValues;
								}
								// The values and formats used for this drawing are stored on the
								// axis so that later readers see the same ticks.
								axisContext.amykj.m_aTickValuesMajor0 = tickValues;
								axisContext.amykj.m_strTimeFormat = labelState.amyjt;
								axisContext.amykj.m_strTickTextFormat = numberFormat;
								int tickCount = 0;
								if (tickValues is not null)
								{
									tickCount = tickValues.Length;
								}
								// Each tick uses two consecutive points, start and end, so the
								// array holds one horizontal line segment per tick. Zero ticks
								// give an empty array.
								global::ElvaRo.RenderingDefinitions.PointFloat[] tickPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[tickCount * 2];
								int pointIndex = 0;
								axisContext.amykb = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
								double tickValue;
								// Custom ticks without division reduction label every tick that
								// has text.
								bool showAllLabels = axisContext.amykj.m_bCustomTicksEnabled && !axisContext.amykj.m_bDivisionReduction;
								int labelWidth = 0;
								axisContext.amyki = 0;
								int labelCount = 0;
								// CalculateLabelStep returns the every-nth interval for regular
								// ticks and fills amyki, which is used below as the minimum pixel
								// spacing between custom tick labels.
								int labelInterval = CalculateLabelStep(axisContext.amykj, axisContext.amykj.m_dMinimum, axisContext.amykj.m_dMaximum, numberFormat, labelState.amyjt, tickValues, tickCount, axisContext.amyjz, amxcp, segmentHeight, ref labelWidth, ref axisContext.amyki);
								// int.MaxValue marks that no custom tick label has been placed
								// yet, so the first one is always accepted.
								int lastLabelY = int.MaxValue;
								bool endPointLabelsAllowed;
								double[] minorTickValues;
								float graphTop;
								global::ElvaRo.RenderingDefinitions.RectangleRD graphRect;
								int tickPointCount;
								global::ElvaRo.RenderingDefinitions.PointFloat[] clippedTickPoints;
								for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
								{
									tickValue = tickValues[tickIndex];
									tickPoints[pointIndex].Y = axisContext.amykj.ValueToCoordInternal(tickValue, segmentTop, segmentHeight);
									// Custom ticks have their own lengths and are anchored by
									// alignment: at the end for Near, at the midpoint for Center,
									// and at the start otherwise. For example, start 98, end 104
									// and length 4 centre on 101 and span 99 to 103.
									if (axisContext.amykj.m_bCustomTicksEnabled)
									{
										if (axisContext.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Near)
										{
											tickPoints[pointIndex].X = majorTickEnd - (float)customTickLengths[tickIndex];
											tickPoints[pointIndex + 1].X = majorTickEnd;
										}
										else if (axisContext.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Center)
										{
											float tickCenterX = (majorTickEnd + majorTickStart) / 2f;
											tickPoints[pointIndex].X = tickCenterX - (float)customTickLengths[tickIndex] / 2f;
											tickPoints[pointIndex + 1].X = tickCenterX + (float)customTickLengths[tickIndex] / 2f;
										}
										else
										{
											tickPoints[pointIndex].X = majorTickStart;
											tickPoints[pointIndex + 1].X = majorTickStart + (float)customTickLengths[tickIndex];
										}
									}
									else
									{
										tickPoints[pointIndex].X = majorTickStart;
										tickPoints[pointIndex + 1].X = majorTickEnd;
									}
									// Both points share one Y, which makes every tick a horizontal
									// segment.
									tickPoints[pointIndex + 1].Y = tickPoints[pointIndex].Y;
									// Labels are made only when axes are drawn, labels are visible
									// and the tick lies inside [m_dMinimum, m_dMaximum]. Ticks
									// outside that range still get tick points.
									if (axisState.amyjr && axisContext.amykj.m_bLabelsVisible && axisContext.amykj.m_dMinimum <= tickValue && tickValue <= axisContext.amykj.m_dMaximum)
									{
										labelCount++;
										// A value from DoFormatLabelValue takes priority. A null
										// or empty result falls back to the axis's standard time
										// or number formatting.
										labelState.amyjs = axisContext.amykj.DoFormatLabelValue(tickValue);
										if (string.IsNullOrEmpty(labelState.amyjs))
										{
											labelState.amyjs = axisContext.amykj.FormatAxisValue(tickValue, labelState.amyjt, numberFormat, true);
										}
										axisContext.amyjx.Y = MathRoutines.RoundToInt(tickPoints[pointIndex].Y);
										bool addLabel = false;
										if (!string.IsNullOrEmpty(labelState.amyjs))
										{
											// Custom tick labels are thinned by pixel distance
											// from the last accepted label. For example, on a
											// non-reversed axis with lastLabelY 200 and amyki 12,
											// a label at Y 185 passes (197 < 200) and one at Y 190
											// is dropped.
											if (axisContext.amykj.m_bCustomTicksEnabled)
											{
												if (showAllLabels || lastLabelY is int.MaxValue)
												{
													addLabel = true;
												}
												else if (axisContext.amykj.m_bReversed)
												{
													// On a reversed axis the next label lies below the
													// previous one, so the test is mirrored.
													if (lastLabelY < (axisContext.amyjx.Y - axisContext.amyki))
													{
														addLabel = true;
													}
													else
													{
														addLabel = false;
													}
												}
												else if ((axisContext.amyjx.Y + axisContext.amyki) < lastLabelY)
												{
													addLabel = true;
												}
												else
												{
													addLabel = false;
												}
												if (addLabel)
													lastLabelY = (int)axisContext.amyjx.Y;
											}
											else if (showAllLabels || tickIndex % labelInterval == 0 || (tickIndex == tickCount - 1 && labelInterval == 1))
											{
												addLabel = true;
											}
											if (addLabel)
											{
												// The label alignment follows the major tick
												// alignment, cast to the rendering enum. Near is the
												// default when there is no major tick style.
												global::ElvaRo.RenderingDefinitions.Alignment labelAlignment = global::ElvaRo.RenderingDefinitions.Alignment.Near;
												if (axisContext.amykj.m_majorTickStyle is not null)
												{
													labelAlignment = (global::ElvaRo.RenderingDefinitions.Alignment)axisContext.amykj.m_majorTickStyle.m_enumAlignment;
												}
												// amykb was reset to Empty for this axis and is
												// passed by ref into every label item the axis
												// creates.
												labelState.amykh.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axisContext.amyjx, null, labelState.amyjs, axisContext.amyjx, axisContext.amyjz, labelState.amyka, labelAlignment, global::ElvaRo.RenderingDefinitions.Alignment.Center, axisContext.amykj.m_dLabelsAngle, ref axisContext.amykb));
											}
										}
									}
									// Moves to the point pair of the next tick.
									pointIndex += 2;
								}
								// A threshold of -1 or lower means no limit. Otherwise end-point
								// labels are allowed only while fewer labels than the threshold
								// were made; for example, threshold 3 and 2 labels allow them.
								endPointLabelsAllowed = axisContext.amykj.m_iEndPointMajorTickThreshold > -1 ? labelCount < axisContext.amykj.m_iEndPointMajorTickThreshold : true;
								if (axisState.amyjr && axisContext.amykj.m_bLabelsVisible && axisContext.amykj.m_bEndPointLabelsVisible && endPointLabelsAllowed)
								{
									// A minimum end-point label is requested when no label was
									// made or the axis minimum lies below the first tick. The
									// first collected label (index 0) is passed, or null with
									// index -1 when there is none.
									if (labelCount == 0 || axisMin < tickValues[0])
									{
										int firstIndex = labelState.amykh.Count > 0 ? 0 : -1;
										global::ElvaRo.RenderingDefinitions.BatchTextDrawItem firstLabel = firstIndex >= 0 ? labelState.amykh[firstIndex] : null;
										axisContext.amykm(axisMin, firstLabel, firstIndex, axisContext.amykk, ref axisState, ref labelState);
									}
									// tickValues[tickValues.Length - 1] is the last tick. The last label, if any, is
									// handed over so amykm can relate the end-point label to it.
									if (labelCount == 0 || axisMax > tickValues[tickValues.Length - 1])
									{
										// When the batch is empty, the index is -1 and the label
										// passed is null.
										int lastIndex = labelState.amykh.Count - 1;
										global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lastLabel = lastIndex >= 0 ? labelState.amykh[lastIndex] : null;
										axisContext.amykm(axisMax, lastLabel, lastIndex, axisContext.amykl, ref axisState, ref labelState);
									}
								}
								// Minor tick points are rebuilt on every call and only for
								// non-custom ticks. A linear scale uses CreateTicks, while a
								// logarithmic scale uses CreateDivisionLines, which also returns
								// the minor tick values.
								axisContext.amykj.m_tickPoints = null;
								minorTickValues = null;
								if ((axisContext.amykj.m_minorGrid is not null && axisContext.amykj.m_minorGrid.m_bVisible) || (axisContext.amykj.m_minorTickStyle is not null && axisContext.amykj.m_minorTickStyle.m_bVisible))
								{
									if (!axisContext.amykj.m_bCustomTicksEnabled)
									{
										if (!isLogarithmic)
										{
											axisContext.amykj.m_tickPoints = CreateTicks(tickValues, axisContext.amykj, axisContext.amykj.m_dMinimum, axisContext.amykj.m_dMaximum, 1.0, 1.0, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight).ToRenderingType();
										}
										else
										{
											axisContext.amykj.m_tickPoints = CreateDivisionLines(tickPoints.ToChartType(), tickValues, false, axisContext.amykj.m_iMinorDivCount, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight, axisContext.amykj.m_bReversed, axisContext.amykj.m_dLogBase, axisContext.amykj, out minorTickValues).ToRenderingType();
										}
									}
								}
								// On logarithmic axes with few labels, an extra end-point label is
								// placed at the Y of the middle minor tick point. For example, 10
								// points give index 10 / 2 = 5.
								if (axisState.amyjr & isLogarithmic && axisContext.amykj.m_tickPoints is not null && axisContext.amykj.m_tickPoints.Length != 0 && labelState.amykh.Count <= axisContext.amykj.m_iEndPointMajorTickThreshold && axisContext.amykj.m_bEndPointLabelsVisible)
								{
									global::ElvaRo.RenderingDefinitions.Alignment minorLabelAlignment = global::ElvaRo.RenderingDefinitions.Alignment.Near;
									if (axisContext.amykj.m_majorTickStyle is not null)
									{
										minorLabelAlignment = (global::ElvaRo.RenderingDefinitions.Alignment)axisContext.amykj.m_majorTickStyle.m_enumAlignment;
									}
									int divisor = 2;
									axisContext.amyjx.Y = axisContext.amykj.m_tickPoints[axisContext.amykj.m_tickPoints.Length / divisor].Y;
									AddEndPointLabel(labelState.amyjt, axisContext.amyjx, axisContext.amyjz, labelState.amyka, axisContext.amykb, divisor, tickPoints.ToChartType(), axisContext.amykj.m_tickPoints.ToChartType(), minorTickValues, labelState.amykh, axisContext.amykj, axisContext.amykj.m_title, minorLabelAlignment, global::ElvaRo.RenderingDefinitions.Alignment.Center);
								}
								graphTop = 0f;
								// graphRect spans the plot width between the margins over this
								// axis's segment and is trimmed to the inner graph rectangle.
								// Strips and grid lines are clipped to it.
								axisContext.amykj.GetGraphSegmentTopAndHeight(out graphTop, out segmentHeight);
								graphRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(m_iMarginLeft, graphTop, m_iClientSizeW - m_iMarginLeft - m_iMarginRight, segmentHeight);
								graphRect.Intersect(m_viewXY.m_drawRoundGraphRectInside);
								tickPointCount = tickPoints.Length;
								if (drawGrid)
								{
									// Y strips are drawn for every axis in Stacked and Segmented
									// layouts. Otherwise only the axis at gridAxisIndex draws
									// them, so layered axes do not paint strips over each other.
									if (gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y)
									{
										bool stripsForThisAxis = yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == gridAxisIndex;
										if (stripsForThisAxis)
										{
											// Custom ticks form strips from sorted pairs (0,1),
											// (2,3) and so on, because the index advances twice
											// per pass. With 5 ticks the last one has no partner
											// and gets no strip.
											if (axisContext.amykj.m_bCustomTicksEnabled)
											{
												int customTickCount = axisContext.amykj.m_listSortedCustomAxisTicks.Count;
												if (customTickCount > 1)
												{
													for (int customTickIndex = 0; customTickIndex < customTickCount; customTickIndex++)
													{
														Axes.CustomAxisTick firstTick = axisContext.amykj.m_listSortedCustomAxisTicks[customTickIndex];
														float firstTickY = MathRoutines.RoundToInt(axisContext.amykj.ValueToCoordInternal(firstTick.m_dValue, graphTop, segmentHeight));
														customTickIndex++;
														if (customTickIndex < customTickCount)
														{
															Axes.CustomAxisTick secondTick = axisContext.amykj.m_listSortedCustomAxisTicks[customTickIndex];
															float secondTickY = MathRoutines.RoundToInt(axisContext.amykj.ValueToCoordInternal(secondTick.m_dValue, graphTop, segmentHeight));
															float stripStart = 0f;
															float stripEnd = 0f;
															bool addStrip = false;
															// If only one tick of a pair is among the drawn tick
															// values, the strip is stretched to the axis maximum
															// or minimum. If neither is, no strip is added.
															if (global::System.Linq.Enumerable.Contains(tickValues, firstTick.m_dValue) && global::System.Linq.Enumerable.Contains(tickValues, secondTick.m_dValue))
															{
																stripStart = firstTickY;
																stripEnd = secondTickY;
																addStrip = true;
															}
															else if (global::System.Linq.Enumerable.Contains(tickValues, firstTick.m_dValue) && !global::System.Linq.Enumerable.Contains(tickValues, secondTick.m_dValue))
															{
																stripStart = firstTickY;
																stripEnd = MathRoutines.RoundToInt(axisContext.amykj.ValueToCoordInternal(axisContext.amykj.m_dMaximum, graphTop, segmentHeight));
																addStrip = true;
															}
															else if (!global::System.Linq.Enumerable.Contains(tickValues, firstTick.m_dValue) && global::System.Linq.Enumerable.Contains(tickValues, secondTick.m_dValue))
															{
																stripStart = MathRoutines.RoundToInt(axisContext.amykj.ValueToCoordInternal(axisContext.amykj.m_dMinimum, graphTop, segmentHeight));
																stripEnd = secondTickY;
																addStrip = true;
															}
															if (addStrip)
															{
																global::ElvaRo.RenderingDefinitions.RectangleRD stripRect;
																stripRect = default;
																stripRect.X = m_iMarginLeft;
																stripRect.Width = m_iClientSizeW - m_iMarginRight - m_iMarginLeft;
																stripRect.Height = global::System.Math.Abs(stripStart - stripEnd);
																stripRect.Y = global::System.Math.Min(stripStart, stripEnd);
																amxfy.Add(stripRect);
															}
														}
													}
												}
											}
											else if (2 < tickPointCount)
											{
												int searchIndex = 0;
												int searchCount = tickValues.Length;
												// A NaN or zero fill start is replaced by successive
												// tick values until a non-zero one is found. For
												// example, ticks 0, 10, 20 end with 10.
												while ((ChartTools.IsNaN(axisContext.amykj.m_dGridFillStartValue) || axisContext.amykj.m_dGridFillStartValue == 0.0) && searchIndex < searchCount)
												{
													axisContext.amykj.m_dGridFillStartValue = tickValues[searchIndex++];
												}
												// The strip period covers two tick intervals. If the
												// first tick's phase within that period differs from
												// the stored start's phase by more than one eighth,
												// filling starts at the second tick. For example,
												// ticks 0, 10, 20, 30 give period 20; a start of 10
												// differs by 10 > 2.5, so startIndex becomes 2.
												double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
												int startIndex = 0;
												if (stripPeriod / 8.0 < global::System.Math.Abs(global::System.Math.Abs(tickValues[0] % stripPeriod) - global::System.Math.Abs(axisContext.amykj.m_dGridFillStartValue % stripPeriod)))
												{
													axisContext.amykj.m_dGridFillStartValue = tickValues[1];
													startIndex = 2;
												}
												else
												{
													axisContext.amykj.m_dGridFillStartValue = tickValues[0];
												}
												global::ElvaRo.RenderingDefinitions.RectangleRD strip = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
												strip.X = m_iMarginLeft;
												strip.Y = m_iMarginTop;
												strip.Width = m_iClientSizeW - m_iMarginRight - m_iMarginLeft;
												int stripIndex = startIndex;
												// The strip list is emptied before the regular
												// strips are collected.
												amxfy.Clear();
												int pointCount = tickPoints.Length;
												strip.Y = tickPoints[2].Y;
												// The pixel spacing of the first two ticks is used
												// to extrapolate strips beyond the tick points.
												// direction gives the sign of that step, which
												// depends on whether the axis is reversed.
												float tickSpacing = global::System.Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
												float direction = axisContext.amykj.m_bReversed ? 1f : -1f;
												// Each strip spans points stripIndex-2 to
												// stripIndex, and the index steps by 4 points (two
												// ticks), so every other interval is filled. The
												// loop stops once a strip leaves the segment or the
												// index runs past the points.
												while (graphTop <= strip.Y + strip.Height && segmentHeight + graphTop >= strip.Y && stripIndex <= pointCount + 2)
												{
													float stripTop = 0f;
													float stripBottom = 0f;
													// Past the last point the strip bottom is
													// extrapolated. At the first point the top is one
													// spacing beyond it; for example, startIndex 0
													// yields a band ending at tick 0, then ticks 1 to 2,
													// then ticks 3 to 4.
													stripBottom = stripIndex < pointCount ? tickPoints[stripIndex].Y : strip.Y + (strip.Height + (2f * tickSpacing)) * direction;
													stripTop = stripIndex <= 2 || stripIndex > pointCount ? stripBottom - (tickSpacing * direction) : tickPoints[stripIndex - 2].Y;
													strip.Height = global::System.Math.Abs(stripTop - stripBottom);
													strip.Y = global::System.Math.Min(stripBottom, stripTop);
													amxfy.Add(strip);
													stripIndex += 4;
												}
											}
											if (0 < amxfy.Count)
											{
												// Strips are filled in grid colour inside graphRect.
												// The previous clip is restored and the primitive
												// disposed afterwards.
												global::ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rdGDI.GetClipRect();
												m_rdGDI.SetClipRect(graphRect);
												RenderPrimitive stripShape = m_rdGDI.CreateRectangles(amxfy.ToArray(), axisContext.amykj.m_colorGrid, axisContext.amykj.m_colorGrid, global::ElvaRo.RenderingDefinitions.Direction.None, 0f, axisContext.amykj.m_colorGrid);
												m_rdGDI.DrawPrimitive(stripShape, true);
												global::ElvaRo.RenderingEngine.DrawData.Dispose(stripShape);
												m_rdGDI.SetClipRect(previousClip);
											}
										}
									}
								}
								// Only tick points inside the segment go to the major grid and
								// tick lines, so ticks outside this axis's segment are not drawn.
								clippedTickPoints = FilterPointsByY(tickPoints.ToChartType(), segmentTop, segmentTop + segmentHeight).ToRenderingType();
								if (drawGrid)
								{
									global::ElvaRo.RenderingDefinitions.RectangleRD gridClip = m_rdGDI.GetClipRect();
									m_rdGDI.SetClipRect(graphRect);
									// Minor grid lines are built from m_tickPoints, which is
									// filled only for non-custom ticks, so custom-tick axes skip
									// them.
									if (axisContext.amykj.m_minorGrid is not null && axisContext.amykj.m_minorGrid.m_bVisible && !axisContext.amykj.m_bCustomTicksEnabled)
									{
										LineStyle minorGridStyle = new(null)
										{
											m_enumAntiAliasing = LineAntialias.None
										};
										minorGridStyle.m_color = axisContext.amykj.m_minorGrid.m_color;
										minorGridStyle.m_enumPattern = axisContext.amykj.m_minorGrid.m_enumPattern;
										minorGridStyle.m_iPatternScale = axisContext.amykj.m_minorGrid.m_iPatternScale;
										minorGridStyle.m_dWidth = 1.0;
										RenderPrimitive minorGridShape = m_rdGDI.CreateLine(CreateFullSpanLinePoints(axisContext.amykj.m_tickPoints.ToChartType(), false).ToRenderingType(), true, minorGridStyle, false);
										m_rdGDI.DrawPrimitive(minorGridShape, true);
										minorGridStyle.Dispose();
									}
									if (axisContext.amykj.m_majorGrid is not null && axisContext.amykj.m_majorGrid.m_bVisible)
									{
										LineStyle majorGridStyle = new(null)
										{
											m_enumAntiAliasing = LineAntialias.None
										};
										majorGridStyle.m_color = axisContext.amykj.m_majorGrid.m_color;
										majorGridStyle.m_enumPattern = axisContext.amykj.m_majorGrid.m_enumPattern;
										majorGridStyle.m_iPatternScale = axisContext.amykj.m_majorGrid.m_iPatternScale;
										majorGridStyle.m_dWidth = 1.0;
										RenderPrimitive majorGridShape = null;
										if (axisContext.amykj.m_bCustomTicksEnabled)
										{
											int[] gridStyles = null;
											// With custom ticks, each grid line takes its colour
											// from GetGridLineColors, based on the per-tick styles
											// and flags.
											gridStyles = axisContext.amykj.GetGridLineColors(tickPoints, customTickStyles, customTickFlags, m_viewXY, m_iClientSizeH, m_iClientSizeW, axisContext.amykj.m_majorGrid);
											majorGridShape = m_rdGDI.CreateColoredLine(CreateFullSpanLinePoints(clippedTickPoints.ToChartType(), false).ToRenderingType(), true, majorGridStyle, false, gridStyles);
										}
										else
										{
											majorGridShape = m_rdGDI.CreateLine(CreateFullSpanLinePoints(clippedTickPoints.ToChartType(), false).ToRenderingType(), true, majorGridStyle, false);
										}
										m_rdGDI.DrawPrimitive(majorGridShape, true);
										majorGridStyle.Dispose();
									}
									// Restores the clip saved before the grid was drawn.
									m_rdGDI.SetClipRect(gridClip);
								}
								if (axisState.amyjr)
								{
									// The following alignment cases undo the earlier shift of
									// axisX, so axisRect.X ends at or near axisX. Left: axisX - 3
									// + 3 - 3. Center: axisLineX = axisX + 1, X = axisLineX - 1.5
									// for thickness 3.
									int axisLineX = axisX;
									global::ElvaRo.RenderingDefinitions.RectangleRD axisRect;
									axisRect = default;
									if (axisContext.amykj.m_enumAlignment == AlignmentHorizontal.Left)
									{
										axisLineX += (int)axisContext.amykj.m_dAxisThickness;
										axisRect.X = axisLineX - (int)axisContext.amykj.m_dAxisThickness;
										_ = axisContext.amykj.m_scaleNib.m_size.m_dWidth;
									}
									else if (axisContext.amykj.m_enumAlignment == AlignmentHorizontal.Center)
									{
										axisLineX += (int)axisContext.amykj.m_dAxisThickness / 2;
										axisRect.X = axisLineX - (float)axisContext.amykj.m_dAxisThickness / 2f;
										_ = axisContext.amykj.m_scaleNib.m_size.m_dWidth / 2.0;
									}
									else if (axisContext.amykj.m_enumAlignment == AlignmentHorizontal.Right)
									{
										axisRect.X = axisLineX;
									}
									axisRect.Width = (float)axisContext.amykj.m_dAxisThickness;
									// The rectangle covers the whole segment height, half a pixel
									// above its top. It is stored on the axis as m_rectAxisLine.
									axisRect.Y = segmentTop - 0.5f;
									axisRect.Height = segmentHeight;
									axisContext.amykj.m_rectAxisLine = axisRect;
									int paletteStepCount = 0;
									if ((axisContext.amykj.m_paletteSeries is not null && axisContext.amykj.m_paletteSeries.m_palette is not null) && (axisContext.amykj.m_paletteSeries.m_palette.m_listSteps is not null))
									{
										paletteStepCount = axisContext.amykj.m_paletteSeries.m_palette.m_listSteps.Count;
									}
									// True only when the axis uses a palette that has at least one
									// step.
									bool usesPalette = axisContext.amykj.m_bUsePalette ? (paletteStepCount > 0) : false;
									// A zero thickness or empty segment draws no axis line.
									if (0f < axisRect.Width && 0f < axisRect.Height)
									{
										m_rdGDI.FillRectangle(axisRect, axisContext.amykj.m_axisColor);
									}
									// Minor ticks are drawn from m_tickPoints filtered to the
									// segment, and only for non-custom ticks.
									if (axisContext.amykj.m_minorTickStyle is not null && axisContext.amykj.m_tickPoints is not null && axisContext.amykj.m_tickPoints.Length != 0 && axisContext.amykj.m_minorTickStyle.m_bVisible && !axisContext.amykj.m_bCustomTicksEnabled)
									{
										LineStyle minorTickLineStyle = new(null)
										{
											m_enumAntiAliasing = LineAntialias.None
										};
										minorTickLineStyle.m_color = axisContext.amykj.m_minorTickStyle.m_colorRD;
										minorTickLineStyle.m_enumPattern = LinePattern.Solid;
										minorTickLineStyle.m_iPatternScale = 1;
										minorTickLineStyle.m_dWidth = 1.0;
										global::ElvaRo.RenderingDefinitions.PointFloat[] minorTickPoints = FilterPointsByY(axisContext.amykj.m_tickPoints.ToChartType(), segmentTop, segmentTop + segmentHeight).ToRenderingType();
										RenderPrimitive minorTickShape = m_rdGDI.CreateLine(minorTickPoints, true, minorTickLineStyle, true);
										m_rdGDI.DrawPrimitive(minorTickShape, true);
										minorTickLineStyle.Dispose();
									}
									if (axisContext.amykj.m_majorTickStyle is not null && tickPoints is not null && tickPointCount > 0 && axisContext.amykj.m_majorTickStyle.m_bVisible)
									{
										LineStyle majorTickLineStyle = new(null)
										{
											m_enumAntiAliasing = LineAntialias.None
										};
										majorTickLineStyle.m_color = axisContext.amykj.m_majorTickStyle.m_colorRD;
										majorTickLineStyle.m_enumPattern = LinePattern.Solid;
										majorTickLineStyle.m_iPatternScale = 1;
										majorTickLineStyle.m_dWidth = 1.0;
										RenderPrimitive majorTickShape = null;
										// The axis's m_drawResource4 is disposed and nulled before
										// the major ticks are drawn. Custom ticks are coloured per
										// tick by customTickStyles.
										global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axisContext.amykj.m_drawResource4);
										if (axisContext.amykj.m_bCustomTicksEnabled)
										{
											majorTickShape = m_rdGDI.CreateColoredLine(clippedTickPoints, true, majorTickLineStyle, false, customTickStyles);
										}
										else
										{
											majorTickShape = m_rdGDI.CreateLine(clippedTickPoints, true, majorTickLineStyle, true);
										}
										m_rdGDI.DrawPrimitive(majorTickShape, true);
										majorTickLineStyle.Dispose();
									}
									if (axisContext.amykj.m_title is not null && axisContext.amykj.m_title.m_bVisible)
									{
										int titleX = axisX;
										int titleDistance = axisContext.amykj.m_title.m_iDistanceFromAxis;
										// Auto placement pushes the title outward by the larger of
										// thickness and tick length (custom ticks included), plus
										// the gap and the label size. For example, 3, 6, gap 4 and
										// labels 30 give 40. The configured distance is set to 0
										// while the render info is built and then restored.
										if (titleAutoPlacement)
										{
											YAxisTitleAlignmentHorizontal titleAlign = axisContext.amykj.m_title.m_enumHorizAlign;
											int tickLength = 0;
											if (axisContext.amykj.m_majorTickStyle is not null)
											{
												tickLength = axisContext.amykj.m_majorTickStyle.m_iLineLength;
											}
											int customTickLength = 0;
											if (axisContext.amykj.m_bCustomTicksEnabled)
											{
												customTickLength = axisContext.amykj.GetCustomAxisMaxTickLength();
												if (tickLength < customTickLength)
												{
													tickLength = customTickLength;
												}
											}
											int titleOffset = (int)(global::System.Math.Max(axisContext.amykj.m_dAxisThickness, tickLength) + axisContext.amykj.m_dLabelTickGap);
											if (axisContext.amykj.m_bLabelsVisible)
											{
												titleOffset += (int)axisContext.amykj.m_fValueLabelMaxSize;
											}
											if (titleAlign == YAxisTitleAlignmentHorizontal.Right)
											{
												titleX += titleOffset;
											}
											else if (titleAlign == YAxisTitleAlignmentHorizontal.Left)
											{
												titleX -= titleOffset;
											}
											axisContext.amykj.m_title.m_iDistanceFromAxis = 0;
										}
										global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleLabel = CreateYAxisTitleRenderInfo(axisContext.amykj, axisContext.amykj.m_title, titleX, segmentTop, segmentTop + segmentHeight, ref titleLabels);
										axisContext.amykj.m_title.m_iDistanceFromAxis = titleDistance;
										// The framing box is measured with a font at 0.9 of the
										// title size. The axis title's m_rectTextMeasured is
										// swapped temporarily and restored once the box is drawn.
										titleLabel.m_rectFTextMeasured = amxcp(axisContext.amykj.m_title.m_strTitleText, axisContext.amykj.m_title.m_font);
										global::ElvaRo.RenderingDefinitions.PointFloat titleCenter = GetLabelPosition(titleLabel, amxcp);
										global::ElvaRo.RenderingDefinitions.RectangleRD savedTitleRect = axisContext.amykj.m_title.m_rectTextMeasured;
										global::ElvaRo.RenderingDefinitions.SharedFont titleFont = new(axisContext.amykj.m_title.m_font, axisContext.amykj.m_title.m_font.Size * 0.9f);
										axisContext.amykj.m_title.m_rectTextMeasured = amxcp(axisContext.amykj.m_title.m_strTitleText, titleFont);
										global::ElvaRo.RenderingDefinitions.RectangleRD titleRect = new(titleCenter.X - (axisContext.amykj.m_title.m_rectTextMeasured.Width / 2f), titleCenter.Y - (axisContext.amykj.m_title.m_rectTextMeasured.Height / 2f), axisContext.amykj.m_title.m_rectTextMeasured.Width, axisContext.amykj.m_title.m_rectTextMeasured.Height);
										DrawRectangle(titleRect, new PointFloat(0.5f, 0.5f), axisContext.amykj.m_title.m_fill, false, global::ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisContext.amykj.m_title.m_dAngle, axisContext.amykj.m_title.m_border.m_style, (float)axisContext.amykj.m_title.m_border.m_dWidth, axisContext.amykj.m_title.m_border.m_color1, axisContext.amykj.m_title.m_border.m_color2);
										axisContext.amykj.m_title.m_rectTextMeasured = savedTitleRect;
									}
									if (axisContext.amykj.m_units is not null)
									{
										// The units draw rectangle is cleared on every pass, even
										// when the units are hidden.
										axisContext.amykj.m_units.m_rectDraw = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
									}
									if (axisContext.amykj.m_units is not null && axisContext.amykj.m_units.m_bVisible)
									{
										int unitsX = axisX;
										int unitsDistance = axisContext.amykj.m_units.m_iDistanceFromAxis;
										if (titleAutoPlacement)
										{
											YAxisTitleAlignmentHorizontal unitsAlign = axisContext.amykj.m_units.m_enumHorizAlign;
											int unitsTickLength = 0;
											if (axisContext.amykj.m_majorTickStyle is not null)
											{
												unitsTickLength = axisContext.amykj.m_majorTickStyle.m_iLineLength;
											}
											// Units use the tick length from the style only, and
											// add the gap only when labels are shown, plus 4
											// pixels. For example, 3, 6, gap 4 and labels 30 give
											// 40 + 4 = 44.
											int unitsOffset = global::System.Math.Max((int)axisContext.amykj.m_dAxisThickness, unitsTickLength);
											if (axisContext.amykj.m_bLabelsVisible)
											{
												unitsOffset += (int)(axisContext.amykj.m_dLabelTickGap + axisContext.amykj.m_fValueLabelMaxSize);
											}
											if (unitsAlign == YAxisTitleAlignmentHorizontal.Left)
											{
												unitsX -= unitsOffset + 4;
											}
											else if (unitsAlign == YAxisTitleAlignmentHorizontal.Right)
											{
												unitsX += unitsOffset + 4;
											}
											axisContext.amykj.m_units.m_iDistanceFromAxis = 0;
										}
										// Units are measured with a 0.9-size font both for the
										// label and for the framing box, and the stored
										// measurement is restored after drawing.
										global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = new(axisContext.amykj.m_units.m_font, axisContext.amykj.m_units.m_font.Size * 0.9f);
										global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsLabel = CreateYAxisTitleRenderInfo(axisContext.amykj, axisContext.amykj.m_units, unitsX, segmentTop, segmentTop + segmentHeight, ref titleLabels);
										axisContext.amykj.m_units.m_iDistanceFromAxis = unitsDistance;
										unitsLabel.m_rectFTextMeasured = amxcp(axisContext.amykj.m_units.m_strTitleText, unitsFont);
										global::ElvaRo.RenderingDefinitions.PointFloat unitsCenter = GetLabelPosition(unitsLabel, amxcp);
										global::ElvaRo.RenderingDefinitions.RectangleRD savedUnitsRect = axisContext.amykj.m_units.m_rectTextMeasured;
										axisContext.amykj.m_units.m_rectTextMeasured = amxcp(axisContext.amykj.m_units.m_strTitleText, unitsFont);
										global::ElvaRo.RenderingDefinitions.RectangleRD unitsRect = new(unitsCenter.X - (axisContext.amykj.m_units.m_rectTextMeasured.Width / 2f), unitsCenter.Y - (axisContext.amykj.m_units.m_rectTextMeasured.Height / 2f), axisContext.amykj.m_units.m_rectTextMeasured.Width, axisContext.amykj.m_units.m_rectTextMeasured.Height);
										DrawRectangle(unitsRect, new PointFloat(0.5f, 0.5f), axisContext.amykj.m_units.m_fill, false, global::ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisContext.amykj.m_units.m_dAngle, axisContext.amykj.m_units.m_border.m_style, (float)axisContext.amykj.m_units.m_border.m_dWidth, axisContext.amykj.m_units.m_border.m_color1, axisContext.amykj.m_units.m_border.m_color2);
										axisContext.amykj.m_units.m_rectTextMeasured = savedUnitsRect;
									}
								}
								if (axisContext.amykj.m_miniScale is not null & axisState.amyjr && axisContext.amykj.m_miniScale.m_bVisible)
								{
									// Clipping is switched off while the mini scale is rendered,
									// and the previous clip is restored after.
									global::ElvaRo.RenderingDefinitions.RectangleRD savedMiniScaleClip = m_rdGDI.GetClipRect();
									m_rdGDI.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
									int sameAlignedCount = 0;
									int ownIndex = 0;
									// In the Layered layout, the count covers the other axes in
									// the full Y axis list whose mini scale shares both
									// alignments. ownIndex is this axis's position in that list.
									if (yAxesLayout == YAxesLayout.Layered)
									{
										for (int otherIndex = 0; otherIndex < m_viewXY.m_listYAxes.Count; otherIndex++)
										{
											if (m_viewXY.m_listYAxes[otherIndex] != axisContext.amykj)
											{
												if (m_viewXY.m_listYAxes[otherIndex].m_miniScale.m_enumHorizAlign == axisContext.amykj.m_miniScale.m_enumHorizAlign && m_viewXY.m_listYAxes[otherIndex].m_miniScale.m_enumVertAlign == axisContext.amykj.m_miniScale.m_enumVertAlign)
												{
													sameAlignedCount++;
												}
											}
											else
											{
												ownIndex = otherIndex;
											}
										}
									}
									int offsetX = 0;
									int offsetY = 0;
									// Mini scales sharing an alignment are spread horizontally by
									// two widths each. For example, width 10, two others and
									// ownIndex 1 give 0 for Center ((-3 × 20) / 2 + 20 + 10) and
									// -20 for Right (20 - 40).
									if (sameAlignedCount > 0)
									{
										if (axisContext.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
										{
											offsetX = ownIndex * (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth * 2;
										}
										else if (axisContext.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
										{
											offsetX = (((-(sameAlignedCount + 1) * (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth * 2) / 2) + (ownIndex * (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth * 2)) + (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth;
										}
										else if (axisContext.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
										{
											offsetX = (ownIndex * (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth * 2) - (sameAlignedCount * (int)axisContext.amykj.m_miniScale.m_preferredSize.m_dWidth * 2);
										}
									}
									RenderMiniScale(axisContext.amykj, segmentTop, segmentTop + segmentHeight, offsetX, offsetY, ref miniScaleLabels);
									m_rdGDI.SetClipRect(savedMiniScaleClip);
								}
							}
						}
					}
				}
				// Value labels are drawn under the current clip. Mini-scale labels and titles
				// follow with clipping off, and then all three batches are disposed and cleared.
				m_rdGDI.DrawTexts(labelState.amykh);
				savedClip = m_rdGDI.GetClipRect();
				m_rdGDI.SetClipRect(GDIRectFEmpty);
				if (miniScaleLabels.Count > 0)
				{
					m_rdGDI.DrawTexts(miniScaleLabels);
				}
				if (titleLabels.Count > 0)
				{
					m_rdGDI.DrawTexts(titleLabels);
				}
				m_rdGDI.SetClipRect(savedClip);
				ExtensionsClass.DisposeAllAndClear(miniScaleLabels);
				ExtensionsClass.DisposeAllAndClear(titleLabels);
				ExtensionsClass.DisposeAllAndClear(labelState.amykh);
			}
			catch (Exception exception)
			{
				// The exception text and stack trace are sent as a warning, so a drawing failure
				// does not leave this method.
				HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, exception.ToString(), exception.StackTrace, false, exception);
			}
		}
	}
}
