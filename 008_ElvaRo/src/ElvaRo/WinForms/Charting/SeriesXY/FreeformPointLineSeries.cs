/*
 * Stores the X/Y data of a point-line series, either as plain points or as points with error
 * tolerances, and converts it to pixel coordinates for the line, the point markers and the error
 * bars. m_pointsType picks the live array, and m_iPointCount counts its used entries. With the
 * count limit on, the array is a fixed-length ring whose oldest entry sits at
 * m_iIndexOfFirstPointInArray. Setters and AddPoints change the arrays under syncRoot and flag the
 * data as changed; the render passes then convert from per-pass start indices. Solver and cursor
 * methods map pixels or axis values back to points, and Clear and FreeDrawData reset that render
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting;
using LineRenderData = ElvaRo.RenderingEngine.DrawData;
using XAxisSegment = global::Lcal;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Freeform point-line series.
	/// </summary>
	[Serializable]
	[Description("Freeform point-line series.")]
	public class FreeformPointLineSeries : PointLineSeriesBase, IPerPointColoredSeries, IDataCursor<PointDouble2D>
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names. The four error-bar draw-data lists
		// start empty (the chart reads .Count and adds to them); naudp (m_ddErrorBarsY1) is read by LanneRen.PersistentLayers beside naudo.
		[NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudm = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsX0
		[NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudn = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsX1
		[NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudo = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsY0
		[NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudp = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsY1
		#region Public properties
		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SeriesPoint[] Points
		{
			// Returns the stored field itself, not a copy. For a limited ring its entries are in
			// storage order, may start anywhere, and the array may be longer than the used count,
			// so read it through OldestPointIndex and m_iPointCount to get time order.
			get { return m_aPoints; }
			// The given array becomes the store as it is, unless an enabled limit makes SetPoints
			// replace it with a trimmed copy, so later writes into the caller's array show up in
			// the series. The notification fires only after the data is in place.
			set { SetPoints(value); ExecPropertyChanged(this, this, 32u, ""); }
		}
		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		public PointsType PointsType
		{
			get { return m_pointsType; }
			// Setting the same type again does nothing. A change swaps m_iPointCount to the count
			// remembered for the other array and leaves both arrays intact.
			set { if (value != m_pointsType) { SetPointsType(value); ExecPropertyChanged(this, this, 32u, ""); } }
		}
		/// <summary>
		/// Series points with error tolerance indicators.
		/// </summary>
		[Description("Series points with error tolerance indicators.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SeriesErrorPoint[] PointsWithErrors
		{
			get { return m_aPointsWithErrors; }
			// Works like Points but for m_aPointsWithErrors: the caller's array is kept unless an
			// enabled limit trims it.
			set { SetPointsWithErrors(value); ExecPropertyChanged(this, this, 32u, ""); }
		}
		/// <summary>
		/// Error bars.
		/// </summary>
		[Description("Error bars.")]
		public ErrorBarSettings ErrorBars
		{
			get { return m_errorBarSettings; }
			// The previous settings object is disposed unless the same instance is set again.
			// Assigning null can lead to a fresh default instance; see SetErrorBarSettings.
			set { SetErrorBarSettings(value); ExecPropertyChanged(this, this, 32u, ""); }
		}
		/// <summary>
		/// Limit point count by dropping oldest points.
		/// </summary>
		[Description("Limit point count by dropping oldest points.")]
		public bool PointCountLimitEnabled
		{
			get { return m_bPointCountLimitEnabled; }
			// SetPointCountLimitEnabled re-lays out the array before it stores the flag, so the
			// notification already sees the new layout.
			set {SetPointCountLimitEnabled(value); ExecPropertyChanged(this, this, 32u, ""); }
		}
		/// <summary>
		/// Point count limit.
		/// </summary>
		[Description("Point count limit.")]
		public int PointCountLimit
		{
			get { return m_iPointCountLimit; }
			// Values below 1 become 1, which keeps every modulo by m_iPointCountLimit in the ring
			// code from dividing by zero; for example 0 and -5 both store 1.
			set { if(value<1) value=1; SetPointCountLimit(value); ExecPropertyChanged(this, this, 32u, ""); }
		}
		/// <summary>
		/// Index of oldest point in Points array.
		/// </summary>
		[Description("Index of oldest point in Points array.")]
		public int OldestPointIndex
		{
			// Stays 0 while the data has not wrapped. Once a limited ring wraps, the newest point
			// is at this index minus one, and time order continues from here modulo the array
			// length.
			get { return m_iIndexOfFirstPointInArray; }
		}
		public PointColoringTarget IndividualPointColoring
		{
			get { return m_eColoringSource; }
			// SetColoringSoure sets m_NeedsUpdate only when the value actually differs.
			// GetRenderData reads per-point colors whenever this is not the enum's default value.
			set {SetColoringSoure(value); ExecPropertyChanged(this, this, 0u, null); }
		}
		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get { return m_bEnableCursorTracking; }
			// Only stored here. The cursor tracking entry point ycqvk returns NaN results while
			// this is false.
			set { m_bEnableCursorTracking = value; ExecPropertyChanged(this, this, 0u, ""); }
		}

		/// <summary> Type of points. </summary>
		internal PointsType m_pointsType;
		/// <summary> Error bars. </summary>
		internal ErrorBarSettings m_errorBarSettings;
		/// <summary> Limit point count by dropping oldest points. </summary>
		internal bool m_bPointCountLimitEnabled;
		/// <summary> Position of the oldest point in m_aPoints array. </summary>
		internal int m_iIndexOfFirstPointInArray;
		internal const int ciPointInitialSize = 0;
		[NonSerialized]
		internal int m_iDrawIndex0;
		[NonSerialized]
		internal int m_iDrawIndex1;
		/// <summary>
		/// Without a limit, line passes 0 and 1 start converting at these indices. Each pass leaves
		/// its index at the last point, so the next call reconnects to the previously drawn end
		/// instead of redrawing every point.
		/// </summary>
		[NonSerialized]
		internal int m_iLineStartIndex0;
		[NonSerialized]
		internal int m_iLineStartIndex1;
		/// <summary>
		/// Start indices for the marker pass in GetRenderData. That method puts them back to 0
		/// after every non-segment pass.
		/// </summary>
		[NonSerialized]
		internal int m_iPointStartIndex0;
		[NonSerialized]
		internal int m_iPointStartIndex1;
		/// <summary>
		/// Start indices for the error-bar export. After each pass they jump to m_iPointCount, so
		/// the next pass converts only points appended since then.
		/// </summary>
		[NonSerialized]
		internal int m_iErrorStartIndex0;
		[NonSerialized]
		internal int m_iErrorStartIndex1;
		internal int m_iEBLastRangeSeekStartPointIndex0;
		[NonSerialized]
		internal int m_iVisibleRangeIndex;
		/// <summary>
		/// Selected per-point coloring target. The enum's default value means GetRenderData skips
		/// reading colors.
		/// </summary>
		internal PointColoringTarget m_eColoringSource;
		/// <summary>
		/// Pixel polylines from the most recent CreateContinuousSeriesRenderData call, one array
		/// per unbroken run. SolveYCoordsAtXCoord reads them and finds nothing while this is null.
		/// </summary>
		[NonSerialized]
		private List<ElvaRo.RenderingDefinitions.PointFloat[]> m_pointCoordinates;
		/// <summary>
		/// Source array indices for each run in m_pointCoordinates; null when the render call was
		/// not asked to store indices.
		/// </summary>
		[NonSerialized]
		private List<int[]> m_pointCoordinatesSourceIndices;
		/// <summary>
		/// Filled from the current line style by p_updateLineStyleCustomizationStatus.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo m_customLineStyle;
		/// <summary> Points data. </summary>
		internal SeriesPoint [] m_aPoints = new SeriesPoint [0];
		/// <summary> Points data. </summary>
		internal SeriesErrorPoint [] m_aPointsWithErrors = new SeriesErrorPoint [0];
		/// <summary> Point count limit. </summary>
		internal int m_iPointCountLimit = 100;
		/// <summary>
		/// Error-bar draw data per axis and pass. When the limit is on, the export hands the lists
		/// of its pass to DisposeAllAndClear. FreeDrawData passes all four to
		/// LineRenderData.Dispose. OnDeserialized recreates them because NonSerialized fields come
		/// back null.
		/// </summary>
		[NonSerialized]
		internal List<LineRenderData> m_errorBarsX0 = new List<LineRenderData>();
		[NonSerialized]
		internal List<LineRenderData> m_errorBarsX1 = new List<LineRenderData>();
		[NonSerialized]
		internal List<LineRenderData> m_errorBarsY0 = new List<LineRenderData>();
		[NonSerialized]
		internal List<LineRenderData> m_errorBarsY1 = new List<LineRenderData>();
		// Read and set by this class; the comments give the descriptive names.
		[NonSerialized] internal int m_iNormalPointCount; // m_iPointCountHolder
		/// <summary>
		/// Remembered counts of the plain and error arrays. SetPointsType copies one of them into
		/// m_iPointCount, and the setters and AddPoints keep them current.
		/// </summary>
		[NonSerialized] internal int m_iErrorPointCount; // m_iErrorPointCountHolder
		/// <summary>
		/// Both are zeroed whenever the data set is replaced or cleared; nothing else in this class
		/// writes them.
		/// </summary>
		[NonSerialized] internal int m_uiMinNewDataVersionChange; // m_iLineLastRangeSeekStartPointIndex0
		[NonSerialized] internal int m_uiDataVersionPrecBrConv; // m_iLineLastRangeSeekStartPointIndex1
		/// <summary>
		/// Zeroed by Clear; nothing else in this class writes them.
		/// </summary>
		[NonSerialized] internal int m_iLastDrawnPointIndex; // m_iPointsLastRangeSeekStartPointIndex0
		[NonSerialized] internal int m_iLastDrawnErrorPointIndex; // m_iPointsLastRangeSeekStartPointIndex1
		/// <summary>
		/// Reset at the start of CreateContinuousSeriesRenderData and set when a data break closes
		/// a run of at least two vertices.
		/// </summary>
		[NonSerialized] internal bool m_bHasDataBreaks; // a data break split the line
		/// <summary>
		/// Only ever set here, by SetColoringSoure OR-ing in whether the target changed, so setting
		/// an equal value never clears it.
		/// </summary>
		[NonSerialized] internal bool m_NeedsUpdate; // IndividualPointColoring changed
		#endregion

		#region Constructor
		// default series constructor
		public FreeformPointLineSeries() { this.Construct(); }

		/// <summary>
		/// Stores both axes and attaches to the owner before Construct, which then creates the
		/// error bar settings parented to this series.
		/// </summary>
		public FreeformPointLineSeries(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY owner, ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.WinForms.Charting.Axes.AxisY axisY) : base(owner)
		{
			this.m_axisY = axisY; this.m_axisX = axisX; this.ChangeParentChartNode(owner); this.Construct();
		}
		#endregion

		/// <summary>
		/// Removes this series from the owner's freeform series list only when disposal has
		/// completed and the parent is a ViewXY. AController is cast back to this type for the
		/// removal.
		/// </summary>
		internal override void ImplDispose(ChartNode AController)
		{
			ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY owner = this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
			if (this.m_bDisposeCompleted && owner != null && owner.m_listFreeformPointLineSeries != null) { owner.m_listFreeformPointLineSeries.Remove((FreeformPointLineSeries)AController); }
		}

		/// <summary>
		/// The owned error bar settings are disposed only on the managed path, but the reference is
		/// cleared on both paths before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_errorBarSettings != null) { this.m_errorBarSettings.Dispose(); }
			}
			this.m_errorBarSettings = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both constructors end here, so every instance gets an ErrorBarSettings after the base
		/// setup.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
			this.InstantiateErrorBarSettings();
		}
		private void InstantiateErrorBarSettings() { this.m_errorBarSettings = new ErrorBarSettings(this); }

		#region Set methods
		/// <summary>
		/// Null input counts as zero points. Example: limit 100 enabled, 250 points and
		/// OldestPointIndex 0. p_LimitPointCount keeps slots 150 to 249 in a new array of length
		/// 100, and the count ends at 100.
		/// </summary>
		private void SetPoints(SeriesPoint [] aData)
		{
			int iCountOfPoints = (aData == null) ? 0 : aData.Length;

			lock(this.syncRoot)
			{
				this.m_aPoints = aData;

				// Set to the full length first because p_LimitPointCount reads m_iPointCount to
				// find where the newest points are.
				this.m_iPointCount = iCountOfPoints;

				// Arrays no longer than the limit are kept as given, including shorter ones.
				if (this.m_bPointCountLimitEnabled && iCountOfPoints > this.m_iPointCountLimit)
				{
					p_LimitPointCount(true);
					iCountOfPoints = this.m_iPointCountLimit;
				}

				this.m_bPointsCreatedByDesignerRandomizer = false;
				m_uiMinNewDataVersionChange = 0;
				m_uiDataVersionPrecBrConv = 0;
				// Final count after trimming. It is also copied to m_iNormalPointCount so a later
				// switch back from error points restores it.
				this.m_iPointCount = iCountOfPoints;
				this.m_iNormalPointCount = iCountOfPoints;

				// Statistics computed from the old data no longer apply.
				this.m_stat.Reset();
			}
		}
		/// <summary>
		/// PointsType values other than these two leave m_iPointCount unchanged. The arrays
		/// themselves are never touched here.
		/// </summary>
		private void SetPointsType(PointsType eType)
		{
			this.m_pointsType = eType;
			if (eType == PointsType.ErrorPoints)
			{
				this.m_iPointCount = this.m_iErrorPointCount;
			}
			else if (eType == PointsType.Points)
			{
				this.m_iPointCount = this.m_iNormalPointCount;
			}
			this.m_stat.Reset();
		}
		/// <summary>
		/// Mirror of SetPoints for error points: null counts as zero, an enabled limit keeps the
		/// newest entries, and the final count goes to m_iErrorPointCount.
		/// </summary>
		private void SetPointsWithErrors(SeriesErrorPoint [] aData)
		{
			int iCountOfPoints = (aData == null) ? 0 : aData.Length;

			lock(this.syncRoot)
			{
				this.m_aPointsWithErrors = aData;
				this.m_iPointCount = iCountOfPoints;

				if (this.m_bPointCountLimitEnabled && iCountOfPoints > this.m_iPointCountLimit)
				{
					p_LimitPointCount(true);
					iCountOfPoints = this.m_iPointCountLimit;
				}

				m_uiMinNewDataVersionChange = 0;
				m_uiDataVersionPrecBrConv = 0;
				this.m_bPointsCreatedByDesignerRandomizer = false;
				this.m_iPointCount = iCountOfPoints;
				this.m_iErrorPointCount = iCountOfPoints;
				
				this.m_stat.Reset();
			}
		}
		/// <summary>
		/// Setting the same instance again keeps it alive. A different previous instance is
		/// disposed before it is replaced.
		/// </summary>
		private void SetErrorBarSettings(ErrorBarSettings settings)
		{
			if (this.m_errorBarSettings != null && !object.ReferenceEquals(this.m_errorBarSettings, settings)) { this.m_errorBarSettings.Dispose(); }
			this.m_errorBarSettings = settings;

			// A non-null value is reparented to this series. Null is replaced by a fresh instance
			// only when m_bReferenceValidOpenForUse is set; otherwise the field stays null.
			if (this.m_errorBarSettings != null) { this.m_errorBarSettings.ChangeParentChartNode(this); }
			else if (m_bReferenceValidOpenForUse) { InstantiateErrorBarSettings(); }
		}
		/// <summary>
		/// p_LimitPointCount runs while m_bPointCountLimitEnabled still holds the old value, and
		/// that value picks its branch. Enabling (true while the flag is false) copies the newest
		/// points into a limit-sized array. Disabling (false while the flag is true) unrolls the
		/// ring into a larger linear array.
		/// </summary>
		private void SetPointCountLimitEnabled(bool bEnable)
		{
			this.p_LimitPointCount(bEnable);
			this.m_bPointCountLimitEnabled = bEnable;
		}
		/// <summary>
		/// The limit is stored before the re-layout because p_LimitPointCount sizes the new array
		/// from it. For example, lowering 100 to 40 on a full ring keeps the newest 40 points. With
		/// the limit off, only the value changes.
		/// </summary>
		private void SetPointCountLimit(int iPointCountLimit)
		{
			this.m_iPointCountLimit = iPointCountLimit;

			if (this.m_bPointCountLimitEnabled) 
			{ 
				p_LimitPointCount(this.m_bPointCountLimitEnabled); 
			}
		}
        /// <summary>
        /// OR-ing keeps m_NeedsUpdate set once raised; setting the current value again adds
        /// nothing.
        /// </summary>
        private void SetColoringSoure(PointColoringTarget value)
        {
            m_NeedsUpdate |= (value != m_eColoringSource);
            m_eColoringSource = value;
        }

        /// <summary>
        /// Explicit interface view of the same coloring field.
        /// </summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
            get {return m_eColoringSource; }
        }
        #endregion

        /// <summary>
        /// Hook called after the plain point array is re-laid out; it has no body here.
        /// </summary>
        internal void p_CreatePriceBandDataPoints() { }

        /// <summary>
        /// Hook called after the error point array is re-laid out; it has no body here.
        /// </summary>
        internal void p_CreateErrorPriceBandDataPoints() { }

        // Called at the end of the AddPoints/limit paths. The WinForms series keeps its fields as the store, so there is no property to
        // sync and nothing to push.
        internal void p_OnPointDataChanged() { }

        /// <summary> Gets the last added point. </summary>
        /// <returns> Point. </returns>
        public SeriesPoint GetLastPoint()
        {
            // An empty series returns a default-constructed point.
            SeriesPoint sp = new SeriesPoint();
            if (this.m_iPointCount > 0)
            {
                // With the ring start at 0, the newest point is in the last used slot; for example
                // a count of 7 gives index 6.
                if (m_iIndexOfFirstPointInArray == 0)
                {
                    sp.X = m_aPoints[this.m_iPointCount - 1].X;
                    sp.Y = m_aPoints[this.m_iPointCount - 1].Y;
                }
                else
                {
                    // Once wrapped, the newest point sits just before the oldest. Example: limit 5
                    // and 7 points added one at a time leave OldestPointIndex at 2, with the
                    // newest point at index 1.
                    sp.X = m_aPoints[m_iIndexOfFirstPointInArray - 1].X;
                    sp.Y = m_aPoints[m_iIndexOfFirstPointInArray - 1].Y;
                }
            }
            return sp;
        }

        /// <summary>
        /// Returns false with both outputs 0 when there are no points. Slots 0 to m_iPointCount-1
        /// are scanned in storage order, which does not matter for min and max.
        /// </summary>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            if (m_iPointCount <= 0)
                return false;
            double fXMin = double.MaxValue;
            double fXMax = double.MinValue;
            double value;
            // Only plain points skip the data-break value; error points use every X. If every X
            // equals the break value, the outputs stay double.MaxValue and double.MinValue while
            // true is still returned.
            if (m_pointsType == PointsType.Points)
            {
                for (int i = 0; i < m_iPointCount; i++)
                {
                    value = m_aPoints[i].X;
                    if (!m_dataBreaking.m_bEnabled || value != m_dataBreaking.m_dValue)
                    {
                        if (value > fXMax)
                            fXMax = value;
                        if (value < fXMin)
                            fXMin = value;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_iPointCount; i++)
                {
                    value = m_aPointsWithErrors[i].X;
                    if (value > fXMax)
                        fXMax = value;
                    if (value < fXMin)
                        fXMin = value;
                }
            }
            xMin = fXMin;
            xMax = fXMax;
            return true;
        }


        /// <summary> Limits the point count array length to the specified number (iLimit param). 
        /// Does not break data array or invalidates data. </summary>
        /// <param name="bLimitPointCount"> If true, limit point count. If false, give m_aPoints array free space. </param>
        private void p_LimitPointCount(bool bLimitPointCount)
        {
            // lock uses Monitor, which is reentrant, so SetPoints and SetPointsWithErrors can call
            // in while already holding syncRoot. There are three cases: shrink a larger array to
            // the limit, grow a smaller one to the limit, or unroll the ring into a linear array
            // with spare room when the limit is being turned off.
            lock(this.syncRoot)
            {
                if (bLimitPointCount)
                {
                    // Array length, i.e. capacity rather than the used count, decides between
                    // shrinking and growing.
                    int iCountOfPoints = 0;
                    if (this.m_pointsType == PointsType.Points) { iCountOfPoints = this.m_aPoints.Length; }
                    else { iCountOfPoints = this.m_aPointsWithErrors.Length; }
				
                    // Shrink case: capacity exceeds the limit, so a new array of exactly the limit
                    // length is filled with the newest points in time order.
                    if (iCountOfPoints > this.m_iPointCountLimit)
                    {
                        SeriesPoint [] aNewPointArray = null;
                        SeriesErrorPoint [] aNewErrorPointArray = null;
                        try
                        {
						
                            // Allocation is tried, then tried once more after a forced garbage
                            // collection. A second failure is reported as a recoverable chart
                            // message, and the method returns with the arrays untouched.
                            if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_iPointCountLimit]; }
                            else { aNewErrorPointArray = new SeriesErrorPoint [this.m_iPointCountLimit]; }
                        }
                        catch(System.OutOfMemoryException)
                        {
                            System.GC.Collect();
                            try
                            {
                                if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_iPointCountLimit]; }
                                else {  aNewErrorPointArray = new SeriesErrorPoint [this.m_iPointCountLimit]; }
                            }
                            catch(System.OutOfMemoryException ex)
                            {
                                if (this.m_Chart != null)
                                {
                                    this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed", ex.StackTrace, false, ex);
                                }
                                return;
                            }
                        }

                        // Reached while the limit is being enabled, when the array is still
                        // linear. The last m_iPointCountLimit slots are taken; for example
                        // capacity 150 and limit 100 copy slots 50 to 149.
                        if (!this.m_bPointCountLimitEnabled) // if limit is set but not yet enabled
                        {
                            // use the newest points from the array
                            if (this.m_pointsType == PointsType.Points)
                            {
                                Array.Copy(this.m_aPoints, (iCountOfPoints - this.m_iPointCountLimit), aNewPointArray, 0, this.m_iPointCountLimit);
                            }
                            else { Array.Copy(this.m_aPointsWithErrors, (iCountOfPoints - this.m_iPointCountLimit), aNewErrorPointArray, 0, this.m_iPointCountLimit); }
                        }
                        else if (m_iIndexOfFirstPointInArray == 0 && m_iPointCount < iCountOfPoints)
                        {
                            // when array contains blank slots at the end
                            if (this.m_pointsType == PointsType.Points)
                            {
                                if (m_iPointCount > 0)
                                {
                                    if (m_iPointCount <= this.m_iPointCountLimit) 
                                        Array.Copy(this.m_aPoints, 0, aNewPointArray, 0, m_iPointCount);
                                    else
                                        Array.Copy(this.m_aPoints, m_iPointCount - this.m_iPointCountLimit, aNewPointArray, 0, this.m_iPointCountLimit);
                                }
                            }
                            else
                            {
                                if (m_iPointCount > 0)
                                {
                                    if (m_iPointCount <= this.m_iPointCountLimit)
                                        Array.Copy(this.m_aPointsWithErrors, 0, aNewErrorPointArray, 0, m_iPointCount);
                                    else
                                        Array.Copy(this.m_aPointsWithErrors, m_iPointCount - this.m_iPointCountLimit, aNewErrorPointArray, 0, this.m_iPointCountLimit);
                                }
                            }
                        }
                        else
                        {
                            // when array contains oldest points at the end

                            int iNewestPointSegmentLength = m_iIndexOfFirstPointInArray;
                            // Wrapped ring: slots 0 up to OldestPointIndex hold the newest points,
                            // and the tail up to m_iPointCount holds the oldest. The length taken
                            // from the front segment is capped at the limit.
                            int iOldestPointSegmentLength = 0;
                            if (iNewestPointSegmentLength >= this.m_iPointCountLimit) { iOldestPointSegmentLength = this.m_iPointCountLimit; }
                            else { iOldestPointSegmentLength = iNewestPointSegmentLength; }

                            // copy newest points

                            if (this.m_pointsType == PointsType.Points)
                            {
                                // The newest points go to the end of the new array. Example: an
                                // old ring of 10 with OldestPointIndex 4 and a new limit of 6 puts
                                // old slots 0 to 3 into new slots 2 to 5.
                                Array.Copy(this.m_aPoints, (m_iIndexOfFirstPointInArray - iOldestPointSegmentLength), aNewPointArray, (this.m_iPointCountLimit - iOldestPointSegmentLength), iOldestPointSegmentLength);
                            }
                            else
                            {
                                Array.Copy(this.m_aPointsWithErrors, (m_iIndexOfFirstPointInArray - iOldestPointSegmentLength), aNewErrorPointArray, (this.m_iPointCountLimit - iOldestPointSegmentLength), iOldestPointSegmentLength);
                            }

                            // copy oldest points
                            if (iOldestPointSegmentLength < this.m_iPointCountLimit)
                            {
                                // The remaining room is filled from the end of the used tail.
                                // Continuing the example, 2 slots come from old slots 8 and 9 into
                                // new slots 0 and 1, giving time order 8, 9, 0, 1, 2, 3.
                                int iNumberOfOldestPointsToCopy = this.m_iPointCountLimit - iOldestPointSegmentLength;
                                if (this.m_pointsType == PointsType.Points)
                                {
                                    Array.Copy(this.m_aPoints, (this.m_iPointCount - iNumberOfOldestPointsToCopy), aNewPointArray, 0, iNumberOfOldestPointsToCopy);
                                }
                                else
                                {
                                    Array.Copy(this.m_aPointsWithErrors, (this.m_iPointCount - iNumberOfOldestPointsToCopy), aNewErrorPointArray, 0, iNumberOfOldestPointsToCopy);
                                }
                            }
                        }

                        // The new array is linear, so the oldest point is at index 0.
                        this.m_iIndexOfFirstPointInArray = 0;

                        this.m_aPoints = aNewPointArray;
                        this.m_aPointsWithErrors = aNewErrorPointArray;
                        // The count becomes the new array length, then is clamped to the limit.
                        this.m_iPointCount = (aNewPointArray != null) ? aNewPointArray.Length : aNewErrorPointArray.Length;

                        this.m_iPointCount = System.Math.Min(this.m_iPointCount, this.m_iPointCountLimit);
                        return;
                    }

                    // Grow case: capacity is below the limit. When capacity equals the limit,
                    // nothing changes.
                    if (iCountOfPoints < this.m_iPointCountLimit)
                    {
                        // Unwrapped data keeps its slots, so Array.Resize extends the array in
                        // place with empty slots appended; for example capacity 30 grows to a
                        // limit of 50.
                        if (m_iIndexOfFirstPointInArray == 0 && m_iPointCount < iCountOfPoints)
                        {
                            // array contains blank slots at the end
                            if (this.m_pointsType == PointsType.Points)
                            {
                                Array.Resize(ref this.m_aPoints, this.m_iPointCountLimit);
                                p_CreatePriceBandDataPoints();
                            }
                            else
                            {
                                Array.Resize(ref this.m_aPointsWithErrors, this.m_iPointCountLimit);
                                p_CreateErrorPriceBandDataPoints();
                            }
                        }
                        else
                        {
                            // need to move the oldest points to the end of the m_aPoints array and create a new array

                            SeriesPoint [] aNewPointArray = null;
                            // Otherwise the ring is copied out in time order into a new array of
                            // limit length.
                            SeriesErrorPoint [] aNewErrorPointArray = null;
                            try
                            {
                                if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_iPointCountLimit]; }
                                else { aNewErrorPointArray = new SeriesErrorPoint [this.m_iPointCountLimit]; }
                            }
                            catch(System.OutOfMemoryException)
                            {
                                System.GC.Collect();
                                try
                                {
                                    if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_iPointCountLimit]; }
                                    else {  aNewErrorPointArray = new SeriesErrorPoint [this.m_iPointCountLimit]; }
                                }
                                catch(System.OutOfMemoryException ex)
                                {
                                    if (this.m_Chart != null)
                                    {
                                        this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed", ex.StackTrace, false, ex);
                                    }
                                    return;
                                }
                            }
						
                            // Slots from OldestPointIndex to the used end are the oldest. For
                            // example, 8 used with OldestPointIndex 3 copy slots 3 to 7 into new 0
                            // to 4, then slots 0 to 2 into new 5 to 7.
                            int iNumberOfOldestPoints = m_iPointCount - m_iIndexOfFirstPointInArray;
                            // copy the oldest points to the end
                            if (this.m_pointsType == PointsType.Points)
                            {
                                Array.Copy(this.m_aPoints, m_iIndexOfFirstPointInArray, aNewPointArray, 0, iNumberOfOldestPoints);
                                Array.Copy(this.m_aPoints, 0, aNewPointArray, iNumberOfOldestPoints, m_iPointCount - iNumberOfOldestPoints);
                                m_aPoints = aNewPointArray;
                                p_CreatePriceBandDataPoints();
                            }
                            else
                            {
                                Array.Copy(this.m_aPointsWithErrors, m_iIndexOfFirstPointInArray, aNewErrorPointArray, 0, iNumberOfOldestPoints);
                                Array.Copy(this.m_aPointsWithErrors, 0, aNewErrorPointArray, iNumberOfOldestPoints, m_iPointCount - iNumberOfOldestPoints);
                                m_aPointsWithErrors = aNewErrorPointArray;
                                p_CreateErrorPriceBandDataPoints();
                            }
                        }
					
                        // Both grow paths leave linear data, so the ring start returns to 0.
                        m_iIndexOfFirstPointInArray = 0;
                        this.p_OnPointDataChanged();
                        return;
                    }
                }
                else if (this.m_bPointCountLimitEnabled)
                {

                    // The limit is being turned off: the ring is unrolled into an array 1.5 times
                    // the current capacity (integer math, so 100 becomes 150), leaving room for
                    // plain appends. With the limit already off and false passed, nothing happens.
                    SeriesPoint [] aNewPointArray = null;
                    SeriesErrorPoint [] aNewErrorPointArray = null;

                    try
                    {
                        if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_aPoints.Length * 6/4]; }
                        else { aNewErrorPointArray = new SeriesErrorPoint [this.m_aPointsWithErrors.Length * 6/4]; }
                    }
                    catch(System.OutOfMemoryException)
                    {
                        System.GC.Collect();
                        try
                        {
                            if (this.m_pointsType == PointsType.Points) { aNewPointArray = new SeriesPoint [this.m_aPoints.Length * 6/4]; }
                            else { aNewErrorPointArray = new SeriesErrorPoint [this.m_aPointsWithErrors.Length * 6/4]; }
                        }
                        catch(System.OutOfMemoryException ex)
                        {
                            if (this.m_Chart != null)
                            {
                                this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed", ex.StackTrace, false, ex);
                            }
                            return;
                        }
                    }
				
                    // need to move the oldest points to the end of the m_aPoints array and create a new array
                    int iNumberOfOldestPoints = m_iPointCount - m_iIndexOfFirstPointInArray;
                    // copy the oldest points to the end
                    if (this.m_pointsType == PointsType.Points)
                    {
                        // Same unrolling as the grow case, with the oldest segment copied first.
                        Array.Copy(this.m_aPoints, m_iIndexOfFirstPointInArray, aNewPointArray, 0, iNumberOfOldestPoints);
                        Array.Copy(this.m_aPoints, 0, aNewPointArray, iNumberOfOldestPoints, m_iPointCount - iNumberOfOldestPoints);
                        m_aPoints = aNewPointArray;
                        p_CreatePriceBandDataPoints();
                    }
                    else
                    {
                        Array.Copy(this.m_aPointsWithErrors, m_iIndexOfFirstPointInArray, aNewErrorPointArray, 0, iNumberOfOldestPoints);
                        Array.Copy(this.m_aPointsWithErrors, 0, aNewErrorPointArray, iNumberOfOldestPoints, m_iPointCount - iNumberOfOldestPoints);
                        m_aPointsWithErrors = aNewErrorPointArray;
                        p_CreateErrorPriceBandDataPoints();
                    }
                    // Empty hook; see p_OnPointDataChanged.
                    this.p_OnPointDataChanged();
                }
            }
        }	

        #region Point data
        /// <summary>
        /// Only valid for plain points; otherwise a warning message is reported and the count is
        /// returned unchanged. Null or empty arrays add nothing. Pairs are taken up to the shorter
        /// array, so 5 X and 3 Y values add 3 points. The SeriesPoint overload then does the
        /// storing, limiting and notification.
        /// </summary>
        public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
        {
            if (this.m_pointsType != PointsType.Points)
            {
                if (this.m_Chart != null)
                {
                    this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Points don't contain errors.", "", false, null);
                }
                return this.m_iPointCount;
            }

            if (xValues == null || xValues.Length == 0 || yValues == null || yValues.Length == 0)
                return this.m_iPointCount;

            if (xValues == null || yValues == null)
                return this.m_iPointCount;

            int xvaluesCount = xValues.Length;
            int yvaluesCount = yValues.Length;
            // The shorter length wins, so no index runs past either input.
            int pointCount = xvaluesCount;
            if (yvaluesCount < xvaluesCount)
                pointCount = yvaluesCount;

            SeriesPoint [] sp = null;
            // Same allocate, collect and retry pattern; a second failure reports and returns the
            // unchanged count.
            try { sp = new SeriesPoint [pointCount]; }
            catch (System.OutOfMemoryException)
            {
                System.GC.Collect();
                try
                {
                    sp = new SeriesPoint [pointCount];
                }
                catch (System.OutOfMemoryException ex)
                {
                    if (this.m_Chart != null)
                    {
                        this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed.", ex.StackTrace, false, ex);
                    }
                    return this.m_iPointCount;
                }
            }

            for (int i = 0; i < pointCount; i++)
            {
                sp[i].X = xValues[i];
                sp[i].Y = yValues[i];
            }

            // The return value is the point count after adding.
            return AddPoints(sp, invalidateChart);
        }

        /// <summary>
        /// Error-point counterpart of the SeriesPoint overload. It requires PointsType.ErrorPoints
        /// and ignores null or empty input. Points are then written into the limited ring or
        /// appended with growth, and the used count is returned.
        /// </summary>
        public int AddPoints(SeriesErrorPoint [] points, bool invalidateChart)
        {
            if (this.m_pointsType != PointsType.ErrorPoints)
            {
                if (this.m_Chart != null)
                {
                    this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Points don't contain errors.", "", false, null);
                }
                return this.m_iPointCount;
            }

            if (points == null || points.Length == 0)
                return this.m_iPointCount;

            lock(this.syncRoot)
            {
                if (this.m_bPointCountLimitEnabled)
                {
                    int addCount = points.Length;
                    // At least a full limit's worth of new points: only the newest
                    // m_iPointCountLimit are kept, written from slot 0, and the ring start resets
                    // to 0. For example, limit 100 and 130 new points copy from input index 30.
                    if (this.m_iPointCountLimit <= addCount)
                    {
                        // if the amount of points to add is greater than the limit give the user the most recent points ignoring the left over points
                        int startIndex = addCount - this.m_iPointCountLimit;
                        Array.Copy(points, startIndex, this.m_aPointsWithErrors, 0, this.m_iPointCountLimit);
                        this.m_iPointCount = this.m_iPointCountLimit;
                        this.m_iIndexOfFirstPointInArray = 0;
                    }
                    else
                    {
                        int startIndex;
                        int numPointsThatFit = addCount;
                        bool bNeitherSegmentIsMaximal = true;

                        // Full ring: writing starts at the oldest slot and overwrites it, and one
                        // copy fits only up to the array end. Example: limit 10, OldestPointIndex
                        // 7 and 5 new points write 3 at slots 7 to 9 and move the start to 0. The
                        // other 2 land at slots 0 and 1, and the start becomes 2.
                        if (this.m_iPointCount == this.m_iPointCountLimit)
                        {	// array is full -> replace the oldest points
                            if ((this.m_iPointCountLimit - this.m_iIndexOfFirstPointInArray) < numPointsThatFit)
                            {
                                numPointsThatFit = this.m_iPointCountLimit - this.m_iIndexOfFirstPointInArray;
                                bNeitherSegmentIsMaximal = false;
                            }
                            startIndex = this.m_iIndexOfFirstPointInArray;
                            // The start advances past the overwritten slots, wrapping with the
                            // modulo.
                            this.m_iIndexOfFirstPointInArray = (this.m_iIndexOfFirstPointInArray + numPointsThatFit) % this.m_iPointCountLimit;
                        }
                        else
                        {	// array is not full -> fill empty points
                            // Not full: new points go after the used ones. Example: limit 10 with
                            // 8 used and 4 new puts 2 at slots 8 and 9 and 2 at slots 0 and 1. The
                            // start becomes 2 because those last two overwrote the two oldest.
                            int iNumEmptySlotsToTheEndOfArray = this.m_iPointCountLimit - this.m_iPointCount;
                            if (iNumEmptySlotsToTheEndOfArray < numPointsThatFit)
                            {
                                numPointsThatFit = iNumEmptySlotsToTheEndOfArray;
                                bNeitherSegmentIsMaximal = false;
                            }
                            startIndex = this.m_iPointCount;
                        }

                        // Makes sure the ring array exists and has the full limit length before
                        // copying into it.
                        if (this.m_aPointsWithErrors == null)
                        {
                            this.m_aPointsWithErrors = new SeriesErrorPoint [this.m_iPointCountLimit];
                        }

                        if (this.m_aPointsWithErrors.Length < this.m_iPointCountLimit)
                        {
                            Array.Resize(ref this.m_aPointsWithErrors, this.m_iPointCountLimit);
                        }

                        // copy maximum number of points to the end of the array
                        Array.Copy(points, 0, this.m_aPointsWithErrors, startIndex, numPointsThatFit);
                        // Clamp, because a ring never counts more than the limit.
                        this.m_iPointCount += numPointsThatFit;

                        if (this.m_iPointCount > this.m_iPointCountLimit)
                            this.m_iPointCount = this.m_iPointCountLimit;

                        // copy the rest of the points to the beginning
                        if (!bNeitherSegmentIsMaximal)
                        {
                            // Leftover points wrap to the front and push the oldest index forward
                            // by the same amount.
                            int iNumberOfBeginningPointsToFill = addCount - numPointsThatFit;
                            Array.Copy(points, numPointsThatFit, this.m_aPointsWithErrors, 0, iNumberOfBeginningPointsToFill);
                            this.m_iIndexOfFirstPointInArray = (this.m_iIndexOfFirstPointInArray + iNumberOfBeginningPointsToFill) % this.m_iPointCountLimit;
                        }
                    }
                }
                else
                {
                    // No limit: plain append, with an empty array standing in for null.
                    if (this.m_aPointsWithErrors == null)
                    {
                        this.m_aPointsWithErrors = new SeriesErrorPoint [0];
                    }
                    // Grows only when the new total passes capacity, to 1.5 times the total
                    // needed. For example, 100 used plus 20 new in a 100-slot array gives 180
                    // slots; the integer division rounds down.
                    if (this.m_iPointCount + points.Length > this.m_aPointsWithErrors.Length)
                    {
                        int iNewLength = (6 * (this.m_iPointCount + points.Length))/4;
                        SeriesErrorPoint [] aBiggerArray = null;
                        try
                        {
                            aBiggerArray = new SeriesErrorPoint [iNewLength];
                        }
                        catch(System.OutOfMemoryException)
                        {
                            System.GC.Collect();
                            try
                            {
                                aBiggerArray = new SeriesErrorPoint [iNewLength];
                            }
                            catch(System.OutOfMemoryException ex)
                            {
                                if (this.m_Chart != null)
                                {
                                    this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed.", ex.StackTrace, false, ex);
                                }
                                return this.m_iPointCount;
                            }
                        }

                        // Only the used entries are carried over.
                        Array.Copy(this.m_aPointsWithErrors, aBiggerArray, this.m_iPointCount);
                        this.m_aPointsWithErrors = aBiggerArray;
                    }
                    Array.Copy(points, 0, this.m_aPointsWithErrors, this.m_iPointCount, points.Length);
                    this.m_iPointCount += points.Length;

                    m_stat.PointCount = m_iPointCount;
                }
                // Remembered so that a later PointsType switch restores this count.
                m_iErrorPointCount = m_iPointCount;
            }

			
            // If the X axis is in sweeping mode and its scroll position is past its maximum, pass
            // 0's changed flag is cleared. Pass 1's flag is always set. Without a chart or X axis,
            // both are set.
            bool bReplaceOldestPoints = false;
            if (this.m_Chart != null && this.m_axisX != null)
            {
                bReplaceOldestPoints = (this.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                    this.m_axisX.m_dScrollPos > this.m_axisX.m_dMaximum);
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bReplaceOldestPoints;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            nauco = true;
            p_OnPointDataChanged();

            // invalidate
            if (invalidateChart)
            {
                // Notifies only on request, so several adds can be followed by a single refresh.
                this.ExecPropertyChanged(this, this, 0u, "");
            }

            // The returned count is the used count, capped at the limit when one applies.
            return this.m_iPointCount;
        }

        /// <summary>
        /// Stores plain points. It requires PointsType.Points and non-null input; an empty array is
        /// accepted and still flags the data as changed. With the limit on, points go into the ring
        /// as in the error overload; without it, the array grows by 1.5 times as needed.
        /// </summary>
        public int AddPoints(SeriesPoint [] points, bool invalidateChart)
        {
            if (this.m_pointsType != PointsType.Points)
            {
                if (this.m_Chart != null)
                {
                    this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Points contain errors.", "", false, null);
                }
                return this.m_iPointCount;
            }

            if (points == null)
                return this.m_iPointCount;

            lock(this.syncRoot)
            {
                if (this.m_bPointCountLimitEnabled)
                {	// point limit -the oldest points are replaced with the new ones. When adding new points starts from the beginning.
                    int addCount = points.Length;
                    // Keeps only the newest limit points, e.g. limit 100 and 130 new copy from
                    // index 30. This copy writes limit entries from slot 0, so it relies on
                    // m_aPoints already being at least the limit long, as the enable and Clear
                    // paths leave it.
                    if (this.m_iPointCountLimit <= addCount)
                    {
                        // if the amount of points to add is greater than the limit give the user the most recent points ignoring the left over points
                        int startIndex = addCount - this.m_iPointCountLimit;
                        Array.Copy(points, startIndex, this.m_aPoints, 0, this.m_iPointCountLimit);
                        this.m_iPointCount = this.m_iPointCountLimit;
                        this.m_iIndexOfFirstPointInArray = 0;
                    }
                    else
                    {
                        int startIndex;
                        int numPointsThatFit = addCount;
                        bool bNeitherSegmentIsMaximal = true;

                        // Full ring: overwrite from the oldest slot up to the array end; the rest
                        // wraps to the front further down.
                        if (this.m_iPointCount == this.m_iPointCountLimit)
                        {	// array is full -> replace the oldest points
                            if ((this.m_iPointCountLimit - this.m_iIndexOfFirstPointInArray) < numPointsThatFit)
                            {
                                numPointsThatFit = this.m_iPointCountLimit - this.m_iIndexOfFirstPointInArray;
                                bNeitherSegmentIsMaximal = false;
                            }
                            startIndex = this.m_iIndexOfFirstPointInArray;
                            this.m_iIndexOfFirstPointInArray = (this.m_iIndexOfFirstPointInArray + numPointsThatFit) % this.m_iPointCountLimit;
                        }
                        else
                        {	// array is not full -> fill empty points
                            // startIndex is m_iPointCount, so the room to the array end is the
                            // limit minus the count.
                            int iNumEmptySlotsToTheEndOfArray = this.m_iPointCountLimit - this.m_iPointCount;
                            if (iNumEmptySlotsToTheEndOfArray < numPointsThatFit)
                            {
                                numPointsThatFit = iNumEmptySlotsToTheEndOfArray;
                                bNeitherSegmentIsMaximal = false;
                            }
                            startIndex = this.m_iPointCount;
                        }

                        // Creates or extends the ring storage to the limit length before copying.
                        if (this.m_aPoints == null)
                        {
                            this.m_aPoints = new SeriesPoint [this.m_iPointCountLimit];
                        }

						if (this.m_aPoints.Length < this.m_iPointCountLimit)
						{
							Array.Resize(ref this.m_aPoints, this.m_iPointCountLimit);
						}

                        // copy maximum number of points to the end of the array
                        Array.Copy(points, 0, this.m_aPoints, startIndex, numPointsThatFit);
                        // The count grows by the points written in this copy, then is clamped to
                        // the limit.
                        this.m_iPointCount += numPointsThatFit;

                        if (this.m_iPointCount > this.m_iPointCountLimit) { this.m_iPointCount = this.m_iPointCountLimit; }

                        // copy the rest of the points to the beginning
                        if (!bNeitherSegmentIsMaximal)
                        {
                            int iNumberOfBeginningPointsToFill = addCount - numPointsThatFit;
                            // Wrapped leftovers overwrite the oldest slots at the front and
                            // advance OldestPointIndex.
                            Array.Copy(points, numPointsThatFit, this.m_aPoints, 0, iNumberOfBeginningPointsToFill);
                            this.m_iIndexOfFirstPointInArray = (this.m_iIndexOfFirstPointInArray + iNumberOfBeginningPointsToFill) % this.m_iPointCountLimit;
                        }
                    }
                }
                else
                {	// -plain vanilla style array expansion

                    // Grows to 1.5 times the total needed when capacity is short; for example 40
                    // used plus 10 new in a 40-slot array gives 75 slots.
                    if (this.m_iPointCount + points.Length > this.m_aPoints.Length)
                    {
                        int iNewLength = (6 * (this.m_iPointCount + points.Length))/4;
                        SeriesPoint [] aBiggerArray = null;
                        try
                        {
                            aBiggerArray = new SeriesPoint [iNewLength];
                        }
                        catch(System.OutOfMemoryException)
                        {
                            System.GC.Collect();
                            try
                            {
                                aBiggerArray = new SeriesPoint [iNewLength];
                            }
                            catch(System.OutOfMemoryException ex)
                            {
                                if (this.m_Chart != null)
                                {
                                    this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed.", ex.StackTrace, false, ex);
                                }
                                return this.m_iPointCount;
                            }
                        }

                        // Copies only the used part into the bigger array.
                        Array.Copy(this.m_aPoints, aBiggerArray, this.m_iPointCount);
                        this.m_aPoints = aBiggerArray;
                    }

                    Array.Copy(points, 0, this.m_aPoints, this.m_iPointCount, points.Length);
                    this.m_iPointCount += points.Length;

                    m_stat.PointCount = m_iPointCount;
                }
                // Remembered so that a later PointsType switch restores this count.
                m_iNormalPointCount = m_iPointCount;
            }

			// Same changed-flag rule as in the error overload: sweeping past the axis maximum
			// clears only pass 0's flag.
			bool bReplaceOldestPoints = false;
            if (this.m_Chart != null && this.m_axisX != null)
            {
                bReplaceOldestPoints = (this.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                    this.m_axisX.m_dScrollPos > this.m_axisX.m_dMaximum);
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bReplaceOldestPoints;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            nauco = true;

            // invalidate
            if (invalidateChart)
            {
                this.ExecPropertyChanged(this, this, 0u, "");
            }

            return this.m_iPointCount;
        }

        /// <summary> Invalidates data computation results and refreshes the chart. </summary>
        public override void InvalidateData() 
        {
            this.m_stat.Reset();
            this.m_stat.PointCount = m_iPointCount;
            this.m_stat.VisiblePointCount = m_iPointCount;

            int arrayLen = m_aPoints.Length;

            if (m_pointsType == PointsType.ErrorPoints)
            {
                arrayLen = m_aPointsWithErrors.Length;
            }

            // With no points, the stats stay reset and StatDataValid is not set here.
            if(m_iPointCount > 0)
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    SeriesPoint sp;
                    double minY = double.MaxValue;
                    double maxY = double.MinValue;
                    double minX = double.MaxValue;
                    double maxX = double.MinValue;
                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        sp = m_aPoints[(m_iIndexOfFirstPointInArray + i)%arrayLen];

                        if(sp.X > maxX)
                            maxX = sp.X;
                        if(sp.X < minX)
                            minX = sp.X;
                        if(sp.Y > maxY)
                            maxY = sp.Y;
                        if(sp.Y < minY)
                            minY = sp.Y;
                    }	

                    m_stat.XMin = minX;
                    m_stat.XMax = maxX;
                    m_stat.VisibleXMax = maxX;
                    m_stat.VisibleXMin = minX;
                    m_stat.VisibleYMax = maxY;
                    m_stat.VisibleYMin = minY;
                    m_stat.StatDataValid = true;
                }
                else
                {
                    SeriesErrorPoint sp; 
                    double minY = double.MaxValue;
                    double maxY = double.MinValue;
                    double minX = double.MaxValue;
                    double maxX = double.MinValue;
                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        sp = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i)%arrayLen];

                        if(sp.X > maxX)
                            maxX = sp.X;
                        if(sp.X < minX)
                            minX = sp.X;
                        if(sp.Y > maxY)
                            maxY = sp.Y;
                        if(sp.Y < minY)
                            minY = sp.Y;
                    }	

                    m_stat.XMin = minX;
                    m_stat.XMax = maxX;
                    m_stat.VisibleXMax = maxX;
                    m_stat.VisibleXMin = minX;
                    m_stat.VisibleYMax = maxY;
                    m_stat.VisibleYMin = minY;
                    m_stat.StatDataValid = true;
                }
            }
			base.InvalidateData();
        }

        /// <summary> Gets series points' x value array. </summary>
        /// <returns> X values. </returns>
        public double [] GetXValues()
        {
            // Copies slots 0 to m_iPointCount-1 of m_aPoints in storage order, so after a ring
            // wraps the result starts at slot 0, not at OldestPointIndex. Error points are not
            // read.
            lock(this.syncRoot)
            {
                double [] xValues = new double [this.m_iPointCount];
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    xValues[i] = this.m_aPoints[i].X;
                }
                return xValues;
            }
        }

        /// <summary> Gets series points' y value array. </summary>
        /// <returns> Y values. </returns>
        public double [] GetYValues()
        {
            // Same storage-order copy as GetXValues, for the Y values of m_aPoints.
            lock(this.syncRoot)
            {
                double [] yValues = new double [this.m_iPointCount];
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    yValues[i] = this.m_aPoints[i].Y;
                }
                return yValues;
            }
        }

        /// <summary> Sets the X value of an existing point. </summary>
        /// <param name="index">The index. Value of 0 to Number of points -1.</param>
        /// <param name="xValue">The new X value.</param>
        public void SetXValue(int index, double xValue)
        {
            // The index is a raw array slot, and values outside 0 to m_iPointCount-1 are ignored
            // silently. Only plain points change. Statistics and change notifications are not
            // touched here; InvalidateData recomputes the statistics.
            if (index < this.m_iPointCount && index >= 0)
            {
                lock(this.syncRoot)
                {
                    this.m_aPoints[index].X = xValue;
                }
            }
        }

        /// <summary> Sets the Y value of an existing point. </summary>
        /// <param name="index">The index. Value of 0 to Number of points -1.</param>
        /// <param name="yValue">The new Y value.</param>
        public void SetYValue(int index, double yValue)
        {
            // Same raw-slot rule as SetXValue, writing Y.
            if (index < this.m_iPointCount && index >= 0)
            {
                lock(this.syncRoot)
                {
                    this.m_aPoints[index].Y = yValue;
                }
            }
        }

        /// <summary> Removes all point from this series, </summary>
        public override void Clear()
        {
            // Base state is cleared first. With the limit on, a zeroed array of limit length
            // replaces the live one so ring writes can start at slot 0 directly; otherwise an
            // empty array is used. Only the array of the current type is replaced.
            base.Clear();

            lock(this.syncRoot)
            {
                if (this.m_bPointCountLimitEnabled) 
                { 
                    if(this.m_pointsType == PointsType.Points) { this.m_aPoints = new SeriesPoint[this.m_iPointCountLimit]; }
                    else { this.m_aPointsWithErrors = new SeriesErrorPoint[this.m_iPointCountLimit]; }
                    m_iIndexOfFirstPointInArray = 0; 
                }
                else
                {
                    if(this.m_pointsType == PointsType.Points) { this.m_aPoints = new SeriesPoint[0]; }
                    else { this.m_aPointsWithErrors = new SeriesErrorPoint[0]; }
                }
                this.m_iPointCount = 0;
            }

			// Start indices go back to 0 and the changed flags to true, so the next render
			// converts from the first point.
			m_aHasPointsChangedSinceLastDrawdataUpdate [0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate [1] = true;
            m_uiMinNewDataVersionChange = 0;
            m_uiDataVersionPrecBrConv = 0;
            m_iLastDrawnPointIndex = 0;
            m_iLastDrawnErrorPointIndex = 0;
            m_iLineStartIndex0 = 0;
            m_iLineStartIndex1 = 0;
            m_iPointStartIndex0 = 0;
            m_iPointStartIndex1 = 0;
            m_iErrorStartIndex0 = 0;
            m_iErrorStartIndex1 = 0;

			// Error-bar draw data and cached polylines are released there, before the lists below
			// are emptied.
			FreeDrawData(false);

            // nauiq and nauiu go through DisposeAllAndClear, while nauir and nauiv are only passed
            // to Clear.
            ExtensionsClass.DisposeAllAndClear<gtayy>(nauiq);
            nauir.Clear();
            ExtensionsClass.DisposeAllAndClear<gtayy>(nauiu);
            nauiv.Clear();
            if (m_errorBarsX0 != null) { m_errorBarsX0.Clear(); }
            if (m_errorBarsX1 != null) { m_errorBarsX1.Clear(); }
            if (m_errorBarsY0 != null) { m_errorBarsY0.Clear(); }
            if (m_errorBarsY1 != null) { m_errorBarsY1.Clear(); }
            // Inverted extremes, so the first new X value replaces both.
            m_stat.XMax = double.MinValue;
            m_stat.XMin = double.MaxValue;

            this.ExecPropertyChanged(this, this, 0u, "");
        }

        #endregion

        /// <summary> LINE series. Gets nearest data point for mouse coords. Closest X value in pixels and closes Y value in pixels to the point.</summary>	
        /// <param name="xCoordinate"> Mouse X coordinate in pixels.</param>
        /// <param name="yCoordinate"> Mouse Y coordinate in pixels.</param>
        /// <param name="nearestPointXValue"> returned X value of nearest point.</param>
        /// <param name="nearestPointYValue"> returned Y value of nearest point.</param>
        /// <param name="nearestIndex"> Index of nearest visible point.</param>
        public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // Uses device-independent mouse coordinates and picks points without interpolating
            // along the line.
            return this.p_solveNearestDataPointByCoord(xCoordinate, yCoordinate, out nearestPointXValue, out nearestPointYValue, out nearestIndex, true, false);
        }

        internal bool p_solveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, bool useDIP, bool interpolateOnLine)
        {
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            // Without both axes and a chart, the outputs stay at index -1 and values 0.
            if (this.m_axisX == null || this.m_axisY == null) { return false; }
            if (this.m_Chart == null) { return false; }

            // get mouse-coordinated in absolute values.
            double mouseXValue = 0;
            // Mouse pixels become axis values; a failed conversion on either axis returns false.
            bool bMouseXValueOK = this.m_axisX.CoordToValue(xCoordinate, out mouseXValue, false, useDIP);
            double mouseYValue = 0;
            bool bMouseYValueOK = this.m_axisY.CoordToValue(yCoordinate, out mouseYValue, useDIP);
            if ( (!bMouseXValueOK) || (!bMouseYValueOK) ) { return false; }

            // Interpolating mode calls the stack segment solver with limitToStackSegment false and
            // no proposed list, so it searches the line pieces under the mouse X. Otherwise the
            // base class picks the nearest point by value.
            if (interpolateOnLine)
            {
                return p_solveNearestPointLimitedToStackSegment(mouseXValue, mouseYValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_aPoints, this.m_aPointsWithErrors, !interpolateOnLine, null);
            }
            return FindNearestPointByValue(mouseXValue, mouseYValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_aPoints, this.m_aPointsWithErrors);
        }

        /// <summary> Gets nearest data point for correspondingvalue for axes. 
        /// That is : closest X value of point to value specified and closest Y value. </summary>
        /// <param name="xValue"> X value on X axes.</param>
        /// <param name="yValue"> Y value on Y axes.</param>
        /// <param name="nearestPointXValue"> Returned X value of nearest point.</param>
        /// <param name="nearestPointYValue"> Returned Y value of nearest point.</param>
        /// <param name="nearestIndex"> Index of nearest visible point.</param>
        public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // Value-space lookup done by the base FindNearestPointByValue on the current arrays.
            return FindNearestPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_aPoints, this.m_aPointsWithErrors);
        }

        /// <summary> Gets nearest point of the stack. That is the same segment as will potentially be the closest point. </summary>
        /// <param name="xValue"> X value on X axis. </param>
        /// <param name="yValue"> Y value on Y axis. </param>
        /// <param name="nearestPointXValue"> Returned X value of nearest point. </param>
        /// <param name="nearestPointYValue"> Returned Y value of nearest point. </param>
        /// <param name="nearestIndex"> Index or nearest visible point. </param>
        /// <param name="limitToStackSegment"> Whether the target point should be on the same stack segment. </param>
        /// <param name="proposedPoints"> Possible segment edges. </param>
        /// <returns> True, if point matching criteria was found. </returns>
        internal bool p_solveNearestPointLimitedToStackSegment(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, PointsType currentType, SeriesPoint [] aPoints, SeriesErrorPoint [] aErrorPoints, bool limitToStackSegment, System.Collections.Generic.List<PointInt> proposedPoints = null)
        {
            // Reads slots 0 to m_iPointCount-1 of the array chosen by currentType, in storage
            // order. Returns false without axes, a chart or its XY view.
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;
            int pointCount = this.m_iPointCount;

            if (this.m_axisX == null || this.m_axisY == null || this.m_Chart == null || m_Chart.m_viewXY == null) { return false; }

            // On two linear axes there are two modes; any other scale falls through to a plain
            // nearest-pixel search.
            if (this.m_axisX.m_scaleType == ScaleType.Linear && this.m_axisY.m_scaleType == ScaleType.Linear)
            {
                // Iterate through all segments and see which one is closest to the cursor point.
                double dist, y;
                double minDist = double.MaxValue;
                double minDistProposed = double.MaxValue; // alternate, to distance to the proposed point.
                // Segment mode, used when not limited or when edges are wanted. Every neighbouring
                // pair whose X span contains xValue is a candidate, and pairs with a NaN X or Y
                // are skipped.
                if (!limitToStackSegment || proposedPoints != null)
                {
                    for (int i = 0; i < pointCount-1; i++)
                    {
                        double fFirstPointX, fSecondPointX;

                        if (currentType == PointsType.Points)
                        {
                            fFirstPointX = aPoints[i].X;
                            fSecondPointX = aPoints[i + 1].X;
                        } else 
                        {
                            fFirstPointX = aErrorPoints[i].X;
                            fSecondPointX = aErrorPoints[i + 1].X;
                        }

                        if (ChartTools.IsNaN(fFirstPointX) || ChartTools.IsNaN(fSecondPointX))
                        {
                            continue;
                        }

                        if ((fFirstPointX <= xValue && xValue <= fSecondPointX) ||
                            (fSecondPointX <= xValue && xValue <= fFirstPointX))
                        {
                            double fFirstPointY;
                            double fSecondPointY;
                            if (currentType == PointsType.Points)
                            {
                                fFirstPointY= aPoints[i].Y;
                                fSecondPointY = aPoints[i + 1].Y;
                            } else 
                            {
                                fFirstPointY = aErrorPoints[i].Y;
                                fSecondPointY = aErrorPoints[i + 1].Y;
                            }

                            if (ChartTools.IsNaN(fFirstPointY) || ChartTools.IsNaN(fSecondPointY))
                            {
                                continue;
                            }

                            // Y on the segment at xValue, written as a slope division: (0,0) to
                            // (10,20) at x 4 gives 0 + 4 / (10/20) = 8. Only the vertical
                            // distance, squared, is compared.
                            double distNormal = 0;
                            y = fFirstPointY;
                            if (fSecondPointY != fFirstPointY)
                            {
                                y += (xValue - fFirstPointX) / ((fSecondPointX - fFirstPointX) / (fSecondPointY - fFirstPointY));
                                distNormal = yValue - y;
                            }
                            else
                            {
                                distNormal = yValue - fFirstPointY;
                            }
                            distNormal *= distNormal;
                            if (distNormal < minDist)
                            {
                                minDist = distNormal;
                                // The output is the interpolated position, not a stored point. It
                                // survives because this branch returns before the final copy
                                // further down.
                                nearestPointXValue = xValue;
                                nearestPointYValue = y;
                                // The index goes to the endpoint nearer in X; equal distances
                                // choose the second endpoint.
                                if ((fFirstPointX-xValue)*(fFirstPointX-xValue) < (fSecondPointX-xValue)*(fSecondPointX-xValue))
                                    nearestIndex = i;
                                else
                                    nearestIndex = i + 1;
                            }
                            // Proposed points are in pixels. Unlimited mode adds the interpolated
                            // position for every containing segment. Limited mode keeps only the
                            // endpoints with the smallest X distance: a strictly smaller distance
                            // clears the list and an equal one appends. When both endpoints are
                            // equally near, both are added unless they coincide.
                            if (proposedPoints != null)
                            { // add possible segment edges
                                if (!limitToStackSegment)
                                {
                                    proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(xValue, false, null), this.m_axisY.ValueToCoordNonDPI(y)));
                                } else
                                {
                                    double first = (fFirstPointX - xValue) * (fFirstPointX - xValue);
                                    double second = (fSecondPointX - xValue) * (fSecondPointX - xValue);
                                    if (first < second)
                                    {
                                        if (first <= minDistProposed)
                                        {
                                            if (first < minDistProposed)
                                            {
                                                proposedPoints.Clear();
                                                minDistProposed = first;
                                            }
                                            proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(fFirstPointX, false, null), this.m_axisY.ValueToCoordNonDPI(fFirstPointY)));
                                        }
                                    }
                                    else if (second < first)
                                    {
                                        if (second <= minDistProposed)
                                        {
                                            if (second < minDistProposed)
                                            {
                                                minDistProposed = second;
                                                proposedPoints.Clear();
                                            }
                                            proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(fSecondPointX, false, null), this.m_axisY.ValueToCoordNonDPI(fSecondPointY)));
                                        }
                                    }
                                    else if (first <= minDistProposed)
                                    {
                                        if (first < minDistProposed)
                                        {
                                            minDistProposed = first;
                                            proposedPoints.Clear();
                                        }
                                        
                                        if (fFirstPointX == fSecondPointX && fFirstPointY == fSecondPointY)
                                        { // on top of one another
                                            proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(fFirstPointX, false, null), this.m_axisY.ValueToCoordNonDPI(fFirstPointY)));
                                        } else 
                                        { //side by side
                                            proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(fFirstPointX, false, null), this.m_axisY.ValueToCoordNonDPI(fFirstPointY)));
                                            proposedPoints.Add(new PointInt(this.m_axisX.ValueToCoordF(fSecondPointX, false, null), this.m_axisY.ValueToCoordNonDPI(fSecondPointY)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // With no containing segment, nearestIndex stays -1 and the method ends up
                    // returning false.
                    if (0 <= nearestIndex)
                    { // found points with same x value
                        return true;
                    }
                }
                else
                { // closest known to be on the same segment

                    // Point mode: squared distance in pixel-scaled units. scaleX is the plot width
                    // between margins over the X range, so width 800 with margins 50 and 50 over 0
                    // to 100 gives 7 pixels per unit. scaleY uses the Y segment height.
                    double tmp;
                    double scaleX = (this.m_Chart.m_iChartWidth - this.m_Chart.m_viewXY.m_margins.Left - this.m_Chart.m_viewXY.m_margins.Right) / (this.m_axisX.m_dMaximum - this.m_axisX.m_dMinimum);
                    float segmentTop, segmentHeight;
                    this.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    double scaleY = segmentHeight / (this.m_axisY.m_dMaximum - this.m_axisY.m_dMinimum);
                    for (int i = 0; i < pointCount; i++)
                    {
                        if (currentType == PointsType.Points)
                        {
                            tmp = (aPoints[i].X - xValue) * scaleX;
                            y = (aPoints[i].Y - yValue) * scaleY;
                        }
                        else 
                        {
                            tmp = (aErrorPoints[i].X - xValue) * scaleX;
                            y = (aErrorPoints[i].Y - yValue) * scaleY;
                        }
                        dist = (tmp * tmp + y * y);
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
                // Non-linear axes: each point is converted to pixels by the axes, and the smallest
                // squared pixel distance wins; ties keep the earlier point.
                float coordValX = this.m_axisX.ValueToCoord(xValue,true);
                float coordValY = this.m_axisY.ValueToCoordNonDPI(yValue);
                float tmp, dist;
                float minDist = float.MaxValue;
                float coordCurrPointX = 0;
                float coordCurrPointY = 0;
                for(int i = 0; i < pointCount; i++)
                {
                    if (currentType == PointsType.Points)
                    {
                        coordCurrPointX = this.m_axisX.ValueToCoord(aPoints[i].X,true);
                        coordCurrPointY = this.m_axisY.ValueToCoordNonDPI(aPoints[i].Y);
                    }else 
                    {
                        coordCurrPointX = this.m_axisX.ValueToCoord(aErrorPoints[i].X,true);
                        coordCurrPointY = this.m_axisY.ValueToCoordNonDPI(aErrorPoints[i].Y);
                    }
                    tmp = (coordCurrPointX - coordValX);
                    dist = (coordCurrPointY - coordValY);
                    dist = tmp*tmp + dist*dist;
                    if(dist < minDist)
                    {
                        minDist = dist;
                        nearestIndex = i;
                    }
                }
            }
            // Results from point mode report the stored values of the chosen point.
            if (nearestIndex >= 0)
            {
                if (currentType == PointsType.Points)
                {
                    nearestPointXValue = aPoints[nearestIndex].X;
                    nearestPointYValue = aPoints[nearestIndex].Y;
                }
                else 
                {
                    nearestPointXValue = aErrorPoints[nearestIndex].X;
                    nearestPointYValue = aErrorPoints[nearestIndex].Y;
                }
                return true;
            }
            return false;
        }

        /// <summary>Solve Y coordinates of a line series at specified
        /// X coordinate.
        /// <para>This method can be used for tracking crossings of line series in streaming applications.</para></summary>
        /// <param name="x">X-coordinate where line series should be evaluated.</param>
        /// <param name="useDIP">If true, specified X coordinate is given in device-independent units.</param>
        public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
        {
            // Works only on the pixel polylines cached by the last
            // CreateContinuousSeriesRenderData call, so it returns an empty list before the first
            // render or after FreeDrawData.
            IList<LineSeriesCoordinateSolveResult> resultList = new List<LineSeriesCoordinateSolveResult>();

            // Device-independent input is converted to pixels first.
            if(useDIP)
                x = DpiHelper.DipToPx(x, true);

            // Returns an empty list when the X axis rendering check fails for this pixel and point
            // count.
            if (!this.CheckXAxisRenderingRequirements((int)x, this.m_iPointCount, this.m_dataBreaking, false))
            {
                return resultList;
            }

            if (this.m_pointCoordinates == null || this.m_pointCoordinates.Count < 1)
            {
                return resultList;
            }

            // Every run and every neighbouring pair whose X span includes x adds a result, so a
            // line that doubles back yields several crossings.
            for (int i = 0; i < this.m_pointCoordinates.Count; ++i)
            {
                ElvaRo.RenderingDefinitions.PointFloat[] pointSegments = this.m_pointCoordinates[i];
                int[] sourceIndices = null;

                if(this.m_pointCoordinatesSourceIndices != null && i < this.m_pointCoordinatesSourceIndices.Count)
                    sourceIndices = this.m_pointCoordinatesSourceIndices[i];

                if (pointSegments == null || pointSegments.Length == 0)
                    continue;

                int minIndex = -1;

                //Iterate through point pair list, comparing X coordinates.
                for (int j = 0; j < pointSegments.Length - 1; ++j)
                {
                    ElvaRo.RenderingDefinitions.PointFloat p1 = pointSegments[j];
                    ElvaRo.RenderingDefinitions.PointFloat p2 = pointSegments[j + 1];

                    float pMin = 0;
                    float pMax = 0;
                    bool reverse = false;

                    // Endpoints are ordered by X; reverse records that p2 is the left end.
                    if (p1.X < p2.X)
                    {
                        pMin = p1.X;
                        pMax = p2.X;
                    }
                    else
                    {
                        reverse = true;
                        pMin = p2.X;
                        pMax = p1.X;
                    }

                    //One match found and interpolated.
                    if (pMin <= x && x <= pMax)
                    {
                        float outCoord = 0;

                        // Interpolates from the left end: p1 (10,100) and p2 (20,60) at x 15 give
                        // 100 + 5 / (10 / -40) = 80. Equal Y values skip the division.
                        if(p1.Y != p2.Y)
                            outCoord = (reverse ? p2.Y : p1.Y) + (x - pMin)/ ((pMax - pMin) / (reverse ? p1.Y-p2.Y : p2.Y-p1.Y));
                        else
                            outCoord = p1.Y;

                        minIndex = j;

                        // Top and bottom hold the same single value. MinIndex is mapped to a data
                        // array index when source indices were stored; otherwise it is the vertex
                        // index within the run.
                        resultList.Add(new LineSeriesCoordinateSolveResult()
                        {
                            CoordTop = outCoord,
                            CoordBottom = outCoord,
                            MinIndex = sourceIndices != null ? sourceIndices[minIndex] : minIndex,
                            NearestX = x,
                            PointCount = 1,
                            SolveStatus = LineSeriesSolveStatus.OK
                        });
                    }
                }
            }

            return resultList;
        }


        /// <summary>Solve Y-values at given X value. The method supports solving multiple possible values at discontinuities,
        /// i.e. when straight Y value is not a single known number.</summary>
        public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
        {
            // Returns results in array order: runs of exact X matches become a Y range, and
            // straddling pairs give an interpolated value. When a precondition fails, a chart
            // message is reported and an empty list returned; without a chart there is no message.
            IList<LineSeriesValueSolveResult> rlist = new List<LineSeriesValueSolveResult>();

            if (null == this.m_Chart)
            {
                return rlist;
            }

            if (ChartTools.IsNaN(x))
            {
                this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "X given to SolveYValueAtXValue(x) is not a number.", "", false, null);
                return rlist;
            }

            if (null == this.m_axisX || null == this.m_axisY)
            {
                this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "X and Y Axes were not set for line series.", "", false, null);
                return rlist;
            }

            if (this.m_iPointCount < 1)
            {
                this.m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "Points have not been added.", "", false, null);
                return rlist;
            }

            // With scale breaks, an X inside a break counts as visible only when the data breaking
            // value lies strictly inside that break. Otherwise the list stays empty unless the
            // series is continuous over scale breaks.
            if (this.m_axisX.HasScales())
            {
                ScaleBreak sb = m_axisX.GetScaleBreakByAxisValue(x);
                bool visible = true;
                if (sb != null)
                {
                    visible = sb.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < sb.m_dEnd;
                }
                if ((sb != null && !visible) || ChartTools.IsNaN(x))
                {
                    if (!m_bContinuousOverScaleBreak) // only if not continuous, otherwise use current (x,y)
                        return rlist;
                }
            }

            // Pixel position of x, used to choose the nearer endpoint for interpolated results.
            double pixelx = this.m_axisX.ValueToCoord(x, false);

            if (((this.m_pointsType == PointsType.Points) ? this.m_aPoints.Length : this.m_aPointsWithErrors.Length) < 1)
            {
                return rlist;
            }

            int currentPointIndex = 0;

            // Walks in storage order. Example: points (0,0), (2,2), (2,5), (4,1) and x 2. Slot 0
            // gives nothing because 2 is not strictly between 0 and 2. Slots 1 and 2 form one
            // exact run reported as Y 2 to 5, and the walk continues at slot 3.
            while(currentPointIndex < this.m_iPointCount)
            {
                Double2 p1 = p_getPointAsDouble2(currentPointIndex);

                // Data-break points are passed over and never pair with a neighbour.
                if (p_isPointSkipped(p1))
                {
                    currentPointIndex++;
                }
                else if (p1.X == x)
                {
                    int lastExactPoint = currentPointIndex;

                    // Extends the run over following points with the same X, stopping at the first
                    // skipped or different one.
                    while (lastExactPoint + 1 < this.m_iPointCount)
                    {
                        Double2 p0 = p_getPointAsDouble2(lastExactPoint + 1);

                        if (p0.X == x && !p_isPointSkipped(p0))
                        {
                            lastExactPoint++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    this.p_createXInValuesInBoundaryValues(currentPointIndex, lastExactPoint, rlist, x);

                    currentPointIndex = lastExactPoint + 1;
                }
                else
                {
                    // A pair gives a result only when x lies strictly between their X values;
                    // exact hits are handled by the branch above.
                    if (currentPointIndex + 1 < this.m_iPointCount)
                    {
                        Double2 p2 = p_getPointAsDouble2(currentPointIndex + 1);

                        if (!p_isPointSkipped(p2) && p_valueIsInBetween(x, p1.X, p2.X))
                        {
                            this.p_createYValueInBetweenInterpolatedValue(
                                currentPointIndex, currentPointIndex+1, rlist, x, pixelx);
                        }
                    }

                    currentPointIndex ++;
                }
            }

            return rlist;
        }

        /// <summary>
        /// Raw slot lookup in the array chosen by m_pointsType, with no ring offset applied.
        /// </summary>
        private Double2 p_getPointAsDouble2(int index)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                SeriesPoint tmp = m_aPoints[index];
                return new ElvaRo.RenderingDefinitions.Double2(tmp.X, tmp.Y);
            }
            SeriesErrorPoint tmpError = m_aPointsWithErrors[index];
            return new ElvaRo.RenderingDefinitions.Double2(tmpError.X, tmpError.Y);
        }

        /// <summary>
        /// Always false while breaking is off. When it is on, a point is skipped if either
        /// coordinate is NaN, whatever the break mode, or if its X or Y equals the break value.
        /// </summary>
        private bool p_isPointSkipped(Double2 point)
        {
            if (null == this.m_dataBreaking || !this.m_dataBreaking.m_bEnabled)
            {
                return false;
            }

            if (ChartTools.IsNaN(point.X) || ChartTools.IsNaN(point.Y))
            {
                return true;
            }

            double breakValue = this.m_dataBreaking.m_dValue;

            return point.X == breakValue || point.Y == breakValue;
        }

        /// <summary>
        /// Strict at both ends and independent of order: (2, 1, 3) and (2, 3, 1) are true, while
        /// (1, 1, 3) is false.
        /// </summary>
        static internal bool p_valueIsInBetween(double value, double point1, double point2)
        {
            return (point1 < value && value < point2) || (point2 < value && value < point1);
        }

        /// <summary>
        /// Y range over slots firstPointI to secondPointI inclusive, reported at the first slot; a
        /// single point gives YMin equal to YMax.
        /// </summary>
        private void p_createXInValuesInBoundaryValues(int firstPointI, int secondPointI,
            IList<LineSeriesValueSolveResult> outputList, double xValue)
        {
            double minYValue = this.p_getPointAsDouble2(firstPointI).Y;
            double maxYValue = minYValue;

            for (int i = firstPointI + 1 ; i <= secondPointI; ++ i)
            {
                double currentYValue = this.p_getPointAsDouble2(i).Y;

                if (currentYValue < minYValue)
                {
                    minYValue = currentYValue;
                }

                if (currentYValue > maxYValue)
                {
                    maxYValue = currentYValue;
                }
            }

            outputList.Add(new LineSeriesValueSolveResult()
                               {
                                   NearestDataPointIndex = firstPointI,
                                   NearestX = xValue,
                                   SolveStatus = LineSeriesSolveStatus.OK,
                                   YMin = minYValue,
                                   YMax = maxYValue
                               });
        }

        /// <summary>
        /// Linear interpolation: (0,10) to (4,30) at x 1 gives slope 5 and Y 15. The two X values
        /// differ here because x lies strictly between them.
        /// </summary>
        private void p_createYValueInBetweenInterpolatedValue(int firstPointI, int secondPointI,
            IList<LineSeriesValueSolveResult> outputList, double xvalue, double xpixel)
        {
            Double2 p1 = this.p_getPointAsDouble2(firstPointI);
            Double2 p2 = this.p_getPointAsDouble2(secondPointI);

            double slope = (p2.Y - p1.Y) / (p2.X - p1.X);

            double yvalue = p1.Y + slope * (xvalue - p1.X);

            float xpixel1 = this.m_axisX.ValueToCoord(p1.X, false);
            float xpixel2 = this.m_axisX.ValueToCoord(p2.X, false);

            double d1 = System.Math.Abs(xpixel - xpixel1);
            double d2 = System.Math.Abs(xpixel - xpixel2);
            
            // The nearer endpoint is chosen in pixels; a tie chooses the second point.
            bool firstIsClose = d1 < d2;

            outputList.Add(new LineSeriesValueSolveResult()
            {
                NearestDataPointIndex = firstIsClose ? firstPointI : secondPointI,
                NearestX = firstIsClose ? p1.X : p2.X,
                SolveStatus = LineSeriesSolveStatus.OK,
                YMin = yvalue,
                YMax = yvalue
            });
        }

        /// <summary>
        /// Builds the line's pixel polylines for one pass, one array per run between data breaks,
        /// optionally with source indices, and caches them for SolveYCoordsAtXCoord. Without a
        /// limit, it converts only from the pass start index onward and then moves that index to
        /// the last point.
        /// </summary>
        internal override List<ElvaRo.RenderingDefinitions.PointFloat[]> CreateContinuousSeriesRenderData(double fXMin, double fXMax, int iWidth, int iLeftMargin, int iRightMargin, int iPass, double dStackOffset, int iOffsetY, double dOffsetX, out int[] sourceIndices, bool storeDataPointIndices, out List<int[]> pointCoordinatesSourceIndices, out List<int[]> pointCoordinatesSourceIndicesLength, bool fillIndicesArray = true)
        {
            // The outputs are set before any early return, so callers always get defined values.
            sourceIndices = new int [0];
            m_pointCoordinates = null;
            m_pointCoordinatesSourceIndices = null;
            pointCoordinatesSourceIndices = null;
            pointCoordinatesSourceIndicesLength = null;

            this.m_bHasDataBreaks = false;
            // Fewer than two points cannot form a line, so null is returned.
            if (this.m_axisY == null || this.m_axisX == null || this.m_Chart == null || m_iPointCount < 2)
                return null;

            float yTop;
            float yHeight;
            this.m_axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);

            // Scales default to 1 so that an empty X or Y range does not divide by zero.
            double scaleX = 1;
            double scaleY = 1;
            bool reverseX = this.m_axisX.m_bReversed;
            bool reverseY = this.m_axisY.m_bReversed;
            double AxisYMinimum = this.m_axisY.m_dMinimum;
            double AxisYMaximum = this.m_axisY.m_dMaximum;
            // Plot X extent in pixels; a reversed axis pulls the right edge in by one pixel.
            double AxisXMin = iLeftMargin;
            double AxisXMax = iWidth - iRightMargin;
            if (reverseX) { AxisXMax -= 1; }
            double AxisXSize = iWidth - AxisXMin - iRightMargin;
            double AxisYSizeCorrected = yHeight - 1;
            bool bUseSegment = false;
            // Pixels per X unit across the plot width minus one. Example: width 600, margins 40
            // and 20, range 0 to 100 give (600 - 1 - 40 - 20) / 100 = 5.39.
            if (fXMax - fXMin != 0)
                scaleX = (iWidth - 1 - iLeftMargin - iRightMargin) / (fXMax - fXMin);

            // AxisYSizeCorrected is the height minus one, so the Y maximum lands on the top pixel
            // row.
            if (AxisYMaximum - AxisYMinimum != 0)
                scaleY = AxisYSizeCorrected / (AxisYMaximum - AxisYMinimum);

            // Broken scale in pass 0: the current axis segment supplies bounds, scale and value
            // range, and further down every point is converted from slot 0.
            if (iPass == 0 && this.m_axisX.IsBrokenScale(iPass) && this.m_axisX.m_measureInfo != null && this.m_axisX.m_currentSegment != null)
            {
                bUseSegment = true;
                AxisXMin = this.m_axisX.m_currentSegment.oqoit.Left;
                AxisXMax = this.m_axisX.m_currentSegment.oqoit.Right;
                scaleX = this.m_axisX.m_measureInfo.vumtb.wpasf;
                AxisXSize = this.m_axisX.m_currentSegment.oqoit.Width;
                fXMin = this.m_axisX.m_currentSegment.oqoio;
                fXMax = this.m_axisX.m_currentSegment.oqoip;
            }

            bool bLogY = this.m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bLogX = this.m_axisX.m_scaleType == ScaleType.Logarithmic;
            double dXLogMin = 0;
            double dXLogMax = 1;
            if (bLogX)
            {
                // Log X maps through the logs of the range ends.
                dXLogMin = this.m_axisX.GetLogValue(fXMin);
                dXLogMax = this.m_axisX.GetLogValue(fXMax);
            }

            int iPointInUseCount = 0;
            int iStartIndex = 0;
            // Limited ring: the whole ring is converted from the oldest slot. Pass 0 calls jdtsl
            // on each entry of nauiq, and pass 1 disposes nauir. The statistics extremes are
            // inverted so the loop recomputes them.
            if (m_bPointCountLimitEnabled)
            {
                iPointInUseCount = m_iPointCount;
                iStartIndex = m_iIndexOfFirstPointInArray;
                if (iPass == 0)
                {
                    foreach (gtayy renderData in nauiq)
                    {
                        renderData.jdtsl();
                    }
                }
                else
                {
                    LineRenderData.Dispose(nauir);
                }
                
                m_stat.XMax = double.MinValue;
                m_stat.XMin = double.MaxValue;
                m_stat.VisibleYMin = double.MaxValue;
                m_stat.VisibleYMax = double.MinValue;
            }
            else if (iPass == 0)
            {
                // No limit: only points from the pass start index on are converted. Example: a
                // previous pass over 50 points left the start at 49; after 20 more points, slots
                // 49 to 69 (21 points) are converted, so the new piece joins the old end.
                iPointInUseCount = m_iPointCount - m_iLineStartIndex0;
                iStartIndex = m_iLineStartIndex0;
            }
            else
            {
                iPointInUseCount = m_iPointCount - m_iLineStartIndex1;
                iStartIndex = m_iLineStartIndex1;
            }

            // Segment passes always redo every point.
            if (bUseSegment)
            {
                iStartIndex = 0;
                iPointInUseCount = m_iPointCount;
            }

            // With fewer than three points in use, one earlier point is added when available:
            // start 49 with 1 point becomes start 48 with 2. At start 0 nothing changes.
            if (iPointInUseCount < 3)
            {
                iStartIndex--;
                if (iStartIndex < 0)
                {
                    iStartIndex = 0;
                } else
                {
                    iPointInUseCount ++;
                }
            }

            List<ElvaRo.RenderingDefinitions.PointFloat[]> returnedSegments = new List<ElvaRo.RenderingDefinitions.PointFloat[]>(1);

            if (storeDataPointIndices)
            {
                pointCoordinatesSourceIndices = new List<int []>(1);
                pointCoordinatesSourceIndicesLength = new List<int[]>(1);
            }

            // Initialize the point array
            bool arraysRequireBroken = IsDataBreakingEnabled();
            ElvaRo.RenderingDefinitions.PointFloat[] aPointVisible = null;
            int[] tmpArray = null;
            int[] tmpArray2 = null;
            // Same allocate, collect and retry pattern; a second failure reports and returns null.
            try
            {
                if (arraysRequireBroken)
                {
                    aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount * 2];

                    if (storeDataPointIndices)
                    {
                        tmpArray = new int[iPointInUseCount * 2];
                        tmpArray2 = new int[iPointInUseCount * 2];
                    }
                } else 
                {
                    aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount];

                    if (storeDataPointIndices)
                    {
                        tmpArray = new int[iPointInUseCount];
                        tmpArray2 = new int[iPointInUseCount];
                    }
                }
            }
            catch(System.OutOfMemoryException)
            {
                System.GC.Collect();
                try
                {
                    if (arraysRequireBroken)
                    {
                        aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount * 2];

                        if (storeDataPointIndices)
                        {
                            tmpArray = new int[iPointInUseCount * 2];
                            tmpArray2 = new int[iPointInUseCount * 2];
                        }
                    } else 
                    {
                        aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount];

                        if (storeDataPointIndices)
                        {
                            tmpArray = new int[iPointInUseCount];
                            tmpArray2 = new int[iPointInUseCount];
                        }
                    }
                }
                catch(System.OutOfMemoryException ex)
                {
                    if (this.m_Chart != null)
                    {
                        this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed", ex.StackTrace, false, ex);
                    }
                    return null;
                }
            }

            int iPointIndex = 0;
            int aPointVisibleLen = 0;
            double pointX = 0;
            double pointY = 0;
            float fOffsetX = (float)dOffsetX;
            double prevPointX = 0;
            double prevPointY = 0;
            int arrayLen = 0;
            // Capacity of the live array. Slots at or beyond it are not read, and the previous
            // point values are reused instead.
            if (this.m_pointsType == PointsType.Points)
            {
                arrayLen = m_aPoints.Length;
            }
            else
            {
                arrayLen = m_aPointsWithErrors.Length;
            }

            for (int i = 0; i < iPointInUseCount; i++)
            {
                // Wraps over m_iPointCount, which equals the array length once a limited ring is
                // full, so a ring reads oldest to newest. nauci is assigned each visited slot.
                iPointIndex = (i + iStartIndex) % m_iPointCount;
                nauci = iPointIndex;

                if (iPointIndex < arrayLen)
                {
                    if (this.m_pointsType == PointsType.Points)
                    {
                        pointX = m_aPoints[iPointIndex].X;
                        pointY = m_aPoints[iPointIndex].Y;
                    }
                    else
                    {
                        pointX = m_aPointsWithErrors[iPointIndex].X;
                        pointY = m_aPointsWithErrors[iPointIndex].Y;
                    }
                }

                // A break point ends the current run. Runs of two or more vertices are trimmed and
                // stored, and fresh buffers start the next run; a single vertex before a break is
                // dropped.
                if (arraysRequireBroken)
                {
                    bool dataBreakCondition = false;

                    if (this.m_dataBreaking.m_bNaNValue)
                    {
                        if ( ChartTools.IsNaN(pointX) || ChartTools.IsNaN(pointY) )
                            dataBreakCondition = true;
                    }
                    else if (pointX == this.m_dataBreaking.m_dValue ||
                        pointY == this.m_dataBreaking.m_dValue)
                    {
                        dataBreakCondition = true;
                    }

                    if (dataBreakCondition)
                    {
                        if (1 < aPointVisibleLen)
                        {
                            this.m_bHasDataBreaks = true;
                            System.Array.Resize(ref aPointVisible, aPointVisibleLen);
                            if (storeDataPointIndices)
                            {
                                System.Array.Resize(ref tmpArray, aPointVisibleLen);
                                System.Array.Resize(ref tmpArray2, aPointVisibleLen);
                            }
                            returnedSegments.Add(aPointVisible);
                            if (storeDataPointIndices) { pointCoordinatesSourceIndices.Add(tmpArray); pointCoordinatesSourceIndicesLength.Add(tmpArray2); }
                            try
                            {
                                aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount * 2];
                                if (storeDataPointIndices)
                                {
                                    tmpArray = new int[iPointInUseCount * 2];
                                    tmpArray2 = new int[iPointInUseCount * 2];
                                }
                            }
                            catch(System.OutOfMemoryException)
                            {
                                System.GC.Collect();
                                try
                                {
                                    aPointVisible = new ElvaRo.RenderingDefinitions.PointFloat[iPointInUseCount * 2];
                                    if (storeDataPointIndices)
                                    {
                                        tmpArray = new int[iPointInUseCount * 2];
                                        tmpArray2 = new int[iPointInUseCount * 2];
                                    }
                                }
                                catch(System.OutOfMemoryException ex)
                                {
                                    if (this.m_Chart != null)
                                    {
                                        this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed", ex.StackTrace, false, ex);
                                    }
                                    return null;
                                }
                            }
                        }
                        aPointVisibleLen = 0;
                        // NaN previous values make the next valid point count as new, since NaN
                        // never compares equal.
                        prevPointX = double.NaN;
                        prevPointY = double.NaN;
                        
                        continue;
                    }
                }

				// Consecutive identical values are skipped; the first iteration always passes.
				if( i <= 0 || pointX != prevPointX || pointY != prevPointY )
                {
					// save the previous point:
					prevPointX = pointX;
					prevPointY = pointY;

                    float currValPointX;
                    float currValPointY;

					// calculate X-coordinate on the chart area:
                    if (bLogX)
                    {
                        if (reverseX)
                        {
                            // Log X: the fraction of the log range times size minus one, measured
                            // from the right edge when reversed and from the left otherwise.
                            currValPointX = (float)(AxisXMax - (this.m_axisX.GetLogValue(pointX) - dXLogMin) * (AxisXSize - 1) / (dXLogMax - dXLogMin));
                        } else
                        {
                            currValPointX = (float)(AxisXMin + (this.m_axisX.GetLogValue(pointX) - dXLogMin) * (AxisXSize - 1) / (dXLogMax - dXLogMin));
                        }
                    }
                    else if (reverseX)
                    {
                        currValPointX = (float)(AxisXMax - (pointX - fXMin) * scaleX);
                    }
                    else
                    {
                        // Linear X: left edge plus offset times scale. X 50 with the earlier
                        // numbers gives 40 + 50 * 5.39 = 309.5; the reversed case measures from
                        // the right edge instead.
                        currValPointX = (float)(AxisXMin + (pointX - fXMin) * scaleX); 
                    }

                    // The caller's X offset shifts every vertex.
                    currValPointX += fOffsetX;

                    // calculate Y-coordinate on the chart area
                    if (bLogY)
                    {
                        if (reverseY)
                        {
                            // Log Y: the fraction of the log range times height minus one,
                            // measured from the top when reversed and from the bottom row
                            // otherwise.
                            currValPointY = yTop + (float)((this.m_axisY.GetLogValue(pointY) - this.m_axisY.m_dLogMinimum) * AxisYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum));
                        }
                        else
                        {
                            currValPointY = yTop + yHeight - 1f - (float)((this.m_axisY.GetLogValue(pointY) - this.m_axisY.m_dLogMinimum) * AxisYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum));
                        }
                    }
                    else if (reverseY)
                    {
                        // Reversed Y measures down from the top: yTop plus (Y - min) times scaleY,
                        // written with two negations.
                        currValPointY = yTop - (float)((pointY - AxisYMinimum) * -scaleY);
                    }
                    else
                    {
                        // Linear Y counts up from the bottom row: top 10, height 201 and range 0
                        // to 100 give scaleY 2, so Y 25 maps to 10 + 201 - 1 - 50 = 160.
                        currValPointY = yTop + yHeight - 1f - (float)((pointY - AxisYMinimum) * scaleY);
                    }

                    // Pixel extremes accumulate across calls and are not reset here.
                    if (currValPointX < m_fCoordXMin) { m_fCoordXMin = currValPointX; }
                    if (m_fCoordXMax < currValPointX) { m_fCoordXMax = currValPointX; }
                    if (currValPointY < m_fCoordYMin) { m_fCoordYMin = currValPointY; }
                    if (m_fCoordYMax < currValPointY) { m_fCoordYMax = currValPointY; }

                    // A vertex is stored only if its pixel position differs from the last stored
                    // one, so points landing on the same pixel pair collapse into one. When
                    // indices are stored, each vertex records its source slot.
                    if (0 == aPointVisibleLen)
                    {
                        aPointVisible[aPointVisibleLen].X = currValPointX;
                        aPointVisible[aPointVisibleLen].Y = currValPointY;

                        if (storeDataPointIndices) 
                        { 
                            tmpArray[aPointVisibleLen] = iPointIndex; 
                            tmpArray2[aPointVisibleLen] = 1; 
                        }

                        aPointVisibleLen ++;
                    } else if (0 < aPointVisibleLen)
                    {
                        if (currValPointX != aPointVisible[aPointVisibleLen - 1].X || currValPointY != aPointVisible[aPointVisibleLen - 1].Y)
                        {
                            aPointVisible[aPointVisibleLen].X = currValPointX;
                            aPointVisible[aPointVisibleLen].Y = currValPointY;

                            if (storeDataPointIndices) 
                            { 
                                tmpArray[aPointVisibleLen] = iPointIndex; 
                                tmpArray2[aPointVisibleLen]++; 
                            }

                            aPointVisibleLen ++;
                        }
                    }

					// Statistics use data values, not pixels.
					if (pointX < m_stat.XMin) { m_stat.XMin = pointX; }
					if (pointX > m_stat.XMax) { m_stat.XMax = pointX; }
					if (pointY < m_stat.VisibleYMin) { m_stat.VisibleYMin = pointY; }
					if (pointY > m_stat.VisibleYMax) { m_stat.VisibleYMax = pointY; }
				}
            }
            if (this.m_iPointCount > 0)
                m_stat.StatDataValid = true;
            else
                m_stat.StatDataValid = false;

            // nauiy keeps fXMax, and naucq its pixel X, computed with the same formulas as the
            // vertices.
            nauiy = fXMax;

            if (bLogX)
            {
                if (reverseX)
                    naucq = (float)(AxisXMax - (this.m_axisX.GetLogValue(fXMax) - dXLogMin) * (AxisXSize - 1) / (dXLogMax - dXLogMin));
                else
                    naucq = (float)(AxisXMin + (this.m_axisX.GetLogValue(fXMax) - dXLogMin) * (AxisXSize - 1) / (dXLogMax - dXLogMin));
            }
            else if (reverseX)
            {
                naucq = (float)(AxisXMax - (fXMax - fXMin) * scaleX);
            }
            else
            {
                naucq = (float)(AxisXMin + (fXMax - fXMin) * scaleX);
            }

            // Density calculation of the line, points per pixel resolution.
            this.m_stat.VisiblePointCount += iPointInUseCount;
            this.m_stat.PointCount = m_iPointCount ;
            // Without a limit, the next pass restarts at the last point so the new line piece
            // connects to this one.
            if (!m_bPointCountLimitEnabled)
            {
                if (iPass == 0)
                    m_iLineStartIndex0 = m_iPointCount - 1;
                else
                    m_iLineStartIndex1 = m_iPointCount - 1;
            }

            // Trims the last run to its used length and adds it. The index arrays are added only
            // for runs longer than one vertex.
            if (0 < aPointVisibleLen)
            {
                if (arraysRequireBroken)
                {
                    if (aPointVisibleLen != aPointVisible.Length)
                    {
                        System.Array.Resize(ref aPointVisible, aPointVisibleLen);

                        if (storeDataPointIndices)
                        {
                            System.Array.Resize(ref tmpArray, aPointVisibleLen);
                            System.Array.Resize(ref tmpArray2, aPointVisibleLen);
                        }
                    }
                }
                else
                {
                    if (aPointVisibleLen != aPointVisible.Length)
                    {
                        System.Array.Resize(ref aPointVisible, aPointVisibleLen);

                        if (storeDataPointIndices)
                        {
                            System.Array.Resize(ref tmpArray, aPointVisibleLen);
                            System.Array.Resize(ref tmpArray2, aPointVisibleLen);
                        }
                    }
                }

                if (aPointVisible.Length != 0)
                {
                    returnedSegments.Add(aPointVisible);
                }

                if (storeDataPointIndices && 1 < tmpArray.Length)
                { 
                    pointCoordinatesSourceIndices.Add(tmpArray); 
                    pointCoordinatesSourceIndicesLength.Add(tmpArray2); 
                }
            }
            
            // Cached for SolveYCoordsAtXCoord; FreeDrawData clears it.
            m_pointCoordinates = returnedSegments;
            m_pointCoordinatesSourceIndices = pointCoordinatesSourceIndices;
			
            return returnedSegments;
        }

        /// <summary>
        /// Converts points to pixel coordinates for the markers under syncRoot, and returns
        /// per-point colors through sourceIndices. Without data breaking the work runs in parallel;
        /// with it, break points are dropped and both arrays shrink to match.
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.PointFloat[] GetRenderData(double xMin, double xMax, int width, int leftMargin, int rightMargin, int pass, double stackOffset, int offsetY, double offsetX, out int[] sourceIndices)
        {
            sourceIndices = new int [0];

            if (this.m_axisY == null || this.m_axisX == null || this.m_Chart == null || m_iPointCount == 0)
            {
                return null;
            }

            int[] pointColors = sourceIndices;
            lock (syncRoot)
            {
                float yTop;
                float yHeight;
                this.m_axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);

                double scaleX = 1;
                double scaleY = 1;
                double axisYMinimum = m_axisY.m_dMinimum;
                double axisYMaximum = m_axisY.m_dMaximum;

                double axisXMin = leftMargin;
                double axisXMax = width - rightMargin;
                double axisXSize = (double)(width - leftMargin) - (double)rightMargin;

                if (xMax - xMin != 0)
                {
                    scaleX = (width - 1 - leftMargin - rightMargin) / (xMax - xMin);
                }
                if (axisYMaximum - axisYMinimum != 0)
                {
                    scaleY = (yHeight - 1f) / (axisYMaximum - axisYMinimum);
                }

                // bSegmentPass only controls the start index reset at the end. The segment
                // override below requires scale breaks listed on the axis.
                bool bSegmentPass = m_axisX.IsBrokenScale(pass);
                if (pass == 0 && m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count && m_axisX.m_currentSegment != null && m_axisX.m_measureInfo != null)
                {
                    axisXMin = m_axisX.m_currentSegment.oqoit.Left;
                    axisXMax = m_axisX.m_currentSegment.oqoit.Right;
                    scaleX = m_axisX.m_measureInfo.vumtb.wpasf;
                    axisXSize = m_axisX.m_currentSegment.oqoit.Width;
                    xMin = m_axisX.m_currentSegment.oqoio;
                    xMax = m_axisX.m_currentSegment.oqoip;
                }

                bool reverseX = m_axisX.m_bReversed;
                bool reverseY = m_axisY.m_bReversed;
                // Any non-default coloring target turns on color lookup through IColorPointInt.
                bool usePointColors = m_eColoringSource != default(PointColoringTarget);

                int pointCount = 0;
                int startIndex = 0;
                // Limited ring: all points from the oldest slot. The draw data of this pass is
                // released, and the statistics extremes are reset here only when the line is
                // hidden.
                if (m_bPointCountLimitEnabled)
                {
                    pointCount = m_iPointCount;
                    startIndex = m_iIndexOfFirstPointInArray;
                    if (pass == 0)
                    {
                        ExtensionsClass.DisposeAllAndClear<gtayy>(nauiu);
                    }
                    else
                    {
                        LineRenderData.Dispose(nauiv);
                    }
                    if (!m_bLineVisible)
                    {
                        m_stat.XMax = double.MinValue;
                        m_stat.XMin = double.MaxValue;
                        m_stat.VisibleYMin = double.MaxValue;
                        m_stat.VisibleYMax = double.MinValue;
                    }
                }
                else if (pass == 0)
                {
                    // No limit: starts at the pass start index, which this method leaves at 0
                    // after a normal pass.
                    pointCount = m_iPointCount - m_iPointStartIndex0;
                    startIndex = m_iPointStartIndex0;
                }
                else
                {
                    pointCount = m_iPointCount - m_iPointStartIndex1;
                    startIndex = m_iPointStartIndex1;
                }

                // With nothing to convert, null is returned.
                if (pointCount < 1)
                {
                    return null;
                }

                // Initialize the point array
                ElvaRo.RenderingDefinitions.PointFloat [] coords = null;
                try
                {
                    coords = new ElvaRo.RenderingDefinitions.PointFloat [pointCount];
                    pointColors = new int[pointCount];
                }
                catch(System.OutOfMemoryException)
                {
                    System.GC.Collect();
                    try
                    {
                        coords = new ElvaRo.RenderingDefinitions.PointFloat [pointCount];
                        pointColors = new int[pointCount];
                    }
                    catch(System.OutOfMemoryException ex)
                    {
                        if (this.m_Chart != null)
                        {
                            this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed.", ex.StackTrace, false, ex);
                        }
                        return null;
                    }
                }

                bool logY = m_axisY.m_scaleType == ScaleType.Logarithmic;
                bool logX = m_axisX.m_scaleType == ScaleType.Logarithmic;
                double logXMin = m_axisX.GetLogValue(xMin);
                double logXMax = m_axisX.GetLogValue(xMax);
                float axisXMinCoord = (float)axisXMin;
                float axisXMaxCoord = (float)axisXMax;
                double axisYSizeCorrected = yHeight - 1d;

                if (!IsDataBreakingEnabled())
                {
                    // Each iteration writes only its own slot of coords and pointColors, so the
                    // results do not depend on execution order. The conversion formulas match
                    // CreateContinuousSeriesRenderData.
                    Parallel.For(0, pointCount, SM.DefaultParallelOptions, (index) =>
                    {
                        int arrayIndex = (index + startIndex) % m_iPointCount;
                        double valueX, valueY;
                        if (m_pointsType == PointsType.Points)
                        {
                            valueX = m_aPoints[arrayIndex].X;
                            valueY = m_aPoints[arrayIndex].Y;
                            if (usePointColors)
                            {
                                pointColors[index] = ((IColorPointInt)m_aPoints[arrayIndex]).ColorInt;
                            }
                        }
                        else
                        {
                            valueX = m_aPointsWithErrors[arrayIndex].X;
                            valueY = m_aPointsWithErrors[arrayIndex].Y;
                            if (usePointColors)
                            {
                                pointColors[index] = ((IColorPointInt)m_aPointsWithErrors[arrayIndex]).ColorInt;
                            }
                        }

                        float coordX;
                        if (logX)
                        {
                            if (reverseX)
                                coordX = (float)(axisXMaxCoord - (m_axisX.GetLogValue(valueX) - logXMin) * (axisXSize - 1d) / (logXMax - logXMin));
                            else
                                coordX = (float)(axisXMinCoord + (m_axisX.GetLogValue(valueX) - logXMin) * (axisXSize - 1d) / (logXMax - logXMin));
                        }
                        else if (reverseX)
                        {
                            coordX = axisXMaxCoord - (float)((valueX - xMin) * scaleX);
                        }
                        else
                        {
                            coordX = axisXMinCoord + (float)((valueX - xMin) * scaleX);
                        }

                        float coordY;
                        if (logY)
                        {
                            if (reverseY)
                                coordY = yTop + (float)((m_axisY.GetLogValue(valueY) - m_axisY.m_dLogMinimum) * axisYSizeCorrected / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            else
                                coordY = yTop + yHeight - 1f - (float)((m_axisY.GetLogValue(valueY) - m_axisY.m_dLogMinimum) * axisYSizeCorrected / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else if (reverseY)
                        {
                            coordY = yTop - (float)((valueY - axisYMinimum) * -scaleY);
                        }
                        else
                        {
                            coordY = yTop + yHeight - 1f - (float)((valueY - axisYMinimum) * scaleY);
                        }

                        coords[index].X = coordX;
                        coords[index].Y = coordY;

                        if (valueX < m_stat.XMin) { m_stat.XMin = valueX; }
                        if (valueX > m_stat.XMax) { m_stat.XMax = valueX; }
                        if (valueY < m_stat.VisibleYMin) { m_stat.VisibleYMin = valueY; }
                        if (valueY > m_stat.VisibleYMax) { m_stat.VisibleYMax = valueY; }
                    });
                }
                else
                {
                    // Runs sequentially so skipped break points can be compacted: coordCount is
                    // the next free slot, and the color is written at that same slot.
                    int coordCount = 0;
                    for (int i = 0; i < pointCount; i++)
                    {
                        int arrayIndex = (i + startIndex) % m_iPointCount;
                        double valueX, valueY;
                        if (m_pointsType == PointsType.Points)
                        {
                            valueX = m_aPoints[arrayIndex].X;
                            valueY = m_aPoints[arrayIndex].Y;
                            if (usePointColors)
                            {
                                pointColors[coordCount] = ((IColorPointInt)m_aPoints[arrayIndex]).ColorInt;
                            }
                        }
                        else
                        {
                            valueX = m_aPointsWithErrors[arrayIndex].X;
                            valueY = m_aPointsWithErrors[arrayIndex].Y;
                            if (usePointColors)
                            {
                                pointColors[coordCount] = ((IColorPointInt)m_aPointsWithErrors[arrayIndex]).ColorInt;
                            }
                        }

                        // NaN mode skips points with a NaN coordinate; value mode skips a point
                        // whose X or Y equals the break value.
                        if (m_dataBreaking.m_bNaNValue)
                        {
                            if (ChartTools.IsNaN(valueX) || ChartTools.IsNaN(valueY))
                            {
                                continue;
                            }
                        }
                        else if (valueX == m_dataBreaking.m_dValue || valueY == m_dataBreaking.m_dValue)
                        {
                            continue;
                        }

                        float coordX;
                        if (logX)
                        {
                            if (reverseX)
                                coordX = (float)(axisXMaxCoord - (m_axisX.GetLogValue(valueX) - logXMin) * (axisXSize - 1d) / (logXMax - logXMin));
                            else
                                coordX = (float)(axisXMinCoord + (m_axisX.GetLogValue(valueX) - logXMin) * (axisXSize - 1d) / (logXMax - logXMin));
                        }
                        else if (reverseX)
                        {
                            coordX = axisXMaxCoord - (float)((valueX - xMin) * scaleX);
                        }
                        else
                        {
                            coordX = axisXMinCoord + (float)((valueX - xMin) * scaleX);
                        }

                        float coordY;
                        if (logY)
                        {
                            if (reverseY)
                                coordY = yTop + (float)((m_axisY.GetLogValue(valueY) - m_axisY.m_dLogMinimum) * axisYSizeCorrected / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            else
                                coordY = yTop + yHeight - 1f - (float)((m_axisY.GetLogValue(valueY) - m_axisY.m_dLogMinimum) * axisYSizeCorrected / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else if (reverseY)
                        {
                            coordY = yTop - (float)((valueY - axisYMinimum) * -scaleY);
                        }
                        else
                        {
                            coordY = yTop + yHeight - 1f - (float)((valueY - axisYMinimum) * scaleY);
                        }

                        coords[coordCount].X = coordX;
                        coords[coordCount++].Y = coordY;

                        if (valueX < m_stat.XMin) { m_stat.XMin = valueX; }
                        if (valueX > m_stat.XMax) { m_stat.XMax = valueX; }
                        if (valueY < m_stat.VisibleYMin) { m_stat.VisibleYMin = valueY; }
                        if (valueY > m_stat.VisibleYMax) { m_stat.VisibleYMax = valueY; }
                    }

                    // Both arrays shrink to the kept count so they stay the same length.
                    if (coords.Length != coordCount)
                    {
                        System.Array.Resize(ref coords, coordCount);
                        System.Array.Resize(ref pointColors, coordCount);
                    }
                }

                if (m_iPointCount > 0)
                    m_stat.StatDataValid = true;
                else
                    m_stat.StatDataValid = false;

                // Density calculation of the line, points per pixel resolution.
                this.m_stat.VisiblePointCount += pointCount;
                this.m_stat.PointCount = m_iPointCount;
                // After normal passes the start index is 0, so the next call converts every point
                // again.
                if (!bSegmentPass)
                {
                    if (pass == 0)
                        m_iPointStartIndex0 = 0;
                    else
                        m_iPointStartIndex1 = 0;
                }

                // sourceIndices carries the color values, which are zeros when coloring is off.
                sourceIndices = pointColors;
                return coords;
            }
        }

        /// <summary>
        /// Converts error points to pixel positions and error lengths in pixels for one pass.
        /// Linear lengths are the error times the axis scale; log lengths are pixel distances
        /// between the point and the point minus or plus the error. Without a limit, only points
        /// from the pass start index on are exported, and the start then moves to the end.
        /// </summary>
        internal virtual SeriesErrorPoint[] p_exportAsScreenCoordinatesForError(double fXMin, double fXMax, int iWidth, int iLeftMargin, int iRightMargin, int iPass, double dStackOffset, int iOffsetY)
        {
            if (this.m_axisY == null || this.m_axisX == null || this.m_Chart == null)
            {
                return null;
            }
            if (this.m_iPointCount == 0)
            {
                return null;
            }

            float fYTop;
            float fHeightDimensionInUse;
            this.m_axisY.GetGraphSegmentTopAndHeight(out fYTop, out fHeightDimensionInUse);

            double fXScale = 1;
            double fYScale = 1;
            double fYMinimum = this.m_axisY.m_dMinimum;
            double fYMaximum = this.m_axisY.m_dMaximum;
            double fXAxisMax_Normal = iWidth - iRightMargin;
            double fXAxisMin_Normal = iLeftMargin;
            double fXAxisSize_Normal = iWidth - fXAxisMin_Normal - iRightMargin;

            // Same scale rules as the line: width minus one minus margins over the X range, and
            // height minus one over the Y range.
            if (fXMax - fXMin != 0)
            {
                fXScale = (iWidth - 1 - iLeftMargin - iRightMargin) / (fXMax - fXMin);
            }
            if (fYMaximum - fYMinimum != 0)
            {
                fYScale = (fHeightDimensionInUse - 1f) / (fYMaximum - fYMinimum);
            }

            this.m_axisX.IsBrokenScale(iPass);
            // With scale breaks in pass 0, the current axis segment supplies the bounds and scale.
            if (iPass == 0 && this.m_axisX.m_listScaleBreaks != null && 0 < this.m_axisX.m_listScaleBreaks.Count && this.m_axisX.m_currentSegment != null && this.m_axisX.m_measureInfo != null)
            {
                fXAxisMin_Normal = this.m_axisX.m_currentSegment.oqoit.Left;
                fXAxisMax_Normal = this.m_axisX.m_currentSegment.oqoit.Right;
                fXScale = this.m_axisX.m_measureInfo.vumtb.wpasf;
                fXAxisSize_Normal = this.m_axisX.m_currentSegment.oqoit.Width;
                fXMin = this.m_axisX.m_currentSegment.oqoio;
                fXMax = this.m_axisX.m_currentSegment.oqoip;
            }

            bool bXReverse = this.m_axisX.m_bReversed;
            bool bYReverse = this.m_axisY.m_bReversed;

            int iInUseLen = 0;
            int iStartIndex = 0;
            // Limited ring: all points from the oldest slot, after this pass's X and Y error-bar
            // lists are handed to DisposeAllAndClear.
            if (this.m_bPointCountLimitEnabled)
            {
                iInUseLen = m_iPointCount;
                iStartIndex = m_iIndexOfFirstPointInArray;
                if (iPass == 0)
                {
                    ExtensionsClass.DisposeAllAndClear<LineRenderData>(m_errorBarsX0);
                    ExtensionsClass.DisposeAllAndClear<LineRenderData>(m_errorBarsY0);
                }
                else
                {
                    ExtensionsClass.DisposeAllAndClear<LineRenderData>(m_errorBarsX1);
                    ExtensionsClass.DisposeAllAndClear<LineRenderData>(m_errorBarsY1);
                }

                if (!m_bLineVisible)
                {
                    m_stat.XMax = double.MinValue;
                    m_stat.XMin = double.MaxValue;
                    m_stat.VisibleYMin = double.MaxValue;
                    m_stat.VisibleYMax = double.MinValue;
                }
            }
            else if (iPass == 0)
            {
                // No limit: starts at the index the previous pass left at its point count, so with
                // no new points the result is an empty array.
                iInUseLen = m_iPointCount - m_iErrorStartIndex0;
                iStartIndex = m_iErrorStartIndex0;
            }
            else
            {
                iInUseLen = m_iPointCount - m_iErrorStartIndex1;
                iStartIndex = m_iErrorStartIndex1;
            }

            // Initialize the point array
            SeriesErrorPoint [] aSeriesErrorPoint = null;
            try { aSeriesErrorPoint = new SeriesErrorPoint[iInUseLen]; }
            catch (System.OutOfMemoryException)
            {
                System.GC.Collect();
                try
                {
                    aSeriesErrorPoint = new SeriesErrorPoint[iInUseLen];
                }
                catch (System.OutOfMemoryException ex)
                {
                    if (this.m_Chart != null)
                    {
                        this.m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Internal data allocation failed.", ex.StackTrace, false, ex);
                    }
                    return null;
                }
            }

            int iPointIndex = 0;
            int currValPointIndex = 0;
            double fpointX = 0;
            double fpointY = 0;
            bool bLogY = this.m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bLogX = this.m_axisX.m_scaleType == ScaleType.Logarithmic;
            double fXLogMin = this.m_axisX.GetLogValue(fXMin);
            double fXLogMax = this.m_axisX.GetLogValue(fXMax);
            double fYSizeCorrected = fHeightDimensionInUse - 1d;

            for (int i = 0; i < iInUseLen; i++)
            {
                // Wraps over m_iPointCount, so a full ring reads oldest to newest.
                iPointIndex = (i + iStartIndex) % m_iPointCount;
                fpointX = m_aPointsWithErrors[iPointIndex].X;

                float currValPointX;
                float currValPointY;

                // Calculate X-coordinate and X errors
                if (bLogX)
                {
                    if (bXReverse)
                    {
                        currValPointX = (float)(fXAxisMax_Normal - (this.m_axisX.GetLogValue(fpointX) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin));
                        // Log X errors are signed pixel differences between the point and X minus
                        // or plus the error.
                        aSeriesErrorPoint[currValPointIndex].ErrorXMinus = currValPointX - (float)(fXAxisMax_Normal - (this.m_axisX.GetLogValue(fpointX - m_aPointsWithErrors[iPointIndex].ErrorXMinus) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin));
                        aSeriesErrorPoint[currValPointIndex].ErrorXPlus = (float)(fXAxisMax_Normal - (this.m_axisX.GetLogValue(fpointX + m_aPointsWithErrors[iPointIndex].ErrorXPlus) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin)) - currValPointX;
                    }
                    else
                    {
                        currValPointX = (float)(fXAxisMin_Normal + (this.m_axisX.GetLogValue(fpointX) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin));
                        aSeriesErrorPoint[currValPointIndex].ErrorXMinus = currValPointX - (float)(fXAxisMin_Normal + (this.m_axisX.GetLogValue(fpointX - m_aPointsWithErrors[iPointIndex].ErrorXMinus) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin));
                        aSeriesErrorPoint[currValPointIndex].ErrorXPlus = (float)(fXAxisMin_Normal + (this.m_axisX.GetLogValue(fpointX + m_aPointsWithErrors[iPointIndex].ErrorXPlus) - fXLogMin) * (fXAxisSize_Normal - 1d) / (fXLogMax - fXLogMin)) - currValPointX;
                    }
                }
                else if (bXReverse)
                {
                    currValPointX = (float)(fXAxisMax_Normal - (fpointX - fXMin) * fXScale);
                    // Reversed linear X negates the scale, so error lengths come out negative:
                    // scale 5 and ErrorXMinus 2 give -10.
                    aSeriesErrorPoint[currValPointIndex].ErrorXMinus = (float)(m_aPointsWithErrors[iPointIndex].ErrorXMinus * -fXScale);
                    aSeriesErrorPoint[currValPointIndex].ErrorXPlus = (float)(m_aPointsWithErrors[iPointIndex].ErrorXPlus * -fXScale);
                }
                else
                {
                    currValPointX = (float)(fXAxisMin_Normal + (fpointX - fXMin) * fXScale);
                    // Linear X: the error times the scale, so scale 5 and ErrorXMinus 2 give 10
                    // pixels.
                    aSeriesErrorPoint[currValPointIndex].ErrorXMinus = (float)(m_aPointsWithErrors[iPointIndex].ErrorXMinus * fXScale);
                    aSeriesErrorPoint[currValPointIndex].ErrorXPlus = (float)(m_aPointsWithErrors[iPointIndex].ErrorXPlus * fXScale);
                }

                // Calculate Y-coordinate and Y errors
                fpointY = m_aPointsWithErrors[iPointIndex].Y;
                if (bLogY)
                {
                    if (bYReverse)
                    {
                        currValPointY = fYTop + (float)((this.m_axisY.GetLogValue(fpointY) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum));
                        // Reversed log Y: pixel differences from the point to Y minus or plus the
                        // error, measured from the top.
                        aSeriesErrorPoint[currValPointIndex].ErrorYMinus = fYTop + (float)((this.m_axisY.GetLogValue(fpointY - m_aPointsWithErrors[iPointIndex].ErrorYMinus) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum)) - currValPointY;
                        aSeriesErrorPoint[currValPointIndex].ErrorYPlus = currValPointY - (fYTop + (float)((this.m_axisY.GetLogValue(fpointY + m_aPointsWithErrors[iPointIndex].ErrorYPlus) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum)));
                    }
                    else
                    {
                        currValPointY = fYTop + fHeightDimensionInUse - 1f - (float)((this.m_axisY.GetLogValue(fpointY) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum));
                        // Log Y from the bottom: the minus error lies lower on screen, so its
                        // pixel minus the point's pixel is positive.
                        aSeriesErrorPoint[currValPointIndex].ErrorYMinus = fYTop + fHeightDimensionInUse - 1f - (float)((this.m_axisY.GetLogValue(fpointY - m_aPointsWithErrors[iPointIndex].ErrorYMinus) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum)) - currValPointY;
                        aSeriesErrorPoint[currValPointIndex].ErrorYPlus = currValPointY - (fYTop + fHeightDimensionInUse - 1f - (float)((this.m_axisY.GetLogValue(fpointY + m_aPointsWithErrors[iPointIndex].ErrorYPlus) - this.m_axisY.m_dLogMinimum) * fYSizeCorrected / (this.m_axisY.m_dLogMaximum - this.m_axisY.m_dLogMinimum)));
                    }
                }
                else if (bYReverse)
                {
                    currValPointY = fYTop - (float)((fpointY - fYMinimum) * -fYScale);
                    aSeriesErrorPoint[currValPointIndex].ErrorYMinus = m_aPointsWithErrors[iPointIndex].ErrorYMinus * -fYScale;
                    aSeriesErrorPoint[currValPointIndex].ErrorYPlus = m_aPointsWithErrors[iPointIndex].ErrorYPlus * -fYScale;
                }
                else
                {
                    // Linear Y: errors times scaleY; in the reversed case above, the negated scale
                    // flips their sign.
                    currValPointY = fYTop + fHeightDimensionInUse - 1f - (float)((fpointY - fYMinimum) * fYScale);
                    aSeriesErrorPoint[currValPointIndex].ErrorYMinus = m_aPointsWithErrors[iPointIndex].ErrorYMinus * fYScale;
                    aSeriesErrorPoint[currValPointIndex].ErrorYPlus = m_aPointsWithErrors[iPointIndex].ErrorYPlus * fYScale;
                }

                aSeriesErrorPoint[currValPointIndex].X = currValPointX;
                aSeriesErrorPoint[currValPointIndex].Y = currValPointY;
                currValPointIndex ++;

                if (fpointX < m_stat.XMin) { m_stat.XMin = fpointX; }
                if (fpointX > m_stat.XMax) { m_stat.XMax = fpointX; }
                if (fpointY < m_stat.VisibleYMin) { m_stat.VisibleYMin = fpointY; }
                if (fpointY > m_stat.VisibleYMax) { m_stat.VisibleYMax = fpointY; }
            }

            if (m_iPointCount > 0)
                m_stat.StatDataValid = true;
            else
                m_stat.StatDataValid = false;

            // Density calculation of the line, points per pixel resolution.
            this.m_stat.VisiblePointCount += iInUseLen;
            this.m_stat.PointCount = m_iPointCount;

            // The next pass starts after the points exported now.
            if (iPass == 0)
                m_iErrorStartIndex0 = m_iPointCount;
            else
                m_iErrorStartIndex1 = m_iPointCount;

            return aSeriesErrorPoint;
        }

        /// <summary>
        /// Raw slot access including the tag; an index outside the live array falls back to the
        /// base class.
        /// </summary>
        internal override PointDouble2D GetPoint(int iIndex)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_aPoints != null && 0 <= iIndex && iIndex < this.m_aPoints.Length)
                    return new PointDouble2D(this.m_aPoints[iIndex].X, this.m_aPoints[iIndex].Y, m_aPoints[iIndex].Tag);
            } else 
            {
                if (this.m_aPointsWithErrors != null && 0 <= iIndex && iIndex < this.m_aPointsWithErrors.Length)
                    return new PointDouble2D(this.m_aPointsWithErrors[iIndex].X, this.m_aPointsWithErrors[iIndex].Y, m_aPointsWithErrors[iIndex].Tag);
            }

            return base.GetPoint(iIndex);
        }

		/// <summary>
		/// Turns a line solve result into one Y pixel for the cursor at xCoord. Without
		/// interpolation it is the rounded middle of CoordTop and CoordBottom, so 100 and 104 give
		/// 102. With interpolation, a cursor within one pixel of NearestX snaps to it; otherwise
		/// the neighbouring pair on the cursor's side goes through CalculateStepLine, whose outputs
		/// give the Y.
		/// </summary>
		internal override int SolveNearestPointYValueY(ref float xCoord, bool storePointCoordAndIndex, LineSeriesCoordinateSolveResult lsrLineCoordSolve, DigitalLineSeriesCoordinateSolveResult digitalLineCoordSolve, bool interpolate, double xRangeMin, double xRangeMax, XAxisSegment segment = null)
		{
            // A given axis segment overrides the range arguments.
            if (segment != null)
            {
                xRangeMin = segment.oqoio;
                xRangeMax = segment.oqoip;
            }

            int segmentpoints = GetPointCount();
            int coordResultIndex = 0;
			if(interpolate)
			{
				float x1 = lsrLineCoordSolve.NearestX;
				float x2 = lsrLineCoordSolve.NearestX;
                float dAngle, y2_y1Zoomed, y2_Zoomed, y1_Zoomed;
                PointDouble2D p0, p1;

                const int Range = 1;
                // Allows one pixel either side of the rounded cursor X.
                if (MathRoutines.RoundToInt(xCoord) - Range <= lsrLineCoordSolve.NearestX && MathRoutines.RoundToInt(xCoord) + Range >= lsrLineCoordSolve.NearestX)
                {
                    xCoord = lsrLineCoordSolve.NearestX;
                    coordResultIndex = MathRoutines.RoundToInt((lsrLineCoordSolve.CoordTop + lsrLineCoordSolve.CoordBottom)/2f);
                }
                // Left side
                else if (lsrLineCoordSolve.NearestX < xCoord && this.m_axisX.m_bReversed || xCoord < lsrLineCoordSolve.NearestX && !this.m_axisX.m_bReversed)
                {
                    // Left side in screen terms, which depends on axis reversal. At the first
                    // point there is no left neighbour, so the solve result is used directly.
                    if (lsrLineCoordSolve.MinIndex - 1 < 0)
                    {
                        xCoord = lsrLineCoordSolve.NearestX;
                        coordResultIndex = MathRoutines.RoundToInt((lsrLineCoordSolve.CoordTop + lsrLineCoordSolve.CoordBottom)/2f);
                    } else 
                    {
                        p0 = GetPoint(lsrLineCoordSolve.MinIndex - 1);
                        p1 = GetPoint(lsrLineCoordSolve.MinIndex);

                        CalculateStepLine(p0.ToRenderPointDouble(), p1.ToRenderPointDouble(), m_bContinuousOverScaleBreak, out dAngle, out y2_y1Zoomed, out x1, out x2, out y2_Zoomed, out y1_Zoomed, segment);
                        
                        // For dAngle between -1 and 1, the middle of the two zoomed Y values is
                        // used. Otherwise Y follows the slope from x1, switching to the x2-based
                        // form when y2_Zoomed lies outside int range.
                        if ((-1f < dAngle && dAngle < 1f))
                        {
                            coordResultIndex = (int)((y2_Zoomed + y1_Zoomed)/2f);
                        } else 
                        {
                            coordResultIndex = (int)(y2_Zoomed + (xCoord - x1) / dAngle * y2_y1Zoomed);
                            if (y2_Zoomed < int.MinValue || int.MaxValue < y2_Zoomed)
                            {
                                coordResultIndex = (int)(y1_Zoomed - (x2 - xCoord) / dAngle * y2_y1Zoomed);
                            }
                        }
                    }

				}else  // right side
				{
                    // ii is the last point covered by the solve result, and the right-hand pair
                    // starts there.
                    int ii = lsrLineCoordSolve.MinIndex + lsrLineCoordSolve.PointCount - 1;

                    if (ii < segmentpoints - 1)
                    {
                        p0 = GetPoint(ii);
                        p1 = GetPoint(ii + 1);

                        CalculateStepLine(p0.ToRenderPointDouble(), p1.ToRenderPointDouble(), m_bContinuousOverScaleBreak, out dAngle, out y2_y1Zoomed, out x1, out x2, out y2_Zoomed, out y1_Zoomed, segment);
                        // The right-hand pair uses the x2-based form when dAngle is between -1 and
                        // 1, and the x1-based form otherwise.
                        if ((-1f < dAngle && dAngle < 1f))
                        {
                            coordResultIndex = (int)(y1_Zoomed + (x2 - xCoord) / dAngle * y2_y1Zoomed);
                        } else 
                        {
                            coordResultIndex = (int)(y2_Zoomed + (xCoord - x1) / dAngle * y2_y1Zoomed);
                        }
                    }else 
                    {
                        // Past the last point: snap to NearestX and use that point's Y pixel.
                        xCoord = lsrLineCoordSolve.NearestX;
                        PointDouble2D p = GetPoint(lsrLineCoordSolve.MinIndex + lsrLineCoordSolve.PointCount - 1);
                        coordResultIndex = (int)m_axisY.ValueToCoordNonDPI(p.m_Y);
                    }
				}
			}else
			{
				coordResultIndex = MathRoutines.RoundToInt((lsrLineCoordSolve.CoordTop + lsrLineCoordSolve.CoordBottom)/2f);
			}

			return coordResultIndex;
		}

        /// <summary>
        /// Refreshes m_customLineStyle from the current line style.
        /// </summary>
        internal void p_updateLineStyleCustomizationStatus() 
        {
            m_customLineStyle = ChartTools.GetCustomLineStyle(m_lineStyle);
        }

        /// <summary>
        /// Free data which is only needed for drawing the series on chart.
        /// </summary>
        internal override void FreeDrawData(bool start = false)
        {
            // Resets every pass start index so the next render converts all points, hands the
            // error-bar lists to LineRenderData.Dispose, drops the cached polylines and then runs
            // the base class.
            m_iLineStartIndex0 = 0;
            m_iLineStartIndex1 = 0;
            m_iErrorStartIndex0 = 0;
            m_iErrorStartIndex1 = 0;
            m_iPointStartIndex0 = 0;
            m_iPointStartIndex1 = 0;
            m_iDrawIndex0 = 0;
            m_iDrawIndex1 = 0;
            LineRenderData.Dispose(m_errorBarsX0);
            LineRenderData.Dispose(m_errorBarsX1);
            LineRenderData.Dispose(m_errorBarsY0);
            LineRenderData.Dispose(m_errorBarsY1);
            m_pointCoordinates = null;
            m_pointCoordinatesSourceIndices = null;
            base.FreeDrawData(start);
        }

        #region File handle

        /// <summary>
        /// Reads a CSV into the array of the current PointsType: two fields per row for plain
        /// points, six for error points. The row callback returns false on a wrong field count.
        /// Data is assigned through the property only when reading succeeds, which also applies the
        /// limit and raises the notification. A missing file or any exception gives false.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool retVal = true;

            if (!ChartTools.FileExists(file))
                return false;


            try
            {
                // Get separators to char

                char oSeparator, oDecimalSeparator;
                // The field and decimal separator characters come from the separator option.
                ChartTools.SeparatorCSV_GetValuesForSeries(separator, out oSeparator, out oDecimalSeparator);


                if (this.m_pointsType == PointsType.Points)
                {
                    List<SeriesPoint> pointList = new List<SeriesPoint>();

                    bool failed = !ChartTools.ReadCsvFile(file, separator, (string line) =>
                    {
                        string [] aLine = line.Split(oSeparator);
                        if (aLine.Length != 2)
                        {
                            return false;
                        }

                        SeriesPoint points = new SeriesPoint();
                        points.X = this.SafeParse(aLine[0]);
                        points.Y = this.SafeParse(aLine[1]);
                        pointList.Add(points);

                        return true;
                    }).Item1;

                    retVal = !failed;
                    if (!failed)
                    {
                        // Assigning through Points runs SetPoints, so an enabled limit trims the
                        // loaded data.
                        this.Points = pointList.ToArray();
                    }
                }
                else
                {
                    List<SeriesErrorPoint> pointList = new List<SeriesErrorPoint>();

                    bool failed = !ChartTools.ReadCsvFile(file, separator, (string line) =>
                    {
                        string [] aLine = line.Split(oSeparator);
                        if (aLine.Length != 6)
                        {
                            return false;
                        }

                        SeriesErrorPoint points = new SeriesErrorPoint();
                        points.X = this.SafeParse(aLine[0]);
                        points.Y = this.SafeParse(aLine[1]);
                        points.ErrorXMinus = this.SafeParse(aLine[2]);
                        points.ErrorXPlus = this.SafeParse(aLine[3]);
                        points.ErrorYMinus = this.SafeParse(aLine[4]);
                        points.ErrorYPlus = this.SafeParse(aLine[5]);
                        pointList.Add(points);

                        return true;
                    }).Item1;

                    retVal = !failed;
                    if (!failed)
                    {
                        // Assigning through PointsWithErrors runs SetPointsWithErrors and its
                        // limit handling.
                        this.PointsWithErrors = pointList.ToArray();
                    }
                }

            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Replaces the file with a header and one row per point in time order, starting at
        /// OldestPointIndex and wrapping on the array length; capacity 10 with OldestPointIndex 7
        /// writes slots 7, 8, 9, then 0 to 6. Exceptions from file access are not caught here.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            int arrayLen = m_aPoints.Length;
            bool retVal = false;

            ChartTools.DeleteFile(file);

            // The writer is disposed at the end of the block, which flushes and closes the file.
            using (System.IO.StreamWriter write = System.IO.File.CreateText(file))
            {
                if (m_aPoints != null && this.m_pointsType == PointsType.Points)
                {
                    SeriesPoint points;

                    char oSeparator, oDecimalSeparator;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out oSeparator, out oDecimalSeparator);

                    write.WriteLine("X " + oSeparator.ToString() + " Y");

                    string sLine;

                    for (int i = 0; i < m_iPointCount; i++)
                    {
                        points = m_aPoints[(this.m_iIndexOfFirstPointInArray + i) % arrayLen];
                        sLine = String.Format(("{0}" + oSeparator.ToString() + "{1}"), 
                            ChartTools.DoubleValueToLineCSV(points.X, oDecimalSeparator), 
                            ChartTools.DoubleValueToLineCSV(points.Y, oDecimalSeparator));
                        write.WriteLine(sLine);
                    }
                }
                else if (this.m_aPointsWithErrors != null && this.m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint points;
                    int errorArrayLen = m_aPointsWithErrors.Length;

                    char oSeparator, oDecimalSeparator;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out oSeparator, out oDecimalSeparator);

                    // The header names the six columns in the order the rows use.
                    write.WriteLine("X" + oSeparator + "Y" + oSeparator + "ErrorXMinus" + oSeparator + "ErrorXPlus" + oSeparator + "ErrorYMinus" + oSeparator + "ErrorYPlus");

                    string sLine;

                    for (int i = 0; i < m_iPointCount; i++)
                    {
                        points = m_aPointsWithErrors[(this.m_iIndexOfFirstPointInArray + i) % errorArrayLen];
                        sLine = String.Format(("{0}" + oSeparator.ToString()
                            + "{1}" + oSeparator.ToString() + "{2}" + oSeparator.ToString()
                            + "{3}" + oSeparator.ToString() + "{4}" + oSeparator.ToString() + "{5}"),
                            ChartTools.DoubleValueToLineCSV(points.X, oDecimalSeparator),
                            ChartTools.DoubleValueToLineCSV(points.Y, oDecimalSeparator),
                            ChartTools.DoubleValueToLineCSV(points.ErrorXMinus, oDecimalSeparator),
                            ChartTools.DoubleValueToLineCSV(points.ErrorXPlus, oDecimalSeparator),
                            ChartTools.DoubleValueToLineCSV(points.ErrorYMinus, oDecimalSeparator),
                            ChartTools.DoubleValueToLineCSV(points.ErrorYPlus, oDecimalSeparator));
                        write.WriteLine(sLine);
                    }
                }

                // True whenever the writing block completes without an exception.
                retVal = true;
            }
            return retVal;
        }

        #endregion

        /// <summary>
        /// NonSerialized fields are null after deserialization, so the four error-bar lists are
        /// recreated and the cached polylines cleared before any render uses them.
        /// </summary>
        [OnDeserialized()] protected void OnDeserialized(StreamingContext context) { m_errorBarsX0 = new List<LineRenderData>(); m_errorBarsX1 = new List<LineRenderData>(); m_errorBarsY0 = new List<LineRenderData>(); m_errorBarsY1 = new List<LineRenderData>(); m_pointCoordinates = null; m_pointCoordinatesSourceIndices = null; }

        #region Designer randomizer implementation
        /// <summary>
        /// Y extremes of points whose X lies in the inclusive range, read from slots 0 to
        /// m_iPointCount-1; ignoreZeros skips Y values of exactly 0. A null array gives false. When
        /// nothing matches, true is still returned with yMin double.MaxValue and yMax
        /// double.MinValue, so yMin &gt; yMax marks that case.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            double pointX;
            double pointY;
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_aPoints == null) {
                    yMin = min;
                    yMax = max;
                    return false; 
                }
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    pointX = this.m_aPoints[i].X;
                    if (xRangeMin <= pointX && pointX <= xRangeMax)
                    {
                        pointY = this.m_aPoints[i].Y;
                        if (!ignoreZeros || pointY != 0)
                        {
                            if (pointY > max) { max = pointY; }
                            if (pointY < min) { min = pointY; }
                        }
                    }
                }
            }
            else if (this.m_pointsType == PointsType.ErrorPoints)
            {
                if (this.m_aPointsWithErrors == null) {
                    yMin = min;
                    yMax = max;
                    return false; 
                }
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    pointX = this.m_aPointsWithErrors[i].X;
                    if (xRangeMin <= pointX && pointX <= xRangeMax)
                    {
                        pointY = this.m_aPointsWithErrors[i].Y;
                        if (!ignoreZeros || pointY != 0)
                        {
                            if (pointY > max) { max = pointY; }
                            if (pointY < min) { min = pointY; }
                        }
                    }
                }
            }

            yMin = min;
            yMax = max;
            return true;
        }

        /// <summary>
        /// Same as GetMinMaxFromXRange but skipping one Y value. A NaN dIgnoreValue skips nothing,
        /// because NaN never compares equal.
        /// </summary>
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            double pointX;
            double pointY;
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_aPoints == null) {
                    yMin = min;
                    yMax = max;
                    return false; 
                }
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    pointX = this.m_aPoints[i].X;
                    if (xRangeMin <= pointX && pointX <= xRangeMax)
                    {
                        pointY = this.m_aPoints[i].Y;
                        if (pointY != dIgnoreValue)
                        {
                            if (pointY > max) { max = pointY; }
                            if (pointY < min) { min = pointY; }
                        }
                    }
                }
            }
            else if (this.m_pointsType == PointsType.ErrorPoints)
            {
                if (this.m_aPointsWithErrors == null) {
                    yMin = min;
                    yMax = max;
                    return false; 
                }
                for (int i = 0; i < this.m_iPointCount; i++)
                {
                    pointX = this.m_aPointsWithErrors[i].X;
                    if (xRangeMin <= pointX && pointX <= xRangeMax)
                    {
                        pointY = this.m_aPointsWithErrors[i].Y;
                        if (pointY != dIgnoreValue)
                        {
                            if (pointY > max) { max = pointY; }
                            if (pointY < min) { min = pointY; }
                        }
                    }
                }
            }

            yMin = min;
            yMax = max;
            return true;
        }
        #endregion

        #region Implementation for IDataPointCursorTracked

        /// <summary>
        /// Finds the nearest stored point to a pixel position by straight-line pixel distance,
        /// reading slots through GetPoint. With m_bLimitYToStackSegment, points outside the Y axis
        /// range are ignored. If nothing qualifies, both outputs are NaN.
        /// </summary>
        internal override PointDouble2D SolveNearestDataPoint(int xCoordinate, int yCoordinate, out PointFloat outputPoint)
        {
            ElvaRo.RenderingDefinitions.PointFloat mousePoint = new ElvaRo.RenderingDefinitions.PointFloat(xCoordinate, yCoordinate);
            float minDist = float.MaxValue;
            ElvaRo.RenderingDefinitions.PointFloat nearestCoord = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
            ElvaRo.RenderingDefinitions.PointFloat coord = new ElvaRo.RenderingDefinitions.PointFloat();
            double yMinimum = m_axisY.m_dMinimum;
            double yMaximum = m_axisY.m_dMaximum;
            bool reverseX = m_axisX.m_bReversed;
            for (int i = 0; i < m_iPointCount; i++)
            {
                PointDouble2D point = GetPoint(i);
                if (!m_bLimitYToStackSegment || !(point.m_Y < yMinimum) && !(yMaximum < point.m_Y))
                {
                    // The X pixel is shifted by half a pixel, and on reversed axes by half a pixel
                    // the other way; points whose X pixel is NaN are skipped.
                    coord.X = reverseX ? m_axisX.ValueToCoordF(point.m_X, false, null) + 0.5f - 1f : m_axisX.ValueToCoordF(point.m_X, false, null) + 0.5f;
                    if (!float.IsNaN(coord.X))
                    {
                        // The Y pixel is rounded to a whole pixel with floor(y + 0.5).
                        coord.Y = (float)Math.Floor((double)(m_axisY.ValueToCoordNonDPI(point.m_Y) + 0.5f));
                        float dist = MathRoutines.DistanceOfPoints(coord, mousePoint);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            nearestCoord = coord;
                            nearestPoint = point;
                        }
                    }
                }
            }
            outputPoint = nearestCoord.PointRDToPoint();
            return nearestPoint;
        }

        /// <summary>
        /// Cursor tracking: finds the closest place on the drawn line to startPoint, returning NaN
        /// results while tracking is off or the series is hidden or empty. When the cursor snaps to
        /// data points or the line is hidden, the nearest point is used instead. Otherwise each
        /// neighbouring pair is measured as a line piece within the X axis segment under the
        /// cursor.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat startPoint, ElvaRo.WinForms.Charting.DataCursor.DataCursor dc, out ElvaRo.WinForms.Charting.PointFloat output_pt, out float dist)
        {
            dist = float.MaxValue;

            if (!this.m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
            {
                output_pt = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            if (dc.m_bSnapToNearestDataPoint || !m_bLineVisible)
                return this.SolveNearestDataPoint((int)startPoint.X, (int)startPoint.Y, out output_pt);

            int segmentIndex = m_axisX.GetAreaIndexOfCoordF(startPoint.X);
            XAxisSegment segment = m_axisX.GetWhichAxisAreaContainThisPoint((int)startPoint.X, (int)startPoint.Y, segmentIndex, false);
            // No axis segment under the cursor gives NaN results.
            if (segment == null)
            {
                output_pt = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            PointDouble2D firstPoint = GetPoint(0);
            double prevX = firstPoint.m_X;
            double prevY = firstPoint.m_Y;
            float minDist = float.MaxValue;
            ElvaRo.RenderingDefinitions.PointFloat nearestCoord = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
            double yMinimum = m_axisY.m_dMinimum;
            double yMaximum = m_axisY.m_dMaximum;
            bool breakingEnabled = m_dataBreaking != null && m_dataBreaking.m_bEnabled;
            bool breakOnNaN = breakingEnabled && m_dataBreaking.m_bNaNValue;
            double breakValue = breakingEnabled ? m_dataBreaking.m_dValue : 0;
            for (int i = 1; i < m_iPointCount; i++)
            {
                PointDouble2D point = GetPoint(i);
                double currX = point.m_X;
                double currY = point.m_Y;
                // With the Y limit on, pairs whose two ends both lie below the Y minimum or both
                // above the maximum are skipped.
                if (this.m_bLimitYToStackSegment)
                {
                    if ((prevY < yMinimum && currY < yMinimum) || (yMaximum < prevY && yMaximum < currY))
                    {
                        prevX = currX;
                        prevY = currY;
                        continue;
                    }
                }
                // Around data breaks, a pair is not measured as a line. Only its valid end is
                // tested as a single point, and a pair of two break points tests nothing.
                if (breakingEnabled)
                {
                    if (breakOnNaN)
                    {
                        if (double.IsNaN(prevX) || double.IsNaN(prevY))
                        {
                            if (!double.IsNaN(currX) && !double.IsNaN(currY))
                            {
                                p_updateOutputPointValue(currX, currY, startPoint.PointToPointRD(), segment, ref minDist, ref nearestCoord, ref nearestPoint);
                            }
                            prevX = currX;
                            prevY = currY;
                            continue;
                        }

                        if (double.IsNaN(currX) || double.IsNaN(currY))
                        {
                            if (!double.IsNaN(prevX) && !double.IsNaN(prevY))
                            {
                                p_updateOutputPointValue(prevX, prevY, startPoint.PointToPointRD(), segment, ref minDist, ref nearestCoord, ref nearestPoint);
                            }
                            prevX = currX;
                            prevY = currY;
                            continue;
                        }
                    }
                    else
                    {
                        // Value mode: the break value in X or Y marks an endpoint as invalid.
                        if (prevX == breakValue || prevY == breakValue)
                        {
                            if (currX != breakValue && currY != breakValue)
                            {
                                p_updateOutputPointValue(currX, currY, startPoint.PointToPointRD(), segment, ref minDist, ref nearestCoord, ref nearestPoint);
                            }
                            prevX = currX;
                            prevY = currY;
                            continue;
                        }
                        if (currX == breakValue || currY == breakValue)
                        {
                            if (!double.IsNaN(prevX) && !double.IsNaN(prevY))
                            {
                                p_updateOutputPointValue(prevX, prevY, startPoint.PointToPointRD(), segment, ref minDist, ref nearestCoord, ref nearestPoint);
                            }
                            prevX = currX;
                            prevY = currY;
                            continue;
                        }
                    }
                }

                float previousMinDist = minDist;
                bool onSegment;
                // GetPointDistSq updates minDist, nearestCoord and the nearest point through ref
                // when this piece is closer; the point is converted to and from the render type
                // around the call.
                var nearestPointRD = nearestPoint.ToRenderPointDouble(); GetPointDistSq(startPoint.PointToPointRD(), ref minDist, ref nearestCoord, ref nearestPointRD, prevX, prevY, currX, currY, segment, m_bLimitYToStackSegment, out onSegment, false); nearestPoint = nearestPointRD.ToChartPointDouble();
                // On improvement, the cursor index is set to the first point of the pair.
                // Otherwise minDist is put back to its value before the call.
                if (minDist < previousMinDist)
                {
                    if (nearestPoint.m_X == prevX && nearestPoint.m_Y == prevY)
                        m_iCursorPointIndex = i - 1;
                    else
                        m_iCursorPointIndex = i - 1;
                }
                else
                {
                    minDist = previousMinDist;
                }

                prevX = currX;
                prevY = currY;
            }
            // The output pixel and point stay NaN when nothing came closer than float.MaxValue.
            output_pt = nearestCoord.PointRDToPoint();

            return nearestPoint;
        }

        /// <summary>
        /// Tests a single point: converts it to pixels inside the given axis segment and takes it
        /// only when strictly closer than minDist, updating all three ref values together.
        /// </summary>
        private void p_updateOutputPointValue(double x, double y, ElvaRo.RenderingDefinitions.PointFloat startPoint, XAxisSegment segment, ref float minDist, ref ElvaRo.RenderingDefinitions.PointFloat nearestCoord, ref PointDouble2D nearestPoint)
        {
            float coordX = m_axisX.ValueToCoordF(x, false, segment);
            float coordY = m_axisY.ValueToCoordNonDPI(y);
            ElvaRo.RenderingDefinitions.PointFloat coord = new ElvaRo.RenderingDefinitions.PointFloat(coordX, coordY);
            float dist = MathRoutines.DistanceOfPoints(startPoint, coord);
            if (dist < minDist)
            {
                minDist = dist;
                nearestCoord = coord;
                nearestPoint.m_X = x;
                nearestPoint.m_Y = y;
            }
        }
        #endregion
    }
}
