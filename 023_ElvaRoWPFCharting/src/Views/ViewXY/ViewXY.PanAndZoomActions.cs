using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		#region Pan
		/// <summary>
		/// Pan the view.
		/// </summary>
		/// <description>Method group Event Handlers.</description>
		/// <param name="iX">Integer amount to pan in x-direction (pixels).</param>
		/// <param name="iY">Integer amount to pan in y-direction (pixels).</param>
		[System.ComponentModel.Description("Pan the view.")]
		internal void PanHelper(int iX, int iY, System.Collections.Generic.List<AxisX> xAxes, System.Collections.Generic.List<AxisY> yAxes, bool bIsFollowerPan = false)
		{
			if (m_Chart == null)
				return;

			// The counter under the rjpel lock is raised for the whole pan and lowered at the end;
			// every path past the null check must reach the matching decrement.
			lock (this.m_Chart.m_updateLock)
			{
				this.m_Chart.m_iUpdateCount++;
			}

			bool bPanX = ((this.m_zoomPanOptions.m_panDirection == PanDirection.Both) || (this.m_zoomPanOptions.m_panDirection == PanDirection.Horizontal));
			bool bPanY = ((this.m_zoomPanOptions.m_panDirection == PanDirection.Both) || (this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical));

			// X axes
			if (bPanX && iX != 0)
			{
				foreach (AxisX axisX in xAxes)
				{
					if (axisX.m_bPanningEnabled)
					{
						axisX.m_bMinOverMaxLog = false;
						double newMin = axisX.m_dMinimum, newMax = axisX.m_dMaximum;
						double newRange = newMax - newMin;
						if (axisX.m_scaleType == ScaleType.Linear)
						{
							// A follower pan uses a separate reference position (m_fTouchPanStartX) with m_fTouchCenterX
							// passed as both segment bounds, so a pan mirrored from another view
							// does not disturb this view's own drag reference in rjpec.
							if (bIsFollowerPan)
							{
								int iX1 = (int)this.m_Chart.m_fTouchPanStartX;
								axisX.PanLinear(this, iX, ref iX1, (int)this.m_Chart.m_fTouchCenterX, (int)this.m_Chart.m_fTouchCenterX, ref newMin, ref newMax, newRange);
								this.m_Chart.m_fTouchPanStartX = iX1;
							}
							else
							{
								ElvaRo.RenderingDefinitions.Double2 segment = this.m_Chart.rjpec;
								int iX1 = (int)segment.X;
								ElvaRo.RenderingDefinitions.Double2 segment1 = this.m_Chart.rjped;
								int iY1 = (int)segment1.X;
								int iY2 = (int)segment1.Y;
								axisX.PanLinear(this, iX, ref iX1, iY1, iY2, ref newMin, ref newMax, newRange);
								// Only the X component of rjpec is updated; the Y component is
								// carried over unchanged.
								this.m_Chart.rjpec = new ElvaRo.RenderingDefinitions.Double2(iX1, segment.Y);
							}
						}
						else
						{
							float minu = axisX.ValueToCoord(axisX.m_dMinimum, true);
							float maxu = axisX.ValueToCoord(axisX.m_dPanStartMax, true);
							newMin = 0;
							newMax = 0;
							axisX.CoordToValue((int)minu + iX, out newMin, false, true);
							axisX.CoordToValue((int)maxu + iX, out newMax, false, true);
							// A logarithmic pan can map past the representable range and give an
							// infinite value; the offset from the last pan that gave finite
							// values, kept in m_iLastValidDiff, is tried instead.
							if (double.IsInfinity(newMax) || double.IsInfinity(newMin))
							{
								axisX.CoordToValue((int)minu + axisX.m_iLastValidDiff, out newMin, false, true);
								axisX.CoordToValue((int)maxu + axisX.m_iLastValidDiff, out newMax, false, true);

								// Fall back to the previous range if the last valid offset fails too.
								if (double.IsInfinity(newMin) || double.IsInfinity(newMax))
								{
									// If the remembered offset also fails, the pending range from
									// the previous call is kept, so the axis does not move this
									// time.
									newMin = axisX.m_dBeforePanMin;
									newMax = axisX.m_dBeforePanMax;
								}
							}
							else
								axisX.m_iLastValidDiff = iX;

							// The clamp check runs after the infinity fallback, so a fallback
							// range that is still below the clamp is also pinned here.
							if (newMin < axisX.m_dZeroLogClamp)
							{
								newMin = axisX.m_dZeroLogClamp;
								float minPos = axisX.ValueToCoord(newMin, true);
								// On a logarithmic axis a pan that would push the minimum below
								// m_dZeroLogClamp pins the minimum to the clamp and derives the
								// maximum by stepping the plot width (control width minus both
								// margins) in pixels from the clamp's coordinate, so the visible
								// pixel span stays the same.
								int maxPos = this.m_Chart.rbixd - m_iMarginRight - m_iMarginLeft;
								axisX.CoordToValue((int)(minPos + maxPos), out newMax, false, true);
								// m_bMinOverMaxLog is set only when the axis already sat at or
								// below the clamp before this pan, meaning the user keeps dragging
								// against the lower limit.
								if (axisX.m_dMinimum <= axisX.m_dZeroLogClamp)
								{
									axisX.m_bMinOverMaxLog = true;
								}
							}
						}
						axisX.m_dBeforePanMin = newMin;
						axisX.m_dBeforePanMax = newMax;
					}
				}
			}
			else if (iX == 0)
			{
				foreach (AxisX axisX in xAxes)
				{
					axisX.m_dBeforePanMin = axisX.m_dMinimum;
					axisX.m_dBeforePanMax = axisX.m_dMaximum;
				}
			}

			// Y axes
			if (bPanY && iY != 0)
			{
				foreach (AxisY axisY in yAxes)
				{
					if (axisY.m_bPanningEnabled)
					{
						axisY.m_fValueLabelMaxSize = 0;
						axisY.m_bMinOverMaxLog = false;

						if (axisY.m_scaleType == ScaleType.Linear)
						{
							// The linear Y shift is taken as a value delta and added to m_dPanStartMin,
							// with the current span kept; for a range 0..100 and a delta of 5 the
							// pending range becomes 5..105 when m_dPanStartMin is 0.
							double deltaValue = PixelRangeToValueRange(axisY, 0, iY, -1, -1);

							double min = axisY.m_dMinimum;
							double range = axisY.m_dMaximum - axisY.m_dMinimum;

							axisY.m_dBeforePanMin = min + deltaValue;
							axisY.m_dBeforePanMax = min + deltaValue + range;
						}
						else
						{
							float top, height;
							axisY.GetGraphSegmentTopAndHeight(out top, out height);
							float posMinimum = axisY.ValueToCoord(axisY.m_dMinimum, top, height);
							float posMaximum = axisY.ValueToCoord(axisY.m_dPanStartMax, top, height);

							// The pixel delta is subtracted for Y because screen Y grows downwards
							// while values grow upwards; dragging down by 10 pixels raises the
							// range.
							double newMinimum = axisY.CoordToValue(posMinimum - iY, top, height);
							double newMaximum = axisY.CoordToValue(posMaximum - iY, top, height);

							// Retry with the last valid offset if the result is infinite.
							if (double.IsInfinity(newMaximum) || double.IsInfinity(newMinimum))
							{
								// Unlike the X branch, there is no second fallback, so an infinite
								// result from the remembered offset is passed on as is.
								newMinimum = axisY.CoordToValue(((int)posMinimum) - axisY.m_iLastValidDiff, top, height);
								newMaximum = axisY.CoordToValue(((int)posMaximum) - axisY.m_iLastValidDiff, top, height);
							}
							else
								axisY.m_iLastValidDiff = iY;

							if (newMinimum < axisY.m_dZeroLogClamp)
							{
								newMinimum = axisY.m_dZeroLogClamp;
								float minPos = axisY.ValueToCoordNonDPI(newMinimum);
								int maxPos = this.m_Chart.rbixc - m_iMarginBottom - m_iMarginTop;

								// Screen Y grows downwards, so on a normal axis the maximum lies
								// the plot height above the clamp's coordinate, and on a reversed
								// axis below it.
								if (axisY.m_bReversed)
									newMaximum = axisY.CoordToValue(minPos + maxPos, top, height);
								else
									newMaximum = axisY.CoordToValue(minPos - maxPos, top, height);

								if (axisY.m_dMinimum <= axisY.m_dZeroLogClamp)
								{
									axisY.m_bMinOverMaxLog = true;
								}
							}

							// A Y axis already resting on the clamp keeps its previous pending
							// range, so repeated drags against the lower limit do not shift the
							// maximum.
							if (!axisY.m_bMinOverMaxLog)
							{
								axisY.m_dBeforePanMin = newMinimum;
								axisY.m_dBeforePanMax = newMaximum;
							}
						}
					}
				}
			}
			else if (iY == 0)
			{
				foreach (AxisY axisY in yAxes)
				{
					axisY.m_dBeforePanMin = axisY.m_dMinimum;
					axisY.m_dBeforePanMax = axisY.m_dMaximum;
				}
			}
			FreeAllSeriesDrawData(false);

			//Update Autolabelling
			if (m_autoLabelLocator != null)
			{
				bool bUseSeriesTitleLocationsFromForm = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
				// Series title locations from the form are switched off for this one update and
				// the previous setting is restored afterwards.
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
				m_autoLabelLocator.FullRecalculatePositions();
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = bUseSeriesTitleLocationsFromForm;
			}

			lock (this.m_Chart.m_updateLock)
			{
				this.m_Chart.m_iUpdateCount--;
			}
			return;
		}

		#endregion

		#region Callback Events

		/// <summary>
		/// Builds old and new ranges for every pan-enabled axis and lets the BeforePanning handler
		/// cancel; the result is left in rjsew, which is reset to false on each call so a previous
		/// cancel never carries over.
		/// </summary>
		private void fireEvent_fireBeforePanning()
		{
			int nXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;
			int nYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;

			System.Collections.Generic.List<RangeChangeInfo> xRanges = new System.Collections.Generic.List<RangeChangeInfo>(nXAxes);
			System.Collections.Generic.List<RangeChangeInfo> yRanges = new System.Collections.Generic.List<RangeChangeInfo>(nYAxes);

			// X Ranges
			for (int i = 0; i < nXAxes; i++)
			{
				AxisX axis = m_listXAxes[i];
				if (axis.m_bPanningEnabled)
				{
					RangeChangeInfo info = new RangeChangeInfo();
					info.Axis = axis;
					info.OldMin = axis.m_dMinimum;
					info.OldMax = axis.m_dMaximum;
					info.NewMin = axis.m_dBeforePanMin;
					info.NewMax = axis.m_dBeforePanMax;
					xRanges.Add(info);
				}
			}

			// Y ranges
			for (int i = 0; i < nYAxes; i++)
			{
				AxisY axis = m_listYAxes[i];
				if (axis.m_bPanningEnabled)
				{
					RangeChangeInfo info = new RangeChangeInfo();
					info.Axis = axis;
					info.OldMin = axis.m_dMinimum;
					info.OldMax = axis.m_dMaximum;
					info.NewMin = axis.m_dBeforePanMin;
					info.NewMax = axis.m_dBeforePanMax;
					yRanges.Add(info);
				}
			}

			rjsew = false;

			if (rjsfn != null)
			{
				BeforePanningXYEventArgs e = new BeforePanningXYEventArgs();
				e.Cancel = rjsew;
				e.XRanges = xRanges;
				e.YRanges = yRanges;

				// Call with synchronous call because command window may be showed.
				rjsfn(this, e);
				// The handler runs synchronously so its Cancel choice is known before the caller
				// continues.
				rjsew = e.Cancel;
			}
		}

		/// <summary>
		/// Method fires Panned event.
		/// </summary>
		private void fireEvent_fireLayoutPanned()
		{
			if (rjryr != null)
			{
				int nXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;
				int nYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;

				System.Collections.Generic.List<RangeInfo> xRanges = new System.Collections.Generic.List<RangeInfo>(nXAxes);
				System.Collections.Generic.List<RangeInfo> yRanges = new System.Collections.Generic.List<RangeInfo>(nYAxes);

				// X Ranges
				for (int i = 0; i < nXAxes; i++)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = new RangeInfo();
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						xRanges.Add(info);
					}
				}

				// Y ranges
				for (int i = 0; i < nYAxes; i++)
				{
					AxisY axis = m_listYAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = new RangeInfo();
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						yRanges.Add(info);
					}
				}

				rjryr(this, new PannedXYEventArgs()
				{
					XRanges = xRanges,
					YRanges = yRanges
				});
			}
		}

		#endregion

		#region Zoom

		internal void ActionChart(int iCoordX, int iCoordY,
					int iDeltaX, int iDeltaY,
					bool bShift, bool bCtrl, bool bAlt, bool bWin)
		{
			// The counter is raised before the Escape check so that it is always lowered again,
			// whether or not the action runs.
			lock (this.m_Chart.m_updateLock)
			{
				this.m_Chart.m_iUpdateCount++;
			}

			// Skip the action while Escape is held down.
			if (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
				ActionChartHelper(iCoordX, iCoordY, iDeltaX, iDeltaY, bShift, bCtrl, bAlt, bWin);

			lock (this.m_Chart.m_updateLock)
			{
				this.m_Chart.m_iUpdateCount--;
			}
		}

		/// <summary>
		/// Zoom the chart in or out. The input parameters in screen coordinates (pixels).
		/// </summary>
		/// <description>Method group Event Handlers.</description>
		/// <param name="startX">Start point x-coordinate (pixel).</param>
		/// <param name="startY">Start point y-coordinate (pixel).</param>
		/// <param name="stopX">Stop point x-coordinate (pixel).</param>
		/// <param name="stopY">Stop point y-coordinate (pixel).</param>
		[System.ComponentModel.Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			ActionChartHelper(startX, startY, stopX, stopY, false, false, false, false);
		}

		#region Rectangle zoom

		#region Clear zoom stack

		/// <summary>
		/// Clear zoom stack.
		/// </summary>
		/// <description>Method group Zoom.</description>
		[System.ComponentModel.Description("Clear zoom stack.")]
		public void ClearZoomStack()
		{
			if (rjsey != null)
				rjsey.Clear();
		}
		#endregion Clear zoom stack

		#endregion Rectangle zoom

		#region Chart Actions

		/// <summary>
		/// Zoom in, zoom out or move the chart sideways.
		/// bShiftPressed, bCtrlPressed, bAltPressed and bWinPressed parameters indicate the state of the shift, control, alt and win keys. Due to limitations 
		/// of the .NET framework, the key state is got from the Graphics class object's KeyUp and KeyDown events. Please note that the key press/release events could 
		/// not be captured across different applications for security reasons, so key states could be captured only when the control has focus.
		/// </summary>
		/// <description>Method group Private.</description>
		/// <param name="iCoordX">Current x-coordinate (pixel).</param>
		/// <param name="iCoordY">Current y-coordinate (pixel).</param>
		/// <param name="iDeltaX">Movement in x-direction (pixel) since last call.</param>
		/// <param name="iDeltaY">Movement in y-direction (pixel) since last call.</param>
		/// <param name="bShiftPressed">If true, shift key is pressed.</param>
		/// <param name="bCtrlPressed">If true, control key is pressed.</param>
		/// <param name="bAltPressed">If true, alt key is pressed.</param>
		/// <param name="bWinPressed">If true, win key is pressed.</param>
		internal void ActionChartHelper(int iCoordX, int iCoordY,
					int iDeltaX, int iDeltaY,
					bool bShiftPressed, bool bCtrlPressed, bool bAltPressed, bool bWinPressed)
		{
			// The previous zoom drawing is released before any early return, so a discarded drag
			// does not leave its rectangle behind.
			FreeZoomDrawData();
			if (m_Chart == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null)
				return;

			// Gets graph segment.
			UpdateZoomRectangle(iCoordX, iCoordY, iDeltaX, iDeltaY);

			if (m_zoomingInfo.ZoomState == ZoomState.ZoomingOut)
			{
				if (this.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
				{
					// Zoom out pop, zoom to fit, rect zoom in, rectangle zoom out,
					// or revert axis range.
					if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
					{
						ZoomOutPopFromStack();
						return;
					}
					else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
					{
						this.ZoomToFit();
						return;
					}
					else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
					{
						// The RectangleZoomIn option turns a reverse drag into a normal rectangle
						// zoom and then falls through to the rectangle zoom code below.
						this.m_zoomingInfo.ZoomState = ZoomState.ZoomingIn;
					}
					else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
					{
						bool bZoomOutX = false;
						bool bZoomOutY = false;

						bool bIsShiftZoom = this.m_zoomPanOptions.m_bShiftEnabled && ((this.m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0);
						bool bIsCtrlZoom = this.m_zoomPanOptions.m_bCtrlEnabled && ((this.m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0);

						// With no modifier both axes zoom; Shift alone zooms only X, Ctrl alone
						// only Y, and both keys zoom both.
						if (!bIsShiftZoom && !bIsCtrlZoom)	// No keys pressed => both axes.
						{
							bZoomOutX = true;
							bZoomOutY = true;
						}
						if (bIsShiftZoom)
						{
							bZoomOutX = true;
						}
						if (bIsCtrlZoom)
						{
							bZoomOutY = true;
						}
						m_Chart.BeginUpdate();

						// The inverse of the zoom factor is passed so the same factor that zooms
						// in also zooms out; with a factor of 2 the value is 0.5.
						this.DoZoomByFactor(this.m_pnMouseDownCoord, 1 / this.m_zoomPanOptions.m_dZoomFactor, bZoomOutX, bZoomOutY, false, false);
						ZoomPanStateInternal = ZoomPanState.Finishing;
						handleFreeZoomLock();
					}
					else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
					{
						System.Collections.Generic.List<AxisX> xAxes = new System.Collections.Generic.List<AxisX>();
						System.Collections.Generic.List<AxisY> yAxes = new System.Collections.Generic.List<AxisY>();
						foreach (AxisX axisX in this.m_listXAxes)
						{
							if (axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
							{
								xAxes.Add(axisX);
								// Revert limits may be stored in either order and are sorted here;
								// when they are equal neither branch runs and the pending range
								// keeps its earlier value.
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

						foreach (AxisY axisY in this.m_listYAxes)
						{
							if (axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled)
							{
								yAxes.Add(axisY);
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
						m_Chart.BeginUpdate();
						this.CheckAndHandleValueChangingByDrag(xAxes, yAxes, true, false);

						if (!rjseu)
						{
							fireRangeCallbacks(xAxes, yAxes);
							CheckAndHandleValueChanged();
						}

						handleFreeZoomLock();
					}

					// Every reverse-drag action except RectangleZoomIn ends here.
					if (m_zoomingInfo.ZoomState != ZoomState.ZoomingIn)
						return;
				}
			}
			if (this.m_zoomingInfo.ZoomState == ZoomState.ZoomingIn)
			{
				RectangleZoomMode rectZoomMode = this.m_zoomPanOptions.m_rectangleZoomMode;

				int gsl = this.m_zoomingInfo.MinX;
				int gsr = this.m_zoomingInfo.MinY;

				int gsll = this.m_zoomingInfo.MaxX;
				int gslr = this.m_zoomingInfo.MaxY;

				// A drag narrower than the threshold on either axis is taken as a click and
				// ignored, so a tiny rectangle cannot zoom to a nearly empty range.
				if (System.Math.Abs(gsl - gsll) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
					System.Math.Abs(gsr - gslr) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
				{
					return;
				}

				YAxesLayout yLayout = this.m_axisLayout.m_YAxesLayout;

				// AspectRatio
				if (this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
				{
					bool bIsXZoomed = false, bIsYZoomed = false;

					switch (rectZoomMode)
					{
						case (RectangleZoomMode.Horizontal):
						case (RectangleZoomMode.HorizontalAndVertical):
						case (RectangleZoomMode.AboutXYZoomOrigin):
						case (RectangleZoomMode.AboutXAxisZoomOrigin):
						case (RectangleZoomMode.AboutYAxisZoomOrigin):
							foreach (AxisX axisX in this.m_listXAxes)
							{
								double minNew = axisX.m_dMinimum, maxNew = axisX.m_dMaximum;
								if (axisX.m_bZoomingEnabled)
								{
									// Shift keeps the low end and Ctrl the high end of the axis;
									// on a reversed axis the keys swap, so the same key always
									// holds the same screen side.
									bool bMinX = ((bShiftPressed && !axisX.m_bReversed) || (bCtrlPressed && axisX.m_bReversed));
									bool bMaxX = ((bCtrlPressed && !axisX.m_bReversed) || (bShiftPressed && axisX.m_bReversed));

									bIsXZoomed = true;
									if (axisX.m_bReversed)
									{
										if (!bMinX)
											axisX.CoordToValuePx(System.Math.Max(gsl, gsll), out minNew, false);
										if (!bMaxX)
											axisX.CoordToValuePx(System.Math.Min(gsl, gsll), out maxNew, false);
									}
									else
									{
										if (!bMinX)
											axisX.CoordToValuePx(System.Math.Min(gsl, gsll), out minNew, false);
										if (!bMaxX)
											axisX.CoordToValuePx(System.Math.Max(gsl, gsll), out maxNew, false);
									}

									// A NaN end skips this axis entirely, leaving its pending
									// range as it was.
									if (double.IsNaN(minNew) || double.IsNaN(maxNew))
										continue;
								}
								ChartTools.GetMinAndMaxFromValues(minNew, maxNew, out axisX.m_dBeforeZoomMin, out axisX.m_dBeforeZoomMax);
							}
							break;
						default:
							break;
					}
					// With layered Y axes every Y axis zooms to the rectangle; otherwise the axis
					// under the drag, m_zoomingInfo.StartingYAxis, leads and the others follow the rules below.
					if (yLayout != YAxesLayout.Layered)
					{
						if (rectZoomMode == RectangleZoomMode.Vertical ||
							rectZoomMode == RectangleZoomMode.HorizontalAndVertical ||
							rectZoomMode == RectangleZoomMode.AboutXYZoomOrigin ||
							rectZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin ||
							rectZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							double minNew = double.NaN, maxNew = double.NaN;
							string strTitle = null;
							int iSegmentInd = 0;
							AxisY axisY = this.m_zoomingInfo.StartingYAxis;
							if (axisY != null)
							{
								iSegmentInd = axisY.m_iSegmentIndex;
								minNew = axisY.m_dMinimum;
								maxNew = axisY.m_dMaximum;
								bool bMinY = ((bWinPressed && !axisY.m_bReversed) || (bAltPressed && axisY.m_bReversed));
								bool bMaxY = ((bAltPressed && !axisY.m_bReversed) || (bWinPressed && axisY.m_bReversed));
								if (axisY.m_bReversed)
								{
									// On a reversed Y axis the smaller screen Y maps to the
									// minimum; on a normal axis the larger screen Y, lower on the
									// screen, does.
									if (!bMinY)
										axisY.CoordToValue(System.Math.Min(gsr, gslr), out minNew, false);
									if (!bMaxY)
										axisY.CoordToValue(System.Math.Max(gsr, gslr), out maxNew, false);
								}
								else
								{
									if (!bMinY)
										axisY.CoordToValue(System.Math.Max(gsr, gslr), out minNew, false);
									if (!bMaxY)
										axisY.CoordToValue(System.Math.Min(gsr, gslr), out maxNew, false);
								}
								if (maxNew < minNew)
								{
									double tmp = maxNew;
									maxNew = minNew;
									minNew = tmp;
								}
								if (this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
									strTitle = axisY.m_units.m_strTitleText;
								axisY.m_dBeforeZoomMin = minNew;
								axisY.m_dBeforeZoomMax = maxNew;
								bIsYZoomed = true;
							}

							// With unit linking, Y axes whose title matches the leading axis get
							// exactly its range; the rest are zoomed in their own segment or keep
							// their range.
							if (this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || rectZoomMode == RectangleZoomMode.HorizontalAndVertical)
							{
								foreach (AxisY axisYY in this.m_listYAxes)
								{
									// The leading axis is already handled and is skipped by
									// reference.
									if (axisY == axisYY)
										continue;
									if (axisYY.m_bZoomingEnabled == false)
										continue;
									if (this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes &&
										axisYY.m_units.m_strTitleText == strTitle)
									{
										// zoom all with same title
										bIsYZoomed = true;
										axisYY.m_dBeforeZoomMin = minNew;
										axisYY.m_dBeforeZoomMax = maxNew;
									}
									else
										zoomYAxis(yLayout, bAltPressed, bWinPressed, gsr, gslr, iSegmentInd, axisYY);
								}
							}
							else // other comparisons are filtered out above.
							{
								foreach (AxisY axisYY in this.m_listYAxes)
								{
									if (axisYY == axisY)
										continue;
									zoomYAxis(yLayout, bAltPressed, bWinPressed, gsr, gslr, iSegmentInd, axisYY);
								}
							}
						}
					}
					else
					{
						if (rectZoomMode == RectangleZoomMode.Vertical ||
							rectZoomMode == RectangleZoomMode.HorizontalAndVertical ||
							rectZoomMode == RectangleZoomMode.AboutXYZoomOrigin ||
							rectZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin ||
							rectZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							foreach (AxisY axisY in this.m_listYAxes)
							{
								double minNew = axisY.m_dMinimum, maxNew = axisY.m_dMaximum;

								if (axisY.m_bZoomingEnabled)
								{
									bIsYZoomed = true;
									bool bMinY = ((bWinPressed && !axisY.m_bReversed) || (bAltPressed && axisY.m_bReversed));
									bool bMaxY = ((bAltPressed && !axisY.m_bReversed) || (bWinPressed && axisY.m_bReversed));
									if (axisY.m_bReversed)
									{
										if (!bMinY)
											axisY.CoordToValueNonDPI((float)(System.Math.Min(gsr, gslr)), out minNew);
										if (!bMaxY)
											axisY.CoordToValueNonDPI((float)(System.Math.Max(gsr, gslr)), out maxNew);
									}
									else
									{
										if (!bMinY)
											axisY.CoordToValueNonDPI((float)(System.Math.Max(gsr, gslr)), out minNew);
										if (!bMaxY)
											axisY.CoordToValueNonDPI((float)(System.Math.Min(gsr, gslr)), out maxNew);
									}
								}
								ChartTools.GetMinAndMaxFromValues(minNew, maxNew, out axisY.m_dBeforeZoomMin, out axisY.m_dBeforeZoomMax);
							}
						}
					}

					// Nothing is applied or reported when no axis had zooming enabled.
					if (bIsXZoomed || bIsYZoomed)
					{
						// Take changes in use
						m_Chart.BeginUpdate();

						// Rasterize view on next time Invalidate occurs.
						this.CheckAndHandleValueChangingByDrag(this.m_listXAxes, this.m_listYAxes, true, false);

						// While rjseu is set the new ranges are still applied through ZoomTo, but
						// range callbacks, layout updates and events are skipped.
						if (!rjseu)
						{
							// Relocate the moved axes. Does nothing if relocate is not needed.
							if (bIsXZoomed && bIsYZoomed)
								fireRangeCallbacks(this.m_listXAxes != null ? new System.Collections.Generic.List<AxisX>(this.m_listXAxes) : null, this.m_listYAxes != null ? new System.Collections.Generic.List<AxisY>(this.m_listYAxes) : null);
							else if (bIsXZoomed && !bIsYZoomed)
								fireRangeCallbacks(this.m_listXAxes != null ? new System.Collections.Generic.List<AxisX>(this.m_listXAxes) : null, null);
							else if (!bIsXZoomed && bIsYZoomed)
								fireRangeCallbacks(null, this.m_listYAxes != null ? new System.Collections.Generic.List<AxisY>(this.m_listYAxes) : null);

							// Wake up auto scrollbar. For example x-axis will wake up its scrollbar when x-axis range changes.
							FreeAllSeriesDrawData(false);
							// Reperform axis alignment.
							FreeAxesDrawData();

							//Update Autolabelling
							if (m_autoLabelLocator != null)
								m_autoLabelLocator.FullRecalculatePositions();

							// Fire event for custom zooming.
							CheckAndHandleValueChanged();
						}

						// Make change in object visible.
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this.m_Chart, true);
					}
				}
				else		// Aspect ratio control
				{
					// The aspect ratio indices must be valid for the axis lists; out-of-range
					// values throw here.
					AxisX axisX = this.m_listXAxes[this.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					AxisY axisY = this.m_listYAxes[this.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					double minXNew = 0.0f, maxXNew = 0.0f, minYNew = 0.0f, maxYNew = 0.0f;

					if (axisX.m_bZoomingEnabled)
					{
						axisX.CoordToValuePx(gsl, out minXNew, false);
						axisX.CoordToValuePx(gsll, out maxXNew, false);

						if (minXNew < maxXNew)
						{
							axisX.m_dBeforeZoomMin = minXNew;
							axisX.m_dBeforeZoomMax = maxXNew;
						}
						else
						{
							axisX.m_dBeforeZoomMin = maxXNew;
							axisX.m_dBeforeZoomMax = minXNew;
						}

						// About the origin, the maximum mirrors the minimum through m_dZoomOrigin;
						// with origin 0 and a minimum of -3 the range becomes -3..3.
						if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisX.m_dBeforeZoomMin = minXNew;
							axisX.m_dBeforeZoomMax = axisX.m_dZoomOrigin + (axisX.m_dZoomOrigin - minXNew);
						}
						else
						{
							axisX.m_dBeforeZoomMin = System.Math.Min(minXNew, maxXNew);
							axisX.m_dBeforeZoomMax = System.Math.Max(minXNew, maxXNew);
						}
					}
					else
					{
						axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
						axisX.m_dBeforeZoomMax = axisX.m_dMaximum;
					}

					if (axisY.m_bZoomingEnabled)
					{
						axisY.CoordToValueNonDPI(gsr, out minYNew);
						axisY.CoordToValueNonDPI(gslr, out maxYNew);

						if (minYNew < maxYNew)
						{
							axisY.m_dBeforeZoomMin = minYNew;
							axisY.m_dBeforeZoomMax = maxYNew;
						}
						else
						{
							axisY.m_dBeforeZoomMin = maxYNew;
							axisY.m_dBeforeZoomMax = minYNew;
						}

						if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisY.m_dBeforeZoomMin = minYNew;
							axisY.m_dBeforeZoomMax = axisY.m_dZoomOrigin + (axisY.m_dZoomOrigin - minYNew);
						}
						else
						{
							axisY.m_dBeforeZoomMin = System.Math.Min(minYNew, maxYNew);
							axisY.m_dBeforeZoomMax = System.Math.Max(minYNew, maxYNew);
						}
					}
					else
					{
						axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
						axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
					}

					// All other zoom-enabled axes keep their current range so ZoomTo leaves them
					// unchanged.
					foreach (AxisX axisXX in this.m_listXAxes)
					{
						if (axisXX == axisX)
							continue;
						if (axisXX.m_bZoomingEnabled)
						{
							axisXX.m_dBeforeZoomMin = axisXX.m_dMinimum;
							axisXX.m_dBeforeZoomMax = axisXX.m_dMaximum;
						}
					}

					foreach (AxisY axisYY in this.m_listYAxes)
					{
						if (axisYY == axisY)
							continue;
						if (axisYY.m_bZoomingEnabled)
						{
							axisYY.m_dBeforeZoomMin = axisYY.m_dMinimum;
							axisYY.m_dBeforeZoomMax = axisYY.m_dMaximum;
						}
					}

					// Take changes in use
					m_Chart.BeginUpdate();

					// Rasterize view on next time Invalidate occurs.
					this.CheckAndHandleValueChangingByDrag(this.m_listXAxes, this.m_listYAxes, true, false);
					if (!rjseu)
					{
						// Take the marked and changed axes acceptable after an user action with mouse.
						fireRangeCallbacks(this.m_listXAxes, this.m_listYAxes);
						// Wake up auto scrollbar. For example x-axis will wake up its scroll bar when x-axis range changes.
						FreeAllSeriesDrawData(false);
						// Reperform axis alignment.
						this.FreeAxesDrawData();

						//Update Autolabelling
						if (m_autoLabelLocator != null)
						{
							m_autoLabelLocator.FullRecalculatePositions();
						}

						CheckAndHandleValueChanged();
					}

					// Make change in object visible.
					global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this.m_Chart, true);
				}
			}
		}

		/// <summary>
		/// Applies the rectangle's Y span to one follower axis; in stacked layout or in another
		/// segment the axis keeps its range.
		/// </summary>
		private static void zoomYAxis(YAxesLayout yLayout, bool bAltPressed, bool bWinPressed, int gsr, int gslr, int iSegmentInd, AxisY axisY)
		{
			// No use changing axes that are not streched at all Or clicked axis is not zoomed any case.
			if (yLayout == YAxesLayout.Stacked || axisY.m_iSegmentIndex != iSegmentInd)
			{
				axisY.m_dBeforeZoomMin = axisY.m_dMinimum;
				axisY.m_dBeforeZoomMax = axisY.m_dMaximum;
			}
			else
			{
				double minNew = axisY.m_dMinimum, maxNew = axisY.m_dMaximum;
				// Alt keeps the high end and Win the low end of a normal axis, swapped on a
				// reversed one, matching the leading axis.
				bool bMinY = ((bWinPressed && !axisY.m_bReversed) || (bAltPressed && axisY.m_bReversed));
				bool bMaxY = ((bAltPressed && !axisY.m_bReversed) || (bWinPressed && axisY.m_bReversed));

				if (axisY.m_bReversed)
				{
					if (!bMinY)
						axisY.CoordToValue(System.Math.Min(gsr, gslr), out minNew, false);
					if (!bMaxY)
						axisY.CoordToValue(System.Math.Max(gsr, gslr), out maxNew, false);
				}
				else
				{
					if (!bMinY)
						axisY.CoordToValue(System.Math.Max(gsr, gslr), out minNew, false);
					if (!bMaxY)
						axisY.CoordToValue(System.Math.Min(gsr, gslr), out maxNew, false);
				}
				// The ends are swapped so the pending minimum never exceeds the maximum.
				if (maxNew < minNew)
				{
					double tmp = maxNew;
					maxNew = minNew;
					minNew = tmp;
				}
				axisY.m_dBeforeZoomMin = minNew;
				axisY.m_dBeforeZoomMax = maxNew;
			}
		}

		private void fireRangeCallbacks(System.Collections.Generic.IList<AxisX> xAxes, System.Collections.Generic.IList<AxisY> yAxes)
		{
			if (xAxes != null)
			{
				foreach (AxisX axisX in xAxes)
					FireRangeCallback(axisX);
			}
			if (yAxes != null)
			{
				foreach (AxisY axisY in yAxes)
					FireRangeCallback(axisY);
			}
		}

		private void FireRangeCallback(AxisXYBase axis)
		{

			if (axis.m_bZoomingEnabled)
			{
				// An axis whose pending range equals its current one fires nothing and is not
				// reset.
				if (axis.m_dMinimum == axis.m_dBeforeZoomMin && axis.m_dMaximum == axis.m_dBeforeZoomMax)
					return;

				//if changed axis is autolabelled then labels and ticks are released
				axis.FreeDrawData();
				

				if (axis is AxisY)
				{
					FreeSeriesDrawDataOfAxisY(axis as AxisY);
				}
				else if (axis is AxisX)
				{
					FreeSeriesDrawDataOfAxisX(axis as AxisX, false);
				}

				// Map
				if (m_map != null)
				{
					// A map bound to this axis needs a new image for the new range.
					if (m_map.m_axisX == axis || m_map.m_axisY == axis)
						m_map.m_bNewImageRequired = true;
				}

				// Change axis to new range. Last update with immediate visual intent is made elsewhere.
				axis.SetRange(axis.m_dBeforeZoomMin, axis.m_dBeforeZoomMax);
			}
		}

		#endregion Chart Actions

		#endregion
	}
}
