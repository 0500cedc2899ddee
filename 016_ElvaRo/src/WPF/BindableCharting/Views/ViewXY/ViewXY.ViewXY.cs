/*
 * Turns axis values into pixel positions for an XY view and zooms its axes by a factor around a
 * screen point. The zoom computes new limits into each axis's m_dBeforeZoomMin and
 * m_dBeforeZoomMax, fires the before-zoom event, applies the limits only if m_bCancelZooming stays
 * false, and then redraws. While it works, it raises m_chart.m_iBeginEndUpdateCount so that
 * rendering waits. The converters all use the same linear rule: start at the plot edge for the
 * axis minimum and add (value − minimum) × pixels-per-unit. A reversed axis starts from the
 * opposite edge and negates the factor. Logarithmic axes swap in LogClamp values and the axis log
 * limits.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;

using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		#region --- Software internal use methods ---

		/// <summary>
		/// Zoom in or out by given zoom factor center point.
		/// </summary>
		/// <param name="zoomCenterCoord">Zoom center point.</param>
		/// <param name="zoomFactor">Zoom factor.</param>
		/// <param name="zoomX">Should X axis be zoomed.</param>
		/// <param name="zoomY">Should Y axis be zoomed.</param>
		internal void DoZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool skipStackedSymmetricalYZoom, bool wheel)
		{
			// Added in the pixel margin terms so that the right or bottom edge counts as the last
			// pixel inside the plot, not the first pixel past it.
			int plusOne = 1;
			// With no chart there are no client sizes or margins, so the method does nothing.
			if (m_chart != null)
			{
				//// Reset befor zoom values
				InitializeBeforeZoomValuesOnAxes(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);

				// The reset above runs even when the pointer is outside the plot. Only a point
				// strictly inside the view margins leads to a zoom.
				if (zoomCenterCoord.X > this.m_iMarginLeft && zoomCenterCoord.X < m_chart.m_iClientSizeW - this.m_iMarginRight
					&& zoomCenterCoord.Y > this.m_iMarginTop
					&& zoomCenterCoord.Y < m_chart.m_iClientSizeH - this.m_iMarginBottom)
				{
					// Zero, negative and tiny factors are raised to 0.001, so 1 / zoomFactor stays
					// finite and at most about a 1000× zoom-out per call.
					if (zoomFactor < 0.001)
					{
						zoomFactor = 0.001;
					}

					// Suspend rendering while axis ranges are changed.
					lock (m_chart.m_renderingStateLock)
					{
						// The counter is raised under the rendering lock so that any draw request
						// made while the axis limits change is held back until the matching
						// decrement.
						m_chart.m_iBeginEndUpdateCount++;
					}
					bool bUserCanceledOperation = true;



					#region --- X AXES ---
					if (zoomX)
					{
						IList<AxisX> xAxes = m_listXAxes;
						// A null axis list is treated as empty.
						foreach (AxisX xAxis in xAxes ?? EmptyList<AxisX>.Value)
						{
							if (xAxis.m_bZoomingEnabled)
							{
								// Seeds the pending limits with the current range, so an axis
								// whose conversion gives NaN keeps its range when the limits are
								// applied.
								xAxis.m_dBeforeZoomMin = xAxis.m_dMinimum;
								xAxis.m_dBeforeZoomMax = xAxis.m_dMaximum;

								// Axes whose GetAxisRangeOnPoint returns null at the pointer keep
								// their current range.
								AxisRange ar = xAxis.GetAxisRangeOnPoint(zoomCenterCoord.X, zoomCenterCoord.Y, 0, false);
								if (ar != null)
								{
									if (xAxis.m_scaleType == ScaleType.Linear)
									{
										double zoomCenterValue = 0;
										xAxis.CoordToValueNonDPI(zoomCenterCoord.X, out zoomCenterValue);

										if (!double.IsNaN(zoomCenterValue))
										{
											// Pixel widths come from the chart's original margins.
											// Example: width 1000 and margins 50/50 give iMarginLR
											// 900. A pointer at X 500 then gives iMarginL 450 and
											// iMarginR 449.
											int iMarginLR = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginLeft - m_chart.m_iOrigMarginRight;
											int iMarginL = zoomCenterCoord.X - m_chart.m_iOrigMarginLeft;
											int iMarginR = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginRight - zoomCenterCoord.X - plusOne;

											if (xAxis.HasEnabledScaleBreaks())
											{
												// With scale breaks the new span is worked out in
												// pixels and converted back through the breaks. For
												// factor 2 and iMarginLR 900, the edges land 225
												// pixels left of the pointer and about 224.5 pixels
												// right of it.
												double zoomFactorInverted = (1 / zoomFactor) * iMarginLR;
												int tmpIMarginL = (int)(zoomCenterCoord.X - (zoomFactorInverted * iMarginL) / iMarginLR);
												int tmpIMarginR = (int)(zoomCenterCoord.X + (zoomFactorInverted * iMarginR) / iMarginLR);

												double tmpMinimum = xAxis.CoordToValueWithScaleBreaks(tmpIMarginL);
												double tmpMaximum = xAxis.CoordToValueWithScaleBreaks(tmpIMarginR);

												if (!double.IsNaN(tmpMinimum) && !double.IsNaN(tmpMaximum))
												{
													// The two converted ends may come back in either
													// order, so the smaller one always becomes the
													// minimum.
													if (tmpMinimum < tmpMaximum)
													{
														xAxis.m_dBeforeZoomMin = tmpMinimum;
														xAxis.m_dBeforeZoomMax = tmpMaximum;
													}
													else
													{
														xAxis.m_dBeforeZoomMin = tmpMaximum;
														xAxis.m_dBeforeZoomMax = tmpMinimum;
													}
												}
											}
											else
											{
												// Example with range 0..100, factor 2, center value
												// 50 and the margins above: the span is 50, the new
												// minimum is 50 − 50·450/900 = 25 and the new
												// maximum is about 74.94. The value under the
												// pointer stays at the same pixel.
												double scaleRange = (xAxis.m_dMaximum - xAxis.m_dMinimum);
												double zoomFactorInverted = (1 / zoomFactor) * scaleRange;
												if (!xAxis.m_bReversed)
												{
													xAxis.m_dBeforeZoomMin = (zoomCenterValue) - (zoomFactorInverted * iMarginL) / iMarginLR;
													xAxis.m_dBeforeZoomMax = (zoomCenterValue) + (zoomFactorInverted * iMarginR) / iMarginLR;
												}
												else
												{
													// On a reversed axis the left pixel distance belongs
													// to the maximum side, so the two margins swap
													// roles.
													xAxis.m_dBeforeZoomMin = (zoomCenterValue) - (zoomFactorInverted * iMarginR) / iMarginLR;
													xAxis.m_dBeforeZoomMax = (zoomCenterValue) + (zoomFactorInverted * iMarginL) / iMarginLR;
												}
											}
										}
									}
									else
									{
										// A logarithmic axis is zoomed in pixel space. The
										// pointer's distance to each plot edge is divided by the
										// factor, and the resulting pixels are converted back to
										// values. For example, 450 pixels at factor 2 puts the new
										// left edge 225 pixels from the pointer.
										int iMarginL = zoomCenterCoord.X - m_chart.m_iOrigMarginLeft;
										int iMarginR = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginRight - zoomCenterCoord.X;

										double zoomFactorInverted = (1 / zoomFactor) * iMarginL;
										double zoomFactorInverted2 = (1 / zoomFactor) * iMarginR;

										double tmpMinLogValue;
										double tmpMaxLogValue;

										xAxis.CoordToValueNonDPI(zoomCenterCoord.X - (int)zoomFactorInverted, out tmpMinLogValue);
										xAxis.CoordToValueNonDPI(zoomCenterCoord.X + (int)zoomFactorInverted2, out tmpMaxLogValue);

										if (!double.IsNaN(tmpMinLogValue) && !double.IsNaN(tmpMaxLogValue))
										{
											if (!xAxis.m_bReversed)
											{
												xAxis.m_dBeforeZoomMin = tmpMinLogValue;
												xAxis.m_dBeforeZoomMax = tmpMaxLogValue;
											}
											else
											{
												xAxis.m_dBeforeZoomMin = tmpMaxLogValue;
												xAxis.m_dBeforeZoomMax = tmpMinLogValue;
											}
										}
									}
								}
							}
						}
					}
					#endregion


					#region --- Y AXES ---
					if (zoomY)
					{
						IList<AxisY> yAxes;
						bool resetAll = false;

						//// Stacked or segmented layout with several Y axes zooms all Y axes around their centers, unless Alt is held.
						if (!(m_zoomPanOptions.m_bAltEnabled == true && (m_chart.GetModifierKeys() & ModKeys.Alt) != 0)
							&& (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
							&& skipStackedSymmetricalYZoom == false)
						{
							// Symmetric zoom applies only when more than one Y axis exists.
							// Otherwise the pointer-centered path below runs.
							resetAll = ((m_listYAxes != null ? m_listYAxes.Count : 0) > 1);
						}

						if (resetAll == true)
						{
							yAxes = m_listYAxes;
							foreach (AxisY yAxis in yAxes ?? EmptyList<AxisY>.Value)
							{
								if (yAxis.m_bZoomingEnabled)
								{
									if (yAxis.m_scaleType == ScaleType.Linear)
									{
										// Each axis zooms about its own middle. Example: 0..100 at
										// factor 2 has center 50 and half-range 25, which gives
										// 25..75.
										double center = (yAxis.m_dMinimum + yAxis.m_dMaximum) / 2;
										double scaleRange = (yAxis.m_dMaximum - yAxis.m_dMinimum) / (zoomFactor) / 2;

										// Set up minimum on valueaxis.
										yAxis.m_dBeforeZoomMin = center - scaleRange;
										yAxis.m_dBeforeZoomMax = center + scaleRange;
									}
									else
									{
										// Logarithmic axes are halved around their middle in
										// screen pixels and then converted back. The pixel ends
										// are swapped for a non-reversed axis, because screen Y
										// grows downward.
										float yMinCoord = yAxis.ValueToCoord(yAxis.m_dMinimum, true);
										float yMaxCoord = yAxis.ValueToCoord(yAxis.m_dMaximum, true);

										float center = (yMinCoord + yMaxCoord) / 2;
										float scaleRange = (float)(System.Math.Abs((yMaxCoord - yMinCoord) / 2) / zoomFactor);

										if (yAxis.m_bReversed)
										{
											yMinCoord = center - scaleRange;
											yMaxCoord = center + scaleRange;
										}
										else
										{
											yMinCoord = center + scaleRange;
											yMaxCoord = center - scaleRange;
										}

										double tmpMinLogValue;
										double tmpMaxLogValue;
										yAxis.CoordToValue(yMinCoord, out tmpMinLogValue, true);
										yAxis.CoordToValue(yMaxCoord, out tmpMaxLogValue, true);

										yAxis.m_dBeforeZoomMin = tmpMinLogValue;
										yAxis.m_dBeforeZoomMax = tmpMaxLogValue;
									}
								}
							}
						}
						else
						{
							// Handle round case.
							#region --- round case ---
							GraphSegmentInfo gsdi = m_drawRoundGsdi;

							// Only the segment whose top-to-bottom pixel band contains the
							// pointer's Y is zoomed, using the Y axes in that segment.
							for (int i = 0; i < gsdi.SegmentCount; i++)
							{
								float top = gsdi.SegmentTops[i];
								float height = gsdi.SegmentBottoms[i] - top;

								if (zoomCenterCoord.Y >= top && zoomCenterCoord.Y <= gsdi.SegmentBottoms[i])
								{
									yAxes = GetYAxesInSegment(i);
									foreach (AxisY yAxis in yAxes ?? EmptyList<AxisY>.Value)
									{
										if (yAxis.m_bZoomingEnabled)
										{
											if (yAxis.m_scaleType == ScaleType.Linear)
											{
												// Example: top 0, height 401, pointer Y 100, range
												// 0..100, factor 2. The value under the pointer is
												// about 75, iMarginB is 100 and iMarginT is 300. The
												// new range is 75 − 50·300/400 = 37.5 up to 75 +
												// 50·100/400 = 87.5.
												double center = yAxis.CoordToValue(zoomCenterCoord.Y, top, height);
												double scaleRange = (yAxis.m_dMaximum - yAxis.m_dMinimum);
												double zoomFactorInverted = (1 / zoomFactor) * scaleRange;
												double iMarginB = (zoomCenterCoord.Y - top);
												double iMarginT = (top + height - 1) - zoomCenterCoord.Y;

												if (!yAxis.m_bReversed)
												{
													yAxis.m_dBeforeZoomMin = (center) - (zoomFactorInverted * iMarginT / (height - plusOne));
													yAxis.m_dBeforeZoomMax = (center) + (zoomFactorInverted * iMarginB / (height - plusOne));
												}
												else
												{
													yAxis.m_dBeforeZoomMin = (center) - (zoomFactorInverted * iMarginB / (height - plusOne));
													yAxis.m_dBeforeZoomMax = (center) + (zoomFactorInverted * iMarginT / (height - plusOne));
												}
											}
											else
											{
												double tmpMaxLogValue;
												double tmpMinLogValue;

												// Log Y works in pixels. The new top and bottom
												// pixels sit at the pointer's distances to the
												// segment edges divided by the factor, and are then
												// converted to values.
												tmpMaxLogValue = yAxis.CoordToValue(zoomCenterCoord.Y, top, height);

												double iMarginBottom = (zoomCenterCoord.Y - top);
												double iMarginTop = (top + height - plusOne) - zoomCenterCoord.Y;
												double zoomFactorInverted = (1 / zoomFactor) * iMarginBottom;
												double zoomFactorInverted2 = (1 / zoomFactor) * iMarginTop;

												tmpMaxLogValue = yAxis.CoordToValue((float)(zoomCenterCoord.Y - zoomFactorInverted), top, height);
												tmpMinLogValue = yAxis.CoordToValue((float)(zoomCenterCoord.Y + zoomFactorInverted2), top, height);

												if (!yAxis.m_bReversed)
												{
													yAxis.m_dBeforeZoomMin = tmpMinLogValue;
													yAxis.m_dBeforeZoomMax = tmpMaxLogValue;
												}
												else
												{
													yAxis.m_dBeforeZoomMin = tmpMaxLogValue;
													yAxis.m_dBeforeZoomMax = tmpMinLogValue;
												}
											}
										}
									}
								}
							}
							#endregion
						}
					}
					#endregion


					// Handlers receive copies of the axis lists. If m_bCancelZooming is set once
					// the event has fired, the pending limits are computed but not applied.
					if (bUserCanceledOperation)
					{

						//// Fire before zooming event for all axes.
						this.FireBeforeZoomingEvent(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, true, wheel);
						if (!m_bCancelZooming)
						{
							// Set axis minimum and maximum, when operation is successful..
							this.SetAxisMinMaxAfterSuccessfullZoom(m_listXAxes, m_listYAxes);
							FireAfterZoomingEvent();
						}
					}

					// Recalculate axes
					if (m_autoLabelLocator != null)
					{
						// Label positions are recomputed even when zooming was canceled.
						m_autoLabelLocator.FullRecalculatePositions();
					}

					//// Set ZoomPanState
					ZoomPanState = ZoomPanState2D.ZoomByFactor;

					// re-render..
					lock (m_chart.m_renderingStateLock)
					{
						m_chart.m_iBeginEndUpdateCount--;
					}
					// The chart is drawn only when this call dropped the counter to zero. When the
					// zoom runs inside an outer update bracket, drawing is left to the outer
					// release.
					if (m_chart.m_iBeginEndUpdateCount == 0)
					{
						m_chart.DoDrawChart();
					}
				}

			}
		}

		/// <summary>
		/// Returns the view to the idle zoom/pan state after the base class resets its interaction
		/// state.
		/// </summary>
		internal override void ResetInteractedObjectState()
		{
			base.ResetInteractedObjectState();

			//// Set zoomPanState
			ZoomPanState = ZoomPanState2D.Idle;
		}

		/// <summary>
		/// Maps one value pair to a pixel. X is delegated to the axis. For Y, a linear example: top
		/// 10, height 201, range 0..100 gives 2 px per unit, so value 25 lands at 10 + 200 − 50 =
		/// 160, or at 60 when reversed. Returns NaN coordinates when there is no chart.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.PointFloat ValueToCoordNonDPI(double xValue, double yValue, float graphSegmentTop, float graphSegmentHeight,
			AxisX xAxis, AxisY yAxis)
		{
			if (m_chart == null)
			{
				return new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			}


			////get the x and y coords
			ElvaRo.RenderingDefinitions.PointFloat result = new ElvaRo.RenderingDefinitions.PointFloat();

			result.X = xAxis.ValueToCoordNonDPI(xValue); //// everything is non-DPI in UpperChartControl WPF

			double yFactor = 0;
			if (yAxis.m_scaleType == ScaleType.Linear)
			{
				if ((yAxis.m_dMaximum - yAxis.m_dMinimum) != 0)
				{
					// A zero-width range leaves the factor at 0, so every value maps to the bottom
					// row, or to the top row when reversed.
					yFactor = (graphSegmentHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);
				}

				if (yAxis.m_bReversed)
				{
					result.Y = (float)(graphSegmentTop - (((yValue - yAxis.m_dMinimum) * (-yFactor))));
				}
				else
				{
					result.Y = (float)(graphSegmentTop + (graphSegmentHeight - 1) - (((yValue - yAxis.m_dMinimum) * (yFactor))));
				}
			}
			else
			{
				if (yAxis.m_bReversed)
				{
					// Log axes use the clamped log of the value against the axis log limits,
					// measured from the top when reversed and from the bottom otherwise.
					result.Y = (float)((graphSegmentTop) + (((yAxis.LogClamp(yValue) - yAxis.m_dLogMinimum) * (graphSegmentHeight - 1)) / (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum)));
				}
				else
				{
					result.Y = (float)((graphSegmentTop) + graphSegmentHeight - 1 - (((yAxis.LogClamp(yValue) - yAxis.m_dLogMinimum) * (graphSegmentHeight - 1)) / (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum)));
				}
			}

			return result;
		}

		/// <summary>
		/// Batch version for PointFloat input. It returns an empty array when there is no input or
		/// no chart. X uses the passed xAxisMin/xAxisMax and the view width, while Y uses the
		/// axis's own limits.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.PointFloat[] ValuesToCoordsNonDPI(PointFloat[] values, float graphSegmentTop, float graphSegmentHeight, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis)
		{
			//Calculates Pixel ready position.
			if (values == null || m_chart == null)
			{
				return new ElvaRo.RenderingDefinitions.PointFloat[] { };
			}

			/// increasing loop speed by caching.
			int loopCount = values.Length;

			ElvaRo.RenderingDefinitions.PointFloat[] coords = new ElvaRo.RenderingDefinitions.PointFloat[loopCount];
			// When both axes are linear, one pass fills X and Y. Otherwise X and Y are filled in
			// two separate passes, each picking its own linear or log rule.
			if (yAxis.m_scaleType == ScaleType.Linear && xAxis.m_scaleType == ScaleType.Linear)
			{
				double heightValueFactor = 0;
				if ((xAxisMax - xAxisMin) != 0)
				{
					// Despite its name, heightValueFactor is horizontal pixels per X unit: plot
					// width minus one, divided by the X span. widthValueFactor is vertical pixels
					// per Y unit.
					heightValueFactor = ((m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (xAxisMax - xAxisMin));
				}

				double widthValueFactor = 0;
				if ((yAxis.m_dMaximum - yAxis.m_dMinimum) != 0)
				{
					widthValueFactor = ((graphSegmentHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum));
				}

				float renderXPosition = ((float)m_iMarginLeft);
				float renderYPosition = (float)(graphSegmentTop + (graphSegmentHeight - 1));

				// A reversed X axis starts from the right margin and steps leftward. A reversed Y
				// axis starts from the segment top and steps downward.
				if (xAxis.m_bReversed == true)
				{
					renderXPosition = m_chart.m_iClientSizeW - m_iMarginRight;
					heightValueFactor = -heightValueFactor;
				}

				if (yAxis.m_bReversed == true)
				{
					renderYPosition = graphSegmentTop;
					widthValueFactor = -widthValueFactor;
				}

				double yAxisMin = yAxis.m_dMinimum;
				for (int i = 0; i < loopCount; i++)
				{
					//// CoordX = MarginLeft + (((X - XAxisMin) * PlotWidth) / (XAxisMax - XAxisMin));
					//// CoordY = (Top + Height - 1) - (((Y - YAxisMin) * PlotHeight) / (YAxisMax - YAxisMin));
					coords[i].X = (float)(renderXPosition + ((values[i].X - xAxisMin) * (heightValueFactor)));
					coords[i].Y = (float)(renderYPosition - ((values[i].Y - yAxisMin) * (widthValueFactor)));
				}

				return coords;
			}

			if (xAxis.m_scaleType == ScaleType.Linear)
			{
				double xFactor = 0;
				if ((xAxisMax - xAxisMin) != 0)
				{
					xFactor = ((m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (xAxisMax - xAxisMin));
				}

				if (xAxis.m_bReversed == true)
				{
					for (int i = 0; i < loopCount; ++i)
					{
						coords[i].X = (float)(m_chart.m_iClientSizeW - (float)m_iMarginRight - ((values[i].X - xAxisMin) * xFactor));
					}
				}
				else
				{
					for (int i = 0; i < loopCount; ++i)
					{
						coords[i].X = (float)(m_iMarginLeft + ((values[i].X - xAxisMin) * xFactor));
					}
				}
			}
			else
			{
				// The X log span is taken from the passed limits through LogClamp, so the log
				// mapping depends on those arguments and not on the axis's stored log limits.
				double tmpMinLogValue = xAxis.LogClamp(xAxisMin);
				double xLogDiff = xAxis.LogClamp(xAxisMax) - tmpMinLogValue;

				if (xAxis.m_bReversed == true)
				{
					double value;
					for (int i = 0; i < loopCount; i++)
					{
						value = values[i].X;
						coords[i].X = (float)(m_chart.m_iClientSizeW - m_iMarginRight) - (float)((xAxis.LogClamp(value) - tmpMinLogValue) * ((float)(m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight)) / xLogDiff);
					}
				}
				else
				{
					double value;
					for (int i = 0; i < loopCount; i++)
					{
						value = values[i].X;
						coords[i].X = (float)m_iMarginLeft + (float)((xAxis.LogClamp(value) - tmpMinLogValue) * ((float)(m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight)) / xLogDiff);
					}
				}
			}

			// The Y pass reuses the factor scheme of ValueToCoordNonDPI, point by point.
			if (yAxis.m_scaleType == ScaleType.Linear)
			{
				double widthValueFactor = 0;
				if ((yAxis.m_dMaximum - yAxis.m_dMinimum) != 0)
				{
					widthValueFactor = ((graphSegmentHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum));
				}

				if (yAxis.m_bReversed == true)
				{
					for (int i = 0; i < loopCount; ++i)
					{
						coords[i].Y = (float)(graphSegmentTop - ((values[i].Y - yAxis.m_dMinimum) * (-widthValueFactor)));
					}
				}
				else
				{
					for (int i = 0; i < loopCount; ++i)
					{
						coords[i].Y = (float)(graphSegmentTop + (graphSegmentHeight - 1) - ((values[i].Y - yAxis.m_dMinimum) * (widthValueFactor)));
					}
				}
			}
			else
			{
				if (yAxis.m_bReversed == true)
				{
					for (int i = 0; i < loopCount; ++i)
					{
						double value = values[i].Y;
						coords[i].Y = graphSegmentTop + (float)((yAxis.LogClamp(value) - yAxis.m_dLogMinimum) * (graphSegmentHeight - 1) / (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
					}
				}
				else
				{
					for (int i = 0; i < loopCount; ++i)
					{
						double value = values[i].Y;
						coords[i].Y = (graphSegmentTop + graphSegmentHeight - 1) - (float)((yAxis.LogClamp(value) - yAxis.m_dLogMinimum) * (graphSegmentHeight - 1) / (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
					}
				}
			}

			return coords;
		}

		/// <summary>
		/// Fills a column-by-row grid of intensity rendering points with pixel X/Y, value and
		/// color. The caller's jagged array is reused when its outer length and first column length
		/// already match colCount and rowCount. Otherwise a new outer array is made. Any missing or
		/// wrong-sized column is reallocated inside the loops.
		/// </summary>
		internal unsafe void IntensityDataToRenderingPoints(ref ElvaRo.RenderingDefinitions.IntensityRenderingPoint[][] renderingPoints, ElvaRo.WPF.BindableCharting.SeriesXY.IntensitySeriesBase series,
			bool useSourcePointColors, bool showNodes, IntensityGridValuesDataOrder ordering, int sweepPageIndex, IntensityPointMatrix values, float graphSegmentTop, float graphSegmentHeight, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis, int colCount, int rowCount)
		{
			//Calculates Pixel ready position.
			if (values == null || m_chart == null)
			{
				renderingPoints = null;
				return;
			}

			//// initialize array if it is empty
			if (renderingPoints == null || renderingPoints.Length != colCount || (colCount > 0 && renderingPoints[0].Length != rowCount))
			{
				// The new outer array has null columns. Each one is created lazily in whichever
				// loop reaches it first.
				renderingPoints = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[colCount][];
			}
			ElvaRo.RenderingDefinitions.IntensityRenderingPoint[][] mRenderingPoints = renderingPoints;


			// Calculate horizontal and vertical differentials during the rendering
			double heightValueFactor = 0;
			double widthValueFactor = 0;

			if ((xAxisMax - xAxisMin) != 0)
			{
				heightValueFactor = ((m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (xAxisMax - xAxisMin));
			}

			if ((yAxis.m_dMaximum - yAxis.m_dMinimum) != 0)
			{
				// The denominator is min − max, so this factor is negative. Adding it to the
				// bottom pixel moves larger Y values upward without a subtraction.
				widthValueFactor = ((graphSegmentHeight - 1) / (yAxis.m_dMinimum - yAxis.m_dMaximum));
			}

			int transparentColor = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();


			float renderXPosition = m_iMarginLeft;
			float renderYPosition = m_chart.m_iClientSizeW - m_iMarginRight;

			// For sweep page 0 with an active axis range and drawing settings, X uses that range's
			// draw rectangle, page XFactor and range limits instead of the view margins and passed
			// limits.
			if (sweepPageIndex == 0)
			{
				if (xAxis.m_activeAxisRange != null)
				{
					if (xAxis.m_drawingSettings != null)
					{
						renderXPosition = (int)xAxis.m_activeAxisRange.DrawRectangle.Left;
						renderYPosition = (int)xAxis.m_activeAxisRange.DrawRectangle.Right;
						heightValueFactor = xAxis.m_drawingSettings.PageSettings0.XFactor;
						xAxisMin = xAxis.m_activeAxisRange.Minimum;
						xAxisMax = xAxis.m_activeAxisRange.Maximum;
					}
				}
			}

			// The last column is pushed sideways by the triangle edge increment. The sign flips on
			// a reversed X axis so that the push follows the direction of increasing X.
			float edgeInc = LightningChart.m_fTriangleEdgeInc;
			if (xAxis.m_bReversed == true)
			{
				renderXPosition = renderYPosition;
				heightValueFactor = -heightValueFactor;
				edgeInc = -edgeInc;
			}

			bool yAxisReversed = yAxis.m_bReversed;
			// Y starts at the segment's bottom pixel, or at its top pixel when reversed. Negating
			// the factor keeps larger values moving away from that start edge.
			float renderYAtYMin = graphSegmentTop + (graphSegmentHeight - 1);
			if (yAxis.m_bReversed == true)
			{
				renderYAtYMin = graphSegmentTop;

				widthValueFactor = -widthValueFactor;
			}

			// It is faster to have 2 loops: one for proper ordering of renderingPoints, one for color
			// This is only useful when having multiple values in one step for X or when there are more Y values than X values
			// When the Y axis is reversed, the Y values of every row must be modified
			double yAxisMin = yAxis.m_dMinimum;

			// Linear on both axes takes one pass per cell and walks each column through a pinned
			// pointer. It returns early, so the split X and Y passes below run only for a
			// logarithmic axis.
			if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
			{
				for (int col = 0; col < colCount; col++)
				{
					if (mRenderingPoints[col] == null || mRenderingPoints[col].Length != rowCount)
					{
						mRenderingPoints[col] = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[rowCount];
					}
					// The column array is pinned so the pointer stays valid while result advances
					// one element per row.
					fixed (ElvaRo.RenderingDefinitions.IntensityRenderingPoint* intensityResultArrayPtr = mRenderingPoints[col])
					{
						ElvaRo.RenderingDefinitions.IntensityRenderingPoint* result = intensityResultArrayPtr;
						for (int row = 0; row < rowCount; row++)
						{
							IntensityPoint value = values[col][row];
							result->X = (float)(renderXPosition + ((value.X - xAxisMin) * (heightValueFactor)));
							result->Y = (float)(renderYAtYMin + ((value.Y - yAxisMin) * (widthValueFactor)));
							result->Value = (float)value.Value;
							if (col == (colCount - 1))
							{
								result->X += edgeInc;
							}
							// The row drawn at the bottom edge of the plot (row 0, or the last row
							// when Y is reversed) is shifted vertically by the triangle edge
							// increment.
							if ((yAxisReversed == false && row == 0) || (yAxisReversed == true && row == rowCount - 1))
							{
								result->Y += LightningChart.m_fTriangleEdgeInc;
							}
							// Source colors are read as [col][row] for rowColumn ordering and as
							// [row][col] otherwise. If neither source colors nor nodes are used,
							// Color keeps whatever the reused array already held.
							if (useSourcePointColors == true)
							{
								if (ordering == IntensityGridValuesDataOrder.rowColumn)
								{
									result->Color = series.m_aFastColorsData[col][row];
								}
								else
								{
									result->Color = series.m_aFastColorsData[row][col];
								}
							}
							else if (showNodes == true)
							{
								result->Color = transparentColor;
							} // color channel

							result += 1;
						} // row
					} // col
				}
				return;
			}
			else
			{
				if (xAxis.m_scaleType == ScaleType.Logarithmic)
				{
					// X log mapping: the clamped log offset from the minimum times the plot width,
					// divided by the log span. The span is negated for a reversed axis so that
					// points step left from the right edge.
					double tmpMinLogValue = xAxis.LogClamp(xAxisMin);
					double xLogDiff = xAxis.LogClamp(xAxisMax) - tmpMinLogValue;
					float tmpMargins = m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight;
					if (xAxis.m_bReversed == true)
					{
						xLogDiff = -xLogDiff;
					}
					for (int col = 0; col < colCount; col++)
					{
						if (mRenderingPoints[col] == null || mRenderingPoints[col].Length != rowCount)
						{
							mRenderingPoints[col] = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[rowCount];
						}
						for (int row = 0; row < rowCount; row++)
						{
							IntensityPoint value = values[col][row];
							if (useSourcePointColors == true)
							{
								if (ordering == IntensityGridValuesDataOrder.rowColumn)
								{
									mRenderingPoints[col][row].Color = series.m_aFastColorsData[col][row];
								}
								else
								{
									mRenderingPoints[col][row].Color = series.m_aFastColorsData[row][col];
								}
							}
							else if (showNodes == true)
							{
								mRenderingPoints[col][row].Color = transparentColor;
							} // color channel
							double xValue = value.X;
							mRenderingPoints[col][row].Value = (float)value.Value;
							mRenderingPoints[col][row].X = renderXPosition + (float)((xAxis.LogClamp(xValue) - tmpMinLogValue) * tmpMargins / xLogDiff);
							if (col == (colCount - 1))
							{
								mRenderingPoints[col][row].X += edgeInc;
							}
						} // row
					} // col
				}
				else
				{
					for (int col = 0; col < colCount; col++)
					{
						if (mRenderingPoints[col] == null || mRenderingPoints[col].Length != rowCount)
						{
							mRenderingPoints[col] = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[rowCount];
						}
						for (int row = 0; row < rowCount; row++)
						{
							IntensityPoint value = values[col][row];
							if (useSourcePointColors == true)
							{
								if (ordering == IntensityGridValuesDataOrder.rowColumn)
								{
									mRenderingPoints[col][row].Color = series.m_aFastColorsData[col][row];
								}
								else
								{
									mRenderingPoints[col][row].Color = series.m_aFastColorsData[row][col];
								}
							}
							else if (showNodes == true)
							{
								mRenderingPoints[col][row].Color = transparentColor;
							} // color channel
							mRenderingPoints[col][row].Value = (float)value.Value;
							mRenderingPoints[col][row].X = (float)(renderXPosition + ((value.X - xAxisMin) * (heightValueFactor)));
							if (col == (colCount - 1))
							{
								mRenderingPoints[col][row].X += edgeInc;
							}
						} // row
					} // col
				}
			}

			// Second pass. It fills Y for every cell and sets Color again under the same rules as
			// the X pass.
			if (yAxis.m_scaleType == ScaleType.Linear)
			{
				for (int col = 0; col < colCount; col++)
				{
					if (mRenderingPoints[col] == null || mRenderingPoints[col].Length != rowCount)
					{
						mRenderingPoints[col] = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[rowCount];
					}
					for (int row = 0; row < rowCount; row++)
					{
						double value = values[col][row].Y;
						if (useSourcePointColors == true)
						{
							if (ordering == IntensityGridValuesDataOrder.rowColumn)
							{
								mRenderingPoints[col][row].Color = series.m_aFastColorsData[col][row];
							}
							else
							{
								mRenderingPoints[col][row].Color = series.m_aFastColorsData[row][col];
							}
						}
						else if (showNodes == true)
						{
							mRenderingPoints[col][row].Color = transparentColor;
						} // color channel
						mRenderingPoints[col][row].Y = renderYAtYMin + (float)((value - yAxisMin) * (widthValueFactor));
						if ((yAxisReversed == false && row == 0) || (yAxisReversed == true && row == rowCount - 1))
						{
							mRenderingPoints[col][row].Y += LightningChart.m_fTriangleEdgeInc;
						}
					} // row
				} // col
			}
			else
			{
				double tmpMinLogValue = yAxis.m_dLogMinimum;
				double tmpMaxLogValue = yAxis.m_dLogMaximum;
				// The log span is taken as min − max, which is negative, so larger values rise
				// from the bottom edge. Reversal flips the sign back.
				double yLogDiff = tmpMinLogValue - tmpMaxLogValue;
				float renderingHeight = (graphSegmentHeight - 1);
				if (yAxis.m_bReversed)
				{
					yLogDiff = -yLogDiff;
				}
				for (int col = 0; col < colCount; col++)
				{
					if (mRenderingPoints[col] == null || mRenderingPoints[col].Length != rowCount)
					{
						mRenderingPoints[col] = new ElvaRo.RenderingDefinitions.IntensityRenderingPoint[rowCount];
					}
					for (int row = 0; row < rowCount; row++)
					{
						double value = values[col][row].Y;
						if (useSourcePointColors == true)
						{
							if (ordering == IntensityGridValuesDataOrder.rowColumn)
							{
								mRenderingPoints[col][row].Color = series.m_aFastColorsData[col][row];
							}
							else
							{
								mRenderingPoints[col][row].Color = series.m_aFastColorsData[row][col];
							}
						}
						else if (showNodes == true)
						{
							mRenderingPoints[col][row].Color = transparentColor;
						} // color channel
						mRenderingPoints[col][row].Y = renderYAtYMin + (float)((yAxis.LogClamp(value) - tmpMinLogValue) * renderingHeight / yLogDiff);
						if ((yAxisReversed == false && row == 0) || (yAxisReversed == true && row == rowCount - 1))
						{
							mRenderingPoints[col][row].Y += LightningChart.m_fTriangleEdgeInc;
						}
					} // row
				} // col
			}
		}

		/// <summary>
		/// Fills the caller's coords array, reallocating it only when its length differs from
		/// values.Count, and sets it to null when there is no input or no chart. Linear pairs are
		/// rounded to whole pixels. Mixed scale types are handed to
		/// ValuesToCoordsForMixedScaleAxis.
		/// </summary>
		internal void ValuesToCoords(int sweepPageIndex, IList<PointDouble2D> values, float graphSegmentTop, float graphSegmentHeight, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis,
			ref ElvaRo.RenderingDefinitions.PointFloat[] coords)
		{
			//Calculates Pixel ready position.
			if (values == null || m_chart == null)
			{
				coords = null;
				return;
			}

			/// increasing loop speed by caching.
			int visElementIndex = 0;
			int loopCount = values.Count;
			if (coords == null || coords.Length != loopCount)
			{
				coords = new ElvaRo.RenderingDefinitions.PointFloat[loopCount];
			}

			double xFactor = 0;
			double yFactor = 0;
			// If the axis has active page settings, their XFactor replaces the factor computed
			// from the view width and X span.
			AxisPageSettings pageSettings = xAxis.m_activePageSettings;

			double heightValueFactor = xAxisMax - xAxisMin;

			float renderXAtXMin = 0;
			float renderXAtXMax = 0;

			// X spans the active axis range's draw rectangle when one exists, and the view margins
			// otherwise. The right end is the last pixel inside, so a reversed axis starts exactly
			// on it.
			if (xAxis.m_activeAxisRange != null)
			{
				renderXAtXMin = xAxis.m_activeAxisRange.DrawRectangle.Left;
				renderXAtXMax = xAxis.m_activeAxisRange.DrawRectangle.Right - 1;
			}
			else
			{
				renderXAtXMin = m_iMarginLeft;
				renderXAtXMax = m_chart.m_iClientSizeW - m_iMarginRight - 1;
			}

			if (pageSettings != null)
			{
				xFactor = pageSettings.XFactor;
			}
			else if (heightValueFactor != 0)
			{
				xFactor = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / heightValueFactor;
			}

			float renderX = renderXAtXMin;
			if (xAxis.m_bReversed == true)
			{
				renderX = renderXAtXMax;
				xFactor = -xFactor;
			}

			// The variable now holds the Y span, and the Y factor is computed the same way as in
			// ValueToCoordNonDPI.
			heightValueFactor = yAxis.m_dMaximum - yAxis.m_dMinimum;
			if (heightValueFactor != 0)
			{
				yFactor = (graphSegmentHeight - 1) / heightValueFactor;
			}

			float renderY = graphSegmentTop + (graphSegmentHeight - 1);
			if (yAxis.m_bReversed == true)
			{
				renderY = graphSegmentTop;
				yFactor = -yFactor;
			}


			//// Cash some values for increasing calculation speed.
			double yAxisMin = yAxis.m_dMinimum;

			// With scale breaks, the limits subtracted from each X become the active range's
			// limits. The factor chosen above is left unchanged.
			if (xAxis.HasEnabledScaleBreaks())
			{
				xAxisMin = xAxis.m_activeAxisRange.Minimum;
				xAxisMax = xAxis.m_activeAxisRange.Maximum;
			}

			if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
			{
				for (int i = 0; i < loopCount; ++i)
				{
					// Example: left edge 50, factor 9, X min 0, X 10.3 gives 50 + 92.7 = 142.7,
					// which rounds to 143.
					coords[i].X = MathRoutines.RoundToInt(renderX + (float)((values[visElementIndex + i].m_X - xAxisMin) * xFactor));
					coords[i].Y = MathRoutines.RoundToInt(renderY - (float)((values[visElementIndex + i].m_Y - yAxisMin) * yFactor));
				}

				return;
			}

			// The precomputed factors and start pixels are passed along. The final argument is
			// true here and false from ValuesToCoordsNoRound.
			ValuesToCoordsForMixedScaleAxis(values, graphSegmentHeight - 1, xAxisMin, xAxisMax, xAxis, yAxis, coords.ToChartType(),
				xFactor, yFactor, renderX, renderY, true);
		}

		/// <summary>
		/// Same mapping as ValuesToCoords but into a new, unrounded array. It always derives the X
		/// factor from the view width and the passed limits, and ignores page settings, axis ranges
		/// and scale breaks. Returns null when there is no input or no chart.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.PointFloat[] ValuesToCoordsNoRound(IList<PointDouble2D> values, float graphSegmentTop, float graphSegmentHeight, double xAxisMin, double xAxisMax,
			AxisX xAxis, AxisY yAxis)
		{
			//Calculates Pixel ready position.
			if (values == null || m_chart == null)
			{
				return null;
			}


			/// increasing loop speed by caching.
			int loopCount = values.Count;
			ElvaRo.RenderingDefinitions.PointFloat[] coords = new ElvaRo.RenderingDefinitions.PointFloat[loopCount];

			double tmpMaxRange = xAxisMax - xAxisMin;
			double maxRange = tmpMaxRange;
			double xFactor = 0;
			double yFactor = 0;

			// A zero X or Y span leaves that factor at 0, so all points collapse onto the start
			// edge for that axis.
			if (maxRange != 0)
			{
				xFactor = ((m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (maxRange));
			}

			maxRange = yAxis.m_dMaximum - yAxis.m_dMinimum;
			if (maxRange != 0)
			{
				yFactor = ((graphSegmentHeight - 1) / (maxRange));
			}


			float renderXPosition = m_iMarginLeft;
			float renderYPosition = (float)(graphSegmentTop + (graphSegmentHeight - 1));

			if (xAxis.m_bReversed == true)
			{
				// A reversed X starts at the client width minus the right margin, which is one
				// pixel further right than the start used in ValuesToCoords.
				renderXPosition = m_chart.m_iClientSizeW - m_iMarginRight;
				xFactor = -xFactor;
			}

			if (yAxis.m_bReversed == true)
			{
				renderYPosition = graphSegmentTop;
				yFactor = -yFactor;
			}


			double yAxisMin = yAxis.m_dMinimum;
			if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
			{
				for (int i = 0; i < loopCount; i++)
				{
					//// CoordX = MarginLeft + (((X - XAxisMin) * PlotWidth) / (XAxisMax - XAxisMin));
					//// CoordY = (Top + Height - 1) - (((Y - YAxisMin) * PlotHeight) / (YAxisMax - YAxisMin));
					coords[i].X = (float)(renderXPosition + ((values[i].m_X - xAxisMin) * (xFactor)));
					coords[i].Y = (float)(renderYPosition - ((values[i].m_Y - yAxisMin) * (yFactor)));
				}

			}
			else
			{
				ValuesToCoordsForMixedScaleAxis(values, graphSegmentHeight - 1, xAxisMin, xAxisMax, xAxis, yAxis, coords.ToChartType(), xFactor, yFactor, renderXPosition, renderYPosition, false);
			}
			return coords;
		}

		#endregion --------------------------------------------------------------------------------------
	}
}
