// Hidden strings go through the StringTable stand-in.
namespace ElvaRo.WPF.BindableCharting.Maps
{
	using ElvaRo.WPF.BindableCharting.Axes;
	using ElvaRo.Common.InternalExtensions;
	using static ElvaRo.RenderingDefinitions.MediaColorExtensions;
	using ElvaRo.RenderingDefinitions.InternalExtensions;
	using ElvaRo.WPF.BindableCharting.Views.ViewXY;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Map container.
	/// </summary>
	[Serializable]
	[DescriptionAttribute("Map container.")]
	[System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))] 
	public partial class Map : ElvaRo.WPF.BindableCharting.ChartNode
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bApplyMercatorScaleOnFirstDrawAtAnyProjection;
		internal bool m_bNewImageRequired;
		internal bool m_bTooltipMustBeRefreshed;
		internal bool m_fillSet;
		internal bool m_lineSet;
		internal double m_dMinVisibleLongitude;
		internal double m_dMaxVisibleLongitude;
		internal bool m_bRefreshDrawData;
		internal global::System.Collections.Generic.List<global::ElvaRo.WPF.BindableCharting.PointFloat>[] m_listCityShapeLocations;
		internal global::ElvaRo.WPF.BindableCharting.Maps.City[] m_aDrawnCities;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listNonOverlapping;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listNonOverlappingShadow;
		internal double m_dMinVisibleLatitude;
		internal double m_dMaxVisibleLatitude;
		internal bool m_bLayerLineVisible;
		internal bool m_bLayerFillVisible;
		internal bool m_bZoomOut;

		#region  fields

		/// <summary>
		/// Pending layer imports.
		/// </summary>
		[NonSerialized] private List<PendingImport> m_listPendingImports;
		/// <summary>
		/// Loaded map header.
		/// </summary>
		[NonSerialized] internal MapHeader m_header;
		/// <summary>
		/// Rendering optimization.
		/// </summary>
		internal RenderingOptimization m_drawOptimization = RenderingOptimization.CombinedLayers;		
		/// <summary>
		/// Index for window proc for the map.
		/// </summary>
		[NonSerialized] internal int m_surfaceGeometry = -1;									
		/// <summary>
		/// Holds a reference to the owner view for performing callback, if the map is hosted directly by a ViewXY.
		/// </summary>
		[NonSerialized] internal ViewXY m_ownerView;				
		/// <summary>
		/// Map type.
		/// </summary>
		internal MapType m_mapType;		
		/// <summary>
		/// Maximum longitude.
		/// </summary>
		[NonSerialized] internal double m_dViewMaxLongitude = 180;		
		/// <summary>
		/// Maximum latitude.
		/// </summary>
		[NonSerialized] internal double m_dViewMaxLatitude = 90;		
		/// <summary>
		/// Minimum longitude.
		/// </summary>
		[NonSerialized] internal double m_dViewMinLongitude = -180;										
		/// <summary>
		/// Minimum latitude.
		/// </summary>
		[NonSerialized] internal double m_dViewMinLatitude = -90;		
		/// <summary>
		/// Overall minimum longitude.
		/// </summary>
		[NonSerialized] internal double m_dMinLongitude = -180;		
		/// <summary>
		/// Overall maximum longitude.
		/// </summary>
		[NonSerialized] internal double m_dMaxLongitude = 180;	
		/// <summary>
		/// Overall minimum latitude.
		/// </summary>
		[NonSerialized] internal double m_dMinLatitude = -90;		
		/// <summary>
		/// Overall maximum latitude.
		/// </summary>
		[NonSerialized] internal double m_dMaxLatitude = 90;				
		/// <summary>
		/// Internal area name list.
		/// </summary>
		[NonSerialized] internal List<MapHeader> m_listMapHeaders;
		/// <summary>
		/// Map path.
		/// </summary>
		internal string m_strPath;		
		/// <summary>
		/// Map file name.
		/// </summary>
		internal string m_strFileName;		
		/// <summary>
		/// Indicates that the first fit with the default chart size is still pending.
		/// </summary>
		private bool firstime = true;										
		/// <summary>
		/// City options.
		/// </summary>
		internal CityOptions m_cityOptions;									
		/// <summary>
		/// Land options.
		/// </summary>
		internal RegionOptions m_landOptions;											
		/// <summary>
		/// Lake options.
		/// </summary>
		internal RegionOptions m_lakeOptions;									
		/// <summary>
		/// River options.
		/// </summary>
		internal LineOptions m_riverOptions;									
		/// <summary>
		/// Road options.
		/// </summary>
		internal LineOptions m_roadOptions;									
		/// <summary>
		/// Othe options.
		/// </summary>
		internal RegionOptions m_otherOptions;									
		/// <summary>
		/// Map backgrounds.
		/// </summary>
		internal MapBackgroundList m_listBackground = new MapBackgroundList();
		/// <summary>
		/// Map tile layers.
		/// </summary>
		internal TileLayerList m_listTileLayers = new TileLayerList();
		/// <summary>
		/// Indicates that chart has faulty size. Then map must be fitted on received SizeChanged event.
		/// </summary>
		internal bool m_bChartHasFaultySize = false;						
		/// <summary>
		/// Show all labels, even if they overlap each other.
		/// </summary>
		internal bool m_bOverlapLabels;
		/// <summary>
		/// Index of Y axis related to map.
		/// </summary>
		internal int m_iYAxisIndex;
		/// <summary>
		/// Index of X axis related to map.
		/// </summary>
		internal int m_iXAxisIndex;
		/// <summary>
		/// Map layers.
		/// </summary>
		[NonSerialized] internal MapLayer[] m_aLayers;
		/// <summary>
		/// Indicates that the map needs to be updated.
		/// </summary>
		[NonSerialized] internal bool m_bNeedsUpdate;
		/// <summary>
		/// Indicates that the axis ranges were changed by fitting.
		/// </summary>
		[NonSerialized] internal bool m_bRangeChanged;
		/// <summary>
		/// Point lists.
		/// </summary>
		[NonSerialized] internal List<ElvaRo.RenderingDefinitions.PointFloat>[] m_aPointLists;
		/// <summary>
		/// Cities.
		/// </summary>
		[NonSerialized] internal City[] m_aCities;
		/// <summary>
		/// Internal tile layers.
		/// </summary>
		[NonSerialized] internal TileLayerList m_listTileProviderTileLayers;
		/// <summary>
		/// Indicates that recreation has been requested.
		/// </summary>
		[NonSerialized] internal bool m_bFreeAllDrawDataCalled;
		/// <summary>
		/// Indicates that streams are closed when resources are freed.
		/// </summary>
		[NonSerialized] internal bool m_bCloseStreams;
		/// <summary>
		/// Map item on which user interactive device is.
		/// </summary>
		[NonSerialized] internal MapItem m_mouseOverMapItem;
		/// <summary>
		/// Map layer on which user interactive device is.
		/// </summary>
		[NonSerialized] internal MapLayer m_mouseOverLayer;
		/// <summary>
		/// Rendering state flag.
		/// </summary>
		[NonSerialized] internal bool m_bRenderFlag1;
		/// <summary>
		/// Rendering state flag.
		/// </summary>
		[NonSerialized] internal bool m_bRenderFlag2;
		/// <summary>
		/// Full name of the loaded map file.
		/// </summary>
		[NonSerialized] internal string m_strLoadedMapFile;
		/// <summary>
		/// Full name of the map file that failed to load.
		/// </summary>
		[NonSerialized] internal string m_strFailedMapFile;
		/// <summary>
		/// Y axis related to map.
		/// </summary>
		[NonSerialized] internal AxisY m_yAxis;
		/// <summary>
		/// X axis related to map.
		/// </summary>
		[NonSerialized] internal AxisX m_xAxis;
		/// <summary>
		/// Map file stream given directly instead of a file.
		/// </summary>
		private Stream m_mapFileStreamForUwp;
		/// <summary>
		/// Map file stream of the loaded map.
		/// </summary>
		private Stream m_cachedRefMapStreamForUwp;
		/// <summary>
		/// Running id of the map items being read.
		/// </summary>
		private int m_iMapItemId;
		/// <summary>
		/// Tile cache folder.
		/// </summary>
		internal string m_strTileDiskCacheFolder = System.IO.Path.GetTempPath();
		/// <summary>
		/// Highlight map item when user interactive device over.
		/// </summary>
		internal Highlight m_mouseOverHighLight = ElvaRo.WPF.BindableCharting.Highlight.Simple;
		/// <summary>
		/// Allow user interaction.
		/// </summary>
		internal bool m_bMouseInteraction = true;
		/// <summary>
		/// Simple highlight color.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorSimpleHighlight = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, ElvaRo.RenderingDefinitions.ColorRD.Lime);
		/// <summary>
		/// Layer index before intensity series will be drawn.
		/// </summary>
		internal int m_iRenderIntensitySeriesBeforeLayerIndex = -1;
		/// <summary>
		/// Layer index of item on which user interactive device is.
		/// </summary>
		internal int m_iMouseOverMapItemLayer = -1;
		/// <summary>
		/// Last pan profile point.
		/// </summary>
		[NonSerialized] private ElvaRo.RenderingDefinitions.PointInt m_panStartPoint = new ElvaRo.RenderingDefinitions.PointInt(0,0);										
		/// <summary>
		/// Amount of horizontal panning.
		/// </summary>
		[NonSerialized] internal int m_iPanningAmountX;										
		/// <summary>
		/// Amount of vertical panning.
		/// </summary>
		[NonSerialized] internal int m_iPanningAmountY;										
		/// <summary>
		/// Panning count.
		/// </summary>
		[NonSerialized] private int m_iPanningCount;										
		/// <summary>
		/// Last panned point.
		/// </summary>
		[NonSerialized] private PointInt m_lastPanPoint;																	
		/// <summary>
		/// Backgrounds at the last background list update.
		/// </summary>
		[NonSerialized] private MapBackground[] m_aBackgroundsCache;
		/// <summary>
		/// OverOnMapItem event handlers.
		/// </summary>
		[NonSerialized] private OverOnMapItemEventHandler m_overOnMapItem;
		/// <summary>
		/// OverOffMapItem event handlers.
		/// </summary>
		[NonSerialized] private OverOffMapItemEventHandler m_overOffMapItem;
		/// <summary>
		/// ButtonDownOnMapItem event handlers.
		/// </summary>
		[NonSerialized] private ButtonDownOnMapItemEventHandler m_buttonDownOnMapItem;
		/// <summary>
		/// MapChanged event handlers.
		/// </summary>
		[NonSerialized] private MapChangedEventHandler m_mapChanged;
		/// <summary>
		/// LoadError event handlers.
		/// </summary>
		[NonSerialized] private LoadErrorEventHandler m_loadError;

		/// <summary>
		/// Draws the map of specified type.
		/// </summary>
		void SetMapType(MapType mapType)
		{
			// The previous name is captured before the change so MapChanged can report both the
			// old and the new name.
			string oldName = m_strFileName;

			m_mapType = mapType;
			// Both the overall bounds and the view bounds reset to the whole globe before loading.
			// Map file bounds then replace the overall bounds.
			m_dMaxLatitude = 90; m_dMinLatitude = -90; m_dMinLongitude = -180; m_dMaxLongitude = 180;
			m_dViewMinLatitude = -90; m_dViewMaxLatitude = 90; m_dViewMinLongitude = -180; m_dViewMaxLongitude = 180;

			// The enum name serves as the file name, so the map file must be named after the enum
			// member.
			m_strFileName = m_mapType.ToString();
			m_ownerView = m_owner as ViewXY;
			// Loading happens only when the map is hosted by a ViewXY with zoom options and both
			// axes resolved. Otherwise it is deferred, and only m_bNeedsUpdate is set.
			if(m_ownerView != null && m_ownerView.m_zoomPanOptions != null && m_mapType != MapType.Off && m_yAxis != null && m_xAxis != null)
			{
				// Mouse scaling of the axes is allowed only while no aspect ratio is forced,
				// because scaling one axis alone would break a fixed ratio.
				m_xAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				m_yAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				Read(true);
			}
			m_bNeedsUpdate = true;
			ChildPropertyChanged(this, this, 1024u, "");

			// MapChanged is raised through rjleg.rjppa even when the name did not change.
			if(m_mapChanged != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				MapChangedEventArgs args = new MapChangedEventArgs();
				args.NewMapName = m_strFileName;
				args.OldMapName = oldName;
				m_chart.RaiseEvent(m_mapChanged, this, args);
			}
		}

		/// <summary>
		/// Update m_mapType.
		/// </summary>
		void UpdateMapTypeFromFileName()
		{
			// The file name is matched exactly and case-sensitively against enum names. Any name
			// without a match, including WorldLow, maps to Other.
			if(MapType.AustraliaMid.ToString() == m_strFileName)
				m_mapType = MapType.AustraliaMid;
			else if(MapType.CanadaUSAStatesMid.ToString() == m_strFileName)
				m_mapType = MapType.CanadaUSAStatesMid;
			else if(MapType.EuropeLow.ToString() == m_strFileName)
				m_mapType = MapType.EuropeLow;
			else if(MapType.EuropeMid.ToString() == m_strFileName)
				m_mapType = MapType.EuropeMid;
			else if(MapType.EuropeHigh.ToString() == m_strFileName)
				m_mapType = MapType.EuropeHigh;
			else if(MapType.NorthAmericaLow.ToString() == m_strFileName)
				m_mapType = MapType.NorthAmericaLow;
			else if(MapType.NorthAmericaMid.ToString() == m_strFileName)
				m_mapType = MapType.NorthAmericaMid;
			else if(MapType.NorthAmericaHigh.ToString() == m_strFileName)
				m_mapType = MapType.NorthAmericaHigh;
			else if(MapType.USALakesRiversMid.ToString() == m_strFileName)
				m_mapType = MapType.USALakesRiversMid;
			else if(MapType.USALakesRiversHigh.ToString() == m_strFileName)
				m_mapType = MapType.USALakesRiversHigh;
			else if(MapType.USAStatesLakesRiversMid.ToString() == m_strFileName)
				m_mapType = MapType.USAStatesLakesRiversMid;
			else if(MapType.USAStatesLakesRiversHigh.ToString() == m_strFileName)
				m_mapType = MapType.USAStatesLakesRiversHigh;
			else if(MapType.USAStatesLakesRiversRoadsMid.ToString() == m_strFileName)
				m_mapType = MapType.USAStatesLakesRiversRoadsMid;
			else if(MapType.WorldMid.ToString() == m_strFileName)
				m_mapType = MapType.WorldMid;
			else if(MapType.WorldHigh.ToString() == m_strFileName)
				m_mapType = MapType.WorldHigh;
			else if(MapType.WorldLakesRiversLow.ToString() == m_strFileName)
				m_mapType = MapType.WorldLakesRiversLow;
			else if(MapType.WorldLakesRiversMid.ToString() == m_strFileName)
				m_mapType = MapType.WorldLakesRiversMid;
			else
				m_mapType = MapType.Other;
		}

		/// <summary>
		/// Draws the map of specified file name.
		/// </summary>
		void SetFileName(String fileName)
		{
			// Only the name without folder or extension is stored. The folder comes from Path and
			// the extension is added again in Read.
			m_strFileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
			m_bNeedsUpdate = true;
			UpdateMapTypeFromFileName();
			m_dMaxLatitude = 90; m_dMinLatitude = -90; m_dMinLongitude = -180; m_dMaxLongitude = 180;
			m_dViewMinLatitude = -90; m_dViewMaxLatitude = 90; m_dViewMinLongitude = -180; m_dViewMaxLongitude = 180;
			m_ownerView = m_owner as ViewXY;
			if(m_ownerView != null && m_ownerView.m_zoomPanOptions != null && m_mapType != MapType.Off && m_yAxis != null && m_xAxis != null)
			{
				m_xAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				m_yAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				Read(true);
			}
		}

		/// <summary>
		/// CityOptions.
		/// </summary>
		void SetCityOptions(CityOptions options)
		{
			// Setting the same instance again returns at once, so the options in use are never
			// disposed. Null installs fresh defaults.
			if(options == this.m_cityOptions) return;

			if(this.m_cityOptions != null && this.m_cityOptions != options) this.m_cityOptions.Dispose();

			this.m_cityOptions = options;
			// The new options are attached to this map so their changes notify it.
			if(this.m_cityOptions != null) this.m_cityOptions.SetSubNodeOwners(this);
			else CreateDefaultCityOptions();
		}

		/// <summary>
		/// LandOptions.
		/// </summary>
		void SetLandOptions(RegionOptions options)
		{
			if(options == this.m_landOptions) return;

			if(this.m_landOptions != null && this.m_landOptions != options) this.m_landOptions.Dispose();

			this.m_landOptions = options;
			if(this.m_landOptions != null) this.m_landOptions.SetSubNodeOwners(this);
			else CreateDefaultLandOptions();
		}

		/// <summary>
		/// LakeOptions.
		/// </summary>
		void SetLakeOptions(RegionOptions options)
		{
			if(options == this.m_lakeOptions) return;

			if(this.m_lakeOptions != null && this.m_lakeOptions != options) this.m_lakeOptions.Dispose();

			this.m_lakeOptions = options;
			if(this.m_lakeOptions != null) this.m_lakeOptions.SetSubNodeOwners(this);
			else CreateDefaultLakeOptions();
		}

		/// <summary>
		/// RiverOptions.
		/// </summary>
		void SetRiverOptions(LineOptions options)
		{
			if(options == this.m_riverOptions) return;

			if(this.m_riverOptions != null && this.m_riverOptions != options) this.m_riverOptions.Dispose();

			this.m_riverOptions = options;
			if(this.m_riverOptions != null) this.m_riverOptions.SetSubNodeOwners(this);
			else CreateDefaultRiverOptions();
		}

		/// <summary>
		/// RoadOptions.
		/// </summary>
		void SetRoadOptions(LineOptions options)
		{
			if(options == this.m_roadOptions) return;

			if(this.m_roadOptions != null && this.m_roadOptions != options) this.m_roadOptions.Dispose();

			this.m_roadOptions = options;
			if(this.m_roadOptions != null) this.m_roadOptions.SetSubNodeOwners(this);
			else CreateDefaultRoadOptions();
		}

		/// <summary>
		/// OtherOptions.
		/// </summary>
		void SetOtherOptions(RegionOptions options)
		{
			if(options == this.m_otherOptions) return;

			if(this.m_otherOptions != null && this.m_otherOptions != options) this.m_otherOptions.Dispose();

			this.m_otherOptions = options;
			if(this.m_otherOptions != null) this.m_otherOptions.SetSubNodeOwners(this);
			else CreateDefaultOtherOptions();
		}

		/// <summary>
		/// Index of Y axis related to map.
		/// </summary>
		void SetYAxisIndex(int index)
		{
			m_ownerView = m_owner as ViewXY;
			if(m_ownerView != null && m_ownerView.m_listYAxes != null && 0 < m_ownerView.m_listYAxes.Count)
			{
				// An out-of-range index falls back to axis 0 instead of failing. With no Y axes at
				// all, neither the index nor the axis changes.
				if(0 <= index && index < m_ownerView.m_listYAxes.Count) m_iYAxisIndex = index;
				else m_iYAxisIndex = 0;
				m_yAxis = m_ownerView.m_listYAxes[m_iYAxisIndex];
			}
			m_bNeedsUpdate = true;
		}

		/// <summary>
		/// Index of X axis related to map.
		/// </summary>
		void SetXAxisIndex(int index)
		{
			m_ownerView = m_owner as ViewXY;
			if(m_ownerView != null && m_ownerView.m_listXAxes != null && 0 < m_ownerView.m_listXAxes.Count)
			{
				// An out-of-range index falls back to axis 0. With no X axes, the stored index and
				// axis are left as they were.
				if(0 <= index && index < m_ownerView.m_listXAxes.Count) m_iXAxisIndex = index;
				else m_iXAxisIndex = 0;

				m_xAxis = m_ownerView.m_listXAxes[m_iXAxisIndex];
			}
			m_bNeedsUpdate = true;
		}
		#endregion
		#region  constructors & destructors
		/// <summary>
		/// Constructor for Map.
		/// </summary>
		public Map()
		{
			Initialize();
		}

		public Map(IChartNode owner, AxisX axisX, AxisY axisY) : base(owner)
		{
			m_yAxis = axisY;
			m_xAxis = axisX;

			// Axis mouse scaling is set up here before Initialize. Initialize itself does not
			// touch the axes.
			m_ownerView = m_owner as ViewXY;
			if (m_ownerView != null && m_ownerView.m_zoomPanOptions != null && m_mapType != MapType.Off && m_yAxis != null && m_xAxis != null) 
			{
				m_xAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				m_yAxis.m_bAllowMouseScaling = (m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
			}
			Initialize();
		}

		/// <summary>
		///Various initializations.
		/// </summary>
		void Initialize()
		{
			m_header = new MapHeader();
			m_listBackground = new MapBackgroundList();
			CreateDefaultCityOptions(); CreateDefaultLandOptions(); CreateDefaultLakeOptions(); CreateDefaultRiverOptions(); CreateDefaultRoadOptions(); CreateDefaultOtherOptions();

			String dataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			// The map folder defaults to a fixed subfolder of the common application data folder.
			// The header list is read from it at once.
			m_strPath = dataFolder + StringTable.Get(43400);
			m_listMapHeaders = GetMapHeaders();
			m_listTileProviderTileLayers = new TileLayerList();
		}

		/// <summary>
		///City options.
		/// </summary>
		void CreateDefaultCityOptions()
		{
			// Any previous options are disposed before being replaced, so the old instance must
			// not be used elsewhere afterwards.
			if(m_cityOptions != null) m_cityOptions.Dispose();
			this.m_cityOptions = new CityOptions(this);
		}

		/// <summary>
		/// Land options.
		/// </summary>
		void CreateDefaultLandOptions()
		{
			if(m_landOptions != null) m_landOptions.Dispose();

			m_landOptions = new RegionOptions(this);
			m_landOptions.m_fill.m_enumGradientFillType = GradientFill.Linear;
			ChartTools.SetColorRD(ref m_landOptions.m_fill.m_color, ColorLandFill1, ref m_landOptions.m_fill.m_colorUI);
			ChartTools.SetColorRD(ref m_landOptions.m_fill.m_colorGradient, ColorLandFill2, ref m_landOptions.m_fill.m_colorGradientUI);

			// The old font is disposed before the new one is created from the text style, so only
			// one font per style is held.
			if(m_landOptions.m_itemNameTextStyle.m_fontRef != null)
				m_landOptions.m_itemNameTextStyle.m_fontRef.Dispose();
			m_landOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
			m_landOptions.m_itemNameTextStyle.m_fontRef = m_landOptions.m_itemNameTextStyle.m_font.ToPlatFont(m_landOptions.m_itemNameTextStyle);

			ChartTools.SetColorRD(ref m_landOptions.m_lineStyle.m_color, ColorBorder, ref m_landOptions.m_lineStyle.m_colorUI);
			m_landOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			m_landOptions.m_lineStyle.m_dWidth = 1.8;
		}

		/// <summary>
		/// Lake options.
		/// </summary>
		void CreateDefaultLakeOptions()
		{
			if(m_lakeOptions != null) m_lakeOptions.Dispose();

			m_lakeOptions = new RegionOptions(this);
			m_lakeOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
			ChartTools.SetColorRD(ref m_lakeOptions.m_fill.m_color, ColorLakeFill1, ref m_lakeOptions.m_fill.m_colorUI);
			ChartTools.SetColorRD(ref m_lakeOptions.m_fill.m_colorGradient, ColorLakeFill2, ref m_lakeOptions.m_fill.m_colorGradientUI);

			if(m_lakeOptions.m_itemNameTextStyle.m_fontRef != null)
				m_lakeOptions.m_itemNameTextStyle.m_fontRef.Dispose();
			m_lakeOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
			m_lakeOptions.m_itemNameTextStyle.m_fontRef = m_lakeOptions.m_itemNameTextStyle.m_font.ToPlatFont(m_lakeOptions.m_itemNameTextStyle);

			// Lake outlines are hidden by default, and their line color matches the second fill
			// color.
			m_lakeOptions.m_bShowLine = false;
			ChartTools.SetColorRD(ref m_lakeOptions.m_lineStyle.m_color, ColorLakeFill2, ref m_lakeOptions.m_lineStyle.m_colorUI);
		}

		/// <summary>
		/// River options.
		/// </summary>
		void CreateDefaultRiverOptions()
		{
			if(m_riverOptions != null) m_riverOptions.Dispose();

			m_riverOptions = new LineOptions(this);
			ChartTools.SetColorRD(ref m_riverOptions.m_lineStyle.m_color, ColorRiver, ref m_riverOptions.m_lineStyle.m_colorUI);
			m_riverOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;

			if(m_riverOptions.m_itemNameTextStyle.m_fontRef != null)
				m_riverOptions.m_itemNameTextStyle.m_fontRef.Dispose();
			m_riverOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
			m_riverOptions.m_itemNameTextStyle.m_fontRef = m_riverOptions.m_itemNameTextStyle.m_font.ToPlatFont(m_riverOptions.m_itemNameTextStyle);
		}

		/// <summary>
		/// Road options.
		/// </summary>
		void CreateDefaultRoadOptions()
		{
			if(m_roadOptions != null) m_roadOptions.Dispose();

			m_roadOptions = new LineOptions(this);
			ChartTools.SetColorRD(ref m_roadOptions.m_lineStyle.m_color, ColorRoad, ref m_roadOptions.m_lineStyle.m_colorUI);
			m_roadOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;

			if(m_roadOptions.m_itemNameTextStyle.m_fontRef != null)
				m_roadOptions.m_itemNameTextStyle.m_fontRef.Dispose();
			m_roadOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
			m_roadOptions.m_itemNameTextStyle.m_fontRef = m_roadOptions.m_itemNameTextStyle.m_font.ToPlatFont(m_roadOptions.m_itemNameTextStyle);

			// Road labels get a light, semi-transparent shadow and a stronger contrast color.
			ChartTools.SetColorRD(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(60, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_colorUI);
			ChartTools.SetColorRD(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColor, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColorUI);
		}

		/// <summary>
		/// Otheroptions.
		/// </summary>
		void CreateDefaultOtherOptions()
		{
			if(m_otherOptions != null) m_otherOptions.Dispose();

			m_otherOptions = new RegionOptions(this);
			if(m_otherOptions.m_itemNameTextStyle.m_fontRef != null)
				m_otherOptions.m_itemNameTextStyle.m_fontRef.Dispose();
			m_otherOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
			m_otherOptions.m_itemNameTextStyle.m_fontRef = m_otherOptions.m_itemNameTextStyle.m_font.ToPlatFont(m_otherOptions.m_itemNameTextStyle);
			m_otherOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
			ChartTools.SetColorRD(ref m_otherOptions.m_fill.m_color, ColorOthersRegion1, ref m_otherOptions.m_fill.m_colorUI);
			ChartTools.SetColorRD(ref m_otherOptions.m_fill.m_colorGradient, ColorOthersRegion2, ref m_otherOptions.m_fill.m_colorGradientUI);
			ChartTools.SetColorRD(ref m_otherOptions.m_lineStyle.m_color, ColorOthersRegion2, ref m_otherOptions.m_lineStyle.m_colorUI);
		}
		 
		#endregion

		#region  methods

		#region  event handlers

		/// <summary>
		/// Raises the OverOnMapItem event.
		/// </summary>
		internal void OnMouseOverOnMapItem(MapItem mapItem, int layer)
		{
			// All three item events follow the same path: they are raised only with handlers
			// attached and rjoko(false) true, and the layer index is passed through unchanged.
			m_ownerView = m_owner as ViewXY;
			if(m_overOnMapItem != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				MapItemActionEventArgs args = new MapItemActionEventArgs();
				args.Layer = layer;
				args.MapItem = mapItem;
				m_chart.RaiseEvent(m_overOnMapItem, this, args);
			}
		}

		/// <summary>
		/// Raises the OverOffMapItem event.
		/// </summary>
		internal void OnMouseOverOffMapItem(MapItem mapItem, int layer)
		{
			m_ownerView = m_owner as ViewXY;
			if(m_overOffMapItem != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				MapItemActionEventArgs args = new MapItemActionEventArgs();
				args.Layer = layer;
				args.MapItem = mapItem;
				m_chart.RaiseEvent(m_overOffMapItem, this, args);
			}
		}

		/// <summary>
		/// Raises the ButtonDownOnMapItem event.
		/// </summary>
		internal void OnMouseDownOnMapItem(MapItem mapItem, int layer)
		{
			m_ownerView = m_owner as ViewXY;
			if(m_buttonDownOnMapItem != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				MapItemActionEventArgs args = new MapItemActionEventArgs();
				args.Layer = layer;
				args.MapItem = mapItem;
				m_chart.RaiseEvent(m_buttonDownOnMapItem, this, args);
			}
		}

		/// <summary>
		/// Sets map boundaries so that mapItem is visible in client area and lies in center.
		/// </summary>
		public void Fit(MapItem mapItem)
		{
		if(mapItem==null)return;
			// The bounding box is passed in (xMin, yMin, xMax, yMax) order. A null item is
			// ignored.
			Fit(mapItem.m_dLonMin, mapItem.m_dLatMin, mapItem.m_dLonMax, mapItem.m_dLatMax);
		}

		/// <summary>
		/// Fits view to the map.
		/// </summary>
		public void Fit()
		{
			m_ownerView = m_owner as ViewXY;
			// This fit goes through the owner view's zoom-to-fit. Without an owning ViewXY nothing
			// happens.
			if(m_ownerView != null) m_ownerView.ZoomToFit();
		}

		/// <summary>
		/// Sets map boundaries so that chart area lies inside specified area.
		/// </summary>
		public void Fit(double xMin, double yMin, double xMax, double yMax)
		{
			m_ownerView = m_owner as ViewXY;
			if(m_ownerView == null || m_chart == null || m_ownerView.m_zoomPanOptions == null || m_chart.m_iClientSizeW < 2)
			{
				m_bChartHasFaultySize = true;
				return;
			}
			else if(m_chart.m_iClientSizeW == 1000 && firstime)
			{
				firstime = false;
				m_bChartHasFaultySize = true;
				return;
			}
			m_bChartHasFaultySize = false;

			ViewAspectRatio aspectRatio = m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			// With an aspect ratio mode active, the requested box grows around its center to match
			// the plot area's shape. Otherwise the axes take the box exactly.
			if(aspectRatio != ViewAspectRatio.Off)
			{
				double width = xMax - xMin;
				double height = yMax - yMin;

				double centerX = (xMax + xMin) / 2, centerY = (yMax + yMin) / 2;

				// Plot area is the chart size minus the view margins. For example, 900 x 500 with
				// margins 50, 50, 30, 70 gives 800 x 400, so ratio = 2.
				double graphWidth = m_chart.m_iClientSizeW - m_ownerView.m_iMarginLeft - m_ownerView.m_iMarginRight;
				double graphHeight = m_chart.m_iClientSizeH - m_ownerView.m_iMarginTop - m_ownerView.m_iMarginBottom;
				double ratio = graphWidth / graphHeight;

				// Manual mode multiplies the pixel ratio by the user's width/height factor.
				// AutoLatitude widens it by 1/cos(latitude) at the box's vertical center.
				if(aspectRatio == ViewAspectRatio.Manual) ratio *= m_ownerView.m_zoomPanOptions.m_aspectRatio.m_dManualAspectRatioWH;
				else if(aspectRatio == ViewAspectRatio.AutoLatitude) ratio = CalcAutolatitudeAspectRatio(ratio, centerY);

				// With ratio below 1, height follows width: width 40 at ratio 0.5 gives height 80.
				// With ratio 1 or above, width grows to at least height*ratio and height is then
				// taken from width. For example, a 40 x 40 box at ratio 2 becomes 80 x 40.
				if(ratio < 1) height = width / ratio;
				else
				{
					width = Math.Max(width, height * ratio);
					height = width / ratio;
				}

				// The box is rebuilt around the original center, so fitting never moves the center
				// point, only the extents.
				xMax = centerX + width / 2; xMin = centerX - width / 2;
				yMax = centerY + height / 2; yMin = centerY - height / 2;
			}
			// Both axis ranges are set between rjoku and rjokv. m_bRangeChanged marks the range as
			// coming from fitting.
			ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_chart);

			m_xAxis.SetRange(xMin, xMax); m_yAxis.SetRange(yMin, yMax);

			m_bRangeChanged = true;
			m_chart.EndUpdateInternal(true);
		}

		/// <summary>
		/// Normalizes ratio by latitude.
		/// </summary>
		internal static double CalcAutolatitudeAspectRatio(double ratio, double latitude)
		{
			// 1.5533430342749532 rad is 89 degrees. Beyond ±89 the cosine is held at cos(89°),
			// about 0.01745, so the divisor never reaches zero near the poles. The ratio then
			// grows about 57 times at most.
			if(89 < latitude) ratio /= Math.Cos(1.5533430342749532);
			else if(latitude < -89) ratio /= Math.Cos(-1.5533430342749532);
			else ratio /= Math.Cos((latitude / 180) * Math.PI );
			return ratio;
		}

		/// <summary>
		/// Moves map so that longitude/latitude will be in the center.
		/// </summary>
		public void Center(float longitude, float latitude)
		{
			// Both ends of each axis move by the same delta, so the zoom level stays the same. For
			// example, X 0..20 centred on longitude 25 becomes 15..35.
			double centerX = (m_xAxis.m_dMaximum + m_xAxis.m_dMinimum) / 2;
			double centerY = (m_yAxis.m_dMaximum + m_yAxis.m_dMinimum) / 2;
			double deltaX = longitude - centerX;
			double deltaY = latitude - centerY;
			m_xAxis.m_dMaximum += deltaX; m_xAxis.m_dMinimum += deltaX;
			m_yAxis.m_dMaximum += deltaY; m_yAxis.m_dMinimum += deltaY;

			ChildPropertyChanged(this, this, 1024u, "");
		}

		/// <summary>
		/// Moves map so that center of item is in the center of map itself.
		/// </summary>
		public void Center(MapItem mapItem)
		{
			double centerX = (m_xAxis.m_dMaximum + m_xAxis.m_dMinimum) / 2;
			double centerY = (m_yAxis.m_dMaximum + m_yAxis.m_dMinimum) / 2;
			// The item's center is the middle of its bounding box in each direction.
			double deltaX = (mapItem.m_dLonMax + mapItem.m_dLonMin) / 2 - centerX;
			double deltaY = (mapItem.m_dLatMax + mapItem.m_dLatMin) / 2 - centerY;
			m_xAxis.m_dMaximum += deltaX; m_xAxis.m_dMinimum += deltaX;
			m_yAxis.m_dMaximum += deltaY; m_yAxis.m_dMinimum += deltaY;

			ChildPropertyChanged(this, this, 1024u, "");
		}

		/// <summary>
		/// Gets all visible map items in jagged array of MapItem objects.
		/// </summary>
		public MapItem[][] GetVisibleMapItems()
		{
			// Returns null when no layers are loaded. Otherwise the array has one entry per layer,
			// and the entry stays null when that layer has no visible items.
			if(m_aLayers == null) return null;
			int layerCount = m_aLayers.Length;
			MapItem[][] result = new MapItem[layerCount][];
			for(int layerIndex = 0; layerIndex < layerCount; layerIndex++)
			{
				if(m_aLayers[layerIndex] != null)
				{
					MapItem[] items = m_aLayers[layerIndex].m_aMapItems;
					if(items != null && 0 < items.Length)
					{
						int itemCount = items.Length;
						List<MapItem> visibleItems = new List<MapItem>(itemCount);
						for(int itemIndex = 0; itemIndex < itemCount; itemIndex++)
							if(IsItemInView(items[itemIndex])) visibleItems.Add(items[itemIndex]);
						if(0<visibleItems.Count)result[layerIndex] = visibleItems.ToArray();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Refreshes map list.
		/// </summary>
		public void RefreshMapList()
		{
			m_listMapHeaders = GetMapHeaders();
		}
		
		/// <summary>
		/// Compares two cities by population.
		/// </summary>
		internal int CompareCity(City city1, City city2)
		{
			// The order is descending: the larger population sorts first, and equal populations
			// compare as 0.
			if(city1.Population < city2.Population) return 1;
			else if(city2.Population < city1.Population) return -1;
			return 0;
		}

		/// <summary>
		/// Loads a map by file name and path.
		/// </summary>
		internal void Read(bool loadLayers)
		{
			// The file name is built as path + separator + file name + extension, so an empty file
			// name means no map is selected and nothing is opened.
			if(String.IsNullOrEmpty(m_strFileName))return;
			string mapFile;
			mapFile = m_strPath + StringTable.Get(43491) + m_strFileName + StringTable.Get(43489);
		// The same file already loaded with layers present is not reloaded. Changing Path or
		// FileName gives a different key and forces a reload.
		if(	m_strLoadedMapFile==mapFile && m_aLayers!=null) return;
		// A file that failed once is not retried until the computed path changes. This stops
		// repeated error events on every update.
		if(m_strFailedMapFile==mapFile)
			return;
		
		
		bool closeStream = true;
		Stream stream=null;
		try
		{
			// A directly supplied stream is owned by the caller. It is rewound to 0 and never
			// closed here, and an unreadable one silently skips the load.
			if(this.m_mapFileStreamForUwp!=null)
				{
				closeStream=false;
				if(this.m_mapFileStreamForUwp.CanRead)
					{
					m_mapFileStreamForUwp.Position=0;
					stream=m_mapFileStreamForUwp;
					}
				else
					return;
			
				}
			else
			{
				stream = File.Open(mapFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			if(stream != null)
			{
				// Old layers, cities and labels are released before the new layers replace them.
				// They are released only when layers are being loaded.
				if(loadLayers) FreeConversionResources();
				LoadMapFromStream(stream, loadLayers, closeStream);
				// A null result (unsupported version or header-only load) stops here, so the
				// loaded-file key and pending imports stay untouched.
				if(m_aLayers==null)
					return;
				// Only a full layer load records the file as loaded. A header-only pass must not
				// stop a later full load.
				if(loadLayers)
					{
					this.m_strLoadedMapFile=mapFile;
					m_cachedRefMapStreamForUwp=m_mapFileStreamForUwp;
					}
				this.m_strFailedMapFile=null;	
				// Pending shapefile imports are applied only once base layers exist, because
				// insert indices refer to the freshly loaded layer array.
				ProcessPendingImports();
				
			}
		}
		catch(Exception exp)
		{
			// On any failure the file is marked failed and the loaded key is cleared. The next
			// attempt on another file starts clean.
			this.m_strFailedMapFile=mapFile;	
			m_strLoadedMapFile=null;
			m_cachedRefMapStreamForUwp=null;
			var shortError="";
			var description="";
			// Each exception type maps to its own short error and description text for LoadError.
			// Any other type falls to the generic pair, which includes the exception message.
			if(exp is DirectoryNotFoundException)
			{
				shortError = StringTable.Get(43493);
				description = StringTable.Get(43487);
			}
			else if(exp is DriveNotFoundException)
			{
				shortError = StringTable.Get(43471);
				description = StringTable.Get(43054);
			}
			else if(exp is FileNotFoundException)
			{
				shortError = StringTable.Get(43125);
				description = StringTable.Get(43110);
			}
			else if(exp is FileLoadException)
			{
				shortError = StringTable.Get(43094);
				description = StringTable.Get(43082);
			}
			else if(exp is UnauthorizedAccessException)
			{
				shortError = StringTable.Get(43201);
				description = StringTable.Get(43831) + exp.Message;
			}
			else
			{
				shortError = StringTable.Get(43201);
				description = StringTable.Get(43897) + exp.Message + StringTable.Get(43881);
			}
			
			// LoadError is raised through rjleg.rjppa, and only if handlers exist and rjoko(false)
			// allows it.
			if(m_loadError != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				LoadErrorEventArgs args = new LoadErrorEventArgs();
				args.Description = description;
				args.MapName = mapFile;
				args.ShortError = shortError;
				m_chart.RaiseEvent(m_loadError, this, args);
			}
			return;
		}
		finally
		{
			// Only streams opened here are closed. A caller-supplied stream has closeStream false.
			if(closeStream)
				stream.Close();
		}
		}

		/// <summary>
		/// Processes the pending layer imports.
		/// </summary>
		partial void ProcessPendingImports();

		/// <summary>
		/// Loads the map from a given stream.
		/// </summary>
		void LoadMapFromStream(Stream stream, bool loadLayers,bool closeStream=true)
		{
			BinaryReader reader = new BinaryReader(stream);
			int version = reader.ReadInt32();
			// Layers are cleared before the version check. An unsupported version therefore leaves
			// m_aLayers null, and Read treats that as "nothing loaded" and returns early.
			m_aLayers = null;
			// Only format version 1 or lower is accepted. Newer files are closed without touching
			// the header.
			if(1 < version) 
			{
				reader.Dispose();
				return;
			}
			m_header.readHeader(reader);
			// With loadLayers false only the header is read, for example to fill in the
			// description. The layer data is left undecoded.
			if(!loadLayers) 
			{
				if(closeStream)
					reader.Dispose();
				return;
			}
			// closeStream is passed through so a caller-supplied stream stays open for the next
			// load. A file stream opened here is released after decompression.
			using(MemoryStream data = new MemoryStream(ReadCompressedData(reader, closeStream)))
				m_aLayers = ReadLayers(data);
		}

		/// <summary>
		/// Reads the map file.
		/// </summary>
		byte[] ReadCompressedData(BinaryReader reader, bool closeReader)
		{
			// The stream layout is an Int32 uncompressed length followed by deflate data. The
			// whole buffer is sized from that length, so a wrong length gives a wrong buffer size.
			int uncompressedLength = reader.ReadInt32();
			// The buffer is sized from the full stream length, not the bytes remaining after the
			// header. Read simply returns fewer bytes, and the unused tail stays zero, which
			// deflate never reaches.
			int length = (int)reader.BaseStream.Length;
			byte[] compressed = new byte[length];
			reader.Read(compressed, 0, length);
			if(closeReader) reader.Dispose();
			// leaveOpen is true on an in-memory source, so only the decompressor wrapper is
			// affected. The caller's reader was already closed or left open according to
			// closeReader.
			DeflateStream deflate = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress, true);
			byte[] result = new byte[uncompressedLength];
			int read = deflate.Read(result, 0, uncompressedLength);
			// A single Read on a DeflateStream may return fewer bytes than asked. The loop keeps
			// reading until exactly uncompressedLength bytes are filled.
			while(read != uncompressedLength)
				read += deflate.Read(result, read, uncompressedLength - read);
			return result;
		}

		/// <summary>
		/// Returns list of map headers found in the map folder.
		/// </summary>
		List<MapHeader> GetMapHeaders()
		{
			// Returns null for MapType.Off, a missing folder, an empty folder or any I/O error.
			// Callers must handle null as well as an empty list.
			if(m_mapType == MapType.Off)return null;
			try
			{
				if(!Directory.Exists(m_strPath))return null;

				string[] files = Directory.GetFiles(m_strPath);
				if(files == null || files.Length < 1) return null;

				List<MapHeader> headers = new List<MapHeader>();
				foreach(string file in files)
				{
					string name = file.Substring(file.LastIndexOf(StringTable.Get(43970)) + 1);
					if(name == null) name = file;

					// Only files with the map extension are opened. Each file gives one header,
					// read after skipping its Int32 version.
					if(IsMapFile(m_strPath + StringTable.Get(43970) + name))
					{
						MapHeader header = new MapHeader();
						using(BinaryReader reader = new BinaryReader(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read)))
						{
							if(reader != null)
							{
								reader.ReadInt32();
								header.readHeader(reader);
								reader.Dispose();
							}
						}
						// The display name is the file name without its extension.
						header.m_strName = name.Substring(0, name.LastIndexOf(StringTable.Get(43968)));
						header.m_strFileName = file;
						headers.Add(header);
					}
				}
				return headers;
			}
			catch(System.Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Loads the map.
		/// </summary>
		MapLayer[] ReadLayers(Stream stream)
		{
			if(stream == null)return null;

			MapLayer[] layers = null;
			using(BinaryReader reader = new BinaryReader(stream))
			{
				if(reader != null)
				{
					// The main file's bounds replace the overall bounds rather than merging with
					// them. Imports applied afterwards widen them.
					m_dMinLongitude = reader.ReadSingle();
					m_dMinLatitude = reader.ReadSingle();
					m_dMaxLongitude = reader.ReadSingle();
					m_dMaxLatitude = reader.ReadSingle();
					int layerCount = reader.ReadInt32();
					layers = new MapLayer[layerCount];
					Dictionary<MapLayer.LayerType, float> minLineWidths = new Dictionary<MapLayer.LayerType, float>();
					// All layers are read first, because scaling needs the minimum width over
					// every layer of the same type.
					for(int index = 0; index < layerCount; index++)
					{
						m_iMapItemId = 0;
						layers[index] = ReadLayer(reader, minLineWidths);
						layers[index].m_iPriority = index;
					}
					// River and road widths are divided by the smallest width of their type across
					// all layers, so the thinnest line becomes width 1.
					for(int index = 0; index < layerCount; index++)
					{
						MapLayer.LayerType layerType = layers[index].m_layerType;
						if(layerType == MapLayer.LayerType.River || layerType == MapLayer.LayerType.Road)
							ScaleLineWidths(layers, minLineWidths, index, layerType);
					}
				}
			}
			return layers;
		}

		/// <summary>
		/// Scales line widths of a layer by the minimum line width of its layer type.
		/// </summary>
		static void ScaleLineWidths(MapLayer[] layers, Dictionary<MapLayer.LayerType, float> minLineWidths, int layerIndex, MapLayer.LayerType layerType)
		{
			float minWidth;
			int count, index;
			Line line;
			if(minLineWidths.TryGetValue(layerType, out minWidth))
			{
				// For example, minWidth 0.5 gives scale 2: widths 0.5, 1 and 3 become 1, 2 and 6.
				float scale = 1 / minWidth;
				for(count = layers[layerIndex].m_aMapItems.Length, index = 0; index < count; index++)
				{
					line = layers[layerIndex].m_aMapItems[index] as Line;
					if(line != null) line.m_lineStyle.m_dWidth *= scale;
				}
			}
			else
			{
				// A type with no recorded minimum keeps its widths, because the factor is 1.
				float defaultScale = 1;
				for(int itemCount = layers[layerIndex].m_aMapItems.Length, itemIndex = 0; itemIndex < itemCount; itemIndex++)
				{
					Line item = layers[layerIndex].m_aMapItems[itemIndex] as Line;
					if(item != null) item.m_lineStyle.m_dWidth *= defaultScale;
				}
			}
		}

		/// <summary>
		/// Loads the layer.
		/// </summary>
		MapLayer ReadLayer(BinaryReader reader, Dictionary<MapLayer.LayerType, float> minLineWidths)
		{
			string name = reader.ReadString();
			MapLayer.LayerType layerType = (MapLayer.LayerType)reader.ReadInt32();
			// The shape type selects point, line or region items. Cities are built only for the
			// point shape type.
			MapConverter.MapLayerSubtype shapeType = (MapConverter.MapLayerSubtype)reader.ReadInt32();
			// float.MaxValue means no line was seen. It is later replaced by 1, as is 0, so the
			// scale 1/minWidth stays finite.
			float minWidth = float.MaxValue;
			MapLayer layer = null;

			if(shapeType == MapConverter.MapLayerSubtype.Point)
			{
				PointLayer pointLayer = new PointLayer(this);
				layer = pointLayer;
				int count = reader.ReadInt32();
				City[] cities = new City[count];
				for(int index = 0; index < count; index++)
				{
					City city = new City(pointLayer, m_iMapItemId++);
					city.Import(reader);
					cities[index] = city;
				}
				pointLayer.m_aMapItems = cities;
			}
			else if(shapeType == MapConverter.MapLayerSubtype.Line)
			{
				LineLayer lineLayer = new LineLayer(this);
				layer = lineLayer;
				int count = reader.ReadInt32();
				Line[] lines = new Line[count];
				for(int index = 0; index < count; index++)
				{
					Line line = new Line(lineLayer, layerType, m_iMapItemId++);
					line.ReadData(reader);
					lines[index] = line;
					
					// The running minimum is taken only over line layers.
					if(line.m_lineStyle.m_dWidth < minWidth) minWidth = (float)line.m_lineStyle.m_dWidth;
				}
				lineLayer.m_aMapItems = lines;
			}
			else if(shapeType == MapConverter.MapLayerSubtype.Area)
			{
				RegionLayer regionLayer = new RegionLayer(this);
				layer = regionLayer;
				int count = reader.ReadInt32();
				Region[] regions = new Region[count];
				for(int index = 0; index < count; index++)
				{
					Region region = new Region(regionLayer, layerType, m_iMapItemId++);
					region.Import(reader);
					regions[index] = region;
				}
				regionLayer.m_aMapItems = regions;
			}
			layer.m_strName = name;
			layer.m_layerType = layerType;
			if(layerType == MapLayer.LayerType.River || layerType == MapLayer.LayerType.Road)
			{
				if(minWidth == 0 || minWidth == float.MaxValue) minWidth = 1;
				// Only a smaller width replaces the stored one, so the table holds the minimum per
				// layer type across all layers.
				if(minLineWidths.ContainsKey(layerType))
				{
					float storedWidth;
					minLineWidths.TryGetValue(layerType, out storedWidth);
					if(minWidth < storedWidth)
					{
						minLineWidths.Remove(layerType);
						minLineWidths.Add(layerType, minWidth);
					}
				}
				else
					minLineWidths.Add(layerType, minWidth);
			}
			// River line layers adjust their widths automatically. Road layers do not.
			if(layerType == MapLayer.LayerType.River && (layer as LineLayer)!=null)
				(layer as LineLayer).m_bAutoAdjustLineWidth=true;
			return layer;
		}
		
		/// <summary>
		/// Determines whether the map item area is inside the viewpoint.
		/// </summary>
		bool IsItemInView(MapItem mapItem)
		{
			bool wasVisible = mapItem.m_bInView;

			// The item counts as visible when its bounding box overlaps the view box. For example,
			// an item spanning longitudes 170..185 is visible in a view of -180..180. Edges that
			// only touch count as visible.
			mapItem.m_bInView = !(mapItem.m_dLonMax < m_dViewMinLongitude || mapItem.m_dLatMax < m_dViewMinLatitude || m_dViewMaxLongitude < mapItem.m_dLonMin || m_dViewMaxLatitude < mapItem.m_dLatMin);
			// m_bBecameVisible is sticky. It is set when an item becomes visible and is never cleared here,
			// and m_bNeedsUpdate picks it up.
			mapItem.m_bBecameVisible |= (mapItem.m_bInView && !wasVisible);
			m_bNeedsUpdate |= mapItem.m_bBecameVisible;
			return mapItem.m_bInView;
		}

		/// <summary>
		/// Determines whether the city item area is inside the viewpoint.
		/// </summary>
		internal bool IsCityInView(City city)
		{
			// Cities are points, so this tests containment with inclusive edges rather than
			// overlap.
			if(m_dViewMinLongitude <= city.m_pointLocation.X && city.m_pointLocation.X <= m_dViewMaxLongitude && m_dViewMinLatitude <= city.m_pointLocation.Y && city.m_pointLocation.Y <= m_dViewMaxLatitude)
				return true;
			else return false;
		}

		/// <summary>
		/// Check if map files exist.
		/// </summary>
		bool IsMapFile(string fileName)
		{
			if(fileName == null || !File.Exists(fileName)) return false;
			else return fileName.Substring(fileName.Length - 3).ToLower().Equals(StringTable.Get(43979), StringComparison.OrdinalIgnoreCase);
		}

		#region  panning

		/// <summary>
		/// Count total panning amount.
		/// </summary>
		internal void Pan(int x, bool panX, int y, bool panY)
		{
			// The first move after StartPan is measured from the start point. Later moves
			// are measured from the previous move, so the amounts are per-step deltas, not totals.
			if(m_iPanningCount == 0)
			{
				// An axis that is not being panned keeps its previous amount.
				if(panX) m_iPanningAmountX = x - m_panStartPoint.X;
				if(panY) m_iPanningAmountY = y - m_panStartPoint.Y;
			}
			else
			{
				if(panX) m_iPanningAmountX = x - m_lastPanPoint.X;
				if(panY) m_iPanningAmountY = y - m_lastPanPoint.Y;
			}
			m_lastPanPoint.X = x; m_lastPanPoint.Y = y;
			m_iPanningCount++;
		}

		/// <summary>
		/// Sets initial panning point.
		/// </summary>
		internal void StartPan(ElvaRo.RenderingDefinitions.PointInt point)
		{
			m_panStartPoint = point;
			// Resetting the count makes the next Pan measure from this new start.
			m_iPanningCount = 0;
		}

		/// <summary>
		/// Resets the panning amounts.
		/// </summary>
		internal void EndPan()
		{
			m_iPanningAmountX = 0; m_iPanningAmountY = 0;
		}

		#endregion

		#region  updating

		/// <summary>
		/// Disposes managed/unmanaged resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed members are released only when disposing. The references after the block are
			// cleared in both cases.
			if(disposing)
			{
				FreeConversionResources();

				if(m_listMapHeaders != null) m_listMapHeaders.Clear();

				if(m_aPointLists != null)
					foreach(List<ElvaRo.RenderingDefinitions.PointFloat> item in m_aPointLists)
						item.Clear();
				
				if(m_aCities != null) sealed_namespace.Library.Free(m_aCities);
				sealed_namespace.Library.Free(m_aLayers);
                m_aLayers = new MapLayer[0];

				if(m_cityOptions != null) m_cityOptions.Dispose();
				if(m_landOptions != null) m_landOptions.Dispose();
				if(m_lakeOptions != null) m_lakeOptions.Dispose();
				if(m_riverOptions != null) m_riverOptions.Dispose();
				if(m_roadOptions != null) m_roadOptions.Dispose();
				if(m_otherOptions != null) m_otherOptions.Dispose();
				if(m_listBackground != null) m_listBackground.DisposeAllAndClear();
				m_aBackgroundsCache = null;

				if (m_listPendingImports != null) m_listPendingImports.Clear();

				if(this.m_listTileLayers != null) this.m_listTileLayers.DisposeAllAndClear();
				
				if(this.m_listTileProviderTileLayers!=null)
					m_listTileProviderTileLayers.DisposeAllAndClear();

				if(this.m_mouseOverLayer != null) this.m_mouseOverLayer.Dispose();
				if(this.m_mouseOverMapItem != null) this.m_mouseOverMapItem.Dispose();

				// The registered window procedure is removed through rjleg, which resets the index
				// to -1.
				if(m_surfaceGeometry >= 0 && m_chart != null)
					m_chart.DisposeTexture(ref m_surfaceGeometry);
			}
			m_lakeOptions = null;
			m_landOptions = null;
			m_header = null;
			m_mouseOverLayer = null;
			m_mouseOverMapItem = null;
			m_otherOptions = null;
			m_ownerView = null;
			m_riverOptions = null;
			m_roadOptions = null;
			m_surfaceGeometry = -1;
			m_xAxis = null;
			m_yAxis = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Ensure a map, send recreate need map item and refresh map.
		/// </summary>
		internal void FreeDrawData(bool closeStreams = false)
		{
			m_bCloseStreams = closeStreams;
			// Resources are freed only when streams are to be closed and no recreate is already
			// pending, so repeated requests do not free twice.
			if(!m_bFreeAllDrawDataCalled & closeStreams)
			{
				FreeDrawDataActual();
			}
			m_bFreeAllDrawDataCalled = true;
			m_bNeedsUpdate = true;
		}

		/// <summary>
		/// Frees rendering resources and marks the map to be updated.
		/// </summary>
		internal void FreeDrawDataActual()
		{
			bool closeStreams=m_bCloseStreams;
            if (0 <= m_surfaceGeometry)
                m_chart.DisposeTexture(ref m_surfaceGeometry);
            sealed_namespace.Library.FreeEx(m_aLayers);
			sealed_namespace.Library.FreeEx(m_listTileLayers?.ToArray());
			if (m_landOptions != null) m_landOptions.FreeDrawData();
			if(m_lakeOptions != null) m_lakeOptions.FreeDrawData();
			if(m_otherOptions != null) m_otherOptions.FreeDrawData();
			// Background texture handles are released through the renderer, and each handle is
			// reset to -1, only when streams are being closed.
			if(	closeStreams)
			{
				ElvaRo.RenderingEngine.RenderingEngineBase renderer = (m_chart != null && m_chart.m_rd is ElvaRo.RenderingEngine.RenderingEngineBase) ? m_chart.m_rd as ElvaRo.RenderingEngine.RenderingEngineBase : null;
				foreach(MapBackground mbg in m_listBackground)
				{
					if(renderer != null)
						renderer.DisposeTexture(mbg.m_texture);
					mbg.m_texture=-1;
				}
			}

			// City names are marked for a delayed refresh rather than rebuilt at once.
			InvalidateCityNames();
			m_bNeedsUpdate = true;
			if(m_chart != null) m_chart.m_bMapDataDirty = true;
		}

		 /// <summary>
        /// Free private conversion resources.
        /// </summary>
        void FreeConversionResources()
		{
			// Item-level buffers are released before the arrays are dropped, so nothing still
			// reachable keeps them alive.
			if(m_aLayers != null)
			{
				foreach(MapLayer layer in m_aLayers)
				{
					if(layer != null && layer.m_aMapItems != null)
					{
						foreach(MapItem mapItem in layer.m_aMapItems)
							ClearMapItem(mapItem);
						layer.m_aMapItems = null;
					}
				}
				m_aLayers = null;
			}
			if(m_aCities != null) 
			{
				foreach(City city in m_aCities)
					city.m_dictValues.Clear();
				m_aCities = null;
			}
			

			m_aBackgroundsCache = null;
		}

		/// <summary>
		/// Frees private conversion resources of the map item.
		/// </summary>
		internal void ClearMapItem(MapItem mapItem)
		{
			if(mapItem is Region) 
			{
				Region region = mapItem as Region;
				if(region.m_fillArea != null)
				{
					region.m_fillArea.Dispose();
					region.m_fillArea = null;
				}
				// Region buffers are released and then nulled, so a second call finds null.
				region.m_ddDrawDataBorders.DisposeAll(); region.m_ddDrawDataArea.DisposeAll(); global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref region.m_ddDrawDataAreaCombined);
				region.m_ddDrawDataBorders = null; region.m_ddDrawDataArea = null;
				region.m_aTrianglePoints = null; region.m_borderPoints = null; region.m_listADrawBorderCoords.Clear();
				region.m_dictValues.Clear();
			}
			else if(mapItem is Line)
			{
				((Line)mapItem).m_aaLinePoints = null; ((Line)mapItem).m_polylineLabelPoints = null; ((Line)mapItem).m_polylineLengths = null;
				Line line = mapItem as Line;
				line.m_ddDrawData.DisposeAll();
				line.m_ddDrawData = null;
			}
			else if(mapItem is City) 
				((City)mapItem).m_dictValues.Clear();

			// Detaching the owner stops a freed item from notifying the map.
			mapItem.SetSubNodeOwners(null);
		}

		/// <summary>
		/// Used for delayed m_bCityNamesUpdated update.
		/// </summary>
		internal void InvalidateCityNames()
		{
			if(m_aCities != null)
				for(int count = m_aCities.Length, index = 0; index < count; index++)
					m_aCities[index].m_bInvalidateNameTextRectangle = true;
		}

		/// <summary>
		/// Called by the serialization process from the framework for the desired implementation.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		public void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Serialized fields are restored. Everything marked NonSerialized is rebuilt here: the
			// header, globe bounds, the window-procedure index and the header list.
			m_header = new MapHeader();
			m_surfaceGeometry = -1;
			m_dViewMinLongitude = -180; m_dViewMaxLongitude = 180; m_dViewMinLatitude = -90; m_dViewMaxLatitude = 90;
			m_dMinLongitude = -180; m_dMaxLongitude = 180; m_dMaxLatitude = 90; m_dMinLatitude = -90;

			m_listTileProviderTileLayers = new TileLayerList();
			m_listMapHeaders = GetMapHeaders();
		}

		#endregion

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Clears tile cache folder.
		/// </summary>
		public void ClearTileCacheFolder()
		{
			foreach(TileLayer tileLayer in m_listTileLayers)
			{
				// Each tile layer may use its own cache folder, and each is emptied separately.
				string folder = tileLayer.m_map.m_strTileDiskCacheFolder;
				if(Directory.Exists(folder)) DeleteTileCacheFolder(folder);
			}
		}

		/// <summary>
		/// Returns a tuple of (names; urls; attributions) of the tile sources.
		/// </summary>
		internal Tuple<string, string, string> GetCopyrightForAllLayers()
		{
			if(m_listTileLayers != null && 0 < m_listTileLayers.Count)
			{
				// Sources are deduplicated by name and keep first-seen order. Sources with no name
				// are skipped.
				List<HEREProvider> sources = new List<HEREProvider>();
				List<string> names = new List<string>();
				
				foreach(TileLayer tileLayer in m_listTileLayers)
					foreach(HEREProvider source in tileLayer.GetCopyright())
						if(!String.IsNullOrEmpty(source.Name) && !names.Contains(source.Name)) 
						{
							sources.Add(source);
							names.Add(source.Name);
						}

				if(0 < sources.Count)
				{
					// The first source starts each text. The others are appended with separators,
					// and empty attributions are not added.
					String nameText = StringTable.Get(43983) + sources[0].Name;
					String urlText = sources[0].Link;
					String attributionText = sources[0].Text;
					for(int index = 1; index < sources.Count; index++)
					{
						nameText = nameText + StringTable.Get(43571) + sources[index].Name;
						urlText = urlText + StringTable.Get(43573) + sources[index].Link;
						if(!String.IsNullOrEmpty(sources[index].Text)) attributionText = attributionText + StringTable.Get(43578) + sources[index].Text;
					}
					return new Tuple<string, string, string>(nameText, urlText, attributionText);
				}
			}
			// Without tile layers or named sources, fixed default texts are returned.
			return new Tuple<string, string, string>(StringTable.Get(43576), StringTable.Get(43552), StringTable.Get(43563));
		}

		/// <summary>
		///Creates the created tile layers' tiles.
		/// </summary>
		internal bool RefreshTileLayers(int width, int height)
		{
			if(m_ownerView == null) return false;

			AxisX axisX = m_xAxis; AxisY axisY = m_yAxis;
			// Missing axes are resolved from the stored indices and cached in the fields.
			if(axisX == null && m_ownerView.m_listXAxes != null && 0 <= m_iXAxisIndex && m_iXAxisIndex < m_ownerView.m_listXAxes.Count)
				axisX = m_xAxis = m_ownerView.m_listXAxes[m_iXAxisIndex];
			if(axisY == null && m_ownerView.m_listYAxes != null && 0 <= m_iYAxisIndex && m_iYAxisIndex < m_ownerView.m_listYAxes.Count)
				axisY = m_yAxis = m_ownerView.m_listYAxes[m_iYAxisIndex];

			if(axisX != null && axisY != null)
			{
				int graphWidth = width - m_ownerView.m_iMarginLeft - m_ownerView.m_iMarginRight;
				int graphHeight = height - m_ownerView.m_iMarginTop - m_ownerView.m_iMarginBottom;

				double rangeX = axisX.m_dMaximum - axisX.m_dMinimum;
				double rangeY = axisY.m_dMaximum - axisY.m_dMinimum;
				double maxY = axisY.m_dMaximum;
				double minX = axisX.m_dMinimum;

				// A non-positive plot size or axis range returns false, and no tile layer is asked
				// to build tiles.
				if(graphWidth < 1 || graphHeight < 1 || rangeX <= 0 || rangeY <= 0) return false;

				foreach(TileLayer tileLayer in m_listTileLayers)
					if(tileLayer.m_bVisible) tileLayer.Create(maxY, minX, rangeY, rangeX, graphWidth, graphHeight);
			}
			return true;
		}

		/// <summary>
		/// Check if tile loading is in progress.
		/// </summary>
		internal bool TileLoadingInProgress
		{
			get
			{
				bool loading = false;
			if(m_listTileLayers!=null)
				foreach(TileLayer tileLayer in m_listTileLayers)
					loading |= (tileLayer.m_eState == TileLayer.State.Fetching || tileLayer.m_eState == TileLayer.State.FetchPending || 0 < tileLayer.m_iFetchCount);
				return loading;
			}
		}

		/// <summary>
		/// Remove map tiles.
		/// </summary>
		void DeleteTileCacheFolder(String folder)
		{
			if(!Directory.Exists(folder)) return;
			string[] tileFiles = null;
			string[] otherFiles;
			try
			{
				// Both file lists are read before any deletion. If listing fails, the whole folder
				// is left untouched.
				tileFiles = Directory.GetFiles(folder, StringTable.Get(43533));
				otherFiles = Directory.GetFiles(folder, StringTable.Get(43624));
			}
			catch
			{
				return;
			}
			// Deletions are best effort. A locked file is skipped and the rest continue.
			foreach(string file in tileFiles)
			{
				try
				{
					ChartTools.DeleteFile(file);
				}
				catch
				{}
			}
			foreach(string file in otherFiles)
			{
				try
				{
					ChartTools.DeleteFile(file);
				}
				catch
				{}
			}
			string[] subFolders = null; try
			{ subFolders = Directory.GetDirectories(folder); }
			catch { return; }
			
			// Subfolders are emptied depth-first, so a parent can be removed once its children are
			// gone.
			foreach(string subFolder in subFolders)
				DeleteTileCacheFolder(subFolder);

			try
			{
				ChartTools.DeleteFile(folder + StringTable.Get(43615));
			}
			catch
			{}
			int fileCount = Directory.GetFiles(folder).Length;
			int folderCount = Directory.GetDirectories(folder).Length;

			// The folder itself is removed only if it is now completely empty. Foreign files keep
			// it in place.
			if(fileCount == 0 && folderCount == 0)
			{
				try
				{
					Directory.Delete(folder);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Updates the changing list of background.
		/// </summary>
		internal void CheckBackgroundChange()
		{
			if(m_chart == null) return;
			
			// The background list is compared with a snapshot. A first fill, a count change or any
			// replaced entry sets rjpiq and m_bNeedsUpdate and refreshes the snapshot. Changes
			// made inside an entry are not seen here.
			if(m_aBackgroundsCache == null && 0 < m_listBackground.Count)
			{
				m_chart.m_bMapDataDirty = true;
				m_bNeedsUpdate = true;

				m_aBackgroundsCache = new MapBackground[m_listBackground.Count];
				for(int index = 0; index < m_listBackground.Count; index++)
					m_aBackgroundsCache[index] = m_listBackground[index];
			}
			else if(m_aBackgroundsCache == null || m_aBackgroundsCache.Length != m_listBackground.Count)
			{
				m_chart.m_bMapDataDirty = true;
				m_bNeedsUpdate = true;

				m_aBackgroundsCache = new MapBackground[m_listBackground.Count];
				for(int index = 0; index < m_listBackground.Count; index++)
					m_aBackgroundsCache[index] = m_listBackground[index];
			}
			else
			{
				// An empty list matching an empty snapshot needs no work.
				if(m_listBackground.Count < 1) return;
				bool changed = false;
				for(int index = 0; index < m_aBackgroundsCache.Length; index++)
				{
					if(m_aBackgroundsCache[index] != m_listBackground[index])
					{
						m_aBackgroundsCache[index] = m_listBackground[index];
						m_chart.m_bMapDataDirty = true;
						m_bNeedsUpdate = true;
						changed = true;
						break;
					}
				}
				if(changed)
					for(int index = 0; index < m_aBackgroundsCache.Length; index++)
						m_aBackgroundsCache[index] = m_listBackground[index];
			}
		}

		/// <summary>
		/// Informs about parent IChartNode state changes.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object source, uint flags, String propertyName)
		{
			// Changes coming from layers, items, backgrounds or any options object get flag 16384
			// added. Every notification is then forwarded with this map as sender.
			if(source is MapLayer || sender is MapItem) 
				flags |= 16384u;
			else if(sender == this.m_listBackground || sender == this.m_cityOptions || sender == this.m_landOptions || sender == this.m_lakeOptions || 
				sender == this.m_riverOptions || sender == this.m_roadOptions || sender == this.m_otherOptions) flags |= 16384u;
			base.ChildPropertyChanged(this, source, flags, propertyName);
		}

		/// <summary>
		/// Sets the owner and updates the child nodes of the map.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			bool changed = base.SetSubNodeOwners(owner);
			if(changed)
			{
				m_ownerView = m_owner as ViewXY;
				// m_ownerView is dereferenced right after the cast, so the owner passed in must be
				// a ViewXY.
				if(m_ownerView.m_listYAxes != null && 0 < m_ownerView.m_listYAxes.Count)
				{
					// A stored axis index beyond the owner's axis count resets to 0.
					if(m_ownerView.m_listYAxes.Count <= m_iYAxisIndex) m_iYAxisIndex = 0;
					m_yAxis = m_ownerView.m_listYAxes[m_iYAxisIndex];
				}
				if(m_ownerView.m_listXAxes != null && 0 < m_ownerView.m_listXAxes.Count)
				{
					if(m_ownerView.m_listXAxes.Count <= m_iXAxisIndex) m_iXAxisIndex = 0;
					m_xAxis = m_ownerView.m_listXAxes[m_iXAxisIndex];
				}
			}
			// Options missing after deserialization are recreated with plain constructors, not the
			// colored defaults.
			if(m_cityOptions == null) m_cityOptions = new CityOptions(this);
			if(m_landOptions == null) m_landOptions = new RegionOptions(this);
			if(m_lakeOptions == null) m_lakeOptions = new RegionOptions(this);
			if(m_riverOptions == null) m_riverOptions = new LineOptions(this);
			if(m_roadOptions == null) m_roadOptions = new LineOptions(this);
			if(m_otherOptions == null) m_otherOptions = new RegionOptions(this);

			changed |= m_cityOptions.SetSubNodeOwners(this);
			changed |= m_landOptions.SetSubNodeOwners(this);
			changed |= m_lakeOptions.SetSubNodeOwners(this);
			changed |= m_riverOptions.SetSubNodeOwners(this);
			changed |= m_roadOptions.SetSubNodeOwners(this);
			changed |= m_otherOptions.SetSubNodeOwners(this);
			if(m_listBackground != null) foreach(MapBackground background in m_listBackground) changed |= background.SetSubNodeOwners(this);

			// The pending-import list is created on first attach. Imports queued before the attach
			// are applied as soon as the owner is set again.
			if (m_listPendingImports == null) m_listPendingImports = new List<PendingImport>();
			else if (0 < m_listPendingImports.Count) ProcessPendingImports();

			if(m_aLayers != null)
				for(int count = m_aLayers.Length, index = 0; index < count; index++)
					m_aLayers[index].SetSubNodeOwners(this);

			if(m_listTileLayers != null) foreach(TileLayer tileLayer in m_listTileLayers) changed |= tileLayer.SetSubNodeOwners(this);
            
			// Any child whose owner changed marks the map for update.
			m_bNeedsUpdate |= changed;
			return changed;
		}
		#endregion

		#endregion

		#region  properties
		#region  events
		/// <summary>
		/// Occurs when the user interactive device is moved over on the map item.
		/// </summary>
		[DescriptionAttribute("Occurs when the user interactive device is moved over on the map item.")]
		public event OverOnMapItemEventHandler OverOnMapItem
		{
			add
			{
				// The add and remove accessors use a compare-and-swap loop. Concurrent
				// subscriptions retry on the latest delegate rather than overwriting each other.
				OverOnMapItemEventHandler current = m_overOnMapItem;
				OverOnMapItemEventHandler previous;
				do
				{
					previous = current;
					OverOnMapItemEventHandler combined = (OverOnMapItemEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_overOnMapItem, combined, previous);
				}
				while(current != previous);
			}
			remove
			{
				OverOnMapItemEventHandler current = m_overOnMapItem;
				OverOnMapItemEventHandler previous;
				do
				{
					previous = current;
					OverOnMapItemEventHandler combined = (OverOnMapItemEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_overOnMapItem, combined, previous);
				}
				while(current != previous);
			}
		}
		/// <summary>
		/// Occurs when the user interactive device is moved out over the map item.
		/// </summary>
		[DescriptionAttribute("Occurs when the user interactive device is moved out over the map item.")]
		public event OverOffMapItemEventHandler OverOffMapItem
		{
			add
			{
				OverOffMapItemEventHandler current = m_overOffMapItem;
				OverOffMapItemEventHandler previous;
				do
				{
					previous = current;
					OverOffMapItemEventHandler combined = (OverOffMapItemEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_overOffMapItem, combined, previous);
				}
				while(current != previous);
			}
			remove
			{
				OverOffMapItemEventHandler current = m_overOffMapItem;
				OverOffMapItemEventHandler previous;
				do
				{
					previous = current;
					OverOffMapItemEventHandler combined = (OverOffMapItemEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_overOffMapItem, combined, previous);
				}
				while(current != previous);
			}
		}
		/// <summary>
		/// Occurs when a button is pressed down while the user interactive device is on the map item.
		/// </summary>
		[DescriptionAttribute("Occurs when a button is pressed down while the user interactive device is on the map item.")]
		public event ButtonDownOnMapItemEventHandler ButtonDownOnMapItem
		{
			add
			{
				ButtonDownOnMapItemEventHandler current = m_buttonDownOnMapItem;
				ButtonDownOnMapItemEventHandler previous;
				do
				{
					previous = current;
					ButtonDownOnMapItemEventHandler combined = (ButtonDownOnMapItemEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_buttonDownOnMapItem, combined, previous);
				}
				while(current != previous);
			}
			remove
			{
				ButtonDownOnMapItemEventHandler current = m_buttonDownOnMapItem;
				ButtonDownOnMapItemEventHandler previous;
				do
				{
					previous = current;
					ButtonDownOnMapItemEventHandler combined = (ButtonDownOnMapItemEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_buttonDownOnMapItem, combined, previous);
				}
				while(current != previous);
			}
		}
		/// <summary>
		/// Occurs when the map changes.
		/// </summary>
		[DescriptionAttribute("Occurs when the map changes.")]
		public event MapChangedEventHandler MapChanged
		{
			add
			{
				MapChangedEventHandler current = m_mapChanged;
				MapChangedEventHandler previous;
				do
				{
					previous = current;
					MapChangedEventHandler combined = (MapChangedEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_mapChanged, combined, previous);
				}
				while(current != previous);
			}
			remove
			{
				MapChangedEventHandler current = m_mapChanged;
				MapChangedEventHandler previous;
				do
				{
					previous = current;
					MapChangedEventHandler combined = (MapChangedEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_mapChanged, combined, previous);
				}
				while(current != previous);
			}
		}

		/// <summary>
		/// Occurs when a map loading error occurs.
		/// </summary>
		[DescriptionAttribute("Occurs when a map loading error occurs.")]
		public event LoadErrorEventHandler LoadError
		{
			add
			{
				LoadErrorEventHandler current = m_loadError;
				LoadErrorEventHandler previous;
				do
				{
					previous = current;
					LoadErrorEventHandler combined = (LoadErrorEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_loadError, combined, previous);
				}
				while(current != previous);
			}
			remove
			{
				LoadErrorEventHandler current = m_loadError;
				LoadErrorEventHandler previous;
				do
				{
					previous = current;
					LoadErrorEventHandler combined = (LoadErrorEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_loadError, combined, previous);
				}
				while(current != previous);
			}
		}

		#endregion

		#region  methods
		/// <summary>
		/// Delegate event call method for LoadError event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the LoadError event.")]
		public delegate void LoadErrorEventHandler(object sender, LoadErrorEventArgs e);

		/// <summary>
		/// Delegate event call method for OverOnMapItem event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the OverOnMapItem event.")]
		public delegate void OverOnMapItemEventHandler(object sender, MapItemActionEventArgs e);

		/// <summary>
		/// Delegate event call method for OverOffMapItem event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the OverOffMapItem event.")]
		public delegate void OverOffMapItemEventHandler(object sender, MapItemActionEventArgs e);

		/// <summary>
		/// Delegate event call method for ButtonDownOnMapItem event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the ButtonDownOnMapItem event.")]
		public delegate void ButtonDownOnMapItemEventHandler(object sender, MapItemActionEventArgs e);

		/// <summary>
		/// Delegate event call method for MapChanged event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the MapChanged event.")]
		public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);

		/// <summary>
		/// Map type.
		/// </summary>
		[DescriptionAttribute("Map type.")]
		public enum MapType
		{
			/// <summary>
			/// No map will be drawn.
			/// </summary>
			Off,
			/// <summary>
			/// Australia.
			/// </summary>
			AustraliaMid,
			/// <summary>
			/// Canada and USA states.
			/// </summary>
			CanadaUSAStatesMid,
			/// <summary>
			/// Europe with low resolution.
			/// </summary>
			EuropeLow,		
			/// <summary>
			/// Europe with medium resolution.
			/// </summary>
			EuropeMid,		
			/// <summary>
			/// Europe with high resolution.
			/// </summary>
			EuropeHigh,		
			/// <summary>
			/// UserMap.
			/// </summary>
			Other,			
			/// <summary>
			/// USA Lakes and Rivers.
			/// </summary>
			USALakesRiversMid,
			/// <summary>
			/// USA Lakes and Rivers with high resolution.
			/// </summary>
			USALakesRiversHigh,
			/// <summary>
			/// USA States, Lakes, and Rivers.
			/// </summary>
			USAStatesLakesRiversMid,
			/// <summary>
			/// USA States, Lakes, and Rivers with high resolution.
			/// </summary>
			USAStatesLakesRiversHigh,
			/// <summary>
			/// USA States, Lakes, Rivers, and Roads.
			/// </summary>
			USAStatesLakesRiversRoadsMid,
			/// <summary>
			/// Worldmap with low resolution.
			/// </summary>
			WorldLow,
			/// <summary>
			/// Worldmap with medium resolution.
			/// </summary>
			WorldMid,		
			/// <summary>
			/// Worldmap with high resolution.
			/// </summary>
			WorldHigh,		
			/// <summary>
			/// LakesRivers with low resolution.
			/// </summary>
			WorldLakesRiversLow,
			/// <summary>
			/// LakesRivers with medium resolution.
			/// </summary>
			WorldLakesRiversMid,
			/// <summary>
			/// NorthAmerica with low resolution.
			/// </summary>
			NorthAmericaLow,
			/// <summary>
			/// NorthAmerica with medium resolution.
			/// </summary>
			NorthAmericaMid,
			/// <summary>
			/// NorthAmerica  with  high resolution.
			/// </summary>
			NorthAmericaHigh,
		}

		/// <summary>
		/// Rendering optimization.
		/// </summary>
		[DescriptionAttribute("Rendering optimization.")]
		public enum RenderingOptimization
		{
			/// <summary>
			/// No rendering optimization.
			/// </summary>
			None,
			/// <summary>
			/// Default.
			/// </summary>
			CombinedLayers
		}

		/// <summary>
		/// Draw style.
		/// </summary>
		[DescriptionAttribute("Draw style.")]
		public enum DrawStyle
		{
			/// <summary>
			/// Draw not related.
			/// </summary>
			Off,
			/// <summary>
			/// Uses options to draw map.
			/// </summary>
			Options,
			/// <summary>
			/// Uses map info to draw map.
			/// </summary>
			Individual
		}

		/// <summary>
		/// Kind of a pending layer import.
		/// </summary>
		private enum ImportMode
		{
			/// <summary>
			/// Inserts a new layer.
			/// </summary>
			New,
			/// <summary>
			/// Replaces an existing layer.
			/// </summary>
			Replace
		}

		/// <summary>
		/// Pending layer import.
		/// </summary>
		private struct PendingImport
		{
			/// <summary>
			/// Shape file name.
			/// </summary>
			public string FileName;
			/// <summary>
			/// Configuration file name.
			/// </summary>
			public string ConfigFile;
			/// <summary>
			/// Indicates that the configuration file is deleted after the import.
			/// </summary>
			public bool DeleteConfigFile;
			/// <summary>
			/// Target layer index.
			/// </summary>
			public int LayerIndex;
			/// <summary>
			/// Import mode.
			/// </summary>
			public ImportMode Mode;
		}
		#endregion

		#region  fields
		/// <summary>
		/// Internal area name list.
		/// </summary>
		[DescriptionAttribute("Internal area name list.")]
		public List<MapHeader> Names { get { return m_listMapHeaders; } }

		/// <summary>
		/// These defaults are used only by the CreateDefault option methods. The river color copies
		/// the second lake fill color at full alpha.
		/// </summary>
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorLandFill1 = ElvaRo.RenderingDefinitions.ColorRD.White;
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorLandFill2 = ElvaRo.RenderingDefinitions.ColorRD.Gray;
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorBorder = ElvaRo.RenderingDefinitions.ColorRD.Black;
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorLakeFill1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255, 0, 128, 255);
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorLakeFill2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255, 0, 128, 192);
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorRiver = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255, ColorLakeFill2);
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorRoad = ElvaRo.RenderingDefinitions.ColorRD.Black;
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorOthersRegion1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255, 255, 255);
		internal static ElvaRo.RenderingDefinitions.ColorRD ColorOthersRegion2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 200, 200);

		/// <summary>
		/// Scheme and host of the map service that the HERE copyright request goes to (HERECopyrightReader); static so a run
		/// or test can point it at this machine.
		/// </summary>
		internal static string MapHttpRequestPrefix = "https://image.maps.hereapi.com";

		/// <summary>
		/// Map backgrounds.
		/// </summary>
		[DescriptionAttribute("Map backgrounds.")]
		public MapBackgroundList Backgrounds
		{
			get { return m_listBackground; }
			set
			{
				// Assigning null installs an empty list, so Backgrounds is never null. Every entry
				// is attached to this map.
				m_listBackground = value;
				if(m_listBackground != null)
				{
					foreach(MapBackground background in m_listBackground)
						if(background != null) background.SetSubNodeOwners(this);
				}
				else m_listBackground = new MapBackgroundList();
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Map tile layers.
		/// </summary>
		[DescriptionAttribute("Map tile layers.")]
		public TileLayerList TileLayers
		{
			get { return m_listTileLayers; }
			set
			{
				// Assigning null installs an empty list. Each tile layer is attached to this map.
				m_listTileLayers = value;
				if(m_listTileLayers != null)
				{
					foreach(TileLayer tileLayer in m_listTileLayers)
						if(tileLayer != null) tileLayer.SetSubNodeOwners(this);
				}
				else m_listTileLayers = new TileLayerList();
				ChildPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Tile cache folder.
		/// </summary>
		[DescriptionAttribute("Tile cache folder.")]
		public String TileCacheFolder
		{
			get { return m_strTileDiskCacheFolder; }
			set
			{
				m_strTileDiskCacheFolder = value;
				ChildPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Map folder.
		/// </summary>

		[DescriptionAttribute("Map folder.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Path
		{
			get
			{
				return m_strPath;
			}
			set
			{
				m_strPath = value;
				// Trailing backslashes are stripped because Read adds its own separator. For
				// example, "maps\\" becomes "maps". The map list is then reread from the new
				// folder.
				while(m_strPath != null && 0 < m_strPath.Length && m_strPath[m_strPath.Length - 1] == '\\')
					m_strPath = m_strPath.Substring(0, m_strPath.Length - 1);
				m_bNeedsUpdate = true;
				RefreshMapList();
				ChildPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Map type.
		/// </summary>
		[DescriptionAttribute("Map type.")]
		public MapType Type
		{
			get
			{
				return m_mapType;
			}
			set
			{
				SetMapType(value);
			}
		}

		/// <summary>
		/// Rendering optimization.
		/// </summary>
		[DescriptionAttribute("Rendering optimization.")]
		public RenderingOptimization Optimization
		{
			get
			{
				return m_drawOptimization;
			}
			set
			{
				m_drawOptimization = value;
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Map file name. Use with Path value to indicate map file.
		/// </summary>
		[DescriptionAttribute("Map file name. Use with Path value to indicate map file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string FileName
		{
			get
			{
				return m_strFileName;
			}
			set
			{
				// Old name captured first. FileName change always raises MapChanged with old and
				// new names when allowed.
				string oldName = m_strFileName;

				SetFileName(value);
				ChildPropertyChanged(this, this, 1024u, "");

				if(m_mapChanged != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
				{
					MapChangedEventArgs args = new MapChangedEventArgs();
					args.NewMapName = m_strFileName;
					args.OldMapName = oldName;
					m_chart.RaiseEvent(m_mapChanged, this, args);
				}
			}
		}
		/// <summary>
		/// City draw options.
		/// </summary>
		[DescriptionAttribute("City draw options.")]
		public CityOptions CityOptions
		{
			get { return m_cityOptions; }
			set
			{
				SetCityOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Land draw options.
		/// </summary>
		[DescriptionAttribute("Land draw options.")]
		public RegionOptions LandOptions
		{
			get { return m_landOptions; }
			set
			{
				SetLandOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Lake draw options.
		/// </summary>
		[DescriptionAttribute("Lake draw options.")]
		public RegionOptions LakeOptions
		{
			get { return m_lakeOptions; }
			set
			{
				SetLakeOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// River options.
		/// </summary>
		[DescriptionAttribute("River options.")]
		public LineOptions RiverOptions
		{
			get { return m_riverOptions; }
			set
			{
				SetRiverOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Road options.
		/// </summary>
		[DescriptionAttribute("Road options.")]
		public LineOptions RoadOptions
		{
			get { return m_roadOptions; }
			set
			{
				SetRoadOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Other map type draw options.
		/// </summary>
		[DescriptionAttribute("Other map type draw options.")]
		public RegionOptions OtherOptions
		{
			get { return m_otherOptions; }
			set
			{
				SetOtherOptions(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Highlight map item when user interactive device over.
		/// </summary>
		[DescriptionAttribute("Highlight map item when user interactive device over.")]
		public Highlight Highlight
		{
			get { return m_mouseOverHighLight; }
			set
			{
				m_mouseOverHighLight = value;
				ChildPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Allow user interaction.
		/// </summary>
		[DescriptionAttribute("Allow user interaction.")]
		public bool AllowUserInteraction
		{
			get { return m_bMouseInteraction; }
			set
			{
				m_bMouseInteraction = value;
				// Turning interaction off also drops the hovered item, so it is no longer
				// highlighted.
				if(!m_bMouseInteraction) m_mouseOverMapItem = null;
				ChildPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Simple highlight map item color when user interactive device is over.
		/// </summary>
		[DescriptionAttribute("Simple highlight map item color when user interactive device is over.")]
		public System.Windows.Media.Color SimpleHighlightColor
		{
			get
			{
				return m_colorSimpleHighlight.ToPlatColor();
			}
			set
			{
				m_colorSimpleHighlight = value.ToColorRD();
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Show all labels, even if they overlap each other.
		/// </summary>

		[DescriptionAttribute("Show all labels, even if they overlap each other.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool OverlapLabels
		{
			get { return m_bOverlapLabels; }
			set { m_bOverlapLabels = value; ChildPropertyChanged(this, this, 16384u, ""); }
		}

		/// <summary>
		/// Map description.
		/// </summary>

		[DescriptionAttribute("Map description.")]
		public string Description
		{
			get { return m_header.m_strDescription; }
		}

		/// <summary>
		/// Index of Y axis related to map.
		/// </summary>
		[DescriptionAttribute("Index of Y axis related to map.")]
		public int YAxisIndex
		{
			get { return m_iYAxisIndex; }
			set
			{
				SetYAxisIndex(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Index of X axis related to map.
		/// </summary>
		[DescriptionAttribute("Index of X axis related to map.")]
		public int XAxisIndex
		{
			get { return m_iXAxisIndex; }
			set
			{
				SetXAxisIndex(value);
				ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.
		/// </summary>

		[DescriptionAttribute("Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.")]
		[System.ComponentModel.DefaultValue(-1)]
		public int RenderIntensitySeriesBeforeLayerIndex
		{
			get { return m_iRenderIntensitySeriesBeforeLayerIndex; }
			set
			{
				// The value is clamped to the range -1 .. layer count - 1. With 5 layers, 9
				// becomes 4 and -3 becomes -1. With no layers loaded, only the lower bound
				// applies.
				if(value < -1) value = -1;
				else if(m_aLayers != null && m_aLayers.Length <= value) value = m_aLayers.Length - 1;
				m_iRenderIntensitySeriesBeforeLayerIndex = value; m_bNeedsUpdate = true; ChildPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Layer index of item on which user interactive device is.
		/// </summary>

		[DescriptionAttribute("Layer index of item on which user interactive device is.")]
		[System.ComponentModel.DefaultValue(-1)]
		public int UserInteractiveDeviceOverMapItemLayer
		{
			get { return m_iMouseOverMapItemLayer; }
		}
		/// <summary> The view sets the layer index of the hovered item through this property (ViewXY.WheelAndHitTest SetCurrentValue). </summary>
		public static readonly System.Windows.DependencyProperty UserInteractiveDeviceOverMapItemLayerProperty =
			System.Windows.DependencyProperty.Register("UserInteractiveDeviceOverMapItemLayer", typeof(int), typeof(Map), new System.Windows.PropertyMetadata(-1, UserInteractiveDeviceOverMapItemLayerChanged));
		internal static void UserInteractiveDeviceOverMapItemLayerChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			((Map)d).m_iMouseOverMapItemLayer = (int)e.NewValue;
		}
		/// <summary>
		/// Map layers.
		/// </summary>
		[DescriptionAttribute("Map layers.")]
		[NotifyParentProperty(true)]
		public MapLayer[] Layers
		{
			get { return m_aLayers; }
		}

		#endregion
		#endregion
	}
}
