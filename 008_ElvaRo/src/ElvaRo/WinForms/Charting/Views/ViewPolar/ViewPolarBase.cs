/*
 * Holds the polar view's collections of line, area and intensity-grid series, sectors, event
 * markers and annotations, together with its zoom/pan options, and keeps them attached to this
 * view as their parent node. Collection setters and ChangeParentChartNode re-parent every child,
 * and Dispose releases them. CheckSizeChange and ChangeParentChartNode compare list counts with
 * stored snapshots to decide when draw data or legend icons must be rebuilt. Device input is
 * routed to sectors before the base view gets it. Series are queried for data bounds,
 * nearest-point hit testing and enumeration, and mouse-wheel pan and zoom change an AxisPolar's
 * range.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.RenderingDefinitions;

#pragma warning disable 1591

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	/// <summary>
	/// Polar chart view's base class.
	/// </summary>
    [Description("Polar chart view's base class.")]
    [Serializable] [TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class ViewPolarBase : ViewRoundBase
	{
		// Hooks that the subclasses override; the base does nothing.
		// One virtual under three names: ViewPolar.RefreshInternalDataStructures, this class' CheckSizeChange and the draw pass'
		// UpdateViewItemCount (LanneRen.LegendPieAndPolar) are UpdateViewItemCount, each calling the base's.
		internal virtual bool RefreshInternalDataStructures() { return CheckSizeChange(); }
		internal override bool UpdateViewItemCount() { return RefreshInternalDataStructures(); }
		internal virtual void CreateDataCursorPolar() { }
		internal virtual void InvalidateImages() { }

		#region fields and const
		/// <summary>
		/// Sector count seen by ChangeParentChartNode the last time it ran; it is kept apart from
		/// m_iPreviousAmountOfSectors, which only CheckSizeChange updates.
		/// </summary>
		int m_iPreviousTimerSectorCount = 0;

		/// <summary>
		/// Count snapshots used by CheckSizeChange; they are not serialized, so after
		/// deserialization they start at 0 and the first check reports a change for any non-empty
		/// list.
		/// </summary>
		[NonSerialized]
		private int m_iPreviousAmountOfLineSeries = 0;
		[NonSerialized]
		private int m_iPreviousAmountOfAreaSeries = 0;
		[NonSerialized]
		private int m_iPreviousAmountOfSectors = 0;

		/// <summary>
		/// Owned by this view: CreateZoomPanOptions and SetZoomPanOptions dispose the previous
		/// instance before replacing it, and Dispose releases it.
		/// </summary>
		internal	ZoomPanOptionsPolar				m_zoomPanOptions;

		// polar view constructors

		internal ViewPolarBase ()
		{
		}

		internal ViewPolarBase (LightningChart chart) : base (chart)
		{
		}

		internal	PointLineSeriesPolarList		m_listPolarLineSeries = new PointLineSeriesPolarList();

		internal	AreaSeriesPolarList				m_listAreaSeriesPolar = new AreaSeriesPolarList();

		internal	IntensityGridSeriesPolarList m_listIntensityGridSeries = new IntensityGridSeriesPolarList();

		internal	PolarEventMarkerList			m_listEventMarkers = new PolarEventMarkerList();

		internal	AnnotationPolarList				m_listAnnotations = new AnnotationPolarList();

		internal	SectorList						m_listSectors = new SectorList();
		#endregion

		/// <summary>
		/// Replaces every collection with an empty list before base.Construct runs, so the lists
		/// already exist during the base construction.
		/// </summary>
		protected override void Construct ()
		{
			m_listAnnotations			= new AnnotationPolarList();
			m_listAreaSeriesPolar		= new AreaSeriesPolarList();
			m_listPolarLineSeries		= new PointLineSeriesPolarList();
			m_listIntensityGridSeries	= new IntensityGridSeriesPolarList();
			m_listSectors				= new SectorList();
			m_listEventMarkers			= new PolarEventMarkerList();

			base.Construct ();
		}


		#region Lifecycle management functions
		// All functions required to control LanneRenData lifecycle

		/// <summary>
		/// dispose all data
		/// </summary>
		/// <param name="disposing">boolean value from dispose</param>
		protected override void Dispose (bool disposing)
		{
			// Child items are disposed only on an explicit dispose, but the references are cleared
			// in both cases.
			if (disposing)
			{
				if (m_listAreaSeriesPolar != null)
					m_listAreaSeriesPolar.DisposeAllAndClear();

				if (m_listPolarLineSeries != null)
					m_listPolarLineSeries.DisposeAllAndClear();

				if (m_listEventMarkers != null)
					m_listEventMarkers.DisposeAllAndClear();

				if (m_listSectors != null)
					m_listSectors.DisposeAllAndClear();

				if (m_listAnnotations != null)
					m_listAnnotations.DisposeAllAndClear();

				if (m_listIntensityGridSeries != null)
					m_listIntensityGridSeries.DisposeAllAndClear();

				if (m_zoomPanOptions != null)
					m_zoomPanOptions.Dispose();
			}
			m_zoomPanOptions			= null;
			m_listSectors				= null;
			m_listEventMarkers			= null;
			m_listPolarLineSeries		= null;
			m_listAreaSeriesPolar		= null;
			m_listAnnotations			= null;
			m_listIntensityGridSeries	= null;

			// Call base classes dispose function
			base.Dispose (disposing);
		}

		/// <summary>
		/// Re-parents the zoom options, series, sectors and event markers to this view and ORs
		/// their change flags together, so the result is true if any child reported a change.
		/// </summary>
		internal override bool ChangeParentChartNode(IChartNodeInt pIns)
		{
			bool bChanged = base.ChangeParentChartNode(pIns);

			if (m_zoomPanOptions != null)
				bChanged |= m_zoomPanOptions.ChangeParentChartNode(this);

			foreach (AreaSeriesPolar item in m_listAreaSeriesPolar)
				if (item != null)
					bChanged |= item.ChangeParentChartNode (this);

			foreach (PointLineSeriesPolar item in m_listPolarLineSeries)
				if (item != null)
					bChanged |= item.ChangeParentChartNode (this);

			if (m_listSectors != null)
				foreach (Sector item in m_listSectors)
					if (item != null)
						bChanged |= item.ChangeParentChartNode (this);

			// A change in sector count since the last call invalidates draw data, and the legend
			// icons are freed only when the legend box is visible, because sectors have legend
			// entries.
			if (m_listSectors != null && m_listSectors.Count != m_iPreviousTimerSectorCount)
			{
				InvalidateDrawData(false);
				if (m_legendBox != null && m_legendBox.m_bVisible)
					// update legend
					FreeAllLegendBoxIconData();
				m_iPreviousTimerSectorCount = m_listSectors.Count;
			}

			if (m_listEventMarkers != null)
				foreach (PolarEventMarker item in m_listEventMarkers)
					if (item != null)
						bChanged |= item.ChangeParentChartNode (this);

			return bChanged;
		}
		#endregion

		#region Data and data-access

		/// <summary>
		/// Sector draw data depends on axis state, so it is disposed once the axes are marked
		/// initialized.
		/// </summary>
		internal override void SetViewAxisInitialized()
		{
			base.SetViewAxisInitialized();

			if (m_listSectors != null)
				foreach (Sector item in m_listSectors)
					item.DisposeDrawData();
		}

		protected override void FreeZoomDrawData ()
		{
			base.FreeZoomDrawData ();
		}

		/// <summary>
		/// Any existing legend box is disposed before a polar one replaces it.
		/// </summary>
		protected override void CreateLegendBox ()
		{
			if (m_legendBox != null)
			{
				m_legendBox.Dispose();
			}

			m_legendBox = new LegendBoxPolar(this);
		}

		protected override void CreateZoomPanOptions()
		{
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }

            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
		}

		/// <summary>
		/// Assigning the current instance does nothing, so the options being set are never
		/// disposed; a new non-null instance is re-parented to this view.
		/// </summary>
		protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
		{
			if (value != m_zoomPanOptions)
			{
				if (m_zoomPanOptions != null)
				{
					m_zoomPanOptions.Dispose();
				}
				
				m_zoomPanOptions = value;
				
				if (m_zoomPanOptions != null)
				{
					m_zoomPanOptions.ChangeParentChartNode(this);
				}
			}
		}
		#endregion

		#region Events overrides

		/// <summary>
		/// Sectors tied to the axis that sent the change have their draw data freed when bit 0x80
		/// is set, bits 0x10 or 0x40 dispose every sector's draw data, and a sector sender with bit
		/// 0x20 frees only its own data, before the base handles the event.
		/// </summary>
		internal override void ExecPropertyChanged(object sender, object ownerData, uint propMask, string propertyName)
		{
            AxisRoundBase inAxis = sender as AxisRoundBase;
            if (inAxis != null && (propMask & 0x80u) == 0x80u)
			{
                if (m_listSectors != null)
                    foreach (Sector sector in m_listSectors)
                        if (sector.m_axisPolar == inAxis)
                            sector.FreeDrawData();
			}

			if ((propMask & (0x00000010u | 0x00000040u)) != 0)
            {
                if (m_listSectors != null)
                    foreach (Sector sector in m_listSectors)
                        // Refresh axis values in sectors
                        sector.DisposeDrawData();
			}

			Sector inSec = sender as Sector;
			if(inSec != null && (propMask & 0x00000020u) == 0x00000020u)
                inSec.FreeDrawData();

			base.ExecPropertyChanged(sender, ownerData, propMask, propertyName);
		}
		#endregion

		#region Input devices
		/// <summary>
		/// For a legend-box item, the first sector whose legend entry is under the pointer toggles
		/// its visibility on a click and frees its draw data; a hover or press on the title also
		/// stops the search, and any of these cases skips the base handling.
		/// </summary>
		protected override void HandleDeviceButtonUpAction (UserInteractiveDeviceEventArgs eventArguments,UserInteractiveDeviceEventType eventType,
								   bool bIsOutsideGraphArea, ref bool bMousedObjectFirst,ref bool bExit,UserInteractiveObject item)
		{
			bool bUpdateStatus=true;

			if (item is LegendBoxRound && m_listSectors != null)
			{
				foreach (Sector sector in m_listSectors)
				{
					LegendBoxObject legend = sector;
					if (legend.HandleMouseOver(eventArguments, m_legendBox, this))
					{
						if (HandleLegendBoxClick(eventArguments, m_legendBox))
						{
							sector.m_bVisible = !sector.m_bVisible;
						}
						sector.FreeDrawData();
						bExit=true;
						bUpdateStatus = false;
						break;
					}
					// Check animations related to title. Do not contain clicking
					else if (legend.HandleMouseOverTitle(eventArguments, m_legendBox, this))
					{
						bExit=true;
						bUpdateStatus = false;
						break;
					}
					else if (!m_legendBox.m_bMoveFromSeriesTitle && legend.HandleTitleMouseDown(eventArguments, m_legendBox, this))
					{
						bExit=true;
						bUpdateStatus = false;
						break;
					}
				}
			}
			if (bUpdateStatus)
				base.HandleDeviceButtonUpAction (eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
		}

		/// <summary>
		/// Sectors are checked last-to-first, so the last one in the list is hit first, and they
		/// are filtered by their m_bIsBehind flag against front; the first sector that handles the
		/// press ends the check with true.
		/// </summary>
		protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int iObj = (m_listSectors != null ? m_listSectors.Count : 0) - 1; iObj >= 0; --iObj)
				{
                    Sector gaSector = m_listSectors[iObj];
					if(gaSector.m_bIsBehind != !front && HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, gaSector))
						return true;
				}
			}
			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// Every matching sector gets the button-up action, and the base check then runs in all
		/// cases.
		/// </summary>
		protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int iObj = (m_listSectors != null ? m_listSectors.Count : 0) - 1; iObj >= 0; --iObj)
				{
					Sector gaSector = m_listSectors[iObj];
					if(gaSector.m_bIsBehind != front)
					{
						HandleDeviceButtonUpAction(eventArguments , eventType, bIsOutsideGraphArea, 
							ref interactedObjectFirst, ref bExit, gaSector);
					}
				}
			}
			base.DeviceButtonUpCheck(type, eventArguments , eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
		}

		/// <summary>
		/// The first matching sector whose interaction state leaves Idle becomes the highlighted
		/// item, and the check returns true.
		/// </summary>
		protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments , UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int iObj = (m_listSectors != null ? m_listSectors.Count : 0) - 1; iObj >= 0; --iObj)
				{
					Sector gaSector = m_listSectors[iObj];
					// check left click
					if(gaSector.m_bIsBehind != front)
					{
						gaSector.ProcessUserInteraction(eventArguments , eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
						if (gaSector.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
						{
							m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = gaSector;
							return true;
						}
					}
				}
			}
			return base.DeviceButtonClickCheck(type, eventArguments , eventType, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// mibHandled is skipped so that the item already handling the move is not processed twice.
		/// </summary>
		protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int iObj = (m_listSectors != null ? m_listSectors.Count : 0) - 1; iObj >= 0; --iObj)
				{
					Sector gaSector = m_listSectors[iObj];
					if(gaSector.m_bIsBehind != front && gaSector != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, gaSector))
						return true;
				}
			}
			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
		}

		#endregion

		#region Series collection functions

		/// <summary>
		/// Base class member toString function overload
		/// </summary>
		/// <returns>object base class ToString value</returns>
		public override string ToString()
		{
			return Resources.StringPolarView;
		}
		#endregion

		/// <summary>
		/// Returns true if the base reports a change or if any of the three counts differs from its
		/// snapshot, and updates that snapshot. Example: two line series stored and a third added
		/// gives 3 ≠ 2, so the result is true, 3 is stored, and the next call returns false.
		/// </summary>
		internal override bool CheckSizeChange()
		{
			bool bRet = base.CheckSizeChange();

			if (m_listAreaSeriesPolar != null && m_iPreviousAmountOfAreaSeries != m_listAreaSeriesPolar.Count)
			{
				bRet = true;
				m_iPreviousAmountOfAreaSeries = m_listAreaSeriesPolar.Count;
			}
			if (m_listPolarLineSeries != null && m_iPreviousAmountOfLineSeries != m_listPolarLineSeries.Count)
			{
				bRet = true;
				m_iPreviousAmountOfLineSeries = m_listPolarLineSeries.Count;
			}
			if (m_listSectors != null && m_iPreviousAmountOfSectors != m_listSectors.Count)
			{
				bRet = true;
				m_iPreviousAmountOfSectors = m_listSectors.Count;
			}
			return bRet;
		}

		/// <summary>
		/// Returns null when there is no marker list, so callers must handle a null enumerator.
		/// </summary>
		internal override IEnumerator<RoundEventMarkerBase> GetEventMarkers(bool reverse = false)
		{
            if (m_listEventMarkers != null)
                return new ListArrayEnumerator<RoundEventMarkerBase>(m_listEventMarkers, reverse);
            return null;
		}

		/// <summary>
		/// Unlike GetEventMarkers, this never returns null: a missing list gives an empty GridList.
		/// </summary>
		internal override GridList<AnnotationRound> GetAnnotations(bool reverse = false)
		{
            if (m_listAnnotations != null)
            {
                GridList<AnnotationRound> ret = new GridList<AnnotationRound>(m_listAnnotations);
                ret.m_bReverse = reverse;
                return ret;
            }
            return new GridList<AnnotationRound>();
		}

		internal override List<RoundItemBase> GetSeriesPalAndTitle()
		{
			return new List<RoundItemBase>(GetRoundSeries());
		}
		
		/// <summary>
		/// Order is line series, then area series, then intensity grids; sectors are not included.
		/// </summary>
		internal IList<RoundItemBase> GetRoundSeries()
		{
            List<RoundItemBase> result = new List<RoundItemBase>();
            int nCounter = 0;
            if (m_listPolarLineSeries != null)
            {
                nCounter = m_listPolarLineSeries.Count;
                for (int counter = 0; counter < nCounter; ++counter)
                {
                    result.Add(m_listPolarLineSeries[counter]);
                }
            }

            if (m_listAreaSeriesPolar != null)
            {
                nCounter = m_listAreaSeriesPolar.Count;
                for (int counter = 0; counter < nCounter; ++counter)
                {
                    result.Add(m_listAreaSeriesPolar[counter]);
                }
            }

            if (m_listIntensityGridSeries != null)
            {
                nCounter = m_listIntensityGridSeries.Count;
                for (int counter = 0; counter < nCounter; ++counter)
                {
                    result.Add(m_listIntensityGridSeries[counter]);
                }
            }

            return result;
		}

		/// <summary>
		/// Matches by reference on m_axisPolar, and assumes all three lists are non-null.
		/// </summary>
		internal List<RoundItemBase> GetSeriesWithAxis(AxisPolar axRound)
		{
			List<RoundItemBase> series = new List<RoundItemBase>();

			foreach (RoundItemBase item in m_listPolarLineSeries)
			{
				if (item.m_axisPolar == axRound)
					series.Add(item);
			}

			foreach (RoundItemBase item in m_listAreaSeriesPolar)
			{
				if (item.m_axisPolar == axRound)
					series.Add(item);
			}
			foreach (RoundItemBase item in m_listIntensityGridSeries)
			{
				if (item.m_axisPolar == axRound)
					series.Add(item);
			}
			return series;
		}

		/// <summary>
		/// Builds the screen-space bounding box of every point in line and area series marked
		/// IncludeInAutoFit. With clipping on, a point is skipped when its squared distance from
		/// the center exceeds the squared radius: for a diameter of 200, dradmax is 10000, so a
		/// point 120 away (14400) is left out. If no point qualifies, min and max keep their
		/// initial value and the rectangle has zero size.
		/// </summary>
		protected override RectangleXYF GetDataBounds()
		{
            PointFloat pfMin;
            PointFloat pfMax;
            PointFloat pfCur = new PointFloat();
            pfMax = pfMin = pfCur;

            bool bFirst = true;
            int iCount;
            SeriesBasePolar pbs;
            PolarSeriesPoint spCur;

            int nLines = m_listPolarLineSeries.Count;
            int nAreas = m_listAreaSeriesPolar.Count;

            PointFloat pfCenter = CenterPoint;
            double dradmax = Math.Pow(m_dCircleDiameter / 2.0, 2);
            // A single index covers both lists: indices below nLines select line series, and the
            // rest select area series offset by nLines.
            for (int i = 0; i < (nLines + nAreas); i++)
            {
                if (i < nLines)
                {
                    pbs = m_listPolarLineSeries[i];
                }
                else
                {
                    pbs = m_listAreaSeriesPolar[i - nLines];
                }

                if (pbs.IncludeInAutoFit)
                {
                    iCount = pbs.Points.Length;
                    for (int p = 0; p < iCount; ++p)
                    {
                        spCur = pbs.Points[p];
                        pfCur = ChartExtensions.PointToPointRD(pbs.m_axisPolar.ValueToCoord(spCur, false));
                        if (!pbs.ClipInsideGraph || !(ChartExtensions.SquaredDistance(pfCur, pfCenter) > dradmax))
                        {
                            if (bFirst)
                            {
                                pfMin = pfMax = pfCur;
                                bFirst = false;
                            }
                            if (pfCur.X < pfMin.X) pfMin.X = pfCur.X;
                            if (pfCur.Y < pfMin.Y) pfMin.Y = pfCur.Y;
                            if (pfCur.X > pfMax.X) pfMax.X = pfCur.X;
                            if (pfCur.Y > pfMax.Y) pfMax.Y = pfCur.Y;
                        }
                    }
                }
            }

            PointFloat pToSize = pfMax - pfMin;
            return new RectangleXYF(pfMin.X, pfMin.Y, pToSize.X, pToSize.Y);
        }

        /// <summary>
        /// Scans the precalculated screen points, ignoring clipped points outside the squared
        /// m_fScreenToUnitCircle radius, and returns the closest one; dist is the squared distance,
        /// and it stays NaN, with a NaN point, when no point qualifies.
        /// </summary>
        internal override PointFloat GetNearestMarker(PointFloat pointF, ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound series, out double dist)
		{
			double dClosest = Double.NaN;
            double dDist = Double.NaN;
            PointFloat pfCur;
            PointFloat pfClosest = new PointFloat(float.NaN, float.NaN);

            SeriesBasePolar pbsPolar = series as SeriesBasePolar;
            if (pbsPolar == null)
            {
                throw new ArgumentException(Resources.ExceptionPolarPointlineSeriesExpected);
            }

            int iCount = pbsPolar.Points.Length;
            PointFloat pfCenter = CenterPoint;
            bool clipInside = series.ClipInsideGraph;
            double dmax = Math.Pow(m_fScreenToUnitCircle, 2);
            for (int p = 0; p < iCount; ++p)
            {
                PointFloat pfPoint = pbsPolar.m_PreCalculatedPF[p];
                if (!clipInside || pfCenter.SquaredDistance(pfPoint) < dmax)
                {
                    pfCur = pfPoint;
                    dDist = pointF.SquaredDistance(pfCur);
                    if (Double.IsNaN(dClosest) || dDist < dClosest)
                    {
                        dClosest = dDist;
                        pfClosest = pfCur;
                    }
                }
            }
            dist = dClosest;

            return pfClosest;
		}

        /// <summary>
        /// Same scan as GetNearestMarker but bounded by m_iPointCount; it returns the index plus
        /// that point's angle and amplitude, or -1 with NaN outputs when nothing qualifies.
        /// </summary>
        internal override int GetNearestUCPointInScreenCoords(PointFloat pointF, ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound series, out double dist, out double angle, out double amplitude)
        {
            SeriesBasePolar pbsPolar = series as SeriesBasePolar;
            if (pbsPolar == null)
            {
                throw new ArgumentException(Resources.ExceptionPolarPointlineSeriesExpected);
            }

            int iCount = pbsPolar.m_iPointCount;
            PointFloat pfCenter = CenterPoint;
            bool clipInside = series.ClipInsideGraph;
            double dmax = Math.Pow(m_fScreenToUnitCircle, 2);
            int iClosest = -1;
            double dClosest = Double.MaxValue;
            for (int p = 0; p < iCount; ++p)
            {
                PointFloat pfPoint = pbsPolar.m_PreCalculatedPF[p];
                if (!clipInside || pfCenter.SquaredDistance(pfPoint) < dmax)
                {
                    double dDist = pointF.SquaredDistance(pfPoint);
                    if (dDist < dClosest)
                    {
                        iClosest = p;
                        dClosest = dDist;
                    }
                }
            }
            if (0 <= iClosest)
            {
                dist = dClosest;
                angle = pbsPolar.m_aPoints[iClosest].Angle;
                amplitude = pbsPolar.m_aPoints[iClosest].Amplitude;
                return iClosest;
            }
            dist = Double.NaN;
            angle = Double.NaN;
            amplitude = Double.NaN;
            return iClosest;
        }

        /// <summary>
        /// Unlike GetRoundSeries, the enumeration includes sectors, in the order line, area,
        /// sector, intensity grid.
        /// </summary>
        internal override IEnumerator enumSeries()
        {
            return new ListArrayEnumerator(new IList[] { m_listPolarLineSeries, m_listAreaSeriesPolar, m_listSectors, m_listIntensityGridSeries }, false);
        }

        // ZOOMING IMMPLEMENTATIONS


        /// <summary>
        /// Pans by mouse wheel, on a specific axis.
        /// </summary>
        /// <param name="zoomIn">Pan direction.</param>
        /// <param name="axis">Axis to pan.</param>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            // Shifts the amplitude window by 1% of its span without changing its width. Example:
            // range 0..100 with zoomIn gives off = 1 and the new range 1..101; otherwise it gives
            // -1..99.
            int direction = (zoomIn ? 1 : -1);
            double distance = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double off = axis.m_dMinAmplitude + direction * distance / 100;

            axis.SetRange(off, off + distance);
        }

        /// <summary>
        /// Zooms in or out by mouse wheel, on a specific axis.
        /// </summary>
        /// <param name="zoomIn">Zoom or out ?</param>
        /// <param name="axis">Axis to fully zoom at.</param>
        /// <param name="iCoordX">Mouse X coordinate.</param>
        /// <param name="iCoordY">Mouse Y coordinate.</param>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            double xCenter = axis.Center.X;
            double yCenter = axis.Center.Y;
            double outerRadius = axis.m_dGridDiameterMax / 2;
            // The inner radius is a percentage of the outer radius, for example 20% of 100 gives
            // 20.
            double innerRadius = axis.m_innerCircleRadiusPercentage * outerRadius / 100;
            double distanceToCenter = Math.Sqrt(Math.Pow(xCenter - iCoordX, 2) + Math.Pow(yCenter - iCoordY, 2));

            double zoomOffset = 1.1f;
            double distance = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            // Each wheel step narrows or widens the span by a factor of 1.1, so a span of 100
            // becomes about 90.9 when zooming in or 110 when zooming out.
            double extent = zoomIn ? distance / zoomOffset : distance * zoomOffset;

            double val,ang;
            axis.CoordToValue(iCoordX, iCoordY, outerRadius, out val, out ang, false);

            double factor;
            // lmtgx is incremented under m_renderingStateLock before SetRange and decremented
            // under the same lock afterwards.
            lock (m_Chart.m_renderingStateLock)
            {
                ++m_Chart.lmtgx;
            }
            // factor splits the new extent around the angle value returned by CoordToValue
            // according to how far the pointer sits between the inner and outer rings. Example:
            // outer 100, inner 20 and pointer 60 from the center give factor = 40 / 80 = 0.5, so
            // an extent of 90.9 becomes ang − 45.45 .. ang + 45.45.
            factor = (outerRadius - distanceToCenter) / (outerRadius - innerRadius);
            axis.SetRange(ang - (extent * (1 - factor)), ang + extent * factor);
            lock (m_Chart.m_renderingStateLock)
            {
                --m_Chart.lmtgx;
            }
        }

    internal override ZoomPanOptionsRound GetZoomPanOptionsView()
    {
      return m_zoomPanOptions;
    }

    /// <summary>
    /// The view area is the control size minus the margins and the zoom padding on each side, and
    /// it needs m_zoomPanOptions to be non-null. Example: width 500, margins 10/10 and padding 5/5
    /// give x = 15 and width 470.
    /// </summary>
    protected override void CalcMarginEffects()
    {
      base.CalcMarginEffects();
            m_rectViewArea = new RectangleRD(
                m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left,
                                           m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top,
                ControlSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left- m_zoomPanOptions.m_ppZoomPadding.Right,
                ControlSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom);
    }

    /// <summary>
    /// Returns empty padding when no zoom options exist yet.
    /// </summary>
    protected override System.Windows.Forms.Padding GetZoomPadding()
    {
      if (m_zoomPanOptions == null)
        return new System.Windows.Forms.Padding();
      return m_zoomPanOptions.m_ppZoomPadding;
    }

        #region Interfaces

            /// <summary>
		/// Polar point line series list
		/// </summary>
		[Description("Polar point line series list")]
        [Category("ChartSeriesPolar")]
		public PointLineSeriesPolarList PointLineSeries
		{
			// Disposes the items of the old list, re-parents the new items and replaces null with
			// an empty list, so the getter never returns null after a set; the series setters also
			// invalidate draw data.
			set
			{
                if (m_listPolarLineSeries != null)
                    m_listPolarLineSeries.DisposeAllAndClear();
				m_listPolarLineSeries = value;

                if (m_listPolarLineSeries != null)
                {
                    for (int xx = 0; xx < m_listPolarLineSeries.Count; ++xx)
                        if(m_listPolarLineSeries[xx] != null)
                            m_listPolarLineSeries[xx].ChangeParentChartNode (this);
                }
                else
                    m_listPolarLineSeries = new PointLineSeriesPolarList();

                InvalidateDrawData(false);
                ExecPropertyChanged(this, this, 0, "");
			}
			
			get
			{
				return m_listPolarLineSeries;
			}
		}

		/// <summary>
		/// Polar area series list
		/// </summary>
       	[Description("Polar area series list")]
       	[Category("ChartSeriesPolar")]
		public AreaSeriesPolarList AreaSeries
		{
			set
			{
				if (m_listAreaSeriesPolar != null)
                    m_listAreaSeriesPolar.DisposeAllAndClear();
				m_listAreaSeriesPolar = value;

                if (m_listAreaSeriesPolar != null)
                {
                    for (int xx = 0; xx < m_listAreaSeriesPolar.Count; ++xx)
                        if(m_listAreaSeriesPolar[xx] != null)
							m_listAreaSeriesPolar[xx].ChangeParentChartNode (this);
                }
                else
                    m_listAreaSeriesPolar = new AreaSeriesPolarList();

                InvalidateDrawData(false);
                ExecPropertyChanged(this, this, 0, "");
			}
			
			get
			{
				return m_listAreaSeriesPolar;
			}
		}

		
    [Description("Polar intensity series list")]
    [Category("ChartSeriesPolar")]
    public IntensityGridSeriesPolarList IntensityGridSeries
    {
      set
      {
        if (m_listIntensityGridSeries != null)
          m_listIntensityGridSeries.DisposeAllAndClear();
        m_listIntensityGridSeries = value;

        if (m_listIntensityGridSeries != null)
        {
          for (int xx = 0; xx < m_listIntensityGridSeries.Count; ++xx)
            if (m_listIntensityGridSeries[xx] != null)
              m_listIntensityGridSeries[xx].ChangeParentChartNode(this);
        }
        else
          m_listIntensityGridSeries = new IntensityGridSeriesPolarList();

        InvalidateDrawData(false);
        ExecPropertyChanged(this, this, 0, "");
      }

      get
      {
        return m_listIntensityGridSeries;
      }
    }

		/// <summary>
		/// Polar markers
		/// </summary>
        [Description("Polar markers")]
        [Category("Polar chart")]
		public PolarEventMarkerList Markers
		{
			set
			{
				if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeAllAndClear();
				m_listEventMarkers = value;

                if (m_listEventMarkers != null)
                {
                    for (int xx = 0; xx < m_listEventMarkers.Count; ++xx)
                        if(m_listEventMarkers[xx] != null)
                            m_listEventMarkers[xx].ChangeParentChartNode (this);
                }
                else
                    m_listEventMarkers = new PolarEventMarkerList();

				InvalidateDrawData(false);
				ExecPropertyChanged(this, this, 0, "");
			}
			
			get
			{
				return m_listEventMarkers;
			}
		}

		/// <summary>
		/// Annotations list.
		/// </summary>
        [Description("Annotations list.")]

        public AnnotationPolarList Annotations
		{
			// Unlike the series setters, this one and the Sectors setter raise the property change
			// without invalidating draw data.
			set
			{
				if (m_listAnnotations != null)
                    m_listAnnotations.DisposeAllAndClear();
				m_listAnnotations = value;

                if (m_listAnnotations != null)
                {
                    for (int xx = 0; xx < m_listAnnotations.Count; ++xx)
                        if(m_listAnnotations[xx] != null)
                            m_listAnnotations[xx].ChangeParentChartNode (this);
                }
                else
                    m_listAnnotations = new AnnotationPolarList();
            
				ExecPropertyChanged(this, this, 0, "");
			}
            get
			{
				return m_listAnnotations;
			}
		}

		/// <summary>
		/// Legend box
		/// </summary>
        [Description("Legend box")]
        [Category("Chart")]
		public LegendBoxPolar LegendBox
		{
			set
			{
				SetLegendBox(value);

				ExecPropertyChanged(this, this, 0, "");
			}
			
			get
			{
				// Returns null if the current legend box is not a LegendBoxPolar.
				return m_legendBox as LegendBoxPolar;
			}
		}

		/// <summary>
		/// Zoom and pan options
		/// </summary>
        [Description("Zoom, pan and auto-fit options")]
        [Category("Chart")]
		public ZoomPanOptionsPolar ZoomPanOptions
		{
			set
			{
				SetZoomPanOptions(value);
			}
			
			get
			{
				return m_zoomPanOptions;
			}
		}

        /// <summary>
        /// Sectors list
        /// </summary>
        [Description("Sector list.")]
        public SectorList Sectors
        {
            set
            {
                if (m_listSectors != null)
                    m_listSectors.DisposeAllAndClear();
                m_listSectors = value;

                if (m_listSectors != null)
                {
                    for (int xx = 0; xx < m_listSectors.Count; ++xx)
                        if(m_listSectors[xx] != null)
                            m_listSectors[xx].ChangeParentChartNode (this);
                }
                else
                    m_listSectors = new SectorList();

                ExecPropertyChanged(this, this, 0, "");
            }

            get
            {
                return m_listSectors;
            }
        }
        #endregion
	}
}
