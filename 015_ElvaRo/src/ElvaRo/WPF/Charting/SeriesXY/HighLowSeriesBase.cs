/*
 * Holds the shared logic of XY series that span a high and a low value per X; a HighLowSeries
 * stores its own low, and an AreaSeries uses its base value as the low. Samples sit in m_points
 * under m_lockPointsChanged, in the ascending X order the searches assume. rbnlj turns the visible
 * part into pixel points and rbnlh into per-pixel columns, and each keeps resume indices so the
 * next pass continues where the last one stopped. The columns become resolver blocks under
 * m_lockCursorResolverData, which coordinate solving and the data cursor search. FreeDrawData,
 * rbnfi, DeletePointsBeforeX and Clear release, trim or reset the draw data lists and the resume
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Only the first m_iPointCount entries of m_points are valid samples. The array can be longer,
	/// because DeletePointsBeforeX allocates half again as much room as it keeps.
	/// </summary>
	[Description("HighLow series.")]
	[Serializable]
	public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal int rbntn;
		/// <summary>
		/// rbntt and rbntu are the start-index hints that rbnlj passes to
		/// SeekVisibleRangeStartPointIndex for segment 0 and segment 1. rbnlj stores the found
		/// start back into them after each pass, and Clear resets both to 0.
		/// </summary>
		internal int rbntt;
		internal int rbntu;
		/// <summary>
		/// rbnuu and rbnuv are the same kind of start-index hints, kept by rbnlh for segment 0 and
		/// segment 1.
		/// </summary>
		internal int rbnuu;
		internal int rbnuv;
		/// <summary>
		/// The data cursor stores the first sample index of the column it last snapped to here.
		/// </summary>
		internal int rbnxm;

		/// <summary>
		/// The exceed and deceed limits default to 100 and 10. The setters store them as given,
		/// with no ordering check between the two.
		/// </summary>
		internal double m_dExceedLimit = 100.0;

		internal double m_dDeceedLimit = 10.0;

		/// <summary>
		/// The setter keeps this between 1 and 100.
		/// </summary>
		internal int m_iScrollModePointsKeepLevel = 5;

		internal bool m_bAntialias;

		/// <summary>
		/// These are the render-side copies of the highlight, exceed and deceed colors. The Set...
		/// methods, UpdateUIColors and UpdateRenderColors keep them in step with the UI Color
		/// fields. They are not serialized, so OnDeserializedRestore rebuilds them from the UI
		/// colors.
		/// </summary>
		[NonSerialized]
		internal ColorRD rbnjt = ColorRD.FromArgb(128, ColorRD.White);

		[NonSerialized]
		internal ColorRD rbnju = ColorRD.Red;

		[NonSerialized]
		internal ColorRD rbnjv = ColorRD.Green;

		/// <summary>
		/// These are the cursor resolver blocks of segment 0. rbnlh appends one block per run of
		/// columns, and rbnfi drops the blocks left of a cut. SolveYCoordAtXCoord and rbnev search
		/// them under m_lockCursorResolverData.
		/// </summary>
		[NonSerialized]
		internal List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>> rbnjw = new List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>>();

		/// <summary>
		/// These are the resolver blocks for segment 1; rbnfi empties this list whole instead of
		/// trimming it.
		/// </summary>
		[NonSerialized]
		internal List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>> rbnjx = new List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>>();

		/// <summary>
		/// rbnlp creates this paged list when the low line is visible. Like every paged list here,
		/// it is paired with the unpaged DrawData list after it. FreeDrawData disposes both, rbnfi
		/// trims both and IsPositionOver hit-tests both.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> rbnjy = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnjz = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// rbnlp creates this paged list when m_bLineVisible is set.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> rbnka = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnkb = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// rbnlp creates rbnkc and rbnke for every page, whatever the line and point visibility
		/// flags are.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> rbnkc = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnkd = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized]
		internal List<PagedDrawData> rbnke = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnkf = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// rbnlp creates this paged list when m_bPointsVisibleLow is set.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> rbnkk = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnkl = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// rbnlp creates this paged list when m_bPointsVisibleHigh is set.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> rbnkm = new List<PagedDrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> rbnkn = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// The series owns this fill: it is disposed when replaced and in Dispose. CreateFill gives
		/// it a yellow default.
		/// </summary>
		internal Fill m_fill;

		/// <summary>
		/// The reversed fill is owned the same way; CreateReversedFill gives it a purple default.
		/// </summary>
		internal Fill m_fillReverse;

		/// <summary>
		/// rbnkg and rbnkh are returned through the renderer's DisposeVertexBuffer in FreeDrawData.
		/// While either one is set, HasUnreleasedResources reports true.
		/// </summary>
		[NonSerialized]
		internal object rbnkg;

		[NonSerialized]
		internal object rbnkh;

		internal Fill m_fillLegendIcon;

		/// <summary>
		/// FreeLegendBoxIconData and FreeDrawData both dispose rbnki and rbnkj and set them to
		/// null.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rbnki;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rbnkj;

		/// <summary>
		/// FreeDrawData disposes rbnko and rbnkp and then sets them to null.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rbnko;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rbnkp;

		internal bool m_bUseLimits;

		private Color m_colorSimpleHighlightUI;

		private Color m_colorExceedUI;

		private Color m_colorDeceedUI;

		internal PointShapeStyle m_pointStyleHigh;

		internal PointShapeStyle m_pointStyleLow;

		internal bool m_bPointsVisibleLow;

		internal bool m_bPointsVisibleHigh;

		internal bool m_bLineVisibleLow = true;

		internal LineStyle m_lineStyleLow;

		/// <summary>
		/// FreeDrawData recomputes this flag from palette use, clip areas and fill styles. It
		/// starts true and is set true again after deserialization.
		/// </summary>
		[NonSerialized]
		internal bool rbnkw = true;

		[NonSerialized]
		internal float rbnkq;

		[NonSerialized]
		internal float rbnkr;

		[NonSerialized]
		internal bool rbnks;

		[NonSerialized]
		internal float rbnkt;

		[NonSerialized]
		internal float rbnku;

		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.DrawColumnForArea rbnkv;

		[NonSerialized]
		internal bool rbnkx;

		/// <summary>
		/// Any value other than the default makes rbnlj read each point's color into its colors
		/// array.
		/// </summary>
		[NonSerialized]
		internal PointColoringTarget rbnky;

		/// <summary>
		/// Records which line, low or high, the data cursor last snapped to; GetTitleColor follows
		/// it.
		/// </summary>
		[NonSerialized]
		private TrackedLine m_trackedLine;

		protected const int ciPointInitialSize = 0;

		/// <summary>
		/// DeletePointsBeforeX and Clear replace this array under m_lockPointsChanged.
		/// </summary>
		internal HighLowSeriesPoint[] m_points = new HighLowSeriesPoint[0];

		[NonSerialized]
		private OldDataDroppedEventHandler m_oldDataDropped;

		/// <summary>
		/// A yswbj is one unbroken run of merged pixel columns built by rbnlh. rbnls is set when
		/// the run starts right after a data break.
		/// </summary>
		internal struct yswbj
		{
			public ElvaRo.RenderingDefinitions.DrawColumnForArea[] rbnlr;

			public bool rbnls;

			public yswbj(ElvaRo.RenderingDefinitions.DrawColumnForArea[] points, bool flag = false)
			{
				rbnlr = points;
				rbnls = flag;
			}
		}

		[Description("Delegate for event OldDataDroppedHandler.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

		private enum TrackedLine
		{
			Low,
			High
		}

		/// <summary>
		/// The accessors change the delegate without a lock. Each one builds the combined delegate
		/// and swaps it in with CompareExchange. If another thread changed the field between the
		/// read and the swap, the loop reads it again and retries.
		/// </summary>
		[Description("Occurs when old data points have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped
		{
			add
			{
				OldDataDroppedEventHandler current = m_oldDataDropped;
				OldDataDroppedEventHandler previous;
				do
				{
					previous = current;
					OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler)Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				OldDataDroppedEventHandler current = m_oldDataDropped;
				OldDataDroppedEventHandler previous;
				do
				{
					previous = current;
					OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler)Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		[Description("Anti-alias area draw.")]
		public bool Antialias
		{
			get
			{
				return m_bAntialias;
			}
			set
			{
				m_bAntialias = value;
				// The setters in this file store the value and then call OnPropertyChanged with a
				// flag of their own. The fill, color and limit setters pass 32, and
				// SimpleHighlightColor passes 1024.
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Stabilize scrolling mode by rounding shifting to nearest integer pixel position.")]
		public bool ScrollingStabilizing
		{
			get
			{
				return m_bScrollModeShiftPixelRounding;
			}
			set
			{
				// The notification is raised only on a real change, so setting the same value
				// again raises nothing.
				var oldValue = m_bScrollModeShiftPixelRounding;
				m_bScrollModeShiftPixelRounding = value;
				if (oldValue != m_bScrollModeShiftPixelRounding)
				{
					OnPropertyChanged(this, this, 32u, "");
				}
			}
		}

		[Description("Normal fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				// SetFill disposes the fill it replaces, and a null value installs a fresh default
				// fill. After any set, the getter returns a fill rather than null.
				SetFill(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Exceed fill.")]
		public Color ExceedColor
		{
			get
			{
				return m_colorExceedUI;
			}
			set
			{
				// SetExceedColor stores the UI color and its render copy rbnju together.
				SetExceedColor(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Deceed fill.")]
		public Color DeceedColor
		{
			get
			{
				return m_colorDeceedUI;
			}
			set
			{
				SetDeceedColor(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Simple highlight color when user interactive device is over.")]
		public Color SimpleHighlightColor
		{
			get
			{
				return m_colorSimpleHighlightUI;
			}
			set
			{
				SetSimpleHighlightColor(value);
				OnPropertyChanged(this, this, 1024u, "");
			}
		}

		[Description("Use limits.")]
		public bool UseLimits
		{
			get
			{
				return m_bUseLimits;
			}
			set
			{
				m_bUseLimits = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Exceed limit.")]
		public double ExceedLimit
		{
			get
			{
				return m_dExceedLimit;
			}
			set
			{
				m_dExceedLimit = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Deceed limit (value \"of below\").")]
		public double DeceedLimit
		{
			get
			{
				return m_dDeceedLimit;
			}
			set
			{
				m_dDeceedLimit = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Tells how often the draw data is cleared when using X-axis scroll mode.")]
		public int ScrollModePointsKeepLevel
		{
			get
			{
				return m_iScrollModePointsKeepLevel;
			}
			set
			{
				// Out-of-range values are replaced: 150 stores 10, 0 or -5 stores 1, and 50 stays
				// 50. Unlike the other setters, this one raises no change notification.
				if (value > 100)
				{
					value = 10;
				}
				if (value < 1)
				{
					value = 1;
				}
				m_iScrollModePointsKeepLevel = value;
			}
		}

		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				m_bEnableCursorTracking = value;
				// CursorTrackEnabled and IndividualPointColoring notify with flag 0 on every set.
				// ContinuousOverScaleBreak notifies only when the value changes.
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		public PointColoringTarget IndividualPointColoring
		{
			get
			{
				return rbnky;
			}
			set
			{
				rbnky = value;
				OnPropertyChanged(this, this, 0u, null);
			}
		}

		[Description("Draws a connecting area over ExcludeRange gap, if this flag is set.")]
		public bool ContinuousOverScaleBreak
		{
			get
			{
				return m_bContinuousOverScaleBreak;
			}
			set
			{
				if (m_bContinuousOverScaleBreak != value)
				{
					m_bContinuousOverScaleBreak = value;
					OnPropertyChanged(this, this, 0u, null);
				}
			}
		}

		public HighLowSeriesBase()
		{
		}

		public HighLowSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			// The axes are stored before AssignHighlightingToProperAxis runs with the owner.
			m_axisY = axisY;
			m_axisX = axisX;
			AssignHighlightingToProperAxis(owner);
		}

		protected override void Construct()
		{
			// base.Construct runs first. The two fills are then created with their default colors.
			// Last, UpdateUIColors derives the UI colors from the render color initializers (white
			// at alpha 128, red and green), so the color getters report those defaults.
			base.Construct();
			CreateFill();
			CreateReversedFill();
			UpdateUIColors();
		}

		private void SetDeceedColor(Color color)
		{
			// The UI color and its render copy are always assigned together, so the getter and the
			// drawing code see the same color.
			m_colorDeceedUI = color;
			rbnjv = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorDeceedUI);
		}

		private void SetExceedColor(Color color)
		{
			m_colorExceedUI = color;
			rbnju = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorExceedUI);
		}

		private void SetSimpleHighlightColor(Color color)
		{
			m_colorSimpleHighlightUI = color;
			rbnjt = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
		}

		private void UpdateUIColors()
		{
			// UpdateUIColors converts render colors to UI colors, and UpdateRenderColors converts
			// the other way. Construct uses the first; OnDeserializedRestore uses the second,
			// because only the UI colors are serialized.
			m_colorDeceedUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(rbnjv);
			m_colorExceedUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(rbnju);
			m_colorSimpleHighlightUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(rbnjt);
		}

		private void UpdateRenderColors()
		{
			rbnjv = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorDeceedUI);
			rbnju = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorExceedUI);
			rbnjt = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
		}

		protected virtual void CreateFill()
		{
			// A previous fill is disposed before it is replaced, so calling this again does not
			// leave the old fill holding its resources.
			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = new Fill(this);
			ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ColorRD.Yellow, ref m_fill.m_colorUI);
		}

		protected virtual void CreateReversedFill()
		{
			if (m_fillReverse != null)
			{
				m_fillReverse.Dispose();
			}
			m_fillReverse = new Fill(this);
			ChartTools.SetColorAndUpdateColorWPF(ref m_fillReverse.m_color, ColorRD.Purple, ref m_fillReverse.m_colorUI);
		}

		protected override void CreateLineStyle()
		{
			base.CreateLineStyle();
			// The default line is 2 px wide, antialiased with LineAntialias.Normal and lime.
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ColorRD.Lime, ref m_lineStyle.m_colorUI);
		}

		protected override void CreateTitle()
		{
			base.CreateTitle();
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_strTitleText = "";
			m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_title.m_enumVertAlign = AlignmentVertical.Top;
			// The old platform font reference is disposed before the new font and its platform
			// counterpart are made.
			if (m_title.m_fontRef != null)
			{
				m_title.m_fontRef.Dispose();
			}
			m_title.m_font = DefaultFonts.Create(FontUsage.HighLowSeriesBaseTitle);
			m_title.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_title.m_font, m_title);
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
		}

		internal override bool GetXAxisUnitScaleExtension(out string title)
		{
			// Passes out the title text and returns whether the series is shown in the legend box.
			title = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD GetLegendBoxColor()
		{
			return m_title.m_color;
		}

		/// <summary>
		/// Reads one sample for the cursor interpolation. For an AreaSeries the low is the series'
		/// base value, not the stored YLow.
		/// </summary>
		internal void rbnld(int index, out double xValue, out double lowValue, out double highValue)
		{
			xValue = m_points[index].X;
			AreaSeries areaSeries = this as AreaSeries;
			if (areaSeries != null)
			{
				lowValue = areaSeries.m_dBaseValue;
			}
			else
			{
				lowValue = m_points[index].YLow;
			}
			highValue = m_points[index].YHigh;
		}

		/// <summary>
		/// Turns a solved column into the low and high pixel Y at coordX. Without interpolation,
		/// coordX snaps to the column's X and the column's bottom and top are used. With
		/// interpolation, the two samples around coordX are mapped to pixels and the values between
		/// them are found linearly. For example, samples at x1 = 100 and x2 = 110 with low Y 200
		/// and 220 give coordLow = 200 + (105 − 100) / 10 × 20 = 210 at coordX = 105.
		/// </summary>
		internal void rbnle(ref float coordX, LineSeriesCoordinateSolveResult solveResult, bool interpolate, ref float coordLow, ref float coordHigh, double rangeMin, double rangeMax)
		{
			var pointCount = m_iPointCount;
			if (interpolate)
			{
				var x1 = solveResult.NearestX;
				var x2 = solveResult.NearestX;
				if (coordX == solveResult.NearestX)
				{
					coordLow = solveResult.CoordBottom;
					coordHigh = solveResult.CoordTop;
					return;
				}
				// usePrevious is true when coordX lies before the nearest column in axis
				// direction: left of it on a normal axis, right of it on a reversed one. The pair
				// to interpolate is then the sample before MinIndex and MinIndex itself.
				var usePrevious = (solveResult.NearestX < coordX && m_axisX.m_bReversed) || (coordX < solveResult.NearestX && !m_axisX.m_bReversed);
				var segmentIndex = m_axisX.GetRangeIndexAt(coordX);
				var segment = m_axisX.FindSegment((int)coordX, 0, segmentIndex, true);
				if (usePrevious)
				{
					var previousIndex = solveResult.MinIndex - 1;
					// There is no sample before the first one, so the position snaps to the column
					// instead of extrapolating.
					if (previousIndex < 0)
					{
						coordX = solveResult.NearestX;
						coordLow = solveResult.CoordBottom;
						coordHigh = solveResult.CoordTop;
						return;
					}
					if (previousIndex < pointCount - 1)
					{
						rbnld(previousIndex, out var xValue1, out var lowValue1, out var highValue1);
						x1 = m_axisX.ValueToCoordPx(xValue1, false, segment);
						float low1 = m_axisY.ValueToCoordNonDPI(lowValue1);
						float high1 = m_axisY.ValueToCoordNonDPI(highValue1);
						rbnld(previousIndex + 1, out var xValue2, out var lowValue2, out var highValue2);
						x2 = m_axisX.ValueToCoordPx(xValue2, false, segment);
						float low2 = m_axisY.ValueToCoordNonDPI(lowValue2);
						float high2 = m_axisY.ValueToCoordNonDPI(highValue2);
						float dx = x2 - x1;
						// When both samples map to the same pixel X, dividing by dx would fail, so
						// the first sample's values are taken.
						if (dx == 0)
						{
							coordLow = low1;
							coordHigh = high1;
							return;
						}
						float dy = low2 - low1;
						coordLow = low1 + (coordX - x1) / dx * dy;
						dy = high2 - high1;
						coordHigh = high1 + (coordX - x1) / dx * dy;
						return;
					}
					coordX = solveResult.NearestX;
					coordLow = solveResult.CoordBottom;
					coordHigh = solveResult.CoordTop;
					return;
				}
				var minIndex = solveResult.MinIndex;
				// A sample after MinIndex is needed. When the column holds only the last sample,
				// rbrkj has already returned before calling here for a position past it.
				if (minIndex < pointCount - 1)
				{
					rbnld(minIndex, out var xValue3, out var lowValue3, out var highValue3);
					x1 = m_axisX.ValueToCoordPx(xValue3, false, segment);
					float low3 = m_axisY.ValueToCoordNonDPI(lowValue3);
					float high3 = m_axisY.ValueToCoordNonDPI(highValue3);
					rbnld(minIndex + 1, out var xValue4, out var lowValue4, out var highValue4);
					x2 = m_axisX.ValueToCoordPx(xValue4, false, segment);
					float low4 = m_axisY.ValueToCoordNonDPI(lowValue4);
					float high4 = m_axisY.ValueToCoordNonDPI(highValue4);
					float dx2 = x2 - x1;
					if (dx2 == 0)
					{
						coordLow = low3;
						coordHigh = high3;
						return;
					}
					float dy2 = low4 - low3;
					coordLow = low3 + (coordX - x1) / dx2 * dy2;
					dy2 = high4 - high3;
					coordHigh = high3 + (coordX - x1) / dx2 * dy2;
				}
			}
			else
			{
				// Snapping uses the column as solved, moving coordX onto the column's X.
				coordX = solveResult.NearestX;
				coordLow = solveResult.CoordBottom;
				coordHigh = solveResult.CoordTop;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Owned styles, fills and draw data are disposed only when disposing is true. The
			// references are cleared in both cases, and the base class is called last.
			if (disposing)
			{
				if (m_fill != null)
				{
					m_fill.Dispose();
				}
				if (m_fillReverse != null)
				{
					m_fillReverse.Dispose();
				}
				if (m_fillLegendIcon != null)
				{
					m_fillLegendIcon.Dispose();
				}
				if (m_lineStyleLow != null)
				{
					m_lineStyleLow.Dispose();
				}
				if (m_pointStyleHigh != null)
				{
					m_pointStyleHigh.Dispose();
				}
				if (m_pointStyleLow != null)
				{
					m_pointStyleLow.Dispose();
				}
				if (m_fillLegendIcon != null)
				{
					m_fillLegendIcon.Dispose();
				}
				FreeDrawData(false);
			}
			m_fill = null;
			m_fillReverse = null;
			m_fillLegendIcon = null;
			rbnkg = null;
			rbnkh = null;
			m_lineStyleLow = null;
			m_pointStyleHigh = null;
			m_pointStyleLow = null;
			base.Dispose(disposing);
		}

		public override void InvalidateData()
		{
			// XMin and XMax come straight from the first and last valid samples, which relies on
			// the ascending X order.
			if (m_iPointCount > 0)
			{
				m_stat.XMin = m_points[0].X;
				m_stat.XMax = m_points[m_iPointCount - 1].X;
			}
			base.InvalidateData();
		}

		private void SetFill(Fill fill)
		{
			// Assigning the current fill again does nothing. Otherwise the next step would dispose
			// the very fill being set.
			if (m_fill == fill)
			{
				return;
			}
			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = fill;
			if (m_fill != null)
			{
				// A fill passed in is re-parented to this series. Null instead builds a default
				// fill, so m_fill is not left empty.
				m_fill.SetNewParent(this);
			}
			else
			{
				CreateFill();
			}
		}

		PointColoringTarget IPerPointColoredSeries.PointColoringTaget => rbnky;

		/// <summary>
		/// Releases every cached draw resource so the next draw rebuilds it, then resets the
		/// related state and calls the base class. It covers the paged and unpaged lists, the
		/// column blocks, the fills' draw data, the single DrawData fields, the vertex buffers and
		/// the bitmap textures.
		/// </summary>
		internal override void FreeDrawData(bool keepResources = false)
		{
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnkc);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnke);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnkd);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnkf);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnug);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnuh);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnka);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnkb);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnjy);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnjz);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnuk);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnul);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnkm);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnkn);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<PagedDrawData>(rbnkk);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbnkl);
			// Clearing the resolver blocks means cursor solving finds nothing until the next
			// column pass refills them.
			if (rbnjw != null)
			{
				rbnjw.Clear();
			}
			if (rbnjx != null)
			{
				rbnjx.Clear();
			}
			if (m_fill != null)
			{
				m_fill.FreeDrawData();
			}
			if (m_fillReverse != null)
			{
				m_fillReverse.FreeDrawData();
			}
			if (m_fillLegendIcon != null)
			{
				m_fillLegendIcon.FreeDrawData();
			}
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnek);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnki);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnum);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnkj);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(rbnui);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(rbnkp);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(rbnko);
			// Vertex buffers go back through the renderer while the chart is still valid.
			// Otherwise, if anything is still held, the chart class's WaitForRelease is called
			// with (1, true).
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null)
			{
				m_Chart.m_rd.DisposeVertexBuffer(ref rbnkg);
				m_Chart.m_rd.DisposeVertexBuffer(ref rbnkh);
			}
			else if (HasUnreleasedResources())
			{
				LightningChart.WaitForRelease(1, true);
			}
			// rbnlg disposes the bitmap fill textures; the vertex buffer and draw data fields are
			// then nulled.
			rbnlg();
			rbnkg = null;
			rbnkh = null;
			rbnui = null;
			rbnkp = null;
			rbnko = null;
			rbntn = -1;
			// rbnkw ends up true only when no palette is used and one of these holds: there are
			// clip areas, an AreaSeries fill is not a plain solid color, or a HighLowSeries has
			// certain style and gradient combinations of its fill and reversed fill.
			rbnkw = !m_bUsePalette && ((m_aClipAreas != null && 0 < m_aClipAreas.Count) || (this is AreaSeries && m_fill != null && (m_fill.m_enumStyle != RectFillStyle.ColorOnly || m_fill.m_enumGradientFillType != GradientFill.Solid)) || (this is HighLowSeries && m_fill != null && (m_fill.m_enumStyle != RectFillStyle.ColorOnly || m_fillReverse.m_enumGradientFillType != GradientFill.Solid || (m_fill.m_enumGradientFillType != GradientFill.Solid && m_fillReverse.m_enumStyle != RectFillStyle.ColorOnly))));
			rbnkx = false;
			base.FreeDrawData(keepResources);
		}

		/// <summary>
		/// Returns true if any fill still holds fill or stencil draw data, or if any vertex buffer
		/// or single DrawData field checked here is still set.
		/// </summary>
		private bool HasUnreleasedResources()
		{
			var hasResources = false;
			if (m_fill != null)
			{
				hasResources = m_fill.m_ddFill != null || m_fill.m_ddStencil != null;
			}
			if (m_fillReverse != null)
			{
				hasResources |= (m_fillReverse.m_ddFill != null || m_fillReverse.m_ddStencil != null);
			}
			if (m_fillLegendIcon != null)
			{
				hasResources |= (m_fillLegendIcon.m_ddFill != null || m_fillLegendIcon.m_ddStencil != null);
			}
			if (rbnkg != null)
			{
				hasResources = true;
			}
			if (rbnkh != null)
			{
				hasResources = true;
			}
			if (rbnek != null)
			{
				hasResources = true;
			}
			if (rbnki != null)
			{
				hasResources = true;
			}
			if (rbnum != null)
			{
				hasResources = true;
			}
			if (rbnkj != null)
			{
				hasResources = true;
			}
			if (rbnui != null)
			{
				hasResources = true;
			}
			return hasResources;
		}

		/// <summary>
		/// A bitmap fill texture handle of 0 or more counts as allocated and is handed by reference
		/// to DisposeTexture.
		/// </summary>
		internal void rbnlg()
		{
			if (m_fill != null && m_fill.m_bitmapFill != null && 0 <= m_fill.m_bitmapFill.m_texture)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fill.m_bitmapFill.m_texture);
			}
			if (m_fillReverse != null && m_fillReverse.m_bitmapFill != null && 0 <= m_fillReverse.m_bitmapFill.m_texture)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fillReverse.m_bitmapFill.m_texture);
			}
			if (m_fillLegendIcon != null && m_fillLegendIcon.m_bitmapFill != null && 0 <= m_fillLegendIcon.m_bitmapFill.m_texture)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fillLegendIcon.m_bitmapFill.m_texture);
			}
		}

		/// <summary>
		/// Only the legend icon draw data rbnki and rbnkj are released here, on top of what the
		/// base class frees.
		/// </summary>
		internal override void FreeLegendBoxIconData()
		{
			base.FreeLegendBoxIconData();
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnki);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnkj);
		}

		/// <summary>
		/// With no samples, this returns false and both outputs stay 0. Otherwise the first and
		/// last samples give the X range.
		/// </summary>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0.0;
			xMax = 0.0;
			if (m_iPointCount <= 0)
			{
				return false;
			}
			xMin = m_points[0].X;
			xMax = m_points[m_iPointCount - 1].X;
			return true;
		}

		/// <summary>
		/// Scans the samples inside [xRangeMin, xRangeMax] and folds both the high and the low of
		/// each into one Y range.
		/// </summary>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			// The seek can start one sample before xRangeMin when that value falls between
			// samples. For example, with X = 0, 10, 20 and xRangeMin = 15 the scan starts at index
			// 1, so the sample at 10 also counts.
			var startIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
			if (startIndex < 0)
			{
				yMin = double.MaxValue;
				yMax = double.MinValue;
				return false;
			}
			var min = double.MaxValue;
			var max = double.MinValue;
			var found = false;
			for (var i = startIndex; i < m_iPointCount; i++)
			{
				// Because X is ascending, the scan can stop at the first sample past the range.
				if (m_points[i].X > xRangeMax)
				{
					break;
				}
				var yHigh = m_points[i].YHigh;
				// With ignoreZeros set, a value of exactly 0 is left out of the range, for the
				// high and the low each on its own.
				if (!ignoreZeros || yHigh != 0.0)
				{
					if (yHigh > max)
					{
						max = yHigh;
					}
					if (yHigh < min)
					{
						min = yHigh;
					}
				}
				var yLow = m_points[i].YLow;
				if (!ignoreZeros || yLow != 0.0)
				{
					if (yLow > max)
					{
						max = yLow;
					}
					if (yLow < min)
					{
						min = yLow;
					}
				}
				found = true;
			}
			yMin = min;
			yMax = max;
			return found;
		}

		/// <summary>
		/// Maps the visible samples to pixel points: the highs are returned, the lows go to
		/// lowPoints for a HighLowSeries only, and per-point colors go to colors. It starts from
		/// the previous pass's resume index less pointsBack. It stops just past maxX, records where
		/// it stopped, and updates the visible statistics. It returns null when an axis or the
		/// chart is missing, when there are no samples, or when every sample lies before the start.
		/// </summary>
		internal PointFloat[] rbnlj(double minX, double maxX, int width, int marginLeft, int marginRight, int segmentIndex, double minimumX, int pointsBack, out PointFloat[] lowPoints, double xShift, out int[] colors)
		{
			colors = new int[0];
			lowPoints = null;
			if (m_axisY == null || m_axisX == null || m_Chart == null || m_iPointCount < 1)
			{
				return null;
			}
			m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
			var xReversed = m_axisX.m_bReversed;
			var yReversed = m_axisY.m_bReversed;
			double left = marginLeft;
			// On a reversed X axis, coordinates are measured back from right, so right is moved in
			// by one pixel.
			double right = width - marginRight;
			if (xReversed)
			{
				right -= 1.0;
			}
			double graphWidth = width - left - marginRight;
			var minimum = m_axisY.m_dMinimum;
			var maximum = m_axisY.m_dMaximum;
			var yLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			var xLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
			var logMinX = m_axisX.LogClamp(minX);
			var logMaxX = m_axisX.LogClamp(maxX);
			double xScale = 1.0;
			var yScale = 1.0;
			// xScale is pixels per X unit. For example, width 210, margins 5 and 5, and an X range
			// of 0 to 100 give (210 − 1 − 10) / 100 = 1.99.
			if (maxX - minX != 0.0)
			{
				xScale = (width - 1 - marginLeft - marginRight) / (maxX - minX);
			}
			if (maximum - minimum != 0.0)
			{
				yScale = (height - 1f) / (maximum - minimum);
			}
			// For segment 0 with an active axis range, the range's draw rectangle, page factor and
			// limits replace the values computed above.
			if (segmentIndex == 0 && m_axisX.m_activeAxisRange != null && m_axisX.m_segments != null)
			{
				left = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				right = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xScale = m_axisX.m_segments.PageSettings0.XFactor;
				graphWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				minX = m_axisX.m_activeAxisRange.Minimum;
				maxX = m_axisX.m_activeAxisRange.Maximum;
			}
			var startIndex = -1;
			PointFloat[] highPoints = null;
			// Per-point colors are only collected when IndividualPointColoring is not at its
			// default value.
			var useColors = rbnky != default(PointColoringTarget);
			lock (m_lockPointsChanged)
			{
				var startX = Math.Max(minX, minimumX);
				if (m_points[m_iPointCount - 1].X < startX)
				{
					return null;
				}
				// rbnty is the last sample reached by the previous pass, and -1 means there is
				// none. In that case the start is searched from the stop X rbntv with this
				// segment's hint; otherwise drawing continues right after rbnty.
				if (rbnty == -1)
				{
					startX = Math.Max(startX, rbntv);
					var currentStart = rbntt;
					if (segmentIndex == 1)
					{
						currentStart = rbntu;
					}
					startIndex = SeekVisibleRangeStartPointIndex(startX, currentStart);
				}
				else
				{
					startIndex = rbnty + 1;
				}
				// The start steps back pointsBack samples, clamped at 0. For example, a start of
				// 10 with pointsBack 2 becomes 8, and a start of 1 becomes 0.
				if (startIndex < pointsBack)
				{
					startIndex = 0;
				}
				else
				{
					startIndex -= pointsBack;
				}
				// With scale breaks in this segment, the resume index is not trusted and the start
				// is searched again from minX.
				if (m_axisX.HasScaleBreaksInRange(segmentIndex))
				{
					startIndex = SeekVisibleRangeStartPointIndex(minX, (0 < startIndex) ? startIndex - 1 : 0);
				}
				if (startIndex < 0)
				{
					return null;
				}
				// The start found here is stored as this segment's hint for the next search.
				if (segmentIndex == 1)
				{
					rbntu = startIndex;
				}
				else
				{
					rbntt = startIndex;
				}
				m_stat.PointCount = m_iPointCount;
				if (startIndex <= m_iPointCount - 1)
				{
					m_stat.VisibleXMin = m_points[startIndex].X;
				}
				var isHighLow = this is HighLowSeries;
				double baseValue = 0.0;
				if (!isHighLow)
				{
					baseValue = ((AreaSeries)this).m_dBaseValue;
				}
				// The capacity is an upper bound: every sample from startIndex on, plus one. The
				// arrays are trimmed to count at the end.
				var capacity = m_iPointCount - startIndex + 1;
				highPoints = new PointFloat[capacity];
				colors = new int[capacity];
				if (isHighLow)
				{
					lowPoints = new PointFloat[capacity];
				}
				var count = 0;
				var visibleYMin = double.MaxValue;
				var visibleYMax = double.MinValue;
				UpdateVisibleStatistics(this, ref visibleYMin, ref visibleYMax, m_iPointCount - 1);
				var visiblePointCount = 0;
				var stopped = false;
				var xValue = 0.0;
				var yHigh = 0.0;
				var yLow = 0.0;
				if (!isHighLow)
				{
					yLow = baseValue;
				}
				var lastCoordX = 0f;
				var shiftedX = 0.0;
				var yRange = height - 1.0;
				var dataBreaking = IsDataBreakingEnabled();
				var breakOnNaN = dataBreaking && m_dataBreaking.m_bValueIsNaN;
				for (var i = startIndex; i < m_iPointCount; i++)
				{
					visiblePointCount++;
					float yHighCoord = 0f;
					float yLowCoord = 0f;
					xValue = m_points[i].X;
					yHigh = m_points[i].YHigh;
					// A sample is skipped, with no output point, when its X or high equals the
					// break value, or is NaN while NaN breaking is on. The check on the low below
					// never rejects an AreaSeries base value.
					if (dataBreaking && ((breakOnNaN && ChartTools.IsNaN(yHigh)) || (breakOnNaN && ChartTools.IsNaN(xValue)) || (yHigh == m_dataBreaking.m_dValue || xValue == m_dataBreaking.m_dValue)))
					{
						continue;
					}
					if (isHighLow)
					{
						yLow = m_points[i].YLow;
					}
					if (dataBreaking && ((breakOnNaN & isHighLow && ChartTools.IsNaN(yLow)) || (breakOnNaN && ChartTools.IsNaN(xValue)) || (yLow == m_dataBreaking.m_dValue && yLow != baseValue) || xValue == m_dataBreaking.m_dValue))
					{
						continue;
					}
					double xCoord;
					if (xLogarithmic)
					{
						if (xReversed)
						{
							xCoord = right - (m_axisX.LogClamp(m_points[i].X) - logMinX) * (graphWidth - 1.0) / (logMaxX - logMinX);
						}
						else
						{
							xCoord = left + (m_axisX.LogClamp(m_points[i].X) - logMinX) * (graphWidth - 1.0) / (logMaxX - logMinX);
						}
					}
					else if (xReversed)
					{
						xCoord = right - (m_points[i].X - minX) * xScale;
					}
					else
					{
						xCoord = left + (m_points[i].X - minX) * xScale;
					}
					// On a normal linear Y axis, Y grows downward from the segment top. For
					// example, top 10, height 101 and a range of 0 to 100 give yScale 1, and a
					// value of 25 maps to 10 + 100 − 25 = 85.
					if (yLogarithmic)
					{
						if (yReversed)
						{
							yHighCoord = top + (float)((m_axisY.LogClamp(yHigh) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							yLowCoord = top + (float)((m_axisY.LogClamp(yLow) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
						else
						{
							yHighCoord = top + height - 1f - (float)((m_axisY.LogClamp(yHigh) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							yLowCoord = top + height - 1f - (float)((m_axisY.LogClamp(yLow) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
					}
					else if (yReversed)
					{
						// On a reversed axis, the negated scale makes this top + (value − minimum)
						// × yScale, so larger values sit lower.
						yLowCoord = top - (float)((yLow - minimum) * -yScale);
						yHighCoord = top - (float)((yHigh - minimum) * -yScale);
					}
					else
					{
						yLowCoord = top + height - 1f - (float)((yLow - minimum) * yScale);
						yHighCoord = top + height - 1f - (float)((yHigh - minimum) * yScale);
					}
					shiftedX = xCoord + xShift;
					if (shiftedX < 0.0)
					{
						shiftedX = MathRoutines.rblfn(shiftedX - 0.5);
					}
					else
					{
						shiftedX = MathRoutines.rblfn(shiftedX + 0.5);
					}
					var coordX = (float)shiftedX;
					// The loop stops once the previous sample has reached maxX, so the first
					// sample at or past maxX is still drawn and the line reaches the edge. The
					// resume state (rbntv, rbnup, rbnty) records that previous sample.
					if (i > 0 && m_points[i - 1].X >= maxX)
					{
						m_stat.VisibleXMax = m_points[i - 1].X;
						rbntv = m_points[i - 1].X;
						rbnup = lastCoordX;
						rbnty = i - 1;
						stopped = true;
						break;
					}
					highPoints[count].X = coordX;
					highPoints[count].Y = yHighCoord;
					if (useColors)
					{
						colors[count] = ((IColorPointInt)m_points[i]).ColorInt;
					}
					if (isHighLow)
					{
						lowPoints[count].X = coordX;
						lowPoints[count].Y = yLowCoord;
					}
					count++;
					// The visible Y range includes the low too, which for an AreaSeries is its
					// base value.
					if (yHigh < visibleYMin)
					{
						visibleYMin = yHigh;
					}
					if (yHigh > visibleYMax)
					{
						visibleYMax = yHigh;
					}
					if (yLow < visibleYMin)
					{
						visibleYMin = yLow;
					}
					if (yLow > visibleYMax)
					{
						visibleYMax = yLow;
					}
					lastCoordX = (float)xCoord;
				}
				// Without an early stop, the pass reached the last sample, so the resume state
				// points there.
				if (m_iPointCount > 0 && !stopped)
				{
					rbntv = m_points[m_iPointCount - 1].X;
					rbnup = lastCoordX;
					rbnty = m_iPointCount - 1;
				}
				m_stat.VisibleYMax = visibleYMax;
				m_stat.VisibleYMin = visibleYMin;
				m_stat.VisiblePointCount = visiblePointCount;
				// The arrays are trimmed to the points actually written, which leaves out skipped
				// break samples.
				Array.Resize(ref highPoints, count);
				Array.Resize(ref colors, count);
				if (lowPoints != null)
				{
					Array.Resize(ref lowPoints, count);
				}
			}
			return highPoints;
		}

		/// <summary>
		/// The chart's column pass of the area fill and the high and low lines (LightningChart.HighLowAndLayers and the GDI pass in
		/// LanneRen.HighLowAndErrorBars call it). It
		/// converts the samples from the line pass' resume point on (rbneh, less pointsBack) into pixel columns,
		/// as rbnlj does for the points, and moves the line resume state (rbneh, rbnuo, rbnep) forward. Samples
		/// that land on the same X pixel merge into one column: first, last, smallest and largest Y of the high
		/// and of the low, the sample count, the first sample index, and iReverseCount = samples whose low lies
		/// above their high less the others (ApplySolvedPoint takes a non-negative count as a reversed column).
		/// A data break ends the current run; the next run is marked as starting after a break. Each run also
		/// becomes cursor resolver data of its segment (rbnjw/rbnjx, read by rbnev).
		/// </summary>
		internal List<yswbj> rbnlh(double minX, double maxX, int width, int marginLeft, int marginRight, int segmentIndex, double minimumX, int pointsBack, double xShift = 0.0)
		{
			List<yswbj> runs = new List<yswbj>();
			if (m_axisY == null || m_axisX == null || m_Chart == null || m_iPointCount < 1)
			{
				return runs;
			}
			// maxX is kept in rbntw before any page range can replace the local maxX below.
			rbntw = maxX;
			m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
			var xReversed = m_axisX.m_bReversed;
			var yReversed = m_axisY.m_bReversed;
			double left = marginLeft;
			double right = width - marginRight;
			if (xReversed)
			{
				right -= 1.0;
			}
			double graphWidth = width - left - marginRight;
			var minimum = m_axisY.m_dMinimum;
			var maximum = m_axisY.m_dMaximum;
			var yLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			var xLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
			double xScale = 1.0;
			var yScale = 1.0;
			if (maxX - minX != 0.0)
			{
				xScale = (width - 1 - marginLeft - marginRight) / (maxX - minX);
			}
			if (maximum - minimum != 0.0)
			{
				yScale = (height - 1f) / (maximum - minimum);
			}
			if (segmentIndex == 0 && m_axisX.m_activeAxisRange != null && m_axisX.m_segments != null)
			{
				left = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				right = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xScale = m_axisX.m_segments.PageSettings0.XFactor;
				graphWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				minX = m_axisX.m_activeAxisRange.Minimum;
				maxX = m_axisX.m_activeAxisRange.Maximum;
			}
			var logMinX = m_axisX.LogClamp(minX);
			var logMaxX = m_axisX.LogClamp(maxX);
			var yRange = height - 1.0;
			// The Y mapping of rbnlj, for the high and the low alike.
			Func<double, float> toCoordY = value =>
			{
				double offset = yLogarithmic
					? (m_axisY.LogClamp(value) - m_axisY.m_dLogMinimum) * yRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)
					: (value - minimum) * yScale;
				return yReversed ? top + (float)offset : top + height - 1f - (float)offset;
			};
			lock (m_lockPointsChanged)
			{
				var startX = Math.Max(minX, minimumX);
				if (m_points[m_iPointCount - 1].X < startX)
				{
					return runs;
				}
				int startIndex;
				// rbneh of -1 (set after a delete, for example) means there is no resume point, so
				// the start is searched from rbnuo with this segment's hint.
				if (rbneh < 0)
				{
					startX = Math.Max(startX, rbnuo);
					startIndex = SeekVisibleRangeStartPointIndex(startX, segmentIndex == 1 ? rbnuv : rbnuu);
				}
				else
				{
					startIndex = rbneh + 1;
				}
				// Stepping back pointsBack samples lets a new pass overlap the end of the previous
				// one, clamped at index 0.
				startIndex = startIndex < pointsBack ? 0 : startIndex - pointsBack;
				if (m_axisX.HasScaleBreaksInRange(segmentIndex))
				{
					startIndex = SeekVisibleRangeStartPointIndex(minX, (0 < startIndex) ? startIndex - 1 : 0);
				}
				if (startIndex < 0)
				{
					return runs;
				}
				if (segmentIndex == 1)
				{
					rbnuv = startIndex;
				}
				else
				{
					rbnuu = startIndex;
				}
				var isHighLow = this is HighLowSeries;
				// The cast to AreaSeries runs only for series that are not HighLowSeries, since
				// each non-HighLow series is expected to be an AreaSeries.
				double baseValue = isHighLow ? 0.0 : ((AreaSeries)this).m_dBaseValue;
				var dataBreaking = IsDataBreakingEnabled();
				var breakOnNaN = dataBreaking && m_dataBreaking.m_bValueIsNaN;
				List<ElvaRo.RenderingDefinitions.DrawColumnForArea> columns = new List<ElvaRo.RenderingDefinitions.DrawColumnForArea>();
				var afterBreak = false;
				var stopped = false;
				var lastCoordX = 0f;
				for (var i = startIndex; i < m_iPointCount; i++)
				{
					var xValue = m_points[i].X;
					var yHigh = m_points[i].YHigh;
					var yLow = isHighLow ? m_points[i].YLow : baseValue;
					// The break test of rbnlj: X or high (and, for a HighLowSeries, a low other than the base
					// value) equal to the break value, or NaN while NaN breaking is on.
					if (dataBreaking &&
						((breakOnNaN && (ChartTools.IsNaN(xValue) || ChartTools.IsNaN(yHigh) || (isHighLow && ChartTools.IsNaN(yLow)))) ||
						xValue == m_dataBreaking.m_dValue || yHigh == m_dataBreaking.m_dValue || (yLow == m_dataBreaking.m_dValue && yLow != baseValue)))
					{
						// A break closes the current run. A row of break samples adds no empty
						// runs, because only a non-empty column list is emitted.
						if (0 < columns.Count)
						{
							runs.Add(new yswbj(columns.ToArray(), afterBreak));
							columns.Clear();
						}
						afterBreak = true;
						continue;
					}
					// As in rbnlj, the first sample at or past maxX is still taken.
					if (i > 0 && m_points[i - 1].X >= maxX)
					{
						rbnuo = m_points[i - 1].X;
						rbnep = lastCoordX;
						rbneh = i - 1;
						stopped = true;
						break;
					}
					double xCoord;
					if (xLogarithmic)
					{
						double offset = (m_axisX.LogClamp(xValue) - logMinX) * (graphWidth - 1.0) / (logMaxX - logMinX);
						xCoord = xReversed ? right - offset : left + offset;
					}
					else
					{
						xCoord = xReversed ? right - (xValue - minX) * xScale : left + (xValue - minX) * xScale;
					}
					double shiftedX = xCoord + xShift;
					// (int) truncates toward zero, so adding or subtracting 0.5 first rounds half
					// away from zero: 2.4 gives 2, 2.6 gives 3 and −2.6 gives −3.
					int iX = shiftedX < 0.0 ? (int)(shiftedX - 0.5) : (int)(shiftedX + 0.5);
					float highY = toCoordY(yHigh);
					float lowY = toCoordY(yLow);
					// The reverse count is taken from data values. For example, three samples in
					// one column, two with the low above the high, give 1 + 1 − 1 = 1, so the
					// column counts as reversed. A tie gives 0, which is treated as reversed too.
					int reverse = yLow > yHigh ? 1 : -1;
					int last = columns.Count - 1;
					// A sample merges only into the most recent column, so columns stay in sample
					// order. For example, two samples at iX 50 with high Y 100 then 90 give a
					// column of 2 points, with first 100, last 90, min 90 and max 100.
					if (0 <= last && columns[last].iX == iX)
					{
						ElvaRo.RenderingDefinitions.DrawColumnForArea c = columns[last];
						c.iPointsInColumn++;
						c.iReverseCount += reverse;
						c.fLastHighY = highY;
						c.fLastLowY = lowY;
						c.fHighMinY = Math.Min(c.fHighMinY, highY);
						c.fHighMaxY = Math.Max(c.fHighMaxY, highY);
						c.fLowMinY = Math.Min(c.fLowMinY, lowY);
						c.fLowMaxY = Math.Max(c.fLowMaxY, lowY);
						columns[last] = c;
					}
					else
					{
						ElvaRo.RenderingDefinitions.DrawColumnForArea c = new ElvaRo.RenderingDefinitions.DrawColumnForArea();
						c.iX = iX;
						c.iPointsInColumn = 1;
						c.iMinIndex = i;
						c.iReverseCount = reverse;
						c.fFirstHighY = c.fLastHighY = c.fHighMinY = c.fHighMaxY = highY;
						c.fFirstLowY = c.fLastLowY = c.fLowMinY = c.fLowMaxY = lowY;
						columns.Add(c);
					}
					lastCoordX = (float)xCoord;
				}
				if (!stopped)
				{
					rbnuo = m_points[m_iPointCount - 1].X;
					rbnep = lastCoordX;
					rbneh = m_iPointCount - 1;
				}
				if (0 < columns.Count)
				{
					runs.Add(new yswbj(columns.ToArray(), afterBreak));
				}
			}
			// The same column arrays returned to the caller become the resolver blocks. MinX and
			// MaxX take the smaller and larger end iX, so a block also fits a reversed axis, where
			// iX falls.
			lock (m_lockCursorResolverData)
			{
				List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>> page = segmentIndex == 1 ? rbnjx : rbnjw;
				foreach (yswbj run in runs)
				{
					DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea> range = new DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>();
					range.DrawColumns = run.rbnlr;
					range.MinX = Math.Min(run.rbnlr[0].iX, run.rbnlr[run.rbnlr.Length - 1].iX);
					range.MaxX = Math.Max(run.rbnlr[0].iX, run.rbnlr[run.rbnlr.Length - 1].iX);
					page.Add(range);
				}
			}
			return runs;
		}

		/// <summary>
		/// Finds the smallest first X coordinate over the draw data, or the largest on a reversed X
		/// axis. It returns false when no draw data reported a coordinate, which shows as min or
		/// max still at float.MaxValue or its negation.
		/// </summary>
		internal bool rbnlk(AxisX axisX, out float coord)
		{
			var findMinimum = !axisX.m_bReversed;
			float min = float.MaxValue;
			float max = float.MinValue;
			float value;
			List<global::ElvaRo.RenderingEngine.DrawData> list = new List<global::ElvaRo.RenderingEngine.DrawData>();
			// Only the first page of each paged list is looked at, together with every unpaged
			// list.
			if (rbnkc != null && 0 < rbnkc.Count && rbnkc[0].ListDrawData != null)
			{
				list.AddRange(rbnkc[0].ListDrawData);
			}
			if (rbnkd != null)
			{
				list.AddRange(rbnkd);
			}
			if (rbnke != null && 0 < rbnke.Count && rbnke[0].ListDrawData != null)
			{
				list.AddRange(rbnke[0].ListDrawData);
			}
			if (rbnkf != null)
			{
				list.AddRange(rbnkf);
			}
			if (rbnjy != null && 0 < rbnjy.Count && rbnjy[0].ListDrawData != null)
			{
				list.AddRange(rbnjy[0].ListDrawData);
			}
			if (rbnjz != null)
			{
				list.AddRange(rbnjz);
			}
			if (rbnka != null && 0 < rbnka.Count && rbnka[0].ListDrawData != null)
			{
				list.AddRange(rbnka[0].ListDrawData);
			}
			if (rbnkb != null)
			{
				list.AddRange(rbnkb);
			}
			if (rbnkm != null && 0 < rbnkm.Count && rbnkm[0].ListDrawData != null)
			{
				list.AddRange(rbnkm[0].ListDrawData);
			}
			if (rbnkn != null)
			{
				list.AddRange(rbnkn);
			}
			if (rbnkk != null && 0 < rbnkk.Count && rbnkk[0].ListDrawData != null)
			{
				list.AddRange(rbnkk[0].ListDrawData);
			}
			if (rbnkl != null)
			{
				list.AddRange(rbnkl);
			}
			if (rbnug != null && 0 < rbnug.Count && rbnug[0].ListDrawData != null)
			{
				list.AddRange(rbnug[0].ListDrawData);
			}
			if (rbnuh != null)
			{
				list.AddRange(rbnuh);
			}
			if (rbnuk != null && 0 < rbnuk.Count && rbnuk[0].ListDrawData != null)
			{
				list.AddRange(rbnuk[0].ListDrawData);
			}
			if (rbnul != null)
			{
				list.AddRange(rbnul);
			}
			foreach (var item in list)
			{
				if (m_Chart.m_rd.GetFirstXCoord(item, out value))
				{
					if (findMinimum && value < min)
					{
						min = value;
					}
					else if (!findMinimum && value > max)
					{
						max = value;
					}
				}
			}
			if (findMinimum)
			{
				coord = min;
				return coord < 3.40282347E+38f;
			}
			coord = max;
			return coord > -3.40282347E+38f;
		}

		/// <summary>
		/// Returns the last sample with X at or below startXValue, or 0 if even the first sample is
		/// past it. It returns -1 when there are no samples or all of them lie before startXValue.
		/// The hint sets where the scan begins: for example, X = 0, 10, 20, 30 and startXValue 15
		/// give 1, whether the scan goes forward from hint 0 or backward from hint 3.
		/// </summary>
		protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
		{
			var result = 0;
			var currentStart = currentRangeStartPointIndex;
			if (m_iPointCount == 0)
			{
				return -1;
			}
			if (m_points[m_iPointCount - 1].X < startXValue)
			{
				return -1;
			}
			var searchStart = 0;
			var found = false;
			// A hint at or beyond the point count is ignored, and the scan starts at 0.
			if (currentStart < m_iPointCount)
			{
				searchStart = currentStart;
			}
			// When the hint sample is already past startXValue, the scan walks backward to the
			// first sample at or below it.
			if (m_points[searchStart].X > startXValue)
			{
				for (var i = searchStart; 0 <= i; i--)
				{
					if (m_points[i].X <= startXValue)
					{
						result = i;
						found = true;
						break;
					}
				}
			}
			else
			{
				// Otherwise the scan walks forward to the first sample at or past startXValue and
				// steps back one unless it matched exactly. For example, a start of 20 returns
				// index 2 itself.
				for (var i = searchStart; i < m_iPointCount; i++)
				{
					if (startXValue <= m_points[i].X)
					{
						result = i;
						if (startXValue < m_points[i].X && 0 < result)
						{
							result--;
						}
						found = true;
						break;
					}
				}
			}
			if (!found)
			{
				return 0;
			}
			return result;
		}

		/// <summary>
		/// Finds the segment at x and the first resolver block whose MinX..MaxX contains x, then
		/// solves inside that block only.
		/// </summary>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			var segmentIndex = -1;
			var blockIndex = -1;
			if (useDIP)
			{
				// The resolver blocks are in pixels, so a DIP position is converted first.
				x = DpiHelper.DipToPx(x, true);
			}
			lock (m_lockCursorResolverData)
			{
				segmentIndex = m_axisX.GetRangeIndexAt(x);
				if (segmentIndex < 0)
				{
					return new LineSeriesCoordinateSolveResult
					{
						SolveStatus = LineSeriesSolveStatus.NoPointsFound
					};
				}
				// Segment 0 reads rbnjw, and any other segment reads rbnjx.
				var list = ((segmentIndex == 0) ? rbnjw : rbnjx);
				if (list != null && 0 < list.Count)
				{
					for (var i = 0; i < list.Count; i++)
					{
						var block = list[i];
						if (block.MinX <= x && x <= block.MaxX)
						{
							blockIndex = i;
							break;
						}
					}
				}
			}
			if (blockIndex == -1)
			{
				return new LineSeriesCoordinateSolveResult
				{
					SolveStatus = LineSeriesSolveStatus.NoPointsFound
				};
			}
			return rbnev(x, segmentIndex, blockIndex);
		}

		/// <summary>
		/// Cuts rendered content left of xValue's pixel coordinate, or right of it on a reversed X
		/// axis, from every paged and unpaged list through the renderer. It then drops the resolver
		/// blocks that begin before that coordinate.
		/// </summary>
		internal void rbnfi(AxisX axisX, double xValue)
		{
			float coord = axisX.ValueToCoord(xValue, true);
			if (rbnkc != null)
			{
				for (var i = 0; i < rbnkc.Count; i++)
				{
					for (var j = 0; j < rbnkc[i].ListDrawData.Count; j++)
					{
						var item = rbnkc[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnkd != null)
			{
				for (var i = 0; i < rbnkd.Count; i++)
				{
					var item = rbnkd[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnke != null)
			{
				for (var i = 0; i < rbnke.Count; i++)
				{
					for (var j = 0; j < rbnke[i].ListDrawData.Count; j++)
					{
						var item = rbnke[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnkf != null)
			{
				for (var i = 0; i < rbnkf.Count; i++)
				{
					var item = rbnkf[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnjy != null)
			{
				for (var i = 0; i < rbnjy.Count; i++)
				{
					for (var j = 0; j < rbnjy[i].ListDrawData.Count; j++)
					{
						var item = rbnjy[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnjz != null)
			{
				for (var i = 0; i < rbnjz.Count; i++)
				{
					var item = rbnjz[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnka != null)
			{
				for (var i = 0; i < rbnka.Count; i++)
				{
					for (var j = 0; j < rbnka[i].ListDrawData.Count; j++)
					{
						var item = rbnka[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnkb != null)
			{
				for (var i = 0; i < rbnkb.Count; i++)
				{
					var item = rbnkb[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnkm != null)
			{
				for (var i = 0; i < rbnkm.Count; i++)
				{
					for (var j = 0; j < rbnkm[i].ListDrawData.Count; j++)
					{
						var item = rbnkm[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnkn != null)
			{
				for (var i = 0; i < rbnkn.Count; i++)
				{
					var item = rbnkn[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnkk != null)
			{
				for (var i = 0; i < rbnkk.Count; i++)
				{
					for (var j = 0; j < rbnkk[i].ListDrawData.Count; j++)
					{
						var item = rbnkk[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnkl != null)
			{
				for (var i = 0; i < rbnkl.Count; i++)
				{
					var item = rbnkl[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnug != null)
			{
				for (var i = 0; i < rbnug.Count; i++)
				{
					for (var j = 0; j < rbnug[i].ListDrawData.Count; j++)
					{
						var item = rbnug[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnuh != null)
			{
				for (var i = 0; i < rbnuh.Count; i++)
				{
					var item = rbnuh[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			if (rbnuk != null)
			{
				for (var i = 0; i < rbnuk.Count; i++)
				{
					for (var j = 0; j < rbnuk[i].ListDrawData.Count; j++)
					{
						var item = rbnuk[i].ListDrawData[j];
						if (axisX.m_bReversed)
						{
							m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
						}
						else
						{
							m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
						}
					}
				}
			}
			if (rbnul != null)
			{
				for (var i = 0; i < rbnul.Count; i++)
				{
					var item = rbnul[i];
					if (axisX.m_bReversed)
					{
						m_Chart.m_rd.DeleteRenderingDataAfterX(item, coord);
					}
					else
					{
						m_Chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
					}
				}
			}
			// The first segment-0 block starting at or after coord is found, moved to the front
			// with the blocks after it, and the tail is cut. For example, five blocks with
			// firstKept = 2 copy blocks 2–4 to 0–2 and remove 2 blocks from index 3. Only a
			// firstKept above 0 removes anything.
			if (rbnjw == null)
			{
				return;
			}
			if (rbnjw != null && 0 < rbnjw.Count)
			{
				var firstKept = -1;
				for (var i = 0; i < rbnjw.Count; i++)
				{
					if (coord <= rbnjw[i].MinX)
					{
						firstKept = i;
						break;
					}
				}
				if (0 < firstKept)
				{
					for (var i = firstKept; i < rbnjw.Count; i++)
					{
						rbnjw[i - firstKept] = rbnjw[i];
					}
					rbnjw.RemoveRange(rbnjw.Count - firstKept, firstKept);
				}
			}
			// Segment-1 blocks are dropped whole.
			if (rbnjx != null)
			{
				rbnjx.Clear();
			}
		}

		/// <summary>
		/// With a block index, the search runs inside that block only. Otherwise every block
		/// spanning coordX is searched and the column nearest coordX wins. With no samples, or no
		/// match, the result is NoPointsFound.
		/// </summary>
		internal LineSeriesCoordinateSolveResult rbnev(float coordX, int segmentIndex, int blockIndex = -1)
		{
			LineSeriesCoordinateSolveResult result = default(LineSeriesCoordinateSolveResult);
			result.CoordTop = 0f;
			result.CoordBottom = 0f;
			result.NearestX = 0f;
			if (m_iPointCount < 1)
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;
			}
			lock (m_lockCursorResolverData)
			{
				if (0 <= blockIndex)
				{
					if (segmentIndex == 1)
					{
						SolveNearestInBlock((int)coordX, ref result, rbnjx[blockIndex].DrawColumns);
					}
					else
					{
						SolveNearestInBlock((int)coordX, ref result, rbnjw[blockIndex].DrawColumns);
					}
					return result;
				}
				List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>> list = null;
				if (segmentIndex == 1)
				{
					list = rbnjx;
				}
				else
				{
					list = rbnjw;
				}
				if (list != null && 0 < list.Count)
				{
					// The starting distance is larger than any pixel distance, so the first OK
					// result is always taken.
					var bestDistance = 2147483648f;
					var bestResult = result;
					for (var i = 0; i < list.Count; i++)
					{
						var block = list[i];
						if (block.MinX <= coordX && coordX <= block.MaxX)
						{
							var points = block.DrawColumns;
							if (points != null && points.Length != 0)
							{
								SolveNearestInBlock((int)coordX, ref result, points);
								if (result.SolveStatus == LineSeriesSolveStatus.OK)
								{
									var distance = Math.Abs(result.NearestX - coordX);
									if (distance < bestDistance)
									{
										bestDistance = distance;
										bestResult = result;
									}
								}
							}
						}
					}
					if (bestResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						return bestResult;
					}
				}
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			}
			return result;
		}

		/// <summary>
		/// Columns run in increasing iX, or decreasing on a reversed X axis. A position beyond
		/// either end takes the end column. Otherwise a binary search narrows to two neighbours and
		/// the nearer wins, the later one on a tie. For example, with iX 10, 20, 30, 40 and coordX
		/// 24: middle 1 (20) moves low to 1, middle 2 (30) moves high to 2, and 20 is 4 away
		/// against 6, so 20 is chosen.
		/// </summary>
		private void SolveNearestInBlock(int coordX, ref LineSeriesCoordinateSolveResult result, ElvaRo.RenderingDefinitions.DrawColumnForArea[] points)
		{
			if (points != null)
			{
				var low = 0;
				var high = points.Length - 1;
				var reversed = m_axisX.m_bReversed;
				if (reversed)
				{
					if (points[low].iX <= coordX)
					{
						ApplySolvedPoint(ref result, points[low]);
						return;
					}
					if (coordX <= points[high].iX)
					{
						ApplySolvedPoint(ref result, points[high]);
						return;
					}
				}
				else
				{
					if (coordX <= points[low].iX)
					{
						ApplySolvedPoint(ref result, points[low]);
						return;
					}
					if (points[high].iX <= coordX)
					{
						ApplySolvedPoint(ref result, points[high]);
						return;
					}
				}
				// With low at 0, high / 2 is the first midpoint.
				var middle = high / 2;
				while (true)
				{
					var point = points[middle];
					if (coordX < point.iX)
					{
						if (reversed)
						{
							low = middle;
						}
						else
						{
							high = middle;
						}
					}
					else if (point.iX < coordX)
					{
						if (reversed)
						{
							high = middle;
						}
						else
						{
							low = middle;
						}
					}
					else
					{
						ApplySolvedPoint(ref result, point);
						break;
					}
					if (high - low < 2)
					{
						if (Math.Abs(points[low].iX - coordX) < Math.Abs(points[high].iX - coordX))
						{
							ApplySolvedPoint(ref result, points[low]);
							break;
						}
						ApplySolvedPoint(ref result, points[high]);
						break;
					}
					middle = (high + low) / 2;
				}
			}
			else
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			}
		}

		/// <summary>
		/// Copies the column into the result and chooses its top and bottom pixel Y. With a
		/// non-negative iReverseCount the low lies above the high in data. On a normal axis the
		/// span then runs from the low's smallest Y to the high's largest Y; otherwise it runs from
		/// the high's smallest Y to the low's largest Y.
		/// </summary>
		private void ApplySolvedPoint(ref LineSeriesCoordinateSolveResult result, ElvaRo.RenderingDefinitions.DrawColumnForArea point)
		{
			result.MinIndex = point.iMinIndex;
			result.NearestX = point.iX;
			result.PointCount = point.iPointsInColumn;
			result.SolveStatus = LineSeriesSolveStatus.OK;
			// On a reversed Y axis larger values map to larger Y, so for a HighLowSeries the high
			// and low roles swap.
			if (m_axisY.m_bReversed)
			{
				if (this is HighLowSeries)
				{
					if (0 <= point.iReverseCount)
					{
						result.CoordTop = point.fHighMinY;
						result.CoordBottom = point.fLowMaxY;
					}
					else
					{
						result.CoordTop = point.fLowMinY;
						result.CoordBottom = point.fHighMaxY;
					}
				}
				else
				{
					// An area column on a reversed axis takes its span from the high values only,
					// with CoordTop the largest Y.
					result.CoordTop = point.fHighMaxY;
					result.CoordBottom = point.fHighMinY;
				}
			}
			else if (0 <= point.iReverseCount)
			{
				result.CoordTop = point.fLowMinY;
				result.CoordBottom = point.fHighMaxY;
			}
			else
			{
				result.CoordTop = point.fHighMinY;
				result.CoordBottom = point.fLowMaxY;
			}
		}

		/// <summary>
		/// Solves the low and high values at data X by binary search over the samples. An exact X
		/// gives that X's range; otherwise the two samples around x are interpolated. It returns
		/// NoPointsFound when there are no samples, when x is NaN, or when x lies before the first
		/// or after the last sample.
		/// </summary>
		public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
			if (m_iPointCount < 1 || ChartTools.IsNaN(x))
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;
			}
			result.SolveStatus = LineSeriesSolveStatus.OK;
			var low = 0;
			var high = m_iPointCount - 1;
			double middleX = 0.0;
			lock (m_lockPointsChanged)
			{
				while (true)
				{
					var middle = (low + high) / 2;
					middleX = m_points[middle].X;
					// An exact hit gathers every sample sharing this X into one low to high range.
					if (middleX == x)
					{
						result.NearestX = middleX;
						result.NearestDataPointIndex = middle;
						CollectYRangeAtIndex(middle, ref result);
						break;
					}
					// low and high are now adjacent or equal, so the nearer of the two is chosen
					// and interpolated with its neighbour. For example, with X = 0, 10, 20 and x =
					// 14: middle 1 moves low to 1, then middle 1 equals low. 20 is 6 away and 10
					// is 4, so middle stays 1, samples 10 and 20 are interpolated, and the nearest
					// index is 1.
					if (middle == low)
					{
						if (low + 1 == high)
						{
							double highX = m_points[high].X;
							var lowX = m_points[middle].X;
							// An exact match at high returns that sample's own low and high,
							// without gathering other samples at the same X.
							if (highX == x)
							{
								result.NearestX = x;
								result.NearestDataPointIndex = high;
								result.YMin = m_points[high].YLow;
								result.YMax = m_points[high].YHigh;
								return result;
							}
							if (Math.Abs(highX - x) < Math.Abs(lowX - x))
							{
								middle = high;
							}
						}
						int lastIndex = m_iPointCount - 1;
						var x1 = 0.0;
						var yLow1 = 0.0;
						var yHigh1 = 0.0;
						var x2 = 0.0;
						var yLow2 = 0.0;
						var yHigh2 = 0.0;
						// When x is past the chosen sample, that sample and the next one are used.
						// Past the last sample there is no next one, so the result is
						// NoPointsFound.
						if (m_points[middle].X < x)
						{
							x1 = m_points[middle].X;
							yLow1 = m_points[middle].YLow;
							yHigh1 = m_points[middle].YHigh;
							if (middle < lastIndex)
							{
								x2 = m_points[middle + 1].X;
								yLow2 = m_points[middle + 1].YLow;
								yHigh2 = m_points[middle + 1].YHigh;
								result = InterpolateYValues(x, result, x1, x2, yLow1, yLow2, yHigh1, yHigh2);
								if (Math.Abs(x1 - x) < Math.Abs(x2 - x))
								{
									result.NearestDataPointIndex = middle;
								}
								else
								{
									result.NearestDataPointIndex = middle + 1;
								}
								break;
							}
							result.NearestX = double.NaN;
							result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
							return result;
						}
						// When x is before the chosen sample, the previous sample and the chosen
						// one are used. Before the first sample there is none, so the result is
						// NoPointsFound.
						if (0 < middle)
						{
							x1 = m_points[middle - 1].X;
							yLow1 = m_points[middle - 1].YLow;
							yHigh1 = m_points[middle - 1].YHigh;
							x2 = m_points[middle].X;
							yLow2 = m_points[middle].YLow;
							yHigh2 = m_points[middle].YHigh;
							result = InterpolateYValues(x, result, x1, x2, yLow1, yLow2, yHigh1, yHigh2);
							if (Math.Abs(x1 - x) < Math.Abs(x2 - x))
							{
								result.NearestDataPointIndex = middle - 1;
							}
							else
							{
								result.NearestDataPointIndex = middle;
							}
							break;
						}
						result.NearestX = double.NaN;
						result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
						return result;
					}
					// Equality was handled above, so each turn moves exactly one bound.
					if (middleX < x)
					{
						low = middle;
					}
					else if (x < middleX)
					{
						high = middle;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Interpolates linearly in data values. For example, x = 14 between x1 = 10 (low 1, high
		/// 5) and x2 = 20 (low 3, high 9) gives YMin = 1 + 0.4 × 2 = 1.8 and YMax = 5 + 0.4 × 4 =
		/// 6.6. For equal X the midpoint of the two samples is taken.
		/// </summary>
		private LineSeriesValueSolveResult InterpolateYValues(double x, LineSeriesValueSolveResult result, double x1, double x2, double yLow1, double yLow2, double yHigh1, double yHigh2)
		{
			var dx = x2 - x1;
			var dLow = yLow2 - yLow1;
			var dHigh = yHigh2 - yHigh1;
			result.NearestX = x;
			if (dx != 0.0)
			{
				result.YMin = yLow1 + (x - x1) / dx * dLow;
				result.YMax = yHigh1 + (x - x1) / dx * dHigh;
			}
			else
			{
				result.YMin = yLow1 + dLow / 2.0;
				result.YMax = yHigh1 + dHigh / 2.0;
			}
			return result;
		}

		/// <summary>
		/// Samples with the same X form a group around index. Scanning both ways gives the group's
		/// largest high and smallest low. The backward loop includes index itself, and the forward
		/// loop starts after it.
		/// </summary>
		private void CollectYRangeAtIndex(int index, ref LineSeriesValueSolveResult result)
		{
			double xValue = m_points[index].X;
			result.YMax = -1.7976931348623157E+308;
			result.YMin = double.MaxValue;
			for (var i = index; 0 <= i && m_points[i].X == xValue; i--)
			{
				if (result.YMax < m_points[i].YHigh)
				{
					result.YMax = m_points[i].YHigh;
				}
				if (m_points[i].YLow < result.YMin)
				{
					result.YMin = m_points[i].YLow;
				}
			}
			for (var i = index + 1; i < m_iPointCount && m_points[i].X == xValue; i++)
			{
				if (result.YMax < m_points[i].YHigh)
				{
					result.YMax = m_points[i].YHigh;
				}
				if (m_points[i].YLow < result.YMin)
				{
					result.YMin = m_points[i].YLow;
				}
			}
		}

		/// <summary>
		/// Non-serialized fields come back empty after deserialization. The draw data lists and
		/// resolver blocks are recreated here before any draw or hit test uses them.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedRestore(StreamingContext context)
		{
			rbnkc = new List<PagedDrawData>();
			rbnkd = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnke = new List<PagedDrawData>();
			rbnkf = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnug = new List<PagedDrawData>();
			rbnuh = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnka = new List<PagedDrawData>();
			rbnkb = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnjy = new List<PagedDrawData>();
			rbnjz = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnuk = new List<PagedDrawData>();
			rbnul = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnkm = new List<PagedDrawData>();
			rbnkn = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnkk = new List<PagedDrawData>();
			rbnkl = new List<global::ElvaRo.RenderingEngine.DrawData>();
			rbnjw = new List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>>();
			rbnjx = new List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>>();
			rbnkw = true;
			// Only the UI colors were serialized, so the render copies are rebuilt from them.
			UpdateRenderColors();
		}

		/// <summary>
		/// A disposed series refuses the new parent. Otherwise the owned styles, title, fills and
		/// event markers are re-parented to this series, and the result is true if the base or any
		/// child reported a change.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			if (IsDisposed)
			{
				return false;
			}
			var changed = base.SetNewParent(owner);
			if (m_pointStyleHigh != null)
			{
				changed |= m_pointStyleHigh.SetNewParent(this);
			}
			if (m_pointStyleLow != null)
			{
				changed |= m_pointStyleLow.SetNewParent(this);
			}
			if (m_title != null)
			{
				changed |= m_title.SetNewParent(this);
			}
			if (m_fill != null)
			{
				changed |= m_fill.SetNewParent(this);
			}
			if (m_fillReverse != null)
			{
				changed |= m_fillReverse.SetNewParent(this);
			}
			if (m_listSeriesEventMarkers != null)
			{
				foreach (var seriesEventMarker in m_listSeriesEventMarkers)
				{
					if (seriesEventMarker != null)
					{
						changed |= seriesEventMarker.SetNewParent(this);
					}
				}
			}
			return changed;
		}

		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (useDIP)
			{
				UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
			}
			// Cheap rejections come first: outside the X scale segment, outside the Y stack
			// segment when limited to it, no renderer, or outside the view margins.
			if (!IsPositionInScaleSegment(x, y, m_axisX))
			{
				return false;
			}
			if (m_bLimitYToStackSegment && m_axisY != null)
			{
				m_axisY.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
				if (y < segmentTop || segmentTop + segmentHeight < y)
				{
					return false;
				}
			}
			if (m_Chart == null || m_Chart.m_rd == null)
			{
				return false;
			}
			if (m_Parent is ViewXY view && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && (y < view.m_iMarginTop || m_Chart.rbixc - view.m_iMarginBottom < y || x < view.m_iMarginLeft || m_Chart.rbixd - view.m_iMarginRight < x))
			{
				return false;
			}
			// Each paged list is tested with its own triangle or area test and each unpaged list
			// through the renderer; the first hit returns true.
			var hitIndex = 0;
			for (var i = 0; i < rbnkc.Count; i++)
			{
				for (var j = 0; j < rbnkc[i].ListDrawData.Count; j++)
				{
					if (rbnkc[i].IsPointInsideTriangle(x, y, m_Chart.m_rd, 1f, out hitIndex))
					{
						return true;
					}
				}
			}
			for (var i = 0; i < rbnke.Count; i++)
			{
				for (var j = 0; j < rbnke[i].ListDrawData.Count; j++)
				{
					if (rbnke[i].IsPointInsideTriangle(x, y, m_Chart.m_rd, 1f, out hitIndex))
					{
						return true;
					}
				}
			}
			for (var i = 0; i < rbnkd.Count; i++)
			{
				var item = rbnkd[i];
				if (m_Chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkf.Count; i++)
			{
				var item = rbnkf[i];
				if (m_Chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnka.Count; i++)
			{
				if (rbnka[i].IsPointInside(x, y, m_Chart.m_rd))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkb.Count; i++)
			{
				var item = rbnkb[i];
				if (m_Chart.m_rd.IsMouseOverDrawData(item, x, y))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnjy.Count; i++)
			{
				if (rbnjy[i].IsPointInside(x, y, m_Chart.m_rd))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnjz.Count; i++)
			{
				var item = rbnjz[i];
				if (m_Chart.m_rd.IsMouseOverDrawData(item, x, y))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkk.Count; i++)
			{
				if (rbnkk[i].IsPointInsideTriangle(x, y, m_Chart.m_rd, 1f, out hitIndex))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkm.Count; i++)
			{
				if (rbnkm[i].IsPointInsideTriangle(x, y, m_Chart.m_rd, 1f, out hitIndex))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkl.Count; i++)
			{
				var item = rbnkl[i];
				if (m_Chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
				{
					return true;
				}
			}
			for (var i = 0; i < rbnkn.Count; i++)
			{
				var item = rbnkn[i];
				if (m_Chart.m_rd.IsMouseOverTriangleDrawData(item, x, y, 1f, out hitIndex))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raises OldDataDropped with the series, the dropped-before X and the smallest remaining
		/// X. Nothing is built when no handler is attached.
		/// </summary>
		internal void rbncn(double existingMinX, double droppedBeforeX)
		{
			if (m_oldDataDropped != null)
			{
				var eventArgs = new OldDataDroppedHighLowSeriesBaseEventArgs();
				eventArgs.DroppedBeforeX = droppedBeforeX;
				eventArgs.ExistingDataPointMinX = existingMinX;
				eventArgs.Series = this;
				m_oldDataDropped(this, eventArgs);
			}
		}

		/// <summary>
		/// Removes every sample with X at or below xValue into a fresh array and shifts the resume
		/// indices by the same count. The call does nothing when there are no samples or when
		/// xValue is at or below the first X.
		/// </summary>
		public void DeletePointsBeforeX(double xValue)
		{
			lock (m_lockPointsChanged)
			{
				if (m_iPointCount < 1 || m_points == null || xValue <= m_points[0].X)
				{
					return;
				}
				var low = 0;
				var high = m_iPointCount - 1;
				while (low != high)
				{
					// Rounding the midpoint up keeps the loop moving when low and high are
					// adjacent. For example, X = 0, 10, 20, 30 and xValue 15: middle 2 (20) sets
					// high to 1, then middle 1 (10) sets low to 1, so 2 samples go.
					var middle = (int)Math.Ceiling(((double)low + (double)high) / 2.0);
					if (xValue < m_points[middle].X)
					{
						high = middle - 1;
					}
					else
					{
						low = middle;
					}
				}
				var removeCount = low + 1;
				// The new array holds the remaining samples with half again as much room. For
				// example, 2 kept samples give a length of 6 × 2 / 4 = 3, and removing every
				// sample gives length 0.
				var newLength = 6 * (m_iPointCount - removeCount) / 4;
				HighLowSeriesPoint[] array = null;
				try
				{
					array = new HighLowSeriesPoint[newLength];
				}
				catch (OutOfMemoryException)
				{
					GC.Collect();
					try
					{
						array = new HighLowSeriesPoint[newLength];
					}
					catch (OutOfMemoryException ex)
					{
						if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
						{
							m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, tawgm.rbqwg(46986), ex.StackTrace, false, ex);
						}
						// If the second attempt also fails, the points stay exactly as they were.
						return;
					}
				}
				Array.Copy(m_points, removeCount, array, 0, m_iPointCount - removeCount);
				m_points = array;
				m_iPointCount -= removeCount;
				m_stat.PointCount = m_iPointCount;
				if (m_iPointCount > 0)
				{
					m_stat.XMin = m_points[0].X;
					m_stat.XMax = m_points[m_iPointCount - 1].X;
				}
				OnPointsChanged();
				// The resume indices move with the removed samples. Anything that falls below -1
				// becomes -1, which makes the next pass search its start again.
				rbneh -= removeCount;
				if (rbneh < -1)
				{
					rbneh = -1;
				}
				rbnty -= removeCount;
				if (rbnty < -1)
				{
					rbnty = -1;
				}
			}
		}

		// No regression or other point-derived cache in this series; the stored indices are shifted by the caller.
		internal void OnPointsChanged() { }

		/// <summary>
		/// Returns the draw data page to fill for the active X axis range, creating pages as
		/// needed. In scroll mode there is one page per enabled list, at index 0. Otherwise the
		/// lists are searched for a page containing the active range, and if none has it, a new
		/// page is appended to each enabled list. The value returned is rbnkc's last index.
		/// </summary>
		internal override int rbnlp()
		{
			if (m_axisX == null)
			{
				return -1;
			}
			if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
			{
				if (rbnkc.Count < 1)
				{
					rbnkc.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (rbnke.Count < 1)
				{
					rbnke.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bLineVisible && rbnka.Count < 1)
				{
					rbnka.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bLineVisibleLow && rbnjy.Count < 1)
				{
					rbnjy.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bPointsVisibleHigh && rbnkm.Count < 1)
				{
					rbnkm.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bPointsVisibleLow && rbnkk.Count < 1)
				{
					rbnkk.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				return 0;
			}
			// The lists are searched in a fixed order, skipping those whose line or points are
			// hidden, and the first match ends the search.
			var index = -1;
			if (0 < rbnkc.Count)
			{
				for (var i = 0; i < rbnkc.Count; i++)
				{
					if (rbnkc[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0)
			{
				for (var i = 0; i < rbnke.Count; i++)
				{
					if (rbnke[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0 && m_bLineVisible)
			{
				for (var i = 0; i < rbnka.Count; i++)
				{
					if (rbnka[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0 && m_bLineVisibleLow)
			{
				for (var i = 0; i < rbnjy.Count; i++)
				{
					if (rbnjy[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0 && m_bPointsVisibleHigh)
			{
				for (var i = 0; i < rbnkm.Count; i++)
				{
					if (rbnkm[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0 && m_bPointsVisibleLow)
			{
				for (var i = 0; i < rbnkk.Count; i++)
				{
					if (rbnkk[i].Contains(m_axisX.m_activeAxisRange))
					{
						index = i;
						break;
					}
				}
			}
			if (index < 0)
			{
				rbnkc.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				rbnke.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				if (m_bLineVisible)
				{
					rbnka.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bLineVisibleLow)
				{
					rbnjy.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bPointsVisibleHigh)
				{
					rbnkm.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
				if (m_bPointsVisibleLow)
				{
					rbnkk.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				}
			}
			return rbnkc.Count - 1;
		}

		/// <summary>
		/// Indices outside the array give NaN.
		/// </summary>
		double IDataReader.getX(int index)
		{
			if (m_points != null && 0 <= index && index < m_points.Length)
			{
				return m_points[index].X;
			}
			return double.NaN;
		}

		/// <summary>
		/// Only the high value is returned as Y.
		/// </summary>
		double IDataReader.getY(int index)
		{
			if (m_points != null && 0 <= index && index < m_points.Length)
			{
				return m_points[index].YHigh;
			}
			return double.NaN;
		}

		/// <summary>
		/// Binary-searches for the last block whose first column iX is at or below coordX, then for
		/// the last column in that block at or below it; blockIndex receives the block. On a
		/// reversed axis the comparisons are mirrored. Rounding the midpoint up keeps the loops
		/// moving. For example, columns 10, 20, 30 and coordX 25 give index 1.
		/// </summary>
		private int FindCoordIndex(float coordX, List<DrawColumnsOnAxisRange<ElvaRo.RenderingDefinitions.DrawColumnForArea>> blocks, out int blockIndex)
		{
			blockIndex = -1;
			if (blocks == null)
			{
				return -1;
			}
			var high = blocks.Count - 1;
			var low = 0;
			if (m_axisX.m_bReversed)
			{
				while (low != high)
				{
					var middle = (int)Math.Ceiling((low + (double)high) / 2.0);
					if (coordX < blocks[middle].DrawColumns[blocks[middle].DrawColumns.Length - 1].iX)
					{
						low = middle;
					}
					else
					{
						high = middle - 1;
					}
				}
			}
			else
			{
				while (low != high)
				{
					var middle = (int)Math.Ceiling((low + (double)high) / 2.0);
					if (coordX < blocks[middle].DrawColumns[0].iX)
					{
						high = middle - 1;
					}
					else
					{
						low = middle;
					}
				}
			}
			blockIndex = low;
			var points = blocks[low].DrawColumns;
			var pointLow = 0;
			var pointHigh = points.Length - 1;
			if (m_axisX.m_bReversed)
			{
				while (pointLow != pointHigh)
				{
					var middle = (int)Math.Ceiling((pointLow + (double)pointHigh) / 2.0);
					if (coordX < points[middle].iX)
					{
						pointLow = middle;
					}
					else
					{
						pointHigh = middle - 1;
					}
				}
				return pointLow;
			}
			while (pointLow != pointHigh)
			{
				var middle = (int)Math.Ceiling((pointLow + (double)pointHigh) / 2.0);
				if (coordX < points[middle].iX)
				{
					pointHigh = middle - 1;
				}
				else
				{
					pointLow = middle;
				}
			}
			return pointLow;
		}

		/// <summary>
		/// The low line's color is used only while the cursor tracks the low line and a low line
		/// style exists; otherwise the main line color is used.
		/// </summary>
		internal override ColorRD GetTitleColor()
		{
			if (m_trackedLine != TrackedLine.Low || m_lineStyleLow == null)
			{
				return m_lineStyle.m_color;
			}
			return m_lineStyleLow.m_color;
		}

		/// <summary>
		/// Snaps a data cursor position to the band. It solves the column at the position's X, then
		/// either interpolates or snaps depending on the cursor's snapping flag, and picks
		/// whichever of the low and high lies nearer the position's Y. The snapped pixel position
		/// is then converted to axis values. The result stays NaN when nothing is solved or when
		/// the position lies outside the data.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat position, DataCursor.DataCursor cursor, out PointFloat snappedPosition, out float distance)
		{
			distance = float.MaxValue;
			snappedPosition = new PointFloat(float.NaN, float.NaN);
			PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
			var solveResult = SolveYCoordAtXCoord(position.X);
			var segmentIndex = m_axisX.GetRangeIndexAt(position.X);
			var segment = m_axisX.FindSegment((int)position.X, 0, segmentIndex, true);
			if (solveResult.SolveStatus == LineSeriesSolveStatus.OK && segment != null)
			{
				float coordX = position.X;
				rbnxm = solveResult.MinIndex;
				// There is no extrapolation past the first or last sample. On a normal axis, a
				// position left of the first column or right of the column holding the last sample
				// returns NaN; on a reversed axis the sides swap.
				if (m_axisX.m_bReversed)
				{
					if (coordX < solveResult.NearestX && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
					{
						return result;
					}
					if (solveResult.NearestX < coordX && solveResult.MinIndex == 0)
					{
						return result;
					}
				}
				else
				{
					if (coordX < solveResult.NearestX && solveResult.MinIndex == 0)
					{
						return result;
					}
					if (solveResult.NearestX < coordX && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
					{
						return result;
					}
				}
				float coordLow = 0f;
				float coordHigh = 0f;
				rbnle(ref coordX, solveResult, !cursor.m_bSnapToNearestDataPoint, ref coordLow, ref coordHigh, segment.Minimum, segment.Maximum);
				snappedPosition.X = coordX;
				// Whichever of the low and high line is nearer the position's Y is tracked, and
				// ties go to the high.
				if (Math.Abs(position.Y - coordLow) < Math.Abs(position.Y - coordHigh))
				{
					snappedPosition.Y = coordLow;
					m_trackedLine = TrackedLine.Low;
				}
				else
				{
					snappedPosition.Y = coordHigh;
					m_trackedLine = TrackedLine.High;
				}
				// When GetCoordFromClickedPoint returns true, the result stays NaN.
				if (GetCoordFromClickedPoint(snappedPosition, out var _))
				{
					return result;
				}
				m_axisX.CoordToValuePx((int)snappedPosition.X, out var xValue, false);
				m_axisY.CoordToValueNonDPI(snappedPosition.Y, out var yValue);
				result.X = xValue;
				result.Y = yValue;
			}
			return result;
		}

		/// <summary>
		/// Empties the samples under the point lock and marks both segments as changed. It resets
		/// the search hints and rbnty to -1, so the next pass searches its start again, then
		/// empties the draw data lists and notifies with flag 0.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			lock (m_lockPointsChanged)
			{
				m_points = new HighLowSeriesPoint[0];
				m_iPointCount = 0;
				m_stat.PointCount = m_iPointCount;
				m_stat.StatDataValid = false;
			}
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			rbnuu = 0;
			rbnuv = 0;
			rbntt = 0;
			rbntu = 0;
			rbnty = -1;
			rbnkc.Clear();
			rbnkd.Clear();
			rbnke.Clear();
			rbnkf.Clear();
			rbnjy.Clear();
			rbnjz.Clear();
			rbnka.Clear();
			rbnkb.Clear();
			rbnkk.Clear();
			rbnkl.Clear();
			rbnkm.Clear();
			rbnkn.Clear();
			OnPropertyChanged(this, this, 0u, "");
		}
	}
}
