/*
 * Fetches map image tiles on background workers and draws them above or below a chart map. SetView
 * records the visible longitude/latitude box and pixel size. FetchTiles picks a zoom level and
 * queues the missing tiles round-robin onto the TileProvider workers. OnTileFetched stores each
 * arrival in m_tileCache and schedules a redraw through the dispatcher draw timer. Draw runs on
 * the chart's dispatcher thread: it lays the tiles out without gaps, builds textures when first
 * needed and queues any tiles it still lacks. m_fetchState allows one fetch pass at a time and
 * parks newer views as Pending until the refresh timer or the pass's last tile replays them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalEnums;
using IDDContainer = ElvaRo.WPF.ChartingMVVM.IDDContainer;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// A tile layer object
    /// </summary>
    [Serializable]
    [Description("Map tile layer. Get image to front or back of map.")]
    public class TileLayer : ChartNode, IDDContainer
    {
        // Joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/TileLayer.cs: fields this class reads and never declared.
        internal State m_eState = DragMode.NothingClicked;
        internal int m_iFetchCount = 0;
        #region Dependency properties CLR accessors

        /// <summary>
        /// Alpha level
        /// </summary>
        public static readonly DependencyProperty AlphaLevelProperty =
            DependencyProperty.Register(
            "AlphaLevel", typeof(int), typeof(TileLayer),
            new PropertyMetadata(255, new PropertyChangedCallback(OnAlphaLevelChanged)));

        /// <summary>
        /// Copies the new value into m_iAlphaLevel, which DrawBitmap reads when blending tiles
        /// drawn through GDI. An equal value returns before the chart is invalidated, so setting
        /// the same alpha twice causes no redraw.
        /// </summary>
        internal static void OnAlphaLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            int newValue = (System.Int32)e.NewValue;
            if (owner.m_iAlphaLevel == newValue)
                return;
            owner.m_iAlphaLevel = newValue;
            owner.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets tile layer alpha level. Valid range is 0..255. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tile layer alpha level. Valid range is 0..255. This is a dependency property.")]
        public int AlphaLevel
        {
            // DependencyObject.GetValue verifies thread access, so code that runs on fetch or
            // timer threads reads the m_ mirror fields rather than this getter.
            get { return (int)GetValue(AlphaLevelProperty); }
            set { SetValue(AlphaLevelProperty, value); }
        }
               
        /// <summary>
        /// Above vector map property
        /// </summary>
        public static readonly DependencyProperty AboveVectorMapProperty =
            DependencyProperty.Register(
            "AboveVectorMap", typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true, new PropertyChangedCallback(OnAboveVectorMapChanged)));

        /// <summary>
        /// Keeps m_bAboveVectorMap in step with the property and invalidates the chart only when
        /// the value really changes.
        /// </summary>
        internal static void OnAboveVectorMapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            bool newValue = (System.Boolean)e.NewValue;
            if (owner.m_bAboveVectorMap == newValue)
                return;
            owner.m_bAboveVectorMap = newValue;
            owner.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets if layer is drawn above or below map. Default is above (true). This is a dependency property.
        /// </summary>
        [Description("Gets or sets if layer is drawn above or below map. Default is above (true). This is a dependency property.")]
        public bool AboveVectorMap
        {
            get { return (bool)GetValue(AboveVectorMapProperty); }
            set { SetValue(AboveVectorMapProperty, value); }
        }

        /// <summary>
        /// Layer type enumeration
        /// </summary>
        public enum LayerType
        {
            /// <summary>
            /// Street map
            /// </summary>
            Street,
            /// <summary>
            /// Satellite image
            /// </summary>
            Satellite,
            /// <summary>
            /// Street night mode
            /// </summary>
            StreetNight,
            /// <summary>
            /// Terrain day mode
            /// </summary>
            TerrainDay,
            /// <summary>
            /// Terrain night mode
            /// </summary>
            TerrainNight
        }
        
        /// <summary>
        /// Layer type property
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(
            "Type", typeof(LayerType), typeof(TileLayer),
            new PropertyMetadata(LayerType.Street, new PropertyChangedCallback(OnTypeChanged)));

        /// <summary>
        /// A layer type change throws away everything fetched for the old type: queued tiles are
        /// cancelled, both caches are emptied, the fetchers restart and the view is fetched again.
        /// </summary>
        internal static void OnTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            LayerType newValue = (LayerType)e.NewValue;
            if (newValue == owner.m_layerType)
                return;
         
            owner.m_layerType = newValue;

            // Queued requests for the old type are pulled from their fetcher queues before the
            // cache is emptied, so workers stop spending time on images of the wrong type.
            owner.CancelTiles(owner.m_tileCache);
            // -1 never equals a computed zoom level. The next SetView therefore skips its
            // unchanged-view early return, and FetchTiles takes the zoom-change branch that
            // rebuilds the whole tile list.
            owner.m_iLastZoomLevel = -1;
            owner.m_fetchState = FetchState.Idle;
            // All five defined LayerType values are listed here, so any of them takes the else
            // branch and re-enables all m_iFetcherCount workers. Only a value outside the enum
            // drops the layer to one fetcher.
            if (owner.m_layerType != LayerType.Street &&
                owner.m_layerType != LayerType.Satellite &&
                owner.m_layerType != LayerType.StreetNight &&
                owner.m_layerType != LayerType.TerrainDay &&
                owner.m_layerType != LayerType.TerrainNight)
            {
                owner.m_iActiveFetcherCount = 1;
            }
            else
            {
                owner.m_iActiveFetcherCount = owner.m_iFetcherCount;
            }

            // Locked because OnTileFetched adds to m_tileCache from fetch threads under the same
            // lock.
            lock (owner.m_tileCache)
            {
                owner.m_tileCache.Clear();
                owner.m_drawnTiles.Clear();
            }

            owner.RestartFetchers();

            // The stored view is replayed through SetView only when the state has left Idle after
            // the fetchers restart. Otherwise the chart is just invalidated, and the next view
            // change starts the fetch.
            if (owner.m_fetchState != FetchState.Idle)
                owner.SetView(owner.m_lonWest, owner.m_latNorth, owner.m_lonWidth, owner.m_latHeight, owner.m_xPixels, owner.m_yPixels);
            else
                owner.InvalidateChart(0, null);
        }
        
        /// <summary>
        /// Gets or sets layer type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets layer type. This is a dependency property.")]
        public LayerType Type
        {
            get { return (LayerType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Tile size enumeration
        /// </summary>
        public enum TileSize
        {
            /// <summary>
            /// 512x512 size
            /// </summary>
            [EnumMember(Value = "512")]
            Size512,
            /// <summary>
            /// 256x256 size
            /// </summary>
            [EnumMember(Value = "256")]
            Size256
        }

        /// <summary>
        /// Tile size property
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(
            "Size", typeof(TileSize), typeof(TileLayer),
            new PropertyMetadata(TileSize.Size512, new PropertyChangedCallback(OnSizeChanged)));

        /// <summary>
        /// Runs the same reset sequence as OnTypeChanged: cancel queued tiles, force a full refetch
        /// through m_iLastZoomLevel = -1, clear both caches, restart the fetchers and replay or
        /// invalidate.
        /// </summary>
        internal static void OnSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            TileSize newValue = (TileSize)e.NewValue;
            if (newValue == owner.m_tileSize)
                return;
            
            owner.m_tileSize = newValue;

            owner.CancelTiles(owner.m_tileCache);
            owner.m_iLastZoomLevel = -1;
            owner.m_fetchState = FetchState.Idle;
            
            // Both TileSize values are listed, so a defined size keeps the full fetcher count;
            // only an out-of-range value leaves a single active fetcher.
            if (owner.m_tileSize != TileSize.Size256 && owner.m_tileSize != TileSize.Size512)
            {
                owner.m_iActiveFetcherCount = 1;
            }
            else
            {
                owner.m_iActiveFetcherCount = owner.m_iFetcherCount;
            }
            lock (owner.m_tileCache)
            {
                owner.m_tileCache.Clear();
                owner.m_drawnTiles.Clear();
            }

            owner.RestartFetchers();

            if (owner.m_fetchState != FetchState.Idle)
                owner.SetView(owner.m_lonWest, owner.m_latNorth, owner.m_lonWidth, owner.m_latHeight, owner.m_xPixels, owner.m_yPixels);
            else
                owner.InvalidateChart(0, null);
        }
        
        /// <summary>
        /// Gets or sets tile layer image size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tile layer image size. This is a dependency property.")]
        public TileSize Size
        {
            get { return (TileSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// PPI values enumeration
        /// </summary>
        public enum TilePPI
        {
            /// <summary>
            /// PPI is 100
            /// </summary>
            [EnumMember(Value = "100")]
            PPI100,
            /// <summary>
            /// PPI is 200
            /// </summary>
            [EnumMember(Value = "200")]
            PPI200,
            /// <summary>
            /// PPI is 400
            /// </summary>
            [EnumMember(Value = "400")]
            PPI400
        }

        /// <summary>
        /// Tile PPI property
        /// </summary>
        public static readonly DependencyProperty PPIProperty =
            DependencyProperty.Register(
            "PPI", typeof(TilePPI), typeof(TileLayer),
            new PropertyMetadata(TilePPI.PPI200, new PropertyChangedCallback(OnPPIChanged)));

        /// <summary>
        /// A PPI change discards cached and queued tiles in the same way as a type or size change,
        /// because images rendered at another PPI are not reused.
        /// </summary>
        internal static void OnPPIChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            TilePPI newValue = (TilePPI)e.NewValue;
            if (newValue == owner.m_tilePPI)
                return;
     
            owner.m_tilePPI = newValue;
       
            owner.CancelTiles(owner.m_tileCache);
            owner.m_iLastZoomLevel = -1;
            owner.m_fetchState = FetchState.Idle;

            // support only for PPI100/200/400 for now
            if (owner.m_tilePPI == TilePPI.PPI100 ||
                owner.m_tilePPI == TilePPI.PPI200 ||
                owner.m_tilePPI == TilePPI.PPI400)
            {
                owner.m_iActiveFetcherCount = owner.m_iFetcherCount;
            }
            else
            {
                owner.m_iActiveFetcherCount = 1;
            }
            lock (owner.m_tileCache)
            {
                owner.m_tileCache.Clear();
                owner.m_drawnTiles.Clear();
            }

            owner.RestartFetchers();

            if (owner.m_fetchState != FetchState.Idle)
                owner.SetView(owner.m_lonWest, owner.m_latNorth, owner.m_lonWidth, owner.m_latHeight, owner.m_xPixels, owner.m_yPixels);
            else
                owner.InvalidateChart(0, null);
        }
        
        /// <summary>
        /// Gets or sets tile PPI parameter to render labels and icons in different sizes. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tile PPI parameter to render labels and icons in different sizes. This is a dependency property.")]
        public TilePPI PPI
        {
            get { return (TilePPI)GetValue(PPIProperty); }
            set { SetValue(PPIProperty, value); }
        }
        
        /// <summary>
        /// Max zoom level property
        /// </summary>
        public static readonly DependencyProperty MaxZoomLevelProperty =
            DependencyProperty.Register(
            "MaxZoomLevel", typeof(int), typeof(TileLayer),
            new PropertyMetadata(23, new PropertyChangedCallback(OnMaxZoomLevelChanged)));

        /// <summary>
        /// Only stores the cap and invalidates. The new limit takes effect in the next
        /// CalculateZoomLevel and FetchTiles pass, where a changed zoom level clears the cache.
        /// </summary>
        internal static void OnMaxZoomLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            int newValue = (System.Int32)e.NewValue;
            if (owner.m_iMaxZoomLevel == newValue)
                return;
                                    
            owner.m_iMaxZoomLevel = newValue;
            owner.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets maximum zoom level. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum zoom level. This is a dependency property.")]
        public int MaxZoomLevel
        {
            get { return (int)GetValue(MaxZoomLevelProperty); }
            set { SetValue(MaxZoomLevelProperty, value); }
        }
                
        /// <summary>
        /// Visible property
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(
            "Visible", typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Draw returns early while m_bVisible is false, so hiding the layer keeps the cache and
        /// the fetch state as they are.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            bool newValue = (System.Boolean)e.NewValue;
            if (owner.m_bVisible == newValue)
                return;

            owner.m_bVisible = newValue;
            owner.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets visible state. This is a dependency property.
        /// </summary>
        [Description("Gets or sets visible state. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        
        /// <summary>
        /// Cache images property
        /// </summary>
        public static readonly DependencyProperty CacheImagesProperty =
            DependencyProperty.Register(
            "CacheImages", typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true, new PropertyChangedCallback(OnCacheImagesChanged)));

        internal static void OnCacheImagesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            bool newValue = (System.Boolean)e.NewValue;
            if (owner.m_bCacheImages == newValue)
                return;

            // Draw also reads m_bCacheImages to decide whether the previously drawn tiles are
            // painted under gaps.
            owner.m_bCacheImages = newValue;

            // Reload(false) runs only when caching is switched off and the layer type is none of
            // the five listed values. For any defined LayerType, this change therefore just
            // mirrors the flag and invalidates.
            if (!owner.m_bCacheImages &&
                owner.m_layerType != LayerType.Satellite &&
                owner.m_layerType != LayerType.Street &&
                owner.m_layerType != LayerType.StreetNight &&
                owner.m_layerType != LayerType.TerrainDay &&
                owner.m_layerType != LayerType.TerrainNight)
            {
                owner.Reload(false);
            }

            owner.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions. This is a dependency property.")]
        public bool CacheImages
        {
            get { return (bool)GetValue(CacheImagesProperty); }
            set { SetValue(CacheImagesProperty, value); }
        }

        /// <summary>
        /// Cache fetch count property
        /// </summary>
        public static readonly DependencyProperty CacheFetchCountProperty =
            DependencyProperty.Register(
            "CacheFetchCount", typeof(int), typeof(TileLayer),
            new PropertyMetadata(0, new PropertyChangedCallback(OnCacheFetchCountChanged)));

        internal static void OnCacheFetchCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        { }

        /// <summary>
        /// Gets cache fetch count. Use to enhance your cache usage. This is a dependency property.
        /// </summary>
        [Description("Gets cache fetch count. Use to enhance your cache usage. This is a dependency property.")]
        [DefaultValue(true)]
        public int CacheFetchCount
        {
            get { return (int)GetValue(CacheFetchCountProperty); }
        }
        
        /// <summary>
        /// Dependency property to follow the usage of MapQuest server calls
        /// </summary>
        public static readonly DependencyProperty MapQuestServerCallCountProperty =
            DependencyProperty.Register(
            "MapQuestServerCallCount", typeof(int), typeof(TileLayer),
            new PropertyMetadata(0, new PropertyChangedCallback(OnMapQuestServerCallCountChanged)));

        internal static void OnMapQuestServerCallCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        { }

        /// <summary>
        /// Gets MapQuest server call count. This is a dependency property.
        /// </summary>
        [Description("Gets MapQuest server call count. This is a dependency property.")]
        public int MapQuestServerCallCount
        {
            get { return (int)GetValue(MapQuestServerCallCountProperty); }
        }
                
        /// <summary>
        /// HERE application id property. Get your own from here.com
        /// </summary>
        public static readonly DependencyProperty HEREApiKeyProperty =
            DependencyProperty.Register(
            "HEREApiKey", typeof(string), typeof(TileLayer),
            new PropertyMetadata("", new PropertyChangedCallback(OnHEREApiKeyChanged)));

        /// <summary>
        /// Changing the key only invalidates; tiles already cached or queued are not fetched again
        /// here.
        /// </summary>
        internal static void OnHEREApiKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            string newValue = (System.String)e.NewValue;
            if (owner.m_strHEREApiKey == newValue)
                return;

            owner.m_strHEREApiKey = newValue;
            
            owner.InvalidateChart(0, null);
        }

        // Joined from 016 Maps/TileLayer.cs HasLicenseData (the chart draws a tile layer and its credit only with a key).
        internal bool HasLicenseData() {
            // A null or empty key counts as no license data; HasHEREApiKey applies the same test.
            return !string.IsNullOrEmpty(m_strHEREApiKey);
        }

        /// <summary>
        /// Gets or sets ApiKey from HERE map provider.
        /// </summary>
        [Description("Gets or sets ApiKey from HERE map provider.")]
        public string HEREApiKey
        {
            get { return (string)GetValue(HEREApiKeyProperty); }
            set { SetValue(HEREApiKeyProperty, value); }
        }
        
        /// <summary>
        /// HEREUseProduction property
        /// </summary>
        public static readonly DependencyProperty HEREUseProductionProperty =
            DependencyProperty.Register(
            "HEREUseProduction", typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true, new PropertyChangedCallback(OnHEREUseProductionChanged)));

        /// <summary>
        /// Mirrors the flag and invalidates; tiles already cached are kept.
        /// </summary>
        internal static void OnHEREUseProductionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TileLayer owner = (TileLayer)sender;
            bool newValue = (System.Boolean)e.NewValue;
            if (owner.m_bHEREUseProduction == newValue)
                return;

            owner.m_bHEREUseProduction = newValue;

            owner.InvalidateChart(0, null);
        }

         /// <summary>
        /// Gets or sets if use production server of HERE map provider.
        /// </summary>
        [Description("Gets or sets if use production server of HERE map provider.")]
        public bool HEREUseProduction
        {
            get { return (bool)GetValue(HEREUseProductionProperty); }
            set{ SetValue(HEREUseProductionProperty, value); }
        }    

        #endregion
                  
        /// <summary>
        /// Delegate to fetch failed event
        /// </summary>
        public delegate void TileFetchFailedEventHandler(object sender, TileFetchFailedEventArgs e);

        /// <summary>
        /// Event to notify user if tile fetching failed
        /// </summary>
        public event TileFetchFailedEventHandler TileFetchFailed;

        #region Misc settings and fields

        internal BingOptions m_bingOptions;
        internal MapProvider m_mapProvider = MapProvider.HERE;
        internal LayerType m_layerType = LayerType.Street;
        internal TileSize m_tileSize = TileSize.Size512;

        /// <summary>
        /// These m_ fields mirror the dependency properties so that fetch and timer threads can
        /// read them without GetValue. The property change callbacks keep them in step, and the
        /// constructor and field initializers give them their starting values.
        /// </summary>
        internal int m_iAlphaLevel = 255;
        internal bool m_bAboveVectorMap = true;
        internal TilePPI m_tilePPI = TilePPI.PPI200;
        internal int m_iMaxZoomLevel = 20;
        internal bool m_bVisible = true;
        internal bool m_bCacheImages = true;
        internal string m_strHEREApiKey = "";
        internal bool m_bHEREUseProduction = true;
        
        #endregion

        #region Private fields — DO NOT SERIALIZE

        /// <summary>
        /// NonSerialized fields come back with default values after deserialization, which is why
        /// OnDeserialized and Initialize rebuild them.
        /// </summary>
        [NonSerialized] internal int m_iLayerId;
        [NonSerialized] internal int m_iLayerVersion;
        [NonSerialized] internal Map m_map;
        /// <summary>
        /// Fetch state machine. FetchTiles moves Idle to Fetching and back to Idle, SetView parks
        /// views as Pending while a pass is busy, OnTileFetchFailed can set Blocked, and Draw turns
        /// Cancelled back into Idle. The transitions in SetView, FetchTiles, OnRefreshTimer,
        /// OnTileFetched and Draw are made under m_stateLock.
        /// </summary>
        [NonSerialized] internal FetchState m_fetchState;
        [NonSerialized] private object m_stateLock;
        /// <summary>
        /// Maps Tile.GetTileKey(x, y, zoom) to a Tile. Within this class, only OnTileFetched adds
        /// entries. The hashtable itself is the lock object for access from fetch threads.
        /// </summary>
        [NonSerialized] internal System.Collections.Hashtable m_tileCache;
        /// <summary>
        /// Snapshot of the up-to-date tiles from the last Draw that found nothing to request. When
        /// m_bCacheImages is on, Draw paints these under any gaps in the current view.
        /// </summary>
        [NonSerialized] private System.Collections.Hashtable m_drawnTiles;
        /// <summary>
        /// Column and row counts recorded when FetchTiles sees a zoom change. Draw does nothing
        /// while either count is 0 or less, so nothing is drawn before the first fetch pass.
        /// </summary>
        [NonSerialized] private int m_iTilesX;
        [NonSerialized] private int m_iTilesY;
        /// <summary>
        /// View parked by SetView while a pass is running. OnRefreshTimer replays it, or
        /// OnTileFetched does when the pass's last tile arrives.
        /// </summary>
        [NonSerialized] private double m_pendingLonWest;
        [NonSerialized] private double m_pendingLatNorth;
        [NonSerialized] private double m_pendingLonWidth;
        [NonSerialized] private double m_pendingLatHeight;
        [NonSerialized] private double m_pendingXPixels;
        [NonSerialized] private double m_pendingYPixels;
        /// <summary>
        /// View used by the last FetchTiles pass. m_lonWest and m_latNorth give one corner;
        /// FetchTiles, Draw and RemoveNonvisibleTiles derive the far corner from the width and
        /// height.
        /// </summary>
        [NonSerialized] internal double m_lonWest;
        [NonSerialized] internal double m_latNorth;
        [NonSerialized] internal double m_lonWidth;
        [NonSerialized] internal double m_latHeight;
        [NonSerialized] private double m_xPixels;
        [NonSerialized] private double m_yPixels;
        /// <summary>
        /// Zoom level and half-open tile range [first, end) covered by the m_drawnTiles snapshot.
        /// </summary>
        [NonSerialized] private int m_drawnZoomLevel;
        [NonSerialized] private int m_drawnFirstX;
        [NonSerialized] private int m_drawnFirstY;
        [NonSerialized] private int m_drawnEndX;
        [NonSerialized] private int m_drawnEndY;
        /// <summary>
        /// Number of tiles queued in the current pass. OnTileFetched decrements it and treats 0 or
        /// below as the end of the pass.
        /// </summary>
        [NonSerialized] internal int m_iTilesPending;
        /// <summary>
        /// Thread-pool timer that fires at once and then every second to replay a Pending view. It
        /// is disposed when the view is unchanged and idle, when the pending view is taken over,
        /// and when a current tile arrives.
        /// </summary>
        [NonSerialized] private System.Threading.Timer m_refreshTimer;
        /// <summary>
        /// Dispatcher timer that turns tile arrivals into a deferred redraw on the UI thread. Each
        /// tick stops it, so every Start acts as a one-shot.
        /// </summary>
        [NonSerialized] private System.Windows.Threading.DispatcherTimer m_drawTimer;
        /// <summary>
        /// Measures the time since the last dispatch or mid-pass redraw. OnTileFetched redraws
        /// mid-pass once it exceeds m_iRedrawIntervalMs.
        /// </summary>
        [NonSerialized] private System.Diagnostics.Stopwatch m_fetchStopwatch;
        [NonSerialized] private System.DateTime m_lastRequestTime;
        /// <summary>
        /// Worker array of length m_iFetcherCount. Tiles are spread round-robin over the first
        /// m_iActiveFetcherCount workers, starting at m_iNextFetcher.
        /// </summary>
        [NonSerialized] private TileProvider[] m_fetchers;
        [NonSerialized] private int m_iActiveFetcherCount;
        [NonSerialized] private int m_iNextFetcher;
        [NonSerialized] private int m_iFetcherCount;
        /// <summary>
        /// Texture indexes queued by AddTextureToFree and released through the chart by
        /// FreePendingTextures or Dispose. Negative entries are removed without a call.
        /// </summary>
        [NonSerialized] private List<int> m_texturesToFree;
        /// <summary>
        /// Set by OnTileFetched when the cache grows past four times the visible tile count; the
        /// next render-device Draw clears it and trims the cache.
        /// </summary>
        [NonSerialized] private bool m_bRemoveObsoleteTiles;
        /// <summary>
        /// Guards OnDrawTimerTick so that a tick arriving during a redraw reschedules itself
        /// instead of nesting.
        /// </summary>
        [NonSerialized] private bool m_bRedrawing;
        /// <summary>
        /// Tile count of the last drawn view, written by Draw and compared with the cache size in
        /// OnTileFetched.
        /// </summary>
        [NonSerialized] private int m_iVisibleTileCount;
        /// <summary>
        /// Zoom level of the last FetchTiles pass after clamping; Draw and RemoveNonvisibleTiles
        /// use it to compute keys.
        /// </summary>
        [NonSerialized] internal int m_iZoomLevel;

        /// <summary>
        /// Loaded from the embedded Images.emblem.png resource under PointDouble's namespace. It is
        /// reloaded in the constructor and in OnDeserialized, because field initializers don't run
        /// during deserialization.
        /// </summary>
        [NonSerialized]
        internal m_bitmapData m_emblemImage = InternalChartTools.CreateImageBuffer(ChartTools.ImageFromResourceFullName(typeof(PointDouble).Namespace + ".Images.emblem.png", Assembly.GetExecutingAssembly()));
        [NonSerialized] internal int m_iRedrawIntervalMs = 2000;
        /// <summary>
        /// Stepped by AdvanceRequestCycle.
        /// </summary>
        [NonSerialized] internal int m_iRequestCycle = 1;
        [NonSerialized] private int m_iFirstTileX = -1000;
        [NonSerialized] private int m_iFirstTileY = -1000;
        [NonSerialized] private int m_iLastZoomLevel = -1;
        [NonSerialized] private int m_iRequestDelayMs = 1000;
        /// <summary>
        /// atan(sinh(pi)) converted to degrees, about 85.05, is the Web Mercator latitude limit.
        /// FetchTiles skips tiles whose TileToLatLon latitude falls outside (-limit, limit].
        /// </summary>
        [NonSerialized] private double m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

        #endregion

        #region Instance fields

        /// <summary>
        /// Private indicator if CPC is in progress.
        /// </summary>
        private bool m_bIsInCPC;

        /// <summary>
        /// Synchronization lock for the IsInCPC check.
        /// </summary>
        private Object m_oIsInCPC = new Object();

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TileLayer()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner chart</param>
        public TileLayer(Map owner) : base(owner)
        {
            m_iAlphaLevel = 255;
            m_bAboveVectorMap = true;
            m_tilePPI = TilePPI.PPI200;
            m_iMaxZoomLevel = 20;
            m_bVisible = true;
            m_bCacheImages = true;
            m_strHEREApiKey = "";
            m_bHEREUseProduction = true;
            
            m_emblemImage = InternalChartTools.CreateImageBuffer(ChartTools.ImageFromResourceFullName(typeof(PointDouble).Namespace + ".Images.emblem.png", Assembly.GetExecutingAssembly()));
            m_iRedrawIntervalMs = 2000;

            // Fetch timing configuration.
            m_iRequestCycle = 1;
            m_iFirstTileX = -1000;
            m_iFirstTileY = -1000;
            m_iLastZoomLevel = -1;
            m_iRequestDelayMs = 1000;
            this.m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

            m_oIsInCPC = new Object();

            m_map = owner;

            // Initialize builds the workers, caches and timers after the field values above are in
            // place.
            Initialize();
        }

        #endregion
        #region Disposal

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when disposing is true; the references below are
            // set to null either way.
            if (disposing)
            {
                // Runs first because it walks both caches, which are emptied further down.
                ReleaseDrawData(FreeDrawDataReason.Disposing);

                if (m_drawTimer != null)
                {
                    m_drawTimer.Stop();
                    // The handler is detached so that later ticks no longer call OnDrawTimerTick
                    // on a disposed layer.
                    m_drawTimer.Tick -= this.OnDrawTimerTick;
                    m_drawTimer = null;
                }
                if (m_refreshTimer != null)
                {
                    m_refreshTimer.Dispose();
                    m_refreshTimer = null;
                }
                // Each non-null worker is stopped and aborted, and its slot is cleared.
                if (m_fetchers != null)
                {
                    for (int i = 0, nLength = m_fetchers.Length; i < nLength; i++)
                    {
                        if (m_fetchers[i] != null)
                        {
                            m_fetchers[i].Stop();
                            m_fetchers[i].Abort();
                            m_fetchers[i] = null;
                        }
                    }
                }
                // Only cache values that implement IDisposable are disposed; the tables are then
                // cleared.
                if (m_tileCache != null)
                {
                    foreach (DictionaryEntry de in m_tileCache)
                    {
                        IDisposable d = (de.Value as IDisposable);
                        if (d != null)
                        {
                            d.Dispose();
                        }
                    }
                    m_tileCache.Clear();
                }
                if (m_drawnTiles != null)
                {
                    foreach (DictionaryEntry de in m_drawnTiles)
                    {
                        IDisposable d = (de.Value as IDisposable);
                        if (d != null)
                        {
                            d.Dispose();
                        }
                    }
                    m_drawnTiles.Clear();
                }
                // Takes the layer out of its map's TileLayers collection so that the map no longer
                // holds it.
                if (m_map != null && m_map.TileLayers != null)
                {
                    m_map.TileLayers.Remove(this);
                }
                // m_map is still set at this point, and FreeTexture reaches the chart through it;
                // m_map is set to null only after this block.
                if (m_texturesToFree != null)
                {
                    while (m_texturesToFree.Count > 0)
                    {
                        int i = m_texturesToFree[0];
                        if (0 <= i)
                        {
                            InternalChartTools.FreeTexture(m_map.m_ownerView.m_chart, ref i);
                        }
                        m_texturesToFree.RemoveAt(0);
                    }
                }
                if (m_bingOptions != null)
                {
                    m_bingOptions.Dispose();
                }
                // Matches the subscription made in Initialize.
                AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException);
            }

            m_map = null;
            m_fetchers = null;
            m_oIsInCPC = null;
            m_fetchStopwatch = null;
            m_stateLock = null;
            m_bingOptions = null;

            base.Dispose(disposing);
        }
        /// <summary>
        /// Called through IDDContainer and forwards to ReleaseDrawData with the PropertyChanged
        /// reason.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            ReleaseDrawData(FreeDrawDataReason.PropertyChanged);
        }
        /// <summary>
        /// Calls FreeDrawData on every Tile in both m_tileCache and m_drawnTiles. Both tables must
        /// exist, which holds once Initialize has run.
        /// </summary>
        internal void ReleaseDrawData(FreeDrawDataReason reason)
        {
            foreach (Object obj in m_tileCache.Values)
            {
                ((Tile)obj).FreeDrawData();
            }
            foreach (Object obj in m_drawnTiles.Values)
            {
                ((Tile)obj).FreeDrawData();
            }
        }

        #endregion

        #region Construction support

        /// <summary>
        /// Loops over all m_iFetcherCount slots, not only the active ones. A worker without an
        /// owner gets this layer attached before Restart.
        /// </summary>
        private void RestartFetchers()
        {
            for (int i = 0; i < m_iFetcherCount; i++)
            {
                if (m_fetchers[i] != null)
                {
                    if (m_fetchers[i].Owner == null)
                    {
                        m_fetchers[i].SetOwner(this);
                    }
                    m_fetchers[i].Restart();
                }
            }
        }

        /// <summary>
        /// Removes tiles that are not near the visible area from the tile cache.
        /// </summary>
        public void RemoveNonvisibleTiles()
        {
            // Keeps only cached tiles inside the current view plus a margin, replacing the cache
            // with a new table that holds just those tiles.
            PointInt firstTile = Tile.LatLonToTile(m_latNorth, m_lonWest, m_iZoomLevel);
            // A three-tile margin on each side keeps nearby tiles for small pans. For example, a
            // first tile of (10, 10) keeps from (7, 7), while (1, 2) clamps to (0, 0).
            int firstTileX = firstTile.X - 3;
            int firstTileY = firstTile.Y - 3;
            if (firstTileX < 0)
                firstTileX = 0;
            if (firstTileY < 0)
                firstTileY = 0;

            PointInt lastTile = Tile.LatLonToTile(m_latNorth + m_latHeight, m_lonWest - m_lonWidth, m_iZoomLevel);
            // Inclusive count plus the far-side margin. For example, a clamped start of 7 and a
            // last tile of 15 give 15 + 3 - 7 + 1 = 12 columns.
            int countX = lastTile.X + 3 - firstTileX + 1;
            int countY = lastTile.Y + 3 - firstTileY + 1;
            Hashtable visibleTiles = new Hashtable(countX * countY);
            int maxTileInt = Tile.GetTileCount(m_iZoomLevel);
            // Keeps the window within the tile count per axis at this zoom level, so keys past the
            // map edge are never looked up.
            if (maxTileInt < firstTileX + countX)
                countX = maxTileInt - firstTileX;
            if (maxTileInt < firstTileY + countY)
                countY = maxTileInt - firstTileY;

            lock (m_tileCache)
            {
                for (int y = 0; y < countY; y++)
                {
                    for (int x = 0; x < countX; x++)
                    {
                        int tileX = x + firstTileX;
                        int tileY = y + firstTileY;
                        long tileIndex = Tile.GetTileKey(tileX, tileY, m_iZoomLevel);
                        if (m_tileCache.ContainsKey(tileIndex))
                        {
                            Tile tile = m_tileCache[tileIndex] as Tile;
                            visibleTiles.Add(tileIndex, tile);
                        }
                    }
                }
                // The filtered table replaces the old one, so every entry outside the window
                // leaves the cache.
                m_tileCache.Clear();
                m_tileCache = visibleTiles;
            }
            // Textures queued for release are freed as part of the same cleanup.
            FreePendingTextures();
        }

        /// <summary>
        /// Drains m_texturesToFree from the front, freeing each non-negative index through the
        /// owning chart; negative entries are just removed.
        /// </summary>
        private void FreePendingTextures()
        {
            while (0 < m_texturesToFree.Count)
            {
                int i = m_texturesToFree[0];
                if (0 <= i)
                {
                    InternalChartTools.FreeTexture(m_map.m_ownerView.m_chart, ref i);
                }
                m_texturesToFree.RemoveAt(0);
            }
        }

        /// <summary>
        /// Builds or rebuilds the runtime state that serialization drops: fetchers, caches, timers
        /// and the stopwatch. It runs from both constructors, and from SetView or SetSubNodeOwners
        /// when m_tileCache is null.
        /// </summary>
        private void Initialize()
        {
            // ServicePointManager.DefaultConnectionLimit is process-wide, so this raises the
            // concurrent HTTP connection limit for every new ServicePoint in the process, not only
            // for tile requests.
            ServicePointManager.DefaultConnectionLimit = 50;

            // Unsubscribing first keeps a single handler when Initialize runs more than once on
            // the same layer.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

            // One worker per processor minus one, lowered to GetMaxTileFetcherCount when that
            // limit is positive and smaller, and at least 1. For example, 8 processors with a
            // limit of 4 give 4 workers, and 1 processor gives 0, raised to 1.
            m_iActiveFetcherCount = Environment.ProcessorCount - 1;

            int n = LightningChart.GetMaxTileFetcherCount();
            if (0 < n && n < m_iActiveFetcherCount)
                m_iActiveFetcherCount = n;
            if (m_iActiveFetcherCount < 1)
                m_iActiveFetcherCount = 1;

            // m_iFetcherCount is the full worker count that type, size and PPI changes and
            // ChildPropertyChanged restore into m_iActiveFetcherCount.
            m_iFetcherCount = m_iActiveFetcherCount;

            // Workers from an earlier Initialize are disposed before the array is replaced.
            if (m_fetchers != null)
            {
                foreach (TileProvider fetcher in m_fetchers)
                {
                    fetcher.Dispose();
                }
            }
            m_fetchers = new TileProvider[m_iActiveFetcherCount];
            for (int i = 0; i < m_iActiveFetcherCount; i++)
            {
                m_fetchers[i] = new TileFetcher(this, i);
            }
            m_iNextFetcher = 0;
            m_stateLock = new Object();
                    
            // Created only once; an existing instance survives repeated Initialize calls.
            if (m_bingOptions == null)
            {
                m_bingOptions = new BingOptions(this);
            }

            if (m_tileCache != null)
            {
                foreach (Tile tile in m_tileCache)
                {
                    tile.Dispose();
                }

                m_tileCache.Clear();
            }
            m_tileCache = new System.Collections.Hashtable();

            if (m_drawnTiles != null)
            {
                foreach (Tile tile in m_drawnTiles)
                {
                    tile.Dispose();
                }

                m_drawnTiles.Clear();
            }
            m_drawnTiles = new System.Collections.Hashtable();

            if (m_refreshTimer != null)
            {
                m_refreshTimer.Dispose();
            }
            // With a due time of 0 and a period of 1000 ms, the first OnRefreshTimer call happens
            // at once on a thread-pool thread. It acts only while the state is Pending.
            m_refreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnRefreshTimer), null, 0, 1000);

            // The dispatcher timer is reused if it exists, and its Tick handler is removed before
            // being added so that it is never attached twice.
            if (m_drawTimer == null)
            {
                m_drawTimer = new DispatcherTimer();
            }
            m_drawTimer.Tick -= this.OnDrawTimerTick;
            m_drawTimer.Tick += this.OnDrawTimerTick;
                           
            m_fetchStopwatch = new Stopwatch();
            // DateTime(0) is the earliest possible value, so it is older than any real request
            // time until FetchTiles or Draw sets m_lastRequestTime.
            m_lastRequestTime = new DateTime(0);
            m_texturesToFree = new List<int>();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        #endregion

        #region Public API

        /// <summary>
        /// Get zoom level
        /// </summary>
        public int GetZoomLevel()
        {
            // Returns the zoom level of the last FetchTiles pass after the minimum of 5 and the
            // MaxZoomLevel cap were applied.
            return m_iZoomLevel;
        }

        #endregion
        #region Internal API

        /// <summary>
        /// Entry point for a new visible area. It fetches directly when idle, parks the view as
        /// Pending while a pass is running, and ignores the call while fetching is Blocked.
        /// </summary>
        internal void SetView(double lonWest, double latNorth, double lonWidth, double latHeight, double xPixels, double yPixels)
        {
            // A layer restored by deserialization has no caches, so they are built lazily on the
            // first view.
            if (m_tileCache == null)
            {
                this.Initialize();
            }
            // An unchanged view at an unchanged zoom has nothing to fetch. When idle, the refresh
            // timer is also dropped so that it stops polling.
            if (this.m_lonWest == lonWest && this.m_latNorth == latNorth &&
              this.m_lonWidth == lonWidth && this.m_latHeight == latHeight &&
              this.m_xPixels == xPixels && this.m_yPixels == yPixels && m_iLastZoomLevel == m_iZoomLevel)
            {
                if (m_fetchState == FetchState.Idle && m_refreshTimer != null)
                {
                    m_refreshTimer.Dispose();
                    m_refreshTimer = null;
                }
                return;
            }
            if (m_fetchState == FetchState.Blocked)
            {
                return;
            }
            lock (m_stateLock)
            {
                // While a pass is busy, the newest view overwrites any earlier pending one, so
                // only the latest view is replayed. If its zoom level differs, tiles queued for
                // the old zoom are cancelled at once.
                if (m_fetchState == FetchState.Fetching || m_fetchState == FetchState.Pending)
                {
                    m_fetchState = FetchState.Pending;
                    m_pendingLonWest = lonWest;
                    m_pendingLatNorth = latNorth;
                    m_pendingLonWidth = lonWidth;
                    m_pendingLatHeight = latHeight;
                    m_pendingXPixels = xPixels;
                    m_pendingYPixels = yPixels;
                    int new_iTileZoomLevel = CalculateZoomLevel(lonWest, latNorth, lonWest + lonWidth, latNorth + latHeight, xPixels, yPixels);
                    if (m_iZoomLevel != new_iTileZoomLevel)
                    {
                        lock (this.m_tileCache)
                        {
                            CancelTiles(this.m_tileCache);
                        }
                    }
                    // The refresh timer fires at once and then every second, so OnRefreshTimer
                    // picks the pending view up as soon as the state allows.
                    this.RestartRefreshTimer();
                    return;
                }
                if (m_fetchState == FetchState.Blocked)
                {
                    m_pendingLonWest = lonWest;
                    m_pendingLatNorth = latNorth;
                    m_pendingLonWidth = lonWidth;
                    m_pendingLatHeight = latHeight;
                    m_pendingXPixels = xPixels;
                    m_pendingYPixels = yPixels;
                    m_fetchState = FetchState.Idle;
                }
            }
            // Reached when the state is Idle or was just reset from Blocked; FetchTiles itself
            // returns if another pass took the state in the meantime.
            this.FetchTiles(lonWest, latNorth, lonWidth, latHeight, xPixels, yPixels);
        }

        internal void AdvanceRequestCycle()
        {
            // (c + 1) % 4 + 1 maps 1 to 3, 3 to 1, 2 to 4 and 4 to 2, so from the initial 1 the
            // cycle alternates between 1 and 3.
            m_iRequestCycle = (m_iRequestCycle + 1) % 4 + 1;
        }

        /// <summary>
        /// Replaces the refresh timer with a fresh one that ticks at once and then every second.
        /// </summary>
        private void RestartRefreshTimer()
        {
            InternalChartTools.DisposeTimer(m_refreshTimer);
            this.m_refreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnRefreshTimer), null, 0, 1000);
        }

        /// <summary>
        /// One fetch pass: computes the zoom level and tile range for the view, chooses which tiles
        /// to request, spreads them over the workers and returns to Idle. The downloads then
        /// complete through OnTileFetched.
        /// </summary>
        private void FetchTiles(double lonWest, double latNorth, double lonWidth, double latHeight, double xPixels, double yPixels)
        {
            FetchState stateBeforeRequest = FetchState.Idle;
            // Only one pass runs at a time; a second caller returns while the state is Fetching.
            lock (m_stateLock)
            {
                if (m_fetchState == FetchState.Fetching)
                {
                    return;
                }
                m_fetchState = FetchState.Fetching;
                stateBeforeRequest = m_fetchState;
            }

            // Stored before the zoom is computed, so Draw, RemoveNonvisibleTiles and
            // OnTypeChanged's replay use this view.
            m_lonWest = lonWest;
            m_latNorth = latNorth;
            m_lonWidth = lonWidth;
            m_latHeight = latHeight;
            m_xPixels = xPixels;
            m_yPixels = yPixels;
            m_iZoomLevel = CalculateZoomLevel(lonWest, latNorth, lonWest + lonWidth, latNorth + latHeight, xPixels, yPixels);

            // The zoom level is kept at 5 or more, forced to 5 when the view spans 180 degrees of
            // longitude or 360 of latitude, and capped at m_iMaxZoomLevel last, so a cap below 5
            // wins. For example, a lonWidth of 200 gives zoom 5.
            if (m_iZoomLevel < 5)
                m_iZoomLevel = 5;

            if (180.0 <= lonWidth || 360 <= latHeight)
            {
                m_iZoomLevel = 5;
            }
            if (m_iMaxZoomLevel < m_iZoomLevel)
                m_iZoomLevel = m_iMaxZoomLevel;

            Tile.GetTileSpan(m_iZoomLevel);
            // Tiles per axis at this zoom level, for example 1 << 5 = 32 at zoom 5; used to clamp
            // the ranges below.
            int maxTileInt = 1 << m_iZoomLevel;

            PointInt bl = Tile.LatLonToTile(latNorth, lonWest, m_iZoomLevel);
            int firstTileX = bl.X;
            int firstTileY = bl.Y;
            if (firstTileX < 0)
                firstTileX = 0;
            if (firstTileY < 0)
                firstTileY = 0;

            // The far corner is latNorth + latHeight and lonWest - lonWidth, clamped before
            // conversion; Draw uses the same formula so both agree on the range.
            double ny = latNorth + latHeight;
            double nx = lonWest - lonWidth;
            if (180.0 < ny) ny = 180.0;
            if (nx < -this.m_maxLatitude) nx = -(this.m_maxLatitude + 0.01);

            PointInt l2 = Tile.LatLonToTile(ny, nx, m_iZoomLevel);
            // Inclusive counts. For example, a first column of 10 and a far column of 12 give 12 +
            // 1 - 10 = 3 columns.
            int lastX = l2.X + 1 - firstTileX;
            int lastY = l2.Y + 1 - firstTileY;
            List<PointInt> tilePositionsToAdd = new List<PointInt>(lastX * lastY);

            // A new zoom level makes every cached tile useless, so the cache is cleared and the
            // whole clamped range is requested.
            if (this.m_iLastZoomLevel != m_iZoomLevel)
            {
                this.m_iLastZoomLevel = m_iZoomLevel;
                lock (this.m_tileCache)
                {
                    this.m_tileCache.Clear();
                }
                // Draw stays inactive until these counts are positive, so they are set only when a
                // zoom change has filled the tile list.
                this.m_iTilesX = lastX;
                this.m_iTilesY = lastY;

                int lastTileX = firstTileX + lastX;
                int lastTileY = firstTileY + lastY;
                if (maxTileInt < lastTileX)
                    lastTileX = maxTileInt;
                if (maxTileInt < lastTileY)
                    lastTileY = maxTileInt;

                // Each tile in the clamped range whose TileToLatLon point has a longitude in
                // [-180, 180) and a latitude within the Mercator limit is requested. No cache
                // check is needed because the cache was just cleared.
                for (int x = firstTileX; x < lastTileX; x++)
                {
                    for (int y = firstTileY; y < lastTileY; y++)
                    {
                        PointDouble2D pm = Tile.TileToLatLon(x, y, this.m_iZoomLevel);
                        if (!(pm.m_X < -180.0) && !(180.0 <= pm.m_X) && !(pm.m_Y <= -this.m_maxLatitude) && !(this.m_maxLatitude < pm.m_Y))
                        {
                            tilePositionsToAdd.Add(new PointInt(x, y));
                        }
                    }
                }

                this.m_iFirstTileX = firstTileX;
                this.m_iFirstTileY = firstTileY;
            }
            else
            {
                // At the same zoom level, work happens only when the first tile shifted. Then
                // tiles missing from the cache, or marked RequireRefresh or Failed, are queued. An
                // unmoved view queues nothing here; Draw requests the tiles that are out of date.
                int tilesXMoved = firstTileX - this.m_iFirstTileX;
                int tilesYMoved = firstTileY - this.m_iFirstTileY;
                this.m_iFirstTileX = firstTileX;
                this.m_iFirstTileY = firstTileY;

                int toX = firstTileX + lastX;
                int toY = firstTileY + lastY;

                if (tilesXMoved != 0 || tilesYMoved != 0)
                {
                    if (maxTileInt < toX)
                        toX = maxTileInt;
                    if (maxTileInt < toY)
                        toY = maxTileInt;

                    for (int x = firstTileX; x < toX; x++)
                    {
                        for (int y = firstTileY; y < toY; y++)
                        {
                            PointDouble2D pm = Tile.TileToLatLon(x, y, this.m_iZoomLevel);
                            if (!(pm.m_X < -180.0) && !(180.0 <= pm.m_X) && !(pm.m_Y <= -this.m_maxLatitude) && !(this.m_maxLatitude < pm.m_Y))
                            {
                                long tileIndex = Tile.GetTileKey(x, y, this.m_iZoomLevel);
                                if (!this.m_tileCache.ContainsKey(tileIndex))
                                {
                                    tilePositionsToAdd.Add(new PointInt(x, y));
                                }
                                else
                                {
                                    Tile tile = (this.m_tileCache[tileIndex] as Tile);
                                    if (tile.State == Tile.TileState.RequireRefresh || tile.State == Tile.TileState.Failed)
                                    {
                                        tilePositionsToAdd.Add(new PointInt(x, y));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reset again below when tiles are dispatched, and then counts only the tiles that
            // were actually queued.
            int tileCount = tilePositionsToAdd.Count;
            this.m_iTilesPending = tileCount;

            int tileZoomLevel = this.m_iZoomLevel;
            LayerType layerType = this.m_layerType;

            if (0 < tileCount && stateBeforeRequest != FetchState.Pending)
            {
                DateTime requestTime = DateTime.Now;

                // All workers are paused while the queues are filled and started together
                // afterwards, so none runs on a half-built batch.
                foreach (TileProvider worker in this.m_fetchers)
                {
                    worker.SetRunning(false);
                }
                this.m_iNextFetcher = 0;
                this.m_iTilesPending = 0;

                // Round-robin over the active workers. With 3 active fetchers and 7 tiles, the
                // workers get indexes 0, 1, 2, 0, 1, 2, 0 and m_iNextFetcher ends at 1. Each tile
                // records its worker index so that CancelTile can find its queue.
                for (int i = 0; i < tileCount; i++)
                {
                    PointInt pos = tilePositionsToAdd[i];

                    if (IsValidTile(tileZoomLevel, pos.X, pos.Y))
                    {
                        Tile n = new Tile(this, this.m_iNextFetcher, requestTime, pos.X, pos.Y, tileZoomLevel, layerType);
                        this.m_fetchers[this.m_iNextFetcher].Enqueue(n);

                        this.m_iNextFetcher = (this.m_iNextFetcher + 1) % this.m_iActiveFetcherCount;
                        this.m_iTilesPending++;
                    }
                }

                // Becomes the request time that Draw gives to the tiles it creates.
                this.m_lastRequestTime = requestTime;

                foreach (TileProvider worker in this.m_fetchers)
                {
                    worker.Start();
                }
                // Restarted here so that OnTileFetched measures the mid-pass redraw interval from
                // this dispatch.
                this.m_fetchStopwatch.Reset();
                this.m_fetchStopwatch.Start();
            }

            // The pass ends Idle while tiles are still downloading. Completion is tracked through
            // m_iTilesPending in OnTileFetched, not through the state.
            lock (this.m_stateLock)
            {
                this.m_fetchState = FetchState.Idle;
            }
        }

        /// <summary>
        /// Check that tile coordinates exist on the map at the current zoom level.
        /// </summary>
        private bool IsValidTile(int zoomLevel, int xTile, int yTile)
        {
            // Accepts 0 through 1 << m_iZoomLevel on each axis, both ends inclusive; at zoom 5
            // that is 0 to 32.
            int maxTileInt = 1 << this.m_iZoomLevel;
            return (0 <= xTile) && (xTile <= maxTileInt) && (0 <= yTile) && (yTile <= maxTileInt);
        }

        private bool IsTileUpToDate(Tile tile, int tilePositionX, int tilePositionY, int zoomLevel, LayerType layerType)
        {
            // True only for a Loaded tile that has a bitmap and whose zoom level, layer type and
            // position match the request. Anything else makes Draw queue the tile again.
            return (tile != null && tile.State == Tile.TileState.Loaded && tile.ZoomLevel == zoomLevel &&
                tile.TileLayerType == layerType && tile.TileX == tilePositionX && tile.TileY == tilePositionY &&
                tile.m_bitmapData != null);
        }

        /// <summary>
        /// An empty table returns before locking. Each tile is pulled from the queue of the fetcher
        /// recorded in m_iTileProviderIndex, flagged cancelled and reset, but the entries stay in
        /// the table.
        /// </summary>
        private void CancelTiles(Hashtable tiles)
        {
            if (tiles.Keys.Count < 1)
                return;

            lock (tiles)
            {
                IEnumerator en = tiles.Values.GetEnumerator();
                while (en.MoveNext())
                {
                    Tile tile = en.Current as Tile;
                    if (tile != null)
                    {
                        CancelTile(tile);
                    }
                }
            }
        }
        private void CancelTile(Tile tile)
        {
            if (tile != null)
            {
                this.m_fetchers[tile.m_iTileProviderIndex].RemoveTile(tile);
                tile.SetCancelled(true);
                tile.Reset();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A Pending view is taken over under the lock, and the timer
        /// is dropped and the state set to Idle first. The SetView call below therefore reaches
        /// FetchTiles instead of parking the view again.
        /// </summary>
        private void OnRefreshTimer(object state)
        {
            bool needRefresh = false;
            lock (m_stateLock)
            {
                if (m_fetchState == FetchState.Pending)
                {
                    InternalChartTools.DisposeTimer(m_refreshTimer);
                    m_refreshTimer = null;
                    m_fetchState = FetchState.Idle;
                    needRefresh = true;
                }
            }
            if (needRefresh)
            {
                SetView(m_pendingLonWest, m_pendingLatNorth, m_pendingLonWidth, m_pendingLatHeight, m_pendingXPixels, m_pendingYPixels);
            }
        }

        /// <summary>
        /// Handles one downloaded tile: stores it if it still matches the current zoom level and
        /// layer type, tracks the end of the pass, and decides whether and when to redraw.
        /// </summary>
        internal void OnTileFetched(Tile tile)
        {
            bool redraw = false;
            int requestTimerPeriod = 50;

            lock (this.m_tileCache)
            {
                // The draw timer is stopped while the cache changes; it is started again only when
                // this arrival calls for a redraw.
                this.StopDrawTimer();
                // Any older entry under the same key is removed first, so the fetched tile
                // replaces it instead of making Add throw on a duplicate key.
                long n = tile.GetKey();
                this.m_tileCache.Remove(n);
                // A tile from a superseded zoom level or layer type is dropped. Passing -1
                // restarts the draw timer without changing its interval.
                if (tile.ZoomLevel != this.m_iZoomLevel || tile.TileLayerType != this.m_layerType)
                {
                    this.StartDrawTimer(-1);
                    return;
                }
                this.m_tileCache.Add(n, tile);
                if (this.m_refreshTimer != null)
                {
                    this.m_refreshTimer.Dispose();
                    this.m_refreshTimer = null;
                }

                // For example, 20 visible tiles and 81 cached tiles set the flag, and the next
                // render-device Draw trims the cache to the view plus the margin.
                if (0 < this.m_iVisibleTileCount && this.m_iVisibleTileCount * 4 < this.m_tileCache.Count)
                {
                    this.m_bRemoveObsoleteTiles = true;
                }

                int pendingCount = 0;
                foreach (TileProvider worker in this.m_fetchers)
                {
                    pendingCount += worker.GetPendingCount();
                }
                // When the pass's last tile arrives, a parked view is fetched at once instead of
                // redrawing; otherwise a redraw is scheduled and the queued textures are freed.
                this.m_iTilesPending--;
                if (this.m_iTilesPending <= 0)
                {
                    this.m_iTilesPending = 0;

                    bool needRefreshSoon = false;
                    lock (this.m_stateLock)
                    {
                        needRefreshSoon = (m_fetchState == FetchState.Pending);
                        m_fetchState = FetchState.Idle;
                    }
                    if (needRefreshSoon)
                    {
                        SetView(m_pendingLonWest, m_pendingLatNorth, m_pendingLonWidth, m_pendingLatHeight, m_pendingXPixels, m_pendingYPixels);
                        return;
                    }
                    redraw = true;
                    FreePendingTextures();
                }
                else if (m_iRedrawIntervalMs < m_fetchStopwatch.ElapsedMilliseconds)
                {
                    m_fetchStopwatch.Reset();
                    m_fetchStopwatch.Start();
                    redraw = true;
                }
                else if (m_fetchState == FetchState.Pending)
                {
                    if (m_refreshTimer == null)
                    {
                        m_refreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnRefreshTimer), null, 0, 1000);
                    }
                }
                else
                {
                    requestTimerPeriod = 2500;
                }
            }

            // The redraw goes through the dispatcher timer with a 50 ms interval, so it runs on
            // the UI thread shortly after the arrival instead of on the fetch thread.
            if (redraw)
            {
                if (this.m_drawTimer != null)
                {
                    this.m_drawTimer.Interval = new TimeSpan(0, 0, 0, 0, requestTimerPeriod);
                }
                StartDrawTimer(requestTimerPeriod);
            }
        }

        /// <summary>
        /// The DispatcherTimer belongs to the chart's dispatcher. A call from a fetch thread is
        /// posted with BeginInvoke, so the stop happens later and not before this method returns.
        /// </summary>
        private void StopDrawTimer()
        {
            if (this.m_map == null || this.m_map.m_chart == null || this.m_drawTimer == null)
                return;
            if (!this.m_map.m_chart.Dispatcher.CheckAccess())
            {
                this.m_map.m_chart.Dispatcher.BeginInvoke(new Action(OnStopDrawTimer));
            }
            else
            {
                this.m_drawTimer.Stop();
            }
        }

        private void OnStopDrawTimer()
        {
            m_drawTimer.Stop();
        }

        /// <summary>
        /// A requestTimerPeriod of -1 means the interval is left alone; a timer created here with
        /// -1 keeps the DispatcherTimer default interval. Starting is marshalled to the chart's
        /// dispatcher in the same way as stopping.
        /// </summary>
        private void StartDrawTimer(int requestTimerPeriod)
        {
            if (this.m_drawTimer == null)
            {
                this.m_drawTimer = new System.Windows.Threading.DispatcherTimer();
                this.m_drawTimer.Tick += this.OnDrawTimerTick;
                if (requestTimerPeriod >= 0)
                {
                    this.m_drawTimer.Interval = new System.TimeSpan(0, 0, 0, 0, requestTimerPeriod);
                }
            }
            if (this.m_map == null || this.m_map.m_ownerView == null || this.m_map.m_ownerView.m_chart == null)
                return;
            if (!this.m_map.m_chart.Dispatcher.CheckAccess())
            {
                this.m_map.m_chart.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(OnStartDrawTimer));
            }
            else
            {
                this.m_drawTimer.Start();
            }
        }

        private void OnStartDrawTimer()
        {
            m_drawTimer.Start();
        }

        /// <summary>
        /// Timer handler, redraws the fetched tiles
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrawTimerTick(object sender, EventArgs e)
        {
            // Every tick stops the timer, which makes each Start a single redraw. If a redraw is
            // still in progress, the tick retries after one second instead of nesting.
            lock (this.m_drawTimer)
            {
                this.m_drawTimer.Stop();
                if (this.m_bRedrawing)
                {
                    // Already redrawing
                    this.m_drawTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 1000);
                    this.m_drawTimer.Start();
                    return;
                }
                this.m_bRedrawing = true;
            }
            // Passes the change up through ChildPropertyChanged, which restarts the fetchers and
            // forwards to the map so that the chart redraws.
            this.ChildPropertyChanged(this, this, 0, "");
            this.m_bRedrawing = false;
        }

        /// <summary>
        /// Tries zoom levels from 0 upward and returns the first whose tile span, multiplied by the
        /// pixel size in tile units, stays within twice the latitude extent and three times the
        /// longitude extent. If no level qualifies up to m_iMaxZoomLevel, that maximum is returned.
        /// Callers pass the north edge as top and north plus height as bottom.
        /// </summary>
        internal int CalculateZoomLevel(double left, double top, double right, double bottom, double dimX, double dimY)
        {
            double vfov = bottom - top;
            double hfov = right - left;
            double vPixelSize = dimX / Tile.SizeWH;
            double hPixelSize = dimY / Tile.SizeWH;

            for (int i = 0; i <= m_iMaxZoomLevel; i++)
            {
                double tileVFOV = Tile.GetTileSpan(i);
                if (tileVFOV * vPixelSize <= vfov * 2 && tileVFOV * hPixelSize <= hfov * 3)
                {
                    return i;
                }
            }

            return m_iMaxZoomLevel;
        }
        #region Drawing

        /// <summary>
        /// Draws the cached tiles for the current view, through the render device or through GDI
        /// when exporting. It then queues any tile that is missing or out of date.
        /// </summary>
        internal void Draw(bool useRenderDevice)
        {
            try
            {
                // The cache is trimmed only in the render-device pass and only after OnTileFetched
                // flagged it as oversized.
                if (useRenderDevice && m_bRemoveObsoleteTiles)
                {
                    m_bRemoveObsoleteTiles = false;
                    this.RemoveNonvisibleTiles();
                }

                // Nothing is drawn while the layer is hidden, has no chart or no measured tile
                // grid, or is Cancelled; a Cancelled state is reset to Idle here.
                if (!m_bVisible || m_map == null || m_map.m_ownerView == null || m_map.m_ownerView.m_chart == null || m_iTilesX <= 0 || m_iTilesY <= 0 || m_fetchState == FetchState.Cancelled)
                {
                    lock (m_stateLock)
                    {
                        if (m_fetchState == FetchState.Cancelled)
                        {
                            m_fetchState = FetchState.Idle;
                        }
                    }
                    return;
                }
                // Drawing touches chart resources that belong to the dispatcher thread, so a call
                // from another thread returns without drawing.
                if (!m_map.m_chart.Dispatcher.CheckAccess())
                {
                    return;
                }

                RectangleRD rd = new RectangleRD();
                LightningChart chart = m_map.m_ownerView.m_chart;
                int tileZoomLevel = m_iZoomLevel;
                LayerType layerType = m_layerType;

                // Same range formula as FetchTiles, so Draw looks up exactly the keys that the
                // fetch pass requested.
                PointInt pip = Tile.LatLonToTile(m_latNorth, m_lonWest, tileZoomLevel);
                int firstTileX = pip.X;
                int firstTileY = pip.Y;
                if (firstTileX < 0)
                    firstTileX = 0;
                if (firstTileY < 0)
                    firstTileY = 0;

                double lastLat = m_latNorth + m_latHeight;
                double lastLon = m_lonWest - m_lonWidth;
                if (180.0 < lastLat) lastLat = 180.0;
                if (lastLon < -m_maxLatitude) lastLon = -(m_maxLatitude + 0.01);

                PointInt pip_1 = Tile.LatLonToTile(lastLat, lastLon, tileZoomLevel);
                int tilesX = pip_1.X + 1 - firstTileX;
                int tilesY = pip_1.Y + 1 - firstTileY;
                // Read by OnTileFetched to decide when the cache has grown past four times the
                // view.
                m_iVisibleTileCount = tilesX * tilesY;

                bool skippedDrawingTilesCheck = false;
                int maxx = 1 << tileZoomLevel;
                int endTileX = firstTileX + tilesX;
                int endTileY = firstTileY + tilesY;
                if (maxx < endTileX)
                    endTileX = maxx;
                if (maxx < endTileY)
                    endTileY = maxx;

                AxisX axisX = m_map.m_xAxis;
                AxisY axisY = m_map.m_axisY;

                int xPos = int.MinValue;
                int yPos = 0;
                int xExt = 0;
                int yExt = 0;
                int xOffset = 0;
                // Per-column and per-row positions and extents from the first pass. int.MaxValue
                // marks a column or row without a computed position, so the second pass then falls
                // back to the tile's own coordinates.
                int[] picturesX = new int[endTileX - firstTileX];
                int[] picturesXsides = new int[endTileX - firstTileX];

                int[] picturesY = new int[endTileY - firstTileY];
                int[] picturesYsides = new int[endTileY - firstTileY];

                int len1 = picturesX.Length;
                int len2 = picturesY.Length;
                for (int i = 0, len = Math.Max(len1, len2); i < len; i++)
                {
                    if (i < len1)
                        picturesX[i] = int.MaxValue;
                    if (i < len2)
                        picturesY[i] = int.MaxValue;
                }

                // yPos is anchored once, at the first cached tile found; the rows below it are
                // stacked by adding each row's height.
                bool validY = false;
                bool invertedX = axisX.m_bReversed;
                bool invertedY = axisY.m_bReversed;

                // First calculate positions so that images are connected
                // without gaps, even when rounding coordinates.
                for (int tileY = firstTileY; tileY < endTileY; tileY++)
                {
                    Tile anyTile = null;
                    xPos = int.MinValue;

                    for (int tileX = firstTileX; tileX < endTileX; tileX++)
                    {
                        long tileIndex = Tile.GetTileKey(tileX, tileY, tileZoomLevel);
                        if (this.m_tileCache.ContainsKey(tileIndex))
                        {
                            Tile tile = (this.m_tileCache[tileIndex] as Tile);
                            if (tile != null)
                            {
                                if (!validY)
                                {
                                    validY = true;
                                    yPos = (int)(axisY.ValueToCoord(tile.m_lat) - 0.5F);
                                }

                                if (anyTile == null)
                                    anyTile = tile;
                                // Within a run of cached tiles, the first tile takes its own axis
                                // coordinate and each following tile starts at the previous
                                // position plus the previous extent. Adjacent tiles therefore
                                // share an edge even when coordinates round differently.
                                int x = (int)axisX.ValueToCoord(tile.m_lon, false, null);

                                if (xPos == int.MinValue)
                                    xPos = x;
                                else if (invertedX)
                                    xPos -= xExt;
                                else
                                    xPos += xExt;

                                // The extent runs from the chained position to the tile's far
                                // edge, which is m_lon plus or minus m_sizeDegreesHorizontal
                                // depending on axis reversal, and then has the offset between the
                                // chained and true start added.
                                if (invertedX)
                                {
                                    xOffset = xPos - x;
                                    xExt = (int)(axisX.ValueToCoord(tile.m_lon - tile.m_sizeDegreesHorizontal, false, null) - xPos);
                                }
                                else
                                {
                                    xOffset = x - xPos;
                                    xExt = (int)(axisX.ValueToCoord(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - xPos);
                                }
                                xExt += xOffset;

                                int i = tileX - firstTileX;
                                if (invertedX)
                                    picturesX[i] = xPos - xExt;
                                else
                                    picturesX[i] = xPos;
                                picturesXsides[i] = xExt;
                            }
                        }
                        else
                        {
                            // A missing tile breaks the chain, so the next cached tile restarts
                            // from its own coordinate. It also marks the frame as having gaps,
                            // which enables placeholder drawing.
                            xPos = int.MinValue;
                            skippedDrawingTilesCheck = true;
                        }
                    }

                    int tileY_ = tileY - firstTileY;

                    if (validY)
                    {
                        picturesY[tileY_] = yPos;
                    }
                    if (anyTile != null)
                    {
                        // The row height runs from yPos to the coordinate of the tile's lower edge
                        // at m_lat - m_sizeDegreesVertical, with a 0.5 shift before truncation. A
                        // reversed axis swaps the subtraction.
                        if (invertedY)
                            yExt = (int)(yPos - axisY.ValueToCoord(anyTile.m_lat - anyTile.m_sizeDegreesVertical) - 0.5F);
                        else
                            yExt = (int)(axisY.ValueToCoord(anyTile.m_lat - anyTile.m_sizeDegreesVertical) - yPos - 0.5F);
                    }
                    else
                    {
                        // A row without cached tiles takes its height from the latitudes of rows
                        // tileY and tileY + 1 in column 0, so the rows below it stay aligned.
                        PointDouble2D tilePos1 = Tile.TileToLatLon(0, tileY, tileZoomLevel);
                        PointDouble2D tilePos2 = Tile.TileToLatLon(0, tileY + 1, tileZoomLevel);
                        yPos = (int)axisY.ValueToCoord(tilePos1.m_Y);
                        double tileVFOV = tilePos1.m_Y - tilePos2.m_Y;
                        if (invertedY)
                            yExt = (int)(yPos - axisY.ValueToCoord(tilePos1.m_Y - tileVFOV) - 0.5F);
                        else
                            yExt = (int)(axisY.ValueToCoord(tilePos1.m_Y - tileVFOV) - yPos - 0.5F);
                    }
                    picturesYsides[tileY_] = yExt;

                    if (invertedY)
                        yPos -= yExt;
                    else
                        yPos += yExt;
                }

                if (useRenderDevice)
                {
                    // Linear filtering without mipmaps smooths the tile textures when they are
                    // stretched to the computed extents.
                    chart.m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                    chart.m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                    chart.m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
                }

                // When tiles are missing, the last complete snapshot is painted first, so earlier
                // images cover the gaps until the new tiles arrive. Failed tiles in it are
                // skipped.
                if (m_bCacheImages && skippedDrawingTilesCheck && useRenderDevice)
                {
                    // Overwrite new non-existing tiles with old ones from previous rendering
                    for (int tileX = m_drawnFirstX; tileX < m_drawnEndX; tileX++)
                    {
                        for (int tileY = m_drawnFirstY; tileY < m_drawnEndY; tileY++)
                        {
                            long tileIndex = Tile.GetTileKey(tileX, tileY, m_drawnZoomLevel);
                            if (m_drawnTiles.ContainsKey(tileIndex))
                            {
                                Tile tile = (this.m_drawnTiles[tileIndex] as Tile);
                                lock (tile.DrawLock)
                                {
                                    if (tile != null && 0 <= tile.m_texture)
                                    {
                                        if (tile.State == Tile.TileState.Failed)
                                        {
                                            // Tile has errors, don't draw it.
                                            continue;
                                        }

                                        yPos = (int)(axisY.ValueToCoord(tile.m_lat) - 0.5F);
                                        xPos = (int)axisX.ValueToCoord(tile.m_lon, false, null);
                                        yExt = (int)(axisY.ValueToCoord(tile.m_lat - tile.m_sizeDegreesVertical) - yPos - 0.5F);
                                        xExt = (int)(axisX.ValueToCoord(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - xPos);

                                        if (useRenderDevice)
                                            chart.m_rd.DrawTexture(tile.m_texture, xPos, yPos, xExt, yExt);
                                        else
                                        {
                                            rd.Location = new PointFloat(xPos, yPos);
                                            rd.Size = new SizeFloat(xExt, yExt);
                                            DrawBitmap(rd, chart, invertedX, invertedY, tile.m_bitmapData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Second pass: draws each cached tile at the positions computed above, keeps the
                // up-to-date ones for the next snapshot and collects the tiles that need
                // requesting.
                yExt = 0;
                int reusedTilesCount = 0;
                List<Tile> newTiles = new List<Tile>();
                yPos = 0;
                Hashtable newTilesCache = new Hashtable(m_drawnTiles.Count);
                bool noNewTiles = true;
                int l = 0;

                for (int tileY = firstTileY; tileY < endTileY; tileY++)
                {
                    for (int tileX = firstTileX; tileX < endTileX; tileX++)
                    {
                        Tile tile = null;
                        long tileIndex = Tile.GetTileKey(tileX, tileY, tileZoomLevel);

                        lock (this.m_tileCache)
                        {
                            if (this.m_tileCache.ContainsKey(tileIndex))
                            {
                                tile = (this.m_tileCache[tileIndex] as Tile);
                            }
                        }
                        // The tile is created with worker index -1; a real index is assigned when
                        // it is queued below.
                        if (tile == null)
                        {
                            // The tile is not in cache, add a new tile to be requested.
                            Tile nt = new Tile(this, -1, this.m_lastRequestTime, tileX, tileY, tileZoomLevel, layerType);
                            newTiles.Add(nt);
                            noNewTiles = false;
                        }
                        else
                        {
                            // Only Loaded, matching tiles go into the next snapshot.
                            if (this.IsTileUpToDate(tile, tileX, tileY, tileZoomLevel, layerType))
                            {
                                if (tile.State == Tile.TileState.Loaded)
                                {
                                    newTilesCache.Add(tileIndex, tile);
                                }
                            }
                            else
                            {
                                // An out-of-date tile is queued again, but it is still drawn when
                                // it has a bitmap, so the old image stays visible until the new
                                // one arrives.
                                noNewTiles = false;

                                newTiles.Add(tile);
                                if (tile.m_bitmapData == null)
                                {
                                    continue;
                                }
                            }

                            reusedTilesCount++;

                            // Place
                            int i = tileX - firstTileX;
                            // Uses the chained position from the first pass when one was computed;
                            // otherwise it takes the tile's own axis coordinates.
                            if (picturesX[i] != int.MaxValue)
                            {
                                xPos = picturesX[i];
                                xExt = picturesXsides[i];
                            }
                            else
                            {
                                xPos = (int)axisX.ValueToCoord(tile.m_lon, false, null);
                                if (invertedX)
                                    xExt = (int)(axisX.ValueToCoord(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - xPos);
                                else
                                    xExt = (int)(xPos - axisX.ValueToCoord(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null));
                            }

                            int j = tileY - firstTileY;
                            if (picturesY[j] != int.MaxValue)
                            {
                                yPos = picturesY[j];
                                yExt = picturesYsides[j];
                            }
                            else
                            {
                                yPos = (int)axisY.ValueToCoord(tile.m_lat);
                                if (invertedY)
                                    yExt = (int)(axisY.ValueToCoord(tile.m_lat + tile.m_sizeDegreesVertical) - yPos);
                                else
                                    yExt = (int)(yPos - axisY.ValueToCoord(tile.m_lat + tile.m_sizeDegreesVertical));
                            }

                            // With a reversed Y axis the stored position is the tile's other edge,
                            // so the top-left corner is moved back by the height.
                            if (invertedY)
                            {
                                yPos -= yExt;
                            }

                            // Tile texture management
                            lock (tile.DrawLock)
                            {
                                if (useRenderDevice)
                                {
                                    lock (tile.ImageLock)
                                    {
                                        // A texture is created when the tile has none (-1) or its
                                        // bitmap changed. Any old texture is disposed first, so
                                        // each tile holds at most one texture.
                                        if (tile.m_bRefreshTexture || tile.m_texture == -1)
                                        {
                                            if (tile.m_bitmapData != null)
                                            {
                                                // Load when first needed.
                                                tile.DisposeTexture(false);
                                                tile.m_texture = chart.m_rd.CreateTexture(tile.m_bitmapData, 255);
                                                tile.m_bRefreshTexture = false;
                                            }
                                        }

                                        if (0 <= tile.m_texture)
                                        {
                                            // l counts the textures actually drawn in this frame;
                                            // the request condition below uses it.
                                            l++;
                                            chart.m_rd.DrawTexture(tile.m_texture, xPos, yPos, xExt, yExt, invertedX, invertedY);
                                        }
                                    }
                                }
                                else
                                {
                                    rd.Location = new PointFloat(xPos, yPos);
                                    rd.Size = new SizeFloat(xExt, yExt);
                                    // GDI drawing errors are caught per tile, so one bad bitmap
                                    // doesn't abort the export of the remaining tiles.
                                    try
                                    {
                                        DrawBitmap(rd, chart, invertedX, invertedY, tile.m_bitmapData);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                // Only a frame without gaps or stale tiles becomes the new snapshot, together with
                // the zoom level and range it covers.
                if (noNewTiles)
                {
                    this.m_drawnTiles.Clear();
                    this.m_drawnTiles = newTilesCache;
                    this.m_drawnZoomLevel = tileZoomLevel;
                    this.m_drawnFirstX = firstTileX;
                    this.m_drawnFirstY = firstTileY;
                    this.m_drawnEndX = endTileX;
                    this.m_drawnEndY = endTileY;
                }
                // Tiles are requested when something needs fetching and at least one texture was
                // drawn, or when new tiles exist, nothing was drawn and fetching isn't Blocked.
                if ((!noNewTiles && 0 < l) ||
                    (0 < newTiles.Count && this.m_fetchState != FetchState.Blocked && l == 0))
                {
                    foreach (TileProvider worker in this.m_fetchers)
                    {
                        worker.SetRunning(false);
                    }
                    DateTime ne = DateTime.Now;

                    int whichWorker = m_iNextFetcher;
                    foreach (Tile tile in newTiles)
                    {
                        // Tiles that are neither RequireRefresh nor Failed become Idle, and Failed
                        // tiles become RequireRefresh, before they are queued again round-robin
                        // from m_iNextFetcher.
                        if (tile.State != Tile.TileState.RequireRefresh && tile.State != Tile.TileState.Failed)
                        {
                            tile.State = Tile.TileState.Idle;
                        }
                        if (tile.State == Tile.TileState.Failed)
                        {
                            tile.State = Tile.TileState.RequireRefresh;
                        }
                        tile.m_iTileProviderIndex = whichWorker;
                        tile.m_timeStampFetch = ne;
                        this.m_fetchers[whichWorker].Enqueue(tile);
                        whichWorker = (whichWorker + 1) % this.m_iActiveFetcherCount;
                    }

                    m_iNextFetcher = whichWorker;

                    this.m_lastRequestTime = ne;
                    // The pass now tracks these tiles, so OnTileFetched ends it after the last of
                    // them arrives.
                    this.m_iTilesPending = newTiles.Count;

                    foreach (TileProvider worker in this.m_fetchers)
                    {
                        worker.Start();
                    }
                }
                // A Cancelled state that was set during drawing is cleared before returning.
                lock (this.m_stateLock)
                {
                    if (this.m_fetchState == FetchState.Cancelled)
                    {
                        this.m_fetchState = FetchState.Idle;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws one tile bitmap through GDI into the export target, flipped for reversed axes and
        /// blended by m_iAlphaLevel.
        /// </summary>
        private void DrawBitmap(RectangleRD rd, LightningChart chart, bool invertedX, bool invertedY, m_bitmapData imageBuffer)
        {
            if (chart != null && chart.m_rdGDI != null && imageBuffer != null)
            {
                Bitmap bitmap = ImageBufferConverter.ToBitmap(imageBuffer);
                // X reversed only gives a horizontal flip; Y reversed only gives Rotate180FlipX,
                // which equals a vertical flip; both reversed give a 180-degree rotation.
                if (invertedX && !invertedY)
                {
                    bitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }
                else if (!invertedX & invertedY)
                {
                    bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                }
                else if (invertedY & invertedX)
                {
                    bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                }

                // The alpha-adjusted copy replaces the bitmap, and the original is disposed at
                // once.
                if (this.m_iAlphaLevel != 255)
                {
                    Bitmap b = ChartTools.AdjustBitmapAlpha(bitmap, this.m_iAlphaLevel);
                    bitmap.Dispose();
                    bitmap = b;
                }

                // EMF export draws only while an export is running with a metafile renderer; every
                // other format draws to the export Graphics when it exists.
                if (chart.ExportSettings.Format == ExportFormat.Emf)
                {
                    if (chart.IsExporting && chart.ExportTarget.MetafileRenderer != null)
                    {
                        chart.ExportTarget.MetafileRenderer.DrawImage(bitmap, InternalChartTools.ToRectangleF(rd));
                    }
                }
                else if (chart.ExportTarget.Graphics != null)
                {
                    chart.ExportTarget.Graphics.DrawImage(bitmap, InternalChartTools.ToRectangleF(rd));
                }
                bitmap.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// Reloads tiles. Forces refetching of tiles.
        /// </summary>
        public void Refresh()
        {
            // Forced reload: all tiles are marked RequireRefresh and a redraw is triggered, and
            // that redraw queues the tiles again.
            Reload(true);
        }
        #endregion
        /// <summary>
        /// force = true redraws through ChildPropertyChanged, and Draw then requests the stale
        /// tiles. force = false only restarts the fetchers.
        /// </summary>
        internal void Reload(bool force)
        {
            // Clear all tiles
            InvalidateTiles();

            if (force)
            {
                ChildPropertyChanged(this, this, 0, "");
            }
            else
            {
                RestartFetchers();
            }
        }

        /// <summary>
        /// Every cached tile is marked RequireRefresh but kept, so Draw shows the old images until
        /// the new ones are fetched.
        /// </summary>
        internal void InvalidateTiles()
        {
            lock (m_stateLock)
            {
                foreach (DictionaryEntry de in m_tileCache)
                {
                    Tile tile = de.Value as Tile;
                    if (tile != null)
                    {
                        tile.State = Tile.TileState.RequireRefresh;
                    }
                }
            }
        }

        /// <summary>
        /// A Forbidden status blocks fetching and aborts all workers only when the layer type is
        /// none of the five listed values. The TileFetchFailed event is raised for every failure.
        /// </summary>
        internal void OnTileFetchFailed(HttpStatusCode httpStatuscode)
        {
            if (httpStatuscode == HttpStatusCode.Forbidden && m_layerType != LayerType.Satellite && m_layerType != LayerType.Street
                && m_layerType != LayerType.StreetNight && m_layerType != LayerType.TerrainDay && m_layerType != LayerType.TerrainNight)
            {
                m_fetchState = FetchState.Blocked;
                for (int i = 0, nLength = m_fetchers.Length; i < nLength; i++)
                {
                    if (m_fetchers[i] != null)
                    {
                        m_fetchers[i].Abort();
                    }
                }
            }
            if (TileFetchFailed != null)
            {
                TileFetchFailedEventArgs tileFetchFailedEventArgs = new TileFetchFailedEventArgs();
                tileFetchFailedEventArgs.httpStatusCode = httpStatuscode;
                TileFetchFailed(this, tileFetchFailedEventArgs);
            }
        }

        /// <summary>
        /// Removes the cache entry under the tile's own key.
        /// </summary>
        internal void RemoveTile(Tile tile)
        {
            this.m_tileCache.Remove(tile.GetKey());
        }

        /// <summary>
        /// Reports true if any worker's owner changed; |= still calls SetOwner on every worker.
        /// </summary>
        private bool SetFetcherOwners()
        {
            bool isChanged = false;
            if (m_fetchers != null)
            {
                foreach (TileProvider worker in m_fetchers)
                {
                    isChanged |= worker.SetOwner(this);
                }
            }
            return isChanged;
        }

        /// <summary>
        /// The texture is freed later, on the thread that frees pending textures, instead of at the
        /// point of this call.
        /// </summary>
        internal void AddTextureToFree(int textureIndex)
        {
            this.m_texturesToFree.Add(textureIndex);
        }

        internal bool HasHEREApiKey()
        {
            return (!string.IsNullOrEmpty(this.m_strHEREApiKey));
        }

        /// <summary>
        /// Deserialized.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        public void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_emblemImage = InternalChartTools.CreateImageBuffer(ChartTools.ImageFromResource(typeof(PointDouble).Namespace + ".Images.emblem.png", Assembly.GetExecutingAssembly()));
            m_iRedrawIntervalMs = 2000;
            m_map = null;
            m_fetchState = FetchState.Idle;
            // Fetch timing configuration.
            m_iRequestCycle = 1;
            m_iFirstTileX = -1000;
            m_iFirstTileY = -1000;
            m_iLastZoomLevel = -1;
            m_iRequestDelayMs = 1000;
            this.m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        }

        #region Cross cutting properties

        /// <summary>
        /// Restarts the fetchers, lifts a Blocked state, restores the full worker count and
        /// forwards the change to the map, unless the chart is disposing.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object source, uint changeFlags, string propertyName)
        {
            // A nested call that arrives while one is running returns at once; the flag is taken
            // and released under m_oIsInCPC.
            lock (m_oIsInCPC)
            {
                if (this.m_bIsInCPC)
                {
                    return;
                }
                this.m_bIsInCPC = true;
            }

            RestartFetchers();

            if (this.m_fetchState == FetchState.Blocked)
            {
                this.m_fetchState = FetchState.Idle;
            }

            // Restores the full worker count that a type, size or PPI change may have lowered to
            // 1.
            this.m_iActiveFetcherCount = this.m_iFetcherCount;

            if (m_map != null && m_map.m_owner != null && InternalChartTools.IsChartAlive(m_map.m_ownerView.m_chart, false))
            {
                // The chart's rendering state is read under its StateLock. A disposing chart ends
                // the call, and the re-entrancy flag is cleared before returning.
                lock (m_map.m_ownerView.m_chart.StateLock)
                {
                    if (m_map.m_ownerView.m_chart.m_renderingState == LightningChart.ChartState.Disposing)
                    {
                        lock (this.m_oIsInCPC)
                        {
                            this.m_bIsInCPC = false;
                            return;
                        }
                    }
                }

                // The map is notified on the chart's dispatcher thread; a call from another thread
                // is posted with BeginInvoke.
                if (!m_map.m_chart.Dispatcher.CheckAccess())
                {
                    m_map.m_chart.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (m_map != null)
                        {
                            m_map.ChildPropertyChanged(sender, source, changeFlags, propertyName);
                        }
                    }));
                }
                else
                {
                    m_map.ChildPropertyChanged(sender, source, changeFlags, propertyName);
                }
            }

            lock (m_oIsInCPC)
            {
                this.m_bIsInCPC = false;
            }
        }

        /// <summary>
        /// Attaches the parent map when none is set, builds the runtime state if missing and passes
        /// ownership down to the fetchers and to every tile in both caches.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool hasChanged = base.SetSubNodeOwners(parent);
            if (parent != this && this.m_map == null)
            {
                hasChanged = true;
                this.m_map = parent as Map;
            }
            if (this.m_tileCache == null)
            {
                hasChanged = true;
                Initialize();
            }
            if (m_bingOptions == null)
            {
                hasChanged |= m_bingOptions.SetSubNodeOwners(this);
            }

            hasChanged |= SetFetcherOwners();

            // Both loops take the m_tileCache lock, including the one over m_drawnTiles.
            lock (this.m_tileCache)
            {
                foreach (DictionaryEntry de in this.m_tileCache)
                {
                    IChartNodeInt node = (de.Value as IChartNodeInt);
                    if (node != null)
                    {
                        hasChanged |= node.SetSubNodeOwners(this);
                    }
                }
            }
            lock (this.m_tileCache)
            {
                foreach (DictionaryEntry de in this.m_drawnTiles)
                {
                    IChartNodeInt node = (de.Value as IChartNodeInt);
                    if (node != null)
                    {
                        hasChanged |= node.SetSubNodeOwners(this);
                    }
                }
            }

            return hasChanged;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Custom string showing for Visual Studio Designer
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a new instance of the freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // The parameterless constructor runs Initialize, so the clone gets its own workers and
            // timers; ClonePrivates then copies the view and cache state.
            return new TileLayer();
        }

        /// <summary>
        /// Copies private state from the source freezable.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            TileLayer source = sourceFreezable as TileLayer;
            m_lonWidth = source.m_lonWidth;
            m_lonWest = source.m_lonWest;
            m_latNorth = source.m_latNorth;
            m_latHeight = source.m_latHeight;
            m_yPixels = source.m_yPixels;
            m_xPixels = source.m_xPixels;
            m_pendingLonWidth = source.m_pendingLonWidth;
            m_pendingLonWest = source.m_pendingLonWest;
            m_pendingLatNorth = source.m_pendingLatNorth;
            m_pendingLatHeight = source.m_pendingLatHeight;
            m_pendingYPixels = source.m_pendingYPixels;
            m_pendingXPixels = source.m_pendingXPixels;
            m_fetchState = source.m_fetchState;
            // Hashtable.Clone is shallow, so source and clone share the same Tile objects in both
            // caches.
            m_tileCache = (Hashtable)source.m_tileCache.Clone();
            m_drawnTiles = (Hashtable)source.m_drawnTiles.Clone();
            m_iLayerId = source.m_iLayerId;
            m_iTilesPending = source.m_iTilesPending;
            // Reset so that the four-times-visible trim rule waits for the clone's own first Draw.
            m_iVisibleTileCount = 0;
            m_iFirstTileX = source.m_iFirstTileX;
            m_iFirstTileY = source.m_iFirstTileY;
            m_iLastZoomLevel = source.m_iLastZoomLevel;
            m_iLayerVersion = source.m_iLayerVersion;
            m_iRequestDelayMs = source.m_iRequestDelayMs;
            m_drawnEndX = source.m_drawnEndX;
            m_drawnEndY = source.m_drawnEndY;
            m_iZoomLevel = source.m_iZoomLevel;
            m_drawnZoomLevel = source.m_drawnZoomLevel;
            m_drawnFirstX = source.m_drawnFirstX;
            m_drawnFirstY = source.m_drawnFirstY;
            // The map reference and the stopwatch instance are shared with the source, not copied.
            m_map = source.m_map;
            m_fetchStopwatch = source.m_fetchStopwatch;
            m_lastRequestTime = source.m_lastRequestTime;
        }

        #endregion

        internal enum MapProvider
        {
            HERE,
            Bing
        }

        /// <summary>
        /// States of the fetch pass: Idle and Fetching around FetchTiles, Pending for a parked
        /// view, Blocked after a Forbidden failure until ChildPropertyChanged, and Cancelled, which
        /// Draw resets to Idle.
        /// </summary>
        internal enum FetchState
        {
            Idle,
            Pending,
            Fetching,
            Blocked,
            Cancelled
        }
    }
}
