/*
 * Handles mouse wheel and drag panning in the 3D view, keeps owner links and item counts of child
 * nodes current, and lays out the 3D legend box. WheelScrolled first tries an axis wheel action
 * using a pick ray built from the stored mouse coordinate. If no axis takes the event, it falls
 * back to the base view or to the active moused object. MouseWheelPanOnAxis and
 * MouseWheelZoomOnAxis change axis ranges while m_iBeginEndUpdateCount is raised.
 * StartPanningOrZooming saves primary axis ranges that HandleView3DPan then offsets on each drag
 * step, so it must run first. SetSubNodeOwners and UpdateViewItemCount share the stored mesh,
 * volume and rectangle counts, and CalculateLegendBoxRenderingSpecs uses UpdateViewItemCount to
 * decide whether to free legend icon data.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
    	/// Mouse wheel has been scrolled.
        /// </summary>
        /// <param name="eventArguments">Event arguments.</param>
        /// <param name="chart">LanneRen control.</param>
        /// <returns>Was the rendering required.</returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // A null chart means nothing is handled, so the wheel event is reported as not needing
            // rendering.
            if (chart == null)
                return false;

            // This is captured before any handling, so the flag later passed to the active
            // component reflects whether the pointer was off the graph when the wheel turned.
            bool bAllOutsideBoundingBox = (m_bUserInteractiveDeviceIsOverGraph == false);

            // Axis wheel actions are tried first. When the action is None, or the pointer is not
            // over an axis wheel area, control falls through to the base view and component
            // handling below.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // The position comes from the m_chart field, not from the chart parameter, and is
                // truncated to whole pixels before the pick ray is built.
                ElvaRo.RenderingDefinitions.Double2 coord = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int mouseX = (int)coord.X;
                int mouseY = (int)coord.Y;

                // The ray is stored in m_pickRay, so any later code that reads that field sees the
                // ray for this wheel position.
                m_pickRay = this.ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(mouseX, mouseY));
                UserInteractiveObject nearestObject = this.DetectNearestObjectAtMousePosition(eventArguments, m_pickRay) as UserInteractiveObject;

                // Only an axis can take an axis wheel action; any other nearest object, or none at
                // all, skips this whole block.
                if (nearestObject != null && nearestObject is Axis3DBase)
                {
                    Axis3DBase axisBase = nearestObject as Axis3DBase;
                    float coordW = 0;
                    // The wheel acts on the axis only when the ray hits its wheel area. coordW
                    // receives a coordinate, but the zoom branches get the position again with
                    // CoordWOnRay and the pan branches use none.
                    if (axisBase.IsMouseOverWheelArea(m_pickRay, out coordW) == true)
                    {
                        // A positive Delta counts as zoom in, and a zero or negative Delta as zoom
                        // out; the pan branches use the same flag to pick their direction.
                        bool bZoomIn = 0 < eventArguments.Delta;

                        // Pan moves only the axis under the pointer. Each handled branch records
                        // that axis as the moused object and returns true, so the base view and
                        // the active component never see this wheel event.
                        if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                        {
                            this.MouseWheelPanOnAxis(bZoomIn, axisBase);
                            m_mousedObject.Item = axisBase;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                        {
                            // PanAll moves both the primary and the secondary axis of the same
                            // dimension as the axis under the pointer; the dimension is chosen by
                            // the axis's concrete type, and any other type pans nothing but still
                            // counts as handled.
                            if (axisBase is AxisX3D)
                            {
                                this.MouseWheelPanOnAxis(bZoomIn, m_XAxisPrimary3D);
                                this.MouseWheelPanOnAxis(bZoomIn, m_XAxisSecondary3D);
                            }
                            else if (axisBase is AxisY3D)
                            {
                                this.MouseWheelPanOnAxis(bZoomIn, m_YAxisPrimary3D);
                                this.MouseWheelPanOnAxis(bZoomIn, m_YAxisSecondary3D);
                            }
                            else if (axisBase is AxisZ3D)
                            {
                                this.MouseWheelPanOnAxis(bZoomIn, m_ZAxisPrimary3D);
                                this.MouseWheelPanOnAxis(bZoomIn, m_ZAxisSecondary3D);
                            }
                            m_mousedObject.Item = axisBase;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                        {
                            // The zoom center is the coordinate where the pick ray meets this
                            // axis, recomputed here from m_pickRay.
                            this.MouseWheelZoomOnAxis(bZoomIn, axisBase, axisBase.CoordWOnRay(m_pickRay));
                            m_mousedObject.Item = axisBase;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                        {
                            // The center is taken once from the axis under the pointer and reused
                            // for both paired axes, so they zoom around the same coordinate.
                            float centerCoord = axisBase.CoordWOnRay(m_pickRay);

                            if (axisBase is AxisX3D)
                            {
                                this.MouseWheelZoomOnAxis(bZoomIn, m_XAxisPrimary3D, centerCoord);
                                this.MouseWheelZoomOnAxis(bZoomIn, m_XAxisSecondary3D, centerCoord);
                            }
                            else if (axisBase is AxisY3D)
                            {
                                this.MouseWheelZoomOnAxis(bZoomIn, m_YAxisPrimary3D, centerCoord);
                                this.MouseWheelZoomOnAxis(bZoomIn, m_YAxisSecondary3D, centerCoord);
                            }
                            else if (axisBase is AxisZ3D)
                            {
                                this.MouseWheelZoomOnAxis(bZoomIn, m_ZAxisPrimary3D, centerCoord);
                                this.MouseWheelZoomOnAxis(bZoomIn, m_ZAxisSecondary3D, centerCoord);
                            }
                            m_mousedObject.Item = axisBase;
                            return true;
                        }
                    }
                }
            }

            // With no active moused object the base view gets the wheel first; if it handles the
            // wheel, the event stops here.
            if (m_activeMousedObject == null)
            {
                if (true == base.WheelScrolled(eventArguments, chart))
                    return true;
            }

            // Handle inside component
            if (m_bRotatingCamera == false && m_activeMousedObject != null)
            {
                // Reached only when the camera is not rotating and an active moused object exists;
                // a rotating camera skips straight to returning false.
                UserInteractiveObject component = m_activeMousedObject;

                // The component counts as engaged when its interaction state is anything other
                // than Idle or IdleOver.
                bool bIsOverState = (component.m_interactionState != UserInteractiveObject.InteractionState.IdleOver &&
                                     component.m_interactionState != UserInteractiveObject.InteractionState.Idle);

                // A selected 3D annotation counts as engaged even when its state is idle.
                if (component is Annotation3D)
                    bIsOverState |= (component as Annotation3D).m_bSelected; // Prevent other objects than this Annotation to handle wheel scroll

                if (bIsOverState == true)
                {
                    // Try to connect to object under mouse
                    component.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, Common.InternalEnums.PositionOverStatus.Unknown, false, bAllOutsideBoundingBox, false);

                    // If the component is still not Idle after handling the wheel, it keeps the
                    // event. It becomes the moused object unless another one was already set, and
                    // the method reports that rendering is needed.
                    if (component.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (m_mousedObject.Item == null)
                            m_mousedObject.Item = component;

                        return true;
                    }
                }
                else
                {
                    // An active component that is not engaged lets the base view handle the wheel
                    // instead.
                    if (true == base.WheelScrolled(eventArguments, chart))
                        return true;
                }
            }

            // false means no handler took the wheel event and no rendering was requested.
            return false;
        }

        /// <summary>
        /// Shifts the axis range by one hundredth of its span without changing the span. Example:
        /// minimum 0 and maximum 200 give a span of 200; zoomIn makes newStart -2 and the range -2
        /// to 198, otherwise the range becomes 2 to 202. Axes with user interaction or mouse
        /// scrolling turned off are left unchanged.
        /// </summary>
        private void MouseWheelPanOnAxis(bool zoomIn, Axis3DBase axis)
        {
            if (axis.m_bUserInteraction == false || axis.m_bAllowMouseScrolling == false)
                return;

            int iSign = zoomIn ? -1 : 1;
            double oldStart = axis.m_dMinimum;
            double oldEnd = axis.m_dMaximum;
            double currentRange = axis.m_dMaximum - axis.m_dMinimum;
            double newStart = axis.m_dMinimum + iSign * currentRange / 100.0;
            // The update counter is raised under the rendering state lock before the range changes
            // and lowered under the same lock afterwards, so the increment and decrement stay
            // paired around both axis calls.
            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount++;
            axis.SetRange(newStart, newStart + currentRange);
            // The axis gets the range from before the shift, so it can compare it with the new
            // range just set.
            axis.CheckAndRestoreAxisRangeOnPan(oldStart, oldEnd);
            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount--;
        }

        /// <summary>
        /// Scales the axis span by m_dZoomFactor around centerCoord, dividing the span on zoom in
        /// and multiplying it on zoom out. Axes with user interaction or mouse scaling turned off
        /// are untouched. The axis length comes from the view dimension that matches the axis:
        /// width for X, height for Y, and depth for any other dimension.
        /// </summary>
        private void MouseWheelZoomOnAxis(bool zoomIn, Axis3DBase axis, double centerCoord)
        {
            if (axis.m_bUserInteraction == false || axis.m_bAllowMouseScaling == false)
                return;

            double dZoomFactor = m_zoomPanOptions.m_dZoomFactor;

            // Pixels
            double dAxisLength = 0;
            if (axis.m_dimension == AxisDimension3D.X)
                dAxisLength = this.m_dimensions.m_dWidth;
            else if (axis.m_dimension == AxisDimension3D.Y)
                dAxisLength = this.m_dimensions.m_dHeight;
            else
                dAxisLength = this.m_dimensions.m_dDepth;

            // dAxisCenter is half the length. Its offset from centerCoord, divided by the length,
            // gives dCenterRateLinear, which sets how the new span is split on either side of the
            // center.
            double dAxisCenter = dAxisLength / 2.0;

            // Units
            double startValue = 0.0;
            double endValue = 0.0;

            if (axis.m_scaleType == ScaleType.Linear)
            {
                double dDiffPitch = dAxisCenter - centerCoord;
                double dCenterRateLinear = dDiffPitch / dAxisLength;
                double dValueRange = (axis.m_dMaximum - axis.m_dMinimum);

                // Example: a span of 100 and a zoom factor of 2 give a new span of 50 on zoom in
                // and 200 on zoom out.
                double dNewValueRange = (zoomIn) ? (dValueRange / dZoomFactor) : (dValueRange * dZoomFactor);
                double dCenterValue = axis.CoordWToValue(centerCoord, dAxisLength);
                // Example: length 100 and centerCoord 75 give dDiffPitch -25 and a rate of -0.25.
                // With a new span of 50 and a center value of 75, start is 75 - 62.5 = 12.5 and
                // end is 75 - 12.5 = 62.5. End minus start equals the new span; a reversed axis
                // mirrors both terms, so start lies above end by that span.
                if (axis.m_bReversed == false)
                {
                    startValue = dCenterValue - (dNewValueRange * (1 - dCenterRateLinear));
                    endValue = dCenterValue + (dNewValueRange * dCenterRateLinear);
                }
                else
                {
                    startValue = dCenterValue + (dNewValueRange * (1 - dCenterRateLinear));
                    endValue = dCenterValue - (dNewValueRange * dCenterRateLinear);
                }

                lock (m_chart.m_renderingStateLock)
                    m_chart.m_iBeginEndUpdateCount += 1;

                // SetRange runs while the update counter is raised, the same as in the pan helper.
                axis.SetRange(startValue, endValue);

                lock (m_chart.m_renderingStateLock)
                    m_chart.m_iBeginEndUpdateCount -= 1;
            }
            else
            {
                // This branch works in coordinates instead of values. The new coordinate span is
                // the axis length times 1/factor or times factor, placed around centerCoord with
                // the same rate, and then both ends are converted to values.
                double dDiffPitch = dAxisCenter - centerCoord;
                double dCenterRateLinear = dDiffPitch / dAxisLength;

                double dCoeff = (zoomIn) ? 1 / dZoomFactor : dZoomFactor;
                double dNewPixelRange = dAxisLength * dCoeff;

                // Example: length 100, centerCoord 75 (rate -0.25) and zoom in by 2 give a
                // coordinate span of 50, a start of 75 - 1.25 * 50 = 12.5 and an end of 62.5,
                // before conversion to values.
                double dPixelStart = centerCoord - ((1.0 - dCenterRateLinear) * dNewPixelRange);
                double dPixelEnd = dPixelStart + dNewPixelRange;

                startValue = axis.CoordWToValue(dPixelStart, dAxisLength);
                endValue = axis.CoordWToValue(dPixelEnd, dAxisLength);

                lock (m_chart.m_renderingStateLock)
                    m_chart.m_iBeginEndUpdateCount += 1;

                // A reversed axis gets the converted ends swapped, so the value from the higher
                // coordinate is passed first.
                if (axis.m_bReversed == false)
                    axis.SetRange(startValue, endValue);
                else
                    axis.SetRange(endValue, startValue);

                lock (m_chart.m_renderingStateLock)
                    m_chart.m_iBeginEndUpdateCount -= 1;
            }
        }

        /// <summary>
        /// Runs after deserialization to rebuild state that deserialization leaves unset. It
        /// creates fresh wall lists, clears the zoom box style and the single-axis zoom plane,
        /// resets the corner and zoom points, and builds a new frame box object from m_frameBoxInt.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listWallsSorted       = new List<WallBase>();
            m_listWalls             = new List<WallBase>();
            m_eZoomBoxStyle         = ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;
            m_v3FrontTopLeft        = new SharpDX.Vector3();
            m_v3BackBottomRight     = new SharpDX.Vector3();
            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
            // Each coordinate starts at Double.MinValue rather than zero.
            m_movePointLast         = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
            m_valueZoomStart        = new PointDouble3D();
            m_valueZoomEnd          = new PointDouble3D();
            m_frameBoxObject        = new FrameBoxObject(this, m_frameBoxInt);

            // m_listWalls is filled in the order bottom, top, left, right, back, front;
            // m_listWallsSorted is left empty here.
            m_listWalls.Add(m_wallBottom);
            m_listWalls.Add(m_wallTop);
            m_listWalls.Add(m_wallLeft);
            m_listWalls.Add(m_wallRight);
            m_listWalls.Add(m_wallBack);
            m_listWalls.Add(m_wallFront);

            // Assign subnode owners
            m_wallBottom.SetSubNodeOwners(this);
            m_wallTop.SetSubNodeOwners(this);
            m_wallLeft.SetSubNodeOwners(this);
            m_wallRight.SetSubNodeOwners(this);
            m_wallFront.SetSubNodeOwners(this);
            m_wallBack.SetSubNodeOwners(this);
        }

        /// <summary>
        /// Assign recursively SubNode owners
        /// </summary>
        /// <param name="ownerNode"></param>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // Every child is visited even after one reports a change, because each step uses |=
            // rather than a short-circuit. The result is true if the base call, any child, or any
            // count change reported something new.
            bool bNew = base.SetSubNodeOwners(ownerNode);

            if (m_zoomPanOptions != null)
                bNew |= m_zoomPanOptions.SetSubNodeOwners(this);

            // Each axis and wall is skipped when null; every non-null one gets this view as its
            // owner.
            if (m_XAxisPrimary3D != null) bNew |= m_XAxisPrimary3D.SetSubNodeOwners(this);
            if (m_XAxisSecondary3D != null) bNew |= m_XAxisSecondary3D.SetSubNodeOwners(this);
            if (m_YAxisPrimary3D != null) bNew |= m_YAxisPrimary3D.SetSubNodeOwners(this);
            if (m_YAxisSecondary3D != null) bNew |= m_YAxisSecondary3D.SetSubNodeOwners(this);
            if (m_ZAxisPrimary3D != null) bNew |= m_ZAxisPrimary3D.SetSubNodeOwners(this);
            if (m_ZAxisSecondary3D != null) bNew |= m_ZAxisSecondary3D.SetSubNodeOwners(this);

            if (m_wallBottom != null) bNew |= m_wallBottom.SetSubNodeOwners(this);
            if (m_wallTop != null) bNew |= m_wallTop.SetSubNodeOwners(this);
            if (m_wallLeft != null) bNew |= m_wallLeft.SetSubNodeOwners(this);
            if (m_wallRight != null) bNew |= m_wallRight.SetSubNodeOwners(this);
            if (m_wallFront != null) bNew |= m_wallFront.SetSubNodeOwners(this);
            if (m_wallBack != null) bNew |= m_wallBack.SetSubNodeOwners(this);

            if (m_frameBoxObject != null) bNew |= m_frameBoxObject.SetSubNodeOwners(this);

            // The series list is kept for the series count comparison at the end of the method.
            List<SeriesBase3D> listSeries3D = this.GetAll3DSeries();
            foreach (Series3D.SeriesBase3D series in listSeries3D)
                bNew |= series.SetSubNodeOwners(this);

            // A change in the mesh model count, including the list becoming null (counted as 0),
            // marks the result as new and stores the count. UpdateViewItemCount reads and writes
            // the same field, so only whichever of the two runs first after a change sees that
            // change.
            int count = (m_listMeshModels != null) ? m_listMeshModels.Count : 0;
            if (m_iMeshModelCount != count)
            {
                bNew = true;
                m_iMeshModelCount = count;
            }
            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels ?? EmptyList<MeshModel>.Value)
                {
                    if (meshModel != null)
                        bNew |= meshModel.SetSubNodeOwners(this);
                }
            }

            // Volume models follow the same count rule as mesh models and share their field with
            // UpdateViewItemCount in the same way.
            count = (m_listVolumeModels != null) ? m_listVolumeModels.Count : 0;
            if (m_iVolumeModelCount != count)
            {
                bNew = true;
                m_iVolumeModelCount = count;
            }
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in m_listVolumeModels ?? EmptyList<VolumeModel>.Value)
                {
                    if (volumeModel != null)
                        bNew |= volumeModel.SetSubNodeOwners(this);
                }
            }

            // Rectangles follow the same count rule. Annotations, polygons and the legend box
            // below only pass on ownership, without a count check.
            count = (m_listRectangles != null) ? m_listRectangles.Count : 0;
            if (m_iRectanglesCount != count)
            {
                bNew = true;
                m_iRectanglesCount = count;
            }
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in m_listRectangles ?? EmptyList<Rectangle3D>.Value)
                {
                    if (rectangle != null)
                        bNew |= rectangle.SetSubNodeOwners(this);
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation in m_listAnnotations ?? EmptyList<Annotation3D>.Value)
                {
                    if (annotation != null)
                        bNew |= annotation.SetSubNodeOwners(this);
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons ?? EmptyList<Polygon3D>.Value)
                {
                    if (polygon != null)
                        bNew |= polygon.SetSubNodeOwners(this);
                }
            }

            if (m_legendBox3D != null)
                bNew |= m_legendBox3D.SetSubNodeOwners(this);

            // Check for changes in Series collection
            int iPreviousPlotCountNew = listSeries3D.Count;
            // Example: a stored count of 3 and 4 series now runs this block once, frees visible
            // legend box icon data and all series draw data, and stores 4, so the next call with 4
            // series skips it.
            if (iPreviousPlotCountNew != this.m_listPreviousSeriesCount)
            {
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible == true)
                {
                    this.FreeAllLegendBoxIconData();
                    this.PendingFreeLegendBoxIconData(); // Free for next rendering
                }
                this.FreeAllSeriesDrawData(false);
                m_listPreviousSeriesCount = iPreviousPlotCountNew;
            }

            return bNew;
        }


        /// <summary>
        /// Compares each stored item count with its list's current size, counting a null list as 0,
        /// and stores the new size. Returns true if any count changed. Example: bar series stored
        /// as 2 and now 3 returns true and stores 3, so an immediate second call returns false.
        /// Lights are counted too.
        /// </summary>
        internal bool UpdateViewItemCount()
        {
            bool needsLegendUpdate = false;
            if (m_iBarSeriesCount != ((m_listBarSeries3D != null) ? m_listBarSeries3D.Count : 0))
            {
                needsLegendUpdate = true;
                m_iBarSeriesCount = (m_listBarSeries3D != null) ? m_listBarSeries3D.Count : 0;
            }

            var numberOfSeries = (m_listPointLineSeries3D != null) ? m_listPointLineSeries3D.Count : 0;
            if (m_iPointLineSeriesCount != numberOfSeries)
            {
                needsLegendUpdate = true;
                m_iPointLineSeriesCount = numberOfSeries;
            }

            var anotherNumberOfSeries = (m_listSurfaceGridSeries3D == null) ? 0 : m_listSurfaceGridSeries3D.Count;
            if (m_iSurfaceGridSeriesCount != anotherNumberOfSeries)
            {
                needsLegendUpdate = true;
                m_iSurfaceGridSeriesCount = anotherNumberOfSeries;
            }

            anotherNumberOfSeries = (m_listSurfaceMeshSeries3D == null) ? 0 : m_listSurfaceMeshSeries3D.Count;
            if (m_iSurfaceMeshSeriesCount != anotherNumberOfSeries)
            {
                needsLegendUpdate = true;
                m_iSurfaceMeshSeriesCount = anotherNumberOfSeries;
            }

            anotherNumberOfSeries = (m_listWaterfallSeries3D == null) ? 0 : m_listWaterfallSeries3D.Count;
            if (m_iWaterfallSeriesCount != anotherNumberOfSeries)
            {
                needsLegendUpdate = true;
                m_iWaterfallSeriesCount = anotherNumberOfSeries;
            }

            var annotationCount = (m_listAnnotations == null) ? 0 : m_listAnnotations.Count;
            if (m_iAnnotationCount != annotationCount)
            {
                needsLegendUpdate = true;
                m_iAnnotationCount = annotationCount;
            }

            // The mesh, volume and rectangle counts share their fields with SetSubNodeOwners, so a
            // change that method already stored is not reported again here.
            int meshCount = (m_listMeshModels != null) ? m_listMeshModels.Count : 0;
            if (m_iMeshModelCount != meshCount)
            {
                needsLegendUpdate = true;
                m_iMeshModelCount = meshCount;
            }

            int volumeCount = (m_listVolumeModels != null) ? m_listVolumeModels.Count : 0;
            if (m_iVolumeModelCount != volumeCount)
            {
                needsLegendUpdate = true;
                m_iVolumeModelCount = volumeCount;
            }

            int rectangleCount = (m_listRectangles != null) ? m_listRectangles.Count : 0;
            if (m_iRectanglesCount != rectangleCount)
            {
                needsLegendUpdate = true;
                m_iRectanglesCount = rectangleCount;
            }

            int lightsCount = (m_listLights != null) ? m_listLights.Count : 0;
            if (m_iLightsCount != lightsCount)
            {
                needsLegendUpdate = true;
                m_iLightsCount = lightsCount;
            }

            return needsLegendUpdate;
        }

        /// <summary>
        /// The switch reads m_mouseButtonAction as it stands after the base call, not the
        /// panningType argument. The ranges saved here are the fixed origin that HandleView3DPan
        /// adds each shift to, so every drag step is measured from the start of the drag rather
        /// than accumulated.
        /// </summary>
        internal override void StartPanningOrZooming(int iMouseX, int iMouseY, UserInteractiveDeviceButtonAction3D panningType)
        {
            base.StartPanningOrZooming(iMouseX, iMouseY, panningType);

            switch (m_mouseButtonAction)
            {
                // Pan and PanPrimaryXZ save the primary X range as A and the primary Z range as B.
                case UserInteractiveDeviceButtonAction3D.Pan:
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;
                // PanPrimaryXY saves X as A and Y as B.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
                    break;
                // PanPrimaryYZ saves Y as A and Z as B. Any other action leaves all four saved
                // values unchanged.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;
            }
        }

        /// <summary>
        /// Applies one drag step. mouseX and mouseY are not read. The plane cases use m_pickRay as
        /// it stands and the start intersection m_zoomPointIntersectStartW, and derive every new
        /// range from the values saved by StartPanningOrZooming. The zoom box style is set to None
        /// before any case runs.
        /// </summary>
        internal override void HandleView3DPan(SharpDX.Vector3 vPanShift, int mouseX, int mouseY)
        {
            m_eZoomBoxStyle = ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;

            switch (m_mouseButtonAction)
            {
                // Plain Pan moves only the camera target, from where it was at drag start by
                // vPanShift; axis ranges stay as they are.
                case UserInteractiveDeviceButtonAction3D.Pan:
                    // Move target by the amount
                    SharpDX.Vector3 vNewTarget = m_vPanZoomStartCamTarget + vPanShift;
                    m_camera.m_target.SetValues(vNewTarget.X, vNewTarget.Y, vNewTarget.Z);
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    // When the ray misses the XZ plane, nothing changes for this step.
                    SharpDX.Vector3 vPointXZ;
                    if (GetXZPlaneIntersectPoint(ref m_pickRay, out vPointXZ) == true)
                    {
                        // Update A axis
                        if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            // Linear case: the value under the drag start point minus the value
                            // under the current point is added to both saved ends. Example: a
                            // start point mapping to 40, a current point mapping to 45 and a saved
                            // range of 0 to 100 give a shift of -5 and a range of -5 to 95.
                            double dStartValue = m_XAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                            double dEndValue = m_XAxisPrimary3D.CoordWToValue(vPointXZ.X, m_dimensions.m_dWidth);
                            double dShift = dStartValue - dEndValue;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dShift, m_rangePanOrZoomStartAMax + dShift);
                        }
                        else
                        {
                            // Other scale types shift in coordinates. Each saved end is turned
                            // into a coordinate, moved by the X part of vPanShift, and turned back
                            // into a value.
                            double dAxisLength = m_dimensions.m_dWidth;
                            double startValue = m_XAxisPrimary3D.CoordWToValue(m_XAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMin, dAxisLength) + vPanShift.X, dAxisLength);
                            double endValue = m_XAxisPrimary3D.CoordWToValue(m_XAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMax, dAxisLength) + vPanShift.X, dAxisLength);
                            // An infinite start, or one below m_dZeroLogClamp, becomes
                            // m_dZeroLogClamp. An infinite end becomes double.MaxValue, so
                            // SetRange always receives finite ends.
                            if (double.IsInfinity(startValue) || startValue < m_XAxisPrimary3D.m_dZeroLogClamp) startValue = m_XAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_XAxisPrimary3D.SetRange(startValue, endValue);
                        }

                        // Update B axis
                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            // The Z axis follows the same rules, using depth and the Z parts of
                            // the intersection point and shift.
                            double dStartValue = m_ZAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                            double dEndValue = m_ZAxisPrimary3D.CoordWToValue(vPointXZ.Z, m_dimensions.m_dDepth);
                            double dShift = dStartValue - dEndValue;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dShift, m_rangePanOrZoomStartBMax + dShift);
                        }
                        else
                        {
                            double dAxisLength = m_dimensions.m_dDepth;
                            double startValue = m_ZAxisPrimary3D.CoordWToValue(m_ZAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMin, dAxisLength) + vPanShift.Z, dAxisLength);
                            double endValue = m_ZAxisPrimary3D.CoordWToValue(m_ZAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMax, dAxisLength) + vPanShift.Z, dAxisLength);
                            if (double.IsInfinity(startValue) || startValue < m_ZAxisPrimary3D.m_dZeroLogClamp) startValue = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_ZAxisPrimary3D.SetRange(startValue, endValue);
                        }
                    }
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    SharpDX.Vector3 vPointXY;
                    // PanPrimaryXY intersects the XY plane. X is the A axis and uses width; Y is
                    // the B axis and uses height.
                    if (GetXYPlaneIntersectPoint(ref m_pickRay, out vPointXY) == true)
                    {
                        // Update A axis
                        if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dStartValue = m_XAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                            double dEndValue = m_XAxisPrimary3D.CoordWToValue(vPointXY.X, m_dimensions.m_dWidth);
                            double dShift = dStartValue - dEndValue;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dShift, m_rangePanOrZoomStartAMax + dShift);
                        }
                        else
                        {
                            double dAxisLength = m_dimensions.m_dWidth;
                            double startValue = m_XAxisPrimary3D.CoordWToValue(m_XAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMin, dAxisLength) + vPanShift.X, dAxisLength);
                            double endValue = m_XAxisPrimary3D.CoordWToValue(m_XAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMax, dAxisLength) + vPanShift.X, dAxisLength);
                            if (double.IsInfinity(startValue) || startValue < m_XAxisPrimary3D.m_dZeroLogClamp) startValue = m_XAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_XAxisPrimary3D.SetRange(startValue, endValue);
                        }

                        // Update B axis
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            // Y uses height and the Y parts of the intersection point and shift,
                            // with the same clamping in the other branch.
                            double dStartValue = m_YAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dEndValue = m_YAxisPrimary3D.CoordWToValue(vPointXY.Y, m_dimensions.m_dHeight);
                            double dShift = dStartValue - dEndValue;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dShift, m_rangePanOrZoomStartBMax + dShift);
                        }
                        else
                        {
                            double dAxisLength = m_dimensions.m_dHeight;
                            double startValue = m_YAxisPrimary3D.CoordWToValue(m_YAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMin, dAxisLength) + vPanShift.Y, dAxisLength);
                            double endValue = m_YAxisPrimary3D.CoordWToValue(m_YAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMax, dAxisLength) + vPanShift.Y, dAxisLength);
                            if (double.IsInfinity(startValue) || startValue < m_YAxisPrimary3D.m_dZeroLogClamp) startValue = m_YAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_YAxisPrimary3D.SetRange(startValue, endValue);
                        }
                    }
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    SharpDX.Vector3 vPointYZ;
                    // PanPrimaryYZ intersects the YZ plane. Y is the A axis and uses height; Z is
                    // the B axis and uses depth.
                    if (GetYZPlaneIntersectPoint(ref m_pickRay, out vPointYZ) == true)
                    {
                        // Update A axis
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dStartValue = m_YAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dEndValue = m_YAxisPrimary3D.CoordWToValue(vPointYZ.Y, m_dimensions.m_dHeight);
                            double dShift = dStartValue - dEndValue;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dShift, m_rangePanOrZoomStartAMax + dShift);
                        }
                        else
                        {
                            double dAxisLength = m_dimensions.m_dHeight;
                            double startValue = m_YAxisPrimary3D.CoordWToValue(m_YAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMin, dAxisLength) + vPanShift.Y, dAxisLength);
                            double endValue = m_YAxisPrimary3D.CoordWToValue(m_YAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartAMax, dAxisLength) + vPanShift.Y, dAxisLength);
                            if (double.IsInfinity(startValue) || startValue < m_YAxisPrimary3D.m_dZeroLogClamp) startValue = m_YAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_YAxisPrimary3D.SetRange(startValue, endValue);
                        }

                        // Update B axis
                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dStartValue = m_ZAxisPrimary3D.CoordWToValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                            double dEndValue = m_ZAxisPrimary3D.CoordWToValue(vPointYZ.Z, m_dimensions.m_dDepth);
                            double dShift = dStartValue - dEndValue;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dShift, m_rangePanOrZoomStartBMax + dShift);
                        }
                        else
                        {
                            double dAxisLength = m_dimensions.m_dDepth;
                            double startValue = m_ZAxisPrimary3D.CoordWToValue(m_ZAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMin, dAxisLength) + vPanShift.Z, dAxisLength);
                            double endValue = m_ZAxisPrimary3D.CoordWToValue(m_ZAxisPrimary3D.ValueToCoordW(m_rangePanOrZoomStartBMax, dAxisLength) + vPanShift.Z, dAxisLength);
                            if (double.IsInfinity(startValue) || startValue < m_ZAxisPrimary3D.m_dZeroLogClamp) startValue = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(endValue)) endValue = double.MaxValue;
                            m_ZAxisPrimary3D.SetRange(startValue, endValue);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lays out the legend box for the 3D series. Returns null when the owner is not a chart.
        /// Uses the shared legend helpers (LegendBoxLayoutCalculator, ViewBase,
        /// LightningChart.UpdateSeriesItemSizeOnLegendBox3D).
        /// </summary>
        internal LegendBox3DRenderingSpecs CalculateLegendBoxRenderingSpecs(float dpiCoeff, LightningChart.delegateMeasureString measureString)
        {
            // Only an owner that is a LightningChart gets specs; any other owner yields null.
            LightningChart chart = m_owner as LightningChart;

            if (chart == null)
            {
                return null;
            }

            List<SeriesBase3D> listSeries = GetAll3DSeries();

            int nMaxSeriesTitleLength = 0;

            // surfaceSeriesUniformEntries ends true when every series shown in the legend is a
            // surface series, and also when none is shown. bIncludeEntries ends true when at least
            // one series is shown.
            bool surfaceSeriesUniformEntries = true;
            bool bIncludeEntries = false;

            foreach (SeriesBase3D series in listSeries)
            {
                if (!series.m_bShowInLegendBox)
                {
                    continue;
                }

                bIncludeEntries = true;

                if (!(series is SurfaceSeries3DBase))
                {
                    surfaceSeriesUniformEntries = false;
                }
            }

            if (bIncludeEntries)
            {
                // The title height is measured only when at least one series is shown.
                // Otherwise it stays 0.
                int nMaxLegendSeriesTitleLength = LegendBoxRenderingSpecsBase.TextHeight(m_legendBox3D.m_fontSeriesTitle, measureString);
                if (nMaxSeriesTitleLength < nMaxLegendSeriesTitleLength)
                {
                    nMaxSeriesTitleLength = nMaxLegendSeriesTitleLength;
                }
            }

            LegendBox3DRenderingSpecs lrs = new LegendBox3DRenderingSpecs(m_legendBox3D, measureString, dpiCoeff, nMaxSeriesTitleLength);
            // The flag is copied into the specs before the surface measuring below, which reads
            // it.
            lrs.bHasOnlySurfaceSeries = surfaceSeriesUniformEntries;

            LegendBox3D legendBox = m_legendBox3D;

            // A category heading needs a row as tall as the category font.
            if (legendBox.m_enumCategorization != LegendBox3DCategorization.None)
            {
                lrs.iRowH = Math.Max(lrs.iRowH, LegendBoxRenderingSpecsBase.TextHeight(lrs.fontCategory, measureString));
            }

            int nMaxSurfaceTitleLength = 0;
            int nMaxSurfaceRangeAnnouncementLength = 0;
            int nMaxSurfacePrefixLength = 0;
            int nMaxSurfaceSuffixLength = 0;
            int nMaxSurfaceUnitsLength = 0;
            int nMaxSurfaceExponentLength = 0;

            // The scale border width is doubled once here and passed in that form to both surface
            // layout helpers.
            int nScaleBorderWidth = legendBox.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;

            bool surfaceApplyOwnStyles = false;

            List<SurfaceSeries3DBase> listSurfaceSeries3D = GetAll3DSurfaceSeries();
            // Surface scales show only when a surface series exists and the scale is visible. This
            // flag chooses between full scale measuring and the title line count in the loop
            // below.
            lrs.bShowSurfaceScales = (0 < listSurfaceSeries3D.Count && legendBox.m_legendBoxSurfaceScale.m_bVisible);

            foreach (SurfaceSeries3DBase surfaceSeries in listSurfaceSeries3D)
            {
                // Surface series that are hidden from the legend, or that have no Y axis, add
                // nothing to the scale layout.
                if (!surfaceSeries.m_bShowInLegendBox || surfaceSeries.m_yAxis == null)
                {
                    continue;
                }

                BorderedFilledTitle title = surfaceSeries.m_title;
                ValueRangePalette palette = surfaceSeries.m_palette;
                string suffix = "";
                if (surfaceSeries.m_yAxis.m_units != null)
                {
                    suffix = surfaceSeries.m_yAxis.m_units.m_strTitleText;
                }

                if (lrs.bShowSurfaceScales)
                {
                    // The sizes are passed by ref, so they carry over from one surface series to
                    // the next and are combined across all shown ones.
                    LegendBoxLayoutCalculator.CalculateLegendBoxItemSizesForIntensityAndPersistence(legendBox, legendBox.m_legendBoxSurfaceScale, lrs.bHasOnlySurfaceSeries,
                        legendBox.m_layout, 4, lrs.fontSeriesTitle, lrs.fontUnitsText, lrs.fontValueText, nScaleBorderWidth, surfaceSeries, palette, title, suffix,
                        measureString,
                        ref lrs.iTitleBoxMinWidth, ref lrs.iTitleBoxMinHeight,
                        ref lrs.iUnitBoxMinWidth, ref lrs.iUnitBoxMinHeight,
                        ref nMaxSurfaceTitleLength, ref nMaxSurfaceRangeAnnouncementLength, ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength,
                        ref nMaxSurfaceUnitsLength, ref nMaxSurfaceExponentLength,
                        ref lrs.fSeriesLBWidth, ref lrs.iSeriesLBHeight, ref lrs.iTitleRowMaxCount);

                    // The styles flag is sticky. It stays set once any palette has visible labels.
                    surfaceApplyOwnStyles |= LegendBoxLayoutCalculator.VisibleLabelsOnPalette(palette);
                }
                else
                {
                    // Without the scale, only the line count of the title matters. For example,
                    // "A\nB" counts as 2 lines.
                    string[] titleLines = title.m_strTitleText.Split('\n');
                    if (lrs.iTitleRowMaxCount < titleLines.Length)
                    {
                        lrs.iTitleRowMaxCount = titleLines.Length;
                    }
                }
            }

            // Offsets are computed once from the combined sizes, and only when surface scales are
            // shown.
            if (lrs.bShowSurfaceScales)
            {
                LegendBoxLayoutCalculator.CalculateLegendBoxOffsetForTitleScaleAndLabels(legendBox, legendBox.m_legendBoxSurfaceScale,
                    lrs.iTitleBoxMinWidth, lrs.iTitleBoxMinHeight, lrs.iUnitBoxMinWidth, lrs.iUnitBoxMinHeight,
                    nMaxSurfaceTitleLength, nMaxSurfaceRangeAnnouncementLength, nMaxSurfacePrefixLength, nMaxSurfaceSuffixLength,
                    nMaxSurfaceUnitsLength, nMaxSurfaceExponentLength, lrs.fSeriesLBWidth, lrs.iSeriesLBHeight,
                    surfaceApplyOwnStyles, lrs.fontUnitsText, nScaleBorderWidth,
                    measureString,
                    ref lrs.pointTitleStartOffset, ref lrs.pointScaleBoxStartOffset, ref lrs.pointUnitTextStartOffset);
            }

            if (listSeries.Count > 0)
            {
                // A change in any tracked item count frees legend icon data now and also through
                // the pending free.
                if (UpdateViewItemCount())
                {
                    FreeAllLegendBoxIconData();
                    PendingFreeLegendBoxIconData();
                }

                // One row is the starting value; the layout branches below replace it.
                lrs.iRowCount = 1;
                // The row is at least the title height plus 8, at least the icon height plus the
                // bounds on both sides, and at least the surface scale item height.
                lrs.iRowH = Math.Max(lrs.iRowH, nMaxSeriesTitleLength + 8);
                // Example: a title height of 14 gives 22, and an icon height of 16 with bounds of
                // 3 also gives 22; the largest of these and the surface item height wins.
                lrs.iRowH = Math.Max(lrs.iRowH, lrs.iLegendBoxIconHeight + lrs.iBounds * 2);
                lrs.iRowH = Math.Max(lrs.iRowH, lrs.iSeriesLBHeight);
                // Starting column width; both layout branches below overwrite it with the larger
                // of the last measured title width and the header width.
                lrs.iColumnW = (int)lrs.fSeriesLBWidth;

                // titleCalculator ends with the width of the last measured entry, because each
                // entry resets it before measuring.
                float titleCalculator = lrs.fSeriesLBWidth;

                int nEntryHeight = 0;
                int nHeaderWidth = 0;
                int nExtraWidth = 0;
                int nExtraHeight = 0;
                int nEntryNo = 0;

                // SeriesType categorization measures one header for each series type that has at
                // least one series shown in the legend. Each loop stops at its first such series,
                // so every header is measured at most once.
                if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    if (m_listPointLineSeries3D != null)
                    {
                        foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                UpdateCategoryWidthMax(measureString, legendBox.m_strPointLineSeriesCategoryTitle, lrs, ref lrs.bShowLineSeriesCategory, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    if (m_listBarSeries3D != null)
                    {
                        foreach (BarSeries3D series in m_listBarSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                UpdateCategoryWidthMax(measureString, legendBox.m_strBarSeriesCategoryTitle, lrs, ref lrs.bShowBarSeriesCategory, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_strWaterfallSeriesCategoryTitle, lrs, ref lrs.bShowWaterfallSeriesCategory, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_strSurfaceGridSeriesCategoryTitle, lrs, ref lrs.bShowSurfaceGridSeriesCategory, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_strSurfaceMeshSeriesCategoryTitle, lrs, ref lrs.bShowSurfaceMeshSeriesCategory, ref nEntryNo);
                            break;
                        }
                    }

                    // A header width of 8 is added only when some header width was recorded.
                    if (0 < nHeaderWidth)
                    {
                        nHeaderWidth += 8;
                    }
                }

                // Horizontal layouts put every entry in one row of columns and, in
                // HorizontalRowSpan, may wrap that row into several.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Every listed series is expected to be a surface, bar or point-line series.
                    foreach (SeriesBase3D series in listSeries)
                    {
                        TitleBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        // nEntryNo keeps counting on from any SeriesType headers added above, so
                        // the entry count covers both headers and series entries.
                        nEntryNo++;

                        // Measuring the title updates lrs and returns the rectangle that the item
                        // sizing call then uses.
                        ElvaRo.RenderingDefinitions.RectangleRD rectTitle = UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, legendBox, lrs, seriesTitle.m_strTitleText);

                        // The title width is reset to the series item width before each entry, so
                        // only the last measured entry's width is kept after the loop.
                        titleCalculator = (int)lrs.fSeriesLBWidth;
                        LightningChart.UpdateSeriesItemSizeOnLegendBox3D(legendBox, measureString, lrs.bHasOnlySurfaceSeries, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                            ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceRangeAnnouncementLength,
                            series, ref rectTitle);
                    }

                    lrs.iColumnW = Math.Max((int)titleCalculator, nHeaderWidth);
                    // Without wrapping there is one row with one column per entry, headers
                    // included.
                    lrs.iColumnCount = nEntryNo;
                    lrs.iRowCount = 1;

                    // Row-span wrapping applies only in HorizontalRowSpan layout, and only when the
                    // combined width of all entries exceeds the client width.
                    if (lrs.iColumnW * nEntryNo > chart.m_iClientSizeW && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        // Example: a column width of 100, 7 entries and a client width of 300 give
                        // 700 > 300. Rows are ceil(700 / 300) = 3, columns are floor(7 / 3) = 2,
                        // and since 2 * 3 < 7 the loop raises the rows to 4.
                        lrs.iRowCount = (int)Math.Ceiling((double)(lrs.iColumnW * (float)nEntryNo / chart.m_iClientSizeW));

                        // There can never be more rows than entries.
                        if (lrs.iRowCount > nEntryNo)
                        {
                            lrs.iRowCount = nEntryNo;
                        }

                        lrs.iColumnCount = (int)Math.Floor((double)(nEntryNo / (float)lrs.iRowCount));

                        // With zero columns the loop is skipped, since the product could never
                        // reach the entry count.
                        if (0 < lrs.iColumnCount)
                        {
                            while (lrs.iColumnCount * lrs.iRowCount < nEntryNo)
                            {
                                lrs.iRowCount++;
                            }
                        }
                    }
                }
                else
                {
                    // Vertical layouts stack entries. noOfEntriesInSeries accumulates pixel
                    // heights, not a count.
                    int noOfEntriesInSeries = 0;

                    foreach (SeriesBase3D series in listSeries)
                    {
                        TitleBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        // Each shown entry is measured the same way as in the horizontal branch.
                        ElvaRo.RenderingDefinitions.RectangleRD rectTitle = UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, legendBox, lrs, seriesTitle.m_strTitleText);

                        titleCalculator = (int)lrs.fSeriesLBWidth;

                        LightningChart.UpdateSeriesItemSizeOnLegendBox3D(legendBox, measureString, lrs.bHasOnlySurfaceSeries, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                            ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceUnitsLength,
                            series, ref rectTitle);

                        // Each entry takes at least the row height; a taller measured entry adds
                        // its own height instead.
                        if (nEntryHeight < lrs.iRowH)
                        {
                            noOfEntriesInSeries += lrs.iRowH;
                        }
                        else
                        {
                            noOfEntriesInSeries += nEntryHeight;
                        }
                    }

                    // nNoOfScaleEntries also accumulates pixel heights, adding one row height for
                    // each header.
                    int nNoOfScaleEntries = 0;

                    // In SeriesType categorization, each series-type header that was laid out adds
                    // one row height to the stacked height.
                    if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                    {
                        if (m_listPointLineSeries3D != null && m_listPointLineSeries3D.Count > 0 && lrs.bShowLineSeriesCategory)
                        {
                            nNoOfScaleEntries += lrs.iRowH;
                        }
                        if (m_listBarSeries3D != null && m_listBarSeries3D.Count > 0 && lrs.bShowBarSeriesCategory)
                        {
                            nNoOfScaleEntries += lrs.iRowH;
                        }
                        if (m_listWaterfallSeries3D.Count > 0 && lrs.bShowWaterfallSeriesCategory)
                        {
                            nNoOfScaleEntries += lrs.iRowH;
                        }
                        if (m_listSurfaceGridSeries3D.Count > 0 && lrs.bShowSurfaceGridSeriesCategory)
                        {
                            nNoOfScaleEntries += lrs.iRowH;
                        }
                        if (m_listSurfaceMeshSeries3D.Count > 0 && lrs.bShowSurfaceMeshSeriesCategory)
                        {
                            nNoOfScaleEntries += lrs.iRowH;
                        }
                    }

                    // Example: 18 entries at a row height of 25 give 450, and two headers add 50,
                    // for a whole height of 500.
                    int nWholeHeight = noOfEntriesInSeries + nNoOfScaleEntries;

                    lrs.iColumnW = Math.Max((int)titleCalculator, nHeaderWidth);

                    // The row count is the whole height in row heights, truncated; 500 / 25 gives
                    // 20.
                    lrs.iRowCount = (int)(nWholeHeight / (float)lrs.iRowH);

                    // Column spanning applies only in VerticalColumnSpan layout, and only when the
                    // stacked height exceeds the client height.
                    if (nWholeHeight > chart.m_iClientSizeH && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        // Example: a height of 500, a client height of 200 and a row height of 25
                        // give columns = ceil(2.5) = 3 and rows = (int)(500 / 3 / 25) = 6. Since 3
                        // * 6 < 20, the loop raises the columns to 4.
                        lrs.iColumnCount = (int)Math.Ceiling((double)(nWholeHeight / (float)chart.m_iClientSizeH));

                        lrs.iRowCount = (int)(nWholeHeight / (float)lrs.iColumnCount / lrs.iRowH);

                        // A zero row count would make the loop below spin forever.
                        if (0 < lrs.iRowCount)
                        {
                            while (lrs.iColumnCount * lrs.iRowCount < nWholeHeight / lrs.iRowH)
                            {
                                lrs.iColumnCount++;
                            }
                        }
                    }
                }
            }

            // This runs even when no 3D series exists, using the defaults set by the specs
            // constructor.
            LegendBoxLayoutCalculator.CalculateNonViewXYLegendBoxLocationAndSize(chart, legendBox,
                lrs.iColumnCount, lrs.iColumnW, lrs.iRowCount, lrs.iRowH,
                out lrs.iX, out lrs.iY, out lrs.iW, out lrs.iH, lrs.iBounds);

            // The returned specs hold the position and size written by the location call, together
            // with the row, column and measured sizes set above.
            return lrs;
        }
    }
}
