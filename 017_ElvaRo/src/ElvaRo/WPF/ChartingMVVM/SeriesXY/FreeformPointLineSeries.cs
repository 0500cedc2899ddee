namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Threading.Tasks;
	using System.Runtime.Serialization;
	using System.Windows;

	using ElvaRo.WPF.ChartingMVVM;
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
	using ElvaRo.WPF.ChartingMVVM.DataCursor;
	using ElvaRo.RenderingDefinitions;
	using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;
	using PointFloat = ElvaRo.WPF.ChartingMVVM.PointFloat;
	using PointInt = ElvaRo.WPF.ChartingMVVM.PointInt;

	/// <summary>
	/// The class is marked Serializable, so fields tagged NonSerialized come back from
	/// deserialization at their default values; OnDeserialized rebuilds the four error draw-data
	/// lists, and the integer start indexes simply restart at zero.
	/// </summary>
	[Serializable]
	[Description("Freeform point-line series.")]
	public class FreeformPointLineSeries : PointLineSeriesBase, IPerPointColoredSeries, IDataCursor<PointDouble2D>
	{
		internal int m_iLineLastNonPointCountLimitedUpdateIndex0;
        #region Properties

        #region Public properties

        #region Dependency properties

        /// <summary> Series points. This is a dependency property. </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
		public SeriesPoint[] Points { get { return (SeriesPoint[])GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }
		// Point count, published after the points change (AddPoints sets it).
		public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(FreeformPointLineSeries), new PropertyMetadata(0));
		/// <summary>
		/// Setting Points runs PointsChangedCallback, which returns at once when the new array is
		/// the reference already held in m_aPoints. That is the case when AddPoints,
		/// LimitPointCount or Clear publish their own array through this property, so those calls
		/// do not re-enter SetPointsInternal.
		/// </summary>
		public static readonly DependencyProperty PointsProperty = 
			DependencyProperty.Register(
				"Points", // Name
				typeof(SeriesPoint[]), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(null,
					new PropertyChangedCallback(FreeformPointLineSeries.PointsChangedCallback) // Callback
				)
			);

		/// <summary> Series points with error tolerance indicators. This is a dependency property. </summary>
		[Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
		public SeriesErrorPoint[] PointsWithErrors { get { return (SeriesErrorPoint[])GetValue(PointsWithErrorsProperty); } set { SetValue(PointsWithErrorsProperty, value); } }
		/// <summary>
		/// Works like PointsProperty but for error points; its callback compares against
		/// m_aPointsWithErrors and, when the reference differs, stores the array through
		/// SetPointsWithErrorsInternal.
		/// </summary>
		public static readonly DependencyProperty PointsWithErrorsProperty = 
			DependencyProperty.Register(
				"PointsWithErrors", // Name
				typeof(SeriesErrorPoint[]), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(null,
					new PropertyChangedCallback(FreeformPointLineSeries.PointsWithErrorsChangedCallback) // Callback
				)
			);

		/// <summary> Points type. This is a dependency property. </summary>
		[Description("Gets or sets points type. This is a dependency property.")]
		public PointsType PointsType { get { return (PointsType)this.GetValue(PointsTypeProperty); } set { this.SetValue(PointsTypeProperty, value); } }
		/// <summary>
		/// Defaults to PointsType.Points. Its callback swaps m_iPointCount to the used size
		/// remembered for the newly chosen array, so switching modes keeps each array's count
		/// rather than sharing one.
		/// </summary>
		public static readonly DependencyProperty PointsTypeProperty =
			DependencyProperty.Register(
				"PointsType", // Name
				typeof(PointsType), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(PointsType.Points,
					new PropertyChangedCallback(FreeformPointLineSeries.PointsTypeChangedCallback) // Callback
				)
			);

		/// <summary> Error bars. This is a dependency property. </summary>
		[Description("Gets or sets error bars. This is a dependency property.")]
		public ErrorBarSettings ErrorBars { get { return (ErrorBarSettings)this.GetValue(ErrorBarsProperty); } set { this.SetValue(ErrorBarsProperty, value); } }
		/// <summary>
		/// The metadata default is null, but Construct sets a fresh ErrorBarSettings as the current
		/// value right after construction, so a newly built series exposes a settings object here.
		/// </summary>
		public static readonly DependencyProperty ErrorBarsProperty =
			DependencyProperty.Register(
				"ErrorBars", // Name
				typeof(ErrorBarSettings), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(null,
					new PropertyChangedCallback(OnErrorBarsChanged) // Callback
				)
			);

		/// <summary> Drop oldest points to limit point count. This is a dependency property. </summary>
		[Description("Gets or sets if limit point count by dropping oldest points. This is a dependency property.")]
		public bool PointCountLimitEnabled { get { return (bool)this.GetValue(PointCountLimitEnabledProperty); } set { this.SetValue(PointCountLimitEnabledProperty, value); } }
		/// <summary>
		/// The change callback reorganizes storage through LimitPointCount before it stores the new
		/// flag, which lets LimitPointCount tell from m_bPointCountLimitEnabled which state the
		/// series is leaving.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitEnabledProperty =
			DependencyProperty.Register(
				"PointCountLimitEnabled", // Name
				typeof(bool), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(false,
					new PropertyChangedCallback(PointCountLimitEnabledChangedCallback) // Callback
				)
			);

		/// <summary> Point count limit. This is a dependency property. </summary>
		[Description("Gets or sets point count limit. This is a dependency property.")]
		public int PointCountLimit { get { return (int)this.GetValue(PointCountLimitProperty); } set { this.SetValue(PointCountLimitProperty, value); } }
		/// <summary>
		/// Default 100 matches the initial value of m_iPointCountLimit. The coerce callback raises
		/// any value below 1 to 1, so the ring-buffer code that takes indexes modulo the limit
		/// never divides by zero.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitProperty =
			ChartNode.RegisterDependencyProperty<int, FreeformPointLineSeries>(
				"PointCountLimit", // Name
				100, // Default value
				new PropertyChangedCallback(FreeformPointLineSeries.PointCountLimitChangedCallback), // Callback
				new ChartNode.CoerceValueDelegate(FreeformPointLineSeries.PointCountMinValueCoerce), // Coerce callback
				null // Validate callback
			);

		/// <summary> Index of oldest point in Points array. </summary>
		[Description("Index of oldest point in Points array.")]
		public int OldestPointIndex { get { return (int)this.GetValue(OldestPointIndexProperty); } }
		/// <summary>
		/// Only a getter is exposed; the class itself writes this property with SetCurrentValue,
		/// and every place shown writes 0 after the ring buffer has been rearranged to start at
		/// slot 0.
		/// </summary>
		public static readonly DependencyProperty OldestPointIndexProperty =
			DependencyProperty.Register(
				"OldestPointIndex", // Name
				typeof(int), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(
						0, // Default value
						new PropertyChangedCallback(Views.ViewBase.ReadOnlyChanged) // Callback
					)
			);

		/// <summary>
		/// Defaults to Off. The callback mirrors the value into m_eColoringSource, and
		/// GetPointCoordinates reads each point's ColorInt only while that field is not Off.
		/// </summary>
		public PointColoringTarget IndividualPointColoring { get { return (PointColoringTarget)this.GetValue(IndividualPointColoringProperty); } set { this.SetValue(IndividualPointColoringProperty, value); } }
		public static readonly DependencyProperty IndividualPointColoringProperty =
			DependencyProperty.Register(
				"IndividualPointColoring", // Name
				typeof(PointColoringTarget), // Property type
				typeof(FreeformPointLineSeries), // Owner class type
				new PropertyMetadata(PointColoringTarget.Off,
					new PropertyChangedCallback(FreeformPointLineSeries.IndividualPointColoringChangedCallback) // Callback
				)
			);

		/// <summary> Cursor tracking enabled. This is a dependency property. </summary>
		[Description("Cursor tracking enabled. This is a dependency property.")]
		public bool CursorTrackEnabled { get { return (bool)this.GetValue(CursorTrackEnabledProperty); } set { this.SetValue(CursorTrackEnabledProperty, value); } }
		/// <summary>
		/// Defaults to true; changes are routed to
		/// UserInteractiveObject.EnableCursorTrackingChanged rather than to a handler in this
		/// class.
		/// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.RegisterDependencyProperty<bool, FreeformPointLineSeries>(
				"CursorTrackEnabled", // Name
				true, // Default value
				new PropertyChangedCallback(UserInteractiveObject.EnableCursorTrackingChanged), // Callback
				null, // Coerce callback
				null // Validate callback
			);
		#endregion

		#endregion

		#region Private & internal properties

		/// <summary>
		/// Starts as an empty array rather than null, so Length reads in LimitPointCount,
		/// InvalidateData and the Solve methods work before any data is added.
		/// </summary>
		internal SeriesPoint[] m_aPoints = new SeriesPoint[0];
		/// <summary>
		/// Same starting state as m_aPoints, for the error-point array used when m_pointsType is
		/// ErrorPoints.
		/// </summary>
		internal SeriesErrorPoint[] m_aPointsWithErrors = new SeriesErrorPoint[0];

		#endregion

		#endregion Properties

		#region Fields
		/// <summary>
		/// Selects which of the two arrays is live; nearly every data method branches on it and
		/// ignores the other array.
		/// </summary>
		internal PointsType	m_pointsType;
		internal ErrorBarSettings m_errorBarSettings;
		/// <summary>
		/// When true, the live array is treated as a ring buffer of m_iPointCountLimit slots;
		/// AddPoints, GetLineCoordinates, InvalidateData and SaveToCSV all walk it from
		/// m_iIndexOfFirstPointInArray.
		/// </summary>
		internal bool m_bPointCountLimitEnabled;
		/// <summary>
		/// Kept at 1 or more by PointCountMinValueCoerce whenever it arrives through the property.
		/// </summary>
		internal int m_iPointCountLimit = 100;
		/// <summary>
		/// Slot holding the oldest point while the ring buffer is in use; 0 means the data runs in
		/// order from slot 0. Example: limit 5 and full, with this at 0; adding 2 points writes
		/// slots 0 and 1 and moves this to 2, so slot 2 now holds the oldest point.
		/// </summary>
		internal int m_iIndexOfFirstPointInArray;
		protected const int ciPointInitialSize = 0;

		/// <summary>
		/// Both reserved draw indexes are set back to zero by FreeDrawData.
		/// </summary>
		[NonSerialized] internal int m_iReservedDrawIndex0;
		[NonSerialized] internal int m_iReservedDrawIndex1;
		/// <summary>
		/// Draw data for error bars on pass 0; CalculateErrorPointCoords disposes and clears it
		/// when redrawing pass 0 with the limit on, and Clear and FreeDrawData release it as well.
		/// </summary>
		[NonSerialized] internal List<global::ElvaRo.RenderingEngine.DrawData>
			m_errorDrawDataMain = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// Pass counterpart of m_errorDrawDataMain used when passIndex is not 0.
		/// </summary>
		[NonSerialized] internal List<global::ElvaRo.RenderingEngine.DrawData>
			m_errorDrawDataOther = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized] internal List<global::ElvaRo.RenderingEngine.DrawData>
			m_errorLineDataMain = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized] internal List<global::ElvaRo.RenderingEngine.DrawData>
			m_errorLineDataOther = new List<global::ElvaRo.RenderingEngine.DrawData>();
		/// <summary>
		/// Per-pass start indexes for incremental conversion when point limiting is off:
		/// GetLineCoordinates reads the Line pair and sets it to m_iPointCount - 1 after drawing,
		/// so the next call starts at the last point already drawn and joins new segments to it.
		/// </summary>
		[NonSerialized] internal int m_iLineStartIndexMain;
		[NonSerialized] internal int m_iLineStartIndexOther;
		/// <summary>
		/// Point-marker start indexes; GetPointCoordinates sets them back to 0 after each call
		/// unless scroll modifiers are active.
		/// </summary>
		[NonSerialized] internal int m_iPointStartIndexMain;
		[NonSerialized] internal int m_iPointStartIndexOther;
		/// <summary>
		/// Error-bar start indexes; CalculateErrorPointCoords sets them to m_iPointCount after each
		/// call, so the next call converts only points added since.
		/// </summary>
		[NonSerialized] internal int m_iErrorStartIndexMain;
		[NonSerialized] internal int m_iErrorStartIndexOther;
		internal int m_iEBLastRangeSeekStartPointIndex0;

		[NonSerialized] internal int m_iReservedState;
		/// <summary>
		/// Cached copy of IndividualPointColoring, compared in its callback to skip redundant
		/// invalidation.
		/// </summary>
		internal PointColoringTarget m_eColoringSource;
		/// <summary>
		/// Derived from m_lineStyle by UpdateLinePen and not serialized.
		/// </summary>
		[NonSerialized] internal ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo m_linePen;
		#endregion

		#region Constructors

		/// <summary>
		/// Construct runs base construction and then creates and publishes the ErrorBarSettings.
		/// </summary>
		public FreeformPointLineSeries()
		{
			Construct();
		}

		/// <summary>
		/// The axes are assigned before muans and Construct run, so both already see the X and Y
		/// axes this series is bound to.
		/// </summary>
		public FreeformPointLineSeries(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY owner, ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY)
			: base(owner)
		{
			m_axisY = axisY;
			m_axisX = axisX;
			muans(owner);
			Construct();
		}
		#endregion

        #region Methods

		#region Construction and disposal

		internal override void muegk(ChartNode node)
		{
			// When m_bIsDisposedByOwner holds and the chart is reachable, this series is removed from the view's
			// freeform series list. Every link in the chain is checked, because a detached node
			// may have no owner or chart.
			if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listFreeformPointLineSeries != null)
				m_owner.Chart.m_viewXY.m_listFreeformPointLineSeries.Remove((FreeformPointLineSeries)node);
		}

		/// <summary>
		/// The error bar settings are disposed only on an explicit dispose, but the reference is
		/// dropped in both cases before the base class finishes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_errorBarSettings != null)
				m_errorBarSettings.Dispose();
			m_errorBarSettings = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Base construction must come first; the fresh ErrorBarSettings is then stored in the
		/// field before SetCurrentValue publishes it, so OnErrorBarsChanged sees the same reference
		/// and returns without disposing or replacing it.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
			CreateErrorBarSettings();
			SetCurrentValue(ErrorBarsProperty, m_errorBarSettings);
		}

		private void CreateErrorBarSettings()
		{
			m_errorBarSettings = new ErrorBarSettings(this);
		}

		/// <summary>
		/// Takes the caller's array as-is under m_lockDataPoints. m_iPointCount is set to the full
		/// length first because LimitPointCount reads it; when the limit is on and exceeded,
		/// LimitPointCount keeps only the newest entries. Example: limit 100 and 250 points gives
		/// 100 points, slots 150 to 249 of the input, in a new array.
		/// </summary>
		private void SetPointsInternal(SeriesPoint[] points)
		{
			int count = points != null ? points.Length : 0;
			lock (m_lockDataPoints)
			{
				m_aPoints = points;
				m_iPointCount = count;
				// A null array counts as 0 points, so it never triggers the limit.
				if (m_bPointCountLimitEnabled && count > m_iPointCountLimit)
				{
					LimitPointCount(true);
					count = m_iPointCountLimit;
				}
				// The range-seek indexes refer to positions in the previous array, so they restart
				// at 0 together with the statistics.
				m_bPointsCreatedByDesignerRandomizer = false;
				m_iLineLastRangeSeekStartPointIndex0 = 0;
				m_iLineLastRangeSeekStartPointIndex1 = 0;
				m_iPointCount = count;
				// Remembered so that switching PointsType back to Points later restores this
				// count.
				m_iPointsArrayUsedSizePoints = count;
				m_stat.Reset();
			}
		}

		/// <summary>
		/// Each array keeps its own used size; switching only changes which one m_iPointCount
		/// reports. Example: 40 plain points and 12 error points, switching to ErrorPoints makes
		/// m_iPointCount 12.
		/// </summary>
		private void SetPointsTypeInternal(PointsType pointsType)
		{
			m_pointsType = pointsType;
			if (pointsType == PointsType.ErrorPoints)
				m_iPointCount = m_iPointsArrayUsedSizeError;
			else if (pointsType == PointsType.Points)
				m_iPointCount = m_iPointsArrayUsedSizePoints;
			m_stat.Reset();
		}

		/// <summary>
		/// Mirror of SetPointsInternal for the error-point array, recording the result in
		/// m_iPointsArrayUsedSizeError.
		/// </summary>
		private void SetPointsWithErrorsInternal(SeriesErrorPoint[] points)
		{
			int count = points != null ? points.Length : 0;
			lock (m_lockDataPoints)
			{
				m_aPointsWithErrors = points;
				m_iPointCount = count;
				if (m_bPointCountLimitEnabled && count > m_iPointCountLimit)
				{
					LimitPointCount(true);
					count = m_iPointCountLimit;
				}
				m_iLineLastRangeSeekStartPointIndex0 = 0;
				m_iLineLastRangeSeekStartPointIndex1 = 0;
				m_bPointsCreatedByDesignerRandomizer = false;
				m_iPointCount = count;
				// Remembered so that switching PointsType to ErrorPoints later restores this
				// count.
				m_iPointsArrayUsedSizeError = count;
				m_stat.Reset();
			}
		}

		/// <summary>
		/// Disposes the previous settings only when a different object replaces them. A non-null
		/// value takes over its sub-node owners; a null value leaves the field holding a newly
		/// created default ErrorBarSettings, so the field is not left null by this method.
		/// </summary>
		private void SetErrorBarsInternal(ErrorBarSettings settings)
		{
			if (m_errorBarSettings != null && m_errorBarSettings != settings)
				m_errorBarSettings.Dispose();
			m_errorBarSettings = settings;
			if (m_errorBarSettings != null)
			{
				m_errorBarSettings.SetSubNodeOwners(this);
				return;
			}
			CreateErrorBarSettings();
		}

		/// <summary>
		/// LimitPointCount runs before the flag is stored on purpose: when enabling, the old false
		/// flag makes it copy the newest points out of a plain array; when disabling, the old true
		/// flag sends it into the branch that unrolls the ring buffer.
		/// </summary>
		private void SetPointCountLimitEnabledInternal(bool enabled)
		{
			LimitPointCount(enabled);
			m_bPointCountLimitEnabled = enabled;
		}

		/// <summary>
		/// The limit is stored before LimitPointCount runs because that method sizes the new array
		/// from m_iPointCountLimit; with limiting off the value is only kept for later.
		/// </summary>
		private void SetPointCountLimitInternal(int limit)
		{
			m_iPointCountLimit = limit;
			if (m_bPointCountLimitEnabled)
				LimitPointCount(m_bPointCountLimitEnabled);
		}
		#endregion

        #region Eventhandlers

        /// <summary>
        /// Stores the new array, then OnPointsChanged, then invalidates the chart, in that order.
        /// </summary>
        private static void PointsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries fplSeries = (FreeformPointLineSeries)d;
			SeriesPoint[] newPoints = (SeriesPoint[])e.NewValue;
			// Same reference means AddPoints, LimitPointCount or Clear has just published its own
			// array; skipping avoids resetting counts and statistics they have already set.
			if (fplSeries.m_aPoints == newPoints) return;
			fplSeries.SetPointsInternal(newPoints);
			fplSeries.OnPointsChanged();
			fplSeries.InvalidateChart(32u, null);
		}

		private static void PointsWithErrorsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries fplSeries = (FreeformPointLineSeries)d;
			SeriesErrorPoint[] newPoints = (SeriesErrorPoint[])e.NewValue;
			if (fplSeries.m_aPointsWithErrors == newPoints) return;
			fplSeries.SetPointsWithErrorsInternal(newPoints);
			fplSeries.OnPointsChanged();
			fplSeries.InvalidateChart(32u, null);
		}

		/// <summary>
		/// No equality check here, so every change re-derives m_iPointCount from the remembered
		/// used sizes and invalidates the chart.
		/// </summary>
		internal static void PointsTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries fplSeries = d as FreeformPointLineSeries;
			PointsType newValue = (PointsType)e.NewValue;
			fplSeries.SetPointsTypeInternal(newValue);
			fplSeries.InvalidateChart(32u, null);
		}

		/// <summary>
		/// The early return matters for Construct, which sets the field before publishing the same
		/// object; without it SetErrorBarsInternal would be called with the object it already
		/// holds.
		/// </summary>
		internal static void OnErrorBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries fplSeries = (FreeformPointLineSeries)d;
			var newValue = (ErrorBarSettings)e.NewValue;
			if (fplSeries.m_errorBarSettings == newValue) return;
			fplSeries.SetErrorBarsInternal(newValue);
			fplSeries.InvalidateChart(32u, null);
		}

		/// <summary>
		/// The new flag arrives before the field is updated, which
		/// SetPointCountLimitEnabledInternal relies on.
		/// </summary>
		internal static void PointCountLimitEnabledChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries pls = (FreeformPointLineSeries)d;
			pls.SetPointCountLimitEnabledInternal((bool)e.NewValue);
			pls.InvalidateChart(32u, null);
		}

		/// <summary>
		/// The value has already passed PointCountMinValueCoerce, so it is at least 1 here.
		/// </summary>
		internal static void PointCountLimitChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries pls = (FreeformPointLineSeries)d;
			var iValue = (int)e.NewValue;
			pls.SetPointCountLimitInternal(iValue);
			pls.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Only the cached field changes; the next point conversion picks colors from each point
		/// when the value is not Off.
		/// </summary>
		internal static void IndividualPointColoringChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries fps = (FreeformPointLineSeries)d;
			var value = (PointColoringTarget)e.NewValue;
			if (fps.m_eColoringSource == value) return;
			fps.m_eColoringSource = value;
			// Invalidates with flag 0u rather than the 32u the data callbacks use.
			fps.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Examples: -5 and 0 both become 1, while 250 stays 250.
		/// </summary>
		internal static object PointCountMinValueCoerce(DependencyObject d, object o)
		{
			var limitValue = (int)o;
			if (limitValue < 1) limitValue = 1;
			return limitValue;
		}
		#endregion

		#region propertypage helpers

		/// <summary>
		/// Explicit interface property that reports the cached coloring target.
		/// </summary>
		PointColoringTarget IPerPointColoredSeries.PointColoringTaget => m_eColoringSource;

		/// <summary>
		/// SetCurrentValue updates the property value while leaving any binding set on it in place;
		/// PointsChangedCallback then sees the same reference and does nothing more.
		/// </summary>
		internal void UpdatePointsBinding() { SetCurrentValue(PointsProperty, m_aPoints); }

		/// <summary>
		/// Publishes the error array with SetValue; the callback again returns early because the
		/// reference matches m_aPointsWithErrors.
		/// </summary>
		internal void UpdatePointsWithErrorsBinding() { SetValue(PointsWithErrorsProperty, m_aPointsWithErrors); }
		
		/// <summary>
		/// Reads m_aPoints whatever the points type is. An empty series returns a default
		/// SeriesPoint.
		/// </summary>
		public SeriesPoint GetLastPoint()
		{
			SeriesPoint point = new SeriesPoint();
			if (m_iPointCount > 0)
			{
				// With the oldest point at slot 0 the data is in order, so the newest point is at
				// m_iPointCount - 1.
				if (m_iIndexOfFirstPointInArray == 0)
				{
					point.X = m_aPoints[m_iPointCount - 1].X;
					point.Y = m_aPoints[m_iPointCount - 1].Y;
				}
				else
				{
					// When the ring buffer has wrapped, the newest point sits just before the
					// oldest slot. Example: limit 5 with the oldest at slot 2 gives the newest at
					// slot 1.
					point.X = m_aPoints[m_iIndexOfFirstPointInArray - 1].X;
					point.Y = m_aPoints[m_iIndexOfFirstPointInArray - 1].Y;
				}
			}

			return point;
		}

		/// <summary>
		/// Scans the first m_iPointCount slots in storage order; for a minimum and maximum the ring
		/// order does not matter. An empty series returns false with both outputs 0.
		/// </summary>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;

			if (m_iPointCount <= 0) return false;
			double min = double.MaxValue;
			double max = double.MinValue;

			double x;
			if (m_pointsType == PointsType.Points)
			{
				for (int i = 0; i < m_iPointCount; i++)
				{
					x = m_aPoints[i].X;
					// In plain-point mode, X values equal to the data-breaking value are left out
					// of the range; the error-point loop below has no such check.
					if (m_dataBreaking.m_bEnabled && x == m_dataBreaking.m_dValue) continue;

					if (x > max) max = x;
					if (x < min) min = x;
				}
			}
			else
			{
				for (int i = 0; i < m_iPointCount; i++)
				{
					x = m_aPointsWithErrors[i].X;
					if (x > max) max = x;
					if (x < min) min = x;
				}
			}
			// When every X was skipped, the sentinels double.MaxValue and double.MinValue are
			// returned with true.
			xMin = min;
			xMax = max;
			return true;
		}

		/// <summary>
		/// Rebuilds the live array for a limit change under m_lockDataPoints. Callers such as
		/// SetPointsInternal already hold that lock, and Monitor locks are re-entrant, so nesting
		/// is allowed. There are three paths: limit on with the array longer than the limit, limit
		/// on with it shorter, and limit being turned off; an array exactly at the limit is left
		/// alone.
		/// </summary>
		private void LimitPointCount(bool bLimitPointCount)
		{
			lock (m_lockDataPoints)
			{
				if (bLimitPointCount)
				{
					// Point count limiting ON
					int existingPointCount = 0;
					// This is the array's capacity, not m_iPointCount, so growth slack left by
					// AddPoints counts toward it.
					if (m_pointsType == PointsType.Points)
						existingPointCount = m_aPoints.Length;
					else
						existingPointCount = m_aPointsWithErrors.Length;

					bool bUpdateValueBinding = true;
					if (existingPointCount > m_iPointCountLimit)
					{
						// Limit point count
						SeriesPoint[] spArray = null;
						SeriesErrorPoint[] sepArray = null;
						// Allocation is tried once, then retried once after GC.Collect; the second
						// failure reports a recoverable error and returns with the old data
						// untouched. The same pattern recurs throughout the class.
						try
						{
							if (m_pointsType == PointsType.Points)
								spArray = new SeriesPoint[m_iPointCountLimit];
							else
								sepArray = new SeriesErrorPoint[m_iPointCountLimit];
						}
						catch (OutOfMemoryException)
						{
							GC.Collect();
							try
							{
								if (m_pointsType == PointsType.Points)
									spArray = new SeriesPoint[m_iPointCountLimit];
								else
									sepArray = new SeriesErrorPoint[m_iPointCountLimit];
							}
							catch (OutOfMemoryException ex)
							{
								if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
									m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to limit series FreeformPointLineSeries.", ex.StackTrace, false, ex);
								return;
							}
						}

						// A false flag here means the call comes from enabling the limit, before
						// the flag is stored, so the array is plain and the newest points are its
						// tail. Example: length 250 and limit 100 copies slots 150 to 249 to slots
						// 0 to 99.
						if (m_bPointCountLimitEnabled == false)
						{
							if (m_pointsType == PointsType.Points)
								Array.Copy(m_aPoints, existingPointCount - m_iPointCountLimit, spArray, 0, m_iPointCountLimit);
							else
								Array.Copy(m_aPointsWithErrors, existingPointCount - m_iPointCountLimit, sepArray, 0, m_iPointCountLimit);
						}
						else
						{
							// Limit already on and the data starting at slot 0 without filling the
							// array: only the used part is considered. Example: 80 points in 120
							// slots with limit 50 copies slots 30 to 79.
							if (m_iIndexOfFirstPointInArray == 0 && m_iPointCount < existingPointCount)
							{
								if (m_pointsType == PointsType.Points)
								{
									if (m_iPointCount > 0)
									{
										if (m_iPointCount <= m_iPointCountLimit)
											Array.Copy(m_aPoints, 0, spArray, 0, m_iPointCount);
										else
											Array.Copy(m_aPoints, m_iPointCount - m_iPointCountLimit, spArray, 0, m_iPointCountLimit);
									}
								}
								else
								{
									if (m_iPointCount > 0)
									{
										if (m_iPointCount <= m_iPointCountLimit)
											Array.Copy(m_aPointsWithErrors, 0, sepArray, 0, m_iPointCount);
										else
											Array.Copy(m_aPointsWithErrors, m_iPointCount - m_iPointCountLimit, sepArray, 0, m_iPointCountLimit);
									}
								}
							}
							else
							{
								// The ring has wrapped: the newest points are in slots 0 to
								// m_iIndexOfFirstPointInArray - 1 and go to the end of the new
								// array, and the front is filled from the older run ending at
								// m_iPointCount. Example: 10 points, oldest at slot 3, limit 6:
								// slots 0 to 2 go to new slots 3 to 5 and slots 7 to 9 go to new
								// slots 0 to 2, keeping the newest six in time order.
								int iNewPrepend = m_iIndexOfFirstPointInArray;
								int iPrepend = 0;
								if (iNewPrepend >= m_iPointCountLimit) iPrepend = m_iPointCountLimit;
								else iPrepend = iNewPrepend;

								if (m_pointsType == PointsType.Points)
									Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray - iPrepend, spArray, m_iPointCountLimit - iPrepend, iPrepend);
								else
									Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray - iPrepend, sepArray, m_iPointCountLimit - iPrepend, iPrepend);

								// Filling the front is only needed when the wrapped newest run is
								// shorter than the new limit.
								if (iPrepend < m_iPointCountLimit)
								{
									int iLastCount = m_iPointCountLimit - iPrepend;
									if (m_pointsType == PointsType.Points)
										Array.Copy(m_aPoints, m_iPointCount - iLastCount, spArray, 0, iLastCount);
									else
										Array.Copy(m_aPointsWithErrors, m_iPointCount - iLastCount, sepArray, 0, iLastCount);
								}
							}

						}

						// The new array is in time order from slot 0, so the oldest index restarts
						// there.
						m_iIndexOfFirstPointInArray = 0;

						if (bUpdateValueBinding)
						{
							m_aPoints = spArray;
							m_aPointsWithErrors = sepArray;
							if (spArray != null)
								m_iPointCount = spArray.Length;
							else
								m_iPointCount = sepArray.Length;
						}

						// Caps the count at the new limit, since it was taken from the new array's
						// length.
						m_iPointCount = Math.Min(m_iPointCount, m_iPointCountLimit);
						
							// Publishing through the properties hits the reference checks in the
							// callbacks, so only the property values change; OldestPointIndex is
							// reported as 0 to match the reset.
							if (bUpdateValueBinding)
							{
								UpdatePointsBinding(); UpdatePointsWithErrorsBinding();
							}
							
							SetCurrentValue(OldestPointIndexProperty, 0);
							OnPointsChanged();
						return;
					}
					else if (existingPointCount < m_iPointCountLimit)
					{
						// Data that starts at slot 0 and does not fill the array is already in
						// order, so Array.Resize keeps it in place. Example: 30 points in 40 slots
						// with limit 100 becomes a 100-slot array with the data still in slots 0
						// to 29.
						if (m_iIndexOfFirstPointInArray == 0 && m_iPointCount < existingPointCount)
						{
							// Points are located at the beginning of array, only the storage capacity changes
							if (m_pointsType == PointsType.Points)
							{
								Array.Resize<SeriesPoint>(ref m_aPoints, m_iPointCountLimit);
								UpdatePointsBinding();
							}
							else
							{
								Array.Resize<SeriesErrorPoint>(ref m_aPointsWithErrors, m_iPointCountLimit);
								UpdatePointsWithErrorsBinding();
							}
						}
						else
						{
							// Limit storage capacity and reorganize memory data into continuous block
							SeriesPoint[] spArray = null;
							SeriesErrorPoint[] sepArray = null;
							try
							{
								if (m_pointsType == PointsType.Points)
									spArray = new SeriesPoint[m_iPointCountLimit];
								else
									sepArray = new SeriesErrorPoint[m_iPointCountLimit];
							}
							catch (OutOfMemoryException)
							{
								GC.Collect();
								try
								{
									if (m_pointsType == PointsType.Points)
										spArray = new SeriesPoint[m_iPointCountLimit];
									else
										sepArray = new SeriesErrorPoint[m_iPointCountLimit];
								}
								catch (OutOfMemoryException ex)
								{
									if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
										m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to reorganize series FreeformPointLineSeries.", ex.StackTrace, false, ex);
									return;
								}
							}

							// Unrolls the ring into time order: the older run from the oldest slot
							// to m_iPointCount goes first and slots 0 to the oldest index follow.
							// Example: 8 points with the oldest at 3 copies slots 3 to 7 to 0 to
							// 4, then slots 0 to 2 to 5 to 7.
							int iNewAppendCount = m_iPointCount - m_iIndexOfFirstPointInArray;
							if (m_pointsType == PointsType.Points)
							{
								Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray, spArray, 0, iNewAppendCount);
								Array.Copy(m_aPoints, 0, spArray, iNewAppendCount, m_iPointCount - iNewAppendCount);

								m_aPoints = spArray;
								UpdatePointsBinding();
							}
							else
							{
								Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray, sepArray, 0, iNewAppendCount);
								Array.Copy(m_aPointsWithErrors, 0, sepArray, iNewAppendCount, m_iPointCount - iNewAppendCount);

								m_aPointsWithErrors = sepArray;
								UpdatePointsWithErrorsBinding();
							}
						}
						// Both growth paths leave the data in time order from slot 0.
						m_iIndexOfFirstPointInArray = 0;
						OnPointsChanged();
						SetCurrentValue(OldestPointIndexProperty, 0); return;
					}
				}
				else if (m_bPointCountLimitEnabled == true)
				{
					// Point count limiting turned OFF: unroll the ring buffer into a larger array
					SeriesPoint[] spArray = null;
					SeriesErrorPoint[] sepArray = null;
					// Limit turned off while it was on: the new capacity is half again the old
					// length, using integer math. Example: 100 slots become 150; a 1-slot array
					// stays at 1.
					try
					{
						if (m_pointsType == PointsType.Points)
							spArray = new SeriesPoint[m_aPoints.Length * 6 / 4];
						else
							sepArray = new SeriesErrorPoint[m_aPointsWithErrors.Length * 6 / 4];
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							if (m_pointsType == PointsType.Points)
								spArray = new SeriesPoint[m_aPoints.Length * 6 / 4];
							else
								sepArray = new SeriesErrorPoint[m_aPointsWithErrors.Length * 6 / 4];
						}
						catch (OutOfMemoryException ex)
						{
							if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
								m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to reorganize series FreeformPointLineSeries.", ex.StackTrace, false, ex);
							return;
						}
					}

					// Same unrolling as above, so the unlimited array holds the points oldest
					// first.
					int iNewAppendCount = m_iPointCount - m_iIndexOfFirstPointInArray;
					if (m_pointsType == PointsType.Points)
					{
						Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray, spArray, 0, iNewAppendCount);
						Array.Copy(m_aPoints, 0, spArray, iNewAppendCount, m_iPointCount - iNewAppendCount);

						m_aPoints = spArray;
						UpdatePointsBinding();
					}
					else
					{
						Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray, sepArray, 0, iNewAppendCount);
						Array.Copy(m_aPointsWithErrors, 0, sepArray, iNewAppendCount, m_iPointCount - iNewAppendCount);

						m_aPointsWithErrors = sepArray;
						UpdatePointsWithErrorsBinding();
					}
					OnPointsChanged();
				}
			}
		}
        #endregion

        #region Interface implementation
        #region IPointLinesSeries implementation
        /// <summary> 
		/// Adds points to series.
		/// </summary>
		/// <param name="xValues"> x-values </param>
		/// <param name="yValues"> y-values </param>
		/// <param name="invalidateChart"> invalidate the chart after adding </param>
		public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
		{
			// Only valid in plain-point mode; otherwise a warning goes to the chart, when one is
			// attached, and the count is returned unchanged.
			if (m_pointsType != ElvaRo.WPF.ChartingMVVM.PointsType.Points)
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
					m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Function AddPoints for a FreeformPointLineSeries should be called with parameter data of type ElvaRo.WPF.ChartingMVVM.PointsType.Points.", "", false, null);
				return m_iPointCount;
			}
			// Null or empty input adds nothing and reports the current count.
			if (xValues == null || xValues.Length == 0 || yValues == null || yValues.Length == 0)
				return m_iPointCount;

			if (xValues == null || yValues == null) return m_iPointCount;
			int xValuesLength = xValues.Length;
			int yValuesLength = yValues.Length;
			// Pairs values up to the shorter array. Example: 5 X values and 3 Y values give 3
			// points, and the extra X values are ignored.
			int newPointCount = xValuesLength;
			if (yValuesLength < xValuesLength) newPointCount = yValuesLength;

			SeriesPoint[] Points = null;
			try
			{
				Points = new SeriesPoint[newPointCount];
			}
			catch (OutOfMemoryException)
			{
				GC.Collect();
				try
				{
					Points = new SeriesPoint[newPointCount];
				}
				catch (OutOfMemoryException ex)
				{
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
						m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
					return m_iPointCount;
				}
			}

			// Builds a temporary SeriesPoint array so that all storage and limiting logic lives in
			// the SeriesPoint overload.
			for (int i = 0; i < newPointCount; i++)
			{
				Points[i].X = xValues[i];
				Points[i].Y = yValues[i];
			}

			// The overload performs the append, the publication through the properties and the
			// optional invalidation.
			return AddPoints(Points, invalidateChart);
		}
		/// <summary> Adds points to series. </summary>
		/// <param name="points"> error points </param>
		/// <param name="invalidateChart"> invalidate the chart after adding </param>
		public int AddPoints(SeriesErrorPoint[] points, bool invalidateChart)
		{
			// Only valid in ErrorPoints mode; a mismatch produces a warning and the current count.
			if (m_pointsType != ElvaRo.WPF.ChartingMVVM.PointsType.ErrorPoints)
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
					m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Function AddPoints for a FreeformPointLineSeries should be called with parameter data of type ElvaRo.WPF.ChartingMVVM.PointsType.ErrorPoints.", "", false, null);
				return m_iPointCount;
			}
			// Null or empty input returns the current count without touching state.
			if (points == null || points.Length == 0)
				return m_iPointCount;
			// All array and count changes happen under m_lockDataPoints; the property publication
			// and invalidation below run after the lock is released.
			lock (m_lockDataPoints)
			{
				if (m_bPointCountLimitEnabled)
				{
					// A batch at least as long as the limit replaces everything with its newest
					// m_iPointCountLimit entries. Example: limit 100 and 150 points copies input
					// 50 to 149 to slots 0 to 99 and resets the oldest index.
					int newPointCount = points.Length;
					// Points count limiting ON
					if (m_iPointCountLimit <= newPointCount)
					{
						// Replace all points with new points
						Array.Copy(points, newPointCount - m_iPointCountLimit, m_aPointsWithErrors, 0, m_iPointCountLimit);
						m_iPointCount = m_iPointCountLimit;
						m_iIndexOfFirstPointInArray = 0;
					}
					else
					{
						// Point limit is not reached with new points, just append to old points
						int iStartIndex;
						// Count of points written before any wrap to slot 0; reduced below when
						// the batch does not fit before the array end.
						int iOldAppendCount = newPointCount;
						bool bAppendToArrayEnd = true;
						// Full buffer: new points overwrite from the oldest slot onward and the
						// oldest index advances past them. Example: limit 5, full, oldest at 3,
						// adding 4: 2 points go to slots 3 and 4, the other 2 wrap to slots 0 and
						// 1, and the oldest index ends at 2.
						if (m_iPointCount == m_iPointCountLimit)
						{
							if (m_iPointCountLimit - m_iIndexOfFirstPointInArray < iOldAppendCount)
							{
								iOldAppendCount = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
								bAppendToArrayEnd = false;
							}
							iStartIndex = m_iIndexOfFirstPointInArray;
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iOldAppendCount) % m_iPointCountLimit;

						}
						else
						{
							// Buffer not yet full: append after the last point, splitting if the
							// batch runs past the array end. Example: limit 5, 3 points, adding 4:
							// slots 3 and 4 take 2 points, the rest wrap to slots 0 and 1, and the
							// oldest index becomes 2.
							int iTillEnd = m_iPointCountLimit - m_iPointCount;
							if (iTillEnd < iOldAppendCount)
							{
								iOldAppendCount = iTillEnd;
								bAppendToArrayEnd = false;
							}
							iStartIndex = m_iPointCount;
						}

						// A null or short array is created or grown to the limit before copying,
						// so the ring always has m_iPointCountLimit slots here.
						if (m_aPointsWithErrors == null)
							m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];
						if (m_aPointsWithErrors.Length < m_iPointCountLimit)
							Array.Resize<SeriesErrorPoint>(ref m_aPointsWithErrors, m_iPointCountLimit);

						// Count is capped at the limit because overwritten points are replaced,
						// not added.
						Array.Copy(points, 0, m_aPointsWithErrors, iStartIndex, iOldAppendCount);
						m_iPointCount += iOldAppendCount;
						if (m_iPointCount > m_iPointCountLimit) m_iPointCount = m_iPointCountLimit;

						// The rest of the batch wraps to slot 0, and the oldest index moves
						// forward by the same amount modulo the limit.
						if (bAppendToArrayEnd == false)
						{
							int iNewAppendCount = newPointCount - iOldAppendCount;
							Array.Copy(points, iOldAppendCount, m_aPointsWithErrors, 0, iNewAppendCount);
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iNewAppendCount) % m_iPointCountLimit;
						}
					}
				}
				else
				{
					// No point count limit.
					if (m_aPointsWithErrors == null)
						m_aPointsWithErrors = new SeriesErrorPoint[0];
					// Unlimited mode grows the array to one and a half times the needed size.
					// Example: 10 points plus a batch of 10 with 12 slots gives a new array of 30.
					if ((m_iPointCount + points.Length) > m_aPointsWithErrors.Length)
					{
						// Resize arrays
						int newCount = 6 * (m_iPointCount + points.Length) / 4;//1.50
						SeriesErrorPoint[] newErrorpoints = null;
						try
						{
							newErrorpoints = new SeriesErrorPoint[newCount];
						}
						catch (OutOfMemoryException)
						{
							GC.Collect();
							try
							{
								newErrorpoints = new SeriesErrorPoint[newCount];
							}
							catch (OutOfMemoryException ex)
							{
								if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
									m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
								return m_iPointCount;
							}
						}

						// Only the used part of the old array is carried over.
						Array.Copy(m_aPointsWithErrors, newErrorpoints, m_iPointCount);
						m_aPointsWithErrors = newErrorpoints;
					}

					// Set new points
					Array.Copy(points, 0, m_aPointsWithErrors, m_iPointCount, points.Length);
					m_iPointCount += points.Length;
					m_stat.PointCount = m_iPointCount;
				}
				// Remembered so that a later switch back to ErrorPoints restores this count.
				m_iPointsArrayUsedSizeError = m_iPointCount;
			}
			// The main-pass change flag stays false when the X axis sweeps and the scroll position
			// is past the axis maximum; the other pass is always marked changed.
			bool bHasScrolled = false;
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_axisX != null)
			{
				bHasScrolled = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
			}
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bHasScrolled;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			m_bPointsAddedSinceCursorResolverFullUpdate = true;
			OnPointsChanged();

			// Publishing through the property keeps bindings in step; the callback sees the same
			// reference and does nothing more.
			SetValue(PointsWithErrorsProperty, m_aPointsWithErrors);

            // Without invalidateChart the data is stored and published, but no redraw is requested
            // here.
            if (invalidateChart)
                ChildPropertyChanged(this, this, 0u, "");

            return m_iPointCount;
		}
		/// <summary> Adds points to series. </summary>
		/// <param name="points"> points </param>
		/// <param name="invalidateChart"> invalidate the chart after adding </param>
		public int AddPoints(SeriesPoint[] points, bool invalidateChart)
		{
			// Only valid in plain-point mode; a mismatch produces a warning and the current count.
			if (m_pointsType != ElvaRo.WPF.ChartingMVVM.PointsType.Points)
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
					m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Function AddPoints for a FreeformPointLineSeries should be called with parameter data of type ElvaRo.WPF.ChartingMVVM.PointsType.Points.", "", false, null);
				return m_iPointCount;
			}
			// Same storage logic as the error-point overload, applied to m_aPoints.
			lock (m_lockDataPoints)
			{
				if (m_bPointCountLimitEnabled)
				{
					// Batch at least as long as the limit: only its newest m_iPointCountLimit
					// points are kept, starting at slot 0.
					int newPointCount = points.Length;
					// Points count limiting ON
					if (m_iPointCountLimit <= newPointCount)
					{
						// Replace all points with new points
						Array.Copy(points, newPointCount - m_iPointCountLimit, m_aPoints, 0, m_iPointCountLimit);
						m_iPointCount = m_iPointCountLimit;
						m_iIndexOfFirstPointInArray = 0;
					}
					else
					{
						// Point limit is not reached with new points, just append to old points
						int iStartIndex;
						int iOldAppendCount = newPointCount;
						bool bAppendToArrayEnd = true;
						// Full ring: overwrite from the oldest slot and advance the oldest index,
						// wrapping to slot 0 when the batch passes the array end.
						if (m_iPointCount == m_iPointCountLimit)
						{
							if (m_iPointCountLimit - m_iIndexOfFirstPointInArray < iOldAppendCount)
							{
								iOldAppendCount = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
								bAppendToArrayEnd = false;
							}
							iStartIndex = m_iIndexOfFirstPointInArray;
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iOldAppendCount) % m_iPointCountLimit;

						}
						else
						{
							// Ring not yet full: fill the free slots after the last point first;
							// any remainder wraps to slot 0.
							int iTillEnd = m_iPointCountLimit - m_iPointCount;
							if (iTillEnd < iOldAppendCount)
							{
								iOldAppendCount = iTillEnd;
								bAppendToArrayEnd = false;
							}
							iStartIndex = m_iPointCount;
						}

						// Ensures a ring of exactly m_iPointCountLimit slots or more before
						// copying.
						if (m_aPoints == null)
							m_aPoints = new SeriesPoint[m_iPointCountLimit];
						if (m_aPoints.Length < m_iPointCountLimit)
							Array.Resize<SeriesPoint>(ref m_aPoints, m_iPointCountLimit);

						// Writes the part that fits before the array end; the count is then capped
						// at the limit.
						Array.Copy(points, 0, m_aPoints, iStartIndex, iOldAppendCount);
						m_iPointCount += iOldAppendCount;
						if (m_iPointCount > m_iPointCountLimit) m_iPointCount = m_iPointCountLimit;

						// Writes the remainder from slot 0 and moves the oldest index forward by
						// its length.
						if (bAppendToArrayEnd == false)
						{
							int iNewAppendCount = newPointCount - iOldAppendCount;
							Array.Copy(points, iOldAppendCount, m_aPoints, 0, iNewAppendCount);
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iNewAppendCount) % m_iPointCountLimit;
						}
					}
				}
				else
				{
					// Grows to one and a half times the combined size only when the batch does not
					// fit the current capacity.
					if ((m_iPointCount + points.Length) > m_aPoints.Length)
					{
						// Resize arrays
						int newCount = 6 * (m_iPointCount + points.Length) / 4;//1.50
						SeriesPoint[] newPoints = null;
						try
						{
							newPoints = new SeriesPoint[newCount];
						}
						catch (OutOfMemoryException)
						{
							GC.Collect();
							try
							{
								newPoints = new SeriesPoint[newCount];
							}
							catch (OutOfMemoryException ex)
							{
								if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
									m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
								return m_iPointCount;
							}
						}

						// Copies only the used part of the old array.
						Array.Copy(m_aPoints, newPoints, m_iPointCount);
						m_aPoints = newPoints;
					}
					// Set new points
					Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
					m_iPointCount += points.Length;
					m_stat.PointCount = m_iPointCount;
				}
				// Remembered so that PointsType switches restore this count.
				m_iPointsArrayUsedSizePoints = m_iPointCount;
			}
			bool bHasScrolled = false;
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_axisX != null)
			{
				bHasScrolled = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
			}
			// Same change flags as the error-point overload: the main pass is skipped only while
			// the X axis sweeps past its maximum.
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bHasScrolled;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			m_bPointsAddedSinceCursorResolverFullUpdate = true;
			// PointCount is published here; no other method shown writes it.
			SetValue(PointCountProperty, m_iPointCount);
			SetValue(PointsProperty, m_aPoints);

            // Invalidation is optional, so callers adding many batches can request one redraw at
            // the end.
            if (invalidateChart)
                ChildPropertyChanged(this, this, 0u, "");

            return m_iPointCount;
		}

		/// <summary>
		/// Rebuilds the statistics from the live points, walking the ring in time order, then lets
		/// the base class finish.
		/// </summary>
		public override void InvalidateData()
		{
			m_stat.Reset();
			m_stat.PointCount = m_iPointCount;
			m_stat.VisiblePointCount = m_iPointCount;
			// The length of the active array is the ring modulus used below.
			int length = m_aPoints.Length;
			if (m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.ErrorPoints)
				length = m_aPointsWithErrors.Length;
			if (m_iPointCount > 0)
			{
				if (m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.Points)
				{
					SeriesPoint sp;
					double ymin = double.MaxValue;
					double ymax = double.MinValue;
					double xmin = double.MaxValue;
					double xmax = double.MinValue;
					for (int i = 0; i < m_iPointCount; i++)
					{
						// Index (oldest + i) modulo length visits the ring oldest first. Example:
						// 5 slots with the oldest at 3 gives slots 3, 4, 0, 1, 2.
						sp = m_aPoints[(m_iIndexOfFirstPointInArray + i) % length];
						if (xmax < sp.X)
							xmax = sp.X;
						if (xmin > sp.X)
							xmin = sp.X;
						if (ymax < sp.Y)
							ymax = sp.Y;
						if (ymin > sp.Y)
							ymin = sp.Y;
					}
					m_stat.XMin = xmin;
					m_stat.XMax = xmax;
					m_stat.VisibleXMax = xmax;
					m_stat.VisibleXMin = xmin;
					m_stat.VisibleYMax = ymax;
					m_stat.VisibleYMin = ymin;
					m_stat.StatDataValid = true;
				}
				else
				{
					SeriesErrorPoint sp;
					double ymin = double.MaxValue;
					double ymax = double.MinValue;
					double xmin = double.MaxValue;
					double xmax = double.MinValue;
					for (int i = 0; i < m_iPointCount; i++)
					{
						sp = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % length];
						if (xmax < sp.X)
							xmax = sp.X;
						if (xmin > sp.X)
							xmin = sp.X;
						if (ymax < sp.Y)
							ymax = sp.Y;
						if (ymin > sp.Y)
							ymin = sp.Y;
					}
					m_stat.XMin = xmin;
					m_stat.XMax = xmax;
					m_stat.VisibleXMax = xmax;
					m_stat.VisibleXMin = xmin;
					m_stat.VisibleYMax = ymax;
					m_stat.VisibleYMin = ymin;
					m_stat.StatDataValid = true;
				}
			}
			// With no points, the statistics hold only the reset values and zero counts before the
			// base call.
			base.InvalidateData();
		}

		/// <summary>
		/// Copies the first m_iPointCount slots of m_aPoints in storage order under the lock,
		/// whatever the points type is.
		/// </summary>
		public double[] GetXValues()
		{
			lock (m_lockDataPoints)
			{
				double[] xValues = new double[m_iPointCount];
				for (int i = 0; i < m_iPointCount; i++)
				{
					xValues[i] = m_aPoints[i].X;
				}
				return xValues;
			}
		}

		public double[] GetYValues()
		{
			lock (m_lockDataPoints)
			{
				double[] yValues = new double[m_iPointCount];
				for (int i = 0; i < m_iPointCount; i++)
				{
					yValues[i] = m_aPoints[i].Y;
				}
				return yValues;
			}
		}

		/// <summary>
		/// The index is a storage slot in m_aPoints; out-of-range indexes are ignored without
		/// notice, and no property change or invalidation follows.
		/// </summary>
		public void SetXValue(int index, double xValue)
		{
			if (index < m_iPointCount && index >= 0)
			{
				lock (m_lockDataPoints)
				{
					m_aPoints[index].X = xValue;
				}
			}
		}

		public void SetYValue(int index, double yValue)
		{
			if (index < m_iPointCount && index >= 0)
			{
				lock (m_lockDataPoints)
				{
					m_aPoints[index].Y = yValue;
				}
			}
		}
		#endregion
		/// <summary>
		/// Base clearing runs first; then the active array is replaced under the lock, and draw
		/// state is reset afterwards.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			lock (m_lockDataPoints)
			{
				// With limiting on, a fresh ring of m_iPointCountLimit slots is allocated so
				// AddPoints can write into it directly.
				if (m_bPointCountLimitEnabled)
				{
					if (m_pointsType == PointsType.Points)
						m_aPoints = new SeriesPoint[m_iPointCountLimit];
					else
						m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];
					m_iIndexOfFirstPointInArray = 0;
					SetCurrentValue(OldestPointIndexProperty, 0);
				}
				else
				{
					// Without a limit the active array shrinks to empty and regrows on the next
					// add.
					if (m_pointsType == PointsType.Points)
						m_aPoints = new SeriesPoint[0];
					else
						m_aPointsWithErrors = new SeriesErrorPoint[0];
				}
				m_iPointCount = 0;
			}
			// Both arrays are republished; the callbacks see their own references and skip further
			// work.
			SetCurrentValue(PointsProperty, m_aPoints);
			SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			// Range-seek and per-pass start indexes return to 0 so the next draw starts from the
			// first point.
			m_iLineLastRangeSeekStartPointIndex0 = 0;
			m_iLineLastRangeSeekStartPointIndex1 = 0;
			m_iPointsLastRangeSeekStartPointIndex0 = 0;
			m_iPointsLastRangeSeekStartPointIndex1 = 0;
			m_iLineStartIndexMain = m_iLineStartIndexOther = m_iPointStartIndexMain = m_iPointStartIndexOther = m_iErrorStartIndexMain = m_iErrorStartIndexOther = 0;
			// Draw data for lines, points and error bars is released so nothing from the old data
			// remains on screen.
			FreeDrawData(false);
			ExtensionsClass.DisposeAllAndClear<PagedDrawData>(m_ddLineList0);
			m_ddLineList1.Clear();
			ExtensionsClass.DisposeAllAndClear<PagedDrawData>(m_ddPointsList0);
			m_ddPointsList1.Clear();
			if (m_errorDrawDataMain != null) m_errorDrawDataMain.Clear();
			if (m_errorDrawDataOther != null) m_errorDrawDataOther.Clear();
			if (m_errorLineDataMain != null) m_errorLineDataMain.Clear();
			if (m_errorLineDataOther != null) m_errorLineDataOther.Clear();
			// The X range goes back to its empty sentinels.
			m_stat.XMax = double.MinValue;
			m_stat.XMin = double.MaxValue;
			// Raises the change notification with flag 0u, which requests the redraw.
			ChildPropertyChanged(this, this, 0u, "");
		}
		/// <summary>
		/// Public entry uses value limits and no cursor-tracking mode.
		/// </summary>
		public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			return SolveNearestDataPointByCoordInternal(xCoordinate, yCoordinate, out nearestPointXValue, out nearestPointYValue, out nearestIndex, true, false);
		}

		/// <summary>
		/// Converts the pixel position to axis values, then searches by value. Missing axes or
		/// chart, or a failed coordinate conversion, give false with index -1.
		/// </summary>
		internal bool SolveNearestDataPointByCoordInternal(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, bool useValueLimits, bool bCursorTracking)
		{
			nearestIndex = -1;
			nearestPointXValue = 0;
			nearestPointYValue = 0;
			if (m_axisX == null || m_axisY == null) return false;
			if (m_chart == null) return false;
			double x = 0d;
			var fResultX = m_axisX.CoordToValue(xCoordinate, out x, false, useValueLimits);
			double y = 0d;
			var fResultY = m_axisY.CoordToValue(yCoordinate, out y, useValueLimits);
			if (!fResultX || !fResultY) return false;
			// Both branches end up calling the value solver with cursor tracking false and no
			// point buffer.
			if (bCursorTracking)
				return SolveNearestDataPointByValue(x, y, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors, !bCursorTracking, null);
			else
				return SolveNearestDataPointByValue(x, y, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors);
		}

		/// <summary>
		/// Uses the live array for the current points type.
		/// </summary>
		public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors);
		}

		/// <summary>
		/// Scans m_iPointCount entries of the given arrays in storage order. Linear axes use
		/// value-space rules; any logarithmic axis switches to pixel distances.
		/// </summary>
		internal bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, PointsType pointsType, SeriesPoint[] SeriesPoints, SeriesErrorPoint[] ErrorPoints, bool bCursorTracking = false, List<PointInt> pointBuffer = null)
		{
			nearestIndex = -1;
			nearestPointXValue = 0;
			nearestPointYValue = 0;
			int iValuesCount = m_iPointCount;
			if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_viewXY == null)
				return false;
			// Both axes must be linear for value-space interpolation; otherwise the log branch
			// below compares pixels.
			if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
			{
				double dist;
				double minDist = double.MaxValue;
				double minDistCursorTracking = double.MaxValue;
				// Segment search: for each pair of consecutive points whose X span contains
				// xValue, Y is interpolated at xValue and compared by vertical distance only.
				if (bCursorTracking == false || pointBuffer != null)
				{
					// Stops one short because each step reads point i and i + 1.
					for (int i = 0; i < iValuesCount - 1; i++)
					{
						double x1, x2;
						if (pointsType == PointsType.Points)
						{
							x1 = SeriesPoints[i].X;
							x2 = SeriesPoints[i + 1].X;
						}
						else
						{
							x1 = ErrorPoints[i].X;
							x2 = ErrorPoints[i + 1].X;
						}
						// Segments with a NaN end are skipped, so a break in the data never
						// matches.
						if (ChartTools.IsNaN(x1) || ChartTools.IsNaN(x2))
							continue;
						// Either direction of the segment is accepted, since freeform X values
						// need not increase.
						if ((x1 <= xValue && xValue <= x2) || (x2 <= xValue && xValue <= x1))
						{
							double y1, y2;
							if (pointsType == PointsType.Points)
							{
								y1 = SeriesPoints[i].Y;
								y2 = SeriesPoints[i + 1].Y;
							}
							else
							{
								y1 = ErrorPoints[i].Y;
								y2 = ErrorPoints[i + 1].Y;
							}
							if (ChartTools.IsNaN(y1) || ChartTools.IsNaN(y2)) continue;
							double dy = 0;
							double y = y1;
							if (y2 != y1)
							{
								// Linear interpolation. Example: segment (0,0) to (10,20) and
								// xValue 4 gives y = 0 + 4 / (10 / 20) = 8; with yValue 5, dy is
								// -3.
								y += (xValue - x1) / ((x2 - x1) / (y2 - y1));
								dy = yValue - y;
							}
							else
							{
								dy = yValue - y1;
							}

							// Squared distance; the sign is not needed for comparison.
							dy *= dy;
							if (dy < minDist)
							{
								minDist = dy;
								nearestPointXValue = xValue;
								nearestPointYValue = y;
								// The reported index is the segment end nearer in X. Example: x1
								// 0, x2 10, xValue 4 gives 16 < 36, so index i.
								if (((x1 - xValue) * (x1 - xValue)) < ((x2 - xValue) * (x2 - xValue)))
									nearestIndex = i;
								else
									nearestIndex = (i + 1);
							}
							// A point buffer collects pixel positions for cursor display; it does
							// not affect the nearest-point result.
							if (pointBuffer != null)
							{
								if (bCursorTracking == false)
								{
									// Outside tracking mode the interpolated point itself is
									// recorded.
									pointBuffer.Add(new PointInt(m_axisX.mtyav(xValue, false, null), m_axisY.ValueToCoordNonDPI(y)));
								}
								else
								{
									// In tracking mode only the segment ends closest in X are
									// kept; a strictly closer one clears the buffer and equal ones
									// are added.
									double nearestX1 = (x1 - xValue) * (x1 - xValue);
									double nearestX2 = (x2 - xValue) * (x2 - xValue);

									if (nearestX1 < nearestX2)
									{
										if (nearestX1 <= minDistCursorTracking)
										{
											if (nearestX1 < minDistCursorTracking)
											{
												pointBuffer.Clear();
												minDistCursorTracking = nearestX1;
											}
											pointBuffer.Add(new PointInt(m_axisX.mtyav(x1, false, null), m_axisY.ValueToCoordNonDPI(y1)));
										}
									}
									else if (nearestX2 < nearestX1)
									{
										if (nearestX2 <= minDistCursorTracking)
										{
											if (nearestX2 < minDistCursorTracking)
											{
												minDistCursorTracking = nearestX2;
												pointBuffer.Clear();
											}
											pointBuffer.Add(new PointInt(m_axisX.mtyav(x2, false, null), m_axisY.ValueToCoordNonDPI(y2)));
										}
									}
									else
									{
										// Equal X distances add both ends, or one when both ends
										// are the same point.
										if (nearestX1 <= minDistCursorTracking)
										{
											if (nearestX1 < minDistCursorTracking)
											{
												minDistCursorTracking = nearestX1;
												pointBuffer.Clear();
											}
											if (x1 == x2 && y1 == y2)
											{
												pointBuffer.Add(new PointInt(m_axisX.mtyav(x1, false, null), m_axisY.ValueToCoordNonDPI(y1)));
											}
											else
											{
												pointBuffer.Add(new PointInt(m_axisX.mtyav(x1, false, null), m_axisY.ValueToCoordNonDPI(y1)));
												pointBuffer.Add(new PointInt(m_axisX.mtyav(x2, false, null), m_axisY.ValueToCoordNonDPI(y2)));
											}
										}
									}
								}
							}
						}
					}

					// Returns here with the interpolated X and Y still in the outputs, so the
					// final block that copies the stored point is skipped on this path.
					if (0 <= nearestIndex) return true;
				}
				else
				{
					double ax, ay;
					// Scales value differences to pixels so X and Y weigh equally. Example: 500
					// plot pixels across an X range of 100 gives 5 pixels per unit.
					double dWidthMult = (double)(m_chart.m_iClientSizeW - m_chart.m_viewXY.m_margins.Left - m_chart.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);

					float top, height;
					m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
					// Y scale uses the height of this axis's graph segment.
					double dHeightMult = (double)(height) / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);

					for (int i = 0; i < iValuesCount; i++)
					{
						if (pointsType == PointsType.Points)
						{
							ax = (SeriesPoints[i].X - xValue) * dWidthMult;
							ay = (SeriesPoints[i].Y - yValue) * dHeightMult;
						}
						else
						{
							ax = (ErrorPoints[i].X - xValue) * dWidthMult;
							ay = (ErrorPoints[i].Y - yValue) * dHeightMult;
						}
						// Squared scaled distance; the smallest wins, and the first point wins a
						// tie.
						dist = ax * ax + ay * ay;
						if (dist < minDist)
						{
							minDist = dist;
							nearestIndex = i;
						}
					}
				}
			}
			else
			{
				// Values are in Log scales, use Coords instead
				float coordX = m_axisX.ValueToCoord(xValue, true);
				float coordY = m_axisY.ValueToCoordNonDPI(yValue);
				float coordXpoint, coordYpoint;

				float minDist = float.MaxValue;
				float dist;
				float x = 0, y = 0;
				// Log scales: both the target and every point are converted to pixels, and squared
				// pixel distances are compared.
				for (int i = 0; i < iValuesCount; i++)
				{
					if (pointsType == PointsType.Points)
					{
						x = m_axisX.ValueToCoord(SeriesPoints[i].X, true);
						y = m_axisY.ValueToCoordNonDPI(SeriesPoints[i].Y);
					}
					else
					{
						x = m_axisX.ValueToCoord(ErrorPoints[i].X, true);
						y = m_axisY.ValueToCoordNonDPI(ErrorPoints[i].Y);
					}
					coordXpoint = x - coordX;
					coordYpoint = y - coordY;
					dist = coordXpoint * coordXpoint + coordYpoint * coordYpoint;
					if (dist < minDist)
					{
						minDist = dist;
						nearestIndex = i;
					}
				}
			}

			// Every path that falls through replaces the outputs with the stored values at
			// nearestIndex.
			if (nearestIndex >= 0)
			{
				if (pointsType == PointsType.Points)
				{
					nearestPointXValue = SeriesPoints[nearestIndex].X;
					nearestPointYValue = SeriesPoints[nearestIndex].Y;
				}
				else
				{
					nearestPointXValue = ErrorPoints[nearestIndex].X;
					nearestPointYValue = ErrorPoints[nearestIndex].Y;
				}
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Finds where a vertical line at pixel x crosses the series. Each match yields a result
		/// with MinIndex, PointCount, NearestX and CoordTop and CoordBottom pixel Y values.
		/// </summary>
		public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
		{
			IList<LineSeriesCoordinateSolveResult> NormalsPointIndexes = new List<LineSeriesCoordinateSolveResult>();
			LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			// With useDIP, x is converted with DpiHelper.DipToPx before any comparison.
			if (useDIP)
				x = DpiHelper.DipToPx(x, true);
			// If muaol rejects the coordinate, an empty list is returned.
			if (!muaol((int)x, m_iPointCount, m_dataBreaking, false))
				return NormalsPointIndexes;

			PointFloat[] PointFloats = null;

			// Every slot of the active array is converted to pixels, including slots beyond
			// m_iPointCount.
			if (m_aPoints.Length != 0 && m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.Points)
			{
				PointFloats = new PointFloat[m_aPoints.Length];
				int i = 0;
				float xvalue, yvalue;
				foreach (SeriesPoint sp in m_aPoints)
				{
					xvalue = m_axisX.ValueToCoord(sp.X, false);
					yvalue = m_axisY.ValueToCoord(sp.Y, false);
					PointFloat dtemp = new PointFloat(xvalue, yvalue);
					PointFloats[i] = dtemp;
					i++;
				}
			}
			else if (m_aPointsWithErrors.Length != 0 && m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.ErrorPoints)
			{
				PointFloats = new PointFloat[m_aPointsWithErrors.Length];
				int i = 0;
				float xvalue, yvalue;
				foreach (SeriesErrorPoint sp in m_aPointsWithErrors)
				{
					xvalue = m_axisX.ValueToCoord(sp.X, false);
					yvalue = m_axisY.ValueToCoord(sp.Y, false);
					PointFloat dtemp = new PointFloat(xvalue, yvalue);
					PointFloats[i] = dtemp;
					i++;
				}
			}

			float storedcoord = 0;
			int pointcount = 0;
			bool incorrectpoint = false, leftcontinuation = false, rightcontinuation = false;
			bool datapoint_to_the_left = false, datapoint_to_the_right = false;
			bool left_hand_point_is_breakingpoint = false, right_hand_point_is_breakingpoint = false;
			bool left_hand_point_calc = false, right_hand_point_calc = false, left_recursion = false, right_recursion = false;
			bool recursionspointfound = false, notfoundbecauserecursionleft = false;

			int recursionsCount = 0;
			// The loop walks consecutive pairs, with previoususedpoint as the left end, which may
			// jump ahead after a run of equal X.
			PointFloat previoususedpoint = PointFloats[0];

			for (int i = 1; i < PointFloats.Length; i++)
			{
				leftcontinuation = false;
				notfoundbecauserecursionleft = false;
				// With data breaking on, leftcontinuation marks pairs that touch or straddle a
				// breaking value or a NaN, so they do not count as a crossing.
				if (m_dataBreaking.m_bEnabled)
				{
					double iBreakingValue = m_dataBreaking.m_dValue;
					double currentx;

					if (m_pointsType == PointsType.Points)
					{
						m_axisX.CoordToValue((int)x, out currentx, true, false);
						if (iBreakingValue == currentx && currentx == m_aPoints[i - 1].X)
						{
							leftcontinuation = true;
						}
						if (iBreakingValue == m_aPoints[i - 1].Y)
						{
							leftcontinuation = true;
						}
						datapoint_to_the_left = m_aPoints[i - 1].X < currentx && currentx < m_aPoints[i].X;
						datapoint_to_the_right = m_aPoints[i - 1].X > currentx && currentx > m_aPoints[i].X;
						left_hand_point_is_breakingpoint = ChartTools.IsNaN(m_aPoints[i - 1].X) || ChartTools.IsNaN(m_aPoints[i - 1].Y);
						right_hand_point_is_breakingpoint = ChartTools.IsNaN(m_aPoints[i].X) || ChartTools.IsNaN(m_aPoints[i].Y);
						left_hand_point_calc = m_aPoints[i - 1].X == iBreakingValue || m_aPoints[i - 1].Y == iBreakingValue;
						right_hand_point_calc = m_aPoints[i].X == iBreakingValue || m_aPoints[i].Y == iBreakingValue;
						left_recursion = m_aPoints[i - 1].X < iBreakingValue && iBreakingValue < m_aPoints[i].X;
						right_recursion = m_aPoints[i - 1].X > iBreakingValue && iBreakingValue > m_aPoints[i].X;

						// The pair is broken when x lies between its X values or an end is NaN,
						// and an end equals the breaking value or is NaN, or the breaking value
						// lies between them with the far end equal to it.
						if ((datapoint_to_the_left || datapoint_to_the_right || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint) && (left_hand_point_calc || right_hand_point_calc || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint || (left_recursion && right_hand_point_calc) || (right_recursion && left_hand_point_calc)))
							leftcontinuation = true;
					}
					else if (m_pointsType == PointsType.ErrorPoints)
					{
						m_axisX.CoordToValue((int)x, out currentx, true, false);
						if (iBreakingValue == currentx && currentx == m_aPointsWithErrors[i - 1].X)
						{
							leftcontinuation = true;
						}
						if (iBreakingValue == m_aPointsWithErrors[i - 1].Y)
						{
							leftcontinuation = true;
						}
						datapoint_to_the_left = m_aPointsWithErrors[i - 1].X < currentx && currentx < m_aPointsWithErrors[i].X;
						datapoint_to_the_right = m_aPointsWithErrors[i - 1].X > currentx && currentx > m_aPointsWithErrors[i].X;
						left_hand_point_is_breakingpoint = ChartTools.IsNaN(m_aPointsWithErrors[i - 1].X) || ChartTools.IsNaN(m_aPointsWithErrors[i - 1].Y);
						right_hand_point_is_breakingpoint = ChartTools.IsNaN(m_aPointsWithErrors[i].X) || ChartTools.IsNaN(m_aPointsWithErrors[i].Y);
						left_hand_point_calc = m_aPointsWithErrors[i - 1].X == iBreakingValue || m_aPointsWithErrors[i - 1].Y == iBreakingValue;
						right_hand_point_calc = m_aPointsWithErrors[i].X == iBreakingValue || m_aPointsWithErrors[i].Y == iBreakingValue;
						left_recursion = m_aPointsWithErrors[i - 1].X < iBreakingValue && iBreakingValue < m_aPointsWithErrors[i].X;
						right_recursion = m_aPointsWithErrors[i - 1].X > iBreakingValue && iBreakingValue > m_aPointsWithErrors[i].X;

						if ((datapoint_to_the_left || datapoint_to_the_right || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint) && (left_hand_point_calc || right_hand_point_calc || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint || (left_recursion && right_hand_point_calc) || (right_recursion && left_hand_point_calc)))
							leftcontinuation = true;
					}
				}

				// ldp and rdp hold X values of NaN-bounded pairs for the muddt checks below; they
				// stay 0 otherwise.
				double ldp = 0, rdp = 0, recursionpoint = 0;
				double currentorigy = 0;
				recursionspointfound = false;
				m_axisX.CoordToValue((int)x, out currentorigy, true, false);
				left_hand_point_is_breakingpoint = ChartTools.IsNaN((double)previoususedpoint.X);
				right_hand_point_is_breakingpoint = ChartTools.IsNaN((double)PointFloats[i].X);

				// Pixel NaN on one side only: the crossing is still accepted when the target value
				// lies between the valid end's value and the other end's, and muddt holds.
				if (left_hand_point_is_breakingpoint && !right_hand_point_is_breakingpoint)
				{
					if (m_pointsType == PointsType.Points)
						ldp = m_aPoints[i - 1].X;
					else if (m_pointsType == PointsType.ErrorPoints)
						ldp = m_aPointsWithErrors[i - 1].X;
					m_axisX.CoordToValue((int)PointFloats[i].X, out recursionpoint, true, false);
					bool b1 = ldp < currentorigy && currentorigy < recursionpoint && m_axisX.muddt() && !leftcontinuation;
					bool b2 = ldp > currentorigy && currentorigy > recursionpoint && m_axisX.muddt() && !leftcontinuation;
					if (b1 || b2)
						recursionspointfound = true;
				}
				if (right_hand_point_is_breakingpoint && !left_hand_point_is_breakingpoint)
				{
					if (m_pointsType == PointsType.Points)
						rdp = m_aPoints[i].X;
					else if (m_pointsType == PointsType.ErrorPoints)
						rdp = m_aPointsWithErrors[i].X;
					m_axisX.CoordToValue((int)previoususedpoint.X, out recursionpoint, true, false);
					bool b1 = rdp < currentorigy && currentorigy < recursionpoint && m_axisX.muddt() && !leftcontinuation;
					bool b2 = rdp > currentorigy && currentorigy > recursionpoint && m_axisX.muddt() && !leftcontinuation;
					if (b1 || b2)
						recursionspointfound = true;
				}

				// The main case: x strictly inside the pair's pixel X span, in either direction.
				bool sf = previoususedpoint.X < x && x < PointFloats[i].X && !leftcontinuation;
				rightcontinuation = previoususedpoint.X > x && x > PointFloats[i].X && !leftcontinuation;
				bool rightrecursion = ldp < currentorigy && currentorigy < rdp && m_axisX.muddt() && !leftcontinuation;
				bool leftrecursion = ldp > currentorigy && currentorigy > rdp && m_axisX.muddt() && !leftcontinuation;
				if ((sf || rightcontinuation || (left_hand_point_is_breakingpoint && right_hand_point_is_breakingpoint && rightrecursion) || (left_hand_point_is_breakingpoint && right_hand_point_is_breakingpoint && leftrecursion)) || recursionspointfound)
				{
					incorrectpoint = false;
					notfoundbecauserecursionleft = false;
					pointcount = 2;
					double distToPrev = Math.Abs(x - previoususedpoint.X);
					double distToNext = Math.Abs(x - PointFloats[i].X);
					// NearestX is the pixel X of the closer end. Example: ends at 100 and 120 with
					// x 105 picks 100.
					if (distToPrev < distToNext)
					{
						result.NearestX = previoususedpoint.X;
					}
					else {
						result.NearestX = PointFloats[i].X;
					}
					// CoordTop takes the smaller pixel Y and CoordBottom the larger. Example: Y 40
					// and 60 gives top 40 and bottom 60.
					if (previoususedpoint.Y < PointFloats[i].Y)
					{
						result.CoordBottom = PointFloats[i].Y;
						result.CoordTop = previoususedpoint.Y;
					}
					else
					{
						result.CoordBottom = previoususedpoint.Y;
						result.CoordTop = PointFloats[i].Y;
					}
					result.MinIndex = i - 1;
					result.PointCount = pointcount;
					result.SolveStatus = LineSeriesSolveStatus.OK;
					NormalsPointIndexes.Add(result);


				}
				// x lands exactly on the left point: a single point match, or the start of a
				// vertical run when the next point shares the same x.
				if (previoususedpoint.X == x && !leftcontinuation)
				{
					storedcoord = x;
					// Two or more consecutive points at the same pixel X form a vertical run
					// handled by the loop below.
					if (previoususedpoint.X == x && x == PointFloats[i].X)
						incorrectpoint = true;
					if (!incorrectpoint)
					{
						notfoundbecauserecursionleft = false;
						pointcount++;
						result.CoordBottom = previoususedpoint.Y;
						result.CoordTop = previoususedpoint.Y;
						result.MinIndex = i - 1;
						result.NearestX = storedcoord;
						result.PointCount = pointcount;
						result.SolveStatus = LineSeriesSolveStatus.OK;
						NormalsPointIndexes.Add(result);
					}
					else
					{

						// Run: CoordBottom is the first point's Y and CoordTop the last one's Y in
						// the run. Example: pixel X 50, 50, 50, 70 with x 50 gives PointCount 3
						// and MinIndex 0.
						if (incorrectpoint)
						{
							recursionsCount = 0;
							pointcount++;
							result.CoordBottom = previoususedpoint.Y;
							result.MinIndex = i - 1;
							result.NearestX = storedcoord;
							result.SolveStatus = LineSeriesSolveStatus.OK;

							int ps = i;
							// Walks forward while points share x, stopping at the array end.
							while (incorrectpoint)
							{
								if (ps == PointFloats.Length - 1)
								{
									incorrectpoint = false;
								}
								float x1 = PointFloats[ps].X;
								float y1 = PointFloats[ps].Y;
								if (x1 == x)
								{
									recursionsCount++;
									result.CoordTop = y1;
									pointcount++;
								}
								else
									incorrectpoint = false;
								ps++;
							}
							result.PointCount = pointcount;
							notfoundbecauserecursionleft = true;
							NormalsPointIndexes.Add(result);
						}
					}
				}
				// After a run the loop skips past its points so they are not reported again;
				// reaching the end returns at once.
				if (notfoundbecauserecursionleft)
				{
					if (i + recursionsCount < PointFloats.Length)
					{
						previoususedpoint.X = PointFloats[i + recursionsCount].X;
						previoususedpoint.Y = PointFloats[i + recursionsCount].Y;
						i += recursionsCount;
					}
					else
					{
						return NormalsPointIndexes;
					}
				}
				else
				{
					previoususedpoint.X = PointFloats[i].X;
					previoususedpoint.Y = PointFloats[i].Y;
				}
				// pointcount is per pair and restarts for the next one.
				pointcount = 0;
			}
			return NormalsPointIndexes;
		}

		/// <summary>
		/// Same crossing search as SolveYCoordsAtXCoord but in data values. YMin and YMax are value
		/// ranges, and NearestDataPointIndex is the chosen point.
		/// </summary>
		public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
		{

			IList<LineSeriesValueSolveResult> NormalsPointIndexes = new List<LineSeriesValueSolveResult>();
			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			// NaN, a missing chart or axes, or no points each return an empty list, with a chart
			// message when a chart is attached.
			if (ChartTools.IsNaN(x))
			{
				m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "Value of x cannot be an invalid value (such as NaN or Infinity).", "", false, null);
				return NormalsPointIndexes;
			}

			if (m_chart == null)
			{
				m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Cannot solve values when series chart reference is null.", "", false, null);
				return NormalsPointIndexes;
			}
			if (m_axisX == null || m_axisY == null)
			{
				m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Cannot solve values when value axes references are null", "", false, null);
				return NormalsPointIndexes;
			}
			if (m_iPointCount < 1)
			{
				m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "Series does not contain any points.", "", false, null);
				return NormalsPointIndexes;
			}

			// When x falls in a scale break from mudek that does not contain the data-breaking
			// value, nothing is returned unless the series is continuous over scale breaks.
			if (m_axisX.muddt())
			{
				ScaleBreak iBreak = m_axisX.mudek(x);

				bool bToggle = true;
				if (iBreak != null)
					bToggle = iBreak.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < iBreak.m_dEnd;
				if ((iBreak != null && bToggle == false) || ChartTools.IsNaN(x))
				{
					if (m_bContinuousOverScaleBreak == false)
						return NormalsPointIndexes;
				}
			}

			double currentorigx;
			// Pixel X of the target, used only to decide which segment end is nearer on screen.
			currentorigx = m_axisX.ValueToCoord(x, false);

			Double2[] PointFloats = null;
			int i;

			// Copies every slot of the active array into Double2 pairs for the scan.
			if (m_aPoints.Length != 0 && m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.Points)
			{
				PointFloats = new Double2[m_aPoints.Length];
				i = 0;
				foreach (SeriesPoint sp in m_aPoints)
				{
					Double2 dtemp = new Double2(sp.X, sp.Y);
					PointFloats[i] = dtemp;
					i++;
				}
			}
			else if (m_aPointsWithErrors.Length != 0 && m_pointsType == ElvaRo.WPF.ChartingMVVM.PointsType.ErrorPoints)
			{
				PointFloats = new Double2[m_aPointsWithErrors.Length];
				i = 0;
				foreach (SeriesErrorPoint sp in m_aPointsWithErrors)
				{
					Double2 dtemp = new Double2(sp.X, sp.Y);
					PointFloats[i] = dtemp;
					i++;
				}
			}

			double origx1 = 0, origx2 = 0, origy1 = 0, origy2 = 0;
			bool incorrectpoint = false, leftcontinuation = false, rightcontinuation = false;
			bool left_hand_point_calc = false, right_hand_point_calc = false, left_recursion = false, right_recursion = false;
			bool datapoint_to_the_left = false, datapoint_to_the_right = false, left_hand_point_is_breakingpoint = false, right_hand_point_is_breakingpoint = false;
			bool notfoundbecauserecursionleft = false;
			int recursionsCount = 0;
			Double2 previoususedpoint = PointFloats[0];

			for (i = 1; i < PointFloats.Length; i++)
			{
				leftcontinuation = false;
				notfoundbecauserecursionleft = false;

				// Ends of the current pair: the left end is the previously used point, which
				// differs from slot i - 1 after a skipped run.
				origx1 = previoususedpoint.X;
				origx2 = PointFloats[i].X;
				origy1 = previoususedpoint.Y;
				origy2 = PointFloats[i].Y;
				// Same breaking test as the pixel version, applied to the values directly.
				if (m_dataBreaking.m_bEnabled)
				{
					double iBreakingValue = m_dataBreaking.m_dValue;

					if (iBreakingValue == x && origx1 == x)
					{
						leftcontinuation = true;
					}
					if (origy1 == iBreakingValue)
					{
						leftcontinuation = true;
					}
					datapoint_to_the_left = origx1 < x && x < origx2;
					datapoint_to_the_right = origx1 > x && x > origx2;
					left_hand_point_is_breakingpoint = ChartTools.IsNaN(origx1) || ChartTools.IsNaN(origy1);
					right_hand_point_is_breakingpoint = ChartTools.IsNaN(origx2) || ChartTools.IsNaN(origy2);
					left_hand_point_calc = origx1 == iBreakingValue || origy1 == iBreakingValue;
					right_hand_point_calc = origx2 == iBreakingValue || origy2 == iBreakingValue;
					left_recursion = origx1 < iBreakingValue && iBreakingValue < origx2;
					right_recursion = origx1 > iBreakingValue && iBreakingValue > origx2;

					if ((datapoint_to_the_left || datapoint_to_the_right || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint) && (left_hand_point_calc || right_hand_point_calc || left_hand_point_is_breakingpoint || right_hand_point_is_breakingpoint || (left_recursion && right_hand_point_calc) || (right_recursion && left_hand_point_calc)))
						leftcontinuation = true;
				}
                // Strict crossing in either direction; YMin and YMax are the sorted Y of the two
                // ends.
                rightcontinuation = origx1 < x && x < origx2 && !leftcontinuation;
				bool b2 = origx1 > x && x > origx2 && !leftcontinuation;
				if ((rightcontinuation || b2))
				{
					incorrectpoint = false;
					notfoundbecauserecursionleft = false;
					origy1 = previoususedpoint.Y;
					origy2 = PointFloats[i].Y;
					if (origy1 < origy2)
					{
						result.YMin = origy1;
						result.YMax = origy2;
					}
					else
					{
						result.YMin = origy2;
						result.YMax = origy1;
					}
					// Nearness is judged in pixels. Example: ends at pixel 100 and 120 with the
					// target at 112 picks the second end, since 12 > 8.
					float orig1 = m_axisX.ValueToCoord(previoususedpoint.X, false);
					float orig2 = m_axisX.ValueToCoord(PointFloats[i].X, false);
					double no1 = Math.Abs(currentorigx - orig1);
					double no2 = Math.Abs(currentorigx - orig2);
					if (no1 < no2)
					{
						result.NearestX = origx1;
						result.NearestDataPointIndex = i - 1;
					}
					else {
						result.NearestX = origx2;
						result.NearestDataPointIndex = i;
					}
					result.SolveStatus = LineSeriesSolveStatus.OK;
					NormalsPointIndexes.Add(result);
				}
				// Exact X hit: single point, or a vertical run whose first Y goes to YMin and last
				// Y to YMax.
				if (origx1 == x && !leftcontinuation)
				{
					if (origx1 == x && x == origx2)
						incorrectpoint = true;
					if (!incorrectpoint)
					{
						notfoundbecauserecursionleft = false;
						origy1 = previoususedpoint.Y;
						result.YMin = origy1;
						result.YMax = origy1;
						result.NearestX = origx1;
						result.NearestDataPointIndex = i - 1;
						result.SolveStatus = LineSeriesSolveStatus.OK;
						NormalsPointIndexes.Add(result);
					}
					else
					{
						if (incorrectpoint)
						{
							double recursionpoint;
							recursionsCount = 0;
							origy1 = previoususedpoint.Y;
							result.YMin = origy1;
							result.NearestX = origx1;
							result.NearestDataPointIndex = i - 1;
							result.SolveStatus = LineSeriesSolveStatus.OK;

							int ps = i;

							// The run is collected as in the coordinate version, then skipped.
							while (incorrectpoint)
							{
								if (ps == PointFloats.Length - 1)
								{
									incorrectpoint = false;
								}
								double x1 = PointFloats[ps].X;
								recursionpoint = PointFloats[ps].Y;
								if (x1 == x)
								{
									recursionsCount++;
									result.YMax = recursionpoint;
								}
								else
									incorrectpoint = false;
								ps++;
							}
							NormalsPointIndexes.Add(result);
							notfoundbecauserecursionleft = true;
						}
					}
				}
				// Skipping moves past the run; a run ending at the last point ends the search.
				if (notfoundbecauserecursionleft)
				{
					if (i + recursionsCount < PointFloats.Length)
					{
						previoususedpoint.X = PointFloats[i + recursionsCount].X;
						previoususedpoint.Y = PointFloats[i + recursionsCount].Y;
						i += recursionsCount;
					}
					else
					{
						return NormalsPointIndexes;
					}
				}
				else
				{
					previoususedpoint.X = PointFloats[i].X;
					previoususedpoint.Y = PointFloats[i].Y;
				}
			}
			return NormalsPointIndexes;
		}
		#endregion

		#region Virtual methods

		/// <summary>
		/// Builds pixel polylines for one render pass. It returns null with fewer than 2 points,
		/// missing axes or chart, or a failed allocation; otherwise it returns one chunk per
		/// unbroken stretch, plus source indexes when bHasToExportData is set.
		/// </summary>
		internal override List<PointFloat[]> GetLineCoordinates(double xRangeMin, double xRangeMax, int width, int graphXRegionMin, int graphXRegionMax, int passIndex, double minY, int height, double xOffset, out int[] triggerInfo, bool bHasToExportData, out List<int[]> dataPoints, bool bOptimizePointLinesBetweenValueLimits = true)
		{
			triggerInfo = new int[0]; dataPoints = null;
			// Fewer than two points cannot form a segment.
			if (m_axisY == null || m_axisX == null || m_chart == null || m_iPointCount < 2)
				return null;
			float top;
			float baseHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out top, out baseHeight);

			double xLengthMult = 1;
			double yLengthMult = 1;
			bool areaXReversed = m_axisX.m_bReversed;
			bool areaYReversed = m_axisY.m_bReversed;
			double yMinRange = m_axisY.m_dMinimum;
			double yMaxRange = m_axisY.m_dMaximum;
			double horizontalMin = graphXRegionMin;
			double horizontalSpan = width - graphXRegionMax;
			if (areaXReversed)
				horizontalSpan--;
			double horizontalAreaWidth = width - graphXRegionMin - graphXRegionMax;
			double verticalAreaHeight = baseHeight - 1;
			bool mustUseManualScrolling = false;
			// Pixels per X unit across the plot. Example: width 500, margins 40 and 20 and range 0
			// to 100 give 439 / 100 = 4.39, so X 50 maps to 40 + 219.5 = 259.5.
			if ((xRangeMax - xRangeMin) != 0)
				xLengthMult = (width - 1 - graphXRegionMin - graphXRegionMax) / (xRangeMax - xRangeMin);
			// Pixels per Y unit from the segment height minus one; a zero range keeps the factor
			// at 1.
			if ((yMaxRange - yMinRange) != 0)
				yLengthMult = verticalAreaHeight / (yMaxRange - yMinRange);

			// Manual scroll modifiers: use the X axis viewport modifiers instead of regular scrolling
			if (passIndex == 0 && m_axisX.mudds(passIndex) && m_axisX.m_drawingSettings != null && m_axisX.m_activeAxisRange != null)
			{
				// With manual scrolling, mapping comes from the active axis range and page
				// settings, and all points are redrawn.
				mustUseManualScrolling = true;
				horizontalMin = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				horizontalSpan = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xLengthMult = m_axisX.m_drawingSettings.PageSettings0.XFactor;
				horizontalAreaWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				xRangeMin = m_axisX.m_activeAxisRange.Minimum;
				xRangeMax = m_axisX.m_activeAxisRange.Maximum;
			}
			// Log axes map LogClamp of the value between LogClamp of the range ends.
			bool areaYLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool areaXLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
			double logRangeMin = 0;
			double logRangeMax = 1;
			if (areaXLogarithmic == true)
			{
				logRangeMin = m_axisX.LogClamp(xRangeMin);
				logRangeMax = m_axisX.LogClamp(xRangeMax);
			}
			int pointCount = 0;
			int firstPointIndex = 0;
			// With limiting on, the whole ring is redrawn from the oldest point, so previous draw
			// data for this pass is released and the statistics restart.
			if (m_bPointCountLimitEnabled)
			{
				pointCount = m_iPointCount;
				firstPointIndex = m_iIndexOfFirstPointInArray;

				if (passIndex == 0)
					foreach (PagedDrawData drawInfo in m_ddLineList0)
						drawInfo.DisposeAndClear();
				else
					global::ElvaRo.RenderingEngine.DrawData.Dispose(m_ddLineList1);
				m_stat.XMax = double.MinValue;
				m_stat.XMin = double.MaxValue;
				m_stat.VisibleYMin = double.MaxValue;
				m_stat.VisibleYMax = double.MinValue;
			}
			else
			{
				// Without limiting only points from the pass's start index onward are converted;
				// that index was left at the last point drawn.
				if (passIndex == 0)
				{
					pointCount = m_iPointCount - m_iLineStartIndexMain;
					firstPointIndex = m_iLineStartIndexMain;
				}
				else
				{
					pointCount = m_iPointCount - m_iLineStartIndexOther;
					firstPointIndex = m_iLineStartIndexOther;
				}
			}

			if (mustUseManualScrolling)
			{
				firstPointIndex = 0;
				pointCount = m_iPointCount;
			}

			// Short increments step back one point so the new segment joins the one drawn before.
			// Example: start 9 with 11 points gives 2, so the start becomes 8 and the count 3.
			if (pointCount < 3)
			{
				firstPointIndex--;
				if (firstPointIndex < 0)
					firstPointIndex = 0;
				else
					pointCount++;
			}

			List<PointFloat[]> lineChunks = new List<PointFloat[]>(1);
			dataPoints = new List<int[]>(1);
			// With data breaking, each point after the first is written twice so the chunk becomes
			// a list of point pairs; the buffer is therefore twice the point count.
			bool mayDuplicateDataPoints = IsDataBreakingEnabled();
			PointFloat[] result = null;
			int[] pointLocations = null;
			try
			{
				if (mayDuplicateDataPoints)
				{
					// Example: 3 points fill p0, p1, p1, p2, p2, which trims to 4 entries:
					// segments p0-p1 and p1-p2.
					result = new PointFloat[pointCount * 2];
					if (bHasToExportData)
						pointLocations = new int[pointCount * 2];
				}
				else
				{
					result = new PointFloat[pointCount];
					if (bHasToExportData)
						pointLocations = new int[pointCount];
				}
			}
			catch (OutOfMemoryException)
			{
				GC.Collect();
				try
				{
					if (mayDuplicateDataPoints)
					{
						result = new PointFloat[pointCount * 2];
						if (bHasToExportData)
							pointLocations = new int[pointCount * 2];
					}
					else
					{
						result = new PointFloat[pointCount];
						if (bHasToExportData)
							pointLocations = new int[pointCount];
					}
				}
				catch (OutOfMemoryException ex)
				{
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
						m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
					return null;
				}
			}

			// Point x&y -> DIP x&y
			int orbitIndex = 0;
			int count = 0;
			double xValueActual = 0;
			double yValueActual = 0;
			float xOffsetF = (float)xOffset;
			double origx = 0;
			double origy = 0;

			// Capacity of the active array; slots beyond it keep the previous values.
			int pointCountInList = 0;
			if (m_pointsType == PointsType.Points)
				pointCountInList = m_aPoints.Length;
			else
				pointCountInList = m_aPointsWithErrors.Length;

			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				// Modulo m_iPointCount wraps the index around the ring when limiting is on.
				orbitIndex = (pointIndex + firstPointIndex) % m_iPointCount;
				m_iLinePreviousUpdateLastSampleIndex = orbitIndex;
				if (orbitIndex < pointCountInList)
				{ 
					if (m_pointsType == PointsType.Points)
					{
						xValueActual = m_aPoints[orbitIndex].X;
						yValueActual = m_aPoints[orbitIndex].Y;
					}
					else 
					{ 
						xValueActual = m_aPointsWithErrors[orbitIndex].X;
						yValueActual = m_aPointsWithErrors[orbitIndex].Y;
					}
				}

				// Break line
				if (mayDuplicateDataPoints)
				{
					// 2-stop breaking requires duplication of split datapoint.
					bool triggersBreakingValue = false;
					// The breaking test uses NaN when the breaking value is NaN, and exact
					// equality on X or Y otherwise.
					if (m_dataBreaking.m_bValueIsNaN) // NaN
					{
						if (ChartTools.IsNaN(xValueActual) || ChartTools.IsNaN(yValueActual)) triggersBreakingValue = true;
					}
					else
					{
						if (xValueActual == m_dataBreaking.m_dValue || yValueActual == m_dataBreaking.m_dValue) triggersBreakingValue = true;
					}
					if (triggersBreakingValue == true)
					{
						// A breaking point closes the current chunk if it has more than one entry;
						// an odd count drops the last duplicate so only whole pairs remain.
						if (1 < count)
						{
							if (count % 2 != 0)
							{
								Array.Resize<PointFloat>(ref result, count - 1);
								if (bHasToExportData)
									Array.Resize<int>(ref pointLocations, count - 1);
							}
							else
							{
								Array.Resize<PointFloat>(ref result, count);
								if (bHasToExportData)
									Array.Resize<int>(ref pointLocations, count);
							}
							lineChunks.Add(result);
							dataPoints.Add(pointLocations);
							try
							{
								result = new PointFloat[pointCount * 2];
								if (bHasToExportData)
									pointLocations = new int[pointCount * 2];
							}
							catch (OutOfMemoryException)
							{
								GC.Collect();
								try
								{
									result = new PointFloat[pointCount * 2];
									if (bHasToExportData)
										pointLocations = new int[pointCount * 2];
								}
								catch (OutOfMemoryException ex)
								{
									if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
										m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
									return null;
								}
							}
						}
						// A breaking point itself is never drawn; the next valid point starts a
						// new chunk.
						count = 0;
						continue;
					}
				}

				// Consecutive points with identical values are converted once; the first point is
				// always taken.
				if (pointIndex <= 0 || xValueActual != origx || yValueActual != origy)
				{
					// Store current operated x&y - for duplicate detection
					origx = xValueActual;
					origy = yValueActual;

					// single channel x coordinate
					float xOut;
					// Reversed X measures from horizontalSpan leftward instead of from
					// horizontalMin.
					if (areaXLogarithmic == true)
					{
						if (areaXReversed == true)
							xOut = (float)(horizontalSpan - (m_axisX.LogClamp(xValueActual) - logRangeMin) * (horizontalAreaWidth - 1) / (logRangeMax - logRangeMin));
						else
							xOut = (float)(horizontalMin + (m_axisX.LogClamp(xValueActual) - logRangeMin) * (horizontalAreaWidth - 1) / (logRangeMax - logRangeMin));
					}
					else
					{
						if (areaXReversed == true)
							xOut = (float)(horizontalSpan - (xValueActual - xRangeMin) * xLengthMult);
						else
							xOut = (float)(horizontalMin + (xValueActual - xRangeMin) * xLengthMult);
					}
					xOut += xOffsetF;

					// single channel y coordinate
					float yOut;
					if (areaYLogarithmic == true)
					{
						if (areaYReversed == true)
							yOut = top + (float)((m_axisY.LogClamp(yValueActual) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						else
							yOut = top + baseHeight - 1f - (float)((m_axisY.LogClamp(yValueActual) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
					}
					else
					{
						// Pixel Y grows downward. Example: top 10, height 201 and range 0 to 100
						// give a factor of 2, so Y 25 maps to 10 + 200 - 50 = 160; reversed, it
						// maps to 10 + 50 = 60.
						if (areaYReversed == true)
							yOut = top - (float)((yValueActual - yMinRange) * -yLengthMult);
						else
							yOut = top + baseHeight - 1f - (float)((yValueActual - yMinRange) * yLengthMult);
					}

					// Coordinate clip
					if (xOut < m_fPrintXMin)
						m_fPrintXMin = xOut;
					if (m_fPrintXMax < xOut)
						m_fPrintXMax = xOut;
					if (yOut < m_fPrintYMin)
						m_fPrintYMin = yOut;
					if (m_fPrintYMax < yOut)
						m_fPrintYMax = yOut;

					// The first point always starts a chunk; later ones are kept only if their
					// pixel position differs from the last stored one.
					if (count == 0)
					{
						result[count].X = xOut;
						result[count].Y = yOut;
						if (bHasToExportData)
							pointLocations[count] = orbitIndex;
						count++;
					}
					else if (0 < count)
					{
						if (xOut != result[count - 1].X || yOut != result[count - 1].Y)
						{
							result[count].X = xOut;
							result[count].Y = yOut;
							if (bHasToExportData)
								pointLocations[count] = orbitIndex;
							count++;
							// The duplicate makes this point the start of the next pair.
							if (mayDuplicateDataPoints && count < result.Length)
							{
								result[count].X = xOut;
								result[count].Y = yOut;
								if (bHasToExportData)
									pointLocations[count] = orbitIndex;
								count++;
							}
						}
					}

					//Min-max
					if (xValueActual < m_stat.XMin) m_stat.XMin = xValueActual;
					if (xValueActual > m_stat.XMax) m_stat.XMax = xValueActual;
					if (yValueActual < m_stat.VisibleYMin) m_stat.VisibleYMin = yValueActual;
					if (yValueActual > m_stat.VisibleYMax) m_stat.VisibleYMax = yValueActual;
				}
			}

			// Statistics are marked valid whenever the series has points, even if every point
			// broke the line.
			if (m_iPointCount > 0)
				m_stat.StatDataValid = true;
			else
				m_stat.StatDataValid = false;
			// Remembers the right edge of this update in value and pixel terms.
			m_dLinePreviousUpdateLastPointX = xRangeMax;

			if (areaXLogarithmic == true)
			{
				if (areaXReversed == true)
				{
					m_fLinePreviousUpdateCoordX = (float)(horizontalSpan - (m_axisX.LogClamp(xRangeMax) - logRangeMin) * (horizontalAreaWidth - 1) / (logRangeMax - logRangeMin));
				}
				else
				{
					m_fLinePreviousUpdateCoordX = (float)(horizontalMin + (m_axisX.LogClamp(xRangeMax) - logRangeMin) * (horizontalAreaWidth - 1) / (logRangeMax - logRangeMin));
				}
			}
			else
			{
				if (areaXReversed == true)
					m_fLinePreviousUpdateCoordX = (float)(horizontalSpan - (xRangeMax - xRangeMin) * xLengthMult);
				else
					m_fLinePreviousUpdateCoordX = (float)(horizontalMin + (xRangeMax - xRangeMin) * xLengthMult);
			}
			m_stat.VisiblePointCount += pointCount;
			m_stat.PointCount = m_iPointCount;
			// Without limiting, the next call starts at the last point so its first segment joins
			// this one.
			if (m_bPointCountLimitEnabled == false)
			{
				if (passIndex == 0)
				{
					m_iLineStartIndexMain = m_iPointCount - 1;
				}
				else
				{
					m_iLineStartIndexOther = m_iPointCount - 1;
				}
			}

			// Trim unnecessary array index's on excess points
			if (0 < count)
			{
				// Final trim to even length under breaking, or to the count otherwise.
				if (mayDuplicateDataPoints)
				{
					if (count % 2 != 0)
					{
						Array.Resize<PointFloat>(ref result, count - 1);
						if (bHasToExportData)
							Array.Resize<int>(ref pointLocations, count - 1);
					}
					else if (count != result.Length)
					{
						Array.Resize<PointFloat>(ref result, count);
						if (bHasToExportData)
							Array.Resize<int>(ref pointLocations, count);
					}
				}
				else if (count != result.Length)
				{
					Array.Resize<PointFloat>(ref result, count);
					if (bHasToExportData)
						Array.Resize<int>(ref pointLocations, count);
				}

				if (0 < result.Length)
				{
					lineChunks.Add(result);
				}

				// Index lists with a single entry are not exported.
				if (bHasToExportData && 1 < pointLocations.Length)
				{
					dataPoints.Add(pointLocations);
				}
			}
			return lineChunks;
		}

		/// <summary>
		/// Converts points to pixel positions for markers and, when per-point coloring is on,
		/// collects each point's ColorInt; it returns null when there is nothing to draw.
		/// </summary>
		internal override PointFloat[] GetPointCoordinates(double xRangeMin, double xRangeMax, int width, int graphXRegionMin, int graphXRegionMax, int passIndex, double minY, int height, double xOffset, out int[] pointColors)
		{
			pointColors = new int[0];
			if (m_axisY == null || m_axisX == null || m_chart == null || m_iPointCount == 0)
				return null;
			int[] colors = pointColors;

			// The whole conversion holds m_lockDataPoints so AddPoints cannot change the arrays
			// mid-pass.
			lock (m_lockDataPoints)
			{
				float top;
				float baseHeight;
				m_axisY.GetGraphSegmentTopAndHeight(out top, out baseHeight);

				double xLengthMult = 1;
				double yLengthMult = 1;
				double yMinRange = m_axisY.m_dMinimum;
				double yMaxRange = m_axisY.m_dMaximum;
				double horizontalMin = graphXRegionMin;
				double horizontalSpan = width - graphXRegionMax;
				double horizontalAreaWidth = (double)(width - graphXRegionMin) - graphXRegionMax;
				// Same X and Y scale factors as GetLineCoordinates.
				if ((xRangeMax - xRangeMin) != 0)
					xLengthMult = (width - 1 - graphXRegionMin - graphXRegionMax) / (xRangeMax - xRangeMin);
				if ((yMaxRange - yMinRange) != 0)
					yLengthMult = (baseHeight - 1f) / (yMaxRange - yMinRange);

				// - Manual scroll modifiers -
				bool bScrollModifiersActive = m_axisX.mudds(passIndex);
				// Manual scroll mapping applies here only on pass 0 and when muddg has entries.
				if (passIndex == 0 && m_axisX.muddg != null && 0 < m_axisX.muddg.Count && m_axisX.m_activeAxisRange != null && m_axisX.m_drawingSettings != null)
				{
					horizontalMin = m_axisX.m_activeAxisRange.DrawRectangle.Left;
					horizontalSpan = m_axisX.m_activeAxisRange.DrawRectangle.Right;
					xLengthMult = m_axisX.m_drawingSettings.PageSettings0.XFactor;
					horizontalAreaWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
					xRangeMin = m_axisX.m_activeAxisRange.Minimum;
					xRangeMax = m_axisX.m_activeAxisRange.Maximum;
				}
				bool areaXReversed = m_axisX.m_bReversed;
				bool areaYReversed = m_axisY.m_bReversed;
				// Colors are read only when per-point coloring is not Off; otherwise the color
				// array stays zero.
				bool bColorsEnabled = m_eColoringSource != PointColoringTarget.Off;

				int pointCount = 0;
				int chunkStartIndex = 0;
				// With limiting on the whole ring is converted from the oldest point, and old
				// point draw data for the pass is released.
				if (m_bPointCountLimitEnabled)
				{
					pointCount = m_iPointCount;
					chunkStartIndex = m_iIndexOfFirstPointInArray;

					if (passIndex == 0)
						ExtensionsClass.DisposeAllAndClear<PagedDrawData>(m_ddPointsList0);
					else
						global::ElvaRo.RenderingEngine.DrawData.Dispose(m_ddPointsList1);
					// Statistics are reset here only when the line is hidden, since line
					// conversion resets them otherwise.
					if (m_bLineVisible == false)
					{
						m_stat.XMax = double.MinValue;
						m_stat.XMin = double.MaxValue;
						m_stat.VisibleYMin = double.MaxValue;
						m_stat.VisibleYMax = double.MinValue;
					}
				}
				else
				{
					// Without limiting, conversion starts at the pass's point start index.
					if (passIndex == 0)
					{
						pointCount = m_iPointCount - m_iPointStartIndexMain;
						chunkStartIndex = m_iPointStartIndexMain;
					}
					else
					{
						pointCount = m_iPointCount - m_iPointStartIndexOther;
						chunkStartIndex = m_iPointStartIndexOther;
					}
				}

				// No points from the start index means nothing to draw.
				if (pointCount < 1)
					return null;

				PointFloat[] result = null;
				try
				{
					result = new PointFloat[pointCount];
					colors = new int[pointCount];
				}
				catch (OutOfMemoryException)
				{
					GC.Collect();
					try
					{
						result = new PointFloat[pointCount];
						colors = new int[pointCount];
					}
					catch (OutOfMemoryException ex)
					{
						if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
							m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
						return null;
					}
				}

				bool areaYLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
				bool areaXLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
				// Log range ends are computed even for linear axes, where they go unused.
				double logRangeMin = m_axisX.LogClamp(xRangeMin);
				double logRangeMax = m_axisX.LogClamp(xRangeMax);
				float horizontalMinF = (float)horizontalMin;
				float horizontalSpanF = (float)horizontalSpan;
				double verticalAreaHeight = baseHeight - 1d;

				// Without data breaking every point yields one output, so the points are converted
				// in parallel; each iteration writes only its own index of result and colors.
				if (!IsDataBreakingEnabled())
				{
					// No line breaking: convert all points in parallel
					Parallel.For(0, pointCount, ElvaRo.SM.DefaultParallelOptions, index =>
					{
						// Modulo m_iPointCount walks the ring from its start.
						int orbitIndex = (index + chunkStartIndex) % m_iPointCount;
						double xValue, yValue;
						if (m_pointsType == PointsType.Points)
						{
							xValue = m_aPoints[orbitIndex].X;
							yValue = m_aPoints[orbitIndex].Y;
							if (bColorsEnabled)
								colors[index] = ((IColorPointInt)m_aPoints[orbitIndex]).ColorInt;
						}
						else
						{
							xValue = m_aPointsWithErrors[orbitIndex].X;
							yValue = m_aPointsWithErrors[orbitIndex].Y;
							if (bColorsEnabled)
								colors[index] = ((IColorPointInt)m_aPointsWithErrors[orbitIndex]).ColorInt;
						}

						float xOut;
						if (areaXLogarithmic)
						{
							if (areaXReversed)
								xOut = (float)(horizontalSpanF - (m_axisX.LogClamp(xValue) - logRangeMin) * (horizontalAreaWidth - 1d) / (logRangeMax - logRangeMin));
							else
								xOut = (float)(horizontalMinF + (m_axisX.LogClamp(xValue) - logRangeMin) * (horizontalAreaWidth - 1d) / (logRangeMax - logRangeMin));
						}
						else if (areaXReversed)
							xOut = horizontalSpanF - (float)((xValue - xRangeMin) * xLengthMult);
						else
							xOut = horizontalMinF + (float)((xValue - xRangeMin) * xLengthMult);

						float yOut;
						if (areaYLogarithmic)
						{
							if (areaYReversed)
								yOut = top + (float)((m_axisY.LogClamp(yValue) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							else
								yOut = top + baseHeight - 1f - (float)((m_axisY.LogClamp(yValue) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
						else if (areaYReversed)
							yOut = top - (float)((yValue - yMinRange) * -yLengthMult);
						else
							yOut = top + baseHeight - 1f - (float)((yValue - yMinRange) * yLengthMult);

						// The output index equals the input index, so markers keep data order.
						result[index].X = xOut;
						result[index].Y = yOut;
						if (xValue < m_stat.XMin) m_stat.XMin = xValue;
						if (xValue > m_stat.XMax) m_stat.XMax = xValue;
						if (yValue < m_stat.VisibleYMin) m_stat.VisibleYMin = yValue;
						if (yValue > m_stat.VisibleYMax) m_stat.VisibleYMax = yValue;
					});
				}
				else
				{
					// With data breaking, breaking points are skipped and z compacts the rest to
					// the front.
					int z = 0;
					// Sequential loop, because z depends on how many points were skipped before.
					for (int index = 0; index < pointCount; index++)
					{
						int orbitIndex = (index + chunkStartIndex) % m_iPointCount;
						double xValueActual, yValueActual;
						if (m_pointsType == PointsType.Points)
						{
							xValueActual = m_aPoints[orbitIndex].X;
							yValueActual = m_aPoints[orbitIndex].Y;
							if (bColorsEnabled)
								colors[z] = ((IColorPointInt)m_aPoints[orbitIndex]).ColorInt;
						}
						else
						{
							xValueActual = m_aPointsWithErrors[orbitIndex].X;
							yValueActual = m_aPointsWithErrors[orbitIndex].Y;
							if (bColorsEnabled)
								colors[z] = ((IColorPointInt)m_aPointsWithErrors[orbitIndex]).ColorInt;
						}

						// Break line
						if (m_dataBreaking.m_bValueIsNaN) // NaN
						{
							if (ChartTools.IsNaN(xValueActual) || ChartTools.IsNaN(yValueActual)) continue;
						}
						else if (xValueActual == m_dataBreaking.m_dValue || yValueActual == m_dataBreaking.m_dValue)
							continue;

						// single channel x coordinate
						float xOut;
						if (areaXLogarithmic == true)
						{
							if (areaXReversed == true)
								xOut = (float)(horizontalSpanF - (m_axisX.LogClamp(xValueActual) - logRangeMin) * (horizontalAreaWidth - 1d) / (logRangeMax - logRangeMin));
							else
								xOut = (float)(horizontalMinF + (m_axisX.LogClamp(xValueActual) - logRangeMin) * (horizontalAreaWidth - 1d) / (logRangeMax - logRangeMin));
						}
						else
						{
							if (areaXReversed == true)
								xOut = horizontalSpanF - (float)((xValueActual - xRangeMin) * xLengthMult);
							else
								xOut = horizontalMinF + (float)((xValueActual - xRangeMin) * xLengthMult);
						}

						// single channel y coordinate
						float yOut;
						if (areaYLogarithmic == true)
						{
							if (areaYReversed == true)
								yOut = top + (float)((m_axisY.LogClamp(yValueActual) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							else
								yOut = top + baseHeight - 1f - (float)((m_axisY.LogClamp(yValueActual) - m_axisY.m_dLogMinimum) * verticalAreaHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
						else
						{
							if (areaYReversed == true)
								yOut = top - (float)((yValueActual - yMinRange) * -yLengthMult);
							else
								yOut = top + baseHeight - 1f - (float)((yValueActual - yMinRange) * yLengthMult);
						}

						// Only kept points advance z; colors were written at z just above.
						result[z].X = xOut;
						result[z++].Y = yOut;
						if (xValueActual < m_stat.XMin)
							m_stat.XMin = xValueActual;
						if (xValueActual > m_stat.XMax)
							m_stat.XMax = xValueActual;
						if (yValueActual < m_stat.VisibleYMin)
							m_stat.VisibleYMin = yValueActual;
						if (yValueActual > m_stat.VisibleYMax)
							m_stat.VisibleYMax = yValueActual;
					}

					// - Trim unnecessary array index's on excess points
					if (result.Length != z)
					{
						// Trims both arrays to the z kept entries so they stay the same length.
						Array.Resize<PointFloat>(ref result, z);
						Array.Resize<int>(ref colors, z);
					}
				}

				if (m_iPointCount > 0)
					m_stat.StatDataValid = true;
				else
					m_stat.StatDataValid = false;

				m_stat.VisiblePointCount += pointCount;
				m_stat.PointCount = m_iPointCount;
				// Start indexes return to 0, so the next call converts from the first point again
				// unless scroll modifiers are active.
				if (bScrollModifiersActive == false)
				{
					if (passIndex == 0)
					{
						m_iPointStartIndexMain = 0;
					}
					else
					{
						m_iPointStartIndexOther = 0;
					}
				}

				pointColors = colors;
				return result;
			}
		}

		/// <summary>
		/// Converts error points to pixels: X and Y become the mapped center, and each error field
		/// becomes a pixel length from that center. It returns null when axes, chart or points are
		/// missing.
		/// </summary>
		internal virtual SeriesErrorPoint[] CalculateErrorPointCoords(double xRangeMin, double xRangeMax, int width, int graphXRegionMin, int graphXRegionMax, int passIndex, double minY, int height)
		{
			if (m_axisY == null || m_axisX == null || m_chart == null)
				return null;
			if (m_iPointCount == 0)
				return null;
			#region Variable initializations -----------------------------------------------------------------------------------------------

			float top;
			float baseHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out top, out baseHeight);

			double xLengthMult = 1;
			double yLengthMult = 1;
			double yMinRange = m_axisY.m_dMinimum;
			double yMaxRange = m_axisY.m_dMaximum;
			double horizontalSpan = width - graphXRegionMax;
			double horizontalMin = graphXRegionMin;
			double horizontalAreaWidth = width - horizontalMin - graphXRegionMax;
			// Same scale factors as the other conversions, with the Y factor using height minus
			// one.
			if ((xRangeMax - xRangeMin) != 0)
				xLengthMult = (width - 1 - graphXRegionMin - graphXRegionMax) / (xRangeMax - xRangeMin);
			if ((yMaxRange - yMinRange) != 0)
				yLengthMult = (baseHeight - 1f) / (yMaxRange - yMinRange);

			// - Manual scroll modifiers -
			m_axisX.mudds(passIndex);
			if (passIndex == 0 && m_axisX.muddg != null && 0 < m_axisX.muddg.Count && m_axisX.m_activeAxisRange != null && m_axisX.m_drawingSettings != null)
			{
				horizontalMin = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				horizontalSpan = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xLengthMult = m_axisX.m_drawingSettings.PageSettings0.XFactor;
				horizontalAreaWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				xRangeMin = m_axisX.m_activeAxisRange.Minimum;
				xRangeMax = m_axisX.m_activeAxisRange.Maximum;
			}

			bool areaXReversed = m_axisX.m_bReversed;
			bool areaYReversed = m_axisY.m_bReversed;

			int pointCount = 0;
			int chunkStartIndex = 0;
			// With limiting on, the whole ring is converted and previous error draw data for the
			// pass is released.
			if (m_bPointCountLimitEnabled)
			{
				pointCount = m_iPointCount;
				chunkStartIndex = m_iIndexOfFirstPointInArray;

				if (passIndex == 0)
				{
					ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_errorDrawDataMain);
					ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_errorLineDataMain);
				}
				else
				{
					ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_errorDrawDataOther);
					ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_errorLineDataOther);
				}
				if (m_bLineVisible == false)
				{
					m_stat.XMax = double.MinValue;
					m_stat.XMin = double.MaxValue;
					m_stat.VisibleYMin = double.MaxValue;
					m_stat.VisibleYMax = double.MinValue;
				}
			}
			else
			{
				// Without limiting, only points after the last converted index are processed.
				if (passIndex == 0)
				{
					pointCount = m_iPointCount - m_iErrorStartIndexMain;
					chunkStartIndex = m_iErrorStartIndexMain;
				}
				else
				{
					pointCount = m_iPointCount - m_iErrorStartIndexOther;
					chunkStartIndex = m_iErrorStartIndexOther;
				}
			}

			#endregion

			#region Main algorithm ---------------------------------------------------------------------------------------------------------
			// One output per input; no breaking or compaction happens here.
			SeriesErrorPoint[] error = null;
			try
			{
				error = new SeriesErrorPoint[pointCount];
			}
			catch (OutOfMemoryException)
			{
				GC.Collect();
				try
				{
					error = new SeriesErrorPoint[pointCount];
				}
				catch (OutOfMemoryException ex)
				{
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
						m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory while trying to allocate memory for new data error points in FreeformPointLineSeries.", ex.StackTrace, false, ex);
					return null;
				}
			}
			int z = 0;
			int orbitingIndex = 0;

			double x1 = 0, y1 = 0;
			float left = 0, bottom = 0;
			bool areaYLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool areaXLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;

			// Pre-linearized values for calculating conversions in log mode
			double hMin = m_axisX.LogClamp(xRangeMin);
			// Log-space range ends computed once for all points.
			double hMax = m_axisX.LogClamp(xRangeMax);
			double graphSegMin = baseHeight - 1d;

			for (int i = 0; i < pointCount; i++)
			{
				// Modulo m_iPointCount walks the ring from chunkStartIndex.
				orbitingIndex = (i + chunkStartIndex) % m_iPointCount;
				x1 = m_aPointsWithErrors[orbitingIndex].X;
				// On log axes the extents are differences between mapped endpoints, because
				// lengths do not scale linearly there.
				if (areaXLogarithmic == true)
				{
					if (areaXReversed == true)
					{
						left = (float)(horizontalSpan - (m_axisX.LogClamp(x1) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin));
						error[z].ErrorXMinus = left - (float)(horizontalSpan - (m_axisX.LogClamp(x1 - m_aPointsWithErrors[i].ErrorXMinus) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin));
						error[z].ErrorXPlus = (float)(horizontalSpan - (m_axisX.LogClamp(x1 + m_aPointsWithErrors[i].ErrorXPlus) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin)) - left;
					}
					else
					{
						left = (float)(horizontalMin + (m_axisX.LogClamp(x1) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin));
						error[z].ErrorXMinus = left - (float)(horizontalMin + (m_axisX.LogClamp(x1 - m_aPointsWithErrors[i].ErrorXMinus) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin));
						error[z].ErrorXPlus = (float)(horizontalMin + (m_axisX.LogClamp(x1 + m_aPointsWithErrors[i].ErrorXPlus) - hMin) * (horizontalAreaWidth - 1) / (hMax - hMin)) - left;
					}
				}
				else if (areaXReversed == true)
				{
					// Reversed X uses a negated factor, so extents carry the opposite sign.
					left = (float)(horizontalSpan - (x1 - xRangeMin) * xLengthMult);
					error[z].ErrorXMinus = (float)(m_aPointsWithErrors[i].ErrorXMinus * -xLengthMult);
					error[z].ErrorXPlus = (float)(m_aPointsWithErrors[i].ErrorXPlus * -xLengthMult);

				}
				else
				{
					// Linear extents are the error times the scale factor. Example: factor 4.39
					// and ErrorXMinus 2 give 8.78 pixels.
					left = (float)(horizontalMin + (x1 - xRangeMin) * xLengthMult);
					error[z].ErrorXMinus = (float)(m_aPointsWithErrors[i].ErrorXMinus * xLengthMult);
					error[z].ErrorXPlus = (float)(m_aPointsWithErrors[i].ErrorXPlus * xLengthMult);
				}

				y1 = m_aPointsWithErrors[orbitingIndex].Y;
				// On log Y the minus and plus extents are pixel offsets of y minus and y plus the
				// error from the center.
				if (areaYLogarithmic == true)
				{
					if (areaYReversed == true)
					{
						bottom = top + (float)((m_axisY.LogClamp(y1) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						error[z].ErrorYMinus = top + (float)((m_axisY.LogClamp(y1 - m_aPointsWithErrors[orbitingIndex].ErrorYMinus) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)) - bottom;
						error[z].ErrorYPlus = bottom - (top + (float)((m_axisY.LogClamp(y1 + m_aPointsWithErrors[orbitingIndex].ErrorYPlus) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));

					}
					else
					{
						bottom = top + baseHeight - 1f - (float)((m_axisY.LogClamp(y1) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						error[z].ErrorYMinus = top + baseHeight - 1f - (float)((m_axisY.LogClamp(y1 - m_aPointsWithErrors[orbitingIndex].ErrorYMinus) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)) - bottom;
						error[z].ErrorYPlus = bottom - (top + baseHeight - 1f - (float)((m_axisY.LogClamp(y1 + m_aPointsWithErrors[orbitingIndex].ErrorYPlus) - m_axisY.m_dLogMinimum) * (graphSegMin) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));
					}
				}
				else if (areaYReversed == true)
				{
					// Reversed linear Y negates the factor; the center uses top plus the scaled
					// value.
					bottom = top - (float)((y1 - yMinRange) * -yLengthMult);
					error[z].ErrorYMinus = m_aPointsWithErrors[orbitingIndex].ErrorYMinus * -yLengthMult;
					error[z].ErrorYPlus = m_aPointsWithErrors[orbitingIndex].ErrorYPlus * -yLengthMult;

				}
				else
				{
					// Y extents scale by the Y factor. Example: factor 2 and ErrorYPlus 5 give 10
					// pixels.
					bottom = top + baseHeight - 1f - (float)((y1 - yMinRange) * yLengthMult);
					error[z].ErrorYMinus = m_aPointsWithErrors[orbitingIndex].ErrorYMinus * yLengthMult;
					error[z].ErrorYPlus = m_aPointsWithErrors[orbitingIndex].ErrorYPlus * yLengthMult;
				}


				error[z].X = left;
				error[z].Y = bottom;
				z++;

				if (x1 < m_stat.XMin) m_stat.XMin = x1;
				if (x1 > m_stat.XMax) m_stat.XMax = x1;
				if (y1 < m_stat.VisibleYMin) m_stat.VisibleYMin = y1;
				if (y1 > m_stat.VisibleYMax) m_stat.VisibleYMax = y1;
			}

			if (m_iPointCount > 0)
				m_stat.StatDataValid = true;
			else
				m_stat.StatDataValid = false;
			m_stat.VisiblePointCount += pointCount;
			m_stat.PointCount = m_iPointCount;

			// Moves the pass's start index to the current count, so a repeat call without new
			// points converts nothing.
			if (passIndex == 0)
			{
				m_iErrorStartIndexMain = m_iPointCount;
			}
			else
			{
				m_iErrorStartIndexOther = m_iPointCount;
			}

			#endregion

			return error;
		}

		/// <summary>
		/// The index is a storage slot of the active array, and the Tag travels with the values;
		/// out-of-range slots fall back to the base class.
		/// </summary>
		internal override PointDouble2D GetSeriesDataPointFromIndex(int param1)
		{
			if (m_pointsType == PointsType.Points)
			{
				if (m_aPoints != null && 0 <= param1 && param1 < m_aPoints.Length)
				{
					return new PointDouble2D(m_aPoints[param1].X, m_aPoints[param1].Y, m_aPoints[param1].Tag);
				}
			}
			else
			{
				if (m_aPointsWithErrors != null && 0 <= param1 && param1 < m_aPointsWithErrors.Length)
				{
					return new PointDouble2D(m_aPointsWithErrors[param1].X, m_aPointsWithErrors[param1].Y, m_aPointsWithErrors[param1].Tag);
				}
			}
			return base.GetSeriesDataPointFromIndex(param1);
		}

		/// <summary>
		/// Returns the pixel Y at which a cursor at xCoord meets the series, given a result from
		/// SolveYCoordsAtXCoord. xCoord may be snapped to the result's NearestX.
		/// </summary>
		internal override int CalculateYCoordinate(ref float xCoord, bool fRoundedCoord, LineSeriesCoordinateSolveResult iResult, DigitalLineSeriesCoordinateSolveResult iResultDigital, bool bCalledForDataCursor, double firstPtX, double ptLimRight, global::tasqq yArea = null)
		{
			// A supplied Y area overrides the X bounds passed in.
			if (yArea != null)
			{
				firstPtX = yArea.Minimum;
				ptLimRight = yArea.Maximum;
			}

			// Upper bound for reading the segment after the result.
			int pointCount = GetPointCount();
			int yCoordinate = 0;
			// Cursor use interpolates along the neighbouring segment; other callers take the
			// middle of the result's vertical span.
			if (bCalledForDataCursor)
			{
				float coordX1 = iResult.NearestX;
				float coordX2 = iResult.NearestX;
				float xSpan, ySpan, coordY1, coordY2;
				PointDouble2D sep1, sep2;
				int tolerance = 1;
				// Within 1 pixel of the nearest point, the cursor snaps to it. Example: CoordTop
				// 40 and CoordBottom 60 give Y 50.
				if (MathRoutines.RoundToInt(xCoord) - tolerance <= iResult.NearestX && MathRoutines.RoundToInt(xCoord) + tolerance >= iResult.NearestX)
				{
					xCoord = iResult.NearestX;
					yCoordinate = MathRoutines.RoundToInt((iResult.CoordTop + iResult.CoordBottom) / 2f);
				}
				else if ((iResult.NearestX < xCoord && m_axisX.m_bReversed == true) || (xCoord < iResult.NearestX && m_axisX.m_bReversed == false))
				{
					// Cursor before the nearest point on screen (taking axis reversal into
					// account): interpolate on the segment ending at MinIndex, or snap when
					// MinIndex is the first point.
					if (iResult.MinIndex - 1 < 0)
					{
						xCoord = iResult.NearestX;
						yCoordinate = MathRoutines.RoundToInt((iResult.CoordTop + iResult.CoordBottom) / 2f);
					}
					else
					{
						sep1 = GetSeriesDataPointFromIndex(iResult.MinIndex - 1);
						sep2 = GetSeriesDataPointFromIndex(iResult.MinIndex);
						muanw(sep1, sep2, m_bContinuousOverScaleBreak, out xSpan, out ySpan, out coordX1, out coordX2, out coordY1, out coordY2, yArea);
						// A span under one pixel would divide by nearly zero, so the middle of the
						// two Y values is used.
						if (-1f < xSpan && xSpan < 1f)
						{
							yCoordinate = (int)((coordY1 + coordY2) / 2f);
						}
						else
						{
							// Linear interpolation. Example: coordX1 100, coordY1 40, xSpan 20,
							// ySpan 20 and xCoord 105 give 40 + 5 / 20 * 20 = 45.
							yCoordinate = (int)(coordY1 + (xCoord - coordX1) / xSpan * ySpan);
							// When coordY1 lies outside the int range, the value is recomputed
							// from the second endpoint.
							if (coordY1 < int.MinValue || int.MaxValue < coordY1)
								yCoordinate = (int)(coordY2 - (coordX2 - xCoord) / xSpan * ySpan);
						}
					}
				}
				else
				{
					// Cursor after the nearest point: interpolate on the segment that starts at
					// the last point of the result.
					int i = iResult.MinIndex + iResult.PointCount - 1;
					if (i < pointCount - 1)
					{
						sep1 = GetSeriesDataPointFromIndex(i);
						sep2 = GetSeriesDataPointFromIndex(i + 1);
						muanw(sep1, sep2, m_bContinuousOverScaleBreak, out xSpan, out ySpan, out coordX1, out coordX2, out coordY1, out coordY2, yArea);
						if (-1f < xSpan && xSpan < 1f)
						{
							yCoordinate = (int)(coordY2 + (coordX2 - xCoord) / xSpan * ySpan);
						}
						else
						{
							yCoordinate = (int)(coordY1 + (xCoord - coordX1) / xSpan * ySpan);
						}
					}
					else
					{
						// No later segment exists, so the cursor snaps to the last point of the
						// result and uses its Y.
						xCoord = iResult.NearestX;
						PointDouble2D sep = GetSeriesDataPointFromIndex(iResult.MinIndex + iResult.PointCount - 1);
						yCoordinate = (int)m_axisY.ValueToCoordNonDPI(sep.m_Y);
					}
				}
			}
			else
			{
				// Middle of the result's vertical span, rounded.
				yCoordinate = MathRoutines.RoundToInt((iResult.CoordTop + iResult.CoordBottom) / 2f);
			}
			return yCoordinate;
		}

		/// <summary>
		/// Rebuilt from m_lineStyle; callers invoke it when the style changes.
		/// </summary>
		internal void UpdateLinePen() => m_linePen = ChartTools.CalcPolyLineStyleDrawDataInfo(m_lineStyle);

		// No regression or other point-derived cache in this series; the draw data is invalidated by the
		// property change that follows each call.
		internal void OnPointsChanged() { }
		
		/// <summary>
		/// Resets every per-pass start index so the next draw converts all points, releases error
		/// draw data, then the base class frees the rest.
		/// </summary>
		internal override void FreeDrawData(bool fFinal = false)
		{
			m_iLineStartIndexMain = 0; m_iLineStartIndexOther = 0;
			m_iErrorStartIndexMain = 0; m_iErrorStartIndexOther = 0;
			m_iPointStartIndexMain = 0; m_iPointStartIndexOther = 0;
			m_iReservedDrawIndex0 = 0; m_iReservedDrawIndex1 = 0;
			global::ElvaRo.RenderingEngine.DrawData.Dispose(m_errorDrawDataMain); global::ElvaRo.RenderingEngine.DrawData.Dispose(m_errorDrawDataOther); global::ElvaRo.RenderingEngine.DrawData.Dispose(m_errorLineDataMain); global::ElvaRo.RenderingEngine.DrawData.Dispose(m_errorLineDataOther);

			base.FreeDrawData(fFinal);
		}

		/// <summary>
		/// A missing file returns false. The file is read line by line through
		/// ChartTools.ReadCsvFile, and the result goes through the Points or PointsWithErrors
		/// property, so limiting and counts are applied by the usual callbacks.
		/// </summary>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			char csvCharSeparator;
			bool bSuccess = ChartTools.FileExists(file);
			if (bSuccess == false)
				return false;

			try
			{
				char delimiter;
				// Gets the field separator and decimal delimiter for the chosen separator setting.
				ChartTools.SeparatorCSV_GetValuesForSeries(separator, out csvCharSeparator, out delimiter);

				if (m_pointsType == PointsType.Points)
				{
					var points = new List<SeriesPoint>();
					if (ChartTools.ReadCsvFile(file, separator, lineArgs => {

						var values = lineArgs.Split(csvCharSeparator);
						// A point line is accepted only with the two fields SaveToCSV writes, X and
						// Y. A line that fails this check is rejected by the reader.
						if (values.Length != 2) return false;

						var point = new SeriesPoint();
						point.X = ParseCsvDouble(values[0]);
						point.Y = ParseCsvDouble(values[1]);
						points.Add(point);

						return true;
					}).Item1)
						Points = points.ToArray();
				}
				else
				{
					// Error-point lines must carry exactly six fields in the order SaveToCSV
					// writes them.
					var points = new List<SeriesErrorPoint>();
					if (ChartTools.ReadCsvFile(file, separator, lineArgs =>
					{
						var values = lineArgs.Split(csvCharSeparator);
						if (values.Length != 6) return false;

						SeriesErrorPoint point = new SeriesErrorPoint();
						point.X = ParseCsvDouble(values[0]);
						point.Y = ParseCsvDouble(values[1]);
						point.ErrorXMinus = ParseCsvDouble(values[2]);
						point.ErrorXPlus = ParseCsvDouble(values[3]);
						point.ErrorYMinus = ParseCsvDouble(values[4]);
						point.ErrorYPlus = ParseCsvDouble(values[5]);
						points.Add(point);
						return true;
					}).Item1)
						PointsWithErrors = points.ToArray();
				}
			}
			catch (Exception)
			{
				// Any exception during reading or parsing makes the call return false.
				bSuccess = false;
			}
			return bSuccess;
		}

		/// <summary>
		/// Deletes any existing file, writes a header, then writes points oldest first using the
		/// ring index modulo the array length.
		/// </summary>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			int sep_count = m_aPoints.Length;
			bool f = false;
			ChartTools.TryDelete(file);

			#region write
			using (StreamWriter file_writer = File.CreateText(file))
			{
				if (m_aPoints != null && m_pointsType == PointsType.Points)
				{
					SeriesPoint sep;

					char charSeparator, charDelimiter;
					ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charSeparator, out charDelimiter);

					// The header matches the two columns; field separators come from
					// SeparatorCSV_GetValuesForSeries.
					file_writer.WriteLine("X" + charSeparator + " Y");

					string line;
					for (int i = 0; i < m_iPointCount; i++)
					{
						// Modulo the array length walks the ring from the oldest slot. Example: 5
						// slots with the oldest at 3 writes slots 3, 4, 0, 1, 2.
						sep = m_aPoints[(m_iIndexOfFirstPointInArray + i) % sep_count];
						line = string.Format("{0}{1}{2}", ChartTools.DoubleValueToLineCSV(sep.X, charDelimiter), charSeparator, ChartTools.DoubleValueToLineCSV(sep.Y, charDelimiter));
						file_writer.WriteLine(line);
					}
				}
				else if (m_aPointsWithErrors != null && m_pointsType == PointsType.ErrorPoints)
				{
					SeriesErrorPoint sep;
					int errorPointCount = m_aPointsWithErrors.Length;

					char charSeparator, charDelimiter;
					ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charSeparator, out charDelimiter);

					// Column order here is the order LoadFromCSV reads back.
					file_writer.WriteLine("X" + charSeparator + " Y" + charSeparator + "XErrorMinus" + charSeparator + "XErrorPlus" + charSeparator + "YErrorMinus" + charSeparator + "YErrorPlus");

					string line;
					for (int i = 0; i < m_iPointCount; i++)
					{
						sep = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % errorPointCount];
						line = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", ChartTools.DoubleValueToLineCSV(sep.X, charDelimiter), charSeparator,
																 ChartTools.DoubleValueToLineCSV(sep.Y, charDelimiter), charSeparator,
																 ChartTools.DoubleValueToLineCSV(sep.ErrorXMinus, charDelimiter), charSeparator,
																 ChartTools.DoubleValueToLineCSV(sep.ErrorXPlus, charDelimiter), charSeparator,
																 ChartTools.DoubleValueToLineCSV(sep.ErrorYMinus, charDelimiter), charSeparator,
																 ChartTools.DoubleValueToLineCSV(sep.ErrorYPlus, charDelimiter));
						file_writer.WriteLine(line);
					}
				}
				// No catch surrounds the writing, so I/O errors propagate to the caller.
				f = true;
			}
			#endregion

			return f;
		}

		/// <summary>
		/// Lists marked NonSerialized come back null after deserialization; recreating them lets
		/// Clear and the draw methods use them at once.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_errorDrawDataMain = new List<global::ElvaRo.RenderingEngine.DrawData>();
			m_errorDrawDataOther = new List<global::ElvaRo.RenderingEngine.DrawData>();
			m_errorLineDataMain = new List<global::ElvaRo.RenderingEngine.DrawData>();
			m_errorLineDataOther = new List<global::ElvaRo.RenderingEngine.DrawData>();
		}

		/// <summary>
		/// Finds the Y range of points whose X lies in the inclusive range, optionally skipping
		/// zero Y. It scans the first m_iPointCount slots in storage order.
		/// </summary>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			double valueMin = double.MaxValue;
			double valueMax = double.MinValue;

			if (m_pointsType == PointsType.Points)
			{
				if (m_aPoints == null)
				{
					yMin = valueMin;
					yMax = valueMax;
					return false;
				}
				for (int i = 0; i < m_iPointCount; i++)
				{
					var x = m_aPoints[i].X;
					// Example: range 10 to 20 keeps X 10 and X 20 but drops X 20.5.
					if (!(xRangeMin <= x && x <= xRangeMax)) continue;

					var y = m_aPoints[i].Y;

					if (ignoreZeros == true && y == 0) continue;

					if (y > valueMax) valueMax = y;
					if (y < valueMin) valueMin = y;
				}
			}
			else if (m_pointsType == PointsType.ErrorPoints)
			{
				if (m_aPointsWithErrors == null)
				{
					yMin = valueMin;
					yMax = valueMax;
					return false;
				}
				for (int i = 0; i < m_iPointCount; i++)
				{
					var x = m_aPointsWithErrors[i].X;
					if (!(xRangeMin <= x && x <= xRangeMax)) continue;

					var y = m_aPointsWithErrors[i].Y;

					if (ignoreZeros == true && y == 0) continue;

					if (y > valueMax) valueMax = y;
					if (y < valueMin) valueMin = y;
				}
			}
			// If no point matched, the sentinels double.MaxValue and double.MinValue come back
			// with true; only a null array returns false.
			yMin = valueMin;
			yMax = valueMax;
			return true;
		}

		/// <summary>
		/// Same scan, but skips Y values exactly equal to dIgnoreValue; a NaN ignore value matches
		/// nothing, since NaN never compares equal.
		/// </summary>
		public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			double valueMin = double.MaxValue;
			double valueMax = double.MinValue;

			if (m_pointsType == PointsType.Points)
			{
				if (m_aPoints == null)
				{
					yMin = valueMin;
					yMax = valueMax;
					return false;
				}
				for (int i = 0; i < m_iPointCount; i++)
				{
					var x = m_aPoints[i].X;
					if (!(xRangeMin <= x && x <= xRangeMax)) continue;

					var y = m_aPoints[i].Y;

					if (y == dIgnoreValue) continue;

					if (y > valueMax) valueMax = y;
					if (y < valueMin) valueMin = y;
				}
			}
			else if (m_pointsType == PointsType.ErrorPoints)
			{
				if (m_aPointsWithErrors == null)
				{
					yMin = valueMin;
					yMax = valueMax;
					return false;
				}
				for (int i = 0; i < m_iPointCount; i++)
				{
					var x = m_aPointsWithErrors[i].X;
					if (!(xRangeMin <= x && x <= xRangeMax)) continue;

					var y = m_aPointsWithErrors[i].Y;

					if (y == dIgnoreValue) continue;

					if (y > valueMax) valueMax = y;
					if (y < valueMin) valueMin = y;
				}
			}
			yMin = valueMin;
			yMax = valueMax;
			return true;
		}

		/// <summary>
		/// Picks the point nearest to the pixel position (sX, sY) by pixel distance and returns it
		/// with its pixel coordinate, or NaN values when nothing qualifies.
		/// </summary>
		internal override PointDouble2D GetNearestDataPoint(int sX, int sY, out PointFloat coord)
		{
			PointFloat curPosInDip = new PointFloat(sX, sY);

			float minDist = float.MaxValue;
			PointFloat minDistResult = new PointFloat(float.NaN, float.NaN);
			PointDouble2D minDistClosestPoint = new PointDouble2D(double.NaN, double.NaN);

			PointFloat currentPxSeparated = default(PointFloat);

			double minY = m_axisY.m_dMinimum;
			double maxY = m_axisY.m_dMaximum;
			bool reversedX = m_axisX.m_bReversed;
			// Walks storage slots 0 to m_iPointCount - 1 through GetSeriesDataPointFromIndex.
			for (int pointIndex = 0; pointIndex < m_iPointCount; pointIndex++)
			{
				// - Data samples
				PointDouble2D sep = GetSeriesDataPointFromIndex(pointIndex);

				// When Y is limited to the stack segment, points outside the Y axis range are not
				// candidates.
				if (m_bLimitYToStackSegment && (sep.m_Y < minY || maxY < sep.m_Y))
					continue;

				// Convert data point values to DIP's
				currentPxSeparated.X = reversedX ? m_axisX.mtyav(sep.m_X, false, null) + 0.5f - 1 : m_axisX.mtyav(sep.m_X, false, null) + 0.5f;
				// Points whose X does not map to a pixel are skipped.
				if (float.IsNaN(currentPxSeparated.X)) continue;
				// Adding 0.5 and flooring rounds the pixel Y to the nearest whole pixel.
				currentPxSeparated.Y = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(sep.m_Y) + 0.5f);

				// Strictly smaller distance wins, so the first of equally near points is kept.
				float dist = MathRoutines.RelativeDistanceOfPoints(currentPxSeparated, curPosInDip);
				if (dist < minDist)
				{
					minDist = dist;
					minDistResult = currentPxSeparated;
					minDistClosestPoint = sep;
				}
			}
			coord = minDistResult;
			return minDistClosestPoint;
		}

		/// <summary>
		/// Data cursor search: returns the source point under the line nearest to coord, or NaN
		/// values when tracking is off, the series is hidden, or it is empty.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat coord, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor owner, out PointFloat pxPositionNearestShape, out float distance)
		{
			distance = float.MaxValue;
			if (!m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
			{
				pxPositionNearestShape = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// Snapping or a hidden line reduces the search to data points only.
			if (owner.m_bSnapToNearestDataPoint || m_bLineVisible == false)
				return GetNearestDataPoint((int)coord.X, (int)coord.Y, out pxPositionNearestShape);

			// The vertical segment under the cursor is needed to map values to pixels; without
			// one, NaN is returned.
			int horizontalSegment = m_axisX.muddq(coord.X);
			global::tasqq verticalSegment = m_axisX.mudej((int)coord.X, (int)coord.Y, horizontalSegment, false);
			if (verticalSegment == null)
			{
				pxPositionNearestShape = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			PointDouble2D firstStackValue = GetSeriesDataPointFromIndex(0);
			double x1 = firstStackValue.m_X;
			double y1 = firstStackValue.m_Y;

			#region Line evaluation --------------------------------------------------------------------------------------------------------

			// Find nearest Junction
			float minDist = float.MaxValue;
			PointFloat minDistResult = new PointFloat(float.NaN, float.NaN);
			PointDouble2D minDistClosestPoint = new PointDouble2D(double.NaN, double.NaN);

			double minY = m_axisY.m_dMinimum;
			double maxY = m_axisY.m_dMaximum;

			// - Series data breaking settings
			bool hasVisibleDataBreaking = m_dataBreaking != null && m_dataBreaking.m_bEnabled;
			// NaN breaking uses NaN tests, and any other breaking value uses exact equality.
			bool isDataBreakingArbitary = hasVisibleDataBreaking && m_dataBreaking.m_bValueIsNaN;
			double breakingValue = hasVisibleDataBreaking ? m_dataBreaking.m_dValue : 0; // If no visible data-breaking, unused value
			// Walks segments from point pairs (pointIndex - 1, pointIndex), carrying the left end
			// in x1 and y1.
			for (int pointIndex = 1; pointIndex < m_iPointCount; pointIndex++)
			{
				// - Data samples
				PointDouble2D sep = GetSeriesDataPointFromIndex(pointIndex);
				double x2 = sep.m_X;
				double y2 = sep.m_Y;
				// Segments lying wholly above or below the Y axis range are skipped when Y is
				// limited to the stack segment.
				if (m_bLimitYToStackSegment == true)
				{
					if(y1 < minY && y2 < minY || maxY < y1 && maxY < y2)
					{
						x1 = x2;
						y1 = y2;
						continue;
					}
				}
				// - Segment evaluation
				if (hasVisibleDataBreaking == true)
				{
					// At a NaN break only the valid end of the pair is tested, as a lone junction,
					// and the segment itself is skipped.
					if (isDataBreakingArbitary == true)
					{
						if (double.IsNaN(x1) || double.IsNaN(y1))
						{
							if (!double.IsNaN(x2) && !double.IsNaN(y2))
							{
								EvaluateJunction(x2, y2, coord, verticalSegment, ref minDist, ref minDistResult, ref minDistClosestPoint);
							}
							x1 = x2; y1 = y2;
							continue;
						}

						if (double.IsNaN(x2) || double.IsNaN(y2))
						{
							if (!double.IsNaN(x1) && !double.IsNaN(y1))
							{
								EvaluateJunction(x1, y1, coord, verticalSegment, ref minDist, ref minDistResult, ref minDistClosestPoint);
							}
							x1 = x2; y1 = y2;
							continue;
						}
					}
					else
					{
						// Same handling for a numeric breaking value: the valid end is tested as a
						// junction and the segment is skipped.
						if (x1 == breakingValue || y1 == breakingValue)
						{
							if (x2 != breakingValue && y2 != breakingValue)
							{
								EvaluateJunction(x2, y2, coord, verticalSegment, ref minDist, ref minDistResult, ref minDistClosestPoint);
							}
							x1 = x2; y1 = y2;
							continue;
						}
						if (x2 == breakingValue || y2 == breakingValue)
						{
							if (!double.IsNaN(x1) && !double.IsNaN(y1))
							{
								EvaluateJunction(x1, y1, coord, verticalSegment, ref minDist, ref minDistResult, ref minDistClosestPoint);
							}
							x1 = x2; y1 = y2;
							continue;
						}
					}
				}
					
				// Saved so the result can be reverted if muaoj does not find anything closer.
				float oldMinDist = minDist;

				// - Line evaluation
				// Solves nearest point on segment from x1,y1 to x2,y2 to the coordinate
				bool bOutOfBounds;
				// muaoj tests the segment from (x1,y1) to (x2,y2) against coord and may update the
				// three best-result values.
				muaoj(coord, ref minDist, ref minDistResult, ref minDistClosestPoint, x1, y1, x2, y2, verticalSegment, m_bLimitYToStackSegment, out bOutOfBounds, false);

				// - Junction evaluation
				if (minDist < oldMinDist)
				{
					if (minDistClosestPoint.m_X == x1 && minDistClosestPoint.m_Y == y1)
					{
						muanp = pointIndex - 1;
					}
					else
					{
						muanp = pointIndex - 1;
					}
				}
				else minDist = oldMinDist;

				// The right end becomes the left end of the next segment.
				x1 = x2;
				y1 = y2;
			}
			#endregion

			pxPositionNearestShape = minDistResult;
			return minDistClosestPoint;
		}
		#endregion

		/// <summary>
		/// Freezable requires this override; it supplies the new instance used when the series is
		/// cloned.
		/// </summary>
		protected override Freezable CreateInstanceCore() => new FreeformPointLineSeries();

		#region Junction: Points

		/// <summary>
		/// Tests a single data point as a candidate: maps it to pixels in the given vertical
		/// segment and takes it only if strictly closer than the best so far.
		/// </summary>
		private void EvaluateJunction(double x1, double y1, PointFloat coord, global::tasqq verticalSegment, ref float minDist, ref PointFloat minDistResult, ref PointDouble2D minDistClosestPoint)
		{
			float px = m_axisX.mtyav(x1, false, verticalSegment);
			float py = m_axisY.ValueToCoordNonDPI(y1);

			PointFloat junction = new PointFloat(px, py);
			float dist = MathRoutines.RelativeDistanceOfPoints(coord, junction);
			if (dist < minDist)
			{
				minDist = dist;
				minDistResult = junction;
				minDistClosestPoint.m_X = x1;
				minDistClosestPoint.m_Y = y1;
			}
		}
		#endregion

		#endregion
	}
}
