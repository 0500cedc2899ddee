/*
 * Places the automatic titles of an XY chart's series, line collections, bands, constant lines and
 * polygons so that they stay clear of the data, the crossing points of series, fixed obstacles and
 * each other. Titles go into a working list that also serves as the lock, series geometries go
 * into a map of screen points, and obstacles go into a list that this node disposes.
 * CalculateLocations decides whether to rebuild. A rebuild asks each series type for candidate
 * centre points in pixels, filters them against data, crossings and obstacles, orders them by
 * distance from the other titles, converts them to axis values and then moves overlapping titles.
 * HandleRendering draws through m_Chart.m_rd and HandleRenderingNew through m_Chart.lmtlq, each
 * placing a title at its chosen candidate; HandleRendering also stores that point as an anchor in
 * axis values.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using RenderProperty = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	[Serializable()]
	[System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
	[System.ComponentModel.Description("Automatic titles placement.")]
	public partial class AutoLabelLocator : ChartNode
	{
		// ==========  WorkSpace  ==========

		/// <summary>
		/// all series and titles
		/// </summary>
		[System.NonSerialized]
		internal List<SeriesTitleLocation> m_seriesTitleLocations;
		/// <summary>
		/// current count of <see cref="m_seriesTitleLocations"/>
		/// </summary>
		private int m_iCountListItems = 0;
		/// <summary>
		/// obstacles or non movable items
		/// </summary>
		[System.NonSerialized]
		private List<RenderProperty> m_listNonMovableItems;
		/// <summary>
		/// current count of <see cref="m_listNonMovableItems"/>
		/// </summary>
		private int m_iCountNonMovableItems;
		/// <summary>
		/// currently displayed series
		/// </summary>
		[System.NonSerialized]
		private Dictionary<SeriesBaseXY, PointFloat[]> m_series2geometries;
		/// <summary>
		/// indicates that XAxis was scrolled -- space might has been added on the left and removed from the right
		/// </summary>
		internal bool m_bXAxisScrolling = false;
		
		
		// ========== Properties  ==========
		internal bool m_bRecalculate = true;
		/// <summary>
		/// When set, CompleteSeriesTitleWorkspace collects every point where two different stored
		/// series geometries cross, and HandleOverlappingSeries then drops the candidates near
		/// those points; SearchCrossingPoint exposes this flag.
		/// </summary>
		private bool m_bSearchCrossingPoint = true;
		/// <summary>
		/// When set, HandleDataPerTitle runs for each stored geometry and drops candidates whose
		/// title rectangle lies wholly outside the plot, crosses a visible line or covers a visible
		/// data point; CheckSeriesDataOverlapping exposes this flag.
		/// </summary>
		private bool m_bCheckSeriesDataOverlapping = true;
		/// <summary>
		/// Upper bound used to thin each title's candidate list in CalculateLocationCandidates; the
		/// MaxLocationCandidates setter refuses zero, so the integer division there never divides
		/// by zero.
		/// </summary>
		private uint m_uMaxLocationCandidates = 50;
		/// <summary>
		/// When set, a rebuild reorders each title's candidates through CalculateMaxLengthPoint, so
		/// that candidate 0 is the one farthest from the other titles' candidates before
		/// SetFirstCandidatesAsLocation reads it.
		/// </summary>
		private bool m_bCalculateMaxDistance = true;
        /// <summary>
        /// Defaults to true. While set, ClearAllTitles(bool) returns at once, so stored candidates,
        /// anchors and geometries survive a reset, and HandleRenderingNew places a title at its
        /// stored anchor in axis values instead of at its computed location.
        /// </summary>
        internal bool m_bUseSeriesTitleLocationsFromForm = true;

        /// <summary>
        /// Backing field of Enabled. CheckListItemMovableState keeps a title that is auto placed
        /// and locked with a stored anchor only while this is set.
        /// </summary>
        internal bool m_bEnableSeriesTitleAutoPlacement = false;

        /// <summary>
        /// Destination seen at the end of the previous CalculateLocations call. A change from Form
        /// to any other value of m_Chart.lmtcg forces a rebuild, and CheckListItemMovableState
        /// rejects every title while the current value differs from this one.
        /// </summary>
        internal ElvaRo.Common.InternalEnums.Destination m_prevGDIDestination = ElvaRo.Common.InternalEnums.Destination.Form;


        /// <summary>
        /// Both constructors create the working collections through Initialize, so the list that
        /// serves as the lock exists before any other member runs.
        /// </summary>
        public AutoLabelLocator()
		{
			Initialize();
		}


		/// <summary>
		/// Constructor.
		/// </summary>
		public AutoLabelLocator(ViewXY owner)
			: base(owner)
		{
			Initialize();
		}


		/// <summary>
		/// Fields marked NonSerialized are null after deserialization, so they are recreated here.
		/// The two counters are serialized, so they are set back to zero to match the new empty
		/// lists, because every loop is bounded by a counter and not by List.Count.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_seriesTitleLocations = new List<SeriesTitleLocation>(50);
			m_listNonMovableItems = new List<RenderProperty>(0);
			m_series2geometries = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
			m_iCountListItems = 0;
			m_iCountNonMovableItems = 0;
		}


		/// <summary>
		/// Perform node disposal.
		/// </summary>
		/// <param name="disposing">True if unmanaged resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Obstacle items are disposed only on an explicit dispose; on the finalizer path the
			// list is just dropped.
			if (disposing)
			{
				if (m_listNonMovableItems != null)
				{
					m_listNonMovableItems.DisposeAllAndClear();
				}
			}
			
			m_listNonMovableItems = null;
			base.Dispose(disposing);
		}


		/// <summary>
		/// Creates the working collections.
		/// </summary>
		private void Initialize()
		{
			// Called by both constructors, and by ChangeParentChartNode when the list is still
			// null. OnDeserialized builds the same three collections and also zeroes the counters.
			// The capacities are only starting sizes.
			m_seriesTitleLocations = new List<SeriesTitleLocation>(50);
			m_listNonMovableItems = new List<RenderProperty>(0);
			m_series2geometries = new Dictionary<SeriesBaseXY, PointFloat[]>(20);			
		}


		/// <summary>
		/// Set subnode owners.
		/// </summary>
		/// <returns>True if succeeds.</returns>
		[System.ComponentModel.Description("Set subnode owners.")]
		internal override bool ChangeParentChartNode(IChartNodeInt iChartNodeInterface)
		{
			bool retOK = base.ChangeParentChartNode(iChartNodeInterface);
			
			// Call Initialize again if necessary, for example if object is created by parsing.
			if (m_seriesTitleLocations == null)
			{
				Initialize();
			}
			
			return retOK;
		}


		/// <summary>
		/// Removes all titles, clears the series geometries and resets the locations.
		/// </summary>
		internal void AddGlobalSeriesTitles()
		{
			// The title list is the lock shared with CalculateLocations, AddSeriesTitle and
			// ClearGlobalSeriesTitles, so a calculation never sees the list half cleared. The
			// parameterless ClearAllTitles disposes each title's render item and empties the list;
			// the counter is zeroed right after it because all loops rely on the counter.
			lock(m_seriesTitleLocations)
			{
				ClearAllTitles();
				m_iCountListItems = 0;
				m_series2geometries.Clear();

				// With m_iCountListItems already zero, the per-title loop in ClearAllTitles(true)
				// has nothing to visit. The call still empties m_series2geometries unless
				// m_bUseSeriesTitleLocationsFromForm is set.
				ClearAllTitles(true);
				m_bRecalculate = true;

				Reset();
			}
		}


		/// <summary>
		/// Removes all titles and non movable items and clears the series geometries.
		/// </summary>
		internal void ClearGlobalSeriesTitles()
		{
			lock (m_seriesTitleLocations)
			{
				ClearAllTitles();

				// Unlike AddGlobalSeriesTitles, this also disposes the obstacles and does not call
				// Reset. m_iCountNonMovableItems keeps its value here; only ClearNonMovableItems
				// zeroes it.
				m_listNonMovableItems.DisposeAllAndClear();
				m_iCountListItems = 0;
				m_series2geometries.Clear();

				ClearAllTitles(false);

				m_bRecalculate = true;
			}
		}


		/// <summary>
		/// Clear <see cref="SeriesTitleLocation"/>.
		/// </summary>
		private void ClearAllTitles()
		{
			// Walks the list itself instead of stopping at m_iCountListItems, so the render item
			// of every entry is disposed before the list is emptied. Callers must zero the counter
			// afterwards.
			foreach (SeriesTitleLocation iList in m_seriesTitleLocations)
			{
				if (iList.m_titleBorderedFilled != null)
				{
					iList.m_titleBorderedFilled.Dispose();
				}
			}

			m_seriesTitleLocations.Clear();
		}


		/// <summary>
		/// Removes all non movable items.
		/// </summary>
		internal void ClearNonMovableItems()
		{
			// Disposes the obstacles and zeroes their counter together, so the list and the
			// counter stay equal.
			m_listNonMovableItems.DisposeAllAndClear();
			m_iCountNonMovableItems = 0;
		}


		/// <summary>
		/// Adds a series title to the working copy, or updates the point of the existing one of the same item.
		/// </summary>
		internal void AddSeriesTitle(SeriesTitleLocation seriesTitle)
		{
			lock (m_seriesTitleLocations)
			{
				// An incoming title matches an existing entry only when both render items point to
				// the same non-null related object. A title whose related object is null is always
				// appended. Example: if series S is already registered at index 2, a new location
				// for S only copies its m_pnLocation into entry 2 and the new object is not
				// stored.
				int existingIndex = -1;
				for (int i = 0; i < m_iCountListItems; i++)
				{
					if (seriesTitle.m_titleBorderedFilled.m_objectRelated != null && seriesTitle.m_titleBorderedFilled.m_objectRelated == m_seriesTitleLocations[i].m_titleBorderedFilled.m_objectRelated)
					{
						existingIndex = i;
						break;
					}
				}

				// Only an append requests recalculation; updating the location of a known title
				// leaves m_bRecalculate as it was.
				if (existingIndex < 0)
				{
					m_seriesTitleLocations.Add(seriesTitle);
					m_iCountListItems++;
					m_bRecalculate = true;
					return;
				}

				m_seriesTitleLocations[existingIndex].m_titleBorderedFilled.m_pnLocation = seriesTitle.m_titleBorderedFilled.m_pnLocation;
			}
		}

		
		/// <summary>
		/// Adds <code>nonMovableItem</code> to a list which occupy on screen and can't move.
		/// </summary>
		/// <param name="nonMovableItem"></param>
		internal void AddNonMovableItems(RenderProperty nonMovableItem)
		{
			// Items added here are later disposed by ClearNonMovableItems, ClearGlobalSeriesTitles
			// or Dispose.
			m_listNonMovableItems.Add(nonMovableItem);
			m_iCountNonMovableItems++;
		}


		/// <summary>
		/// Adds <code>nonMovableItems</code> to a list which occupy on screen and can't move.
		/// </summary>
		/// <param name="nonMovableItems"></param>
		internal void AddNonMovableItems( List<RenderProperty> nonMovableItems )
		{
			// A null or empty list is ignored. Its items are added to the obstacle list, but the
			// list object itself is not kept.
			if( nonMovableItems != null && 0 < nonMovableItems.Count )
			{
				m_listNonMovableItems.AddRange( nonMovableItems );
				m_iCountNonMovableItems += nonMovableItems.Count;
			}
		}
		

		/// <summary>
		/// Add series and calculate all the points of graph geometry. 
		/// </summary>
		/// <param name="pointLineSeries">series</param>
		internal void AddSeriesPoints(PointLineSeriesBase pointLineSeries)
		{
			// CalculateSeriesPoints returns null when the chart, its Y axis list or the series
			// axes are missing, or when the series' Y axis is not in the view's list; in that case
			// the stored geometry is left as it was.
			PointFloat[] pointFloats = CalculateSeriesPoints(pointLineSeries);
			if( pointFloats == null )
			{
				return;
			}

			// Removing first and then adding replaces the geometry of a series registered earlier,
			// because Dictionary.Add throws on a duplicate key.
			if (m_series2geometries.ContainsKey(pointLineSeries))
			{
				m_series2geometries.Remove(pointLineSeries);
			}
			
			m_series2geometries.Add(pointLineSeries, pointFloats);
		}


		/// <summary>
		/// Add line collection and recalculate the points of graph geometry. 
		/// </summary>
		/// <param name="lineCollection">line collection</param>
		internal void AddSeriesPoints( LineCollection lineCollection )
		{
			PointFloat[] pointFloats = CalculateSeriesPoints(lineCollection);
			if (pointFloats == null)
			{
				return;
			}

			if (m_series2geometries.ContainsKey(lineCollection))
			{
				m_series2geometries.Remove(lineCollection);
			}

			m_series2geometries.Add(lineCollection, pointFloats);

			// Only this overload sets m_bRecalculate; the point line and block overloads just
			// replace the geometry.
			m_bRecalculate = true;
		}


		/// <summary>
		/// Add block series and calculate all the points of graph geometry. 
		/// </summary>
		/// <param name="blockSeriesBase"></param>
		internal void AddSeriesPoints(BlockSeriesBase blockSeriesBase)
		{
			// Null is returned for a block series only when nauch is set and naubk is null.
			PointFloat[] pointFloats = CalculateSeriesPoints(blockSeriesBase);
			if (pointFloats == null)
			{
				return;
			}

			if (m_series2geometries.ContainsKey(blockSeriesBase))
			{
				m_series2geometries.Remove(blockSeriesBase);
			}

			m_series2geometries.Add(blockSeriesBase, pointFloats);
		}

		
		/// <summary>
		/// Perform near best text positions calculation and set titles location.
		/// Automatically called from ChartBase.
		/// </summary>
		public void CalculateLocations()
		{
			// The locator does nothing until it belongs to a chart that has an XY view.
			if (m_Chart == null || m_Chart.m_viewXY == null)
				return;

            lock (m_seriesTitleLocations)
            {
                // A switch from the Form destination to any other destination forces a
                // recalculation, even when no title or series has changed since the last call.
                if (m_bRecalculate == false &&
                        m_prevGDIDestination == ElvaRo.Common.InternalEnums.Destination.Form && 
                            m_Chart.lmtcg != ElvaRo.Common.InternalEnums.Destination.Form)
                {
                    m_bRecalculate = true;
                }

                if (m_seriesTitleLocations != null)
                {
                    // Counts the titles that have neither pixel candidates nor axis-value
                    // candidates. When every title is like that, a recalculation is requested;
                    // this also happens with no titles at all, because 0 equals 0.
                    int noGoodLocationItemCount = 0;
                    for (int i = 0; i < m_iCountListItems; i++)
                    {
                        if ((m_seriesTitleLocations[i].m_pfLocationCandidates == null)
                                && (m_seriesTitleLocations[i].m_pfLocationCandidatesValues == null))
                            noGoodLocationItemCount++;
                    }

                    if (noGoodLocationItemCount == m_iCountListItems)
                        m_bRecalculate = true;
                }

                if (m_bRecalculate)
                {
                    if (m_seriesTitleLocations != null && 0 < m_iCountListItems)
                    {
                        // A rebuild happens when the X axis scrolled, when the destination has
                        // just left Form, or when any title fails CheckListItemMovableState.
                        // CheckListItemMovableState runs for every title even after one has
                        // failed, and each title that passes gets its current location set from
                        // its first candidate that meets the plot. Without a rebuild, the existing
                        // candidates are kept and only the collision pass below runs.
                        bool recalculate = (m_bXAxisScrolling ||
                                            (m_prevGDIDestination == ElvaRo.Common.InternalEnums.Destination.Form) &&
                                                m_Chart.lmtcg != ElvaRo.Common.InternalEnums.Destination.Form);

                        if (!recalculate)
                        {
                            for (int i = 0; i < m_iCountListItems; i++)
                            {
                                if (!CheckListItemMovableState(m_seriesTitleLocations[i]))
                                {
                                    recalculate = true;
                                }
                            }
                        }

                        if (recalculate)
                        {
                            // The order of the rebuild steps matters. First candidates and anchors
                            // are cleared, then new candidates and their axis values are computed,
                            // then they are optionally reordered by distance, and last the first
                            // candidate of each title becomes its location. Reordering before
                            // SetFirstCandidatesAsLocation is what makes the farthest candidate
                            // the starting one.
                            ClearAllTitles(false);
                            CompleteSeriesTitleWorkspace();
                        }

                        if (recalculate)
                        {
                            if (m_bCalculateMaxDistance)
                                CalculateMaxLengthPoint();
                        }

                        if (recalculate)
                            SetFirstCandidatesAsLocation();

                        // Collision pass. Each title that overlaps another has its candidates
                        // tried in order. A resolved title is removed from the list without
                        // advancing the index; an unresolved one stays on candidate 0 and the
                        // index moves on, so the loop runs exactly once for each listed title.
                        List<SeriesTitleLocation> sti = FindCollisions();

                        int i1 = 0;
                        while (0 < sti.Count && i1 < sti.Count)
                        {
                            if (HandleCollitions(sti[i1]))
                            {
                                sti.RemoveAt(i1);
                            }
                            else
                            {
                                i1++;
                            }
                        }
                    }

                    // The flag is cleared only after a recalculation has run. m_bXAxisScrolling is
                    // not cleared here.
                    m_bRecalculate = false;
                }

                // Stored on every call, whether or not anything was recalculated, so that the next
                // call compares against this one.
                m_prevGDIDestination = m_Chart.lmtcg;
            }
		}


		/// <summary>
		/// Resets the current locations of the titles and requests recalculation.
		/// </summary>
		public void Reset()
		{
			// With the default m_bUseSeriesTitleLocationsFromForm this only sets the flag, because
			// ClearAllTitles(bool) returns at once.
			ClearAllTitles(true);
			m_bRecalculate = true;
		}


		/// <summary>
		/// Recalculates the location candidates of a title.
		/// </summary>
		internal void ResetSeries( SeriesTitleLocation seriesTitle )
		{				
			// Recomputes the pixel candidates of one title, filters them against the obstacles and
			// converts them to axis values. It does not rerun the data, crossing or distance steps
			// of a full rebuild.
			CalculateLocationCandidates( seriesTitle );
		}


		/// <summary>
		/// Resets the current locations, or clears the candidates and the anchors of titles that are not locked.
		/// </summary>
		private void ClearAllTitles(bool clearExpandedTitle)
		{
			// With clearExpandedTitle true, each title only loses its current location. With
			// false, it also loses its candidates and its index, and its anchor becomes NaN unless
			// its SeriesTitle or PolygonSeriesTitle has m_bLockAutoPosition set. Later code tests
			// the anchor with Double.IsNaN to tell a stored position from none. The geometry map
			// is emptied either way, so it must be refilled before crossing points can be found.
			if(m_bUseSeriesTitleLocationsFromForm)
				return;
			m_series2geometries.Clear();
			for (int i = 0; i < m_iCountListItems; i++ )
			{
				var iList = m_seriesTitleLocations[i];

				if (clearExpandedTitle)
				{
					iList.ResetCurrentLocation();
				}
				else
				{
					// The candidate array is swapped under the title's own lock, because
					// CalculateMaxLengthPointParallel, UpdateLocationValues and rendering read it
					// under that lock.
					lock (iList)
					{
						iList.m_pfLocationCandidates = null;
					}
					iList.m_indexInUse = -1;

					var seriesTitle = iList.m_titleBorderedFilled.m_titleRelated as TitleBase;
					if (seriesTitle is SeriesTitle)
					{
						if (!(seriesTitle as SeriesTitle).m_bLockAutoPosition)
							iList.m_pointfAnchorCoord = new PointDouble2D(Double.NaN, Double.NaN);
					}
					else if ( seriesTitle is PolygonSeriesTitle)
					{
						if (!(seriesTitle as PolygonSeriesTitle).m_bLockAutoPosition)
							iList.m_pointfAnchorCoord = new PointDouble2D(Double.NaN, Double.NaN);
					}
				}
			}
		}


		/// <summary>
		/// Orders the candidates of each title in parallel, by their distance from the candidates of the other titles.
		/// </summary>
		private void CalculateMaxLengthPoint()
		{
			// The reorder is skipped when form locations are in use, the destination is Form, GDI
			// rendering is either triggered or enabled, and the first title already has an anchor.
			// In that case titles keep the positions taken from the form. CalculateLocations calls
			// this only with at least one title, so index 0 exists.
			if (m_bUseSeriesTitleLocationsFromForm && m_Chart.lmtcg == ElvaRo.Common.InternalEnums.Destination.Form)
			{
				// If first anchor location has data, then all other anchor locations should
				// have data too.
				if (m_Chart.m_bTriggerGDIRender || m_Chart.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering)
				{
					if (!Double.IsNaN((m_seriesTitleLocations[0].m_pointfAnchorCoord.X)))
						return;
				}
			}

			// Each title index runs through Parallel.For. CalculateMaxLengthPointParallel locks
			// only its own title while it reads the other titles' candidate arrays.
			System.Threading.Tasks.Parallel.For(0, m_iCountListItems, CalculateMaxLengthPointParallel);
		}


		/// <summary>
		/// Moves a colliding title to the first candidate that does not collide.
		/// </summary>
		private bool HandleCollitions(SeriesTitleLocation stl)
		{
			// Candidate values are tried in their stored order, which puts the one farthest from
			// the other titles first when CalculateMaxLengthPoint has run. The first value with no
			// overlap is kept together with its index, and true is returned. If every value
			// collides, candidate 0 is restored and false is returned. With no candidate values
			// nothing changes.
			if (stl.m_pfLocationCandidatesValues != null && stl.m_pfLocationCandidatesValues.Length != 0)
			{
				for (int count = stl.m_pfLocationCandidatesValues.Length, i = 0; i < count; i++)
				{
					stl.m_currentLocationValue = stl.m_pfLocationCandidatesValues[i];
					if (!HasCollision(stl))
					{
						stl.m_indexInUse = i;
						return true;
					}
				}

				stl.m_indexInUse = 0;
				stl.m_currentLocationValue = stl.m_pfLocationCandidatesValues[0];
			}

			return false;
		}


		/// <summary>
		/// Compares the title by reference with every other registered title and stops at the first
		/// overlap, so each call costs up to one OverlapsWith per title.
		/// </summary>
		private bool HasCollision(SeriesTitleLocation stl)
		{
			for (int i = 0; i < m_iCountListItems; i++)
			{
				SeriesTitleLocation other = m_seriesTitleLocations[i];
				if (stl != other && stl.OverlapsWith(other))
				{
					return true;
				}
			}

			return false;
		}


        /// <summary>
        /// Collects all titles that overlap another title.
        /// </summary>
        private List<SeriesTitleLocation> FindCollisions()
        {
            // Tests every ordered pair, so each overlapping pair is found twice, and IndexOf keeps
            // each title only once. Example: if A overlaps B and B overlaps C, pass i=0 adds A and
            // B, and pass i=1 adds only C, giving [A, B, C].
            List<SeriesTitleLocation> errLst = new List<SeriesTitleLocation>(m_iCountListItems);

            for (int i = 0; i < m_iCountListItems; i++)
            {
                SeriesTitleLocation stlI = m_seriesTitleLocations[i];
                for (int j = 0; j < m_iCountListItems; j++)
                {
                    if (i != j && stlI.OverlapsWith(m_seriesTitleLocations[j]))
                    {
                        if (errLst.IndexOf(stlI) < 0)
                        {
                            errLst.Add(stlI);
                        }

                        if (errLst.IndexOf(m_seriesTitleLocations[j]) < 0)
                        {
                            errLst.Add(m_seriesTitleLocations[j]);
                        }
                    }
                }
            }

            return errLst;
        }


		/// <summary>
		/// Sets the first candidate as the current location of each title.
		/// </summary>
		private void SetFirstCandidatesAsLocation()
		{
			// Only titles with pixel candidates and a non-empty value array get a location. Value
			// 0 is taken, and m_indexInUse is left unchanged.
			for (int i = 0; i < m_iCountListItems; i++)
			{
				SeriesTitleLocation stl = m_seriesTitleLocations[i];
				lock (stl)
				{
					if (stl.m_pfLocationCandidates != null && stl.m_pfLocationCandidatesValues != null && stl.m_pfLocationCandidatesValues.Length != 0)
					{
						stl.m_currentLocationValue = stl.m_pfLocationCandidatesValues[0];
					}
				}
			}
		}


        /// <summary>
        /// Builds the candidates for a rebuild in four passes. First, fresh candidates for titles
        /// that cannot stay where they are. Second, filtering against every stored geometry and
        /// collecting crossing points. Third, dropping candidates near crossings. Fourth,
        /// converting every title's remaining candidates to axis values. Titles locked by the user
        /// with a stored anchor are skipped in the second pass, and when every title is such, the
        /// method returns before the third and fourth passes.
        /// </summary>
        private void CompleteSeriesTitleWorkspace()
		{
			for (int i = 0; i < m_iCountListItems; i++)
			{
				SeriesTitleLocation seriesTitle = m_seriesTitleLocations[i];
				if (!CheckListItemMovableState(seriesTitle))
				{
					CalculateLocationCandidates(seriesTitle);
				}
			}

			// lst gathers crossing points across all titles. The geometry loop repeats for each
			// unlocked title, so the same crossings are found again, and IndexOf keeps each of
			// them once.
			bool allLocked = true;
			List<PointFloat> lst = new List<PointFloat>(50);

			for (int i = 0; i < m_iCountListItems; i++)
			{
				SeriesTitleLocation stlI = m_seriesTitleLocations[i];
				SeriesBaseXY series = stlI.m_titleBorderedFilled.m_objectRelated as SeriesBaseXY;
				if (series != null)
				{
					if (series is PointLineSeriesBase)
					{
						PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
						// Title placed by the user stays where it is.
						if (pointLineSeries.m_title != null && pointLineSeries.m_title.m_bAutoPlacement && pointLineSeries.m_title.m_bLockAutoPosition
							&& pointLineSeries.m_title.m_autoLabelItem != null && !Double.IsNaN(pointLineSeries.m_title.m_autoLabelItem.m_pointfAnchorCoord.X))
						{
							continue;
						}
					}
					else if (series is PolygonSeries)
					{
						PolygonSeries polygonSeries = series as PolygonSeries;
						if (polygonSeries.m_title != null && polygonSeries.m_title.m_bAutoPlacement && polygonSeries.m_title.m_bLockAutoPosition
							&& polygonSeries.m_title.m_autoLabelItem != null && !Double.IsNaN(polygonSeries.m_title.m_autoLabelItem.m_pointfAnchorCoord.X))
						{
							continue;
						}
					}
				}

				allLocked = false;

				// Takes the list lock and then the title lock, the same order CalculateLocations
				// uses. CalculateLocations already holds the list lock, and Monitor locks can be
				// re-entered by the same thread.
				lock (m_seriesTitleLocations)
				{
					lock (stlI)
					{
						foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> kvpI in m_series2geometries)
						{
							if (m_bCheckSeriesDataOverlapping)
							{
								// HandleDataPerTitle reads index 0 as a fallback, so it is called
								// only with at least two candidates; a single candidate is kept as
								// it is.
								if (stlI.m_pfLocationCandidates != null && 1 < stlI.m_pfLocationCandidates.Length)
								{
									HandleDataPerTitle(kvpI.Key, stlI, kvpI.Value);
								}
							}

							if (m_bSearchCrossingPoint)
							{
								foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> kvpJ in m_series2geometries)
								{
									if (kvpI.Key != kvpJ.Key)
									{
										foreach (PointFloat j1 in GetCrossingPoints(kvpI.Value, kvpJ.Value))
										{
											PointFloat tmp = new PointFloat(j1.X, j1.Y);
											if (lst.IndexOf(tmp) < 0)
											{
												lst.Add(tmp);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			if (allLocked)
				return;

			// Runs only when crossings were found. Each title's candidates are filtered under its
			// own lock.
			if (m_bSearchCrossingPoint && 0 < lst.Count)
			{
				for (int i = 0; i < m_iCountListItems; i++)
				{
					SeriesTitleLocation stI = m_seriesTitleLocations[i];

					lock (stI)
					{
						HandleOverlappingSeries(lst, stI);
						// HandleOverlappingSeries never writes an empty array, so this reset only
						// applies to a title whose array was already empty.
						if (stI.m_pfLocationCandidates != null && stI.m_pfLocationCandidates.Length < 1)
							stI.ResetCurrentLocation();
					}
				}
			}

			// Every title gets its axis values recomputed from its final pixel candidates, whether
			// or not it was filtered above.
			for (int i = 0; i < m_iCountListItems; i++)
			{
				UpdateLocationValues(m_seriesTitleLocations[i]);
			}
		}


		/// <summary>
		/// Calculates the location candidates of a title, depending on the type of its series.
		/// </summary>
		private void CalculateLocationCandidates(SeriesTitleLocation stl)
		{
			// The current location is cleared first. A title whose related object matches none of
			// the types below, or whose search returns null, therefore ends with no location,
			// while its old candidate arrays stay in place.
			stl.ResetCurrentLocation();

			List<PointFloat> candidates = null;
			object item = stl.m_titleBorderedFilled.m_objectRelated;

			// PointLineSeries, FreeformPointLineSeries, HighLowSeriesBase and SampleDataSeries all
			// reach the same method through PointLineSeriesBase. Each type is tested in turn, and
			// the first match wins.
			if (item is PointLineSeries)
			{
				candidates = GetPointLineSeriesCandidates(stl, item as PointLineSeries);
			}
			else if (item is FreeformPointLineSeries)
			{
				candidates = GetPointLineSeriesCandidates(stl, item as FreeformPointLineSeries);
			}
			else if (item is HighLowSeriesBase)
			{
				candidates = GetPointLineSeriesCandidates(stl, item as HighLowSeriesBase);
			}
			else if (item is SampleDataSeries)
			{
				candidates = GetPointLineSeriesCandidates(stl, item as SampleDataSeries);
			}
			else if (item is BarSeries)
			{
				candidates = GetBarSeriesCandidates(stl, item as BarSeries);
			}
			else if (item is PolygonSeries)
			{
				candidates = GetPolygonSeriesCandidates(stl, item as PolygonSeries);
			}
			else if (item is ConstantLine)
			{
				candidates = GetConstantLineCandidates(stl, item as ConstantLine);
			}
			else if (item is Band)
			{
				candidates = GetBandCandidates(stl, item as Band);
			}
			else if (item is LineCollection)
			{
				candidates = GetLineCollectionCandidates(stl, item as LineCollection);
			}
			else if (item is BlockSeriesBase)
			{
				candidates = GetBlockSeriesCandidates(stl, item as BlockSeriesBase);
			}

			if (candidates == null)
				return;

			int count = candidates.Count;
			// Thinning keeps every step-th candidate, with the step found by integer division.
			// Example: 150 candidates with a maximum of 50 give a step of 3, which keeps indexes
			// 0, 3, …, 147, that is 50 candidates.
			if ((int)m_uMaxLocationCandidates < count)
			{
				int maxCount = (int)m_uMaxLocationCandidates;
				int step = count / maxCount;
				if (step < 1)
					step = 1;

				List<PointFloat> reduced = new List<PointFloat>(maxCount);
				for (int i = 0; i < count; i += step)
				{
					reduced.Add(candidates[i]);
				}
				candidates = reduced;
			}

			float titleWidth = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
			count = candidates.Count;

			// A candidate is dropped when the title rectangle centred on it, truncated to whole
			// pixels, meets any obstacle. Removing at n and then stepping n back keeps the next
			// candidate from being skipped. If every candidate is dropped, the first one is put
			// back so that the title still has somewhere to go.
			if (0 < count && 0 < m_listNonMovableItems.Count)
			{
				PointFloat firstCandidate = new PointFloat(candidates[0].X, candidates[0].Y);
				for (int n = 0; n < count; n++)
				{
					RectangleRD rect = new RectangleRD((int)(candidates[n].X - titleWidth / 2f), (int)(candidates[n].Y - titleHeight / 2f), (int)titleWidth, (int)titleHeight);
					for (int r = 0; r < m_listNonMovableItems.Count; r++)
					{
						if (IntersectsNonMovableItem(rect, m_listNonMovableItems[r]))
						{
							candidates.RemoveAt(n);
							n--;
							count--;
							break;
						}
					}
				}

				if (count == 0)
				{
					candidates.Add(firstCandidate);
				}
			}

			// The new array is published under the title's lock, so readers holding that lock see
			// either the old array or the new one.
			lock (stl)
			{
				stl.m_pfLocationCandidates = candidates.ToArray();
			}

			// Axis values are rebuilt at once, so the pixel candidates and the values stay the
			// same length.
			UpdateLocationValues(stl);
		}


		private List<PointFloat> GetBlockSeriesCandidates(SeriesTitleLocation stl, BlockSeriesBase blockSeriesBase)
		{
			// PrepareSeriesPoints also stores the block geometry in m_series2geometries for the
			// crossing and overlap checks.
			return PrepareSeriesPoints(stl, blockSeriesBase, CalculateSeriesPoints(blockSeriesBase));
		}


		/// <summary>
		/// Converts the location candidates of a title into axis values.
		/// </summary>
		internal void UpdateLocationValues(SeriesTitleLocation stl)
		{
			// The old values are cleared before the lock is taken. A title without candidates or
			// axes therefore ends with null values, which CalculateLocations counts as having no
			// good location.
			if (m_Parent == null || stl == null)
				return;

			stl.m_pfLocationCandidatesValues = null;
			lock (stl)
			{
				if (stl.m_pfLocationCandidates == null)
					return;

				// Missing axes are looked up once through UpdateAxes; if they are still missing,
				// the values stay null.
				AxisY yAxis = stl.m_yAxis;
				AxisX xAxis = stl.m_xAxis;
				if (yAxis == null || xAxis == null)
				{
					stl.UpdateAxes();
					yAxis = stl.m_yAxis;
					xAxis = stl.m_xAxis;
				}

				if (yAxis == null || xAxis == null)
					return;

				PointFloat[] candidates = stl.m_pfLocationCandidates;
				int count = candidates.Length;
				PointDouble2D[] values = new PointDouble2D[count];
				double valueX;
				float graphTop, graphHeight;
				// The top and height of the Y axis graph segment are fetched once and used for
				// every candidate. X is converted by CoordToValue after it is truncated to a whole
				// pixel.
				yAxis.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

				for (int i = 0; i < count; i++)
				{
					PointFloat candidate = candidates[i];
					xAxis.CoordToValue((int)candidate.X, out valueX, false, true);
					values[i].X = valueX;
					values[i].Y = yAxis.GetCoordinatesToValueConversionResult_(candidate.Y, graphTop, graphHeight);
				}

				stl.m_pfLocationCandidatesValues = values;
			}
		}


		/// <summary>
		/// Checks if the rectangle overlaps a non movable item, taking its rotation into account.
		/// </summary>
		private bool IntersectsNonMovableItem(RectangleRD rect, RenderProperty nonMovableItem)
		{
			// Any angle that is a multiple of 360 degrees, positive or negative, takes the
			// unrotated path below. For other angles, each corner offset of half width and half
			// height is rotated by the angle and added back to the centre of the obstacle's draw
			// rectangle.
			if (nonMovableItem.m_dAngle % 360d != 0d)
			{
				TitleBase title = nonMovableItem.m_titleRelated as TitleBase;
				// A rotated obstacle without a related TitleBase never blocks a candidate.
				if (title == null)
					return false;

				RectangleRD titleRect = title.m_rectDraw;
				float centerX = (titleRect.Left + titleRect.Right) / 2f;
				float centerY = (titleRect.Top + titleRect.Bottom) / 2f;
				float halfWidth = titleRect.Width / 2f;
				float halfHeight = titleRect.Height / 2f;
				double angle = MathRoutines.DegreesAsRadians(nonMovableItem.m_dAngle);

				PointFloat rotated = MathRoutines.Rotate(new PointFloat(-halfWidth, -halfHeight), angle);
				PointFloat titleTopLeft = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
				rotated = MathRoutines.Rotate(new PointFloat(-halfWidth, halfHeight), angle);
				PointFloat titleBottomLeft = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
				rotated = MathRoutines.Rotate(new PointFloat(halfWidth, -halfHeight), angle);
				PointFloat titleTopRight = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
				rotated = MathRoutines.Rotate(new PointFloat(halfWidth, halfHeight), angle);
				PointFloat titleBottomRight = new PointFloat(rotated.X + centerX, rotated.Y + centerY);

				PointFloat topLeft = new PointFloat(rect.Left, rect.Top);
				PointFloat topRight = new PointFloat(rect.Right, rect.Top);
				PointFloat bottomLeft = new PointFloat(rect.Left, rect.Bottom);
				PointFloat bottomRight = new PointFloat(rect.Right, rect.Bottom);

				PointFloat[][] rectEdges = new PointFloat[][]
				{
					new PointFloat[] { topLeft, topRight },
					new PointFloat[] { topLeft, bottomLeft },
					new PointFloat[] { bottomLeft, bottomRight },
					new PointFloat[] { topRight, bottomRight }
				};
				PointFloat[][] titleEdges = new PointFloat[][]
				{
					new PointFloat[] { titleTopLeft, titleTopRight },
					new PointFloat[] { titleTopLeft, titleBottomLeft },
					new PointFloat[] { titleTopRight, titleBottomRight },
					new PointFloat[] { titleBottomLeft, titleBottomRight }
				};

				PointFloat intersection;
				// Each of the four edges of the candidate rectangle is tested against each of the
				// four rotated edges, sixteen segment pairs in all, and the first crossing reports
				// an intersection.
				foreach (PointFloat[] rectEdge in rectEdges)
				{
					foreach (PointFloat[] titleEdge in titleEdges)
					{
						if (MathRoutines.LineIntersection(rectEdge[0], rectEdge[1], titleEdge[0], titleEdge[1], out intersection))
							return true;
					}
				}

				return false;
			}

			// Unrotated obstacles compare axis-aligned rectangles, using the related title's
			// m_rectDraw, which HandleRendering sets. An obstacle without a related title never
			// blocks.
			if (nonMovableItem.m_titleRelated != null && rect.IntersectsWith((nonMovableItem.m_titleRelated as TitleBase).m_rectDraw))
				return true;

			return false;
		}


		/// <summary>
		/// Removes the candidates that lie close to crossing points of series.
		/// </summary>
		private void HandleOverlappingSeries(List<PointFloat> crossingPoints, SeriesTitleLocation stl)
		{
			// Each crossing point removes every remaining candidate that lies within two title
			// widths horizontally and two title heights vertically. If that would remove them all,
			// the original array is kept.
			if (stl.m_pfLocationCandidates == null || stl.m_pfLocationCandidates.Length < 1)
				return;

			List<PointFloat> candidates = new List<PointFloat>(stl.m_pfLocationCandidates);
			int crossingCount = crossingPoints.Count;
			int candidateCount = candidates.Count;

			for (int e = 0; e < crossingCount; e++)
			{
				for (int f = 0; f < candidateCount; f++)
				{
					if (!IsFarFromCrossingPoint(stl, candidates[f], crossingPoints[e]))
					{
						candidates.RemoveAt(f);
						candidateCount--;
						f--;
					}
				}
			}

			if (0 < candidates.Count)
			{
				stl.m_pfLocationCandidates = candidates.ToArray();
			}
		}


		private bool IsFarFromCrossingPoint(SeriesTitleLocation stl, PointFloat candidate, PointFloat crossingPoint)
		{
			float width = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float height = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;

			// The test uses a box that is four title widths wide and four title heights tall,
			// centred on the candidate, with its edges included. Example: for a title 40 by 10 at
			// (100, 50), a crossing at X 20 to 180 and Y 30 to 70 is too close.
			if (candidate.X - 2f * width <= crossingPoint.X && crossingPoint.X <= candidate.X + 2f * width
				&& candidate.Y - 2f * height <= crossingPoint.Y && crossingPoint.Y <= candidate.Y + 2f * height)
			{
				return false;
			}

			return true;
		}


        /// <summary>
        /// Consecutive points of each array form segments, and every segment of one is tested
        /// against every segment of the other. An array with fewer than two points gives no
        /// segments.
        /// </summary>
        private List<PointFloat> GetCrossingPoints(PointFloat[] iSeq, PointFloat[] jSeq)
        {
            List<PointFloat> crossingPointsLst = new List<PointFloat>(50);

            PointFloat ret = new PointFloat();
            int ioTimes = iSeq.Length - 1;
            int joTimes = jSeq.Length - 1;
            for (int i = 0; i < ioTimes; i++)
            {
                PointFloat ip0;
                ip0.X = iSeq[i].X;
                ip0.Y = iSeq[i].Y;

                float ixmin = ip0.X;
                float iymin = ip0.Y;

                PointFloat ip1;
                ip1.X = iSeq[i + 1].X;
                ip1.Y = iSeq[i + 1].Y;

                float ixmax = ip1.X;
                float iymax = ip1.Y;

                for (int j = 0; j < joTimes; j++)
                {
                    PointFloat jp0;
                    jp0.X = jSeq[j].X;
                    jp0.Y = jSeq[j].Y;

                    float jxmin = jp0.X;
                    float jymin = jp0.Y;

                    PointFloat jp1;
                    jp1.X = jSeq[j + 1].X;
                    jp1.Y = jSeq[j + 1].Y;

                    float jxmax = jp1.X;
                    float jymax = jp1.Y;


                    // Before the exact test, a pair is skipped when both endpoints of one segment
                    // lie strictly left of, above, right of or below both endpoints of the other.
                    // Intersection points found twice are stored once.
                    if (ixmin < jxmin && ixmin < jxmax && ixmax < jxmin && ixmax < jxmax)
                    { continue; }
                    else if (iymin < jymin && iymin < jymax && iymax < jymin && iymax < jymax)
                    { continue; }
                    else if (jxmin < ixmin && jxmax < ixmin && jxmin < ixmax && jxmax < ixmax)
                    { continue; }
                    else if (jymin < iymin && jymax < iymin && jymin < iymax && jymax < iymax)
                    { continue; }
                    else if (MathRoutines.LineIntersection(ip0, ip1, jp0, jp1, out ret))
                    {
                        PointFloat crossingPoint = new PointFloat(ret.X, ret.Y);
                        if (crossingPointsLst.IndexOf(crossingPoint) < 0)
                        {
                            crossingPointsLst.Add(crossingPoint);
                        }
                    }
                }
            }

            return crossingPointsLst;
        }


		/// <summary>
		/// Candidates inside the band, avoiding its border.
		/// </summary>
		private List<PointFloat> GetBandCandidates(SeriesTitleLocation stl, Band band)
		{
			// The title's four corners are rotated by its angle, and the box around them is used
			// as the title size. Example: a title 40 wide and 10 high at 90 degrees needs roughly
			// a 10 by 40 pixel box.
			double angle = MathRoutines.DegreesAsRadians(stl.m_titleBorderedFilled.m_dAngle % 360d);
			float titleWidth = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
			List<PointFloat> candidates = new List<PointFloat>(100);

			PointFloat[] corners = new PointFloat[]
			{
				MathRoutines.Rotate(new PointFloat(-titleWidth / 2f, -titleHeight / 2f), angle),
				MathRoutines.Rotate(new PointFloat(titleWidth / 2f, -titleHeight / 2f), angle),
				MathRoutines.Rotate(new PointFloat(titleWidth / 2f, titleHeight / 2f), angle),
				MathRoutines.Rotate(new PointFloat(-titleWidth / 2f, titleHeight / 2f), angle)
			};

			float maxX = float.MinValue;
			float minX = float.MaxValue;
			float maxY = float.MinValue;
			float minY = float.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				if (corners[i].X > maxX)
					maxX = corners[i].X;
				if (corners[i].X < minX)
					minX = corners[i].X;
				if (corners[i].Y > maxY)
					maxY = corners[i].Y;
				if (corners[i].Y < minY)
					minY = corners[i].Y;
			}

			titleWidth = maxX - minX;
			titleHeight = maxY - minY;
			// The border width is truncated to whole pixels and moves the edges of an X-bound band
			// inward.
			int borderWidth = (int)band.m_dBorderWidth;

			// X-bound bands take their rectangles from natzy and natzz. Other bands use m_rectBand
			// without the border inset, and only when it has a positive size.
			if (band.m_enumBinding == AxisBinding.XAxis)
			{
				List<RectangleRD> rects = new List<RectangleRD>();
				rects.AddRange(band.natzy);
				rects.AddRange(band.natzz);

				foreach (RectangleRD rect in rects)
				{
					if (0f < rect.Width && 0f < rect.Height)
					{
						int left = (int)rect.Left + borderWidth;
						int top = (int)rect.Top + borderWidth;
						int right = (int)rect.Right - borderWidth;
						int bottom = (int)rect.Bottom - borderWidth;

						// The grid step is a quarter of the title box. Example: a 40 by 10 box in
						// a rectangle from x 0 to 100 gives x = 20, 30, 40, 50, 60, 70. A
						// rectangle smaller than the box gives no candidates.
						for (float x = left + titleWidth / 2f; x < right - titleWidth / 2f; x += titleWidth / 4f)
						{
							for (float y = top + titleHeight / 2f; y < bottom - titleHeight / 2f; y += titleHeight / 4f)
							{
								candidates.Add(new PointFloat(x, y));
							}
						}
					}
				}
			}
			else if (0f < band.m_rectBand.Width && 0f < band.m_rectBand.Height)
			{
				int left = (int)band.m_rectBand.Left;
				int top = (int)band.m_rectBand.Top;
				int right = (int)band.m_rectBand.Right;
				int bottom = (int)band.m_rectBand.Bottom;

				for (float x = left + titleWidth / 2f; x < right - titleWidth / 2f; x += titleWidth / 4f)
				{
					for (float y = top + titleHeight / 2f; y < bottom - titleHeight / 2f; y += titleHeight / 4f)
					{
						candidates.Add(new PointFloat(x, y));
					}
				}
			}

			return candidates;
		}


		/// <summary>
		/// Candidates above and below the constant line.
		/// </summary>
		private List<PointFloat> GetConstantLineCandidates(SeriesTitleLocation stl, ConstantLine constantLine)
		{
			List<PointFloat> candidates = new List<PointFloat>(50);
			RectangleRD lineRect = constantLine.m_lineRect;
			int titleWidth = (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			int titleHeight = (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;

			// The title size is truncated to whole pixels. Candidate centres run along the plot
			// width, one title width apart, half a title height above the top and below the bottom
			// of m_lineRect.
			int maxX = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - titleWidth / 2;
			int minY = m_Chart.m_viewXY.m_iMarginTop + titleHeight;
			int maxY = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight;

			// The row above is used only when the line's top lies between minY and maxY plus one
			// title height. The row below is used only when the line's bottom lies between minY
			// minus one title height and maxY.
			bool roomAbove = minY < lineRect.Top && lineRect.Top < maxY + titleHeight;
			bool roomBelow = minY - titleHeight < lineRect.Bottom && lineRect.Bottom < maxY;
			int yAbove = (int)lineRect.Top - titleHeight / 2;
			int yBelow = (int)lineRect.Bottom + titleHeight / 2;

			if (roomAbove)
			{
				// Example: a left margin of 50 and a title 40 wide give x = 70, 110, 150, … while
				// x stays below maxX.
				for (int x = m_Chart.m_viewXY.m_iMarginLeft + titleWidth / 2; x < maxX; x += titleWidth)
				{
					candidates.Add(new PointFloat(x, yAbove));
				}
			}

			if (roomBelow)
			{
				for (int x = m_Chart.m_viewXY.m_iMarginLeft + titleWidth / 2; x < maxX; x += titleWidth)
				{
					candidates.Add(new PointFloat(x, yBelow));
				}
			}

			return candidates;
		}


		/// <summary>
		/// Candidates where the whole title fits inside the polygon.
		/// </summary>
		private List<PointFloat> GetPolygonSeriesCandidates(SeriesTitleLocation stl, PolygonSeries polygonSeries)
		{
			// Walks each rectangle of naujx, clipped to polygonSeries.m_xAxis.navbu.oqoit, on a
			// grid one title width and one title height apart. Rectangles thinner than one pixel
			// after clipping are skipped.
			List<PointFloat> candidates = new List<PointFloat>((int)m_uMaxLocationCandidates);
			float titleWidth = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
			float minX = m_Chart.m_viewXY.m_iMarginLeft;
			float maxX = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - titleWidth;
			float minY = m_Chart.m_viewXY.m_iMarginTop;
			float maxY = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight;
			RenderingDefinitions.PointFloat corner = new RenderingDefinitions.PointFloat();
			RectangleRD graphRect = polygonSeries.m_xAxis.navbu.oqoit;

			foreach (RectangleRD rect in polygonSeries.naujx)
			{
				rect.Intersect(graphRect);
				if (rect.Width < 1f || rect.Height < 1f)
					continue;

				for (float x = rect.Left + titleWidth / 2f; x < rect.Right - titleWidth; x += titleWidth)
				{
					// maxX and maxY already leave room for a whole title, so a top-left corner
					// inside these bounds keeps the title inside the plot.
					if (x < minX || maxX < x)
						continue;

					for (float y = rect.Top + titleHeight / 2f; y < rect.Bottom - titleHeight; y += titleHeight)
					{
						if (y < minY || maxY < y)
							continue;

						// A grid point is the title's top-left corner. It is kept only when all
						// four corners of the title rectangle test inside naukc, and the stored
						// candidate is the centre of that rectangle.
						corner.X = x;
						corner.Y = y;
						if (!MathRoutines.PointInsidePolygon(corner, polygonSeries.naukc))
							continue;

						corner.X = x + titleWidth;
						if (!MathRoutines.PointInsidePolygon(corner, polygonSeries.naukc))
							continue;

						corner.Y = y + titleHeight;
						if (!MathRoutines.PointInsidePolygon(corner, polygonSeries.naukc))
							continue;

						corner.X = x;
						if (!MathRoutines.PointInsidePolygon(corner, polygonSeries.naukc))
							continue;

						candidates.Add(new PointFloat(x + titleWidth / 2f, y + titleHeight / 2f));
					}
				}
			}

			return candidates;
		}


		/// <summary>
		/// Candidates stacked over each bar.
		/// </summary>
		private List<PointFloat> GetBarSeriesCandidates(SeriesTitleLocation stl, BarSeries barSeries)
		{
			List<PointFloat> candidates = new List<PointFloat>(50);
			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;

			// Candidates are stacked upward over each bar whose centre X lies inside the plot's
			// horizontal range. Example: for a bar from top 100 to bottom 140 and a title 10 high,
			// y = 145, 135, 125, 115, 105, 95, stopping once y is no longer above 90. Rows outside
			// the vertical margins are then skipped.
			for (int count = barSeries.m_drawHelper.m_listBarRectangles.Count, i = 0; i < count; i++)
			{
				RectangleRD rect = barSeries.m_drawHelper.m_listBarRectangles[i];
				float centerX = (rect.Left + rect.Right) / 2f;
				if (centerX < m_Chart.m_viewXY.m_iMarginLeft || m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight < centerX)
					continue;

				for (float y = rect.Bottom + titleHeight / 2f; rect.Top - titleHeight < y; y -= titleHeight)
				{
					if (y < m_Chart.m_viewXY.m_iMarginTop + titleHeight / 2f
						|| m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight / 2f < y)
						continue;

					candidates.Add(new PointFloat(centerX, y));
				}
			}

			return candidates;
		}


		/// <summary>
		/// All four point line series types reach this method through their PointLineSeriesBase
		/// type.
		/// </summary>
		private List<PointFloat> GetPointLineSeriesCandidates(SeriesTitleLocation stl, PointLineSeriesBase pointLineSeries)
		{
			return PrepareSeriesPoints(stl, pointLineSeries, CalculateSeriesPoints(pointLineSeries));
		}


		/// <summary>
		/// Collects candidates along the series geometry and stores the geometry of the series.
		/// </summary>
		private List<PointFloat> PrepareSeriesPoints(SeriesTitleLocation stl, SeriesBaseXY seriesBaseXY, PointFloat[] pointLine3D)
		{
			// Null geometry gives null candidates, and CalculateLocationCandidates then leaves the
			// title's candidate arrays untouched.
			if (pointLine3D == null)
			{
				return null;
			}

			List<PointFloat> m_pfTmp = new List<PointFloat>(2000);

			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
			float titleWidth = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			// These bounds are the plot edges pulled in by half the title size, so a candidate
			// centre inside them keeps the whole title inside the plot.
			float MarginLeft = m_Chart.m_viewXY.m_iMarginLeft + titleWidth/2;
			float MarginRight = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - titleWidth/2;
			float MarginTop = m_Chart.m_viewXY.m_iMarginTop + titleHeight/2;
			float MarginBottom = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight/2;

            if (pointLine3D != null && 0 < pointLine3D.Length)
            {
                // More than 500 points counts as dense. Only local peaks and valleys are used
                // then; otherwise candidates are interpolated along each segment.
                bool dense = 500 < pointLine3D.Length;
                int haalist_length = pointLine3D.Length - 1;
                float prevX = float.MaxValue;
                float prevY = float.MaxValue;
                // The last point never starts a search, because FindPossiblePoints reads index
                // i+1. A point within 2 pixels of the last processed point in both X and Y is
                // skipped. Example: for (10,10), (11,11), (13,10), the second point is skipped and
                // the third is used, because its X differs by 3 from (10,10).
                for (int i = 0; i < haalist_length; i++)
                {
                    float currX = pointLine3D[i].X;
                    float currY = pointLine3D[i].Y;
                    if (Math.Abs(prevX - currX) < 2 && Math.Abs(prevY - currY) < 2)
                    {
                    continue;
                    }

                    FindPossiblePoints(dense, ref m_pfTmp, pointLine3D, titleHeight, titleWidth, MarginLeft, MarginRight, MarginTop, MarginBottom, i);
                    
                    prevX = currX;
                    prevY = currY;
                }

                // When the search found nothing, the first point with a whole title width to its
                // right and a title height above and below inside the plot becomes the only
                // candidate. If no point fits, the list stays empty.
                if (m_pfTmp.Count < 1)
                {
                    int haalist_length2 = pointLine3D.Length;
                    for (int i = 0; i < haalist_length2; i++)
                    {
                        float currX = pointLine3D[i].X;
                        float currY = pointLine3D[i].Y;

                        if (m_Chart.m_viewXY.m_iMarginLeft < currX && currX  < m_Chart.lmtct -
                            m_Chart.m_viewXY.m_iMarginRight -
                            titleWidth && m_Chart.m_viewXY.m_iMarginTop + titleHeight < currY &&
                            currY < m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight)
                        {
                            m_pfTmp.Add(new PointFloat(currX, currY));
                            break;
                        }
                    }
                }

                // The geometry is stored under the map's own lock and replaces any earlier entry;
                // the crossing search and HandleDataPerTitle read it later.
                lock (m_series2geometries)
                {
                    if (m_series2geometries.ContainsKey(seriesBaseXY))
                    {
                        m_series2geometries.Remove(seriesBaseXY);
                    }
                    m_series2geometries.Add(seriesBaseXY, pointLine3D);
                }
            }

            return m_pfTmp;
        }


		/// <summary>
		/// Collects candidates along the line segments and stores the geometry of the line collection.
		/// </summary>
		private List<PointFloat> GetLineCollectionCandidates(SeriesTitleLocation stl, LineCollection lineCollection)
		{
			PointFloat[] pointLine3D = CalculateSeriesPoints(lineCollection);
			if (pointLine3D == null)
			{
				return null;
			}

			List<PointFloat> m_pfTmp = new List<PointFloat>(2000);

			float titleHeight = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
			float titleWidth = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float MarginLeft = m_Chart.m_viewXY.m_iMarginLeft + titleWidth / 2;
			float MarginRight = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - titleWidth / 2;
			float MarginTop = m_Chart.m_viewXY.m_iMarginTop + titleHeight / 2;
			float MarginBottom = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight / 2;

			if (pointLine3D != null && 0 < pointLine3D.Length)
			{
				bool dense = 500 < pointLine3D.Length;
				int haalist_length = pointLine3D.Length - 1;
				float prevX = float.MaxValue;
				float prevY = float.MaxValue;
				// The step is 2 because the geometry holds segment endpoint pairs, so each start
				// index i is paired with its end point at i+1. The dense test counts all points,
				// not segments.
				for (int i = 0; i < haalist_length; i += 2)
				{
					float currX = pointLine3D[i].X;
					float currY = pointLine3D[i].Y;
					if (Math.Abs(prevX - currX) < 2 && Math.Abs(prevY - currY) < 2)
					{
						continue;
					}

					FindPossiblePoints(dense, ref m_pfTmp, pointLine3D, titleHeight, titleWidth, MarginLeft, MarginRight, MarginTop, MarginBottom, i);

					prevX = currX;
					prevY = currY;
				}

				if (m_pfTmp.Count < 1)
				{
					int haalist_length2 = pointLine3D.Length;
					for (int i = 0; i < haalist_length2; i++)
					{
						float currX = pointLine3D[i].X;
						float currY = pointLine3D[i].Y;

						if (m_Chart.m_viewXY.m_iMarginLeft < currX && currX < m_Chart.lmtct -
							m_Chart.m_viewXY.m_iMarginRight -
							titleWidth && m_Chart.m_viewXY.m_iMarginTop + titleHeight < currY &&
							currY < m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - titleHeight)
						{
							m_pfTmp.Add(new PointFloat(currX, currY));
							break;
						}
					}
				}

				lock (m_series2geometries)
				{
					if (m_series2geometries.ContainsKey(lineCollection))
					{
						m_series2geometries.Remove(lineCollection);
					}
					m_series2geometries.Add(lineCollection, pointLine3D);
				}
			}

			return m_pfTmp;
		}


		/// <summary>
		/// Calculates the screen coordinates of the visible part of a block series.
		/// </summary>
		private PointFloat[] CalculateSeriesPoints(BlockSeriesBase blockSeriesBase)
		{
			// When nauch is set, each row of naubk between the indexes that mjlpw gives for the
			// axis minimum and maximum yields two points, from columns 0 and 1 and from columns 2
			// and 3. The array is twice the row count, so entries 2i and 2i+1 form one segment, as
			// HandleDataPerTitle expects when it steps by 2.
			if (blockSeriesBase.nauch)
			{
				if (blockSeriesBase.naubk != null)
				{
					int firstIndex = blockSeriesBase.mjlpw(blockSeriesBase.m_xAxis.m_dMinimum);
					int lastIndex = blockSeriesBase.mjlpw(blockSeriesBase.m_xAxis.m_dMaximum);
					PointFloat[] coords = new PointFloat[(lastIndex - firstIndex + 1) * 2];
					int index = 0;
					for (int i = firstIndex; i <= lastIndex; i++)
					{
						coords[index].X = blockSeriesBase.m_xAxis.ValueToCoordF(blockSeriesBase.naubk[i, 0], false, null);
						coords[index].Y = blockSeriesBase.m_yAxis.ValueToCoordNonDPI(blockSeriesBase.naubk[i, 1]);
						index++;
						coords[index].X = blockSeriesBase.m_xAxis.ValueToCoordF(blockSeriesBase.naubk[i, 2], false, null);
						coords[index].Y = blockSeriesBase.m_yAxis.ValueToCoordNonDPI(blockSeriesBase.naubk[i, 3]);
						index++;
					}
					return coords;
				}
			}
			else
			{
				int chunkIndex;
				int unused1;
				int unused2;
				// Otherwise there is one point per index, from uwnvu of the axis minimum to uwnvu
				// of the maximum; LiteFreeformLineSeries uses natwq - 1 as the last index. Y
				// values come from mjlpl, which advances chunkIndex and offset starting from
				// naucj[firstIndex], and the loop stops when mjlpl returns false.
				int firstIndex = blockSeriesBase.uwnvu(blockSeriesBase.m_xAxis.m_dMinimum, out chunkIndex, out unused1);
				int lastIndex = blockSeriesBase.uwnvu(blockSeriesBase.m_xAxis.m_dMaximum, out unused1, out unused2);
				if (blockSeriesBase is LiteFreeformLineSeries)
				{
					lastIndex = blockSeriesBase.natwq - 1;
				}

				PointFloat[] coords = new PointFloat[lastIndex - firstIndex + 1];
				int index = 0;
				int offset = blockSeriesBase.naucj[firstIndex];
				for (int i = firstIndex; i <= lastIndex; i++)
				{
					coords[index].X = blockSeriesBase.m_xAxis.ValueToCoordF(blockSeriesBase.uwnvw(i), false, null);
					double y;
					if (!blockSeriesBase.mjlpl(i, ref chunkIndex, ref offset, out y))
						break;
					coords[index].Y = blockSeriesBase.m_yAxis.ValueToCoordNonDPI(y);
					index++;
				}
				return coords;
			}

			// Reached only when nauch is set and naubk is null.
			return null;
		}


		/// <summary>
		/// Calculates the screen coordinates of the visible part of a series or line collection.
		/// The rendering state of the series is restored afterwards.
		/// </summary>
		private PointFloat[] CalculateSeriesPoints(SeriesBaseXY series)
		{
			if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_viewXY.m_listYAxes == null
				|| series.m_xAxis == null || series.m_yAxis == null)
			{
				return null;
			}

			// Each segment's A and B points become consecutive entries, so entries 2i and 2i+1 are
			// one segment. LocationToValueCoord converts them using the line collection's own axes
			// and X range.
			if (series is LineCollection)
			{
				LineCollection lineCollection = series as LineCollection;
				IList<SegmentLine> segments = lineCollection.m_aLineSegments;
				int segmentCount = segments.Count;
				PointDouble2D[] values = new PointDouble2D[segmentCount * 2];
				for (int i = 0; i < segmentCount; i++)
				{
					values[i * 2].X = segments[i].AX;
					values[i * 2].Y = segments[i].AY;
					values[i * 2 + 1].X = segments[i].BX;
					values[i * 2 + 1].Y = segments[i].BY;
				}

				float graphTop, graphHeight;
				lineCollection.m_yAxis.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
				ElvaRo.RenderingDefinitions.PointFloat[] coords = null;
				m_Chart.m_viewXY.LocationToValueCoord(0, values, graphTop, graphHeight, lineCollection.m_xAxis.m_dMinimum, lineCollection.m_xAxis.m_dMaximum, lineCollection.m_xAxis, lineCollection.m_yAxis, ref coords);
				return coords.ToChartPointFloats();
			}

			// A series whose Y axis is not in the view's axis list gets no geometry.
			if (m_Chart.m_viewXY.m_listYAxes.IndexOf(series.m_yAxis) < 0)
			{
				return null;
			}

			FreeformPointLineSeries freeformSeries = null;
			PointLineSeries pointLineSeries = null;
			if (series is PointLineSeries)
			{
				pointLineSeries = series as PointLineSeries;
			}
			else if (series is FreeformPointLineSeries)
			{
				freeformSeries = series as FreeformPointLineSeries;
			}

			PointLineSeriesBase seriesBase = series as PointLineSeriesBase;

			// The rendering state of the series is saved here: nauiy, nauci, nauii and nauif, plus
			// the visible range and cached indexes of a PointLineSeries and the render start of a
			// FreeformPointLineSeries. It is then reset so the points are produced from the X axis
			// minimum, and restored after the points are computed, leaving these fields as they
			// were before the call.
			double lastRenderedX = seriesBase.nauiy;
			int lastRenderedIndex = seriesBase.nauci;
			int freeformStartIndex = 0;
			int cachedStart = 0;
			int cachedEnd = 0;
			double prevRangeMin = seriesBase.nauif;
			int prevFirstIndex = pointLineSeries != null ? pointLineSeries.m_iVisibleRangeStartIndex : 0;
			int prevLastIndex = pointLineSeries != null ? pointLineSeries.m_iVisibleRangeStartIndexSecond : 0;
			int prevIndex = seriesBase.nauii;

			if (freeformSeries != null)
			{
				freeformStartIndex = freeformSeries.m_iRenderStartIndex;
				freeformSeries.m_iRenderStartIndex = 0;
			}

			if (pointLineSeries != null)
			{
				cachedStart = pointLineSeries.m_iLastRealIndexVisibleRangeStart;
				cachedEnd = pointLineSeries.m_iLastRealIndexVisibleRangeStart_XMinIndex;
				pointLineSeries.m_iLastRealIndexVisibleRangeStart = 0;
				pointLineSeries.m_iLastRealIndexVisibleRangeStart_XMinIndex = 0;
			}

			seriesBase.nauci = -1;
			seriesBase.nauiy = seriesBase.m_xAxis.m_dMinimum;
			seriesBase.nauii = -1;
			seriesBase.nauif = seriesBase.m_xAxis.m_dMinimum;

			RenderingDefinitions.PointFloat[] points = null;
			// For high-low series, the secondary points are appended after the primary ones in a
			// single array.
			if (seriesBase is HighLowSeriesBase)
			{
				RenderingDefinitions.PointFloat[] secondaryPoints = null;
				int[] indices = null;
				points = (seriesBase as HighLowSeriesBase).GetDrawGraphArray(seriesBase.m_xAxis.m_dMinimum, seriesBase.m_xAxis.m_dMaximum, m_Chart.lmtct,
					m_Chart.m_viewXY.m_iMarginLeft, m_Chart.m_viewXY.m_iMarginRight, 0, seriesBase.m_xAxis.m_dMinimum, 1, out secondaryPoints, 0d, out indices);

				if (secondaryPoints != null)
				{
					RenderingDefinitions.PointFloat[] combined = new RenderingDefinitions.PointFloat[points.Length + secondaryPoints.Length];
					Array.Copy(points, combined, points.Length);
					Array.Copy(secondaryPoints, 0, combined, points.Length, secondaryPoints.Length);
					points = combined;
				}
			}
			else
			{
				List<int[]> indices = null;
				List<int[]> indicesLength = null;
				// Other types return a list of polylines, which is flattened into one array in the
				// order returned.
				List<ElvaRo.RenderingDefinitions.PointFloat[]> lines = seriesBase.uqrxm(seriesBase.m_xAxis.m_dMinimum, seriesBase.m_xAxis.m_dMaximum, m_Chart.lmtct,
					m_Chart.m_viewXY.m_iMarginLeft, m_Chart.m_viewXY.m_iMarginRight, 0, seriesBase.m_xAxis.m_dMinimum, 1,
					(double)seriesBase.nauja, false, out indices, out indicesLength, false);

				List<ElvaRo.RenderingDefinitions.PointFloat> allPoints = new List<ElvaRo.RenderingDefinitions.PointFloat>();
				if (lines != null)
				{
					foreach (ElvaRo.RenderingDefinitions.PointFloat[] line in lines)
					{
						allPoints.AddRange(line);
					}
				}
				points = allPoints.ToArray();
			}

			if (freeformSeries != null)
			{
				freeformSeries.m_iRenderStartIndex = freeformStartIndex;
			}

			if (pointLineSeries != null)
			{
				pointLineSeries.m_iLastRealIndexVisibleRangeStart = cachedStart;
				pointLineSeries.m_iLastRealIndexVisibleRangeStart_XMinIndex = cachedEnd;
			}

			seriesBase.nauiy = lastRenderedX;
			seriesBase.nauci = lastRenderedIndex;
			if (pointLineSeries != null)
			{
				pointLineSeries.m_iVisibleRangeStartIndex = prevFirstIndex;
				pointLineSeries.m_iVisibleRangeStartIndexSecond = prevLastIndex;
			}
			seriesBase.nauii = prevIndex;
			seriesBase.nauif = prevRangeMin;

			return points == null ? null : System.Array.ConvertAll(points, ChartExtensions.PointRDToPoint); // the engine's points, as the callers' chart points
		}


		/// <summary>
		/// Adds candidates around the point <paramref name="i"/>. Dense data uses only the local peaks and valleys.
		/// </summary>
		private static void FindPossiblePoints(bool dense, ref List<PointFloat> ret, PointFloat[] pointLine3D, float titleHeight, float titleWidth, float MarginLeft, float MarginRight, float MarginTop, float MarginBottom, int i)
		{
			// In dense mode, four candidates sit at the point's diagonals, offset by half the
			// title size plus a 1 pixel gap. Example: the point (100, 50) and a title 40 by 10
			// give (79, 44), (79, 56), (121, 44) and (121, 56).
			if (dense)
			{
				float gap = 1;
				PointFloat[] backupP = new PointFloat[4];
				float pointX = pointLine3D[i].X;
				float pointY = pointLine3D[i].Y;
				backupP[0] = new PointFloat(pointX - titleWidth / 2 - gap, pointY - titleHeight / 2 - gap);
				backupP[1] = new PointFloat(pointX - titleWidth / 2 - gap, pointY + titleHeight / 2 + gap);
				backupP[2] = new PointFloat(pointX + titleWidth / 2 + gap, pointY - titleHeight / 2 - gap);
				backupP[3] = new PointFloat(pointX + titleWidth / 2 + gap, pointY + titleHeight / 2 + gap);

				for (int j = 0; j < 4; j++)
				{
					float tmpX = backupP[j].X;
					float tmpY = backupP[j].Y;
					// Index 0 gives nothing here because i-1 is read. A candidate is added when
					// its Y is not greater than both neighbours' Y and its title's top edge lies
					// inside the vertical bounds, or when its Y is not less than both neighbours'
					// Y and it lies inside those bounds. In both cases the series must not pass
					// through its area.
					if (MarginLeft <= tmpX && tmpX <= MarginRight && 0 < i)
					{
						bool shouldAdd = false;
						if (tmpY <= pointLine3D[i - 1].Y && tmpY <= pointLine3D[i + 1].Y)
						{
							if (MarginTop < tmpY - titleHeight / 2 && tmpY - titleHeight / 2 < MarginBottom)
							{
								shouldAdd = !ExistSeriesPointInCoordinates(pointLine3D, i, tmpX, tmpY, titleWidth, titleHeight);
							}
						}
						else if (pointLine3D[i - 1].Y <= tmpY && pointLine3D[i + 1].Y <= tmpY && MarginTop < tmpY && tmpY < MarginBottom)
						{
							shouldAdd = !ExistSeriesPointInCoordinates(pointLine3D, i, tmpX, tmpY, titleWidth, titleHeight);
						}

						if (shouldAdd)
						{
							ret.Add(backupP[j]);
						}
					}
				}
				return;
			}

			// Data that is not dense goes through interpolation along the segment from point i to
			// point i+1.
			FindPossiblePointsFromBlocks(ref ret, pointLine3D, titleHeight, titleWidth, MarginLeft, MarginRight, MarginTop, MarginBottom, i);
		}


		/// <summary>
		/// Adds candidates around the points interpolated between point <paramref name="i"/> and the next one.
		/// </summary>
		private static void FindPossiblePointsFromBlocks(ref List<PointFloat> ret, PointFloat[] pointLine3D, float titleHeight, float titleWidth, float MarginLeft, float MarginRight, float MarginTop, float MarginBottom, int i)
		{
			// Steps is 500 divided by the point count, clamped to the range 2 to 100. Example: 100
			// points give 5 steps, 400 give 1.25 and so 2, and 3 give 166.7 and so 100. Counts
			// above 500 return at once. Samples lie at fractions ss/Steps of the segment, starting
			// at its start and stopping short of its end.
			if((pointLine3D.Length)-1 <= i){return;}
			
			float Steps = 500.0f/pointLine3D.Length;
			if(Steps < 1)
			{
				return;
			}
			else if (Steps < 2)
			{
				Steps = 2;
			}
			else if (100 < Steps)
			{
				Steps = 100;
			}


			float prevX = pointLine3D[i].X;
			float prevY = pointLine3D[i].Y;
			float currX = pointLine3D[i+1].X;
			float currY = pointLine3D[i+1].Y;
			float Xstep = (currX - prevX) / Steps;
			float Ystep = (currY - prevY) / Steps;


			for (float ss = 0; ss < Steps; ss++)
			{
				float tmpx = prevX + ss * Xstep;
				float tmpy = prevY + ss * Ystep;

				float gap = 1;
				PointFloat[] backupP = new PointFloat[4];
				backupP[0] = new PointFloat(tmpx - titleWidth/2 - gap, tmpy - titleHeight/2 - gap);
				backupP[1] = new PointFloat(tmpx - titleWidth/2 - gap, tmpy + titleHeight/2 + gap);
				backupP[2] = new PointFloat(tmpx + titleWidth/2 + gap, tmpy - titleHeight/2 - gap);
				backupP[3] = new PointFloat(tmpx + titleWidth/2 + gap, tmpy + titleHeight/2 + gap);


                for (int j = 0; j < 4; j++)
                {
                    float tmpX = backupP[j].X;
                    float tmpY = backupP[j].Y;
                    // Each diagonal candidate is kept only when it lies inside all four bounds,
                    // edges included, and the series does not pass through its title area.
                    if (MarginLeft <= tmpX && tmpX <= MarginRight && MarginTop <= tmpY && tmpY <= MarginBottom)
                    {
                        if (!ExistSeriesPointInCoordinates(pointLine3D, i, tmpX, tmpY, titleWidth, titleHeight))
                        {
                            ret.Add(backupP[j]);
                        }
                    }
                }
			}
		}


		/// <summary>
		/// Checks if the series passes through the title area centered at the given coordinates.
		/// </summary>
		private static bool ExistSeriesPointInCoordinates(PointFloat[] pointLine3D, int i, float tmpX, float tmpY, float titleWidth, float titleHeight)
		{
			// Walks from index i outward in both directions and stops at the first point outside
			// the title's horizontal extent, so it follows points in index order. It returns true
			// when a point's Y lies within the title's vertical range, or when the Y values seen
			// on one side reach both above the top and below the bottom. Example: for a box at Y
			// 40 to 50 with neighbours at Y 30 and then 60, the minimum 30 and maximum 60 span the
			// box, so the result is true.
			float posMin = float.MaxValue;
			float posMax = float.MinValue;

			float left = tmpX - titleWidth/2;
			float top = tmpY - titleHeight/2;
			float bottom = tmpY + titleHeight/2;
			float rengeY;
			int pointLine3Di = i - 1;
			
			for (; 0 <= pointLine3Di && left <= pointLine3D[pointLine3Di].X; --pointLine3Di)
			{
                rengeY = pointLine3D[pointLine3Di].Y;
				if (top <= rengeY && rengeY <= bottom)
				{
					return true;
				}
                if (rengeY < posMin)
				{
                    posMin = rengeY;
				} 
                if (posMax < rengeY)
				{
                    posMax = rengeY;
				}
                if (posMin <= top && bottom <= posMax)
				{
					return true;
				}
			}
			
			pointLine3Di = i+1;
			
			float right = tmpX + titleWidth/2;
            int pointLine3DL = pointLine3D.Length;
            posMin = float.MaxValue;
            posMax = float.MinValue;
			
			for (; pointLine3Di < pointLine3DL && pointLine3D[pointLine3Di].X <= right; ++pointLine3Di)
			{
                rengeY = pointLine3D[pointLine3Di].Y;
                
				if (top <= rengeY && rengeY <= bottom)
				{
					return true;
				}
                if (rengeY < posMin)
				{
                    posMin = rengeY;
				}
                if (posMax < rengeY)
				{
                    posMax = rengeY;
				}
                if (posMin <= top && bottom <= posMax)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Removes the candidates whose title area is outside the graph or covers the series data.
		/// </summary>
		private void HandleDataPerTitle( SeriesBaseXY series, SeriesTitleLocation iList, PointFloat[] pfBackup)
		{
			float titleWidth = iList.m_titleBorderedFilled.m_rectFTextMeasured.Width;
			float titleHeight = iList.m_titleBorderedFilled.m_rectFTextMeasured.Height;

			List<PointFloat> aaLst = new List<PointFloat>(iList.m_pfLocationCandidates);
			int tmpIdx = aaLst.Count;
			// A copy of the first candidate is kept so that it can be put back if every candidate
			// is removed.
			PointFloat tmpPf = new PointFloat(aaLst[0].X, aaLst[0].Y);
			for (int idx=0; idx < tmpIdx; idx++)
			{
				RectangleRD rd = new RectangleRD(aaLst[idx].X - titleWidth/2, aaLst[idx].Y - titleHeight/2, titleWidth, titleHeight);

				// A candidate is removed only when its rectangle lies wholly outside the plot on
				// some side; partial overlap with the plot passes.
				if (!( IsWithinRectangle(rd) ))
				{
					aaLst.RemoveAt(idx);
                    tmpIdx--;
					idx--;
				}
				else
				{
					bool alreadyBeingChecked = false;
					if (series is PointLineSeriesBase)
					{
						PointLineSeriesBase ps = (series as PointLineSeriesBase);
						if (ps.m_bLineVisible == true)
						{
							// With the line visible, each consecutive pair of geometry points is
							// tested as a segment. A candidate removed there is not tested again
							// for points.
							for (int ii = pfBackup.Length-1, j = 0; j < ii; j++)
							{
								if (RectangleLineIntersect(rd, pfBackup[j], pfBackup[j + 1]))
								{
									aaLst.RemoveAt(idx);
                                    tmpIdx--;
									idx--;
									alreadyBeingChecked = true;
									break;
								}
							}
						}
						if (!alreadyBeingChecked && ps.m_bPointsVisible == true)
						{
							for (int k = pfBackup.Length-1,j=0; j < k; j++)
							{
								// With points visible, a candidate is removed when any geometry
								// point lies inside its rectangle.
								if (rd.Contains(pfBackup[j].X, pfBackup[j].Y))
								{
									aaLst.RemoveAt(idx);
                                    tmpIdx--;
									idx--;
									break;
								}
							}
						}
					}
					else if (series is LineCollection)
					{
						if ((series as LineCollection).m_bVisible == true)
						{
							// Line collections and block series are tested on the pairs (0,1),
							// (2,3), … only, matching how their geometry was built.
							for (int k = pfBackup.Length-1, j=0; j < k; j += 2)
							{
								if (RectangleLineIntersect(rd, pfBackup[j], pfBackup[j + 1]))
								{
									aaLst.RemoveAt(idx);
                                    tmpIdx--;
									idx--;
									break;
								}
							}
						}
					}
					else if ((series is BlockSeriesBase) )
					{
						if ((series as BlockSeriesBase).m_bVisible == true)
						{
							for (int k = pfBackup.Length-1, j=0; j < k; j += 2)
							{
								if (RectangleLineIntersect(rd, pfBackup[j], pfBackup[j + 1]))
								{
									aaLst.RemoveAt(idx);
                                    tmpIdx--;
									idx--;
									break;
								}
							}
						}
					}
				}
			}

			if (aaLst.Count < 1)
			{
				aaLst.Add(tmpPf);
			}

			lock (iList)
			{
				// The array is replaced only when something was removed, so an unchanged title
				// keeps its array object.
				if (aaLst.Count != iList.m_pfLocationCandidates.Length)
				{
					iList.m_pfLocationCandidates = aaLst.ToArray();
				}
			}
		}


		private bool RectangleLineIntersect(RectangleRD rd, PointFloat pointFloat, PointFloat pointFloat_2)
		{
			float axmin = rd.Left;
			float aymin = rd.Top;
			float axmax = rd.Right;
			float aymax = rd.Bottom;

			float bxmin = pointFloat.X;
			float bymin = pointFloat.Y;
			float bxmax = pointFloat_2.X;
			float bymax = pointFloat_2.Y;


			// Quick rejects first, when both endpoints lie beyond the same edge of the rectangle.
			// Then the segment counts as intersecting when either endpoint is inside. Otherwise
			// the segment is tested against the four rectangle edges.
			if (bxmin < axmin && bxmax < axmin) { return false; }
			else if (axmax < bxmin && axmax < bxmax) { return false; }
			else if (bymin < aymin && bymax < aymin) { return false; }
			else if (aymax < bymin && aymax < bymax) { return false; }
			else if (axmin <= bxmin && bxmin <= axmax && aymin <= bymin && bymin <= aymax) { return true; }
			else if (axmin <= bxmax && bxmax <= axmax && aymin <= bymax && bymax <= aymax) { return true; }
			else
			{
				PointFloat ap0 = new PointFloat(axmin, aymin);
				PointFloat ap1 = new PointFloat(axmax, aymin);
				PointFloat ap2 = new PointFloat(axmin, aymax);
				PointFloat ap3 = new PointFloat(axmax, aymax);
				PointFloat ret = new PointFloat();
				PointFloat bp0 = new PointFloat(pointFloat.X, pointFloat.Y);
				PointFloat bp1 = new PointFloat(pointFloat_2.X, pointFloat_2.Y);
				if (MathRoutines.LineIntersection(ap0, ap1, bp0, bp1, out ret)) { return true; }
				if (MathRoutines.LineIntersection(ap1, ap3, bp0, bp1, out ret)) { return true; }
				if (MathRoutines.LineIntersection(ap3, ap2, bp0, bp1, out ret)) { return true; }
				if (MathRoutines.LineIntersection(ap2, ap0, bp0, bp1, out ret)) { return true; }
			}
			return false;
		}


		/// <summary>
		/// Rejects a rectangle only when it lies wholly outside the plot on one side. Example: with
		/// the plot's left edge at 50, a rectangle from x 20 to 49 is rejected and one from 20 to
		/// 60 is accepted.
		/// </summary>
		private bool IsWithinRectangle( RectangleRD check )
		{
			if( check.Right < m_Chart.m_viewXY.m_iMarginLeft )
				return false;

			if( check.Bottom < m_Chart.m_viewXY.m_iMarginTop )
				return false;

			if( m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom < check.Top )
				return false;

			if( m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight < check.Left )
				return false;			

			return true;
		}

		/// <summary>
		/// The point version accepts points on the plot edges and rejects anything beyond them.
		/// </summary>
		private bool IsWithinRectangle( PointFloat check )
		{
			if( check.X < m_Chart.m_viewXY.m_iMarginLeft )
				return false;

			if( check.Y < m_Chart.m_viewXY.m_iMarginTop )
				return false;

			if( m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom < check.Y )
				return false;

			if( m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight < check.X )
				return false;			

			return true;
		}

		/// <summary>
		/// Centres a whole-pixel rectangle of the measured text size on m_pnLocation, truncating
		/// each value toward zero.
		/// </summary>
		private RectangleRD RenderPropertySizeToIntrectangle( RenderProperty renderProperty )
		{
			return new RectangleRD(	(int)(renderProperty.m_pnLocation.X - renderProperty.m_rectFTextMeasured.Width / 2),
									(int)(renderProperty.m_pnLocation.Y - renderProperty.m_rectFTextMeasured.Height / 2),
									(int)renderProperty.m_rectFTextMeasured.Width,
									(int)renderProperty.m_rectFTextMeasured.Height );
		}

		/// <summary>
		/// Returns the draw rectangle of the title as it stands.
		/// </summary>
		private static RectangleRD RenderPropertySizeToIntransRectangle( TitleBase pt )
		{
			return pt.m_rectDraw;
		}

        /// <summary>
        /// Rectangle of the title at its current location.
        /// </summary>
        private RectangleRD ConvertToRD( SeriesTitleLocation stl )
		{
			// Left and top are truncated after half the size is subtracted from the centre.
			// Example: a centre of (100.7, 50.2) and a size of 41 by 11 give left 80, top 44 and a
			// size of 41 by 11.
			PointFloat tfp = stl.GetCurrentAnchorLocation();

			int Left = (int)(tfp.X - stl.m_titleBorderedFilled.m_rectFTextMeasured.Width / 2);
			int Top = (int)(tfp.Y - stl.m_titleBorderedFilled.m_rectFTextMeasured.Height / 2);

			return new RectangleRD(Left, Top, (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Width, (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Height);
		}


        /// <summary>
        /// Rectangle of the title at the location candidate <paramref name="v"/>.
        /// </summary>
        private RectangleRD ConvertToRD(SeriesTitleLocation stl, int v )
        {
            // Same as the overload above, but centred on candidate v instead of the current
            // location.
            PointFloat tfp = stl.GetCurrentAnchorLocation(v);

            int Left = (int)(tfp.X - stl.m_titleBorderedFilled.m_rectFTextMeasured.Width / 2);
            int Top = (int)(tfp.Y - stl.m_titleBorderedFilled.m_rectFTextMeasured.Height / 2);

            return new RectangleRD(Left, Top, (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Width, (int)stl.m_titleBorderedFilled.m_rectFTextMeasured.Height);
        }


		/// <summary>
		/// Checks if the title may stay where it is; otherwise picks the first candidate inside the graph.
		/// </summary>
		private bool CheckListItemMovableState( SeriesTitleLocation stl)
		{
			// Returns true for an auto-placed, locked title with a stored anchor while Enabled is
			// set. Otherwise it needs candidates and an unchanged destination, scans the
			// candidates in order, and takes the first whose rectangle meets the plot, copying its
			// axis value and index as the current location. A true result lets CalculateLocations
			// skip the rebuild for this title.
			bool autoPosition = false;
			SeriesTitle st = stl.m_titleBorderedFilled.m_titleRelated as SeriesTitle;

			if( st != null)
			{
				autoPosition = st.m_bAutoPlacement && st.m_bLockAutoPosition;
			}
			else if (stl.m_titleBorderedFilled.m_titleRelated is PolygonSeriesTitle)
			{
				PolygonSeriesTitle pst = stl.m_titleBorderedFilled.m_titleRelated as PolygonSeriesTitle;
				autoPosition = pst.m_bAutoPlacement && pst.m_bLockAutoPosition;
			}

			// If user has previously moved the title by hand, then don't deal it here.
			if (m_bEnableSeriesTitleAutoPlacement && autoPosition && !Double.IsNaN(stl.m_pointfAnchorCoord.X))
				return true;

			if (stl.m_pfLocationCandidates == null)
				return false;

			// Any destination change since the previous calculation makes every title fail here,
			// which forces a rebuild.
			if (m_Chart.lmtcg != m_prevGDIDestination)
                return false;

            RectangleRD r = ConvertToRD(stl);

            lock (stl)
            {
                for (int i = 0; i < stl.m_pfLocationCandidates.Length; i++)
                {
                    r = ConvertToRD(stl, i);

                    if (IsWithinRectangle(r))
                    {
                        stl.m_currentLocationValue.X = stl.m_pfLocationCandidatesValues[i].X;
                        stl.m_currentLocationValue.Y = stl.m_pfLocationCandidatesValues[i].Y;
                        stl.m_indexInUse = i;
                        return true;
                    }
                }
            }

			return false;
        }


		/// <summary>
		/// Gets the title of the series and whether it is positioned manually.
		/// </summary>
		private static void GetWorkFormsReady(RenderProperty renderProperty, out BorderedFilledTitle finalTitle, out bool bIsManual, out AutoTitlePosition AutoTitlePositionat)
		{
			// A PolygonSeries gives its PolygonSeriesTitle, and any other SeriesBaseXY gives the
			// title from GetTitle. Manual means m_bLockAutoPosition is set, and the returned
			// position is the title's natzo.
			finalTitle = null;
			bIsManual = false;
			AutoTitlePositionat = new AutoTitlePosition();


			if (renderProperty.m_objectRelated is PolygonSeries)
			{
				PolygonSeriesTitle pst = (renderProperty.m_objectRelated as PolygonSeries).m_title;
				bIsManual = pst.m_bLockAutoPosition;
				finalTitle = pst;
			}
			else if (renderProperty.m_objectRelated is SeriesBaseXY)
			{
				SeriesTitle st = (renderProperty.m_objectRelated as SeriesBaseXY).GetTitle();
				bIsManual = st.m_bLockAutoPosition;
				finalTitle = st;
			}

			AutoTitlePositionat = new AutoTitlePosition { x = finalTitle.natzo.X, y = finalTitle.natzo.Y };
		}


        /// <summary>
        /// Renders the titles with GDI and stores their anchor values.
        /// </summary>
        internal void HandleRendering()
        {
            // Needs the chart, its XY view and m_Chart.m_rd. The first X and Y axes of the view
            // serve as a fallback for titles that do not belong to a series.
            if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
                return;

            List<RenderProperty> listRenderItemForRute = new List<RenderProperty>(m_iCountListItems);

            RectangleRD rtmp = new RectangleRD();

            AxisX iAxis = null;
            AxisY jAxis = null;
            if (m_Chart.m_viewXY.m_listXAxes != null && 0 < m_Chart.m_viewXY.m_listXAxes.Count)
            {
                iAxis = m_Chart.m_viewXY.m_listXAxes[0];
            }

            if (m_Chart.m_viewXY.m_listYAxes != null && 0 < m_Chart.m_viewXY.m_listYAxes.Count)
            {
                jAxis = m_Chart.m_viewXY.m_listYAxes[0];
            }


            AxisX tmpx = iAxis;
            AxisY tmpy = jAxis;

            for (int k = 0; k < m_iCountListItems; k++)
            {
                var stl = m_seriesTitleLocations[k];

                // A title is skipped only when it has neither pixel candidates nor axis-value
                // candidates.
                if (((stl.m_pfLocationCandidates == null) || (stl.m_pfLocationCandidates.Length < 1)) &&
                    ((stl.m_pfLocationCandidatesValues == null) || (stl.m_pfLocationCandidatesValues.Length < 1)))
                    continue;

                RenderProperty renderProperty = stl.m_titleBorderedFilled;

                BorderedFilledTitle bft = null;
                bool isManualPosition;
                AutoTitlePosition atp;
                GetWorkFormsReady(renderProperty, out bft, out isManualPosition, out atp);
                // Manually positioned titles are skipped, so the rest of the loop handles only
                // automatic ones.
                if (isManualPosition)
                    continue;


                // A title belonging to a series or line collection uses that owner's axes; any
                // other title uses the view's first axes.
                if (bft.m_Parent is SeriesBaseXY)
                {
                    SeriesBaseXY si_0 = (bft.m_Parent as SeriesBaseXY);
                    tmpx = si_0.m_xAxis;
                    tmpy = si_0.m_yAxis;
                }
                else if (bft.m_Parent is LineCollection)
                {
                    LineCollection si_0 = (bft.m_Parent as LineCollection);
                    tmpx = si_0.m_xAxis;
                    tmpy = si_0.m_yAxis;
                }
                else
                {
                    tmpx = iAxis;
                    tmpy = jAxis;
                }

                PointFloat p;
                // A dragged title uses its drag start plus the mouse offset. Otherwise the current
                // anchor is used, and while it lies outside the plot the candidates are tried in
                // order, stopping at the first one inside or after the last.
                if (bft.m_bDraggedByUser)
                {
                	p = new PointFloat(bft.m_iStartItemPaddleXPos + bft.m_iMouseXDiffer, bft.m_iStartItemPaddleYPos + bft.m_iMouseYDiffer);
                }
                else
                {
                    lock (stl)
                    {
                        p = stl.GetCurrentAnchorLocation();
                        int idx = 0;
                        if (stl.m_pfLocationCandidatesValues != null)
                        {
                            while (!IsWithinRectangle(p) && idx < stl.m_pfLocationCandidatesValues.Length)
                            {
                                p = stl.GetCurrentAnchorLocation(idx++);
                            }
                        }
                    }
                }

                if (tmpy != null && tmpx != null)
                {
                    // store the location as axis values
                    double valueX;
                    // The point is stored as axis values, raised to the axis minimum when it lies
                    // below it, so that later frames can turn it back into pixels.
                    tmpx.CoordToValue((int)p.X, out valueX, false, true);
                    if (valueX < tmpx.m_dMinimum)
                        valueX = tmpx.m_dMinimum;

                    double valueY;
                    tmpy.CoordToValue(p.Y, out valueY, true);
                    if (valueY < tmpy.m_dMinimum)
                        valueY = tmpy.m_dMinimum;

                    stl.m_pointfAnchorCoord = new PointDouble2D(valueX, valueY);
                }

                // A title is drawn only when its centre lies inside the plot and its rectangle
                // meets the plot.
                if (IsWithinRectangle(p))
                {
                    RenderProperty rt = new RenderProperty(renderProperty.m_objectRelated,
                                                            renderProperty.m_titleRelated,
                                                            renderProperty.m_strText,
                                                            p.PointToPointRD(),
                                                            renderProperty.m_font, renderProperty.m_color,
                                                            ElvaRo.RenderingDefinitions.Alignment.Center,
                                                            ElvaRo.RenderingDefinitions.Alignment.Center,
                                                            renderProperty.m_dAngle,
                                                            ref rtmp);

                    RectangleRD r = new RectangleRD(p.X - renderProperty.m_rectFTextMeasured.Width / 2,
                            p.Y - renderProperty.m_rectFTextMeasured.Height / 2,
                            renderProperty.m_rectFTextMeasured.Width, renderProperty.m_rectFTextMeasured.Height);

                    if (IsWithinRectangle(r) == false)
                        continue;

                    // The shadow items are placed in the batch before the text item.
                    listRenderItemForRute.AddRange(bft.m_shadow.CreateShadowStackItems(rt));
                    listRenderItemForRute.Add(rt);

                    // m_rectDraw is set to the drawn rectangle in whole pixels;
                    // IntersectsNonMovableItem reads it when this title serves as an obstacle.
                    bft.m_rectDraw = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
                    bft.m_rectDrawDX = bft.m_rectDraw;


                    // A highlighted title takes the colour that ibivs gives for it.
                    if (m_Chart.m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == bft)
                    {
                        rt.m_color = m_Chart.ibivs(bft);
                    }

                    if (bft.m_fill != null && bft.m_fill.m_enumStyle != RectFillStyle.None)
                    {
                        m_Chart.DrawRectFillRotatedBordered(  r, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                                                                                bft.m_fill, true,
                                                                                m_Chart.m_viewXY.natrc,
                                                                                bft.m_dAngle, bft.m_border.m_style,
                                                                                (float)bft.m_border.m_dWidth, bft.m_border.m_color1, bft.m_border.m_color2, false);
                    }
                }
            }

            // All titles are drawn in one batch call and then added to the view's
            // m_listSeriesTitles.
            m_Chart.m_rd.DrawRotatedStringBatch(listRenderItemForRute, false);
            m_Chart.m_viewXY.m_listSeriesTitles.AddRange(listRenderItemForRute);

            listRenderItemForRute.DisposeAllAndClear();
        }


        /// <summary>
        /// Renders the titles with the DirectX renderer.
        /// </summary>
        internal void HandleRenderingNew()
        {
            // Unlike HandleRendering, this skips titles that lack pixel candidates, even when they
            // have axis values.
            List<RenderProperty> listRenderItemForRute = new List<RenderProperty>(m_iCountListItems);

            RectangleRD rtmp = new RectangleRD();

            AxisX iAxis = null;
            AxisY jAxis = null;
            if (m_Chart.m_viewXY.m_listXAxes != null && 0 < m_Chart.m_viewXY.m_listXAxes.Count)
            {
                iAxis = m_Chart.m_viewXY.m_listXAxes[0];
            }

            if (m_Chart.m_viewXY.m_listYAxes != null && 0 < m_Chart.m_viewXY.m_listYAxes.Count)
            {
                jAxis = m_Chart.m_viewXY.m_listYAxes[0];
            }


            AxisX tmpx = iAxis;
            AxisY tmpy = jAxis;

            for (int k = 0; k < m_iCountListItems; k++)
            {
                var stl = m_seriesTitleLocations[k];

                if ((stl.m_pfLocationCandidates == null) || (stl.m_pfLocationCandidates.Length < 1))
                    continue;

                PointFloat p = stl.GetCurrentAnchorLocation();

                RenderProperty renderProperty = stl.m_titleBorderedFilled;

                BorderedFilledTitle bft = null;
                bool isManualPosition;
                AutoTitlePosition atp;
                GetWorkFormsReady(renderProperty, out bft, out isManualPosition, out atp);
                if (isManualPosition)
                    continue;


                // An AxisY parent replaces only the Y axis and an AxisX parent only the X axis;
                // the other axis keeps its value from the previous title or the view's first axis.
                if (bft.m_Parent is SeriesBaseXY)
                {
                    SeriesBaseXY si_0 = (bft.m_Parent as SeriesBaseXY);
                    tmpx = si_0.m_xAxis;
                    tmpy = si_0.m_yAxis;
                }
                else if (bft.m_Parent is LineCollection)
                {
                    LineCollection si_0 = (bft.m_Parent as LineCollection);
                    tmpx = si_0.m_xAxis;
                    tmpy = si_0.m_yAxis;
                }
                else if (bft.m_Parent is AxisY)
                {
                    tmpy = bft.m_Parent as AxisY;
                }
                else if (bft.m_Parent is AxisX)
                {
                    tmpx = bft.m_Parent as AxisX;
                }
                else
                {
                    tmpx = iAxis;
                    tmpy = jAxis;
                }


                // With form locations in use and both anchor values set, the stored anchor wins.
                // Otherwise a drag value is used, and if there is none the current anchor location
                // taken above stays.
                if (tmpx != null && tmpy != null)
                {
                    // if user changed the position manually since last rendering
                    if (m_bUseSeriesTitleLocationsFromForm &&
                            !Double.IsNaN(stl.m_pointfAnchorCoord.X) && !Double.IsNaN(stl.m_pointfAnchorCoord.Y))
                    {
                        p = new PointFloat(tmpx.ValueToCoord(stl.m_pointfAnchorCoord.X, true),
                                            tmpy.ValueToCoordNonDPI(stl.m_pointfAnchorCoord.Y));
                    }
                    else if (bft.m_bDraggedByUser)
                    {
                        p = new PointFloat(tmpx.ValueToCoord(bft.m_dragValue.m_X, true),
                                            tmpy.ValueToCoordNonDPI(bft.m_dragValue.m_Y));
                    }
                    else if (isManualPosition)
                    {
                        p = new PointFloat(tmpx.ValueToCoord(atp.x, true),
                                            tmpy.ValueToCoordNonDPI(atp.y));
                    }
                }

                if (IsWithinRectangle(p))
                {
                    RenderProperty rt = new RenderProperty(renderProperty.m_objectRelated,
                                                            renderProperty.m_titleRelated,
                                                            renderProperty.m_strText,
                                                            p.PointToPointRD(),
                                                            renderProperty.m_font, renderProperty.m_color,
                                                            ElvaRo.RenderingDefinitions.Alignment.Center,
                                                            ElvaRo.RenderingDefinitions.Alignment.Center,
                                                            renderProperty.m_dAngle,
                                                            ref rtmp);

                    // add shadow
                    listRenderItemForRute.AddRange(bft.m_shadow.CreateShadowStackItems(rt));
                    listRenderItemForRute.Add(rt);

                    RectangleRD r = new RectangleRD(p.X - renderProperty.m_rectFTextMeasured.Width / 2,
                            p.Y - renderProperty.m_rectFTextMeasured.Height / 2,
                            renderProperty.m_rectFTextMeasured.Width, renderProperty.m_rectFTextMeasured.Height);

                    if (bft.m_fill != null && bft.m_fill.m_enumStyle != RectFillStyle.None)
                    {
                        m_Chart.DrawRectFillRotatedBorderedGDI(r, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), bft.m_fill, true,
                                                                            m_Chart.m_viewXY.natrc,
                                                                            bft.m_dAngle, bft.m_border.m_style.ToBorderKind(),
                                                                            (float)bft.m_border.m_dWidth, bft.m_border.m_color1, bft.m_border.m_color2);
                    }
                }
            }

            // All items go to lmtlq in one dyckv call, after which the local list and its items
            // are disposed.
            m_Chart.lmtlq.dyckv(listRenderItemForRute);

            listRenderItemForRute.DisposeAllAndClear();
        }


        /// <summary>
        /// If title removed from the chart then also remove it from the working copy.
        /// </summary>
        /// <param name="removeMe"></param>
        internal void HandleBorderedFilledTitleRemove(BorderedFilledTitle removeMe)
		{
			// Only the first entry whose render item refers to the removed title is disposed and
			// taken out, and a recalculation is requested.
			for (int i = 0; i < m_iCountListItems; i++)
			{
				if( m_seriesTitleLocations[i].m_titleBorderedFilled.m_titleRelated == removeMe)
				{
					m_seriesTitleLocations[i].m_titleBorderedFilled.Dispose();
					m_seriesTitleLocations.RemoveAt(i);
					m_iCountListItems--;
					m_bRecalculate = true;
					return;
				}
			}
		}


		/// <summary>
		/// Updates the working copy of a changed series title. If its text or color changed, its candidates are recalculated.
		/// </summary>
		/// <param name="removeMe"></param>
		internal void HandleSeriesOrTitleRemove( SeriesTitle removeMe )
		{
			for (int i = 0; i < m_iCountListItems; i++)
			{
				if (m_seriesTitleLocations[i].m_titleBorderedFilled.m_titleRelated == removeMe)
				{
					SeriesTitle newST = removeMe;

					// UpdateItemProperties. Its AlignmentPoint here is the item's colour and its m_color the font (as the RenderProperty
					// constructor and highlight line use the names): colour is always copied, and only a font or text change recalculates the
					// candidates.
					m_seriesTitleLocations[i].m_titleBorderedFilled.m_color = newST.m_color;

					// The old font and text are compared with the new ones before they are
					// overwritten; comparing afterwards would always find them equal.
					bool bChanged = ElvaRo.Common.InternalExtensions.InternalExtensions.SharedFontEquals(m_seriesTitleLocations[i].m_titleBorderedFilled.m_font, newST.m_font) == false
						|| m_seriesTitleLocations[i].m_titleBorderedFilled.m_strText != newST.m_strTitleText;

					m_seriesTitleLocations[i].m_titleBorderedFilled.m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(newST.m_font);
					m_seriesTitleLocations[i].m_titleBorderedFilled.m_strText = newST.m_strTitleText;

					if (!bChanged)
						break;

					// ResetSeries rebuilds this title's candidates from its measured text size and
					// converts them to axis values.
					ResetSeries(m_seriesTitleLocations[i]);
					return;
				}
			}
		}


		/// <summary>
		/// Returns an empty string, so the node converts to no text.
		/// </summary>
		public override string ToString()
		{
			return "";
		}


		/// <summary>
		/// Each setter raises ExecPropertyChanged with the node as sender and target.
		/// </summary>
		[System.ComponentModel.Description("Enable automatic series title placement.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool Enabled
		{
			get
			{
				return m_bEnableSeriesTitleAutoPlacement;
			}
			set
			{
				m_bEnableSeriesTitleAutoPlacement = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


		[System.ComponentModel.Description("Enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool SearchCrossingPoint
		{
			get
			{
				return m_bSearchCrossingPoint;
			}
			set
			{
				m_bSearchCrossingPoint = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


		[System.ComponentModel.Description("Enable checking of label overlap with series data. Disabling this increases performance, but decreases quality.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool CheckSeriesDataOverlapping
		{
			get
			{
				return m_bCheckSeriesDataOverlapping;
			}
			set
			{
				m_bCheckSeriesDataOverlapping = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


		[System.ComponentModel.Description("Maximum number of candidate locations for title. Reducing this would result faster location calculation.")]
		[System.ComponentModel.DefaultValue(typeof(uint), "50")]
		public uint MaxLocationCandidates
		{
			get
			{
				return m_uMaxLocationCandidates;
			}
			set
			{
				// Zero is ignored, leaving the previous value (50 by default), but the change
				// notice is still raised.
				if (0u < value)
				{
					m_uMaxLocationCandidates = value;
				}
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


		[System.ComponentModel.Description("Enable auto location with maximum distance calculation. If not applied, speeds things up a bit.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool CalculateMaxDistance
		{
			get
			{
				return m_bCalculateMaxDistance;
			}
			set
			{
				// Only this setter also sets m_bRecalculate.
				m_bCalculateMaxDistance = value;
				m_bRecalculate = true;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


		[System.ComponentModel.Description("Use series title locations as shown on form. May cause minor overlapping.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool UseSeriesTitleLocationsFromForm
		{
			get
			{
				return m_bUseSeriesTitleLocationsFromForm;
			}
			set
			{
				// This flag gates ClearAllTitles(bool), the reorder skip in
				// CalculateMaxLengthPoint and the stored-anchor placement in HandleRenderingNew.
				m_bUseSeriesTitleLocationsFromForm = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}


        /// <summary>
        /// Orders the candidates of a title so that the candidates farthest from the other titles come first.
        /// </summary>
        /// <param name="j">index of a series title</param>
        private void CalculateMaxLengthPointParallel(int j)
        {
            lock (m_seriesTitleLocations[j])
            {
                if (m_seriesTitleLocations[j].m_pfLocationCandidates == null || m_seriesTitleLocations[j].m_pfLocationCandidates.Length == 0)
                {
                    return;
                }

                PointFloat[] candidatesArray = m_seriesTitleLocations[j].m_pfLocationCandidates;
                PointDouble2D[] candidatesValueArray = m_seriesTitleLocations[j].m_pfLocationCandidatesValues;
                int candidatesArrayLength = candidatesArray.Length;
                PointFloat[] tmpArray = new PointFloat[candidatesArrayLength];
                PointDouble2D[] tmpValueArray = new PointDouble2D[candidatesArrayLength];
                // The candidates form a circular doubly linked ring through next and prev, so that
                // the chosen candidates can be unlinked in constant time.
                int[] next = new int[candidatesArrayLength];
                int[] prev = new int[candidatesArrayLength];
                for (int i = 0; i < candidatesArrayLength; i++)
                {
                    next[i] = i + 1;
                    prev[i] = i - 1;
                }

                next[candidatesArrayLength - 1] = 0;
                prev[0] = candidatesArrayLength - 1;
                float mini = float.MaxValue;
                int maxi = -1;
                int startIndex = 0;
                // Each pass finds the still-linked candidate with the smallest squared distance to
                // any candidate of another title and places it at position k, filling the result
                // from the end. Example: for candidates A, B and C, where another title has a
                // candidate beside B and nearer to A than to C, pass k=2 puts B last, pass k=1
                // puts A, and C goes to position 0.
                for (int k = candidatesArrayLength - 1; 0 < k; k--)
                {
                    mini = float.MaxValue;
                    for (int i = 0; i < m_iCountListItems; i++)
                    {
                        if (j == i || m_seriesTitleLocations[i].m_pfLocationCandidates == null) { continue; }
                        foreach (PointFloat iPointfVCandidateClick in m_seriesTitleLocations[i].m_pfLocationCandidates)
                        {
                            float tmpX = iPointfVCandidateClick.X;
                            float tmpY = iPointfVCandidateClick.Y;
                            for (int l1 = startIndex; ;)
                            {
                                PointFloat tmpPF = candidatesArray[startIndex];
                                float mmX = tmpX - tmpPF.X;
                                float mmY = tmpY - tmpPF.Y;
                                float mmD = mmX * mmX + mmY * mmY;
                                if (mmD < mini)
                                {
                                    maxi = startIndex;
                                    mini = mmD;
                                }
                                startIndex = next[startIndex];
                                if (startIndex == l1) { break; }
                            }
                        }
                    }
                    // When no other title has candidates, maxi stays -1, the loop ends and the
                    // order is left unchanged.
                    if (maxi == -1) { break; }
                    tmpArray[k] = candidatesArray[maxi];
                    tmpValueArray[k] = candidatesValueArray[maxi];
                    // The chosen candidate is unlinked on every pass, also when k reaches 1, so
                    // the last candidate left is the only linked node, read through startIndex.
                    if (0 < k)
                    {
                        // The chosen node is unlinked from its neighbours but keeps its own
                        // pointers, so moving startIndex on from it still lands on a linked node.
                        int l = next[maxi];
                        int u = prev[maxi];
                        prev[l] = u;
                        next[u] = l;
                    }

                    startIndex = next[startIndex];
                }
                if (maxi != -1)
                {
                    // The single node left in the ring is the candidate farthest from the others.
                    // The value array is reordered in step with the pixel array, so index i still
                    // describes the same point in both.
                    tmpArray[0] = candidatesArray[startIndex];
                    tmpValueArray[0] = candidatesValueArray[startIndex];
                    m_seriesTitleLocations[j].m_pfLocationCandidates = tmpArray;
                    m_seriesTitleLocations[j].m_pfLocationCandidatesValues = tmpValueArray;
                }
            }
        }
	}
}
