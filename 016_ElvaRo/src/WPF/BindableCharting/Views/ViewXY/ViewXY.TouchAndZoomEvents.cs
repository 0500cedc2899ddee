/*
 * Handles two-finger pinch zoom for the XY view, raises the before- and after-zoom events, and
 * turns a dragged rectangle into axis ranges that keep the graph area's aspect ratio. A gesture
 * starts when TouchZoom finds neither axis-zoom flag set. It then picks the axes under both touch
 * points and records the start points once per direction. Each later call passes those start
 * points and the current points to every chosen axis. Each call raises and lowers the chart's
 * update counter around the work and raises BeforeZooming; unless a handler cancels, it applies
 * the ranges and raises Zoomed. ResetTouchState clears both flags so the next call starts a new
 * gesture.
 */
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;//AxisX;AxisY;AxisYCollection;Axis

using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;//AntiAliasingLevel

using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Called on each update of a two-finger gesture with the current touch points and the
		/// angle between them; the angle is read only by the direction mode that falls through to
		/// the final else branch.
		/// </summary>
		internal void TouchZoom(ElvaRo.RenderingDefinitions.PointFloat pointEnd1, ElvaRo.RenderingDefinitions.PointFloat pointEnd2, double angleOfTouchPoints)
		{
			if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
				return;

			// Axes are picked only at the start of a gesture; while either direction is
			// initialized, the m_zoomedXAxis and m_zoomedYAxis chosen then are reused.
			if (!m_bXAxisZoomInitialized && !m_bYAxisZoomInitialized)
			{
				GetTouchPointAxes(pointEnd1, pointEnd2, ref m_zoomedYAxis, ref m_zoomedXAxis);
			}

			// If the gesture started on an X axis, only that axis zooms. If it started on no axis,
			// every zoom-enabled X axis zooms. If it started on a Y axis alone, this list stays
			// empty and only Y zooms.
			List<AxisX> listZoomedXAxis = new List<AxisX>(m_listXAxes != null ? m_listXAxes.Count : 0);
			List<AxisY> listZoomedYAxis;

            if (m_zoomedXAxis != null)
            {
                listZoomedXAxis.Add(m_zoomedXAxis);
            }
            else
            {
                if (m_zoomedYAxis == null)
                {
                    var xAxes = m_listXAxes;
                    foreach (AxisX x in xAxes ?? EmptyList<AxisX>.Value)
                    {
                        if (x.m_bZoomingEnabled)
                            listZoomedXAxis.Add(x);
                    }
                }
            }

			// Same rule mirrored for Y: the hit Y axis alone, all zoom-enabled Y axes when no axis
			// was hit, or none when only an X axis was hit.
			listZoomedYAxis = new List<AxisY>(m_listYAxes.Count);
            if (m_zoomedYAxis != null)
            {
                listZoomedYAxis.Add(m_zoomedYAxis);
            }
            else
            {
                if (m_zoomedXAxis == null)
                {
                    var yAxes = m_listYAxes;
                    foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                    {
                        if (y.m_bZoomingEnabled)
                            listZoomedYAxis.Add(y);
                    }
                }

            }

			// Check that the points are on the active area:
            if(m_zoomedXAxis == null && m_zoomedYAxis == null)
			{
				// Touch points are in device pixels, so they are divided by the DPI coefficients
				// before the graph-area test; for example X 300 at coefficient 1.5 is tested as
				// 200.
				if (!IsPositionOverGraphArea((int)(pointEnd1.X / m_chart.m_fDPIXCoeff), (int)(pointEnd1.Y / m_chart.m_fDPIYCoeff)) ||
					!IsPositionOverGraphArea((int)(pointEnd2.X / m_chart.m_fDPIXCoeff), (int)(pointEnd2.Y / m_chart.m_fDPIYCoeff)))
				{
					return;
				}
			}

			// Nothing to zoom, for example when no axis was hit and every axis has zooming
			// disabled; this return and the one above come before the update counter is raised.
			if (listZoomedXAxis.Count < 1 && listZoomedYAxis.Count < 1)
				return;

			// FireBeforeZoomingEvent later reports an axis only where its before-zoom fields
			// differ from its current min and max, so these fields are first set to the current
			// range on each zoom-enabled listed axis.
			InitializeBeforeZoomValuesOnAxes(listZoomedXAxis, listZoomedYAxis);

			MultiTouchZoomDirection zoomDir = m_zoomPanOptions.m_multiTouchZoomDirection;

            // The counter is raised under the rendering-state lock and lowered at the end of the
            // method, so it brackets all axis changes and both events.
            lock(m_chart.m_renderingStateLock)
            {
                m_chart.m_iBeginEndUpdateCount++;
            }

            // Reset on every call so a cancel from an earlier BeforeZooming does not carry over
            // into this one.
            m_bCancelZooming = false;
            m_bAllowRenderingAfterZoomEvent = true;
            // X direction: only X axes zoom, measured against the start points saved when the X
            // direction was first initialized in this gesture.
            if (zoomDir == MultiTouchZoomDirection.XAxis)
            {
                if (!m_bXAxisZoomInitialized)
                {
                    // Runs only on the first call of the gesture and stores the current points as
                    // the start points, so on that call each axis gets start and current points
                    // that are equal.
                    InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                }
                foreach (AxisX x in listZoomedXAxis)
                {
                    x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                }
            }
            else if (zoomDir == MultiTouchZoomDirection.YAxis)
            {
                if (!m_bYAxisZoomInitialized)
                {
                    InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                }
                var yAxes = listZoomedYAxis;
                foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                {
                    // Y axes take the chart point type, so every stored and current point is
                    // converted with ToChartType.
                    y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                }
            }
            else if (zoomDir == MultiTouchZoomDirection.Free)
            {
                // With stacked or segmented Y axes each axis owns a vertical band, so X zooms as
                // usual while Y zoom is limited to the band under the first touch point.
                if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (!m_bXAxisZoomInitialized)
                    {
                        InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                    }
                    foreach (AxisX x in listZoomedXAxis)
                    {
                        x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                    }

                    if (!m_bYAxisZoomInitialized)
                    {
                        InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                    }

                    float yCoord = pointEnd1.Y;

                    var yAxes = m_listYAxes;
                    // Walks every Y axis, not listZoomedYAxis, so the band test alone decides
                    // which zoom-enabled Y axis follows the gesture, even when the gesture started
                    // on an X axis.
                    foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                    {
                        if (y.m_bZoomingEnabled)
                        {
                            float segmentTop;
                            float segmentHeight;
                            y.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                            // Inclusive band test on pointEnd1.Y only; a segment with top 100 and
                            // height 150 takes Y values 100 through 250, and pointEnd2 may lie
                            // outside it.
                            if (segmentTop <= yCoord && yCoord <= segmentTop + segmentHeight)
                            {
                                y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                            }
                            else
                            {
                                // Axes outside the band get their before-zoom values set to their
                                // current range, so FireBeforeZoomingEvent finds no change for
                                // them and leaves them out of the Y ranges.
                                y.m_dBeforeZoomMin = y.m_dMinimum;
                                y.m_dBeforeZoomMax = y.m_dMaximum;
                            }
                        }
                    }
                }
                else
                {
                    // Layered Y axes share the whole graph height, so all listed X and Y axes zoom
                    // together with no band test.
                    if (!m_bXAxisZoomInitialized)
                    {
                        InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                    }

                    if (!m_bYAxisZoomInitialized)
                    {
                        InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                    }

                    foreach (AxisX x in listZoomedXAxis)
                    {
                        x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                    }

                    var yAxes = listZoomedYAxis;
                    foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                    {
                        y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                    }
                }
            }
            else
            {
                // C# % keeps the sign of the dividend, so a negative angle stays negative and is
                // moved into 0 to 360 here; for example -100 gives -100 and then 260.
                angleOfTouchPoints = angleOfTouchPoints % 360;
                if (angleOfTouchPoints < 0)
                    angleOfTouchPoints += 360;

                // Tolerance in degrees around the horizontal and vertical directions; the modulo
                // and Abs fold any option value into 0 through 360.
                double railAngle = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360);

                // Close to horizontal means within railAngle of 0, 180 or 360. With railAngle 20,
                // an angle of 350 gives |350 - 360| = 10, so only X zooms.
                if (Math.Abs(angleOfTouchPoints) < railAngle ||
                    Math.Abs(angleOfTouchPoints - 180) < railAngle ||
                    Math.Abs(angleOfTouchPoints - 360) < railAngle)
                {
                    if (!m_bXAxisZoomInitialized)
                    {
                        InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                    }

                    foreach (AxisX x in listZoomedXAxis)
                    {
                        x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                    }
                }
                else if (Math.Abs(angleOfTouchPoints - 90) < railAngle ||
                        Math.Abs(angleOfTouchPoints - 270) < railAngle)
                {
                    // Reached when the angle lies within railAngle of 90 or 270; with railAngle 20
                    // the 260 from above gives |260 - 270| = 10. Layered Y axes then zoom as a
                    // list, while other layouts use the band test below.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (!m_bYAxisZoomInitialized)
                        {
                            InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                        }

                        var yAxes = listZoomedYAxis;
                        foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                        {
                            y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                        }
                    }
                    else
                    {
                        if (!m_bYAxisZoomInitialized)
                        {
                            InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                        }

                        float yCoord = pointEnd1.Y;
                        var yAxes = m_listYAxes;
                        foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                        {
                            if (y.m_bZoomingEnabled)
                            {
                                float segmentTop;
                                float segmentHeight;
                                y.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                                if (segmentTop <= yCoord && yCoord <= segmentTop + segmentHeight)
                                {
                                    y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                                }
                                else
                                {
                                    y.m_dBeforeZoomMin = y.m_dMinimum;
                                    y.m_dBeforeZoomMax = y.m_dMaximum;
                                }
                            }
                        }
                    }
                }
                else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    // Diagonal angles outside both rails zoom in both directions, with the same
                    // band rule for stacked or segmented Y axes as in the free mode.
                    if (!m_bXAxisZoomInitialized)
                    {
                        InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                    }

                    foreach (AxisX x in listZoomedXAxis)
                    {
                        x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                    }

                    if (!m_bYAxisZoomInitialized)
                    {
                        InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                    }

                    float yCoord = pointEnd1.Y;

                    var yAxes = m_listYAxes;
                    foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
                    {
                        if (y.m_bZoomingEnabled)
                        {
                            float segmentTop;
                            float segmentHeight;
                            y.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                            if (segmentTop <= yCoord && yCoord <= segmentTop + segmentHeight)
                            {
                                y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                            }
                            else
                            {
                                y.m_dBeforeZoomMin = y.m_dMinimum;
                                y.m_dBeforeZoomMax = y.m_dMaximum;
                            }
                        }
                    }
                }
                else
                {
                    // Diagonal angle with layered Y axes: both lists zoom without a band test.
                    if (!m_bXAxisZoomInitialized)
                    {
                        InitializeXAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedXAxis);
                    }

                    if (!m_bYAxisZoomInitialized)
                    {
                        InitializeYAxisZoomTouch(ref pointEnd1, ref pointEnd2, listZoomedYAxis);
                    }

                    foreach (AxisX x in listZoomedXAxis)
                    {
                        x.TouchZoom(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, pointEnd1, pointEnd2);
                    }

                    var yAxes2 = listZoomedYAxis;
                    foreach (AxisY y in yAxes2 ?? EmptyList<AxisY>.Value)
                    {
                        y.TouchZoom(m_pnTouchStart1AxisY.ToChartType(), m_pnTouchStart2AxisY.ToChartType(), pointEnd1.ToChartType(), pointEnd2.ToChartType());
                    }
                }
            }

            // The full axis lists are copied into new lists for the handlers. addToStack is false,
            // so this call does not push onto the zoom stack, and fromWheel is false.
            FireBeforeZoomingEvent(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
                m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, false, false);

            // If a handler set Cancel, the proposed ranges are not applied and Zoomed is not
            // raised.
            if (m_bCancelZooming == false)
            {
                SetAxisMinMaxAfterSuccessfullZoom(listZoomedXAxis, listZoomedYAxis);
                FireAfterZoomingEvent();
            }

            // Matches the increment above, after both events and any applied ranges.
            lock(m_chart.m_renderingStateLock)
            {
                m_chart.m_iBeginEndUpdateCount--;
            }
		}

		/// <summary>
		/// Only zoom-enabled axes get a snapshot. The lists built from all axes in TouchZoom hold
		/// only enabled ones, but a hit axis is added there without that check.
		/// </summary>
		private static void InitializeBeforeZoomValuesOnAxes(List<AxisX> listZoomedXAxis, List<AxisY> listZoomedYAxis)
		{
		    foreach (AxisX axisX in listZoomedXAxis)
		    {
		        if (axisX.m_bZoomingEnabled)
		        {
		            axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
		            axisX.m_dBeforeZoomMax = axisX.m_dMaximum;
		        }
		    }

            var yAxes = listZoomedYAxis;
            foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
            {
                if (y.m_bZoomingEnabled)
                {
                    y.m_dBeforeZoomMin = y.m_dMinimum;
                    y.m_dBeforeZoomMax = y.m_dMaximum;
                }
            }
		}

		/// <summary>
		/// Truncates the points to whole pixels, without the DPI division used in TouchZoom. It
		/// keeps the first X axis and the first Y axis whose active area holds both points, and the
		/// null test skips later matches. Either result stays null when no axis holds both points.
		/// </summary>
		private void GetTouchPointAxes(ElvaRo.RenderingDefinitions.PointFloat point1, ElvaRo.RenderingDefinitions.PointFloat point2, ref AxisY zoomedYAxis, ref AxisX zoomedXAxis)
		{
			zoomedXAxis = null;
			zoomedYAxis = null;

			int point1x = (int)point1.X;
			int point1y = (int)point1.Y;
			int point2x = (int)point2.X;
			int point2y = (int)point2.Y;

            var xAxes = m_listXAxes;
            foreach (AxisX axisX in xAxes ?? EmptyList<AxisX>.Value)
            {
                if (zoomedXAxis == null && axisX.IsPositionOverActiveArea(point1x, point1y) && axisX.IsPositionOverActiveArea(point2x, point2y))
                {
                    zoomedXAxis = axisX;
                }
            }

            var yAxes = m_listYAxes;
            foreach (AxisY axisY in yAxes ?? EmptyList<AxisY>.Value)
            {
                if (zoomedYAxis == null && axisY.IsPositionOverActiveArea(point1x, point1y) && axisY.IsPositionOverActiveArea(point2x, point2y))
                {
                    zoomedYAxis = axisY;
                }
            }

		}

		/// <summary>
		/// Sets the flag that stops later calls in the same gesture from initializing again, stores
		/// the points as the X start points and lets each axis capture its starting state; the ref
		/// points are not changed.
		/// </summary>
		private void InitializeXAxisZoomTouch(ref ElvaRo.RenderingDefinitions.PointFloat pointEnd1, ref ElvaRo.RenderingDefinitions.PointFloat pointEnd2, List<AxisX> listXAxes)
		{
			m_bXAxisZoomInitialized = true;
			m_pnTouchStart1AxisX = pointEnd1;
			m_pnTouchStart2AxisX = pointEnd2;
			foreach (AxisX x in listXAxes)
			{
				x.TouchZoomInitialize(pointEnd1, pointEnd2);
			}
		}

		/// <summary>
		/// Y counterpart of InitializeXAxisZoomTouch. The axes get chart-type points, while the
		/// stored start points keep the original type and are converted again on each zoom call.
		/// </summary>
		private void InitializeYAxisZoomTouch(ref ElvaRo.RenderingDefinitions.PointFloat pointEnd1, ref ElvaRo.RenderingDefinitions.PointFloat pointEnd2, List<AxisY> listYAxes)
		{
			m_bYAxisZoomInitialized = true;
			m_pnTouchStart1AxisY = pointEnd1;
			m_pnTouchStart2AxisY = pointEnd2;
            var yAxes = listYAxes;
            foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
			{
                y.TouchZoomInitialize(pointEnd1.ToChartType(), pointEnd2.ToChartType());
			}
		}

		/// <summary>
		/// Ends a gesture: every axis drops its touch state, and clearing both flags makes the next
		/// TouchZoom pick axes and start points again.
		/// </summary>
		internal void ResetTouchState()
		{
            var xAxes = m_listXAxes;
            foreach (AxisX x in xAxes ?? EmptyList<AxisX>.Value)
            {
                x.ResetTouchState();
            }
            var yAxes = m_listYAxes;
            foreach (AxisY y in yAxes ?? EmptyList<AxisY>.Value)
            {
                y.ResetTouchState();
            }
            m_bXAxisZoomInitialized = false;
            m_bYAxisZoomInitialized = false;
		}

		/// <summary>
		/// Builds the change lists for BeforeZooming. Each zoom-enabled axis whose before-zoom pair
		/// differs from its current min and max is reported. The before-zoom pair goes in as NewMin
		/// and NewMax and the current pair as OldMin and OldMax.
		/// </summary>
		private void FireBeforeZoomingEvent(IList<AxisX> listX, IList<AxisY> listY, bool addToStack, bool fromWheel)
		{
			int iCountX = listX.Count;
			int iCountY = listY.Count;

			List<RangeChangeInfo> listChangeX = new List<RangeChangeInfo>(iCountX);
			List<RangeChangeInfo> listChangeY = new List<RangeChangeInfo>(iCountY);

			for (int i = 0;i < iCountX;i++)
			{
				AxisX x = listX[i];

				if (x.m_bZoomingEnabled)
				{
					if (x.m_dBeforeZoomMin != x.m_dMinimum || x.m_dBeforeZoomMax != x.m_dMaximum)
					{
						RangeChangeInfo rc = new RangeChangeInfo();
						rc.Axis = x;
						rc.NewMin = x.m_dBeforeZoomMin;
						rc.NewMax = x.m_dBeforeZoomMax;
						rc.OldMin = x.m_dMinimum;
						rc.OldMax = x.m_dMaximum;
						listChangeX.Add(rc);
					}
				}
			}

			for (int i = 0;i < iCountY;i++)
			{
				AxisY y = listY[i];

				if (y.m_bZoomingEnabled)
				{
					if (y.m_dBeforeZoomMin != y.m_dMinimum || y.m_dBeforeZoomMax != y.m_dMaximum)
					{
						RangeChangeInfo rc = new RangeChangeInfo();
						rc.Axis = y;
						rc.NewMin = y.m_dBeforeZoomMin;
						rc.NewMax = y.m_dBeforeZoomMax;
						rc.OldMin = y.m_dMinimum;
						rc.OldMax = y.m_dMaximum;
						listChangeY.Add(rc);
					}
				}
			}

			// The stack entry holds the X changes followed by the Y changes. It is pushed only
			// when right-to-left zooming pops the stack and the caller asked for it. The push
			// happens before the handlers run, so a cancelled zoom still leaves its entry.
			if ((m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack) && addToStack)
			{
				List<RangeChangeInfo> stackZoom = new List<RangeChangeInfo>(listChangeX.Count + listChangeY.Count);
				stackZoom.AddRange(listChangeX);
				stackZoom.AddRange(listChangeY);
				m_stackOfZoomAxisRanges.Push(stackZoom);
			}

            // Both flags are reset before the event, so only the current handler's answer decides
            // cancelling and rendering.
            m_bAllowRenderingAfterZoomEvent = true;

			m_bCancelZooming = false;
			if (BeforeZooming != null)
			{
				BeforeZoomingXYEventArgs ea = new BeforeZoomingXYEventArgs();
				ea.ByWheel = fromWheel;
				ea.Cancel = m_bCancelZooming;
				ea.XRanges = listChangeX;
				ea.YRanges = listChangeY;
				BeforeZooming(this, ea);
				// The handler's Cancel value is read back here; TouchZoom tests m_bCancelZooming
				// right after this method returns.
				m_bCancelZooming = ea.Cancel;
			}
		}

		/// <summary>
		/// Reports the current range of every zoom-enabled axis, changed or not; the lists are
		/// built only when Zoomed has subscribers.
		/// </summary>
		private void FireAfterZoomingEvent()
		{
            m_bAllowRenderingAfterZoomEvent = true;
			if (Zoomed != null)
			{
                int iCountX = m_listXAxes != null ? m_listXAxes.Count : 0;
                int iCountY = m_listYAxes != null ? m_listYAxes.Count : 0;

				List<RangeInfo> listRangeX = new List<RangeInfo>(iCountX);
				List<RangeInfo> listRangeY = new List<RangeInfo>(iCountY);

				for (int i = 0;i < iCountX;i++)
				{
					AxisX x = m_listXAxes[i];

					if (x.m_bZoomingEnabled)
					{
						RangeInfo ri = new RangeInfo();
						ri.Axis = x;
						ri.CurrentMin = x.m_dMinimum;
						ri.CurrentMax = x.m_dMaximum;
						listRangeX.Add(ri);
					}
				}

				for (int i = 0;i < iCountY;i++)
				{
					AxisY y = m_listYAxes[i];

					if (y.m_bZoomingEnabled)
					{
						RangeInfo ri = new RangeInfo();
						ri.Axis = y;
						ri.CurrentMin = y.m_dMinimum;
						ri.CurrentMax = y.m_dMaximum;
						listRangeY.Add(ri);
					}
				}

                ZoomedXYEventArgs args = new ZoomedXYEventArgs();
                args.XRanges = listRangeX;
                args.YRanges = listRangeY;
                Zoomed(this, args);
                // A handler that sets CancelRendering turns off the rendering after the zoom; with
                // no subscribers the flag stays true.
                m_bAllowRenderingAfterZoomEvent = !args.CancelRendering;
            }
		}

		/// <summary>
		/// Turns a dragged rectangle in non-DPI pixels into X and Y value ranges whose pixel shape
		/// matches the graph area's width-to-height ratio. It uses the axes chosen by the aspect
		/// ratio indexes and returns them through the out parameters.
		/// </summary>
		private void CalculateZoomRectValuesForAspectRatio(int minX, int minY, int maxX, int maxY, out double dYMin, out double dYMax, out double dXMin, out double dXMax, bool zoomOut, out AxisX xAxis, out AxisY yAxis)
		{
			xAxis = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
			yAxis = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;

			// If either axis list is null, all four ranges are zero and nothing else is computed.
			if (xAxis == null || yAxis == null)
			{
				dYMin = 0;
				dYMax = 0;
				dXMin = 0;
				dXMax = 0;
				return;
			}
            // Makes the drag at least two pixels wide and tall before any other adjustment; for
            // example minX 10 and maxX 11 become 10 and 12.
            if (maxX - 1 <= minX)
				maxX = minX + 2;
            if (maxY - 1 <= minY)
				maxY = minY + 2;

            GetMarginsRectNonDPI();

			RectangleZoomMode rectZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
			bool bLimitInsideScreen = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;

			// Graph area size is the client size less the margins and two more pixels; with zero
			// margins, 802 by 402 gives 800 by 400 and a clientAspectRatio of 2.
			double iClientWidth = m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2;
			double iClientHeight = m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom - 2;
			double clientAspectRatio = iClientWidth / iClientHeight;

			double width = maxX - minX;
			double height = maxY - minY;

            // When zooming around the origin, the drag on each allowed axis is replaced by twice
            // the distance from the origin coordinate to the current point.
            if (m_zoomPanOptions.IsZoomingAroundOrigin())
            {
                if (rectZoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    // maxX takes the larger of the origin coordinate and the current X, and the
                    // doubled span runs leftwards from it; origin at 200 and current X 260 give
                    // maxX 260, iWidth 60 and minX 140.
                    float origCoord = xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin, false, null);
                    if (origCoord < m_zoomingInfo.ZoomCurrent.X)
                    {
                        maxX = (int)m_zoomingInfo.ZoomCurrent.X;
                    }
                    else
                    {
                        maxX = (int)origCoord;
                    }
                    int iWidth = (int)(origCoord - m_zoomingInfo.ZoomCurrent.X);
                    if (iWidth < 0)
                        iWidth = -iWidth;

                    minX = maxX - 2 * iWidth;
                    width = maxX - minX;
                }

                if (rectZoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    // Same construction vertically: origin at 300 and current Y 250 give maxY 300,
                    // iHeight 50 and minY 200.
                    float origCoord = yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);
                    if (origCoord < m_zoomingInfo.ZoomCurrent.Y)
                    {
                        maxY = (int)m_zoomingInfo.ZoomCurrent.Y;
                    }
                    else
                    {
                        maxY = (int)origCoord;
                    }
                    int iHeight = (int)(m_zoomingInfo.ZoomCurrent.Y - origCoord);
                    if (iHeight < 0)
						iHeight = -iHeight;

                    minY = maxY - 2 * iHeight;
                    height = maxY - minY;
                }
            }

			// Grows the shorter side so that width over height equals clientAspectRatio; a 100 by
			// 80 drag with ratio 2 gives 100 < 160, so width becomes 160 and height stays 80.
			if (width < height * clientAspectRatio)
			{
				width = height * clientAspectRatio;
			}
			else
			{
				height = width / clientAspectRatio;
			}

			// Shrinks both sides by the same factor so the ratio holds; width 1000 in an 800-wide
			// area scales by 0.8, and a height of 500 becomes 400.
			if (bLimitInsideScreen)
			{
				if (iClientWidth < width)
				{
					double multi = iClientWidth / width;
					width = iClientWidth;
					height *= multi;
				}
				if (iClientHeight < height)
				{
					double multi = iClientHeight / height;
					height = iClientHeight;
					width *= multi;
				}
			}

			// Places the sized rectangle. The first three modes anchor it at the drag start and
			// extend it toward the current point. The origin modes center it on the zoom origin
			// coordinate of their axes.
			switch (rectZoomMode)
			{
				case RectangleZoomMode.Horizontal:
				{
					if (m_zoomingInfo.ZoomStart.X < m_zoomingInfo.ZoomCurrent.X)
					{
						minX = (int)m_zoomingInfo.ZoomStart.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)m_zoomingInfo.ZoomStart.X;
						minX = maxX - (int)width;
					}
					if (m_zoomingInfo.ZoomStart.Y < m_zoomingInfo.ZoomCurrent.Y)
					{
						minY = (int)m_zoomingInfo.ZoomStart.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)m_zoomingInfo.ZoomStart.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.Vertical:
				{
					if (m_zoomingInfo.ZoomStart.X < m_zoomingInfo.ZoomCurrent.X)
					{
						minX = (int)m_zoomingInfo.ZoomStart.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)m_zoomingInfo.ZoomStart.X;
						minX = maxX - (int)width;
					}
					if (m_zoomingInfo.ZoomStart.Y < m_zoomingInfo.ZoomCurrent.Y)
					{
						minY = (int)m_zoomingInfo.ZoomStart.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)m_zoomingInfo.ZoomStart.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.HorizontalAndVertical:
				{
					if (m_zoomingInfo.ZoomStart.X < m_zoomingInfo.ZoomCurrent.X)
					{
						minX = (int)m_zoomingInfo.ZoomStart.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)m_zoomingInfo.ZoomStart.X;
						minX = maxX - (int)width;
					}
					if (m_zoomingInfo.ZoomStart.Y < m_zoomingInfo.ZoomCurrent.Y)
					{
						minY = (int)m_zoomingInfo.ZoomStart.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)m_zoomingInfo.ZoomStart.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.AboutXAxisZoomOrigin:
				{
					// Centered on the X zoom origin: origin at 400 with width 160 gives minX 320
					// and maxX 480, while Y stays anchored at the drag start.
					minX = (int)(xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin, false, null) - width / 2);
					maxX = minX + (int)width;
					if (m_zoomingInfo.ZoomCurrent.Y < m_zoomingInfo.ZoomStart.Y)
					{
						maxY = (int)m_zoomingInfo.ZoomStart.Y;
						minY = maxY - (int)height;
					}
					else
					{
						minY = (int)m_zoomingInfo.ZoomStart.Y;
						maxY = minY + (int)height;
					}
					break;
				}
				case RectangleZoomMode.AboutYAxisZoomOrigin:
				{
					minY = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - height / 2);
					maxY = minY + (int)height;
					if (m_zoomingInfo.ZoomCurrent.X < m_zoomingInfo.ZoomStart.X)
					{
						maxX = (int)m_zoomingInfo.ZoomStart.X;
						minX = maxX - (int)width;
					}
					else
					{
						minX = (int)m_zoomingInfo.ZoomStart.X;
						maxX = minX + (int)width;
					}
					break;
				}
				case RectangleZoomMode.AboutXYZoomOrigin:
				{
					minX = (int)(xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin, false, null) - width / 2);
					maxX = minX + (int)width;
					minY = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - height / 2);
					maxY = minY + (int)height;
					break;
				}
			}

			// Moves the rectangle without resizing it so each edge stays inside the margins. The
			// right and bottom tests run after the left and top tests, so they win when both sides
			// overflow.
			if (bLimitInsideScreen)
			{
				if (minX < m_iMarginLeft - 1)
				{
					minX = m_iMarginLeft - 1;
					maxX = minX + (int)width;
				}
				if (minY < m_iMarginTop + 1)
				{
					minY = m_iMarginTop + 1;
					maxY = minY + (int)height;
				}
				if (m_chart.m_iClientSizeW - m_iMarginRight - 1 < maxX)
				{
					maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
					minX = maxX - (int)width;
				}
				if (m_chart.m_iClientSizeH - m_iMarginBottom - 1 < maxY)
				{
					maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
					minY = maxY - (int)height;
				}
			}

			// Converts the four pixel edges to axis values; dYMin comes from minY, the top pixel
			// edge.
			xAxis.CoordToValueNonDPI(minX, out dXMin, false);
			yAxis.CoordToValueNonDPI(minY, out dYMin);

			xAxis.CoordToValueNonDPI(maxX, out dXMax, false);
			yAxis.CoordToValueNonDPI(maxY, out dYMax);
        }

		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();

			// Recomputes the cached graph segment info and margins rectangle after the base class
			// handles the change, so they match the new margins.
			m_drawRoundGsdi = GetGraphSegmentInfo();
			m_drawRoundGraphRect = GetMarginsRectNonDPI();
		}

        /// <summary>
        /// Zooms in by factor.
        /// </summary>
        [Description("Zooms in by factor.")]
        public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
        {
            // The zoom is wrapped in an update only when the chart reference is valid.
            if (m_chart.IsValidRef())
            {
                m_chart.BeginUpdateInternal();
            }
            // With UseDIP the center is scaled to device pixels; (100, 40) at coefficients 1.5
            // gives (150, 60), and the int cast truncates any fraction.
            if (UseDIP)
            {
                zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_chart.m_fDPIXCoeff);
                zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_chart.m_fDPIYCoeff);
            }
            DoZoomByFactor(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
            // The view state is marked Zoomed after the factor zoom and before
            // HandleAfterZoomChartUpdate runs.
            ZoomPanState = ZoomPanState2D.Zoomed;
            HandleAfterZoomChartUpdate();
        }

    }
}
