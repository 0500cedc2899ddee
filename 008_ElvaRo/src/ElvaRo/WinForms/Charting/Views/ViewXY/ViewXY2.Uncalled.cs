// ViewXY2: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY2.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
// ZoomInrollIfNotCancelled is back in ViewXY2.cs (ViewXY.ButtonUp's rubber-band release calls it as HandleRectangleZoom = 016 ZoomNoRefresh).
// PanViewInroll's first-commit body (a rewrite on names declared nowhere: m_dFutureMinimum/Maximum, m_iShiftTotal, m_bLogSafeChange, GetPan, m_iAlternativeDimension…); ViewXY2.cs now runs 016 ViewXYPrivate.Pan.cs DoPan's body on 008's members.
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
// --- moved members end ---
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

}
}
