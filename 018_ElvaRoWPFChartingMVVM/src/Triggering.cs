/*
 * Holds the settings for a triggered oscilloscope-style X axis and moves that axis so a chosen
 * series crosses a trigger level at a fixed share of the axis width. The trigger series is chosen
 * by a series type plus an index into the matching list of the view that owns the axis.
 * SetTriggerLineSeries resolves that pair to an object, and GetTrigSeriesIndex maps the object
 * back to an index. SeekToTrigger searches the series for an edge crossing, moves the axis minimum
 * and maximum around the hit, and raises TriggeringPositionChanged whether or not a crossing is
 * found. Each dependency property callback copies its new value into an internal field and, where
 * it matters, re-runs the trigger search and reports the change up to the axis. Two StaticXGrid
 * children carry major and minor grid styles, and cached draw data for them is dropped whenever
 * their options change.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Linq;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	#region Triggering
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Triggered oscilloscope view options.")]
	public class Triggering : ChartNode
	{
		#region Fields
		// The static X grid line data the chart builds (LanneRen.AxisGridsAndTicks amzsn/amzso).
		[NonSerialized()] internal global::ElvaRo.RenderingEngine.DrawData m_ddMinorGrid;
		/// <summary>
		/// Cached draw data for the static major X grid, kept apart from the minor one so each can
		/// be released alone.
		/// </summary>
		[NonSerialized()] internal global::ElvaRo.RenderingEngine.DrawData m_ddMajorGrid;
		/// <summary>
		/// The axis this object moves; it is set by the constructor or by SetSubNodeOwners, and
		/// SeekToTrigger dereferences it.
		/// </summary>
		[NonSerialized()] internal AxisX m_oAxisX;
		/// <summary>
		/// Cached grid drawings; ClearCache, Dispose and ChildPropertyChanged release them so the
		/// chart rebuilds them.
		/// </summary>
		[NonSerialized()] internal global::ElvaRo.RenderingEngine.DrawData m_oBmp_GridX_Minor;
		[NonSerialized()] internal global::ElvaRo.RenderingEngine.DrawData m_oBmp_GridX_Major;
		/// <summary>
		/// Resolved trigger series object; it stays null while the index is -1 or no owning view is
		/// known.
		/// </summary>
		[NonSerialized()] internal ILevelTriggable m_oTriggerLineSeries;
		/// <summary>
		/// Field copies of the dependency property values, kept in step by the property callbacks
		/// so the search code reads plain fields.
		/// </summary>
		internal bool m_bTriggeringActive;
		internal TriggeringEdge m_enumEdge;
		internal StaticXGrid m_staticXGridMajorOptions;
		internal StaticXGrid m_staticXGridMinorOptions;
		/// <summary>
		/// Defaults match the registered dependency property defaults: SampleDataSeries, index -1,
		/// 30 percent and level 10.
		/// </summary>
		internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
		internal int m_iTriggerLineSeriesIndex = -1;
		/// <summary>
		/// Trigger position as a percentage of the axis width, clamped to 0 to 100 by
		/// CoerceTriggeringXPosition.
		/// </summary>
		internal double m_dTrigXPos = 30d;
		internal double m_dTrigLevel = 10d;
		#endregion

		#region Triggering()
		/// <summary>
		/// Parameterless constructor used by CreateInstanceCore; the axis stays null until
		/// SetSubNodeOwners assigns one.
		/// </summary>
		public Triggering()
            : base()
		{
			Constructor();
		}

		/// <summary>
		/// The axis is stored before Constructor runs, so the grid options created there already
		/// belong to a node that has its axis.
		/// </summary>
		public Triggering(AxisX axisX)
			: base(axisX)
		{
			this.m_oAxisX = axisX;
			Constructor();
		}
		#endregion		

		#region Dipose()
   		[NonSerialized()] private Object lockObject = new Object();
		/// <summary>
		/// With disposing true, the two cached grid drawings and both grid option nodes are
		/// disposed first. Every reference is cleared either way, so the series and axis are no
		/// longer held.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_oBmp_GridX_Major != null)
					m_oBmp_GridX_Major.Dispose();
				if (m_oBmp_GridX_Minor != null)
					m_oBmp_GridX_Minor.Dispose();
				if (m_staticXGridMajorOptions != null)
					m_staticXGridMajorOptions.Dispose();
				if (m_staticXGridMinorOptions != null)
					m_staticXGridMinorOptions.Dispose();
			}
			m_oBmp_GridX_Major = null;
			m_oBmp_GridX_Minor = null;
			m_oTriggerLineSeries = null;
			m_oAxisX = null;
			m_staticXGridMajorOptions = null;
			m_staticXGridMinorOptions = null;
            m_oTriggerLineSeries = null;
			base.Dispose(disposing);
		}
		#endregion

		#region ClearCache()
		/// <summary>
		/// Releases only the cached grid drawings and keeps the grid options, so the next draw
		/// rebuilds the grids from the current settings.
		/// </summary>
		internal void ClearCache()
		{
			if (m_oBmp_GridX_Major != null)
				m_oBmp_GridX_Major.Dispose();
			m_oBmp_GridX_Major = null;
			if (m_oBmp_GridX_Minor != null)
				m_oBmp_GridX_Minor.Dispose();
			m_oBmp_GridX_Minor = null;
		}
		#endregion

		#region Private

		#region Constructor()
		/// <summary>
		/// Every new instance gets default major and minor grid options, so neither grid option
		/// property starts out null.
		/// </summary>
		void Constructor()
		{
			CreateStaticMajorXGrid();
			CreateStaticMinorXGrid();
		}
		#endregion

		#region CreateStaticMajorXGrid()
		/// <summary>
		/// Builds the default major grid: ten divisions, a dotted pattern at scale 2, hidden and
		/// drawn in front, in semi-transparent orange.
		/// </summary>
		void CreateStaticMajorXGrid()
		{
			m_staticXGridMajorOptions = new StaticXGrid(this);
			m_staticXGridMajorOptions.m_bBehind = false;
			m_staticXGridMajorOptions.m_uiDivCount = 10;
			m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMajorOptions.m_iPatternScale = 2;
			m_staticXGridMajorOptions.m_bVisible = false;
			ChartTools.SetColorAndUpdateColorWPF(
				ref m_staticXGridMajorOptions.m_color, ColorRD.FromArgb(160, ColorRD.Orange),
				ref m_staticXGridMajorOptions.m_colorUI);

			// The fields are pushed into the dependency properties with SetCurrentValue, so the
			// public properties report the same values as the fields.
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.BehindProperty, m_staticXGridMajorOptions.m_bBehind);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, m_staticXGridMajorOptions.m_uiDivCount);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.PatternProperty, m_staticXGridMajorOptions.m_enumPattern);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.PatternScaleProperty, m_staticXGridMajorOptions.m_iPatternScale);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.VisibleProperty, m_staticXGridMajorOptions.m_bVisible);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_staticXGridMajorOptions.m_color));

			// This runs StaticMajorXGridOptionsPropertyChanged, which returns at once because the
			// field already holds this object.
			SetCurrentValue(StaticMajorXGridOptionsProperty, m_staticXGridMajorOptions);
		}
		#endregion

		#region CreateStaticMinorXGrid()
		/// <summary>
		/// Builds the default minor grid: three divisions, a dotted pattern at scale 1, hidden, in
		/// a fainter orange than the major grid.
		/// </summary>
		void CreateStaticMinorXGrid()
		{
			m_staticXGridMinorOptions = new StaticXGrid(this);
			m_staticXGridMinorOptions.m_bBehind = false;
			m_staticXGridMinorOptions.m_uiDivCount = 3;
			m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMinorOptions.m_iPatternScale = 1;
			m_staticXGridMinorOptions.m_bVisible = false;
			ChartTools.SetColorAndUpdateColorWPF(
				ref m_staticXGridMinorOptions.m_color, ColorRD.FromArgb(50, ColorRD.Orange),
				ref m_staticXGridMinorOptions.m_colorUI);

			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.BehindProperty, m_staticXGridMinorOptions.m_bBehind);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, m_staticXGridMinorOptions.m_uiDivCount);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.PatternProperty, m_staticXGridMinorOptions.m_enumPattern);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.PatternScaleProperty, m_staticXGridMinorOptions.m_iPatternScale);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.VisibleProperty, m_staticXGridMinorOptions.m_bVisible);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_staticXGridMinorOptions.m_color));

			SetCurrentValue(StaticMinorXGridOptionsProperty, m_staticXGridMinorOptions);
		}
		#endregion

		#region SetTriggerLineSeries(int newValue)
		/// <summary>
		/// Resolves an index for the current series type into a series object of the owning view,
		/// then stores the index and re-runs the trigger search.
		/// </summary>
		void SetTriggerLineSeries(int newValue)
		{
			#region Set new series
			if (m_oAxisX != null && m_oAxisX.m_owner != null)
			{
				ViewXY viewXY = (ViewXY)m_oAxisX.m_owner;
				ILevelTriggable oldSeries = m_oTriggerLineSeries;
				bool seriesFound = false;
				{
					// An index of -1 clears the trigger series and always counts as found.
					if (newValue == -1)
					{
						m_oTriggerLineSeries = null;
						seriesFound = true;
					}
					else
					{
						// Only the list for the current series type is checked. For example, with
						// SampleDataSeries and index 2, a view holding two sample series fails the
						// range check, and the code throws.
						switch (this.m_enumTriggerSeriesType)
						{
							case TriggeringSeriesType.PointLineSeries:
								if (newValue >= 0 && newValue < viewXY.m_listPointLineSeries.Count)
								{
									m_oTriggerLineSeries = viewXY.m_listPointLineSeries[newValue];
									seriesFound = true;
								}
								break;

							case TriggeringSeriesType.SampleDataSeries:
								if (viewXY.m_listSampleDataSeries != null && newValue >= 0 && newValue < viewXY.m_listSampleDataSeries.Count)
								{
									m_oTriggerLineSeries = viewXY.m_listSampleDataSeries[newValue];
									seriesFound = true;
								}
								break;

							case TriggeringSeriesType.SampleDataBlockSeries:
								if (viewXY.m_listSampleDataBlockSeries != null && newValue >= 0 && newValue < viewXY.m_listSampleDataBlockSeries.Count)
								{
									m_oTriggerLineSeries = viewXY.m_listSampleDataBlockSeries[newValue];
									seriesFound = true;
								}
								break;

							case TriggeringSeriesType.LiteLineSeries:
								if (viewXY.m_listLiteLineSeries != null && newValue >= 0 && newValue < viewXY.m_listLiteLineSeries.Count)
								{
									m_oTriggerLineSeries = viewXY.m_listLiteLineSeries[newValue];
									seriesFound = true;
								}
								break;
							case TriggeringSeriesType.DigitalLineSeries:
								if (viewXY.m_listDigitalLineSeries != null && newValue >= 0 && newValue < viewXY.m_listDigitalLineSeries.Count)
								{
									m_oTriggerLineSeries = viewXY.m_listDigitalLineSeries[newValue];
									seriesFound = true;
								}
								break;
						}
					}
				}
				// An index out of range for the chosen list, or a series type not handled by the
				// switch, ends here before the index field changes.
				if (!seriesFound)
					throw new Exception("Series with such index does not exist.");

				// The change is reported only when a different object was picked, so choosing the
				// same series again raises no notification.
				if (m_oTriggerLineSeries != oldSeries)
					ChildPropertyChanged(this, this, 0, "");
			}
			// Without an axis or owning view, the index is stored without any check; it is
			// resolved the next time it is set while an owner exists.
			this.m_iTriggerLineSeriesIndex = newValue;
			AdjustTriggering();
			#endregion
		}
		#endregion

		#region SetStaticMajorXGridOptions(StaticXGrid options)
		/// <summary>
		/// A null value is replaced with fresh default options, so the major grid always has an
		/// options object; a non-null value is attached to this node.
		/// </summary>
		void SetStaticMajorXGridOptions(StaticXGrid options)
		{
			m_staticXGridMajorOptions = options;
			if (m_staticXGridMajorOptions != null)
			{
				m_staticXGridMajorOptions.SetSubNodeOwners(this);
			}
			else
			{
				CreateStaticMajorXGrid();
			}
		}
		#endregion

		#region SetStaticMinorXGridOptions(StaticXGrid options)
		/// <summary>
		/// Same rule as for the major grid: a null value is replaced with fresh default minor
		/// options, and a non-null value is attached to this node.
		/// </summary>
		void SetStaticMinorXGridOptions(StaticXGrid options)
		{
			m_staticXGridMinorOptions = options;
			if (m_staticXGridMinorOptions != null)
			{
				m_staticXGridMinorOptions.SetSubNodeOwners(this);
			}
			else
			{
				CreateStaticMinorXGrid();
			}
		}
		#endregion		
		#endregion

		#region Public (SeekToTrigger, ChartRequestChange, RegisterParent, ToString)

		#region SeekToTrigger()
		/// <summary>
		/// Returns false with position 0 when triggering is off, when no series is set, or when the
		/// series is not a SeriesBaseXY with a Y axis. Otherwise it searches for a crossing, moves
		/// the X axis and raises TriggeringPositionChanged.
		/// </summary>
		public bool SeekToTrigger(out double triggeredXPosition)
		{
            triggeredXPosition = 0;
			if (!m_bTriggeringActive)
				return false;
		
			SeriesBaseXY series = m_oTriggerLineSeries as SeriesBaseXY;
			if (series == null || series.m_axisY == null)
				return false;

			// The current axis width is kept, so the view is shifted rather than zoomed.
			double axisXLen = this.m_oAxisX.m_dMaximum - this.m_oAxisX.m_dMinimum;
			double trigLevel = this.m_dTrigLevel;
			// The search runs from two axis widths behind the scroll position, moved forward by
			// the trigger share, up to the scroll position. Example: scroll 100, width 100,
			// trigger 30 percent gives a search from -70 to 100.
			double searchStart = this.m_oAxisX.m_dScrollPos - 2 * axisXLen + (this.m_dTrigXPos / 100) * axisXLen;
			double trigXPos;
			
			// try to find series data that pass given trigger slope and level
			if (this.m_oTriggerLineSeries.SeekTriggerPos(
				out trigXPos, trigLevel, searchStart, 
				this.m_oAxisX.m_dScrollPos, this.m_enumEdge))
			{
				#region Successful seeking
				// calc new min and max values
				triggeredXPosition = trigXPos;
				// The crossing is placed at the trigger share of the width. Example: a crossing at
				// 50, width 100, 30 percent gives a new minimum of 20 and a new maximum of 120.
				double newMax = triggeredXPosition + ((100 - this.m_dTrigXPos) / 100) * axisXLen;
				double newMin = triggeredXPosition - (this.m_dTrigXPos / 100) * axisXLen;
				{
					// While the Minimum dependency property is set, the field maximum holds the
					// new value, so code run by that update sees the new range. The old maximum is
					// then put back until Maximum is assigned below.
					this.m_oAxisX.m_dMinimum = newMin;
					double oldMax = this.m_oAxisX.m_dMaximum;
					this.m_oAxisX.m_dMaximum = newMax;
					this.m_oAxisX.SetCurrentValue(AxisX.MinimumProperty, this.m_oAxisX.m_dMinimum);
					this.m_oAxisX.m_dMaximum = oldMax;
				}

				#region Call event
				// The event receives the found flag, trigger level, crossing position, trigger
				// series and chart, in the order of TrigPositionChangedHandler.
				this.m_oAxisX.m_chart.RaiseEvent(TriggeringPositionChanged, new object[] { true, 
					this.m_dTrigLevel, triggeredXPosition, this.m_oTriggerLineSeries, this.m_oAxisX.m_chart });
				#endregion
				// Maximum is assigned through the public property only after the event has been
				// raised.
				this.m_oAxisX.Maximum = newMax;
				return true;
				#endregion
			}
			else
			{
				#region Unsuccessful seeking
				#region CallEvent(false, this.m_dTrigLevel, trigPos, trigSeries)
				// On a failed search the axis is left unchanged, and handlers get false with
				// position 0.
				this.m_oAxisX.m_chart.RaiseEvent(TriggeringPositionChanged, new object[] { false, 
					this.m_dTrigLevel, triggeredXPosition, this.m_oTriggerLineSeries, this.m_oAxisX.m_chart });
				#endregion
				return false;
				#endregion
			}
		}
		#endregion

		#region AdjustTriggering()
		/// <summary>
		/// Called after the trigger level, position or series changes. The search result is not
		/// used; only the axis move and the event matter.
		/// </summary>
		internal void AdjustTriggering()
		{
			if (this.m_bTriggeringActive) 
			{
				double trigPos;
				SeekToTrigger(out trigPos);
			}
		}
		#endregion

		#region ChildPropertyChanged(object sender, object senderParent, uint eventID, string doWhat)
		/// <summary>
		/// A change to the major grid options drops both cached grid drawings. A change to the
		/// minor options drops only the minor reference. Every change is then forwarded to the axis
		/// with this object as the sender.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object senderParent, uint eventID, string doWhat)
		{
			if (senderParent == m_staticXGridMajorOptions)
			{
				if (m_oBmp_GridX_Major != null)
					m_oBmp_GridX_Major.Dispose();
				m_oBmp_GridX_Major = null;

				if (m_oBmp_GridX_Minor != null)
					m_oBmp_GridX_Minor.Dispose();
				m_oBmp_GridX_Minor = null;
			}
			else if (senderParent == m_staticXGridMinorOptions)
			{
				// Unlike the major branch, this branch clears the minor reference without
				// disposing it.
				m_oBmp_GridX_Minor = null;
			}
			// Without an axis, the change stops here, so nothing above this node is told.
			if (m_oAxisX != null)
				m_oAxisX.ChildPropertyChanged(this, senderParent, eventID, doWhat);
		}
		#endregion
		
		#region SetSubNodeOwners(IChartNodeInt newParent)
		/// <summary>
		/// Attaches this node to its parent and its grid children. It returns true when the base
		/// call, the first axis assignment or either child reports a change.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt newParent)
		{
			bool fill = base.SetSubNodeOwners(newParent);
			// The axis is taken from the first parent that is not this object. The direct cast
			// throws if that parent is not an AxisX.
			if (newParent != this && m_oAxisX == null)
			{
				m_oAxisX = (AxisX)newParent;
				fill = true;
			}
			// register child grid nodes
			if (this.m_staticXGridMajorOptions != null)
				fill |= this.m_staticXGridMajorOptions.SetSubNodeOwners(this);
			// The minor grid result is ORed in as well, so a change in either child makes the
			// whole call return true.
			if (this.m_staticXGridMinorOptions != null)
				fill |= this.m_staticXGridMinorOptions.SetSubNodeOwners(this);
			return fill;
		}
		#endregion

		#region ToString()
		/// <summary>
		/// Returns an empty string, so property editors that show ToString display no summary text
		/// for this node.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#endregion

		#region Events

		#region TriggeringPositionChanged
		#region Delegate		
		/// <summary>
		/// Delegate for event OnTrigPosChanged.
		/// </summary>
		[Description("Delegate for event OnTrigPosChanged.")]
		public delegate void TrigPositionChangedHandler(bool trigPosFound, double trigLevel, double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart);
		#endregion
		
		#region Event
		/// <summary>
		/// The triggering position has been changed.
		/// </summary>
		[Description("The triggering position has been changed.")]
		[Category("Events")]
		public event TrigPositionChangedHandler TriggeringPositionChanged;
		#endregion
		#endregion

		#endregion

		#region Properties
		
		#region TriggerSeriesType
		#region DependencyProperty Implementation

		/// <summary>
		/// The default matches the field default, so a new instance starts on sample data series.
		/// </summary>
		public static readonly DependencyProperty TriggerSeriesTypeProperty = DependencyProperty.Register("TriggerSeriesType", typeof(TriggeringSeriesType), typeof(Triggering), new PropertyMetadata(TriggeringSeriesType.SampleDataSeries, TrigSeriesTypePropertyChanged));

		// .NET Property wrapper
		[Description("Triggering series type.")]
		[DefaultValue(TriggeringSeriesType.SampleDataSeries)]
		public TriggeringSeriesType TriggerSeriesType
		{
			get
			{
				return (TriggeringSeriesType)GetValue(TriggerSeriesTypeProperty);
			}
			set
			{
				SetValue(TriggerSeriesTypeProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// Switching type keeps the current series only when it also belongs to the new type's
        /// list. The as casts in GetTrigSeriesIndex yield null for a series of another type, which
        /// the list lookup then does not find.
        /// </summary>
        internal static void TrigSeriesTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            TriggeringSeriesType newValue = (TriggeringSeriesType)dpea.NewValue;
            // Setting the value the field already holds does nothing; this includes the initial
            // SampleDataSeries.
            if (triggering.m_enumTriggerSeriesType == newValue)
                return;

            triggering.m_enumTriggerSeriesType = newValue;
            // Assigning the index runs SetTriggerLineSeries against the new type; an index of -1
            // clears the series.
            triggering.TriggerLineSeriesIndex = triggering.GetTrigSeriesIndex();
            // The index is read back from the resolved series, so the property matches what
            // SetTriggerLineSeries actually picked.
            triggering.UpdateTriggerIndex();
        }
		#endregion
		#endregion

		#region TriggerLineSeriesIndex
		#region DependencyProperty Implementation

		/// <summary>
		/// The default -1 means no trigger series is assigned.
		/// </summary>
		public static readonly DependencyProperty TriggerLineSeriesIndexProperty = DependencyProperty.Register("TriggerLineSeriesIndex", typeof(int), typeof(Triggering), new PropertyMetadata(-1, TriggerLineSeriesIndexPropertyChanged));

		// .NET Property wrapper
		[Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		[DefaultValue(-1)]
		public int TriggerLineSeriesIndex
		{
			get
			{
				return (int)GetValue(TriggerLineSeriesIndexProperty);
			}
			set
			{
				SetValue(TriggerLineSeriesIndexProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// No equality check is done here; SetTriggerLineSeries validates the value and may throw
        /// for an index outside the chosen list.
        /// </summary>
        internal static void TriggerLineSeriesIndexPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            triggering.SetTriggerLineSeries((int)dpea.NewValue);
        }
		#endregion
		#endregion

		#region TriggeringActive
		
		#region DependencyProperty Implementation
		
		/// <summary>
		/// Triggering starts off, matching the false default of the field.
		/// </summary>
		public static readonly DependencyProperty TriggeringActiveProperty = DependencyProperty.Register("TriggeringActive", typeof(bool), typeof(Triggering), new PropertyMetadata(false, TriggeringActivePropertyChanged));


		[Description("Is triggering active.")]
		[DefaultValue(false)]
		public bool TriggeringActive
		{
			get
			{
				return (bool)GetValue(TriggeringActiveProperty);
			}
			set
			{
				SetValue(TriggeringActiveProperty, value);
			}
		}
		#endregion // DependencyProperty implementation

		#region CLR accessor

		#endregion

		#region Callback
        /// <summary>
        /// Turning triggering on does not start a search; the next level, position or series
        /// change, or a direct SeekToTrigger call, does that.
        /// </summary>
        internal static void TriggeringActivePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            bool newValue = (bool)dpea.NewValue;
            if (triggering.m_bTriggeringActive == newValue)
                return;

            triggering.m_bTriggeringActive = newValue;
            // The change goes up through ChildPropertyChanged so the axis and chart learn of it.
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }
		#endregion
		#endregion
		
		#region Edge
		#region DependencyProperty Implementation

		/// <summary>
		/// The default edge value Raising matches the enum field default only if it is the first
		/// enum member.
		/// </summary>
		public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register("Edge", typeof(TriggeringEdge), typeof(Triggering), new PropertyMetadata(TriggeringEdge.Raising, EdgePropertyChanged));

		// .NET Property wrapper
		[Description("Triggering edge.")]
		[DefaultValue(TriggeringEdge.Raising)]
		public TriggeringEdge Edge
		{
			get
			{
				return (TriggeringEdge)GetValue(EdgeProperty);
			}
			set
			{
				SetValue(EdgeProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// The new edge is used by the next search and does not start one now.
        /// </summary>
        internal static void EdgePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            TriggeringEdge newValue = (TriggeringEdge)dpea.NewValue;
            if (triggering.m_enumEdge == newValue)
                return;

            triggering.m_enumEdge = newValue;
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }
		#endregion
		#endregion

		#region TriggeringXPosition
		#region DependencyProperty Implementation

		/// <summary>
		/// Registered through a ChartNode helper that also attaches CoerceTriggeringXPosition, so
		/// the stored value stays within 0 to 100.
		/// </summary>
		public static readonly DependencyProperty TriggeringXPositionProperty = ChartNode.RegisterDependencyProperty<double, Triggering>("TriggeringXPosition", 30, TriggeringXPositionPropertyChanged, CoerceTriggeringXPosition, null);

		// .NET Property wrapper
		[Description("Percents of graph width where the triggered position is drawn.")]
		[DefaultValue(typeof(double), "30")]
		public double TriggeringXPosition
		{
			get
			{
				return (double)GetValue(TriggeringXPositionProperty);
			}
			set
			{
				SetValue(TriggeringXPositionProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// The coerced value arrives here. The search is re-run before the change is reported, so
        /// listeners see the axis already moved.
        /// </summary>
        internal static void TriggeringXPositionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            double newValue = (double)dpea.NewValue;
            if (triggering.m_dTrigXPos == newValue)
                return;

            triggering.m_dTrigXPos = newValue;
            triggering.AdjustTriggering();
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }

        /// <summary>
        /// Clamps the percentage. For example, -5 becomes 0 and 150 becomes 100; values inside the
        /// range pass through unchanged.
        /// </summary>
        internal static object CoerceTriggeringXPosition(DependencyObject d, object objValue)
        {
            double value = (double)objValue;
            if (value < 0)
                value = 0;
            else if (value > 100)
                value = 100;
            return value;
        }
		#endregion
		#endregion
		
		#region TriggeringLevel
		#region DependencyProperty Implementation

		/// <summary>
		/// The level is in the Y axis units of the trigger series; the default 10 matches the
		/// field.
		/// </summary>
		public static readonly DependencyProperty TriggerLevelProperty = DependencyProperty.Register("TriggerLevel", typeof(double), typeof(Triggering), new PropertyMetadata(10.0, TriggeringLevelPropertyChanged));

		// .NET Property wrapper
		[Description("Trigger level in units of Y axis of triggering line series.")]
		[DefaultValue(typeof(double), "10")]
		public double TriggerLevel
		{
			get
			{
				return (double)GetValue(TriggerLevelProperty);
			}
			set
			{
				SetValue(TriggerLevelProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// The search is re-run at the new level first, and then the change is reported to the
        /// axis.
        /// </summary>
        internal static void TriggeringLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            double newValue = (double)dpea.NewValue;
            if (triggering.m_dTrigLevel == newValue)
                return;

            triggering.m_dTrigLevel = newValue;
            triggering.AdjustTriggering();
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }
		#endregion
		#endregion
		
		#region StaticMajorXGridOptions
		#region DependencyProperty Implementation

		/// <summary>
		/// The registered default is null, but Constructor sets a real options object through
		/// SetCurrentValue.
		/// </summary>
		public static readonly DependencyProperty StaticMajorXGridOptionsProperty = DependencyProperty.Register("StaticMajorXGridOptions", typeof(StaticXGrid), typeof(Triggering), new PropertyMetadata(null, StaticMajorXGridOptionsPropertyChanged));

		// .NET Property wrapper
		[Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMajorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMajorXGridOptionsProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// A new options object replaces the old one, or a null is swapped for defaults, and then
        /// the chart is notified. The previous options object is not disposed here.
        /// </summary>
        internal static void StaticMajorXGridOptionsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            StaticXGrid newValue = (StaticXGrid)dpea.NewValue;
            if (triggering.m_staticXGridMajorOptions == newValue)
                return;

            // Setting null reaches CreateStaticMajorXGrid, which sets the property again; the
            // nested callback sees the field already equal and returns.
            triggering.SetStaticMajorXGridOptions(newValue);
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }
		#endregion
		#endregion
		
		#region StaticMinorXGridOptions
		#region DependencyProperty Implementation

		/// <summary>
		/// Like the major options, this starts null and is set by Constructor, and null is later
		/// replaced with defaults.
		/// </summary>
		public static readonly DependencyProperty StaticMinorXGridOptionsProperty = DependencyProperty.Register("StaticMinorXGridOptions", typeof(StaticXGrid), typeof(Triggering), new PropertyMetadata(null, StaticMinorXGridOptionsPropertyChanged));

		// .NET Property wrapper
		[Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMinorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMinorXGridOptionsProperty, value);
			}
		}
		#endregion // DependencyProperty implementation
		#region CLR accessor

		#endregion		

		#region Callback
        /// <summary>
        /// Same flow as the major callback, but for the minor grid options field.
        /// </summary>
        internal static void StaticMinorXGridOptionsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpea)
        {
            Triggering triggering = (Triggering)obj;
            StaticXGrid newValue = (StaticXGrid)dpea.NewValue;
            if (triggering.m_staticXGridMinorOptions == newValue)
                return;

            triggering.SetStaticMinorXGridOptions((StaticXGrid)dpea.NewValue);
            triggering.ChildPropertyChanged(triggering, triggering, 0, null);
        }
		#endregion
		#endregion
        #endregion

        #region Help methods

        #region GetTrigSeriesIndex()
        /// <summary>
        /// Finds the position of the current trigger series in the list for the current type. It
        /// returns -1 when there is no axis, owning view or series, or when that list is null.
        /// </summary>
        internal int GetTrigSeriesIndex()
		{
			if (!(this.m_oAxisX == null || this.m_oAxisX.m_owner == null || this.m_oTriggerLineSeries == null))
			{
				// Point line series are handled before the switch, so that list is read without a
				// null check.
				if (this.m_enumTriggerSeriesType == TriggeringSeriesType.PointLineSeries)
				{
					return ((ViewXY)this.m_oAxisX.m_owner).m_listPointLineSeries.IndexOf(
						this.m_oTriggerLineSeries as PointLineSeries);
				}
				ViewXY viewXY = this.m_oAxisX.m_owner as ViewXY;
				switch (this.m_enumTriggerSeriesType)
				{
					case TriggeringSeriesType.SampleDataBlockSeries:
						return viewXY.m_listSampleDataBlockSeries == null ? -1 : viewXY.m_listSampleDataBlockSeries.IndexOf(this.m_oTriggerLineSeries as SampleDataBlockSeries);
					case TriggeringSeriesType.LiteLineSeries:
						return viewXY.m_listLiteLineSeries == null ? -1 : viewXY.m_listLiteLineSeries.IndexOf(this.m_oTriggerLineSeries as LiteLineSeries);
					case TriggeringSeriesType.DigitalLineSeries:
						return viewXY.m_listDigitalLineSeries == null ? -1 : viewXY.m_listDigitalLineSeries.IndexOf(this.m_oTriggerLineSeries as DigitalLineSeries);
				}
				// Any other type, sample data series included, falls through to the sample data
				// series list.
				if (viewXY.m_listSampleDataSeries == null)
					return -1;
				return viewXY.m_listSampleDataSeries.IndexOf(
					this.m_oTriggerLineSeries as SampleDataSeries);
			}
			else
				return -1;
		}
		#endregion
		
		#region UpdateTrigIndex()
		/// <summary>
		/// Uses SetCurrentValue, so the index property follows the resolved series; it still runs
		/// the index callback when the value changes.
		/// </summary>
		internal void UpdateTriggerIndex()
		{
		    SetCurrentValue(TriggerLineSeriesIndexProperty, GetTrigSeriesIndex());
		}
		#endregion				

        #endregion

		#region Algorithm base functions
		/// <summary>
		/// The Freezable cloning path creates a plain instance here and then copies the values onto
		/// it.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new Triggering();
		}
		/// <summary>
		/// The clone refers to the same trigger series and axis objects as the source, because only
		/// the references are assigned.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			var triggerLineSeries = sourceFreezable as Triggering;
			this.m_oTriggerLineSeries = triggerLineSeries.m_oTriggerLineSeries;
			this.m_oAxisX = triggerLineSeries.m_oAxisX;
		}
		#endregion
	}
	#endregion
}
