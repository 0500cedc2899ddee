using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting {
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[Serializable, Description("Triggered oscilloscope view options.")]
	public class Triggering : ChartNode {
		#region Events

		/// <summary> Delegate for event OnTrigPosChanged. </summary>
		[Description("Delegate for event OnTrigPosChanged.")]
		public delegate void TrigPositionChangedHandler(bool trigPosFound, double trigLevel, double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart);

		/// <summary> The triggering position has been changed. </summary>
		[field: NonSerialized]
		[Category("Events"), Description("The triggering position has been changed.")]
		public event TrigPositionChangedHandler TriggeringPositionChanged;

		#endregion



		#region Variables

		#region Non-serialized

		///<summary> Owner AxisX. </summary>
		[NonSerialized]
		internal AxisX rblgu;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rblgv;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData rblgw;

		[NonSerialized]
		internal ILevelTriggable rblgx;

		#endregion


		#region Serialized

		internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
		internal int m_iTriggerLineSeriesIndex = -1;
		internal bool m_bTriggeringActive = false;
		internal double m_dTrigXPos = 30;
		internal double m_dTrigLevel = 10;
		internal TriggeringEdge m_enumEdge;

		///<summary> Major grid items options. </summary>
		internal StaticXGrid m_staticXGridMajorOptions;
		///<summary> Minor grid items options. </summary>
		internal StaticXGrid m_staticXGridMinorOptions;

		#endregion

		#endregion




		#region Construction and destruction

		/// <summary> Default constructor. </summary>
		public Triggering() : base() {

			Init();
		}

		/// <summary> Owner constructor. </summary>
		public Triggering(AxisX axisX) : base( axisX ) {rblgu = axisX;

			Init();
		}

		/// <summary> Destructor of Triggering. </summary>
		protected override void Dispose( bool disposing ) {

			// Dispose managed resources
			if( disposing ) {
				// Both grid holders and both option objects are owned by this node and disposed
				// with it.
				if( rblgw != null ) { rblgw.Dispose(); }
				if( rblgv != null ) { rblgv.Dispose(); }

				if( m_staticXGridMajorOptions != null ) { m_staticXGridMajorOptions.Dispose(); }
				if( m_staticXGridMinorOptions != null ) { m_staticXGridMinorOptions.Dispose(); }
			}

			rblgw = null;
			rblgv = null;
			rblgx = null;
			rblgu = null;
			m_staticXGridMajorOptions = null;
			m_staticXGridMinorOptions = null;

			rblgx = null;
			base.Dispose(disposing);
		}

		/// <summary> Delete grid lines. </summary>
		internal void rbivg() {
			if( rblgw != null ) { rblgw.Dispose(); }
			rblgw = null;

			if( rblgv != null ) { rblgv.Dispose(); }
			rblgv = null;
		}

		private void Init() {
			CreateMajorGridOptions();
			CreateMinorGridOptions();


		}

		private void CreateMajorGridOptions() {
			m_staticXGridMajorOptions = new StaticXGrid(this);
			m_staticXGridMajorOptions.m_bBehind = false;
			m_staticXGridMajorOptions.m_uiDivCount = 10;
			m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMajorOptions.m_iPatternScale = 2;
			m_staticXGridMajorOptions.m_bVisible = false;
			ChartTools.SetColorAndUpdateColorWPF(ref m_staticXGridMajorOptions.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160,ElvaRo.RenderingDefinitions.ColorRD.Orange), ref m_staticXGridMajorOptions.m_colorUI);
		}
		private void CreateMinorGridOptions() {
			m_staticXGridMinorOptions = new StaticXGrid(this);
			m_staticXGridMinorOptions.m_bBehind = false;
			m_staticXGridMinorOptions.m_uiDivCount = 3;
			m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMinorOptions.m_iPatternScale = 1;
			m_staticXGridMinorOptions.m_bVisible = false;
			ChartTools.SetColorAndUpdateColorWPF(ref m_staticXGridMinorOptions.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(50, ElvaRo.RenderingDefinitions.ColorRD.Orange), ref m_staticXGridMinorOptions.m_colorUI);
		}
		#endregion

		#region Methods


		private void SetTriggerLineSeries(int index) {
			#region Owner-sync for TrigLineSeries

			if( (rblgu != null) && (rblgu.m_Parent != null) ) {
				ViewXY view = (ViewXY)rblgu.m_Parent;
				ILevelTriggable oldLineSeries = rblgx;

				bool found = false;

				// -1 clears the triggering series and always counts as valid.
				if( index == -1 ) {
					rblgx = null;
					found = true;
				}
				else {
					switch( m_enumTriggerSeriesType ) {
						case TriggeringSeriesType.PointLineSeries:
							if( (index >= 0) && (index < view.m_listPointLineSeries.Count) ) {
								rblgx = view.m_listPointLineSeries[index];
								found = true;
							}
							break;

						case TriggeringSeriesType.SampleDataSeries:
							if( (view.m_listSampleDataSeries != null) && (index >= 0) && (index < view.m_listSampleDataSeries.Count) ) {
								rblgx = view.m_listSampleDataSeries[index];
								found = true;
							}
							break;

						case TriggeringSeriesType.SampleDataBlockSeries:
							if( (view.m_listSampleDataBlockSeries != null) && (index >= 0) && (index < view.m_listSampleDataBlockSeries.Count) ) {
								rblgx = view.m_listSampleDataBlockSeries[index];
								found = true;
							}
							break;

						case TriggeringSeriesType.LiteLineSeries:
							if( (view.m_listLiteLineSeries != null) && (index >= 0) && (index < view.m_listLiteLineSeries.Count) ) {
								rblgx = view.m_listLiteLineSeries[index];
								found = true;
							}
							break;
						case TriggeringSeriesType.DigitalLineSeries:
							if( (view.m_listDigitalLineSeries != null) && (index >= 0) && (index < view.m_listDigitalLineSeries.Count) ) {
								rblgx = view.m_listDigitalLineSeries[index];
								found = true;
							}
							break;
					}
				}

				// An index that is out of range for the selected series type, or a type whose list
				// is null, throws. The stored index is then left unchanged.
				if( !found ) { throw new Exception(tawgm.rbqwg(41090)); }

				// The change is raised only when the resolved series object actually differs.
				// Raising it on every set could loop back through the owner's change handling.
				if(rblgx != oldLineSeries) //Prevent circular changed bug
					OnPropertyChanged(this, this, 0, "");
			}

			// The index is stored even without an owner or view. The series is resolved later, for
			// example after rbrjb attaches the owner.
			m_iTriggerLineSeriesIndex = index;

			#endregion

			SeekIfActive();
		}


		private void SetMajorGridOptions(StaticXGrid grid) {
			m_staticXGridMajorOptions = grid;
			if( m_staticXGridMajorOptions != null ) {
				m_staticXGridMajorOptions.SetNewParent(this);
			}
			else {
				// Assigning null does not leave the grid empty: default options are recreated.
				CreateMajorGridOptions();
			}
		}

		private void SetMinorGridOptions(StaticXGrid grid) {
			m_staticXGridMinorOptions = grid;
			if( m_staticXGridMinorOptions != null ) {
				m_staticXGridMinorOptions.SetNewParent(this);
			}
			else {
				CreateMinorGridOptions();
			}
		}

		/// <summary>
		///		Seek the triggering position of the TriggeringLineSeries and
		///		scroll the sweep to match the position of the triggering position
		///		as described in the Owner AxisX TriggeringXPosition property.
		///		Similarly, the trigger level is specified by the TriggeringLevel property.
		///		By default the sweep edits the graph starting from the left and scrolling
		///		to right.
		///		Returns true if the triggering position is found. False, otherwise.
		/// </summary>
		public bool SeekToTrigger(out double triggeredXPosition) {

			triggeredXPosition = 0;

			if( !m_bTriggeringActive ) {
				return false;
			}

			SeriesBaseXY seriesBaseXY = rblgx as SeriesBaseXY;
			// Without a triggering series, or when that series has no value behind rbkqf, nothing
			// is searched and no event is raised.
			if( (seriesBaseXY == null) || (seriesBaseXY.m_axisY == null) ) {
				return false;
			}

			// The current axis width is kept and reused, so triggering only scrolls the axis and
			// never zooms it.
			double ds = rblgu.m_dMaximum-rblgu.m_dMinimum;

			double trigLevel = m_dTrigLevel;
			// The search window starts two axis widths left of the scroll position, shifted right
			// by the trigger X percentage. Example: range 0..10 (ds 10), scroll position 100,
			// TriggeringXPosition 30 gives 100 - 20 + 3 = 83, so the search runs from 83 to 100.
			double leftSeekPos = rblgu.m_dScrollPos-2*ds + (m_dTrigXPos/100)*ds;


			double trigXPos;
			if(rblgx.SeekTriggerPos(out trigXPos, trigLevel, leftSeekPos, rblgu.m_dScrollPos, m_enumEdge )) {
				triggeredXPosition = trigXPos;
				// The right edge keeps the axis width unchanged: the found position sits at
				// TriggeringXPosition percent of the width. Example: trigger at 90, ds 10, 30 %
				// gives a minimum of 87 and a maximum of 97.
				double rightPos = triggeredXPosition + ((100-m_dTrigXPos)/100)*ds;

	
				// The minimum is written to the field directly and only the maximum goes through
				// the property. The event is raised between the two assignments, so handlers see
				// the new minimum with the old maximum still in place.
				rblgu.m_dMinimum = triggeredXPosition-(m_dTrigXPos/100)*ds;
				rblgu.m_Chart.RaiseChartEvent(TriggeringPositionChanged, new object[]{ true, m_dTrigLevel, triggeredXPosition, rblgx, rblgu.m_Chart });
				rblgu.Maximum = rightPos;

				return true;
			}
			// Listeners are told about a failed search too, with trigPosFound false and a
			// triggered position of 0.
			rblgu.m_Chart.RaiseChartEvent(TriggeringPositionChanged, new object[]{ false, m_dTrigLevel, triggeredXPosition, rblgx, rblgu.m_Chart });
			return false;
		}


		private void SeekIfActive() {
			if(m_bTriggeringActive) {
				double dummy;
				SeekToTrigger( out dummy );
			}
		}


		#endregion

		#region Methods, internal

		internal override void OnPropertyChanged(object sender, object source, uint changeFlags, string info) {
			if( source == m_staticXGridMajorOptions ) {
				if( rblgw != null ) { rblgw.Dispose(); }
				rblgw = null;
				if( rblgv != null ) { rblgv.Dispose(); }
				rblgv = null;
			}
			else if( source == m_staticXGridMinorOptions ) {
				// A minor grid change drops rblgv without disposing it, while a major grid change
				// disposes both rblgw and rblgv.
				rblgv = null;
			}

			if( rblgu != null ) { rblgu.OnPropertyChanged(this, source, changeFlags, info); }
		}

		internal override bool SetNewParent(IChartNodeInt owner) {
			bool changed = base.SetNewParent(owner);
			// Only the first non-self owner is taken as the AxisX. A later owner does not replace
			// it.
			if( (owner != this) && (rblgu == null) ) {
				rblgu = (AxisX)owner;
				changed = true;
			}
			if( m_staticXGridMajorOptions != null ) { changed |= m_staticXGridMajorOptions.SetNewParent(this); }
			if( m_staticXGridMinorOptions != null ) { changed |= m_staticXGridMinorOptions.SetNewParent(this); }
			return changed;
		}

		#endregion


		#region Misc

		// don't serialize description to the XML
		public override string ToString() {
			return "";
		}

		#endregion

		#region Properties

		/// <summary> Triggering series type. </summary>
		[Description("Triggering series type.")]
		public TriggeringSeriesType TriggerSeriesType {
			get { return m_enumTriggerSeriesType; }
			// The current index is read before the type changes and then reapplied, so the same
			// index is resolved in the list for the new type. It throws if that list is shorter
			// than the index.
			set { int index = this.TriggerLineSeriesIndex;
				m_enumTriggerSeriesType = value;
				this.TriggerLineSeriesIndex = index; //Update
			}
		}

		/// <summary> Index of series used for triggering. Give -1 when you don't want to assign it. </summary>
		/// <remarks>
		///		<p/>The series must have defined PointDataArrangement as
		///		Ascending X and non-repetitive values. This is because the
		///		the search routine uses binary 2D search with accuracy proportional
		///		to 1/log2(dataPointCount). 
		///		
		///		<p/>For example, in a SampleDataSeries with PointDataArrangement
		///		as OrientedXYValuesDataArrangement.FixedX, the distances between
		///		data points should be > 0. The estimation accuracy
		///		for dataPointCount = 16384 is 100/14 = 14% of max 
		///		for SampleDataSeries.SampleCount = 2^14 = 16384.
		/// </remarks>
		[Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		public int TriggerLineSeriesIndex {
			get {
				// While a series is resolved, its live position in the view list wins over the
				// stored index, so removing or reordering series is reflected here.
				if( (rblgu != null) && (rblgu.m_Parent != null) && (rblgx != null) ) {
					switch( m_enumTriggerSeriesType ) {
						case TriggeringSeriesType.PointLineSeries:
							return ((ViewXY)rblgu.m_Parent).m_listPointLineSeries.IndexOf((PointLineSeries)rblgx);
						case TriggeringSeriesType.SampleDataSeries:
							return ((ViewXY)rblgu.m_Parent).m_listSampleDataSeries.IndexOf((SampleDataSeries)rblgx);
						case TriggeringSeriesType.SampleDataBlockSeries:
							return ((ViewXY)rblgu.m_Parent).m_listSampleDataBlockSeries.IndexOf((SampleDataBlockSeries)rblgx);
						case TriggeringSeriesType.LiteLineSeries:
							return ((ViewXY)rblgu.m_Parent).m_listLiteLineSeries.IndexOf((LiteLineSeries)rblgx);
						case TriggeringSeriesType.DigitalLineSeries:
							return ((ViewXY)rblgu.m_Parent).m_listDigitalLineSeries.IndexOf((DigitalLineSeries)rblgx);
					}
				}
				return m_iTriggerLineSeriesIndex;
			}
			set {
				SetTriggerLineSeries(value);
			}
		}

		/// <summary> Is triggering active. </summary>
		[Description("Is triggering active.")]
		public bool TriggeringActive {
			get { return m_bTriggeringActive; }
			set { m_bTriggeringActive = value;
				SeekIfActive();
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Triggering edge. </summary>
		[Description("Triggering edge.")]
		public TriggeringEdge Edge {
			get { return m_enumEdge; }
			set { m_enumEdge = value;
				SeekIfActive();
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Percents of graph width where the triggered position is drawn. </summary>
		[Description("Percents of graph width where the triggered position is drawn.")]
		public double TriggeringXPosition {
			get { return m_dTrigXPos; }
			set {
				// The position is clamped to 0..100 because it is a percentage of the axis width.
				if( value < 0 ) { value = 0; }
				if( value > 100 ) { value = 100; }
				m_dTrigXPos = value;
				SeekIfActive();
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Trigger level in units of Y axis of triggering line series. </summary>
		[Description("Trigger level in units of Y axis of triggering line series.")]
		public double TriggerLevel {
			get { return m_dTrigLevel; }
			set { m_dTrigLevel = value;
				SeekIfActive();
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Major grid options for static X major grid. </summary>
		[Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions {
			get { return m_staticXGridMajorOptions; }
			set { SetMajorGridOptions(value);
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Major grid options for static X minor grid. </summary>
		[Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions {
			get { return m_staticXGridMinorOptions; }
			set { SetMinorGridOptions(value);
				OnPropertyChanged(this, this, 0, "");}
		}
		#endregion
	}
}
