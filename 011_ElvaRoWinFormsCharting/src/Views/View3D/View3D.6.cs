/*
 * Turns mouse-driven interaction into changes of axis ranges, camera target and an on-screen zoom
 * box, and re-links child objects to this view after deserialization or ownership changes.
 * BeginUserInteraction stores the starting ranges of the primary axes, and HandlePanning then
 * offsets those stored values on each move, so a pan is always measured from the start of the drag
 * rather than added up move by move. HandlePanning and HandleZoomRectangle both project the
 * current mouse ray onto a face of the chart box through IntersectXYPlane, IntersectXZPlane or
 * IntersectYZPlane. They work in box coordinates centred on zero, from minus half to plus half of
 * the width, height and depth. SetOwner and CheckCollectionCountsChanged share the stored previous
 * counts of the mesh, volume and rectangle lists, so a count change reported by one is not
 * reported again by the other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Colors;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.UIElements;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>3D view class.</summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Zooms one axis about a box coordinate on that axis (centred on zero, running from
        /// -length/2 to +length/2) so the value under that coordinate stays where it is. Zooming in
        /// divides the span by the zoom factor and zooming out multiplies it. Nothing changes
        /// unless the axis allows both user interaction and mouse scaling.
        /// </summary>
        private void ZoomAxisAtCoordinate(bool zoomIn, Axis3DBase axis, double coordinate)
        {
            if (!axis.m_bUserInteraction || !axis.m_bAllowMouseScaling)
            {
                return;
            }

            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            // The box length is chosen by the axis dimension: width for X, height for Y, and depth
            // for any other dimension.
            double axisLength = 0.0;
            if (axis.m_dimension == AxisDimension3D.X)
            {
                axisLength = m_dimensions.m_dWidth;
            }
            else if (axis.m_dimension == AxisDimension3D.Y)
            {
                axisLength = m_dimensions.m_dHeight;
            }
            else
            {
                axisLength = m_dimensions.m_dDepth;
            }

            double halfLength = axisLength / 2.0;
            double newMinimum = 0.0;
            double newMaximum = 0.0;
            if (axis.m_scaleType == AxisScaleType.Linear)
            {
                // Fraction of the box length from the coordinate to the positive end. With length
                // 200, coordinate -100 gives 1, +100 gives 0, and 50 gives (100 - 50) / 200 =
                // 0.25.
                double relativePosition = (halfLength - coordinate) / axisLength;
                double range = axis.m_dMaximum - axis.m_dMinimum;
                // Example: a range of 0..100 with zoom factor 2 gives a new span of 50 when
                // zooming in and 200 when zooming out.
                double newRange = (zoomIn ? (range / zoomFactor) : (range * zoomFactor));
                double valueAtCoordinate = axis.CoordToValue(coordinate, axisLength);
                // The new span is split around the value under the coordinate in the same
                // proportions the old range had. Non-reversed example, continuing with fraction
                // 0.25 and span 50: if CoordToValue returns 75 there, the new range is 75 - 50 *
                // 0.75 = 37.5 to 75 + 50 * 0.25 = 87.5, and 75 still sits three quarters of the
                // way along both the old and new ranges. A reversed axis swaps which side receives
                // each share.
                if (axis.m_bReversed)
                {
                    newMaximum = valueAtCoordinate + newRange * (1.0 - relativePosition);
                    newMinimum = valueAtCoordinate - newRange * relativePosition;
                }
                else
                {
                    newMinimum = valueAtCoordinate - newRange * (1.0 - relativePosition);
                    newMaximum = valueAtCoordinate + newRange * relativePosition;
                }

                // The chart's suppress counter is raised for the duration of SetRange and lowered
                // right after. Taking m_syncRoot for each change keeps the counter consistent with
                // any other code that updates it under the same lock.
                lock (m_chartInt.m_syncRoot)
                {
                    m_chartInt.m_suppressRangeEventCount++;
                }

                axis.SetRange(newMinimum, newMaximum);
                lock (m_chartInt.m_syncRoot)
                {
                    m_chartInt.m_suppressRangeEventCount--;
                }
            }
            else
            {
                // Non-linear scales are zoomed in box coordinates instead of values. A window of
                // the new length is placed so the coordinate keeps its relative position, and both
                // ends are converted back to values, so the zoom is even on screen rather than in
                // raw value differences.
                double relativePosition = (halfLength - coordinate) / axisLength;
                double scale = (zoomIn ? (1.0 / zoomFactor) : zoomFactor);
                // Example: length 200, coordinate 50, fraction 0.25 and zoom factor 2 when zooming
                // in give a new length of 100, a start of 50 - 0.75 * 100 = -25 and an end of 75.
                // The coordinate 50 then sits three quarters of the way along the window, as it
                // did along the whole box.
                double newLength = axisLength * scale;
                double startCoordinate = coordinate - (1.0 - relativePosition) * newLength;
                double endCoordinate = startCoordinate + newLength;
                newMinimum = axis.CoordToValue(startCoordinate, axisLength);
                newMaximum = axis.CoordToValue(endCoordinate, axisLength);
                lock (m_chartInt.m_syncRoot)
                {
                    m_chartInt.m_suppressRangeEventCount++;
                }

                // A reversed axis gets the value from the end coordinate as its minimum and the
                // value from the start coordinate as its maximum. This mirrors what the reversed
                // case of the linear branch does.
                if (!axis.m_bReversed)
                {
                    axis.SetRange(newMinimum, newMaximum);
                }
                else
                {
                    axis.SetRange(newMaximum, newMinimum);
                }

                lock (m_chartInt.m_syncRoot)
                {
                    m_chartInt.m_suppressRangeEventCount--;
                }
            }
        }

        /// <summary>
        /// Called after View3D has been deserialized.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Transient state is rebuilt after deserialization: new empty wall lists, no zoom box
            // in progress, no previous zoom plane action, default bounds, and a new frame box
            // renderer built over m_frameBoxInt.
            m_visibleWalls = new List<WallBase>();
            m_walls = new List<WallBase>();
            m_zoomRectangleState = ZoomRectangleState.None;
            m_zoomRectangleMin = default(Vector3);
            m_zoomRectangleMax = default(Vector3);
            m_lastZoomPlaneAction = UserInteractiveDeviceButtonAction3D.None;
            // The previous pick point starts at double.MinValue in every component rather than at
            // zero, because zero is itself a valid coordinate at the centre of the box.
            m_previousPickPoint = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
            m_boundsMin = default(PointDouble3D);
            m_boundsMax = default(PointDouble3D);
            m_frameBox = new FrameBoxRenderer(this, m_frameBoxInt);
            // m_walls holds the six walls in the order bottom, top, left, right, back, front, and
            // m_visibleWalls starts empty. Each wall is then given this view as its owner.
            m_walls.Add(m_wallBottom);
            m_walls.Add(m_wallTop);
            m_walls.Add(m_wallLeft);
            m_walls.Add(m_wallRight);
            m_walls.Add(m_wallBack);
            m_walls.Add(m_wallFront);
            m_wallBottom.SetOwner(this);
            m_wallTop.SetOwner(this);
            m_wallLeft.SetOwner(this);
            m_wallRight.SetOwner(this);
            m_wallFront.SetOwner(this);
            m_wallBack.SetOwner(this);
        }

        /// <summary>
        /// Passes this view as owner to every child node it holds and reports whether anything
        /// changed. Each child's result is OR-ed in, so a single true from any child, or a changed
        /// list count, makes the whole call return true. Null members and null list entries are
        /// skipped.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool changed = base.SetOwner(owner);
            if (m_zoomPanOptions != null)
            {
                changed |= m_zoomPanOptions.SetOwner(this);
            }

            // The primary and secondary axes of all three dimensions, the six walls and the frame
            // box are each handed this view when present.
            if (m_XAxisPrimary3D != null)
            {
                changed |= m_XAxisPrimary3D.SetOwner(this);
            }

            if (m_XAxisSecondary3D != null)
            {
                changed |= m_XAxisSecondary3D.SetOwner(this);
            }

            if (m_YAxisPrimary3D != null)
            {
                changed |= m_YAxisPrimary3D.SetOwner(this);
            }

            if (m_YAxisSecondary3D != null)
            {
                changed |= m_YAxisSecondary3D.SetOwner(this);
            }

            if (m_ZAxisPrimary3D != null)
            {
                changed |= m_ZAxisPrimary3D.SetOwner(this);
            }

            if (m_ZAxisSecondary3D != null)
            {
                changed |= m_ZAxisSecondary3D.SetOwner(this);
            }

            if (m_wallBottom != null)
            {
                changed |= m_wallBottom.SetOwner(this);
            }

            if (m_wallTop != null)
            {
                changed |= m_wallTop.SetOwner(this);
            }

            if (m_wallLeft != null)
            {
                changed |= m_wallLeft.SetOwner(this);
            }

            if (m_wallRight != null)
            {
                changed |= m_wallRight.SetOwner(this);
            }

            if (m_wallFront != null)
            {
                changed |= m_wallFront.SetOwner(this);
            }

            if (m_wallBack != null)
            {
                changed |= m_wallBack.SetOwner(this);
            }

            if (m_frameBox != null)
            {
                changed |= m_frameBox.SetOwner(this);
            }

            // Series come from GetAll3DSeries. The count of this same list is used at the end to
            // decide whether the legend must be rebuilt.
            List<SeriesBase3D> allSeries = GetAll3DSeries();
            foreach (SeriesBase3D series in allSeries)
            {
                changed |= series.SetOwner(this);
            }

            // A change in the number of mesh models counts as a change even when every remaining
            // model's SetOwner returns false, for example after a model is removed. A null list
            // counts as 0. The stored count is updated here, so CheckCollectionCountsChanged will
            // not report the same change again.
            int? listCount = m_listMeshModels?.Count;
            int currentCount = listCount ?? 0;
            if (m_previousMeshModelCount != currentCount)
            {
                changed |= true;
                m_previousMeshModelCount = currentCount;
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in (IEnumerable<MeshModel>)m_listMeshModels)
                {
                    if (meshModel != null)
                    {
                        changed |= meshModel.SetOwner(this);
                    }
                }
            }

            // Volume models use the same count check as mesh models.
            listCount = m_listVolumeModels?.Count;
            currentCount = listCount ?? 0;
            if (m_previousVolumeModelCount != currentCount)
            {
                changed |= true;
                m_previousVolumeModelCount = currentCount;
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in (IEnumerable<VolumeModel>)m_listVolumeModels)
                {
                    if (volumeModel != null)
                    {
                        changed |= volumeModel.SetOwner(this);
                    }
                }
            }

            // Rectangles use the same count check. Annotations and polygons below have no count
            // check here; only their SetOwner results count.
            listCount = m_listRectangles?.Count;
            currentCount = listCount ?? 0;
            if (m_previousRectangleCount != currentCount)
            {
                changed |= true;
                m_previousRectangleCount = currentCount;
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in (IEnumerable<Rectangle3D>)m_listRectangles)
                {
                    if (rectangle != null)
                    {
                        changed |= rectangle.SetOwner(this);
                    }
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation in (IEnumerable<Annotation3D>)m_listAnnotations)
                {
                    if (annotation != null)
                    {
                        changed |= annotation.SetOwner(this);
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in (IEnumerable<Polygon3D>)m_listPolygons)
                {
                    if (polygon != null)
                    {
                        changed |= polygon.SetOwner(this);
                    }
                }
            }

            if (m_legendBox3D != null)
            {
                changed |= m_legendBox3D.SetOwner(this);
            }

            // When the number of 3D series differs from the last count seen, the legend is
            // refreshed and rearranged only if it exists and is visible, while the layout update
            // runs in either case. The count is then stored, so this block runs once per change.
            int count = allSeries.Count;
            if (count != m_listPreviousSeriesCount)
            {
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    RefreshLegendBox();
                    ArrangeLegendBox();
                }

                UpdateLegendLayout(false);
                m_listPreviousSeriesCount = count;
            }

            return changed;
        }

        /// <summary>
        /// Compares the current count of each tracked collection with the count stored at the
        /// previous check, treating a null list as 0, and stores the new count. Every comparison
        /// runs even after one has found a change, so all stored counts are brought up to date in a
        /// single call. Example: bar series growing from 2 to 3 returns true and stores 3; an
        /// immediate second call returns false.
        /// </summary>
        internal bool CheckCollectionCountsChanged()
        {
            bool result = false;
            if (m_previousBarSeriesCount != (m_listBarSeries3D?.Count ?? 0))
            {
                result = true;
                m_previousBarSeriesCount = m_listBarSeries3D?.Count ?? 0;
            }

            int count = m_listPointLineSeries3D?.Count ?? 0;
            if (m_previousPointLineSeriesCount != count)
            {
                result = true;
                m_previousPointLineSeriesCount = count;
            }

            count = m_listSurfaceGridSeries3D?.Count ?? 0;
            if (m_previousSurfaceGridSeriesCount != count)
            {
                result = true;
                m_previousSurfaceGridSeriesCount = count;
            }

            count = m_listSurfaceMeshSeries3D?.Count ?? 0;
            if (m_previousSurfaceMeshSeriesCount != count)
            {
                result = true;
                m_previousSurfaceMeshSeriesCount = count;
            }

            count = m_listWaterfallSeries3D?.Count ?? 0;
            if (m_previousWaterfallSeriesCount != count)
            {
                result = true;
                m_previousWaterfallSeriesCount = count;
            }

            // Annotation, mesh, volume, rectangle and light counts are tracked as well. The mesh,
            // volume and rectangle counters are shared with SetOwner, so whichever of the two runs
            // first consumes a change.
            count = m_listAnnotations?.Count ?? 0;
            if (m_previousAnnotationCount != count)
            {
                result = true;
                m_previousAnnotationCount = count;
            }

            count = m_listMeshModels?.Count ?? 0;
            if (m_previousMeshModelCount != count)
            {
                result = true;
                m_previousMeshModelCount = count;
            }

            count = m_listVolumeModels?.Count ?? 0;
            if (m_previousVolumeModelCount != count)
            {
                result = true;
                m_previousVolumeModelCount = count;
            }

            count = m_listRectangles?.Count ?? 0;
            if (m_previousRectangleCount != count)
            {
                result = true;
                m_previousRectangleCount = count;
            }

            count = m_listLights?.Count ?? 0;
            if (m_previousLightCount != count)
            {
                result = true;
                m_previousLightCount = count;
            }

            return result;
        }

        /// <summary>
        /// Starts a mouse interaction and, for pan actions, stores the primary axis ranges as they
        /// are at the press. HandlePanning adds its offsets to these stored values rather than to
        /// the current range, so each move is measured from the start of the drag and rounding does
        /// not build up. A and B are the two axes of the pan plane: X and Z for Pan and
        /// PanPrimaryXZ, X and Y for PanPrimaryXY, and Y and Z for PanPrimaryYZ.
        /// </summary>
        internal override void BeginUserInteraction(int x, int y, UserInteractiveDeviceButtonAction3D action)
        {
            base.BeginUserInteraction(x, y, action);
            // The switch reads m_currentAction after the base call. Actions other than these four
            // leave the stored ranges unchanged.
            switch (m_currentAction)
            {
                case UserInteractiveDeviceButtonAction3D.Pan:
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;
            }
        }

        /// <summary>
        /// Applies one mouse move of a pan drag. Plain Pan moves the camera target by delta from
        /// the target stored at the start. The plane pans intersect the current mouse ray with a
        /// face of the box and shift the two primary axes of that face, and leave them unchanged
        /// when the ray misses the face.
        /// </summary>
        internal override void HandlePanning(Vector3 delta, int x, int y)
        {
            // A pan drag never leaves a zoom box state set.
            m_zoomRectangleState = ZoomRectangleState.None;
            Vector3 pointXZ;
            Vector3 pointXY;
            switch (m_currentAction)
            {
                case UserInteractiveDeviceButtonAction3D.Pan:
                    {
                        // Plain Pan moves only the camera target; the axis ranges are left as they
                        // are.
                        Vector3 target = m_vPanZoomStartCamTarget + delta;
                        m_camera.m_target.SetValues(target.X, target.Y, target.Z);
                        break;
                    }
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    if (IntersectXZPlane(ref m_mouseRay, out pointXZ))
                    {
                        double currentX;
                        double offsetX;
                        double axisLength;
                        double newMaximum;
                        double newMinimum;
                        // Linear axis: the values under the start point and under the current
                        // intersection are compared, and the stored start range is shifted by
                        // their difference so the data under the cursor follows it. Example: with
                        // a start range of 0..100, pressing over value 40 and moving over value 50
                        // gives offset -10 and range -10..90, which puts value 40 back under the
                        // cursor.
                        if (m_XAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startX = m_XAxisPrimary3D.CoordToValue(m_panZoomStartPoint.X, m_dimensions.m_dWidth);
                            currentX = m_XAxisPrimary3D.CoordToValue(pointXZ.X, m_dimensions.m_dWidth);
                            offsetX = startX - currentX;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offsetX, m_rangePanOrZoomStartAMax + offsetX);
                        }
                        else
                        {
                            // Non-linear axis: the start range ends are converted to box
                            // coordinates, shifted by the drag delta along this axis, and
                            // converted back, so the shift is even on screen rather than in value.
                            // Unlike the linear branch, this uses the drag delta, not the
                            // intersection point.
                            axisLength = m_dimensions.m_dWidth;
                            double startCoordinate = m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, axisLength);
                            newMinimum = m_XAxisPrimary3D.CoordToValue(startCoordinate + (double)delta.X, axisLength);
                            newMaximum = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, axisLength) + (double)delta.X, axisLength);
                            // A minimum that converts to infinity or falls below the axis zero
                            // clamp is raised to that clamp, and an infinite maximum is capped at
                            // double.MaxValue, so SetRange gets finite bounds in these cases.
                            if (double.IsInfinity(newMinimum) || newMinimum < m_XAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimum = m_XAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximum))
                            {
                                newMaximum = double.MaxValue;
                            }

                            m_XAxisPrimary3D.SetRange(newMinimum, newMaximum);
                        }

                        // Z follows the same two rules against the depth, using the B range stored
                        // for this action.
                        if (m_ZAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startZ = m_ZAxisPrimary3D.CoordToValue(m_panZoomStartPoint.Z, m_dimensions.m_dDepth);
                            double currentZ = m_ZAxisPrimary3D.CoordToValue(pointXZ.Z, m_dimensions.m_dDepth);
                            double offsetZ = startZ - currentZ;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offsetZ, m_rangePanOrZoomStartBMax + offsetZ);
                        }
                        else
                        {
                            axisLength = m_dimensions.m_dDepth;
                            double startCoordinate = m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, axisLength);
                            newMinimum = m_ZAxisPrimary3D.CoordToValue(startCoordinate + (double)delta.Z, axisLength);
                            newMaximum = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, axisLength) + (double)delta.Z, axisLength);
                            if (double.IsInfinity(newMinimum) || newMinimum < m_ZAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimum = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximum))
                            {
                                newMaximum = double.MaxValue;
                            }

                            m_ZAxisPrimary3D.SetRange(newMinimum, newMaximum);
                        }
                    }

                    break;
                // XY pan uses the same steps on the XY face: X is shifted from the A range, and Y
                // from the B range against the height.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    if (IntersectXYPlane(ref m_mouseRay, out pointXY))
                    {
                        double currentX;
                        double offsetX;
                        double newMaximum;
                        double newMinimum;
                        double axisLength;
                        if (m_XAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startX = m_XAxisPrimary3D.CoordToValue(m_panZoomStartPoint.X, m_dimensions.m_dWidth);
                            currentX = m_XAxisPrimary3D.CoordToValue(pointXY.X, m_dimensions.m_dWidth);
                            offsetX = startX - currentX;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offsetX, m_rangePanOrZoomStartAMax + offsetX);
                        }
                        else
                        {
                            axisLength = m_dimensions.m_dWidth;
                            double startCoordinate = m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, axisLength);
                            newMinimum = m_XAxisPrimary3D.CoordToValue(startCoordinate + (double)delta.X, axisLength);
                            newMaximum = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, axisLength) + (double)delta.X, axisLength);
                            if (double.IsInfinity(newMinimum) || newMinimum < m_XAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimum = m_XAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximum))
                            {
                                newMaximum = double.MaxValue;
                            }

                            m_XAxisPrimary3D.SetRange(newMinimum, newMaximum);
                        }

                        if (m_YAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startY = m_YAxisPrimary3D.CoordToValue(m_panZoomStartPoint.Y, m_dimensions.m_dHeight);
                            double currentY = m_YAxisPrimary3D.CoordToValue(pointXY.Y, m_dimensions.m_dHeight);
                            double offsetY = startY - currentY;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offsetY, m_rangePanOrZoomStartBMax + offsetY);
                        }
                        else
                        {
                            axisLength = m_dimensions.m_dHeight;
                            double startCoordinate = m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, axisLength);
                            newMinimum = m_YAxisPrimary3D.CoordToValue(startCoordinate + (double)delta.Y, axisLength);
                            double endCoordinate = m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, axisLength);
                            newMaximum = m_YAxisPrimary3D.CoordToValue(endCoordinate + (double)delta.Y, axisLength);
                            if (double.IsInfinity(newMinimum) || newMinimum < m_YAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimum = m_YAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximum))
                            {
                                newMaximum = double.MaxValue;
                            }

                            m_YAxisPrimary3D.SetRange(newMinimum, newMaximum);
                        }
                    }

                    break;
                // YZ pan: here A holds the Y range and B holds the Z range, matching what
                // BeginUserInteraction stored for this action.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    if (IntersectYZPlane(ref m_mouseRay, out var pointYZ))
                    {
                        double currentY;
                        double offsetY;
                        double newMaximumY;
                        double newMinimumY;
                        double axisLengthY;
                        if (m_YAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startY = m_YAxisPrimary3D.CoordToValue(m_panZoomStartPoint.Y, m_dimensions.m_dHeight);
                            currentY = m_YAxisPrimary3D.CoordToValue(pointYZ.Y, m_dimensions.m_dHeight);
                            offsetY = startY - currentY;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offsetY, m_rangePanOrZoomStartAMax + offsetY);
                        }
                        else
                        {
                            axisLengthY = m_dimensions.m_dHeight;
                            double startCoordinateY = m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, axisLengthY);
                            newMinimumY = m_YAxisPrimary3D.CoordToValue(startCoordinateY + (double)delta.Y, axisLengthY);
                            newMaximumY = m_YAxisPrimary3D.CoordToValue(m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, axisLengthY) + (double)delta.Y, axisLengthY);
                            if (double.IsInfinity(newMinimumY) || newMinimumY < m_YAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimumY = m_YAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximumY))
                            {
                                newMaximumY = double.MaxValue;
                            }

                            m_YAxisPrimary3D.SetRange(newMinimumY, newMaximumY);
                        }

                        double currentZ;
                        double offsetZ;
                        double axisLengthZ;
                        double newMinimumZ;
                        double newMaximumZ;
                        if (m_ZAxisPrimary3D.m_scaleType == AxisScaleType.Linear)
                        {
                            double startZ = m_ZAxisPrimary3D.CoordToValue(m_panZoomStartPoint.Z, m_dimensions.m_dDepth);
                            currentZ = m_ZAxisPrimary3D.CoordToValue(pointYZ.Z, m_dimensions.m_dDepth);
                            offsetZ = startZ - currentZ;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offsetZ, m_rangePanOrZoomStartBMax + offsetZ);
                        }
                        else
                        {
                            axisLengthZ = m_dimensions.m_dDepth;
                            double startCoordinateZ = m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, axisLengthZ);
                            newMinimumZ = m_ZAxisPrimary3D.CoordToValue(startCoordinateZ + (double)delta.Z, axisLengthZ);
                            newMaximumZ = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, axisLengthZ) + (double)delta.Z, axisLengthZ);
                            if (double.IsInfinity(newMinimumZ) || newMinimumZ < m_ZAxisPrimary3D.m_dZeroLogClamp)
                            {
                                newMinimumZ = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            }

                            if (double.IsInfinity(newMaximumZ))
                            {
                                newMaximumZ = double.MaxValue;
                            }

                            m_ZAxisPrimary3D.SetRange(newMinimumZ, newMaximumZ);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Updates the zoom box for the current mouse position during a zoom drag and asks the
        /// renderer to draw it. The state is reset to None first, so any early return leaves it at
        /// None. Early returns happen for a right-to-left drag set to be ignored, a drag smaller
        /// than the threshold, or a mouse ray that misses the needed face. The box corners are kept
        /// in m_zoomRectangleMin and m_zoomRectangleMax in box coordinates.
        /// </summary>
        internal override void HandleZoomRectangle(int x, int y)
        {
            m_zoomRectangleState = ZoomRectangleState.None;
            if (x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.Ignore)
            {
                return;
            }

            float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
            float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
            float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
            ZoomPlane rectangleColoringPlaneType = ZoomPlane.XY;
            // Both screen distances from the press point must reach the threshold. Example: with a
            // threshold of 10 by 10, a drag of 30 by 5 pixels returns here because the vertical
            // distance is too small.
            if (m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                int deltaX = Math.Abs(m_pnMouseDownCoord.X - x);
                int deltaY = Math.Abs(m_pnMouseDownCoord.Y - y);
                if (deltaX < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || deltaY < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                {
                    return;
                }
            }

            // Plane zooms (ZoomXY, ZoomXZ and ZoomYZ) take two corners from the start point and
            // from the ray's hit on that face, and stretch the third axis over the whole box.
            if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                if (!IntersectXYPlane(ref m_mouseRay, out var coordinate))
                {
                    return;
                }

                // The Z extent covers the whole depth, so the XY box is a slab through the chart.
                m_zoomRectangleMin.Z = 0f - halfDepth;
                m_zoomRectangleMax.Z = halfDepth;
                // When m_bLimitZoomInsideGraph is set, the hit point is clamped to the face, from
                // -half to +half on each of its two axes. The hit is on the unbounded plane, so
                // without this clamp it can lie outside the box.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate.X < 0f - halfWidth)
                    {
                        coordinate.X = 0f - halfWidth;
                    }

                    if (halfWidth < coordinate.X)
                    {
                        coordinate.X = halfWidth;
                    }

                    if (coordinate.Y < 0f - halfHeight)
                    {
                        coordinate.Y = 0f - halfHeight;
                    }

                    if (halfHeight < coordinate.Y)
                    {
                        coordinate.Y = halfHeight;
                    }
                }

                // Corners are ordered by X only. The corner with the smaller X goes into the
                // minimum and carries its own Y along, so the minimum's Y can be larger than the
                // maximum's.
                if (m_panZoomStartPoint.X < coordinate.X)
                {
                    m_zoomRectangleMin.X = m_panZoomStartPoint.X;
                    m_zoomRectangleMin.Y = m_panZoomStartPoint.Y;
                    m_zoomRectangleMax.X = coordinate.X;
                    m_zoomRectangleMax.Y = coordinate.Y;
                }
                else
                {
                    m_zoomRectangleMin.X = coordinate.X;
                    m_zoomRectangleMin.Y = coordinate.Y;
                    m_zoomRectangleMax.X = m_panZoomStartPoint.X;
                    m_zoomRectangleMax.Y = m_panZoomStartPoint.Y;
                }
            }
            else if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                rectangleColoringPlaneType = ZoomPlane.XZ;
                if (!IntersectXZPlane(ref m_mouseRay, out var coordinate2))
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate2.X < 0f - halfWidth)
                    {
                        coordinate2.X = 0f - halfWidth;
                    }

                    if (halfWidth < coordinate2.X)
                    {
                        coordinate2.X = halfWidth;
                    }

                    if (coordinate2.Z < 0f - halfDepth)
                    {
                        coordinate2.Z = 0f - halfDepth;
                    }

                    if (halfDepth < coordinate2.Z)
                    {
                        coordinate2.Z = halfDepth;
                    }
                }

                // The Y extent is written with the top (+half height) in the minimum and the
                // bottom in the maximum.
                m_zoomRectangleMin.Y = halfHeight;
                m_zoomRectangleMax.Y = 0f - halfHeight;
                if (m_panZoomStartPoint.X < coordinate2.X)
                {
                    m_zoomRectangleMin.X = m_panZoomStartPoint.X;
                    m_zoomRectangleMin.Z = m_panZoomStartPoint.Z;
                    m_zoomRectangleMax.X = coordinate2.X;
                    m_zoomRectangleMax.Z = coordinate2.Z;
                }
                else
                {
                    m_zoomRectangleMin.X = coordinate2.X;
                    m_zoomRectangleMin.Z = coordinate2.Z;
                    m_zoomRectangleMax.X = m_panZoomStartPoint.X;
                    m_zoomRectangleMax.Z = m_panZoomStartPoint.Z;
                }
            }
            else if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                rectangleColoringPlaneType = ZoomPlane.YZ;
                if (!IntersectYZPlane(ref m_mouseRay, out var coordinate3))
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate3.Y < 0f - halfHeight)
                    {
                        coordinate3.Y = 0f - halfHeight;
                    }

                    if (halfHeight < coordinate3.Y)
                    {
                        coordinate3.Y = halfHeight;
                    }

                    if (coordinate3.Z < 0f - halfDepth)
                    {
                        coordinate3.Z = 0f - halfDepth;
                    }

                    if (halfDepth < coordinate3.Z)
                    {
                        coordinate3.Z = halfDepth;
                    }
                }

                m_zoomRectangleMin.X = 0f - halfWidth;
                m_zoomRectangleMax.X = halfWidth;
                // Corners are ordered by Y here, and the corner with the larger Y goes into the
                // minimum.
                if (m_panZoomStartPoint.Y < coordinate3.Y)
                {
                    m_zoomRectangleMin.Y = coordinate3.Y;
                    m_zoomRectangleMin.Z = coordinate3.Z;
                    m_zoomRectangleMax.Y = m_panZoomStartPoint.Y;
                    m_zoomRectangleMax.Z = m_panZoomStartPoint.Z;
                }
                else
                {
                    m_zoomRectangleMin.Y = m_panZoomStartPoint.Y;
                    m_zoomRectangleMin.Z = m_panZoomStartPoint.Z;
                    m_zoomRectangleMax.Y = coordinate3.Y;
                    m_zoomRectangleMax.Z = coordinate3.Z;
                }
            }
            else if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // Single-axis zooms reuse the face of the last plane zoom. X goes on the XZ face
                // if that was the last plane zoom, otherwise on the XY face. When neither the
                // matching action nor its ray hit is available, the method returns. Only X is
                // taken from the hit; Y and Z span the whole box.
                if (m_lastZoomPlaneAction == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref m_mouseRay, out var coordinate4))
                {
                    rectangleColoringPlaneType = ZoomPlane.XZ;
                }
                else
                {
                    if (m_lastZoomPlaneAction != UserInteractiveDeviceButtonAction3D.ZoomXY || !IntersectXYPlane(ref m_mouseRay, out coordinate4))
                    {
                        return;
                    }

                    rectangleColoringPlaneType = ZoomPlane.XY;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate4.X < 0f - halfWidth)
                    {
                        coordinate4.X = 0f - halfWidth;
                    }

                    if (halfWidth < coordinate4.X)
                    {
                        coordinate4.X = halfWidth;
                    }
                }

                if (m_panZoomStartPoint.X < coordinate4.X)
                {
                    m_zoomRectangleMin.X = m_panZoomStartPoint.X;
                    m_zoomRectangleMax.X = coordinate4.X;
                }
                else
                {
                    m_zoomRectangleMin.X = coordinate4.X;
                    m_zoomRectangleMax.X = m_panZoomStartPoint.X;
                }

                // As in the XZ case, Y is written with the top in the minimum and the bottom in
                // the maximum.
                m_zoomRectangleMin.Y = halfHeight;
                m_zoomRectangleMin.Z = 0f - halfDepth;
                m_zoomRectangleMax.Y = 0f - halfHeight;
                m_zoomRectangleMax.Z = halfDepth;
            }
            else if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // ZoomY works the same way with the XY or YZ face and takes only Y from the hit.
                if (m_lastZoomPlaneAction == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane(ref m_mouseRay, out var coordinate5))
                {
                    rectangleColoringPlaneType = ZoomPlane.XY;
                }
                else
                {
                    if (m_lastZoomPlaneAction != UserInteractiveDeviceButtonAction3D.ZoomYZ || !IntersectYZPlane(ref m_mouseRay, out coordinate5))
                    {
                        return;
                    }

                    rectangleColoringPlaneType = ZoomPlane.YZ;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate5.Y < 0f - halfHeight)
                    {
                        coordinate5.Y = 0f - halfHeight;
                    }

                    if (halfHeight < coordinate5.Y)
                    {
                        coordinate5.Y = halfHeight;
                    }
                }

                if (m_panZoomStartPoint.Y < coordinate5.Y)
                {
                    m_zoomRectangleMin.Y = m_panZoomStartPoint.Y;
                    m_zoomRectangleMax.Y = coordinate5.Y;
                }
                else
                {
                    m_zoomRectangleMin.Y = coordinate5.Y;
                    m_zoomRectangleMax.Y = m_panZoomStartPoint.Y;
                }

                m_zoomRectangleMin.X = 0f - halfWidth;
                m_zoomRectangleMin.Z = 0f - halfDepth;
                m_zoomRectangleMax.X = halfWidth;
                m_zoomRectangleMax.Z = halfDepth;
            }
            else if (m_currentAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // ZoomZ uses the XZ or YZ face and takes only Z from the hit.
                if (m_lastZoomPlaneAction == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref m_mouseRay, out var coordinate6))
                {
                    rectangleColoringPlaneType = ZoomPlane.XZ;
                }
                else
                {
                    if (m_lastZoomPlaneAction != UserInteractiveDeviceButtonAction3D.ZoomYZ || !IntersectYZPlane(ref m_mouseRay, out coordinate6))
                    {
                        return;
                    }

                    rectangleColoringPlaneType = ZoomPlane.YZ;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (coordinate6.Z < 0f - halfDepth)
                    {
                        coordinate6.Z = 0f - halfDepth;
                    }

                    if (halfDepth < coordinate6.Z)
                    {
                        coordinate6.Z = halfDepth;
                    }
                }

                if (m_panZoomStartPoint.Z < coordinate6.Z)
                {
                    m_zoomRectangleMin.Z = m_panZoomStartPoint.Z;
                    m_zoomRectangleMax.Z = coordinate6.Z;
                }
                else
                {
                    m_zoomRectangleMin.Z = coordinate6.Z;
                    m_zoomRectangleMax.Z = m_panZoomStartPoint.Z;
                }

                m_zoomRectangleMin.X = 0f - halfWidth;
                m_zoomRectangleMin.Y = 0f - halfHeight;
                m_zoomRectangleMax.X = halfWidth;
                m_zoomRectangleMax.Y = halfHeight;
            }

            // A right-to-left drag is marked as zoom out only when the options ask for it. Every
            // other drag that gets this far is a zoom in, including right-to-left drags under any
            // option other than Ignore or ZoomOut.
            if (x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
            {
                m_zoomRectangleState = ZoomRectangleState.ZoomOut;
            }
            else
            {
                m_zoomRectangleState = ZoomRectangleState.ZoomIn;
            }

            // Both calls pass the same fill colour, plane type and front-cross flag. Only the edge
            // line style differs: the zoom-in or zoom-out style is used to match the state.
            if (m_zoomRectangleState == ZoomRectangleState.ZoomIn)
            {
                m_chartInt.m_rd.DrawZoomRectangle(ref m_zoomRectangleLines, ref m_zoomRectangleFill, m_zoomRectangleState, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_zoomRectangleMin, m_zoomRectangleMax, m_zoomPanOptions.m_zoomRectangleFillColor.ToRawColor(), (LinePatternInt)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale, (LineAntialiasingInt)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_colorRaw, rectangleColoringPlaneType);
            }
            else
            {
                m_chartInt.m_rd.DrawZoomRectangle(ref m_zoomRectangleLines, ref m_zoomRectangleFill, m_zoomRectangleState, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_zoomRectangleMin, m_zoomRectangleMax, m_zoomPanOptions.m_zoomRectangleFillColor.ToRawColor(), (LinePatternInt)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale, (LineAntialiasingInt)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_colorRaw, rectangleColoringPlaneType);
            }
        }

        /// <summary>
        /// Chooses the XY face of the box (z = -depth/2 or z = +depth/2) whose outward normal
        /// points toward the viewer, and returns where the ray meets its plane. The face at
        /// -depth/2 with normal -Z is tried first. If the angle between the reversed view direction
        /// and that normal exceeds 90 degrees, the face at +depth/2 with normal +Z is used instead.
        /// The result is false when the ray does not meet the plane, for example when it runs
        /// parallel to it.
        /// </summary>
        private bool IntersectXYPlane(ref Ray ray, out Vector3 point)
        {
            Plane plane = new Plane(new Vector3(0f, 0f, (float)(0.0 - m_dimensions.m_dDepth / 2.0)), new Vector3(0f, 0f, -1f));
            double angle = VectorMath.AngleBetween(-m_viewRay.Direction, plane.Normal);
            if (Math.PI / 2.0 < angle)
            {
                plane = new Plane(new Vector3(0f, 0f, (float)(m_dimensions.m_dDepth / 2.0)), new Vector3(0f, 0f, 1f));
            }

            return plane.Intersects(ref ray, out point);
        }

        /// <summary>
        /// Makes the same choice for the XZ faces: the top face at +height/2 with normal +Y is kept
        /// when its normal is within 90 degrees of the reversed view direction, otherwise the
        /// bottom face at -height/2 with normal -Y is used.
        /// </summary>
        private bool IntersectXZPlane(ref Ray ray, out Vector3 point)
        {
            Plane plane = new Plane(new Vector3(0f, (float)(m_dimensions.m_dHeight / 2.0), 0f), new Vector3(0f, 1f, 0f));
            double angle = VectorMath.AngleBetween(-m_viewRay.Direction, plane.Normal);
            if (Math.PI / 2.0 < angle)
            {
                plane = new Plane(new Vector3(0f, (float)(0.0 - m_dimensions.m_dHeight / 2.0), 0f), new Vector3(0f, -1f, 0f));
            }

            return plane.Intersects(ref ray, out point);
        }
    }
}
