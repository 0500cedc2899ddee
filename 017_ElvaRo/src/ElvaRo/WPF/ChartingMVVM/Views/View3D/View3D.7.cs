/*
 * Part of a 3D chart view that polls its child objects for state changes, keeps cached collection
 * counts to decide when mapping must be rebuilt, turns mouse down, move and up into axis panning
 * and a zoom rectangle, refreshes fill resources and sets render state before drawing. State is
 * shared across calls: mueia snapshots axis ranges that mueib then offsets, and mueib and mueic
 * both measure the drag from the point held in mtzbc. mueic builds the two box corners mtzaz and
 * mtzba and hands them to the rendering engine. The cached counts mtzat, mtzau and mtzav are
 * updated by both muegn and mtzeg, so whichever of the two runs first after a collection change is
 * the one that sees it. mueia must run before mueib, or the pan ranges it offsets are stale.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Update states (check for possible changes) for child objects.
        /// </summary>
        internal override bool muegn(IChartNodeInt oJC)
        {
            // The base result seeds the flag, and every later step uses |= rather than ||, so each
            // child's muegn still runs after a change has already been found and no child misses
            // its own state update.
            bool bStateChanged = base.muegn(oJC);
            // Each optional child is polled with this view as its argument, and null children are
            // skipped. The fixed order is axes, walls, mtzbk, series, mesh models, volume models,
            // rectangles, annotations, polygons and then the legend box.
            if (m_zoomPanOptions != null)
                bStateChanged |= m_zoomPanOptions.muegn(this);
            if (m_XAxisPrimary3D != null)
                bStateChanged |= m_XAxisPrimary3D.muegn(this);
            if (m_XAxisSecondary3D != null)
                bStateChanged |= m_XAxisSecondary3D.muegn(this);
            if (m_YAxisPrimary3D != null)
                bStateChanged |= m_YAxisPrimary3D.muegn(this);
            if (m_YAxisSecondary3D != null)
                bStateChanged |= m_YAxisSecondary3D.muegn(this);
            if (m_ZAxisPrimary3D != null)
                bStateChanged |= m_ZAxisPrimary3D.muegn(this);
            if (m_ZAxisSecondary3D != null)
                bStateChanged |= m_ZAxisSecondary3D.muegn(this);
            if (m_wallBottom != null)
                bStateChanged |= m_wallBottom.muegn(this);
            if (m_wallTop != null)
                bStateChanged |= m_wallTop.muegn(this);
            if (m_wallLeft != null)
                bStateChanged |= m_wallLeft.muegn(this);
            if (m_wallRight != null)
                bStateChanged |= m_wallRight.muegn(this);
            if (m_wallFront != null)
                bStateChanged |= m_wallFront.muegn(this);
            if (m_wallBack != null)
                bStateChanged |= m_wallBack.muegn(this);
            if (mtzbk != null)
                bStateChanged |= mtzbk.muegn(this);

            // The series list is kept in a local so that its Count can be reused at the end for
            // the series-count check without building the list a second time.
            List<SeriesBase3D> listSeries3D = GetAll3DSeries();
            foreach (SeriesBase3D seriesBase in listSeries3D)
            {
                // Every 3D series is polled the same way, and any one of them reporting a change
                // sets the flag.
                bStateChanged |= seriesBase.muegn(this);
            }

            // Check MeshModel collection for changes.
            int meshModelCount = m_listMeshModels != null ? m_listMeshModels.Count : 0;
            // A count check catches additions and removals that the per-item muegn calls cannot
            // report. A null list counts as 0. For example, a cached 2 with a list now holding 3
            // sets the flag and stores 3, and setting the list to null after it held models also
            // registers as a change. mtzeg updates the same cache, so if it runs first, this check
            // sees no difference.
            if (mtzat != meshModelCount)
            {
                bStateChanged = true;
                mtzat = meshModelCount;
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel model in m_listMeshModels)
                {
                    // Null entries are skipped, but they still count toward the length compared
                    // above.
                    if (model != null)
                        bStateChanged |= model.muegn(this);
                }
            }

            // Check VolumeModel collection for changes.
            int volumeModelCount = m_listVolumeModels != null ? m_listVolumeModels.Count : 0;
            // Same count-and-cache rule as for mesh models, applied to the volume models through
            // mtzau, which mtzeg also writes.
            if (mtzau != volumeModelCount)
            {
                bStateChanged = true;
                mtzau = volumeModelCount;
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel model in m_listVolumeModels)
                {
                    if (model != null)
                        bStateChanged |= model.muegn(this);
                }
            }
            // Same count-and-cache rule for the rectangle list through mtzav, which is also shared
            // with mtzeg.
            int rectangleCount = m_listRectangles != null ? m_listRectangles.Count : 0;
            if (mtzav != rectangleCount)
            {
                bStateChanged = true;
                mtzav = rectangleCount;
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect3D in m_listRectangles)
                {
                    if (rect3D != null)
                        bStateChanged |= rect3D.muegn(this);
                }
            }

            // Annotations are only polled item by item here. Changes to their count are tracked by
            // mtzeg through mtyqi instead.
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation3D in m_listAnnotations)
                {
                    if (annotation3D != null)
                        bStateChanged |= annotation3D.muegn(this);
                }
            }

            // Polygons are polled item by item only, and no count of them is cached in either
            // method.
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon3D in m_listPolygons)
                {
                    if (polygon3D != null)
                        bStateChanged |= polygon3D.muegn(this);
                }
            }

            // The legend box is polled after all other children.
            if (m_legendBox3D != null)
                bStateChanged |= m_legendBox3D.muegn(this);

            // The series count is compared with its value from the previous call. For example, a
            // previous 0 and a current 2 run the block once and store 2, so the next call, with 2
            // series again, skips it. This block does not itself set bStateChanged.
            int seriesCount = listSeries3D.Count;
            if (seriesCount != m_listPreviousSeriesCount)
            {
                // muehf and muehg run only when a legend box exists and its visible flag is set.
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    muehf();
                    muehg();
                }
                // mtveg(false) runs on every change in series count, whether or not a legend is
                // present.
                mtveg(false);
                m_listPreviousSeriesCount = seriesCount;
            }

            return bStateChanged;
        }

        /// <summary>
        /// Updates some members that determine whether 3D view needs to
        /// redefine mapping.
        /// </summary>
        internal bool mtzeg()
        {
            // Each collection count is compared with its cached value, and the cache is updated
            // when they differ. There is no early return, so one call refreshes every cache even
            // after the first difference, and the result is true if any count changed.
            bool bRedefineMapping = false;
            // A null list counts as 0 here, just as in the checks that follow.
            if (mtzas != (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0))
            {
                bRedefineMapping = true;
                mtzas = m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0;
            }
            int pointLineCount = (m_listPointLineSeries3D != null ? m_listPointLineSeries3D.Count : 0);
            if (mtzar != pointLineCount)
            {
                bRedefineMapping = true;
                mtzar = pointLineCount;
            }
            int count = (m_listSurfaceGridSeries3D == null ? 0 : m_listSurfaceGridSeries3D.Count);
            if (mtzap != count)
            {
                bRedefineMapping = true;
                mtzap = count;
            }
            count = m_listSurfaceMeshSeries3D == null ? 0 : m_listSurfaceMeshSeries3D.Count;
            if (mtzao != count)
            {
                bRedefineMapping = true;
                mtzao = count;
            }
            count = m_listWaterfallSeries3D == null ? 0 : m_listWaterfallSeries3D.Count;
            if (mtzaq != count)
            {
                bRedefineMapping = true;
                mtzaq = count;
            }
            // The annotation count is cached only in this method, so adding or removing an
            // annotation triggers remapping here but not a count-based flag in muegn.
            count = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            if (mtyqi != count)
            {
                bRedefineMapping = true;
                mtyqi = count;
            }
            // mtzat, mtzau and mtzav are the same caches that muegn updates, so a change consumed
            // by either method is no longer reported by the other.
            int iMeshModels = m_listMeshModels != null ? m_listMeshModels.Count : 0;
            if (mtzat != iMeshModels)
            {
                bRedefineMapping = true;
                mtzat = iMeshModels;
            }
            int iVolumeModels = m_listVolumeModels != null ? m_listVolumeModels.Count : 0;
            if (mtzau != iVolumeModels)
            {
                bRedefineMapping = true;
                mtzau = iVolumeModels;
            }
            int rectangleCount = m_listRectangles != null ? m_listRectangles.Count : 0;
            if (mtzav != rectangleCount)
            {
                bRedefineMapping = true;
                mtzav = rectangleCount;
            }
            // A change in the number of lights also forces remapping, e.g. a cached 1 and a
            // current 2 set the flag.
            int lightCount = m_listLights != null ? m_listLights.Count : 0;
            if (mtzhv != lightCount)
            {
                bRedefineMapping = true;
                mtzhv = lightCount;
            }
            return bRedefineMapping;
        }


        /// <summary>
        /// mouse down implementation suitable for 3D models.
        /// </summary>
        internal override void mueia(int nX, int nY, UserInteractiveDeviceButtonAction3D actionSnapShot)
        {
            // The base handler runs first, then the switch reads mtzhy rather than the
            // actionSnapShot argument. Two primary-axis ranges are snapshotted as A and B: X and Z
            // for Pan and PanPrimaryXZ, X and Y for PanPrimaryXY, and Y and Z for PanPrimaryYZ.
            // Any other mode leaves these fields unchanged.
            base.mueia(nX, nY, actionSnapShot);

            switch (mtzhy)
            {
                case UserInteractiveDeviceButtonAction3D.Pan:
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
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;
            }
        }

        /// <summary>
        /// Mouse move implementation suitable for 3D models.
        /// </summary>
        internal override void mueib(SharpDX.Vector3 vDelta, int nBufferWidth, int nBufferHeight)
        {
            // mtzay is reset on every move, before the mode is examined.
            mtzay = global::jjkni.mtrbe;

            // Every pan below is absolute: it applies the whole drag to the ranges or camera
            // target stored at the start of the drag, so repeated move events do not accumulate.
            switch (mtzhy)
            {
                case UserInteractiveDeviceButtonAction3D.Pan:
                    {
                        // The camera target becomes the target stored at the start of the drag
                        // plus the whole delta.
                        SharpDX.Vector3 vTarget = m_vPanZoomStartCamTarget + vDelta;
                        m_camera.m_target.SetValues(vTarget.X, vTarget.Y, vTarget.Z);
                    }
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    {
                        SharpDX.Vector3 vCurrentAxisValues;
                        // The ray is intersected with an XZ-oriented wall of the graph box. If it
                        // misses, neither axis changes on this move.
                        if (IntersectXZPlane(ref mtywx, out vCurrentAxisValues))
                        {
                            // On a linear axis, the start point and the current hit are both
                            // converted to axis values with mucqd, and the difference shifts the
                            // start range. For example, a start at 40 and a current value of 30
                            // give deltaX 10, so a start range of [0,100] becomes [10,110].
                            if (m_XAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zXVal = m_XAxisPrimary3D.mucqd(mtzbc.X, m_dimensions.m_dWidth);
                                double newXVal = m_XAxisPrimary3D.mucqd(vCurrentAxisValues.X, m_dimensions.m_dWidth);
                                double deltaX = zXVal - newXVal;

                                m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + deltaX, m_rangePanOrZoomStartAMax + deltaX);
                            }
                            else
                            {
                                // On a non-linear axis, mucqf maps each stored end of the range to
                                // a position along the axis length, vDelta.X is added in that
                                // space, and mucqd maps the result back into axis values.
                                double axisLength = m_dimensions.m_dWidth;
                                double newMinValue = m_XAxisPrimary3D.mucqd(
                                    m_XAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMin, axisLength) + vDelta.X, axisLength);
                                double newMaxValue = m_XAxisPrimary3D.mucqd(
                                    m_XAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMax, axisLength) + vDelta.X, axisLength);
                                // A minimum that comes back infinite or below m_dZeroLogClamp is
                                // raised to that clamp, and an infinite maximum becomes
                                // double.MaxValue, so SetRange always receives finite bounds.
                                if (double.IsInfinity(newMinValue) || newMinValue < m_XAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_XAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_XAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                            // The Z axis follows the same two branches as X, using depth as its
                            // length and the B range snapshotted by mueia.
                            if (m_ZAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zZVal = m_ZAxisPrimary3D.mucqd(mtzbc.Z, m_dimensions.m_dDepth);
                                double newZVal = m_ZAxisPrimary3D.mucqd(vCurrentAxisValues.Z, m_dimensions.m_dDepth);
                                double deltaZ = zZVal - newZVal;

                                m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + deltaZ, m_rangePanOrZoomStartBMax + deltaZ);
                            }
                            else
                            {
                                double axisLength = m_dimensions.m_dDepth;
                                double newMinValue = m_ZAxisPrimary3D.mucqd(
                                    m_ZAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMin, axisLength) + vDelta.Z, axisLength);
                                double newMaxValue = m_ZAxisPrimary3D.mucqd(
                                    m_ZAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMax, axisLength) + vDelta.Z, axisLength);
                                if (double.IsInfinity(newMinValue) || newMinValue < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_ZAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_ZAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                        }
                        break;
                    }
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    {
                        SharpDX.Vector3 vCurrentAxisValues;
                        // For PanPrimaryXY, X uses the A range and Y uses the B range, matching
                        // the snapshot taken in mueia.
                        if (IntersectXYPlane(ref mtywx, out vCurrentAxisValues))
                        {
                            // Same linear and non-linear handling as in the XZ case above, with
                            // width as the length of the X axis.
                            if (m_XAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zXVal = m_XAxisPrimary3D.mucqd(mtzbc.X, m_dimensions.m_dWidth);
                                double newXVal = m_XAxisPrimary3D.mucqd(vCurrentAxisValues.X, m_dimensions.m_dWidth);
                                double deltaX = zXVal - newXVal;

                                m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + deltaX, m_rangePanOrZoomStartAMax + deltaX);
                            }
                            else
                            {
                                double axisLength = m_dimensions.m_dWidth;
                                double newMinValue = m_XAxisPrimary3D.mucqd(
                                    m_XAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMin, axisLength) + vDelta.X, axisLength);
                                double newMaxValue = m_XAxisPrimary3D.mucqd(
                                    m_XAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMax, axisLength) + vDelta.X, axisLength);
                                if (double.IsInfinity(newMinValue) || newMinValue < m_XAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_XAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_XAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                            // Y uses height as its axis length and the B range; the non-linear
                            // branch shifts the range by vDelta.Y.
                            if (m_YAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zYVal = m_YAxisPrimary3D.mucqd(mtzbc.Y, m_dimensions.m_dHeight);
                                double newYVal = m_YAxisPrimary3D.mucqd(vCurrentAxisValues.Y, m_dimensions.m_dHeight);
                                double deltaY = zYVal - newYVal;
                                m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + deltaY, m_rangePanOrZoomStartBMax + deltaY);
                            }
                            else
                            {
                                double axisLength = m_dimensions.m_dHeight;
                                double newMinValue = m_YAxisPrimary3D.mucqd(
                                    m_YAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMin, axisLength) + vDelta.Y, axisLength);
                                double newMaxValue = m_YAxisPrimary3D.mucqd(
                                    m_YAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMax, axisLength) + vDelta.Y, axisLength);
                                if (double.IsInfinity(newMinValue) || newMinValue < m_YAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_YAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_YAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                        }
                        break;
                    }

                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    {
                        SharpDX.Vector3 vCurrentAxisValues;
                        // For PanPrimaryYZ, mueia stored Y in the A fields and Z in the B fields,
                        // which is why the Y code below reads the A range.
                        if (IntersectYZPlane(ref mtywx, out vCurrentAxisValues))
                        {
                            // The linear Y branch shifts the A range by the difference between the
                            // start value and the current value, both converted with mucqd over
                            // the height.
                            if (m_YAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zYVal = m_YAxisPrimary3D.mucqd(mtzbc.Y, m_dimensions.m_dHeight);
                                double newYVal = m_YAxisPrimary3D.mucqd(vCurrentAxisValues.Y, m_dimensions.m_dHeight);
                                double deltaY = zYVal - newYVal;

                                // The A fields hold the Y range here because of how mueia filled
                                // them for this mode.
                                m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + deltaY, m_rangePanOrZoomStartAMax + deltaY);
                            }
                            else
                            {
                                double axisLength = m_dimensions.m_dHeight;
                                double newMinValue = m_YAxisPrimary3D.mucqd(
                                    m_YAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMin, axisLength) + vDelta.Y, axisLength);
                                double newMaxValue = m_YAxisPrimary3D.mucqd(
                                    m_YAxisPrimary3D.mucqf(m_rangePanOrZoomStartAMax, axisLength) + vDelta.Y, axisLength);
                                if (double.IsInfinity(newMinValue) || newMinValue < m_YAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_YAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_YAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                            // Z uses depth and the B range, with the same clamping rules as the
                            // other non-linear branches.
                            if (m_ZAxisPrimary3D.m_scaleType == Axis3DScaleType.Linear)
                            {
                                // Take the difference of the original point (in axis value space) and the current point (in axis value space)
                                // Add this to the range values to pan;
                                double zZVal = m_ZAxisPrimary3D.mucqd(mtzbc.Z, m_dimensions.m_dDepth);
                                double newZVal = m_ZAxisPrimary3D.mucqd(vCurrentAxisValues.Z, m_dimensions.m_dDepth);
                                double deltaZ = zZVal - newZVal;

                                m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + deltaZ, m_rangePanOrZoomStartBMax + deltaZ);
                            }
                            else
                            {
                                double axisLength = m_dimensions.m_dDepth;
                                double newMinValue = m_ZAxisPrimary3D.mucqd(
                                    m_ZAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMin, axisLength) + vDelta.Z, axisLength);
                                double newMaxValue = m_ZAxisPrimary3D.mucqd(
                                    m_ZAxisPrimary3D.mucqf(m_rangePanOrZoomStartBMax, axisLength) + vDelta.Z, axisLength);
                                if (double.IsInfinity(newMinValue) || newMinValue < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                    newMinValue = m_ZAxisPrimary3D.m_dZeroLogClamp;
                                if (double.IsInfinity(newMaxValue))
                                    newMaxValue = double.MaxValue;
                                m_ZAxisPrimary3D.SetRange(newMinValue, newMaxValue);
                            }
                        }
                        break;
                    }
                // Zoom modes and any other mode change nothing on a move here.
                default:
                    break;
            }
        }

        /// <summary>
        /// mouse up implementation
        /// </summary>
        internal override void mueic(int nX, int nY)
        {
            // mtzay is reset first, so any early return below leaves it in that state. With
            // RightToLeftZoomAction3D.None, a drag released left of the press X ends right here
            // with nothing drawn.
            mtzay = global::jjkni.mtrbe;

            // The user may have dragged the mouse pointer left-to-right or from right-to-left
            // The rectangle to zoom in should always be drawn from left-to-right.
            if (nX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.None)
                return;

            // This is the 3D view, limit are in 3D space

            float dhalfWidth = (float)((m_dimensions.m_dWidth / 2));
            // Together with dhalfWidth, these half extents describe a box centred at the origin.
            // For example, a width of 200 gives X in [-100, 100]. They bound the clamping and fill
            // in the corner coordinates that a mode does not pick from the pointer.
            float dhalfHeight = (float)((m_dimensions.m_dHeight / 2));
            float dhalfDepth = (float)((m_dimensions.m_dDepth / 2));
            // zoomMode starts as mtsky, the value used on the XY-plane paths. The XZ paths switch
            // it to mtskz and the YZ paths to mtsla.
            global::jjknh zoomMode = global::jjknh.mtsky;

            // The drag must reach the threshold on both axes, or no rectangle is drawn. For
            // example, with a threshold of (10,10), a drag of 30 by 4 pixels fails on Y and
            // returns.
            if (m_zoomPanOptions != null &&
                m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                var thrX = System.Math.Abs(m_pnMouseDownCoord.X - nX);
                var thrY = System.Math.Abs(m_pnMouseDownCoord.Y - nY);
                if (thrX < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
                    thrY < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                {
                    return;
                }
            }

            if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                SharpDX.Vector3 vCurrentHitPointXY;
                // If the ray misses the XY wall, the method returns before any corner is changed.
                if (!IntersectXYPlane(ref mtywx, out vCurrentHitPointXY))
                    return;

                mtzaz.Z = -dhalfDepth; // First corner Z set to front
                mtzba.Z = dhalfDepth; // Second corner Z set to back
                // Hit points are clamped to the box only when m_bLimitZoomInsideGraph is set;
                // otherwise the corners may lie outside the graph.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointXY.X < -dhalfWidth) vCurrentHitPointXY.X = -dhalfWidth;
                    if (vCurrentHitPointXY.X > dhalfWidth) vCurrentHitPointXY.X = dhalfWidth;
                    if (vCurrentHitPointXY.Y < -dhalfHeight) vCurrentHitPointXY.Y = -dhalfHeight;
                    if (vCurrentHitPointXY.Y > dhalfHeight) vCurrentHitPointXY.Y = dhalfHeight;
                }

                // The corners are ordered by X, so mtzaz always gets the smaller X. For example, a
                // start X of 50 and a current X of -20 put the current point into mtzaz and the
                // start point into mtzba.
                if (mtzbc.X < vCurrentHitPointXY.X)
                {
                    mtzaz.X = mtzbc.X;
                    mtzaz.Y = mtzbc.Y;
                    mtzba.X = vCurrentHitPointXY.X;
                    mtzba.Y = vCurrentHitPointXY.Y;
                }
                else
                {
                    mtzaz.X = vCurrentHitPointXY.X;
                    mtzaz.Y = vCurrentHitPointXY.Y;
                    mtzba.X = mtzbc.X;
                    mtzba.Y = mtzbc.Y;
                }
            }

            else if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                // The XZ plane is hit, the corners are ordered by X as in the XY case, and Y spans
                // the full height.
                zoomMode = global::jjknh.mtskz;
                SharpDX.Vector3 vCurrentHitPointXZ;
                if (!IntersectXZPlane(ref mtywx, out vCurrentHitPointXZ))
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointXZ.X < -dhalfWidth) vCurrentHitPointXZ.X = -dhalfWidth;
                    if (vCurrentHitPointXZ.X > dhalfWidth) vCurrentHitPointXZ.X = dhalfWidth;
                    if (vCurrentHitPointXZ.Z < -dhalfDepth) vCurrentHitPointXZ.Z = -dhalfDepth;
                    if (vCurrentHitPointXZ.Z > dhalfDepth) vCurrentHitPointXZ.Z = dhalfDepth;
                }

                mtzaz.Y = dhalfHeight; // First corner Y set to top
                mtzba.Y = -dhalfHeight; // Second corner Y set to bottom
                // mtzaz takes the point with the smaller X, together with that point's Z.
                if (mtzbc.X < vCurrentHitPointXZ.X)
                {
                    mtzaz.X = mtzbc.X;
                    mtzaz.Z = mtzbc.Z;
                    mtzba.X = vCurrentHitPointXZ.X;
                    mtzba.Z = vCurrentHitPointXZ.Z;
                }
                else
                {
                    mtzaz.X = vCurrentHitPointXZ.X;
                    mtzaz.Z = vCurrentHitPointXZ.Z;
                    mtzba.X = mtzbc.X;
                    mtzba.Z = mtzbc.Z;
                }
            }
            else if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                // For the YZ plane the ordering runs by Y, but mtzaz gets the larger Y. For
                // example, a start Y of -10 and a current Y of 30 give mtzaz.Y 30 and mtzba.Y -10.
                zoomMode = global::jjknh.mtsla;
                SharpDX.Vector3 vCurrentHitPointYZ;
                if (!IntersectYZPlane(ref mtywx, out vCurrentHitPointYZ))
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointYZ.Y < -dhalfHeight) vCurrentHitPointYZ.Y = -dhalfHeight;
                    if (vCurrentHitPointYZ.Y > dhalfHeight) vCurrentHitPointYZ.Y = dhalfHeight;
                    if (vCurrentHitPointYZ.Z < -dhalfDepth) vCurrentHitPointYZ.Z = -dhalfDepth;
                    if (vCurrentHitPointYZ.Z > dhalfDepth) vCurrentHitPointYZ.Z = dhalfDepth;
                }

                mtzaz.X = -dhalfWidth; // First corner X set to left
                mtzba.X = dhalfWidth; // Second corner X set to right
                // X was already set to the full width above, so only the Y and Z values come from
                // the two points.
                if (mtzbc.Y < vCurrentHitPointYZ.Y)
                {
                    mtzaz.Y = vCurrentHitPointYZ.Y;
                    mtzaz.Z = vCurrentHitPointYZ.Z;
                    mtzba.Y = mtzbc.Y;
                    mtzba.Z = mtzbc.Z;
                }
                else
                {
                    mtzaz.Y = mtzbc.Y;
                    mtzaz.Z = mtzbc.Z;
                    mtzba.Y = vCurrentHitPointYZ.Y;
                    mtzba.Z = vCurrentHitPointYZ.Z;
                }
            }
            else if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                SharpDX.Vector3 vCurrentHitPointX;
                // The plane for a single-axis X zoom is chosen by mtzbd. Because &&
                // short-circuits, the intersection is tried only for the plane that matches mtzbd,
                // and a mismatch or a miss returns.
                if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref mtywx, out vCurrentHitPointX))
                    zoomMode = global::jjknh.mtskz;
                else if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane(ref mtywx, out vCurrentHitPointX))
                    zoomMode = global::jjknh.mtsky;
                else
                    return;

                // Only X is clamped, because Y and Z are set to the full box below.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointX.X < -dhalfWidth) vCurrentHitPointX.X = -dhalfWidth;
                    if (vCurrentHitPointX.X > dhalfWidth) vCurrentHitPointX.X = dhalfWidth;
                }

                // The two X values are ordered so that mtzaz holds the smaller one.
                if (mtzbc.X < vCurrentHitPointX.X)
                {
                    mtzaz.X = mtzbc.X;
                    mtzba.X = vCurrentHitPointX.X;
                }
                else
                {
                    mtzaz.X = vCurrentHitPointX.X;
                    mtzba.X = mtzbc.X;
                }
                mtzaz.Y = dhalfHeight; // First corner Y set to top
                mtzaz.Z = -dhalfDepth; // First corner Z set to front
                mtzba.Y = -dhalfHeight; // Second corner Y set to bottom
                mtzba.Z = dhalfDepth; // Second corner Z set to back
            }
            else if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                SharpDX.Vector3 vCurrentHitPointY;
                // Y zoom accepts mtzbd set to ZoomXY or ZoomYZ. Any other value, or a ray that
                // misses, returns without drawing.
                if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane(ref mtywx, out vCurrentHitPointY))
                    zoomMode = global::jjknh.mtsky;
                else if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane(ref mtywx, out vCurrentHitPointY))
                    zoomMode = global::jjknh.mtsla;
                else
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointY.Y < -dhalfHeight) vCurrentHitPointY.Y = -dhalfHeight;
                    if (vCurrentHitPointY.Y > dhalfHeight) vCurrentHitPointY.Y = dhalfHeight;
                }

                // mtzaz takes the smaller Y, and X and Z then span the whole box.
                if (mtzbc.Y < vCurrentHitPointY.Y)
                {
                    mtzaz.Y = mtzbc.Y;
                    mtzba.Y = vCurrentHitPointY.Y;
                }
                else
                {
                    mtzaz.Y = vCurrentHitPointY.Y;
                    mtzba.Y = mtzbc.Y;
                }
                mtzaz.X = -dhalfWidth; // First corner X set to left
                mtzaz.Z = -dhalfDepth; // First corner Z set to front
                mtzba.X = dhalfWidth; // Second corner X set to right
                mtzba.Z = dhalfDepth; // Second corner Z set to back
            }
            else if (mtzhy == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                SharpDX.Vector3 vCurrentHitPointZ;
                // Z zoom accepts mtzbd set to ZoomXZ or ZoomYZ. The plane that is hit only decides
                // zoomMode, since only the Z coordinate is used.
                if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref mtywx, out vCurrentHitPointZ))
                    zoomMode = global::jjknh.mtskz;
                else if (mtzbd == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane(ref mtywx, out vCurrentHitPointZ))
                    zoomMode = global::jjknh.mtsla;
                else
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vCurrentHitPointZ.Z < -dhalfDepth) vCurrentHitPointZ.Z = -dhalfDepth;
                    if (vCurrentHitPointZ.Z > dhalfDepth) vCurrentHitPointZ.Z = dhalfDepth;
                }

                // mtzaz takes the smaller Z, and X and Y then span the whole box.
                if (mtzbc.Z < vCurrentHitPointZ.Z)
                {
                    mtzaz.Z = mtzbc.Z;
                    mtzba.Z = vCurrentHitPointZ.Z;
                }
                else
                {
                    mtzaz.Z = vCurrentHitPointZ.Z;
                    mtzba.Z = mtzbc.Z;
                }
                mtzaz.X = -dhalfWidth; // First corner X set to left
                mtzaz.Y = -dhalfHeight; // First corner Y set to bottom
                mtzba.X = dhalfWidth; // Second corner X set to right
                mtzba.Y = dhalfHeight; // Second corner Y set to top
            }

            // If mtzhy matched none of the zoom branches, the corners keep their previous values
            // and zoomMode stays mtsky. Drawing still goes ahead. A right-to-left drag with
            // ZoomOut selects mtslc; any other case reaching here selects mtslb. The selected
            // value also decides which line style, zoom-in or zoom-out, is passed to mudxe. mtzaw
            // and mtzax are passed by ref, so the engine may replace them.
            if (nX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
            {
                mtzay = global::jjkni.mtslc;
            }
            else
            {
                mtzay = global::jjkni.mtslb;
            }

            // Zoom in
            if (mtzay == global::jjkni.mtslb)
                mtqcj.m_rd.mudxe(ref mtzaw, ref mtzax, mtzay, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, mtzaz, mtzba,
                    m_zoomPanOptions.mtzll.mtssf(),
                    (global::jjkmw)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
                    (global::jjkmx)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomIn.mtwiz,
                    zoomMode);
            // Zoom out
            else
                mtqcj.m_rd.mudxe(ref mtzaw, ref mtzax, mtzay, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, mtzaz, mtzba,
                    m_zoomPanOptions.mtzll.mtssf(),
                    (global::jjkmw)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                    (global::jjkmx)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomOut.mtwiz,
                    zoomMode);
        }

        private bool IntersectXYPlane(ref SharpDX.Ray ray, out SharpDX.Vector3 hitPoint)
        {
            // The first candidate is the wall at z = -depth/2, with its normal pointing along -Z.
            SharpDX.Plane plane = new SharpDX.Plane(new SharpDX.Vector3(0, 0, (float)(-m_dimensions.m_dDepth / 2))
                                    , new SharpDX.Vector3(0, 0, -1));
            // dFi, which the code marks as radians, is derived from the reversed mtzbb direction
            // and the wall normal. Note that mtzbb, not the ray argument, decides which wall is
            // used.
            double dFi = global::jjkvf.mttvr(-mtzbb.Direction, plane.Normal); // Rad.
            // Above π/2, the opposite wall at z = +depth/2, with its normal along +Z, is used
            // instead.
            if (dFi > Math.PI / 2)
            {
                plane = new SharpDX.Plane(new SharpDX.Vector3(0, 0, (float)(m_dimensions.m_dDepth / 2))
                                    , new SharpDX.Vector3(0, 0, 1));
            }
            // SharpDX Plane.Intersects returns false when the ray never reaches the plane, and the
            // callers then skip or return.
            return plane.Intersects(ref ray, out hitPoint);
        }

        private bool IntersectXZPlane(ref SharpDX.Ray ray, out SharpDX.Vector3 hitPoint)
        {
            // The first candidate is the wall at y = +height/2, with its normal along +Y. When dFi
            // exceeds π/2, the wall at -height/2 is used instead.
            SharpDX.Plane plane = new SharpDX.Plane(new SharpDX.Vector3(0, (float)(m_dimensions.m_dHeight / 2), 0)
                                    , new SharpDX.Vector3(0, 1, 0));
            double dFi = global::jjkvf.mttvr(-mtzbb.Direction, plane.Normal); // Rad.
            if (dFi > Math.PI / 2)
            {
                plane = new SharpDX.Plane(new SharpDX.Vector3(0, (float)(-m_dimensions.m_dHeight / 2), 0)
                                    , new SharpDX.Vector3(0, -1, 0));
            }
            return plane.Intersects(ref ray, out hitPoint);
        }

        private bool IntersectYZPlane(ref SharpDX.Ray ray, out SharpDX.Vector3 hitPoint)
        {
            // The first candidate is the wall at x = -width/2, with its normal along -X. The Z
            // component of the point does not move this plane, since the normal has no Z part.
            SharpDX.Plane plane = new SharpDX.Plane(new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), 0, (float)(-m_dimensions.m_dDepth / 2))
                                    , new SharpDX.Vector3(-1, 0, 0));
            double dFi = global::jjkvf.mttvr(-mtzbb.Direction, plane.Normal); // Rad.
            if (dFi > Math.PI / 2)
            {
                plane = new SharpDX.Plane(new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), 0, (float)(-m_dimensions.m_dDepth / 2))
                                    , new SharpDX.Vector3(1, 0, 0));
            }
            return plane.Intersects(ref ray, out hitPoint);
        }

        internal void mtzek()
        {
            // All six axis slots are collected, including empty ones, and null axes are skipped in
            // the loop.
            var axes = new List<ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase>();
            axes.Add(m_XAxisPrimary3D);
            axes.Add(m_XAxisSecondary3D);
            axes.Add(m_YAxisPrimary3D);
            axes.Add(m_YAxisSecondary3D);
            axes.Add(m_ZAxisPrimary3D);
            axes.Add(m_ZAxisSecondary3D);
            foreach (var a in axes)
            {
                // An axis is processed only when it has a title with a fill. The bitmap fill's
                // mttkn runs before the fill's own mtuov.
                if (a != null && a.m_title != null && a.m_title.m_fill != null)
                {
                    if (a.m_title.m_fill.m_bitmapFill != null)
                        a.m_title.m_fill.m_bitmapFill.mttkn();
                    a.m_title.m_fill.mtuov();
                }
            }
            // Annotation fills get the same two calls in the same order as the axis titles.
            if (m_listAnnotations != null)
                foreach (var a in m_listAnnotations)
                {
                    if (a.m_fill != null)
                    {
                        if (a.m_fill.m_bitmapFill != null)
                            a.m_fill.m_bitmapFill.mttkn();
                        a.m_fill.mtuov();
                    }
                }

            // Rectangles, surface grid series and surface mesh series only have mttkn called on
            // their bitmap fill, when one exists.
            if (m_listRectangles != null)
            {
                foreach (var a in m_listRectangles)
                {
                    if (a.m_rectangleFill != null)
                        a.m_rectangleFill.mttkn();
                }
            }

            if (m_listSurfaceGridSeries3D != null)
                foreach (var a in m_listSurfaceGridSeries3D)
                {
                    if (a.m_bitmapFill != null)
                        a.m_bitmapFill.mttkn();
                }

            if (m_listSurfaceMeshSeries3D != null)
                foreach (var a in m_listSurfaceMeshSeries3D)
                {
                    if (a.m_bitmapFill != null)
                        a.m_bitmapFill.mttkn();
                }

            // Mesh models are processed only when jjkrh.mttkf(mtqcj, false) returns true, and only
            // those with a non-null mtyxb.
            if (global::jjkrh.mttkf(mtqcj, false) && m_listMeshModels != null)
            {
                foreach (var mesh in m_listMeshModels)
                {
                    if (mesh.mtyxb != null)
                        mesh.mtyxb.mtrzl.mttsw();
                }
            }
        }

        internal void mtvkk()
        {
            // Without mtqcj the method returns silently. A null mtzbk throws, and that check comes
            // before the check on the rendering engine.
            if (null == mtqcj)
                return;

            if (null == mtzbk)
                throw new Exception(@"Chart is null");

            ElvaRo.RenderingEngine.IRenderingEngine rdEngine = mtqcj.m_rd;
            if (null == rdEngine)
                return;

            // mudzf runs first, then every state call below precedes muegg, so the draw in muegg
            // runs with all these settings already applied.
            rdEngine.mudzf();

            rdEngine.mtter(global::jjklw.mtsca, global::jjkly.mtrbe);
            rdEngine.mtyqq(mtzid);
            rdEngine.mtten(true);
            rdEngine.mtter(global::jjklw.mtsfo, global::jjkme.mtsgx);
            rdEngine.mtter(global::jjklw.mtseg, global::jjkme.mtsgx);
            rdEngine.mtter(global::jjklw.mtsfn, global::jjkmc.mtrum);
            rdEngine.mtter(global::jjklw.mtsbz, global::jjkmc.mtrum);
            rdEngine.mtter(global::jjklw.mtsfm, global::jjkmc.mtrul);
            rdEngine.mtter(global::jjklw.mtsby, global::jjkmc.mtrul);
            rdEngine.mtter(global::jjklw.mtsch, false);
            rdEngine.mtter(global::jjklw.mtsdg, false);
            // mtvkg(true) and mtvkg(false) bracket the muegg call, so the true setting holds only
            // while mtzbk draws.
            mtqcj.mtvkg(true);
            mtzbk.muegg(rdEngine);
            mtqcj.mtvkg(false);
        }
    }
}
