/*
 * Holds a geographic map inside an XY view, with longitude on the X axis and latitude on the Y
 * axis. Setting Type, FileName or Path resets the visible and content bounds to the whole globe;
 * when a parent view and both axes exist, sqrze then reads the compressed .mcmf file. ReadMap
 * checks the version, reads the header into naupn, inflates the body with Decompress, and builds
 * the layer array naupq through ReadLayers and ReadLayer. Shape-file imports are only validated
 * when called; they wait in m_listPendingImports and are applied after the next full load or the
 * next ChangeParentChartNode. Nearly every change raises naupz, and many also raise the chart's
 * lmtjv.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Threading;

namespace ElvaRo.WinForms.Charting.Maps
{
	/// <summary>
	/// Map container.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Map container.")]
	public class Map : ChartNode
	{
		/// <summary>
		/// With no owner, only Initialize runs, so natpu, natwa and natwb stay null until
		/// ChangeParentChartNode resolves them from the parent view's axis lists through
		/// m_iXAxisIndex and m_iYAxisIndex.
		/// </summary>
		public Map()
		{
			Initialize();
		}
		/// <summary>
		/// Map constructor.
		/// </summary>
		/// <param name="owner">Owner node.</param>
		/// <param name="axisX">X axis of the map.</param>
		/// <param name="axisY">Y axis of the map.</param>
		public Map(IChartNode owner, AxisX axisX, AxisY axisY) : base(owner)
		{
			// natwb and natwa are the Y and X axes that Fit, Center and sqsab read and write
			// directly; they are stored before the check below so that it can see them.
			this.natwb = axisY;
			this.natwa = axisX;
			this.natpu = this.m_Parent as ViewXY;
			// Every part of this condition must hold before mouse scaling on the axes is tied to
			// the view's aspect ratio; a map of type Off, a parent that is not a ViewXY, or a
			// missing axis leaves the axes as they are.
			if (this.natpu != null
				&& this.natpu.m_zoomPanOptions != null
				&& this.m_mapType != MapType.Off
				&& this.natwb != null
				&& this.natwa != null)
			{
				// Mouse scaling on either axis is allowed only while the view's aspect ratio is
				// Off; under any fixed ratio both axes get false.
				this.natwa.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				this.natwb.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
			}
			// Initialize runs after the axes are stored. The axes are set again later through
			// ChangeParentChartNode.
			this.Initialize();
		}
		private void Initialize()
		{
			// The order matters: naupn must exist before any readHeader call fills it, and
			// ReadMapHeaders runs after m_strPath is built because it scans that folder.
			this.naupn = new MapHeader();
			this.m_listBackground = new List<MapBackground>();
			// Each CreateDefault method disposes an existing options object before it makes a new
			// one, so Initialize can run on a node that already has options.
			this.CreateDefaultCityOptions();
			this.CreateDefaultLandOptions();
			this.CreateDefaultLakeOptions();
			this.CreateDefaultRiverOptions();
			this.CreateDefaultRoadOptions();
			this.CreateDefaultOtherOptions();
			string str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			// The default map folder is under the shared application data folder. The load code
			// appends a further "Map Files" part to it.
			// The version folder is this assembly's version; no configuration suffix is added.
			this.m_strPath = str + @"\LightningChart\" + typeof(Map).Assembly.GetName().Version + @"\" + @"Map Files\";
			// ReadMapHeaders returns null while m_mapType is Off, which is its field default, so
			// Names starts out null in a new instance. It lists .mcmf files found directly in
			// m_strPath, while sqrze loads from a "Map Files" subfolder of m_strPath.
			this.naupp = this.ReadMapHeaders();
			// nvkjk is a tile layer list kept apart from m_listTileLayers; Dispose disposes both
			// lists.
			this.nvkjk = new List<TileLayer>();
		}

		/// <summary>
		/// Draw style.
		/// </summary>
		[Description("Draw style.")]
		public enum DrawStyle
		{
			/// <summary>
			/// No drawing.
			/// </summary>
			Off = 0,
			/// <summary>
			/// Use options configured on Map object.
			/// </summary>
			Options = 1,
			/// <summary>
			/// Use individual drawing settings configured on MapItems.
			/// </summary>
			Individual = 2
		}

		/// <summary>
		/// Map type.
		/// </summary>
		[Description("Map type.")]
		public enum MapType
		{
			/// <summary>
			/// Map is off.
			/// </summary>
			Off = 0,

            #region Australia
            /// <summary>
			/// Map of Australia.
			/// </summary>
			AustraliaMid = 1,
            #endregion
            #region CanadaUSAStatesMid
            /// <summary>
			/// Map of Canada, USA and all states.
			/// </summary>
			CanadaUSAStatesMid = 2,
            #endregion
            #region Europe
            /// <summary>
			/// Map of europe.
			/// </summary>
			EuropeLow = 3,
			/// <summary>
			/// Map of europe content.
			/// </summary>
			EuropeMid = 4,
			/// <summary>
			/// Map of europe with countries.
			/// </summary>
			EuropeHigh = 5,
            #endregion

            /// <summary>
			/// Map with no compiled-in maps.
			/// </summary>
			Other = 6,
            #region USALakesRiversMid
            /// <summary>
			/// Map displaying USA content.
			/// </summary>
			USALakesRiversMid = 7,
            #endregion
            #region USALakesRiversHigh
            /// <summary>
			/// Map displaying USA with states, content.
			/// </summary>
			USALakesRiversHigh = 8,
            #endregion
            #region USAStatesLakesRiversMid
            /// <summary>
			/// Map displaying USA with states content.
			/// </summary>
			USAStatesLakesRiversMid = 9,
            #endregion
            #region USAStatesLakesRiversHigh
            /// <summary>
			/// Map displaying USA with states content.
			/// </summary>
			USAStatesLakesRiversHigh = 10,
            #endregion
            #region USAStatesLakesRiversRoadsMid
            /// <summary>
			/// Map displaying USA with states and roads content.
			/// </summary>
			USAStatesLakesRiversRoadsMid = 11,
            #endregion
            #region World
            /// <summary>
			/// Map of whole world.
			/// </summary>
			WorldLow = 12,
			/// <summary>
			/// Map of whole world.
			/// </summary>
			WorldMid = 13,
			/// <summary>
			/// Map of whole world with countries.
			/// </summary>
			WorldHigh = 14,
            #endregion
            #region Lakes, rivers
            /// <summary>
			/// Map of whole world, content displaying lakes and rivers.
			/// </summary>
			WorldLakesRiversLow = 15,
			/// <summary>
			/// Map of whole world, content displaying lakes and rivers.
			/// </summary>
			WorldLakesRiversMid = 16,
            #endregion
            #region North America
            /// <summary>
            /// Map of North America.
            /// </summary>
            NorthAmericaLow = 17,
            /// <summary>
            /// Map of North America.
            /// </summary>
            NorthAmericaMid = 18,
            /// <summary>
            /// Map of North America with countries.
            /// </summary>
            NorthAmericaHigh = 19
            #endregion

        }
		#region Default colors
		/// <summary>
		/// These static defaults feed the CreateDefault*Options methods. Because they are static,
		/// changing one affects every options object made afterwards by any Map, but not the
		/// options that already exist.
		/// </summary>
		static internal ColorRD ColorLandFill1 = ColorRD.White;
		static internal ColorRD ColorLandFill2 = ColorRD.Gray;

		static internal ColorRD ColorBorder = ColorRD.Black;
		static internal ColorRD ColorLakeFill1 = ColorRD.FromArgb(255, 0, 128, 255);
		static internal ColorRD ColorLakeFill2 = ColorRD.FromArgb(255, 0, 128, 192);
		/// <summary>
		/// ColorRiver takes the colour of ColorLakeFill2 with alpha set to 255, so rivers match the
		/// darker end of the lake gradient.
		/// </summary>
		static internal ColorRD ColorRiver = ColorRD.FromArgb(255, ColorLakeFill2);
		static internal ColorRD ColorRoad = ColorRD.Black;

		/// <summary>
		/// The other-region fill runs from ColorOthersRegion1 to ColorOthersRegion2, and
		/// ColorOthersRegion2 also colours the borders of those regions (see
		/// CreateDefaultOtherOptions).
		/// </summary>
		static internal ColorRD ColorOthersRegion1 = ColorRD.FromArgb(255, 255, 255);
		static internal ColorRD ColorOthersRegion2 = ColorRD.FromArgb(200, 200, 200);
		#endregion

		#region MapType
		/// <summary>
		/// strFN keeps the previous file name so that MapChanged can report both the old name and
		/// the new one after m_strFileName is overwritten below.
		/// </summary>
		private void SetMapType(MapType mapType)
		{
			string strFN = this.m_strFileName;
			this.m_mapType = mapType;

			// Both rectangles go back to the whole globe before any new content is read.
			// naupv..naupw by naupx..naupy is the content box (longitude -180..180, latitude
			// -90..90), and naupr..naups by naupt..naupu is the visible box.
			this.naupy = +90;
			this.naupx = -90;
			this.naupv = -180;
			this.naupw = +180;

			this.naupt = -90;
			this.naupu = +90;
			this.naupr = -180;
			this.naups = +180;

			// The file name becomes the enum name, so WorldHigh makes sqrze look for
			// WorldHigh.mcmf. Off yields the name "Off", but the block below is skipped for Off,
			// so no load is attempted.
			this.m_strFileName = this.m_mapType.ToString();

			this.natpu = this.m_Parent as ViewXY;
			if (this.natpu != null
				&& this.natpu.m_zoomPanOptions != null
				&& this.m_mapType != MapType.Off
				&& this.natwb != null
				&& this.natwa != null)
			{
				this.natwa.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				this.natwb.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);

				// sqrze(true) loads the layer content now. It returns early when this exact path
				// is already loaded, or when it is the path whose last load failed.
				this.sqrze(true);
			}
			// naupz is raised even when nothing was loaded, and the property-changed call uses the
			// same 1024u flag that Path, FileName and Center pass.
			this.naupz = true;
			this.ExecPropertyChanged(this, this, 1024u, "");

			// MapChanged fires only when handlers exist and the chart is valid. The old and new
			// names are not compared, so setting the same type again still reports a change.
			if (this.m_handlerMapChanged != null)
            {
                if (ChartExtensions.IsValid(this.m_Chart, false))
                {
                    MapChangedEventArgs map_changedEventArgs = new MapChangedEventArgs();
                    map_changedEventArgs.NewMapName = this.m_strFileName;
                    map_changedEventArgs.OldMapName = strFN;
                    _ = this.m_Chart.RaiseChartEvent(this.m_handlerMapChanged, new object[] { this, map_changedEventArgs });
                }
            }
        }

		// Sets the map type matching m_strFileName, or Other if none matches.
		private void UpdateMapTypeFromFileName()
		{
			// The match is exact and case-sensitive against the enum names, so "worldhigh" falls
			// through to Other. Off is never tested, so a file named Off.mcmf also becomes Other.
			if (MapType.AustraliaMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.AustraliaMid;
				return;
			}
			if (MapType.CanadaUSAStatesMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.CanadaUSAStatesMid;
				return;
			}
			if (MapType.EuropeLow.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.EuropeLow;
				return;
			}
			if (MapType.EuropeMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.EuropeMid;
				return;
			}
			if (MapType.EuropeHigh.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.EuropeHigh;
				return;
			}
			if (MapType.NorthAmericaLow.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.NorthAmericaLow;
				return;
			}
			if (MapType.NorthAmericaMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.NorthAmericaMid;
				return;
			}
			if (MapType.NorthAmericaHigh.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.NorthAmericaHigh;
				return;
			}
			if (MapType.USALakesRiversMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.USALakesRiversMid;
				return;
			}
			if (MapType.USALakesRiversHigh.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.USALakesRiversHigh;
				return;
			}
			if (MapType.USAStatesLakesRiversMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.USAStatesLakesRiversMid;
				return;
			}
			if (MapType.USAStatesLakesRiversHigh.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.USAStatesLakesRiversHigh;
				return;
			}
			if (MapType.USAStatesLakesRiversRoadsMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.USAStatesLakesRiversRoadsMid;
				return;
			}
			if (MapType.WorldLow.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.WorldLow;
				return;
			}
			if (MapType.WorldMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.WorldMid;
				return;
			}
			if (MapType.WorldHigh.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.WorldHigh;
				return;
			}
			if (MapType.WorldLakesRiversLow.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.WorldLakesRiversLow;
				return;
			}
			if (MapType.WorldLakesRiversMid.ToString() == this.m_strFileName)
			{
				this.m_mapType = MapType.WorldLakesRiversMid;
				return;
			}
			// 'Other' means for mapping algorithm that a customly loaded map is drawn.
			this.m_mapType = MapType.Other;
		}
		#endregion

		#region Standard Maps
		/// <summary>
		/// Only the bare name is kept: "maps\WorldMid.mcmf" becomes "WorldMid", so the folder part
		/// of the argument is dropped and sqrze always loads from m_strPath. A null argument leaves
		/// the name null, and sqrze then returns without loading.
		/// </summary>
		private void SetFileName(string fileName)
		{
			this.m_strFileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
			this.naupz = true;
			// The type is derived from the name: a built-in name selects its enum value and any
			// other name selects Other. Unlike SetMapType, this method raises no MapChanged; the
			// FileName setter does that.
			this.UpdateMapTypeFromFileName();

			this.naupy = +90;
			this.naupx = -90;
			this.naupv = -180;
			this.naupw = +180;

			this.naupt = -90;
			this.naupu = +90;
			this.naupr = -180;
			this.naups = +180;

			// As in SetMapType, the file is loaded only when the parent is a ViewXY with zoom
			// options and both axes are known. Otherwise only the name, the type and the reset
			// bounds change until a later call loads the file.
			this.natpu = this.m_Parent as ViewXY;
			if (this.natpu != null
				&& this.natpu.m_zoomPanOptions != null
				&& this.m_mapType != MapType.Off
				&& this.natwb != null
				&& this.natwa != null)
			{
				this.natwa.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
				this.natwb.m_bAllowMouseScaling = (this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);

				this.sqrze(true);
			}
		}
		#endregion

		#region CityOptions
		/// <summary>
		/// All six option setters follow one rule. Assigning the same object again does nothing.
		/// Any other value disposes the current options first, so callers must stop using the old
		/// object. A new object is re-parented to this map, and null is replaced by a freshly
		/// styled default set instead of being stored.
		/// </summary>
		private void SetCityOptions(CityOptions options)
		{
			if ((object)options == (object)this.m_cityOptions)
			{
				return;
			} // Same value
			if (this.m_cityOptions != null &&
				(object)this.m_cityOptions != (object)options)
			{
				this.m_cityOptions.Dispose();
			}
			this.m_cityOptions = options;
			if (this.m_cityOptions != null)
			{
				_ = this.m_cityOptions.ChangeParentChartNode(this);
			}
			else
            {
                this.CreateDefaultCityOptions();
            }
        }
		#endregion

		#region LandOptions
		/// <summary>
		/// Same replace, dispose and re-parent rule as SetCityOptions; null restores the default
		/// land look of a linear white-to-grey fill and a black border 1.8 wide.
		/// </summary>
		private void SetLandOptions(RegionOptions options)
		{
			if ((object)options == (object)this.m_landOptions)
			{
				return;
			} // Same value
			if (this.m_landOptions != null &&
				(object)this.m_landOptions != (object)options)
			{
				this.m_landOptions.Dispose();
			}
			this.m_landOptions = options;
			if (this.m_landOptions != null)
			{
				_ = this.m_landOptions.ChangeParentChartNode(this);
			}
			else
            {
                this.CreateDefaultLandOptions();
            }
        }
		#endregion

		#region LakeOptions
		/// <summary>
		/// Same rule as SetCityOptions; null restores the default lakes, a radial blue fill with
		/// the border line hidden.
		/// </summary>
		private void SetLakeOptions(RegionOptions options)
		{
			if ((object)options == (object)this.m_lakeOptions)
			{
				return;
			} // Same value
			if (this.m_lakeOptions != null &&
				(object)this.m_lakeOptions != (object)options)
			{
				this.m_lakeOptions.Dispose();
			}
			this.m_lakeOptions = options;
			if (this.m_lakeOptions != null)
			{
				_ = this.m_lakeOptions.ChangeParentChartNode(this);
			}
			else
            {
                this.CreateDefaultLakeOptions();
            }
        }
		#endregion

		#region RiverOptions
		/// <summary>
		/// Same rule as SetCityOptions; null restores antialiased river lines in ColorRiver.
		/// </summary>
		private void SetRiverOptions(LineOptions options)
		{
			if ((object)options == (object)this.m_riverOptions)
			{
				return;
			} // Same value
			if (this.m_riverOptions != null &&
				(object)this.m_riverOptions != (object)options)
			{
				this.m_riverOptions.Dispose();
			}
			this.m_riverOptions = options;
			if (this.m_riverOptions != null)
			{
				_ = this.m_riverOptions.ChangeParentChartNode(this);
			}
			else
			{
				this.CreateDefaultRiverOptions();
			}
		}
		#endregion

		#region RoadOptions
		/// <summary>
		/// Same rule as SetCityOptions; null restores black antialiased road lines whose labels get
		/// a white shadow.
		/// </summary>
		private void SetRoadOptions(LineOptions options)
		{
			if ((object)options == (object)this.m_roadOptions)
			{
				return;
			} // Same value
			if (this.m_roadOptions != null &&
				(object)this.m_roadOptions != (object)options)
			{
				this.m_roadOptions.Dispose();
			}
			this.m_roadOptions = options;
			if (this.m_roadOptions != null)
			{
				_ = this.m_roadOptions.ChangeParentChartNode(this);
			}
			else
			{
				this.CreateDefaultRoadOptions();
			}
		}
		#endregion

		#region OtherOptions
		/// <summary>
		/// Same rule as SetCityOptions; null restores the default white-to-grey radial fill for
		/// regions of other types.
		/// </summary>
		private void SetOtherOptions(RegionOptions options)
		{
			if ((object)options == (object)this.m_otherOptions)
			{
				return;
			} // Same value
			if (this.m_otherOptions != null &&
				(object)this.m_otherOptions != (object)options)
			{
				this.m_otherOptions.Dispose();
			}
			this.m_otherOptions = options;
			if (this.m_otherOptions != null)
			{
				_ = this.m_otherOptions.ChangeParentChartNode(this);
			}
			else
            {
                this.CreateDefaultOtherOptions();
            }
        }
		#endregion

		#region YAxisIndex
		/// <summary>
		/// An index out of range falls back to 0 instead of failing; for example, 3 with two Y axes
		/// selects axis 0. With no parent view or no Y axes the index is not stored at all, so
		/// YAxisIndex keeps its old value, while naupz is still raised.
		/// </summary>
		private void SetYAxisIndex(int index)
		{
			this.natpu = this.m_Parent as ViewXY;
			if (this.natpu != null && this.natpu.m_listYAxes != null && this.natpu.m_listYAxes.Count > 0)
			{
				if (index >= 0 && index < this.natpu.m_listYAxes.Count)
				{
					this.m_iYAxisIndex = index;
				}
				else
				{
					this.m_iYAxisIndex = 0;
				}
				this.natwb = this.natpu.m_listYAxes[this.m_iYAxisIndex];
			}
			this.naupz = true;
		}
		#endregion

		#region XAxisIndex
		/// <summary>
		/// Mirrors SetYAxisIndex for X: out-of-range values select axis 0, and with no X axes the
		/// stored index and natwa stay unchanged.
		/// </summary>
		private void SetXAxisIndex(int index)
		{
			this.natpu = this.m_Parent as ViewXY;
			if (this.natpu != null && this.natpu.m_listXAxes != null && this.natpu.m_listXAxes.Count > 0)
			{
				if (index >= 0 && index < this.natpu.m_listXAxes.Count)
				{
					this.m_iXAxisIndex = index;
				}
				else
				{
					this.m_iXAxisIndex = 0;
				}
				this.natwa = this.natpu.m_listXAxes[this.m_iXAxisIndex];
			}
			this.naupz = true;
		}
		#endregion

		/// <summary>
		/// naupo holds a renderer object handle, with -1 for none. sqrzw and Dispose release it
		/// through ChartExtensions.ReleaseRendererObject only when it is 0 or more, and
		/// OnDeserialized sets it back to -1.
		/// </summary>
		[NonSerialized]
		internal int naupo = -1;

		#region Variables
		internal RenderingOptimization m_drawOptimization = RenderingOptimization.CombinedLayers;
		/// <summary>
		/// With this default, ClearTileCacheFolder searches the temporary folder itself and all of
		/// its subfolders for .bin and .lcbin files.
		/// </summary>
		internal string m_strTileDiskCacheFolder = System.IO.Path.GetTempPath();
		// The HERE map server that CopyrightManager and HERECopyrightReader prefix their requests with.
		internal static string MapHttpRequestPrefix = "https://image.maps.hereapi.com";
        #region Optimization
        /// <summary>
        /// Rendering optimization.
        /// </summary>
        [Description("Rendering optimization.")]
		public RenderingOptimization Optimization
		{
			get
			{
				return this.m_drawOptimization;
			}
			set
			{
				// The 16384u flag used here is the same one that ExecPropertyChanged ORs in for
				// changes coming from layers, items and option objects.
				this.m_drawOptimization = value;
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}
		/// <summary>
		/// Rendering optimization.
		/// </summary>
		[Description("Rendering optimization.")]
		public enum RenderingOptimization
		{
			/// <summary>
			/// Draw all contents.
			/// </summary>
			None = 0,
			/// <summary>
			/// Combined layers for faster redraw, Mapitems under mouse are still dimmed.
			/// </summary>
			CombinedLayers = 1
		}
		/// <summary>
		/// Insert shifts every layer at or after the target index up by one; Replace overwrites the
		/// layer at that index.
		/// </summary>
		private enum ImportMode : int
		{
			Insert,
			Replace
		}
		/// <summary>
		/// Records a shape file that converted successfully but has not been turned into a layer
		/// yet. ProcessPendingImports converts it again and builds the layer, interactively when
		/// ConfigFile is null and from ConfigFile otherwise, then deletes ConfigFile when
		/// DeleteConfigFile is set.
		/// </summary>
		private struct PendingImport
		{
			public string ShapeFile;
			public string ConfigFile;
			public bool DeleteConfigFile;
			public int LayerIndex;
			public Map.ImportMode Mode;
		}
		#endregion

		#region TileLayers
		/// <summary>
		/// Map tile layers.
		/// </summary>
		[Description("Map tile layers.")]
		public List<TileLayer> TileLayers
		{
			get
			{
				return this.m_listTileLayers;
			}
			set
			{
				// Null becomes an empty list, so readers never see a null list. Each non-null tile
				// layer in the new list is re-parented to this map, and the notification passes
				// flag 0.
				this.m_listTileLayers = value;
				if (this.m_listTileLayers != null)
				{
					foreach (TileLayer tl in this.m_listTileLayers)
					{
						if (tl != null)
						{
							_ = tl.ChangeParentChartNode(this);
						}
					}
				}
				else
				{
					this.m_listTileLayers = new List<TileLayer>();
				}

				this.ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion

		/// <summary>
		/// Tile cache folder.
		/// </summary>
		[Description("Tile cache folder.")]
		public string TileCacheFolder
		{
			get
			{
				return this.m_strTileDiskCacheFolder;
			}
			set
			{
				// The folder is stored as given, with no check that it exists;
				// ClearTileCacheFolder skips folders that do not exist.
				this.m_strTileDiskCacheFolder = value;
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		internal Highlight m_mouseOverHighLight = ElvaRo.WinForms.Charting.Highlight.Simple;
		/// <summary>
		/// Highlight map item when user interactive device over.
		/// </summary>
		[Description("Highlight map item when user interactive device over.")]
		[DefaultValue(typeof(Highlight), "Simple")]
		public Highlight Highlight
		{
			get
			{
				return this.m_mouseOverHighLight;
			}
			set
			{
				// Only the stored mode and the notification change here; no highlight state is
				// cleared.
				this.m_mouseOverHighLight = value;
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		internal bool m_bMouseInteraction = true;
		/// <summary>
		/// Allow user interaction.
		/// </summary>
		[Description("Allow user interaction.")]
		[DefaultValue(true)]
		public bool AllowUserInteraction
		{
			get
			{
				return this.m_bMouseInteraction;
			}
			set
			{
				this.m_bMouseInteraction = value;
				// Turning interaction off drops the MapItem held in nvkjn, the same reference that
				// Dispose disposes.
				if (!this.m_bMouseInteraction)
				{
					this.nvkjn = null;
				}
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// The default simple highlight is lime at alpha 100. SimpleHighlightColor converts between
		/// System.Drawing.Color and ColorRD in both directions.
		/// </summary>
		internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(100, ColorRD.Lime);
		/// <summary>
		/// Simple highlight map item color when user interactive device is over.
		/// </summary>
		[Description("Simple highlight map item color when user interactive device is over.")]
		public Color SimpleHighlightColor
		{
			get
			{
				return ChartExtensions.ToColor(this.m_colorSimpleHighlight);
			}
			set
			{
				this.m_colorSimpleHighlight = ChartExtensions.ColorToRD(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		internal bool m_bOverlapLabels;
		/// <summary>
		/// Show all labels, even if they overlap each other.
		/// </summary>
		[Description("Show all labels, even if they overlap each other.")]
		[DefaultValue(false)]
		public bool OverlapLabels
		{
			get
			{
				return this.m_bOverlapLabels;
			}
			set
			{
				this.m_bOverlapLabels = value;
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		internal int m_iRenderIntensitySeriesBeforeLayerIndex = -1;
		/// <summary>
		/// Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.
		/// </summary>
		[Description("Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.")]
		[DefaultValue(-1)]
		public int RenderIntensitySeriesBeforeLayerIndex
		{
			get
			{
				return this.m_iRenderIntensitySeriesBeforeLayerIndex;
			}
			set
			{
				// The value is clamped instead of rejected. Anything below -1 becomes -1. With
				// layers loaded, an index at or past the count becomes the last index, so 7 with
				// five layers gives 4 and any value with zero layers gives -1. With no map loaded
				// the upper bound is not checked.
				if (value < -1)
				{
					value = -1;
				}
				else if (this.naupq != null && this.naupq.Length <= value)
				{
					value = this.naupq.Length - 1;
				}
				this.m_iRenderIntensitySeriesBeforeLayerIndex = value;
				this.naupz = true;

				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Starts at -1, and this class exposes it only as read-only.
		/// </summary>
		internal int m_iMouseOverMapItemLayer = -1;
		/// <summary>
		/// Layer index of item on which user interactive device is.
		/// </summary>
		[Description("Layer index of item on which user interactive device is.")]
		[DefaultValue(-1)]
		public int UserInteractiveDeviceOverMapItemLayer
		{
			get
			{
				return this.m_iMouseOverMapItemLayer;
			}
		}

		// Visible area of the map.
		[NonSerialized]
		internal double naupr = -180;
		/// <summary>
		/// naupr and naups bound the visible longitude, and naupt and naupu bound the visible
		/// latitude; UpdateVisibility and sqrzq compare items against this box.
		/// </summary>
		[NonSerialized]
		internal double naups = +180;
		[NonSerialized]
		internal double naupt = -90;
		[NonSerialized]
		internal double naupu = +90;

		// Bounding box of the map content.
		[NonSerialized]
		internal double naupv = -180;
		/// <summary>
		/// naupv and naupw are the content longitude minimum and maximum, and naupx and naupy the
		/// latitude minimum and maximum. ReadLayers overwrites them from the file, and imports only
		/// widen them.
		/// </summary>
		[NonSerialized]
		internal double naupw = +180;
		[NonSerialized]
		internal double naupx = -90;
		[NonSerialized]
		internal double naupy = +90;

		/// <summary>
		/// Map backgrounds.
		/// </summary>
		internal List<MapBackground> m_listBackground = new List<MapBackground>();
		/// <summary>
		/// The TileLayers setter never stores null here, and Dispose and ClearTileCacheFolder
		/// iterate this list directly.
		/// </summary>
		internal List<TileLayer> m_listTileLayers = new List<TileLayer>();

		/// <summary>
		/// The import methods add to this queue, which is created only in ChangeParentChartNode;
		/// the map must be attached before any import is requested.
		/// </summary>
		[NonSerialized]
		private List<Map.PendingImport> m_listPendingImports;
		[NonSerialized]
		internal ViewXY natpu;
		/// <summary>
		/// Header list of the .mcmf files in m_strPath, built by ReadMapHeaders; null when the type
		/// is Off, the folder is missing or empty, or reading fails.
		/// </summary>
		[NonSerialized]
		internal List<MapHeader> naupp;
		[NonSerialized]
		internal AxisY natwb;
		[NonSerialized]
		internal AxisX natwa;
		/// <summary>
		/// Set by Fit(xMin, yMin, xMax, yMax) whenever it returns without changing the axes, and
		/// cleared when it goes ahead.
		/// </summary>
		internal bool m_bChartHasFaultySize;
		/// <summary>
		/// Running item id; ReadLayers and the import methods reset it to 0 before each layer, so
		/// ids are unique only within one layer.
		/// </summary>
		private int m_iMapItemId;
		#endregion

		#region Properties
		/// <summary>
		/// Internal area name list.
		/// </summary>
		[Description("Internal area name list.")]
		public List<MapHeader> Names
		{
			get
			{
				// Can be null; see naupp.
				return this.naupp;
			}
		}

		/// <summary>
		/// Map backgrounds.
		/// </summary>
		[Description("Map backgrounds.")]
		public List<MapBackground> Backgrounds
		{
			get
			{
				return this.m_listBackground;
			}
			set
			{
				// Same handling as TileLayers: null becomes an empty list and each background is
				// re-parented, but the notification uses flag 16384u.
				this.m_listBackground = value;
				if (this.m_listBackground != null)
				{
					foreach (MapBackground mg in this.m_listBackground)
					{
						if (mg != null)
						{
							_ = mg.ChangeParentChartNode(this);
						}
					}
				}
				else
				{
					this.m_listBackground = new List<MapBackground>();
				}

				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// City options.
		/// </summary>
		[Description("City draw options.")]
		public CityOptions CityOptions
		{
			get
			{
				return this.m_cityOptions;
			}
			set
			{
				// SetCityOptions may dispose the previous options object, and the notification
				// fires even when the same object was assigned.
				this.SetCityOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Land options.
		/// </summary>
		[Description("Land draw options.")]
		public RegionOptions LandOptions
		{
			get
			{
				return this.m_landOptions;
			}
			set
			{
				this.SetLandOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Lake options.
		/// </summary>
		[Description("Lake draw options.")]
		public RegionOptions LakeOptions
		{
			get
			{
				return this.m_lakeOptions;
			}
			set
			{
				this.SetLakeOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// River options.
		/// </summary>
		[Description("River options.")]
		public LineOptions RiverOptions
		{
			get
			{
				return this.m_riverOptions;
			}
			set
			{
				this.SetRiverOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Road options.
		/// </summary>
		[Description("Road options.")]
		public LineOptions RoadOptions
		{
			get
			{
				return this.m_roadOptions;
			}
			set
			{
				this.SetRoadOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Map Type.
		/// </summary>
		[Description("Map type.")]
		[DefaultValue(typeof(MapType), "Off")]
		public MapType Type
		{
			get
			{
				return this.m_mapType;
			}
			set
			{
				// No notification is made here because SetMapType raises its own property change
				// and MapChanged.
				this.SetMapType(value);
			}
		}

		[NonSerialized]
		internal MapHeader naupn;
		/// <summary>
		/// Map description.
		/// </summary>
		[Description("Map description.")]
		public string Description
		{
			get
			{
				// The text comes from naupn, which readHeader fills during the last ReadMap or
				// import.
				return this.naupn.m_strDescription;
			}
		}

		/// <summary>
		/// Other map type draw options.
		/// </summary>
		[Description("Other map type draw options.")]
		public RegionOptions OtherOptions
		{
			get
			{
				return this.m_otherOptions;
			}
			set
			{
				this.SetOtherOptions(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Map layers.
		/// </summary>
		[Description("Map layers.")]
		[NotifyParentProperty(true)]
		public MapLayer[] Layers
		{
			get
			{
				// Null until a map loads; ClearMapData nulls it again, and Dispose leaves an empty
				// array.
				return this.naupq;
			}
		}

		/// <summary>
		/// Map folder.
		/// </summary>
		[Description("Map folder.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Path
		{
			get
			{
				return this.m_strPath;
			}
			set
			{
				this.m_strPath = value;
                // Trailing backslashes are stripped, so "maps\\" becomes "maps", because sqrze
                // appends its own separator before "Map Files". Forward slashes are kept.
                while (this.m_strPath != null && 0 < this.m_strPath.Length && this.m_strPath[this.m_strPath.Length - 1] == '\\')
                {
                    this.m_strPath = this.m_strPath.Substring(0, this.m_strPath.Length - 1);
                }

                this.naupz = true;
				// Only the header list is re-read here; the map itself is not reloaded. The next
				// sqrze builds a different full path, which no longer matches nvkjt, so it reads
				// the file again.
				this.RefreshMapList();

				this.ExecPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Map file name. Use with Path value to indicate map file.
		/// </summary>
		[Description("Map file name. Use with Path value to indicate map file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string FileName
		{
			get
			{
				return this.m_strFileName;
			}
			set
			{
				// The old name is captured before SetFileName overwrites it, so MapChanged can
				// report it.
				string strMapname = this.m_strFileName;
				this.SetFileName(value);
				this.ExecPropertyChanged(this, this, 1024u, "");

				if (this.m_handlerMapChanged != null)
				{
                    if (ChartExtensions.IsValid(this.m_Chart, false))
                    {
                        MapChangedEventArgs map_changedEventArgs = new MapChangedEventArgs();
                        map_changedEventArgs.NewMapName = this.m_strFileName;
                        map_changedEventArgs.OldMapName = strMapname;
                        _ = this.m_Chart.RaiseChartEvent(this.m_handlerMapChanged, new object[] { this, map_changedEventArgs });
                    }
                }
            }
		}
		#endregion

		#region Methods
        /// <summary>
        /// Clears a chache folder including sub folders.
        /// </summary>
        public void ClearTileCacheFolder()
        {
            // Each tile layer's own map folder is cleaned, so with several layers on this map the
            // same folder may be visited more than once; with no tile layers nothing is deleted.
            foreach (var item in m_listTileLayers)
            {
                string folder = item.m_map.m_strTileDiskCacheFolder;
                if (Directory.Exists(folder))
                    DeleteCacheFolder(folder);
            }
        }

		#region Fit
		/// <summary>
		/// Sets map X and Y axis min-max values so that the whole map will be displayed.
		/// </summary>
		public void Fit(MapItem mapItem)
		{
			// A null item is ignored; otherwise the item's longitude and latitude box is passed as
			// the X and Y range.
			if (mapItem == null)
			{
				return;
			}
			this.Fit(mapItem.m_dLonMin, mapItem.m_dLatMin, mapItem.m_dLonMax, mapItem.m_dLatMax);
		}

		/// <summary>
		/// Fit the map content.
		/// </summary>
		public void Fit()
		{
			// Delegates to the parent view's ZoomToFit; with no ViewXY parent the call does
			// nothing.
			this.natpu = this.m_Parent as ViewXY;
			if (this.natpu != null)
            {
                this.natpu.ZoomToFit();
            }
        }

		/// <summary>
		/// Sets map X and Y axis min-max values so that the whole map will be displayed.
		/// </summary>
		public void Fit(double xMin, double yMin, double xMax, double yMax)
		{
			this.natpu = this.m_Parent as ViewXY;
			// The fit is skipped while the parent view, chart or zoom options are missing, or
			// while lmtct is below 2. lmtct serves as the chart width in the calculation below,
			// and the skip is recorded in m_bChartHasFaultySize.
			if (this.natpu == null || this.m_Chart == null || this.natpu.m_zoomPanOptions == null || this.m_Chart.lmtct < 2)
			{
				this.m_bChartHasFaultySize = true;
				return;
			}
			else if (this.m_Chart.lmtct == 1000 && this.firstime)
			{
				this.firstime = false;
				this.m_bChartHasFaultySize = true;
				return;
			}
			this.m_bChartHasFaultySize = false;

			// first adjust view to preserve aspect ratio
			ViewAspectRatio aspectRatio = this.natpu.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			// With a fixed ratio the box is widened around its center to match the plot area, so
			// both axes keep the same scale.
			if (aspectRatio != ViewAspectRatio.Off)
			{
				double width = xMax - xMin;
				double height = yMax - yMin;

				double x = (xMax + xMin) / 2.0;
				double y = (yMax + yMin) / 2.0;

				// The plot area is the chart size minus the view margins; for an 800 by 500 chart
				// with 100 pixels of margin on each axis it is 700 by 400, a ratio of 1.75.
				double viewWidth = this.m_Chart.lmtct - this.natpu.m_iMarginLeft - this.natpu.m_iMarginRight;
				double viewHeight = this.m_Chart.lmtcs - this.natpu.m_iMarginTop - this.natpu.m_iMarginBottom;

				double viewAspectRatio = viewWidth / viewHeight;

				// Manual multiplies by the user's width-to-height factor, and AutoLatitude divides
				// by the cosine of the center latitude through sqrzc, so at 60 degrees a ratio of
				// 1.5 becomes 3.0.
				if (aspectRatio == ViewAspectRatio.Manual)
				{
					viewAspectRatio *= this.natpu.m_zoomPanOptions.m_aspectRatio.m_dManualAspectRatioWH;
				}
				else if (aspectRatio == ViewAspectRatio.AutoLatitude)
				{
					viewAspectRatio = Map.sqrzc(viewAspectRatio, y);
				}

				// Worked case with ratio 1.5, X -10..30 and Y 40..60: width = max(40, 20*1.5) = 40
				// and height = 40/1.5 ≈ 26.7, giving Y 36.7..63.3. Below 1, the width is kept and
				// the height follows it: ratio 0.5 and width 40 give height 80.
				if (viewAspectRatio < 1)
				{
					height = width / viewAspectRatio;
				}
				else
				{
					width = Math.Max(width, height * viewAspectRatio);
					height = width / viewAspectRatio;
				}
				// The new ranges are rebuilt around the original center, so the requested box
				// stays centered.
				xMax = x + width / 2.0;
				xMin = x - width / 2.0;
				yMax = y + height / 2.0;
				yMin = y - height / 2.0;
			}
			// The axis updates sit between m_Chart.ibigs() and ibigt(true), the same pair used
			// around every layer-array swap in this class.
			this.m_Chart.ibigs();
			this.natwa.SetRange(xMin, xMax);
			this.natwb.SetRange(yMin, yMax);
			this.nvkjh = true;
			this.m_Chart.ibigt(true);
		}
		/// <summary>
		/// Divides the ratio by cos(latitude), with latitude clamped to ±89 degrees so the divisor
		/// never reaches zero. For example, 1.5 at 60 degrees gives 3.0, and at 90 degrees the
		/// divisor is cos 89° ≈ 0.0175, giving about 86.
		/// </summary>
		internal static double sqrzc(double aspectRatio, double latitude)
		{
			if (89 < latitude)
			{
				aspectRatio /= Math.Cos(89 / 180.0 * Math.PI);
			}
			else if (latitude < -89)
			{
				aspectRatio /= Math.Cos(-89 / 180.0 * Math.PI);
			}
			else
			{
				aspectRatio /= Math.Cos(latitude / 180.0 * Math.PI);
			}
			return aspectRatio;
		}
        #endregion

        /// <summary>
        /// Center the map to a specific geographical position.
        /// </summary>
        /// <param name="longitude">Longitude to center to.</param>
        /// <param name="latitude">Latitude to center to.</param>
        public void Center(float longitude, float latitude)
        {
            // Both ranges move by the offset between their current center and the target, and
            // their spans stay the same. X -10..30 (center 10) centered on 20 gives deltaX = -10
            // and the range 0..40.
            double deltaX = (this.natwa.m_dMaximum + this.natwa.m_dMinimum) / 2 - longitude;
            double deltaY = (this.natwb.m_dMaximum + this.natwb.m_dMinimum) / 2 - latitude;
            this.natwa.m_dMaximum -= deltaX;
            this.natwa.m_dMinimum -= deltaX;
            this.natwb.m_dMaximum -= deltaY;
            this.natwb.m_dMinimum -= deltaY;
            // The axis limits are written directly rather than through SetRange, so this property
            // change is the only notification of the move.
            this.ExecPropertyChanged(this, this, 1024u, "");
        }

        /// <summary>
        /// Center the map to the specific <see cref="MapItem"/>.
        /// </summary>
        /// <param name="mapItem">The map item that you want the map to center to.</param>
        public void Center(MapItem mapItem)
        {
            // The target is the midpoint of the item's longitude and latitude box; the shift then
            // works as in Center(longitude, latitude).
            double deltaX = (this.natwa.m_dMaximum + this.natwa.m_dMinimum) / 2 - (mapItem.m_dLonMax + mapItem.m_dLonMin) / 2;
            double deltaY = (this.natwb.m_dMaximum + this.natwb.m_dMinimum) / 2 - (mapItem.m_dLatMax + mapItem.m_dLatMin) / 2;
            this.natwa.m_dMaximum -= deltaX;
            this.natwa.m_dMinimum -= deltaX;
            this.natwb.m_dMaximum -= deltaY;
            this.natwb.m_dMinimum -= deltaY;
            this.ExecPropertyChanged(this, this, 1024u, "");
        }

        /// <summary>
        /// Returns visible map items in a map suitable for drawing.
        /// </summary>
        public MapItem[][] GetVisibleMapItems()
        {
            // Returns null when no map is loaded. Otherwise there is one slot per layer, left null
            // when the layer is null or empty or has no item in view.
            if (this.naupq == null)
            {
                return null;
            }
            int layers = this.naupq.Length;
            var result = new MapItem[layers][];

            for (int i = 0; i < layers; i++)
            {
                if (this.naupq[i] != null)
                {
                    var items = this.naupq[i].m_aMapItems;
                    if (items != null && items.Length > 0)
                    {
                        int itemsCount = items.Length;
                        var list = new List<MapItem>(itemsCount);
                        for (int j = 0; j < itemsCount; j++)
                        {
                            // UpdateVisibility runs on every item, so this call also refreshes
                            // each item's m_bInView and m_bBecameVisible and may raise naupz.
                            if (this.UpdateVisibility(items[j]))
                            {
                                list.Add(items[j]);
                            }
                        }

                        if (list.Count > 0)
                        {
                            result[i] = list.ToArray();
                        }
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Refresh map names.
		/// </summary>
		public void RefreshMapList()
		{
			// Re-scans m_strPath with the current m_mapType; the result is null when the type is
			// Off.
			this.naupp = this.ReadMapHeaders();
		}

		public override string ToString()
		{
			return "";
		}

		#region LoadError
		/// <summary>
		/// The delegate to use for handlers that receive the LoadError event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the LoadError event.")]
		public delegate void LoadErrorEventHandler(object sender, LoadErrorEventArgs e);
		#endregion
		#endregion

		#region Layers
		[NonSerialized]
		internal bool naupz = false;
		// m_bZoomOut: the XY view's zoom-to-fit sets it (ViewXY.DrawDataAndDispose), the chart's map pass reads it (LightningChart.XYAndMapRendering).
		internal bool m_bZoomOut;
		#region Sorting
		/// <summary>
		/// Sorts cities by population from largest to smallest: it returns 1 when first is smaller,
		/// so a city of 500 sorts after one of 2000, and equal populations compare as 0.
		/// </summary>
		internal int sqrzd(City first, City second)
		{
			if (first.Population < second.Population)
			{
				return 1;
			}
			else if (second.Population < first.Population)
			{
				return -1;
			}
			return 0;
		}
		#endregion

		#region Load files
		#region Paths
		internal string m_strPath;
		internal string m_strFileName;
		#endregion
		/// <summary>
		/// Loads the current map file. With loadContent false only the header is read, and because
		/// ReadMap nulls naupq first the method then returns at the naupq check. With loadContent
		/// true, existing content is freed, the layers are read, and pending imports are applied.
		/// </summary>
		internal void sqrze(bool loadContent)
		{
			if (string.IsNullOrEmpty(this.m_strFileName))
			{
				return;
			}
			// For m_strPath "maps" and name WorldMid, the full path is "maps\Map
			// Files\WorldMid.mcmf".
			string strFileName = this.m_strPath + @"\Map Files\" + this.m_strFileName + ".mcmf";
			if (this.nvkjt == strFileName && this.naupq != null) { return; } // Already loaded.
			// nvkju holds the last path that failed; that same path is not tried again until a
			// later successful load clears nvkju.
			if (this.nvkju == strFileName) { return; }
			bool ownsStream = true;
			System.IO.Stream stream = null;
			try
			{
				// A stream in m_mapFileStreamForUwp takes the place of the file. It belongs to the
				// caller, so ownsStream goes false and finally leaves it open. It is rewound to 0
				// because an earlier load may have read it, and a stream that cannot be read ends
				// the call without any event.
				if (this.m_mapFileStreamForUwp != null)
				{
					ownsStream = false;
					if (this.m_mapFileStreamForUwp.CanRead)
					{
						this.m_mapFileStreamForUwp.Position = 0;
						stream = this.m_mapFileStreamForUwp;
					}
					else
					{
						return;
					}
				}
				else
                {
                    // FileShare.Read lets other readers open the file while it is loaded.
                    stream = System.IO.File.Open(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }

                if (stream != null)
				{
					if (loadContent)
                    {
                        // ClearMapData frees the item draw data and label references of the old
                        // content before ReadMap replaces naupq.
                        this.ClearMapData();
                    }

                    // ownsStream is passed as disposeReader because disposing a BinaryReader also
                    // closes the stream under it, which must not happen to a caller's stream.
                    this.ReadMap(stream, loadContent, ownsStream);
					// naupq is null after a header-only read or a refused version; the method then
					// returns without recording the path as loaded or as failed.
					if (this.naupq == null) { return; }
					if (loadContent)
					{
						// The full path and the caller stream it came from are remembered, so the
						// next call for the same name returns early.
						this.nvkjt = strFileName;
						this.m_cachedRefMapStreamForUwp = m_mapFileStreamForUwp;
					}
					this.nvkju = null;
					// Queued imports are applied only after a successful read, on top of the
					// freshly loaded layers.
					this.ProcessPendingImports();
				}
			}
			catch (Exception exc)
			{
				// Any exception, including a corrupt file throwing inside ReadMap, marks this path
				// as failed so that later calls skip it, and forgets the loaded path and stream.
				this.nvkju = strFileName;
				this.nvkjt = null;
				this.m_cachedRefMapStreamForUwp = null;

				string shortError, longError;
				// The first matching exception type picks the texts; any type not listed gets the
				// generic message, which includes exc.Message.
				if (exc is System.IO.DirectoryNotFoundException)
				{
					shortError = "Internal Error";
					longError = "Cannot load " + strFileName;
				}
				else if (exc is System.IO.DriveNotFoundException)
				{
					shortError = "Drive not found.";
					longError = "Cannot load " + strFileName;
				}
				else if (exc is System.IO.FileNotFoundException)
				{
					shortError = "File not found";
					longError = "Cannot load \"" + strFileName + "\".";
				}
				else if (exc is System.IO.FileLoadException)
				{
					shortError = "File load error";
					longError = "Cannot load \"" + strFileName + "\" The file is being used by another process.";
				}
				else if (exc is UnauthorizedAccessException)
				{
					shortError = "Internal Error";
					longError = "Cannot load \"" + strFileName + "\" Error description: " + exc.Message;
				}
				else
				{
					shortError = "Internal Error";
					longError = "Cannot load \"" + strFileName + "\" Error description: " + exc.Message + ".  Please contact Arction technical support.";
				}
				// LoadError is raised only when handlers exist and the chart is valid; otherwise
				// the failure is recorded in nvkju alone.
				if (this.m_handlerLoadError != null)
				{
					if (ChartExtensions.IsValid(this.m_Chart, false))
					{
						LoadErrorEventArgs args = new LoadErrorEventArgs();
						args.Description = longError;
						args.MapName = strFileName;
						args.ShortError = shortError;
						_ = this.m_Chart.RaiseChartEvent(this.m_handlerLoadError, new object[] { this, args });
					}
				}
			}
			finally
			{
				// Only a stream this method opened is disposed; a caller stream stays open.
				if (ownsStream)
				{
                    ChartExtensions.SafeDispose(stream);
                }
            }
		}
		#endregion

		#region Intensity series
		/// <summary>
		/// Internal.
		/// </summary>
		[NonSerialized]
		internal bool nvkjh = false;
		/// <summary>
		/// Dispose clears each list in nvkji.
		/// </summary>
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.PointFloat>[] nvkji = null;
		/// <summary>
		/// nvkjj is a city array: ClearMapData clears each city's value dictionary and nulls the
		/// array, sqrzz flags every city for an anchor update, and Dispose disposes them.
		/// </summary>
		[NonSerialized]
		internal City[] nvkjj = null;
		#endregion

		#region Tile layers
		[NonSerialized]
		internal List<TileLayer> nvkjk = null;
		#endregion

		#region Update
		[NonSerialized]
		internal bool nvkjl = false;
		[NonSerialized]
		internal bool nvkjm = false;
		[NonSerialized]
		internal MapItem nvkjn = null;
		[NonSerialized]
		internal MapLayer nvkjo = null;
		#endregion

		#region Highlight
		[NonSerialized]
		internal bool nvkjp = false;
		[NonSerialized]
		internal bool nvkjq = false;
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> nauql = null;
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> nauqm = null;
		/// <summary>
		/// nvkjt is the full path of the map whose content is loaded; sqrze compares against it to
		/// skip reloads.
		/// </summary>
		[NonSerialized]
		internal string nvkjt = null;
		/// <summary>
		/// nvkju is the full path of the last load that failed; sqrze skips that path.
		/// </summary>
		[NonSerialized]
		internal string nvkju = null;
		#endregion

        /// <summary>
        /// Records dispose in nvkjm and sets nvkjl. sqrzw runs at once only when dispose is true
        /// and nvkjl was not already set, so repeated calls do not free resources twice; otherwise
        /// only the flags are set here.
        /// </summary>
        internal void sqrzv(bool dispose = false)
        {
            this.nvkjm = dispose;
            if (!this.nvkjl && dispose)
            {
                this.sqrzw();
            }

            this.nvkjl = true;
            this.naupz = true;
        }

        /// <summary>
        /// Frees the rendering data while keeping the loaded layers: the renderer object in naupo,
        /// draw data of layers and tile layers, and the region option caches through rbivg. When
        /// nvkjm is set, each background's mask texture handle is also disposed and reset to -1.
        /// </summary>
        internal void sqrzw()
        {
            bool bDispose = this.nvkjm;
            if (0 <= this.naupo)
            {
                ChartExtensions.ReleaseRendererObject(this.m_Chart, ref this.naupo);
            }
            ChartExtensions.FreeAllDrawData(this.naupq);
            ChartExtensions.FreeAllDrawData(this.m_listTileLayers);
            if (this.m_landOptions != null)
            {
                this.m_landOptions.rbivg();
            }
            if (this.m_lakeOptions != null)
            {
                this.m_lakeOptions.rbivg();
            }
            if (this.m_otherOptions != null)
            {
                this.m_otherOptions.rbivg();
            }
            if (bDispose)
            {
                // The textures are disposed only when the chart's engine is a RenderingEngineBase;
                // otherwise the handles are just reset to -1.
                RenderingEngineBase re = this.m_Chart != null && this.m_Chart.m_rd is RenderingEngineBase ? (RenderingEngineBase)this.m_Chart.m_rd : null;
                foreach (MapBackground mb in this.m_listBackground)
                {
                    if (re != null)
                    {
                        re.DisposeTexture(mb.m_resourceHandleMask);
                    }

                    mb.m_resourceHandleMask = -1;
                }
            }

            // sqrzz flags every city for an anchor update, and naupz and lmtjv are raised after
            // all draw data is gone.
            this.sqrzz();

            this.naupz = true;
            if (this.m_Chart != null)
            {
                this.m_Chart.lmtjv = true;
            }
        }
        #endregion

        #region Remove map data
        /// <summary>
        /// Drops the loaded content: every item's cached geometry is freed and detached through
        /// sqrzy, the city value dictionaries are cleared, and label items in nauql and nauqm lose
        /// their object and title references. Clearing the background snapshot makes the next sqsad
        /// raise its change flags.
        /// </summary>
        private void ClearMapData()
		{
			if (this.naupq != null)
			{
				foreach (MapLayer layer in this.naupq)
				{
					if (layer != null && layer.m_aMapItems != null)
					{
						foreach (MapItem item in layer.m_aMapItems)
						{
							this.sqrzy(item);
						}
						layer.m_aMapItems = null;
					}
				}
				this.naupq = null;
			}

			if (this.nvkjj != null)
			{
				foreach (City c in this.nvkjj)
				{
					c.m_dictValues.Clear();
				}
				this.nvkjj = null;
			}
            if (this.nauql != null)
            {
                foreach (var item in this.nauql)
                {
                    item.m_objectRelated = null;
                    item.m_titleRelated = null;
                }
                this.nauql.Clear();
            }

            if (this.nauqm != null)
            {
                foreach (var item in this.nauqm)
                {
                    item.m_objectRelated = null;
                    item.m_titleRelated = null;
                }
                this.nauqm.Clear();
            }
            this.m_aBackgroundSnapshot = null;
		}

        /// <summary>
        /// Releases one item's cached geometry by its type. Regions lose their fill area, three
        /// draw-data buffers, triangle and border points, and value dictionary; lines lose naupi to
        /// naupl; cities lose their value dictionary. Each item is finally detached by passing null
        /// as its parent.
        /// </summary>
        internal void sqrzy(MapItem mapItem)
        {
            if (mapItem is Region)
            {
                Region region = mapItem as Region;
                if (region.m_fillArea != null)
                {
                    region.m_fillArea.Dispose();
                    region.m_fillArea = null;
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataArea);
                ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataAreaCombined);
                region.m_ddDrawDataBorders = null;
                region.m_ddDrawDataArea = null;
                region.m_ddDrawDataAreaCombined = null;
                region.m_aTrianglePoints = null;
                region.m_borderPoints = null;
                region.m_listADrawBorderCoords.Clear();
                region.m_dictValues.Clear();
            }
            else if (mapItem is Line)
            {
                (mapItem as Line).naupi = null;
                (mapItem as Line).naupj = null;
                (mapItem as Line).naupk = null;
                Line line = mapItem as Line;
                ElvaRo.RenderingEngine.DrawData.Dispose(line.naupl);
                line.naupl = null;
            }
            else if (mapItem is City)
            {
                (mapItem as City).m_dictValues.Clear();
            }
            mapItem.ChangeParentChartNode(null);
        }
        #endregion

        #region Load
        /// <summary>
        /// Sets m_bAnchorUpdate on every city in nvkjj; does nothing when no cities are held.
        /// </summary>
        internal void sqrzz()
        {
            if (this.nvkjj != null)
            {
                for (int i = this.nvkjj.Length, j = 0; j < i; j++)
                {
                    this.nvkjj[j].m_bAnchorUpdate = true;
                }
            }
        }
        #endregion

        // Called after deserialization.
        [OnDeserialized]
		public void OnDeserialized(StreamingContext context)
		{
			// Deserialization runs no constructor or field initializer, so the non-serialized
			// state is set up here: a blank header, no renderer object, whole-globe visible and
			// content boxes, and a fresh nvkjk. naupq stays null until the next load, and
			// m_listPendingImports is created by ChangeParentChartNode.
			this.naupn = new MapHeader();
			this.naupo = -1;
			this.naupr = -180;
			this.naups = +180;
			this.naupt = -90;
			this.naupu = +90;

			this.naupv = -180;
			this.naupw = +180;
			this.naupy = +90;
			this.naupx = -90;

			this.nvkjk = new List<TileLayer>();
			// ReadMapHeaders uses the deserialized m_mapType and m_strPath, so Names reflects the
			// saved settings.
			this.naupp = this.ReadMapHeaders();
		}

		/// <summary>
		/// Dispose, release all resources.
		/// </summary>
		/// <param name="disposing">True to release managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Managed cleanup runs ClearMapData first, then disposes cities, layers, the six
			// option objects, backgrounds, label items, both tile lists, and the held MapLayer and
			// MapItem. naupq ends as an empty array, not null.
			if (disposing)
			{
				this.ClearMapData();

				if (this.naupp != null)
				{
					this.naupp.Clear();
				}

				if (this.nvkji != null)
				{
					foreach (List<ElvaRo.RenderingDefinitions.PointFloat> hs in this.nvkji)
					{
						hs.Clear();
					}
				}

				if (this.nvkjj != null)
				{
					ChartExtensions.DisposeItems(this.nvkjj);
				}
				ChartExtensions.DisposeItems(this.naupq);
				this.naupq = new MapLayer[0];

				if (this.m_cityOptions != null)
				{
					this.m_cityOptions.Dispose();
				}
				if (this.m_landOptions != null)
				{
					this.m_landOptions.Dispose();
				}
				if (this.m_lakeOptions != null)
				{
					this.m_lakeOptions.Dispose();
				}
				if (this.m_riverOptions != null)
				{
					this.m_riverOptions.Dispose();
				}
				if (this.m_roadOptions != null)
				{
					this.m_roadOptions.Dispose();
				}
				if (this.m_otherOptions != null)
				{
					this.m_otherOptions.Dispose();
				}

				if (this.m_listBackground != null)
				{
					this.m_listBackground.DisposeAllAndClear();
				}
				this.m_aBackgroundSnapshot = null;

				if (this.m_listPendingImports != null)
				{
					this.m_listPendingImports.Clear();
				}

				if (this.nauql != null)
				{
					this.nauql.DisposeAllAndClear();
				}

				if (this.nauqm != null)
				{
					this.nauqm.DisposeAllAndClear();
				}

				// The TileLayers setter never stores null, so this list is disposed without a null
				// check.
				this.m_listTileLayers.DisposeAllAndClear();

				if (this.nvkjk != null)
				{
					this.nvkjk.DisposeAllAndClear();
				}

				if (this.nvkjo != null)
				{
					this.nvkjo.Dispose();
				}
				if (this.nvkjn != null)
				{
					this.nvkjn.Dispose();
				}

				// The renderer object can be released only through a chart, so without m_Chart the
				// handle is simply reset below.
				if (this.naupo >= 0 && this.m_Chart != null)
				{
					ChartExtensions.ReleaseRendererObject(this.m_Chart, ref this.naupo);
				}
			}
			#region Nullify
			// These references are nulled even when disposing is false, so after Dispose the
			// option properties and the axes read null.
			this.m_lakeOptions = null;
			this.m_landOptions = null;

			this.naupn = null;

			this.nvkjo = null;
			this.nvkjn = null;

			this.m_otherOptions = null;

			this.natpu = null;
			this.m_riverOptions = null;
			this.m_roadOptions = null;
			this.naupo = -1;
			this.natwa = null;
			this.natwb = null;
			#endregion
			base.Dispose(disposing);
		}
		#region Properties

		#region CityOptions
		internal CityOptions m_cityOptions = null;

		#endregion
		#region LandOptions
		internal RegionOptions m_landOptions = null;

		#endregion
		#region LakeOptions
		internal RegionOptions m_lakeOptions = null;

		#endregion
		#region RiverOptions
		internal LineOptions m_riverOptions = null;

		#endregion
		#region RoadOptions
		internal LineOptions m_roadOptions = null;

		#endregion
		#region OtherOptions
		internal RegionOptions m_otherOptions = null;

		#endregion
		#region YAxisIndex
		/// <summary>
		/// Index of Y axis related to this map.
		/// </summary>
		[Description("Index of Y axis related to map.")]
		[DefaultValue(0)]
		public int YAxisIndex
		{
			get
			{
				return this.m_iYAxisIndex;
			}
			set
			{
				this.SetYAxisIndex(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		#endregion
		#region XAxisIndex
		/// <summary>
		/// Index of X axis related to map.
		/// </summary>
		[Description("Index of X axis related to map.")]
		[DefaultValue(0)]
		public int XAxisIndex
		{
			get
			{
				return this.m_iXAxisIndex;
			}
			set
			{
				this.SetXAxisIndex(value);
				this.ExecPropertyChanged(this, this, 16384u, "");
			}
		}

		#endregion
		#endregion

		#region Variables
		internal MapType m_mapType = MapType.Off;    // Type of map

        /// <summary>
        /// Read by Fit so that the first call seeing lmtct at 1000 is skipped once.
        /// </summary>
        private bool firstime = true;

        /// <summary>
        /// nvkjv and nvkjw are the last X and Y drag steps; sqrzs sets them and sqrzu zeroes them.
        /// </summary>
        [NonSerialized]
		internal int nvkjv = 0;
		[NonSerialized]
		internal int nvkjw = 0;
		/// <summary>
		/// Number of sqrzs calls since sqrzt; 0 makes the next step measure from m_pointDragStart.
		/// </summary>
		[NonSerialized]
		private int m_iDragMoveCount = 0;
		[NonSerialized]
		private PointInt m_pointDragStart = new PointInt(0, 0);
		/// <summary>
		/// Point of the previous sqrzs call, updated on every call.
		/// </summary>
		[NonSerialized]
		private PointInt m_pointPreviousDrag;

		#region Background
		/// <summary>
		/// Background.
		/// </summary>
		[NonSerialized]
		private MapBackground[] m_aBackgroundSnapshot;
		#endregion

		#endregion


		internal int m_iYAxisIndex = 0;
		internal int m_iXAxisIndex = 0;
		/// <summary>
		/// Loaded layers in drawing order; after a load or insert each layer's m_iPriority equals
		/// its index.
		/// </summary>
		[NonSerialized]
		internal MapLayer[] naupq = null;

        #region Mouse over item
        /// <summary>
        /// Event handlers are non-serialized, so subscribers must attach again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
		private OverOnMapItemEventHandler m_handlerOverOnMapItem = null;
		/// <summary>
		/// Occurs when the user interactive device is moved over on the map item.
		/// </summary>
		[Description("Occurs when the user interactive device is moved over on the map item.")]
		public event OverOnMapItemEventHandler OverOnMapItem
		{
			add
			{
				// A compare-and-swap loop combines handlers without a lock: if another thread
				// replaced the delegate between the read and the exchange, CompareExchange returns
				// that newer value and the loop tries again with it.
				var handler = this.m_handlerOverOnMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (OverOnMapItemEventHandler)Delegate.Combine(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerOverOnMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
			remove
			{
				// Removal uses the same retry loop with Delegate.Remove.
				var handler = this.m_handlerOverOnMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (OverOnMapItemEventHandler)Delegate.Remove(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerOverOnMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The delegate to use for handlers that receive the OverOnMapItem event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OverOnMapItem event.")]
		public delegate void OverOnMapItemEventHandler(object sender, MapItemActionEventArgs e);
		[NonSerialized]
		private OverOffMapItemEventHandler m_handlerOverOffMapItem = null;
		/// <summary>
		/// Occurs when the user interactive device is moved out over the map item.
		/// </summary>
		[Description("Occurs when the user interactive device is moved out over the map item.")]
		public event OverOffMapItemEventHandler OverOffMapItem
		{
			add
			{
				// Same lock-free add and remove pattern as OverOnMapItem.
				var handler = this.m_handlerOverOffMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (OverOffMapItemEventHandler)Delegate.Combine(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerOverOffMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
			remove
			{
				var handler = this.m_handlerOverOffMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (OverOffMapItemEventHandler)Delegate.Remove(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerOverOffMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The delegate to use for handlers that receive the OverOffMapItem event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OverOffMapItem event.")]
		public delegate void OverOffMapItemEventHandler(object sender, MapItemActionEventArgs e);
		#endregion
		#region ButtonDownOnMapItem
		[NonSerialized]
		private ButtonDownOnMapItemEventHandler m_handlerButtonDownOnMapItem = null;
		/// <summary>
		/// Occurs when a button is pressed down while the user interactive device is on the map item.
		/// </summary>
		[Description("Occurs when a button is pressed down while the user interactive device is on the map item.")]
		public event ButtonDownOnMapItemEventHandler ButtonDownOnMapItem
		{
			add
			{
				// Same lock-free pattern as OverOnMapItem; the event is raised by sqrzb.
				var handler = this.m_handlerButtonDownOnMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (ButtonDownOnMapItemEventHandler)Delegate.Combine(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerButtonDownOnMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
			remove
			{
				var handler = this.m_handlerButtonDownOnMapItem;
				while (true)
				{
					var safeHandler = handler;
					var handler2 = (ButtonDownOnMapItemEventHandler)Delegate.Remove(safeHandler, value);
					handler = Interlocked.CompareExchange(ref this.m_handlerButtonDownOnMapItem, handler2, safeHandler);
					if (handler == (object)safeHandler)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The delegate to use for handlers that receive the ButtonDownOnMapItem event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the ButtonDownOnMapItem event.")]
		public delegate void ButtonDownOnMapItemEventHandler(object sender, MapItemActionEventArgs e);
        #endregion
        #region MapChanged
        [NonSerialized]
        private MapChangedEventHandler m_handlerMapChanged = null;

        /// <summary>
        /// Occurs when the map changes.
        /// </summary>
        [Description("Occurs when the map changes.")]
        public event MapChangedEventHandler MapChanged
        {
            add
            {
                // Raised by SetMapType and by the FileName setter, with the old and new file
                // names.
                var handler = this.m_handlerMapChanged;
                while (true)
                {
                    var safeHandler = handler;
                    var handler2 = (MapChangedEventHandler)Delegate.Combine(safeHandler, value);
                    handler = Interlocked.CompareExchange(ref this.m_handlerMapChanged, handler2, safeHandler);
                    if (handler == (object)safeHandler)
                    {
                        break;
                    }
                }
            }
            remove
            {
                var handler = this.m_handlerMapChanged;
                while (true)
                {
                    var safeHandler = handler;
                    var handler2 = (MapChangedEventHandler)Delegate.Remove(safeHandler, value);
                    handler = Interlocked.CompareExchange(ref this.m_handlerMapChanged, handler2, safeHandler);
                    if (handler == (object)safeHandler)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the MapChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MapChanged event.")]
        public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);
        #endregion
        #region LoadError
        [NonSerialized]
        private LoadErrorEventHandler m_handlerLoadError = null;

        /// <summary>
        /// Occurs when a map loading error occurs.
        /// </summary>
        [Description("Occurs when a map loading error occurs.")]
        public event LoadErrorEventHandler LoadError
        {
            add
            {
                // Raised from sqrze's catch block with a short and a long error text.
                var handler = this.m_handlerLoadError;
                while (true)
                {
                    var safeHandler = handler;
                    var handler2 = (LoadErrorEventHandler)Delegate.Combine(safeHandler, value);
                    handler = Interlocked.CompareExchange(ref this.m_handlerLoadError, handler2, safeHandler);
                    if (handler == (object)safeHandler)
                    {
                        break;
                    }
                }
            }
            remove
            {
                var handler = this.m_handlerLoadError;
                while (true)
                {
                    var safeHandler = handler;
                    var handler2 = (LoadErrorEventHandler)Delegate.Remove(safeHandler, value);
                    handler = Interlocked.CompareExchange(ref this.m_handlerLoadError, handler2, safeHandler);
                    if (handler == (object)safeHandler)
                    {
                        break;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Any existing options object is disposed before it is replaced, so nothing else may still
        /// refer to the old one.
        /// </summary>
        void CreateDefaultCityOptions()
        {
            if (this.m_cityOptions != null)
            {
                this.m_cityOptions.Dispose();
            }
            this.m_cityOptions = new CityOptions(this);
        }

        /// <summary>
        /// Default land: linear fill from ColorLandFill1 to ColorLandFill2, a border in ColorBorder
        /// 1.8 wide with normal antialiasing, and a default font. The font reference is disposed
        /// before it is rebuilt from the new font.
        /// </summary>
        void CreateDefaultLandOptions()
        {
            if (this.m_landOptions != null)
            {
                this.m_landOptions.Dispose();
            }
            this.m_landOptions = new RegionOptions(this);
            this.m_landOptions.m_fill.m_enumGradientFillType = GradientFill.Linear;
            ChartTools.AssignColor(ref this.m_landOptions.m_fill.m_color, Map.ColorLandFill1, ref this.m_landOptions.m_fill.m_colorUI);
            ChartTools.AssignColor(ref this.m_landOptions.m_fill.m_colorGradient, Map.ColorLandFill2, ref this.m_landOptions.m_fill.m_colorGradientUI);
            if (this.m_landOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                this.m_landOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            this.m_landOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
            this.m_landOptions.m_itemNameTextStyle.m_fontRef = ChartExtensions.ToFont(this.m_landOptions.m_itemNameTextStyle.m_font, this.m_landOptions.m_itemNameTextStyle);
            ChartTools.AssignColor(ref this.m_landOptions.m_lineStyle.natja, Map.ColorBorder, ref this.m_landOptions.m_lineStyle.m_colorUI);
            this.m_landOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            this.m_landOptions.m_lineStyle.m_dWidth = 1.8;
        }

        /// <summary>
        /// Default lakes: radial fill from ColorLakeFill1 to ColorLakeFill2. The border line is
        /// hidden but still coloured ColorLakeFill2, so turning it on shows the darker lake colour.
        /// </summary>
        void CreateDefaultLakeOptions()
        {
            if (this.m_lakeOptions != null)
            {
                this.m_lakeOptions.Dispose();
            }
            this.m_lakeOptions = new RegionOptions(this);
            this.m_lakeOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.AssignColor(ref this.m_lakeOptions.m_fill.m_color, Map.ColorLakeFill1, ref this.m_lakeOptions.m_fill.m_colorUI);
            ChartTools.AssignColor(ref this.m_lakeOptions.m_fill.m_colorGradient, Map.ColorLakeFill2, ref this.m_lakeOptions.m_fill.m_colorGradientUI);
            if (this.m_lakeOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                this.m_lakeOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            this.m_lakeOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
            this.m_lakeOptions.m_itemNameTextStyle.m_fontRef = ChartExtensions.ToFont(this.m_lakeOptions.m_itemNameTextStyle.m_font, this.m_lakeOptions.m_itemNameTextStyle);
            this.m_lakeOptions.m_bShowLine = false;
            ChartTools.AssignColor(ref this.m_lakeOptions.m_lineStyle.natja, Map.ColorLakeFill2, ref this.m_lakeOptions.m_lineStyle.m_colorUI);
        }

        /// <summary>
        /// Default rivers: ColorRiver with normal antialiasing and a default label font.
        /// </summary>
        void CreateDefaultRiverOptions()
        {
            #region RiverOptions
            if (this.m_riverOptions != null)
            {
                this.m_riverOptions.Dispose();
            }
            this.m_riverOptions = new LineOptions(this);
            ChartTools.AssignColor(ref this.m_riverOptions.m_lineStyle.natja, Map.ColorRiver, ref this.m_riverOptions.m_lineStyle.m_colorUI);
            this.m_riverOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            #endregion

            if (this.m_riverOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                this.m_riverOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            this.m_riverOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
            this.m_riverOptions.m_itemNameTextStyle.m_fontRef = ChartExtensions.ToFont(this.m_riverOptions.m_itemNameTextStyle.m_font, this.m_riverOptions.m_itemNameTextStyle);
        }

        /// <summary>
        /// Default roads: black antialiased lines. Labels get a faint white shadow at alpha 60 and
        /// a white contrast colour at alpha 200.
        /// </summary>
        void CreateDefaultRoadOptions()
        {
            #region RoadOptions
            if (this.m_roadOptions != null)
            {
                this.m_roadOptions.Dispose();
            }
            this.m_roadOptions = new LineOptions(this);
            ChartTools.AssignColor(ref this.m_roadOptions.m_lineStyle.natja, Map.ColorRoad, ref this.m_roadOptions.m_lineStyle.m_colorUI);
            this.m_roadOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            #endregion
            if (this.m_roadOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                this.m_roadOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            this.m_roadOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
            this.m_roadOptions.m_itemNameTextStyle.m_fontRef = ChartExtensions.ToFont(this.m_roadOptions.m_itemNameTextStyle.m_font, this.m_roadOptions.m_itemNameTextStyle);
            ChartTools.AssignColor(
                ref this.m_roadOptions.m_itemNameTextStyle.m_shadow.m_color,
                ColorRD.FromArgb(60, 255, 255, 255),
                ref this.m_roadOptions.m_itemNameTextStyle.m_shadow.m_colorUI);
            ChartTools.AssignColor(
                ref this.m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColor,
                ColorRD.FromArgb(200, 255, 255, 255),
                ref this.m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColorUI);
        }

        /// <summary>
        /// Default other regions: radial fill and border colours from ColorOthersRegion1 and
        /// ColorOthersRegion2, with a default label font.
        /// </summary>
        void CreateDefaultOtherOptions()
        {
            if (this.m_otherOptions != null)
            {
                this.m_otherOptions.Dispose();
            }
            this.m_otherOptions = new RegionOptions(this);
            if (this.m_otherOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                this.m_otherOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            this.m_otherOptions.m_itemNameTextStyle.m_font = DefaultFonts.Create(FontUsage.Default);
            this.m_otherOptions.m_itemNameTextStyle.m_fontRef = ChartExtensions.ToFont(this.m_otherOptions.m_itemNameTextStyle.m_font, this.m_otherOptions.m_itemNameTextStyle);
            this.m_otherOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.AssignColor(ref this.m_otherOptions.m_fill.m_color, Map.ColorOthersRegion1, ref this.m_otherOptions.m_fill.m_colorUI);
            ChartTools.AssignColor(ref this.m_otherOptions.m_fill.m_colorGradient, Map.ColorOthersRegion2, ref this.m_otherOptions.m_fill.m_colorGradientUI);
            ChartTools.AssignColor(ref this.m_otherOptions.m_lineStyle.natja, Map.ColorOthersRegion2, ref this.m_otherOptions.m_lineStyle.m_colorUI);
        }

        #region Internal
        #region Events
        /// <summary>
        /// Raises OverOnMapItem with the layer index and the item; does nothing when no handler is
        /// attached or the chart is not valid. natpu is refreshed from m_Parent first, as in the
        /// two raisers below.
        /// </summary>
        internal void sqryz(MapItem mapItem, int layer)
        {
            this.natpu = this.m_Parent as ViewXY;
            if (this.m_handlerOverOnMapItem != null && ChartExtensions.IsValid(this.m_Chart, false))
            {
                MapItemActionEventArgs a = new MapItemActionEventArgs();
                a.Layer = layer;
                a.MapItem = mapItem;
                _ = this.m_Chart.RaiseChartEvent(this.m_handlerOverOnMapItem, new object[] { this, a });
            }
        }

        /// <summary>
        /// Raises OverOffMapItem under the same conditions as sqryz.
        /// </summary>
        internal void sqrza(MapItem mapItem, int layer)
        {
            this.natpu = this.m_Parent as ViewXY;
            if (this.m_handlerOverOffMapItem != null && ChartExtensions.IsValid(this.m_Chart, false))
            {
                MapItemActionEventArgs a = new MapItemActionEventArgs();
                a.Layer = layer;
                a.MapItem = mapItem;
                _ = this.m_Chart.RaiseChartEvent(this.m_handlerOverOffMapItem, new object[] { this, a });
            }
        }

        /// <summary>
        /// Raises ButtonDownOnMapItem under the same conditions as sqryz.
        /// </summary>
        internal void sqrzb(MapItem mapItem, int layer)
        {
            this.natpu = this.m_Parent as ViewXY;
            if (this.m_handlerButtonDownOnMapItem != null && ChartExtensions.IsValid(this.m_Chart, false))
            {
                MapItemActionEventArgs a = new MapItemActionEventArgs();
                a.Layer = layer;
                a.MapItem = mapItem;
                _ = this.m_Chart.RaiseChartEvent(this.m_handlerButtonDownOnMapItem, new object[] { this, a });
            }
        }
        #endregion

        #region Load
        #region Import
        #region UWP
        /// <summary>
        /// When set, sqrze reads the map from this stream instead of the file; this class never
        /// disposes it. The second field keeps the stream the current content was loaded from.
        /// </summary>
        private Stream m_mapFileStreamForUwp = null;
        private Stream m_cachedRefMapStreamForUwp = null;
        #endregion
        /// <summary>
        /// Applies imports in queue order, so inserting A at 1 and then B at 1 leaves B at 1 and A
        /// at 2. The conversion results are discarded and a failure does not stop the queue; errors
        /// while deleting a config file are swallowed. The queue is emptied at the end.
        /// </summary>
        private void ProcessPendingImports()
        {
            if (this.m_listPendingImports == null)
            {
                return;
            }
            for (int i = this.m_listPendingImports.Count, j = 0; j < i; j++)
            {
                Map.PendingImport import = this.m_listPendingImports[j];
                if (import.Mode == ImportMode.Insert)
                {
                    this.InsertImportedLayer(import);
                }
                else
                {
                    this.ReplaceImportedLayer(import);
                }
                try
                {
                    if (import.DeleteConfigFile)
                    {
                        ChartTools.TryDelete(import.ConfigFile);
                    }
                }
                catch (Exception)
                {
                }
            }
            this.m_listPendingImports.Clear();
        }

        /// <summary>
        /// Imports a new layer, converting a compatible ShapeFile to LC binary format to be drawn by mapping algorithm.
        /// </summary>
        /// <param name="shpFilename">Shape file.</param>
        /// <param name="targetLayerIndex">Target layer index to import to.</param>
        /// <returns>Returns a <see cref="MapConverter.ConversionResult"/>.</returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex)
        {
            // A target index from 0 to the current layer count is accepted; with three layers, 3
            // appends after the last one. A missing shape file empties the existing layer at that
            // index.
            if (this.naupq == null) { this.naupq = new MapLayer[0]; }
            if (targetLayerIndex < 0 || this.naupq.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            // The conversion here only checks that the shape file yields output, and the stream is
            // then dropped; InsertImportedLayer converts again when the queue is processed.
            MapConverter mapConverter = new MapConverter(true);
            MapConverter.ConversionResult result = mapConverter.ConvertWithUserInterface(shpFilename, targetLayerIndex);

            if (result != MapConverter.ConversionResult.OK)
                return result;

            FileStream streamOut = mapConverter.GetConvertedMap();
            if (streamOut.Length < 1)
            {
                streamOut.Dispose();
                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            streamOut.Dispose();

            PendingImport item;
            item.Mode = ImportMode.Insert;
            item.ShapeFile = shpFilename;
            item.LayerIndex = targetLayerIndex;
            item.ConfigFile = mapConverter.mConfigFile;
            // The config file produced by the interactive conversion is recorded, and mCleanFile
            // decides whether ProcessPendingImports deletes it afterwards.
            item.DeleteConfigFile = mapConverter.mCleanFile;
            this.m_listPendingImports.Add(item);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Imports a new layer, converting a compatible ShapeFile to LC binary format to be drawn by mapping algorithm.
        /// </summary>
        /// <param name="shpFilename">Shape file.</param>
        /// <param name="targetLayerIndex">Target layer index to import to.</param>
        /// <param name="configFile">Shape file configuration .mcmfc file.</param>
        /// <returns>Returns a <see cref="MapConverter.ConversionResult"/>.</returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // With a supplied config file, a missing shape or config file empties the target
            // layer, while an empty conversion returns SHPFileEmpty and leaves the layer as it is.
            // The caller's config file is never deleted.
            if (this.naupq == null) { this.naupq = new MapLayer[0]; }
            if (targetLayerIndex < 0 || this.naupq.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            if (!File.Exists(configFile))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter mapConverter = new MapConverter(true);
            mapConverter.UseConfiguration(shpFilename, configFile);
            // The using block disposes the converted stream on both the empty and the non-empty
            // path.
            using (FileStream streamOut = mapConverter.GetConvertedMap())
            {
                if (streamOut.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }
            }

            PendingImport item = new PendingImport();
            item.Mode = ImportMode.Insert;
            item.ShapeFile = shpFilename;
            item.LayerIndex = targetLayerIndex;
            item.ConfigFile = configFile;
            item.DeleteConfigFile = false;
            this.m_listPendingImports.Add(item);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Imports a layer replacing an existing layer, converting a compatible ShapeFile to LC binary format to be drawn by mapping algorithm, using a config file.
        /// </summary>
        /// <param name="shpFilename">Shape file.</param>
        /// <param name="targetLayerIndex">Target layer index to import to.</param>
        /// <param name="configFile">Shape file configuration .mcmfc file.</param>
        /// <returns>Returns a <see cref="MapConverter.ConversionResult"/>.</returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // Replace mode: on success the target layer is overwritten when the queue is
            // processed. A missing shape or config file, or an empty conversion, empties that
            // layer at once.
            if (targetLayerIndex < 0 || this.naupq.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            if (!File.Exists(configFile))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter mapConverter = new MapConverter(true);
            mapConverter.UseConfiguration(shpFilename, configFile);
            FileStream streamOut = mapConverter.GetConvertedMap();
            if (streamOut.Length < 1)
            {
                streamOut.Dispose();
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            streamOut.Dispose();

            PendingImport item = new PendingImport();
            item.Mode = ImportMode.Replace;
            item.ShapeFile = shpFilename;
            item.LayerIndex = targetLayerIndex;
            item.ConfigFile = configFile;
            item.DeleteConfigFile = false;
            this.m_listPendingImports.Add(item);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Imports a layer replacing an existing layer, converting a compatible ShapeFile to LC binary format to be drawn by mapping algorithm.
        /// </summary>
        /// <param name="shpFilename">Shape file.</param>
        /// <param name="targetLayerIndex">Target layer index to import to.</param>
        /// <returns>Returns a <see cref="MapConverter.ConversionResult"/>.</returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex)
        {
            // The interactive version of replace: a failed conversion returns its result and
            // leaves the layer alone, while an empty result nulls the layer under the same ibigs
            // and ibigt bracket that ClearLayer uses.
            if (targetLayerIndex < 0 || this.naupq.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                this.ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            MapConverter mapConverter = new MapConverter(true);
            MapConverter.ConversionResult result = mapConverter.ConvertWithUserInterface(shpFilename, targetLayerIndex);
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            FileStream streamOut = mapConverter.GetConvertedMap();
            if (streamOut.Length < 1)
            {
                streamOut.Dispose();
                if (ChartExtensions.IsValid(this.m_Chart, false))
                {
                    this.m_Chart.ibigs();
                    this.naupq[targetLayerIndex] = null;
                    this.m_Chart.lmtjv = true;
                    this.m_Chart.ibigt(true);
                }
                else
                {
                    this.naupq[targetLayerIndex] = null;
                }
                return MapConverter.ConversionResult.SHPFileEmpty;
            }
            streamOut.Dispose();

            PendingImport item;
            item.Mode = ImportMode.Replace;
            item.ShapeFile = shpFilename;
            item.LayerIndex = targetLayerIndex;
            item.ConfigFile = mapConverter.mConfigFile;
            item.DeleteConfigFile = mapConverter.mCleanFile;
            this.m_listPendingImports.Add(item);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// The slot is set to null instead of being removed, so the layers after it keep their
        /// indexes. With a valid chart the change is bracketed by ibigs and ibigt, and lmtjv is
        /// raised.
        /// </summary>
        private void ClearLayer(int layerIndex)
        {
            if (ChartExtensions.IsValid(this.m_Chart, false))
            {
                this.m_Chart.ibigs();
                this.naupq[layerIndex] = null;
                this.m_Chart.lmtjv = true;
                this.m_Chart.ibigt(true);
            }
            else
            {
                this.naupq[layerIndex] = null;
            }
        }

        /// <summary>
        /// Converts the shape file again, refuses any version above 1, and reads the header into
        /// naupn, so Description then shows the imported file's text. It then inflates the body,
        /// widens the content box, reads exactly one layer, and splices it in at the target index.
        /// </summary>
        private MapConverter.ConversionResult InsertImportedLayer(PendingImport import)
        {
            int targetLayerIndex = import.LayerIndex;
            string shpFilename = import.ShapeFile;
            string configFile = import.ConfigFile;

            MapConverter mapConverter = new MapConverter(true);
            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
            if (configFile == null)
            {
                result = mapConverter.ConvertWithUserInterface(shpFilename, targetLayerIndex);
            }
            else
            {
                mapConverter.ConvertFromFile(shpFilename, configFile);
                result = mapConverter.mFinalResult;
            }
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            // Decompress is called with disposeReader true, so it closes this reader and the
            // converted stream under it.
            BinaryReader fileInPreview = new BinaryReader(mapConverter.GetConvertedMap());
            int nVersion = fileInPreview.ReadInt32();
            if (1 < nVersion)
            {
                fileInPreview.Dispose();
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            this.naupn.readHeader(fileInPreview); // Read descriptions.
            using (MemoryStream steam = new MemoryStream(this.Decompress(fileInPreview, true)))
            {
                // ScaleLineWidths is not called for imports, so an imported river or road layer
                // keeps the widths stored in its file.
                Dictionary<MapLayer.LayerType, float> dictRoadRiverWidth = new Dictionary<MapLayer.LayerType, float>();
                BinaryReader fileIn = new BinaryReader(steam);

                if (fileIn != null)
                {
                    double Xleft = fileIn.ReadSingle();
                    double Ytop = fileIn.ReadSingle();
                    double Xright = fileIn.ReadSingle();
                    double Ybottom = fileIn.ReadSingle();

                    // The content box only widens here; an imported box inside the current one
                    // leaves it unchanged.
                    if (Xleft < this.naupv)
                    {
                        this.naupv = Xleft;
                    }
                    if (Ytop < this.naupx)
                    {
                        this.naupx = Ytop;
                    }
                    if (this.naupw < Xright)
                    {
                        this.naupw = Xright;
                    }
                    if (this.naupy < Ybottom)
                    {
                        this.naupy = Ybottom;
                    }

                    // The layer count is read only to move past it, because exactly one layer
                    // follows.
                    int i = fileIn.ReadInt32();

                    this.m_iMapItemId = 0;
                    MapLayer newLayer = this.ReadLayer(fileIn, dictRoadRiverWidth);

                    fileIn.Dispose();

                    newLayer.m_iPriority = targetLayerIndex;

                    // For layers [A, B, C] and target 1, the new array is [A, N, B, C] with
                    // priorities 0, 1, 2, 3; the later layers shift up and their priority follows
                    // their new index.
                    int oldNoLayers = this.naupq.Length + 1;
                    MapLayer[] newLayers = new MapLayer[oldNoLayers];
                    for (int j = 0; j < targetLayerIndex; j++)
                    {
                        newLayers[j] = this.naupq[j];
                    }
                    newLayers[targetLayerIndex] = newLayer;
                    for (int j = targetLayerIndex + 1; j < oldNoLayers; j++)
                    {
                        newLayers[j] = this.naupq[j - 1];
                        newLayers[j].m_iPriority = j;
                    }

                    if (ChartExtensions.IsValid(this.m_Chart, false))
                    {
                        this.m_Chart.ibigs();
                        this.naupq = newLayers;
                        this.m_Chart.lmtjv = true;
                        this.m_Chart.ibigt(true);
                    }
                    else
                    {
                        this.naupq = newLayers;
                    }

                    // The layer is inserted even when it has no items, so SHPFileEmpty is returned
                    // with the slot already occupied.
                    if (newLayer.m_aMapItems == null || newLayer.m_aMapItems.Length < 1)
                    {
                        return MapConverter.ConversionResult.SHPFileEmpty;
                    }

                    return MapConverter.ConversionResult.OK;
                }
            }

            return MapConverter.ConversionResult.SHPFileEmpty;
        }

        /// <summary>
        /// Same steps as InsertImportedLayer, except that the new layer overwrites the slot at the
        /// index and takes it as its priority, so the layer count does not change.
        /// </summary>
        private MapConverter.ConversionResult ReplaceImportedLayer(PendingImport import)
        {
            int a = import.LayerIndex;
            string shpFilename = import.ShapeFile;
            string configFile = import.ConfigFile;

            MapConverter mapConverter = new MapConverter(true);
            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
            if (configFile == null)
            {
                result = mapConverter.ConvertWithUserInterface(shpFilename, a);
            }
            else
            {
                mapConverter.ConvertFromFile(shpFilename, configFile);
                result = mapConverter.mFinalResult;
            }
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }
            BinaryReader fileInPreview = new BinaryReader(mapConverter.GetConvertedMap());
            int nVersion = fileInPreview.ReadInt32();
            if (1 < nVersion)
            {
                fileInPreview.Dispose();
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            this.naupn.readHeader(fileInPreview); // Read descriptions.
            using (MemoryStream steam = new MemoryStream(this.Decompress(fileInPreview, true)))
            {

                Dictionary<MapLayer.LayerType, float> dictRoadRiverWidth = new Dictionary<MapLayer.LayerType, float>();
                BinaryReader fileIn = new BinaryReader(steam);

                if (fileIn != null)
                {
                    double Xleft = fileIn.ReadSingle();
                    double Ytop = fileIn.ReadSingle();
                    double Xright = fileIn.ReadSingle();
                    double Ybottom = fileIn.ReadSingle();
                    if (Xleft < this.naupv)
                    {
                        this.naupv = Xleft;
                    }
                    if (Ytop < this.naupx)
                    {
                        this.naupx = Ytop;
                    }
                    if (this.naupw < Xright)
                    {
                        this.naupw = Xright;
                    }
                    if (this.naupy < Ybottom)
                    {
                        this.naupy = Ybottom;
                    }

                    int nLayers = fileIn.ReadInt32();      // Number of area

                    this.m_iMapItemId = 0;
                    MapLayer newLayer = this.ReadLayer(fileIn, dictRoadRiverWidth);

                    fileIn.Dispose();

                    newLayer.m_iPriority = a;

                    if (ChartExtensions.IsValid(this.m_Chart, false))
                    {
                        this.m_Chart.ibigs();
                        this.naupq[a] = newLayer;
                        this.m_Chart.lmtjv = true;
                        this.m_Chart.ibigt(true);
                    }
                    else
                    {
                        this.naupq[a] = newLayer;
                    }

                    if (newLayer.m_aMapItems == null || newLayer.m_aMapItems.Length < 1)
                    {
                        return MapConverter.ConversionResult.SHPFileEmpty;
                    }

                    return MapConverter.ConversionResult.OK;
                }
            }

            return MapConverter.ConversionResult.SHPFileEmpty;
        }

        /// <summary>
        /// Layout read here: an Int32 version, a header parsed by readHeader, then an Int32
        /// uncompressed size followed by deflate data. naupq is nulled before the version check, so
        /// any early return leaves no layers.
        /// </summary>
        private void ReadMap(Stream stream, bool loadContent, bool disposeReader = true)
        {
            BinaryReader a = new BinaryReader(stream);
            int nVersion = a.ReadInt32();
            this.naupq = null;
            if (1 < nVersion)
            {
                a.Dispose();
                return;
            }

            this.naupn.readHeader(a);
            // A header-only read stops before decompressing and disposes the reader only when it
            // owns the stream.
            if (!loadContent)
            {
                if (disposeReader)
                {
                    a.Dispose();
                }

                return;
            }

            using (MemoryStream steam = new MemoryStream(this.Decompress(a, disposeReader)))
            {
                this.naupq = this.ReadLayers(steam);
            }
        }

        /// <summary>
        /// Reads the Int32 uncompressed size and then the remaining bytes as compressed input into
        /// a buffer as large as the whole stream; only the bytes actually read carry data.
        /// </summary>
        private byte[] Decompress(BinaryReader reader, bool disposeReader)
        {
            int size = reader.ReadInt32();
            int bytesCount = (int)reader.BaseStream.Length;
            byte[] buffer = new byte[bytesCount];
            _ = reader.Read(buffer, 0, bytesCount);

            if (disposeReader)
            {
                reader.Dispose();
            }

            Stream resource = new MemoryStream(buffer);
            DeflateStream deflateStream = new DeflateStream(resource, CompressionMode.Decompress, true);
            byte[] decompressedBuffer = new byte[size];
            int readBytes = deflateStream.Read(decompressedBuffer, 0, size);
            // A single Read on a DeflateStream may return fewer bytes than asked, so the loop
            // keeps reading until exactly size bytes have been inflated.
            while (readBytes != size)
            {
                readBytes += deflateStream.Read(decompressedBuffer, readBytes, size - readBytes);
            }
            return decompressedBuffer;
        }
        #endregion

        #region ReadNames
        private List<MapHeader> ReadMapHeaders()
		{
			// Returns null when the type is Off, the folder is missing or empty, or any step
			// throws, so a single unreadable file hides the whole list.
			if (this.m_mapType == MapType.Off) { return null; }
			try
			{
				if (!System.IO.Directory.Exists(this.m_strPath)) { return null; }
				string[] files = System.IO.Directory.GetFiles(this.m_strPath);
				if (files == null || files.Length < 1)
				{
					return null;
				}
				List<MapHeader> listHeaders = new List<MapHeader>();
				foreach (string file in files)
				{
					string sF = file.Substring(file.LastIndexOf('\\') + 1);
					if (sF == null) { sF = file; }
					// Each .mcmf file is opened only to read its version and header. The name is
					// the file name without ".mcmf", so WorldMid.mcmf is listed as WorldMid.
					if (this.IsMapFile(this.m_strPath + "\\" + sF))
					{
						MapHeader mapHeader = new MapHeader();
						BinaryReader bF = new BinaryReader(System.IO.File.Open(file, System.IO.FileMode.Open));
						if (bF != null)
						{
							_ = bF.ReadInt32(); // Version
												// Read descriptions.
							mapHeader.readHeader(bF);
							bF.Dispose();
						}
						mapHeader.m_strName = sF.Substring(0, sF.LastIndexOf(".mcmf"));
						mapHeader.m_strFileName = file;
						listHeaders.Add(mapHeader);
					}
				}
				return listHeaders;
			}
			catch (Exception)
			{
			}
			return null; // No error message.
		}
		#endregion

		#region LoadMap
		/// <summary>
		/// Reads the content box (overwritten, not widened), the layer count, and each layer, with
		/// ids restarting at 0 and priority equal to index. Line widths are then scaled per type in
		/// a second pass, once the thinnest river and road widths of all layers are known.
		/// </summary>
		private MapLayer[] ReadLayers(Stream stream)
		{
			if (stream == null) { return null; }
			MapLayer[] layersRead = null;
			using (BinaryReader st = new BinaryReader(stream))
			{
				if (st != null)
				{
					#region Header
					this.naupv = st.ReadSingle();
					this.naupx = st.ReadSingle();
					this.naupw = st.ReadSingle();
					this.naupy = st.ReadSingle();

					int layers = st.ReadInt32();
					layersRead = new MapLayer[layers];
					Dictionary<MapLayer.LayerType, float> dictRoadRiverWidth = new Dictionary<MapLayer.LayerType, float>();
					for (int i = 0; i < layers; i++)
					{
						this.m_iMapItemId = 0;
						layersRead[i] = this.ReadLayer(st, dictRoadRiverWidth);
						layersRead[i].m_iPriority = i;
					}
					#endregion

					#region Road and River widths
					for (int i = 0; i < layers; i++)
					{
						MapLayer.LayerType eL = layersRead[i].m_layerType;
						if (eL == MapLayer.LayerType.River || eL == MapLayer.LayerType.Road)
						{
							// River and road widths are divided by the thinnest width of that type
							// across all layers: with a minimum of 0.5, widths 0.5 and 1.5 become
							// 1 and 3.
							ScaleLineWidths(layersRead, dictRoadRiverWidth, i, eL);
						}
					}
					#endregion
				}
			}
			return layersRead;
		}

		/// <summary>
		/// With a minimum recorded for the type, every Line width is divided by it so that the
		/// thinnest line becomes 1. Without an entry the widths are multiplied by 1 and stay as
		/// they are.
		/// </summary>
		private static void ScaleLineWidths(MapLayer[] layers, Dictionary<MapLayer.LayerType, float> minWidths, int layerIndex, MapLayer.LayerType layerType)
		{
			float dWidth;
			if (minWidths.TryGetValue(layerType, out dWidth))
			{
				float a = 1 / dWidth;
				for (int i = layers[layerIndex].m_aMapItems.Length, j = 0; j < i; j++)
				{
					if (layers[layerIndex].m_aMapItems[j] is Line)
					{
						(layers[layerIndex].m_aMapItems[j] as Line).m_lineStyle.m_dWidth *= a;
					}
				}
				return;
			}
			float b = 1f;
			for (int i = layers[layerIndex].m_aMapItems.Length, j = 0; j < i; j++)
			{
				if (layers[layerIndex].m_aMapItems[j] is Line)
				{
					(layers[layerIndex].m_aMapItems[j] as Line).m_lineStyle.m_dWidth *= b;
				}
			}
		}

		/// <summary>
		/// Layer record: a name string, an Int32 layer type, and an Int32 subtype choosing point,
		/// line or area items, then an Int32 count and that many items, each reading itself. Item
		/// ids continue from m_iMapItemId, for example 0, 1, 2.
		/// </summary>
		private MapLayer ReadLayer(BinaryReader reader, Dictionary<MapLayer.LayerType, float> minWidths)
		{
			string name = reader.ReadString();
			MapLayer.LayerType type = (MapLayer.LayerType)reader.ReadInt32(); // area type
			MapConverter.MapLayerSubtype dataType = (MapConverter.MapLayerSubtype)reader.ReadInt32();
			float eD = float.MaxValue;
			MapLayer newLayer = null;
			switch (dataType)
			{
				case MapConverter.MapLayerSubtype.Point:
				{
					PointLayer layer = new PointLayer(this);
					newLayer = layer;
					int count = reader.ReadInt32(); // Number of cities
					City[] a = new City[count];
					for (int i = 0; i < count; i++)
					{
						City c = new City(layer, this.m_iMapItemId++);
						c.Load(reader);
						a[i] = c;
					}
					layer.m_aMapItems = a;
					break;
				}
				case MapConverter.MapLayerSubtype.Line:
				{
					LineLayer layer = new LineLayer(this);
					newLayer = layer;

					int count = reader.ReadInt32(); // Number of areas
					Line[] a = new Line[count];
					for (int i = 0; i < count; i++)
					{
						Line area = new Line(layer, type, this.m_iMapItemId++);
						area.prdfn(reader);
						a[i] = area;
						// eD keeps the thinnest line width in this layer and stays at
						// float.MaxValue for point and area layers.
						if (area.m_lineStyle.m_dWidth < eD)
						{
							eD = (float)area.m_lineStyle.m_dWidth;
						}
					}

					layer.m_aMapItems = a;
					break;
				}
				case MapConverter.MapLayerSubtype.Area:
				{
					RegionLayer layer = new RegionLayer(this);
					newLayer = layer;

					int count = reader.ReadInt32(); // Number of areas
					Region[] a = new Region[count];
					for (int i = 0; i < count; i++)
					{
						Region r = new Region(layer, type, this.m_iMapItemId++);
						r.Import(reader);
						a[i] = r;
					}

					layer.m_aMapItems = a;
					break;
				}
			}
			newLayer.m_strName = name;
			newLayer.m_layerType = type;
			if (type == MapLayer.LayerType.River || type == MapLayer.LayerType.Road)
			{
				// For a river or road layer, a thinnest width of 0, or no line at all, counts as 1
				// so that ScaleLineWidths never divides by zero. minWidths then keeps the smallest
				// value per type; for example, 2 does not replace an earlier 1.5.
				if (eD == 0 || eD == float.MaxValue)
				{
					eD = 1;
				}
				if (minWidths.ContainsKey(type))
				{
					float dWidth;
					minWidths.TryGetValue(type, out dWidth);
					if (eD < dWidth)
					{
						minWidths.Remove(type);
						minWidths.Add(type, eD);
					}
				}
				else
				{
					minWidths.Add(type, eD);
				}
			}

			// Only river line layers get automatic width adjustment; road layers keep the fixed
			// widths.
			if (type == MapLayer.LayerType.River && newLayer is LineLayer)
			{
				(newLayer as LineLayer).m_bAutoAdjustLineWidth = true;
			}
			return newLayer;
		}
		#endregion
		#endregion

		#region Misc
		/// <summary>
		/// Is Item visible on screen?
		/// </summary>
		private bool UpdateVisibility(MapItem mapItem)
		{
			// An item is in view when its box overlaps the visible box at all; visible longitude
			// -10..10 and item longitude 8..20 overlap. This method only ever sets
			// m_bBecameVisible, so once true it stays true here, and naupz is raised with it.
			bool tVisible = mapItem.m_bInView;
			mapItem.m_bInView =
				!(mapItem.m_dLonMax < this.naupr ||
				mapItem.m_dLatMax < this.naupt ||
				this.naups < mapItem.m_dLonMin ||
				this.naupu < mapItem.m_dLatMin);
			mapItem.m_bBecameVisible |= mapItem.m_bInView && !tVisible;
			this.naupz |= mapItem.m_bBecameVisible;
			return mapItem.m_bInView;
		}

		/// <summary>
		/// Returns wether city is visible inside th visible map area.
		/// </summary>
		internal bool sqrzq(City city)
		{
			// An inclusive point-in-box test on the city's location, so a city lying exactly on
			// the visible edge counts as visible.
			if (this.naupr <= city.m_pointLocation.X &&
				city.m_pointLocation.X <= this.naups &&
				this.naupt <= city.m_pointLocation.Y &&
				city.m_pointLocation.Y <= this.naupu)
			{
				return true;
			}
			return false;
		}
		#endregion

        /// <summary>
        /// Checks whether the file exists and is a map file.
        /// </summary>
        private bool IsMapFile(string fileName)
        {
            // The file must exist, and its last five characters must equal ".mcmf" ignoring case,
            // so WORLD.MCMF also qualifies.
            if (fileName == null || !System.IO.File.Exists(fileName))
            {
                return false;
            }

            return fileName.Substring(fileName.Length - 5).ToLower().Equals(".mcmf", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first move after sqrzt measures from the drag start and later moves from the
        /// previous point, so nvkjv and nvkjw hold the step, not the total. From start (100,50),
        /// moves to (110,50) and then (115,60) give (10,0) and then (5,10). A disabled axis keeps
        /// its old step, but the previous point still advances on both axes.
        /// </summary>
        internal void sqrzs(int x, bool updateX, int y, bool updateY)
        {
            if (this.m_iDragMoveCount == 0)
            {
                if (updateX)
                {
                    this.nvkjv = x - this.m_pointDragStart.X;
                }
                if (updateY)
                {
                    this.nvkjw = y - this.m_pointDragStart.Y;
                }
            }
            else
            {
                if (updateX)
                {
                    this.nvkjv = x - this.m_pointPreviousDrag.X;
                }
                if (updateY)
                {
                    this.nvkjw = y - this.m_pointPreviousDrag.Y;
                }
            }
            this.m_pointPreviousDrag.X = x;
            this.m_pointPreviousDrag.Y = y;
            this.m_iDragMoveCount++;
        }

        /// <summary>
        /// Starts a drag: stores the start point and resets the move count so the next sqrzs
        /// measures from it.
        /// </summary>
        internal void sqrzt(PointInt start)
        {
            this.m_pointDragStart = start;
            this.m_iDragMoveCount = 0;
        }

        /// <summary>
        /// Zeroes both drag steps.
        /// </summary>
        internal void sqrzu()
        {
            this.nvkjv = 0;
            this.nvkjw = 0;
        }

        #region Tiles
        /// <summary>
        /// Collects credits from every tile layer, keeping the first entry for each non-empty name.
        /// It returns "Tiles from A, B", the links joined by ". ", and the texts joined by ". "
        /// with empty texts after the first skipped; with no tile layers or no credits all three
        /// strings are empty.
        /// </summary>
        internal Tuple<string, string, string> sqsaa()
        {
            if (this.m_listTileLayers != null && 0 < this.m_listTileLayers.Count)
            {
                List<HEREProvider> listCredits = new List<HEREProvider>();
                List<string> listNames = new List<string>();
                foreach (var layer in this.m_listTileLayers)
                {
                    var credits = layer.GetCopyright();
                    foreach (var credit in credits)
                    {
                        if (!string.IsNullOrEmpty(credit.Name) && !listNames.Contains(credit.Name))
                        {
                            listCredits.Add(credit);
                            listNames.Add(credit.Name);
                        }
                    }
                }

                if (0 < listCredits.Count)
                {
                    string a = "Tiles from " + listCredits[0].Name;
                    string b = listCredits[0].Link;
                    string c = listCredits[0].Text;

                    for (int j = 1; j < listCredits.Count; j++)
                    {
                        a = a + ", " + listCredits[j].Name;
                        b = b + ". " + listCredits[j].Link;
                        if (!string.IsNullOrEmpty(listCredits[j].Text))
                        {
                            c = c + ". " + listCredits[j].Text;
                        }
                    }
                    return new Tuple<string, string, string>(a, b, c);
                }
            }
            return new Tuple<string, string, string>("", "", "");
        }

        /// <summary>
        /// Fills missing axes from the stored indexes, then asks each visible tile layer to build
        /// tiles for the current axis window. It returns false with no parent view or a degenerate
        /// window, and true otherwise, even when an axis could not be resolved and no tiles were
        /// created.
        /// </summary>
        internal bool sqsab(int width, int height)
        {
            if (this.natpu == null)
            {
                return false;
            }
            else
            {
                AxisX axisX = this.natwa;
                AxisY axisY = this.natwb;
                if (axisX == null && this.natpu.m_listXAxes != null && 0 <= this.m_iXAxisIndex && this.m_iXAxisIndex < this.natpu.m_listXAxes.Count)
                {
                    axisX = this.natwa = this.natpu.m_listXAxes[this.m_iXAxisIndex];
                }

                if (axisY == null && this.natpu.m_listYAxes != null && 0 <= this.m_iYAxisIndex && this.m_iYAxisIndex < this.natpu.m_listYAxes.Count)
                {
                    axisY = this.natwb = this.natpu.m_listYAxes[this.m_iYAxisIndex];
                }
                if (axisX != null && axisY != null)
                {
                    // The tile area is the control size minus the view margins; 800 wide with 50
                    // pixels on each side leaves 700 pixels. The window is passed as the top-left
                    // corner (Y maximum, X minimum) plus both spans.
                    int pixelX = width - this.natpu.m_iMarginLeft - this.natpu.m_iMarginRight;
                    int pixelY = height - this.natpu.m_iMarginTop - this.natpu.m_iMarginBottom;

                    double dX = axisX.m_dMaximum - axisX.m_dMinimum;
                    double dY = axisY.m_dMaximum - axisY.m_dMinimum;
                    double top = axisY.m_dMaximum;
                    double left = axisX.m_dMinimum;

                    // A plot area under one pixel or an empty or inverted axis range creates no
                    // tiles and returns false.
                    if (pixelX < 1 || pixelY < 1 || dX <= 0 || dY <= 0)
                    {
                        return false;
                    }

                    foreach (var layer in this.m_listTileLayers)
                    {
                        if (layer.m_bVisible)
                            layer.Create(top, left, dY, dX, pixelX, pixelY);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// True while any tile layer is fetching, has a fetch pending, or still has fetches
        /// counted.
        /// </summary>
        internal bool jqqet
        {
            get
            {
                bool value = false;
                if (this.m_listTileLayers != null)
                {
                    foreach (var layer in this.m_listTileLayers)
                    {
                        value |= (layer.m_eState == TileLayer.State.Fetching) || (layer.m_eState == TileLayer.State.FetchPending) || (0 < layer.m_iFetchCount);
                    }
                }
                return value;
            }
        }

        /// <summary>
        /// Deletes only .bin and .lcbin files, recurses into subfolders, removes _meta.info, and
        /// deletes the folder when nothing is left, so other files keep the folder in place. Errors
        /// on single files are swallowed, and a folder that cannot be listed is left alone.
        /// </summary>
        void DeleteCacheFolder(string path)
        {
            if (!Directory.Exists(path)) return;

            string[] files = null; string[] files2 = null;
            try
            {
                files = System.IO.Directory.GetFiles(path, @"*.bin");
                files2 = System.IO.Directory.GetFiles(path, @"*.lcbin");
            }
            catch
            {
                return;
            }

            foreach (var file in files)
            {
                try { ChartTools.TryDelete(file); }
                catch { }
            }

            foreach (var file in files2)
            {
                try { ChartTools.TryDelete(file); }
                catch { }
            }

            string[] dirs = null;
            try { dirs = System.IO.Directory.GetDirectories(path); }
            catch
            {
                return;
            }
            foreach (var dir in dirs)
            {
                DeleteCacheFolder(dir);
            }

            // Remove meta
            try { ChartTools.TryDelete(path + @"/_meta.info"); }
            catch { }

            // Remove if empty
            int fc = System.IO.Directory.GetFiles(path).Length;
            int dc = System.IO.Directory.GetDirectories(path).Length;
            if (0 == fc && 0 == dc)
            {
                try { System.IO.Directory.Delete(path); }
                catch { }
            }
        }
        #endregion

        #region Change tracking
        /// <summary>
        /// Compares m_listBackground with an array of the references it held last time. A missing
        /// snapshot, a different count, or any slot holding another object raises lmtjv and naupz
        /// and copies the list again. Only identity is compared, so a background changed in place
        /// is not seen here; with an empty list and no snapshot the first call still raises the
        /// flags.
        /// </summary>
        internal void sqsad()
        {
            if (this.m_aBackgroundSnapshot == null && 0 < this.m_listBackground.Count)
            {
                this.m_Chart.lmtjv = true;
                this.naupz = true;

                this.m_aBackgroundSnapshot = new MapBackground[this.m_listBackground.Count];
                for (int i = 0; i < this.m_listBackground.Count; i++)
                {
                    this.m_aBackgroundSnapshot[i] = this.m_listBackground[i];
                }
                return;
            }

            if (this.m_aBackgroundSnapshot == null || this.m_aBackgroundSnapshot.Length != this.m_listBackground.Count)
            {
                this.m_Chart.lmtjv = true;
                this.naupz = true;

                this.m_aBackgroundSnapshot = new MapBackground[this.m_listBackground.Count];
                for (int i = 0; i < this.m_listBackground.Count; i++)
                {
                    this.m_aBackgroundSnapshot[i] = this.m_listBackground[i];
                }
                return;
            }
            if (this.m_listBackground.Count < 1)
            {
                return;
            }
            bool changed = false;
            for (int i = 0; i < this.m_aBackgroundSnapshot.Length; i++)
            {
                if (this.m_aBackgroundSnapshot[i] != this.m_listBackground[i])
                {
                    this.m_aBackgroundSnapshot[i] = this.m_listBackground[i];
                    this.m_Chart.lmtjv = true;
                    this.naupz = true;
                    changed = true;
                    break;
                }
            }
            if (changed)
            {
                for (int i = 0; i < this.m_aBackgroundSnapshot.Length; i++)
                {
                    this.m_aBackgroundSnapshot[i] = this.m_listBackground[i];
                }
            }
        }

        /// <summary>
        /// Changes coming from layers, items, the background list or any of the six option objects
        /// get flag 16384u OR'ed in. The source passed upward is always this map, whatever the
        /// original source was.
        /// </summary>
        internal override void ExecPropertyChanged(object source, object sender, uint flags, string propertyName)
        {
            if (sender is MapLayer || source is MapItem)
            {
                flags |= 16384u;
            }
            else if (source == this.m_listBackground || source == this.m_cityOptions ||
                source == this.m_landOptions || source == this.m_lakeOptions ||
                source == this.m_riverOptions || source == this.m_roadOptions ||
                source == this.m_otherOptions)
            {
                flags |= 16384u;
            }
            base.ExecPropertyChanged(this, sender, flags, propertyName);
        }

        /// <summary>
        /// When the parent really changes, both axes are resolved again from the stored indexes,
        /// and an index past the end falls back to 0; index 2 with two X axes selects axis 0. Every
        /// call then re-parents the options, backgrounds, layers and tile layers, and raises naupz
        /// when anything changed.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool changed = base.ChangeParentChartNode(owner);
            if (changed)
            {
                this.natpu = this.m_Parent as ViewXY;
                if (this.natpu.m_listYAxes != null && this.natpu.m_listYAxes.Count > 0)
                {
                    if (this.natpu.m_listYAxes.Count <= this.m_iYAxisIndex)
                    {
                        this.m_iYAxisIndex = 0;
                    }
                    this.natwb = this.natpu.m_listYAxes[this.m_iYAxisIndex];
                }
                if (this.natpu.m_listXAxes != null && this.natpu.m_listXAxes.Count > 0)
                {
                    if (this.natpu.m_listXAxes.Count <= this.m_iXAxisIndex)
                    {
                        this.m_iXAxisIndex = 0;
                    }
                    this.natwa = this.natpu.m_listXAxes[this.m_iXAxisIndex];
                }
            }

            // Missing option objects are replaced with plain new objects here, not with the styled
            // defaults the CreateDefault methods produce.
            if (this.m_cityOptions == null)
            {
                this.m_cityOptions = new CityOptions(this);
            }
            if (this.m_landOptions == null)
            {
                this.m_landOptions = new RegionOptions(this);
            }
            if (this.m_lakeOptions == null)
            {
                this.m_lakeOptions = new RegionOptions(this);
            }
            if (this.m_riverOptions == null)
            {
                this.m_riverOptions = new LineOptions(this);
            }
            if (this.m_roadOptions == null)
            {
                this.m_roadOptions = new LineOptions(this);
            }
            if (this.m_otherOptions == null)
            {
                this.m_otherOptions = new RegionOptions(this);
            }

            changed |= this.m_cityOptions.ChangeParentChartNode(this);
            changed |= this.m_landOptions.ChangeParentChartNode(this);
            changed |= this.m_lakeOptions.ChangeParentChartNode(this);
            changed |= this.m_riverOptions.ChangeParentChartNode(this);
            changed |= this.m_roadOptions.ChangeParentChartNode(this);
            changed |= this.m_otherOptions.ChangeParentChartNode(this);

            if (this.m_listBackground != null)
            {
                foreach (MapBackground mb in this.m_listBackground)
                {
                    changed |= mb.ChangeParentChartNode(this);
                }
            }

            #region Pending imports
            // The import queue is created on first attach; on later attaches any waiting imports
            // are applied now, on whatever layers are loaded at that moment.
            if (this.m_listPendingImports == null)
            {
                this.m_listPendingImports = new List<Map.PendingImport>();
            }
            else if (0 < this.m_listPendingImports.Count)
            {
                this.ProcessPendingImports();
            }
            #endregion

            #region Map
            if (this.naupq != null)
            {
                for (int count = this.naupq.Length, i = 0; i < count; i++)
                {
                    // Re-parenting the loaded layers does not count toward the returned change
                    // value.
                    this.naupq[i].ChangeParentChartNode(this);
                }
            }
            #endregion

            if (this.m_listTileLayers != null)
            {
                foreach (TileLayer grid in this.m_listTileLayers)
                {
                    changed |= grid.ChangeParentChartNode(this);
                }
            }

            this.naupz |= changed;
            return changed;
        }
        #endregion
        #endregion
    }
}
