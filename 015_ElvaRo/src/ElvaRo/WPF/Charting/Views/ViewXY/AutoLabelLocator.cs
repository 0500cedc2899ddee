/*
 * Picks on-screen positions for series, band, constant-line and polygon titles so each sits near
 * its own data and clear of other titles, data lines, fixed areas and series crossing points.
 * Owners register LabelLocatorItem entries through Add and fixed regions through
 * AddNonMovableArea. CalculateLocations then works under a lock on the item list: it builds
 * candidate pixel positions for each item from the owner's geometry, prunes them, can reorder them
 * by distance to other items in parallel, and walks the remaining overlaps until each item holds a
 * collision-free candidate where one exists. RenderLocations or RenderLocations3D later turn each
 * item's current location into rendering items and write it back as axis values. The item list
 * with its separate counter, the per-series polyline dictionary and the m_bRecalculate flag are
 * state shared by all these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.Views.ViewXY
{

    /// <summary>
    /// Serializable chart node. The working collections are marked NonSerialized and rebuilt by
    /// OnDeserialized, while the option flags are stored with the object.
    /// </summary>
    [Serializable]
    [Description("Automatic titles placement.")]
    public class AutoLabelLocator : ChartNode
    {
        #region private

        #region fields

        /// <summary>
        /// Registered label items. Loops run to m_iCountListItems rather than Count, so the list
        /// and that counter must change together. The list object also serves as the lock for
        /// whole-locator work such as CalculateLocations, ResetAll and Add.
        /// </summary>
        [NonSerialized]
        internal List<LabelLocatorItem> m_listItems = null;

        /// <summary>
        /// Number of valid entries in m_listItems. Add increments it, RemoveByBorderedFilledTitle
        /// decrements it and the reset methods set it to zero.
        /// </summary>
        int m_iCountListItems = 0;

        /// <summary>
        /// Rendering items whose title bounds a label candidate must not cover. The locator
        /// disposes them in Dispose, ResetAutoLocationItems and ResetNonMovableItems, so whoever
        /// adds one hands over its lifetime.
        /// </summary>
        [NonSerialized] private List<RenderingItem> m_listRenderingItemsNonMovable = null;
        /// <summary>
        /// Counter kept beside the non-movable list by the add methods and ResetNonMovableItems;
        /// candidate filtering in SetLocations reads the list's own Count instead.
        /// </summary>
        int m_iCountNonMovableItems = 0;

        /// <summary>
        /// Pixel polyline of each series, keyed by series and replaced whenever the series is added
        /// again. SetNonMovableBySeriesDataLocations uses it to drop candidates lying on data and
        /// to find where two series cross.
        /// </summary>
        [NonSerialized] private Dictionary<SeriesBaseXY, PointFloat[]> m_dicSeriesLocations = null;

        #endregion

        #region methods

        /// <summary>
        /// Fields marked NonSerialized come back null after deserialization, so the three
        /// collections are recreated here with the same starting capacities that Init uses.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_listItems = new List<LabelLocatorItem>(50);
            m_listRenderingItemsNonMovable = new List<RenderingItem>(0);
            m_dicSeriesLocations = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        /// <summary>
        /// Non-movable items are disposed only on an explicit dispose; on the finalizer path the
        /// reference is simply dropped before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_listRenderingItemsNonMovable != null)
                m_listRenderingItemsNonMovable.DisposeAllAndClear();
            m_listRenderingItemsNonMovable = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the working collections. The capacities are starting sizes only and do not limit
        /// how many items or series can be added.
        /// </summary>
        void Init()
        {
            m_listItems = new List<LabelLocatorItem>(50);
            m_listRenderingItemsNonMovable = new List<RenderingItem>(0);
            m_dicSeriesLocations = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        #endregion

        #endregion

        #region public

        #region fields

        /// <summary>
        /// Set whenever items, series polylines or some options change. CalculateLocations does its
        /// placement work only while this is true and clears it at the end of that work.
        /// </summary>
        internal bool m_bRecalculate = true;
        /// <summary>
        /// When true, SetNonMovableBySeriesDataLocations collects the crossing points of every pair
        /// of stored series polylines and removes candidates that lie near them.
        /// </summary>
        bool m_bSearchCrossingPoint = true;
        /// <summary>
        /// When true, a candidate whose label rectangle hits a stored series line or point is
        /// pruned, but only for items that hold more than one candidate.
        /// </summary>
        bool m_bCheckSeriesDataOverlapping = true;
        /// <summary>
        /// Cap on the candidates kept per item in SetLocations; it is also the initial capacity of
        /// the polygon candidate list.
        /// </summary>
        uint m_uMaxLocationCandidates = 50;
        /// <summary>
        /// Turns on the distance-based reordering in FindBestLocation during a recalculation.
        /// </summary>
        bool m_bCalculateMaxDistance = true;

        /// <summary>
        /// When true, SetLocationToItemsFromTheirOwners leaves item state untouched,
        /// FindBestLocation may be skipped, and RenderLocations3D places titles from the stored
        /// axis-value location m_ptLocation when it has one.
        /// </summary>
        internal bool m_bUseSeriesTitleLocationsFromForm = true;

        /// <summary>
        /// When true, every recalculation in CalculateLocations rebuilds the candidate locations.
        /// </summary>
        internal bool m_bXAxisScrolling = false;
        /// <summary>
        /// Backing field of Enabled. cond_changed_title_text keeps a locked, auto-placed title
        /// where it is only while this is true.
        /// </summary>
        internal bool m_bEnableSeriesTitleAutoPlacement;

        /// <summary>
        /// Value of m_Chart.rbiwq at the end of the previous CalculateLocations. A switch away from
        /// GDIPlusDestination.BOTH forces a full recalculation, and cond_changed_title_text treats
        /// any change as stale candidates.
        /// </summary>
        internal GDIPlusDestination m_prevGDIDestination;

        #endregion

        #region properties

        /// <summary>
        /// Backed by m_bEnableSeriesTitleAutoPlacement. Setting it raises a change notification but
        /// does not itself mark the locator for recalculation.
        /// </summary>
        [Description("Enable automatic series title placement.")]
        public bool Enabled
        {
            get { return m_bEnableSeriesTitleAutoPlacement; }
            set { m_bEnableSeriesTitleAutoPlacement = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Read while pruning in SetNonMovableBySeriesDataLocations, so a change shows up on the
        /// next candidate rebuild.
        /// </summary>
        [Description("Enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually.")]
        public bool SearchCrossingPoint
        {
            get { return m_bSearchCrossingPoint; }
            set { m_bSearchCrossingPoint = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Read in SetNonMovableBySeriesDataLocations before each per-series overlap check; a
        /// change does not itself request recalculation.
        /// </summary>
        [Description("Enable checking of label overlap with series data. Disabling this increases performance, but decreases quality.")]
        public bool CheckSeriesDataOverlapping
        {
            get { return m_bCheckSeriesDataOverlapping; }
            set { m_bCheckSeriesDataOverlapping = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Applied by SetLocations when it thins raw candidates, so a new value takes effect the
        /// next time an item's candidates are rebuilt.
        /// </summary>
        [Description("Maximum number of candidate locations for title. Reducing this would result faster location calculation.")]
        public uint MaxLocationCandidates
        {
            get { return m_uMaxLocationCandidates; }
            // Zero is ignored and the old cap kept, yet the change notification is still raised.
            set { if (value > 0) m_uMaxLocationCandidates = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Controls whether CalculateLocations calls FindBestLocation after candidates are rebuilt.
        /// </summary>
        [Description("Enable auto location with maximum distance calculation. If not applied, speeds things up a bit.")]
        public bool CalculateMaxDistance
        {
            get { return m_bCalculateMaxDistance; }
            // Unlike the other option setters, this one also marks the locator for recalculation.
            set { m_bCalculateMaxDistance = value; m_bRecalculate = true; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Read by SetLocationToItemsFromTheirOwners, FindBestLocation and RenderLocations3D;
        /// changing it does not request recalculation.
        /// </summary>
        [Description("Use series title locations as shown on form. May cause minor overlapping.")]
        public bool UseSeriesTitleLocationsFromForm
        {
            get { return m_bUseSeriesTitleLocationsFromForm; }
            set { m_bUseSeriesTitleLocationsFromForm = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Both constructors create the working collections; the owner overload also passes the
        /// view to the base node.
        /// </summary>
        public AutoLabelLocator() { Init(); }
        public AutoLabelLocator(ViewXY owner)
            : base(owner)
        { Init(); }

        #endregion

        #region methods

        [Description("Set subnode owners.")]
        internal override bool SetNewParent(IChartNodeInt ownerChart)
        {
            bool okay = base.SetNewParent(ownerChart);
            // The collections are created here, after the base class has taken the new parent,
            // only if they are missing.
            if (m_listItems == null)
                Init();
            return okay;
        }

        /// <summary>
        /// Disposes every item's rendering item, empties the item list and polyline dictionary, and
        /// requests recalculation. Reset at the end applies owner locations again on the reset
        /// path.
        /// </summary>
        internal void ResetAll()
        {
            lock (m_listItems) { ResetLocatorItems(); m_iCountListItems = 0; m_dicSeriesLocations.Clear(); SetLocationToItemsFromTheirOwners(true); m_bRecalculate = true; Reset(); }
        }

        /// <summary>
        /// Does the same clearing as ResetAll, and also disposes every non-movable area. Owner
        /// locations are applied on the non-reset path, and Reset is not called.
        /// </summary>
        internal void ResetAutoLocationItems()
        {
            lock (m_listItems) { ResetLocatorItems(); m_listRenderingItemsNonMovable.DisposeAllAndClear(); m_iCountListItems = 0; m_dicSeriesLocations.Clear(); SetLocationToItemsFromTheirOwners(false); m_bRecalculate = true; }
        }

        /// <summary>
        /// Disposes each item's rendering item before clearing, since the list owns them; callers
        /// must zero m_iCountListItems themselves.
        /// </summary>
        void ResetLocatorItems()
        {
            foreach (LabelLocatorItem lli in m_listItems)
            {
                if (lli.m_RenderItem != null)
                    lli.m_RenderItem.Dispose();
            }
            m_listItems.Clear();
        }

        /// <summary>
        /// Disposes and forgets every non-movable area and zeroes its counter; registered label
        /// items are untouched.
        /// </summary>
        internal void ResetNonMovableItems()
        {
            m_listRenderingItemsNonMovable.DisposeAllAndClear();
            m_iCountNonMovableItems = 0;
        }

        // add new item to locator
        internal void Add(LabelLocatorItem item)
        {
            // An item whose rendering item has the same non-null RelatedOwner as a stored item is
            // not stored. Only the stored item's rendering location is overwritten, and no
            // recalculation is requested. An item with a null RelatedOwner matches nothing and is
            // appended. The scan expects every stored item to have a rendering item.
            lock (m_listItems)
            {
                int index = -1;
                for (int i = 0; i < m_iCountListItems; i++)
                {
                    if (item.m_RenderItem.RelatedOwner != null && item.m_RenderItem.RelatedOwner == m_listItems[i].m_RenderItem.RelatedOwner)
                    {
                        index = i;
                        break;
                    }
                }

                // New owner: the item is appended, the counter grows and the next
                // CalculateLocations does a full pass.
                if (index < 0)
                {
                    m_listItems.Add(item);
                    m_iCountListItems++;
                    m_bRecalculate = true;
                    return;
                }

                m_listItems[index].m_RenderItem.Location = item.m_RenderItem.Location;
            }
        }

        /// <summary>
        /// The locator takes over the item and disposes it on reset or Dispose. Adding a
        /// non-movable area does not request recalculation.
        /// </summary>
        internal void AddNonMovableArea(RenderingItem item)
        {
            m_listRenderingItemsNonMovable.Add(item);
            m_iCountNonMovableItems++;
        }
        internal void AddNonMovableArea(List<RenderingItem> items)
        {
            // A null or empty list adds nothing.
            if (items != null)
            {
                if (0 < items.Count)
                {
                    m_listRenderingItemsNonMovable.AddRange(items);
                    m_iCountNonMovableItems += items.Count;
                }
            }
        }

        /// <summary>
        /// Stores the series' current pixel polyline and replaces any earlier one. A null polyline,
        /// which GetLocations returns when the chart, view or an axis is missing, leaves the old
        /// entry in place. No recalculation is requested.
        /// </summary>
        internal void AddSeriesNonMovableLocation(PointLineSeriesBase series)
        {
            PointFloat[] arr = GetLocations(series);
            if (arr != null)
            {
                if (m_dicSeriesLocations.ContainsKey(series))
                    m_dicSeriesLocations.Remove(series);

                m_dicSeriesLocations.Add(series, arr);
            }
        }

        /// <summary>
        /// Same as the point-line overload, but it also sets m_bRecalculate once a polyline has
        /// been stored.
        /// </summary>
        internal void AddSeriesNonMovableLocation(LineCollection series)
        {
            PointFloat[] arr = GetLocations(series);
            if (arr != null)
            {
                if (m_dicSeriesLocations.ContainsKey(series))
                    m_dicSeriesLocations.Remove(series);

                m_dicSeriesLocations.Add(series, arr);
                m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Uses the block-series GetLocations overload, which returns null in step mode when the
        /// series has no bin points; no recalculation is requested.
        /// </summary>
        internal void AddSeriesNonMovableLocation(BlockSeriesBase series)
        {
            PointFloat[] arr = GetLocations(series);
            if (arr != null)
            {
                if (m_dicSeriesLocations.ContainsKey(series))
                    m_dicSeriesLocations.Remove(series);

                m_dicSeriesLocations.Add(series, arr);
            }
        }

        /// <summary>
        /// Entry point for placement. It returns at once without a chart or XY view. All work runs
        /// under the m_listItems lock, and m_prevGDIDestination is refreshed at the end whether or
        /// not anything was recalculated.
        /// </summary>
        public void CalculateLocations()
        {
            if (m_Chart == null || m_Chart.m_viewXY == null) return;
            lock (m_listItems)
            {
                // Switching from GDIPlusDestination.BOTH to any other destination forces a
                // recalculation; switching the other way does not.
                m_bRecalculate |= m_prevGDIDestination == GDIPlusDestination.BOTH && m_Chart.rbiwq != GDIPlusDestination.BOTH;

                if (m_listItems != null)
                {
                    // If no item has pixel or axis-value candidates, the stored state is treated
                    // as stale. For example, three items that all have null arrays give count 3
                    // and force recalculation. With zero items, 0 equals 0, so the flag is raised
                    // as well.
                    int count = 0;
                    for (int i = 0; i < m_iCountListItems; i++)
                        if (m_listItems[i].m_arrSeriesDataLocation == null && m_listItems[i].m_arrRelatedLocation == null)
                            count++;
                    if (count == m_iCountListItems) // series likely removed
                        m_bRecalculate = true;
                }

                if (m_bRecalculate)
                {
                    if (m_listItems != null && 0 < m_iCountListItems)
                    {
                        // Candidates are rebuilt when the X axis is scrolling or after leaving
                        // BOTH. Otherwise they are rebuilt as soon as one item fails
                        // cond_changed_title_text. Items that pass keep their candidates, and that
                        // call has already set their current location.
                        bool recalculatelocations = m_bXAxisScrolling || m_prevGDIDestination == GDIPlusDestination.BOTH && m_Chart.rbiwq != GDIPlusDestination.BOTH;

                        if (!recalculatelocations)
                            for (int i = 0; i < m_iCountListItems; i++)
                                if (!cond_changed_title_text(m_listItems[i]))
                                    recalculatelocations = true;

                        if (recalculatelocations)
                        {
                            // Order matters. Owner data is cleared first, then candidates are
                            // rebuilt and pruned, then they may be reordered, and only after that
                            // is the first remaining candidate taken as the current location.
                            SetLocationToItemsFromTheirOwners(false);
                            SetNonMovableBySeriesDataLocations();
                        }

                        if (recalculatelocations)
                            if (m_bCalculateMaxDistance)
                                FindBestLocation();

                        if (recalculatelocations)
                            SetFirstLocationsAsDefaultForAllItems();

                        // The collision pass runs on every recalculation, even when candidates
                        // were kept. Each colliding item tries its candidates in order. An item
                        // that finds a free one leaves the list. One that does not stays, and the
                        // cursor moves past it, so every remaining item is visited once. Each
                        // check is made against the other items as they stand at that moment, so
                        // earlier moves affect later ones.
                        List<LabelLocatorItem> itemsInCollision = GetItemsInCollision();
                        int cnt = 0;
                        while (0 < itemsInCollision.Count && cnt < itemsInCollision.Count)
                        {
                            if (GetNextCollisionFreeLocation(itemsInCollision[cnt]))
                            {
                                itemsInCollision.RemoveAt(cnt);
                            }
                            else
                            {
                                cnt++;
                            }
                        }
                    }

                    // Cleared only after a recalculation pass; the checks at the top can raise it
                    // again on the next call.
                    m_bRecalculate = false;
                }
                // Recorded for the next call and for cond_changed_title_text, which compares it
                // with the current destination.
                m_prevGDIDestination = m_Chart.rbiwq;
            }
        }

        /// <summary>
        /// Applies owner locations on the reset path, which calls ResetAllButRelated on each item
        /// unless UseSeriesTitleLocationsFromForm is set, and requests recalculation. It takes no
        /// lock itself.
        /// </summary>
        public void Reset()
        {
            SetLocationToItemsFromTheirOwners(true);
            m_bRecalculate = true;
        }

        /// <summary>
        /// Rebuilds one item's candidate set; TitleTextChanged calls it when a title's text or font
        /// changes.
        /// </summary>
        internal void SetSeriesData(LabelLocatorItem item)
        {
            SetLocations(item);
        }

        /// <summary>
        /// Does nothing while UseSeriesTitleLocationsFromForm is true, so stored polylines and item
        /// state survive. Otherwise it empties the polyline dictionary and, for each item, either
        /// calls ResetAllButRelated (reset) or drops the item's pixel candidates and current index.
        /// </summary>
        void SetLocationToItemsFromTheirOwners(bool reset)
        {
            if (m_bUseSeriesTitleLocationsFromForm)
                return;
            m_dicSeriesLocations.Clear();

            for (int i = 0; i < m_iCountListItems; i++)
            {
                LabelLocatorItem lli = m_listItems[i];

                if (reset)
                    lli.ResetAllButRelated();
                else
                {
                    // The pixel array is cleared under the item's own lock, like the other writers
                    // of that array.
                    lock (lli)
                    {
                        lli.m_arrSeriesDataLocation = null;
                    }
                    lli.m_iCurrentLocationIndex = -1;

                    // The stored axis-value location is set to NaN so the title is placed afresh.
                    // Series and polygon titles locked to their position keep theirs, and other
                    // owner types are not cleared here.
                    TitleBase title = lli.m_RenderItem.AssociatedOwner as TitleBase;
                    if (title is SeriesTitle)
                    {
                        if (!(title as SeriesTitle).m_bLockAutoPosition)
                            lli.m_ptLocation = new PointDouble2D(Double.NaN, Double.NaN);
                    }
                    else if (title is PolygonSeriesTitle)
                    {
                        if (!(title as PolygonSeriesTitle).m_bLockAutoPosition)
                            lli.m_ptLocation = new PointDouble2D(Double.NaN, Double.NaN);
                    }
                }
            }
        }

        /// <summary>
        /// Skipped when form locations are used, the destination is BOTH, a GDI render is triggered
        /// or enabled, and the first item already has a stored X value. Otherwise each item is
        /// handled in parallel with the chart's PLINQ options, and each worker locks only its own
        /// item. Index 0 is read without a count check; CalculateLocations calls this only when it
        /// has items.
        /// </summary>
        void FindBestLocation()
        {
            if (m_bUseSeriesTitleLocationsFromForm && m_Chart.rbiwq == GDIPlusDestination.BOTH)
                if (m_Chart.m_bTriggerGDIRender || m_Chart.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering)
                    if (!Double.IsNaN(m_listItems[0].m_ptLocation.m_X))
                        return;

            Parallel.For(0, m_iCountListItems, PLINQChartOptionsXYRendering.m_PLINQAutoLabelLocating, FindBestLocationForItem);
        }

        /// <summary>
        /// Reorders one item's candidates so that the one farthest from every candidate of the
        /// other items comes first. Each round finds the remaining candidate closest to any other
        /// item's candidate, writes it to back slot candidatenum and unlinks it. After count-1
        /// rounds the survivor goes to slot 0. The pixel and axis-value arrays are reordered
        /// together.
        /// </summary>
        void FindBestLocationForItem(int itemIndex)
        {
            lock (m_listItems[itemIndex])
            {
                // Items without pixel candidates are left untouched.
                if (m_listItems[itemIndex].m_arrSeriesDataLocation != null && m_listItems[itemIndex].m_arrSeriesDataLocation.Length != 0)
                {
                    PointFloat[] pflocs = m_listItems[itemIndex].m_arrSeriesDataLocation;
                    PointDouble2D[] pdlocs = m_listItems[itemIndex].m_arrRelatedLocation;
                    int count = pflocs.Length;

                    // The result arrays are filled from the back; slot candidatenum of each round
                    // holds that round's closest candidate.
                    PointFloat[] pbestflocs = new PointFloat[count];
                    PointDouble2D[] pbestdlocs = new PointDouble2D[count];
                    int[] nextLocInd = new int[count];
                    int[] prevLocInd = new int[count];

                    // Builds a circular doubly linked list over candidate indices, so a candidate
                    // can be unlinked in constant time and a walk from currentIndex visits each
                    // remaining candidate once.
                    for (int locInd = 0; locInd < count; locInd++)
                    {
                        nextLocInd[locInd] = locInd + 1;
                        prevLocInd[locInd] = locInd - 1;
                    }

                    // Closes the ring: the last index points back to 0 and index 0 back to the
                    // last.
                    nextLocInd[count - 1] = 0;
                    prevLocInd[0] = count - 1;

                    float curMaxDist = float.MaxValue;
                    int candidatenum = count - 1;
                    int bestIndex = -1;
                    int currentIndex = 0;
                    // Example with candidates A, B, C, where the other items' points lie nearest
                    // to B, then C. Round 2 picks B and unlinks it. Round 1 picks C, which is not
                    // unlinked because only one step remains. currentIndex then moves to A, which
                    // fills slot 0, giving A, C, B.
                    for (; 0 < candidatenum; candidatenum--)
                    {
                        curMaxDist = float.MaxValue;
                        for (int itemInd = 0; itemInd < m_iCountListItems; itemInd++)
                        {
                            // Only other items with pixel candidates contribute; the item is not
                            // compared with itself.
                            if (itemIndex != itemInd && m_listItems[itemInd].m_arrSeriesDataLocation != null)
                            {
                                foreach (PointFloat loc_to_check in m_listItems[itemInd].m_arrSeriesDataLocation)
                                {
                                    float locToCheckX = loc_to_check.X;
                                    float locToCheckY = loc_to_check.Y;

                                    int firstIndex = currentIndex;
                                    // Walks the whole remaining ring once, starting where the
                                    // previous step stopped. Ties keep the candidate met first on
                                    // the walk.
                                    do
                                    {
                                        PointFloat cur_pt = pflocs[currentIndex];

                                        float dX = locToCheckX - cur_pt.X;
                                        float dY = locToCheckY - cur_pt.Y;

                                        // Squared distance avoids a square root and gives the same
                                        // ordering as the true distance.
                                        float candidateDist = (dX * dX) + (dY * dY);
                                        if (candidateDist < curMaxDist)
                                        {
                                            bestIndex = currentIndex;
                                            curMaxDist = candidateDist;
                                        }
                                        currentIndex = nextLocInd[currentIndex];
                                    }
                                    while (currentIndex != firstIndex);
                                }
                            }
                        }

                        // bestIndex stays -1 only when no other item has candidates, and the
                        // item's arrays are then left unchanged.
                        if (bestIndex == -1) { break; }
                        pbestflocs[candidatenum] = pflocs[bestIndex];
                        pbestdlocs[candidatenum] = pdlocs[bestIndex];

                        // With a single candidate left after this round, the ring is not shrunk;
                        // currentIndex then steps to that candidate, which fills slot 0.
                        if (1 < candidatenum)
                        {
                            int next = nextLocInd[bestIndex];
                            int prev = prevLocInd[bestIndex];

                            nextLocInd[prev] = next;
                            prevLocInd[next] = prev;
                        }
                        // The next round's walk starts just after the removed candidate.
                        currentIndex = nextLocInd[bestIndex];
                    }

                    // An item with one candidate never enters the loop, so bestIndex stays -1 and
                    // its arrays are kept as they are.
                    if (bestIndex != -1)
                    {
                        pbestflocs[0] = pflocs[currentIndex];
                        pbestdlocs[0] = pdlocs[currentIndex];

                        m_listItems[itemIndex].m_arrSeriesDataLocation = pbestflocs;
                        m_listItems[itemIndex].m_arrRelatedLocation = pbestdlocs;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the item through its axis-value candidates in stored order and keeps the first one
        /// that no other item overlaps, returning true. If every candidate collides, it falls back
        /// to candidate 0 and returns false. Without candidates it changes nothing and returns
        /// false.
        /// </summary>
        bool GetNextCollisionFreeLocation(LabelLocatorItem item)
        {
            if (item.m_arrRelatedLocation != null && item.m_arrRelatedLocation.Length != 0)
            {
                int count = item.m_arrRelatedLocation.Length;
                for (int i = 0; i < count; i++)
                {
                    item.m_ptCurrentLocation = item.m_arrRelatedLocation[i];
                    // The candidate is written to the item before the test, because IsInCollision
                    // judges the item at its current location.
                    if (!IsInCollision(item))
                    {
                        item.m_iCurrentLocationIndex = i;
                        return true;
                    }
                }
                // Falling back to the first, and after FindBestLocation preferred, candidate gives
                // a predictable position when no free slot exists.
                item.m_iCurrentLocationIndex = 0;
                item.m_ptCurrentLocation = item.m_arrRelatedLocation[0];
            }
            return false;
        }

        /// <summary>
        /// Tests against every other registered item with LabelLocatorItem.Overlaps; an item is
        /// never tested against itself.
        /// </summary>
        bool IsInCollision(LabelLocatorItem item)
        {
            for (int i = 0; i < m_iCountListItems; i++)
            {
                LabelLocatorItem other = m_listItems[i];
                if (item != other && item.Overlaps(other))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks every ordered pair, so each pair is seen twice, and IndexOf keeps each item once,
        /// in the order first found. Example: if only items 0 and 2 overlap, the result is [item 0,
        /// item 2].
        /// </summary>
        List<LabelLocatorItem> GetItemsInCollision()
        {
            List<LabelLocatorItem> list = new List<LabelLocatorItem>(m_iCountListItems);
            for (int i = 0; i < m_iCountListItems; i++)
            {
                LabelLocatorItem item = m_listItems[i];
                for (int j = 0; j < m_iCountListItems; j++)
                {
                    if (i != j && item.Overlaps(m_listItems[j]))
                    {
                        if (list.IndexOf(item) < 0)
                            list.Add(item);
                        if (list.IndexOf(m_listItems[j]) < 0)
                            list.Add(m_listItems[j]);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Makes the first axis-value candidate, the preferred one after reordering, the current
        /// location of each item that has candidates; each item is locked while it is updated.
        /// </summary>
        void SetFirstLocationsAsDefaultForAllItems()
        {
            for (int i = 0; i < m_iCountListItems; i++)
            {
                lock (m_listItems[i])
                {
                    if (m_listItems[i].m_arrSeriesDataLocation != null && m_listItems[i].m_arrRelatedLocation.Length != 0)
                        m_listItems[i].m_ptCurrentLocation = m_listItems[i].m_arrRelatedLocation[0];
                }
            }
        }

        /// <summary>
        /// Rebuilds and prunes candidates in four steps. First it rebuilds candidates for items
        /// whose stored state is unusable. Then it prunes against series data and collects series
        /// crossing points. Then it drops candidates near crossings. Last, it recomputes axis-value
        /// candidates for every item.
        /// </summary>
        void SetNonMovableBySeriesDataLocations()
        {
            LabelLocatorItem lli;
            int i;

            for (i = 0; i < m_iCountListItems; i++)
            {
                lli = m_listItems[i];

                // An item that still passes cond_changed_title_text keeps its candidates. The
                // others get new ones from SetLocations, whose series builders also refresh this
                // item's polyline in the dictionary.
                if (!cond_changed_title_text(lli))
                    SetLocations(lli);
            }

            // Stays true only if every item is skipped below as a locked, already placed series or
            // polygon title. In that case the crossing-point pruning and the final axis-value
            // update are both skipped.
            bool bSeriesWithoutLockedTitles = true;

            List<PointFloat> listLocationsOfCrossingPoints = new List<PointFloat>(50);
            #region check if series have titles that must stay in location

            for (i = 0; i < m_iCountListItems; i++)
            {
                lli = m_listItems[i];

                // Items owned by a point-line or polygon series whose title is auto-placed, locked
                // and already has a stored X value are left out of pruning.
                SeriesBaseXY series = lli.m_RenderItem.RelatedOwner as SeriesBaseXY;
                if (series != null)
                {
                    if (series is PointLineSeriesBase)
                    {
                        PointLineSeriesBase spls = series as PointLineSeriesBase;

                        if ((spls.m_title != null) && (spls.m_title.m_bAutoPlacement) && (spls.m_title.m_bLockAutoPosition) &&
                            (spls.m_title.m_labelLocatorItem != null) && (!Double.IsNaN(spls.m_title.m_labelLocatorItem.m_ptLocation.m_X)))
                        {
                            continue;
                        }
                    }
                    else if (series is PolygonSeries)
                    {
                        PolygonSeries ps = series as PolygonSeries;
                        if (ps.m_title != null)
                        {
                            if ((ps.m_title.m_bAutoPlacement) && (ps.m_title.m_bLockAutoPosition) &&
                                (ps.m_title.m_labelLocatorItem != null) && (!Double.IsNaN(ps.m_title.m_labelLocatorItem.m_ptLocation.m_X)))
                            {
                                continue;
                            }
                        }
                    }
                }
                // Reached only by items that are not skipped as locked titles.
                bSeriesWithoutLockedTitles = false;

                // The item list lock is entered again although CalculateLocations already holds
                // it; a C# monitor allows the same thread to take it repeatedly.
                lock (m_listItems)
                {
                    lock (lli)
                    {
                        // For each stored series, this item's candidates are first pruned against
                        // it, then the series is intersected with each other series. The crossing
                        // search does not depend on the item, so it repeats for every unskipped
                        // item, and each unordered pair is computed in both orders; IndexOf keeps
                        // the points unique.
                        foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> kvp in m_dicSeriesLocations)
                        {
                            // Pruning needs at least two candidates, so an item with one candidate
                            // keeps it whatever it overlaps.
                            if ((m_bCheckSeriesDataOverlapping) && (lli.m_arrSeriesDataLocation != null) && (1 < lli.m_arrSeriesDataLocation.Length))
                            {
                                CheckIfSeriesDataOverlappsWithLocatorItemThenSetLocatorItemNotMovable(kvp.Key, lli, kvp.Value);
                            }

                            if (m_bSearchCrossingPoint)
                            {
                                foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> kvp2 in m_dicSeriesLocations)
                                {
                                    if (kvp.Key != kvp2.Key)
                                    {
                                        List<PointFloat> mylist = FindCrossingPoints(kvp.Value, kvp2.Value);
                                        foreach (PointFloat locOfCrossingPoint in mylist)
                                        {
                                            PointFloat pt = new PointFloat(locOfCrossingPoint.X, locOfCrossingPoint.Y);

                                            if (listLocationsOfCrossingPoints.IndexOf(pt) < 0)
                                                listLocationsOfCrossingPoints.Add(pt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every item was a locked title, so there is nothing to prune and no axis values to
            // refresh.
            if (bSeriesWithoutLockedTitles)
                return;

            #endregion

            // remove locations that are close to crossing points
            if ((m_bSearchCrossingPoint) && (0 < listLocationsOfCrossingPoints.Count))
            {
                // Each item is locked while its candidate array is filtered and possibly replaced.
                for (i = 0; i < m_iCountListItems; i++)
                {
                    lli = m_listItems[i];
                    lock (lli)
                    {
                        RemoveLocationsIfCloseToListLocationsOfCrossingPoints(listLocationsOfCrossingPoints, lli);
                        if (lli.m_arrSeriesDataLocation != null)
                            if (lli.m_arrSeriesDataLocation.Length < 1)
                                lli.ResetAllButRelated();
                    }
                }
            }

            // The axis-value candidates mirror the pixel array index for index, so they must be
            // rebuilt after pruning changed it.
            for (i = 0; i < m_iCountListItems; i++)
                UpdateRelatedLocations(m_listItems[i]);
        }

        /// <summary>
        /// Builds an item's pixel candidates from its owner's geometry, thins them to the cap,
        /// drops those that cover non-movable areas, stores the result under the item's lock and
        /// derives axis-value candidates. The owner type is tested in the order shown. An owner
        /// that matches none of the listed types leaves the item reset with no candidates.
        /// </summary>
        void SetLocations(LabelLocatorItem lli)
        {
            lli.ResetAllButRelated();

            List<PointFloat> list = null;

            if (lli.m_RenderItem.RelatedOwner is PointLineSeries)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as PointLineSeries);
            }
            else if (lli.m_RenderItem.RelatedOwner is FreeformPointLineSeries)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as FreeformPointLineSeries);
            }
            else if (lli.m_RenderItem.RelatedOwner is HighLowSeriesBase)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as HighLowSeriesBase);
            }
            else if (lli.m_RenderItem.RelatedOwner is SampleDataSeries)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as SampleDataSeries);
            }
            else if (lli.m_RenderItem.RelatedOwner is BarSeries)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as BarSeries);
            }
            else if (lli.m_RenderItem.RelatedOwner is PolygonSeries)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as PolygonSeries);
            }
            else if (lli.m_RenderItem.RelatedOwner is ConstantLine)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as ConstantLine);
            }
            else if (lli.m_RenderItem.RelatedOwner is Band)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as Band);
            }
            else if (lli.m_RenderItem.RelatedOwner is LineCollection)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as LineCollection);
            }
            else if (lli.m_RenderItem.RelatedOwner is BlockSeriesBase)
            {
                list = GetLocationsOfSeriesLabel(lli, lli.m_RenderItem.RelatedOwner as BlockSeriesBase);
            }

            // A null list, which the series builders return when they have no polyline, leaves the
            // item reset.
            if (list == null)
                return;

            // Thinning example: 230 candidates with a cap of 50 give skip = 230/50 = 4, keeping
            // indices 0, 4, ..., 228, which is 58 points. Because of the integer division the kept
            // count can be somewhat above the cap.
            int count = list.Count;
            int maxCount = (int)m_uMaxLocationCandidates;
            if (maxCount < count)
            {
                int skipIndex = maxCount;
                int skip = (int)(count / skipIndex);
                if (skip < 1) skip = 1;
                List<PointFloat> rawList = new List<PointFloat>(skipIndex);
                for (int i = 0; i < count; i += skip)
                {
                    rawList.Add(list[i]);
                }
                list = rawList;
            }

            // The label size is read once and used for every rectangle test below.
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;
            count = list.Count;


            #region non movable areas
            // Runs only when there is at least one candidate and one non-movable area. The first
            // candidate is saved so an item whose candidates are all rejected still keeps one
            // position.
            if ((0 < count) && (0 < m_listRenderingItemsNonMovable.Count))
            {
                PointFloat replacementThing = new PointFloat(list[0].X, list[0].Y);
                
                for (int i = 0; i < count; i++)
                {
                    // The candidate rectangle is centred on the point and truncated to whole
                    // pixels. For example, a 40x10 label at (103.7, 55.2) gives left 83, top 50,
                    // width 40, height 10.
                    RectangleRD pti = new RectangleRD((float)(int)(list[i].X - labelWidth / 2.0f),
                                                  (float)(int)(list[i].Y - labelHeight / 2.0f),
                                                  (float)(int)labelWidth, (float)(int)labelHeight);
                    for (int nonMovableInd = 0; nonMovableInd < m_listRenderingItemsNonMovable.Count; nonMovableInd++)
                    {
                        if (IsInsideBounds(pti, m_listRenderingItemsNonMovable[nonMovableInd]))
                        {
                            // Removing shifts later entries down, so the index and count step back
                            // and the same slot is checked again.
                            list.RemoveAt(i);
                            --i;
                            --count;
                            
                            break;
                        }
                    }
                }
                // All candidates were rejected, so the saved first candidate is used.
                if (count == 0)
                    list.Add(replacementThing);
            }
            #endregion

            // The array is replaced as a whole under the item lock, so a reader holding that lock
            // sees either the old set or the new one.
            lock (lli)
            {
                lli.m_arrSeriesDataLocation = list.ToArray();
            }

            UpdateRelatedLocations(lli);
        }

        /// <summary>
        /// Block series candidates come from the same point filter as point-line series, fed by the
        /// block-specific polyline.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, BlockSeriesBase series)
        {
            return GetFromSeriesPoints(lli, series, GetLocations(series));
        }

        /// <summary>
        /// Converts each pixel candidate into axis values, index for index, so that entry i of both
        /// arrays is the same candidate. X goes through CoordToValue on the truncated pixel X, and
        /// Y through ViewBottomToBottom using the Y axis graph segment. Nothing happens without a
        /// parent. The array is left null when there are no pixel candidates or no axes can be
        /// found.
        /// </summary>
        internal void UpdateRelatedLocations(LabelLocatorItem item)
        {
            if (m_Parent != null && item != null)
            {
                // Cleared before the lock and before the early returns, so a failed conversion
                // leaves no outdated axis-value candidates behind.
                item.m_arrRelatedLocation = null;
                lock (item)
                {
                    if (item.m_arrSeriesDataLocation == null)
                        return;

                    AxisY axisY = item.RelatedAxisY;
                    AxisX axisX = item.RelatedAxisX;

                    if (axisY == null || axisX == null)
                    {
                        // If the item has no axes yet, SetRelatedAxesByMaxTitleOYOccurance is
                        // asked to pick them before the method gives up.
                        item.SetRelatedAxesByMaxTitleOYOccurance();
                        axisY = item.RelatedAxisY;
                        axisX = item.RelatedAxisX;
                    }

                    if ((axisY == null) || (axisX == null))
                        return;

                    PointFloat[] pts = item.m_arrSeriesDataLocation;
                    int ptsLength = pts.Length;
                    PointDouble2D[] relatedLocations = new PointDouble2D[ptsLength];
                    float top, height;
                    // The graph segment is read once, because every Y conversion in the loop needs
                    // the same top and height.
                    axisY.GetGraphSegmentTopAndHeight(out top, out height);
                    for (int i = 0; i < ptsLength; i++)
                    {
                        PointFloat pt = pts[i];
                        double xValue;
                        axisX.CoordToValue((int)pt.X, out xValue, false, true);
                        relatedLocations[i].X = xValue;
                        relatedLocations[i].Y = axisY.ViewBottomToBottom(pt.Y, top, height);
                    }
                    item.m_arrRelatedLocation = relatedLocations;
                }
            }
        }

        /// <summary>
        /// Decides whether a candidate rectangle clashes with a non-movable item, using that item's
        /// title bounds. For an unrotated item the result is true only when the candidate fully
        /// contains those bounds. For a rotated item the bounds are turned about their centre, and
        /// the result is true when any candidate edge meets any rotated edge. A rotated item
        /// without a title never blocks.
        /// </summary>
        bool IsInsideBounds(RectangleRD rect, RenderingItem item)
        {
            // Any multiple of 360 degrees counts as unrotated and takes the containment branch.
            if (item.m_dAngle % 360 != 0)
            {
                TitleBase title = item.AssociatedOwner as TitleBase;
                if (title == null)
                    return false;
                RectangleRD rng = title.m_boundsRel;
                float cx = (rng.Left + rng.Right) / 2.0f;
                float cy = (rng.Top + rng.Bottom) / 2.0f;
                float wd2 = rng.Width / 2.0f;
                float hi2 = rng.Height / 2.0f;

                // The corners of the title bounds are turned by the item angle around the bounds
                // centre. For example, at 90 degrees a 20x10 box becomes a 10x20 footprint on the
                // same centre.
                double rad = MathRoutines.DegreesAsRadians(item.m_dAngle);
                PointFloat tmp = MathRoutines.Rotate(new PointFloat(-wd2, -hi2), rad);
                PointFloat ptopLeft = new PointFloat(tmp.X + cx, tmp.Y + cy);
                tmp = MathRoutines.Rotate(new PointFloat(-wd2, hi2), rad);
                PointFloat pbottomLeft = new PointFloat(tmp.X + cx, tmp.Y + cy);
                tmp = MathRoutines.Rotate(new PointFloat(wd2, -hi2), rad);
                PointFloat ptopRight = new PointFloat(tmp.X + cx, tmp.Y + cy);
                tmp = MathRoutines.Rotate(new PointFloat(wd2, hi2), rad);
                PointFloat pbottomRight = new PointFloat(tmp.X + cx, tmp.Y + cy);

                // The candidate is axis-aligned, so its corners come straight from the rectangle.
                PointFloat ptopLeftT = new PointFloat(rect.Left, rect.Top);
                PointFloat ptopRightT = new PointFloat(rect.Right, rect.Top);
                PointFloat pbottomLeftT = new PointFloat(rect.Left, rect.Bottom);
                PointFloat pbottomRightT = new PointFloat(rect.Right, rect.Bottom);

                PointFloat locatingPoint;

                // top edge
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, ptopRightT, ptopLeft, ptopRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, ptopRightT, ptopLeft, pbottomLeft, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, ptopRightT, ptopRight, pbottomRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, ptopRightT, pbottomLeft, pbottomRight, out locatingPoint)) { return true; }

                // left edge
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, pbottomLeftT, ptopLeft, ptopRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, pbottomLeftT, ptopLeft, pbottomLeft, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, pbottomLeftT, ptopRight, pbottomRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopLeftT, pbottomLeftT, pbottomLeft, pbottomRight, out locatingPoint)) { return true; }

                // bottom edge
                if (MathRoutines.IntersectionBetweenParallelLineSegments(pbottomLeftT, pbottomRightT, ptopLeft, ptopRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(pbottomLeftT, pbottomRightT, ptopLeft, pbottomLeft, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(pbottomLeftT, pbottomRightT, ptopRight, pbottomRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(pbottomLeftT, pbottomRightT, pbottomLeft, pbottomRight, out locatingPoint)) { return true; }

                // right edge
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopRightT, pbottomRightT, ptopLeft, ptopRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopRightT, pbottomRightT, ptopLeft, pbottomLeft, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopRightT, pbottomRightT, ptopRight, pbottomRight, out locatingPoint)) { return true; }
                if (MathRoutines.IntersectionBetweenParallelLineSegments(ptopRightT, pbottomRightT, pbottomLeft, pbottomRight, out locatingPoint)) { return true; }

                return false;
            }
            else if (item.AssociatedOwner != null && rect.Contains((item.AssociatedOwner as TitleBase).m_boundsRel))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outlines every pixel candidate of an item as a label-sized rectangle in the given
        /// colour. It draws through the visual-object layer when one exists and through m_rd
        /// otherwise, releasing each temporary object after adding it. The item lock keeps writers
        /// that lock the item from swapping the array during the loop.
        /// </summary>
        void DrawTmpRect(LabelLocatorItem lli, ColorRD color)
        {
            lock (lli)
            {
                for (int i = 0; i < lli.m_arrSeriesDataLocation.Length; i++)
                {
                    float labelWidth = lli.m_RenderItem.RenderingSize.Width;
                    float labelHeight = lli.m_RenderItem.RenderingSize.Height;
                    RectangleRD pts = new RectangleRD(lli.m_arrSeriesDataLocation[i].X - labelWidth / 2.0f,
                                                  lli.m_arrSeriesDataLocation[i].Y - labelHeight / 2.0f,
                                                  labelWidth, labelHeight);
                    if (m_Chart.m_visualObjects != null)
                    {
                        VisualObject visObj = m_Chart.m_visualObjects.OutlinedShape(pts, 0, color, color, 0);
                        m_Chart.m_visualObjects.AddVisualObject(visObj, true);
                        RenderingObject.DisposeSafe(visObj);
                    }
                    else
                    {
                        RenderingObject renderingImage = null;
                        m_Chart.m_rd.OutlinedShape(pts, 0, color, color, ref renderingImage);
                        m_Chart.m_rd.AddRenderingItem(renderingImage);
                        RenderingObject.DisposeSafe(renderingImage);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every candidate lying within two label sizes of any crossing point. If that would
        /// remove all of them, the item keeps its previous array.
        /// </summary>
        void RemoveLocationsIfCloseToListLocationsOfCrossingPoints(List<PointFloat> crossingPoints, LabelLocatorItem lli)
        {
            if (lli.m_arrSeriesDataLocation == null || lli.m_arrSeriesDataLocation.Length < 1)
                return;

            // Works on a copy, so the item's array changes only once the filtering is done.
            List<PointFloat> list = new List<PointFloat>(lli.m_arrSeriesDataLocation);
            int crossingCount = crossingPoints.Count;
            int count = list.Count;
            // Each crossing point removes its own set of close candidates; the count shrinks as
            // entries go, so later crossing points scan fewer of them.
            for (int j = 0; j < crossingCount; j++)
            {
                for (int i = 0; i < count; i++)
                {
                    if (!IsFarFromPoint(lli, list[i], crossingPoints[j]))
                    {
                        list.RemoveAt(i);
                        count--;
                        i--;
                    }
                }
            }
            if (0 < list.Count)
                lli.m_arrSeriesDataLocation = list.ToArray();
        }

        /// <summary>
        /// Returns false when the point lies inside a box reaching twice the label width and height
        /// to each side of the candidate, edges included. Example: a 40x10 label at (100, 50) and a
        /// crossing at (170, 65). 170 is within 100±80 and 65 is within 50±20, so the candidate is
        /// too close.
        /// </summary>
        bool IsFarFromPoint(LabelLocatorItem lli, PointFloat location, PointFloat point)
        {
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;
            if (location.X - 2.0f * labelWidth <= point.X && point.X <= location.X + 2.0f * labelWidth &&
                location.Y - 2.0f * labelHeight <= point.Y && point.Y <= location.Y + 2.0f * labelHeight)
                return false;
            return true;
        }

        /// <summary>
        /// Intersects every segment of the first polyline with every segment of the second and
        /// stores each hit once. Polylines with fewer than two points give an empty list.
        /// </summary>
        List<PointFloat> FindCrossingPoints(PointFloat[] locations1, PointFloat[] locations2)
        {
            List<PointFloat> list = new List<PointFloat>(50);
            PointFloat crossing;
            int lastInd1 = locations1.Length - 1;
            int lastInd2 = locations2.Length - 1;
            for (int i = 0; i < lastInd1; i++)
            {
                PointFloat a1 = new PointFloat(locations1[i].X, locations1[i].Y);
                PointFloat a2 = new PointFloat(locations1[i + 1].X, locations1[i + 1].Y);

                for (int j = 0; j < lastInd2; j++)
                {
                    PointFloat b1 = new PointFloat(locations2[j].X, locations2[j].Y);
                    PointFloat b2 = new PointFloat(locations2[j + 1].X, locations2[j + 1].Y);

                    // These four checks skip segment pairs whose x or y ranges cannot meet, before
                    // the more costly intersection test.
                    if (a1.X < b1.X && a1.X < b2.X && a2.X < b1.X && a2.X < b2.X) continue;
                    if (a1.Y < b1.Y && a1.Y < b2.Y && a2.Y < b1.Y && a2.Y < b2.Y) continue;
                    if (b1.X < a1.X && b2.X < a1.X && b1.X < a2.X && b2.X < a2.X) continue;
                    if (b1.Y < a1.Y && b2.Y < a1.Y && b1.Y < a2.Y && b2.Y < a2.Y) continue;

                    // A fresh point is built from the hit so IndexOf compares it with those
                    // already stored.
                    if (MathRoutines.IntersectionBetweenParallelLineSegments(a1, a2, b1, b2, out crossing))
                    {
                        PointFloat pt = new PointFloat(crossing.X, crossing.Y);
                        if (list.IndexOf(pt) < 0)
                            list.Add(pt);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a grid of label centres that fit inside the band. The label size is first
        /// replaced by the axis-aligned box around the rotated label, so a rotated title still
        /// fits.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, Band sb)
        {
            double angle = MathRoutines.DegreesAsRadians(lli.m_RenderItem.m_dAngle % 360.0);
            
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;

            List<PointFloat> list = new List<PointFloat>(100);

            #region size of the rotated label
            {
                // The four corners of a centred label, turned by the title angle in radians.
                PointFloat[] corners = new PointFloat[]
                {
                    MathRoutines.Rotate(new PointFloat(-labelWidth / 2.0f, -labelHeight / 2.0f), angle),
                    MathRoutines.Rotate(new PointFloat( labelWidth / 2.0f, -labelHeight / 2.0f), angle),
                    MathRoutines.Rotate(new PointFloat( labelWidth / 2.0f,  labelHeight / 2.0f), angle),
                    MathRoutines.Rotate(new PointFloat(-labelWidth / 2.0f,  labelHeight / 2.0f), angle)
                };

                float maxX = float.MinValue;
                float minX = float.MaxValue;
                float maxY = float.MinValue;
                float minY = float.MaxValue;

                int vertlen = corners.Length;
                for (int i = 0; i < vertlen; i++)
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

                // Example: a 40x10 label turned 90 degrees gives corners spanning 10 in x and 40
                // in y, so width and height swap.
                labelWidth = maxX - minX;
                labelHeight = maxY - minY;
            }
            #endregion

            // The border width, truncated to whole pixels, is kept clear on every side of each
            // face rectangle when the band is bound to axis values; the other binding uses the
            // band bounds without it.
            int borderWidth = (int)sb.m_dBorderWidth;

            // Bound to axis values, the band can show as several face rectangles, plain and
            // pointed, and each is searched separately.
            if (sb.m_enumBinding == RepetitionBinding.AxisValue)
            {
                List<RectangleRD> recs = new List<RectangleRD>();
                recs.AddRange(sb.m_faceRectsRel);
                recs.AddRange(sb.m_faceRectsPointedRel);

                foreach (RectangleRD rectangle in recs)
                {
                    // Empty or inverted face rectangles add nothing.
                    if (0 < rectangle.Width && 0 < rectangle.Height)
                    {
                        int rectleft = (int)rectangle.Left + borderWidth;
                        int recttop = (int)rectangle.Top + borderWidth;
                        int rectright = (int)rectangle.Right - borderWidth;
                        int rectbottom = (int)rectangle.Bottom - borderWidth;

                        // Grid steps are a quarter label. For example, a face from 0 to 100 with a
                        // 40-wide label gives centres 20, 30, ..., 70: six columns, since 80 is
                        // excluded.
                        for (float left = rectleft + labelWidth / 2.0f; left < rectright - labelWidth / 2.0f; left += labelWidth / 4.0f)
                        {
                            for (float top = recttop + labelHeight / 2.0f; top < rectbottom - labelHeight / 2.0f; top += labelHeight / 4.0f)
                            {
                                list.Add(new PointFloat(left, top));
                            }
                        }
                    }
                }
            }
            else
            {
                // With any other binding, only the band's overall bounds are searched, with the
                // same quarter-label grid.
                if (0 < sb.m_rectBoundsRel.Width && 0 < sb.m_rectBoundsRel.Height)
                {
                    int rectleft = (int)sb.m_rectBoundsRel.Left;
                    int recttop = (int)sb.m_rectBoundsRel.Top;
                    int rectright = (int)sb.m_rectBoundsRel.Right;
                    int rectbottom = (int)sb.m_rectBoundsRel.Bottom;

                    for (float left = rectleft + labelWidth / 2.0f; left < rectright - labelWidth / 2.0f; left += labelWidth / 4.0f)
                    {
                        for (float top = recttop + labelHeight / 2.0f; top < rectbottom - labelHeight / 2.0f; top += labelHeight / 4.0f)
                        {
                            list.Add(new PointFloat(left, top));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Places candidates in a row just above the line and in a row just below it. Each row
        /// steps one label width from the left margin to rbixd minus the right margin. A row is
        /// used only when the line edge leaves room for a label inside the plot margins.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, ConstantLine line)
        {
            List<PointFloat> list = new List<PointFloat>(50);

            RectangleRD valueRange = line.m_boundsRel;

            int labelWidth = (int)lli.m_RenderItem.RenderingSize.Width;
            int labelHeight = (int)lli.m_RenderItem.RenderingSize.Height;

            // Label sizes are truncated to whole pixels here, so all row positions are integers.
            int max = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth / 2;
            int minBottom = m_Chart.m_viewXY.m_iMarginTop + labelHeight;
            int maxBottom = m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight;

            // bTop needs the line's top edge to be more than one label height below the top margin
            // and above rbixc minus the bottom margin; bBottom is the mirror test for the space
            // below the bottom edge.
            bool bTop = (minBottom < valueRange.Top) && (valueRange.Top < maxBottom + labelHeight);
            bool bBottom = ((minBottom - labelHeight) < valueRange.Bottom) && (valueRange.Bottom < maxBottom);

            // Candidate centres sit half a label above the line's top edge or half a label below
            // its bottom edge.
            int preparedBottom = (int)valueRange.Top - labelHeight / 2;
            int preparedTop = (int)valueRange.Bottom + labelHeight / 2;
            if (bTop)
            {
                // Example: a left margin of 50 and a label 40 wide give centres 70, 110, 150, ...
                // while they stay below max.
                for (int iter = m_Chart.m_viewXY.m_iMarginLeft + labelWidth / 2; iter < max; iter += labelWidth)
                {
                    list.Add(new PointFloat(iter, preparedBottom));
                }
            }
            if (bBottom)
            {
                for (int iter = m_Chart.m_viewXY.m_iMarginLeft + labelWidth / 2; iter < max; iter += labelWidth)
                {
                    list.Add(new PointFloat(iter, preparedTop));
                }
            }
            return list;
        }

        /// <summary>
        /// Scans each loop rectangle of the polygon on a label-sized grid. It keeps positions whose
        /// label-sized box has all four corners inside the polygon path and which lie within the
        /// plot margins.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, PolygonSeries polygon)
        {
            List<PointFloat> list = new List<PointFloat>((int)m_uMaxLocationCandidates);

            float labelWidth = lli.m_RenderItem.RenderingSize.Width;
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;

            // Limits are shrunk by a full label on the right and bottom, so a position passing
            // them leaves room for the whole label inside the margins.
            float left = m_Chart.m_viewXY.m_iMarginLeft;
            float right = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth;
            float top = m_Chart.m_viewXY.m_iMarginTop;
            float bottom = m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight;

            PointFloat locationToTest = new PointFloat();

            // Pixel rectangle of the polygon's X axis view range; each loop rectangle is clipped
            // to it.
            RectangleRD graphArea = polygon.m_axisX.m_viewRange.m_rectPixels;

            foreach (RectangleRD loopRect in polygon.m_listPointLists)
            {
                loopRect.Clip(graphArea);

                // A clipped rectangle thinner than one pixel in either direction has no room and
                // is skipped.
                if ((loopRect.Width < 1.0f) || (loopRect.Height < 1.0f))
                    continue;

                // The grid steps one full label in each direction, so the tested boxes do not
                // overlap.
                for (float posX = loopRect.Left + labelWidth / 2.0f; posX < loopRect.Right - labelWidth; posX += labelWidth)
                {
                    if (posX < left) continue;
                    if (right < posX) continue;

                    for (float posY = loopRect.Top + labelHeight / 2.0f; posY < loopRect.Bottom - labelHeight; posY += labelHeight)
                    {
                        if (posY < top) continue;
                        if (bottom < posY) continue;

                        locationToTest.X = posX;
                        locationToTest.Y = posY;
                        // Corners are tested in the order (x, y), (x+w, y), (x+w, y+h), (x, y+h);
                        // the first corner outside rejects the position.
                        bool locationOkay = MathRoutines.IsPointInPolygon(locationToTest, polygon.m_listPointListsPathRel);

                        if (!locationOkay)
                            continue;

                        locationToTest.X = posX + labelWidth;
                        locationOkay = MathRoutines.IsPointInPolygon(locationToTest, polygon.m_listPointListsPathRel);
                        if (!locationOkay)
                            continue;

                        locationToTest.Y = posY + labelHeight;
                        locationOkay = MathRoutines.IsPointInPolygon(locationToTest, polygon.m_listPointListsPathRel);
                        if (!locationOkay)
                            continue;

                        locationToTest.X = posX;
                        locationOkay = MathRoutines.IsPointInPolygon(locationToTest, polygon.m_listPointListsPathRel);
                        if (!locationOkay)
                            continue;

                        // The stored point is the centre of the tested box, half a label on from
                        // posX and posY.
                        list.Add(new PointFloat(posX + labelWidth / 2.0f, posY + labelHeight / 2.0f));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// For each bar whose horizontal middle lies between the margins, stacks candidates on that
        /// middle. They start half a label below the bar's bottom and rise in label-height steps
        /// until they pass one label above its top; those outside the vertical margins are dropped.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, BarSeries sb)
        {
            List<PointFloat> list = new List<PointFloat>(50);
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;

            int count = sb.m_BarSeriesDrawData.m_rectangles.Count;
            for (int i = 0; i < count; i++)
            {
                RectangleRD rect = sb.m_BarSeriesDrawData.m_rectangles[i];
                float ptMiddle = (rect.Left + rect.Right) / 2.0f;

                if (ptMiddle < m_Chart.m_viewXY.m_iMarginLeft) continue;
                if ((m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight) < ptMiddle) continue;

                // Example: a bar from y 100 to 200 with a 20-high label gives y 210, 190, ..., 90;
                // 70 is not above 80, so the loop ends.
                for (float locationY = rect.Bottom + labelHeight / 2.0f; rect.Top - labelHeight < locationY; locationY -= labelHeight)
                {
                    if (locationY < (m_Chart.m_viewXY.m_iMarginTop + labelHeight / 2.0f)) continue;
                    if ((m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight / 2.0f) < locationY) continue;

                    list.Add(new PointFloat(ptMiddle, locationY));
                }
            }
            return list;
        }

        /// <summary>
        /// Point-line series candidates come from the series' current pixel polyline.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, PointLineSeriesBase series)
        {
            return GetFromSeriesPoints(lli, series, GetLocations(series));
        }

        /// <summary>
        /// Turns a series polyline into candidate label centres. A point within 2 px in both x and
        /// y of the last handled point is skipped, so dense runs count once. If nothing qualifies,
        /// the first point inside the margins becomes the only candidate. The polyline is also
        /// stored in the series dictionary. Returns null for a null polyline and an empty list for
        /// an empty one.
        /// </summary>
        List<PointFloat> GetFromSeriesPoints(LabelLocatorItem lli, SeriesBaseXY series, PointFloat[] arrSeriesLocations)
        {
            if (arrSeriesLocations == null)
            { return null; }

            List<PointFloat> list = new List<PointFloat>(2000);
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;

            // Allowed range for candidate centres: half a label inside each plot margin.
            float benchmarkX = m_Chart.m_viewXY.m_iMarginLeft + labelWidth / 2.0f;
            float boundsListWithLabels = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth / 2.0f;
            float top = m_Chart.m_viewXY.m_iMarginTop + labelHeight / 2.0f;
            float bottom = m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight / 2.0f;

            if (arrSeriesLocations != null && arrSeriesLocations.Length != 0)
            {
                // Above 500 points the first-class filter looks only at candidates beside local
                // peaks and dips; at 500 or fewer, segments are sampled instead.
                bool cond_arrLengthLarge = 500 < arrSeriesLocations.Length;
                int ptsCnt = arrSeriesLocations.Length - 1;
                float tmpX = float.MaxValue;
                float tmpY = float.MaxValue;
                // The last point is never a start index, because both filters read the point after
                // index.
                for (int index = 0; index < ptsCnt; index++)
                {
                    float pointLocationNoOffsetX = arrSeriesLocations[index].X;
                    float pointLocationNoOffsetY = arrSeriesLocations[index].Y;

                    // Example: after (50, 80), the point (51.5, 81) is within 2 px in both axes
                    // and is skipped, while (51.5, 83) differs by 3 in y and is handled.
                    if (!(Math.Abs(tmpX - pointLocationNoOffsetX) < 2.0f) || !(Math.Abs(tmpY - pointLocationNoOffsetY) < 2.0f))
                    {
                        ApplyFirstClassFilter(cond_arrLengthLarge, ref list, arrSeriesLocations, labelHeight,
                            labelWidth, benchmarkX, boundsListWithLabels, top, bottom, index);
                        tmpX = pointLocationNoOffsetX;
                        tmpY = pointLocationNoOffsetY;
                    }
                }

                // The fallback needs a full label of room on the right, top and bottom, which is
                // stricter than the grid range above.
                if (list.Count < 1)
                {
                    int count = arrSeriesLocations.Length;

                    for (int i = 0; i < count; i++)
                    {
                        float tmpXLast = arrSeriesLocations[i].X;
                        float tmpYLast = arrSeriesLocations[i].Y;

                        if ((m_Chart.m_viewXY.m_iMarginLeft < tmpXLast) && (tmpXLast < m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth) &&
                            (m_Chart.m_viewXY.m_iMarginTop + labelHeight < tmpYLast) && (tmpYLast < m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight))
                        {
                            list.Add(new PointFloat(tmpXLast, tmpYLast));
                            break;
                        }
                    }
                }

                // The dictionary itself is locked, not the item list, while this series' entry is
                // replaced.
                lock (m_dicSeriesLocations)
                {
                    if (m_dicSeriesLocations.ContainsKey(series))
                    {
                        m_dicSeriesLocations.Remove(series);
                    }
                    m_dicSeriesLocations.Add(series, arrSeriesLocations);
                }
            }
            return list;
        }

        /// <summary>
        /// Same procedure as GetFromSeriesPoints, but the polyline holds separate segments as
        /// start/end pairs, so only even indices, the segment starts, are used as anchors.
        /// </summary>
        List<PointFloat> GetLocationsOfSeriesLabel(LabelLocatorItem lli, LineCollection series)
        {
            PointFloat[] arrSeriesLocations = GetLocations(series);
            if (arrSeriesLocations == null)
            { return null; }

            List<PointFloat> list = new List<PointFloat>(2000);

            float labelHeight = lli.m_RenderItem.RenderingSize.Height;
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;

            float benchmarkX = m_Chart.m_viewXY.m_iMarginLeft + labelWidth / 2.0f;
            float boundsListWithLabels = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth / 2.0f;
            float top = m_Chart.m_viewXY.m_iMarginTop + labelHeight / 2.0f;
            float bottom = m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight / 2.0f;

            if (arrSeriesLocations != null && arrSeriesLocations.Length != 0)
            {
                #region build a list with labels
                {
                    bool cond_arrLengthLarge = 500 < arrSeriesLocations.Length;
                    int ptsCnt = arrSeriesLocations.Length - 1;
                    float tmpX = float.MaxValue;
                    float tmpY = float.MaxValue;
                    // index steps by 2 over each segment's pair, and the filters pair index with
                    // index+1, which is that segment's own end point.
                    for (int index = 0; index < ptsCnt; index += 2)
                    {
                        float pointLocationNoOffsetX = arrSeriesLocations[index].X;
                        float pointLocationNoOffsetY = arrSeriesLocations[index].Y;

                        if (!(Math.Abs(tmpX - pointLocationNoOffsetX) < 2.0f) || !(Math.Abs(tmpY - pointLocationNoOffsetY) < 2.0f))
                        {
                            ApplyFirstClassFilter(cond_arrLengthLarge, ref list, arrSeriesLocations, labelHeight,
                                labelWidth, benchmarkX, boundsListWithLabels, top, bottom, index);
                            tmpX = pointLocationNoOffsetX;
                            tmpY = pointLocationNoOffsetY;
                        }
                    }

                    if (list.Count < 1)
                    {
                        int count = arrSeriesLocations.Length;

                        for (int i = 0; i < count; i++)
                        {
                            float tmpXLast = arrSeriesLocations[i].X;
                            float tmpYLast = arrSeriesLocations[i].Y;

                            if ((m_Chart.m_viewXY.m_iMarginLeft < tmpXLast) && (tmpXLast < m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - labelWidth))
                            {
                                if ((m_Chart.m_viewXY.m_iMarginTop + labelHeight < tmpYLast) && (tmpYLast < m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom - labelHeight))
                                {
                                    list.Add(new PointFloat(tmpXLast, tmpYLast));
                                    break;
                                }
                            }
                        }
                    }

                    lock (m_dicSeriesLocations)
                    {
                        if (m_dicSeriesLocations.ContainsKey(series))
                        {
                            m_dicSeriesLocations.Remove(series);
                        }
                        m_dicSeriesLocations.Add(series, arrSeriesLocations);
                    }
                }
                #endregion
            }
            return list;
        }

        /// <summary>
        /// Pixel points of the visible part of a block series. In step mode each bin between the
        /// steps found for the X axis minimum and maximum adds two points, from bin columns 0,1 and
        /// 2,3. Otherwise samples run from the index for the axis minimum to the one for the
        /// maximum, or to the last point for LiteFreeformLineSeries. Step mode without bin points
        /// returns null.
        /// </summary>
        PointFloat[] GetLocations(BlockSeriesBase series)
        {
            if (series.m_bIsStepMode)
            {
                if (series.m_aBinPoints != null)
                {
                    int indexMin = series.FindStepIndex(series.m_axisX.m_dMinimum);
                    int indexMax = series.FindStepIndex(series.m_axisX.m_dMaximum);

                    // Two points per bin: for example, indexMin 3 and indexMax 7 give (7-3+1)*2 =
                    // 10 points.
                    PointFloat[] locations = new PointFloat[(indexMax - indexMin + 1) * 2];
                    int iter = 0;
                    for (int i = indexMin; i <= indexMax; i++)
                    {
                        locations[iter].X = series.m_axisX.ValueToCoordPx(series.m_aBinPoints[i, 0], false, (AxisConversionContext)null);
                        locations[iter].Y = series.m_axisY.ValueToCoordNonDPI(series.m_aBinPoints[i, 1]);
                        iter++;
                        locations[iter].X = series.m_axisX.ValueToCoordPx(series.m_aBinPoints[i, 2], false, (AxisConversionContext)null);
                        locations[iter].Y = series.m_axisY.ValueToCoordNonDPI(series.m_aBinPoints[i, 3]);
                        iter++;
                    }
                    return locations;
                }
            }
            else
            {
                int position;
                int unused;
                // position from the minimum lookup is the starting cursor that GetPosition
                // advances through the samples.
                int from = series.IndexInArray(series.m_axisX.m_dMinimum, out position, out unused);
                int lastIndex;
                int to = series.IndexInArray(series.m_axisX.m_dMaximum, out unused, out lastIndex);
                // For this series type the walk runs to the last data point instead of the index
                // found for the axis maximum.
                if (series is LiteFreeformLineSeries)
                {
                    to = series.m_numOfDataPoints - 1;
                }

                PointFloat[] locations = new PointFloat[to - from + 1];

                int iter = 0;

                // Cursor into the sample indexes, advanced by GetPosition together with position.
                int prev = series.SampleIndexes[from];

                for (int i = from; i <= to; i++)
                {
                    locations[iter].X = series.m_axisX.ValueToCoordPx(series.GetSampleXAsDouble(i), false, (AxisConversionContext)null);

                    double value;
                    // When GetPosition reports no value, filling stops; the array keeps its full
                    // length and the remaining entries keep their default value.
                    if (!series.GetPosition(i, ref position, ref prev, out value))
                    {
                        break;
                    }
                    locations[iter].Y = series.m_axisY.ValueToCoordNonDPI(value);
                    iter++;
                }
                return locations;
            }
            return null;
        }

        /// <summary>
        /// Gets the screen locations of the series data.
        /// </summary>
        PointFloat[] GetLocations(SeriesBaseXY series)
        {
            // Returns null without a chart, view, Y axis list or either axis on the series. Line
            // collections are converted from their segment endpoints. Every other series is
            // handled as a PointLineSeriesBase and must have its Y axis listed in the view.
            if ((m_Chart == null) || (m_Chart.m_viewXY == null) || (m_Chart.m_viewXY.m_listYAxes == null) ||
            (series.m_axisX == null) || (series.m_axisY == null))
            { return null; }

            if (series is LineCollection)
            {
                LineCollection lc = series as LineCollection;

                IList<SegmentLine> segmentLines = lc.m_aLineSegments;
                int count = segmentLines.Count;
                // Each segment contributes A then B, so entries 2j and 2j+1 form one segment; the
                // even-index loops elsewhere rely on this order.
                PointDouble2D[] array = new PointDouble2D[count * 2];

                for (int j = 0; j < count; j++)
                {
                    array[j * 2].X = segmentLines[j].AX;
                    array[j * 2].Y = segmentLines[j].AY;
                    array[j * 2 + 1].X = segmentLines[j].BX;
                    array[j * 2 + 1].Y = segmentLines[j].BY;
                }

                float top;
                float height;
                lc.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                PointFloat[] polyline = null;
                // The endpoints are turned into pixel coordinates over the X axis range, using the
                // Y axis graph segment.
                m_Chart.m_viewXY.SeriesConvertToPolylinesEx(0, array, top, height, lc.m_axisX.m_dMinimum, lc.m_axisX.m_dMaximum, lc.m_axisX, lc.m_axisY, ref polyline);

                return polyline;
            }

            // A series whose Y axis is not in the view gets no polyline.
            if (m_Chart.m_viewXY.m_listYAxes.IndexOf(series.m_axisY) < 0)
            { return null; }

            FreeformPointLineSeries fpls = null;
            PointLineSeries pls = null;
            if (series is PointLineSeries) { pls = series as PointLineSeries; } else if (series is FreeformPointLineSeries) { fpls = series as FreeformPointLineSeries; }

            PointLineSeriesBase plsb = series as PointLineSeriesBase;

            // The series' preparation and cache cursors, scroll range and overflow count are saved
            // here, reset to start from the axis minimum, and restored after the coordinate
            // request, so computing label positions leaves the series' own cursors as they were.
            double tmpPreparedMinX = plsb.m_dPreparedMinX;
            int tmpPreparedIndex = plsb.m_iPreparedIndex;
            int tmpOverflowCount = 0;
            int tmpScrollFirst = 0;
            int tmpScrollLast = 0;
            double tmpCachedX = plsb.m_dCachedX;
            int tmpCachedFirst = plsb.m_iCachedFirst;
            int tmpCachedLast = plsb.m_iCachedLast;
            int tmpCachedIndex = plsb.m_iCachedIndex;

            if (fpls != null)
            {
                tmpOverflowCount = fpls.m_iOverflowCount;
                fpls.m_iOverflowCount = 0;
            }
            if (pls != null)
            {
                tmpScrollFirst = pls.m_iScrollFirst;
                tmpScrollLast = pls.m_iScrollLast;
                pls.m_iScrollFirst = 0;
                pls.m_iScrollLast = 0;
            }

            // The cursors restart from the X axis minimum so the whole visible range is produced,
            // not only what a cached cursor would yield.
            plsb.m_iPreparedIndex = -1;
            plsb.m_dPreparedMinX = plsb.m_axisX.m_dMinimum;
            plsb.m_iCachedIndex = -1;
            plsb.m_dCachedX = plsb.m_axisX.m_dMinimum;

            PointFloat[] retval = null;
            // High-low series give the returned polyline followed by the low locations in a single
            // array.
            if (plsb is HighLowSeriesBase)
            {
                PointFloat[] lowLocations = null;
                int[] indexes = null;
                retval = (plsb as HighLowSeriesBase).GetHighLowPolylines(plsb.m_axisX.m_dMinimum, plsb.m_axisX.m_dMaximum, m_Chart.rbixd,
                    m_Chart.m_viewXY.m_iMarginLeft, m_Chart.m_viewXY.m_iMarginRight, 0, plsb.m_axisX.m_dMinimum, 1, out lowLocations, 0.0, out indexes);
                if (lowLocations != null)
                {
                    PointFloat[] combined = new PointFloat[retval.Length + lowLocations.Length];
                    Array.Copy(retval, combined, retval.Length);
                    Array.Copy(lowLocations, 0, combined, retval.Length, lowLocations.Length);
                    retval = combined;
                }
            }
            else
            {
                // Other series can yield several polylines; they are joined in order into one
                // array, so the end of one polyline and the start of the next become neighbours.
                List<int[]> indexes = null;
                List<PointFloat[]> polylines = plsb.GetLineCoordinates(plsb.m_axisX.m_dMinimum, plsb.m_axisX.m_dMaximum, m_Chart.rbixd,
                    m_Chart.m_viewXY.m_iMarginLeft, m_Chart.m_viewXY.m_iMarginRight, 0, plsb.m_axisX.m_dMinimum, 1, plsb.m_fPixelDistance, false, out indexes, false);
                List<PointFloat> points = new List<PointFloat>();
                if (polylines != null)
                {
                    foreach (PointFloat[] polyline in polylines)
                        points.AddRange(polyline);
                }
                retval = points.ToArray();
            }

            // Restored in the same form as saved; m_iCachedFirst and m_iCachedLast were not reset
            // but are written back too.
            if (fpls != null)
            {
                fpls.m_iOverflowCount = tmpOverflowCount;
            }
            if (pls != null)
            {
                pls.m_iScrollFirst = tmpScrollFirst;
                pls.m_iScrollLast = tmpScrollLast;
            }

            plsb.m_dPreparedMinX = tmpPreparedMinX;
            plsb.m_iPreparedIndex = tmpPreparedIndex;
            plsb.m_iCachedFirst = tmpCachedFirst;
            plsb.m_iCachedLast = tmpCachedLast;
            plsb.m_iCachedIndex = tmpCachedIndex;
            plsb.m_dCachedX = tmpCachedX;

            return retval;
        }

        /// <summary>
        /// When cond is true (over 500 series points), it proposes four label centres offset
        /// diagonally by half a label plus 1 px around point index. It keeps those whose x is in
        /// range, that lie above or below the data on both sides, and that would not cover nearby
        /// data. When cond is false it hands over to LocationInsideBoundsByPixels.
        /// </summary>
        static void ApplyFirstClassFilter(bool cond, ref List<PointFloat> list, PointFloat[] arrSeriesLocations, float labelHeight,
            float labelWidth, float benchmarkX, float boundsListWithLabels, float top, float bottom, int index)
        {
            if (cond)
            {
                PointFloat pointLocationNoOffset = arrSeriesLocations[index];
                // One pixel of extra gap keeps the label's edge off the data point itself.
                float padding = 1.0f;
                PointFloat[] points = new PointFloat[4];

                float coordX = pointLocationNoOffset.X;
                float coordY = pointLocationNoOffset.Y;

                points[0] = new PointFloat(coordX - labelWidth / 2.0f - padding, coordY - labelHeight / 2.0f - padding);
                points[1] = new PointFloat(coordX - labelWidth / 2.0f - padding, coordY + labelHeight / 2.0f + padding);
                points[2] = new PointFloat(coordX + labelWidth / 2.0f + padding, coordY - labelHeight / 2.0f - padding);
                points[3] = new PointFloat(coordX + labelWidth / 2.0f + padding, coordY + labelHeight / 2.0f + padding);

                for (int i = 0; i < 4; i++)
                {
                    float ptX = points[i].X;
                    float ptY = points[i].Y;

                    // Only the horizontal range is checked here; the vertical limit depends on
                    // which side of the data the candidate lies.
                    if ((benchmarkX <= ptX) && (ptX <= boundsListWithLabels))
                    {
                        // Index 0 has no left neighbour, so on this path it yields no candidates.
                        if (0 < index)
                        {
                            bool cond_hor = false;
                            // Screen y grows downward, so a candidate whose y is no greater than
                            // both neighbours' y sits above the data there, and its top edge must
                            // then lie inside the vertical range.
                            if ((ptY <= arrSeriesLocations[index - 1].Y) && (ptY <= arrSeriesLocations[index + 1].Y))  // maximum
                            {
                                if ((top < (ptY - labelHeight / 2.0f)) && ((ptY - labelHeight / 2.0f) < bottom))
                                {
                                    cond_hor = !LocationIsInsideSeriesData(arrSeriesLocations, index, ptX, ptY, labelWidth, labelHeight);
                                }
                            }
                            else if ((arrSeriesLocations[index - 1].Y <= ptY) && (arrSeriesLocations[index + 1].Y <= ptY))    // minimum
                            {
                                // A candidate whose y is no less than both neighbours' y sits
                                // below the data, and its centre must lie inside the vertical
                                // range.
                                if ((top < ptY) && (ptY < bottom))
                                {
                                    cond_hor = !LocationIsInsideSeriesData(arrSeriesLocations, index, ptX, ptY, labelWidth, labelHeight);
                                }
                            }
                            // A candidate that meets neither side test, or that covers data, is
                            // not added.
                            if (cond_hor)
                                list.Add(points[i]);
                        }
                    }
                }
            }
            else // second class filter
            {
                LocationInsideBoundsByPixels(ref list, arrSeriesLocations,
                    labelHeight, labelWidth,
                    benchmarkX, boundsListWithLabels, top, bottom,
                    index);
            }
        }

        /// <summary>
        /// Samples the segment from point index to index+1 at cnt evenly spaced positions, starting
        /// at index and stopping short of the end. It proposes four diagonal label centres around
        /// each sample and keeps those that are in range and do not cover data.
        /// </summary>
        static void LocationInsideBoundsByPixels(ref List<PointFloat> list, PointFloat[] arrSeriesLocations,
            float labelHeight, float labelWidth,
            float benchmarkX, float boundsListWithLabels, float top, float bottom,
            int index)
        {
            // No segment starts at the last point.
            if (arrSeriesLocations.Length - 1 <= index)
                return;

            // cnt is 500 divided by the point count; above 500 points it drops below 1 and nothing
            // is sampled.
            float cnt = 500.0f / (float)(arrSeriesLocations.Length);
            if (cnt < 1)
                return;

            // Clamped to 2..100. For example, 100 points give 5 samples, 300 give 1.67 which
            // becomes 2, and 3 give 166 which becomes 100. A fractional value such as 3.33 from
            // 150 points runs counters 0 to 3.
            if (cnt < 2)
            {
                cnt = 2;
            }
            else if (100 < cnt)
            {
                cnt = 100;
            }

            float pt1X = arrSeriesLocations[index].X;
            float pt1Y = arrSeriesLocations[index].Y;
            float pt2X = arrSeriesLocations[index + 1].X;
            float pt2Y = arrSeriesLocations[index + 1].Y;

            // Per-sample step along the segment; with 5 samples they sit at 0, 0.2, 0.4, 0.6 and
            // 0.8 of the way to the next point.
            float deltaX = (pt2X - pt1X) / cnt;
            float deltaY = (pt2Y - pt1Y) / cnt;

            for (float counter = 0; counter < cnt; counter++)
            {
                float currX = pt1X + counter * deltaX;
                float currY = pt1Y + counter * deltaY;

                float padding = 1.0f;

                PointFloat[] points = new PointFloat[4];
                points[0] = new PointFloat(currX - labelWidth / 2.0f - padding, currY - labelHeight / 2.0f - padding);
                points[1] = new PointFloat(currX - labelWidth / 2.0f - padding, currY + labelHeight / 2.0f + padding);
                points[2] = new PointFloat(currX + labelWidth / 2.0f + padding, currY - labelHeight / 2.0f - padding);
                points[3] = new PointFloat(currX + labelWidth / 2.0f + padding, currY + labelHeight / 2.0f + padding);

                for (int i = 0; i < 4; i++)
                {
                    float ptX = points[i].X;
                    float ptY = points[i].Y;

                    // Unlike the first-class filter, both the x and the y of each candidate are
                    // checked against the full range.
                    if ((benchmarkX <= ptX) && (ptX <= boundsListWithLabels) &&
                        (  top <=  ptY) && (ptY <= bottom))
                    {
                        if (!LocationIsInsideSeriesData(arrSeriesLocations, index, ptX, ptY, labelWidth, labelHeight))
                        {
                            list.Add(points[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether a label centred at (ptX, ptY) would cover the polyline near point index.
        /// It walks left from index-1 while points lie at or right of the label's left edge, then
        /// right from index+1 while points lie at or left of its right edge. Point index itself is
        /// not examined.
        /// </summary>
        static bool LocationIsInsideSeriesData(PointFloat[] arrSeriesLocations, int index, float ptX, float ptY, float labelWidth, float labelHeight)
        {
            float above = float.MaxValue;
            float below = float.MinValue;

            float leftValue = ptX - labelWidth / 2.0f;
            float topValue = ptY - labelHeight / 2.0f;
            float bottomValue = ptY + labelHeight / 2.0f;

            int j;
            // The walk stops at the first point left of the label, so only points under the
            // label's width count.
            for (j = index - 1; 0 <= j; j--)
            {
                if (leftValue <= arrSeriesLocations[j].X)
                {
                    float currPtY = arrSeriesLocations[j].Y;

                    // A point whose y lies within the label's vertical span is a direct hit.
                    if ((topValue <= currPtY) && (currPtY <= bottomValue)) return true;
                    if (currPtY < above) above = currPtY;
                    if (below < currPtY) below = currPtY;
                    // Also a hit when the points seen so far reach both above and below the label,
                    // since the line must pass through it between samples. Example: a label
                    // spanning y 40..50 and neighbours at y 30 then 60 give true, though neither
                    // point lies inside.
                    if ((above <= topValue) && (bottomValue <= below)) return true;
                }
                else
                {
                    break;
                }
            }

            j = index + 1;
            float rightValue = ptX + labelWidth / 2.0f;

            int count = arrSeriesLocations.Length;
            // The extremes are reset for the right-hand sweep, so a crossing must be shown by
            // points on the same side of index.
            above = float.MaxValue;
            below = float.MinValue;


            for (; j < count; j++)
            {
                if (arrSeriesLocations[j].X <= rightValue)
                {
                    float currPtY = arrSeriesLocations[j].Y;

                    if ((topValue <= currPtY) && (currPtY <= bottomValue)) return true;
                    if (currPtY < above) above = currPtY;
                    if (below < currPtY) below = currPtY;
                    if ((above <= topValue) && (bottomValue <= below)) return true;
                }
                else
                {
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Prunes an item's pixel candidates against one series polyline. A candidate is dropped if
        /// its label rectangle lies wholly outside the plot area, touches a visible line, contains
        /// a point of a series with visible points, or touches a segment of a visible line
        /// collection or block series. If all go, the first original candidate is kept.
        /// </summary>
        void CheckIfSeriesDataOverlappsWithLocatorItemThenSetLocatorItemNotMovable(SeriesBaseXY series, LabelLocatorItem lli, PointFloat [] arrSeriesLocation)
        {
            // get dimensions of the series label
            float labelWidth = lli.m_RenderItem.RenderingSize.Width;
            float labelHeight = lli.m_RenderItem.RenderingSize.Height;

            // Works on a copy of the candidates, so the item array is replaced in one step at the
            // end.
            List<PointFloat> list = new List<PointFloat>(lli.m_arrSeriesDataLocation);

            // first point
            PointFloat firstPt = new PointFloat(list[0].X, list[0].Y);

            // Every removal below steps i and count back by one, so the entry shifted into the
            // freed slot is checked next.
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                RectangleRD bounds = new RectangleRD(list[i].X - labelWidth / 2.0f, list[i].Y - labelHeight / 2.0f,
                                             labelWidth, labelHeight);

                // test if place is bad
                if (!IsMouseInsideBounds(bounds))
                {
                    list.RemoveAt(i);
                    --count;
                    --i;
                    continue;
                }

                // Set when the line test already removed the candidate, so the point test does not
                // remove a second entry.
                bool breakIteration = false;
                // test for line series
                if (series is PointLineSeriesBase)
                {
                    PointLineSeriesBase pls = series as PointLineSeriesBase;

                    // Consecutive points form the line, so every neighbouring pair is tested as a
                    // segment.
                    if (pls.m_bLineVisible)
                    {
                        int lastInd = arrSeriesLocation.Length - 1;
                        for (int index = 0; index < lastInd; index++)
                        {
                            if (ChartLabelFitsInsideLineSegment(bounds, arrSeriesLocation[index], arrSeriesLocation[index + 1]))
                            {
                                list.RemoveAt(i);
                                --count;
                                --i;
                                breakIteration = true;
                                break;
                            }
                        }
                    }

                    // Points are checked only if the line test kept the candidate and the series
                    // shows its points.
                    if ((!breakIteration) && pls.m_bPointsVisible)
                    {
                        // test if bounds contains any series point..
                        int lastInd = arrSeriesLocation.Length - 1;
                        for (int index = 0; index < lastInd; index++)
                        {
                            if (bounds.Contains(arrSeriesLocation[index].X, arrSeriesLocation[index].Y))
                            {
                                list.RemoveAt(i);
                                --count;
                                --i;
                                break;
                            }
                        }
                    }
                }
                else if (series is LineCollection)
                {
                    LineCollection lc = series as LineCollection;

                    if (lc.m_bVisible)
                    {
                        // Line collection polylines hold each segment as a start/end pair, so only
                        // pairs starting at even indices are tested.
                        int lastInd = arrSeriesLocation.Length - 1;
                        for (int index = 0; index < lastInd; index += 2)
                        {
                            if (ChartLabelFitsInsideLineSegment(bounds, arrSeriesLocation[index], arrSeriesLocation[index + 1]))
                            {
                                list.RemoveAt(i);
                                --count;
                                --i;
                                break;
                            }
                        }
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase bsb = series as BlockSeriesBase;

                    if (bsb.m_bVisible)
                    {
                        // Block series points are likewise tested in pairs starting at even
                        // indices, matching the two points per bin that step mode stores.
                        int lastInd = arrSeriesLocation.Length - 1;
                        for (int index = 0; index < lastInd; index += 2)
                        {
                            if (ChartLabelFitsInsideLineSegment(bounds, arrSeriesLocation[index], arrSeriesLocation[index + 1]))
                            {
                                list.RemoveAt(i);
                                --count;
                                --i;
                                break;
                            }
                        }
                    }
                }
            }
            // The item never ends without a candidate.
            if (list.Count < 1)
                list.Add(firstPt);

            lock (lli)
            {
                // The array is replaced only when the count changed. The axis-value candidates are
                // rebuilt afterwards by the caller's final UpdateRelatedLocations pass.
                if (list.Count != lli.m_arrSeriesDataLocation.Length)
                    lli.m_arrSeriesDataLocation = list.ToArray();
            }
        }

        /// <summary>
        /// Returns true when segment p1-p2 touches the rectangle. It rejects segments lying wholly
        /// on one side, accepts any endpoint inside (edges included), and otherwise tests the
        /// segment against each of the four sides.
        /// </summary>
        bool ChartLabelFitsInsideLineSegment(RectangleRD rect, PointFloat p1, PointFloat p2)
        {
            float left = rect.Left;
            float top = rect.Top;
            float right = rect.Right;
            float bottom = rect.Bottom;

            float x1 = p1.X;
            float y1 = p1.Y;
            float x2 = p2.X;
            float y2 = p2.Y;

            // Quick rejections: both endpoints beyond the same side cannot touch the rectangle.
            if (x1 < left && x2 < left) return false;
            if (right < x1 && right < x2) return false;
            if (y1 < top && y2 < top) return false;
            if (bottom < y1 && bottom < y2) return false;
            // Example: a rectangle 0..10 by 0..10 and a segment from (-5, 5) to (15, 5) has no
            // endpoint inside, so the side tests below decide.
            if (left <= x1 && x1 <= right && top <= y1 && y1 <= bottom) return true;
            if (left <= x2 && x2 <= right && top <= y2 && y2 <= bottom) return true;

            PointFloat A = new PointFloat(left, top);
            PointFloat B = new PointFloat(right, top);
            PointFloat C = new PointFloat(left, bottom);
            PointFloat D = new PointFloat(right, bottom);
            PointFloat phit;

            PointFloat M = new PointFloat(p1.X, p1.Y);
            PointFloat N = new PointFloat(p2.X, p2.Y);

            // Sides are tested in the order top, right, bottom, left; the first hit ends the
            // check.
            if (MathRoutines.IntersectionBetweenParallelLineSegments(A, B, M, N, out phit)) { return true; }
            if (MathRoutines.IntersectionBetweenParallelLineSegments(B, D, M, N, out phit)) { return true; }
            if (MathRoutines.IntersectionBetweenParallelLineSegments(D, C, M, N, out phit)) { return true; }
            if (MathRoutines.IntersectionBetweenParallelLineSegments(C, A, M, N, out phit)) { return true; }

            return false;
        }

        /// <summary>
        /// True unless the rectangle lies wholly beyond one of the plot margins, so any partial
        /// overlap with the plot area counts as inside. Example: with a left margin of 50, a
        /// rectangle spanning x 30..55 passes and one spanning 30..45 does not.
        /// </summary>
        bool IsMouseInsideBounds(RectangleRD bounds)
        {
            if (bounds.Right < (float)m_Chart.m_viewXY.m_iMarginLeft) { return false; }
            if (bounds.Bottom < (float)m_Chart.m_viewXY.m_iMarginTop) { return false; }
            if ((float)(m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom) < bounds.Top) { return false; }
            if ((float)(m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight) < bounds.Left) { return false; }
            return true;
        }

        /// <summary>
        /// True when the point lies within the plot margins, edges included.
        /// </summary>
        bool IsMouseInsideBounds(PointFloat bounds)
        {
            if (bounds.X < (float)m_Chart.m_viewXY.m_iMarginLeft) { return false; }
            if (bounds.Y < (float)m_Chart.m_viewXY.m_iMarginTop) { return false; }
            if ((float)(m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom) < bounds.Y) { return false; }
            if ((float)(m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight) < bounds.X) { return false; }
            return true;
        }

        /// <summary>
        /// Truncated rectangle centred on a rendering item's Location. For example, location
        /// (100.6, 40.2) with size 30x12 gives (85, 34, 30, 12).
        /// </summary>
        RectangleRD GetRenderingItemRegion(RenderingItem item)
        {
            return new RectangleRD((float)(int)(item.Location.X - item.RenderingSize.Width / 2),
                                                    (float)(int)(item.Location.Y - item.RenderingSize.Height / 2),
                                                    (float)(int)item.RenderingSize.Width,
                                                    (float)(int)item.RenderingSize.Height);
        }

        /// <summary>
        /// Returns the title's relative bounds as they were last stored.
        /// </summary>
        static RectangleRD GetRenderingItemRegion(TitleBase title)
        {
            return title.m_boundsRel;
        }

        /// <summary>
        /// Truncated label rectangle centred on the item's current location from
        /// GetCurrentLocation.
        /// </summary>
        RectangleRD GetLabelLocatorItemRegion(LabelLocatorItem lli)
        {
            PointFloat ptCurrentLocation = lli.GetCurrentLocation();
            int x = (int)(ptCurrentLocation.X - lli.m_RenderItem.RenderingSize.Width / 2.0f);
            int y = (int)(ptCurrentLocation.Y - lli.m_RenderItem.RenderingSize.Height / 2.0f);

            return new RectangleRD(x, y, (float)(int)lli.m_RenderItem.RenderingSize.Width, (float)(int)lli.m_RenderItem.RenderingSize.Height);
        }

        /// <summary>
        /// Same rectangle for the candidate at index, via GetCurrentLocation(index).
        /// </summary>
        RectangleRD GetLabelLocatorItemRegion(LabelLocatorItem lli, int index)
        {
            PointFloat ptCurrentLocation = lli.GetCurrentLocation(index);
            int x = (int)(ptCurrentLocation.X - lli.m_RenderItem.RenderingSize.Width / 2.0f);
            int y = (int)(ptCurrentLocation.Y - lli.m_RenderItem.RenderingSize.Height / 2.0f);

            return new RectangleRD(x, y, (float)(int)lli.m_RenderItem.RenderingSize.Width, (float)(int)lli.m_RenderItem.RenderingSize.Height);
        }

        /// <summary>
        /// Decides whether an item's stored candidates can still be used, and sets its current
        /// location along the way. It returns true for an auto-placed, locked series or polygon
        /// title that has a stored X value while auto placement is enabled. It returns false when
        /// there are no pixel candidates or the destination changed. Otherwise it takes the first
        /// candidate overlapping the plot area, makes it current and returns true; if none
        /// overlaps, the result is false.
        /// </summary>
        bool cond_changed_title_text(LabelLocatorItem lli)
        {
            bool seriesTitleLockedAndAuto = false;
            SeriesTitle title = lli.m_RenderItem.AssociatedOwner as SeriesTitle;
            if (title != null)
            {
                seriesTitleLockedAndAuto = (title.m_bAutoPlacement) && (title.m_bLockAutoPosition);
            }
            else if (lli.m_RenderItem.AssociatedOwner is PolygonSeriesTitle)
            {
                PolygonSeriesTitle polyseriestitle = lli.m_RenderItem.AssociatedOwner as PolygonSeriesTitle;
                seriesTitleLockedAndAuto = (polyseriestitle.m_bAutoPlacement) && (polyseriestitle.m_bLockAutoPosition);
            }

            // A locked title with a stored location keeps it whatever its candidates are.
            if (m_bEnableSeriesTitleAutoPlacement && seriesTitleLockedAndAuto && (!Double.IsNaN(lli.m_ptLocation.m_X)))
                return true;

            // No pixel candidates means the item has to be rebuilt.
            if (lli.m_arrSeriesDataLocation == null)
                return false;

            // Candidates found for another destination are treated as stale.
            if (m_Chart.rbiwq != m_prevGDIDestination)
                return false;
            bool okay;

            RectangleRD renderRegion = GetLabelLocatorItemRegion(lli);
            okay = true;
            lock (lli)
            {
                if (okay)
                {
                    // The first candidate whose label rectangle overlaps the plot area wins.
                    int count = lli.m_arrSeriesDataLocation.Length;
                    for (int i = 0; i < count; i++)
                    {
                        renderRegion = GetLabelLocatorItemRegion(lli, i);
                        if (IsMouseInsideBounds(renderRegion))
                        {
                            // Relies on the axis-value array being index-aligned with the pixel
                            // candidates, as UpdateRelatedLocations builds it.
                            lli.m_ptCurrentLocation.m_X = lli.m_arrRelatedLocation[i].m_X;
                            lli.m_ptCurrentLocation.m_Y = lli.m_arrRelatedLocation[i].m_Y;
                            lli.m_iCurrentLocationIndex = i;
                            return true;
                        }
                    }
                }
                if (!okay)
                {
                    lli.m_ptCurrentLocation.m_X = lli.m_arrRelatedLocation[lli.m_iCurrentLocationIndex].m_X;
                    lli.m_ptCurrentLocation.m_Y = lli.m_arrRelatedLocation[lli.m_iCurrentLocationIndex].m_Y;
                }
            }
            return !okay;
        }

        /// <summary>
        /// Finds the title behind a rendering item, with its lock flag and axis-value offset: a
        /// polygon series' own title, or the series title of any other XY series.
        /// </summary>
        static void GetTitleInfo(RenderingItem item, out BorderedFilledTitle titleBase, out bool lockedTitleBase, out AxisValuePoint offset)
        {
            titleBase = null;
            lockedTitleBase = false;
            offset = default(AxisValuePoint);
            // Polygon series must be tested first; they are also SeriesBaseXY and would otherwise
            // be given GetSeriesTitle.
            if (item.RelatedOwner is PolygonSeries)
            {
                PolygonSeriesTitle pst = (item.RelatedOwner as PolygonSeries).m_title;
                lockedTitleBase = pst.m_bLockAutoPosition;
                titleBase = pst;
            }
            else if (item.RelatedOwner is SeriesBaseXY)
            {
                SeriesTitle pst = (item.RelatedOwner as SeriesBaseXY).GetSeriesTitle();
                lockedTitleBase = pst.m_bLockAutoPosition;
                titleBase = pst;
            }

            offset = titleBase.m_offsetAxisValues;
        }

        /// <summary>
        /// Draws each unlocked title that has candidates at its resolved position and writes that
        /// position back to the item as axis values. A title being dragged follows the mouse
        /// position plus offset. Otherwise the current location is used, falling back through
        /// candidates 0, 1, ... until one lies in the plot area. A rendering item and its shadow
        /// are added only when both the centre and the label rectangle touch the plot area.
        /// </summary>
        internal void RenderLocations()
        {
            // Without the chart, view or renderer there is nothing to draw into.
            if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
                return;

            List<RenderingItem> items = new List<RenderingItem>(m_iCountListItems);

            RectangleRD rng = new RectangleRD();

            // Axes default to the view's first X and Y axes; titles whose parent is not a series
            // or line collection use them.
            AxisX usedAxisX = null;
            AxisY usedAxisY = null;
            if (m_Chart.m_viewXY.m_listXAxes != null)
                if (m_Chart.m_viewXY.m_listXAxes.Count > 0)
                    usedAxisX = m_Chart.m_viewXY.m_listXAxes[0];
            if (m_Chart.m_viewXY.m_listYAxes != null)
                if (m_Chart.m_viewXY.m_listYAxes.Count > 0)
                    usedAxisY = m_Chart.m_viewXY.m_listYAxes[0];

            // The first axes are kept apart because usedAxisX and usedAxisY are overwritten for
            // each item.
            AxisX firstAxisX = usedAxisX;
            AxisY firstAxisY = usedAxisY;

            int i;
            for (i = 0; i < m_iCountListItems; i++)
            {
                LabelLocatorItem lli = m_listItems[i];
                // An item needs pixel or axis-value candidates to be drawn.
                if ((lli.m_arrSeriesDataLocation != null && lli.m_arrSeriesDataLocation.Length >= 1) ||
                    (lli.m_arrRelatedLocation != null && lli.m_arrRelatedLocation.Length >= 1))
                {
                    RenderingItem ri = lli.m_RenderItem;

                    BorderedFilledTitle title;
                    bool lockedTitleBase;
                    AxisValuePoint offset;
                    GetTitleInfo(ri, out title, out lockedTitleBase, out offset);
                    // Locked titles are not drawn or updated here.
                    if (!lockedTitleBase)
                    {
                        // The axes of the title's series or line collection turn the position into
                        // axis values.
                        if (title.m_Parent is SeriesBaseXY)
                        {
                            SeriesBaseXY sbxy = title.m_Parent as SeriesBaseXY;
                            usedAxisX = sbxy.m_axisX;
                            usedAxisY = sbxy.m_axisY;
                        }
                        else if (title.m_Parent is LineCollection)
                        {
                            LineCollection lc = title.m_Parent as LineCollection;
                            usedAxisX = lc.m_axisX;
                            usedAxisY = lc.m_axisY;
                        }
                        else
                        {
                            usedAxisX = firstAxisX;
                            usedAxisY = firstAxisY;
                        }

                        PointFloat activecoords;
                        // While the mouse is over the title, its position follows the mouse
                        // instead of the stored candidates.
                        if (title.IsMouseInside)
                        {
                            activecoords = new PointFloat(title.m_fMousePositionX + title.m_fMouseOffsetX,
                                 title.m_fMousePositionY + title.m_fMouseOffsetY);
                        }
                        else
                        {
                            // Candidate 0 is tried even if the current location already was index
                            // 0. The loop stops at the first candidate inside the plot area or
                            // after the last one, which is then used even if it lies outside.
                            lock (lli)
                            {
                                activecoords = lli.GetCurrentLocation();
                                int index = 0;
                                if (lli.m_arrRelatedLocation != null)
                                {
                                    int count = lli.m_arrRelatedLocation.Length;
                                    while (!IsMouseInsideBounds(activecoords) && index < count)
                                    {
                                        activecoords = lli.GetCurrentLocation(index);
                                        ++index;
                                    }
                                }
                            }
                        }

                        // store location as axis values
                        if (usedAxisY != null && usedAxisX != null)
                        {
                            // Converting to axis values lets the title keep its place in data
                            // terms.
                            double valX, valY;
                            usedAxisX.CoordToValue((int)activecoords.X, out valX, false, true);
                            // Only the minimum is clamped. Example: a position left of the plot
                            // that converts to X = -3 on an axis starting at 0 is stored as 0.
                            if (valX < usedAxisX.m_dMinimum)
                                valX = usedAxisX.m_dMinimum;
                            usedAxisY.CoordToValue(activecoords.Y, out valY, true);
                            if (valY < usedAxisY.m_dMinimum)
                                valY = usedAxisY.m_dMinimum;
                            lli.m_ptLocation = new PointDouble2D(valX, valY);
                        }
                        // A centre outside the plot area still updates the stored axis values, but
                        // nothing is drawn.
                        if (IsMouseInsideBounds(activecoords))
                        {
                            RenderingItem curri = new RenderingItem(ri.RelatedOwner, ri.AssociatedOwner, ri.Text, activecoords, ri.m_font, ri.m_color, ColorValue.Undefined, ColorValue.Undefined, ri.m_dAngle, ref rng);
                            RectangleRD crect = new RectangleRD(activecoords.X - ri.RenderingSize.Width / 2.0f, activecoords.Y - ri.RenderingSize.Height / 2.0f, ri.RenderingSize.Width, ri.RenderingSize.Height);
                            // The whole label rectangle must touch the plot area as well before
                            // anything is emitted.
                            if (IsMouseInsideBounds(crect))
                            {
                                items.AddRange(title.m_shadow.BuildRenderingItemVector(curri));
                                items.Add(curri);

                                // Bounds are stored truncated to whole pixels; IsInsideBounds
                                // reads m_boundsRel of titles registered as non-movable areas.
                                title.m_boundsRel = new RectangleRD((float)(int)crect.Left, (float)(int)crect.Top, (float)(int)crect.Width, (float)(int)crect.Height);
                                title.m_boundsAbs = title.m_boundsRel;

                                // The hovered title is drawn in the theme's hover colour.
                                if (m_Chart.m_viewXY.m_onHoverTitle.HoveredTitle == title)
                                    curri.m_color = m_Chart.GetThemeColorForHoverEffect(title);
                                // A background is filled only when the title has a fill with a
                                // gradient style other than None.
                                if (title.m_fill != null && title.m_fill.m_enumStyle != GradientStyle.None)
                                    m_Chart.FillRectangle(crect, new PointFloat(0.5f, 0.5f), title.m_fill, true, m_Chart.m_viewXY.m_szScrollCoordinates, title.m_dAngle, title.m_border.m_style,
                                                (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
                            }
                        }
                    }
                }
            }
            // The collected items go to the renderer and to the view's attribute list, then the
            // local list disposes and clears them.
            m_Chart.m_rd.AddRenderingItems(items, false);
            m_Chart.m_viewXY.m_ListAttributes.AddRange(items);
            items.DisposeAllAndClear();
        }

        /// <summary>
        /// Counterpart of RenderLocations that emits visual objects. The position comes from the
        /// item's stored axis values when UseSeriesTitleLocationsFromForm is on and both values are
        /// set, else from the dragged title's mouse value position, else from the item's current
        /// pixel location. Title bounds are not updated here.
        /// </summary>
        internal void RenderLocations3D()
        {
            List<RenderingItem> items = new List<RenderingItem>(m_iCountListItems);

            RectangleRD rng = new RectangleRD();

            AxisX usedAxisX = null;
            AxisY usedAxisY = null;
            if (m_Chart.m_viewXY.m_listXAxes != null)
                if (m_Chart.m_viewXY.m_listXAxes.Count > 0)
                    usedAxisX = m_Chart.m_viewXY.m_listXAxes[0];
            if (m_Chart.m_viewXY.m_listYAxes != null)
                if (m_Chart.m_viewXY.m_listYAxes.Count > 0)
                    usedAxisY = m_Chart.m_viewXY.m_listYAxes[0];
            AxisX firstAxisX = usedAxisX;
            AxisY firstAxisY = usedAxisY;

            for (int i = 0; i < m_iCountListItems; i++)
            {
                LabelLocatorItem lli = m_listItems[i];
                // Unlike RenderLocations, only items with pixel candidates are drawn.
                if (lli.m_arrSeriesDataLocation != null && lli.m_arrSeriesDataLocation.Length >= 1)
                {
                    PointFloat activecoords = lli.GetCurrentLocation();
                    RenderingItem ri = lli.m_RenderItem;

                    BorderedFilledTitle title = null;
                    bool lockedTitleBase;
                    AxisValuePoint offset;
                    GetTitleInfo(ri, out title, out lockedTitleBase, out offset);
                    if (!lockedTitleBase)
                    {
                        // Besides series and line collections, an X or Y axis parent replaces only
                        // that one axis; the other one stays from the previous item or from the
                        // first axes.
                        if (title.m_Parent is SeriesBaseXY)
                        {
                            SeriesBaseXY sbxy = title.m_Parent as SeriesBaseXY;
                            usedAxisX = sbxy.m_axisX;
                            usedAxisY = sbxy.m_axisY;
                        }
                        else if (title.m_Parent is LineCollection)
                        {
                            LineCollection lc = title.m_Parent as LineCollection;
                            usedAxisX = lc.m_axisX;
                            usedAxisY = lc.m_axisY;
                        }
                        else if (title.m_Parent is AxisY)
                        {
                            usedAxisY = title.m_Parent as AxisY;
                        }
                        else if (title.m_Parent is AxisX)
                        {
                            usedAxisX = title.m_Parent as AxisX;
                        }
                        else
                        {
                            usedAxisX = firstAxisX;
                            usedAxisY = firstAxisY;
                        }

                        // Without both axes, the current pixel location is used unchanged.
                        if (usedAxisX != null && usedAxisY != null)
                        {
                            if (m_bUseSeriesTitleLocationsFromForm && !Double.IsNaN(lli.m_ptLocation.m_X) && !Double.IsNaN(lli.m_ptLocation.m_Y))
                                activecoords = new PointFloat(usedAxisX.ValueToCoord(lli.m_ptLocation.m_X, true), usedAxisY.ValueToCoordNonDPI(lli.m_ptLocation.m_Y));
                            else if (title.IsMouseInside)
                                activecoords = new PointFloat(usedAxisX.ValueToCoord(title.m_pointMouseMoveValuePosition.m_X, true), usedAxisY.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_Y));
                            else if (lockedTitleBase)
                                activecoords = new PointFloat(usedAxisX.ValueToCoord(offset.X, true), usedAxisY.ValueToCoordNonDPI(offset.Y));
                        }
                        // Only the centre is checked against the plot area here, not the whole
                        // label rectangle.
                        if (IsMouseInsideBounds(activecoords))
                        {
                            RenderingItem curri = new RenderingItem(ri.RelatedOwner, ri.AssociatedOwner, ri.Text, activecoords, ri.m_font, ri.m_color, ColorValue.Undefined, ColorValue.Undefined, ri.m_dAngle, ref rng);

                            items.AddRange(title.m_shadow.BuildRenderingItemVector(curri));
                            items.Add(curri);

                            RectangleRD crect = new RectangleRD(activecoords.X - ri.RenderingSize.Width / 2.0f, activecoords.Y - ri.RenderingSize.Height / 2.0f, ri.RenderingSize.Width, ri.RenderingSize.Height);
                            // The fill uses FillShape here, where RenderLocations uses
                            // FillRectangle.
                            if (title.m_fill != null && title.m_fill.m_enumStyle != GradientStyle.None)
                                m_Chart.FillShape(crect, new PointFloat(0.5f, 0.5f), title.m_fill, true, m_Chart.m_viewXY.m_szScrollCoordinates, title.m_dAngle, title.m_border.m_style,
                                (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);
                        }
                    }
                }
            }
            // Everything goes to the visual-object layer in one call, then the local list disposes
            // and clears the items.
            m_Chart.m_visualObjects.AddVisualObjects(items);
            items.DisposeAllAndClear();
        }

        /// <summary>
        /// Removes the first item whose rendering item belongs to the title, disposes that
        /// rendering item, keeps the counter in step and requests recalculation.
        /// </summary>
        internal void RemoveByBorderedFilledTitle(BorderedFilledTitle title)
        {
            for (int i = 0; i < m_iCountListItems; i++)
            {
                if (m_listItems[i].m_RenderItem.AssociatedOwner == title)
                {
                    m_listItems[i].m_RenderItem.Dispose();
                    m_listItems.RemoveAt(i);
                    m_iCountListItems--;
                    m_bRecalculate = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the colour, a clone of the font and the text from the title to the first matching
        /// item. Its candidates are rebuilt through SetSeriesData only when CompareFontParams
        /// returns true or the text differs; otherwise the loop stops.
        /// </summary>
        internal void TitleTextChanged(SeriesTitle title)
        {
            for (int i = 0; i < m_iCountListItems; i++)
            {
                if (m_listItems[i].m_RenderItem.AssociatedOwner == title)
                {
                    m_listItems[i].m_RenderItem.m_color = title.m_color;
                    // The flag is computed before the new font and text are copied in, since the
                    // comparison needs the old values.
                    bool titleChanged = cUtils.CompareFontParams(m_listItems[i].m_RenderItem.m_font, title.m_font) || m_listItems[i].m_RenderItem.Text != title.m_strTitleText;
                    m_listItems[i].m_RenderItem.m_font = cUtils.CloneFont(title.m_font);
                    m_listItems[i].m_RenderItem.Text = title.m_strTitleText;
                    if (!titleChanged)
                        break;
                    SetSeriesData(m_listItems[i]);
                    return;
                }
            }
        }

        #region Methods ToString
        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #endregion

        #endregion
    }
}
