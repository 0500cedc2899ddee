using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using System.Linq;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		[Description("Pan the view.")]
		internal void PanViewInroll(int deltaX, int deltaY, List<AxisX> axesX, List<AxisY> axesY, bool bOnlyRange = false)
		{
			// Returns before the depth counter is raised, so leaving here cannot unbalance it.
			if (m_Chart == null) return;

			lock (m_Chart.m_renderingStateLock)
			{
				// Counts nested pan and zoom operations. It is raised here and lowered at the end
				// under the same lock, and nothing in between returns early, so the count stays
				// balanced unless something in between throws.
				m_Chart.lmtgx++;
			}

			bool bPanX = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;

			bool bPanY = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

			if (bPanX && deltaX != 0)
			{
				for (int a = 0; a < axesX.Count; a++)
				{
					AxisX axisX = axesX[a];
					if (axisX.m_bPanningEnabled)
					{
						axisX.m_bLogSafeChange = false;

						double rtMinValue = axisX.m_dMinimum;
						double rtMaxValue = axisX.m_dMaximum;

						double rtMinMaxRange = rtMaxValue - rtMinValue;

						if (axisX.m_scaleType == ScaleType.Linear)
						{
							if (bOnlyRange)
							{
								// In range-only mode the running pixel shift is kept in
								// m_iAlternativeDimensionTotal. It is passed by ref and written
								// back, so the next call continues from the shift built up so far.
								int iShiftTotalByAlternativeDimension = (int)m_Chart.m_iAlternativeDimensionTotal;

								axisX.GetPan(this, deltaX, ref iShiftTotalByAlternativeDimension, (int)m_Chart.m_iAlternativeDimension, (int)m_Chart.m_iAlternativeDimension,
									ref rtMinValue, ref rtMaxValue, rtMinMaxRange);

								m_Chart.m_iAlternativeDimensionTotal = iShiftTotalByAlternativeDimension;
							}
							else
							{
								// Otherwise the running shift is carried in the X part of the
								// mouse-down coordinate. It is written back below with Y left as
								// it was.
								Double2 mouseCoord = m_Chart.m_pntMouseDownCoord;

								int iShiftTotalByX = (int)mouseCoord.X;
								Double2 alternativeDimension = m_Chart.m_alternativeDimensionRange;
								int iAlternativeDimension = (int)alternativeDimension.X;
								int iAlternativeDimensionHeight = (int)alternativeDimension.Y;

								axisX.GetPan(this, deltaX, ref iShiftTotalByX, iAlternativeDimension, iAlternativeDimensionHeight,
									ref rtMinValue, ref rtMaxValue, rtMinMaxRange);

								m_Chart.m_pntMouseDownCoord = new Double2(iShiftTotalByX, mouseCoord.Y);
							}
						}
						else
						{
							// Non-linear axes map the range saved at pan start to pixels, shift it
							// by deltaX and map it back. deltaX is therefore measured from the pan
							// start, not added to the previous call's result.
							float rtMinPixel = axisX.ValueToCoord(axisX.m_dPanStartMinimum, true);
							float rtMaxPixel = axisX.ValueToCoord(axisX.m_dPanStartMaximum, true);

							rtMinValue = 0.0;
							rtMaxValue = 0.0;

							axisX.CoordToValue((int)rtMinPixel + deltaX, out rtMinValue, false, true);
							axisX.CoordToValue((int)rtMaxPixel + deltaX, out rtMaxValue, false, true);

							// If either shifted edge maps to infinity, retry with the last shift
							// that gave finite values. If that also fails, keep the previous
							// future range. m_iShiftTotal is updated only when the new shift gave
							// finite values.
							if (double.IsInfinity(rtMaxValue) || double.IsInfinity(rtMinValue))
							{
								axisX.CoordToValue((int)rtMinPixel + axisX.m_iShiftTotal, out rtMinValue, false, true);
								axisX.CoordToValue((int)rtMaxPixel + axisX.m_iShiftTotal, out rtMaxValue, false, true);

								if (double.IsInfinity(rtMinValue) || double.IsInfinity(rtMaxValue))
								{
									rtMinValue = axisX.m_dFutureMinimum;
									rtMaxValue = axisX.m_dFutureMaximum;
								}
							}
							else
							{
								axisX.m_iShiftTotal = deltaX;
							}

							// Keeps the minimum at the log clamp and puts the maximum one plot
							// width to the right of it. Example: canvas 800 with margins 60 and 40
							// gives 700 px.
							if (rtMinValue < axisX.m_dZeroLogClamp)
							{
								rtMinValue = axisX.m_dZeroLogClamp;
								float fRefreshPosition = axisX.ValueToCoord(rtMinValue, true);
								int plotWidth = m_Chart.m_iCanvasWidth - m_iMarginRight - m_iMarginLeft;
								axisX.CoordToValue((int)(fRefreshPosition + plotWidth), out rtMaxValue, false, true);

								// m_bLogSafeChange is set only when the axis already sits at the
								// clamp, meaning the pan has run into the floor.
								if (axisX.m_dMinimum <= axisX.m_dZeroLogClamp)
								{
									axisX.m_bLogSafeChange = true;
								}
							}
						}
						// For X the future range is stored even when m_bLogSafeChange is set.
						axisX.m_dFutureMinimum = rtMinValue;
						axisX.m_dFutureMaximum = rtMaxValue;
					}
				}
			}
			else if (deltaX == 0)
			{
				foreach (AxisX a in axesX)
				{
					a.m_dFutureMinimum = a.m_dMinimum;
					a.m_dFutureMaximum = a.m_dMaximum;
				}
			}

			if (bPanY && deltaY != 0)
			{
				if (axesY != null)
				{
					for (int a = 0; a < axesY.Count; ++a)
					{
						AxisY axisY = axesY[a];
						if (axisY.m_bPanningEnabled)
						{
							axisY.m_bLogSafeChange = false;
							if (axisY.m_scaleType == ScaleType.Linear)
							{
								// Linear Y adds the pixel offset converted to a value onto the
								// pan-start minimum and keeps the current span. Example: start
								// minimum 10, offset 2.5, current range 0..20 gives 12.5..32.5.
								double newMin = ValueCoordTransformationByLength(axisY, 0, deltaY, -1, -1);
								double oldMin = axisY.m_dPanStartMinimum;

								double diff = (axisY.m_dMaximum - axisY.m_dMinimum);
								axisY.m_dFutureMinimum = oldMin + newMin;
								axisY.m_dFutureMaximum = oldMin + newMin + diff;
							}
							else
							{
								axisY.GetGraphSegmentTopAndHeight(out float gstop, out float gshei);
								float fpixelMin = axisY.ValueToCoord(axisY.m_dPanStartMinimum, gstop, gshei);
								float fpixelMax = axisY.ValueToCoord(axisY.m_dPanStartMaximum, gstop, gshei);

								// Subtracts deltaY because screen Y grows downward while values
								// grow upward.
								double rtMinValue = axisY.CoordToValue(fpixelMin - deltaY, gstop, gshei);
								double rtMaxValue = axisY.CoordToValue(fpixelMax - deltaY, gstop, gshei);

								if (double.IsInfinity(rtMaxValue) || double.IsInfinity(rtMinValue))
								{
									rtMinValue = axisY.CoordToValue((int)fpixelMin - axisY.m_iShiftTotal, gstop, gshei);
									rtMaxValue = axisY.CoordToValue((int)fpixelMax - axisY.m_iShiftTotal, gstop, gshei);
								}
								else
								{
									axisY.m_iShiftTotal = deltaY;
								}

								if (rtMinValue < axisY.m_dZeroLogClamp)
								{
									rtMinValue = axisY.m_dZeroLogClamp;
									float fRefreshPosition = axisY.ValueToCoord(rtMinValue);

									int plotHeight = m_Chart.m_iCanvasHeight - m_iMarginBottom - m_iMarginTop;
									// On a reversed axis values grow downward, so the maximum lies
									// one plot height below the clamped minimum rather than above
									// it.
									if (axisY.m_bReversed)
									{
										rtMaxValue = axisY.CoordToValue(fRefreshPosition + plotHeight, gstop, gshei);
									}
									else
									{
										rtMaxValue = axisY.CoordToValue(fRefreshPosition - plotHeight, gstop, gshei);
									}
									if (axisY.m_dMinimum <= axisY.m_dZeroLogClamp)
									{
										axisY.m_bLogSafeChange = true;
									}
								}
								// When the clamp is hit while the axis is already at it, the
								// future range is left as it was, so the axis does not move.
								if (!axisY.m_bLogSafeChange)
								{
									axisY.m_dFutureMinimum = rtMinValue;
									axisY.m_dFutureMaximum = rtMaxValue;
								}
							}
						}
					}
				}
			}
			else if (deltaY == 0 && axesY != null)
			{
				foreach (AxisY a in axesY)
				{
					a.m_dFutureMinimum = a.m_dMinimum;
					a.m_dFutureMaximum = a.m_dMaximum;
				}
			}

			UpdateMargins(false);

			if (m_autoLabelLocator != null)
			{
				// Form-supplied title locations are switched off only for this relocation and then
				// restored.
				bool bIsUsingTitleLoc = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
				m_autoLabelLocator.UpdateLocations();
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = bIsUsingTitleLoc;
			}

			lock (m_Chart.m_renderingStateLock)
			{
				m_Chart.lmtgx--;
			}
		}

		private void RaisePanningCancellableEvent()
		{
			// Cleared first so that when no handler is attached, panning counts as not cancelled.
			natqx = false;
			if (natrq != null)
			{
				// A null axis list counts as zero axes. Only axes with panning enabled are
				// reported.
				int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
				int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

				List<RangeChangeInfo> xInfos = new List<RangeChangeInfo>(xAxesCount);
				List<RangeChangeInfo> yInfos = new List<RangeChangeInfo>(yAxesCount);

				for (int i = 0; i < xAxesCount; i++)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeChangeInfo info = new RangeChangeInfo
						{
							Axis = axis,
							OldMin = axis.m_dMinimum,
							OldMax = axis.m_dMaximum,
							NewMin = axis.m_dFutureMinimum,
							NewMax = axis.m_dFutureMaximum
						};
						xInfos.Add(info);
					}
				}

				for (int i = 0; i < yAxesCount; i++)
				{
					AxisY axis = m_listYAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeChangeInfo info = new RangeChangeInfo
						{
							Axis = axis,
							OldMin = axis.m_dMinimum,
							OldMax = axis.m_dMaximum,
							NewMin = axis.m_dFutureMinimum,
							NewMax = axis.m_dFutureMaximum
						};
						yInfos.Add(info);
					}
				}

				natqx = false;
				// The handler receives old and proposed ranges and may set Cancel. The result is
				// kept in natqx for the caller to check.
				var e = new BeforePanningXYEventArgs();
				e.Cancel = natqx;
				e.XRanges = xInfos;
				e.YRanges = yInfos;
				natrq(this, e);
				natqx = e.Cancel;
			}
		}

		private void RaisePanningEvent()
		{
			if (natrs != null)
			{
				int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
				int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

				List<RangeInfo> xInfos = new List<RangeInfo>(xAxesCount);
				List<RangeInfo> yInfos = new List<RangeInfo>(yAxesCount);

				for (int i = 0; i < xAxesCount; i++)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = new RangeInfo
						{
							Axis = axis,
							CurrentMin = axis.m_dMinimum,
							CurrentMax = axis.m_dMaximum
						};
						xInfos.Add(info);
					}
				}

				for (int i = 0; i < yAxesCount; i++)
				{
					AxisY axis = m_listYAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = new RangeInfo
						{
							Axis = axis,
							CurrentMin = axis.m_dMinimum,
							CurrentMax = axis.m_dMaximum
						};
						yInfos.Add(info);
					}
				}

				var args = new PannedXYEventArgs
				{
					XRanges = xInfos,
					YRanges = yInfos
				};

				natrs(this, args);
			}
		}

		[Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// No edge-drag flags are passed, so both edges come from the rectangle corners.
			ZoomInroll(startX, startY, stopX, stopY, false, false, false, false);
		}

		[Description("Clear zoom stack.")]
		public void ClearZoomStack()
		{
			if (natqz != null)
			{
				natqz.Clear();
			}
		}
		
		internal void ZoomInroll(int mouseUpX, int mouseUpY, int mouseDownX, int mouseDownY, bool leftSideDrag, bool rightSideDrag, bool bottomDrag, bool topDrag)
		{
			// Cleared first so the zoom rectangle overlay goes away even on the early returns
			// below.
			FreeZoomDrawData();

			if (m_Chart == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null) return;

			UpdateZoomRanges(mouseUpX, mouseUpY, mouseDownX, mouseDownY);
			if (m_zoomingInfo.m_eShiftState == ShiftStates.RMBDragging)
			{
				if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Default)
				{
					if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
					{
						ZoomOutPopFromStack();
						return;
					}
					else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
					{
						ZoomToFit();
						return;
					}
					else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
					{
						// Turns the right-button drag into a left-button rectangle zoom handled
						// further down.
						m_zoomingInfo.m_eShiftState = ShiftStates.LMBDragging;
					}
					else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
					{
						bool bXaxizZoomEnabled = false;
						bool bYaxizZoomEnabled = false;
						// With no enabled modifier held, both directions zoom. Shift limits the
						// zoom to X and Ctrl to Y. With both held, both directions zoom.
						bool bModifierShiftEnabled = m_zoomPanOptions.m_bShiftEnabled && (m_Chart.GetModifierKeys() & KeyModifiers.Shift) != 0;
						bool bModifierControlEnabled = m_zoomPanOptions.m_bCtrlEnabled && (m_Chart.GetModifierKeys() & KeyModifiers.Control) != 0;
						if (!bModifierShiftEnabled && !bModifierControlEnabled)
						{
							bXaxizZoomEnabled = true;
							bYaxizZoomEnabled = true;
						}
						if (bModifierShiftEnabled)
						{
							bXaxizZoomEnabled = true;
						}
						if (bModifierControlEnabled)
						{
							bYaxizZoomEnabled = true;
						}

						m_Chart.ibigs();
						// Uses the reciprocal of the zoom factor, so a factor of 2 zooms out by
						// 0.5 about the mouse-down point.
						ZoomOutAtPoint(m_pnMouseDownCoord, 1 / m_zoomPanOptions.m_dZoomFactor, bXaxizZoomEnabled, bYaxizZoomEnabled, false, false);
						m_eRefreshState = View2D.RefreshState.Pending;
						FinishPackageChanges();
					}
					else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
					{
						IList<AxisX> revertXAxes = new List<AxisX>();
						IList<AxisY> revertYAxes = new List<AxisY>();

						if (m_listXAxes != null)
						{
							foreach (AxisX axisX in m_listXAxes)
							{
								if (axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
								{
									revertXAxes.Add(axisX);

									// m_dZoomTo always gets the smaller saved bound and
									// m_dZoomFrom the larger. When the two saved bounds are equal,
									// neither branch runs and earlier zoom values stay.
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
						}
						if (m_listYAxes != null)
						{
							foreach (AxisY axisY in m_listYAxes)
							{
								if (axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled)
								{
									revertYAxes.Add(axisY);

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
						}
						m_Chart.ibigs();
						ZoomAccordingToSelection(revertXAxes, revertYAxes, true, false);
						// When natqv is set after ZoomAccordingToSelection, ranges are not applied
						// here and no range-change event is raised.
						if (!natqv)
						{
							ApplyPostStackZoomOut(revertXAxes, revertYAxes);
							RaiseRangesChangedIfExistsXY();
						}

						FinishPackageChanges();
					}
					// Only RectangleZoomIn continues to the rectangle zoom; every other
					// right-button action ends here.
					if (m_zoomingInfo.m_eShiftState != ShiftStates.LMBDragging)
					{
						return;
					}
				}
			}
			
			if (m_zoomingInfo.m_eShiftState == ShiftStates.LMBDragging)
			{
				RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				int mouseX = m_zoomingInfo.m_iMouseXClick;
				int mouseY = m_zoomingInfo.m_iMouseYClick;
				int mouseX2 = m_zoomingInfo.m_iMouseUpX;
				int mouseY2 = m_zoomingInfo.m_iMouseUpY;

				// A rectangle narrower or shorter than the threshold is ignored, so a plain click
				// does not zoom.
				if (Math.Abs(mouseX - mouseX2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
				Math.Abs(mouseY - mouseY2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
				{
					return;
				}

				YAxesLayout yAxesLayout = m_axisLayout.m_YAxesLayout;

				if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == RectangleZoomAspectRatioMode.Disabled)
				{
					bool bXAxesZoomed = false;
					bool bYAxesZoomed = false;
					if (rectangleZoomMode == RectangleZoomMode.Horizontal || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						if (m_listXAxes != null)
						{
							foreach (AxisX axisX in m_listXAxes)
							{
								double newXMin = axisX.m_dMinimum; 
								double newXMax = axisX.m_dMaximum;
								if (axisX.m_bZoomingEnabled)
								{
									// A side drag moves only one edge. On a reversed axis the
									// screen sides swap with respect to minimum and maximum.
									bool dragLeft = leftSideDrag && !axisX.m_bReversed || rightSideDrag && axisX.m_bReversed;
									bool dragRight = rightSideDrag && !axisX.m_bReversed || leftSideDrag && axisX.m_bReversed;

									bXAxesZoomed = true;
									if (axisX.m_bReversed)
									{
										if (!dragLeft)
										{
											axisX.CoordToValuePx(Math.Max(mouseX, mouseX2), out newXMin, false);
										}
										if (!dragRight)
										{
											axisX.CoordToValuePx(Math.Min(mouseX, mouseX2), out newXMax, false);
										}
									}
									else
									{
										if (!dragLeft)
										{
											axisX.CoordToValuePx(Math.Min(mouseX, mouseX2), out newXMin, false);
										}
										if (!dragRight)
										{
											axisX.CoordToValuePx(Math.Max(mouseX, mouseX2), out newXMax, false);
										}
									}
									// Skipping here leaves this axis's zoom values from before,
									// since AssignMinMax is not reached.
									if (double.IsNaN(newXMin) || double.IsNaN(newXMax))
									{
										continue;
									}
								}
								// Axes with zooming disabled receive their current range, so
								// applying the zoom leaves them unchanged.
								ChartTools.AssignMinMax<double>(newXMin, newXMax, out axisX.m_dBeforeZoomMin, out axisX.m_dBeforeZoomMax);
							}
						}
					}

					// Layered Y axes share the plot height, so each one converts the same pixel
					// rows itself.
					if (yAxesLayout == YAxesLayout.Layered)
					{
						if (rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							if (m_listYAxes != null)
							{
								foreach (AxisY axisY in m_listYAxes)
								{
									double newYMin = axisY.m_dMinimum;
									double newYMax = axisY.m_dMaximum;
									if (axisY.m_bZoomingEnabled)
									{
										bYAxesZoomed = true;
										bool dragLeft = topDrag && !axisY.m_bReversed || bottomDrag && axisY.m_bReversed;
										bool dragRight = bottomDrag && !axisY.m_bReversed || topDrag && axisY.m_bReversed;
										if (axisY.m_bReversed)
										{
											if (!dragLeft)
											{
												axisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMin);
											}
											if (!dragRight)
											{
												axisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMax);
											}
										}
										else
										{
											if (!dragLeft)
											{
												axisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMin);
											}
											if (!dragRight)
											{
												axisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMax);
											}
										}
									}
									ChartTools.AssignMinMax<double>(newYMin, newYMax, out axisY.m_dBeforeZoomMin, out axisY.m_dBeforeZoomMax);
								}
							}
						}
					}
					else if (rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						// In other layouts the axis under the mouse-down point leads the zoom. If
						// there is none, the values stay NaN.
						double newYMin = double.NaN;
						double newYMax = double.NaN;
						string pstrUnitsTextOfZoomedAxis = null;
						int iSegmentIndex = 0;
						AxisY mouseDownOnAxisY = m_zoomingInfo.m_rectangleZoomingMouseDownAxis;
						if (mouseDownOnAxisY != null)
						{
							iSegmentIndex = mouseDownOnAxisY.m_iSegmentIndex;
							newYMin = mouseDownOnAxisY.m_dMinimum;
							newYMax = mouseDownOnAxisY.m_dMaximum;

							bool dragLeft = topDrag && !mouseDownOnAxisY.m_bReversed || bottomDrag && mouseDownOnAxisY.m_bReversed;
							bool dragRight = bottomDrag && !mouseDownOnAxisY.m_bReversed || topDrag && mouseDownOnAxisY.m_bReversed;

							if (mouseDownOnAxisY.m_bReversed)
							{
								if (!dragLeft)
								{
									mouseDownOnAxisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMin, false);
								}
								if (!dragRight)
								{
									mouseDownOnAxisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMax, false);
								}
							}
							else
							{
								if (!dragLeft)
								{
									mouseDownOnAxisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMin, false);
								}
								if (!dragRight)
								{
									mouseDownOnAxisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMax, false);
								}
							}

							// Swapped so that the minimum never exceeds the maximum before
							// assignment.
							if (newYMax < newYMin)
							{
								double swap = newYMax;
								newYMax = newYMin;
								newYMin = swap;
							}

							// With units linking, every zoom-enabled Y axis whose units title
							// matches gets exactly the same range.
							if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
							{
								pstrUnitsTextOfZoomedAxis = mouseDownOnAxisY.m_units.m_strTitleText;
							}
							mouseDownOnAxisY.m_dBeforeZoomMin = newYMin;
							mouseDownOnAxisY.m_dBeforeZoomMax = newYMax;
							bYAxesZoomed = true;
						}
						if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
						{
							if (m_listYAxes != null)
							{
								foreach (AxisY axisY in m_listYAxes)
								{
									if (!ReferenceEquals(mouseDownOnAxisY, axisY) && axisY.m_bZoomingEnabled)
									{
										if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && axisY.m_units.m_strTitleText == pstrUnitsTextOfZoomedAxis)
										{
											bYAxesZoomed = true;
											axisY.m_dBeforeZoomMin = newYMin;
											axisY.m_dBeforeZoomMax = newYMax;
										}
										else
										{
											SetRangesForMultiAxes1(yAxesLayout, bottomDrag, topDrag, mouseY, mouseY2, iSegmentIndex, axisY);
										}
									}
								}
							}
						}
						else
						{
							if (m_listYAxes != null)
							{
								foreach (AxisY axisY in m_listYAxes)
								{
									if (!ReferenceEquals(axisY, mouseDownOnAxisY))
									{
										SetRangesForMultiAxes1(yAxesLayout, bottomDrag, topDrag, mouseY, mouseY2, iSegmentIndex, axisY);
									}
								}
							}
						}
					}
					if (bXAxesZoomed | bYAxesZoomed)
					{
						m_Chart.ibigs();
						ZoomAccordingToSelection(m_listXAxes, m_listYAxes, true, false);

						if (!natqv)
						{
							if (bXAxesZoomed & bYAxesZoomed)
							{
								// Passes copies of the axis lists to ApplyPostStackZoomOut.
								ApplyPostStackZoomOut(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}
							else if (bXAxesZoomed && !bYAxesZoomed)
							{
								ApplyPostStackZoomOut(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, null);
							}
							else if (!bXAxesZoomed && bYAxesZoomed)
							{
								ApplyPostStackZoomOut(null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}

							UpdateMargins(false);
							UpdateAutoLabelsIfHas();
							if (m_autoLabelLocator != null)
							{
								m_autoLabelLocator.UpdateLocations();
							}
							RaiseRangesChangedIfExistsXY();
						}

						m_Chart.ibigt(true);
						return;
					}
				}
				else
				{
					double cziy1;
					double cziy2;
					double cozix1;
					double cozix2;
					// Fixed-aspect zoom indexes the lists directly, so both lists and both
					// configured indexes must be valid.
					AxisX axisXAspectZoom = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					AxisY axisYAspectZoom = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					if (axisXAspectZoom.m_bZoomingEnabled)
					{
						axisXAspectZoom.CoordToValueLogarithmicSafe(mouseX, out cozix2, false);
						axisXAspectZoom.CoordToValueLogarithmicSafe(mouseX2, out cozix1, false);

						if (cozix2 < cozix1)
						{
							axisXAspectZoom.m_dBeforeZoomMin = cozix2;
							axisXAspectZoom.m_dBeforeZoomMax = cozix1;
						}
						else
						{
							axisXAspectZoom.m_dBeforeZoomMin = cozix1;
							axisXAspectZoom.m_dBeforeZoomMax = cozix2;
						}

						// About-origin zoom mirrors the range around m_dZoomOrigin. Example:
						// origin 5 and edge 3 give the other edge 7.
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisXAspectZoom.m_dBeforeZoomMin = cozix2;
							axisXAspectZoom.m_dBeforeZoomMax = axisXAspectZoom.m_dZoomOrigin + (axisXAspectZoom.m_dZoomOrigin - cozix2);
						}
						else
						{
							axisXAspectZoom.m_dBeforeZoomMin = cozix2;
							axisXAspectZoom.m_dBeforeZoomMax = cozix1;
						}
					}
					else
					{
						axisXAspectZoom.m_dBeforeZoomMin = axisXAspectZoom.m_dMinimum;
						axisXAspectZoom.m_dBeforeZoomMax = axisXAspectZoom.m_dMaximum;
					}

					if (axisYAspectZoom.m_bZoomingEnabled)
					{
						axisYAspectZoom.ConvertPixelToValueLogSafe(mouseY, out cziy1);
						axisYAspectZoom.ConvertPixelToValueLogSafe(mouseY2, out cziy2);

						if (cziy1 < cziy2)
						{
							axisYAspectZoom.m_dBeforeZoomMin = cziy1;
							axisYAspectZoom.m_dBeforeZoomMax = cziy2;
						}
						else
						{
							axisYAspectZoom.m_dBeforeZoomMin = cziy2;
							axisYAspectZoom.m_dBeforeZoomMax = cziy1;
						}

						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisYAspectZoom.m_dBeforeZoomMin = cziy1;
							axisYAspectZoom.m_dBeforeZoomMax = axisYAspectZoom.m_dZoomOrigin + (axisYAspectZoom.m_dZoomOrigin - cziy1);
						}
						else
						{
							axisYAspectZoom.m_dBeforeZoomMin = cziy1;
							axisYAspectZoom.m_dBeforeZoomMax = cziy2;
						}
					}
					else
					{
						axisYAspectZoom.m_dBeforeZoomMin = axisYAspectZoom.m_dMinimum;
						axisYAspectZoom.m_dBeforeZoomMax = axisYAspectZoom.m_dMaximum;
					}

					// Every other zoom-enabled axis keeps its current range in aspect mode.
					if (m_listXAxes != null)
					{
						foreach (AxisX axisX in m_listXAxes)
						{
							if (!ReferenceEquals(axisX, axisXAspectZoom) && axisX.m_bZoomingEnabled)
							{
								axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
								axisX.m_dBeforeZoomMax = axisX.m_dMaximum;
							}
						}
					}

					if (m_listYAxes != null)
					{
						foreach (AxisY axisY in m_listYAxes)
						{
							if (!ReferenceEquals(axisY, axisYAspectZoom) && axisY.m_bZoomingEnabled)
							{
								axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
								axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
							}
						}
					}
					m_Chart.ibigs();
					ZoomAccordingToSelection(m_listXAxes, m_listYAxes, true, false);
					if (!natqv)
					{
						ApplyPostStackZoomOut(m_listXAxes, m_listYAxes);

						UpdateMargins(false);
						UpdateAutoLabelsIfHas();
						if (m_autoLabelLocator != null)
						{
							m_autoLabelLocator.UpdateLocations();
						}
						RaiseRangesChangedIfExistsXY();
					}

					m_Chart.ibigt(true);
				}
			}
		}

		/// <summary>
		/// In the stacked layout the other Y axes keep their ranges. Otherwise only axes in the
		/// same segment as the mouse-down axis follow the rectangle.
		/// </summary>
		private static void SetRangesForMultiAxes1(YAxesLayout yAxesLayout, bool bottomDrag, bool topDrag, int mouseY, int mouseY2, int iSegmentIndex, AxisY axisY)
		{
			if (yAxesLayout == YAxesLayout.Stacked)
			{
				axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
				axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
			}
			else
			{
				if (axisY.m_iSegmentIndex != iSegmentIndex)
				{
					axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
					axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
				}
				else
				{
					double newYMin = axisY.m_dMinimum;
					double newYMax = axisY.m_dMaximum;

					bool dragLeft = topDrag && !axisY.m_bReversed || bottomDrag && axisY.m_bReversed;
					bool dragRight = bottomDrag && !axisY.m_bReversed || topDrag && axisY.m_bReversed;

					if (axisY.m_bReversed)
					{
						if (!dragLeft)
						{
							axisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMin, false);
						}
						if (!dragRight)
						{
							axisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMax, false);
						}
					}
					else
					{
						if (!dragLeft)
						{
							axisY.CoordToValue(Math.Max(mouseY, mouseY2), out newYMin, false);
						}
						if (!dragRight)
						{
							axisY.CoordToValue(Math.Min(mouseY, mouseY2), out newYMax, false);
						}
					}

					if (newYMax < newYMin)
					{
						double swap = newYMax;
						newYMax = newYMin;
						newYMin = swap;
					}

					axisY.m_dBeforeZoomMin = newYMin;
					axisY.m_dBeforeZoomMax = newYMax;
				}
			}
		}

		private void ApplyPostStackZoomOut(IList<AxisX> axesX, IList<AxisY> axesY)
		{
			if (axesX != null)
			{
				foreach (AxisX i in axesX)
				{
					UpdateMouseZoomStateX(i);
				}
			}

			if (axesY != null)
			{
				foreach (AxisY i in axesY)
				{
					UpdateMouseZoomStateX(i);
				}
			}
		}

		private void UpdateMouseZoomStateX(AxisXYBase axisXYBase)
		{
			if (axisXYBase.m_bZoomingEnabled)
			{
				// Skips when nothing changed, avoiding freeing draw data and invalidating series
				// data.
				if (axisXYBase.m_dMinimum == axisXYBase.m_dBeforeZoomMin && axisXYBase.m_dMaximum == axisXYBase.m_dBeforeZoomMax)
				{
					return;
				}

				axisXYBase.FreeDrawData();
				if (axisXYBase is AxisY)
				{
					InvalidateDataForYAxis(axisXYBase as AxisY);
				}
				else if (axisXYBase is AxisX)
				{
					InvalidateDataForXAxis(axisXYBase as AxisX, false);
				}

				// A zoomed latitude or longitude axis flags the map for a background reset.
				if (m_map != null)
				{
					if (ReferenceEquals(m_map.m_axisLatitude, axisXYBase) || ReferenceEquals(m_map.m_axisLongitude, axisXYBase))
					{
						m_map.m_bResetMapToBackground = true;
					}
				}

				axisXYBase.SetRange(axisXYBase.m_dBeforeZoomMin, axisXYBase.m_dBeforeZoomMax);
			}
		}

		private void ApplyPanX()
		{
			if (m_listXAxes != null)
			{
				foreach (AxisX i in m_listXAxes)
				{
					UpdatePanStateX(i);
				}
			}

			if (m_listYAxes != null)
			{
				foreach (AxisY i in m_listYAxes)
				{
					UpdatePanStateX(i);
				}
			}
		}

		private void ApplyPanX(List<AxisX> axesX, List<AxisY> axesY)
		{
			if (axesX != null)
			{
				foreach (AxisX i in axesX)
				{
					UpdatePanStateX(i);
				}
			}

			if (axesY != null)
			{
				foreach (AxisY i in axesY)
				{
					UpdatePanStateX(i);
				}
			}
		}

		private void UpdatePanStateX(AxisXYBase axisXYBase)
		{
			if (axisXYBase.m_bPanningEnabled)
			{
				// Leaves the axis alone when the future range equals the current one.
				if (axisXYBase.m_dMinimum == axisXYBase.m_dFutureMinimum && axisXYBase.m_dMaximum == axisXYBase.m_dFutureMaximum)
				{
					return;
				}
				axisXYBase.SetRange(axisXYBase.m_dFutureMinimum, axisXYBase.m_dFutureMaximum);
			}
		}

		private void FinishPackageChanges()
		{
			if (!ChartGuard.IsUsable(m_Chart, false))
				return;

			// When natqw is set, the chart finishes the package itself and nothing else happens
			// here.
			if (natqw)
			{
				m_Chart.ibigt(true);
				return;
			}

			// Otherwise the depth counter is lowered here, and a pending chart refresh is marked
			// done.
			m_Chart.lmtgx--;

			if (m_Chart.m_eRefreshState == LightningChart.RefreshState.Pending)
			{
				m_Chart.m_eRefreshState = LightningChart.RefreshState.Done;
			}
		}
	}
}
