/*
 * Turns pointer gestures in the 3D view into axis range changes and a zoom-box preview, and keeps
 * parent links and item counts of the view's children up to date. StartPanZoom captures the
 * starting minimum and maximum of the two primary axes a pan mode moves. PanCamera then sets those
 * axes on each move from the captured ranges, using where the cursor ray rbmot meets a face of the
 * box, as found by IntersectXYPlane, IntersectXZPlane or IntersectYZPlane. ZoomCamera uses the
 * same helpers to build the corners rbmro and rbmrp of a zoom box and hands them to the renderer,
 * while ZoomAxisAtPosition rescales a single axis around one coordinate. SetNewParent and
 * UpdateViewItemCount compare list sizes with shared cached counters so callers learn when content
 * changed, and OnDeserialized restores non-serialized state after a load.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Series3D;
using System.Windows;
using System.Runtime.Serialization;
using static ElvaRo.WPF.Charting.Views.View2D;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    /// <exclude/>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Rescales one axis by the zoom factor so that the value under position keeps its relative
        /// place along the axis. The relative position (half length minus position) divided by
        /// length is 1 at -length/2, 0.5 at the centre and 0 at +length/2.
        /// </summary>
        void ZoomAxisAtPosition(bool zoomIn, Axis3DBase axis, double position)
        {
            // If an axis disallows user interaction or mouse scaling, the method returns and
            // nothing is changed, including the update counter below.
            if (!axis.m_bUserInteraction || !axis.m_bAllowMouseScaling)
                return;

            // Get zoom factor
            double dZoomFactor = m_zoomPanOptions.m_dZoomFactor;

            // What is the total length of this axis?
            double dLength = 0;
            // The axis dimension selects which box extent serves as its length. Any dimension
            // other than X or Y falls to the depth.
            if (axis.m_dimension == AxisDimension3D.X)
                dLength = m_dimensions.m_dWidth;
            else if (axis.m_dimension == AxisDimension3D.Y)
                dLength = m_dimensions.m_dHeight;
            else
                dLength = m_dimensions.m_dDepth;
            double dLength2 = dLength / 2.0;

            // Both ends stay zero only if neither branch assigns them, which cannot happen because
            // the if and else branches below cover every scale type.
            double dNMin = 0;
            double dNMax = 0;

            // Linear axes scale the value range directly. Every other scale type scales a span in
            // coordinate units and converts the span ends back to values.
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // Calculate range relative position
                double dRelative = ((dLength2) - position) / dLength;

                // Calculate range size
                double dRangeSize = axis.m_dMaximum - axis.m_dMinimum;

                // Calculate range size after zooming
                double dRangeHalfSize = (zoomIn ? dRangeSize / dZoomFactor : dRangeSize * dZoomFactor) ;

                // FIND VALUE AT COORDINATE
                double dVal = axis.CoordinateToValue(position, dLength);
                // Calculate parts
                if (axis.m_bReversed == false)
                {
                    // The new size is split around dVal by the relative position, so the pointed
                    // value keeps its place. Example: range 0..100, dVal 50, relative 0.5, factor
                    // 2, zoom in: new size 50, giving 25..75. At relative 1 the new minimum equals
                    // dVal, and at relative 0 the new maximum does.
                    dNMin = dVal - (dRangeHalfSize * (1.0 - dRelative));
                    dNMax = dVal + (dRangeHalfSize * dRelative);
                }
                else
                {
                    // On a reversed axis the signs flip, so dNMin comes out above dNMax by the new
                    // size. Example: dVal 50, relative 0.5 and size 50 give dNMin 75 and dNMax 25.
                    dNMin = dVal + (dRangeHalfSize * (1.0 - dRelative));
                    dNMax = dVal - (dRangeHalfSize * dRelative);
                }
            }
            else
            {
                // Get relative position
                double rel = ((dLength2) - position) / dLength;

                // Get zoom scalar 
                double zoomScalar;
                // Zooming in shrinks the coordinate span by the factor and zooming out grows it.
                // With factor 2, a span of 100 becomes 50 or 200.
                if (zoomIn == true)
                    zoomScalar = 1.0 / dZoomFactor;
                else
                    zoomScalar = dZoomFactor;

                // Calculate new range
                double newRangeLength = dLength * zoomScalar;
                // The span is placed so position keeps its relative place. Example: length 100,
                // position 0 (relative 0.5), factor 2, zoom in: span 50 from -25 to 25. With
                // position 30 instead, relative is 0.2 and the span runs from -10 to 40.
                double newRangeMin = position - ((1 - rel) * newRangeLength);
                double newRangeMax = newRangeMin + newRangeLength;

                // Convert values
                dNMin = axis.CoordinateToValue(newRangeMin, dLength);
                // Each span end is converted separately, so any non-linear mapping is applied at
                // the ends and not to the span size.
                dNMax = axis.CoordinateToValue(newRangeMax, dLength);

                // On a reversed axis the two converted values are swapped before they are applied,
                // so the pair handed to SetRange is in the opposite order from the coordinate
                // ends.
                if (axis.m_bReversed)
                {
                    double dTemp = dNMin;
                    dNMin = dNMax;
                    dNMax = dTemp;
                }

            }
            // Apply values

            lock(m_Chart.m_updateLock)
            {
                // m_iUpdateCount stays raised while SetRange runs and is lowered after it. The
                // lock guards each change to the counter but is not held during SetRange itself.
                m_Chart.m_iUpdateCount++;
            }

            axis.SetRange(dNMin, dNMax);

            lock (m_Chart.m_updateLock)
            {
                m_Chart.m_iUpdateCount--;
            }

        }

        /// <summary>
        /// Rebuilds the fields that are not serialized. rbmrt starts at Double.MinValue in all
        /// three components, while m_valueZoomStart and m_valueZoomEnd start at zero.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Create non-serialized variables
            rbmrb = new List<WallBase>();
            // rbmrb is left empty here, while rbmrc is refilled below with the six walls.
            rbmrc = new List<WallBase>();

            // After a load, no zoom box is shown and no plane is chosen for single-axis zooming.
            m_eZoomBoxStyle = global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;
            rbmro = new Vector3();
            rbmrp = new Vector3();
            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
            rbmrt = new ElvaRo.RenderingDefinitions.PointDouble3D( Double.MinValue, Double.MinValue, Double.MinValue );
            m_valueZoomStart = new PointDouble3D();
            m_valueZoomEnd = new PointDouble3D();

            // _boundingBox is rebuilt around the deserialized m_frameBoxInt, with this view passed
            // as its owner.
            _boundingBox = new FrameBoxObject( this, m_frameBoxInt );

            // The walls go into rbmrc in the order bottom, top, left, right, back, front. Nothing
            // here checks them for null, so all six must have been restored by deserialization.
            rbmrc.Add(m_wallBottom);
            rbmrc.Add(m_wallTop);
            rbmrc.Add(m_wallLeft);
            rbmrc.Add(m_wallRight);
            rbmrc.Add(m_wallBack);
            rbmrc.Add(m_wallFront);

            // Only the walls are reparented here. Axes, series, models and the legend get their
            // links in SetNewParent.
            m_wallBottom.SetNewParent( this );
            m_wallTop.SetNewParent( this );
            m_wallLeft.SetNewParent( this );
            m_wallRight.SetNewParent( this );
            m_wallFront.SetNewParent( this );
            m_wallBack.SetNewParent( this );
        }

        /// <summary>
        /// Sets this view as parent of every child it owns and reports whether anything changed.
        /// Each result is combined with |=, which always evaluates its right side, so every child
        /// is reparented even after changed is already true. Null fields, null lists and null list
        /// entries are skipped.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            // The base class handles its own members first, and its result seeds changed.
            bool changed = base.SetNewParent(parent);

            if (m_zoomPanOptions != null)
                changed |= m_zoomPanOptions.SetNewParent(this);

            if (m_XAxisPrimary3D != null)
                changed |= m_XAxisPrimary3D.SetNewParent(this);

            if (m_XAxisSecondary3D != null)
                changed |= m_XAxisSecondary3D.SetNewParent(this);

            if (m_YAxisPrimary3D != null)
                changed |= m_YAxisPrimary3D.SetNewParent(this);

            if (m_YAxisSecondary3D != null)
                changed |= m_YAxisSecondary3D.SetNewParent(this);

            if (m_ZAxisPrimary3D != null)
                changed |= m_ZAxisPrimary3D.SetNewParent(this);

            if (m_ZAxisSecondary3D != null)
                changed |= m_ZAxisSecondary3D.SetNewParent(this);

            if (m_wallBottom != null)
                changed |= m_wallBottom.SetNewParent(this);

            if (m_wallTop != null)
                changed |= m_wallTop.SetNewParent(this);

            if (m_wallLeft != null)
                changed |= m_wallLeft.SetNewParent(this);

            if (m_wallRight != null)
                changed |= m_wallRight.SetNewParent(this);

            if (m_wallFront != null)
                changed |= m_wallFront.SetNewParent(this);

            if (m_wallBack != null)
                changed |= m_wallBack.SetNewParent(this);

            if (_boundingBox != null)
                changed |= _boundingBox.SetNewParent(this);

            // The series list is fetched once and reused by the series-count check near the end of
            // the method.
            List<SeriesBase3D> list_series = GetAll3DSeries();

            foreach (SeriesBase3D series in list_series)
            {
                changed |= series.SetNewParent(this);
            }

            // A different mesh-model count marks a change even when no remaining model reports
            // one, for example after a model was removed. A null list counts as zero. rbmri is
            // shared with UpdateViewItemCount.
            int modelCount = m_listMeshModels != null ? m_listMeshModels.Count : 0;
            if (rbmri != modelCount)
            {
                changed = true;
                rbmri = modelCount;
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel model in m_listMeshModels)
                {
                    if (model != null)
                        changed |= model.SetNewParent(this);
                }
            }

            // Same count check for volume models, using the counter rbmrj.
            modelCount = m_listVolumeModels != null ? m_listVolumeModels.Count : 0;
            if (rbmrj != modelCount)
            {
                changed = true;
                rbmrj = modelCount;
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel model in m_listVolumeModels)
                {
                    if (model != null)
                        changed |= model.SetNewParent(this);
                }
            }

            // Same count check for rectangles, using the counter rbmrk.
            modelCount = m_listRectangles != null ? m_listRectangles.Count : 0;
            if (rbmrk != modelCount)
            {
                changed = true;
                rbmrk = modelCount;
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles)
                {
                    if (rect != null)
                        changed |= rect.SetNewParent(this);
                }
            }

            // Annotations and polygons are reparented, but unlike the models and rectangles their
            // counts are not compared here.
            if (m_listAnnotations != null)
			{
				foreach (Annotation3D b in m_listAnnotations)
				{
					if (b != null)
						changed |= b.SetNewParent(this);
				}
			}

			if (m_listPolygons != null)
			{
				foreach (Polygon3D b in m_listPolygons)
				{
					if (b != null)
						changed |= b.SetNewParent(this);
				}
			}

			// The legend box is reparented before the series-count check, which may free its icon
			// data.
			if (m_legendBox3D != null)
                changed |= m_legendBox3D.SetNewParent(this);


            // A change in the series count refreshes the legend, when it is visible, and calls
            // FreeAllSeriesDrawData, but it does not set changed. On its own it does not make this method return
            // true.
            int iSeriesCount = list_series.Count;
            if (iSeriesCount != m_listPreviousSeriesCount)
            {
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    FreeAllLegendBoxIconData();
                    PendingFreeLegendBoxIconData();
                }
                FreeAllSeriesDrawData(false);
                // Storing the new count makes each count difference trigger the freeing only once.
                m_listPreviousSeriesCount = iSeriesCount;
            }

            return changed;
        }

        /// <summary>
        /// Compares the size of each item list with its cached count, updates every cache and
        /// returns true if at least one differed. A null list counts as zero, and all ten checks
        /// always run, so one call brings every cache up to date. Example: with rbmrh at 2 and
        /// three bar series, the call returns true and rbmrh becomes 3; a second call with no list
        /// change returns false.
        /// </summary>
        internal bool UpdateViewItemCount()
        {
            bool changed = false;
            if (rbmrh != (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0))
            {
                changed = true;
                rbmrh = m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0;
            }

            int modelCount =  m_listPointLineSeries3D!=null?m_listPointLineSeries3D.Count:0;
            if( rbmrg != modelCount )
            {
                changed = true;
                rbmrg = modelCount;
            }

            modelCount = ( m_listSurfaceGridSeries3D == null ? 0 : m_listSurfaceGridSeries3D.Count );
            if( rbmre != modelCount )
            {
                changed = true;
                rbmre = modelCount;
            }

            modelCount = ( m_listSurfaceMeshSeries3D == null ? 0 : m_listSurfaceMeshSeries3D.Count );
            if( rbmrd != modelCount )
            {
                changed = true;
                rbmrd = modelCount;
            }

            modelCount = ( m_listWaterfallSeries3D == null ? 0: m_listWaterfallSeries3D.Count );
            if( rbmrf != modelCount )
            {
                changed = true;
                rbmrf = modelCount;
            }

            modelCount = ( m_listAnnotations == null ? 0 : m_listAnnotations.Count );
            if( rbmkg != modelCount )
            {
                changed = true;
                rbmkg = modelCount;
            }

            // rbmri, rbmrj and rbmrk are also updated by SetNewParent. A difference already
            // recorded there is therefore not reported again here, and the reverse also holds.
            modelCount = ( m_listMeshModels == null ? 0 : m_listMeshModels.Count );
            if( rbmri != modelCount )
            {
                changed = true;
                rbmri = modelCount;
            }

            modelCount = ( m_listVolumeModels == null ? 0 : m_listVolumeModels.Count );
            if( rbmrj != modelCount )
            {
                changed = true;
                rbmrj = modelCount;
            }

            modelCount = ( m_listRectangles == null ? 0 : m_listRectangles.Count );
            if( rbmrk != modelCount )
            {
                changed = true;
                rbmrk = modelCount;
            }

            modelCount = ( m_listLights == null ? 0 : m_listLights.Count );
            if( rbmxk != modelCount )
            {
                changed = true;
                rbmxk = modelCount;
            }

            return changed;
        }

        /// <summary>
        /// Records the starting minimum and maximum of the two primary axes that the pan mode
        /// moves, as pair A and pair B. PanCamera offsets from these values during the drag, so
        /// this must run before it.
        /// </summary>
        internal override void StartPanZoom( int x, int y, UserInteractiveDeviceButtonAction3D action )
        {
            // The switch reads m_userInteractiveDeviceAction after the base call has run.
            base.StartPanZoom( x, y, action );

            // Actions not listed below leave the stored start ranges as they were.
            switch( m_userInteractiveDeviceAction )
            {
                // Plain Pan stores the same X and Z ranges as PanPrimaryXZ.
                case UserInteractiveDeviceButtonAction3D.Pan:
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;

                // For XY, pair A is the X axis and pair B is the Y axis.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
                    break;

                // For YZ, pair A is the Y axis and pair B is the Z axis, so PanCamera uses pair A
                // for Y in this mode.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    break;

            }
            
        }

        /// <summary>
        /// Applies one pan step. Every axis range is recomputed from the range stored by
        /// StartPanZoom, not from the current range, so repeated moves within one drag do not
        /// accumulate drift. The camera target likewise comes from m_vPanZoomStartCamTarget plus
        /// delta.
        /// </summary>
        internal override void PanCamera( Vector3 delta, int x, int y )
        {
            // Panning hides any zoom box.
            m_eZoomBoxStyle = global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;

            switch( m_userInteractiveDeviceAction )
            {
                // Plain Pan only moves the camera target and leaves all axis ranges unchanged.
                case UserInteractiveDeviceButtonAction3D.Pan:
                    Vector3 v = m_vPanZoomStartCamTarget + delta;
                    m_camera.m_target.SetValues( v.X, v.Y, v.Z );
                    break;

                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    Vector3 rSP_XZ;
                    // If the cursor ray rbmot misses the chosen XZ face, this move changes
                    // nothing.
                    if (IntersectXZPlane(ref rbmot, out rSP_XZ))
                    {
                        // The range shifts by the value at the drag start point m_zoomPointIntersectStartW minus the
                        // value at the current hit point, so the content follows the pointer.
                        // Example: start point value 40, current value 50 and start range 0..100
                        // give -10..90.
                        if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPX = m_XAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                            double dZP = m_XAxisPrimary3D.CoordinateToValue(rSP_XZ.X, m_dimensions.m_dWidth);
                            double dRangePX = (dZPX - dZP);
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dRangePX,
                                                       m_rangePanOrZoomStartAMax + dRangePX);
                        }
                        else
                        {

                            // Non-linear axes shift in coordinate space instead: both start ends
                            // are converted to coordinates, moved by the delta component for this
                            // axis, and converted back. Unlike the linear branch, this uses delta
                            // rather than the plane hit point.
                            double dMaxLength = m_dimensions.m_dWidth;
                            double minPos = m_XAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMin, dMaxLength) + delta.X;
                            double maxPos = m_XAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMax, dMaxLength) + delta.X;

                            double localMinRange = m_XAxisPrimary3D.CoordinateToValue(minPos, dMaxLength);
                            double localMaxRange = m_XAxisPrimary3D.CoordinateToValue(maxPos, dMaxLength);

                            // A minimum that converts to infinity or falls below m_dZeroLogClamp
                            // is raised to m_dZeroLogClamp. An infinite maximum becomes
                            // double.MaxValue, so neither end passed to SetRange is infinite.
                            if (double.IsInfinity(localMinRange) || localMinRange < m_XAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange = m_XAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_XAxisPrimary3D.SetRange(localMinRange, localMaxRange);

                        }

                        // The Z axis gets the same treatment along the depth, using pair B.
                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPZ = m_ZAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                            double dZPTemp2 = m_ZAxisPrimary3D.CoordinateToValue(rSP_XZ.Z, m_dimensions.m_dDepth);
                            double dRangePZ = (dZPZ - dZPTemp2);
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dRangePZ,
                                                       m_rangePanOrZoomStartBMax + dRangePZ);
                        }
                        else
                        {
                            double dLength = m_dimensions.m_dDepth;
                            double minPos = m_ZAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMin, dLength) + delta.Z;
                            double maxPos = m_ZAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMax, dLength) + delta.Z;

                            double localMinRange = m_ZAxisPrimary3D.CoordinateToValue(minPos, dLength);
                            double localMaxRange = m_ZAxisPrimary3D.CoordinateToValue(maxPos, dLength);

                            if (double.IsInfinity(localMinRange) || localMinRange < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange = m_ZAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_ZAxisPrimary3D.SetRange(localMinRange, localMaxRange);
                        }
                    }
                    break;

                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    Vector3 rSP_XY;
                    // XY panning uses the face chosen by IntersectXYPlane. Pair A drives X along
                    // the width and pair B drives Y along the height, using delta.X and delta.Y in
                    // the non-linear branches.
                    if (IntersectXYPlane(ref rbmot, out rSP_XY))
                    {
                        if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPX = m_XAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                            double dZP = m_XAxisPrimary3D.CoordinateToValue(rSP_XY.X, m_dimensions.m_dWidth);
                            double dRangePX = (dZPX - dZP);

                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dRangePX,
                                                       m_rangePanOrZoomStartAMax + dRangePX);
                        }
                        else
                        {

                            double dMaxLength = m_dimensions.m_dWidth;
                            double minPos = m_XAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMin, dMaxLength) + delta.X;
                            double maxPos = m_XAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMax, dMaxLength) + delta.X;

                            double localMinRange = m_XAxisPrimary3D.CoordinateToValue(minPos, dMaxLength);
                            double localMaxRange = m_XAxisPrimary3D.CoordinateToValue(maxPos, dMaxLength);

                            if (double.IsInfinity(localMinRange) || localMinRange < m_XAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange = m_XAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_XAxisPrimary3D.SetRange(localMinRange, localMaxRange);
                        }

                        // The linear Y shift follows the same rule: start-point value minus
                        // current value is added to both ends of pair B.
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPY = m_YAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dZPTemp2 = m_YAxisPrimary3D.CoordinateToValue(rSP_XY.Y, m_dimensions.m_dHeight);
                            double dRangePY = (dZPY - dZPTemp2);

                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dRangePY,
                                                       m_rangePanOrZoomStartBMax + dRangePY);
                        }
                        else
                        {
                            double dLength = m_dimensions.m_dHeight;
                            double minPos = m_YAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMin, dLength) + delta.Y;
                            double maxPos = m_YAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMax, dLength) + delta.Y;

                            double localMinRange = m_YAxisPrimary3D.CoordinateToValue(minPos, dLength);
                            double localMaxRange = m_YAxisPrimary3D.CoordinateToValue(maxPos, dLength);

                            if (double.IsInfinity(localMinRange) || localMinRange < m_YAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange = m_YAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_YAxisPrimary3D.SetRange(localMinRange, localMaxRange);

                        }
                    }
                    break;

                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:                    
                    Vector3 rSP_YZ;
                    // YZ panning drives Y along the height from pair A and Z along the depth from
                    // pair B, matching what StartPanZoom stored for this mode.
                    if( IntersectYZPlane( ref rbmot, out rSP_YZ ) )
                    {
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPY = m_YAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dZP = m_YAxisPrimary3D.CoordinateToValue(rSP_YZ.Y, m_dimensions.m_dHeight);
                            double dRangePY = (dZPY - dZP);

                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dRangePY,
                                                       m_rangePanOrZoomStartAMax + dRangePY);
                        }
                        else
                        {
                            double dLength = m_dimensions.m_dHeight;
                            double minPos = m_YAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMin, dLength) + delta.Y;
                            double maxPos = m_YAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartAMax, dLength) + delta.Y;                           

                            double localMinRange = m_YAxisPrimary3D.CoordinateToValue(minPos, dLength);
                            double localMaxRange = m_YAxisPrimary3D.CoordinateToValue(maxPos, dLength);

                            if (double.IsInfinity(localMinRange) || localMinRange <  m_YAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange = m_YAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_YAxisPrimary3D.SetRange(localMinRange, localMaxRange);

                        }

                        // Z uses pair B and the depth, with delta.Z in the non-linear branch.
                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZPZ = m_ZAxisPrimary3D.CoordinateToValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                            double dZP = m_ZAxisPrimary3D.CoordinateToValue(rSP_YZ.Z, m_dimensions.m_dDepth);
                            double dRangePZ = (dZPZ - dZP);

                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dRangePZ,
                                                       m_rangePanOrZoomStartBMax + dRangePZ);
                        }
                        else
                        {
                            double dLength = m_dimensions.m_dDepth;
                            double minPos = m_ZAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMin, dLength) + delta.Z;
                            double maxPos = m_ZAxisPrimary3D.ValueToCoordinate(m_rangePanOrZoomStartBMax, dLength) + delta.Z;

                            double localMinRange = m_ZAxisPrimary3D.CoordinateToValue(minPos, dLength);
                            double localMaxRange = m_ZAxisPrimary3D.CoordinateToValue(maxPos, dLength);

                            if (double.IsInfinity(localMinRange) || localMinRange < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                localMinRange =m_ZAxisPrimary3D.m_dZeroLogClamp;

                            if (double.IsInfinity(localMaxRange))
                                localMaxRange = double.MaxValue;

                            m_ZAxisPrimary3D.SetRange(localMinRange, localMaxRange);

                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Builds the zoom box corners rbmro and rbmrp for the current drag and draws the box.
        /// m_eZoomBoxStyle is reset first, so every early return leaves it at rbfla.
        /// </summary>
        internal override void ZoomCamera( int x, int y )
        {
            m_eZoomBoxStyle = global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;

            // A right-to-left drag, with x left of the mouse-down point, draws nothing when
            // right-to-left zooming is Off.
            if( x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.Off )
                return;

            // The half extents bound the box on the axes that span it fully, and they are the
            // clamp limits when zooming is limited to the graph.
            float pXHalf = (float)( m_dimensions.m_dWidth / 2.0 );
            float pYHalf = (float)( m_dimensions.m_dHeight / 2.0 );
            float pZHalf = (float)( m_dimensions.m_dDepth / 2.0 );

            // pZP starts as XY and is changed by whichever branch finds the hit point. It is
            // passed to the renderer with the box.
            ElvaRo.RenderingDefinitions.Plane3D pZP = ElvaRo.RenderingDefinitions.Plane3D.XY;

            if (m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                // Both movements must reach their thresholds. With thresholds 5 and 5, a drag of
                // 20 pixels across and 3 down returns with no box drawn.
                int iMovedX = Math.Abs(m_pnMouseDownCoord.X - x);
                int iMovedY = Math.Abs(m_pnMouseDownCoord.Y - y);

                if (iMovedX < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || iMovedY < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                    return;
            }

            // In the two-axis modes the hit point and the start point m_zoomPointIntersectStartW bound the box on the
            // plane's two axes. The remaining axis always spans the whole box, from one half
            // extent to the other.
            if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXY )
            {
                Vector3 rSP;
                // A miss on the XY face returns with no box.
                if( IntersectXYPlane( ref rbmot, out rSP ) )
                {
                    rbmro.Z = -pZHalf;
                    rbmrp.Z =  pZHalf;

                    // With the limit option on, the hit point is clamped to the box face, so the
                    // zoom box cannot extend past the graph.
                    if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                    {
                        if (rSP.X < -pXHalf) rSP.X = -pXHalf;
                        if (pXHalf < rSP.X) rSP.X = pXHalf;

                        if (rSP.Y < -pYHalf) rSP.Y = -pYHalf;
                        if (pYHalf < rSP.Y) rSP.Y = pYHalf;
                    }

                    // Corners are ordered by X only. The point with the smaller X fills rbmro, and
                    // its Y goes with it, so rbmro.Y may be greater than rbmrp.Y.
                    if( m_zoomPointIntersectStartW.X < rSP.X )
                    {
                        rbmro.X = m_zoomPointIntersectStartW.X;
                        rbmro.Y = m_zoomPointIntersectStartW.Y;
                        rbmrp.X = rSP.X;
                        rbmrp.Y = rSP.Y;
                    }
                    else
                    {
                        rbmro.X = rSP.X;
                        rbmro.Y = rSP.Y;
                        rbmrp.X = m_zoomPointIntersectStartW.X;
                        rbmrp.Y = m_zoomPointIntersectStartW.Y;
                    }
                }
                else
                    return;
            }
            else if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXZ )
            {
                pZP = ElvaRo.RenderingDefinitions.Plane3D.XZ;

                Vector3 rSP;
                // A miss on the XZ face returns with no box.
                if( IntersectXZPlane( ref rbmot, out rSP ) )
                {
                    if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                    {
                        if (rSP.X < -pXHalf) rSP.X = -pXHalf;
                        if (pXHalf < rSP.X) rSP.X = pXHalf;

                        if (rSP.Z < -pZHalf) rSP.Z = -pZHalf;
                        if (pZHalf < rSP.Z) rSP.Z = pZHalf;
                    }

                    // In XZ mode the Y extent is set with rbmro at +height/2 and rbmrp at
                    // -height/2.
                    rbmro.Y = pYHalf;
                    rbmrp.Y = -pYHalf;

                    // Corners are ordered by X, and each Z stays with the X of its own point.
                    if( m_zoomPointIntersectStartW.X < rSP.X )
                    {
                        rbmro.X = m_zoomPointIntersectStartW.X;
                        rbmro.Z = m_zoomPointIntersectStartW.Z;
                        rbmrp.X = rSP.X;
                        rbmrp.Z = rSP.Z;
                    }
                    else
                    {
                        rbmro.X = rSP.X;
                        rbmro.Z = rSP.Z;
                        rbmrp.X = m_zoomPointIntersectStartW.X;
                        rbmrp.Z = m_zoomPointIntersectStartW.Z;
                    }
                }
                else
                    return;
            }
            else if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomYZ )
            {
                pZP = ElvaRo.RenderingDefinitions.Plane3D.YZ;

                Vector3 rSP;
                // A miss on the YZ face returns with no box.
                if( IntersectYZPlane( ref rbmot, out rSP ) )
                {
                    if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                    {
                        if (rSP.Y < -pYHalf) rSP.Y = -pYHalf;
                        if (pYHalf < rSP.Y) rSP.Y = pYHalf;

                        if (rSP.Z < -pZHalf) rSP.Z = -pZHalf;
                        if (pZHalf < rSP.Z) rSP.Z = pZHalf;
                    }

                    rbmro.X = -pXHalf;
                    rbmrp.X = pXHalf;

                    // Here the ordering is by Y, and the point with the larger Y fills rbmro, the
                    // opposite of the other modes.
                    if( m_zoomPointIntersectStartW.Y < rSP.Y )
                    {
                        rbmro.Y = rSP.Y;
                        rbmro.Z = rSP.Z;
                        rbmrp.Y = m_zoomPointIntersectStartW.Y;
                        rbmrp.Z = m_zoomPointIntersectStartW.Z;
                    }
                    else
                    {
                        rbmro.Y = m_zoomPointIntersectStartW.Y;
                        rbmro.Z = m_zoomPointIntersectStartW.Z;
                        rbmrp.Y = rSP.Y;
                        rbmrp.Z = rSP.Z;
                    }
                }
                else
                    return;
            }
            else if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomX )
            {
                // Single-axis zooms use the plane named by m_zoomPlaneForSingleAxis. If m_zoomPlaneForSingleAxis names no plane
                // containing this axis, or the ray misses that plane, nothing is drawn. pZP
                // follows the plane that was used.
                Vector3 rSP;

                if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.XZ;
                else if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.XY;
                else
                    return;

                // Only the zoomed axis is clamped, because the other two span the full box.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (rSP.X < -pXHalf) rSP.X = -pXHalf;
                    if (pXHalf < rSP.X) rSP.X = pXHalf;
                }

                // The X ends are ordered so that rbmro.X is at most rbmrp.X. Y and Z then span the
                // whole box.
                if( m_zoomPointIntersectStartW.X < rSP.X )
                {
                    rbmro.X = m_zoomPointIntersectStartW.X;
                    rbmrp.X = rSP.X;
                }
                else
                {
                    rbmro.X = rSP.X;
                    rbmrp.X = m_zoomPointIntersectStartW.X;
                }

                rbmro.Y = pYHalf;
                rbmro.Z = -pZHalf;
                rbmrp.Y = -pYHalf;
                rbmrp.Z = pZHalf;
            }
            else if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomY )
            {
                Vector3 rSP;

                // Y zooming accepts the XY or YZ plane, the two that contain the Y axis.
                if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.XY;
                else if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.YZ;
                else
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (rSP.Y < -pYHalf) rSP.Y = -pYHalf;
                    if (pYHalf < rSP.Y) rSP.Y = pYHalf;
                }

                // The Y ends are ordered so that rbmro.Y is at most rbmrp.Y.
                if( m_zoomPointIntersectStartW.Y < rSP.Y )
                {
                    rbmro.Y = m_zoomPointIntersectStartW.Y;
                    rbmrp.Y = rSP.Y;
                }
                else
                {
                    rbmro.Y = rSP.Y;
                    rbmrp.Y = m_zoomPointIntersectStartW.Y;
                }

                rbmro.X = -pXHalf;
                rbmro.Z = -pZHalf;
                rbmrp.X = pXHalf;
                rbmrp.Z = pZHalf;
            }
            else if( m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomZ )
            {
                Vector3 rSP;

                // Z zooming accepts the XZ or YZ plane, the two that contain the Z axis.
                if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.XZ;
                else if( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane( ref rbmot, out rSP ) )
                    pZP = ElvaRo.RenderingDefinitions.Plane3D.YZ;
                else
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (rSP.Z < -pZHalf) rSP.Z = -pZHalf;
                    if (pZHalf < rSP.Z) rSP.Z = pZHalf;
                }

                // The Z ends are ordered so that rbmro.Z is at most rbmrp.Z.
                if( m_zoomPointIntersectStartW.Z < rSP.Z )
                {
                    rbmro.Z = m_zoomPointIntersectStartW.Z;
                    rbmrp.Z = rSP.Z;
                }
                else
                {
                    rbmro.Z = rSP.Z;
                    rbmrp.Z = m_zoomPointIntersectStartW.Z;
                }

                rbmro.X = -pXHalf;
                rbmro.Y = -pYHalf;
                rbmrp.X = pXHalf;
                rbmrp.Y = pYHalf;
            }
            // The Off case has already returned, so a right-to-left drag that reaches here draws
            // an Out box only when the option is ZoomOut. Any other drag draws an In box.
            if (x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
                m_eZoomBoxStyle = ElvaRo.RenderingDefinitions.ZoomBoxStyle.Out;
            else
                m_eZoomBoxStyle = ElvaRo.RenderingDefinitions.ZoomBoxStyle.In;
            // DRAW THE RECTANGLE
            if ( m_eZoomBoxStyle == ElvaRo.RenderingDefinitions.ZoomBoxStyle.In )
            {
                // Create3DBoxTube builds into m_ddZoomBox and m_ddZoomBoxEdge by reference. The In
                // and Out calls differ only in which edge line style they pass.
                m_Chart.m_rd.Create3DBoxTube(ref m_ddZoomBox, ref m_ddZoomBoxEdge, m_eZoomBoxStyle,
                                 m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut,
                                 rbmro, rbmrp,
                                 (m_zoomPanOptions.m_colorZoomBox.ToArgb()), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
                                 (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iColorCached,
                                 pZP );
            }
            else
            {
                m_Chart.m_rd.Create3DBoxTube( ref m_ddZoomBox, ref m_ddZoomBoxEdge, m_eZoomBoxStyle,
                                 m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut,
                                 rbmro, rbmrp,
                                 (m_zoomPanOptions.m_colorZoomBox.ToArgb()), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                                 (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iColorCached,
                                 pZP );
            }
        }

        /// <summary>
        /// Intersects the ray with whichever XY face of the box the view looks at. The face at z =
        /// -depth/2 is tried first. If the angle between the reversed m_rayMouseDown direction and its
        /// normal exceeds 90 degrees, compared in radians, the face at +depth/2 is used instead,
        /// and exactly 90 keeps the first face. The face is chosen from m_rayMouseDown, while the hit test
        /// uses the ray argument. Returns false when the ray does not meet the plane.
        /// </summary>
        bool IntersectXYPlane( ref Ray ray, out Vector3 intersection )
        {
            // The plane is built from a point and a normal. Its point at z = -depth/2 places it on
            // the back or front face of the box.
            Plane zp = new Plane( new Vector3( 0, 0, (float)( -m_dimensions.m_dDepth / 2.0 ) ), new Vector3( 0, 0, -1 ) );
            double pfResult = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, zp.Normal );

            if( ( 90.0 * Math.PI / 180.0 ) < pfResult )
                zp = new Plane( new Vector3( 0, 0, (float)( m_dimensions.m_dDepth / 2.0 ) ), new Vector3( 0, 0, 1 ) );

            // The hit test uses the ray argument, so the hit point moves with the cursor while the
            // face stays chosen by m_rayMouseDown.
            return zp.Intersects( ref ray, out intersection );
        }
        /// <summary>
        /// Uses the same face choice as IntersectXYPlane, for the horizontal faces. The face at y =
        /// +height/2 with normal +Y is tried first, and the face at -height/2 is used when the
        /// angle to the reversed m_rayMouseDown direction exceeds 90 degrees.
        /// </summary>
        bool IntersectXZPlane( ref Ray ray, out Vector3 intersection )
        {
            Plane zp = new Plane( new Vector3( 0, (float)( m_dimensions.m_dHeight / 2.0 ), 0 ), new Vector3( 0, 1, 0 ) );
            double pfResult = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, zp.Normal );

            if( ( 90.0 * Math.PI / 180.0 ) < pfResult )
                zp = new Plane( new Vector3( 0, (float)( -m_dimensions.m_dHeight / 2.0 ), 0 ), new Vector3( 0, -1, 0 ) );

            return zp.Intersects( ref ray, out intersection );
        }
        /// <summary>
        /// Picks one of the side faces: x = -width/2 with normal -X first, otherwise x = +width/2.
        /// The point's Z of -depth/2 does not move the plane, because the normal has no Z
        /// component.
        /// </summary>
        bool IntersectYZPlane( ref Ray ray, out Vector3 intersection )
        {
            Plane zp = new Plane( new Vector3( (float)( -m_dimensions.m_dWidth / 2.0 ), 0, (float)( -m_dimensions.m_dDepth / 2.0 ) ), new Vector3( -1, 0, 0 ) );
            double pfResult = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, zp.Normal );

            // The comparison is done in radians, and an angle of exactly 90 degrees keeps the face
            // at -width/2.
            if( ( 90.0 * Math.PI / 180.0 ) < pfResult )
                zp = new Plane( new Vector3( (float)( m_dimensions.m_dWidth / 2.0 ), 0, (float)( -m_dimensions.m_dDepth / 2.0 ) ), new Vector3( 1, 0, 0 ) );

            return zp.Intersects( ref ray, out intersection );
        }
    }
}
