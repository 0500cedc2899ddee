/*
 * Holds the state and behaviour shared by series that draw a polyline with optional point markers
 * in an XY view. Construct creates the style sub-objects: line style, point style, title, palette
 * and data breaking. SetNewParent re-parents them or recreates any that are missing, and Dispose
 * releases them; each property setter swaps a sub-object and then reports a modify flag through
 * OnPropertyChanged. Drawing state lives in non-serialized fields: PagedDrawData pages per X-axis
 * range for the line and the points, two sheets of DrawBlock lists holding pixel-space DrawPoints,
 * and incremental-draw counters, all of which FreeDrawData resets. IsPositionOver hit-tests the
 * drawn areas or a points bitmap, while SolveIntersectingPoint walks the block sheets through
 * FindBlockIndex, CheckBlock and CheckSegment to find the nearest spot on the drawn line before
 * snapping to a data point or converting back to axis values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	///<Summary>
	/// Base class for point line series.
	///</Summary>
	[Serializable, Description("Base class for point line series.")]
	public partial class PointLineSeriesBase : SeriesBaseXY, IDataReader, IDataCursor<PointDouble2D>
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal double m_dCachedX;
		internal double m_dPreparedMinX;
		internal float m_fMarkerErrorSummary;
		internal int m_iCachedFirst;
		internal int m_iCachedIndex;
		internal int m_iCachedLast;
		internal int m_iPreparedIndex;
		internal bool m_isMouseHighlighted;
		internal bool rbikn;
		/// <summary>
		/// Has no storage of its own: reads and writes m_iLastDrawnIndex, so both names always show
		/// the same value, including the -1 set by InitializeNonSerializedFields.
		/// </summary>
		internal int rbneh { get { return m_iLastDrawnIndex; } set { m_iLastDrawnIndex = value; } }	// the line's resume index, which FreeDrawData resets
		internal bool rbneo;
		internal double rbntv;
		internal double rbntx;
		internal int rbnty;
		internal int rbnua;
		internal float rbnun;
		internal float rbnup;
		internal int rbnur;
		internal global::ElvaRo.RenderingDefinitions.PointFloat rbnus;
		internal bool[] rbnux;
		internal int rbnuy;
		internal int[] rbnva;
		internal int[] rbnvb;
		// The chart's draw state on the series (LightningChart.Core, LanneRen.LegendEntryXY/HighLowAndErrorBars), with the plain names in the
		// comments. Page 0 lists hold one PagedDrawData per X-axis range.
		// The four draw data lists are this class's own hit-test lists (m_aLineAreas/AreaRects, m_aPointAreas/AreaRects)
		// under the chart's names.
		internal List<PagedDrawData> rbnug { get { return m_aLineAreas; } set { m_aLineAreas = value; } }	// m_ddLineList0
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnuh { get { return m_aLineAreaRects; } set { m_aLineAreaRects = value; } }	// m_ddLineList1
		internal List<PagedDrawData> rbnuk { get { return m_aPointAreas; } set { m_aPointAreas = value; } }	// m_ddPointsList0
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnul { get { return m_aPointAreaRects; } set { m_aPointAreaRects = value; } }	// m_ddPointsList1
		/// <summary>
		/// Not serialized, so after deserialization it starts as null rather than with any value
		/// held before serialization.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData rbnui;	// m_ddLineNewData
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData rbnuj;	// m_ddPoints
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData rbnek;	// m_ddLegendIconLine
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData rbnum;	// m_ddLegendIconPoint
		/// <summary>
		/// Shares storage with m_dLastDrawnX; FreeDrawData writes double.MinValue there, which any
		/// real X value exceeds.
		/// </summary>
		internal double rbnuo { get { return m_dLastDrawnX; } set { m_dLastDrawnX = value; } }	// m_dLinePreviousUpdateLastPointX, which FreeDrawData resets
		[NonSerialized] internal double rbntw;	// m_dLineXAxisMaxPreviousRound
		[NonSerialized] internal float rbnep;	// m_fLinePreviousUpdateCoordX
		[NonSerialized] internal float rbnuq;	// m_fScrollModeShiftError
		[NonSerialized] internal object rbnut;	// vertex buffer of the first line block
		[NonSerialized] internal int rbnop;	// m_iVertexStrideSize
		[NonSerialized] internal bool rbnvc;	// m_bAddedNaNPoints
		[NonSerialized] internal bool rbnen;	// m_bPointsAddedSinceCursorResolverFullUpdate
		/// <summary>
		/// GetTitleColor multiplies this by 100 before passing it to CalculateGradient, so 0.25
		/// becomes 25.
		/// </summary>
		[NonSerialized] internal float m_fHighlightedPointFraction;	// read by the custom-colour highlight blend
		[NonSerialized] internal bool m_bCancelRendering;	// set by RaiseBeforeSeriesRenderingEvent: skip the series in this pass
		[NonSerialized] internal float rbnub, rbnuc, rbnud, rbnue;	// print extents (m_fPrintXMin/XMax/YMin/YMax)

		/// <summary>
		/// Index of the draw data page for the X axis' current range: the chart's
		/// name of CreateDrawDataEntry (HighLowSeriesBase overrides it under this name).
		/// </summary>
		internal virtual int rbnlp()
		{
			// Returns whatever CreateDrawDataEntry gives, including -1 when there is no X axis.
			return CreateDrawDataEntry();
		}

		// Fields that this class reads and writes and that none of its files declared.
		internal int m_iHighlightedPointIndex;

		///<summary>
		/// Delegate for handlers for CustomLinePointColoringAndShaping-event.
		///</summary>
		///<param name="sender">Returns sender.</param>
		///<param name="e">Returns CustomLinePointColoringAndShapingEventArgs.</param>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingEventArgs e);
		/// <summary>
		/// Shared by all instances: each constructor copies the current count into m_DebugID and
		/// then increments it, so instances are numbered 0, 1, 2 and so on in creation order.
		/// </summary>
		private static int m_DebugTotalCount = 0;
		private readonly int m_DebugID;
		///<summary>
		/// Line style.
		///</summary>
		internal LineStyle m_lineStyle;
		/// <summary>
		/// Besides drawing, this decides in IsPositionOver whether point areas are hit-tested and
		/// in CreateDrawDataEntry whether point pages are padded.
		/// </summary>
		internal bool m_bPointsVisible;
		internal PointShapeStyle m_pointStyle;
		/// <summary>
		/// With LotsOfPixels, IsPositionOver tests points through m_aPointsHitMap instead of the
		/// point draw-data lists.
		/// </summary>
		internal PointsRenderOptimization m_pointsOptimization;
		internal SeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal bool m_bUsePalette;
		internal LineSeriesStat m_stat;
		internal DataBreakingOptions m_dataBreaking;
		[NonSerialized]
		internal DrawPoint m_lastDrawPoint;
		[NonSerialized]
		internal PointFloat m_previousCoord;
		[NonSerialized]
		internal int m_iPreviousIndex;
		/// <summary>
		/// Zeroed in Construct and again in OnDeserialized, since it is not serialized;
		/// FindNearestPoint loops up to this count, so the arrays it is given must hold at least
		/// this many entries.
		/// </summary>
		[NonSerialized]
		internal int m_iPointCount;
		[NonSerialized]
		internal int m_iVisibleStartIndex;
		[NonSerialized]
		internal int m_iVisibleEndIndex;
		[NonSerialized]
		internal int m_iDrawnLineCount;
		[NonSerialized]
		internal int m_iDrawnPointCount;
		[NonSerialized]
		internal double m_dLastDrawnX = double.MinValue;
		/// <summary>
		/// Remembers the marker count seen by the last SetNewParent, so a change in the number of
		/// markers is reported as a change even when each marker's own re-parenting reports none.
		/// </summary>
		[NonSerialized]
		internal int m_iSeriesEventMarkerCount;
		[NonSerialized]
		internal bool m_bIncrementalDrawActive;
		[NonSerialized]
		internal bool m_bRebuildRequested;
		internal bool m_bScrollModeShiftPixelRounding;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_lineObject;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_highlightLineObject;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_highlightPointObject;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_pointsObject;
		[NonSerialized]
		internal float m_fPixelShift;
		[NonSerialized]
		internal double m_dLastX;
		[NonSerialized]
		internal float m_fScrollOffsetLine;
		[NonSerialized]
		internal float m_fScrollOffsetPoints;
		[NonSerialized]
		internal bool m_bScrollShiftActive;
		[NonSerialized]
		internal float m_fAccumulatedShift;
		/// <summary>
		/// Top-left pixel of the points hit map; IsPositionOver subtracts it from the mouse
		/// position before indexing.
		/// </summary>
		[NonSerialized]
		internal PointFloat m_pointsHitMapOrigin;
		[NonSerialized]
		internal object m_drawDataCacheKey;
		[NonSerialized]
		internal int m_iRenderCounter;
		[NonSerialized]
		internal int m_iLineVertexCount;
		[NonSerialized]
		internal int m_iPointVertexCount;
		[NonSerialized]
		internal double m_dPreviousMaxX;
		internal bool m_bPointsCreatedByDesignerRandomizer;
		/// <summary>
		/// Row-major bitmap of pixels covered by points, m_iPointsHitMapWidth entries per row; an
		/// empty or null map means no point is hit.
		/// </summary>
		[NonSerialized]
		internal bool[] m_aPointsHitMap;
		[NonSerialized]
		internal int m_iPointsHitMapWidth;
		/// <summary>
		/// Written at the end of SolveIntersectingPoint and read by GetTitleColor to pick the
		/// palette colour for the cursor's Y value.
		/// </summary>
		[NonSerialized]
		internal double m_dLastCursorY;
		/// <summary>
		/// Parallel to m_aCustomColorIndices: GetTitleColor finds the highlighted data index in
		/// that array and uses the colour at the same position here.
		/// </summary>
		[NonSerialized]
		internal int[] m_aCustomColors;
		[NonSerialized]
		internal int[] m_aCustomColorIndices;
		[NonSerialized]
		internal bool m_bCustomColorsValid;
		/// <summary>
		/// Delegate of CustomLinePointColoringAndShaping event.
		/// </summary>
		[NonSerialized]
		CustomLinePointColoringAndShapingEventHandler DoCustomLinePointColoringAndShaping;
		internal bool m_bLineVisible = true;
		[NonSerialized]
		internal int m_iLastProcessedIndex = -1;
		[NonSerialized]
		internal int m_iLastDrawnIndex = -1;
		[NonSerialized]
		internal int m_iFirstNewIndex = -1;
		/// <summary>
		/// PositiveInfinity marks that no previous X range has been recorded;
		/// InitializeNonSerializedFields restores the same value.
		/// </summary>
		[NonSerialized]
		internal double m_dPreviousXMin = double.PositiveInfinity;
		[NonSerialized]
		internal double m_dPreviousXMax = double.PositiveInfinity;
		[NonSerialized]
		internal int m_iPreviousDrawIndex = -1;
		[NonSerialized]
		internal bool m_bFirstDraw = true;
		/// <summary>
		/// Bounds start inverted (min at MaxValue, max at the lowest value) so that the first real
		/// coordinate compared becomes both extremes.
		/// </summary>
		[NonSerialized]
		internal float m_fBoundsMinX = float.MaxValue;
		[NonSerialized]
		internal float m_fBoundsMaxX = -float.MaxValue;
		[NonSerialized]
		internal float m_fBoundsMinY = float.MaxValue;
		[NonSerialized]
		internal float m_fBoundsMaxY = -float.MaxValue;
		/// <summary>
		/// DrawBlocks for axis range 0; FindBlockIndex and SolveIntersectingPoint use this list
		/// when m_axisX.GetRangeIndexAt returns 0 and use the second sheet for any other range
		/// index.
		/// </summary>
		[NonSerialized]
		internal List<DrawBlock<DrawPoint>> m_listBlocksFirstSheet = new List<DrawBlock<DrawPoint>>();
		[NonSerialized]
		internal List<DrawBlock<DrawPoint>> m_listBlocksSecondSheet = new List<DrawBlock<DrawPoint>>();
		/// <summary>
		/// One PagedDrawData per X-axis range, indexed by the value CreateDrawDataEntry returns;
		/// IsPositionOver tests every page for hits.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> m_aLineAreas = new List<PagedDrawData>();
		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> m_aLineAreaRects = new List<global::ElvaRo.RenderingEngine.DrawData>();
		[NonSerialized]
		internal List<PagedDrawData> m_aPointAreas = new List<PagedDrawData>();
		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> m_aPointAreaRects = new List<global::ElvaRo.RenderingEngine.DrawData>();
		[NonSerialized]
		internal int m_iRenderResourceId = -1;
		/// <summary>
		/// The initializer does not run on deserialization, so InitializeNonSerializedFields
		/// creates a new lock object there; without it the field would be null after loading.
		/// </summary>
		[NonSerialized]
		protected object m_lockCursorResolverData = new object();
		/// <summary>
		/// Serialized, unlike the draw data around it; FreeDrawData raises both entries.
		/// </summary>
		internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[2];
		[NonSerialized]
		internal int m_iPendingIndex = -1;
		/// <summary>
		/// The SeriesEventMarkers setter never leaves this null: it replaces a null value with an
		/// empty list.
		/// </summary>
		internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();
		/// <summary>
		/// Custom line coloring and shaping.
		/// </summary>
		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			// Lock-free subscription: reads the current delegate, builds the combined one, and
			// CompareExchange stores it only if the field still holds the value that was read; if
			// another thread changed it first, the loop retries from the value that thread stored,
			// so no handler is lost.
			add
			{
				var origValue = DoCustomLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler assumedValue;
				do
				{
					assumedValue = origValue;
					CustomLinePointColoringAndShapingEventHandler comboValue = (CustomLinePointColoringAndShapingEventHandler)System.Delegate.Combine(assumedValue,
					                                                                                                                                value);
					origValue = Interlocked.CompareExchange(ref DoCustomLinePointColoringAndShaping,
					                                        comboValue,
					                                        assumedValue);
				} while (origValue != assumedValue);
			}
			// Same compare-and-retry loop as add, using Delegate.Remove; removing a handler that
			// is not subscribed leaves the delegate unchanged.
			remove
			{
				var origValue = DoCustomLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler assumedValue;
				do
				{
					assumedValue = origValue;
					CustomLinePointColoringAndShapingEventHandler comboValue = (CustomLinePointColoringAndShapingEventHandler)System.Delegate.Remove(assumedValue,
					                                                                                                                                value);
					origValue = Interlocked.CompareExchange(ref DoCustomLinePointColoringAndShaping,
					                                        comboValue,
					                                        assumedValue);
				} while (origValue != assumedValue);
			}
		}

		///<summary>
		/// Line style.
		///</summary>
		[Description("Line style.")]
		public virtual LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				SetLineStyle(value);
				// A new line style reports Rebuild, while the visibility and point-style setters
				// report only Draw.
				OnPropertyChanged(this, this, (uint)ModifyFlags.Rebuild, "");
			}
		}
		///<Summary>
		/// Are points visible or not.
		///</Summary>
		[Description("Are points visible or not.")]
		public virtual bool PointsVisible
		{
			get
			{
				return m_bPointsVisible;
			}
			set
			{
				m_bPointsVisible = value;
				OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
		///<summary>
		/// Point style.
		///</summary>
		[Description("Point style.")]
		public virtual PointShapeStyle PointStyle
		{
			get
			{
				return m_pointStyle;
			}
			set
			{
				SetPointStyle(value);
				OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
		///<Summary>
		/// Points rendering optimization
		///</Summary>
		[Description("Points rendering optimization")]
		public PointsRenderOptimization PointsOptimization
		{
			get
			{
				return m_pointsOptimization;
			}
			set
			{
				m_pointsOptimization = value;
				OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
		///<Summary>
		/// Is line visible or not.
		///</Summary>
		[Description("Is line visible or not.")]
		public virtual bool LineVisible
		{
			get
			{
				return m_bLineVisible;
			}
			set
			{
				m_bLineVisible = value;
				OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
		///<Summary>
		/// Point count stored in the Points array.
		///</Summary>
		[Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get
			{
				return m_iPointCount;
			}
		}
		///<Summary>
		/// Series title.
		///</Summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				SetTitle(value);
				OnPropertyChanged(this, this, (uint)ModifyFlags.Misc, "");
			}
		}
		///<Summary>
		/// Series event markers.
		///</Summary>
		[Description("Series event markers.")]
		public SeriesEventMarkerList SeriesEventMarkers
		{
			get
			{
				return m_listSeriesEventMarkers;
			}
			set
			{
				// Each marker in the old list is disposed before the swap, and every non-null
				// marker in the new list is then re-parented to this series.
				foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
					em.Dispose();
				
				m_listSeriesEventMarkers = value;

				if (m_listSeriesEventMarkers != null)
				{
					foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
					{
						if (em != null)
							em.SetNewParent(this);
					}
				}
				else
				{
					// A null assignment is turned into an empty list, so the getter and the loops
					// elsewhere do not have to check for null.
					m_listSeriesEventMarkers = new SeriesEventMarkerList();
				}

				OnPropertyChanged(this, this, (uint)ModifyFlags.Misc, "");
			}
		}
		///<summary>
		/// Color palette for Y value range.
		///</summary>
		[Description("Color palette for Y value range.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				SetPalette(value);
				OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
		///<summary>
		/// Use palette for line coloring.
		///</summary>
		[Description("Use palette for line coloring.")]
		public bool UsePalette
		{
			get
			{
				return m_bUsePalette;
			}
			set
			{
				m_bUsePalette = value;
				OnPropertyChanged(this, this, (uint)ModifyFlags.Misc, "");
			}
		}
		///<Summary>
		/// Data breaking options.
		///</Summary>
		[Description("Data breaking options.")]
		public DataBreakingOptions DataBreaking
		{
			get
			{
				return m_dataBreaking;
			}
			set
			{
				SetDataBreaking(value);
				OnPropertyChanged(this, this, (uint)ModifyFlags.Misc, "");
			}
		}
		///<Summary>
		/// Statistics of the series.
		///</Summary>
		[Description("Statistics of the series.")]
		public LineSeriesStat Statistics
		{
			get
			{
				return m_stat;
			}
		}

		#region non public API and implementations

		///<Summary>Constructs a new instance of PointLineSeries class and binds it to the ViewXY.</Summary>
		///<param name="owner">Reference to ViewXY-instance where to bind this new series.</param>
		public PointLineSeriesBase(ViewXY owner) : base(owner)
		{
			// The owner is handed to the base constructor; only the debug numbering happens here.
			m_DebugID = m_DebugTotalCount++;
		}

		///<summary>Default constructor.</summary>
		public PointLineSeriesBase()
		{
			m_DebugID = m_DebugTotalCount++;
		}

		///<Summary>Called by constructor.</Summary>
		protected override void Construct()
		{
			// The base part is constructed first, then each sub-object is created with its
			// defaults; any existing instance is disposed by its Create method.
			base.Construct();

			m_iPointCount = 0;
			CreateLineStyle();
			CreatePointStyle();
			CreateTitle();
			CreatePalette();
			CreateDataBreaking();
			m_stat = new LineSeriesStat();
			// Extremes start inverted (XMin at MaxValue, XMax at MinValue) so the first real X
			// replaces both.
			m_stat.XMin = double.MaxValue;
			m_stat.XMax = double.MinValue;
			m_lastDrawPoint = new DrawPoint();
		}

		///<summary>Creates LineStyle instance m_lineStyle. </summary>
		protected virtual void CreateLineStyle()
		{
			// Disposes the previous style so that recreating it, for example from
			// SetLineStyle(null), does not leave the old object attached.
			if (m_lineStyle != null)
				m_lineStyle.Dispose();

			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}

		void CreatePointStyle()
		{
			if (m_pointStyle != null)
				m_pointStyle.Dispose();

			m_pointStyle = new PointShapeStyle(this);
			// Default marker: a red and black circle, 10 by 10, with no gradient direction.
			ChartTools.SetColorAndUpdateColorRD(ref m_pointStyle.m_color1RD, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.SetColorAndUpdateColorRD(ref m_pointStyle.m_color2RD, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10;
			m_pointStyle.m_dWidth = 10;
		}

		protected override void CreateTitle()
		{
			base.CreateTitle();

			if (m_title != null)
				m_title.Dispose();
			
			m_title = new SeriesTitle(this);
		}

		void CreatePalette()
		{
			if (m_palette != null)
				m_palette.Dispose();
			
			m_palette = new ValueRangePalette(this);
			// Default gradient palette with steps at 0, 10, 20, 30, 50 and 100 (blue, teal, green,
			// gold, red, white); a value of 40, for example, falls between the gold step at 30 and
			// the red step at 50.
			m_palette.m_dMinValue = 0f;

			int alpha = 255;
			m_palette.rblhj();
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.Blue)), 0));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.Teal)), 10));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.Green)), 20));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.Gold)), 30));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.Red)), 50));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(alpha, ColorRD.White)), 100));
			m_palette.m_type = PaletteType.Gradient;
		}

		void CreateDataBreaking()
		{
			if (m_dataBreaking != null)
				m_dataBreaking.Dispose();
			
			m_dataBreaking = new DataBreakingOptions(this);
		}

		#region Finalize & dispose
		///<summary> Called by base class desctructors and Dispose() methods.</summary>
		protected override void Dispose(bool disposing)
		{
			// Child objects and draw data are released only when disposing is true, but the
			// references are cleared in both cases before the base class runs.
			if (disposing)
			{
				if (m_lineStyle != null)
					m_lineStyle.Dispose();

				if (m_pointStyle != null)
					m_pointStyle.Dispose();

				if (m_title != null)
					m_title.Dispose();
				
				if (m_palette != null)
					m_palette.Dispose();

				if (m_listSeriesEventMarkers != null)
					m_listSeriesEventMarkers.DisposeAllAndClear();
				
				if (m_dataBreaking != null)
					m_dataBreaking.Dispose();

				// Frees draw data before releasing the render objects, matching the order Clear
				// and the property paths use.
				FreeDrawData(false);
				ReleaseRenderObjects();
			}
			m_lineStyle = null;
			m_drawDataCacheKey = null;
			m_pointStyle = null;
			m_iRenderResourceId = -1;
			m_title = null;
			m_palette = null;
			m_dataBreaking = null;
			base.Dispose(disposing);
		}

		internal virtual void OnDrawDataFreed()
		{ }

		internal virtual bool IsNeighbourCleaningNeeded()
		{
			// True whenever at least one point is stored; zero points means no neighbour blocks
			// need cleaning.
			return m_iPointCount > 0;
		}
		#endregion

		///<inheritdoc/>
		internal override bool GetXAxisUnitScaleExtension(out string title)
		{
			// Without a title, the unit-scale text is empty and false is returned; otherwise the
			// result follows m_bShowInLegendBox.
			if (m_title == null)
			{
				title = "";
				return false;
			}
			
			// The title text is returned even when the series is hidden from the legend; only the
			// return value changes.
			title = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		///<inheritdoc/>
		internal override ColorRD GetLegendBoxColor()
		{
			return m_title.m_color;
		}

		///<inheritdoc/>
		internal override SeriesTitle GetLegendBoxText()
		{
			return m_title;
		}

		///<inheritdoc/>
		internal override int GetPointCount()
		{
			return m_iPointCount;
		}

		internal virtual bool HasPoints()
		{
			return 0 < m_iPointCount;
		}

		void SetLineStyle(LineStyle ls)
		{
			// The old style is disposed only when a different instance arrives, so assigning the
			// current style again keeps it alive; null falls back to a new default style.
			if (m_lineStyle != null && m_lineStyle != ls)
				m_lineStyle.Dispose();

			m_lineStyle = ls;

			if (m_lineStyle != null)
				m_lineStyle.SetNewParent(this);
			else
				CreateLineStyle();
		}

		void SetPointStyle(PointShapeStyle ps)
		{
			// Same rule as SetLineStyle: dispose only on a real swap, and create a default shape
			// style on null.
			if (m_pointStyle != null && m_pointStyle != ps)
				m_pointStyle.Dispose();

			m_pointStyle = ps;

			if (m_pointStyle != null)
				m_pointStyle.SetNewParent(this);
			else
				CreatePointStyle();
		}

		void SetTitle(SeriesTitle title)
		{
			SetTitle(ref m_title, title);
		}

		void SetPalette(ValueRangePalette palette)
		{
			// The old palette is disposed only when IsDifferentPalette reports a difference and it
			// has at least one step.
			if (m_palette != null && IsDifferentPalette(palette) && m_palette.m_listSteps.Count > 0)
				m_palette.Dispose();
			
			m_palette = palette;
			if (m_palette != null)
				m_palette.SetNewParent(this);
			else
				CreatePalette();

			m_palette.rblhk();
		}

		/// <summary>
		/// Compares step lists element by element with !=; a null argument or a null step list on
		/// either side counts as different, as does a different step count.
		/// </summary>
		bool IsDifferentPalette(ValueRangePalette palette)
		{
			if (palette != null && palette.m_listSteps != null && m_palette.m_listSteps != null)
			{
				if (m_palette.m_listSteps.Count == palette.m_listSteps.Count)
				{
					for (int i = 0; i < m_palette.m_listSteps.Count; i++)
					{
						if (m_palette.m_listSteps[i] != palette.m_listSteps[i])
							return true;
					}
					// Same count and every step equal: the palettes count as identical, so
					// SetPalette keeps the old one alive.
					return false;
				}
				else
				{
					return true;
				}
			}
			return true;
		}

		void SetDataBreaking(DataBreakingOptions dataBreaking)
		{
			if (m_dataBreaking != null && m_dataBreaking != dataBreaking)
				m_dataBreaking.Dispose();

			m_dataBreaking = dataBreaking;

			if (m_dataBreaking != null)
				m_dataBreaking.SetNewParent(this);
			else
				CreateDataBreaking();
		}

		/// <summary>
		/// Base data is freed first, then this class's pages, highlight objects and bitmaps are
		/// disposed and every incremental counter returns to its starting value, so the next draw
		/// starts over.
		/// </summary>
		internal override void FreeDrawData(bool semiFree = false)
		{
			base.FreeDrawData(semiFree);
			if (m_title != null)
				m_title.FreeDrawData();

			m_aLineAreas.DisposeAllAndClear();
			m_aLineAreaRects.DisposeAllAndClear();
			m_aPointAreas.DisposeAllAndClear();
			m_aPointAreaRects.DisposeAllAndClear();
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_highlightLineObject);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_highlightPointObject);

			if (m_pointStyle != null)
				m_pointStyle.DeleteBitmaps();

			// double.MinValue is below any real X, so the next comparison against the last X
			// treats every point as new.
			m_dLastX = double.MinValue;
			m_fScrollOffsetLine = 0f;
			m_fScrollOffsetPoints = 0f;
			// Both entries are raised so each sheet counts as changed at the next draw-data
			// update.
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			m_iLineVertexCount = 0;
			m_iPointVertexCount = 0;
			m_dLastDrawnX = double.MinValue;
			m_iDrawnLineCount = 0;
			m_iDrawnPointCount = 0;
			m_iFirstNewIndex = -1;
			m_iPreviousDrawIndex = -1;
			m_fAccumulatedShift = 0f;
			m_bIncrementalDrawActive = false;
			if (m_listBlocksFirstSheet != null)
				m_listBlocksFirstSheet.Clear();
			if (m_listBlocksSecondSheet != null)
				m_listBlocksSecondSheet.Clear();

			m_fAccumulatedShift = 0f;
			// PointCount keeps the stored count, while the visible statistics are reset to
			// inverted extremes and marked invalid until UpdateVisibleStatistics sets them again.
			m_stat.PointCount = m_iPointCount;
			m_stat.VisiblePointCount = 0;
			m_stat.VisibleXMax = double.MinValue;
			m_stat.VisibleXMin = double.MaxValue;
			m_stat.VisibleYMax = double.MinValue;
			m_stat.VisibleYMin = double.MaxValue;
			m_stat.StatDataValid = false;

			// semiFree reaches only the base class and the event markers; this class's own state
			// is always fully reset.
			if (m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
					em.FreeDrawData(semiFree);
			}
			// Derived series run their own cleanup here, after this class's state is already
			// reset.
			OnDrawDataFreed();

			m_iLastProcessedIndex = -1;
		}

		/// <summary>
		/// Convenience overload that discards the flat index array and keeps only the per-line data
		/// point indices.
		/// </summary>
		internal virtual List<PointFloat[]> GetLineCoordinates(double xMin, double xMax, int firstIndex, int lastIndex,
		                                           int coordStart, int coordEnd, double coordScale, int sweepPageIndex,
		                                           double coordOffset, bool incremental, out List<int[]> lineDataPointIndices, bool ignoreChangedPointsWhenCached = true)
		{
			int[] dataPointIndicesOut;
			return GetLineCoordinates(xMin, xMax, firstIndex, lastIndex, coordStart, coordEnd, coordScale, sweepPageIndex, coordOffset, out dataPointIndicesOut, incremental, out lineDataPointIndices, ignoreChangedPointsWhenCached);
		}

		internal virtual List<PointFloat[]> GetLineCoordinates(double xMin, double xMax, int firstIndex, int lastIndex,
		                                           int coordStart, int coordEnd, double coordScale, int sweepPageIndex,
		                                           double coordOffset, out int[] dataPointIndicesOut, bool incremental, out List<int[]> lineDataPointIndices, bool ignoreChangedPointsWhenCached = true)
		{
			// Returns nothing here: an empty index array, null per-line indices and null
			// coordinates.
			dataPointIndicesOut = new int[0];
			lineDataPointIndices = null;
			return null;
		}

		internal virtual PointFloat[] GetPointCoordinates(double xMin, double xMax, int firstIndex, int lastIndex,
		                                     int coordStart, int coordEnd, double coordScale, int sweepPageIndex,
		                                     double coordOffset)
		{
			int[] dataPointIndicesOut;
			// Discards the data point indices and returns only the coordinates.
			return GetPointCoordinates(xMin, xMax, firstIndex, lastIndex, coordStart, coordEnd, coordScale, sweepPageIndex, coordOffset, out dataPointIndicesOut);
		}

		internal virtual PointFloat[] GetPointCoordinates(double xMin, double xMax, int firstIndex, int lastIndex,
		                                     int coordStart, int coordEnd, double coordScale, int sweepPageIndex,
		                                     double coordOffset, out int[] dataPointIndicesOut)
		{
			dataPointIndicesOut = new int[0];
			return null;
		}

		///<summary>
		/// Returns min and max value of the dependent variable between given range of independent variable.
		/// </summary>
		public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			// Returns false with both values at 0, meaning no range is available from this class.
			yMin = 0.0;
			yMax = 0.0;
			return false;
		}
		///<summary>
		/// Returns min and max value of the dependent variable between given range of independent 
		/// variable while ignoring a particular value.
		/// </summary>
		public virtual bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			yMin = 0.0;
			yMax = 0.0;
			return false;
		}

		/// <summary>
		/// Base render objects are released first, then the line and points objects are disposed
		/// and set to null.
		/// </summary>
		internal override void ReleaseRenderObjects()
		{
			base.ReleaseRenderObjects();
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_lineObject);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pointsObject);
		}

		///<summary>
		/// Delete all points from series.
		///</summary>
		public override void Clear()
		{
			// Here Clear only calls FreeDrawData(false); it leaves m_iPointCount as it is.
			FreeDrawData(false);
		}

		#region Highlighted data point
		internal bool FindNearestPoint(double x, double y, out double nearestX, out double nearestY, out int pointIndex, PointsType pointsType, SeriesPoint[] seriesPoints, SeriesErrorPoint[] errorPoints)
		{
			// Outputs start at -1 and 0 so a false return leaves defined values; with zero points
			// neither loop runs and false is returned.
			pointIndex = -1;
			nearestX = 0.0;
			nearestY = 0.0;
			int pointCount = m_iPointCount;

			if (m_axisX == null || m_axisY == null || m_Chart == null || m_Chart.m_viewXY == null)
				return false;

			// When both axes are linear, value differences are scaled to pixels with one factor
			// per axis instead of converting each point.
			if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
			{
				#region Highlight after coordinate conversion
				double hlDist2;
				double hlSqrd = double.MaxValue;
				double dy;

				// Pixels per X unit: m_Chart.rbixd minus the view's left and right margins,
				// divided by the axis span; for example, 1000 minus 50 and 50 gives 900 pixels
				// over 0..10, which is 90 per unit, so a point 0.1 units away counts as 9 pixels.
				double tmpHorzCoordCoef = (double)(m_Chart.rbixd - m_Chart.m_viewXY.m_margins.Left - m_Chart.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);
				float vertSegmentTop, vertSegmentHeight;
				m_axisY.GetGraphSegmentTopAndHeight(out vertSegmentTop, out vertSegmentHeight);
				// Pixels per Y unit come from the Y axis graph segment height, so the distance is
				// measured in screen proportions on both axes.
				double tmpVertCoordCoef = (vertSegmentHeight) / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
				if (pointsType == PointsType.Points)
				{
					for (int pi = 0; pi < pointCount; pi++)
					{
						double dxi = (seriesPoints[pi].X - x) * tmpHorzCoordCoef;
						dy = (seriesPoints[pi].Y - y) * tmpVertCoordCoef;
						hlDist2 = dxi * dxi + dy * dy;
						// A strict less-than keeps the first of several equally near points.
						if (hlDist2 < hlSqrd)
						{
							hlSqrd = hlDist2;
							pointIndex = pi;
						}
					}
				}
				else
				{
					for (int pi = 0; pi < pointCount; pi++)
					{
						double dxi = (errorPoints[pi].X - x) * tmpHorzCoordCoef;
						dy = (errorPoints[pi].Y - y) * tmpVertCoordCoef;
						hlDist2 = dxi * dxi + dy * dy;
						if (hlDist2 < hlSqrd)
						{
							hlSqrd = hlDist2;
							pointIndex = pi;
						}
					}
				}
				#endregion
			}
			else
			{
				#region Highlight using exact coordinates
				// On logarithmic or other non-linear scales, the pointer and every point are
				// converted to coordinates one by one, because a single factor would not hold.
				float fCoordX = m_axisX.ValueToCoord(x, true), fCoordY = m_axisY.ValueToCoordNonDPI(y);
				float curDY;
				float fCurrDist2, fMinDist2 = float.MaxValue;
				float fCenterXi = 0, fCenterYi = 0;
				for (int pi = 0; pi < pointCount; pi++)
				{
					if (pointsType == PointsType.Points)
					{
						fCenterXi = m_axisX.ValueToCoord(seriesPoints[pi].X, true);
						fCenterYi = m_axisY.ValueToCoordNonDPI(seriesPoints[pi].Y);
					}
					else
					{
						fCenterXi = m_axisX.ValueToCoord(errorPoints[pi].X, true);
						fCenterYi = m_axisY.ValueToCoordNonDPI(errorPoints[pi].Y);
					}
					float dxi = fCenterXi - fCoordX;
					curDY = fCenterYi - fCoordY;
					fCurrDist2 = dxi * dxi + curDY * curDY;
					if (fCurrDist2 < fMinDist2)
					{
						fMinDist2 = fCurrDist2;
						pointIndex = pi;
					}
				}
				#endregion
			}

			// Coordinates are copied from the same array the search used, chosen by pointsType.
			if (pointIndex >= 0)
			{
				#region Fill coords
				if (pointsType == PointsType.Points)
				{
					nearestX = seriesPoints[pointIndex].X;
					nearestY = seriesPoints[pointIndex].Y;
				}
				else
				{
					nearestX = errorPoints[pointIndex].X;
					nearestY = errorPoints[pointIndex].Y;
				}
				return true;
				#endregion
			}
			return false;
		}
		#endregion

		///<Summary>See base class.</Summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// No chart or no rendering device means nothing can be hit.
			if (m_Chart == null || m_Chart.m_rd == null)
				return false;

			// DIP input is converted to pixels first, because the areas and the hit map are in
			// pixels.
			if (useDIP)
				UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);

			// Positions outside the X axis' scale segments are rejected before any area test.
			if (!SeriesBaseXY.IsPositionInScaleSegment(x, y, m_axisX))
				return false;

			// Line areas are tested before points; any hit returns true at once.
			if (m_bLineVisible)
			{
				for (int ai = 0; ai < m_aLineAreas.Count; ai++)
				{
					if (m_aLineAreas[ai].IsPointInside(x, y, m_Chart.m_rd))
						return true;
				}
				for (int ai = 0; ai < m_aLineAreaRects.Count; ai++)
				{
					global::ElvaRo.RenderingEngine.DrawData tmpRect = m_aLineAreaRects[ai];
					if (m_Chart.m_rd.IsMouseOverDrawData(tmpRect, x, y))
						return true;
				}
			}
			if (m_bPointsVisible)
			{
				if (m_pointsOptimization == PointsRenderOptimization.LotsOfPixels)
				{
					// With the hit-map optimization, a missing or empty map makes the whole test
					// false, even though the line areas have already been checked.
					if (m_aPointsHitMap == null || m_aPointsHitMap.Length <= 0)
						return false;
					else
					{
						// Example: origin (100, 50), mouse (103, 52) and width 20 give local (3,
						// 2) and index 2 * 20 + 3 = 43.
						y -= (int)m_pointsHitMapOrigin.Y;
						x -= (int)m_pointsHitMapOrigin.X;
						int index = y * m_iPointsHitMapWidth + x;
						// Positions left of or above the origin, or past the end of the map, count
						// as misses.
						if (y < 0 || x < 0 || m_aPointsHitMap.Length <= index)
							return false;

						return m_aPointsHitMap[index];
					}
				}
				else
				{
					for (int ai = 0; ai < m_aPointAreas.Count; ai++)
					{
						if (m_aPointAreas[ai].IsPointInside(x, y, m_Chart.m_rd))
							return true;
					}
					for (int ai = 0; ai < m_aPointAreaRects.Count; ai++)
					{
						global::ElvaRo.RenderingEngine.DrawData tmpRect = m_aPointAreaRects[ai];
						if (m_Chart.m_rd.IsMouseOverDrawData(tmpRect, x, y))
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns minimum and maximum value independent variable (doesn't depend on series's properties).
		/// </summary>
		public virtual bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0.0;
			xMax = 0.0;
			return false;
		}

		///<summary>See base class.</summary>
		public override void SetProperCursor()
		{
			// While selecting, the hand cursor shows only if dragging is allowed; while dragging,
			// No is shown; any other state resets to Default.
			if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
			{
				if (m_bDisableDragging)
				{
					SetChartCursor(MouseCursors.Default);
				}
				else
				{
					SetChartCursor(MouseCursors.Hand);
				}
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				if (m_Chart.Cursor != MouseCursors.DragDrop) // Check for DragDrop to not steal it from SeriesXY while editing-dragging (that is dragging edit markers)
					SetChartCursor(MouseCursors.No);
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Runs after the serializer has filled the serialized fields; non-serialized fields
			// are still at their default values here, so the point count, the draw point and every
			// draw-state field are rebuilt.
			m_iPointCount = 0;
			m_lastDrawPoint = new DrawPoint();
			InitializeNonSerializedFields();
		}

		void InitializeNonSerializedFields()
		{
			m_iLastProcessedIndex = -1;
			m_iLastDrawnIndex = -1;
			m_iFirstNewIndex = -1;
			m_dPreviousXMin = double.PositiveInfinity;
			m_dPreviousXMax = double.PositiveInfinity;
			m_iPreviousDrawIndex = -1;
			m_bFirstDraw = true;
			m_fBoundsMinX = float.MaxValue;
			// Max bounds are reset to float.MinValue here, whereas the field initializers use
			// -float.MaxValue; both values are the same.
			m_fBoundsMaxX = float.MinValue;
			m_fBoundsMinY = float.MaxValue;
			m_fBoundsMaxY = float.MinValue;

			// Cursor tracking is switched back on for every deserialized series.
			m_bEnableCursorTracking = true;
			m_listBlocksFirstSheet = new List<DrawBlock<DrawPoint>>();
			m_listBlocksSecondSheet = new List<DrawBlock<DrawPoint>>();
			m_aLineAreas = new List<PagedDrawData>();
			m_aLineAreaRects = new List<global::ElvaRo.RenderingEngine.DrawData>();
			m_aPointAreas = new List<PagedDrawData>();
			m_aPointAreaRects = new List<global::ElvaRo.RenderingEngine.DrawData>();
			m_iRenderResourceId = -1;
			m_pointsHitMapOrigin = new PointFloat();
			// A new lock object is needed because non-serialized fields come back as null.
			m_lockCursorResolverData = new object();
			m_iPendingIndex = -1;
		}

		protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
		{
			// The changed list is passed as the member, so OnPropertyChanged can tell which
			// sub-object changed.
			OnPropertyChanged(this, sender, (uint)ModifyFlags.Misc, "");
		}

		internal override void OnPropertyChanged(object sender, object member, uint modifyFlags, string strMember = "")
		{
			// Draw data is freed only when the reporting member is the current DataBreakingOptions
			// instance; the DataBreaking setter passes this as the member and so does not take
			// this branch.
			if (member == m_dataBreaking)
				FreeDrawData(false);

			base.OnPropertyChanged(sender, member, modifyFlags, strMember);
		}

		internal override bool SetNewParent(IChartNodeInt sender)
		{
			// Missing sub-objects are recreated without counting as a change, while existing ones
			// are re-parented and their results ORed into the return value.
			bool changed = base.SetNewParent(sender);

			if (m_lineStyle == null)
				CreateLineStyle();
			else
				changed |= m_lineStyle.SetNewParent(this);

			if (m_pointStyle == null)
				CreatePointStyle();
			else
				changed |= m_pointStyle.SetNewParent(this);

			if (m_title == null)
				CreateTitle();
			else
				changed |= m_title.SetNewParent(this);

			if (m_palette == null)
				CreatePalette();
			else
				changed |= m_palette.SetNewParent(this);

			if (m_dataBreaking == null)
				CreateDataBreaking();
			else
				changed |= m_dataBreaking.SetNewParent(this);

			if (m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
				{
					if (em != null)
						changed |= em.SetNewParent(this);
				}
				// A different marker count marks the series as changed and updates the remembered
				// count.
				var tmp = m_listSeriesEventMarkers.Count;
				if (m_iSeriesEventMarkerCount != tmp)
				{
					changed = true;
					m_iSeriesEventMarkerCount = tmp;
				}
			}

			return changed;
		}

		internal bool HasUserDefinedColorShapingHandler()
		{
			// Same test as IsCustomColoringActive: true when at least one handler is subscribed.
			return DoCustomLinePointColoringAndShaping != null;
		}

		internal int[] NotifyCustomColoringAndShaping(   ref PointFloat[] points, 
		                                                 int sweepPageIndex, 
		                                                 bool canModifyCoords, 
		                                                 bool canModifyColors, 
		                                                 ref int[] dataPointIndices)
		{
			// Null or empty coordinates return null without raising the event.
			if (points == null || points.Length == 0)
				return null;

			if (DoCustomLinePointColoringAndShaping != null)
			{
				
				// The handler receives copies: coordinates converted to DIPs and one colour per
				// point, all set to the line's cached colour.
				int count = points.Length;
				int[] colorsT = new int[count];
				PointFloat[] pointsT = new PointFloat[count];
				float fDpiXFactor = 1, fDpiYFactor = 1;
				// DPI factors are used only when the series belongs to a chart; otherwise the
				// factors stay 1 and coordinates pass through unchanged.
				if (m_Chart != null)
				{
					fDpiXFactor = DpiHelper.DpiXFactor;
					fDpiYFactor = DpiHelper.DpiYFactor;
				}
				for (int i = 0; i < count; i++)
				{
					// Pixels are divided by the DPI factor so the handler sees DIPs; with
					// DpiXFactor 1.5, an X of 300 pixels is shown as 200.
					pointsT[i].X = points[i].X / fDpiXFactor;
					pointsT[i].Y = points[i].Y / fDpiYFactor;
					colorsT[i] = this.LineStyle.m_iColorCached;
				}

				var eventData = new CustomLinePointColoringAndShapingEventArgs();
				eventData.CanModifyColors = canModifyColors;
				eventData.CanModifyCoords = canModifyCoords;
				eventData.Colors = colorsT;
				eventData.Coords = pointsT;
				eventData.Series = this;
				eventData.SweepPageIndex = sweepPageIndex;
				eventData.DataPointIndices = dataPointIndices;
				eventData.HasDataPointIndices = dataPointIndices != null;

				DoCustomLinePointColoringAndShaping(this, eventData);

				pointsT = eventData.Coords;
				colorsT = eventData.Colors;

				// The handler may replace Coords with an array of another length; in that case a
				// new points array is given back through ref, otherwise the caller's array is
				// overwritten in place.
				int newCount = pointsT.Length;

				if (count != newCount)
				{
					points = new PointFloat[newCount];
				}

				for (int i = 0; i < newCount; i++)
				{
					// Coordinates are converted back to pixels with the same factors, so 200 DIPs
					// at 1.5 become 300 again.
					points[i].X = pointsT[i].X * fDpiXFactor;
					points[i].Y = pointsT[i].Y * fDpiYFactor;
				}

				// The colour array is returned as the handler left it; with no handler, null is
				// returned.
				return colorsT;
			}
			else
			{
				return null;
			}
		}

		internal bool IsDataBreakingEnabled()
		{
			// A missing DataBreakingOptions counts as disabled.
			return m_dataBreaking != null && m_dataBreaking.m_bEnabled;
		}

		internal void CleanAffectedNeighbours(AxisX axis, double value)
		{
			// The value is converted to a pixel X so it can be compared with the block spans.
			float x = axis.ValueToCoordPx(value, false, null);
			if (m_listBlocksFirstSheet != null && 0 < m_listBlocksFirstSheet.Count)
			{
				// Walks back from the last block while the pixel lies inside the block's [XStart,
				// XEnd], then steps forward one, so ix is the first block of the trailing run that
				// contains x. Example: 5 blocks, of which blocks 3 and 4 contain x, gives ix 3;
				// blocks 3 and 4 move to the front and the last 3 entries are removed, keeping
				// only them.
				int ix = m_listBlocksFirstSheet.Count - 1;
				while (0 <= ix && (m_listBlocksFirstSheet[ix].XStart <= x && x <= m_listBlocksFirstSheet[ix].XEnd)) ix--;
				ix++;
				// Nothing is trimmed when no trailing block contains x (ix equals Count) or when
				// every block does (ix is 0).
				if (0 < ix && ix < m_listBlocksFirstSheet.Count)
				{
					for (int i = ix; i < m_listBlocksFirstSheet.Count; i++)
					{
						m_listBlocksFirstSheet[i - ix] = m_listBlocksFirstSheet[i];
					}
					m_listBlocksFirstSheet.RemoveRange(m_listBlocksFirstSheet.Count - ix, ix);
				}
			}
			// The second sheet is always emptied, whatever happened to the first.
			if (m_listBlocksSecondSheet != null)
				m_listBlocksSecondSheet.Clear();
		}

		///<summary>
		/// Returns index of the draw block containing or nearest to given X coordinate.
		///</summary>
		/// <param name="x">Given coordinate (not value of X-axis).</param>
		/// <param name="listIndex">Index of the searched block list, -1 if nothing found.</param>
		internal virtual int FindBlockIndex(float x, out int listIndex)
		{
			BestDistanceInfo bestDist;
			bestDist.Distance = float.MaxValue;
			bestDist.Index = -1;

			// The sheet is chosen by the axis range under x: range 0 uses the first sheet and any
			// other range uses the second.
			listIndex = m_axisX.GetRangeIndexAt(x);
			if (listIndex == 0)
			{
				for (int i = 0; i < m_listBlocksFirstSheet.Count; i++)
				{
					if (m_listBlocksFirstSheet[i].XStart <= x && x <= m_listBlocksFirstSheet[i].XEnd)
					{
						// The first block whose span contains x wins at once.
						return i;
					}
					else
					{
						// Otherwise both edges are tried. Example: blocks [10,20] and [40,60] with
						// x = 30 give distances 20, 10, 10 and 30; the block-1 start ties at 10
						// without being strictly less, so block 0 is returned.
						UpdateBestDistance(m_listBlocksFirstSheet[i].XStart - x, i, ref bestDist);
						UpdateBestDistance(m_listBlocksFirstSheet[i].XEnd - x, i, ref bestDist);
					}
				}
			}
			else
			{
				for (int i = 0; i < m_listBlocksSecondSheet.Count; i++)
				{
					if (m_listBlocksSecondSheet[i].XStart <= x && x <= m_listBlocksSecondSheet[i].XEnd)
					{
						return i;
					}
					else
					{
						UpdateBestDistance(m_listBlocksSecondSheet[i].XStart - x, i, ref bestDist);
						UpdateBestDistance(m_listBlocksSecondSheet[i].XEnd - x, i, ref bestDist);
					}
				}
			}
			
			if (0 <= bestDist.Index)
			{
				return bestDist.Index;
			}
			else
			{
				// An empty sheet leaves the best index at -1, so both results become -1 and
				// callers give up.
				listIndex = -1;
				return -1;
			}
		}
		///<summary>
		/// Creates new entry and returns its index in draw data list.
		///</summary>
		internal virtual int CreateDrawDataEntry()
		{
			if (m_axisX == null)
				return -1;

			// With any scroll mode, a single page 0 is used, and it is added only for the visible
			// parts that have no page yet.
			if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
			{
				if (m_bLineVisible && m_aLineAreas.Count < 1) m_aLineAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				if (m_bPointsVisible && m_aPointAreas.Count < 1) m_aPointAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				return 0;
			}

			int newIndex = -1;
			// Otherwise the first line page whose range contains the active axis range is reused,
			// and the point pages are searched only when no line page matches.
			if (0 < m_aLineAreas.Count)
			{
				for (int i = 0; i < m_aLineAreas.Count; i++)
				{
					if (m_aLineAreas[i].Contains(m_axisX.m_activeAxisRange))
					{
						newIndex = i;
						break;
					}
				}
			}
			if (newIndex < 0)
			{
				for (int i = 0; i < m_aPointAreas.Count; i++)
				{
					if (m_aPointAreas[i].Contains(m_axisX.m_activeAxisRange))
					{
						newIndex = i;
						break;
					}
				}
			}
			
			// Create new entry.
			if (newIndex < 0)
			{
				// With no match, a page is appended to both lists and the index is the last line
				// page. Example: line pages for two ranges plus a third, uncovered range gives
				// index 2.
				m_aLineAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				m_aPointAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				newIndex = m_aLineAreas.Count - 1;
			}
			// Visible lists are padded up to the index so callers can address that page directly.
			if (m_bLineVisible)
			{
				while (m_aLineAreas.Count < newIndex + 1)
					m_aLineAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			}
			if (m_bPointsVisible)
			{
				while (m_aPointAreas.Count < newIndex + 1)
					m_aPointAreas.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			}
			return newIndex;
		}

		// X and Y of point i through GetDataPoint; PointLineSeries and HighLowSeriesBase
		// implement the reader themselves.
		double IDataReader.getX(int i) { return GetDataPoint(i).X; }
		double IDataReader.getY(int i) { return GetDataPoint(i).Y; }
		int IDataReader.getPointCount() { return m_iPointCount; }

		internal void UpdateVisibleStatistics(IDataReader reader, ref double yMin, ref double yMax, int lastVisibleIndex)
		{
			// With valid statistics, the cached visible Y extremes are loaded into the caller's
			// values first.
			if (m_stat.StatDataValid)
			{
				yMin = m_stat.VisibleYMin;
				yMax = m_stat.VisibleYMax;
			}

			// A visible index of 0 or more sets VisibleXMax from the reader and marks the
			// statistics valid; a negative index invalidates them and returns the inverted pair
			// MaxValue and MinValue, which any real value would narrow.
			if (lastVisibleIndex >= 0)
			{
				m_stat.VisibleXMax = reader.getX(lastVisibleIndex);
				m_stat.StatDataValid = true;
			}
			else
			{
				m_stat.StatDataValid = false;
				yMin = double.MaxValue;
				yMax = double.MinValue;
			}
		}

		internal void PutRightByDelta(int sheetIndex, float deltaPixels)
		{
			// A zero shift returns at once; otherwise every DrawPoint X and both block edges of
			// the chosen sheet move by the same number of pixels, keeping the spans consistent
			// with their points.
			if (deltaPixels == 0)
				return;
			List<DrawBlock<DrawPoint>> places = null;
			// Sheet 0 means the first block list; any other value selects the second.
			if (sheetIndex == 0)
				places = m_listBlocksFirstSheet;
			else
				places = m_listBlocksSecondSheet;

			if (places != null && 0 < places.Count)
			{
				for (int j = 0; j < places.Count; j++)
				{
					for (int pi = 0; pi < places[j].Items.Length; pi++)
					{
						places[j].Items[pi].X += deltaPixels;
					}
					places[j].XStart += deltaPixels;
					places[j].XEnd += deltaPixels;
				}
			}
		}
		internal void ShiftDataIndices(int deltaIndices)
		{
			// Adds the delta to every DataIndex in both sheets; entries pushed below zero are
			// counted per block and that many are removed from the front.
			if (deltaIndices == 0)
				return;
			if (m_listBlocksFirstSheet != null && 0 < m_listBlocksFirstSheet.Count)
			{
				for (int j = 0; j < m_listBlocksFirstSheet.Count; j++)
				{
					int numOfInds2Remove = 0;
					for (int pi = 0; pi < m_listBlocksFirstSheet[j].Items.Length; pi++)
					{
						m_listBlocksFirstSheet[j].Items[pi].DataIndex += deltaIndices;
						if (m_listBlocksFirstSheet[j].Items[pi].DataIndex < 0) numOfInds2Remove++;
					}
					// The removal takes entries from the front, which matches the negative ones
					// when DataIndex rises along the array. Example: indices 0, 1, 2, 3 shifted by
					// -2 become -2, -1, 0, 1, and the first two are dropped. A block emptied this
					// way stays in the list, and CheckBlock skips it.
					if (0 < numOfInds2Remove)
					{
						int resizedLength = m_listBlocksFirstSheet[j].Items.Length - numOfInds2Remove;
						Array.Copy(m_listBlocksFirstSheet[j].Items, numOfInds2Remove, m_listBlocksFirstSheet[j].Items, 0, resizedLength);
						Array.Resize(ref m_listBlocksFirstSheet[j].Items, resizedLength);
					}
				}
			}
			if (m_listBlocksSecondSheet != null && 0 < m_listBlocksSecondSheet.Count)
			{
				for (int j = 0; j < m_listBlocksSecondSheet.Count; j++)
				{
					int numOfInds2Remove = 0;
					for (int pi = 0; pi < m_listBlocksSecondSheet[j].Items.Length; pi++)
					{
						m_listBlocksSecondSheet[j].Items[pi].DataIndex += deltaIndices;
						if (m_listBlocksSecondSheet[j].Items[pi].DataIndex < 0) numOfInds2Remove++;
					}
					if (0 < numOfInds2Remove)
					{
						int resizedLength = m_listBlocksSecondSheet[j].Items.Length - numOfInds2Remove;
						Array.Copy(m_listBlocksSecondSheet[j].Items, numOfInds2Remove, m_listBlocksSecondSheet[j].Items, 0, resizedLength);
						Array.Resize(ref m_listBlocksSecondSheet[j].Items, resizedLength);
					}
				}
			}
		}

		internal virtual PointDouble2D GetNearestDataPoint(int clicked_x, int clicked_y, out PointFloat coord)
		{
			// Returns NaN for both the coordinate and the value here, meaning no point is found.
			coord = new PointFloat(float.NaN, float.NaN);
			PointDouble2D clickedPoint = new PointDouble2D(double.NaN, double.NaN);
			return clickedPoint;
		}

		internal override string GetTitleTextParameters()
		{
			// No title gives empty text rather than null.
			if (m_title == null)
				return "";

			return m_title.m_strTitleText;
		}

		internal override ColorRD GetTitleColor()
		{
			// The palette takes precedence: its colour for the last cursor Y (m_dLastCursorY) is
			// used whenever UsePalette is on and a palette exists.
			if (m_bUsePalette && m_palette != null)
			{
				Color color;
				m_palette.GetColorByValue(m_dLastCursorY, out color);
				return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color);
			}
			if (IsCustomColoringActive() && m_aCustomColorIndices != null)
			{
				// The highlighted data index is looked up among the custom colour indices; if it
				// is not found, position 0 is used.
				int colorIndex = 0;
				for (int i = 0; i < m_aCustomColorIndices.Length; i++)
				{
					if (m_iHighlightedPointIndex == m_aCustomColorIndices[i])
					{
						colorIndex = i;
						break;
					}
				}
				// Example: indices [5, 9, 12] with highlighted index 9 give position 1, and
				// colours 1 and 2 are blended at fraction times 100; at the last position the
				// colour is blended with itself.
				if (0 <= m_iHighlightedPointIndex)
				{
					ColorRD color1 = (ColorRD)m_aCustomColors[colorIndex];
					ColorRD color2 = color1;
					if (colorIndex < m_aCustomColors.Length - 1)
						color2 = (ColorRD)m_aCustomColors[colorIndex + 1];
					return color1.CalculateGradient(color2, m_fHighlightedPointFraction * 100f);
				}
				return (ColorRD)m_aCustomColors[colorIndex];
			}
			// Without palette or custom colours, the title takes the line colour.
			return m_lineStyle.m_color;
		}

		#region Nearest point search helpers
		/// <summary>
		/// Pair of distance and block index filled in by UpdateBestDistance during FindBlockIndex.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		struct BestDistanceInfo
		{
			public float Distance;
			public int Index;
		}
		[StructLayout(LayoutKind.Auto)]
		struct SearchParams
		{
			public PointLineSeriesBase Series;
			public PointFloat Point; //checked pointer position
		}
		/// <summary>
		/// Scratch state passed by ref through CheckBlock and CheckSegment, so the best point, best
		/// squared distance and valid count survive from block to block.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		struct SearchState
		{
			public PointFloat[] Coords; //vertices of the rendered line currently checked
			public int[] DataIndices;
			public int[] LineIndices;
			public RectangleRD Area;
			public AxisRange Segment;
			public int SheetIndex;
			public PointFloat BestPoint;
			public int ValidPointCount;
			public float BestDistance; //best distance squared
			public bool Progressive;
		}

		static void UpdateBestDistance(float dist, int index, ref BestDistanceInfo bestDist)
		{
			// Only the size of the distance counts; a strict less-than keeps the earliest index on
			// ties.
			if (dist < 0) { dist = -dist; }

			if (dist < bestDist.Distance)
			{
				bestDist.Distance = dist;
				bestDist.Index = index;
			}
		}

		//Returns X coordinate of the last checked vertex.
		float CheckSegment(DrawPoint p1, DrawPoint p2, bool isAscR, ref SearchParams HLparams, ref SearchState HLinternals)
		{
			// Collects up to three vertex pairs, six entries at most: the vertical span of p1, the
			// vertical span of p2 (each only when YMin and YMax differ), and the connecting
			// segment when the X values differ.
			int pCount = 0;
			if (p1.YMax != p1.YMin)
			{
				HLinternals.Coords[pCount].X = p1.X;
				HLinternals.Coords[pCount].Y = p1.YMin;
				HLinternals.DataIndices[pCount] = p1.DataIndex;
				HLinternals.LineIndices[pCount] = p1.LineIndex;
				pCount++;
				HLinternals.Coords[pCount].X = p1.X;
				HLinternals.Coords[pCount].Y = p1.YMax;
				HLinternals.DataIndices[pCount] = p1.DataIndex;
				HLinternals.LineIndices[pCount] = p1.LineIndex;
				pCount++;
			}
			if (p2.YMax != p2.YMin)
			{
				HLinternals.Coords[pCount].X = p2.X;
				HLinternals.Coords[pCount].Y = p2.YMin;
				HLinternals.DataIndices[pCount] = p2.DataIndex;
				HLinternals.LineIndices[pCount] = p2.LineIndex;
				pCount++;
				HLinternals.Coords[pCount].X = p2.X;
				HLinternals.Coords[pCount].Y = p2.YMax;
				HLinternals.DataIndices[pCount] = p2.DataIndex;
				HLinternals.LineIndices[pCount] = p2.LineIndex;
				pCount++;
			}
			if (p1.X != p2.X)
			{
				// When walking right, the segment runs from p1's YOut to p2's YIn; when walking
				// left, p2 is the earlier point, so it runs from p1's YIn to p2's YOut.
				if (isAscR)
				{
					HLinternals.Coords[pCount].X = p1.X;
					HLinternals.Coords[pCount].Y = p1.YOut;
					HLinternals.DataIndices[pCount] = p1.DataIndex;
					HLinternals.LineIndices[pCount] = p1.LineIndex;
					pCount++;
					HLinternals.Coords[pCount].X = p2.X;
					HLinternals.Coords[pCount].Y = p2.YIn;
					HLinternals.DataIndices[pCount] = p2.DataIndex;
					HLinternals.LineIndices[pCount] = p2.LineIndex;
					pCount++;
				}
				else
				{
					HLinternals.Coords[pCount].X = p1.X;
					HLinternals.Coords[pCount].Y = p1.YIn;
					HLinternals.DataIndices[pCount] = p1.DataIndex;
					HLinternals.LineIndices[pCount] = p1.LineIndex;
					pCount++;
					HLinternals.Coords[pCount].X = p2.X;
					HLinternals.Coords[pCount].Y = p2.YOut;
					HLinternals.DataIndices[pCount] = p2.DataIndex;
					HLinternals.LineIndices[pCount] = p2.LineIndex;
					pCount++;
				}
			}


			// Each pair is clipped against the search area, the axis segment and the sheet, and
			// the visible pieces are gathered for the nearest-point solver.
			List<PointFloat> extraPointsList = new List<PointFloat>(HLinternals.Coords.Length);
			for (int i = 0; i < pCount; i += 2)
			{
				PointFloat flpA = HLinternals.Coords[i + 0], flpB = HLinternals.Coords[i + 1];
				List<PointFloat> vertHoriSegResults = ClipLineToVisibleAreas(flpA, flpB, HLinternals.Area, HLinternals.Segment, HLinternals.SheetIndex);
				if (vertHoriSegResults != null && 0 < vertHoriSegResults.Count)
				{
					extraPointsList.AddRange(vertHoriSegResults);
				}
			}

			List<bool> isExtraPointInGraph = MarkOriginalPoints(extraPointsList, HLinternals.Coords);
			long tmpSegmCrossingAt = -1;
			// The solver updates the best point, valid count and best squared distance in place
			// and reports a data index through tmpSegmCrossingAt, or leaves -1.
			SolveNearestPointOnSegments(extraPointsList, isExtraPointInGraph, p1.X, p1.DataIndex, p1.LineIndex, p2.X, p2.DataIndex, p2.LineIndex, HLparams.Point, ref HLinternals.BestPoint, ref tmpSegmCrossingAt, ref HLinternals.ValidPointCount, ref HLinternals.BestDistance);
			if (0L <= tmpSegmCrossingAt)
			{
				m_iHighlightedPointIndex = (int)tmpSegmCrossingAt;
			}
			// Returns the X of the last vertex written, which the callers compare with the pointer
			// X to decide when to stop walking.
			return HLinternals.Coords[pCount - 1].X;
		}

		//Returns true if the following blocks should be checked further, false if the search can stop.
		bool CheckBlock(DrawBlock<DrawPoint> p, ref SearchParams HLparams, ref SearchState HLinternals)
		{
			// An empty block is skipped, and the search carries on to the next one.
			if (p.Items == null || p.Items.Length < 1)
				return true;
			float dist2LeftExtreem;
			float dist2RightExtreem;
			dist2LeftExtreem = p.Items[0].X - HLparams.Point.X;
			dist2LeftExtreem *= dist2LeftExtreem;
			int tapiLen = p.Items.Length - 1;
			dist2RightExtreem = p.Items[tapiLen].X - HLparams.Point.X;
			dist2RightExtreem *= dist2RightExtreem;
			// The block is rejected when the best squared distance so far is smaller than the
			// squared X distance to both its first and its last point; false stops the outer loop
			// in that direction.
			if (HLinternals.BestDistance < dist2LeftExtreem &&
			    HLinternals.BestDistance < dist2RightExtreem)
				return false;

			int tapi;
			// The walk starts at the point found by the binary search nearest the pointer's X and
			// goes right first, then left.
			tapi = BinarySearchX(HLparams.Point.X, p.Items);
			DrawPoint point_i = p.Items[tapi];
			float dist;
			float fCurrPointXNormalized = point_i.X - HLparams.Point.X;
			fCurrPointXNormalized *= fCurrPointXNormalized;
			float curYRightSideAcrossDataBreak;

			for (int ix = tapi + 1; ix < p.Items.Length; ix++)
			{
				DrawPoint nextPoint = p.Items[ix];
				curYRightSideAcrossDataBreak = CheckSegment(point_i, nextPoint, true, ref HLparams, ref HLinternals) - HLparams.Point.X;
				curYRightSideAcrossDataBreak *= curYRightSideAcrossDataBreak;
				// Progressive series stop as soon as the X distance grows compared with the
				// previous step; other series stop once the X distance alone exceeds the best
				// squared distance found.
				if (HLinternals.Progressive)
				{
					if (fCurrPointXNormalized < curYRightSideAcrossDataBreak) break;
					else fCurrPointXNormalized = curYRightSideAcrossDataBreak;
				}
				else
				{
					if (HLinternals.BestDistance < curYRightSideAcrossDataBreak) break;
				}
				point_i = nextPoint;
			}
			// The left walk restarts from the same starting point and uses the distance value the
			// right walk left behind.
			point_i = p.Items[tapi];
			for (int ix = tapi - 1; 0 <= ix; ix--)
			{
				DrawPoint nextPoint = p.Items[ix];
				dist = CheckSegment(point_i, nextPoint, false, ref HLparams, ref HLinternals) - HLparams.Point.X;
				dist *= dist;
				if (HLinternals.Progressive)
				{
					if (fCurrPointXNormalized < dist) break;
					else fCurrPointXNormalized = dist;
				}
				else
				{
					if (HLinternals.BestDistance < dist) break;
				}
				point_i = nextPoint;
			}
			return true;
		}

		int BinarySearchX(float x, DrawPoint[] items)
		{
			if (items == null)
				return -1;

			// Returns the last index whose X is at or below x (at or above it for a reversed
			// axis); taking the upper middle keeps low = mid moving forward. Example: X values
			// [10, 20, 30, 40] with x = 25 give mid 2, then high 1, then mid 1, then low 1, so the
			// result is 1.
			int high = items.Length - 1;
			int low = 0;
			if (m_axisX.m_bReversed)
			{
				while (low != high)
				{
					int mid = (int)Math.Ceiling((low + (double)high) / 2.0);
					if (items[mid].X < x)
						high = mid - 1;
					else
						low = mid;
				}
			}
			else
			{
				while (low != high)
				{
					int mid = (int)Math.Ceiling((low + (double)high) / 2.0);
					if (x < items[mid].X)
						high = mid - 1;
					else
						low = mid;
				}
			}
			// When x lies before every item, low stays at 0, so the first item is returned.
			return low;
		}

		internal void CalculateIntersectionValues(bool bDataBreakingProcessed, ref PointFloat m_point, float xMin, float xMax, out double best_x, out double best_y)
		{
			// The data-breaking branch runs only when the pointer was projected onto a line drawn
			// across the gap between two blocks.
			if (bDataBreakingProcessed)
			{
				ClipArea clipArea;
				// If GetCoordFromClickedPoint returns true, the result is NaN and the point is
				// cleared.
				if (GetCoordFromClickedPoint(m_point, out clipArea))
				{
					m_point.X = float.NaN;
					m_point.Y = float.NaN;
					best_x = double.NaN;
					best_y = double.NaN;
					return;
				}

				double xMinD, xMaxD;
				m_axisX.CoordToValue((int)xMin, out xMinD, false);
				m_axisX.CoordToValue((int)xMax, out xMaxD, false);

				// The pixel bounds are converted to values and ordered low to high, because a
				// reversed axis gives them swapped.
				if (m_axisX.m_bReversed)
				{
					ElvaRo.RenderingEngine.Tools.Swap(ref xMinD, ref xMaxD);
				}

				double xDistDelta, yDistDelta;
				List<ScaleBreak> tmpScaleBreaks = m_axisX.MergeScaleBreaks(xMinD, xMaxD, out xDistDelta, out yDistDelta, false);
				if (tmpScaleBreaks != null && 0 < tmpScaleBreaks.Count)
				{
					// Only the first merged break is used: the pointer's position between the
					// break's start and end pixels maps linearly onto the break's value range.
					// Example: pixels 100 to 200, start 50, range 10 and pointer 150 give a factor
					// of 0.5, so X is 55.
					ScaleBreak pb = tmpScaleBreaks[0];
					float fCoordFrom = m_axisX.ValueToCoordPx(pb.m_dBegin, false, null);
					float fCoordTo = m_axisX.ValueToCoordPx(pb.m_dEnd, false, null);
					if (m_axisX.m_bReversed)
					{
						float from2ToDist = fCoordFrom - fCoordTo;
						float distFactor = (fCoordFrom - m_point.X) / from2ToDist;
						best_x = pb.m_dBegin + distFactor * pb.m_dRange;
					}
					else
					{
						float from2ToDist = fCoordTo - fCoordFrom;
						float distFactor = (m_point.X - fCoordFrom) / from2ToDist;
						best_x = pb.m_dBegin + distFactor * pb.m_dRange;
					}
					m_axisY.CoordToValue(m_point.Y, out best_y);
				}
				else
				{
					// With no break in the range, both the value and the point become NaN.
					m_point.X = float.NaN;
					m_point.Y = float.NaN;
					best_x = double.NaN;
					best_y = double.NaN;
				}
			}
			else
			{
				best_x = double.NaN;
				best_y = double.NaN;
				// Without data breaking, a value is produced only if the caller set xMax; a NaN
				// xMax leaves both results NaN.
				if (!float.IsNaN(xMax))
				{
					m_axisX.CoordToValue((int)m_point.X, out best_x, false);
					m_axisY.CoordToValue(m_point.Y, out best_y);
				}
			}
		}
		#endregion
		PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat curPoint, DataCursor.DataCursor cursor, out PointFloat coord, out float bestY)
		{
			// Returns NaN here, with bestY at float.MaxValue, so no candidate is chosen.
			bestY = float.MaxValue;
			coord = new PointFloat(float.NaN, float.NaN);
			PointDouble2D clickedPoint = new PointDouble2D(double.NaN, double.NaN);
			return clickedPoint;
		}

		#region Intersecting point
		///<summary>Returns point nearest to given coordinates, given in DIPs.
		///If nothing found, (NaN, NaN) is returned and m_point will have NaN coords.</summary>
		internal PointDouble2D SolveIntersectingPoint(PointFloat wPoint, DataCursor.DataCursor dataCursor, out PointFloat m_point)
		{
			SearchState HLinternals = default(SearchState);
			SearchParams HLparams;

			HLparams.Series = this;
			HLparams.Point = wPoint;

			// The highlight is cleared first, so only a data index reported in this call can make
			// the result snap.
			m_iHighlightedPointIndex = -1;
			int iIndex = FindBlockIndex(HLparams.Point.X, out HLinternals.SheetIndex);
			// No block or no sheet under the pointer gives NaN, and the outputs are cleared.
			if (iIndex < 0 || HLinternals.SheetIndex < 0)
			{
				m_point = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}
			List<DrawBlock<DrawPoint>> taps = HLinternals.SheetIndex == 0 ? m_listBlocksFirstSheet : m_listBlocksSecondSheet;

			HLinternals.BestDistance = float.MaxValue;
			HLinternals.BestPoint = new PointFloat();
			PointFloat clickedPoint = new PointFloat(HLparams.Point.X, HLparams.Point.Y);
			// Looks for the axis segment under the pointer X; when there is none, the gap handling
			// below may apply.
			HLinternals.Segment = m_axisX.FindSegment((int)HLparams.Point.X, 0, HLinternals.SheetIndex, true);
			HLinternals.Area = RectangleRD.Empty;
			bool bDataBreakingProcessed = false;
			float xMin = float.NaN;
			float xMax = float.NaN;
			// Switches CheckBlock to its stop rule for progressive series.
			HLinternals.Progressive = this is ProgressiveSingleLineSeriesBase;
			if (HLinternals.Segment == null)
			{
				// With a continuous line over scale breaks and at least two blocks, the pointer is
				// tested against the gap after the found block and then against the gap before it,
				// with the ordering mirrored for a reversed axis.
				if (m_bContinuousOverScaleBreak && taps != null && 1 < taps.Count)
				{
					bool isAscR = m_axisX.m_bReversed;
					PointFloat flpcrsn;
					float crossingDistance;
					if (iIndex < taps.Count - 1
					    && ((!isAscR) && taps[iIndex].XEnd <= wPoint.X && wPoint.X <= taps[iIndex + 1].XStart ||
					        (isAscR) && taps[iIndex + 1].XEnd <= wPoint.X && wPoint.X <= taps[iIndex].XStart))
					{
						DrawPoint[] tmptap0 = taps[iIndex].Items;
						PointFloat tap0Last = new PointFloat(tmptap0[tmptap0.Length - 1].X, tmptap0[tmptap0.Length - 1].YIn);
						DrawPoint[] tap1 = taps[iIndex + 1].Items;
						PointFloat tap1First = new PointFloat(tap1[0].X, tap1[0].YOut);
						// The pointer is projected onto the line from the last point of the
						// earlier block (YIn) to the first point of the later one (YOut); a
						// non-NaN result becomes the best point, and the gap ends become xMin and
						// xMax.
						if (!float.IsNaN(MathRoutines.PointDistanceFromLine(tap0Last, tap1First, wPoint, out flpcrsn, out crossingDistance)))
						{
							HLinternals.BestPoint = flpcrsn;
							bDataBreakingProcessed = true;
							if (isAscR)
							{
								xMin = tap0Last.X;
								xMax = tap1First.X;
							}
							else
							{
								xMin = tap1First.X;
								xMax = tap0Last.X;
							}
						}
					}
					else if (0 < iIndex && ((!isAscR) && taps[iIndex - 1].XStart <= wPoint.X && wPoint.X <= taps[iIndex].XEnd ||
					                        (isAscR) && taps[iIndex].XStart <= wPoint.X && wPoint.X <= taps[iIndex - 1].XEnd))
					{
						DrawPoint[] tmptap0 = taps[iIndex - 1].Items;
						PointFloat tap0Last = new PointFloat(tmptap0[tmptap0.Length - 1].X, tmptap0[tmptap0.Length - 1].YIn);
						DrawPoint[] tap1 = taps[iIndex].Items;
						PointFloat tap1First = new PointFloat(tap1[0].X, tap1[0].YOut);
						if (!float.IsNaN(MathRoutines.PointDistanceFromLine(tap0Last, tap1First, wPoint, out flpcrsn, out crossingDistance)))
						{
							HLinternals.BestPoint = flpcrsn;
							bDataBreakingProcessed = true;
							if (isAscR)
							{
								xMin = tap0Last.X;
								xMax = tap1First.X;
							}
							else
							{
								xMin = tap1First.X;
								xMax = tap0Last.X;
							}
						}
					}
				}
				else
				{
					// When no continuation applies, the X limits are left wide open.
					xMin = float.MinValue;
					xMax = float.MaxValue;
				}
			}
			else
			{
				// Inside a segment, its draw rectangle bounds the block walk and the clipping.
				HLinternals.Area = HLinternals.Segment.DrawRectangle;
				xMin = float.MinValue;
				xMax = float.MaxValue;
			}

			// Twelve slots are more than the six entries CheckSegment can write per call.
			HLinternals.Coords = new PointFloat[12];
			HLinternals.DataIndices = new int[12];
			HLinternals.LineIndices = new int[12];
			// -1 marks that no valid point count has been solved yet.
			HLinternals.ValidPointCount = -1;
			// Walks right from the found block until a block starts at or beyond the area's right
			// edge or CheckBlock says stop, then walks left the same way against the left edge.
			for (int tapi = iIndex; tapi < taps.Count; tapi++)
			{
				DrawBlock<DrawPoint> p = taps[tapi];
				if (HLinternals.Area.Right <= p.XStart || !CheckBlock(p, ref HLparams, ref HLinternals))
					break;
			}
			for (int tapi = iIndex - 1; 0 <= tapi; tapi--)
			{
				DrawBlock<DrawPoint> p = taps[tapi];
				if (p.XEnd <= HLinternals.Area.Left || !CheckBlock(p, ref HLparams, ref HLinternals))
					break;
			}

			#region Snap to a data marker!
			double best_x = double.NaN;
			double best_y = double.NaN;
			// A reported data index leads to snapping when that data point lies within 5 pixels of
			// the best point or shares its Y coordinate; otherwise the best point is converted
			// back to axis values.
			if (0 <= m_iHighlightedPointIndex)
			{
				PointDouble2D highlighterPoint = GetDataPoint(m_iHighlightedPointIndex);

				float conv = m_axisX.ValueToCoordPx(highlighterPoint.X, false, null);
				float tmpy = m_axisY.ValueToCoordNonDPI(highlighterPoint.Y);
				if (MathRoutines.DistanceOfPoints(new PointFloat(conv, tmpy), HLinternals.BestPoint) < 5f
				    || HLinternals.BestPoint.Y == tmpy)
				{
					// When snapping, the marker keeps the pointer's X but takes the data point's
					// Y.
					HLinternals.BestPoint.X = wPoint.X;
					HLinternals.BestPoint.Y = tmpy;
					float distRefFromWaft = MathRoutines.DistanceOfPoints(HLinternals.BestPoint, clickedPoint);

					best_x = highlighterPoint.X;
					best_y = highlighterPoint.Y;
					// The point at index plus ValidPointCount minus 1 is also tried, and whichever
					// of the two lies closer to the pointer is kept.
					highlighterPoint = GetDataPoint(m_iHighlightedPointIndex + HLinternals.ValidPointCount - 1);
					PointFloat secondHighlightedPoint = new PointFloat(m_axisX.ValueToCoordPx(highlighterPoint.X, false, null), m_axisY.ValueToCoordNonDPI(highlighterPoint.Y));
					if (MathRoutines.DistanceOfPoints(secondHighlightedPoint, clickedPoint) < distRefFromWaft)
					{
						HLinternals.BestPoint = secondHighlightedPoint;
						best_x = highlighterPoint.X;
						best_y = highlighterPoint.Y;
					}
				}
				else
				{
					m_axisX.CoordToValue((int)HLinternals.BestPoint.X, out best_x, false);
					m_axisY.CoordToValue(HLinternals.BestPoint.Y, out best_y);
				}
			}
			else
			{
				// With no data index, values come from the gap projection or from the best point's
				// coordinates.
				CalculateIntersectionValues(bDataBreakingProcessed, ref HLinternals.BestPoint, xMin, xMax, out best_x, out best_y);
			}
			// Stored so that GetTitleColor can colour the title from the palette at this Y.
			m_dLastCursorY = best_y;
			m_point = HLinternals.BestPoint;
			return new PointDouble2D(best_x, best_y);
			#endregion
		}

		internal bool IsCustomColoringActive()
		{
			// Any subscribed handler turns custom colouring on.
			return DoCustomLinePointColoringAndShaping != null;
		}
		#endregion

		#endregion
	}
}
