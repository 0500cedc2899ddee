using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.Common.InternalExtensions;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Zooms the view according to the given mouse coordinates.
		/// </summary>
		/// <param name="startX">First coordinate X</param>
		/// <param name="startY">First coordinate Y</param>
		/// <param name="stopX">Last coordinate X</param>
		/// <param name="stopY">Last coordinate Y</param>
		/// <param name="limitLeft">Limit on left side</param>
		/// <param name="limitRight">Limit of right side</param>
		/// <param name="limitTop">Limit on top side</param>
		/// <param name="limitBottom">Limit on bottom side</param>
		internal void DoZoom(int startX, int startY, int stopX, int stopY, bool limitLeft, bool limitRight,
							 bool limitTop, bool limitBottom)
		{
			//Control with mouse
			FreeZoomDrawData();

			// Without these options there is no threshold to test the rectangle against, so
			// nothing is zoomed.
			if (m_chart == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null)
				return;

			bool bMiddleClick = (stopX == m_iMarginLeft + 1
				|| stopX == m_chart.m_iClientSizeW - m_iMarginRight - 1);

			CalculateZoomingInformation(startX, startY, stopX, stopY);


			if (m_zoomingInfo.ZoomState == ZoomState.ZoomingOut && m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
			{
				// Pop from stack.
				if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
				{
					ZoomOutPopFromStack();
					return;
				}

				// Zoom to fit.
				if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
				{
					ZoomToFit();
					return;
				}

				// Switch to zoom in mode.
				if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
				{
					// This only relabels the state. Execution then falls through to the rectangle
					// zoom-in code below.
					m_zoomingInfo.ZoomState = ZoomState.ZoomingIn;
				}
				// Zoom out.
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
				{
					bool bZoomX = false,
						 bZoomY = false;

					// Zoom only in vertical direction.
					bool bShiftZoom = m_zoomPanOptions.m_bShiftEnabled && 
									((m_chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0);

					bool bCtrlZoom = m_zoomPanOptions.m_bCtrlEnabled && 
									((m_chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0);

					// With neither modifier active, both directions zoom. Shift alone limits the
					// zoom to X, Ctrl alone limits it to Y, and both together zoom both.
					if (!bShiftZoom && !bCtrlZoom)
					{
						bZoomX = true;
						bZoomY = true;
					}

					if (bShiftZoom)
						bZoomX = true;

					// Zoom only in horizontal direction.
					if (bCtrlZoom)
						bZoomY = true;

					m_chart.BeginUpdateInternal();
					// Zooming out uses the reciprocal of the zoom factor. For example, a factor of
					// 2 gives 0.5 here. The zoom is centred on the mouse-down point.
					DoZoomByFactor(m_pnMouseDownCoord, 1.0 / m_zoomPanOptions.m_dZoomFactor, bZoomX, bZoomY, false, false);
					ZoomPanState = ZoomPanState2D.Zoomed;
					HandleAfterZoomChartUpdate();
				}
				// Revert axis ranges.
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
				{
					List<AxisX> listChangedX = new List<AxisX>();
					List<AxisY> listChangedY = new List<AxisY>();

					// Determine before zoom X axis min and max so they can be given to chart.BeforeZoomingEvent.
					if (m_listXAxes != null)
					foreach (AxisX axisX in m_listXAxes)
					{
						if (axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
						{
							listChangedX.Add(axisX);

							// Revert limits may be stored in either order. When they are equal,
							// neither branch runs, and the before-zoom values keep what they held
							// before.
							if (axisX.m_dRangeRevertMinimum > axisX.m_dRangeRevertMaximum)
							{
								axisX.m_dBeforeZoomMin = axisX.m_dRangeRevertMaximum;
								axisX.m_dBeforeZoomMax = axisX.m_dRangeRevertMinimum;
							}
							else if (axisX.m_dRangeRevertMaximum > axisX.m_dRangeRevertMinimum)
							{
								axisX.m_dBeforeZoomMin = axisX.m_dRangeRevertMinimum;
								axisX.m_dBeforeZoomMax = axisX.m_dRangeRevertMaximum;
							}
						}
					}

					// Determine before zoom Y axis min and max so they can be given to chart.BeforeZoomingEvent.
					if (m_listYAxes != null)
					foreach (AxisY axisY in m_listYAxes)
					{
						if (axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled)
						{
							listChangedY.Add(axisY);

							if (axisY.m_dRangeRevertMinimum > axisY.m_dRangeRevertMaximum)
							{
								axisY.m_dBeforeZoomMin = axisY.m_dRangeRevertMaximum;
								axisY.m_dBeforeZoomMax = axisY.m_dRangeRevertMinimum;
							}
							else if (axisY.m_dRangeRevertMaximum > axisY.m_dRangeRevertMinimum)
							{
								axisY.m_dBeforeZoomMin = axisY.m_dRangeRevertMinimum;
								axisY.m_dBeforeZoomMax = axisY.m_dRangeRevertMaximum;
							}
						}
					}

					m_chart.BeginUpdateInternal();
					// BeforeZoomingEvent can set m_bCancelZooming. When it does, no axis range is
					// applied, but the update count is still balanced below.
					FireBeforeZoomingEvent(listChangedX, listChangedY, true, false);
					if (!m_bCancelZooming)
					{
						SetAxisMinMaxAfterSuccessfullZoom(listChangedX, listChangedY);
						FireAfterZoomingEvent();
					}
					HandleAfterZoomChartUpdate();
				}

				// If none of above was indicated zoom in operation then do not continue.
				if (m_zoomingInfo.ZoomState != ZoomState.ZoomingIn)
					return;
			}

			if (m_zoomingInfo.ZoomState == ZoomState.ZoomingIn)
			{
				RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				int iStartX = m_zoomingInfo.MinX,
					iStartY = m_zoomingInfo.MinY,
					iStopX = m_zoomingInfo.MaxX,
					iStopY = m_zoomingInfo.MaxY;

				// Dont' zoom if zooming rect width or height is smaller than zooming threshold.
				if (Math.Abs(iStartX - iStopX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
					|| Math.Abs(iStartY - iStopY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
					return;

				YAxesLayout yAxesLayout = m_axisLayout.m_YAxesLayout;

				// No aspect ratio constraints.
				if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
				{
					bool bChangedX = false,
						 bChangedY = false;
					
					bool bHorizontalZoom = rectangleZoomMode == RectangleZoomMode.Horizontal || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical
										|| rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin 
										|| rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
										|| rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin;
					
					// Calculate before zoom X axis min and max so they can be given to chart.BeforeZoomingEvent
					// and if zooming isn't cancelled they can then be given to axis zooming methods.
					if (bHorizontalZoom && m_listXAxes != null)
					foreach (AxisX axisX in m_listXAxes)
					{
						double dAxisMinimum = axisX.m_dMinimum,
							   dAxisMaximum = axisX.m_dMaximum;

						if (axisX.m_bZoomingEnabled)
						{
							// On a normal X axis the minimum sits at the left, so limitLeft keeps
							// the current minimum. On a reversed axis the minimum sits at the
							// right, so limitRight keeps it. The names describe which end of the
							// value range stays fixed, not which screen side.
							bool bLimitRight = (limitLeft && !axisX.m_bReversed) || (limitRight && axisX.m_bReversed);
							bool bLimitLeft = (limitRight && !axisX.m_bReversed) || (limitLeft && axisX.m_bReversed);

							bChangedX = true;
							if (axisX.m_bReversed)
							{
								if (!bLimitRight)
									axisX.CoordToValueNonDPI(Math.Max(iStartX, iStopX), out dAxisMinimum, false);
								if (!bLimitLeft)
									axisX.CoordToValueNonDPI(Math.Min(iStartX, iStopX), out dAxisMaximum, false);
							}
							else
							{
								if (!bLimitRight)
									axisX.CoordToValueNonDPI(Math.Min(iStartX, iStopX), out dAxisMinimum, false);
								if (!bLimitLeft)
									axisX.CoordToValueNonDPI(Math.Max(iStartX, iStopX), out dAxisMaximum, false);
							}

							// If either end cannot be converted, this axis gets no new before-zoom
							// values.
							if (Double.IsNaN(dAxisMinimum) || Double.IsNaN(dAxisMaximum))
								continue;
						}

						// Axes with zooming disabled pass their current range through, ordered as
						// min then max. The event then still sees a full range for every axis.
						ChartTools.GetMinAndMaxFromValues(dAxisMinimum, dAxisMaximum, out axisX.m_dBeforeZoomMin, out axisX.m_dBeforeZoomMax);
					}

					// Calculate before zoom (layered) Y axis min and max so they can be given to 
					// chart.BeforeZoomingEvent and if zooming isn't cancelled they can then be given 
					// to axisY.ViewZoom method.
					if (yAxesLayout == YAxesLayout.Layered)
					{
						bool bVerticalZoom = rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical
											|| rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin
											|| rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
											|| rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin;

						if (bVerticalZoom && m_listYAxes != null)
						foreach (AxisY axisY in m_listYAxes)
						{
							double dAxisMinimum = axisY.m_dMinimum,
								   dAxisMaximum = axisY.m_dMaximum;

							if (axisY.m_bZoomingEnabled)
							{
								bChangedY = true;
								
								// Determine Limit top.
								bool bLimitTop = (limitBottom && !axisY.m_bReversed) || (limitTop && axisY.m_bReversed);
								// Determine LimitBottom.
								bool bLimitBottom = (limitTop && !axisY.m_bReversed) || (limitBottom && axisY.m_bReversed);

								if (axisY.m_bReversed)
								{
									if (!bLimitTop)
										axisY.CoordToValueNonDPI(Math.Min(iStartY, iStopY), out dAxisMinimum);
									if (!bLimitBottom)
										axisY.CoordToValueNonDPI(Math.Max(iStartY, iStopY), out dAxisMaximum);
								}
								else
								{
									// Pixel Y grows downward, so on a non-reversed axis the larger
									// coordinate gives the minimum value.
									if (!bLimitTop)
										axisY.CoordToValueNonDPI(Math.Max(iStartY, iStopY), out dAxisMinimum);
									if (!bLimitBottom)
										axisY.CoordToValueNonDPI(Math.Min(iStartY, iStopY), out dAxisMaximum);
								}
							}
							// Axes with zooming disabled keep their current range. Enabled axes
							// get the converted range, sorted so min is not above max.
							ChartTools.GetMinAndMaxFromValues(dAxisMinimum, dAxisMaximum, out axisY.m_dBeforeZoomMin, out axisY.m_dBeforeZoomMax);
						}
					}
					// Calculate before zoom (not layered) Y axis min and max so they can be given to
					// chart.BeforeZoomingEvent and if zooming isn't cancelled they can then be given
					// to axis.ViewZoom methods.
					else
					{
						bool bVerticalZoom = rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical
											|| rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin
											|| rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
											|| rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin;
						
						if (bVerticalZoom)
						{
							double dAxisMinimum = Double.NaN,
								   dAxisMaximum = Double.NaN;
							string stringStartingYAxisUnits = null;
							int iStartingSegmentIndex = 0;

							// Determine starting Y axis.
							AxisY axisYStarting = m_zoomingInfo.StartingYAxis;
							if (axisYStarting != null)
							{
								// The segment index of the starting axis decides which other axes
								// share its zoom in a segmented layout.
								iStartingSegmentIndex = axisYStarting.m_iSegmentIndex;

								dAxisMinimum = axisYStarting.m_dMinimum;
								dAxisMaximum = axisYStarting.m_dMaximum;

								// Determine Limit top.
								bool bLimitTop = (limitBottom && !axisYStarting.m_bReversed)
												|| (limitTop && axisYStarting.m_bReversed);
								// Determine LimitBottom.
								bool bLimitBottom = (limitTop && !axisYStarting.m_bReversed)
												|| (limitBottom && axisYStarting.m_bReversed);

								if (axisYStarting.m_bReversed)
								{
									if (!bLimitTop)
										axisYStarting.CoordToValue(Math.Min(iStartY, iStopY), out dAxisMinimum, false);
									if (!bLimitBottom)
										axisYStarting.CoordToValue(Math.Max(iStartY, iStopY), out dAxisMaximum, false);
								}
								else
								{
									if (!bLimitTop)
										axisYStarting.CoordToValue(Math.Max(iStartY, iStopY), out dAxisMinimum, false);
									if (!bLimitBottom)
										axisYStarting.CoordToValue(Math.Min(iStartY, iStopY), out dAxisMaximum, false);
								}

								// Swap always to correct order.
								if (dAxisMaximum < dAxisMinimum)
								{
									double dTemp = dAxisMaximum;
									dAxisMaximum = dAxisMinimum;
									dAxisMinimum = dTemp;
								}

								// When units link Y axes, other axes whose unit title text equals
								// this one receive exactly the same range.
								if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
									stringStartingYAxisUnits = axisYStarting.m_units.m_strTitleText;

								axisYStarting.m_dBeforeZoomMin = dAxisMinimum;
								axisYStarting.m_dBeforeZoomMax = dAxisMaximum;
								bChangedY = true;
							}

							// Beforezoom values to those Y axes that had same unit with starting Y axis.
							if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
							{
								if (m_listYAxes != null)
								foreach (AxisY axisY in m_listYAxes)
								{
									if (axisYStarting != axisY && axisY.m_bZoomingEnabled)
									{
										// A null unit title from an unlinked start never matches,
										// because this test requires linking to be on.
										if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && axisY.m_units.m_strTitleText == stringStartingYAxisUnits)
										{
											bChangedY = true;
											axisY.m_dBeforeZoomMin = dAxisMinimum;
											axisY.m_dBeforeZoomMax = dAxisMaximum;
										}
										else
										{
											// Axes that do not match the starting axis's unit
											// title get their own range converted from the same
											// pixel rows.
											UpdateBeforeZoomValueForYAxis(yAxesLayout, limitTop, limitBottom, iStartY, iStopY, iStartingSegmentIndex, axisY);
										}
									}
								}
							}
							// Beforezoom values from starting Y axis to all the other Y axes.
							else
							{
								if (m_listYAxes != null)
								foreach (AxisY axisY in m_listYAxes)
								{
									if (axisY != axisYStarting)
									{
										UpdateBeforeZoomValueForYAxis(yAxesLayout, limitTop, limitBottom, iStartY, iStopY, iStartingSegmentIndex, axisY);
									}
								}
							}
						}
					}

					// The begin/end update pair and the events run only when at least one axis
					// actually took part in the zoom.
					if (bChangedX || bChangedY)
					{
						m_chart.BeginUpdateInternal();
						FireBeforeZoomingEvent(m_listXAxes, m_listYAxes, true, false);
						if (!m_bCancelZooming)
						{
							if (bChangedX && bChangedY)
							{
								// Only the directions that changed are applied. Copies of the axis
								// lists are passed in.
								SetAxisMinMaxAfterSuccessfullZoom(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
																  m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}
							else if (bChangedX && !bChangedY)
							{
								SetAxisMinMaxAfterSuccessfullZoom(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, null);
							}
							else if (!bChangedX && bChangedY)
							{
								SetAxisMinMaxAfterSuccessfullZoom(null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}

							// Draw data and label positions are freed after the ranges are set, so
							// they rebuild against the new ranges.
							FreeAllSeriesDrawData(false);
							FreeAxesDrawData();
							if (m_autoLabelLocator != null)
								m_autoLabelLocator.FullRecalculatePositions();
							FireAfterZoomingEvent();
						}
						// This matches BeginUpdateInternal above whether or not zooming was
						// cancelled.
						m_chart.EndUpdateInternal(true);
					}
				}
				// With aspect ratio constraints.
				else
				{
					double dYStart, 
						   dYStop, 
						   dXStart, 
						   dXEnd;

					// The aspect-ratio axis indexes must be valid for both lists. There is no
					// bounds or null check before indexing.
					AxisX axisXMaster = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					AxisY axisYMaster = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					// Calculate master axis statistics to dXStart and dXEnd.
					if (axisXMaster.m_bZoomingEnabled)
					{
						axisXMaster.CoordToValueNonDPI(iStartX, out dXStart, false);
						axisXMaster.CoordToValueNonDPI(iStopX, out dXEnd, false);

						if (dXStart < dXEnd)
						{
							axisXMaster.m_dBeforeZoomMin = dXStart;
							axisXMaster.m_dBeforeZoomMax = dXEnd;
						}
						else
						{
							axisXMaster.m_dBeforeZoomMin = dXEnd;
							axisXMaster.m_dBeforeZoomMax = dXStart;
						}
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisXMaster.m_dBeforeZoomMin = dXStart;
							// The range is mirrored around the zoom origin. For example, origin 10
							// and start 4 give the range 4 to 16.
							axisXMaster.m_dBeforeZoomMax = axisXMaster.m_dZoomOrigin + (axisXMaster.m_dZoomOrigin - dXStart);
						}
						else
						{
							axisXMaster.m_dBeforeZoomMin = Math.Min(dXStart, dXEnd);
							axisXMaster.m_dBeforeZoomMax = Math.Max(dXStart, dXEnd);
						}
					}
					else
					{
						axisXMaster.m_dBeforeZoomMin = axisXMaster.m_dMinimum;
						axisXMaster.m_dBeforeZoomMax = axisXMaster.m_dMaximum;
					}

					// Calculate master axis statistics to dYStart and dYStop.
					if (axisYMaster.m_bZoomingEnabled)
					{
						axisYMaster.CoordToValueNonDPI(iStartY, out dYStart);
						axisYMaster.CoordToValueNonDPI(iStopY, out dYStop);

						if (dYStart < dYStop)
						{
							axisYMaster.m_dBeforeZoomMin = dYStart;
							axisYMaster.m_dBeforeZoomMax = dYStop;
						}
						else
						{
							axisYMaster.m_dBeforeZoomMin = dYStop;
							axisYMaster.m_dBeforeZoomMax = dYStart;
						}
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisYMaster.m_dBeforeZoomMin = dYStart;
							// The same mirroring applies here. For example, origin 0 and start -3
							// give the range -3 to 3.
							axisYMaster.m_dBeforeZoomMax = axisYMaster.m_dZoomOrigin + (axisYMaster.m_dZoomOrigin - dYStart);
						}
						else
						{
							axisYMaster.m_dBeforeZoomMin = Math.Min(dYStart, dYStop);
							axisYMaster.m_dBeforeZoomMax = Math.Max(dYStart, dYStop);
						}
					}
					else
					{
						axisYMaster.m_dBeforeZoomMin = axisYMaster.m_dMinimum;
						axisYMaster.m_dBeforeZoomMax = axisYMaster.m_dMaximum;
					}

					// Beforezoom values to all the other axes.
					if (m_listXAxes != null)
					foreach (AxisX axisX in m_listXAxes)
					{
						if (axisX != axisXMaster && axisX.m_bZoomingEnabled)
						{
							axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
							axisX.m_dBeforeZoomMax = axisX.m_dMaximum;
						}
					}
					if (m_listYAxes != null)
					foreach (AxisY axisY in m_listYAxes)
					{
						if (axisY != axisYMaster && axisY.m_bZoomingEnabled)
						{
							axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
							axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
						}
					}

					m_chart.BeginUpdateInternal();
					FireBeforeZoomingEvent(m_listXAxes, m_listYAxes, true, false);
					if (!m_bCancelZooming)
					{
						SetAxisMinMaxAfterSuccessfullZoom(m_listXAxes, m_listYAxes);

						FreeAllSeriesDrawData(false);
						FreeAxesDrawData();
						if (m_autoLabelLocator != null)
							m_autoLabelLocator.FullRecalculatePositions();
						FireAfterZoomingEvent();
					}
					m_chart.EndUpdateInternal(true);
				}
			}
		}

		static void UpdateBeforeZoomValueForYAxis(YAxesLayout yAxesLayout, bool limitTop, bool limitBottom,
												  int iMinY, int iMaxY, int iSegmentIndex,
												  AxisY axisY)
		{
			//axisYStack layout
			if (yAxesLayout == YAxesLayout.Stacked)
			{
				axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
				axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
				return;
			}

			//Segment index didn't match
			if (axisY.m_iSegmentIndex != iSegmentIndex)
			{
				axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
				axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
				return;
			}

			//Continue
			double dAxisMinimum = axisY.m_dMinimum,
				   dAxisMaximum = axisY.m_dMaximum;

			// Determine Limit top.
			bool bLimitTop = (limitBottom && !axisY.m_bReversed) || (limitTop && axisY.m_bReversed);
			// Determine LimitBottom.
			bool bLimitBottom = (limitTop && !axisY.m_bReversed) || (limitBottom && axisY.m_bReversed);

			if (axisY.m_bReversed)
			{
				if (!bLimitTop)
					axisY.CoordToValue(Math.Min(iMinY, iMaxY), out dAxisMinimum, false);
				if (!bLimitBottom)
					axisY.CoordToValue(Math.Max(iMinY, iMaxY), out dAxisMaximum, false);
			}
			else
			{
				if (!bLimitTop)
					axisY.CoordToValue(Math.Max(iMinY, iMaxY), out dAxisMinimum, false);
				if (!bLimitBottom)
					axisY.CoordToValue(Math.Min(iMinY, iMaxY), out dAxisMaximum, false);
			}

			//No reason to sort min & max under ordinary top-to-bottom linear axis.
			//But sorting is absolutely needed if it is a logarithmic, time, or min-max axis, to make the underlying SetRange to work
			if (dAxisMaximum < dAxisMinimum)
			{
				double dTemp = dAxisMaximum;
				dAxisMaximum = dAxisMinimum;
				dAxisMinimum = dTemp;
			}

			axisY.m_dBeforeZoomMin = dAxisMinimum;
			axisY.m_dBeforeZoomMax = dAxisMaximum;
		}
		
		/// <summary>
		/// Sets minimum and maximum values of the given axes to 
		/// those that were left generated while zooming.
		/// </summary>
		/// <param name="listXAxes"></param>
		/// <param name="listYAxes"></param>
		private void SetAxisMinMaxAfterSuccessfullZoom(IList<AxisX> listXAxes,
													   IList<AxisY> listYAxes)
		{
			if (listXAxes != null)
			foreach (AxisX axis in listXAxes)
			{
				//Set world rect defined by zooming
				SetAxisMinMaxFromZoom(axis);
			}

			if (listYAxes != null)
			foreach (AxisY axis in listYAxes)
			{
				//Set world rect defined by zooming
				SetAxisMinMaxFromZoom(axis);
			}
		}

		private void SetAxisMinMaxFromZoom(AxisXYBase axis)
		{
			if (axis.m_bZoomingEnabled)
			{
				// When the range is unchanged, the method returns early, so no draw data is torn
				// down and SetRange is not called.
				if (axis.m_dMinimum == axis.m_dBeforeZoomMin
					&& axis.m_dMaximum == axis.m_dBeforeZoomMax)
				{
					return; //No zooming
				}

				//Tear down drawdata of the axis, and the series that are linked to it
				axis.FreeDrawData();

				if (axis is AxisY)
				{
					FreeSeriesDrawDataOfAxisY(axis as AxisY);
				}
				else if (axis is AxisX)
				{
					FreeSeriesDrawDataOfAxisX(axis as AxisX, false);
				}

				//Tear down map's image cache
				if (m_map != null)
				{
					if (m_map.m_xAxis == axis || m_map.m_yAxis == axis)
					{
						// The map caches its image for its own axes, so the cache must be
						// refreshed when either of those axes changes.
						m_map.m_bRefreshDrawData = true;
					}
				}

				//Finally, set the min-max to generated min-max values
				axis.SetRange(axis.m_dBeforeZoomMin, axis.m_dBeforeZoomMax);
			}
		}

		/// <summary>
		/// Sets minimum and maximum values of the all axes to 
		/// those that were left generated while panning.
		/// </summary>
		private void SetAxisMinMaxAfterSuccessfullPan()
		{
			if (m_listXAxes != null)
			foreach (AxisX axis in m_listXAxes)
			{
				//Set world rect defined by panning
				SetAxisMinMaxFromPan(axis);
			}

			if (m_listYAxes != null)
			foreach (AxisY axis in m_listYAxes)
			{
				//Set world rect defined by panning
				SetAxisMinMaxFromPan(axis);
			}
		}

		/// <summary>
		/// Sets minimum and maximum values of the given axes to 
		/// those that were left generated while panning.
		/// </summary>
		/// <param name="listXAxes"></param>
		/// <param name="listYAxes"></param>
		private void SetAxisMinMaxAfterSuccessfullPan(List<AxisX> listXAxes
			, List<AxisY> listYAxes)
		{
			foreach (AxisX axis in listXAxes)
			{
				//Set world rect defined by panning
				SetAxisMinMaxFromPan(axis);
			}

			if (listYAxes != null)
			foreach (AxisY axis in listYAxes)
			{
				//Set world rect defined by panning
				SetAxisMinMaxFromPan(axis);
			}
		}

		private void SetAxisMinMaxFromPan(AxisXYBase axis)
		{
			if (axis.m_bPanningEnabled)
			{
				// When the pan produced the same range, SetRange is skipped.
				if (axis.m_dMinimum == axis.m_dBeforePanMin
					 && axis.m_dMaximum == axis.m_dBeforePanMax)
				{
					return; //No panning
				}

				//Finally, set the min-max to generated min-max values
				axis.SetRange(axis.m_dBeforePanMin, axis.m_dBeforePanMax);
			}
		}

		private void HandleAfterZoomChartUpdate()
		{
			// Every zoom-out and revert path calls this after BeginUpdateInternal to balance the
			// update count.
			if (m_chart.IsValidRef(false))
			{
				//AllowRenderingAfterZoomEvent
				if (m_bAllowRenderingAfterZoomEvent)
				{
					m_chart.EndUpdateInternal(true);
				}
				else
				{
					//Decrease update counter
					m_chart.m_iBeginEndUpdateCount--;

					//Turn painting of the visual back on..
					if (m_chart.m_renderingState == LightningChart.RenderingState.DrawingDisabled)
						m_chart.m_renderingState = LightningChart.RenderingState.DrawingEnabled;
				}
			}
		}
	}
}
