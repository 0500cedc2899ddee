/*
 * Finds screen positions for movable chart labels, mainly series titles, that keep clear of other
 * labels, fixed items, series data and crossings between series. Callers register items with
 * AddItem and report data changes. CalculateLocations then works under a lock on the movable-item
 * list: it builds candidate centres from each item's series geometry, thins and filters them,
 * orders them by distance from other items and moves overlapping items. Each item keeps its
 * candidates as screen points and as axis values, two arrays that must stay index-aligned.
 * m_DrawLabels and m_DrawLabelsToGFX read the chosen places and pass render parameters to the
 * renderers.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Runtime.Serialization;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Title locator.
    /// </summary>
    [Serializable]
    [Description( "Automatic titles placement." )]
	public class AutoLabelLocator : ChartNode
    {
        #region Private member data

        /// <summary>
        /// Movable items whose locations are searched. The list object is also the lock that
        /// CalculateLocations, AddItem and the delete methods take, so their edits from different
        /// threads don't interleave.
        /// </summary>
        [NonSerializedAttribute]
        internal List< ItemData > m_listItems;
        /// <summary>
        /// Item count used as the bound of every loop instead of m_listItems.Count. Each add or
        /// remove of a movable item updates it, and the delete methods set it back to zero after
        /// clearing the list.
        /// </summary>
        private int m_iCountListItems;

        // Locators to points on non-movable elements.
        [NonSerializedAttribute]
        private List< RenderParams > m_listNonMovableItems;
        /// <summary>
        /// Count of fixed items kept beside their list. The AddItem overloads add to it and
        /// DeleteNonMovableListItems sets it to zero, while the placement loops read
        /// m_listNonMovableItems.Count directly.
        /// </summary>
        private int m_iCountNonMovableItems;

        // Store each series' data after transformation.
        [NonSerializedAttribute]
        private Dictionary< SeriesBaseXY, PointFloat[] > m_dicSeriesPoints;

        #endregion // Private member data

        /// <summary>
        /// Dirty flag, set by AddItem for a new item, Reset, the delete methods, onTitleChange, the
        /// LineCollection data callback and the CalculateMaxDistance property. CalculateLocations
        /// does placement work only while it is true and clears it at the end.
        /// </summary>
        internal bool				m_bRecalculate = true;
        /// <summary>
        /// When true, CalculateLocations treats the view as changed and rebuilds all candidates,
        /// even if every item could keep its current place.
        /// </summary>
        internal bool m_bXAxisScrolling;

        /// <summary>
        /// Mirror of the Enabled property, kept in step by onEnabledChanged; m_IsUserPositioned
        /// honours a locked title position only while this is true.
        /// </summary>
        internal bool m_bEnableSeriesTitleAutoPlacement;

        /// <summary>
        /// Mirror of SearchCrossingPoint; when false, no crossing points are gathered and no
        /// candidate is filtered by them.
        /// </summary>
        private bool m_bSearchCrossingPoint = true;

        /// <summary>
        /// Mirror of CheckSeriesDataOverlapping; gates the removal of candidates that lie over
        /// series data.
        /// </summary>
        private bool m_bCheckSeriesDataOverlapping = true;

        /// <summary>
        /// Mirror of MaxLocationCandidates: the limit used when thinning candidates and the
        /// starting capacity of the polygon candidate list. The property coerces 0 to 1, so the
        /// thinning division never divides by zero.
        /// </summary>
        private UInt32 m_uMaxLocationCandidates = 50;

        // Better quality, but worse performance if enabled.
        private bool m_bCalculateMaxDistance = true;

        /// <summary>
        /// Mirror of UseSeriesTitleLocationsFromForm. While true, m_ResetItems does nothing, the
        /// max-distance sort may be skipped, and m_DrawLabelsToGFX draws from stored axis-value
        /// locations first.
        /// </summary>
        internal bool m_bUseSeriesTitleLocationsFromForm = true;

        /// <summary>
        /// Destination the chart had at the end of the previous CalculateLocations. A switch away
        /// from ANNOTATIONGFX forces recalculation, and any change makes m_IsUserPositioned reject
        /// current places.
        /// </summary>
        internal GDIDestination m_prevGDIDestination;

        #region Construction

        /// <summary>
        /// constructor
        /// </summary>
        public AutoLabelLocator()
		{
            // Both constructors share m_constructor, so the three collections exist before any
            // other call.
            m_constructor();
		}

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner">the chart owner</param>
        public AutoLabelLocator( ViewXY owner )
            : base( owner )
        {
            m_constructor();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// This deserialization method is used for the freezable objects of the Expression Blend 3 to initialize the local members that are not serialized.
        /// </summary>
        /// <param name="context">streaming context</param>
        [OnDeserialized]
		private void m_OnDeserialized( StreamingContext context )
		{
            // Fields marked NonSerialized come back null after deserialization; the collections
            // are recreated empty with the same starting capacities as in m_constructor.
            m_listItems = new List< ItemData >(50);
            m_listNonMovableItems = new List< RenderParams >(0);
            m_dicSeriesPoints = new Dictionary< SeriesBaseXY, PointFloat[] >(20);
		}
        #endregion

        #region Virtual methods

        /// <summary>
        /// clean up the chart object
        /// </summary>
        /// <param name="disposing">true if disposing</param>
        protected override void Dispose( bool disposing )
        {
            // The fixed items' render parameters are disposed only on an explicit dispose, but the
            // list reference is dropped either way. Movable items in m_listItems are not disposed
            // here.
            if( disposing && this.m_listNonMovableItems != null )
            {
                m_listNonMovableItems.DisposeAllAndClear< RenderParams >();
            }
            this.m_listNonMovableItems = null;

            base.Dispose( disposing );
        }

        #endregion // Public / internal methods

        #region Internal methods

        /// <summary>
        /// constructor
        /// </summary>
        private void m_constructor()
        {
            m_listItems = new List< ItemData >(50);
            m_listNonMovableItems = new List< RenderParams >(0);
            m_dicSeriesPoints = new Dictionary< SeriesBaseXY, PointFloat[] >( 20 );
        }

        [Description( "Set subnode owners." )]
        internal override bool SetSubNodeOwners( IChartNodeInt owner )
        {
            bool bResult;

            bResult = base.SetSubNodeOwners( owner );

            // If the node reaches this point without m_listItems, all three collections are
            // created now, so later calls find them.
            if( m_listItems == null )
            {
                m_constructor();
            }

            return bResult;
        }

        /// <summary>
        /// Clears the movable items, disposing their render parameters, and the cached series
        /// points, but keeps the fixed items. Because the count is zeroed first, the m_ResetItems
        /// calls here and inside Reset visit no items; they only clear the series-point cache, and
        /// only when form locations are off.
        /// </summary>
        internal void DeleteListItemsNonTextExcluded()
        {
            lock( m_listItems )
            {
                m_OnDisposeItemsNonTextExcluded();
                m_iCountListItems = 0;
                m_dicSeriesPoints.Clear();

                m_ResetItems( true );

                m_bRecalculate = true;
                Reset();
            }
        }

        /// <summary>
        /// Like DeleteListItemsNonTextExcluded, but also disposes and removes every fixed item, and
        /// it doesn't call Reset.
        /// </summary>
        internal void DeleteListItems()
        {
            lock( m_listItems )
            {
                m_OnDisposeItemsNonTextExcluded();
                
                m_listNonMovableItems.DisposeAllAndClear();
                m_iCountListItems = 0;
                m_dicSeriesPoints.Clear();

                m_ResetItems( false );

                m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Disposes each movable item's render parameters, skipping null ones, then empties the
        /// list. Callers reset m_iCountListItems themselves.
        /// </summary>
        private void m_OnDisposeItemsNonTextExcluded()
        {
            foreach( var item in m_listItems )
            {
                if( item.m_renderParams != null )
                {
                    item.m_renderParams.Dispose();
                }
            }
            m_listItems.Clear();
        }

        /// <summary>
        /// Disposes and removes every fixed item and zeroes their count; movable items are
        /// untouched.
        /// </summary>
        internal void DeleteNonMovableListItems()
        {
            m_listNonMovableItems.DisposeAllAndClear();
            m_iCountNonMovableItems = 0;
        }

        /// <summary>
        /// Adds a movable item or refreshes an existing one. Two items match when the new item's
        /// m_item1 is non-null and equal by == to a stored one. A match only copies m_po of the new
        /// render parameters into the stored item and leaves m_bRecalculate alone, so adding an
        /// item again for the same m_item1 doesn't force a new search.
        /// </summary>
        internal void AddItem( ItemData data )
        {
            lock( m_listItems )
            {
                int indexOf = -1;

                for( int index = 0; index < m_iCountListItems; index++ )
                {
                    // An item whose m_item1 is null never matches, so each such add appends a new
                    // entry.
                    if( ( data.m_renderParams.m_item1 != null )
                        &&
                        ( data.m_renderParams.m_item1 == m_listItems[ index ].m_renderParams.m_item1 ) )
                    {
                        indexOf = index;
                        break;
                    }
                }

                if( indexOf < 0 )
                {
                    m_listItems.Add( data );
                    m_iCountListItems++;
                    m_bRecalculate = true;
                }
                else
                {
                    m_listItems[ indexOf ].m_renderParams.m_po = data.m_renderParams.m_po;
                }
            }
        }

        /// <summary>
        /// Fixed items are appended without a duplicate check, so adding the same render parameters
        /// twice lists them twice.
        /// </summary>
        internal void AddItem( RenderParams data )
        {
            m_listNonMovableItems.Add( data );
            m_iCountNonMovableItems++;
        }

        internal void AddItem( List< RenderParams > data )
        {
            // A null or empty list changes nothing.
            if( (data != null) && (0 < data.Count) )
            {
                m_listNonMovableItems.AddRange( data );
                m_iCountNonMovableItems += data.Count;
            }
        }

        // Called when PointLineSeries data gets changed.
        internal void onXYSeriesDataChanged( PointLineSeriesBase series )
        {
            // Recomputes the series' screen points and replaces its entry in the shared cache. If
            // no points can be computed, the old entry stays. Unlike the LineCollection overload,
            // this one doesn't set m_bRecalculate.
            PointFloat[] points;

            points = m_findPoints( series );

            if( points == null )
            {
                // No series point data can be used as bg.

                return;
            }
            
            // Update points
            if( m_dicSeriesPoints.ContainsKey( series ) )
            {
                // Removing first and then adding replaces the entry; Dictionary.Add alone throws
                // on an existing key.
                m_dicSeriesPoints.Remove( series );
            }
            m_dicSeriesPoints.Add( series, points );
        }

        // Called when LineCollection data gets changed.
        internal void onXYSeriesDataChanged( LineCollection series )
        {
            // Same cache update as the point-line overload, but it also marks the layout dirty, so
            // the next CalculateLocations searches again.
            PointFloat[] points;

            points = m_findPoints( series );

            if( points == null )
            {
                // No series point data can be used as bg.

                return;
            }
            
            // Update points
            if( m_dicSeriesPoints.ContainsKey( series ) )
            {
                m_dicSeriesPoints.Remove( series );
            }
            m_dicSeriesPoints.Add( series, points );
            m_bRecalculate = true;
        }

        // Called when BarSeries data gets changed.
        internal void onXYSeriesDataChanged( BlockSeriesBase series )
        {
            // Same cache update for block series; like the point-line overload, it requests no
            // recalculation.
            PointFloat[] points;

            points = m_findPoints( series );

            if( points == null )
            {
                // No series point data can be used as bg.

                return;
            }
            
            // Update points
            if( m_dicSeriesPoints.ContainsKey( series ) )
            {
                m_dicSeriesPoints.Remove( series );
            }
            m_dicSeriesPoints.Add( series, points );
        }

        /// <summary>
        /// Entry point of the placement pipeline; it returns without work when there is no chart or
        /// XY view. Under the m_listItems lock it decides whether a new search is needed,
        /// optionally rebuilds, sorts and picks candidates, moves overlapping items, and finally
        /// records the current destination.
        /// </summary>
        public void CalculateLocations()
		{
			if( ( m_chart == null ) || ( m_chart.m_viewXY == null ) )
			{
				return;
			}

            lock( m_listItems )
            {
                // Leaving ANNOTATIONGFX for another destination forces a recalculation; |= keeps a
                // flag that is already set.
                m_bRecalculate |= ( ( ( m_prevGDIDestination == GDIDestination.ANNOTATIONGFX ) && ( m_chart.m_destinationGDI != GDIDestination.ANNOTATIONGFX ) ) );

                if( m_listItems != null )
                {
                    int countInvalid = 0;

                    // Counts items that have neither screen nor axis-value candidates; if every
                    // item lacks both, the search must run. With zero items countInvalid is 0 and
                    // equals the count, so the flag is set, but the work block below then only
                    // clears it again.
                    for( int index = 0; index < m_iCountListItems; index++ )
                    {
                        if( m_listItems[ index ].m_points == null && m_listItems[ index ].m_pointLocations == null )
                        {
                            countInvalid++;
                        }
                    }

                    if( countInvalid == m_iCountListItems )
                    {
                        m_bRecalculate = true;
                    }
                }

                if( m_bRecalculate )
                {

                    if( ( m_listItems != null ) && ( 0 < m_iCountListItems ) )
                    {
                        // Must trigger recalculation of title locations if view is changed or first time.
                        bool bVisibilityTest = ( m_bXAxisScrolling )
                        || ( ( m_prevGDIDestination == GDIDestination.ANNOTATIONGFX ) && ( m_chart.m_destinationGDI != GDIDestination.ANNOTATIONGFX ) );

                        // Check if need to recalculate title positions.
                        if( false == bVisibilityTest )
                        {
                            // Otherwise any item that can't keep a valid place makes the rebuild
                            // run. m_IsUserPositioned has side effects: for an item that passes,
                            // it moves m_renderLocation to the first renderable candidate and
                            // records that candidate's index.
                            for( int index = 0; index < m_iCountListItems; index++ )
                            {
                                bool bTest = m_IsUserPositioned( m_listItems[ index ] );

                                if( bTest == false )
                                {
                                    bVisibilityTest = true;
                                }
                            }
                        }

                        if( bVisibilityTest )
                        {
                            // Rebuild: old candidates are cleared, only when form locations are
                            // off, and new ones are gathered and filtered per item.
                            m_ResetItems( false );
                            m_InitializeFirstLocations();
                        }

                        // Max distance search. Must be before crossing point search.
                        if( bVisibilityTest && m_bCalculateMaxDistance )
                        {
                            // The sort runs before the step that puts each item on candidate 0,
                            // because that pick relies on the sorted order.
                            m_OnSetLocationWithMaxDistanceFromAll();
                        }

                        if( bVisibilityTest )
                        {
                            // Puts every item that has candidates on its candidate 0.
                            m_InitializeFirstLocationsOnCrossingPoints();
                        }


                        // Move overlapping locators to their first free location.
                        List< ItemData > listOverlappingLocator = m_FindOverlappingLocators();
                        // Each pass either removes the item at index2, because it found a free
                        // candidate, or moves on, so the loop ends after at most as many passes as
                        // the list had items. Items placed earlier change what later items see,
                        // since overlap is judged on current locations.
                        int index2 = 0;
                        while( ( 0 < listOverlappingLocator.Count ) && ( index2 < listOverlappingLocator.Count ) )
                        {
                            if( m_FindNonOverlappingLocation( listOverlappingLocator[ index2 ] ) )
                            {
                                listOverlappingLocator.RemoveAt( index2 );
                            }
                            else
                            {
                                index2++;
                            }
                        }
                    }

                    // Cleared even when there were no items to place.
                    m_bRecalculate = false;
                }

                // Stored after every call, including calls that did no placement work.
                m_prevGDIDestination = m_chart.m_destinationGDI;
            }
        }

        /// <summary>
        /// Clears the calculated locations of all items and requests a new search. While form
        /// locations are used the clearing is skipped, and only the flag is set.
        /// </summary>
        public void Reset()
        {
            m_ResetItems( true );
            m_bRecalculate = true;
        }

        /// <summary>
        /// Recomputes one item's candidates from its series geometry outside the full pipeline;
        /// SeriesTitleChange calls it when a title's text or alignment changes.
        /// </summary>
        internal void ResetLocator( ItemData item )
        {
            m_OnSetLocationFromCandidates( item );
        }

        // Clears the calculated locations of all items, unless form locations are used.
        private void m_ResetItems( bool bResetAll )
        {
            // With form locations in use nothing is cleared, so stored places and the series-point
            // cache survive.
            if( m_bUseSeriesTitleLocationsFromForm )
            {
                return;
            }

            // The cached series points are dropped as well; the next candidate search refills
            // them.
            m_dicSeriesPoints.Clear();

            for( int index = 0; index < m_iCountListItems; index++ )
            {
                ItemData item = m_listItems[ index ];

                if( bResetAll )
                {
                    // A full reset leaves it to the item's own ResetLocation.
                    item.ResetLocation();
                }
                else
                {
                    // Partial reset: the screen candidates are dropped under the item's lock and
                    // the chosen index is cleared. The axis-value location becomes NaN only for
                    // series or polygon titles that aren't locked, so a locked title keeps its
                    // stored place.
                    lock( item )
                    {
                        item.m_points = null;
                    }

                    item.m_iLatestValidIndex = -1;

                    TitleBase title = item.m_renderParams.m_item2 as TitleBase;
                    if( title is SeriesTitle )
                    {
                        if( ( title as SeriesTitle ).m_bLockAutoPosition == false )
                        {
                            item.m_valueLocation = new PointDouble2D( Double.NaN, Double.NaN );
                        }
                    }
                    else if( ( title is PolygonSeriesTitle ) && ( ( title as PolygonSeriesTitle ).m_bLockAutoPosition == false ) )
                    {
                        item.m_valueLocation = new PointDouble2D( Double.NaN, Double.NaN );
                    }
                }
            }
        }

        // Orders the candidates of each item by their distance to the other items.
        private void m_OnSetLocationWithMaxDistanceFromAll()
        {
            // The sort is skipped when form locations are used on the annotation destination
            // during GDI rendering and item 0 already has an axis-value X, so existing places are
            // kept. Callers get here only with at least one item, so reading item 0 stays in
            // range.
            if( m_bUseSeriesTitleLocationsFromForm && ( m_chart.m_destinationGDI == GDIDestination.ANNOTATIONGFX ) )
            {
                if( m_chart.m_bTriggerGDIRender || m_chart.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering )
                {
                    if( !Double.IsNaN( m_listItems[ 0 ].m_valueLocation.m_X ) )
                    {
                        return;
                    }
                }
            }

            // For each item, a greedy selection reorders its candidates. In each pass the
            // remaining candidate with the smallest squared distance to any candidate point of any
            // other item is written at the back of the new array and unlinked. The one left at the
            // end fills slot 0, so slot 0 holds the candidate that was never the closest in any
            // pass.
            for( int index = 0; index < m_iCountListItems; index++ )
            {
                var item = m_listItems[ index ];

                lock( item )
                {
                    if( item.m_points != null && item.m_points.Length > 0 )
                    {
                        var points = item.m_points;
                        var pointLocations = item.m_pointLocations;

                        int num = points.Length;

                        PointFloat[] newPoints = new PointFloat[ num ];
                        PointDouble2D[] newPointLocations = new PointDouble2D[ num ];

                        // listNext and listPrevious form a circular doubly linked list over the
                        // candidate indices. A candidate can then be removed in constant time, and
                        // a walk from indexRepresentative visits only the ones left. Example with
                        // 3 candidates: next is {1, 2, 0} and previous is {2, 0, 1}.
                        int[] listNext = new int[num];
                        int[] listPrevious = new int[num];

                        for( int i = 0; i < num; i++ )
                        {
                            listNext[ i ] = i + 1;
                            listPrevious[ i ] = i - 1;
                        }

                        listNext[ num - 1 ] = 0;
                        listPrevious[ 0 ] = num - 1;

                        // Despite its name, this holds the smallest squared distance found so far
                        // in the pass. It starts at Single.MaxValue so the first distance always
                        // wins.
                        float nMaxDistance = Single.MaxValue;

                        // pointsInserted counts down from num - 1 to 1. It is both the loop
                        // counter and the slot the chosen candidate is written to, so at pass k
                        // there are k + 1 candidates left.
                        int pointsInserted = num - 1;

                        int iIndex = -1;

                        int indexRepresentative = 0;

                        // distance to other titles
                        for( ; 0 < pointsInserted; pointsInserted-- )
                        {
                            nMaxDistance = Single.MaxValue;

                            for( int indexOtherLabels = 0; indexOtherLabels < m_iCountListItems; indexOtherLabels++ )
                            {
                                if( index != indexOtherLabels )
                                {
                                    var pointsOtherTitle = m_listItems[ indexOtherLabels ].m_points;
                                    if( pointsOtherTitle != null )
                                    {
                                        foreach( PointFloat item1 in pointsOtherTitle )
                                        {
                                            float t1 = item1.X;
                                            float t2 = item1.Y;

                                            int start = indexRepresentative;

                                            // Walks the ring once, from indexRepresentative back
                                            // to itself, comparing every remaining candidate with
                                            // this point of the other item.
                                            do
                                            {
                                                PointFloat prevPoint = points[ indexRepresentative ];
                                                float t4 = t1 - prevPoint.X;
                                                float t5 = t2 - prevPoint.Y;
                                                float nDist = ( t4 * t4 ) + ( t5 * t5 );

                                                if( nDist < nMaxDistance )
                                                {
                                                    iIndex = indexRepresentative;
                                                    nMaxDistance = nDist;
                                                }

                                                indexRepresentative = listNext[ indexRepresentative ];
                                            } while( indexRepresentative != start );
                                        }
                                    }
                                }
                            }

                            // -1 here means no other item offered candidate points, so nothing was
                            // picked. The loop stops, and if this happens in the first pass the
                            // item's arrays are left as they were.
                            if( -1 == iIndex )
                            {
                                // This can happen if all series are non-movable.
                                break;
                            }

                            newPoints[ pointsInserted ] = points[ iIndex ];

                            newPointLocations[ pointsInserted ] = pointLocations[ iIndex ];

                            // Remove point
                            if( 1 < pointsInserted )
                            {
                                // Unlinking happens only while more than two candidates remain.
                                // With two left, stepping from the chosen one to its next lands on
                                // the other, and that one becomes slot 0.
                                int nextPoint = listNext[ iIndex ];
                                int prevPoint = listPrevious[ iIndex ];
                                listNext[ prevPoint ] = nextPoint;
                                listPrevious[ nextPoint ] = prevPoint;
                            }
                            // The next pass starts its walks from the neighbour of the removed
                            // candidate, which is still in the ring.
                            indexRepresentative = listNext[ iIndex ];
                        }

                        if( -1 != iIndex )
                        {
                            // Example with candidates A, B and C: if pass one picks B as closest,
                            // B goes to slot 2; if pass two picks A, A goes to slot 1, and C, the
                            // one left, goes to slot 0.
                            newPoints[ 0 ] = points[ indexRepresentative ];
                            newPointLocations[ 0 ] = pointLocations[ indexRepresentative ];

                            // Both arrays are replaced together, so screen points and axis values
                            // keep the same order.
                            m_listItems[ index ].m_points = newPoints;
                            m_listItems[ index ].m_pointLocations = newPointLocations;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the item's axis-value candidates in order and stops at the first one where the
        /// item overlaps no other item; on success it records that index and returns true. If every
        /// candidate overlaps, it falls back to candidate 0 and returns false. An item without
        /// candidates is left alone and gives false.
        /// </summary>
        private bool m_FindNonOverlappingLocation( ItemData item )
        {
            if( ( item.m_pointLocations != null ) && ( item.m_pointLocations.Length != 0 ) )
            {
                int iCount = item.m_pointLocations.Length;

                for( int iIndex = 0; iIndex < iCount; iIndex++ )
                {
                    item.m_renderLocation = item.m_pointLocations[ iIndex ];

                    if( !m_IsOverlapping( item ) )
                    {
                        item.m_iLatestValidIndex = iIndex;

                        return true;
                    }
                }

                item.m_iLatestValidIndex = 0;

                item.m_renderLocation = item.m_pointLocations[ 0 ];
            }

            return false;
        }

        // Check if current item is overlapping another.
        private bool m_IsOverlapping( ItemData titleToBeCompared )
        {
            // The comparison through object is by identity, so the item itself is skipped whatever
            // == does for ItemData; the overlap rule itself lives in ItemData.IsOverlapping.
            for( int i = 0; i < m_iCountListItems; i++ )
            {
                ItemData titleToRef = m_listItems[ i ];

                if( ( (object)titleToBeCompared != (object)titleToRef ) && titleToBeCompared.IsOverlapping( titleToRef ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks every ordered pair, so n items cost n * (n - 1) IsOverlapping calls. Both members
        /// of an overlapping pair are added, each only once, in order of first appearance. Example:
        /// if only items 0 and 2 overlap, the result is [item 0, item 2].
        /// </summary>
        private List< ItemData > m_FindOverlappingLocators()
        {
            List< ItemData > result = new List< ItemData >( m_iCountListItems );
            for( int i = 0; i < m_iCountListItems; i++ )
            {
                ItemData titleToBeCompared = m_listItems[ i ];
                for( int j = 0; j < m_iCountListItems; j++ )
                {
                    if( ( i != j ) && ( titleToBeCompared.IsOverlapping( m_listItems[ j ] ) ) )
                    {
                        if( result.IndexOf( titleToBeCompared ) < 0 )
                        {
                            result.Add( titleToBeCompared );
                        }
                        if( result.IndexOf( m_listItems[ j ] ) < 0 )
                        {
                            result.Add( m_listItems[ j ] );
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Puts each item that has both candidate arrays on candidate 0, which after the
        /// max-distance sort is the one that outlasted the others. Items without candidates keep
        /// their current location.
        /// </summary>
        private void m_InitializeFirstLocationsOnCrossingPoints()
        {
            for( int i = 0; i < m_iCountListItems; i++ )
            {
                var item = m_listItems[ i ];

                lock( item )
                {
                    if( ( item.m_points != null ) && ( item.m_pointLocations != null ) && ( item.m_pointLocations.Length != 0 ) )
                    {
                        item.m_renderLocation = item.m_pointLocations[ 0 ];
                    }
                }
            }
        }

        // Searches the location candidates of all items.
        private void m_InitializeFirstLocations()
        {
            // First pass: fresh candidates for every item that can't keep a valid place.
            for( int index = 0; index < m_iCountListItems; index++ )
            {
                ItemData item = m_listItems[ index ];

                if( m_IsUserPositioned( item ) == false )
                {
                    m_OnSetLocationFromCandidates( item );
                }
            }

            // Stays true only if every item has a series or polygon title locked by the user with
            // a stored X value. In that case the crossing filter and the rebuild of axis values
            // below are skipped.
            bool bAllLocked = true;

            List< PointFloat > crossingPoints = new List< PointFloat >( 50 );

            for( int index = 0; index < m_iCountListItems; index++ )
            {
                ItemData item = m_listItems[ index ];

                // An item whose m_item1 is not an XY series is never treated as locked here.
                SeriesBaseXY series = item.m_renderParams.m_item1 as SeriesBaseXY;
                if( series != null )
                {
                    if( series is PointLineSeriesBase )
                    {
                        var title = ( series as PointLineSeriesBase ).m_title;
                        if( ( title != null ) && title.m_bAutoPlacement && title.m_bLockAutoPosition && ( title.m_locatorItem != null ) && !Double.IsNaN( title.m_locatorItem.m_valueLocation.m_X ) )
                        {
                            // Location locked by the user.
                            continue;
                        }
                    }
                    else if( series is PolygonSeries )
                    {
                        var title = ( series as PolygonSeries ).m_title;
                        if( ( title != null ) && title.m_bAutoPlacement && title.m_bLockAutoPosition && ( title.m_locatorItem != null ) && !Double.IsNaN( title.m_locatorItem.m_valueLocation.m_X ) )
                        {
                            // Location locked by the user.
                            continue;
                        }
                    }
                }

                bAllLocked = false;

                // Locks are taken list first, then item, the same order CalculateLocations uses;
                // CalculateLocations already holds the list lock. Monitor locks are re-entrant, so
                // taking the list lock again on the same thread doesn't block.
                lock( m_listItems )
                {
                    lock( item )
                    {
                        // For each cached series, this item's candidates that lie outside the
                        // graph or over that series' data are dropped, if the check is enabled and
                        // the item has more than one candidate. Then crossings between this series
                        // and every other cached series are collected.
                        foreach( KeyValuePair< SeriesBaseXY, PointFloat[] > seriesPoints in m_dicSeriesPoints )
                        {
                            if( m_bCheckSeriesDataOverlapping && ( item.m_points != null ) && ( 1 < item.m_points.Length ) )
                            {
                                m_RemoveCandidatesOverlappingSeries( seriesPoints.Key, item, seriesPoints.Value );
                            }

                            if( m_bSearchCrossingPoint )
                            {
                                foreach( KeyValuePair< SeriesBaseXY, PointFloat[] > otherPoints in m_dicSeriesPoints )
                                {
                                    // The crossing search repeats for each unlocked item and for
                                    // both orders of each series pair; IndexOf keeps a single copy
                                    // of each crossing point.
                                    if( (object)seriesPoints.Key != (object)otherPoints.Key )
                                    {
                                        foreach( PointFloat crossing in m_FindCrossingPoints( seriesPoints.Value, otherPoints.Value ) )
                                        {
                                            PointFloat point = new PointFloat( crossing.X, crossing.Y );
                                            if( crossingPoints.IndexOf( point ) < 0 )
                                            {
                                                crossingPoints.Add( point );
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if( bAllLocked )
            {
                return;
            }

            // The crossing points are shared by all items: each item drops the candidates within
            // two title sizes of any crossing.
            if( m_bSearchCrossingPoint && ( 0 < crossingPoints.Count ) )
            {
                for( int index = 0; index < m_iCountListItems; index++ )
                {
                    ItemData item = m_listItems[ index ];

                    lock( item )
                    {
                        m_FilterCandidatesByCrossingPoints( crossingPoints, item );

                        // The filter never empties a non-empty array, so this reset fires only for
                        // an item whose candidate array was already empty.
                        if( ( item.m_points != null ) && ( item.m_points.Length < 1 ) )
                        {
                            item.ResetLocation();
                        }
                    }
                }
            }

            // Overlap removal and crossing filtering replace m_points, so the axis-value array of
            // every item is rebuilt from them and the two arrays line up index by index again.
            for( int index = 0; index < m_iCountListItems; index++ )
            {
                m_UpdatePointLocations( m_listItems[ index ] );
            }
        }

        /// <summary>
        /// Builds one item's candidates from scratch: reset, screen points from the geometry of its
        /// m_item1, thinning to about MaxLocationCandidates, removal of those hitting fixed items,
        /// then storage with derived axis values. The type checks run in order, so a type matching
        /// several checks takes the first branch.
        /// </summary>
        private void m_OnSetLocationFromCandidates( ItemData data )
        {
            data.ResetLocation();

            List< PointFloat > pointList = null;

            // See that point type is right.
            if( data.m_renderParams.m_item1 is PointLineSeries )
            {
                // These four branches all cast to PointLineSeriesBase and share one overload.
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as PointLineSeriesBase );
            }
            else if( data.m_renderParams.m_item1 is FreeformPointLineSeries )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as PointLineSeriesBase );
            }
            else if( data.m_renderParams.m_item1 is HighLowSeriesBase )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as PointLineSeriesBase );
            }
            else if( data.m_renderParams.m_item1 is SampleDataSeries )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as PointLineSeriesBase );
            }
            else if( data.m_renderParams.m_item1 is BarSeries )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as BarSeries );
            }
            else if( data.m_renderParams.m_item1 is PolygonSeries )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as PolygonSeries );
            }
            else if( data.m_renderParams.m_item1 is ConstantLine )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as ConstantLine );
            }
            else if( data.m_renderParams.m_item1 is Band )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as Band );
            }
            else if( data.m_renderParams.m_item1 is LineCollection )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as LineCollection );
            }
            else if( data.m_renderParams.m_item1 is BlockSeriesBase )
            {
                pointList = m_SeriesData_onCrossingPoints( data, data.m_renderParams.m_item1 as BlockSeriesBase );
            }

            // Unknown item types and series without computable points end here, with the item
            // reset and left without candidates.
            if( pointList == null )
            {
                // No location found.
                return;
            }

            int count = pointList.Count;
            // Thinning keeps every skip-th point, where skip is count / max rounded down. Example:
            // 130 candidates with a limit of 50 give skip 2 and keep 65; 99 candidates give skip 1
            // and keep all 99, so the limit is only approximate.
            if( m_uMaxLocationCandidates < count )
            {
                int maxCount = (int)m_uMaxLocationCandidates;
                int skip = count / maxCount;
                if( skip < 1 )
                {
                    skip = 1;
                }

                List< PointFloat > list = new List< PointFloat >( maxCount );
                for( int index = 0; index < count; index += skip )
                {
                    list.Add( pointList[ index ] );
                }
                pointList = list;
            }

            float width = data.m_renderParams.m_size.Width;
            float height = data.m_renderParams.m_size.Height;

            // Adjust for non-movables.
            count = pointList.Count;
            if( (0 < count) && ( 0 < m_listNonMovableItems.Count ) )
            {
                // The first thinned candidate is saved before any removal, so an item blocked
                // everywhere still gets one location.
                PointFloat fallback = new PointFloat( pointList[ 0 ].X, pointList[ 0 ].Y );

                for( int i = 0; i < count; i++ )
                {
                    // Title box centred on the candidate, with each value truncated to whole
                    // pixels.
                    RectangleRD rectangle = new RectangleRD
                    (
                        (int)( pointList[ i ].X - width / 2f ),
                        (int)( pointList[ i ].Y - height / 2f ),
                        (int)width,
                        (int)height
                    );

                    // Now check if locator is over a non-movable element.
                    for( int j = 0; j < m_listNonMovableItems.Count; j++ )
                    {
                        m_OnDrawCalculateTitle( m_listNonMovableItems[ j ] );
                        // One hit on any fixed item removes the candidate. i and count step back
                        // so that the next candidate, which has shifted into slot i, isn't
                        // skipped.
                        if( m_IsCrossing( rectangle, m_listNonMovableItems[ j ] ) )
                        {
                            // Collision. Just remove.
                            pointList.RemoveAt( i );
                            i--;
                            count--;
                            break;
                        }
                    }
                }

                // If all locators intersect with a non movable, replace location to first point
                if( count == 0 )
                {
                    pointList.Add( fallback );
                }
            }

            // The array is swapped under the item's lock, which readers such as m_IsUserPositioned
            // and m_DrawLabels also take.
            lock( data )
            {
                data.m_points = pointList.ToArray();
            }

            // Axis values are derived at once, so both arrays match.
            m_UpdatePointLocations( data );
        }

        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, BlockSeriesBase series )
        {
            // Block series: screen points come from the data within the X axis range and are then
            // searched like point-line data.
            return m_SearchCandidatesAlongPoints( data, series, m_findPoints( series ) );
        }

        // Converts the candidate coordinates of the item to axis values.
        internal void m_UpdatePointLocations( ItemData data )
        {
            // m_pointLocations is cleared first, so an item left without points or without axes
            // ends with no axis-value candidates. Each screen point is turned back into axis
            // values: X through CoordToValue on the truncated pixel, and Y through
            // CoordToValueInternal with the graph segment top and height read once.
            if( ( m_owner != null ) && ( data != null ) )
            {
                data.m_pointLocations = null;

                lock( data )
                {
                    if( data.m_points == null )
                    {
                        return;
                    }

                    AxisY axisY = data.m_axisY;
                    AxisX axisX = data.m_axisX;

                    if( ( axisY == null ) || ( axisX == null ) )
                    {
                        // Missing axes are resolved once; if they are still missing, the method
                        // gives up.
                        data.ResolveAxes();
                        axisY = data.m_axisY;
                        axisX = data.m_axisX;
                    }

                    if( ( axisY == null ) || ( axisX == null ) )
                    {
                        return;
                    }

                    PointFloat[] points = data.m_points;
                    int count = points.Length;
                    PointDouble2D[] locations = new PointDouble2D[ count ];
                    double valueX;
                    float graphTop, graphHeight;

                    axisY.GetGraphSegmentTopAndHeight( out graphTop, out graphHeight );

                    for( int index = 0; index < count; index++ )
                    {
                        PointFloat point = points[ index ];
                        axisX.CoordToValue( (int)point.X, out valueX, false, true );
                        locations[ index ].m_X = valueX;
                        locations[ index ].m_Y = axisY.CoordToValueInternal( point.Y, graphTop, graphHeight );
                    }

                    data.m_pointLocations = locations;
                }
            }
        }

        // Check if the rectangle crosses a non-movable item.
        private bool m_IsCrossing( RectangleRD rect, RenderParams item )
        {
            // Any angle that isn't a multiple of 360 degrees takes the rotated path; 0, 360 and
            // -720 use the plain bounds test below.
            if( item.m_dAngle % 360d != 0d )
            {
                TitleBase title = item.m_item2 as TitleBase;
                if( title == null )
                {
                    return false;
                }

                // The fixed title's drawn rectangle is rotated about its centre: each corner
                // offset is rotated by the angle in radians and then moved back by the centre.
                RectangleRD bounds = title.m_rectDraw;
                float centerX = ( bounds.Left + bounds.Right ) / 2f;
                float centerY = ( bounds.Top + bounds.Bottom ) / 2f;
                float halfWidth = bounds.Width / 2f;
                float halfHeight = bounds.Height / 2f;
                double angle = MathRoutines.DegreesAsRadians( item.m_dAngle );

                PointFloat rotated = MathRoutines.RotatePoint( new PointFloat( -halfWidth, -halfHeight ), angle );
                PointFloat corner1 = new PointFloat( rotated.X + centerX, rotated.Y + centerY );
                rotated = MathRoutines.RotatePoint( new PointFloat( -halfWidth, halfHeight ), angle );
                PointFloat corner2 = new PointFloat( rotated.X + centerX, rotated.Y + centerY );
                rotated = MathRoutines.RotatePoint( new PointFloat( halfWidth, -halfHeight ), angle );
                PointFloat corner3 = new PointFloat( rotated.X + centerX, rotated.Y + centerY );
                rotated = MathRoutines.RotatePoint( new PointFloat( halfWidth, halfHeight ), angle );
                PointFloat corner4 = new PointFloat( rotated.X + centerX, rotated.Y + centerY );

                PointFloat topLeft = new PointFloat( rect.Left, rect.Top );
                PointFloat topRight = new PointFloat( rect.Right, rect.Top );
                PointFloat bottomLeft = new PointFloat( rect.Left, rect.Bottom );
                PointFloat bottomRight = new PointFloat( rect.Right, rect.Bottom );

                // Edges as point pairs.
                PointFloat[] rectEdges = new PointFloat[] { topLeft, topRight, topLeft, bottomLeft, bottomLeft, bottomRight, topRight, bottomRight };
                // Both arrays hold four edges as consecutive point pairs. For the title these are
                // the top (corners 1 and 3), left (1 and 2), right (3 and 4) and bottom (2 and 4)
                // edges of the rotated box.
                PointFloat[] titleEdges = new PointFloat[] { corner1, corner3, corner1, corner2, corner3, corner4, corner2, corner4 };

                PointFloat cross;
                // Sixteen edge pairs are tested, and the first crossing SegmentCross reports ends
                // the search with true.
                for( int indexRect = 0; indexRect < rectEdges.Length; indexRect += 2 )
                {
                    for( int indexTitle = 0; indexTitle < titleEdges.Length; indexTitle += 2 )
                    {
                        if( MathRoutines.SegmentCross( rectEdges[ indexRect ], rectEdges[ indexRect + 1 ], titleEdges[ indexTitle ], titleEdges[ indexTitle + 1 ], out cross ) )
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            // Unrotated case: the candidate box is tested against the title's paint bounds. A
            // fixed item without m_item2 never blocks.
            if( ( item.m_item2 != null ) && rect.IntersectsWith( ( item.m_item2 as TitleBase ).m_paintBounds ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills one rectangle of the item's size at each screen candidate in the given colour,
        /// through the overlay renderer when there is one and through m_rd otherwise. Each
        /// temporary graphics object is disposed right after its fill.
        /// </summary>
        private void m_SetItemColor( ItemData data, ColorRD color )
        {
            lock( data )
            {
                for( int index = 0; index < data.m_points.Length; index++ )
                {
                    float width = data.m_renderParams.m_size.Width;
                    float height = data.m_renderParams.m_size.Height;
                    
                    RectangleRD rect = new RectangleRD
                        (
                            data.m_points[ index ].X - width / 2f,
                            data.m_points[ index ].Y - height / 2f,
                            width,
                            height
                        );

                    if( m_chart.m_overlayRenderer != null )
                    {
                        RectangleObject renderedGraphicsObject = m_chart.m_overlayRenderer.CreateRectangle( rect, 0d, color, color, 0d );
                        m_chart.m_overlayRenderer.FillRectangle( renderedGraphicsObject, true );
                        GraphicsObjectDX.DisposeObject( renderedGraphicsObject );
                    }
                    else
                    {
                        GraphicsObjectDX brush = null;

                        m_chart.m_rd.CreateRectangle( rect, 0d, color, color, ref brush );

                        m_chart.m_rd.FillRectangle( brush );

                        GraphicsObjectDX.DisposeObject( brush );
                    }
                }
            }
        }

        // Removes the candidates that are close to the crossing points.
        private void m_FilterCandidatesByCrossingPoints( List< PointFloat > crossingPoints, ItemData data )
        {
            // Null or empty candidate arrays are left untouched.
            if( ( data.m_points == null ) || ( data.m_points.Length < 1 ) )
            {
                return;
            }

            List< PointFloat > candidates = new List< PointFloat >( data.m_points );
            int crossingCount = crossingPoints.Count;
            int candidateCount = candidates.Count;

            // Removing at indexCandidate and stepping back keeps the loop on the element that
            // moved into that slot. Candidates removed for one crossing are already gone when
            // later crossings are checked.
            for( int indexCrossing = 0; indexCrossing < crossingCount; indexCrossing++ )
            {
                for( int indexCandidate = 0; indexCandidate < candidateCount; indexCandidate++ )
                {
                    if( !m_IsAwayFromPoint( data, candidates[ indexCandidate ], crossingPoints[ indexCrossing ] ) )
                    {
                        candidates.RemoveAt( indexCandidate );
                        candidateCount--;
                        indexCandidate--;
                    }
                }
            }

            // If every candidate is near a crossing, the original array is kept rather than
            // leaving the item with none.
            if( 0 < candidates.Count )
            {
                data.m_points = candidates.ToArray();
            }
        }

        /// <summary>
        /// A candidate counts as near when the point lies inside a box reaching twice the title
        /// size to each side, edges included. Example: a 40 by 10 title at (100, 50) gives a box
        /// from x 20 to 180 and y 30 to 70, so a crossing at (170, 55) is near and one at (190, 50)
        /// is away.
        /// </summary>
        private bool m_IsAwayFromPoint( ItemData data, PointFloat candidate, PointFloat point )
        {
            float width = data.m_renderParams.m_size.Width;
            float height = data.m_renderParams.m_size.Height;

            if( ( candidate.X - 2f * width <= point.X ) && ( point.X <= candidate.X + 2f * width )
                &&
                ( candidate.Y - 2f * height <= point.Y ) && ( point.Y <= candidate.Y + 2f * height ) )
            {
                return false;
            }

            return true;
        }

        // Searches the crossing points of two polylines.
        private List< PointFloat > m_FindCrossingPoints( PointFloat[] points1, PointFloat[] points2 )
        {
            // Compares every segment of the first polyline with every segment of the second, so
            // polylines of n and m points cost up to (n - 1) * (m - 1) tests. Arrays with fewer
            // than two points have no segments and give an empty list.
            List< PointFloat > result = new List< PointFloat >( 50 );
            PointFloat cross = new PointFloat();
            int last1 = points1.Length - 1;
            int last2 = points2.Length - 1;

            for( int index1 = 0; index1 < last1; index1++ )
            {
                PointFloat a1 = new PointFloat( points1[ index1 ].X, points1[ index1 ].Y );
                PointFloat a2 = new PointFloat( points1[ index1 + 1 ].X, points1[ index1 + 1 ].Y );
                float ax1 = a1.X;
                float ay1 = a1.Y;
                float ax2 = a2.X;
                float ay2 = a2.Y;

                for( int index2 = 0; index2 < last2; index2++ )
                {
                    PointFloat b1 = new PointFloat( points2[ index2 ].X, points2[ index2 ].Y );
                    PointFloat b2 = new PointFloat( points2[ index2 + 1 ].X, points2[ index2 + 1 ].Y );
                    float bx1 = b1.X;
                    float by1 = b1.Y;
                    float bx2 = b2.X;
                    float by2 = b2.Y;

                    // Skip segments whose bounds don't meet.
                    if( !( ( ax1 < bx1 ) && ( ax1 < bx2 ) && ( ax2 < bx1 ) && ( ax2 < bx2 ) )
                        && !( ( ay1 < by1 ) && ( ay1 < by2 ) && ( ay2 < by1 ) && ( ay2 < by2 ) )
                        && !( ( bx1 < ax1 ) && ( bx2 < ax1 ) && ( bx1 < ax2 ) && ( bx2 < ax2 ) )
                        && !( ( by1 < ay1 ) && ( by2 < ay1 ) && ( by1 < ay2 ) && ( by2 < ay2 ) ) )
                    {
                        // Reached only when neither segment lies wholly left of, above, right of
                        // or below the other. The strict comparisons let boxes that only touch
                        // through to SegmentCross.
                        if( MathRoutines.SegmentCross( a1, a2, b1, b2, out cross ) )
                        {
                            PointFloat point = new PointFloat( cross.X, cross.Y );
                            // The same crossing point found through different segment pairs is
                            // kept only once.
                            if( result.IndexOf( point ) < 0 )
                            {
                                result.Add( point );
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Band candidates form a grid of centres inside the band, a quarter of the title size
        /// apart and at least half a title from each edge, so the title fits inside. The title size
        /// used is its axis-aligned box after rotation by the label angle reduced modulo 360.
        /// </summary>
        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, Band band )
        {
            double angle = MathRoutines.DegreesAsRadians( data.m_renderParams.m_dAngle % 360d );
            float width = data.m_renderParams.m_size.Width;
            float height = data.m_renderParams.m_size.Height;
            List< PointFloat > list = new List< PointFloat >( 100 );

            PointFloat[] corners = new PointFloat[]
            {
                MathRoutines.Rotate( new PointFloat( -width / 2f, -height / 2f ), angle ),
                MathRoutines.Rotate( new PointFloat( width / 2f, -height / 2f ), angle ),
                MathRoutines.Rotate( new PointFloat( width / 2f, height / 2f ), angle ),
                MathRoutines.Rotate( new PointFloat( -width / 2f, height / 2f ), angle )
            };

            // Bounding box of the four rotated corners; a 40 by 10 title at 90 degrees becomes 10
            // by 40.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;

            for( int index = 0; index < corners.Length; index++ )
            {
                if( corners[ index ].X > maxX )
                {
                    maxX = corners[ index ].X;
                }
                if( corners[ index ].X < minX )
                {
                    minX = corners[ index ].X;
                }
                if( corners[ index ].Y > maxY )
                {
                    maxY = corners[ index ].Y;
                }
                if( corners[ index ].Y < minY )
                {
                    minY = corners[ index ].Y;
                }
            }

            // Size of the rotated title.
            width = maxX - minX;
            height = maxY - minY;

            // The border width is subtracted from each side of the rectangles of an X-bound band;
            // the other branch doesn't inset by it.
            int borderWidth = (int)band.m_dBorderWidth;

            // An X-bound band is drawn as a set of primary and secondary rectangles, and each
            // non-empty one gets its own grid.
            if( band.m_enumBinding == AxisTypes.AxisX )
            {
                List< RectangleRD > rects = new List< RectangleRD >();
                rects.AddRange( band.m_listRects );
                rects.AddRange( band.m_listRectsSecondary );

                foreach( RectangleRD rect in rects )
                {
                    if( ( 0f < rect.Width ) && ( 0f < rect.Height ) )
                    {
                        int left = (int)rect.Left + borderWidth;
                        int top = (int)rect.Top + borderWidth;
                        int right = (int)rect.Right - borderWidth;
                        int bottom = (int)rect.Bottom - borderWidth;

                        // Example: a rectangle from x 0 to 100 with a title 20 wide gives x = 10,
                        // 15, ..., 85, sixteen columns. A rectangle narrower than the title gives
                        // none.
                        for( float x = left + width / 2f; x < right - width / 2f; x += width / 4f )
                        {
                            for( float y = top + height / 2f; y < bottom - height / 2f; y += height / 4f )
                            {
                                list.Add( new PointFloat( x, y ) );
                            }
                        }
                    }
                }
            }
            else if( ( 0f < band.m_rect.Width ) && ( 0f < band.m_rect.Height ) )
            {
                int left = (int)band.m_rect.Left;
                int top = (int)band.m_rect.Top;
                int right = (int)band.m_rect.Right;
                int bottom = (int)band.m_rect.Bottom;

                for( float x = left + width / 2f; x < right - width / 2f; x += width / 4f )
                {
                    for( float y = top + height / 2f; y < bottom - height / 2f; y += height / 4f )
                    {
                        list.Add( new PointFloat( x, y ) );
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Constant-line candidates sit in one row just above the line's drawn rectangle and one
        /// just below it, one title width apart across the graph. A row is used only if the title
        /// stays between the margins. All arithmetic here is in whole pixels, so odd title sizes
        /// lose half a pixel.
        /// </summary>
        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, ConstantLine line )
        {
            List< PointFloat > list = new List< PointFloat >( 50 );
            RectangleRD bounds = line.m_rectDraw;
            int width = (int)data.m_renderParams.m_size.Width;
            int height = (int)data.m_renderParams.m_size.Height;

            int right = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width / 2;
            int top = m_chart.m_viewXY.m_iMarginTop + height;
            int bottom = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height;

            // Above is allowed when the line's top lies between the top margin plus one title
            // height and the bottom margin. Below is allowed when its bottom lies between the top
            // margin and the bottom margin minus one title height. Example: with a top margin of
            // 20 and a title 10 high, above needs a line top greater than 30.
            bool bAbove = ( top < bounds.Top ) && ( bounds.Top < bottom + height );
            bool bBelow = ( top - height < bounds.Bottom ) && ( bounds.Bottom < bottom );

            // yAbove centres the title half a height above the line's top; yBelow centres it half
            // a height below the line's bottom.
            int yAbove = (int)bounds.Top - height / 2;
            int yBelow = (int)bounds.Bottom + height / 2;

            if( bAbove )
            {
                for( int x = m_chart.m_viewXY.m_iMarginLeft + width / 2; x < right; x += width )
                {
                    list.Add( new PointFloat( x, yAbove ) );
                }
            }

            if( bBelow )
            {
                for( int x = m_chart.m_viewXY.m_iMarginLeft + width / 2; x < right; x += width )
                {
                    list.Add( new PointFloat( x, yBelow ) );
                }
            }

            return list;
        }

        /// <summary>
        /// Polygon candidates come from a grid over each bounding rectangle of the polygon, clipped
        /// to the graph rectangle and stepped by one title size. A grid position is accepted only
        /// when all four corners of the title box with its top-left at (x, y) test inside the
        /// polygon; the stored candidate is that box's centre.
        /// </summary>
        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, PolygonSeries series )
        {
            List< PointFloat > list = new List< PointFloat >( (int)m_uMaxLocationCandidates );
            float width = data.m_renderParams.m_size.Width;
            float height = data.m_renderParams.m_size.Height;
            float left = m_chart.m_viewXY.m_iMarginLeft;
            float right = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width;
            float top = m_chart.m_viewXY.m_iMarginTop;
            float bottom = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height;
            PointFloat corner = new PointFloat();
            RectangleRD graphRect = series.m_axisX.m_segment.m_graphRect;

            foreach( RectangleRD rect in series.m_listBoundingRects )
            {
                rect.ClipTo( graphRect );

                // Rectangles less than one pixel wide or high are ignored.
                if( !( rect.Width < 1f ) && !( rect.Height < 1f ) )
                {
                    for( float x = rect.Left + width / 2f; x < rect.Right - width; x += width )
                    {
                        // The box must also start within the margins, with right and bottom
                        // already reduced by one title size.
                        if( !( x < left ) && !( right < x ) )
                        {
                            for( float y = rect.Top + height / 2f; y < rect.Bottom - height; y += height )
                            {
                                if( !( y < top ) && !( bottom < y ) )
                                {
                                    // All corners of the title must be inside the polygon.
                                    corner.X = x;
                                    corner.Y = y;
                                    // Corners are tested top-left, top-right, bottom-right,
                                    // bottom-left, and testing stops at the first corner outside
                                    // the polygon.
                                    if( MathRoutines.IsPointInsidePolygon( corner, series.m_polygonPoints ) )
                                    {
                                        corner.X = x + width;
                                        if( MathRoutines.IsPointInsidePolygon( corner, series.m_polygonPoints ) )
                                        {
                                            corner.Y = y + height;
                                            if( MathRoutines.IsPointInsidePolygon( corner, series.m_polygonPoints ) )
                                            {
                                                corner.X = x;
                                                if( MathRoutines.IsPointInsidePolygon( corner, series.m_polygonPoints ) )
                                                {
                                                    list.Add( new PointFloat( x + width / 2f, y + height / 2f ) );
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Bar candidates run in a column at each bar's centre X, starting half a title below the
        /// bar's bottom edge and stepping up one title height until half a title above its top.
        /// Example: a bar from y 100 to 160 with a title 20 high gives y = 170, 150, 130, 110 and
        /// 90.
        /// </summary>
        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, BarSeries series )
        {
            List< PointFloat > list = new List< PointFloat >( 50 );
            float height = data.m_renderParams.m_size.Height;

            for( int count = series.m_renderData.m_listBarRects.Count, index = 0; index < count; index++ )
            {
                RectangleRD bar = series.m_renderData.m_listBarRects[ index ];
                float x = ( bar.Left + bar.Right ) / 2f;

                // Bars whose centre lies outside the left or right margin get no candidates.
                if( !( x < m_chart.m_viewXY.m_iMarginLeft ) && !( m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < x ) )
                {
                    for( float y = bar.Bottom + height / 2f; bar.Top - height < y; y -= height )
                    {
                        // Each position must keep the whole title between the top and bottom
                        // margins.
                        if( !( y < m_chart.m_viewXY.m_iMarginTop + height / 2f ) && !( m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height / 2f < y ) )
                        {
                            list.Add( new PointFloat( x, y ) );
                        }
                    }
                }
            }

            return list;
        }

        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, PointLineSeriesBase series )
        {
            // Point-line, freeform, high-low and sample series all reach here; the shared search
            // below also caches their screen points.
            return m_SearchCandidatesAlongPoints( data, series, m_findPoints( series ) );
        }

        // Searches candidates along the series points and stores the points of the series.
        private List< PointFloat > m_SearchCandidatesAlongPoints( ItemData data, SeriesBaseXY series, PointFloat[] points )
        {
            // No points means no candidate list; the caller then leaves the item without
            // candidates.
            if( points == null )
            {
                return null;
            }

            List< PointFloat > list = new List< PointFloat >( 2000 );
            float height = data.m_renderParams.m_size.Height;
            float width = data.m_renderParams.m_size.Width;
            // Candidate centres must keep the whole title inside the margins, so each limit is
            // pulled in by half a title.
            float minX = m_chart.m_viewXY.m_iMarginLeft + width / 2f;
            float maxX = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width / 2f;
            float minY = m_chart.m_viewXY.m_iMarginTop + height / 2f;
            float maxY = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height / 2f;

            if( ( points != null ) && ( points.Length != 0 ) )
            {
                // Above 500 points, candidates come only from the corners around each sample; at
                // 500 or fewer, extra positions are interpolated along each segment.
                bool bDense = 500 < points.Length;
                int last = points.Length - 1;
                float prevX = float.MaxValue;
                float prevY = float.MaxValue;

                // The last point isn't visited, because the candidate builders read the point
                // after index.
                for( int index = 0; index < last; index++ )
                {
                    float x = points[ index ].X;
                    float y = points[ index ].Y;

                    // A point within 2 pixels of the last used one on both axes is skipped, which
                    // thins clustered data. Example: after (100, 50), a point at (101, 51) is
                    // skipped and one at (101, 53) is used.
                    if( !( Math.Abs( prevX - x ) < 2f ) || !( Math.Abs( prevY - y ) < 2f ) )
                    {
                        m_AddCandidates( bDense, ref list, points, height, width, minX, maxX, minY, maxY, index );
                        prevX = x;
                        prevY = y;
                    }
                }

                // Fallback: the first data point inside the graph, with a full title width kept
                // from the right margin and a full title height from the top and bottom margins,
                // becomes the only candidate. If no point qualifies, the list stays empty.
                if( list.Count < 1 )
                {
                    // Fallback to first point inside the graph.
                    for( int count = points.Length, index = 0; index < count; index++ )
                    {
                        float x = points[ index ].X;
                        float y = points[ index ].Y;

                        if( ( m_chart.m_viewXY.m_iMarginLeft < x ) && ( x < m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width )
                            && ( m_chart.m_viewXY.m_iMarginTop + height < y ) && ( y < m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height ) )
                        {
                            list.Add( new PointFloat( x, y ) );
                            break;
                        }
                    }
                }

                // The screen points are cached per series for the overlap and crossing checks,
                // replacing any older entry. An empty array is neither searched nor cached.
                lock( m_dicSeriesPoints )
                {
                    if( m_dicSeriesPoints.ContainsKey( series ) )
                    {
                        m_dicSeriesPoints.Remove( series );
                    }
                    m_dicSeriesPoints.Add( series, points );
                }
            }

            return list;
        }

        /// <summary>
        /// Same search as m_SearchCandidatesAlongPoints, but the points come in pairs, one pair per
        /// line. The index steps by 2, so only the start point of each line is an anchor.
        /// </summary>
        private List< PointFloat > m_SeriesData_onCrossingPoints( ItemData data, LineCollection series )
        {
            PointFloat[] points = m_findPoints( series );

            if( points == null )
            {
                return null;
            }

            List< PointFloat > list = new List< PointFloat >( 2000 );
            float height = data.m_renderParams.m_size.Height;
            float width = data.m_renderParams.m_size.Width;
            float minX = m_chart.m_viewXY.m_iMarginLeft + width / 2f;
            float maxX = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width / 2f;
            float minY = m_chart.m_viewXY.m_iMarginTop + height / 2f;
            float maxY = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height / 2f;

            if( ( points != null ) && ( points.Length != 0 ) )
            {
                bool bDense = 500 < points.Length;
                int last = points.Length - 1;
                float prevX = float.MaxValue;
                float prevY = float.MaxValue;

                // Lines are stored as point pairs.
                for( int index = 0; index < last; index += 2 )
                {
                    float x = points[ index ].X;
                    float y = points[ index ].Y;

                    if( !( Math.Abs( prevX - x ) < 2f ) || !( Math.Abs( prevY - y ) < 2f ) )
                    {
                        m_AddCandidates( bDense, ref list, points, height, width, minX, maxX, minY, maxY, index );
                        prevX = x;
                        prevY = y;
                    }
                }

                if( list.Count < 1 )
                {
                    // Fallback to first point inside the graph.
                    for( int count = points.Length, index = 0; index < count; index++ )
                    {
                        float x = points[ index ].X;
                        float y = points[ index ].Y;

                        if( ( m_chart.m_viewXY.m_iMarginLeft < x ) && ( x < m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width )
                            && ( m_chart.m_viewXY.m_iMarginTop + height < y ) && ( y < m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height ) )
                        {
                            list.Add( new PointFloat( x, y ) );
                            break;
                        }
                    }
                }

                lock( m_dicSeriesPoints )
                {
                    if( m_dicSeriesPoints.ContainsKey( series ) )
                    {
                        m_dicSeriesPoints.Remove( series );
                    }
                    m_dicSeriesPoints.Add( series, points );
                }
            }

            return list;
        }

        // Converts the visible block series data to screen coordinates.
        private PointFloat[] m_findPoints( BlockSeriesBase series )
        {
            // Segment data: two screen points per segment, from the segment at the X axis minimum
            // to the one at its maximum. X comes from columns 0 and 2 of m_aBinPoints and Y from
            // columns 1 and 3 of m_segmentValues. Without bin points the method returns null.
            if( series.m_bSegmentData )
            {
                if( series.m_aBinPoints != null )
                {
                    int first = series.FindSegmentIndex( series.m_axisX.m_dMinimum );
                    int last = series.FindSegmentIndex( series.m_axisX.m_dMaximum );
                    PointFloat[] points = new PointFloat[ ( last - first + 1 ) * 2 ];
                    int pointIndex = 0;

                    for( int index = first; index <= last; index++ )
                    {
                        points[ pointIndex ].X = series.m_axisX.ValueToCoordInternal( series.m_aBinPoints[ index, 0 ], false, null );
                        points[ pointIndex ].Y = series.m_axisY.ValueToCoordInternal( series.m_segmentValues[ index, 1 ] );
                        pointIndex++;
                        points[ pointIndex ].X = series.m_axisX.ValueToCoordInternal( series.m_aBinPoints[ index, 2 ], false, null );
                        points[ pointIndex ].Y = series.m_axisY.ValueToCoordInternal( series.m_segmentValues[ index, 3 ] );
                        pointIndex++;
                    }

                    return points;
                }
            }
            else
            {
                // Plain data: the indices of the samples at the X axis minimum and maximum. The
                // first lookup's block index, together with the block start from m_aSampleIndex,
                // is passed by ref to TryGetYValue for each index.
                int blockIndex, offset, offsetEnd;
                int first = series.FindDataIndex( series.m_axisX.m_dMinimum, out blockIndex, out offset );
                int last = series.FindDataIndex( series.m_axisX.m_dMaximum, out offset, out offsetEnd );

                // For this type the range runs to the last stored point, whatever the X maximum
                // is.
                if( series is LiteFreeformLineSeries )
                {
                    last = series.m_iPointCount - 1;
                }

                PointFloat[] points = new PointFloat[ last - first + 1 ];
                int pointIndex = 0;
                int blockStart = series.m_aSampleIndex[ first ];

                for( int index = first; index <= last; index++ )
                {
                    points[ pointIndex ].X = series.m_axisX.ValueToCoordInternal( series.GetSeriesXFromIndex( index ), false, null );

                    double valueY;
                    // The walk stops at the first index whose Y value can't be read.
                    if( !series.TryGetYValue( index, ref blockIndex, ref blockStart, out valueY ) )
                    {
                        break;
                    }

                    points[ pointIndex ].Y = series.m_axisY.ValueToCoordInternal( valueY );
                    pointIndex++;
                }

                return points;
            }

            return null;
        }

        // Converts the visible series data to screen coordinates.
        private PointFloat[] m_findPoints( SeriesBaseXY series )
        {
            // A missing chart, view, Y axis list or series axis gives null, meaning no usable
            // points.
            if( ( m_chart == null ) || ( m_chart.m_viewXY == null ) || ( m_chart.m_viewXY.m_listYAxes == null ) || ( series.m_axisX == null ) || ( series.m_axisY == null ) )
            {
                return null;
            }

            // Line collection: both ends of each line are converted together over the X axis
            // range, giving two screen points per line in line order.
            if( series is LineCollection )
            {
                LineCollection lineCollection = series as LineCollection;
                IList< SegmentLine > segments = lineCollection.m_aLineSegments;
                int count = segments.Count;
                PointDouble2D[] values = new PointDouble2D[ count * 2 ];
                float graphTop, graphHeight;
                PointFloat[] coords;

                for( int index = 0; index < count; index++ )
                {
                    values[ index * 2 ].m_X = segments[ index ].AX;
                    values[ index * 2 ].m_Y = segments[ index ].AY;
                    values[ index * 2 + 1 ].m_X = segments[ index ].BX;
                    values[ index * 2 + 1 ].m_Y = segments[ index ].BY;
                }

                lineCollection.m_axisY.GetGraphSegmentTopAndHeight( out graphTop, out graphHeight );
                coords = null;
                m_chart.m_viewXY.ValuesToCoords( 0, values, graphTop, graphHeight, lineCollection.m_axisX.m_dMinimum, lineCollection.m_axisX.m_dMaximum, lineCollection.m_axisX, lineCollection.m_axisY, ref coords );
                return coords;
            }

            // A series bound to a Y axis that isn't in the view's list gives null.
            if( m_chart.m_viewXY.m_listYAxes.IndexOf( series.m_axisY ) < 0 )
            {
                return null;
            }

            FreeformPointLineSeries freeformSeries = null;
            PointLineSeries pointLineSeriesPL = null;

            if( series is PointLineSeries )
            {
                pointLineSeriesPL = series as PointLineSeries;
            }
            else if( series is FreeformPointLineSeries )
            {
                freeformSeries = series as FreeformPointLineSeries;
            }

            // From here on the series is used as a PointLineSeriesBase. The coordinate calls below
            // read and change its render cursors and cache, so these are saved, set to the start
            // of the X range, and restored after the call; the series then holds the same values
            // afterwards as before.
            PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;

            // Store the render state, the coordinates are calculated over the whole X range.
            double prevRenderX = pointLineSeries.m_dPrevRenderX;
            int prevRenderIndex = pointLineSeries.m_iPrevRenderIndex;
            int renderStartIndex = 0;
            int firstVisibleIndex = 0;
            int lastVisibleIndex = 0;
            double cacheX = pointLineSeries.m_dCacheX;
            int cacheStart = pointLineSeries.m_iCacheStart;
            int cacheEnd = pointLineSeries.m_iCacheEnd;
            int cacheIndex = pointLineSeries.m_iCacheIndex;

            if( freeformSeries != null )
            {
                renderStartIndex = freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0;
                // The start indices are zeroed so coordinates are produced from the beginning of
                // the data.
                freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
            }

            if( pointLineSeriesPL != null )
            {
                firstVisibleIndex = pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex0;
                lastVisibleIndex = pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex1;
                pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex0 = 0;
                pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex1 = 0;
            }

            pointLineSeries.m_iPrevRenderIndex = -1;
            pointLineSeries.m_dPrevRenderX = pointLineSeries.m_axisX.m_dMinimum;
            pointLineSeries.m_iCacheIndex = -1;
            pointLineSeries.m_dCacheX = pointLineSeries.m_axisX.m_dMinimum;

            PointFloat[] points = null;

            // High-low series: the high points are followed by the low points in one array.
            if( pointLineSeries is HighLowSeriesBase )
            {
                PointFloat[] lowPoints = null;
                int[] indices = null;

                points = ( pointLineSeries as HighLowSeriesBase ).GetHighLowCoords( pointLineSeries.m_axisX.m_dMinimum, pointLineSeries.m_axisX.m_dMaximum, m_chart.m_iClientSizeW, m_chart.m_viewXY.m_iMarginLeft, m_chart.m_viewXY.m_iMarginRight, 0, pointLineSeries.m_axisX.m_dMinimum, 1, out lowPoints, 0d, out indices );

                if( lowPoints != null )
                {
                    PointFloat[] allPoints = new PointFloat[ points.Length + lowPoints.Length ];
                    Array.Copy( points, allPoints, points.Length );
                    Array.Copy( lowPoints, 0, allPoints, points.Length, lowPoints.Length );
                    points = allPoints;
                }
            }
            else
            {
                List< int[] > indices = null;
                // Other series: the returned segments are appended end to end into one array,
                // which later steps read as one polyline.
                List< PointFloat[] > segments = pointLineSeries.GetLineCoords( pointLineSeries.m_axisX.m_dMinimum, pointLineSeries.m_axisX.m_dMaximum, m_chart.m_iClientSizeW, m_chart.m_viewXY.m_iMarginLeft, m_chart.m_viewXY.m_iMarginRight, 0, pointLineSeries.m_axisX.m_dMinimum, 1, (double)pointLineSeries.m_fScrollModeShiftError, false, out indices, false );
                List< PointFloat > allPoints = new List< PointFloat >();

                if( segments != null )
                {
                    foreach( PointFloat[] segment in segments )
                    {
                        allPoints.AddRange( segment );
                    }
                }

                points = allPoints.ToArray();
            }

            // Restore the render state.
            if( freeformSeries != null )
            {
                // Each saved value is put back, undoing the resets made before the coordinate
                // call.
                freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = renderStartIndex;
            }

            if( pointLineSeriesPL != null )
            {
                pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex0 = firstVisibleIndex;
                pointLineSeriesPL.m_iLineLastRangeSeekStartPointIndex1 = lastVisibleIndex;
            }

            pointLineSeries.m_dPrevRenderX = prevRenderX;
            pointLineSeries.m_iPrevRenderIndex = prevRenderIndex;
            pointLineSeries.m_iCacheStart = cacheStart;
            pointLineSeries.m_iCacheEnd = cacheEnd;
            pointLineSeries.m_iCacheIndex = cacheIndex;
            pointLineSeries.m_dCacheX = cacheX;

            return points;
        }

        /// <summary>
        /// Dense mode: up to four candidates per sample, with title centres offset diagonally by
        /// half the title size plus one pixel. Example: a sample at (200, 100) with a 40 by 10
        /// title gives centres (179, 94), (179, 106), (221, 94) and (221, 106).
        /// </summary>
        private static void m_AddCandidates( bool bDense, ref List< PointFloat > list, PointFloat[] points, float height, float width, float minX, float maxX, float minY, float maxY, int index )
        {
            if( bDense )
            {
                float margin = 1f;
                PointFloat[] corners = new PointFloat[ 4 ];
                float x = points[ index ].X;
                float y = points[ index ].Y;

                corners[ 0 ] = new PointFloat( x - width / 2f - margin, y - height / 2f - margin );
                corners[ 1 ] = new PointFloat( x - width / 2f - margin, y + height / 2f + margin );
                corners[ 2 ] = new PointFloat( x + width / 2f + margin, y - height / 2f - margin );
                corners[ 3 ] = new PointFloat( x + width / 2f + margin, y + height / 2f + margin );

                for( int indexCorner = 0; indexCorner < 4; indexCorner++ )
                {
                    float cornerX = corners[ indexCorner ].X;
                    float cornerY = corners[ indexCorner ].Y;

                    // Index 0 is excluded because the test reads the previous sample.
                    if( ( minX <= cornerX ) && ( cornerX <= maxX ) && ( 0 < index ) )
                    {
                        bool bAdd = false;

                        // Smaller Y is higher in these screen coordinates. A centre with Y no
                        // larger than both neighbours' Y sits above them, and its top edge must
                        // also lie inside the Y limits. A centre below both neighbours is tested
                        // against the limits as it is. Centres between the neighbours are never
                        // added.
                        if( ( cornerY <= points[ index - 1 ].Y ) && ( cornerY <= points[ index + 1 ].Y ) )
                        {
                            if( ( minY < cornerY - height / 2f ) && ( cornerY - height / 2f < maxY ) )
                            {
                                bAdd = !m_IsOverlappingData( points, index, cornerX, cornerY, width, height );
                            }
                        }
                        else if( ( points[ index - 1 ].Y <= cornerY ) && ( points[ index + 1 ].Y <= cornerY ) && ( minY < cornerY ) && ( cornerY < maxY ) )
                        {
                            bAdd = !m_IsOverlappingData( points, index, cornerX, cornerY, width, height );
                        }

                        if( bAdd )
                        {
                            list.Add( corners[ indexCorner ] );
                        }
                    }
                }

                return;
            }

            // Sparse mode: candidates are interpolated along the segment that starts at this
            // sample.
            m_AddInterpolatedCandidates( ref list, points, height, width, minX, maxX, minY, maxY, index );
        }

        /// <summary>
        /// The segment from this sample to the next is split into steps = 500 / sample count,
        /// clamped to 2..100, and each step point gets the four diagonal centres. Example: 100
        /// samples give 5 steps, at 0, 1/5, ..., 4/5 of the segment; 400 samples give 1.25, raised
        /// to 2; 3 samples give about 166, cut to 100.
        /// </summary>
        private static void m_AddInterpolatedCandidates( ref List< PointFloat > list, PointFloat[] points, float height, float width, float minX, float maxX, float minY, float maxY, int index )
        {
            // The last sample has no following segment.
            if( points.Length - 1 <= index )
            {
                return;
            }

            float steps = 500f / points.Length;
            // More than 500 samples give less than one step and no candidates.
            if( steps < 1f )
            {
                return;
            }

            if( steps < 2f )
            {
                steps = 2f;
            }
            else if( 100f < steps )
            {
                steps = 100f;
            }

            float x1 = points[ index ].X;
            float y1 = points[ index ].Y;
            float x2 = points[ index + 1 ].X;
            float y2 = points[ index + 1 ].Y;
            float dx = ( x2 - x1 ) / steps;
            float dy = ( y2 - y1 ) / steps;

            for( float step = 0f; step < steps; step++ )
            {
                float x = x1 + step * dx;
                float y = y1 + step * dy;
                float margin = 1f;
                PointFloat[] corners = new PointFloat[ 4 ];

                corners[ 0 ] = new PointFloat( x - width / 2f - margin, y - height / 2f - margin );
                corners[ 1 ] = new PointFloat( x - width / 2f - margin, y + height / 2f + margin );
                corners[ 2 ] = new PointFloat( x + width / 2f + margin, y - height / 2f - margin );
                corners[ 3 ] = new PointFloat( x + width / 2f + margin, y + height / 2f + margin );

                for( int indexCorner = 0; indexCorner < 4; indexCorner++ )
                {
                    float cornerX = corners[ indexCorner ].X;
                    float cornerY = corners[ indexCorner ].Y;

                    // Unlike dense mode, any of the four centres is kept if it lies inside the
                    // limits, edges included, and clear of data. The data check uses the segment's
                    // start index for every step.
                    if( ( minX <= cornerX ) && ( cornerX <= maxX ) && ( minY <= cornerY ) && ( cornerY <= maxY )
                        && !m_IsOverlappingData( points, index, cornerX, cornerY, width, height ) )
                    {
                        list.Add( corners[ indexCorner ] );
                    }
                }
            }
        }

        // Check if series data around the index overlaps the title placed at (x, y).
        private static bool m_IsOverlappingData( PointFloat[] points, int index, float x, float y, float width, float height )
        {
            // Tests whether the polyline near index passes through the title box centred at (x,
            // y). It walks left from index - 1 while samples are at or right of the box's left
            // edge, then right from index + 1 while they are at or left of its right edge, so it
            // relies on samples being ordered by X. A hit is a sample with Y inside the box, or
            // samples on one side that together reach from above its top to below its bottom.
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            float left = x - width / 2f;
            float top = y - height / 2f;
            float bottom = y + height / 2f;
            int indexPoint = index - 1;
            float pointY;

            for( ; ( 0 <= indexPoint ) && ( left <= points[ indexPoint ].X ); indexPoint-- )
            {
                pointY = points[ indexPoint ].Y;
                if( ( top <= pointY ) && ( pointY <= bottom ) )
                {
                    return true;
                }
                if( pointY < minY )
                {
                    minY = pointY;
                }
                if( maxY < pointY )
                {
                    maxY = pointY;
                }
                // Example: box top 89 and bottom 99; samples at Y 80 and then 120 on the same side
                // give a minimum of 80 and a maximum of 120, which span the box, so the line
                // between them crosses it.
                if( ( minY <= top ) && ( bottom <= maxY ) )
                {
                    return true;
                }
            }

            // The right walk starts a new Y range, so samples on opposite sides are never
            // combined. The sample at index itself isn't tested.
            indexPoint = index + 1;
            float right = x + width / 2f;
            int count = points.Length;
            minY = float.MaxValue;
            maxY = float.MinValue;

            for( ; ( indexPoint < count ) && ( points[ indexPoint ].X <= right ); indexPoint++ )
            {
                pointY = points[ indexPoint ].Y;
                if( ( top <= pointY ) && ( pointY <= bottom ) )
                {
                    return true;
                }
                if( pointY < minY )
                {
                    minY = pointY;
                }
                if( maxY < pointY )
                {
                    maxY = pointY;
                }
                if( ( minY <= top ) && ( bottom <= maxY ) )
                {
                    return true;
                }
            }

            return false;
        }

        // Removes the candidates that are outside the graph or overlap the series data.
        private void m_RemoveCandidatesOverlappingSeries( SeriesBaseXY series, ItemData data, PointFloat[] seriesPoints )
        {
            // For one cached series, drops the item's candidates whose box lies wholly outside the
            // graph or hits that series' visible data. For point-line series that means any line
            // segment when lines are visible, else any sample inside the box when points are
            // visible; line collections and block series are tested pair by pair. At least one
            // candidate is needed, since candidate 0 is read as the fallback.
            float width = data.m_renderParams.m_size.Width;
            float height = data.m_renderParams.m_size.Height;
            List< PointFloat > pointList = new List< PointFloat >( data.m_points );
            PointFloat fallback = new PointFloat( pointList[ 0 ].X, pointList[ 0 ].Y );

            for( int count = pointList.Count, indexOfPoints = 0; indexOfPoints < count; indexOfPoints++ )
            {
                RectangleRD rect = new RectangleRD
                    (
                        pointList[ indexOfPoints ].X - width / 2f,
                        pointList[ indexOfPoints ].Y - height / 2f,
                        width,
                        height
                    );

                // Removing at indexOfPoints and stepping the index and count back keeps the loop
                // on the candidate that slid into this slot.
                if( !m_IsRenderable( rect ) )
                {
                    pointList.RemoveAt( indexOfPoints );
                    count--;
                    indexOfPoints--;
                    continue;
                }

                bool bRemoved = false;

                if( series is PointLineSeriesBase )
                {
                    PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;

                    if( pointLineSeries.m_bLineVisible )
                    {
                        // Consecutive samples form the segments here; the bound of Length - 1
                        // keeps counter + 1 in range.
                        for( int index = seriesPoints.Length - 1, counter = 0; counter < index; counter+=1 )
                        {
                            if( m_IsCrossingLine( rect, seriesPoints[ counter ], seriesPoints[ counter + 1 ] ) )
                            {
                                pointList.RemoveAt( indexOfPoints );
                                count--;
                                indexOfPoints--;
                                bRemoved = true;
                                break;
                            }
                        }
                    }

                    if( bRemoved == false && pointLineSeries.m_bPointsVisible )
                    {
                        for( int index = seriesPoints.Length - 1, counter = 0; counter < index; counter+=1 )
                        {
                            if( rect.IsInsidePoint( seriesPoints[ counter ].X, seriesPoints[ counter ].Y ) )
                            {
                                pointList.RemoveAt( indexOfPoints );
                                count--;
                                indexOfPoints--;
                                break;
                            }
                        }
                    }
                }
                else if( series is LineCollection )
                {
                    if( ( series as LineCollection ).m_bVisible )
                    {
                        // Line collections and block series store one segment per pair of points,
                        // so the index steps by 2.
                        for( int index = seriesPoints.Length - 1, counter = 0; counter < index; counter += 2 )
                        {
                            if( m_IsCrossingLine( rect, seriesPoints[ counter ], seriesPoints[ counter + 1 ] ) )
                            {
                                pointList.RemoveAt( indexOfPoints );
                                count--;
                                indexOfPoints--;
                                break;
                            }
                        }
                    }
                }
                else if( ( series is BlockSeriesBase ) && ( series as BlockSeriesBase ).m_bVisible )
                {
                    for( int index = seriesPoints.Length - 1, counter = 0; counter < index; counter += 2 )
                    {
                        if( m_IsCrossingLine( rect, seriesPoints[ counter ], seriesPoints[ counter + 1 ] ) )
                        {
                            pointList.RemoveAt( indexOfPoints );
                            count--;
                            indexOfPoints--;
                            break;
                        }
                    }
                }
            }

            // Make sure there is at least one point.
            if( pointList.Count < 1 )
            {
                // As in the other filters, the first original candidate is kept if all were
                // dropped.
                pointList.Add( fallback );
            }

            lock( data )
            {
                // The array is replaced only when something was removed.
                if( pointList.Count != data.m_points.Length )
                {
                    data.m_points = pointList.ToArray();
                }
            }
        }

        // If line crossing is found of contains, which ever happens first, return true;
        private bool m_IsCrossingLine( RectangleRD rect, PointFloat A, PointFloat B )
        {
            // Tests a segment against an axis-aligned rectangle. It rejects when both ends lie
            // beyond the same side and accepts when either end is inside, edges included;
            // otherwise it accepts only if the segment crosses one of the four rectangle edges.
            float left = rect.Left;
            float top = rect.Top;
            float right = rect.Right;
            float bottom = rect.Bottom;
            float a_x = A.X;
            float a_y = A.Y;
            float b_x = B.X;
            float b_y = B.Y;

            if( ( ( a_x < left ) && ( b_x < left ) )
                ||
                ( ( right < a_x ) && ( right < b_x ) )
                ||
                ( ( a_y < top ) && ( b_y < top ) )
                ||
                ( ( bottom < a_y ) && ( bottom < b_y ) ) )
            {
                return false;
            }

            if( ( ( left <= a_x ) && ( a_x <= right ) && ( top <= a_y ) && ( a_y <= bottom ) )
                ||
                ( ( left <= b_x ) && ( b_x <= right ) && ( top <= b_y ) && ( b_y <= bottom ) ) )
            {
                return true;
            }

            // Now, make line segments out of rect
            PointFloat topLeft = new PointFloat(left, top);
            PointFloat topRight = new PointFloat(right, top);
            PointFloat bottomLeft = new PointFloat(left, bottom);
            PointFloat botRight = new PointFloat(right, bottom);

            PointFloat temp;
            PointFloat pointA = new PointFloat( A.X, A.Y );
            PointFloat pointB = new PointFloat( B.X, B.Y );
            if( MathRoutines.SegmentCross( topLeft, topRight, pointA, pointB, out temp ) )
            {
                return true;
            }
            if( MathRoutines.SegmentCross( topRight, botRight, pointA, pointB, out temp ) )
            {
                return true;
            }
            if( MathRoutines.SegmentCross( botRight, bottomLeft, pointA, pointB, out temp ) )
            {
                return true;
            }
            if( MathRoutines.SegmentCross( bottomLeft, topLeft, pointA, pointB, out temp ) )
            {
                return true;
            }

            return false;
        }

        // Check if the rectangle is at least partly inside the graph area.
        private bool m_IsRenderable( RectangleRD rect )
        {
            // A rectangle counts as renderable when any part of it overlaps the area between the
            // four margins; only one lying wholly past a margin is rejected, and touching an edge
            // still counts.
            if( rect.Right < m_chart.m_viewXY.m_iMarginLeft )
            {
                return false;
            }
            if( rect.Bottom < m_chart.m_viewXY.m_iMarginTop )
            {
                return false;
            }
            if( m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < rect.Top )
            {
                return false;
            }
            if( m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < rect.Left )
            {
                return false;
            }

            return true;
        }

        // Check if the point is inside the graph area.
        private bool m_IsPointRenderable( PointFloat point )
        {
            // Point test against the area between the margins, with the edges included.
            if( point.X < m_chart.m_viewXY.m_iMarginLeft )
            {
                return false;
            }
            if( point.Y < m_chart.m_viewXY.m_iMarginTop )
            {
                return false;
            }
            if( m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < point.Y )
            {
                return false;
            }
            if( m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < point.X )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Title box of m_size centred on m_po, with each value truncated to whole pixels.
        /// </summary>
        private RectangleRD m_OnDrawCalculateTitle( RenderParams data )
        {
            return new RectangleRD( (int)( data.m_po.X - data.m_size.Width / 2f ),
                 (int)( data.m_po.Y - data.m_size.Height / 2f ),
                 (int)( data.m_size.Width ),
                 (int)( data.m_size.Height )
                );
        }

        private static RectangleRD m_OnDrawCalculateTitle( TitleBase title )
        {
            return title.m_rectDraw;
        }

        /// <summary>
        /// Example: centre (100.7, 50.2) and size 30.5 by 10 give left 85, top 45, width 30 and
        /// height 10, because each value is cast to int separately.
        /// </summary>
        private RectangleRD m_OnDrawCalculateTitle( ItemData data )
        {
            PointFloat xy = data.GetRenderLocation();
            int left = (int)( xy.X - data.m_renderParams.m_size.Width / 2f );
            int top = (int)( xy.Y - data.m_renderParams.m_size.Height / 2f );
            return new RectangleRD( left, top, (int)( data.m_renderParams.m_size.Width ), (int)( data.m_renderParams.m_size.Height ) );
        }

        // indexOfSample is the index of the location candidate.
        private RectangleRD m_OnDrawCalculateTitle( ItemData data, Int32 indexOfSample )
        {
            // Same box, around the location of candidate indexOfSample.
            PointFloat xy = data.GetRenderLocation( indexOfSample );
            int left = (int)( xy.X - data.m_renderParams.m_size.Width / 2f );
            int top = (int)( xy.Y - data.m_renderParams.m_size.Height / 2f );
            return new RectangleRD( left, top, (int)( data.m_renderParams.m_size.Width ), (int)( data.m_renderParams.m_size.Height ) );
        }

        /// <summary>
        /// Decides whether an item can keep its place without a new search. A locked title with a
        /// stored X keeps it while automatic placement is enabled. Otherwise the item needs screen
        /// candidates and an unchanged destination, and the first candidate whose box still
        /// overlaps the graph becomes its render location. The axis-value array is read at the same
        /// index, so both arrays must have the same length.
        /// </summary>
        private bool m_IsUserPositioned( ItemData item )
        {
            bool bUserLocked = false;

            SeriesTitle seriesTitle = item.m_renderParams.m_item2 as SeriesTitle;

            if( seriesTitle != null )
            {
                // A title counts as user locked only when both auto placement and the lock are
                // set.
                bUserLocked = ( ( seriesTitle.m_bAutoPlacement ) && ( seriesTitle.m_bLockAutoPosition ) );
            }
            else if( item.m_renderParams.m_item2 is PolygonSeriesTitle )
            {
                var curTitle = item.m_renderParams.m_item2 as PolygonSeriesTitle;
                bUserLocked = ( ( curTitle.m_bAutoPlacement ) && ( curTitle.m_bLockAutoPosition ) );
            }

            if( ( m_bEnableSeriesTitleAutoPlacement ) && ( bUserLocked ) && ( !Double.IsNaN( item.m_valueLocation.m_X ) ) )
            {
                return true;
            }

            if( null == item.m_points )
            {
                return false;
            }

            if( m_chart.m_destinationGDI != m_prevGDIDestination )
            {
                return false;
            }

            RectangleRD rect = m_OnDrawCalculateTitle( item );

            lock( item )
            {
                // foo holds the number of screen candidates.
                for( int foo = item.m_points.Length, i = 0; i < foo; i++ )
                {
                    rect = m_OnDrawCalculateTitle( item, i );

                    if( m_IsRenderable( rect ) )
                    {
                        // Found valid location.
                        item.m_renderLocation.m_X = item.m_pointLocations[ i ].m_X;
                        item.m_renderLocation.m_Y = item.m_pointLocations[ i ].m_Y;
                        item.m_iLatestValidIndex = i;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Requires m_item1 to be a polygon series or an XY series with a title; otherwise title
        /// stays null and reading its measured size throws. bUser reports the title's lock flag,
        /// and size comes from its measured text.
        /// </summary>
        private static void m_OnSetGettersTitle( RenderParams param, out BorderedFilledTitle title, out bool bUser, out RenderSize size )
        {
            title = null;
            bUser = false;
            size = new RenderSize();

            if( param.m_item1 is PolygonSeries )
            {
                PolygonSeriesTitle curTitle = ( param.m_item1 as PolygonSeries ).m_title;
                bUser = curTitle.m_bLockAutoPosition;
                title = curTitle;
            }
            else if( param.m_item1 is SeriesBaseXY )
            {
                SeriesTitle curTitle = ( param.m_item1 as SeriesBaseXY ).internalGetTitle();
                bUser = curTitle.m_bLockAutoPosition;
                title = curTitle;
            }

            size = title.m_rectFTextMeasured;
        }

        /// <summary>
        /// Draw labels to screen.
        /// </summary>
        internal void m_DrawLabels()
        {
            // Without a chart, an XY view or m_rd, nothing is drawn.
            if( ( m_chart == null ) || ( m_chart.m_viewXY == null ) || ( m_chart.m_rd == null ) )
            {
                return;
            }

            List< RenderParams > listItems = new List< RenderParams >( m_iCountListItems );

            RectangleRD rectPrev = new RectangleRD();

            AxisX axisX = null;
            AxisY axisY = null;

            // Axis 0 of each list is the default for titles not owned by an XY series.
            if( m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0 )
            {
                axisX = m_chart.m_viewXY.m_listXAxes[ 0 ];
            }

            if( m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0 )
            {
                axisY = m_chart.m_viewXY.m_listYAxes[ 0 ];
            }

            AxisX axisXBase = axisX;
            AxisY axisYBase = axisY;

            for( int indexItems = 0; indexItems < m_iCountListItems; indexItems++ )
            {
                ItemData item = m_listItems[ indexItems ];

                // Items with neither screen nor axis-value candidates are not drawn.
                if( ( ( item.m_points != null ) && ( item.m_points.Length >= 1 ) )
                    ||
                    ( ( item.m_pointLocations != null ) && ( item.m_pointLocations.Length >= 1 ) ) )
                {
                    // Render each marker.
                    RenderParams renderParams = item.m_renderParams;

                    BorderedFilledTitle title;
                    bool bUser;
                    RenderSize titleSize;

                    m_OnSetGettersTitle( renderParams, out title, out bUser, out titleSize );

                    // Titles locked by the user are skipped here.
                    if( bUser == false )
					{
                        if( title.m_owner is SeriesBaseXY )
                        {
                            SeriesBaseXY series = title.m_owner as SeriesBaseXY;
                            axisX = series.m_axisX;
                            axisY = series.m_axisY;
                        }
                        else
                        {
                            axisX = axisXBase;
                            axisY = axisYBase;
                        }

                        PointFloat location;

                        // A user-set title location is the stored position plus its offset.
                        if( title.m_bUserLocation )
                        {
                            location = new PointFloat( title.m_fPositionX + title.m_fOffsetX, title.m_fPositionY + title.m_fOffsetY );
                        }
                        else
                        {
                            lock( item )
                            {
                                // Otherwise the current render location is used. If it falls
                                // outside the graph, candidates are tried from index 0 until one
                                // lands inside; if none does, the last candidate tried is kept and
                                // the checks below reject it.
                                location = item.GetRenderLocation();

                                // Use the first candidate inside the graph.
                                int indexLocation = 0;
                                if( item.m_pointLocations != null )
                                {
                                    for( int count = item.m_pointLocations.Length; !m_IsPointRenderable( location ) && ( indexLocation < count ); indexLocation++ )
                                    {
                                        location = item.GetRenderLocation( indexLocation );
                                    }
                                }
                            }
                        }

                        // The chosen pixel location is stored back into m_valueLocation as axis
                        // values. A value below the axis minimum is raised to the minimum; a value
                        // above the maximum is kept.
                        if( ( axisY != null ) && ( axisX != null ) )
                        {
                            double nValueX;
                            axisX.CoordToValue( (int)location.X, out nValueX, false, true );
                            if( nValueX < axisX.m_dMinimum )
                            {
                                nValueX = axisX.m_dMinimum;
                            }

                            double nValueY;
                            axisY.CoordToValue( location.Y, out nValueY, true );
                            if( nValueY < axisY.m_dMinimum )
                            {
                                nValueY = axisY.m_dMinimum;
                            }

                            item.m_valueLocation = new PointDouble2D( nValueX, nValueY );
                        }

                        if( m_IsPointRenderable( location ) )
                        {
                            // A new render parameter object is built at the chosen location; the
                            // item's own parameters keep their location.
                            RenderParams temp = new RenderParams( renderParams.m_item1, renderParams.m_item2, renderParams.m_strings, location, renderParams.m_alignment, renderParams.m_color, TickInfo.Empty, TickInfo.Empty, renderParams.m_dAngle, ref rectPrev );

                            RectangleRD rect = new RectangleRD( location.X - renderParams.m_size.Width / 2f, location.Y - renderParams.m_size.Height / 2f, renderParams.m_size.Width, renderParams.m_size.Height );

                            // Only a title whose box at least partly overlaps the graph is queued,
                            // and its shadow items go into the list ahead of the label.
                            if( m_IsRenderable( rect ) )
                            {
                                listItems.AddRange( title.m_shadow.internalGetItems( temp ) );
                                listItems.Add( temp );
                                // The drawn box is recorded in whole pixels and copied to
                                // m_prevPaintBounds before the title is notified. m_IsCrossing
                                // reads m_rectDraw when this title is tested as a fixed item.
                                title.m_rectDraw = new RectangleRD( (int)( rect.Left ), (int)( rect.Top ), (int)( rect.Width ), (int)( rect.Height ) );
                                title.m_prevPaintBounds = title.m_rectDraw;

                                ( renderParams.m_item2 as TitleBase ).OnPaintBoundsChanged();

                                // The title under the cursor is drawn in its highlight colour.
                                if( m_chart.m_viewXY.m_cursorData.m_item == title )
                                {
                                    temp.m_color = m_chart.GetHighlightColor( title );
                                }

                                // Default is TRANSPARENT
                                if( ( title.m_fill != null ) && ( title.m_fill.m_enumStyle != RectFillStyle.TRANSPARENT ) )
                                {
                                    m_chart.RenderRectFilledWithOffset( rect,
                                        new PointFloat( 0.5f, 0.5f ), title.m_fill, true, m_chart.m_viewXY.m_backgrounData, title.m_dAngle,
                                        title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_dColorStart, title.m_border.m_dColorEnd, false );
                                }
                            }
                        }
					}
                }
            }

            // All queued parameters go to m_rd in one SetData call and are appended to the view's
            // m_listUnvisibleItems before the local list is cleared with DisposeAllAndClear.
            m_chart.m_rd.SetData( listItems, false );
            m_chart.m_viewXY.m_listUnvisibleItems.AddRange( listItems );

            ExtensionsClass.DisposeAllAndClear< RenderParams >( listItems );
        }

        /// <summary>
        /// Overlay counterpart of m_DrawLabels. It walks the same items, but draws only items with
        /// screen candidates, takes the location from stored axis values first, and sends the
        /// result to the overlay renderer.
        /// </summary>
        internal void m_DrawLabelsToGFX()
        {
            List< RenderParams > listItems = new List< RenderParams >( m_iCountListItems );

            RectangleRD rectPrev = new RectangleRD();

            AxisX axisX = null;
            AxisY axisY = null;

            if( m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0 )
            {
                axisX = m_chart.m_viewXY.m_listXAxes[ 0 ];
            }

            if( m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0 )
            {
                axisY = m_chart.m_viewXY.m_listYAxes[ 0 ];
            }

            AxisX axisXBase = axisX;
            AxisY axisYBase = axisY;

            for( int indexItems = 0; indexItems < m_iCountListItems; indexItems++ )
            {
                ItemData item = m_listItems[ indexItems ];

                if( ( item.m_points != null ) && ( item.m_points.Length >= 1 ) )
                {
                    // The render location is the default; below it is replaced by stored or
                    // user-set axis values when both axes are known.
                    PointFloat location = item.GetRenderLocation();

                    // Render each marker.
                    RenderParams renderParams = item.m_renderParams;

                    BorderedFilledTitle title = null;
                    bool bUser;
                    RenderSize titleSize;
                    m_OnSetGettersTitle( renderParams, out title, out bUser, out titleSize );

                    if( bUser == false )
                    {
                        if( title.m_owner is SeriesBaseXY )
                        {
                            SeriesBaseXY series = title.m_owner as SeriesBaseXY;
                            axisX = series.m_axisX;
                            axisY = series.m_axisY;
                        }
                        else if( title.m_owner is AxisY )
                        {
                            // A title owned by an axis replaces only that axis; the other axis
                            // variable keeps the value it already holds.
                            axisY = title.m_owner as AxisY;
                        }
                        else if( title.m_owner is AxisX )
                        {
                            axisX = title.m_owner as AxisX;
                        }
                        else
                        {
                            axisX = axisXBase;
                            axisY = axisYBase;
                        }

                        if( ( axisX != null ) && ( axisY != null ) )
                        {
                            // With form locations in use, the item's stored axis values, when
                            // neither is NaN, come first. Otherwise a user-set title location is
                            // converted, and failing both the render location stays.
                            if( m_bUseSeriesTitleLocationsFromForm && !Double.IsNaN( item.m_valueLocation.m_X ) && !Double.IsNaN( item.m_valueLocation.m_Y ) )
                            {
                                location = new PointFloat( axisX.ValueToCoord( item.m_valueLocation.m_X, true ),
                                    axisY.ValueToCoordInternal( item.m_valueLocation.m_Y ) );
                            }
                            else if( title.m_bUserLocation )
                            {
                                location = new PointFloat( axisX.ValueToCoord( title.m_location.m_X, true ),
                                    axisY.ValueToCoordInternal( title.m_location.m_Y ) );
                            }
                        }

                        // Only the point is tested here; the box test of m_DrawLabels isn't
                        // applied.
                        if( m_IsPointRenderable( location ) )
                        {
                            RenderParams tempItem = new RenderParams( renderParams.m_item1, renderParams.m_item2, renderParams.m_strings, location, renderParams.m_alignment, renderParams.m_color, TickInfo.Empty, TickInfo.Empty, renderParams.m_dAngle, ref rectPrev );

                            listItems.AddRange( title.m_shadow.internalGetItems( tempItem ) );
                            listItems.Add( tempItem );

                            RectangleRD rect = new RectangleRD( location.X - renderParams.m_size.Width / 2f, location.Y - renderParams.m_size.Height / 2f, renderParams.m_size.Width, renderParams.m_size.Height );

                            // Default is TRANSPARENT
                            if( ( title.m_fill != null ) && ( title.m_fill.m_enumStyle != RectFillStyle.TRANSPARENT ) )
                            {
                                m_chart.RenderOverlayRectFilledWithOffset( rect,
                                    new PointFloat( 0.5f, 0.5f ), title.m_fill, true, m_chart.m_viewXY.m_backgrounData, title.m_dAngle,
                                    title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_dColorStart, title.m_border.m_dColorEnd );
                            }
                        }
                    }
                }
            }

            // The overlay renderer receives the whole list in one call before the items are
            // disposed and the list is cleared.
            m_chart.m_overlayRenderer.SetData( listItems );

            ExtensionsClass.DisposeAllAndClear<RenderParams>( listItems );
        }

        /// <summary>
        /// Drops the first item whose m_item2 is this title, disposes its render parameters and
        /// requests a new search; any later entry for the same title stays.
        /// </summary>
        internal void onTitleChange( BorderedFilledTitle title )
        {
            for( int index = 0; index < this.m_iCountListItems; index++ )
            {
                if( m_listItems[ index ].m_renderParams.m_item2 == title )
                {
                    m_listItems[ index ].m_renderParams.Dispose();
                    m_listItems.RemoveAt( index );
                    m_iCountListItems--;
                    m_bRecalculate = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the title's colour, alignment and text into the first matching item's render
        /// parameters. A colour change alone doesn't move the title; a changed alignment or text
        /// makes ResetLocator rebuild that item's candidates.
        /// </summary>
        internal void SeriesTitleChange(SeriesTitle title)
        {
            for (int index = 0; index < m_iCountListItems; index++)
            {
                if (m_listItems[index].m_renderParams.m_item2 == title)
                {
                    var renderParams = m_listItems[index].m_renderParams;
                    renderParams.m_color = title.m_color;
                    // The comparison runs before the copy, since copying would hide any
                    // difference; string != compares the text by value.
                    var bTest = m_colorSimpleHighlight.IsDifferent( renderParams.m_alignment, title.m_alignment )
                         || ( renderParams.m_strings != title.m_strTitleText );

                    renderParams.m_alignment = m_colorSimpleHighlight.Clone(title.m_alignment);
                    renderParams.m_strings = title.m_strTitleText;
                    if ( bTest == false )
                    {
                        // Nothing but the colour changed, so the method stops without relocating.
                        break;
                    }

                    ResetLocator( m_listItems[ index ] );
                    return;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion // Public methods

        #region Dependency properties

        /// <summary>
        /// Callback for property EnabledProperty.
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="e">Value passed.</param>
        internal static void onEnabledChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            // Each callback below updates its cached field only when the value really changes,
            // then invalidates the chart. The placement code reads the cached fields, not the
            // dependency properties.
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (Boolean)e.NewValue == temp.m_bEnableSeriesTitleAutoPlacement )
            {
                return;
            }

            temp.m_bEnableSeriesTitleAutoPlacement = (Boolean)e.NewValue;
            temp.InvalidateChartObj( 0u, null );
        }

        /// <summary>
        /// Callback for property SearchCrossingPointProperty.
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="e">Value passed.</param>
        internal static void onSearchCrossingPointChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (Boolean)e.NewValue == temp.m_bSearchCrossingPoint )
            {
                return;
            }

            temp.m_bSearchCrossingPoint = (Boolean)e.NewValue;
            temp.InvalidateChartObj( 0u, null );
        }

        /// <summary>
        /// Callback for property CheckSeriesDataOverlappingProperty.
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="e">Value passed.</param>
        internal static void onCheckSeriesDataOverlappingChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (Boolean)e.NewValue == temp.m_bCheckSeriesDataOverlapping )
            {
                return;
            }

            temp.m_bCheckSeriesDataOverlapping = (Boolean)e.NewValue;
            temp.InvalidateChartObj( 0u, null );
        }

        /// <summary>
        /// Callback for property MaxLocationCandidatesProperty.
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="e">Value passed.</param>
        internal static void onMaxLocationCandidatesChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (UInt32)e.NewValue == temp.m_uMaxLocationCandidates )
            {
                return;
            }

            // A new limit applies at the next candidate build; m_bRecalculate isn't set here, so
            // items keep their current candidates until something else requests a search.
            temp.m_uMaxLocationCandidates = (UInt32)e.NewValue;
            temp.InvalidateChartObj( 0u, null );
        }

        internal static void onCalculateMaxDistanceChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (Boolean)e.NewValue == temp.m_bCalculateMaxDistance )
            {
                return;
            }

            temp.m_bCalculateMaxDistance = (Boolean)e.NewValue;
            // Only this option also sets m_bRecalculate, so the next CalculateLocations runs the
            // search again with or without the sort.
            temp.m_bRecalculate = true;
            temp.InvalidateChartObj( 0u, null );
        }

        /// <summary>
        /// Callback for property UseSeriesTitleLocationsFromFormProperty. 
        /// </summary>
        internal static void onUserPositionedLocationChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            AutoLabelLocator temp = (AutoLabelLocator)obj;

            if( (Boolean)e.NewValue == temp.m_bUseSeriesTitleLocationsFromForm )
            {
                return;
            }

            temp.m_bUseSeriesTitleLocationsFromForm = (Boolean)e.NewValue;
            temp.InvalidateChartObj( 0u, null );
        }

        /// <summary>
        /// Coerces MaxLocationCandidates: 0 becomes 1 and larger values pass unchanged. This keeps
        /// the thinning division in m_OnSetLocationFromCandidates from dividing by zero.
        /// </summary>
        static internal Object CoerceOffsetX( DependencyObject d, Object oValue )
        {
            UInt32 temp = (UInt32)oValue;
            if( temp < 1 )
            {
                temp = 1;
            }
            return temp;
        }

        /// <summary>
        /// Dependency property for enabling series title automatic placement.
        /// </summary>
        [Description( "Gets or sets if enable automatic series title placement. This is a dependency property." )]
        public Boolean Enabled
        {
            get
            {
                // Reads the dependency property; the field that placement uses is kept in step by
                // onEnabledChanged.
                return (Boolean)GetValue( EnabledProperty );
            }
            set
            {
                SetValue( EnabledProperty, value );
            }
        }

        /// <summary>
        /// Dependency property to search crossing points in automatic series title placement.
        /// </summary>
        [Description( "Gets or sets if enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually. This is a dependency property." )]
        public Boolean SearchCrossingPoint
        {
            get
            {
                return (Boolean)GetValue( SearchCrossingPointProperty );
            }
            set
            {
                SetValue( SearchCrossingPointProperty, value );
            }
        }

        /// <summary>
        /// Dependency property to search if series title overlaps with series data in automatic series title placement.
        /// </summary>
        [Description( "Gets or sets if enable checking of label overlap with series data. Disabling this increases performance, but decreases quality. This is a dependency property." )]
        public Boolean CheckSeriesDataOverlapping
        {
            get
            {
                return (Boolean)GetValue( CheckSeriesDataOverlappingProperty );
            }
            set
            {
                SetValue( CheckSeriesDataOverlappingProperty, value );
            }
        }

        /// <summary>
        /// Dependency property maximum number of title location candidates in auto-place.
        /// </summary>
        [Description( "Gets or sets maximum number of candidate locations for title. Reducing this would result faster location calculation. This is a dependency property." )]
        public UInt32 MaxLocationCandidates
        {
            get
            {
                return (UInt32)GetValue( MaxLocationCandidatesProperty );
            }
            set
            {
                SetValue( MaxLocationCandidatesProperty, value );
            }
        }
        
        /// <summary>
        /// Dependency property to set if enable max distance calculation.
        /// </summary>
        [Description( "Gets or sets if enable auto location with maximum distance calculation. If not applied, speeds things up a bit. This is a dependency property." )]
        public Boolean CalculateMaxDistance
        {
            get
            {
                return (Boolean)GetValue( CalculateMaxDistanceProperty );
            }
            set
            {
                SetValue( CalculateMaxDistanceProperty, value );
            }
        }

        /// <summary>
        /// Dependency property to set if enable user manually located series titles.
        /// </summary>
        [Description( "Gets or sets if use series title locations as shown on form. May cause minor overlapping. This is a dependency property." )]
        public Boolean UseSeriesTitleLocationsFromForm
        {
            get
            {
                return (Boolean)GetValue( UseSeriesTitleLocationsFromFormProperty );
            }
            set
            {
                SetValue( UseSeriesTitleLocationsFromFormProperty, value );
            }
        }

        #endregion // Dependency properties

        /// <summary>
        /// dependency property for enabling series title automatic placement.
        /// </summary>
        static public readonly DependencyProperty EnabledProperty = DependencyProperty.Register
           (
             "Enabled",
             typeof( Boolean ),
             typeof( AutoLabelLocator ),
             new PropertyMetadata( 
                 false,
                 new PropertyChangedCallback( onEnabledChanged )
             )
           );

        /// <summary>
        /// dependency property to search crossing points in automatic series title placement.
        /// </summary>
        public static readonly DependencyProperty SearchCrossingPointProperty = DependencyProperty.Register
        (
            "SearchCrossingPoint",
            typeof( Boolean ),
            typeof( AutoLabelLocator ),
            new PropertyMetadata
            (
                true,
                new PropertyChangedCallback( onSearchCrossingPointChanged )
            )
        );

        /// <summary>
        /// dependency property to search if series title overlaps with series data in automatic series title placement.
        /// </summary>
        public static readonly DependencyProperty CheckSeriesDataOverlappingProperty = DependencyProperty.Register
        (
            "CheckSeriesDataOverlapping",
            typeof( Boolean ),
            typeof( AutoLabelLocator ),
            new PropertyMetadata
            (
                true,
                new PropertyChangedCallback( onCheckSeriesDataOverlappingChanged )
            )
        );

        /// <summary>
        /// Dependency property for maximum number of title location candidates in auto-place.
        /// </summary>
        public static readonly DependencyProperty MaxLocationCandidatesProperty = ChartNode.RegisterDependencyProperty< UInt32, AutoLabelLocator >
        (
            "MaxLocationCandidates",
            50u,
            new PropertyChangedCallback( onMaxLocationCandidatesChanged ),
            new ChartNode.CoerceValueDelegate( CoerceOffsetX ),
            null
        );

        /// <summary>
        /// Dependency property to set to enable calculation of max distance transform.
        /// </summary>
        public static readonly DependencyProperty CalculateMaxDistanceProperty = DependencyProperty.Register
        (
            "CalculateMaxDistance",
            typeof( Boolean ),
            typeof( AutoLabelLocator ),
            new PropertyMetadata
            (
                true,
                new PropertyChangedCallback( onCalculateMaxDistanceChanged )
            )
        );

        /// <summary>
        /// Dependency property to set if enable user manually located series titles.
        /// </summary>
        static public readonly DependencyProperty UseSeriesTitleLocationsFromFormProperty = DependencyProperty.Register
           (
             "UseSeriesTitleLocationsFromForm",
             typeof( Boolean ),
             typeof( AutoLabelLocator ),
             new PropertyMetadata( 
                 true,
                 new PropertyChangedCallback( onUserPositionedLocationChanged )
             )
           );

        /// <summary>
        /// A Freezable clone starts from a fresh instance made by the parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AutoLabelLocator();
        }

        /// <summary>
        /// The collections are assigned by reference, so the clone and the source share the same
        /// item lists, series-point cache and list lock object, while the counters and flags are
        /// copied as values.
        /// </summary>
        protected override void ClonePrivates( Freezable sourceFreezable )
        {
            base.ClonePrivates( sourceFreezable );
            AutoLabelLocator source = sourceFreezable as AutoLabelLocator;

            this.m_listItems = source.m_listItems;
            this.m_iCountListItems = source.m_iCountListItems;

            this.m_listNonMovableItems = source.m_listNonMovableItems;
            this.m_iCountNonMovableItems = source.m_iCountNonMovableItems;

            this.m_dicSeriesPoints = source.m_dicSeriesPoints;

            this.m_bRecalculate = source.m_bRecalculate;
            this.m_bXAxisScrolling = source.m_bXAxisScrolling;
        }
    }
}
