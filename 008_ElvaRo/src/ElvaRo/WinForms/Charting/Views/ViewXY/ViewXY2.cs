/*
 * Turns pan deltas and zoom rectangles into new axis ranges for an XY view, then applies them in a
 * separate step. PanViewInroll writes each panning-enabled axis's pending range into
 * m_dBeforePanMin/Max. RaisePanningCancellableEvent offers those pending ranges to BeforePanning
 * handlers and stores their Cancel value in natqx. ApplyPanX writes the ranges with SetRange, and
 * RaisePanningEvent reports the ranges the axes then hold. Rectangle zooming works the same way
 * through m_dBeforeZoomMin/Max: ZoomInroll fills them from pixel corners and calls EscapedXYZoom,
 * and unless natqv is then set, ApplyPostStackZoomOut applies them. The chart's lmtgx counter is
 * raised and lowered around these operations.
 */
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
		/// <summary>
		/// Pans by given pixel amounts
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		/// <param name="axesX"></param>
		/// <param name="axesY"></param>
		/// <param name="bOnlyRange">Touch pan.</param>
		[Description("Pan the view.")]
		internal void PanViewInroll(int deltaX, int deltaY, List<AxisX> axesX, List<AxisY> axesY, bool bOnlyRange = false)
		{
			// DoPan. Names: m_iBeginEndUpdateCount -> lmtgx, PanLinear -> svngh, touch down/move X -> globalTouchCenterXPrev/New, device down/move coordinates ->
			// m_currentMouseDownPosition/lmtfd, client size -> lmtct/lmtcs, PixelRangeToValueRange -> ValueCoordTransformationByLength, AxisY segment conversions ->
			// Get...ConversionResult, FreeAllSeriesDrawData -> InvalidateDrawData, FullRecalculatePositions -> AddGlobalSeriesTitles.
			if (m_Chart == null)
				return;

			// Raises lmtgx under the chart's rendering-state lock for the whole pan. The matching
			// decrement at the end must stay paired with it, so a return added after this point
			// would leave the counter raised.
			lock (m_Chart.m_renderingStateLock)
				m_Chart.lmtgx++;
			// Each direction is enabled by Both or by its own value. For example, Vertical leaves
			// bPanHor false, so the X block is skipped and, when deltaX is nonzero, the X pending
			// ranges stay as they were.
			bool bPanHor = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
			bool bPanVer = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

			if (bPanHor && deltaX != 0)
			{
				// axesX is enumerated without a null check, so callers must pass a list, while a
				// null axesY is treated as an empty list below.
				foreach (AxisX xAxis in axesX)
				{
					if (xAxis.m_bPanningEnabled)
					{
						xAxis.m_bDontUpdateOnPan = false;
						// The pan starts from the current range. dRange passes the current width
						// on to svngh.
						double dStart = xAxis.m_dMinimum;
						double dStop = xAxis.m_dMaximum;
						double dRange = dStop - dStart;

						if (xAxis.m_scaleType == ScaleType.Linear)
						{
							// Touch and mouse pans give svngh different reference positions. In
							// both cases the down X is passed by ref, and the value svngh leaves
							// in it is stored back, so the next pan step continues from it.
							if (bOnlyRange)
							{
								// For touch, the previous touch centre X is the reference, and the
								// new centre X is passed as both move arguments.
								int iTouchDownX = m_Chart.globalTouchCenterXPrev;
								xAxis.svngh(this, deltaX, ref iTouchDownX, m_Chart.globalTouchCenterXNew, m_Chart.globalTouchCenterXNew, ref dStart, ref dStop, dRange);
								m_Chart.globalTouchCenterXPrev = iTouchDownX;
							}
							else
							{
								Double2 touchDownCoords = m_Chart.m_currentMouseDownPosition;
								// The Double2 coordinates are truncated to int, so 120.7 becomes
								// 120. Only the X of the stored down position is rewritten; its Y
								// is kept.
								int iTouchDownX = (int)touchDownCoords.X;
								Double2 touchMoveCoords = m_Chart.lmtfd;
								int iTouchMoveX = (int)touchMoveCoords.X;
								int iTouchMoveY = (int)touchMoveCoords.Y;
								xAxis.svngh(this, deltaX, ref iTouchDownX, iTouchMoveX, iTouchMoveY, ref dStart, ref dStop, dRange);
								m_Chart.m_currentMouseDownPosition = new Double2(iTouchDownX, touchDownCoords.Y);
							}
						}
						else
						{
							// Non-linear scales are panned in pixel space. The pan-start range is
							// converted to coordinates, both ends are shifted by deltaX, and the
							// results are converted back. For example, ends at 100 and 700 px with
							// deltaX 30 give the values at 130 and 730 px.
							float fMinimumCoord = xAxis.ValueToCoord(xAxis.m_dPanStartMin, true);
							float fMaximumCoord = xAxis.ValueToCoord(xAxis.m_dPanStartMax, true);
							dStart = 0;
							dStop = 0;

							xAxis.CoordToValue((int)fMinimumCoord + deltaX, out dStart, false, true);
							xAxis.CoordToValue((int)fMaximumCoord + deltaX, out dStop, false, true);

							// A shift that maps off the scale yields infinity. The last delta that
							// worked is retried, and if that also fails, the previous pending
							// range is kept so the axis does not jump.
							if (double.IsInfinity(dStop) || double.IsInfinity(dStart))
							{
								xAxis.CoordToValue((int)fMinimumCoord + xAxis.m_iLastValidDiff, out dStart, false, true);
								xAxis.CoordToValue((int)fMaximumCoord + xAxis.m_iLastValidDiff, out dStop, false, true);

								if (double.IsInfinity(dStart) || double.IsInfinity(dStop))
								{
									dStart = xAxis.m_dBeforePanMin;
									dStop = xAxis.m_dBeforePanMax;
								}
							}
							else
								xAxis.m_iLastValidDiff = deltaX;

							// The start may not go below m_dZeroLogClamp. It is pinned there, and
							// the stop becomes the value one plot width further right. The plot
							// width is the client width minus the left and right margins, e.g. 800
							// − 60 − 20 = 720 px.
							if (dStart < xAxis.m_dZeroLogClamp)
							{
								dStart = xAxis.m_dZeroLogClamp;
								float fStartPosCoord = xAxis.ValueToCoord(dStart, true);

								int iDiffXTotal = m_Chart.lmtct - this.m_iMarginRight - this.m_iMarginLeft;

								xAxis.CoordToValue((int)(fStartPosCoord + iDiffXTotal), out dStop, false, true);

								// m_bDontUpdateOnPan is set only when the axis minimum already
								// sits at or below the clamp.
								if (xAxis.m_dMinimum <= xAxis.m_dZeroLogClamp)
									xAxis.m_bDontUpdateOnPan = true;
							}
						}

						// The X pending range is written here whether or not m_bDontUpdateOnPan
						// was set, unlike the Y branch.
						xAxis.m_dBeforePanMin = dStart;
						xAxis.m_dBeforePanMax = dStop;
					}
				}
			}
			else if (deltaX == 0)
			{
				// A zero deltaX resets every X axis's pending range to its current range, so
				// applying changes nothing on X. This branch also runs when horizontal panning is
				// disabled.
				foreach (AxisX ax in axesX)
				{
					ax.m_dBeforePanMin = ax.m_dMinimum;
					ax.m_dBeforePanMax = ax.m_dMaximum;
				}
			}

			if (bPanVer && deltaY != 0)
			{
				foreach (AxisY yAxis in axesY ?? new List<AxisY>())
				{

					if (yAxis.m_bPanningEnabled)
					{
						// For each panned Y axis, m_fValueLabelMaxSize is zeroed and
						// m_bDontUpdateOnPan is cleared before the new range is worked out.
						yAxis.m_fValueLabelMaxSize = 0;
						yAxis.m_bDontUpdateOnPan = false;

						if (yAxis.m_scaleType == ScaleType.Linear)
						{
							// ValueCoordTransformationByLength converts deltaY pixels to a value
							// offset, which is added to the pan-start minimum while the current
							// width is kept. For example, pan-start 10, width 50 and offset 5 give
							// 15 to 65.
							double dDiff = ValueCoordTransformationByLength(yAxis, 0, deltaY, -1, -1);
							double dStart = yAxis.m_dPanStartMin;
							double dRange = yAxis.m_dMaximum - yAxis.m_dMinimum;

							yAxis.m_dBeforePanMin = dStart + dDiff;
							yAxis.m_dBeforePanMax = dStart + dDiff + dRange;
						}
						else
						{
							float fMinimumCoord, fMaximumCoord;
							yAxis.GetGraphSegmentTopAndHeight(out fMinimumCoord, out fMaximumCoord);
							float fStartCoord = yAxis.GetValueToCoordinatesConversionResult(yAxis.m_dPanStartMin, fMinimumCoord, fMaximumCoord);
							float fEndCoord = yAxis.GetValueToCoordinatesConversionResult(yAxis.m_dPanStartMax, fMinimumCoord, fMaximumCoord);

							// deltaY is subtracted because screen Y grows downward. The
							// conversions use the segment bounds from GetGraphSegmentTopAndHeight.
							double dStart = yAxis.GetCoordinatesToValueConversionResult(fStartCoord - deltaY,fMinimumCoord,fMaximumCoord);
							double dStop = yAxis.GetCoordinatesToValueConversionResult(fEndCoord - deltaY, fMinimumCoord, fMaximumCoord);

							// An infinite result is retried with the last valid delta. There is no
							// further fallback here, unlike X.
							if (double.IsInfinity(dStop) || double.IsInfinity(dStart))
							{
								dStart = yAxis.GetCoordinatesToValueConversionResult((int)fStartCoord - yAxis.m_iLastValidDiff, fMinimumCoord, fMaximumCoord);
								dStop = yAxis.GetCoordinatesToValueConversionResult((int)fEndCoord - yAxis.m_iLastValidDiff, fMinimumCoord, fMaximumCoord);
							}
							else
								yAxis.m_iLastValidDiff = deltaY;

							// Same clamp as for X, but using the plot height: client height minus
							// the bottom and top margins. Reversed axes add that height to the
							// start coordinate, and normal axes subtract it because higher values
							// lie further up.
							if (dStart < yAxis.m_dZeroLogClamp)
							{
								dStart = yAxis.m_dZeroLogClamp;
								float fStartPosCoord = yAxis.ValueToCoordNonDPI(dStart);

								int iDiffYTotal = m_Chart.lmtcs - this.m_iMarginBottom - this.m_iMarginTop;

								if (yAxis.m_bReversed)
									dStop = yAxis.GetCoordinatesToValueConversionResult(fStartPosCoord + iDiffYTotal,fMinimumCoord,fMaximumCoord);
								else
									dStop = yAxis.GetCoordinatesToValueConversionResult(fStartPosCoord - iDiffYTotal,fMinimumCoord,fMaximumCoord);

								if (yAxis.m_dMinimum <= yAxis.m_dZeroLogClamp)
									yAxis.m_bDontUpdateOnPan = true;
							}

							// While the clamp flag is set, the pending range is left untouched, so
							// applying keeps the axis where it is.
							if (!yAxis.m_bDontUpdateOnPan)
							{
								yAxis.m_dBeforePanMin = dStart;
								yAxis.m_dBeforePanMax = dStop;
							}
						}
					}
				}
			}
			else if (deltaY == 0)
			{
				// A zero deltaY resets every Y pending range to the current range, even when
				// vertical panning is disabled.
				foreach (AxisY ay in axesY ?? new List<AxisY>())
				{
					ay.m_dBeforePanMin = ay.m_dMinimum;
					ay.m_dBeforePanMax = ay.m_dMaximum;
				}
			}
			// Series draw data is invalidated only after all pending ranges are computed.
			InvalidateDrawData(false);

			if (m_autoLabelLocator != null)
			{
				// Series titles are re-placed with m_bUseSeriesTitleLocationsFromForm switched
				// off. The saved value is restored afterwards, so the setting itself does not
				// change.
				bool bUseSeriesTitles = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
				m_autoLabelLocator.AddGlobalSeriesTitles();
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = bUseSeriesTitles;
			}


			// Lowers lmtgx, pairing with the increment at the start.
			lock (m_Chart.m_renderingStateLock)
				m_Chart.lmtgx--;
		}

		/// <summary>
		/// Offers the pending pan ranges to BeforePanning handlers. natqx ends up holding the
		/// handlers' Cancel value, and stays false when no handler is attached.
		/// </summary>
		private void RaisePanningCancellableEvent()
		{
			natqx = false;
			if (BeforePanning != null)
			{
				// A null axis list counts as zero axes. The lists are pre-sized to the full count,
				// though only panning-enabled axes are added.
				int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
				int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

				List<RangeChangeInfo> xInfos = new List<RangeChangeInfo>(xAxesCount);
				List<RangeChangeInfo> yInfos = new List<RangeChangeInfo>(yAxesCount);

				for (int i = 0; i < xAxesCount; i++)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bPanningEnabled)
					{
						// OldMin/OldMax hold the current range and NewMin/NewMax the pending
						// values from PanViewInroll, so handlers see both before anything is
						// applied.
						RangeChangeInfo info = new RangeChangeInfo
						{
							Axis = axis,
							OldMin = axis.m_dMinimum,
							OldMax = axis.m_dMaximum,
							NewMin = axis.m_dBeforePanMin,
							NewMax = axis.m_dBeforePanMax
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
							NewMin = axis.m_dBeforePanMin,
							NewMax = axis.m_dBeforePanMax
						};
						yInfos.Add(info);
					}
				}

				// Cancel starts false on every raise. Whatever value the handlers leave in it is
				// copied into natqx.
				natqx = false;
				var e = new BeforePanningXYEventArgs();
				e.Cancel = natqx;
				e.XRanges = xInfos;
				e.YRanges = yInfos;
				BeforePanning(this, e);
				natqx = e.Cancel;
			}
		}

		/// <summary>
		/// Reports the current m_dMinimum/m_dMaximum of each panning-enabled axis to Panned
		/// handlers. Nothing is built when no handler is attached.
		/// </summary>
		private void RaisePanningEvent()
		{
			if (Panned != null)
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

				Panned(this, args);
			}
		}

		[Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// All side-drag flags are false, so both rectangle corners set each axis's range.
			ZoomInroll(startX, startY, stopX, stopY, false, false, false, false);
		}

		// Called by ViewXY.ButtonUp's rubber-band release (ZoomNoRefresh; counter and lock: lmtgx, m_renderingStateLock).
		internal void ZoomInrollIfNotCancelled(int mouseUpX, int mouseUpY, int mouseDownX, int mouseDownY, bool leftSideDrag, bool rightSideDrag, bool bottomDrag, bool topDrag)
		{
			// The counter is raised around the zoom so it is held for the whole call.
			lock (m_Chart.m_renderingStateLock)
			{
				m_Chart.lmtgx++;
			}

			// Holding Escape at release skips the zoom, but the counter is still lowered
			// afterwards.
			if (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
			{
				ZoomInroll(mouseUpX, mouseUpY, mouseDownX, mouseDownY, leftSideDrag, rightSideDrag, bottomDrag, topDrag);
			}

			lock (m_Chart.m_renderingStateLock)
			{
				m_Chart.lmtgx--;
			}
		}

		[Description("Clear zoom stack.")]
		public void ClearZoomStack()
		{
			// natqz is cleared only when it exists; a null natqz is left alone.
			if (natqz != null)
			{
				natqz.Clear();
			}
		}
		
		/// <summary>
		/// Turns a pixel rectangle into pending zoom ranges and applies them. The Operation and the
		/// MinX/MinY/MaxX/MaxY values read below come from m_zoomingInfo as filled by
		/// UpdateZoomRectangle.
		/// </summary>
		internal void ZoomInroll(int mouseUpX, int mouseUpY, int mouseDownX, int mouseDownY, bool leftSideDrag, bool rightSideDrag, bool bottomDrag, bool topDrag)
		{
			// Zoom draw data is freed before the null checks, so this happens even when the method
			// returns at once.
			FreeZoomDrawData();

			if (m_Chart == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null) return;

			UpdateZoomRectangle(mouseUpX, mouseUpY, mouseDownX, mouseDownY);
			// A zoom-out gesture runs the configured right-to-left action. With Off, nothing
			// happens, because the ZoomingIn block below is not entered.
			if (m_zoomingInfo.Operation == ZoomState.ZoomingOut)
			{
				if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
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
						// Switching the operation to ZoomingIn lets control fall through to the
						// rectangle zoom below, so a right-to-left drag zooms like a left-to-right
						// one.
						m_zoomingInfo.Operation = ZoomState.ZoomingIn;
					}
					else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
					{
						bool bXaxizZoomEnabled = false;
						bool bYaxizZoomEnabled = false;
						// The modifier keys choose the axes. With no enabled modifier held, both X
						// and Y zoom. Shift alone zooms X, Ctrl alone zooms Y, and both keys zoom
						// both.
						bool bModifierShiftEnabled = m_zoomPanOptions.m_bShiftEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
						bool bModifierControlEnabled = m_zoomPanOptions.m_bCtrlEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;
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
						// Zooms about the mouse-down point by the reciprocal of the zoom factor,
						// e.g. a factor of 2 gives 0.5.
						Zoom(m_pnMouseDownCoord, 1 / m_zoomPanOptions.m_dZoomFactor, bXaxizZoomEnabled, bYaxizZoomEnabled, false, false);
						anabi = View2D.trkou.anabm;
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
								// Only axes with both zooming and revert enabled are reverted.
								// Their revert limits are ordered so the smaller one becomes the
								// pending minimum; equal limits leave the pending range as it was.
								if (axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
								{
									revertXAxes.Add(axisX);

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
						// After EscapedXYZoom, natqv decides whether the pending ranges are
						// applied and TriggerZoomedXY is raised. FinishPackageChanges runs either
						// way.
						EscapedXYZoom(revertXAxes, revertYAxes, true, false);
						if (!natqv)
						{
							ApplyPostStackZoomOut(revertXAxes, revertYAxes);
							TriggerZoomedXY();
						}

						FinishPackageChanges();
					}
					// Every action except RectangleZoomIn ends here.
					if (m_zoomingInfo.Operation != ZoomState.ZoomingIn)
					{
						return;
					}
				}
			}
			
			if (m_zoomingInfo.Operation == ZoomState.ZoomingIn)
			{
				RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				int mouseX = m_zoomingInfo.MinX;
				int mouseY = m_zoomingInfo.MinY;
				int mouseX2 = m_zoomingInfo.MaxX;
				int mouseY2 = m_zoomingInfo.MaxY;

				// A rectangle narrower or shorter than the threshold is ignored. For example, with
				// an 8×8 threshold, a 120×5 px rectangle does not zoom.
				if (Math.Abs(mouseX - mouseX2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
				Math.Abs(mouseY - mouseY2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
				{
					return;
				}

				YAxesLayout yAxesLayout = m_axisLayout.m_YAxesLayout;

				// With aspect ratio Off, X and Y axes are handled independently. Otherwise only
				// the two axes picked by the aspect-ratio indices take the rectangle.
				if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
				{
					bool bXAxesZoomed = false;
					bool bYAxesZoomed = false;
					if (rectangleZoomMode == RectangleZoomMode.Horizontal || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						if (m_listXAxes != null)
						{
							foreach (AxisX axisX in m_listXAxes)
							{
								// Every X axis receives a pending range. Zoom-disabled axes keep
								// their current range.
								double newXMin = axisX.m_dMinimum; 
								double newXMax = axisX.m_dMaximum;
								if (axisX.m_bZoomingEnabled)
								{
									// A side drag holds one edge fixed. With dragLeft, the current
									// minimum is kept and only the maximum comes from the
									// rectangle; dragRight does the reverse. On a reversed axis,
									// the larger pixel X maps to the minimum, so the sides swap
									// roles.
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
									// On NaN, continue skips the assignment below, and the axis
									// keeps whatever pending zoom range it had.
									if (double.IsNaN(newXMin) || double.IsNaN(newXMax))
									{
										continue;
									}
								}
								ChartTools.GetMinAndMaxFromValues(newXMin, newXMax, out axisX.m_dBeforeZoomMin, out axisX.m_dBeforeZoomMax);
							}
						}
					}

					// In the Layered layout, every zoom-enabled Y axis maps the same pixel
					// rectangle through its own scale. On a normal axis the larger pixel Y gives
					// the minimum, because screen Y grows downward; on a reversed axis it gives
					// the maximum.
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
										// topDrag keeps the current minimum on a normal axis and
										// the maximum on a reversed one; bottomDrag does the
										// opposite.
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
									ChartTools.GetMinAndMaxFromValues(newYMin, newYMax, out axisY.m_dBeforeZoomMin, out axisY.m_dBeforeZoomMax);
								}
							}
						}
					}
					else if (rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						// In other layouts, only the Y axis under the mouse-down point takes the
						// rectangle directly. Without such an axis, NaN and segment 0 remain as
						// defaults.
						double newYMin = double.NaN;
						double newYMax = double.NaN;
						string pstrUnitsTextOfZoomedAxis = null;
						int iSegmentIndex = 0;
						AxisY mouseDownOnAxisY = m_zoomingInfo.YAxis;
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

							// The two values are swapped into ascending order, so 40 and 25 become
							// 25 to 40.
							if (newYMax < newYMin)
							{
								double swap = newYMax;
								newYMax = newYMin;
								newYMin = swap;
							}

							// With units linking on, other zoom-enabled axes whose units title
							// text matches this axis receive the same range below.
							if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
							{
								pstrUnitsTextOfZoomedAxis = mouseDownOnAxisY.m_units.m_strTitleText;
							}
							mouseDownOnAxisY.m_dBeforeZoomMin = newYMin;
							mouseDownOnAxisY.m_dBeforeZoomMax = newYMax;
							bYAxesZoomed = true;
						}
						// When linking is on or the mode is HorizontalAndVertical, only
						// zoom-enabled other axes are touched. Otherwise every other axis goes
						// through SetRangesForMultiAxes1, whatever its zoom flag.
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
					// Both flags are evaluated. After EscapedXYZoom, if natqv is false, the
					// pending ranges are applied only to the axis lists that zoomed, passed as
					// copies.
					if (bXAxesZoomed | bYAxesZoomed)
					{
						m_Chart.ibigs();
						EscapedXYZoom(m_listXAxes, m_listYAxes, true, false);

						if (!natqv)
						{
							if (bXAxesZoomed & bYAxesZoomed)
							{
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

							// Series and axis draw data are freed and series titles re-placed
							// before TriggerZoomedXY is raised.
							InvalidateDrawData(false);
							UpdateAutoLabelsIfHas();
							if (m_autoLabelLocator != null)
							{
								m_autoLabelLocator.AddGlobalSeriesTitles();
							}
							TriggerZoomedXY();
						}

						// ibigt(true) runs whether or not the ranges were applied.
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
					// The aspect-ratio indices index straight into both lists, so the lists must
					// be non-null and the indices in range.
					AxisX axisXAspectZoom = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					AxisY axisYAspectZoom = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					if (axisXAspectZoom.m_bZoomingEnabled)
					{
						axisXAspectZoom.CoordToValuePx(mouseX, out cozix2, false);
						axisXAspectZoom.CoordToValuePx(mouseX2, out cozix1, false);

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

						// With zoom about origin, the first-corner value is mirrored around the
						// zoom origin: origin 50 and value 30 give 30 to 70. Otherwise, the two
						// values in ascending order decide the final range.
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisXAspectZoom.m_dBeforeZoomMin = cozix2;
							axisXAspectZoom.m_dBeforeZoomMax = axisXAspectZoom.m_dZoomOrigin + (axisXAspectZoom.m_dZoomOrigin - cozix2);
						}
						else
						{
							axisXAspectZoom.m_dBeforeZoomMin = Math.Min(cozix2, cozix1);
							axisXAspectZoom.m_dBeforeZoomMax = Math.Max(cozix2, cozix1);
						}
					}
					else
					{
						axisXAspectZoom.m_dBeforeZoomMin = axisXAspectZoom.m_dMinimum;
						axisXAspectZoom.m_dBeforeZoomMax = axisXAspectZoom.m_dMaximum;
					}

					if (axisYAspectZoom.m_bZoomingEnabled)
					{
						axisYAspectZoom.CoordToValue(mouseY, out cziy1);
						axisYAspectZoom.CoordToValue(mouseY2, out cziy2);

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

						// The same origin mirroring applies to Y, using the value at MinY; for
						// example origin 0 and value −4 give −4 to 4.
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisYAspectZoom.m_dBeforeZoomMin = cziy1;
							axisYAspectZoom.m_dBeforeZoomMax = axisYAspectZoom.m_dZoomOrigin + (axisYAspectZoom.m_dZoomOrigin - cziy1);
						}
						else
						{
							axisYAspectZoom.m_dBeforeZoomMin = Math.Min(cziy1, cziy2);
							axisYAspectZoom.m_dBeforeZoomMax = Math.Max(cziy1, cziy2);
						}
					}
					else
					{
						axisYAspectZoom.m_dBeforeZoomMin = axisYAspectZoom.m_dMinimum;
						axisYAspectZoom.m_dBeforeZoomMax = axisYAspectZoom.m_dMaximum;
					}

					// Other zoom-enabled axes are held at their current range, so only the two
					// aspect axes change.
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
					EscapedXYZoom(m_listXAxes, m_listYAxes, true, false);
					if (!natqv)
					{
						// The view's own lists are passed here, not copies.
						ApplyPostStackZoomOut(m_listXAxes, m_listYAxes);

						InvalidateDrawData(false);
						UpdateAutoLabelsIfHas();
						if (m_autoLabelLocator != null)
						{
							m_autoLabelLocator.AddGlobalSeriesTitles();
						}
						TriggerZoomedXY();
					}

					m_Chart.ibigt(true);
				}
			}
		}

		/// <summary>
		/// Sets the pending range of one non-clicked Y axis. In the Stacked layout, or for an axis
		/// in a different segment from the clicked axis, the current range is kept. An axis in the
		/// same segment maps the rectangle through its own scale, with the same edge-holding rules,
		/// ordered ascending.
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

		/// <summary>
		/// Null lists are skipped. Each axis goes through UpdateMouseZoomStateX, which ignores
		/// zoom-disabled axes.
		/// </summary>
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

		/// <summary>
		/// Applies a pending zoom range only when zooming is enabled and the range differs exactly
		/// from the current one. It frees the axis and segmentation draw data, sets m_map.naupz
		/// when natwa or natwb is this axis, then calls SetRange.
		/// </summary>
		private void UpdateMouseZoomStateX(AxisXYBase axisXYBase)
		{
			if (axisXYBase.m_bZoomingEnabled)
			{
				if (axisXYBase.m_dMinimum == axisXYBase.m_dBeforeZoomMin && axisXYBase.m_dMaximum == axisXYBase.m_dBeforeZoomMax)
				{
					return;
				}

				axisXYBase.FreeDrawData();
				if (axisXYBase is AxisY)
				{
					FreeDrawDataSegmentationAxisX(axisXYBase as AxisY);
				}
				else if (axisXYBase is AxisX)
				{
					FreeDrawDataSegmentationAxisY(axisXYBase as AxisX, false);
				}

				if (m_map != null)
				{
					if (ReferenceEquals(m_map.natwa, axisXYBase) || ReferenceEquals(m_map.natwb, axisXYBase))
					{
						m_map.naupz = true;
					}
				}

				axisXYBase.SetRange(axisXYBase.m_dBeforeZoomMin, axisXYBase.m_dBeforeZoomMax);
			}
		}

		/// <summary>
		/// Applies pending pan ranges to the view's own axis lists. The overload below does the
		/// same for given lists and skips a null list.
		/// </summary>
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

		/// <summary>
		/// Calls SetRange only for a panning-enabled axis whose pending range differs exactly from
		/// its current range.
		/// </summary>
		private void UpdatePanStateX(AxisXYBase axisXYBase)
		{
			if (axisXYBase.m_bPanningEnabled)
			{
				if (axisXYBase.m_dMinimum == axisXYBase.m_dBeforePanMin && axisXYBase.m_dMaximum == axisXYBase.m_dBeforePanMax)
				{
					return;
				}
				axisXYBase.SetRange(axisXYBase.m_dBeforePanMin, axisXYBase.m_dBeforePanMax);
			}
		}

		/// <summary>
		/// Does nothing for an invalid chart. When natqw is set, it calls ibigt(true) and leaves
		/// lmtgx alone. Otherwise it lowers lmtgx and moves lmtfk from exlva to exluz.
		/// </summary>
		private void FinishPackageChanges()
		{
			if (!ChartExtensions.IsValid(m_Chart, false))
				return;

			if (natqw)
			{
				m_Chart.ibigt(true);
				return;
			}

			m_Chart.lmtgx--;

			if (m_Chart.lmtfk == LightningChart.dgjsy.exlva)
			{
				m_Chart.lmtfk = LightningChart.dgjsy.exluz;
			}
		}

		// FreeAxesDrawData: the rectangle zoom calls it after freeing the series draw data.
		private void UpdateAutoLabelsIfHas()
		{
			// Frees the draw data of every Y axis, then every X axis, skipping a null list.
			if (m_listYAxes != null)
			{
				foreach (AxisY itemY in m_listYAxes)
				{
					itemY.FreeDrawData();
				}
			}
			if (m_listXAxes != null)
			{
				foreach (AxisX itemX in m_listXAxes)
				{
					itemX.FreeDrawData();
				}
			}
			// Freed axis geometry invalidates the cached map data.
			if (m_Chart.IsValid()) m_Chart.lmtjv = true;
		}
	}
}
