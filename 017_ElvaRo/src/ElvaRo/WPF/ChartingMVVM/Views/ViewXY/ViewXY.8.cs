/*
 * Handles pinch zoom and drag-rectangle zoom for an XY chart view. mtyal runs on each touch
 * update: it picks the axes to zoom (one axis found under both touch points, or every zoom-enabled
 * axis), resets their pending ranges with mtyam, and records the gesture's start points once
 * through mtyao/mtyap. Each axis then computes a pending range from the start and current points.
 * mtyar reports the pending changes to a before-zoom handler that may cancel them; only if nothing
 * is cancelled does mtyag apply them and mtyas report the result. mtyaq ends the gesture by
 * clearing the start flags mtxwt/mtxwu, so the next gesture hit-tests and records start points
 * again. mtyat turns a drag rectangle into axis values that keep the graph's aspect ratio.
 */
using System;
using ElvaRo.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.ChartingProperties;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Collections.Generic;



namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Runs only when jjkrh.mttkf(mtqcj, false) is true. If mtxxi is set (the default after
		/// mtyar/mtyas), it calls mtqcj.mttkm(true). Otherwise it decrements mtqcj.mtuvg and
		/// changes mtutu from mtvzf to mtvze.
		/// </summary>
		private void mtyak()
		{
			if (global::jjkrh.mttkf(mtqcj, false))
			{
				if (mtxxi)
				{
					mtqcj.mttkm(true);
				}
				else
				{
					mtqcj.mtuvg--;
					if (mtqcj.mtutu == LanneRen.wjugj.mtvzf)
					{
						mtqcj.mtutu = LanneRen.wjugj.mtvze;
					}
				}
			}
		}

		/// <summary>
		/// Called for each update of a two-finger gesture. angle is read only when the zoom
		/// direction is Rail.
		/// </summary>
		internal void mtyal(ElvaRo.RenderingDefinitions.PointFloat firstPoint, ElvaRo.RenderingDefinitions.PointFloat secondPoint, double angle)
		{
			// Returns before the counter in mtqcj is touched, so there is no decrement to match.
			if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
			{
				return;
			}
			// The axis hit test runs only until a start point has been recorded for either
			// direction. mtyan fills its Y axis argument first, so mtxwr holds the touched Y axis
			// and mtxws the touched X axis.
			if (!mtxwt && !mtxwu)
			{
				mtyan(firstPoint, secondPoint, ref mtxwr, ref mtxws);
			}

			// set up lists for x and y axes depending on whether a single axis is touched
			var xAxes = new List<AxisX>(m_listXAxes != null ? m_listXAxes.Count : 0);
			List<AxisY> yAxes;

			// A touched X axis zooms alone. If only a Y axis was touched, xAxes stays empty, so no
			// X axis zooms.
			if (mtxws != null)
			{
				xAxes.Add(mtxws);
			}
			else if (mtxwr == null && m_listXAxes != null)
			{
				foreach (AxisX axis in m_listXAxes)
				{
					if (axis.m_bZoomingEnabled)
					{
						xAxes.Add(axis);
					}
				}
			}

			yAxes = new List<AxisY>(m_listYAxes.Count);
			// This mirrors the X case: a touched Y axis zooms alone, and a touched X axis alone
			// leaves yAxes empty.
			if (mtxwr != null)
			{
				yAxes.Add(mtxwr);
			}
			else if (mtxws == null && m_listYAxes != null)
			{
				foreach (AxisY axis in m_listYAxes)
				{
					if (axis.m_bZoomingEnabled)
					{
						yAxes.Add(axis);
					}
				}
			}

			// if no single axis was touched, both touch points must be inside the graph area
			if (mtxws == null && mtxwr == null)
			{
				// is zooming done inside graph area
				if (!IsPositionOverGraphArea((int)(firstPoint.X / mtqcj.mtuui), (int)(firstPoint.Y / mtqcj.mtuuj)) || !IsPositionOverGraphArea((int)(secondPoint.X / mtqcj.mtuui), (int)(secondPoint.Y / mtqcj.mtuuj)))
				{
					// Touch points are in scaled pixels, so they are divided by mtuui/mtuuj before
					// the graph-area test. This matches how ZoomByFactor multiplies its centre by
					// the same factors.
					return;
				}
			}
			// Nothing to zoom. This happens, for example, when no axis was touched and every axis
			// has zooming disabled.
			if (xAxes.Count < 1 && yAxes.Count < 1)
			{
				return;
			}

			// Setting each chosen axis's pending range to its current range means that any axis
			// the selected mode does not move shows no change in mtyar.
			mtyam(xAxes, yAxes);

			// zooming allowed at this point
			var zoomingDirection = m_zoomPanOptions.m_multiTouchZoomDirection;

			// Raised under the mtutv lock for the length of the zoom and lowered again at the end
			// of this method.
			lock (mtqcj.mtutv)
			{
				mtqcj.mtuvg++;
			}

			mtxxh = false;
			mtxxi = true;

			if (zoomingDirection == MultiTouchZoomDirection.XAxis)
			{
				// Only the first update of a gesture records the start points. Later updates
				// compare the current points with those stored in mtxwn/mtxwo.
				if (!mtxwt)
				{
					mtyao(ref firstPoint, ref secondPoint, xAxes);
				}
				foreach (AxisX axis in xAxes)
				{
					axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
				}
			}
			else if (zoomingDirection == MultiTouchZoomDirection.YAxis)
			{
				if (!mtxwu)
				{
					mtyap(ref firstPoint, ref secondPoint, yAxes);
				}
				if (yAxes != null)
				{
					foreach (AxisY axis in yAxes)
					{
						axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
					}
				}
			}
			else if (zoomingDirection == MultiTouchZoomDirection.Free)
			{
				// In stacked or segmented layouts, all chosen X axes zoom. Y axes zoom only if
				// their graph segment contains the first touch point's Y.
				if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
				{
					// zoom based on the touch position
					if (!mtxwt)
					{
						mtyao(ref firstPoint, ref secondPoint, xAxes);
					}
					foreach (AxisX axis in xAxes)
					{
						axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
					}

					if (!mtxwu)
					{
						mtyap(ref firstPoint, ref secondPoint, yAxes);
					}

					// find y axes whose graph segment contains the touch position
					float y = firstPoint.Y;
					if (m_listYAxes != null)
					{
						foreach (AxisY axis in m_listYAxes)
						{
							if (axis.m_bZoomingEnabled)
							{
								float top;
								float segmentHeight;
								axis.GetGraphSegmentTopAndHeight(out top, out segmentHeight);
								// For example, with a segment top of 100 and a height of 200, a
								// touch at y=250 zooms that axis, while y=320 leaves its pending
								// range equal to its current range.
								if (top <= y && y <= top + segmentHeight)
								{
									// zoom axis
									axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
								}
								else
								{
									// keep axis range
									axis.mucsh = axis.m_dMinimum;
									axis.mucsi = axis.m_dMaximum;
								}
							}
						}
					}
				}
				else
				{
					if (!mtxwt)
					{
						mtyao(ref firstPoint, ref secondPoint, xAxes);
					}
					if (!mtxwu)
					{
						mtyap(ref firstPoint, ref secondPoint, yAxes);
					}

					if (xAxes != null)
					{
						foreach (AxisX axis in xAxes)
						{
							axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
						}
					}

					if (yAxes != null)
					{
						foreach (AxisY axis in yAxes)
						{
							axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
						}
					}
				}
			}
			else
			{
				// zooming direction is 'Rail'
				// limit angle to range [0, 360]
				angle %= 360.0;
				// The C# % operator keeps the dividend's sign, so -30 % 360 gives -30, and adding
				// 360 makes it 330.
				if (angle < 0.0)
				{
					angle += 360.0;
				}
				// The tolerance in degrees comes from the rail angle. With a rail angle of 20, an
				// angle of 170 is within 20 of 180 and counts as horizontal. An angle of 60 is 30
				// from 90, so it falls to the diagonal branch.
				double epsilon = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360.0);

				// Both 0 and 360 are tested because, after normalisation, an angle such as 355 is
				// near horizontal.
				if (Math.Abs(angle - 0.0) < epsilon || Math.Abs(angle - 180.0) < epsilon || Math.Abs(angle - 360.0) < epsilon)
				{
					// horizontal movement, only x axes movement is allowed
					if (!mtxwt)
					{
						mtyao(ref firstPoint, ref secondPoint, xAxes);
					}
					foreach (AxisX axis in xAxes)
					{
						axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
					}
				}
				else if (Math.Abs(angle - 90.0) < epsilon || Math.Abs(angle - 270.0) < epsilon)
				{
					// vertical movement
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
					{
						// all y axes is allowed to zoom
						if (!mtxwu)
						{
							// In the layered layout the Y axes share one graph area, so every
							// chosen Y axis zooms.
							mtyap(ref firstPoint, ref secondPoint, yAxes);
						}
						if (yAxes != null)
						{
							foreach (AxisY axis in yAxes)
							{
								axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
							}
						}
					}
					else
					{
						// find y axes whose graph segment contains the touch position
						if (!mtxwu)
						{
							// In stacked or segmented layouts, only the Y axis whose segment
							// contains the first touch point zooms. The others keep their current
							// range.
							mtyap(ref firstPoint, ref secondPoint, yAxes);
						}
						float y = firstPoint.Y;
						if (m_listYAxes != null)
						{
							foreach (AxisY axis in m_listYAxes)
							{
								if (axis.m_bZoomingEnabled)
								{
									float top, segmentHeight;
									axis.GetGraphSegmentTopAndHeight(out top, out segmentHeight);
									if (top <= y && y <= top + segmentHeight)
									{
										// zoom axis
										axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
									}
									else
									{
										// keep axis range
										axis.mucsh = axis.m_dMinimum;
										axis.mucsi = axis.m_dMaximum;
									}
								}
							}
						}
					}
				}
				else
				{
					// diagonal movement
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						// find graph segment and zoom only axes which belong to it
						if (!mtxwt)
						{
							// A diagonal gesture in a stacked or segmented layout zooms like Free
							// mode: all chosen X axes, plus the Y axes of the touched segment.
							mtyao(ref firstPoint, ref secondPoint, xAxes);
						}
						foreach (AxisX axis in xAxes)
						{
							axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
						}

						if (!mtxwu)
						{
							mtyap(ref firstPoint, ref secondPoint, yAxes);
						}
						float y = firstPoint.Y;
						if (m_listYAxes != null)
						{
							foreach (AxisY axis in m_listYAxes)
							{
								if (axis.m_bZoomingEnabled)
								{
									float top, segmentHeight;
									axis.GetGraphSegmentTopAndHeight(out top, out segmentHeight);
									if ((top <= y && y <= top + segmentHeight))
									{
										// zooming
										axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
									}
									else
									{
										// no zooming
										axis.mucsh = axis.m_dMinimum;
										axis.mucsi = axis.m_dMaximum;
									}
								}
							}
						}
					}
					else
					{
						// A diagonal gesture in the layered layout zooms every chosen X and Y
						// axis.
						if (!mtxwt)
						{
							mtyao(ref firstPoint, ref secondPoint, xAxes);
						}
						if (!mtxwu)
						{
							mtyap(ref firstPoint, ref secondPoint, yAxes);
						}

						if (xAxes != null)
						{
							foreach (AxisX axis in xAxes)
							{
								axis.mtyal(mtxwn, mtxwo, firstPoint, secondPoint);
							}
						}

						if (yAxes != null)
						{
							foreach (AxisY axis in yAxes)
							{
								axis.mtyal(mtxwp, mtxwq, firstPoint, secondPoint);
							}
						}
					}
				}
			}

			// Passes copies of the full axis lists. Only zoom-enabled axes whose pending range
			// differs from the current one are reported. pushToZoomStack is false, so pinch steps
			// are never pushed onto mtxxl.
			mtyar((m_listXAxes != null ? new System.Collections.Generic.List<AxisX>(m_listXAxes) : null), (m_listYAxes != null ? new System.Collections.Generic.List<AxisY>(m_listYAxes) : null), false, false);

			// mtyar sets mtxxh from the handler's Cancel. When cancelled, the pending ranges are
			// neither applied nor reported as zoomed.
			if (!mtxxh)
			{
				mtyag(xAxes, yAxes);
				mtyas();
			}

			// Matches the increment made before zooming started.
			lock (mtqcj.mtutv)
			{
				mtqcj.mtuvg--;
			}
		}

		/// <summary>
		/// Resets the pending range of each zoom-enabled axis in either list to its current minimum
		/// and maximum. A null list is skipped.
		/// </summary>
		private static void mtyam(System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> xAxes, System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> yAxes)
		{
			if (xAxes != null)
			{
				foreach (AxisX axis in xAxes)
				{
					if (axis.m_bZoomingEnabled)
					{
						axis.mucsh = axis.m_dMinimum;
						axis.mucsi = axis.m_dMaximum;
					}
				}
			}
			if (yAxes != null)
			{
				foreach (AxisY axis in yAxes)
				{
					if (axis.m_bZoomingEnabled)
					{
						axis.mucsh = axis.m_dMinimum;
						axis.mucsi = axis.m_dMaximum;
					}
				}
			}
		}

		/// <summary>
		/// Picks the first axis, in list order, whose muelf check accepts both points after
		/// truncation to int. An X axis and a Y axis can both be found. Note that the Y axis
		/// reference comes first in the parameters.
		/// </summary>
		private void mtyan(ElvaRo.RenderingDefinitions.PointFloat firstPoint, ElvaRo.RenderingDefinitions.PointFloat secondPoint, ref ElvaRo.WPF.ChartingMVVM.Axes.AxisY touchedYAxis, ref ElvaRo.WPF.ChartingMVVM.Axes.AxisX touchedXAxis)
		{
			touchedXAxis = null;
			touchedYAxis = null;
			int x = (int)firstPoint.X;
			int y = (int)firstPoint.Y;
			int x2 = (int)secondPoint.X;
			int y2 = (int)secondPoint.Y;
			if (m_listXAxes != null)
			{
				foreach (AxisX axis in m_listXAxes)
				{
					if (touchedXAxis == null && axis.muelf(x, y) && axis.muelf(x2, y2))
					{
						touchedXAxis = axis;
					}
				}
			}
			if (m_listYAxes != null)
			{
				foreach (AxisY axis in m_listYAxes)
				{
					if (touchedYAxis == null && axis.muelf(x, y) && axis.muelf(x2, y2))
					{
						touchedYAxis = axis;
					}
				}
			}
		}

		/// <summary>
		/// Sets mtxwt, stores both points as the gesture's X start points, and passes them to each
		/// axis's mudeb. The ref points are not changed here.
		/// </summary>
		private void mtyao(ref ElvaRo.RenderingDefinitions.PointFloat firstPoint, ref ElvaRo.RenderingDefinitions.PointFloat secondPoint, System.Collections.Generic.List<AxisX> xAxes)
		{
			mtxwt = true;
			mtxwn = firstPoint;
			mtxwo = secondPoint;
			foreach (AxisX axis in xAxes)
			{
				axis.mudeb(firstPoint, secondPoint);
			}
		}

		/// <summary>
		/// The Y version of mtyao. Unlike mtyao, it checks yAxes for null.
		/// </summary>
		private void mtyap(ref ElvaRo.RenderingDefinitions.PointFloat firstPoint, ref ElvaRo.RenderingDefinitions.PointFloat secondPoint, System.Collections.Generic.List<AxisY> yAxes)
		{
			mtxwu = true;
			mtxwp = firstPoint;
			mtxwq = secondPoint;
			if (yAxes != null)
			{
				foreach (AxisY axis in yAxes)
				{
					axis.mudeb(firstPoint, secondPoint);
				}
			}
		}

		/// <summary>
		/// Ends a gesture: calls mtyaq on every axis and clears both start flags, so the next mtyal
		/// repeats the hit test and start capture.
		/// </summary>
		internal void mtyaq()
		{
			if (m_listXAxes != null)
			{
				foreach (AxisX axis in m_listXAxes)
				{
					axis.mtyaq();
				}
			}
			if (m_listYAxes != null)
			{
				foreach (AxisY axis in m_listYAxes)
				{
					axis.mtyaq();
				}
			}
			mtxwt = false;
			mtxwu = false;
		}

		/// <summary>
		/// Builds one RangeChangeInfo for each zoom-enabled axis whose pending range differs from
		/// its current one. For example, an axis spanning 0..10 with a pending range of 2..8 gives
		/// OldMin 0, OldMax 10, NewMin 2 and NewMax 8.
		/// </summary>
		private void mtyar(System.Collections.Generic.IList<AxisX> xAxes, System.Collections.Generic.IList<AxisY> yAxes, bool pushToZoomStack, bool byWheel)
		{
			int xAxesCount = xAxes.Count;
			int yAxesCount = yAxes.Count;
			var xRanges = new List<RangeChangeInfo>(xAxesCount);
			var yRanges = new List<RangeChangeInfo>(yAxesCount);
			for (int i = 0; i < xAxesCount; ++i)
			{
				AxisX axis = xAxes[i];
				if (axis.m_bZoomingEnabled)
				{
					if (axis.mucsh != axis.m_dMinimum || axis.mucsi != axis.m_dMaximum)
					{
						RangeChangeInfo info = new RangeChangeInfo();
						info.Axis = axis;
						info.NewMin = axis.mucsh;
						info.NewMax = axis.mucsi;
						info.OldMin = axis.m_dMinimum;
						info.OldMax = axis.m_dMaximum;
						xRanges.Add(info);
					}
				}
			}
			for (int i = 0; i < yAxesCount; ++i)
			{
				AxisY axis = yAxes[i];
				if (axis.m_bZoomingEnabled)
				{
					if (axis.mucsh != axis.m_dMinimum || axis.mucsi != axis.m_dMaximum)
					{
						RangeChangeInfo info = new RangeChangeInfo();
						info.Axis = axis;
						info.NewMin = axis.mucsh;
						info.NewMax = axis.mucsi;
						info.OldMin = axis.m_dMinimum;
						info.OldMax = axis.m_dMaximum;
						yRanges.Add(info);
					}
				}
			}

			// Pushes one combined entry onto mtxxl, which may be empty, only when the caller asks
			// and the right-to-left action is PopFromZoomStack.
			if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack & pushToZoomStack)
			{
				var allChanges = new List<RangeChangeInfo>(xRanges.Count + yRanges.Count);
				allChanges.AddRange(xRanges);
				allChanges.AddRange(yRanges);
				mtxxl.Push(allChanges);
			}
			// Cleared before the handler runs. With no handler, mtxxh stays false and the zoom
			// goes ahead.
			mtxxi = true;
			mtxxh = false;
			if (mtxya != null)
			{
				// Create the event args
				var BZarg = new BeforeZoomingXYEventArgs();
				BZarg.ByWheel = byWheel;
				BZarg.Cancel = mtxxh;
				BZarg.XRanges = xRanges;
				BZarg.YRanges = yRanges;
				mtxya.Invoke(this, BZarg);
				// The handler's Cancel decides whether the caller applies the pending ranges.
				mtxxh = BZarg.Cancel;
			}
		}

		/// <summary>
		/// Reports the now-current range of every zoom-enabled axis. If the handler sets
		/// CancelRendering, mtxxi becomes false, which sends mtyak down its non-render path.
		/// </summary>
		private void mtyas()
		{
			mtxxi = true;
			if (mtxmv != null)
			{
				// Create the event args
				int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
				int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

				var xRanges = new List<RangeInfo>(xAxesCount);
				var yRanges = new List<RangeInfo>(yAxesCount);
				for (int i = 0; i < xAxesCount; ++i)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bZoomingEnabled)
					{
						RangeInfo info = new RangeInfo();
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						xRanges.Add(info);
					}
				}
				for (int i = 0; i < yAxesCount; ++i)
				{
					AxisY axis = m_listYAxes[i];
					if (axis.m_bZoomingEnabled)
					{
						RangeInfo info = new RangeInfo();
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						yRanges.Add(info);
					}
				}

				var ZarXY = new ZoomedXYEventArgs();
				ZarXY.XRanges = xRanges;
				ZarXY.YRanges = yRanges;

				mtxmv(this, ZarXY);
				mtxxi = !ZarXY.CancelRendering;
			}
		}

		/// <summary>
		/// Uses the axes at the aspect-ratio indexes. If either is missing, all four values are
		/// zero. Otherwise the rectangle is reshaped to the graph area's aspect ratio, placed,
		/// clamped, and converted to axis values.
		/// </summary>
		private void mtyat(int left, int top, int right, int bottom, out double valueAtTop, out double valueAtBottom, out double valueAtLeft, out double valueAtRight, bool flag, out ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis, out ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis)
		{
			xAxis = (m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null);
			yAxis = (m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null);
			if (xAxis == null || yAxis == null)
			{
				valueAtTop = 0.0;
				valueAtBottom = 0.0;
				valueAtLeft = 0.0;
				valueAtRight = 0.0;
				return;
			}
			// Forces a size of at least 2 pixels, so width and height are never zero. For example,
			// left 10 and right 10 becomes right 12.
			if (right <= left + 1)
			{
				right = left + 2;
			}
			if (bottom <= top + 1)
			{
				bottom = top + 2;
			}
			mtxmp();
			RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
			bool mbRectangleZoomLimitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
			// The interior excludes the margins and 2 more pixels. For example, a width of 800
			// with margins of 50 and 30 gives 718.
			double internalGraphAreaWidth = mtqcj.mturc - m_iMarginLeft - m_iMarginRight - 2;
			double internalGraphAreaHeight = mtqcj.mturb - m_iMarginTop - m_iMarginBottom - 2;
			double graphAreaAspectRatio = internalGraphAreaWidth / internalGraphAreaHeight;
			double width = right - left;
			double height = bottom - top;
			// When mtyho() is true, the rectangle is mirrored about the zoom origin. For example,
			// with an origin X of 400 and mtydr.X of 450, right becomes 450, the distance is 50,
			// and left becomes 350.
			if (m_zoomPanOptions.mtyho())
			{
				if (rectangleZoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
				{
					float originX = xAxis.mtyav(xAxis.m_dZoomOrigin, false, (global::jjkut)null);
					if (originX < mtxxc.mtydr.X)
					{
						right = (int)mtxxc.mtydr.X;
					}
					else
					{
						right = (int)originX;
					}
					int distanceX = (int)(originX - mtxxc.mtydr.X);
					if (distanceX < 0)
					{
						distanceX = -distanceX;
					}
					left = right - 2 * distanceX;
					width = right - left;
				}
				if (rectangleZoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
				{
					float originY = yAxis.mtyav(yAxis.m_dZoomOrigin);
					if (originY < mtxxc.mtydr.Y)
					{
						bottom = (int)mtxxc.mtydr.Y;
					}
					else
					{
						bottom = (int)originY;
					}
					int distanceY = (int)(mtxxc.mtydr.Y - originY);
					if (distanceY < 0)
					{
						distanceY = -distanceY;
					}
					top = bottom - 2 * distanceY;
					height = bottom - top;
				}
			}
			// Grows the smaller side to match the ratio. With a ratio of 2, a 100×80 rectangle has
			// 100 < 160, so its width becomes 160.
			if (width < height * graphAreaAspectRatio)
			{
				width = height * graphAreaAspectRatio;
			}
			else
			{
				height = width / graphAreaAspectRatio;
			}
			// Shrinks both sides in proportion so the rectangle fits inside the interior.
			if (mbRectangleZoomLimitInsideGraph)
			{
				if (internalGraphAreaWidth < width)
				{
					double scaleX = internalGraphAreaWidth / width;
					width = internalGraphAreaWidth;
					height *= scaleX;
				}
				if (internalGraphAreaHeight < height)
				{
					double scaleY = internalGraphAreaHeight / height;
					height = internalGraphAreaHeight;
					width *= scaleY;
				}
			}
			switch (rectangleZoomMode)
			{
			case RectangleZoomMode.Horizontal:
			case RectangleZoomMode.Vertical:
			case RectangleZoomMode.HorizontalAndVertical:
				// The rectangle is anchored at mtydq and extends towards mtydr, so the drag
				// direction decides which edge stays fixed.
				if (mtxxc.mtydq.X < mtxxc.mtydr.X)
				{
					left = (int)mtxxc.mtydq.X;
					right = left + (int)width;
				}
				else
				{
					right = (int)mtxxc.mtydq.X;
					left = right - (int)width;
				}
				if (mtxxc.mtydq.Y < mtxxc.mtydr.Y)
				{
					top = (int)mtxxc.mtydq.Y;
					bottom = top + (int)height;
				}
				else
				{
					bottom = (int)mtxxc.mtydq.Y;
					top = bottom - (int)height;
				}
				break;
			case RectangleZoomMode.AboutXAxisZoomOrigin:
				// Centred horizontally on the X zoom origin's pixel. Vertically it is anchored at
				// mtydq.
				left = (int)(xAxis.mtyav(xAxis.m_dZoomOrigin, false, (global::jjkut)null) - width / 2.0);
				right = left + (int)width;
				if (mtxxc.mtydr.Y < mtxxc.mtydq.Y)
				{
					bottom = (int)mtxxc.mtydq.Y;
					top = bottom - (int)height;
				}
				else
				{
					top = (int)mtxxc.mtydq.Y;
					bottom = top + (int)height;
				}
				break;
			case RectangleZoomMode.AboutYAxisZoomOrigin:
				top = (int)(yAxis.mtyav(yAxis.m_dZoomOrigin) - height / 2.0);
				bottom = top + (int)height;
				if (mtxxc.mtydr.X < mtxxc.mtydq.X)
				{
					right = (int)mtxxc.mtydq.X;
					left = right - (int)width;
				}
				else
				{
					left = (int)mtxxc.mtydq.X;
					right = left + (int)width;
				}
				break;
			case RectangleZoomMode.AboutXYZoomOrigin:
				left = (int)(xAxis.mtyav(xAxis.m_dZoomOrigin, false, (global::jjkut)null) - width / 2.0);
				right = left + (int)width;
				top = (int)(yAxis.mtyav(yAxis.m_dZoomOrigin) - height / 2.0);
				bottom = top + (int)height;
				break;
			}
			// Shifts the rectangle without resizing it, so every edge lies within the margin
			// limits.
			if (mbRectangleZoomLimitInsideGraph)
			{
				if (left < m_iMarginLeft - 1)
				{
					left = m_iMarginLeft - 1;
					right = left + (int)width;
				}
				if (top < m_iMarginTop + 1)
				{
					top = m_iMarginTop + 1;
					bottom = top + (int)height;
				}
				if (mtqcj.mturc - m_iMarginRight - 1 < right)
				{
					right = mtqcj.mturc - m_iMarginRight - 1;
					left = right - (int)width;
				}
				if (mtqcj.mturb - m_iMarginBottom - 1 < bottom)
				{
					bottom = mtqcj.mturb - m_iMarginBottom - 1;
					top = bottom - (int)height;
				}
			}
			// The pixel edges are converted back to axis values. The top pixel gives valueAtTop
			// and the bottom pixel gives valueAtBottom.
			xAxis.muddw(left, out valueAtLeft, false);
			yAxis.muddw((float)top, out valueAtTop);
			xAxis.muddw(right, out valueAtRight, false);
			yAxis.muddw((float)bottom, out valueAtBottom);
		}

		/// <summary>
		/// After a margin change, rebuilds the cached segment info and the mtxmp result, and sets
		/// mtxxa.
		/// </summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
			mtxxk = GetGraphSegmentInfo();
			mtxxm = mtxmp();
			mtxxa = true;
		}

		/// <summary>
		/// Calls mttkl when mttkf allows it. It scales the centre by mtuui/mtuuj when UseDIP is
		/// set, then zooms through mtyau. It sets mtxmr and finishes through mtyak.
		/// </summary>
		[System.ComponentModel.Description("Zooms in by factor.")]
		public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
		{
			if (global::jjkrh.mttkf(mtqcj, false))
			{
				mtqcj.mttkl();
			}
			if (UseDIP)
			{
				zoomCenterCoord.X = (int)(zoomCenterCoord.X * mtqcj.mtuui);
				zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * mtqcj.mtuuj);
			}
			mtyau(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
			mtxmr = ngahh.mtxmv;
			mtyak();
		}
	}
}
