// TileLayer: the tile is Maps/Tile.cs, and the request queue and disk cache are TileDataHandler/CacheDataHandler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

#pragma warning disable 0169

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
	/// <summary>
	/// Map tile layer
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Map tile layer. Get image to front or back of map.")]
	public class TileLayer : ChartNode, IDDContainer
	{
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

		#region TileFetchFailed event stuff

		/// <summary>
		/// Represents the method that will handle the <see cref="TileFetchFailed"/> event of a <see cref="TileLayer"/> class.
		/// </summary>
		public delegate void TileFetchFailedEventHandler(object sender, TileFetchFailedEventArgs e);
		/// <summary>
		/// Occurs when map tile fetching failed.
		/// </summary>
		public event TileFetchFailedEventHandler TileFetchFailed;

		#endregion

		#region Dependency properties

		/// <summary>
		/// Gets or sets tile layer alpha level. Valid range is 0..255.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets tile layer alpha level. Valid range is 0..255. This is a dependency property.")]
		public int AlphaLevel
		{
			get
			{
				return (int)GetValue(AlphaLevelProperty);
			}
			set
			{
				SetValue(AlphaLevelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if layer is drawn above or below map. Default is above (true).
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if layer is drawn above or below map. Default is above (true). This is a dependency property.")]
		public bool AboveVectorMap
		{
			get
			{
				return (bool)GetValue(AboveVectorMapProperty);
			}
			set
			{
				SetValue(AboveVectorMapProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets layer type.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets layer type. This is a dependency property.")]
		public LayerType Type
		{
			get
			{
				return (LayerType)GetValue(TypeProperty);
			}
			set
			{
				SetValue(TypeProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets maximum zoom level.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets maximum zoom level. This is a dependency property.")]
		public int MaxZoomLevel
		{
			get
			{
				return (int)GetValue(MaxZoomLevelProperty);
			}
			set
			{
				SetValue(MaxZoomLevelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets visible state.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets visible state. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions. This is a dependency property.")]
		public bool CacheImages
		{
			get
			{
				return (bool)GetValue(CacheImagesProperty);
			}
			set
			{
				SetValue(CacheImagesProperty, value);
			}
		}

		/// <summary>
		/// Gets cache fetch count. Use to enhance your cache usage.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets cache fetch count. Use to enhance your cache usage. This is a dependency property.")]
		[DefaultValueAttribute(true)]
		public int CacheFetchCount
		{
			get
			{
				return (int)GetValue(CacheFetchCountProperty);
			}
		}
		
		/// <summary>
		/// Gets MapQuest server call count.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets MapQuest server call count. This is a dependency property.")]
		public int MapQuestServerCallCount
		{
			get
			{
				return (int)GetValue(MapQuestServerCallCountProperty);
			}
		}

		/// <summary>
		/// Gets or sets ApiKey from HERE map provider.
		/// </summary>
		[Description("Gets or sets ApiKey from HERE map provider.")]
		public string HEREApiKey
		{
			get
			{
				return (string)GetValue(HEREApiKeyProperty);
			}
			set
			{
				SetValue(HEREApiKeyProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets if use production server of HERE map provider.
		/// </summary>
		[Description("Gets or sets if use production server of HERE map provider.")]
		public bool HEREUseProduction
		{
			get
			{
				return (bool)GetValue(HEREUseProductionProperty);
			}
			set
			{
				SetValue(HEREUseProductionProperty, value);
			}
		}

		#region Dependency Properties defined
		/// <summary>
		/// AlphaLevel Dependency Property
		/// </summary>
		public static readonly DependencyProperty AlphaLevelProperty =
		    DependencyProperty.Register("AlphaLevel", typeof(int), typeof(TileLayer), new PropertyMetadata(255, new PropertyChangedCallback(AlphaLevelChanged)));

		/// <summary>
		/// AboveVectorMap Dependency Property
		/// </summary>
		public static readonly DependencyProperty AboveVectorMapProperty =
		    DependencyProperty.Register("AboveVectorMap", typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(AboveVectorMapChanged)));

		/// <summary>
		/// Type Dependency Property
		/// </summary>
		public static readonly DependencyProperty TypeProperty =
		    DependencyProperty.Register("Type", typeof(LayerType), typeof(TileLayer), new PropertyMetadata(LayerType.Street, new PropertyChangedCallback(TypeChanged)));
		/// <summary>
		/// MaxZoomLevel Dependency Property
		/// </summary>
		public static readonly DependencyProperty MaxZoomLevelProperty =
		    DependencyProperty.Register("MaxZoomLevel", typeof(int), typeof(TileLayer), new PropertyMetadata(23, new PropertyChangedCallback(MaxZoomLevelChanged)));

		/// <summary>
		/// Visible Dependency Property
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
		    DependencyProperty.Register("Visible", typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));
				
		/// <summary>
		/// CacheImages Dependency Property
		/// </summary>
		public static readonly DependencyProperty CacheImagesProperty =
		    DependencyProperty.Register("CacheImages", typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(CacheImagesChanged)));

		/// <summary>
		/// CacheFetchCount Dependency Property
		/// </summary>
		public static readonly DependencyProperty CacheFetchCountProperty =
		    DependencyProperty.Register("CacheFetchCount", typeof(int), typeof(TileLayer), new PropertyMetadata(0, new PropertyChangedCallback(CacheFetchCountChanged)));

		/// <summary>
		/// MapQuestServerCallCount Dependency Property
		/// </summary>
		public static readonly DependencyProperty MapQuestServerCallCountProperty =
		    DependencyProperty.Register("MapQuestServerCallCount", typeof(int), typeof(TileLayer), new PropertyMetadata(0, new PropertyChangedCallback(MapQuestServerCallCountChanged)));

		/// <summary>
		/// HEREApiKey Dependency Property
		/// </summary>
		public static readonly DependencyProperty HEREApiKeyProperty =
		    DependencyProperty.Register("HEREApiKey", typeof(string), typeof(TileLayer), new PropertyMetadata("", new PropertyChangedCallback(HEREApiKeyChanged)));

		/// <summary>
		/// HEREUseProduction Dependency Property
		/// </summary>
		public static readonly DependencyProperty HEREUseProductionProperty =
		    DependencyProperty.Register("HEREUseProduction", typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(HEREUseProductionChanged)));


		#endregion

		#region Dependency Properties changed callback

		/// <summary>
		/// AlphaLevel Dependency property callback
		/// </summary>
		internal static void AlphaLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			int val = (int)e.NewValue;
			if (layer.m_iAlphaLevel != val)
			{
				layer.m_iAlphaLevel = val;
				layer.InvalidateChart(0, null);
			}
		}

		/// <summary>
		/// AboveVectorMap Dependency property callback
		/// </summary>
		internal static void AboveVectorMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			bool val = (bool)e.NewValue;
			if (layer.m_bAboveVectorMap != val)
			{
				layer.m_bAboveVectorMap = val;
				layer.InvalidateChart(0, null);
			}
		}

		/// <summary>
		/// Type Dependency property callback
		/// </summary>
		internal static void TypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			LayerType val = (LayerType)e.NewValue;
			if (val != layer.m_layerType)
			{
				layer.m_layerType = val;

				// Changing the type throws away every tile. Requests are cancelled before the
				// tables are cleared, because the tiles are still needed to reach their providers.
				// m_iLastZoomLevel = -1 forces a full request on the next Create.
				layer.CancelTileRequests(layer.m_htTilesInMemory);
				layer.m_iLastZoomLevel = -1;
				layer.m_eState = State.Idle;

				if (layer.m_layerType == LayerType.Street || layer.m_layerType == LayerType.Satellite) {
					layer.m_iTileProviderCount = layer.m_iOriginalTileProviderCount;
				}
				else {
					layer.m_iTileProviderCount = 1;
				}

				lock (layer.m_htTilesInMemory)
				{
					layer.m_htTilesInMemory.Clear();
					layer.m_hashTilesBack.Clear();
				}
				layer.UpdateTileProviderPath();
				// m_eState was set to Idle just above, so this branch always redraws instead of
				// recreating. RefreshLayer behaves the same way.
				if (layer.m_eState != State.Idle) {
				   layer.Create(layer.m_dCurLat, layer.m_dCurLon, layer.m_dCurHeight, layer.m_dCurWidth, layer.m_dCurViewW, layer.m_dCurViewH);
				}
				else {
					layer.InvalidateChart(0, null);
				}
			}
		}

		/// <summary>
		/// MaxZoomLevel Dependency property callback
		/// </summary>
		internal static void MaxZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			int val = (int)e.NewValue;
			if (layer.m_iMaxZoomLevel != val)
			{
				layer.m_iMaxZoomLevel = val;
				layer.InvalidateChart(0, null);
			}
		}

		/// <summary>
		/// Visible Dependency property callback
		/// </summary>
		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			bool val = (bool)e.NewValue;
			if (layer.m_bVisible != val)
			{
				layer.m_bVisible = val;
				layer.InvalidateChart(0, null);
			}
		}

		/// <summary>
		/// Cache images dependency property callback
		/// </summary>
		internal static void CacheImagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TileLayer layer = (TileLayer)d;
			bool val = (bool)e.NewValue;
			if (layer.m_bCacheImages != val)
			{
				layer.m_bCacheImages = val;
				if (!layer.m_bCacheImages && layer.m_layerType != TileLayer.LayerType.Satellite && layer.m_layerType != TileLayer.LayerType.Street)
				{
					layer.RefreshPrivate(false);
				}
				layer.InvalidateChart(0, null);
			}
		}

	   /// <summary>
	   /// HEREApiKey Dependency property callback
	   /// </summary>
	   internal static void HEREApiKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	   {
		  TileLayer layer = (TileLayer)d;
		  string val = (string)e.NewValue;
		  if (layer.m_strHEREApiKey != val)
		  {
			 layer.m_strHEREApiKey = val;
			 layer.InvalidateChart(0, null);
		  }
	   }
	   /// <summary>
	   /// HEREUseProduction Dependency property callback
	   /// </summary>
	   internal static void HEREUseProductionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	   {
		  TileLayer layer = (TileLayer)d;
		  bool val = (bool)e.NewValue;
		  if (layer.m_bHEREUseProduction != val)
		  {
			 layer.m_bHEREUseProduction = val;
			 layer.InvalidateChart(0, null);
		  }
	   }

	   /// <summary>
		/// CacheFetchCount Dependency property callback
		/// </summary>
		internal static void CacheFetchCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// MapQuestServerCallCount Dependency property callback
		/// </summary>
		internal static void MapQuestServerCallCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		#endregion
		#endregion

		#region Implementation

		// state for sync fetching
		internal enum State
		{
			Idle,
			FetchPending,
			Fetching,
			FetchDisabled,
			Drawing
		}

		internal enum MapProvider
		{
			HERE,
			Bing
		}

		internal int m_iAlphaLevel = 255;
		internal bool m_bAboveVectorMap = true;
		internal int m_iMaxZoomLevel = 20;
		internal LayerType m_layerType = LayerType.Street;
		internal MapProvider m_mapProvider = MapProvider.HERE;
		internal bool m_bVisible = true;
		internal bool m_bCacheImages = true;

		internal string m_strHEREApiKey = "";
		internal bool m_bHEREUseProduction = true;

		internal BingOptions m_bingOptions;

		[NonSerialized]
		internal int m_iCacheFetchCount = 0;
		[NonSerialized]
		internal int m_iServerFetchCount = 0;
		[NonSerialized]
		internal IBitmapData m_bitmap = ChartTools.ImageFromResourceFullName(default(PointDouble).GetType().Namespace + @"Resources.Hourglass200.png", Assembly.GetExecutingAssembly()).ToIBitmapData();
		[NonSerialized]
		internal Map m_map = null;

		#region Implementation of fetching

		[NonSerialized]
		internal int m_iFetchCount = 0;
		[NonSerialized]
		internal int m_iUIUpdateIntervalAfterFetch = 2000;
		[NonSerialized]
		internal State m_eState = State.Idle;
		[NonSerialized]
		internal int m_randomPortNumber = 1;

		[NonSerialized]
		private object m_tilesLock = null;
		[NonSerialized]
		internal Hashtable m_htTilesInMemory = null;// contains tile as hash key. list of tiles to draw
		[NonSerialized]
		private Hashtable m_hashTilesBack = null;// contains previously fetched tiles to draw while fetching

		[NonSerialized]
		private int m_iLonTileCount = 0;
		[NonSerialized]
		private int m_iLatTileCount = 0;
		[NonSerialized]
		private int m_iLastTileStartX = -1000;
		[NonSerialized]
		private int m_iLastTileStartY = -1000;
		[NonSerialized]
		private int m_iLastZoomLevel = -1;
		[NonSerialized]
		private int m_iTimeOut = 1000;
		[NonSerialized]
		internal int m_iZoomLevel = 0;

		[NonSerialized]
		private double m_dFetchLat = 0;
		[NonSerialized]
		private double m_dFetchLon = 0;
		[NonSerialized]
		private double m_dFetchHeight = 0;
		[NonSerialized]
		private double m_dFetchWidth = 0;
		[NonSerialized]
		private double m_dFetchViewW = 0;
		[NonSerialized]
		private double m_dFetchViewH = 0;
		[NonSerialized]
		internal double m_dCurLat = 0;
		[NonSerialized]
		internal double m_dCurLon = 0;
		[NonSerialized]
		internal double m_dCurHeight = 0;
		[NonSerialized]
		internal double m_dCurWidth = 0;
		[NonSerialized]
		private double m_dCurViewW = 0;
		[NonSerialized]
		private double m_dCurViewH = 0;
		[NonSerialized]
		private int m_iZoomLevelBackbuffer = 0;
		[NonSerialized]
		private int m_iZoomStartX = 0;
		[NonSerialized]
		private int m_iZoomStartY = 0;
		[NonSerialized]
		private int m_iZoomEndX = 0;
		[NonSerialized]
		private int m_iZoomEndY = 0;

		[NonSerialized]
		private Timer m_timerPendingCreate = null;
		[NonSerialized]
		private DispatcherTimer m_timerDraw = null;

		[NonSerialized]
		private Stopwatch m_stopWatchUpdateUIInterval = null;
		[NonSerialized]
		private DateTime m_timeStampLastFetch = new DateTime(0);


		/// <summary>
		/// This is the Web Mercator latitude limit, atan(sinh(pi)) in degrees, about 85.0511. Tiles
		/// whose top edge lies beyond it are skipped when building requests.
		/// </summary>
		[NonSerialized]
		private double MaxAbsoluteYValue = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
		#endregion

		[NonSerialized]
		private TileDataHandler[] m_aTileProvider = null;
		[NonSerialized]
		private int m_iTileProviderCount = 0;
		[NonSerialized]
		private int m_iTileProviderIndex = 0;
		[NonSerialized]
		private int m_iOriginalTileProviderCount = 0;// original to access from UI

		[NonSerialized]
		private List<int> m_listDisposingTextures;

		[NonSerialized]
		private bool m_bTriggerNonVisibleTileRemove = false;
		[NonSerialized]
		private bool m_bTimerDrawRunning = false;
		[NonSerialized]
		private int m_iLastDrawTileCount = 0;
		#endregion

		#region Class implementation

		public TileLayer()
		{
			Construct();
		}

		public TileLayer(Map owner) : base(owner)
		{
			m_map = owner;
			Construct();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				FreeDrawData(FreeDrawDataReason.Disposing);

				if (m_timerDraw != null) {
					m_timerDraw.Stop();
					m_timerDraw.Tick -= new EventHandler(m_timerDraw_Tick);
					m_timerDraw = null;

				}

				if (m_timerPendingCreate != null) {
					m_timerPendingCreate.Dispose();
					m_timerPendingCreate = null;

				}

				if (m_aTileProvider != null) {
					for (int i = 0, iEnd = m_aTileProvider.Length; i < iEnd; i++) {
						if (m_aTileProvider[i] != null) {
							m_aTileProvider[i].EndRequesting();
							m_aTileProvider[i].RemoveAllTiles();
							m_aTileProvider[i] = null;
						}
					}
				}

				if (m_htTilesInMemory != null) {
					foreach (DictionaryEntry de in m_htTilesInMemory) {
						IDisposable disposable = de.Value as IDisposable;
						if (disposable != null) {
							disposable.Dispose();
						}
					}
					m_htTilesInMemory.Clear();
				}

				if (m_hashTilesBack != null) {
					foreach (DictionaryEntry de in m_hashTilesBack) {
						IDisposable disposable = de.Value as IDisposable;
						if (disposable != null) {
							disposable.Dispose();
						}
					}
					m_hashTilesBack.Clear();
				}
				
				if (m_map != null && m_map.m_listInternalTileLayers != null)
				{
					m_map.m_listInternalTileLayers.Remove(this);
				}
				
				if (m_listDisposingTextures != null) {
					while (m_listDisposingTextures.Count > 0) {
						int t = m_listDisposingTextures[0];

						if (0 <= t) {
							m_map.m_ownerView.m_chart.DisposeTexture(ref t);
						}
						m_listDisposingTextures.RemoveAt(0);
					}
				}
				
				if (m_bingOptions != null)
				{
					m_bingOptions.Dispose();
				}
				
				AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(handleUnhandled);
			}
			
			m_map = null;
			m_aTileProvider = null;
			m_oIsInCPC = null;
			m_stopWatchUpdateUIInterval = null;
			m_tilesLock = null;
			m_bingOptions = null;
			base.Dispose (disposing);
		}
		
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData(FreeDrawDataReason.PropertyChanged);
		}
		
		internal void FreeDrawData(FreeDrawDataReason reason)
		{
			foreach (Tile tile in m_htTilesInMemory.Values)
			{
				tile.FreeDrawData();
			}
				
			foreach (Tile tile in m_hashTilesBack.Values)
			{
				tile.FreeDrawData();
			}
		}

		/// <summary>
		/// Refresh layer from scratch. Clear previous cache and change tile server number.
		/// </summary>
		private void RefreshLayer()
		{
			CancelTileRequests(m_htTilesInMemory);

			m_iLastZoomLevel = -1;
			m_eState = State.Idle;
			if (m_layerType == LayerType.Street || m_layerType == LayerType.Satellite)
			{
				m_iTileProviderCount = m_iOriginalTileProviderCount;
			}
			else
			{
				m_iTileProviderCount = 1;
			}

			lock (m_htTilesInMemory)
			{
				m_htTilesInMemory.Clear();
				m_hashTilesBack.Clear();
			}
			UpdateTileProviderPath();
			if (m_eState != State.Idle) {
			   Create(m_dCurLat, m_dCurLon, m_dCurHeight, m_dCurWidth, m_dCurViewW, m_dCurViewH);
			}
			else {
				ChildPropertyChanged(this, this, 0, "");
			}
		}

		private void UpdateTileProviderPath()
		{
			for (int i = 0; i < m_iOriginalTileProviderCount; i++)
			{
				TileDataHandler tp = m_aTileProvider[i];
				if (tp != null) {

					if (tp.m_tpOwner == null)
					   tp.SetOwner(this);

						tp.UpdateDiskCacheFolder();

			   }
			}
		}
		
		/// <summary>
		/// Remove tiles what are not visible.
		/// </summary>
		public void RemoveNonvisibleTiles()
		{
			// The kept window is the visible tile range plus a margin of 3 tiles on each side,
			// clipped to the grid. Every other tile is dropped from m_htTilesInMemory. Their queued
			// textures are released afterwards on the calling thread.
			PointInt curStartPoint = Tile.GetTileIndexs(m_dCurLon, m_dCurLat, m_iZoomLevel);
			int iStartX = curStartPoint.X - 3;
			int iStartY = curStartPoint.Y - 3;
			if (iStartX < 0)
			{
				iStartX = 0;
			}
			if (iStartY < 0)
			{
				iStartY = 0;
			}

			PointInt curEndPoint = Tile.GetTileIndexs(m_dCurLon + m_dCurWidth, m_dCurLat - m_dCurHeight, m_iZoomLevel);
			
			int visibleCountX = curEndPoint.X + 3 - iStartX + 1;
			int visibleCountY = curEndPoint.Y + 3 - iStartY + 1;

			// hash table with tiles
			Hashtable hashTilesNew = new Hashtable(visibleCountX * visibleCountY);
			int iZoomLevelMaxTileCount = Tile.GetMapWidth_Tiles(m_iZoomLevel);
			if (iZoomLevelMaxTileCount < iStartX + visibleCountX)
			{
				visibleCountX = iZoomLevelMaxTileCount - iStartX;
			}
			if (iZoomLevelMaxTileCount < iStartY + visibleCountY)
			{
				visibleCountY = iZoomLevelMaxTileCount - iStartY;
			}
			
			lock (m_htTilesInMemory)
			{
				for (int y = 0; y < visibleCountY; y++)
				{
					for (int x = 0; x < visibleCountX; x++)
					{
						int curTileX = x + iStartX;
						int curTileY = y + iStartY;

						long lKey = Tile.GetId(curTileX, curTileY, m_iZoomLevel);
					
						if (m_htTilesInMemory.ContainsKey(lKey))
						{
							Tile tile = m_htTilesInMemory[lKey] as Tile;
							hashTilesNew.Add(lKey, tile);
						}
					}
				}

				m_htTilesInMemory.Clear();
				foreach (DictionaryEntry de in hashTilesNew)
				{
					m_htTilesInMemory.Add(de.Key, de.Value);
				}
			}
			
			DisposeDisposableTextures();
		}
		
		private void DisposeDisposableTextures()
		{	
			while (0 < m_listDisposingTextures.Count)
			{
				int t = m_listDisposingTextures[0];

				if (0 <= t) {
					m_map.m_ownerView.m_chart.DisposeTexture(ref t);
				}
				m_listDisposingTextures.RemoveAt(0);
			}
		}

		private void Construct()
		{
			// This is a process-wide setting that raises the limit on concurrent HTTP connections
			// per host for every component in the process. It lets the parallel providers download
			// at the same time.
			System.Net.ServicePointManager.DefaultConnectionLimit = 50;
			
			AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(handleUnhandled);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(handleUnhandled);

			// One provider runs per core minus one, lowered to the affinity-based count when that
			// is smaller, with a minimum of 1. For example, 8 cores with affinity 4 give 4
			// providers.
			m_iTileProviderCount = System.Environment.ProcessorCount - 1;
			var procCoresFromAffinity = LightningChart.GetProcessorCount();
			if (0 < procCoresFromAffinity && procCoresFromAffinity < m_iTileProviderCount)
			{
				m_iTileProviderCount = procCoresFromAffinity;
			}
			if (m_iTileProviderCount < 1)
			{
				m_iTileProviderCount = 1;
			}
			m_iOriginalTileProviderCount = m_iTileProviderCount;
			if (m_aTileProvider != null)
			{
				foreach (TileDataHandler tp in m_aTileProvider)
				{
					tp.Dispose();
				}
			}
			m_aTileProvider = new TileDataHandler[m_iTileProviderCount];
			for (int i = 0; i < m_iTileProviderCount; i++)
			{
				m_aTileProvider[i] = new TileDataHandler(this, i);
			}
			m_iTileProviderIndex = 0;
			m_tilesLock = new object();
			if (m_bingOptions == null)
			{
				m_bingOptions = new BingOptions(this);
			}
			
			if (m_htTilesInMemory != null)
			{
				foreach (Tile t in m_htTilesInMemory)
				{
					t.Dispose();
				}
				m_htTilesInMemory.Clear();
			}
			m_htTilesInMemory = new Hashtable();
			
			if (m_hashTilesBack != null)
			{
				foreach (Tile t in m_hashTilesBack)
				{
					t.Dispose();
				}
				m_hashTilesBack.Clear();
			}
			m_hashTilesBack = new Hashtable();			

			if (m_timerPendingCreate != null)
			{
				m_timerPendingCreate.Dispose();
			}
			// The pending timer starts at once and repeats every 1000 ms. It does nothing until a
			// view change is deferred.
			m_timerPendingCreate = new Timer(new TimerCallback(m_timerPendingCreate_Elapsed), null, 0, 1000);

			if (m_timerDraw == null)
			{
				m_timerDraw = new DispatcherTimer();
			}
			m_timerDraw.Tick -= new EventHandler(m_timerDraw_Tick);
			m_timerDraw.Tick += new EventHandler(m_timerDraw_Tick);

			m_stopWatchUpdateUIInterval = new Stopwatch();

			m_timeStampLastFetch = new DateTime(0);

			m_listDisposingTextures = new List<int>();
		}
		
		private void handleUnhandled(object obj, UnhandledExceptionEventArgs args)
		{
		}

		/// <summary>
		/// Get map zoom level.
		/// Starting zoom level is 5. Maximum zoom level is 23.
		/// </summary>
		/// <returns>Zoom level.</returns>
		public int GetZoomLevel()
		{
			return m_iZoomLevel;
		}

		[NonSerialized]
		private HERECopyrightReader m_hereCopyrightReader = null;
		internal List<HEREProvider> GetCopyright() {
			if (m_hereCopyrightReader == null) {
				m_hereCopyrightReader = new HERECopyrightReader(this);
			}

			if (!m_hereCopyrightReader.AreaMatch(m_dCurLon, m_dCurLat, m_dCurLon + m_dCurWidth, m_dCurLat + m_dCurHeight)) {
				m_hereCopyrightReader.Clear();
			}
			
			return m_hereCopyrightReader.ReadCopyright();
		}
		
		/// <summary>
		/// Create is the entry for a new view. An identical view at the same zoom is a no-op, and
		/// it also drops the pending timer when idle. While fetching, the new view is only stored
		/// as m_dFetch* and retried by the pending timer, so rapid pans collapse into the latest
		/// one.
		/// </summary>
		internal void Create(double lat, double lon, double height, double width, double viewWidth, double viewHeight)
		{
			if (m_htTilesInMemory == null)
			{
				Construct();
			}
			
			if (m_dCurLat == lat &&
				m_dCurLon == lon &&
				m_dCurHeight == height &&
				m_dCurWidth == width &&
				m_dCurViewW == viewWidth &&
				m_dCurViewH == viewHeight &&
				m_iLastZoomLevel == m_iZoomLevel)
			{
				if (m_eState == State.Idle && m_timerPendingCreate != null)
				{
					m_timerPendingCreate.Dispose();
					m_timerPendingCreate = null;
				}
				return;
			}

			if (m_eState == State.FetchDisabled)
			{
				return;
			}

			bool bDeferred = false;
			bool bCancelRequests = false;
			lock (m_tilesLock) {
				if (m_eState == State.Fetching || m_eState == State.FetchPending) {
					m_eState = State.FetchPending;
					m_dFetchLat = lat;
					m_dFetchLon = lon;
					m_dFetchHeight = height;
					m_dFetchWidth = width;
					m_dFetchViewW = viewWidth;
					m_dFetchViewH = viewHeight;

					// Requests are cancelled only if the zoom would change. For a pan at the same
					// zoom, in-flight tiles stay wanted.
					int iDestZoomLevel = GetZoomForResolution(lat, lon, lat + height, lon + width, viewWidth, viewHeight);
					if (m_iZoomLevel != iDestZoomLevel) {
						bCancelRequests = true;
					}
					// create pending timer

					RestartPendingCreateTimer();
					bDeferred = true;

				}
				else if (m_eState == State.FetchDisabled) {
					m_dFetchLat = lat;
					m_dFetchLon = lon;
					m_dFetchHeight = height;
					m_dFetchWidth = width;
					m_dFetchViewW = viewWidth;
					m_dFetchViewH = viewHeight;
					
					m_eState = State.Idle;
				}
			}

			if (bCancelRequests) {
				lock (m_htTilesInMemory) {
					// cancel if requested/pending
					CancelTileRequests(m_htTilesInMemory);
				}
			}
			if (bDeferred) {
				return;
			}

			CreateLayer(lat, lon, height, width, viewWidth, viewHeight);
		}

		/// <summary>
		/// For m_randomPortNumber = 1 this gives 3, then 1, then 3 again, so it alternates between 1
		/// and 3.
		/// </summary>
		internal void RegisterRequest() {
			m_randomPortNumber = (m_randomPortNumber + 1) % 4 + 1;
		}
		
		private void RestartPendingCreateTimer() {
			m_timerPendingCreate.NullSafeDispose();
			m_timerPendingCreate = new Timer(new TimerCallback(m_timerPendingCreate_Elapsed), null, 0, 1000);
		}

		private void CreateLayer(double lat, double lon, double height, double width, double viewWidth, double viewHeight)
		{
			// Only one CreateLayer runs at a time, gated by m_tilesLock. A second call while
			// Fetching returns at once. State returns to Idle at the end even though providers
			// keep downloading in the background.
			State eTempState = State.Idle;
			lock (m_tilesLock)
			{
				if (m_eState == State.Fetching)
				{
					return;
				}
				m_eState = State.Fetching;
				eTempState = m_eState;
			}

			m_dCurLat = lat;
			m_dCurLon = lon;
			m_dCurHeight = height;
			m_dCurWidth = width;
			m_dCurViewW = viewWidth;
			m_dCurViewH = viewHeight;
			// The zoom is derived from the view, then clamped to at least 5. A view of 180 degrees
			// of latitude or 360 of longitude, or more, is forced to 5. The result is finally
			// capped by MaxZoomLevel, so a MaxZoomLevel under 5 wins over the floor of 5.
			m_iZoomLevel = GetZoomForResolution(lat, lon, lat + height, lon + width, viewWidth, viewHeight);
			if (m_iZoomLevel < 5)
			{
				m_iZoomLevel = 5;
			}
			if (180 <= height || 360 <= width)
			{
				m_iZoomLevel = 5;
			}
			if (m_iMaxZoomLevel < m_iZoomLevel)
			{
				m_iZoomLevel = m_iMaxZoomLevel;
			}

			Tile.GetDegreesEW(m_iZoomLevel);// returns tile size for chosen zoom level
			// 1 << zoom is the tile count per axis at that zoom level; at zoom 5 it is 32, at zoom
			// 10 it is 1024. Every tile index loop below is clipped to this bound.
			int iZoomLevelMaxTileCount = 1 << m_iZoomLevel;

			PointInt worldStartPoint = Tile.GetTileIndexs(lon, lat, m_iZoomLevel);
			int iStartTileX = worldStartPoint.X;
			int iStartTileY = worldStartPoint.Y;
			if (iStartTileX < 0)
			{
				iStartTileX = 0;
			}
			if (iStartTileY < 0)
			{
				iStartTileY = 0;
			}

			double dEndTileX = lon + width;
			double dEndTileY = lat - height;
			if (180 < dEndTileX) {
				dEndTileX = 180;
			}
			// Below the projection's latitude limit, the end point is pushed just past that limit,
			// 0.01 degrees further. WorldToTilePos then lands in the last tile row instead of
			// outside the grid.
			if (dEndTileY < -MaxAbsoluteYValue) {
				dEndTileY = -(MaxAbsoluteYValue + 0.01);
			}

			PointInt worldEndPoint = Tile.GetTileIndexs(dEndTileX, dEndTileY, m_iZoomLevel);

			int iTileXCount = worldEndPoint.X + 1 - iStartTileX;
			int iTileYCount = worldEndPoint.Y + 1 - iStartTileY;
			List<PointInt> listTileNumberUsedForRequest = new List<PointInt>(iTileXCount * iTileYCount);
			// When the zoom changes, the current tile set is cleared and every tile in the view is
			// requested. At the same zoom, tiles are requested only if the start tile moved. Only
			// missing tiles, and tiles marked RequireRefresh or DownloadFailed, are requested, so
			// a pan reuses what is already held.
			if (m_iLastZoomLevel != m_iZoomLevel)
			{
				m_iLastZoomLevel = m_iZoomLevel;
				lock (m_htTilesInMemory)
				{
					m_htTilesInMemory.Clear();
				}

				m_iLonTileCount = iTileXCount;
				m_iLatTileCount = iTileYCount;
				int iEndX = iStartTileX + iTileXCount;
				int iEndY = iStartTileY + iTileYCount;
				if (iZoomLevelMaxTileCount < iEndX)
				{
					iEndX = iZoomLevelMaxTileCount;
				}
				if (iZoomLevelMaxTileCount < iEndY)
				{
					iEndY = iZoomLevelMaxTileCount;
				}

				for (int i = iStartTileX; i < iEndX; i++)
				{
					for (int j = iStartTileY; j < iEndY; j++)
					{
						PointDouble2D tilePosition = Tile.GetLonLat(i, j, m_iZoomLevel);
						if (tilePosition.m_X < -180 || 180 <= tilePosition.m_X || tilePosition.m_Y <= -MaxAbsoluteYValue || MaxAbsoluteYValue < tilePosition.m_Y) {
							continue;
						}

						listTileNumberUsedForRequest.Add(new PointInt(i, j));
					}
				}
			   
				m_iLastTileStartX = iStartTileX;
				m_iLastTileStartY = iStartTileY;
			}
			else
			{
				int iMoveDeltaX = iStartTileX - m_iLastTileStartX;
				int iMoveDeltaY = iStartTileY - m_iLastTileStartY;
				m_iLastTileStartX = iStartTileX;
				m_iLastTileStartY = iStartTileY;
				int iEndX = iStartTileX + iTileXCount;
				int iEndY = iStartTileY + iTileYCount;
				if (iMoveDeltaX != 0 || iMoveDeltaY != 0)
				{
					if (iZoomLevelMaxTileCount < iEndX)
					{
						iEndX = iZoomLevelMaxTileCount;
					}
					if (iZoomLevelMaxTileCount < iEndY)
					{
						iEndY = iZoomLevelMaxTileCount;
					}
					for (int x = iStartTileX; x < iEndX; x++)
					{
						for (int y = iStartTileY; y < iEndY; y++)
						{
							PointDouble2D tilePosition = Tile.GetLonLat(x, y, m_iZoomLevel);
							if (tilePosition.m_X < -180 || 180 <= tilePosition.m_X || tilePosition.m_Y <= -MaxAbsoluteYValue || MaxAbsoluteYValue < tilePosition.m_Y) {
								continue;
							}

							long tileHashKey = Tile.GetId(x, y, m_iZoomLevel);
							if (!m_htTilesInMemory.ContainsKey(tileHashKey))
							{
								listTileNumberUsedForRequest.Add(new PointInt(x, y));
							}
							else
							{
								Tile tile = m_htTilesInMemory[tileHashKey] as Tile;
								if (tile.MapState == Tile.TileState.Loading || tile.MapState == Tile.TileState.Error)
								{
									listTileNumberUsedForRequest.Add(new PointInt(x, y));
								}
							}
						}
					}
				}
			}			

			int iRequestCount = listTileNumberUsedForRequest.Count;
			m_iFetchCount = iRequestCount;
			int iZoomLevel = m_iZoomLevel;
			LayerType layerType = m_layerType;

			// eTempState is always Fetching at this point, so this test reduces to iRequestCount >
			// 0. Requests are handed out round-robin over the providers, m_iTileProviderIndex
			// modulo m_iTileProviderCount. For example, 7 tiles over 3 providers give the provider
			// indexes 0,1,2,0,1,2,0.
			if (0 < iRequestCount && eTempState != State.FetchPending)
			{
				DateTime dtBeginRefresh = DateTime.Now;
				foreach (TileDataHandler tp in m_aTileProvider)
				{
					tp.ClearRequestTileList(false);
				}
				m_iTileProviderIndex = 0;

				m_iFetchCount = 0;
				for (int i = 0; i < iRequestCount; i++)
				{
					PointInt tileIndex = listTileNumberUsedForRequest[i];
					if (IsTileOkForZoomLevel(iZoomLevel, tileIndex.X, tileIndex.Y))
					{
						// request tile
						Tile tile = new Tile(this, m_iTileProviderIndex, dtBeginRefresh, tileIndex.X, tileIndex.Y, iZoomLevel, layerType);
						m_aTileProvider[m_iTileProviderIndex].AddTile(tile);

						// m_iTileProviderCount may be 1 while the array holds more providers, for
						// example after TypeChanged. In that case every tile goes to provider 0.
						m_iTileProviderIndex = (m_iTileProviderIndex + 1) % m_iTileProviderCount;
						m_iFetchCount++;
					}
				}

				m_timeStampLastFetch = dtBeginRefresh;

				foreach (TileDataHandler tp in m_aTileProvider) {
					tp.StartRequesting();
				}

				m_stopWatchUpdateUIInterval.Reset();
				m_stopWatchUpdateUIInterval.Start();
			}

			lock (m_tilesLock)
			{
				m_eState = State.Idle;
			}
		}

		/// <summary>
		/// Both x and y are compared against the tile count of m_iZoomLevel, not the iZoomLevel
		/// argument. The bound is inclusive, so an index equal to the count passes.
		/// </summary>
		private bool IsTileOkForZoomLevel(int iZoomLevel, int x, int y)
		{
			int iTileXMax = 1 << m_iZoomLevel;
			var result = 0 <= x && x <= iTileXMax && 0 <= y && y <= iTileXMax;
			return result;

		}

		private bool IsValidTile(Tile tile, int tilex, int tiley, int iZL, LayerType layerType)
		{
			var result = tile != null && 
				tile.MapState == Tile.TileState.DownloadComplete &&
				tile.m_zoom == iZL &&
				tile.MapType == layerType &&
				tile.m_tileIndex_X == tilex &&
				tile.m_tileIndex_Y == tiley &&
				tile.m_bitmap != null;
			return result;
		}

		private void CancelTileRequests(IEnumerable<Tile> tiles)
		{
			foreach (Tile tile in tiles) {
				CancelFetchFromTile(tile);
			}
		}
		
		private void CancelTileRequests(Hashtable tiles)
		{
			if (tiles.Keys.Count < 1) {
				return;
			}

			lock (tiles) {

				IEnumerator enumerator = tiles.Values.GetEnumerator();
				while (enumerator.MoveNext()) {
					Tile curTile = enumerator.Current as Tile;
					if (curTile != null) {
						CancelFetchFromTile(curTile);
					}
				}
			}
		}
		
		/// <summary>
		/// The tile is removed from its provider's queue before it is disposed and cancelled. It
		/// uses the provider index stored in the tile, so that index must be valid for
		/// m_aTileProvider.
		/// </summary>
		private void CancelFetchFromTile(Tile tile)
		{
			if (tile != null)
			{
				m_aTileProvider[tile.m_iLimitationsId].RemoveTile(tile);
				tile.StopLoadingDownloading(true);
				
				tile.StopTimerGetResponse();
				
			}
		}
		
		/// <summary>
		/// This runs on a thread-pool thread every 1000 ms. It acts only when a view change was
		/// deferred: it clears the state to Idle first, so that Create is not deferred again, and
		/// then replays the stored view.
		/// </summary>
		private void m_timerPendingCreate_Elapsed(Object stateInfo)
		{
			bool bRefresh = false;
			lock (m_tilesLock) {
				if (m_eState == State.FetchPending) {
					m_timerPendingCreate.NullSafeDispose();
					m_timerPendingCreate = null;
					m_eState = State.Idle;
					bRefresh = true;
				}
			}

			if (bRefresh) {
				Create(m_dFetchLat, m_dFetchLon, m_dFetchHeight, m_dFetchWidth, m_dFetchViewW, m_dFetchViewH);
			}
		}
		
		/// <summary>
		/// This counts tile rows downward from lat until a row's bottom edge passes lat - height.
		/// The count is capped at the tile count per axis, so it stops even for a height that never
		/// ends inside the grid.
		/// </summary>
		private static int GetLatTileCount(double lat, double height, int zoomLevel)
		{
			double dEndLat = lat - height;

			int curTileRow = Tile.GetTileIndexs(0, lat, zoomLevel).Y;

			int iMaxTiles = Tile.GetMapWidth_Tiles(zoomLevel);
			PointDouble2D curCoord = Tile.GetLonLat(0, curTileRow, zoomLevel);
			double curSizeDegreesV = curCoord.m_Y - Tile.GetLonLat(0, curTileRow + 1, zoomLevel).m_Y;
			int iCount = 1;
			while (dEndLat < curCoord.m_Y - curSizeDegreesV && iCount < iMaxTiles) {
				curTileRow ++;
				curCoord = Tile.GetLonLat(0, curTileRow, zoomLevel);
				curSizeDegreesV =  curCoord.m_Y - Tile.GetLonLat(0, curTileRow + 1, zoomLevel).m_Y;
				iCount ++;
			}

			return iCount;
		}

		/// <summary>
		/// This is called when a provider finishes a tile, and it may run off the UI thread. A tile
		/// from an old zoom or layer type is dropped, but the redraw timer is still restarted. Once
		/// the outstanding count reaches 0, a deferred view is replayed, otherwise a redraw is
		/// scheduled. While tiles are still arriving, a redraw happens at most every
		/// m_iUIUpdateIntervalAfterFetch ms, 2000 by default.
		/// </summary>
		internal void tile_TileReady(Tile tile)
		{
			bool bRefresh = false;
			int iRefreshInterval = 50;
			lock (m_htTilesInMemory) {
				StopDrawTimer();
				long lKey = tile.GetId();
				m_htTilesInMemory.Remove(lKey);

				if (tile.m_zoom != m_iZoomLevel || tile.MapType != m_layerType) {
					StartDrawTimer(-1);
					return;
				}

				m_htTilesInMemory.Add(lKey, tile);

				if (m_timerPendingCreate != null) {
					m_timerPendingCreate.Dispose();
					m_timerPendingCreate = null;
				}
				
				// When the stored tiles exceed four times the count of the last drawn view, the
				// next screen draw prunes them. For example, with 12 tiles drawn, pruning starts
				// at 49 stored tiles.
				if (0 < m_iLastDrawTileCount && m_iLastDrawTileCount * 4 < m_htTilesInMemory.Count) {
					m_bTriggerNonVisibleTileRemove = true;
				}
				
				int iTileRequestCount = 0;
				foreach (TileDataHandler tp in m_aTileProvider) {
					iTileRequestCount += tp.GetTileRequestCount();
				}

				// This counter is set by the last request batch. It is clamped at 0 because tiles
				// from earlier batches can also arrive and decrement it.
				m_iFetchCount--;
				if (m_iFetchCount <= 0) {
					m_iFetchCount = 0;
					bool bFetchPending = false;
					lock (m_tilesLock) {
						bFetchPending = m_eState == State.FetchPending;
						m_eState = State.Idle;
					}
					if (bFetchPending) {
						Create(m_dFetchLat, m_dFetchLon, m_dFetchHeight, m_dFetchWidth, m_dFetchViewW, m_dFetchViewH);
					}
					else {
						bRefresh = true;
						DisposeDisposableTextures();
					}
				}
				else {
					if (m_iUIUpdateIntervalAfterFetch < m_stopWatchUpdateUIInterval.ElapsedMilliseconds) {
						m_stopWatchUpdateUIInterval.Reset();
						m_stopWatchUpdateUIInterval.Start();
						bRefresh = true;
					}
					else if (m_eState == State.FetchPending) {
					   if (m_timerPendingCreate == null)
							m_timerPendingCreate = new Timer(new TimerCallback(m_timerPendingCreate_Elapsed), null, 0, 1000);
				   }
				}
			}
			if (bRefresh) {
				if (m_timerDraw != null) {
					// The redraw fires after 50 ms. Tiles that arrive within that window are
					// coalesced into a single chart refresh.
					m_timerDraw.Interval = new TimeSpan(0, 0, 0, 0, iRefreshInterval);
				}
				StartDrawTimer(iRefreshInterval);
			}
		}

		private void StopDrawTimer()
		{
			if (m_map == null || m_map.m_chart == null || m_timerDraw == null) {
				return;
			}
			if (!m_map.m_chart.Dispatcher.CheckAccess()) {
				m_map.m_chart.Dispatcher.BeginInvoke((Action)delegate() {
					m_timerDraw.Stop();
				});
				return;
			}
			m_timerDraw.Stop();
		}		
		private void StartDrawTimer(int intervalMs)
		{
			if (m_timerDraw == null) {
				m_timerDraw = new DispatcherTimer();
				m_timerDraw.Tick += new EventHandler(m_timerDraw_Tick);

				if (0 <= intervalMs) {
					m_timerDraw.Interval = new TimeSpan(0, 0, 0, 0, intervalMs);
				}
			}

			if (m_map == null || m_map.m_ownerView == null || m_map.m_ownerView.m_chart == null) {
				return;
			}
			if (!m_map.m_chart.Dispatcher.CheckAccess()) {
				m_map.m_chart.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() {
					m_timerDraw.Start();
				}));

				return;
			}
			m_timerDraw.Start();
		}

		/// <summary>
		/// If a redraw is still running when the timer fires again, it is retried in 1000 ms rather
		/// than overlapping.
		/// </summary>
		private void m_timerDraw_Tick(object sender, EventArgs e) {
			lock (m_timerDraw) {
				m_timerDraw.Stop();
				if (m_bTimerDrawRunning) {
					m_timerDraw.Interval = new TimeSpan(0, 0, 0, 0, 1000);
					m_timerDraw.Start();
					return;
				}

				m_bTimerDrawRunning = true;
			}

			ChildPropertyChanged(this, this, 0, "");

			m_bTimerDrawRunning = false;
		}

		/// <summary>
		/// This returns the first zoom from 0 upward at which one tile's width, scaled by the
		/// view's width in tiles, fits within twice the span of degrees. The tile's height, scaled
		/// the same way, must fit within three times the span. If no zoom fits, it returns
		/// m_iMaxZoomLevel. A smaller span or a larger view in pixels gives a higher zoom.
		/// </summary>
		internal int GetZoomForResolution(double minLat, double minLon, double maxLat, double maxLon, double mapWidth, double mapHeight)
		{
			double width = maxLon - minLon;
			double height = maxLat - minLat;
			double dWidthMultiplier = mapWidth / Tile.SizeWH;
			double dHeightMultiplier = mapHeight / Tile.SizeWH;
			for (int zoomLevel = 0; zoomLevel <= m_iMaxZoomLevel; zoomLevel++)
			{
				double dTileSizeInDegrees = Tile.GetDegreesEW(zoomLevel);
				if (dTileSizeInDegrees * dWidthMultiplier <= width * 2)
				{
					if (dTileSizeInDegrees * dHeightMultiplier <= height * 3)
					{
						return zoomLevel;
					}
				}
			}

			return m_iMaxZoomLevel;
		}

		/// <summary>
		/// Draw works in two passes. The first pass lays out a pixel x for each column and a pixel
		/// y for each row from the tiles present, so that adjacent tiles meet without rounding
		/// gaps. The second pass draws each tile. The screen path uses a texture and the export
		/// path uses GDI. Every exception is swallowed, so a failed draw leaves the frame partly
		/// drawn rather than breaking the chart render.
		/// </summary>
		internal void Draw(bool drawToScreen)
		{
			try {

			if (drawToScreen && m_bTriggerNonVisibleTileRemove) {
					m_bTriggerNonVisibleTileRemove = false;
					RemoveNonvisibleTiles();
				}
			
			if (!m_bVisible || m_map == null || m_map.m_ownerView == null || m_map.m_ownerView.m_chart == null || m_iLonTileCount <= 0 || m_iLatTileCount <= 0 || m_eState == State.Drawing) {

				lock (m_tilesLock) {
					if (m_eState == State.Drawing) {
						m_eState = State.Idle;
					}
				}
				return;
			}

			// Textures and axes must be used on the chart's dispatcher thread. A call from
			// elsewhere draws nothing.
			if (!m_map.m_chart.Dispatcher.CheckAccess()) {
				return;
			}
			
			RectangleRD rect = new RectangleRD();
			LightningChart lc = m_map.m_ownerView.m_chart;
			
			int iZoomLevel = m_iZoomLevel;
			LayerType layerType = m_layerType;
			
			PointInt worldStartPoint = Tile.GetTileIndexs(m_dCurLon, m_dCurLat, iZoomLevel);
			int iStartTileX = worldStartPoint.X;
			int iStartTileY = worldStartPoint.Y;
			if (iStartTileX < 0)
			{
				iStartTileX = 0;
			}
			if (iStartTileY < 0)
			{
				iStartTileY = 0;
			}

			double dEndTileX = m_dCurLon + m_dCurWidth;
			double dEndTileY = m_dCurLat - m_dCurHeight;
			if (180 < dEndTileX) {
				dEndTileX = 180;
			}
			if (dEndTileY < -MaxAbsoluteYValue) {
				dEndTileY = -(MaxAbsoluteYValue + 0.01);
			}

			PointInt worldEndPoint = Tile.GetTileIndexs(dEndTileX, dEndTileY, iZoomLevel);

			int iTileXCount = worldEndPoint.X + 1 - iStartTileX;
			int iTileYCount = worldEndPoint.Y + 1 - iStartTileY;

			m_iLastDrawTileCount = iTileXCount * iTileYCount;
			bool bTileMissing = false;
			
			int iZoomLevelMaxTileCount = 1 << iZoomLevel;
			int iEndX = iStartTileX + iTileXCount;
			int iEndY = iStartTileY + iTileYCount;
			if (iZoomLevelMaxTileCount < iEndX)
			{
				iEndX = iZoomLevelMaxTileCount;
			}
			if (iZoomLevelMaxTileCount < iEndY)
			{
				iEndY = iZoomLevelMaxTileCount;
			}

			AxisX axisX = m_map.m_axisX;
			AxisY axisY = m_map.m_axisY;

			int targetX = Int32.MinValue;
			int targetY = 0;

			int iTargetWidth = 0;
			int iTargetHeight = 0;

			int tileHeight = 0;
			int drawingWidth = iEndX - iStartTileX;
			int drawingHeight = iEndY - iStartTileY;
			int countWidth = drawingWidth;
			int countHeight = drawingHeight;
			int totalCount = Math.Max(countWidth, countHeight);
			int[] oHorizontalXCoordForColumn = new int[countWidth];
			int[] oHorizontalWidthForColumn = new int[countWidth];
			int[] oVerticalYCoordForRow = new int[countHeight];
			int[] oVerticalHeightForRow = new int[countHeight];
			for (int i = 0; i < totalCount; i++) {
				if (i < countWidth) {
					oHorizontalXCoordForColumn[i] = int.MaxValue;
				}
				if (i < countHeight) {
					oVerticalYCoordForRow[i] = int.MaxValue;;
				}
			}

			bool bTileFetching = false;

			bool bXYReversed = axisX.m_bReversed;
			bool bYReversed = axisY.m_bReversed;

			// Despite the names, col walks tile Y and row walks tile X.
			for (int col = iStartTileY; col < iEndY; col++) {

				Tile drawTile = null;
				targetX = Int32.MinValue;
				for (int row = iStartTileX; row < iEndX; row++) {
					long hasKey = Tile.GetId(row, col, iZoomLevel);
					if (m_htTilesInMemory.ContainsKey(hasKey))
					{
						Tile tile = m_htTilesInMemory[hasKey] as Tile;
						
						if (tile != null)
						{
							if (!bTileFetching) {
								bTileFetching = true;
								targetY = (int)(axisY.ValueToCoordNonDPI(tile.m_lat) - 0.5f);
							}

							if (drawTile == null) {
								drawTile = tile;
							}
							
							int coordx = (int)axisX.mtyav(tile.m_lon, false, null);

							if (targetX == Int32.MinValue)
							{
								targetX = coordx;
							}
							else {
								// move by previous
								if (bXYReversed) {
									targetX -= iTargetWidth;
								}
								else {
									targetX += iTargetWidth;
								}
							}
							
							int dX = 0;
							if (bXYReversed) {
								dX = targetX - coordx;
								iTargetWidth = (int)(axisX.mtyav(tile.m_lon - tile.m_sizeDegreesHorizontal, false, null) - targetX);
							}
							else {
								dX = coordx - targetX;
								iTargetWidth = (int)(axisX.mtyav(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - targetX);
							}
							
							// fill the tile coordinate hole
							iTargetWidth += dX;

							int iHorsentalXCoordOffset = row - iStartTileX;
							if (bXYReversed) {
								oHorizontalXCoordForColumn[iHorsentalXCoordOffset] = targetX - iTargetWidth;
							}
							else {
								oHorizontalXCoordForColumn[iHorsentalXCoordOffset] = targetX;
							}
							oHorizontalWidthForColumn[iHorsentalXCoordOffset] = iTargetWidth;
						}
					}
					else {
						// After a missing tile, the next present tile restarts from its own axis
						// coordinate instead of continuing the run.
						targetX = Int32.MinValue;// gaps in tiles, clear current coord
						bTileMissing = true;
					}
				}

				{
					int iVerticalYCoordOffset = col - iStartTileY;

					if (bTileFetching) {
						oVerticalYCoordForRow[iVerticalYCoordOffset] = targetY;
					}

					if (drawTile != null) {
						if (bYReversed) {
							tileHeight = (int)(targetY - axisY.ValueToCoordNonDPI(drawTile.m_lat - drawTile.m_sizeDegreesVertical) - 0.5f);
						}
						else {
							tileHeight = (int)(axisY.ValueToCoordNonDPI(drawTile.m_lat - drawTile.m_sizeDegreesVertical) - targetY - 0.5f);
						}
					}
					else {
						PointDouble2D from = Tile.GetLonLat(0, col, iZoomLevel);
						PointDouble2D to = Tile.GetLonLat(0, col + 1, iZoomLevel);
						targetY = (int)axisY.ValueToCoordNonDPI(from.m_Y);
						double dTileSizeDegrees = from.m_Y - to.m_Y;
						if (bYReversed) {
							tileHeight = (int)(targetY - axisY.ValueToCoordNonDPI(from.m_Y - dTileSizeDegrees) - 0.5f);
						}
						else {
							tileHeight = (int)(axisY.ValueToCoordNonDPI(from.m_Y - dTileSizeDegrees) - targetY - 0.5f);
						}
					}
					oVerticalHeightForRow[iVerticalYCoordOffset] = tileHeight;

					if (bYReversed) {
						targetY -= tileHeight;
					}
					else {
						targetY += tileHeight;
					}
				}
			}

			if (drawToScreen) {
				lc.m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
				lc.m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
				lc.m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
			}

			// While tiles are missing from the current view, the last complete view is drawn first
			// as a backdrop. It may be at another zoom, and the current tiles are drawn over it.
			// This applies to screen drawing only.
			if (m_bCacheImages && bTileMissing && drawToScreen) {
				for (int i = m_iZoomStartX; i < m_iZoomEndX; i++) {
					for (int j = m_iZoomStartY; j < m_iZoomEndY; j++) {
						long tileHashKey = Tile.GetId(i, j, m_iZoomLevelBackbuffer);
						if (m_hashTilesBack.ContainsKey(tileHashKey)) {
							Tile tile = m_hashTilesBack[tileHashKey] as Tile;
							lock (tile.m_syncBitmapId) {
								if (tile != null && 0 <= tile.m_bitmapId) {
									if (tile.MapState == Tile.TileState.Error) {
										continue;
									}

									targetY = (int)(axisY.ValueToCoordNonDPI(tile.m_lat) - 0.5f);
									targetX = (int)axisX.mtyav(tile.m_lon, false, null);
									tileHeight = (int)(axisY.ValueToCoordNonDPI(tile.m_lat - tile.m_sizeDegreesVertical) -
											  targetY - 0.5f);
									iTargetWidth = (int)(axisX.mtyav(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - targetX);

									if (drawToScreen) {
										lc.m_rd.DrawTexture(tile.m_bitmapId, targetX, targetY, iTargetWidth, tileHeight);
									}
									else {
										rect.Location = new PointFloat(targetX, targetY);
										rect.Size = new SizeFloat(iTargetWidth, tileHeight);
										DrawGDIBitmap(rect, lc, bXYReversed, bYReversed, tile.m_bitmap);
									}
								}
							}
						}
					}
				}
			}

			tileHeight = 0;
			int drawCount = 0;
			List<Tile> fetchList = new List<Tile>();
			targetY = 0;
			Hashtable hashTilesBackNew = new Hashtable(m_hashTilesBack.Count);
			bool bAllTilesDrawn = true;
			int iDrawn = 0;
			for (int col = iStartTileY; col < iEndY; col++) {
				for (int row = iStartTileX; row < iEndX; row++) {
					Tile tile = null;
					long tileHashKey = Tile.GetId(row, col, iZoomLevel);
					lock (m_htTilesInMemory) {
						if (m_htTilesInMemory.ContainsKey(tileHashKey)) {
							tile = m_htTilesInMemory[tileHashKey] as Tile;
						}
					}
					
					if (tile == null)
					{
						Tile comingTile = new Tile(this, -1, m_timeStampLastFetch, row, col, iZoomLevel, layerType);
						fetchList.Add(comingTile);
						bAllTilesDrawn = false;
					}
					else {
						// A tile counts as drawn only when it is fully fetched for this position,
						// zoom and layer. A tile still fetching that already holds an older bitmap
						// is drawn anyway and also requeued.
						if (IsValidTile(tile, row, col, iZoomLevel, layerType)) {
							if (tile.MapState == Tile.TileState.DownloadComplete)
							{
								hashTilesBackNew.Add(tileHashKey, tile);
							}
						}
						else {
							bAllTilesDrawn = false;
							if (tile != null) {
								fetchList.Add(tile);

								// Draw closest resolution while fetching
								if (tile.m_bitmap == null) {
									continue;
								}
							}
							else {
								Tile comingTile = new Tile(this, -1, m_timeStampLastFetch, row, col, iZoomLevel, layerType);
								fetchList.Add(comingTile);
								continue;
							}
						}
						iDrawn++;
						int hole = row - iStartTileX;
						targetX = oHorizontalXCoordForColumn[hole];
						if (targetX != int.MaxValue) {
							targetX = oHorizontalXCoordForColumn[hole];
							iTargetWidth = oHorizontalWidthForColumn[hole];
						}
						else {
							targetX = (int)axisX.mtyav(tile.m_lon, false, null);
							if (bXYReversed) {
								iTargetWidth = (int)(axisX.mtyav(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - targetX);
							}
							else {
								iTargetWidth = (int)(targetX - axisX.mtyav(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null));
							}
						}
						int vHole = col - iStartTileY;
						if (oVerticalYCoordForRow[vHole] != int.MaxValue) {
							targetY = oVerticalYCoordForRow[vHole];
							tileHeight = oVerticalHeightForRow[vHole];
						}
						else {
							targetY = (int)axisY.ValueToCoordNonDPI(tile.m_lat);
							if (bYReversed) {
								tileHeight = (int)(axisY.ValueToCoordNonDPI(tile.m_lat + tile.m_sizeDegreesVertical) - targetY);
							}
							else {
								tileHeight = (int)(targetY - axisY.ValueToCoordNonDPI(tile.m_lat + tile.m_sizeDegreesVertical));
							}
						}

						if (bYReversed) {
							targetY -= tileHeight;
						}
						
						lock (tile.m_syncBitmapId) {
							if (drawToScreen) {
								lock (tile.m_syncBitmap) {
									// The texture is built lazily on the UI thread, and rebuilt
									// when the tile marks its bitmap changed.
									if (tile.m_bUpdateBitmap || tile.m_bitmapId == -1) {
										if (tile.m_bitmap != null) {
											tile.InvalidateBitmap(false);
											tile.m_bitmapId = lc.m_rd.CreateTexture(tile.m_bitmap, 255);
											tile.m_bUpdateBitmap = false;
										}
									}
									if (0 <= tile.m_bitmapId) {
										drawCount++;
										rect.Location = new PointFloat(targetX, targetY);
										rect.Size = new SizeFloat(iTargetWidth, tileHeight);
										lc.m_rd.DrawTexture(tile.m_bitmapId, targetX, targetY, iTargetWidth, tileHeight, bXYReversed, bYReversed);
									}
								}
							}
							else {
								rect.Location = new PointFloat(targetX, targetY);
								rect.Size = new SizeFloat(iTargetWidth, tileHeight);
								Bitmap bitmap = null;
								try {
									DrawGDIBitmap(rect, lc, bXYReversed, bYReversed, tile.m_bitmap);
								}
								catch (Exception) {
								}
								if (bitmap != null)
								{
									bitmap.Dispose();
								}
							}
						}
					}
				}
			}
			
			// The backdrop set is replaced only after a view is drawn completely, so it always
			// holds a full view.
			if (bAllTilesDrawn) {
				m_hashTilesBack.Clear();
				m_hashTilesBack = hashTilesBackNew;
				m_iZoomLevelBackbuffer = iZoomLevel;
				m_iZoomStartX = iStartTileX;
				m_iZoomStartY = iStartTileY;
				m_iZoomEndX = iEndX;
				m_iZoomEndY = iEndY;
			}

		// Fetch pending
			if (!bAllTilesDrawn && 0 < drawCount || 
				0 < fetchList.Count && m_eState != State.FetchDisabled && drawCount == 0) {

				foreach (TileDataHandler tp in m_aTileProvider) {
					tp.ClearRequestTileList(false);
				}

				DateTime dtStartRequest = DateTime.Now;
				int iTileProviderNow = m_iTileProviderIndex;
				foreach (Tile tile in fetchList) {
					if (tile.MapState != Tile.TileState.Loading &&
						tile.MapState != Tile.TileState.Error) {
					   tile.MapState = Tile.TileState.NotDefined;
					}
					if (tile.MapState == Tile.TileState.Error) {
						tile.MapState = Tile.TileState.Loading;
					}
					tile.m_iLimitationsId = iTileProviderNow;
					tile.m_dtUpdated = dtStartRequest;
					m_aTileProvider[iTileProviderNow].AddTile(tile);
					iTileProviderNow = (iTileProviderNow + 1) % m_iTileProviderCount;
				}
				m_iTileProviderIndex = iTileProviderNow;
				m_timeStampLastFetch = dtStartRequest;


				m_iFetchCount = fetchList.Count;
				foreach (TileDataHandler tp in m_aTileProvider) {
					tp.StartRequesting();
				}
			}
				lock (m_tilesLock)
				{
						if (m_eState == State.Drawing)
						{
							m_eState = State.Idle;
						}
			}

			}
			catch (Exception ) {
			}
		}

		private void DrawGDIBitmap(RectangleRD rectTarget, LightningChart lc, bool bXReversed, bool bYReversed, IBitmapData bitmapData)
		{
			if (lc != null) {
				if (lc.m_rdGDI != null) {
					if (bitmapData != null) {
						Bitmap b = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(bitmapData);
						if (bXReversed && !bYReversed)
						{
							b.RotateFlip(RotateFlipType.RotateNoneFlipX);
						}
						else if (!bXReversed & bYReversed)
						{
						   b.RotateFlip(RotateFlipType.Rotate180FlipX);
						}
						else if (bYReversed && bXReversed)
						{
							b.RotateFlip(RotateFlipType.Rotate180FlipNone);
						}

						if (m_iAlphaLevel != 255)
						{
							Bitmap bm = ChartTools.AdjustBitmapAlpha(b, m_iAlphaLevel);
							b.Dispose();
							b = bm;
						}
						
						if (lc.m_dcGDI.Item == Destination.FileSVG) {
							if (lc.m_bAllowBitmapSaveOnSVG && lc.m_rdGDI.m_vectorWriter != null) {
								lc.m_rdGDI.m_vectorWriter.DrawImage(b, rectTarget.ToRectangle());
							}
						}
						else {
							if (lc.m_rdGDI.m_graphics != null) {
								lc.m_rdGDI.m_graphics.DrawImage(b, rectTarget.ToRectangle());
							}
						}
						b.Dispose();
					}
				}
			}
		}

		[OnDeserialized]
		public void OnDeserialized(StreamingContext context)
		{
			// Non-serialized runtime fields are reset to their defaults here. m_map is linked
			// again through SetSubNodeOwners.
			m_bitmap = ChartTools.ImageFromResource("Resources.Hourglass200.png", Assembly.GetExecutingAssembly()).ToIBitmapData();
			m_iUIUpdateIntervalAfterFetch = 2000;
			m_map = null;
			m_eState = State.Idle;
			m_randomPortNumber = 1;
			m_iLastTileStartX = -1000;
			m_iLastTileStartY = -1000;
			m_iLastZoomLevel = -1;
			m_iTimeOut = 1000;
			MaxAbsoluteYValue = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
			m_hereCopyrightReader = null;
		}

		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
		{
			// This is a reentrancy guard. A nested call made while propagating to the map returns
			// at once. The call is also dropped while the chart is mid-render, so a redraw
			// requested during drawing is lost rather than recursing.
			lock (m_oIsInCPC) {
				if (m_bIsInCPC) {
					return;

				}
				m_bIsInCPC = true;
			}

			UpdateTileProviderPath();

			if (m_eState == State.FetchDisabled) {
				m_eState = State.Idle;
			}
			m_iTileProviderCount = m_iOriginalTileProviderCount;


			if (m_map != null && m_map.m_owner != null && m_map.m_ownerView.m_chart.IsValidRef(false)) {

				lock (m_map.m_ownerView.m_chart.m_renderingStateLock) {
					if (m_map.m_ownerView.m_chart.m_renderingState == LightningChart.RenderingState.Drawing)
					{
						lock (m_oIsInCPC) {
							m_bIsInCPC = false;
						}
						return;
					}
				}

				
				// The map is notified on the UI thread. Off-thread callers post it asynchronously,
				// so the guard is released before the map handles it.
				if (!m_map.m_chart.Dispatcher.CheckAccess()) {
					m_map.m_chart.Dispatcher.BeginInvoke((Action)delegate() {
						if (m_map != null) {
							m_map.ChildPropertyChanged(relayer, source, flags, param);
						}
					});
				}
				else {
					m_map.ChildPropertyChanged(relayer, source, flags, param);
				}
			}
			
			lock (m_oIsInCPC) {
				m_bIsInCPC = false;
			}
		}

		private bool m_bIsInCPC;
		private object m_oIsInCPC = new object();

		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bRefreshRequired = base.SetSubNodeOwners(ownerNode);

			// The owner is adopted only the first time, and never when the node passed in is this
			// layer itself.
			if (!ReferenceEquals(ownerNode, this) && m_map == null) {
				bRefreshRequired = true;
				m_map = ownerNode as Map;
			}

			if (m_htTilesInMemory == null) {
				bRefreshRequired = true;
				Construct();
			}
			if (m_bingOptions == null) {
				bRefreshRequired |= m_bingOptions.SetSubNodeOwners(this);
			}

			bRefreshRequired |= UpdateTileProviderOwner();

			lock (m_htTilesInMemory) {
				foreach (DictionaryEntry de in m_htTilesInMemory) {
					IChartNodeInt ownerNodeTemp = de.Value as IChartNodeInt;
					if (ownerNodeTemp != null) {
						bRefreshRequired |= ownerNodeTemp.IsCallFromChild(this);
					}
				}
			}
			lock (m_htTilesInMemory) {
				foreach (DictionaryEntry de in m_hashTilesBack) {
					IChartNodeInt ownerNodeTemp = de.Value as IChartNodeInt;
					if (ownerNodeTemp != null) {
						bRefreshRequired |= ownerNodeTemp.IsCallFromChild(this);
					}
				}
			}
			return bRefreshRequired;

		}

		private bool UpdateTileProviderOwner() {
			bool bOwnerUpdated = false;

			if (m_aTileProvider != null) {
				foreach (TileDataHandler tp in m_aTileProvider) {
					bOwnerUpdated |= tp.SetOwner(this);
				}
			}

			return bOwnerUpdated;
		}
		
		/// <summary>
		/// Stop tile fetching. Called typically in UIThread.
		/// </summary>
		internal void ReportStatusCode(HttpStatusCode httpStatusCode) {
			if (httpStatusCode == HttpStatusCode.Forbidden && m_layerType != LayerType.Satellite && m_layerType != LayerType.Street) {
				m_eState = State.FetchDisabled;
				for (int i = 0, iEnd = m_aTileProvider.Length; i < iEnd; i++) {
					if (m_aTileProvider[i] != null) {
						m_aTileProvider[i].RemoveAllTiles();
					}
				}
			}

			if (TileFetchFailed != null) {
				TileFetchFailedEventArgs e = new TileFetchFailedEventArgs();
				e.httpStatusCode = httpStatusCode;
				TileFetchFailed(this, e);
			}
		}
		
		public void Refresh() {
			RefreshPrivate(true);
		}

		/// <summary>
		/// Marking every tile RequireRefresh makes the next pan or draw fetch it again, without
		/// discarding the current images.
		/// </summary>
		internal void RefreshPrivate(bool childPropertyChanged) {
			ResetTileFetchStatus();
			
			if (childPropertyChanged) {
				ChildPropertyChanged(this, this, 0, "");
			}
			else {
				UpdateTileProviderPath();
			}
		}

		internal void ResetTileFetchStatus()
		{
			lock (m_tilesLock) {
				foreach (DictionaryEntry de in m_htTilesInMemory) {
					Tile tile = de.Value as Tile;
					if (tile != null) {
						tile.MapState = Tile.TileState.Loading;
					}
				}
			}
		}
		
		internal void RemoveTile(Tile tile)
		{
			long hash = tile.GetId();
			m_htTilesInMemory.Remove(hash);
		}

		public override string ToString()
		{
			return String.Empty;
		}

		internal void ReleaseBitmap(int texture)
		{
			m_listDisposingTextures.Add(texture);
		}

		internal bool IsValidRef() {
			return !string.IsNullOrEmpty(m_strHEREApiKey);
		}

		protected override Freezable CreateInstanceCore()
		{
			return new TileLayer();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			TileLayer source = sourceFreezable as TileLayer;
			m_dCurHeight = source.m_dCurHeight;
			m_dCurLat = source.m_dCurLat;
			m_dCurLon = source.m_dCurLon;
			m_dCurWidth = source.m_dCurWidth;
			m_dCurViewH = source.m_dCurViewH;
			m_dCurViewW = source.m_dCurViewW;
			m_dFetchHeight = source.m_dFetchHeight;
			m_dFetchLat = source.m_dFetchLat;
			m_dFetchLon = source.m_dFetchLon;
			m_dFetchWidth = source.m_dFetchWidth;
			m_dFetchViewH = source.m_dFetchViewH;
			m_dFetchViewW = source.m_dFetchViewW;
			m_eState = source.m_eState;
			// The tile tables are shallow copies, so the clone shares Tile objects with the
			// source.
			m_htTilesInMemory = (Hashtable)source.m_htTilesInMemory.Clone();
			m_hashTilesBack = (Hashtable)source.m_hashTilesBack.Clone();
			m_iCacheFetchCount = source.m_iCacheFetchCount;
			m_iFetchCount = source.m_iFetchCount;
			m_iLastDrawTileCount = 0;
			m_iLastTileStartX = source.m_iLastTileStartX;
			m_iLastTileStartY = source.m_iLastTileStartY;
			m_iLastZoomLevel = source.m_iLastZoomLevel;
			m_iServerFetchCount = source.m_iServerFetchCount;
			m_iTimeOut = source.m_iTimeOut;
			m_iZoomEndX = source.m_iZoomEndX;
			m_iZoomEndY = source.m_iZoomEndY;
			m_iZoomLevel = source.m_iZoomLevel;
			m_iZoomLevelBackbuffer = source.m_iZoomLevelBackbuffer;
			m_iZoomStartX = source.m_iZoomStartX;
			m_iZoomStartY = source.m_iZoomStartY;
			m_map = source.m_map;
			m_stopWatchUpdateUIInterval = source.m_stopWatchUpdateUIInterval;
			m_timeStampLastFetch = source.m_timeStampLastFetch;
		}
		#endregion
	}
}
