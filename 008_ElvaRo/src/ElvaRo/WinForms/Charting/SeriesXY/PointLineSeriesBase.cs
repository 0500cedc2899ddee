/*
 * Keeps the shared state and behaviour of point-and-line XY series. Construct builds the line
 * style, point style, title, palette and data-breaking options, and ChangeParentChartNode
 * re-parents them or creates missing ones. FreeDrawData resets the per-page draw caches, spatial
 * indexes, column groups and statistics that the render and hit-test code fill. Legend icons are
 * built from the line and point styles, with the point style scaled to the icon box and then
 * restored. The data cursor finds the column group under the mouse, walks neighbouring pixel
 * columns through SearchGroup and TestColumnPair, and turns the nearest render point back into
 * axis values. Several data methods here return empty results for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using SharpDX;
using SegmentArea = global::Lcal;
using SpatialIndex = global::gtayy;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Base class for all point line series.
	/// </summary>
	[Serializable]
	[Description("Base class for point line series.")]
	public class PointLineSeriesBase : SeriesBaseXY, IDataReader, IDataCursor<PointDouble2D>, ILegendBoxItem
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		[NonSerialized] internal bool nauco; // m_bPointsAddedSinceCursorResolverFullUpdate
		[NonSerialized] internal bool naujo; // m_bAddedNaNPoints
		// Hooks that the subclasses override; the base does nothing.
		internal virtual void ReleaseD2dObjectMembersSpecificToThisClass() { }

		/// <summary>
		/// Static counter shared by every instance: each constructor copies its current value into
		/// m_DebugID and then increments it, so instances get 0, 1, 2 in construction order.
		/// </summary>
		private static int m_DebugTotalCount = 0;

		private readonly int m_DebugID;

		#region Fields

		internal LineStyle m_lineStyle;
		internal bool m_bLineVisible = true;

		internal bool m_bPointsVisible;
		internal PointShapeStyle m_pointStyle;
		/// <summary>
		/// With PointsRenderOptimization.LotsOfPixels, IsPositionOver tests points against the
		/// boolean hit map instead of the point spatial indexes and hit geometries.
		/// </summary>
		internal PointsRenderOptimization m_pointsOptimization;

		/// <summary>
		/// The SeriesEventMarkers setter replaces a null assignment with a new empty list, and
		/// Dispose empties this list through DisposeAllAndClear.
		/// </summary>
		internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();

		internal SeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal bool m_bUsePalette;

		/// <summary>
		/// Construct creates this with XMin at double.MaxValue and XMax at double.MinValue, so the
		/// first real X value replaces either bound; FreeDrawData resets the visible ranges in the
		/// same inverted way and clears StatDataValid.
		/// </summary>
		internal LineSeriesStat m_stat;

		/// <summary>
		/// Data breaking settings.
		/// </summary>
		internal DataBreakingOptions m_dataBreaking;

		/// <summary>
		/// Boolean that tracks indicator for does series already in dirty state (used for performance). dirty meaning that next reload data will allocate new memory.
		/// </summary>
		internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[2];
		
		#region Non serializable fields

		/// <summary>
		/// Reset to the default column both in Construct and after deserialization.
		/// </summary>
		[NonSerialized] internal PixelColumn m_currentColumn;

		/// <summary>
		/// -1 means no earlier data count has been recorded; InitializeNonSerializedFields restores
		/// this value after deserialization.
		/// </summary>
		[NonSerialized] internal int m_iPreviousDataCount = -1;

		/// <summary>
		/// -1 means nothing updated, added or drawn yet; FreeDrawData puts m_iLastUpdatedIndex and
		/// m_iLastDrawnIndex back to -1 but leaves m_iLastAddedIndex alone.
		/// </summary>
		[NonSerialized] internal int m_iLastUpdatedIndex = -1;
		[NonSerialized] internal int m_iLastAddedIndex = -1;
		[NonSerialized] internal int m_iLastDrawnIndex = -1;
		/// <summary>
		/// Start at positive infinity so that any measured step between points is smaller and
		/// replaces them.
		/// </summary>
		[NonSerialized] internal double m_dMinXStep = double.PositiveInfinity;
		[NonSerialized] internal double m_dMinYStep = double.PositiveInfinity;
		[NonSerialized] internal int m_iLastScrollIndex = -1;
		[NonSerialized] internal PointFloat m_lastPoint;
		[NonSerialized] internal int m_iPreviousPointCount;
		[NonSerialized] internal int m_iPointCount;
		/// <summary>
		/// Exposes m_iPointCount to the chart under this name; the getter and setter read and write
		/// the same field as PointCount and HasPoints.
		/// </summary>
		internal override int natwq { get { return m_iPointCount; } set { m_iPointCount = value; } }

		// The chart's drawing state on the series (LightningChart.LineSeriesDrawData/HighLowRenderData, LanneRen.MainRender/LineSeriesLists/SeriesGdi), declared
		// nowhere. Pass 0 is the axis's main page, pass 1 the sweeping page.
		/// <summary>Line geometry per X-axis area (pass 0), and of pass 1.</summary>
		// nauiq/nauiu read the spatial-index lists (m_listLineSpatialIndexes/m_listPointSpatialIndexes = m_ddLineList0/m_ddPointsList0, filled by GetSpatialIndexSlot).
		internal List<gtayy> nauiq { get { return m_listLineSpatialIndexes; } }
		/// <summary>
		/// GetCursorSnapYPos and ClipGeometriesAtX take every item of this list, together with the
		/// draw data of the nauiq slots.
		/// </summary>
		[NonSerialized] internal List<DrawData> nauir = new List<DrawData>();
		/// <summary>Line and point geometry being built, handed to the engine by reference.</summary>
		[NonSerialized] internal DrawData nauis;
		[NonSerialized] internal DrawData nauit;
		/// <summary>Point geometry per X-axis area (pass 0), and of pass 1.</summary>
		internal List<gtayy> nauiu { get { return m_listPointSpatialIndexes; } }
		[NonSerialized] internal List<DrawData> nauiv = new List<DrawData>();
		/// <summary>Vertex buffer of the first line block for the sweeping gap, and its vertex size.</summary>
		[NonSerialized] internal object naujd;
		[NonSerialized] internal int naugr;
		/// <summary>Index, X and pixel X up to which the line was built: m_iLastDrawnIndex and
		/// m_dLastDrawnX (reset by FreeDrawData) under the chart's names.</summary>
		internal int nauci { get { return m_iLastDrawnIndex; } set { m_iLastDrawnIndex = value; } }
		/// <summary>Index of the point that the cursor resolver found last; -1 when none.</summary>
		[NonSerialized] internal int m_iCursorPointIndex = -1;
		/// <summary>
		/// Maps to m_dLastDrawnX, which starts at double.MinValue and which FreeDrawData resets to
		/// that value so the next build starts from nothing.
		/// </summary>
		internal double nauiy { get { return m_dLastDrawnX; } set { m_dLastDrawnX = value; } }
		[NonSerialized] internal float naucq;
		/// <summary>Index and X up to which the points were built.</summary>
		[NonSerialized] internal int nauii = -1;
		[NonSerialized] internal double nauif = double.MinValue;
		/// <summary>Axis maximum that the line and the points were last built for.</summary>
		[NonSerialized] internal double nauig = double.MinValue;
		[NonSerialized] internal double nauih = double.MinValue;
		/// <summary>Pixel X of the last built line end and point.</summary>
		[NonSerialized] internal float nauix;
		[NonSerialized] internal float nauiz;
		/// <summary>Data gap indices and segment starts of the last built line.</summary>
		[NonSerialized] internal int[] naujl;
		[NonSerialized] internal int[] naujm;
		/// <summary>One-shot request to shift and rebuild; pending invalidations of the line and the points.</summary>
		[NonSerialized] internal bool naucp;
		[NonSerialized] internal bool nativ;
		[NonSerialized] internal bool natjp;
		/// <summary>Rounding remainder of the scroll shifts.</summary>
		[NonSerialized] internal float nauja;
		// The chart names these fields of the series so.
		internal bool[] nauji { get { return m_abPointsHitMap; } set { m_abPointsHitMap = value; } }
		internal int naujj { get { return m_iPointsHitMapWidth; } set { m_iPointsHitMapWidth = value; } }
		internal PointFloat naujc { get { return m_pointsBitmapOrigin; } set { m_pointsBitmapOrigin = value; } }
		internal int nauik { get { return m_iEventMarkerCount; } set { m_iEventMarkerCount = value; } }
		/// <summary>
		/// The four bounds read m_fCoordXMin..m_fCoordYMax, which start inverted (min at
		/// float.MaxValue, max at float.MinValue) so the first coordinate widens them.
		/// </summary>
		internal float nauil { get { return m_fCoordXMin; } }
		internal float nauim { get { return m_fCoordXMax; } }
		internal float nauin { get { return m_fCoordYMin; } }
		internal float nauio { get { return m_fCoordYMax; } }
		[NonSerialized] internal int m_iRenderStartIndex;
		[NonSerialized] internal int m_iRenderEndIndex;
		[NonSerialized] internal int m_iDrawnStartIndex;
		[NonSerialized] internal int m_iDrawnEndIndex;
		[NonSerialized] internal double m_dLastDrawnX = double.MinValue;
		[NonSerialized] internal bool m_bScrollPositionValid;
		[NonSerialized] internal int m_iEventMarkerCount;
		/// <summary>
		/// Inverted starting bounds: a minimum at float.MaxValue and a maximum at float.MinValue;
		/// InitializeNonSerializedFields puts them back to these values.
		/// </summary>
		[NonSerialized] internal float m_fCoordXMin = float.MaxValue;
		[NonSerialized] internal float m_fCoordXMax = float.MinValue;
		[NonSerialized] internal float m_fCoordYMin = float.MaxValue;
		[NonSerialized] internal float m_fCoordYMax = float.MinValue;
		[NonSerialized] internal bool m_bDrawDataCreated;
		/// <summary>
		/// Column groups of page 0; FindGroupIndexForCoord, SolveCursorPointOnLine and
		/// OffsetColumnCoordinates use this list when the page index is 0 and
		/// m_listSweepColumnGroups for any other page.
		/// </summary>
		[NonSerialized] internal List<ColumnGroup<PixelColumn>> m_listColumnGroups = new List<ColumnGroup<PixelColumn>>();
		[NonSerialized] internal List<ColumnGroup<PixelColumn>> m_listSweepColumnGroups = new List<ColumnGroup<PixelColumn>>();
		// Lock around the cursor-resolver column groups (m_lockCursorResolverData), taken by the progressive series' solve and
		// PointLineSeries.
		[NonSerialized] internal object m_lockCursorResolverData = new object();
		/// <summary>
		/// Slot i of the line and point index lists belongs to the same X-axis scale state;
		/// GetSpatialIndexSlot chooses or adds the slot, and IsPositionOver tests every slot.
		/// </summary>
		[NonSerialized] internal List<SpatialIndex> m_listLineSpatialIndexes = new List<SpatialIndex>();
		[NonSerialized] internal List<RenderPrimitive> m_listLineHitGeometries = new List<RenderPrimitive>();
		[NonSerialized] internal List<SpatialIndex> m_listPointSpatialIndexes = new List<SpatialIndex>();
		[NonSerialized] internal List<RenderPrimitive> m_listPointHitGeometries = new List<RenderPrimitive>();
		[NonSerialized] internal bool m_bSpatialIndexValid;
		internal bool m_bScrollModeShiftPixelRounding = false;

		/// <summary>
		/// Cached legend icons; the legend draw rebuilds them when they are null or the caller asks
		/// for a rebuild, and FreeLegendSamples disposes them.
		/// </summary>
		[NonSerialized] internal DrawData m_legendLineSample;
		[NonSerialized] internal RenderPrimitive m_lineGeometry;
		[NonSerialized] internal RenderPrimitive m_pointsGeometry;
		[NonSerialized] internal DrawData m_legendPointSample;

		[NonSerialized] internal float m_fLineWidthScaled;
		[NonSerialized] internal double m_dLastRenderedValue;
		[NonSerialized] internal float m_fScrollOffset;
		[NonSerialized] internal float m_fScrollOffsetRemainder;
		[NonSerialized] internal bool m_bScrollShifted;

		[NonSerialized] internal float m_fAccumulatedShift;
		[NonSerialized] internal PointFloat m_pointsBitmapOrigin;
		/// <summary>
		/// FreeDrawData and Dispose free this through FreeResource only while the chart is valid
		/// and has a rendering device; otherwise the reference is only set to null.
		/// </summary>
		[NonSerialized] internal object m_pointsTexture;
		/// <summary>
		/// -1 means no texture; FreeDrawData disposes it only when the id is 0 or more.
		/// </summary>
		[NonSerialized] internal int m_iPointsResourceId = -1;
		[NonSerialized] internal int m_iSweepPageIndex;
		[NonSerialized] internal int m_iUploadedStart;
		[NonSerialized] internal int m_iUploadedCount;
		[NonSerialized] internal double m_dSweepPosition;

		[NonSerialized] internal object m_drawDataLock = new object();

		/// <summary>
		/// Row-major map: the pixel at (x, y) relative to m_pointsBitmapOrigin is entry y *
		/// m_iPointsHitMapWidth + x.
		/// </summary>
		[NonSerialized] internal bool[] m_abPointsHitMap;
		[NonSerialized] internal int m_iPointsHitMapWidth;

		/// <summary>
		/// Written at the end of SolveCursorPointOnLine; GetSeriesColor looks up the palette color
		/// with this Y value.
		/// </summary>
		[NonSerialized] internal double m_dCursorValueY;
		[NonSerialized] internal float m_cursorCoordX; // the cursor's render X that GetSeriesColor reads, stored with m_dCursorValueY

		/// <summary>
		/// Read by GetSeriesColor together with m_aCustomCoords; TryGetColorAtCoord refuses the
		/// pair when there are fewer colors than coordinates.
		/// </summary>
		[NonSerialized] internal int[] m_aiCustomColors;
		[NonSerialized] internal int[] m_aiCustomPointIndices;

		/// <summary>
		/// Set by ApplyCustomColoringAndShaping to the final pixel-space points after the handler
		/// ran.
		/// </summary>
		[NonSerialized] internal ElvaRo.RenderingDefinitions.PointFloat[] m_aCustomCoords;
		[NonSerialized] internal bool m_bCustomColoringApplied;
		/// <summary>
		/// Backing delegate of the CustomLinePointColoringAndShaping event; the add and remove
		/// accessors replace it with a compare-and-swap loop.
		/// </summary>
		[NonSerialized] private CustomLinePointColoringAndShapingEventHandler m_customLinePointColoringAndShaping;

		#endregion

		internal bool m_bPointsCreatedByDesignerRandomizer;

		#endregion

		#region Construction and destruction

		/// <summary>
		/// Both constructors take the next value of the shared debug counter as this instance's id.
		/// </summary>
		public PointLineSeriesBase(ViewXY owner)
			: base(owner)
		{
			this.m_DebugID = m_DebugTotalCount++;
		}

		public PointLineSeriesBase() : base()
		{
			this.m_DebugID = m_DebugTotalCount++;
		}

		/// <summary>
		/// The base class constructs first, then the point count is zeroed and every owned style
		/// object is built; each Create step disposes an object it replaces.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			m_iPointCount = 0;

			CreateLineStyle();

			CreatePointStyle();
			CreateTitle();
			CreatePalette();
			CreateDataBreaking();

			// The X range starts inverted so that the first point sets both XMin and XMax.
			m_stat = new LineSeriesStat();
			m_stat.XMin = double.MaxValue;
			m_stat.XMax = double.MinValue;

			m_currentColumn = default(PixelColumn);
		}

		/// <summary>
		/// Default line: width 2 with normal anti-aliasing; being virtual, a subclass override
		/// replaces these defaults both here and in ChangeParentChartNode.
		/// </summary>
		protected virtual void CreateLineStyle()
		{
			if (m_lineStyle != null)
				m_lineStyle.Dispose();

			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 2;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}

		/// <summary>
		/// Default point: a 10 by 10 circle with Red as the first color, Black as the second and no
		/// gradient direction.
		/// </summary>
		private void CreatePointStyle()
		{
			if (m_pointStyle != null)
				m_pointStyle.Dispose();

			m_pointStyle = new PointShapeStyle(this);
			ChartTools.AssignColor(ref m_pointStyle.m_color1, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.AssignColor(ref m_pointStyle.m_color2, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10;
			m_pointStyle.m_dWidth = 10;
		}

		/// <summary>
		/// Runs the base title creation first, then replaces this series' own SeriesTitle,
		/// disposing the previous one.
		/// </summary>
		protected override void CreateTitle()
		{
			base.CreateTitle();

			if (m_title != null)
				m_title.Dispose();

			m_title = new SeriesTitle(this);
		}

		/// <summary>
		/// Six opaque steps, alpha 255, from Blue at 0 through Teal at 10, Green at 20, Gold at 30
		/// and Red at 50 to White at 100, added after ResetToDefaultSteps, with the palette type
		/// set to Gradient.
		/// </summary>
		private void CreatePalette()
		{
			if (m_palette != null)
				m_palette.Dispose();

			m_palette = new ValueRangePalette(this);
			m_palette.m_dMinValue = 0;
			int iAlpha = 255;
			m_palette.ResetToDefaultSteps();

			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.Blue)), 0));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.Teal)), 10));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.Green)), 20));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.Gold)), 30));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.Red)), 50));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ColorRD.FromArgb(iAlpha, ColorRD.White)), 100));
			m_palette.m_type = PaletteType.Gradient;
		}

		private void CreateDataBreaking()
		{
			if (m_dataBreaking != null)
				m_dataBreaking.Dispose();

			m_dataBreaking = new DataBreakingOptions(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only on the disposing path; the field resets further down
			// run on both paths.
			if (disposing)
			{
				// Dispose managed resources.
				if (m_lineStyle != null)
					m_lineStyle.Dispose();

				// The points texture is freed only when the chart is valid and has a rendering
				// device; the field is set to null below either way.
				if (m_pointsTexture != null && ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_rd != null)
					FreeResource(ref m_pointsTexture);

				if (m_pointStyle != null)
					m_pointStyle.Dispose();

				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_iPointsResourceId);

				if (m_title != null)
					m_title.Dispose();

				if (m_palette != null)
					m_palette.Dispose();

				if (m_listSeriesEventMarkers != null)
					m_listSeriesEventMarkers.DisposeAllAndClear();

				if (m_dataBreaking != null)
					m_dataBreaking.Dispose();

				// Also clears the spatial indexes, column groups, hit geometries and statistics
				// that the draw code filled.
				FreeDrawData(false);

				FreeLegendSamples();
			}

			// These run whether or not disposing is true, so the series keeps no reference to its
			// styles, title, palette or options afterwards.
			m_lineStyle = null;
			m_pointsTexture = null;
			m_pointStyle = null;
			m_iPointsResourceId = -1;
			m_title = null;
			m_palette = null;
			m_dataBreaking = null;

			// Call the base class's Dispose(Boolean) method.
			base.Dispose(disposing);
		}

		#endregion

		#region Auxiliary

		BorderedFilledTitle ILegendBoxItem.Title
		{
			get { return this.m_title; }
		}

		bool ILegendBoxItem.IsPaletted
		{
			get { return this.m_bUsePalette; }
		}

		/// <summary>
		/// Without a Y axis the legend shows no units text.
		/// </summary>
		string ILegendBoxItem.UnitsText
		{
			get { return this.m_yAxis == null ? string.Empty : this.m_yAxis.m_units.m_strTitleText; }
		}

		/// <summary>
		/// The legend scale is shown exactly when the palette is used for line coloring.
		/// </summary>
		bool ILegendBoxItem.RenderWithScale
		{
			get { return this.m_bUsePalette; }
		}

		double ILegendBoxItem.ContourLineWidth
		{
			get { return 0; }
		}

		ValueRangePalette ILegendBoxItem.Palette
		{
			get { return this.m_palette; }
		}

		ColorRD ILegendBoxItem.ToneColor
		{
			get { return ColorRD.Transparent; }
		}

		SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
		{
			// Always PalettedByY for this series.
			get { return SurfaceFillStyle.PalettedByY; }
		}

		BorderedFilledTitle ILegendBoxItem.YAxisUnits
		{
			get { return this.m_yAxis != null ? this.m_yAxis.m_units : null; }
		}

		/// <summary>
		/// Draws the legend sample: a horizontal line segment and one point centred on it. The
		/// cached draw data is rebuilt only on first use or when the legend box is dragged or
		/// scrolled. Drawing is clipped to the legend box client area.
		/// </summary>
		void ILegendBoxItem.whdex(int nLeft, int nTop, int nWidth, int nHeight, bool bFirstTimeOrResized, IRenderingEngine renderingEngine, LegendBoxBase legendBox)
		{
			// The PointLineSeriesBase legend icon. Names: m_ddLegendIconLine/Point -> m_legendLineSample/m_legendPointSample,
			// CalculateLegendBoxClientAreaRectangle -> LightningChart.ibiqr, m_textureIcon/m_bitmapData ->
			// m_iTextureResourceImage/m_bitmapImageRd, line colour -> natja; the rebuild condition is the caller's bool, as BlockSeriesBase's.
			if (!(this.m_Parent is ViewXY))
				return;

			// The line icon is a horizontal two-point segment from (nLeft, nTop) to (nLeft +
			// nWidth, nTop) drawn with the series line style; the old draw data is disposed before
			// the new one is made.
			if (this.m_bLineVisible)
			{
				if (m_legendLineSample == null || bFirstTimeOrResized)
				{
					ElvaRo.RenderingDefinitions.PointFloat[] aPoints = new ElvaRo.RenderingDefinitions.PointFloat[2] { new ElvaRo.RenderingDefinitions.PointFloat(nLeft, nTop), new ElvaRo.RenderingDefinitions.PointFloat(nLeft + nWidth, nTop) };
					DrawData.DisposeAndNull(ref this.m_legendLineSample);
					this.m_legendLineSample = renderingEngine.MakeLegendIconLineDrawData(nWidth, aPoints, false, (float)m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern), (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
				}
				// Nothing is drawn when the legend client area is empty; otherwise the clip
				// rectangle is saved, set to the client area and restored after drawing.
				RectangleRD rectClient = LightningChart.ibiqr(legendBox, false);
				if (rectClient.Width > 0 && rectClient.Height > 0)
				{
					RectangleRD rectBak = renderingEngine.GetClipRect();
					renderingEngine.SetClipRect(rectClient);
					renderingEngine.DrawWithDrawData(this.m_legendLineSample);
					renderingEngine.SetClipRect(rectBak);
				}
			}

			if (this.m_bPointsVisible)
			{
				if (this.m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					// A lost bitmap texture is created again.
					if (this.m_pointStyle.m_iTextureResourceImage < 0 || renderingEngine.IsTextureDisposed(this.m_pointStyle.m_iTextureResourceImage))
					{
						// A texture id below 0 or a disposed texture is created again from the
						// point style's bitmap and alpha level before the icon is built.
						this.m_pointStyle.m_iTextureResourceImage = renderingEngine.CreateTexture(this.m_pointStyle.m_bitmapImageRd, this.m_pointStyle.m_iBitmapAlphaLevel);
					}
				}
				// The point style is scaled to fit the icon for this build only, keeping its aspect ratio, and restored after.
				if (m_legendPointSample == null || bFirstTimeOrResized)
				{
					float fOldWidth = (float)m_pointStyle.m_dWidth;
					float fOldHeight = (float)m_pointStyle.m_dHeight;
					float fOldBorder = (float)m_pointStyle.m_dBorderWidth;
					// The icon is half the legend cell on its longer side with the shape's aspect
					// ratio kept. Example: a 20 by 10 point style (fWH 2) in a 40 by 16 cell gives
					// width 20 and height 0.5 * 16 / 2 = 4; a 10 by 20 style (fWH 0.5) gives width
					// 0.5 * 40 * 0.5 = 10 and height 8.
					float fWH = fOldWidth / fOldHeight;
					if (fWH < 1)
					{
						this.m_pointStyle.m_dWidth = 0.5f * nWidth * fWH;
						this.m_pointStyle.m_dHeight = 0.5f * nHeight;
					}
					else
					{
						this.m_pointStyle.m_dWidth = 0.5f * nWidth;
						this.m_pointStyle.m_dHeight = 0.5f * nHeight / fWH;
					}
					// A nonzero border is shown at width 2 on the icon; a borderless style stays
					// borderless.
					if (0 < this.m_pointStyle.m_dBorderWidth)
						this.m_pointStyle.m_dBorderWidth = 2;
					int x0 = nLeft;
					int y0 = nTop;
					// Flag shapes are anchored by rotating the vector (0, nHeight) by the style
					// angle and moving the anchor by a quarter of it. Example: angle 0 and nHeight
					// 16 leave X unchanged and move y0 down by 4.
					if (m_pointStyle.m_enumShape == Shape.Flag || m_pointStyle.m_enumShape == Shape.FlagLightning)
					{
						float fAngle = (float)MathRoutines.DegreesAsRadians(m_pointStyle.m_dAngle);
						Vector2 position = new Vector2(0, nHeight);
						Vector4 transformedPos = Vector2.Transform(position, Matrix.RotationZ(fAngle));
						position.X = transformedPos.X / 4;
						position.Y = transformedPos.Y / 4;
						x0 -= (int)position.X;
						y0 += (int)position.Y;
					}
					// The texture is created here only when its id is still negative.
					if (m_pointStyle.m_enumShape == Shape.Bitmap && m_pointStyle.m_iTextureResourceImage < 0)
					{
						m_pointStyle.m_iTextureResourceImage = renderingEngine.CreateTexture(m_pointStyle.m_bitmapImageRd, m_pointStyle.m_iBitmapAlphaLevel);
					}
					// One point, centred horizontally on the icon (integer half of nWidth) at the
					// line's Y.
					ElvaRo.RenderingDefinitions.PointFloat[] aIconPoint = new ElvaRo.RenderingDefinitions.PointFloat[1] { new ElvaRo.RenderingDefinitions.PointFloat(x0 + nWidth / 2, y0) };
					renderingEngine.MakeShapeListDrawData(ref this.m_legendPointSample, aIconPoint, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(this.m_pointStyle), true, false, null, PointColoringTarget.Off);
					// The real point style is restored right after the build, so the scaled size
					// is used only in the legend draw data.
					this.m_pointStyle.m_dWidth = fOldWidth;
					this.m_pointStyle.m_dHeight = fOldHeight;
					this.m_pointStyle.m_dBorderWidth = fOldBorder;
				}
				RectangleRD rectBox = LightningChart.ibiqr(legendBox, false);
				if (rectBox.Width > 0 && rectBox.Height > 0)
				{
					RectangleRD rectBak = renderingEngine.GetClipRect();
					// Point icons are drawn anti-aliased; the previous setting is restored.
					bool bAA = renderingEngine.AntiAliasActive();
					renderingEngine.EnableAntiAlias(true);
					renderingEngine.SetClipRect(rectBox);
					renderingEngine.DrawWithDrawData(this.m_legendPointSample);
					renderingEngine.SetClipRect(rectBak);
					renderingEngine.EnableAntiAlias(bAA);
				}
			}
		}

		/// <summary>
		/// Metafile variant of the legend icon: it rebuilds the line and point paths on every call
		/// and clips to the rectangle that ibiqr returns when asked with true.
		/// </summary>
		void ILegendBoxItem.whdey(int nLeft, int nTop, int nWidth, int nHeight, gtawf graphicsMetafile, LegendBoxBase legendBox)
		{
			if (!(this.m_Parent is ViewXY))
				return;

			RectangleRD rectStored = LightningChart.ibiqr(legendBox, true);

			if (this.m_bLineVisible)
			{
				// The line join is forced to mitered only while the path is built and then
				// restored on the style.
				ElvaRo.RenderingDefinitions.LineJointMitering lineJoinOld = this.m_lineStyle.natjn;
				this.m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
				ElvaRo.RenderingEngines.Gdi.DrawDataGdi pathLine = graphicsMetafile.dyclx(nWidth, new ElvaRo.RenderingDefinitions.PointFloat[2] { new ElvaRo.RenderingDefinitions.PointFloat(nLeft, nTop), new ElvaRo.RenderingDefinitions.PointFloat(nLeft + nWidth, nTop) }, this.m_lineStyle);
				this.m_lineStyle.natjn = lineJoinOld;

				if ((rectStored.Width > 0) && (rectStored.Height > 0))
				{
					RectangleRD rectForReset = graphicsMetafile.dyckz();
					graphicsMetafile.dycla(rectStored);
					graphicsMetafile.dyckj(pathLine, true);
					graphicsMetafile.dycla(rectForReset);
				}
			}

			if (this.m_bPointsVisible)
			{
				// Same icon sizing as the rendering-engine variant, done in double precision on
				// the style values, which are restored after the path is made.
				double dOldWidth = m_pointStyle.m_dWidth;
				double dOldHeight = m_pointStyle.m_dHeight;
				double dOldBorder = m_pointStyle.m_dBorderWidth;

				float fWH = (float)(dOldWidth / dOldHeight);
				if (fWH < 1)
				{
					this.m_pointStyle.m_dWidth = 0.5 * nWidth * fWH;
					this.m_pointStyle.m_dHeight = 0.5 * nHeight;
				}
				else
				{
					this.m_pointStyle.m_dWidth = 0.5 * nWidth;
					this.m_pointStyle.m_dHeight = 0.5 * nHeight / fWH;
				}

				if (0 < this.m_pointStyle.m_dBorderWidth)
					this.m_pointStyle.m_dBorderWidth = 2;

				int nPointPointLeft = nLeft;
				int nPointPointTop = nTop;
				if (m_pointStyle.m_enumShape == Shape.Flag || m_pointStyle.m_enumShape == Shape.FlagLightning)
				{
					float fAngle = (float)MathRoutines.DegreesAsRadians(m_pointStyle.m_dAngle);
					Vector2 v1 = new Vector2(0.0f, nHeight);
					Vector4 v = Vector2.Transform(v1, Matrix.RotationZ(fAngle));
					v1.X = v.X / 4.0f;
					v1.Y = v.Y / 4.0f;
					nPointPointLeft -= (int)v1.X;
					nPointPointTop += (int)v1.Y;
				}

				ElvaRo.RenderingEngines.Gdi.DrawDataGdi pathPoint = graphicsMetafile.dyclv(new ElvaRo.RenderingDefinitions.PointFloat[1] { new ElvaRo.RenderingDefinitions.PointFloat(nPointPointLeft + nWidth / 2, nPointPointTop) }, this.m_pointStyle, null);

				this.m_pointStyle.m_dWidth = dOldWidth;
				this.m_pointStyle.m_dHeight = dOldHeight;
				this.m_pointStyle.m_dBorderWidth = dOldBorder;

				if ((rectStored.Width > 0) && (rectStored.Height > 0))
				{
					RectangleRD rectForReset = graphicsMetafile.dyckz();
					graphicsMetafile.dycla(rectStored);
					graphicsMetafile.dyckj(pathPoint, true);
					graphicsMetafile.dycla(rectForReset);
				}

				// The point path is disposed after it is drawn into the metafile.
				pathPoint?.Dispose();
			}
		}

		/// <summary>
		/// No engine implements FreeResource; used by its two callers here: the points texture is
		/// disposed and the reference cleared.
		/// </summary>
		private static void FreeResource(ref object resource)
		{
			(resource as IDisposable)?.Dispose();
			resource = null;
		}

		/// <summary>
		/// Called by FreeDrawData after caches and statistics are reset and before
		/// m_iLastUpdatedIndex returns to -1.
		/// </summary>
		internal virtual void OnDrawDataFreed()
		{
		}

		internal virtual bool HasPoints()
		{
			return 0 < m_iPointCount;
		}

		/// <summary>
		/// Without a title the name is empty and false is returned; with a title the name is
		/// returned even when false says the series is not shown in the legend box.
		/// </summary>
		internal override bool GetSeriesName(out string pSeriesName)
		{
			if (m_title == null)
			{
				pSeriesName = "";
				return false;
			}

			pSeriesName = m_title.m_strTitleText;
			return this.m_bShowInLegendBox;
		}

		internal override ColorRD GetToneColor()
		{
			return m_title.m_color;
		}

		internal override SeriesTitle GetSeriesTitle()
		{
			return m_title;
		}

		internal override int GetPointCount()
		{
			return m_iPointCount;
		}

		#endregion

		/// <summary>
		/// The series counts as licensed when its chart holds a licence
		/// (the chart's licence status above 0, as the chart's own checks test it). With no licence the
		/// setters below leave a null style null.
		/// </summary>
		internal bool m_bLicensed
		{
			// The setters below use this to decide whether a null assignment is replaced with a
			// newly created default object.
			get { return m_Chart != null && m_Chart.LicenseStatus > 0; }
		}

		#region SetLineStyle(...)

		/// <summary>
		/// The current style is disposed only when a different object is assigned, so assigning the
		/// same instance keeps it alive; a non-null style is re-parented to this series.
		/// </summary>
		private void SetLineStyle(LineStyle pLineStyle)
		{
			if (m_lineStyle != null && m_lineStyle != pLineStyle)
				m_lineStyle.Dispose();

			m_lineStyle = pLineStyle;
			if (m_lineStyle != null)
				m_lineStyle.ChangeParentChartNode(this);
			else
			{
				if (m_bLicensed)
					CreateLineStyle();
			}
		}

		#endregion

		#region SetPointStyle(...)

		private void SetPointStyle(PointShapeStyle pPointStyle)
		{
			if (this.m_pointStyle != null && this.m_pointStyle != pPointStyle)
				this.m_pointStyle.Dispose();

			this.m_pointStyle = pPointStyle;
			if (this.m_pointStyle != null)
				this.m_pointStyle.ChangeParentChartNode(this);
			else
			{
				if (this.m_bLicensed)
					CreatePointStyle();
			}
		}

		#endregion

		#region SetTitle(...)

		/// <summary>
		/// Delegates to the base overload that replaces the referenced title field.
		/// </summary>
		private void SetTitle(SeriesTitle pTitle)
		{
			SetTitle(ref m_title, pTitle);
		}

		#endregion

		#region SetPalette(...)

		/// <summary>
		/// The palette's actual steps are updated after it is attached, and again after a default
		/// palette is created for a null assignment.
		/// </summary>
		private void SetPalette(ValueRangePalette pPalette)
		{
			if (m_palette != null && m_palette != pPalette)
				m_palette.Dispose();

			m_palette = pPalette;
			if (m_palette != null)
			{
				m_palette.ChangeParentChartNode(this);
				m_palette.UpdateStepsActual();
			}
			else
			{
				if (m_bLicensed)
				{
					CreatePalette();
					if (m_palette != null)
						m_palette.UpdateStepsActual();
				}
			}
		}

		#endregion

		#region SetDataBreaking(...)

		/// <summary>
		/// Creates the new object if null or attaches to the parent if not null.
		/// </summary>
		private void SetDataBreaking(DataBreakingOptions pData_breaking_options)
		{
			// Same replace pattern as the styles: dispose a different old object, re-parent a new
			// one, create defaults for null only when licensed.
			if (m_dataBreaking != null && m_dataBreaking != pData_breaking_options)
				m_dataBreaking.Dispose();

			m_dataBreaking = pData_breaking_options;
			if (m_dataBreaking != null)
				m_dataBreaking.ChangeParentChartNode(this);
			else
			{
				if (m_bLicensed)
					CreateDataBreaking();
			}
		}

		#endregion

		#region ResetAllDrawingData(...)

		/// <summary>
		/// FreeDrawData data.
		/// Called also when m_dataTracking is modified.
		/// </summary>
		internal override void FreeDrawData(bool bImmediately = false)
		{
			// The base resets run first; everything below only clears caches, so the data points
			// themselves are untouched.
			base.FreeDrawData(bImmediately);

			if (m_title != null)
				m_title.FreeDrawData();

			// After this IsPositionOver finds no line or point hits until the draw code rebuilds
			// the indexes.
			m_listLineSpatialIndexes.DisposeAllAndClear();
			m_listLineHitGeometries.DisposeAllAndClear();
			m_listPointSpatialIndexes.DisposeAllAndClear();
			m_listPointHitGeometries.DisposeAllAndClear();
			RenderPrimitive.Free(ref this.m_lineGeometry);
			RenderPrimitive.Free(ref this.m_pointsGeometry);

			if (m_pointStyle != null)
				m_pointStyle.ReleaseGraphicsResources();

			m_dLastRenderedValue = double.MinValue;
			m_fScrollOffset = 0;
			m_fScrollOffsetRemainder = 0;

			// Both dirty flags are set, so the next update rebuilds the data of both passes.
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			m_iUploadedStart = 0;
			m_iUploadedCount = 0;
			m_dLastDrawnX = double.MinValue;
			m_iDrawnStartIndex = 0;
			m_iDrawnEndIndex = 0;

			m_iLastDrawnIndex = -1;
			m_iLastScrollIndex = -1;

			m_fAccumulatedShift = 0;

			m_bDrawDataCreated = false;

			// The texture is freed through the device only when one is available, but the
			// reference is dropped in every case.
			if (m_pointsTexture != null)
			{
				if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_rd != null)
					FreeResource(ref m_pointsTexture);
				m_pointsTexture = null;
			}

			if (m_listColumnGroups != null)
				m_listColumnGroups.Clear();

			if (m_listSweepColumnGroups != null)
				m_listSweepColumnGroups.Clear();

			if (0 <= m_iPointsResourceId)
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_iPointsResourceId);

			m_fAccumulatedShift = 0;

			// The total point count is kept while the visible statistics return to their inverted,
			// invalid state.
			m_stat.PointCount = m_iPointCount;
			m_stat.VisiblePointCount = 0;
			m_stat.VisibleXMax = double.MinValue;
			m_stat.VisibleXMin = double.MaxValue;
			m_stat.VisibleYMax = double.MinValue;
			m_stat.VisibleYMin = double.MaxValue;
			m_stat.StatDataValid = false;

			// Event markers free their own draw data with the same bImmediately flag.
			if (m_listSeriesEventMarkers != null)
			{
				foreach(SeriesEventMarker pSeriesEventMarker in m_listSeriesEventMarkers)
					pSeriesEventMarker.FreeDrawData(bImmediately);
			}

			OnDrawDataFreed();

			m_iLastUpdatedIndex = -1;
		}

		#endregion

		#region CreateContinuousSeriesRenderData(...)

		/// <summary>
		/// Overload for callers that do not need the per-point data indices.
		/// </summary>
		/// <summary>The chart's name for CreateContinuousSeriesRenderData.</summary>
		internal List<ElvaRo.RenderingDefinitions.PointFloat[]> uqrxm(double dTranformationSegment_X_Begin, double dTranformationSegment_Y_Begin, int nTranformationSegment_width, int nTranformationSegment_height, int nLinePointLeft, int nLinePointTop, double dVisiblePointCoord_YBegin, int nVisiblePointBeginCoordX, double dVisiblePointBeginEndX, bool bPointsPresent, out List<int[]> listIndexesPerFillPath_Line, out List<int[]> listIndexesPerFillPath_Points, bool bReturnRenderPoints = true)
		{
			// Forwards every argument unchanged to CreateContinuousSeriesRenderData.
			return CreateContinuousSeriesRenderData(dTranformationSegment_X_Begin, dTranformationSegment_Y_Begin, nTranformationSegment_width, nTranformationSegment_height, nLinePointLeft, nLinePointTop, dVisiblePointCoord_YBegin, nVisiblePointBeginCoordX, dVisiblePointBeginEndX, bPointsPresent, out listIndexesPerFillPath_Line, out listIndexesPerFillPath_Points, bReturnRenderPoints);
		}

		/// <summary>
		/// Overload for callers that need no per-point data indices; the indices from the full
		/// overload are discarded.
		/// </summary>
		internal virtual List<ElvaRo.RenderingDefinitions.PointFloat[]> CreateContinuousSeriesRenderData(double dTranformationSegment_X_Begin, double dTranformationSegment_Y_Begin, int nTranformationSegment_width, int nTranformationSegment_height, int nLinePointLeft, int nLinePointTop, double dVisiblePointCoord_YBegin, int nVisiblePointBeginCoordX, double dVisiblePointBeginEndX, bool bPointsPresent, out List<int[]> listIndexesPerFillPath_Line, out List<int[]> listIndexesPerFillPath_Points, bool bReturnRenderPoints = true)
		{
			int[] apPointIndeces;
			return this.CreateContinuousSeriesRenderData(dTranformationSegment_X_Begin, dTranformationSegment_Y_Begin, nTranformationSegment_width, nTranformationSegment_height, nLinePointLeft, nLinePointTop, dVisiblePointCoord_YBegin, nVisiblePointBeginCoordX, dVisiblePointBeginEndX, out apPointIndeces, bPointsPresent, out listIndexesPerFillPath_Line, out listIndexesPerFillPath_Points, bReturnRenderPoints);
		}

		/// <summary>
		/// This class produces no render data: null, an empty index array and null path lists;
		/// subclasses return the actual point arrays.
		/// </summary>
		internal virtual List<ElvaRo.RenderingDefinitions.PointFloat[]> CreateContinuousSeriesRenderData(double dTranformationSegment_X_Begin, double dTranformationSegment_Y_Begin, int nTranformationSegment_width, int nTranformationSegment_height, int nLinePointLeft, int nLinePointTop, double dVisiblePointCoord_YBegin, int nVisiblePointBeginCoordX, double dVisiblePointBeginEndX, out int[] apPointIndeces, bool bPointsPresent, out List<int[]> listIndexesPerFillPath_Line, out List<int[]> listIndexesPerFillPath_Points, bool bReturnRenderPoints = true)
		{
			apPointIndeces = new int[0];
			listIndexesPerFillPath_Line = null;
			listIndexesPerFillPath_Points = null;

			return null;
		}

		#endregion

		#region GetRenderData(...)

		/// <summary>
		/// If no wrapping is implemented, then only one point array is returned.
		/// </summary>
		internal virtual ElvaRo.RenderingDefinitions.PointFloat[] GetRenderData(double dTranformationSegment_X_Begin, double dTranformationSegment_Y_Begin, int nTranformationSegment_width, int nTranformationSegment_height, int nLinePointLeft, int nLinePointTop, double dVisiblePointCoord_YBegin, int nVisiblePointBeginCoordX, double dVisiblePointBeginEndX, out int[] apPointIndeces)
		{
			// Returns null with no indices here; subclasses return the actual point array.
			apPointIndeces = new int[0];
			return null;
		}

		/// <summary>
		/// If no wrapping is implemented, then only one point array is returned.
		/// </summary>
		internal virtual ElvaRo.RenderingDefinitions.PointFloat[] GetRenderData(double dTranformationSegment_X_Begin, double dTranformationSegment_Y_Begin, int nTranformationSegment_width, int nTranformationSegment_height, int nLinePointLeft, int nLinePointTop, double dVisiblePointCoord_YBegin, int nVisiblePointBeginCoordX, double dVisiblePointBeginEndX)
		{
			// Calls the overload with indices and discards them.
			int[] bTempDataPointIndeces = new int[0];
			return this.GetRenderData(dTranformationSegment_X_Begin, dTranformationSegment_Y_Begin, nTranformationSegment_width, nTranformationSegment_height, nLinePointLeft, nLinePointTop, dVisiblePointCoord_YBegin, nVisiblePointBeginCoordX, dVisiblePointBeginEndX, out bTempDataPointIndeces);
		}

		#endregion

		#region Min / max queries

		/// <summary>
		/// The three range queries report false with zero outputs until a subclass provides the
		/// data.
		/// </summary>
		public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			yMin = 0;
			yMax = 0;
			return false;
		}

		public virtual bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			yMin = 0;
			yMax = 0;
			return false;
		}

		public virtual bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;
			return false;
		}

		#endregion

		/// <summary>
		/// After this the next legend draw builds both icons again because they are null.
		/// </summary>
		internal override void FreeLegendSamples()
		{
			base.FreeLegendSamples();
			DrawData.DisposeAndNull(ref this.m_legendLineSample);
			DrawData.DisposeAndNull(ref this.m_legendPointSample);
		}

		/// <summary>
		/// In this class Clear drops only the cached draw data; m_iPointCount is left as it is.
		/// </summary>
		public override void Clear()
		{
			FreeDrawData(false);
		}

		#region FindNearestPointByValue(...)

		/// <summary>
		/// Finds the data point nearest to the given value pair, measured in screen distance.
		/// </summary>
		internal bool FindNearestPointByValue(double dX, double dY, out double dNearestX, out double dNearestY, out int iNearestIndex, PointsType pointsType, SeriesPoint[] aPoints, SeriesErrorPoint[] aErrorPoints)
		{
			iNearestIndex = -1;
			dNearestX = 0;
			dNearestY = 0;
			// The count is read once; aPoints or aErrorPoints, chosen by pointsType, must hold at
			// least this many entries.
			int iPointCount = m_iPointCount;

			if (m_xAxis == null || m_yAxis == null || m_Chart == null || m_Chart.m_viewXY == null)
				return false;

			bool bStandardPoints = pointsType == PointsType.Points;

			if (m_xAxis.m_scaleType == ScaleType.Linear && m_yAxis.m_scaleType == ScaleType.Linear)
			{
				double dMinSqDist = double.MaxValue;
				// On linear axes value differences are scaled to pixels instead of converting each
				// point. Example: chart width 800 with margins 50 and 50 gives 700 px; an X range
				// of 0..70 gives 10 px per unit, so a point 2 units away in X is 20 px away.
				double dXFactor = (m_Chart.lmtct - m_Chart.m_viewXY.m_margins.Left - m_Chart.m_viewXY.m_margins.Right) / (m_xAxis.m_dMaximum - m_xAxis.m_dMinimum);
				float fGraphTop, fGraphHeight;
				m_yAxis.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphHeight);
				double dYFactor = fGraphHeight / (m_yAxis.m_dMaximum - m_yAxis.m_dMinimum);

				for (int i = 0; i < iPointCount; i++)
				{
					double dDx = ((bStandardPoints ? aPoints[i].X : aErrorPoints[i].X) - dX) * dXFactor;
					double dDy = ((bStandardPoints ? aPoints[i].Y : aErrorPoints[i].Y) - dY) * dYFactor;
					double dSqDist = dDx * dDx + dDy * dDy;
					// Strict less-than keeps the first index among equally distant points.
					if (dSqDist < dMinSqDist)
					{
						dMinSqDist = dSqDist;
						iNearestIndex = i;
					}
				}
			}
			else
			{
				// Non-linear axes: the reference and every point go through the axes' coordinate
				// conversion, and squared pixel distances are compared.
				float fRefX = m_xAxis.ValueToCoord(dX, true);
				float fRefY = m_yAxis.ValueToCoordPx(dY);
				float fMinSqDist = float.MaxValue;

				for (int i = 0; i < iPointCount; i++)
				{
					float fPointX;
					float fPointY;
					if (bStandardPoints)
					{
						fPointX = m_xAxis.ValueToCoord(aPoints[i].X, true);
						fPointY = m_yAxis.ValueToCoordPx(aPoints[i].Y);
					}
					else
					{
						fPointX = m_xAxis.ValueToCoord(aErrorPoints[i].X, true);
						fPointY = m_yAxis.ValueToCoordPx(aErrorPoints[i].Y);
					}

					float fDx = fPointX - fRefX;
					float fDy = fPointY - fRefY;
					float fSqDist = fDx * fDx + fDy * fDy;
					if (fSqDist < fMinSqDist)
					{
						fMinSqDist = fSqDist;
						iNearestIndex = i;
					}
				}
			}

			// With no points the index stays -1 and the outputs stay zero.
			if (iNearestIndex < 0)
				return false;

			if (bStandardPoints)
			{
				dNearestX = aPoints[iNearestIndex].X;
				dNearestY = aPoints[iNearestIndex].Y;
			}
			else
			{
				dNearestX = aErrorPoints[iNearestIndex].X;
				dNearestY = aErrorPoints[iNearestIndex].Y;
			}
			return true;
		}

		#endregion

		/// <summary>
		/// This class solves no Y values and always reports NoPointsFound.
		/// </summary>
		internal virtual LineSeriesValueSolveResult SolveYValueAtXValue(double dXValue, int nStartIndex, int nEndIndex)
		{
			return new LineSeriesValueSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
		}

		#region IsPositionOver(...)

		/// <summary>
		/// Hit order: the chart and its rendering device must exist, DIP input is turned into
		/// pixels, the X must be on screen outside scale breaks, then the line is tested, then the
		/// points.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_Chart == null || m_Chart.m_rd == null)
				return false;

			if (useDIP)
				UserInteractiveObject.DipToPixels(ref x, ref y);

			if (!SeriesBaseXY.IsXCoordinateInScreenForScaleBreaks(x, y, m_xAxis))
				return false;

			if (m_bLineVisible)
			{
				for (int i = 0; i < m_listLineSpatialIndexes.Count; i++)
				{
					if (m_listLineSpatialIndexes[i].jdtsp(x, y, m_Chart.m_rd))
						return true;
				}

				for (int i = 0; i < m_listLineHitGeometries.Count; i++)
				{
					if (m_Chart.m_rd.IsMouseOverDrawData(m_listLineHitGeometries[i], x, y))
						return true;
				}
			}

			if (m_bPointsVisible)
			{
				// In LotsOfPixels mode a non-empty hit map decides alone; with no map the method
				// goes on to return false.
				if (m_pointsOptimization == PointsRenderOptimization.LotsOfPixels)
				{
					if (m_abPointsHitMap != null && m_abPointsHitMap.Length != 0)
					{
						y -= (int)m_pointsBitmapOrigin.Y;
						x -= (int)m_pointsBitmapOrigin.X;
						// Example: origin (100, 50), map width 200 and mouse (110, 53) give x 10,
						// y 3 and entry 3 * 200 + 10 = 610.
						int iMapIndex = y * m_iPointsHitMapWidth + x;
						if (y < 0 || x < 0 || m_abPointsHitMap.Length <= iMapIndex)
							return false;

						return m_abPointsHitMap[iMapIndex];
					}
				}
				else
				{
					for (int i = 0; i < m_listPointSpatialIndexes.Count; i++)
					{
						if (m_listPointSpatialIndexes[i].jdtsp(x, y, m_Chart.m_rd))
							return true;
					}

					for (int i = 0; i < m_listPointHitGeometries.Count; i++)
					{
						if (m_Chart.m_rd.IsMouseOverDrawData(m_listPointHitGeometries[i], x, y))
							return true;
					}
				}
			}

			return false;
		}

		#endregion

		public override void SetProperCursor()
		{
			// Selecting shows Hand unless dragging is disabled; Drag shows No unless the current
			// cursor is DragDrop; every other state shows Default.
			if (m_eInteraction == UserInteractiveObject.InteractionState.Selecting)
			{
				if (m_bDisableDragging)
					SetChartCursor(MouseCursors.Default);
				else
					SetChartCursor(MouseCursors.Hand);
				return;
			}

			if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
			{
				if (System.Windows.Forms.Cursor.Current != MouseCursors.DragDrop)
					SetChartCursor(MouseCursors.No);
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		#region ApplyCustomColoringAndShaping(...)

		internal bool HasCustomColoringHandler()
		{
			return m_customLinePointColoringAndShaping != null;
		}

		/// <summary>
		/// Only coloring is supported for modification.
		/// </summary>
		internal int[] ApplyCustomColoringAndShaping(ref ElvaRo.RenderingDefinitions.PointFloat[] aPoints, int nSweepPageIndex, bool bCanModifyCoords, bool bCanModifyColors, ref int[] dataPointIndices, ref int[] dataPointIndiceCount)
		{
			if (aPoints == null || aPoints.Length == 0)
				return null;

			if (this.m_customLinePointColoringAndShaping != null)
			{
				PointFloat[] _coords = new PointFloat[aPoints.Length];
				int[] _colors = new int[aPoints.Length];
				float fDpiXFactor = 1;
				float fDpiYFactor = 1;
				if (this.m_Chart != null)
				{
					// Without a chart the factors stay 1, so coordinates reach the handler
					// unscaled.
					fDpiXFactor = DpiHelper.DpiXFactor;
					fDpiYFactor = DpiHelper.DpiYFactor;
				}
				for (int index = 0; index < aPoints.Length; ++index)
				{
					_coords[index].X = aPoints[index].X / fDpiXFactor;
					_coords[index].Y = aPoints[index].Y / fDpiYFactor;
					// Every point starts with the line style color, so a handler that changes
					// nothing gets an array of one color.
					_colors[index] = this.LineStyle.natjm;
				}

				var e = new CustomLinePointColoringAndShapingEventArgs
				{
					CanModifyColors = bCanModifyColors,
					CanModifyCoords = bCanModifyCoords,
					Colors = _colors,
					Coords = _coords,
					Series = this,
					SweepPageIndex = nSweepPageIndex,
					DataPointIndices = dataPointIndices,
					HasDataPointIndices = dataPointIndices != null,
					DataPointIndiceCount = dataPointIndiceCount,
				};
				this.m_customLinePointColoringAndShaping(this, e);
				_coords = e.Coords;
				_colors = e.Colors;

				int nNewCoordCount = _coords.Length;
				// A handler that changes the coordinate count gets a new array of that length; the
				// result is stored in m_aCustomCoords and read later by GetSeriesColor.
				if (aPoints.Length != nNewCoordCount)
					aPoints = new ElvaRo.RenderingDefinitions.PointFloat[nNewCoordCount];

				for (int i = 0; i < nNewCoordCount; ++i)
				{
					aPoints[i].X = _coords[i].X * fDpiXFactor;
					aPoints[i].Y = _coords[i].Y * fDpiYFactor;
				}
				this.m_aCustomCoords = aPoints;
				return _colors;

			}
			return null;
		}

		#endregion

		#region IsDataBreakingEnabled(...)

		internal bool IsDataBreakingEnabled()
		{
			return this.m_dataBreaking != null && this.m_dataBreaking.m_bEnabled;
		}

		/// <summary>
		/// In NaN mode only NaN coordinates break the line; otherwise only exact equality with the
		/// break value does. Example: with value -1 and NaN mode off, -1.0 breaks and -0.999 does
		/// not.
		/// </summary>
		internal bool IsDataBreakValue(double coordinate)
		{
			return this.IsDataBreakingEnabled() && (this.m_dataBreaking.m_bNaNValue && double.IsNaN(coordinate)
                                                             || !this.m_dataBreaking.m_bNaNValue && coordinate == this.m_dataBreaking.m_dValue);
		}

		#endregion

		// In case of unknown or discontinuous rendering area, rendering data should contain more points, so lines could be rendered alone.
		internal void ConvertColumnsToRenderData(ref PixelColumn[] _data, int curveStart, ref PointFloat[] _renderData, ref int[] _pointIndeces, ref int[] _segmentsPerIndex)
		{
			// Each pixel column with points becomes up to four render points (first, the extremes,
			// last) through AddColumnPoints; arrays are trimmed to the final count at the end.
			int renderdataPointCount = 0;

			if (_data == null || _data.Length < 1)
			{
				// Empty input leaves an empty render array (a null one becomes an empty array);
				// the index arrays are left untouched.
				if (_renderData == null || _renderData.Length != 0)
					Array.Resize<PointFloat>(ref _renderData, 0);
				return;
			}

			for (int i = 0; i < _data.Length; ++i)
			{
				PixelColumn curData = _data[i];

				if (curData.PointCount < 1)
					continue;

				int pointStartIndex = renderdataPointCount;

				AddColumnPoints(curData, ref _renderData, ref renderdataPointCount);

				// Index arrays are filled only when both are given; they are indexed with the
				// render point count, so they must be at least that long.
				if (_pointIndeces != null && (_segmentsPerIndex != null))
				{
					for (int j = pointStartIndex; j < renderdataPointCount; j++)
					{
						// A zero entry counts as unset and takes the column's first data index;
						// the segment count adds up the points of every column that wrote that
						// slot.
						if (_pointIndeces[j] == 0)
							_pointIndeces[j] = curData.FirstDataIndex;
						_segmentsPerIndex[j] += curData.PointCount;
					}
				}
			}

			// The render array can have grown by doubling, so it is trimmed to the exact number of
			// points written.
			if (_renderData != null && _renderData.Length != renderdataPointCount)
				Array.Resize<PointFloat>(ref _renderData, renderdataPointCount);

            if (_pointIndeces != null && _pointIndeces.Length != renderdataPointCount)
			    Array.Resize<int>(ref _pointIndeces, renderdataPointCount);

            if (_segmentsPerIndex != null && _segmentsPerIndex.Length != renderdataPointCount)
			    Array.Resize<int>(ref _segmentsPerIndex, renderdataPointCount);
		}

		/// <summary>
		/// Writes a column's first value, the extremes in an order that keeps the path continuous,
		/// and its last value; AddRenderPoint drops exact repeats.
		/// </summary>
		private static void AddColumnPoints(PixelColumn curData, ref PointFloat[] _renderData, ref int renderdataPointCount)
		{
			float pointXCoord = curData.X;

			AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YFirst);

			// A single point or a flat column needs only first and last, which collapse to one
			// point when they are equal.
			if (curData.PointCount <= 1 || curData.YTop == curData.YBottom)
			{
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YLast);
				return;
			}

			// Visit the extremes in the order that keeps the line continuous between the first and the last value.
			if (curData.YLast == curData.YTop)
			{
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YBottom);
			}
			else if (curData.YLast == curData.YBottom)
			{
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YTop);
			}
			else if (curData.YFirst == curData.YTop)
			{
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YBottom);
			}
			else if (curData.YFirst == curData.YBottom)
			{
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YTop);
			}
			else
			{
				// Neither end is an extreme, so both extremes are written, top first: first, top,
				// bottom, last.
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YTop);
				AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YBottom);
			}

            AddRenderPoint(ref _renderData, ref renderdataPointCount, pointXCoord, curData.YLast);
		}

		private static void AddRenderPoint(ref PointFloat[] _renderData, ref int renderdataPointCount, float curX, float curY)
		{
			// A point equal to the previous one is skipped, which also merges the end of one
			// column with the start of the next when they match.
			if (renderdataPointCount > 0)
			{
				PointFloat last = _renderData[renderdataPointCount - 1];
				if (last.X == curX && last.Y == curY)
				{
					return;
				}
			}

			if (_renderData == null || renderdataPointCount >= _renderData.Length)
			{
				// Capacity starts at 4 and doubles when full: 4, 8, 16.
				int newLength = (_renderData == null || _renderData.Length == 0) ? 4 : (_renderData.Length * 2);
				Array.Resize<PointFloat>(ref _renderData, newLength);
			}

			_renderData[renderdataPointCount++] = new PointFloat(curX, curY);
		}

		#region Scroll drop of draw data

		// AxisX's scroll drop calls these two (for PointLineSeries, and for SampleDataSeries through this base): GetDrawDataFirstXCoord and
		// FreeDrawDataBeforeX over this class's line and point draw data: nauiq/nauir = m_ddLineList0/1, nauiu/nauiv = m_ddPointsList0/1
		// (gtayy.paodn = ListDrawData).

		/// <summary>
		/// Gets the first drawn X coordinate (the smallest, or the largest on a reversed axis) of the line and point draw data.
		/// Returns false when no draw data gave a coordinate.
		/// </summary>
		internal bool GetCursorSnapYPos(AxisX axisX, out float snapY)
		{
			// Only slot 0 of nauiq and nauiu is read, but every item of nauir and nauiv; on a
			// normal axis the smallest first X wins, on a reversed axis the largest. snapY
			// receives an X pixel coordinate.
			bool findMinimum = !axisX.m_bReversed;
			float min = float.MaxValue;
			float max = float.MinValue;
			float value;
			List<DrawData> list = new List<DrawData>();
			if (nauiq != null && 0 < nauiq.Count && nauiq[0].paodn != null) list.AddRange(nauiq[0].paodn);
			if (nauir != null) list.AddRange(nauir);
			if (nauiu != null && 0 < nauiu.Count && nauiu[0].paodn != null) list.AddRange(nauiu[0].paodn);
			if (nauiv != null) list.AddRange(nauiv);
			foreach (var item in list)
			{
				if (m_Chart.m_rd.GetFirstXCoord(item, out value))
				{
					if (findMinimum && value < min) min = value;
					else if (!findMinimum && value > max) max = value;
				}
			}
			// The untouched sentinel means no draw data reported a coordinate, and false is
			// returned.
			if (findMinimum)
			{
				snapY = min;
				return snapY < float.MaxValue;
			}
			snapY = max;
			return snapY > float.MinValue;
		}

		/// <summary>
		/// Deletes the line and point rendering data older than xValue (after it on a reversed axis).
		/// </summary>
		internal void ClipGeometriesAtX(AxisX axisX, double xValue)
		{
			// The value is turned into a non-DPI pixel coordinate, and every slot of both kinds is
			// clipped, after the coordinate on a reversed axis and before it otherwise.
			float coord = axisX.ValueToCoordNonDPI(xValue);
			List<DrawData> list = new List<DrawData>();
			if (nauiq != null) foreach (var paged in nauiq) list.AddRange(paged.paodn);
			if (nauir != null) list.AddRange(nauir);
			if (nauiu != null) foreach (var paged in nauiu) list.AddRange(paged.paodn);
			if (nauiv != null) list.AddRange(nauiv);
			foreach (var item in list)
			{
				if (axisX.m_bReversed) m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
				else m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
			}
		}

		#endregion

		#region Mark invalid block data sets

		/// <summary>
		/// Marks blocks of points (previously rendered) to be removed if they are before the new xMin point.
		/// </summary>
		internal void RemoveGroupsBeforeX(AxisX pAxisX, double dXMin)
		{
			// Walks back from the last group while fXMin lies inside a group, then moves the
			// groups after the stop to the front. Example: of five groups, 3 and 4 contain fXMin
			// and group 2 does not, so nIndex becomes 3 and only groups 3 and 4 remain. When the
			// last group misses fXMin, or every group contains it, nothing is removed.
			float fXMin = pAxisX.ValueToCoordF(dXMin, false, null);

			if ((m_listColumnGroups != null) && (0 < m_listColumnGroups.Count))
			{
				int nIndex = m_listColumnGroups.Count - 1;
				while (0 <= nIndex
				     && (m_listColumnGroups[nIndex].Left <= fXMin && fXMin <= m_listColumnGroups[nIndex].Right))
				{
					nIndex--;
				}

				nIndex++;

				if (0 < nIndex && nIndex < m_listColumnGroups.Count)
				{
					for (int i = nIndex; i < m_listColumnGroups.Count; i++)
						m_listColumnGroups[i - nIndex] = m_listColumnGroups[i];

					m_listColumnGroups.RemoveRange(m_listColumnGroups.Count - nIndex, nIndex);
				}
			}

			// Sweep-page groups are always dropped entirely.
			if (m_listSweepColumnGroups != null)
				m_listSweepColumnGroups.Clear();
		}

		#endregion

		#region FindGroupIndexForCoord(...)

		/// <summary>
		/// Find the index of the first segment containing the point with the given X value and rendered near to the given X coordinate.
		/// </summary>
		internal virtual int FindGroupIndexForCoord(float dXCoord, out int nValueValidity)
		{
			// The page comes from the X axis area of the coordinate: 0 searches the main groups,
			// anything else the sweep groups. A group containing the coordinate is returned at
			// once; otherwise the group with the nearest edge wins. Example: groups [10, 20] and
			// [40, 60] with coordinate 33 give edge distances 23, 13, 7 and 27, so index 1.
			NearestGroupSearch search;
			search.MinDistance = float.MaxValue;
			search.Index = -1;

			nValueValidity = m_xAxis.GetAreaIndexOfCoordF(dXCoord);

			if (nValueValidity == 0)
			{
				for (int i = 0; i < m_listColumnGroups.Count; i++)
				{
					if (m_listColumnGroups[i].Left <= dXCoord && dXCoord <= m_listColumnGroups[i].Right)
					{
						return i;
					}

					UpdateNearestGroup(m_listColumnGroups[i].Left - dXCoord, i, ref search);
					UpdateNearestGroup(m_listColumnGroups[i].Right - dXCoord, i, ref search);
				}
			}
			else
			{
				for (int i = 0; i < m_listSweepColumnGroups.Count; i++)
				{
					if (m_listSweepColumnGroups[i].Left <= dXCoord && dXCoord <= m_listSweepColumnGroups[i].Right)
					{
						return i;
					}

					UpdateNearestGroup(m_listSweepColumnGroups[i].Left - dXCoord, i, ref search);
					UpdateNearestGroup(m_listSweepColumnGroups[i].Right - dXCoord, i, ref search);
				}
			}

			if (0 <= search.Index)
			{
				return search.Index;
			}

			// No group at all: both the page and the result are -1, which makes
			// SolveCursorPointOnLine return NaN.
			nValueValidity = -1;
			return -1;
		}

		#endregion

		#region GetSpatialIndexSlot(...)

		/// <summary>
		/// Finds or creates the spatial index slot matching the current X axis scale state.
		/// </summary>
		internal virtual int GetSpatialIndexSlot()
		{
			// In any scroll mode there is a single slot 0, created for the line or points only
			// when they are visible.
			if (this.m_xAxis == null)
				return -1;

			if (this.m_xAxis.m_enumScrollMode != XAxisScrollMode.None)
			{
				if (m_bLineVisible && m_listLineSpatialIndexes.Count < 1)
					m_listLineSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));

				if (m_bPointsVisible && m_listPointSpatialIndexes.Count < 1)
					m_listPointSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));

				return 0;
			}

			// Otherwise the first line slot, then the first point slot, whose jdtso accepts the
			// axis's current scale-state key is reused.
			int bIndex = -1;
			if (0 < m_listLineSpatialIndexes.Count)
			{
				for (int i = 0; i < m_listLineSpatialIndexes.Count; i++)
				{
					if (m_listLineSpatialIndexes[i].jdtso(m_xAxis.m_scaleStateKey))
					{
						bIndex = i;
						break;
					}
				}
			}
			if (bIndex < 0)
			{
				for (int i = 0; i < m_listPointSpatialIndexes.Count; i++)
				{
					if (m_listPointSpatialIndexes[i].jdtso(m_xAxis.m_scaleStateKey))
					{
						bIndex = i;
						break;
					}
				}
			}
			// With no match a slot is added to both lists and the index is the last slot of the
			// line list.
			if (bIndex < 0)
			{
				m_listLineSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));
				m_listPointSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));
				bIndex = m_listLineSpatialIndexes.Count - 1;
			}
			// Lists of visible parts are padded so that the returned index exists in them.
			if (m_bLineVisible == true)
				while (m_listLineSpatialIndexes.Count < bIndex + 1)
					m_listLineSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));
			if (m_bPointsVisible == true)
				while (m_listPointSpatialIndexes.Count < bIndex + 1)
					m_listPointSpatialIndexes.Add(new SpatialIndex(m_xAxis.m_scaleStateKey));

			return bIndex;
		}

		#endregion

		#region UpdateAxisScaling(...)

		/// <summary>
		/// This class gives no per-index values through IDataReader, only the point count.
		/// </summary>
		double IDataReader.ycjiy(int nIndex)
		{
			throw new NotSupportedException();
		}

		double IDataReader.ycjiz(int nIndex)
		{
			throw new NotSupportedException();
		}

		int IDataReader.ycjja()
		{
			return m_iPointCount;
		}

		/// <summary>
		/// Valid statistics first copy the visible Y range into the outputs. A template index of 0
		/// or more takes the reader's value at that index as VisibleXMax and marks the statistics
		/// valid; a negative index marks them invalid and returns yMin double.MaxValue and yMax
		/// double.MinValue.
		/// </summary>
		internal void UpdateStatisticsFromReader(IDataReader pIDR, ref double yMin, ref double yMax, int nTemplIndex)
		{
			if (m_stat.StatDataValid)
			{
				yMin = m_stat.VisibleYMin;
				yMax = m_stat.VisibleYMax;
			}

			if (0 <= nTemplIndex)
			{
				this.m_stat.VisibleXMax = pIDR.ycjiy(nTemplIndex);

				m_stat.StatDataValid = true;
			}
			else
			{
				m_stat.StatDataValid = false;

				yMin = double.MaxValue;
				yMax = double.MinValue;
			}
		}

		#endregion

		#region OffsetPointCoordinates(...)

		/// <summary>
		/// Shifts the X coordinates of the stored columns of the given page.
		/// </summary>
		internal void OffsetColumnCoordinates(int nAxis, float fOffset)
		{
			// Page 0 shifts the main groups, any other page the sweep groups; every column X and
			// both group bounds move by the same offset, and a zero offset does nothing.
			if (fOffset == 0)
				return;

			List<ColumnGroup<PixelColumn>> pList = null;
			if (nAxis == 0)
				pList = m_listColumnGroups;
			else
				pList = m_listSweepColumnGroups;

			if ((pList != null) && (0 < pList.Count))
			{
				for (int j = 0; j < pList.Count; j++)
				{
					for (int i = 0; i < pList[j].Items.Length; i++)
						pList[j].Items[i].X += fOffset;

					pList[j].Left += fOffset;

					pList[j].Right += fOffset;
				}
			}
		}

		// LightningChart.LineSeriesDrawData calls mdmdf(bufferIndex, shiftPixels) right after it shifts or merges that page's line geometry by shiftPixels in
		// scrolling mode. The stored columns of the page (the cursor's search data) move with the geometry: OffsetColumnCoordinates, the one
		// (page, offset) member of the series classes.
		internal void mdmdf(int nAxis, float fOffset) { OffsetColumnCoordinates(nAxis, fOffset); }

		/// <summary>
		/// Shifts the data point indices of the stored columns and drops columns whose index becomes negative.
		/// </summary>
		internal void OffsetDataPointIndices(int nOffset)
		{
			// Adds the offset to every column's first data index on both pages and removes as many
			// columns from the front as became negative, which assumes indices rise through each
			// group. Example: [0, 3, 7, 12] with offset -5 becomes [-5, -2, 2, 7], and the two
			// front columns are removed, leaving [2, 7].
			if (nOffset == 0)
				return;

			if ((m_listColumnGroups != null) && (0 < m_listColumnGroups.Count))
			{
				for (int j = 0; j < m_listColumnGroups.Count; j++)
				{
					int nSplicedPointCount = 0;
					for (int i = 0; i < m_listColumnGroups[j].Items.Length; i++)
					{
						m_listColumnGroups[j].Items[i].FirstDataIndex += nOffset;
						if (m_listColumnGroups[j].Items[i].FirstDataIndex < 0)
						{
							nSplicedPointCount++;
						}
					}
					if (0 < nSplicedPointCount)
					{
						int nNewSz = m_listColumnGroups[j].Items.Length - nSplicedPointCount;
						Array.Copy(m_listColumnGroups[j].Items, nSplicedPointCount, m_listColumnGroups[j].Items, 0, nNewSz);
						Array.Resize(ref m_listColumnGroups[j].Items, nNewSz);
					}
				}
			}

			if ((m_listSweepColumnGroups != null) && (0 < m_listSweepColumnGroups.Count))
			{
				for (int j = 0; j < m_listSweepColumnGroups.Count; j++)
				{
					int nSplicedPointCount = 0;
					for (int i = 0; i < m_listSweepColumnGroups[j].Items.Length; i++)
					{
						m_listSweepColumnGroups[j].Items[i].FirstDataIndex += nOffset;
						if (m_listSweepColumnGroups[j].Items[i].FirstDataIndex < 0)
						{
							nSplicedPointCount++;
						}
					}
					if (0 < nSplicedPointCount)
					{
						int nNewSz = m_listSweepColumnGroups[j].Items.Length - nSplicedPointCount;
						Array.Copy(m_listSweepColumnGroups[j].Items, nSplicedPointCount, m_listSweepColumnGroups[j].Items, 0, nNewSz);
						Array.Resize(ref m_listSweepColumnGroups[j].Items, nNewSz);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// This class finds no data point and returns NaN for both the value and the render point.
		/// </summary>
		internal virtual PointDouble2D SolveNearestDataPoint(int nScrX, int nScrY, out PointFloat pFoundPoint)
		{
			pFoundPoint = new PointFloat(float.NaN, float.NaN);
			return new PointDouble2D(double.NaN, double.NaN);
		}

		public override string GetTitleText()
		{
			if (m_title == null)
				return string.Empty;

			return m_title.m_strTitleText;
		}

		/// <summary>
		/// Color order: the palette color at the cursor Y when the palette is used, then the custom
		/// color at the cursor X when a custom coloring handler is attached, then the line color.
		/// </summary>
		internal override ColorRD GetSeriesColor()
		{
			System.Drawing.Color color;

			if (m_bUsePalette && m_palette != null)
			{
				m_palette.GetColorByValue(m_dCursorValueY, out color);
				return ChartExtensions.ColorToRD(color);
			}
			ColorRD colorIndividualCheck;
			if (this.IsCustomColoringAndShapingUsed() && TryGetColorAtCoord(this.m_aCustomCoords, this.m_aiCustomColors, this.m_cursorCoordX, out colorIndividualCheck))
				return colorIndividualCheck;
			return m_lineStyle.natja;
		}

		/// <summary>
		/// Used by GetSeriesColor above: the custom color of the
		/// last custom-colored coordinate at or left of the cursor X. False without custom colors.
		/// </summary>
		private static bool TryGetColorAtCoord(ElvaRo.RenderingDefinitions.PointFloat[] coords, int[] colors, float x, out ColorRD color)
		{
			// Walks the coordinates, which must rise in X, and keeps the last one at or left of x;
			// an x before the first coordinate uses index 0. Example: X values [0, 10, 20] with x
			// 15 give index 1.
			color = default(ColorRD);
			if (coords == null || colors == null || coords.Length == 0 || colors.Length < coords.Length)
				return false;
			int index = 0;
			while (index < coords.Length - 1 && coords[index + 1].X <= x)
				index++;
			color = ColorRD.FromArgb(colors[index]);
			return true;
		}

		/// <summary>
		/// Finds the index of the column after which the crosshair should be rendered, by binary search on the column X coordinates.
		/// </summary>
		private int FindColumnIndex(float dX, PixelColumn[] pData)
		{
			if (pData == null)
				return -1;

			// The middle is rounded up so that nFrom = nMiddle always moves forward; rounding down
			// could loop forever when nTo is nFrom + 1. Example on a normal axis: X [0, 10, 20,
			// 30] and dX 25 go to nFrom 2 at middle 2, then nTo 2 at middle 3, giving 2.
			int nFrom = 0;
			int nTo = pData.Length - 1;

			// On a reversed axis X decreases with the index, so the comparison is flipped and the
			// search keeps the last column whose X is not below dX.
			if (m_xAxis.m_bReversed)
			{
				while (nFrom != nTo)
				{
					int nMiddle = (int)Math.Ceiling((nFrom + nTo) / 2.0);
					if (dX <= pData[nMiddle].X)
					{
						nFrom = nMiddle;
					}
					else
					{
						nTo = nMiddle - 1;
					}
				}
			}
			else
			{
				while (nFrom != nTo)
				{
					int nMiddle = (int)Math.Ceiling((nFrom + nTo) / 2.0);
					if (dX < pData[nMiddle].X)
					{
						nTo = nMiddle - 1;
					}
					else
					{
						nFrom = nMiddle;
					}
				}
			}

			return nFrom;
		}

		internal void SolveGapPointValue(bool bOverGap, ref PointFloat pFoundPoint, float fLeftXBound, float fRightXBound, out double dFoundPoint_X, out double dFoundPoint_Y)
		{
			// Over a gap the point is dropped when it lies in a clip area; otherwise its X value
			// is interpolated inside the first extra scale break between the gap bounds. Example:
			// a break drawn from 100 to 200 px that starts at 50 with range length 10 puts pixel
			// 150 at 50 + 0.5 * 10 = 55.
			if (bOverGap)
			{
				ClipArea _referencingClipArea;
				if (this.IsPointInClipArea(pFoundPoint.PointToPointRD(), out _referencingClipArea))
				{
					pFoundPoint.X = float.NaN;
					pFoundPoint.Y = float.NaN;
					dFoundPoint_X = double.NaN;
					dFoundPoint_Y = double.NaN;
					return;
				}

				double _dMin;
				// The bounds are truncated to whole pixels before conversion, and swapped on a
				// reversed axis so that _dMin is the smaller value.
				m_xAxis.CoordToValuePx((int)fLeftXBound, out _dMin, false);
				double _dMax;
				m_xAxis.CoordToValuePx((int)fRightXBound, out _dMax, false);
				if (m_xAxis.m_bReversed)
				{
					RenderingEngine.Tools.Swap<double>(ref _dMin, ref _dMax);
				}
				double _dRangeMin;
				double _dRangeMax;
				List<ScaleBreak> scaleBreaks = m_xAxis.GetExtraScaleBreaks(_dMin, _dMax, out _dRangeMin, out _dRangeMax, false);
				if (scaleBreaks != null && 0 < scaleBreaks.Count)
				{
					ScaleBreak sb = scaleBreaks[0];
					float fSBMin = m_xAxis.ValueToCoordF(sb.m_dBegin, false, null);
					float fSBMax = m_xAxis.ValueToCoordF(sb.m_dEnd, false, null);
					if (m_xAxis.m_bReversed)
					{
						float fSBDelta = fSBMin - fSBMax;
						float fPercentage = (fSBMin - pFoundPoint.X) / fSBDelta;
						dFoundPoint_X = sb.m_dBegin + fPercentage * sb.m_dRangeLength;
					}
					else
					{
						float fSBDelta = fSBMax - fSBMin;
						float fPercentage = (pFoundPoint.X - fSBMin) / fSBDelta;
						dFoundPoint_X = sb.m_dBegin + fPercentage * sb.m_dRangeLength;
					}
					this.m_yAxis.CoordToValue(pFoundPoint.Y, out dFoundPoint_Y);
				}
				else
				{
					pFoundPoint.X = float.NaN;
					pFoundPoint.Y = float.NaN;
					dFoundPoint_X = double.NaN;
					dFoundPoint_Y = double.NaN;
				}
			}
			else
			{
				dFoundPoint_X = double.NaN;
				dFoundPoint_Y = double.NaN;
				// Outside a gap the values are taken from the pixel position, unless the right
				// bound is NaN, meaning no area or bridge was found.
				if (!float.IsNaN(fRightXBound))
				{
					this.m_xAxis.CoordToValuePx((int)pFoundPoint.X, out dFoundPoint_X, false);
					this.m_yAxis.CoordToValue(pFoundPoint.Y, out dFoundPoint_Y);
				}
			}
		}

		#region IDataCursor<PointDouble2D> Members

		PointDouble2D IDataCursor<PointDouble2D>.ycqvk(PointFloat MouseLocation, DataCursor.DataCursor cursor, out PointFloat foundPoint, out float fDistance)
		{
			// Disabled tracking, a hidden series or no points return NaN with float.MaxValue as
			// distance, so this series never wins a nearest-series comparison.
			if (!this.m_bEnableCursorTracking || !this.m_bVisible || m_iPointCount < 1)
			{
				fDistance = float.MaxValue;
				foundPoint = PointFloat.NaN;
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// Snapping, or a hidden line, uses the nearest data point; otherwise the cursor
			// follows the drawn line.
			if (cursor.m_bSnapToNearestDataPoint || !this.m_bLineVisible)
			{
				PointDouble2D _result = this.SolveNearestDataPoint((int)MouseLocation.X, (int)MouseLocation.Y, out foundPoint);
				fDistance = foundPoint.PointToPointRD().IsNaN ? float.MaxValue : MathRoutines.DistanceOfPoints(foundPoint, MouseLocation);
				return _result;
			}

			PointDouble2D result = SolveCursorPointOnLine(MouseLocation, cursor, out foundPoint);
			fDistance = foundPoint.PointToPointRD().IsNaN ? float.MaxValue : MathRoutines.DistanceOfPoints(foundPoint, MouseLocation);
			return result;
		}

		/// <summary>
		/// Finds the group and page under the mouse, sets the search bounds from the X axis area or
		/// bridges a gap between areas, searches groups forward and then backward from that group,
		/// and turns the best render point into values. The results are kept for GetSeriesColor.
		/// </summary>
		internal PointDouble2D SolveCursorPointOnLine(PointFloat pMouseLocation, DataCursor.DataCursor pCursor, out PointFloat pRenderPoint)
		{
			CursorSearchState state = default(CursorSearchState);

			CursorSearchInput input;
			input.Series = this;
			input.MouseLocation = pMouseLocation;

			this.m_iCursorPointIndex = -1;
			int nGroupIndex = this.FindGroupIndexForCoord(input.MouseLocation.X, out state.PageIndex);
			if (nGroupIndex < 0 || state.PageIndex < 0)
			{
				pRenderPoint = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// The page index from FindGroupIndexForCoord picks the same list that the group index
			// refers to.
			List<ColumnGroup<PixelColumn>> l = state.PageIndex == 0 ? this.m_listColumnGroups : this.m_listSweepColumnGroups;
			state.MinSquaredDistance = float.MaxValue;
			state.FoundPoint = default(PointFloat);

			PointFloat ptMouse = new PointFloat(input.MouseLocation.X, input.MouseLocation.Y);

			state.SegmentArea = m_xAxis.GetWhichAxisAreaContainThisPoint((int)input.MouseLocation.X, 0, state.PageIndex, true);

			state.SearchBounds = RectangleRD.Empty;

			bool bOverGap = false;
			float fGapLeftXBound = float.NaN;
			float fGapRightXBound = float.NaN;

			// Progressive series make SearchGroup stop as soon as the pair distance grows, instead
			// of comparing with the best match so far.
			state.IsProgressive = this is ProgressiveSingleLineSeriesBase;
			if (state.SegmentArea == null)
			{
				if (m_bContinuousOverScaleBreak && l != null && 1 < l.Count)
				{
					// On a reversed axis the groups run right to left, so the neighbour order in
					// the test below is flipped.
					bool bClosestPointRenderingUsingIndexes = this.m_xAxis.m_bReversed;
					float fMouseX = input.MouseLocation.X;

					// Closest rendered line segments over an ignored scale break.
					if (nGroupIndex < l.Count - 1
						&& (!bClosestPointRenderingUsingIndexes && (l[nGroupIndex].Right <= fMouseX && fMouseX <= l[nGroupIndex + 1].Left)
							|| bClosestPointRenderingUsingIndexes && (l[nGroupIndex + 1].Right <= fMouseX && fMouseX <= l[nGroupIndex].Left)))
					{
						PixelColumn[] p = l[nGroupIndex].Items;
						// The bridge runs from the last column of one group (its YFirst) to the
						// first column of the next (its YLast); a NaN result from
						// PointDistanceFromLine leaves bOverGap false.
						PointFloat p1_ = new PointFloat(p[p.Length - 1].X, p[p.Length - 1].YFirst);
						PixelColumn[] p1 = l[nGroupIndex + 1].Items;
						PointFloat p2_ = new PointFloat(p1[0].X, p1[0].YLast);

						PointFloat pCoord_;
						float fT;
						if (!float.IsNaN(MathRoutines.PointDistanceFromLine(p1_, p2_, input.MouseLocation, out pCoord_, out fT)))
						{
							state.FoundPoint = pCoord_;
							bOverGap = true;

							if (bClosestPointRenderingUsingIndexes)
							{
								fGapLeftXBound = p1_.X;
								fGapRightXBound = p2_.X;
							}
							else
							{
								fGapLeftXBound = p2_.X;
								fGapRightXBound = p1_.X;
							}
						}
					}
					else if (0 < nGroupIndex && ((!bClosestPointRenderingUsingIndexes)
										 && l[nGroupIndex - 1].Left <= fMouseX
										 && fMouseX <= l[nGroupIndex].Right
										 || bClosestPointRenderingUsingIndexes
										 && l[nGroupIndex].Left <= fMouseX
											 && fMouseX <= l[nGroupIndex - 1].Right))
					{
						PixelColumn[] p = l[nGroupIndex - 1].Items;
						PointFloat p1_ = new PointFloat(p[p.Length - 1].X, p[p.Length - 1].YFirst);
						PixelColumn[] p1 = l[nGroupIndex].Items;
						PointFloat p2_ = new PointFloat(p1[0].X, p1[0].YLast);

						PointFloat pRenderPoint_;
						float t_;
						if (!float.IsNaN(MathRoutines.PointDistanceFromLine(p1_, p2_, input.MouseLocation, out pRenderPoint_, out t_)))
						{
							state.FoundPoint = pRenderPoint_;
							bOverGap = true;

							if (bClosestPointRenderingUsingIndexes)
							{
								fGapLeftXBound = p1_.X;
								fGapRightXBound = p2_.X;
							}
							else
							{
								fGapLeftXBound = p2_.X;
								fGapRightXBound = p1_.X;
							}
						}
					}
				}
				else
				{
					// In case if line series has only one (first point from the continuous segment).
					// Need to cover all coordinates and not check for gap from std error bounds. (because if std error render as line then there will be no any candidates)
					fGapLeftXBound = float.MinValue;
					fGapRightXBound = float.MaxValue;
				}
			}
			else
			{
				state.SearchBounds = state.SegmentArea.oqoit;
				fGapLeftXBound = float.MinValue;
				fGapRightXBound = float.MaxValue;
			}

			// TestColumnPair writes at most six entries, two for each column extent and two for
			// the step between columns.
			state.SegmentPoints = new PointFloat[12];
			state.SegmentIndices = new int[12];
			state.SegmentCounts = new int[12];
			state.FoundOffset = -1;

			// The forward search stops at the first group that starts beyond the search bounds or
			// that SearchGroup rejects as too far away.
			for (int i = nGroupIndex; i < l.Count; i++)
			{
				if (state.SearchBounds.Right <= l[i].Left
					|| !this.SearchGroup(l[i], ref input, ref state))
				{
					break;
				}
			}

			for (int i = nGroupIndex - 1; 0 <= i; i--)
			{
				if (l[i].Right <= state.SearchBounds.Left
					|| !this.SearchGroup(l[i], ref input, ref state))
				{
					break;
				}
			}

			double pX = double.NaN;
			double pP = double.NaN;

			// When a data index was found and its drawn point is within 5 px of the match or at
			// the same Y, the result snaps to that point's Y at the mouse X, then the earlier
			// point at index m_iCursorPointIndex + FoundOffset - 1 replaces it if that one is
			// closer to the mouse.
			if (0 <= this.m_iCursorPointIndex)
			{
				PointDouble2D point = this.GetDataPoint(this.m_iCursorPointIndex);

				float fXCoord = this.m_xAxis.ValueToCoordF(point.m_X, false, null);
				float fYCoord = this.m_yAxis.ValueToCoordPx(point.m_Y);
				if (MathRoutines.DistanceOfPoints(new PointFloat(fXCoord, fYCoord), state.FoundPoint) < 5
					|| state.FoundPoint.Y == fYCoord)
				{
					state.FoundPoint.X = input.MouseLocation.X;
					state.FoundPoint.Y = fYCoord;
					float fDistanceOfPreviousRenderedPoint = MathRoutines.DistanceOfPoints(state.FoundPoint, ptMouse);

					pX = point.m_X;
					pP = point.m_Y;

					// get the previous point
					point = this.GetDataPoint(this.m_iCursorPointIndex + state.FoundOffset - 1);
					PointFloat _ptOldRenderedPoint = new PointFloat(this.m_xAxis.ValueToCoordF(point.m_X, false, null), this.m_yAxis.ValueToCoordPx(point.m_Y));
					if (MathRoutines.DistanceOfPoints(_ptOldRenderedPoint, ptMouse) < fDistanceOfPreviousRenderedPoint)
					{
						state.FoundPoint = _ptOldRenderedPoint;
						pX = point.m_X;
						pP = point.m_Y;
					}
				}
				else
				{
					// A match far from the data point is converted from its pixel position
					// instead.
					this.m_xAxis.CoordToValuePx((int)state.FoundPoint.X, out pX, false);
					this.m_yAxis.CoordToValue(state.FoundPoint.Y, out pP);
				}
			}
			else
			{
				this.SolveGapPointValue(bOverGap, ref state.FoundPoint, fGapLeftXBound, fGapRightXBound, out pX, out pP);
			}

			// GetSeriesColor reads these two values.
			this.m_dCursorValueY = pP;
			this.m_cursorCoordX = state.FoundPoint.X;
			pRenderPoint = state.FoundPoint;
			return new PointDouble2D(pX, pP);
		}

		#endregion

		#region CustomLinePointColoringAndShaping

		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			// Lock-free add: read the current delegate, combine it with the new handler and
			// publish with CompareExchange only if no other thread changed the field in between;
			// otherwise retry.
			add
			{
				CustomLinePointColoringAndShapingEventHandler _old_pValue;

				CustomLinePointColoringAndShapingEventHandler _combined_pValue;
				
				CustomLinePointColoringAndShapingEventHandler _new_pValue = value;

				for (; ; )
				{
					_old_pValue = m_customLinePointColoringAndShaping;
					_combined_pValue = (CustomLinePointColoringAndShapingEventHandler)Delegate.Combine(_old_pValue, _new_pValue);
					if (Interlocked.CompareExchange(ref m_customLinePointColoringAndShaping, _combined_pValue, _old_pValue) == _old_pValue) break;
				}
			}
			// Same compare-and-swap loop, with Delegate.Remove.
			remove
			{
				CustomLinePointColoringAndShapingEventHandler _old_pValue;

				CustomLinePointColoringAndShapingEventHandler _combined_pValue;

				CustomLinePointColoringAndShapingEventHandler _new_pValue = value;

				for (; ; )
				{
					_old_pValue = m_customLinePointColoringAndShaping;
					_combined_pValue = (CustomLinePointColoringAndShapingEventHandler)Delegate.Remove(_old_pValue, _new_pValue);
					if (Interlocked.CompareExchange(ref m_customLinePointColoringAndShaping, _combined_pValue, _old_pValue) == _old_pValue) break;
				}
			}
		}

		#endregion

		/// <summary>
		/// The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(
			 object	 sender,
			 CustomLinePointColoringAndShapingEventArgs e
		);

		/// <summary>
		/// Specifies if the series point colors are modified with an CustomLinePointColoringAndShaping handler.
		/// </summary>
		internal bool IsCustomColoringAndShapingUsed()
		{
			return m_customLinePointColoringAndShaping != null;
		}

		#region Properties

		[Description("Line style.")]
		public virtual LineStyle LineStyle
		{
			get { return m_lineStyle; }
			set
			{
				SetLineStyle(value);
				ExecPropertyChanged(this, this, 64u, "");
			}
		}

		[Description("Are points visible or not.")]
		public virtual bool PointsVisible
		{
			get { return m_bPointsVisible; }
			set
			{
				m_bPointsVisible = value;
				ExecPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Point style.")]
		public virtual PointShapeStyle PointStyle
		{
			get { return m_pointStyle; }
			set
			{
				SetPointStyle(value);
				ExecPropertyChanged(this, this, 32u, "");
			}
		}
		
		[Description("Points rendering optimization")]
		public PointsRenderOptimization PointsOptimization
		{
			get { return m_pointsOptimization; }
			set {
				m_pointsOptimization = value;
				ExecPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Is line visible or not.")]
		public virtual bool LineVisible
		{
			get { return m_bLineVisible; }
			set
			{
				m_bLineVisible = value;
				ExecPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get { return m_iPointCount; }
		}

		[Description("Series title.")]
		public SeriesTitle Title
		{
			get { return m_title; }
			set
			{
				SetTitle(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Series event markers.")]
		public SeriesEventMarkerList SeriesEventMarkers
		{
			get { return m_listSeriesEventMarkers; }
			set
			{
				// Every marker in the current list is disposed before the new list is taken; the
				// new markers are re-parented to this series, and null becomes an empty list.
				foreach (SeriesEventMarker ptSeriesEventMarker in m_listSeriesEventMarkers)
				{
					ptSeriesEventMarker.Dispose();
				}
				m_listSeriesEventMarkers = value;
				if (m_listSeriesEventMarkers != null)
				{
					foreach (SeriesEventMarker ptSeriesEventMarker in m_listSeriesEventMarkers)
					{
						if (ptSeriesEventMarker != null)
							ptSeriesEventMarker.ChangeParentChartNode(this);
					}
				}
				else
					m_listSeriesEventMarkers = new SeriesEventMarkerList();

				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Color palette for Y value range.")]
		public ValueRangePalette ValueRangePalette
		{
			get { return m_palette; }
			set
			{
				SetPalette(value);
				ExecPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Use palette for line coloring.")]
		public bool UsePalette
		{
			get { return m_bUsePalette; }
			set
			{
				m_bUsePalette = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Data breaking options.
		/// </summary>
		[Description("Data breaking options.")]
		public DataBreakingOptions DataBreaking
		{
			get { return m_dataBreaking; }
			set
			{
				SetDataBreaking(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Statistics of the series.")]
		public LineSeriesStat Statistics
		{
			get { return m_stat; }
		}

		#endregion

		/// <summary>
		/// The absolute distance is compared with strict less-than, so an earlier group wins a tie;
		/// the second argument is stored as the group index.
		/// </summary>
		private static void UpdateNearestGroup(float fMinX, int nValueValidity, ref NearestGroupSearch search)
		{
			if (fMinX < 0)
				fMinX = -fMinX;
			if (fMinX < search.MinDistance)
			{
				search.MinDistance = fMinX;
				search.Index = nValueValidity;
			}
		}

		/// <summary>
		/// Builds up to three segments: each column's vertical extent when it is not flat, and the
		/// step between the columns when their X differs. Each segment is clipped by
		/// DetermineUsableLineSegments, and NearestObject updates the best point, offset, squared
		/// distance and data index in the shared state. Returns the X of the last segment point,
		/// which SearchGroup uses to measure progress.
		/// </summary>
		private float TestColumnPair(PixelColumn pData1, PixelColumn pData2, bool bForward, ref CursorSearchInput input, ref CursorSearchState state)
		{
			int nCount = 0;

			// vertical extent of the first column
			if (pData1.YBottom != pData1.YTop)
			{
				state.SegmentPoints[nCount].X = pData1.X;
				state.SegmentPoints[nCount].Y = pData1.YTop;
				state.SegmentIndices[nCount] = pData1.FirstDataIndex;
				state.SegmentCounts[nCount] = pData1.PointCount;
				nCount++;

				state.SegmentPoints[nCount].X = pData1.X;
				state.SegmentPoints[nCount].Y = pData1.YBottom;
				state.SegmentIndices[nCount] = pData1.FirstDataIndex;
				state.SegmentCounts[nCount] = pData1.PointCount;
				nCount++;
			}

			// vertical extent of the second column
			if (pData2.YBottom != pData2.YTop)
			{
				state.SegmentPoints[nCount].X = pData2.X;
				state.SegmentPoints[nCount].Y = pData2.YTop;
				state.SegmentIndices[nCount] = pData2.FirstDataIndex;
				state.SegmentCounts[nCount] = pData2.PointCount;
				nCount++;

				state.SegmentPoints[nCount].X = pData2.X;
				state.SegmentPoints[nCount].Y = pData2.YBottom;
				state.SegmentIndices[nCount] = pData2.FirstDataIndex;
				state.SegmentCounts[nCount] = pData2.PointCount;
				nCount++;
			}

			if (pData1.X != pData2.X)
			{
				// Going forward the step runs from the first column's last Y to the second
				// column's first Y; going backward the second column lies earlier, so its last Y
				// is used.
				if (bForward)
				{
					state.SegmentPoints[nCount].X = pData1.X;
					state.SegmentPoints[nCount].Y = pData1.YLast;
					state.SegmentIndices[nCount] = pData1.FirstDataIndex;
					state.SegmentCounts[nCount] = pData1.PointCount;
					nCount++;

					state.SegmentPoints[nCount].X = pData2.X;
					state.SegmentPoints[nCount].Y = pData2.YFirst;
					state.SegmentIndices[nCount] = pData2.FirstDataIndex;
					state.SegmentCounts[nCount] = pData2.PointCount;
					nCount++;
				}
				else
				{
					state.SegmentPoints[nCount].X = pData1.X;
					state.SegmentPoints[nCount].Y = pData1.YFirst;
					state.SegmentIndices[nCount] = pData1.FirstDataIndex;
					state.SegmentCounts[nCount] = pData1.PointCount;
					nCount++;

					state.SegmentPoints[nCount].X = pData2.X;
					state.SegmentPoints[nCount].Y = pData2.YLast;
					state.SegmentIndices[nCount] = pData2.FirstDataIndex;
					state.SegmentCounts[nCount] = pData2.PointCount;
					nCount++;
				}
			}

			List<RenderingDefinitions.PointFloat> list = new List<RenderingDefinitions.PointFloat>(state.SegmentPoints.Length);
			for (int i = 0; i < nCount; i += 2)
			{
				PointFloat p1 = state.SegmentPoints[i];
				PointFloat p2 = state.SegmentPoints[i + 1];
				List<RenderingDefinitions.PointFloat> points = this.DetermineUsableLineSegments(p1.PointToPointRD(), p2.PointToPointRD(), state.SearchBounds, state.SegmentArea, state.PageIndex);
				if (points != null && 0 < points.Count)
				{
					list.AddRange(points);
				}
			}

			List<bool> arrInner = this.MatchPointsToSegments(list, state.SegmentPoints.ToRenderPoints());

			long nFound = -1;
			// NearestObject works on engine points, so the state point is converted for the call
			// and converted back after it.
			RenderingDefinitions.PointFloat foundPoint = state.FoundPoint.PointToPointRD(); // NearestObject works on engine points
			this.NearestObject(list, arrInner, pData1.X, pData1.FirstDataIndex, pData1.PointCount, pData2.X, pData2.FirstDataIndex, pData2.PointCount, input.MouseLocation.PointToPointRD(), ref foundPoint, ref nFound, ref state.FoundOffset, ref state.MinSquaredDistance);
			state.FoundPoint = foundPoint.PointRDToPoint();

			// A data index is stored only when NearestObject found a better match in this pair.
			if (0 <= nFound)
			{
				this.m_iCursorPointIndex = (int)nFound;
			}

			return state.SegmentPoints[nCount - 1].X;
		}

		private bool SearchGroup(ColumnGroup<PixelColumn> pData, ref CursorSearchInput input, ref CursorSearchState state)
		{
			// An empty group returns true so that the caller goes on to the next group.
			if ((pData.Items == null) || (pData.Items.Length < 1))
				return true;

			{
				// A group whose two ends are both farther in X than the best match so far is
				// skipped, and false stops the group loop. Example: best squared distance 16,
				// group from 100 to 150 and mouse at 90 give 100 and 3600, both larger.
				float fMinDist = pData.Items[0].X - input.MouseLocation.X;
				fMinDist *= fMinDist;
				int nLast = pData.Items.Length - 1;
				float fMaxDist = pData.Items[nLast].X - input.MouseLocation.X;
				fMaxDist *= fMaxDist;
				if (state.MinSquaredDistance < fMinDist
					&& state.MinSquaredDistance < fMaxDist)
				{
					return false;
				}
			}

			// The walk starts at the column at or before the mouse X and pairs neighbouring
			// columns outward in both directions.
			int nDataIndex = this.FindColumnIndex(input.MouseLocation.X, pData.Items);
			PixelColumn curData = pData.Items[nDataIndex];
			float fSqDist1 = curData.X - input.MouseLocation.X;
			fSqDist1 *= fSqDist1;

			for (int nIndexFwd = nDataIndex + 1; nIndexFwd < pData.Items.Length; nIndexFwd++)
			{
				PixelColumn nextData = pData.Items[nIndexFwd];

				float fPrevPixelDistance = this.TestColumnPair(curData, nextData, true, ref input, ref state) - input.MouseLocation.X;
				fPrevPixelDistance *= fPrevPixelDistance;

				// Progressive series stop when the pair distance grows from the previous pair; the
				// others stop when it exceeds the best squared distance so far.
				if (state.IsProgressive)
				{
					if (fSqDist1 < fPrevPixelDistance)
						break;
					fSqDist1 = fPrevPixelDistance;
				}
				else
				{
					if (state.MinSquaredDistance < fPrevPixelDistance)
						break;
				}
				curData = nextData;
			}

			// The backward walk starts again from the same column the forward walk started from.
			curData = pData.Items[nDataIndex];
			for (int nIndexBkw = nDataIndex - 1; 0 <= nIndexBkw; nIndexBkw--)
			{
				PixelColumn nextData = pData.Items[nIndexBkw];

				float fPrevPixelDistance = this.TestColumnPair(curData, nextData, false, ref input, ref state) - input.MouseLocation.X;
				fPrevPixelDistance *= fPrevPixelDistance;

				if (state.IsProgressive)
				{
					if (fSqDist1 < fPrevPixelDistance)
						break;
					fSqDist1 = fPrevPixelDistance;
				}
				else
				{
					if (state.MinSquaredDistance < fPrevPixelDistance)
						break;
				}
				curData = nextData;
			}

			return true;
		}

		/// <summary>
		/// Any list change is reported with the list as the changed object and 0 as data.
		/// </summary>
		protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
		{
			ExecPropertyChanged(this, sender, 0u, "");
		}

		internal override void ExecPropertyChanged(object pSender, object pWhat, uint nYourData, string strYourData)
		{
			// A change of the data-breaking options frees the draw data before the change is
			// passed on, so geometry is rebuilt with the new break rules.
			if (pWhat == m_dataBreaking)
			{
				FreeDrawData(false);
			}

			base.ExecPropertyChanged(pSender, pWhat, nYourData, strYourData);
		}

		#region ChangeParentChartNode(...)

		/// <summary>
		/// Each owned object is created with defaults when missing or re-parented otherwise, and
		/// the results are ORed together.
		/// </summary>
		internal override bool ChangeParentChartNode(IChartNodeInt pParent)
		{
			bool bRes = base.ChangeParentChartNode(pParent);

			if (m_lineStyle == null)
				CreateLineStyle();
			else
				bRes |= m_lineStyle.ChangeParentChartNode(this);

			if (m_pointStyle == null)
				CreatePointStyle();
			else
				bRes |= m_pointStyle.ChangeParentChartNode(this);

			if (m_title == null)
				CreateTitle();
			else
				bRes |= m_title.ChangeParentChartNode(this);

			if (m_palette == null)
				CreatePalette();
			else
				bRes |= m_palette.ChangeParentChartNode(this);

			if (m_dataBreaking == null)
				CreateDataBreaking();
			else
				bRes |= m_dataBreaking.ChangeParentChartNode(this);

			if (m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker ptSeriesEventMarker in m_listSeriesEventMarkers)
				{
					if (ptSeriesEventMarker != null)
						bRes |= ptSeriesEventMarker.ChangeParentChartNode(this);
				}

				int nNewSeriesEventMarkerCount = m_listSeriesEventMarkers.Count;
				// A change in the number of event markers forces a true result and records the new
				// count.
				if (this.m_iEventMarkerCount != nNewSeriesEventMarkerCount)
				{
					bRes = true;
					this.m_iEventMarkerCount = nNewSeriesEventMarkerCount;
				}
			}

			return bRes;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Deserialization runs no constructor or field initializer, so non-serialized fields start
		/// at default values; they are set again here and the point count starts at zero.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			this.m_iPointCount = 0;
			m_pointStyle.UpdateRDColors();

			this.m_currentColumn = default(PixelColumn);
			this.InitializeNonSerializedFields();
		}

		private void InitializeNonSerializedFields()
		{
			m_iLastUpdatedIndex = -1;
			m_iLastAddedIndex = -1;
			m_iLastDrawnIndex = -1;
			m_dMinXStep = double.PositiveInfinity;
			m_dMinYStep = double.PositiveInfinity;
			m_iLastScrollIndex = -1;
			m_bScrollPositionValid = false;

			m_fCoordXMin = float.MaxValue;
			m_fCoordXMax = float.MinValue;
			m_fCoordYMin = float.MaxValue;
			m_fCoordYMax = float.MinValue;

			// Cursor tracking is switched on again after deserialization.
			m_bEnableCursorTracking = true;

			m_listColumnGroups = new List<ColumnGroup<PixelColumn>>();
			m_listSweepColumnGroups = new List<ColumnGroup<PixelColumn>>();
			m_listLineSpatialIndexes = new List<SpatialIndex>();
			m_listLineHitGeometries = new List<RenderPrimitive>();
			m_listPointSpatialIndexes = new List<SpatialIndex>();
			m_listPointHitGeometries = new List<RenderPrimitive>();

			m_iPointsResourceId = -1;

			m_pointsBitmapOrigin = default(PointFloat);
			m_drawDataLock = new object();

			m_iPreviousDataCount = -1;
		}

		#endregion

		#region Search state

		/// <summary>
		/// Best group so far in FindGroupIndexForCoord: the smallest edge distance and its group
		/// index, -1 while none.
		/// </summary>
		private struct NearestGroupSearch
		{
			public float MinDistance;
			public int Index;
		}

		private struct CursorSearchInput
		{
			public PointLineSeriesBase Series;
			public PointFloat MouseLocation;
		}

		/// <summary>
		/// Passed by reference through SearchGroup and TestColumnPair so the best point, its
		/// squared distance and offset carry over from group to group; the segment arrays are
		/// allocated once per search.
		/// </summary>
		private struct CursorSearchState
		{
			public PointFloat[] SegmentPoints;
			public int[] SegmentIndices;
			public int[] SegmentCounts;
			public RectangleRD SearchBounds;
			public SegmentArea SegmentArea;
			public int PageIndex;
			public PointFloat FoundPoint;
			public int FoundOffset;
			public float MinSquaredDistance;
			public bool IsProgressive;
		}

		#endregion
	}
}
