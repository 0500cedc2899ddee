/*
 * Holds oscilloscope-style trigger settings for an X axis as WPF dependency properties, and
 * mirrors each value in an internal field that the change callbacks update only when it differs.
 * When triggering is active, changing the level, the position or the series index runs a trigger
 * seek. The seek asks the selected series for a level crossing in a window before the scroll
 * position, then moves the axis minimum and maximum so that the crossing lands at the configured
 * percent of the width, and raises TriggeringPositionChanged through the chart. The series is
 * chosen by an index into the view's list for the current series type. The axis comes from the
 * constructor or from INH_SetParent, and seeking uses it. Two StaticXGrid children describe the
 * major and minor grid lines, and replacing either one drops the cached native grid arrays.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.PlatformNET;
using ElvaRo.PlatformNET.Chart;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[Description("Triggered oscilloscope view options.")]
	[Serializable]
	public class Triggering : ChartNode
	{
		#region Public properties and events

		[Description("Triggering series type.")]
		public TriggeringSeriesType TriggerSeriesType
		{
			// Reads the dependency property value; internal code reads the mirrored
			// m_enumTriggerSeriesType field instead.
			get { return (TriggeringSeriesType)GetValue(TriggerSeriesTypeProperty); }
			set { SetValue(TriggerSeriesTypeProperty, (System.Enum)value); }
		}
		public static readonly DependencyProperty TriggerSeriesTypeProperty = DependencyProperty.Register("TriggerSeriesType", typeof(TriggeringSeriesType), typeof(Triggering),
			new PropertyMetadata(TriggeringSeriesType.SampleDataSeries, new PropertyChangedCallback(DP_TriggeringType)));
		static void DP_TriggeringType(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			TriggeringSeriesType type = (TriggeringSeriesType)xdpa.NewValue;

			// This equality check makes a repeated callback with the value already stored do
			// nothing, so the series lookup below is not redone.
			if (triggering.m_enumTriggerSeriesType == type)	return;
			triggering.m_enumTriggerSeriesType = type;
			
			// FindSeriesIndex_InView works against the newly stored type, so a series of another
			// type gives -1, and index -1 clears the trigger series. The public setter is used
			// first, and SeriesIndexChanged then pushes the same lookup again through
			// SetCurrentValue.
			triggering.TriggerLineSeriesIndex = triggering.FindSeriesIndex_InView();
			triggering.SeriesIndexChanged();
		}

		[Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		public Int32 TriggerLineSeriesIndex
		{
			get { return (Int32)GetValue(TriggerLineSeriesIndexProperty); }
			set { SetValue(TriggerLineSeriesIndexProperty, (Int32)value); }
		}
		public static readonly DependencyProperty TriggerLineSeriesIndexProperty = DependencyProperty.Register("TriggerLineSeriesIndex", typeof(Int32), typeof(Triggering),
			new PropertyMetadata((Int32)(-1), new PropertyChangedCallback(DP_TriggerLineSeriesIndex)));
		/// <summary>
		/// This callback has no equality check of its own, so every index change is forwarded to
		/// SetTriggerSeriesIndex. That method can throw when the index does not match a series in
		/// the view.
		/// </summary>
		static void DP_TriggerLineSeriesIndex(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			Int32 index = (int)xdpa.NewValue;
			
			triggering.SetTriggerSeriesIndex(index);
		}

		[Description("Is triggering active.")]
		public Boolean TriggeringActive
		{
			get { return (Boolean)GetValue(TriggeringActiveProperty); }
			set { SetValue(TriggeringActiveProperty, (Boolean)value); }
		}
		public static readonly DependencyProperty TriggeringActiveProperty = DependencyProperty.Register("TriggeringActive", typeof(Boolean), typeof(Triggering),
			new PropertyMetadata((Boolean)false, new PropertyChangedCallback(DP_TriggeringActive)));
		static void DP_TriggeringActive(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering trigering = (Triggering)xdp;
			Boolean act = (Boolean)xdpa.NewValue;

			// Toggling only refreshes bindings and does not seek. With triggering switched on, a
			// seek happens on the next level, position or index change, or on an explicit
			// SeekToTrigger call.
			if (trigering.m_bTriggeringActive == act) return;
			trigering.m_bTriggeringActive = act;

			trigering.UpdateBindings(0U, null);
		}

		[Description("Triggering edge.")]
		public TriggeringEdge Edge
		{
			get { return (TriggeringEdge)GetValue(EdgeProperty); }
			set { SetValue(EdgeProperty, (System.Enum)value); }
		}
		public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register("Edge", typeof(TriggeringEdge), typeof(Triggering),
			new PropertyMetadata(TriggeringEdge.Raising, new PropertyChangedCallback(DP_Edge)));
		static void DP_Edge(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			TriggeringEdge edge = (TriggeringEdge)xdpa.NewValue;
			
			if (triggering.m_enumEdge == edge) return;
			triggering.m_enumEdge = edge;

			triggering.UpdateBindings(0U, null);
		}

		[Description("Percents of graph width where the triggered position is drawn.")]
		public Double TriggeringXPosition
		{
			get { return (Double)GetValue(TriggeringXPositionProperty); }
			set { SetValue(TriggeringXPositionProperty, value); }
		}
		/// <summary>
		/// DP_GET receives the object-returning overload below as its casting delegate, together
		/// with a default of 30 percent.
		/// </summary>
		public static readonly DependencyProperty TriggeringXPositionProperty = ChartNode.DP_GET<double, Triggering>("TriggeringXPosition", 30.0,
			new PropertyChangedCallback(DP_TriggeringXPosition), new ChartNode.D_Casting(DP_TriggeringXPosition), null);
		static void DP_TriggeringXPosition(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			Double xpos = (double)xdpa.NewValue;
			
			if (triggering.m_dTrigXPos == xpos) return;
			triggering.m_dTrigXPos = xpos;

			// The seek runs before the bindings update, so that when triggering is active,
			// bindings already see the moved axis range.
			triggering.ProcessingInvoke();
			triggering.UpdateBindings(0U, null);
		}
		/// <summary>
		/// Clamps the position into the 0 to 100 percent range. For example, 130 becomes 100, -5
		/// becomes 0, and 45 passes through unchanged.
		/// </summary>
		static object DP_TriggeringXPosition(DependencyObject xdp, object xvalue)
		{
			Double val = (double)xvalue;
			if (val < 0) val = 0;
			else if (val > 100) val = 100;
			return val;
		}

		[Description("Trigger level in units of Y axis of triggering line series.")]
		public Double TriggerLevel
		{
			get { return (Double)GetValue(TriggerLevelProperty); }
			set { SetValue(TriggerLevelProperty, (Double)value); }
		}
		public static readonly DependencyProperty TriggerLevelProperty = DependencyProperty.Register("TriggerLevel", typeof(Double), typeof(Triggering),
			new PropertyMetadata((double)10.0, new PropertyChangedCallback(DP_TriggerLevel)));
		static void DP_TriggerLevel(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			Double level = (double)xdpa.NewValue;
			
			if (triggering.m_dTrigLevel == level) return;
			triggering.m_dTrigLevel = level;

			// The level is in Y units of the trigger series. A change re-seeks at once when
			// triggering is active.
			triggering.ProcessingInvoke();
			triggering.UpdateBindings(0U, null);
		}

		[Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions
		{
			get { return (StaticXGrid)GetValue(StaticMajorXGridOptionsProperty); }
			set { SetValue(StaticMajorXGridOptionsProperty, value); }
		}
		public static readonly DependencyProperty StaticMajorXGridOptionsProperty = DependencyProperty.Register("StaticMajorXGridOptions", typeof(StaticXGrid), typeof(Triggering),
			new PropertyMetadata(null, new PropertyChangedCallback(DP_StaticMajorXGridOptions)));
		/// <summary>
		/// A null value is not stored as null. DPA_StaticMajorXGridOptions builds fresh default
		/// major options instead.
		/// </summary>
		static void DP_StaticMajorXGridOptions(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			StaticXGrid xgrid = (StaticXGrid)xdpa.NewValue;
			
			if (triggering.m_staticXGridMajorOptions == xgrid) return;
			// The field must be assigned before UpdateBindings. When the value is null, the nested
			// SetCurrentValue in InitMajorGridOptions re-enters this callback, and it then returns
			// at the equality check.
			triggering.DPA_StaticMajorXGridOptions(xgrid);

			triggering.UpdateBindings(0U, null);
		}

		[Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions
		{
			get { return (StaticXGrid)GetValue(StaticMinorXGridOptionsProperty); }
			set { SetValue(StaticMinorXGridOptionsProperty, (StaticXGrid)value); }
		}
		public static readonly DependencyProperty StaticMinorXGridOptionsProperty = DependencyProperty.Register("StaticMinorXGridOptions", typeof(StaticXGrid), typeof(Triggering),
			new PropertyMetadata(null, new PropertyChangedCallback(DP_StaticMinorXGridOptions)));
		static void DP_StaticMinorXGridOptions(DependencyObject xdp, DependencyPropertyChangedEventArgs xdpa)
		{
			Triggering triggering = (Triggering)xdp;
			StaticXGrid xgrid = (StaticXGrid)xdpa.NewValue;
			
			if (triggering.m_staticXGridMinorOptions == xgrid) return;
			// Works the same way as the major grid path: a null value is replaced by default minor
			// options created in InitMinorGridOptions.
			triggering.DPA_StaticMinorXGridOptions((StaticXGrid)xdpa.NewValue);

			triggering.UpdateBindings(0U, null);
		}
		
		/// <summary>
		/// Triggering position event.
		/// </summary>
		[Category("Events"), Description("The triggering position has been changed.")]
		public event TrigPositionChangedHandler TriggeringPositionChanged;
		/// <summary>
		/// Delegate for event OnTrigPosChanged.
		/// </summary>
		[Description("Delegate for event OnTrigPosChanged.")]
		public delegate void TrigPositionChangedHandler(Boolean trigPosFound, Double trigLevel, Double triggeredXPosition, SeriesXY.ILevelTriggable triggerSeries, LanneRen chart);

		#endregion



		#region series index

		/// <summary>
		/// Sets the Triggers onto right series if user has changed series type.
		/// Finds the right series.
		/// </summary>
		private void SeriesIndexChanged() 
		{
			// Uses the currently assigned series to recompute its position in the list for the
			// current type, or -1 if there is none.
			int index = FindSeriesIndex_InView();
			SetCurrentValue(Triggering.TriggerLineSeriesIndexProperty, (Int32)index);		// SeriesIndex changed -> call DP_TriggerLineSeriesIndex
		}

		#endregion

		#region child events

		/// <summary>
		/// Routes notifications from children. Grid option changes drop the cached native arrays so
		/// they are rebuilt, and every notification is then forwarded to the owning axis.
		/// </summary>
		internal override void INH_ChildEvent(Object xsender, Object xchild, UInt32 xnotification, String xspchSection)
		{	
			// A major grid change drops both arrays, because the minor array is also released
			// here. A minor grid change drops only the minor array.
			if (xchild == m_staticXGridMajorOptions)
			{
				if (m_hIntArrayMajor != null) m_hIntArrayMajor.Dispose();
				m_hIntArrayMajor = null;
				if (m_hDblArrayMinor != null) m_hDblArrayMinor.Dispose();
				m_hDblArrayMinor = null;
			}
			else if (xchild == m_staticXGridMinorOptions)
			{
				if (m_hDblArrayMinor != null) m_hDblArrayMinor.Dispose();
				m_hDblArrayMinor = null;
			}

			// When SetTriggerSeriesIndex passes this object as the child, neither grid branch
			// matches, so only this forward runs.
			if (m_axisX != null) m_axisX.INH_ChildEvent(this, xchild, xnotification, xspchSection);
		}

		#endregion






		#region fields

		/// <summary>
		/// Holds the resolved series used for level seeking. It is null when the index is -1, and
		/// it is not serialized, so it is resolved again against the view.
		/// </summary>
		[NonSerialized]
		internal SeriesXY.ILevelTriggable			TRIGGERLINESERIES_PARENT = null;

		/// <summary>
		/// The m_ fields below mirror the dependency properties. Their initial values match the
		/// registered defaults: SampleDataSeries, -1, 30 percent and level 10.
		/// </summary>
		internal Boolean							m_bTriggeringActive;
		internal TriggeringEdge						m_enumEdge;

		internal StaticXGrid						m_staticXGridMajorOptions;
		internal StaticXGrid						m_staticXGridMinorOptions;

		internal TriggeringSeriesType				m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
		internal Int32								m_iTriggerLineSeriesIndex = -1;
		internal double								m_dTrigXPos = 30.0;
		internal double								m_dTrigLevel = 10.0;
		[NonSerialized]
		private object								mTriggeringGridDataSync = new object();
		/// <summary>
		/// Axis that has triggering.
		/// </summary>
		[NonSerialized]
		internal Axes.AxisX							m_axisX;
		/// <summary>
		/// Cached native arrays for grid drawing. Shown code only disposes and nulls them, in
		/// INH_ChildEvent, ClearGridArrays and Dispose.
		/// </summary>
		[NonSerialized]
		internal NativeArray						m_hDblArrayMinor;
		[NonSerialized]
		internal NativeArray						m_hIntArrayMajor;


		#endregion

		#region constructors / deconstructors

		/// <summary>
		/// Constructs only styling options.
		/// AxisX has to be given to all other functions to prohibit memory leak.
		/// </summary>
		public Triggering()
		{
			// Without an axis, m_axisX stays null until INH_SetParent assigns it. Until then
			// SetTriggerSeriesIndex only stores the index.
			InitObjectMembers();
		}

		/// <summary>
		/// Constructs Triggering oscilloscope view
		/// and adds it into specified X axis.
		/// </summary>
		/// <param name="axisX">
		/// Axis into what the Triggering is added.
		/// </param>
		public Triggering(Axes.AxisX axisX)
			: base(axisX)
		{
			// The axis must be stored before InitObjectMembers so the grid options are created
			// with this object already attached to its axis.
			m_axisX = axisX;
			InitObjectMembers();
		}

		/// <summary>
		/// Destructor sequence that prohibits memory leak.
		/// </summary>
		protected override void Dispose(bool disposeManagedResources)
		{
			// Disposes the native arrays and grid children only on the managed path, but clears
			// all references on both paths so no series or axis stays reachable from here.
			if (disposeManagedResources)
			{
				if (m_hIntArrayMajor != null) m_hIntArrayMajor.Dispose();
				if (m_hDblArrayMinor != null) m_hDblArrayMinor.Dispose();
				if (m_staticXGridMajorOptions != null) m_staticXGridMajorOptions.Dispose();
				if (m_staticXGridMinorOptions != null) m_staticXGridMinorOptions.Dispose();
			}
			m_hIntArrayMajor = null;
			m_hDblArrayMinor = null;
			TRIGGERLINESERIES_PARENT = null;
			m_axisX = null;
			m_staticXGridMajorOptions = null;
			m_staticXGridMinorOptions = null;
			
			base.Dispose(disposeManagedResources);
		}

		/// <summary>
		/// Clears arrays that are used for axis grid drawing.
		/// </summary>
		internal void ClearGridArrays()
		{
			if (m_hIntArrayMajor != null) m_hIntArrayMajor.Dispose();
			m_hIntArrayMajor = null;
			if (m_hDblArrayMinor != null) m_hDblArrayMinor.Dispose();
			m_hDblArrayMinor = null;
		}

		private void InitObjectMembers()
		{
			InitMajorGridOptions();
			InitMinorGridOptions();
		}
		private void InitMajorGridOptions()
		{
			// Default major grid: 10 divisions, dotted with pattern scale 2, hidden, and orange at
			// alpha 160, more opaque than the minor grid's alpha 50.
			m_staticXGridMajorOptions = new StaticXGrid(this);
			m_staticXGridMajorOptions.m_bBehind = false;
			m_staticXGridMajorOptions.m_uiDivCount = 10U;
			m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMajorOptions.m_iPatternScale = 2;
			m_staticXGridMajorOptions.m_bVisible = false;
			ChartTools.CalcSolidColor(ref m_staticXGridMajorOptions.m_color, ColorRD.FromArgb(160, ColorRD.Orange), ref m_staticXGridMajorOptions.m_colorUI);

			// Copies each field into the matching dependency property with SetCurrentValue, so the
			// property values agree with the fields that were set directly above.
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.BehindProperty, (Boolean)m_staticXGridMajorOptions.m_bBehind);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, (UInt32)m_staticXGridMajorOptions.m_uiDivCount);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.PatternProperty, (LinePattern)m_staticXGridMajorOptions.m_enumPattern);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.PatternScaleProperty, (Int32)m_staticXGridMajorOptions.m_iPatternScale);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.VisibleProperty, (Boolean)m_staticXGridMajorOptions.m_bVisible);
			m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.ColorProperty, (Color)ChartVisualElement.ColorRDToWPFColor(m_staticXGridMajorOptions.m_color));

			// The field already holds this grid, so the change callback returns at its equality
			// check and does not call UpdateBindings during construction.
			SetCurrentValue(StaticMajorXGridOptionsProperty, (StaticXGrid)m_staticXGridMajorOptions);
		}
		private void InitMinorGridOptions()
		{
			m_staticXGridMinorOptions = new StaticXGrid(this);
			m_staticXGridMinorOptions.m_bBehind = false;
			// Default minor grid: 3 divisions, dotted with pattern scale 1, hidden, and orange at
			// alpha 50.
			m_staticXGridMinorOptions.m_uiDivCount = 3U;
			m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMinorOptions.m_iPatternScale = 1;
			m_staticXGridMinorOptions.m_bVisible = false;
			ChartTools.CalcSolidColor(ref m_staticXGridMinorOptions.m_color, ColorRD.FromArgb(50, ColorRD.Orange), ref m_staticXGridMinorOptions.m_colorUI);

			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.BehindProperty, (Boolean)m_staticXGridMinorOptions.m_bBehind);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, (UInt32)m_staticXGridMinorOptions.m_uiDivCount);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.PatternProperty, (LinePattern)m_staticXGridMinorOptions.m_enumPattern);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.PatternScaleProperty, (Int32)m_staticXGridMinorOptions.m_iPatternScale);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.VisibleProperty, (Boolean)m_staticXGridMinorOptions.m_bVisible);
			m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.ColorProperty, (Color)ChartVisualElement.ColorRDToWPFColor(m_staticXGridMinorOptions.m_color));

			SetCurrentValue(StaticMinorXGridOptionsProperty, (StaticXGrid)m_staticXGridMinorOptions);
		}

		#endregion




		#region object member functions

		/// <summary>
		/// Sets index of triggerable series.
		/// </summary>
		/// <param name="index"></param>
		private void SetTriggerSeriesIndex(Int32 index)
		{
			// With no axis or view, the lookup and its range check are skipped and only the index
			// is stored.
			if (m_axisX != null && m_axisX.VIEW != null)
			{
				ViewXY pView = (ViewXY)m_axisX.VIEW;
				SeriesXY.ILevelTriggable oldSeries = TRIGGERLINESERIES_PARENT;

				// finds the right series, 
				// throws if series is not found or not right type
				Boolean found = false;
				// An index of -1 always succeeds and removes the trigger series.
				if (index == -1)
				{
					TRIGGERLINESERIES_PARENT = null;
					found = true;
				}
				else
				{
					// Only the list for the current series type is searched. For example, index 2
					// with SampleDataSeries succeeds only when the view has at least three sample
					// data series.
					switch (m_enumTriggerSeriesType)
					{
						case TriggeringSeriesType.PointLineSeries:
						{
							if (index >= 0 && index < pView.m_listPointLineSeries.Count) 
							{
								TRIGGERLINESERIES_PARENT = pView.m_listPointLineSeries[index];
								found = true;
							}
							break;
						}
						case TriggeringSeriesType.SampleDataSeries:
						{
							if (pView.m_listSampleDataSeries != null && index >= 0 && index < pView.m_listSampleDataSeries.Count)
							{
								TRIGGERLINESERIES_PARENT = pView.m_listSampleDataSeries[index];
								found = true;
							}
							break;
						}
						case TriggeringSeriesType.SampleDataBlockSeries:
						{
							if (pView.m_listSampleDataBlockSeries != null && index >= 0 && index < pView.m_listSampleDataBlockSeries.Count)
							{
								TRIGGERLINESERIES_PARENT = pView.m_listSampleDataBlockSeries[index];
								found = true;
							}
							break;
						}
						case TriggeringSeriesType.LiteLineSeries:
						{
							if (pView.m_listLiteLineSeries != null && index >= 0 && index < pView.m_listLiteLineSeries.Count)
							{
								TRIGGERLINESERIES_PARENT = pView.m_listLiteLineSeries[index];
								found = true;
							}
							break;
						}
						case TriggeringSeriesType.DigitalLineSeries:
						{
							if (pView.m_listDigitalLineSeries != null && index >= 0 && index < pView.m_listDigitalLineSeries.Count)
							{
								TRIGGERLINESERIES_PARENT = pView.m_listDigitalLineSeries[index];
								found = true;
							}
							break;
						}
					}
				}
				// A non-negative index with no matching series throws here, before
				// m_iTriggerLineSeriesIndex is updated.
				if (found == false) throw new Exception("WPFChartingMVVM: Triggering series index is out of range.");
				// Notifies the axis only when a different series was resolved, so reassigning the
				// same series sends no notification.
				if (TRIGGERLINESERIES_PARENT != oldSeries) INH_ChildEvent(this, this, 0, "");
			}

			// The index is stored even without a view, and then a seek runs if triggering is
			// active.
			m_iTriggerLineSeriesIndex = index;
			ProcessingInvoke();
		}

		/// <summary>
		/// Sets major grid options.
		/// </summary>
		/// <param name="staticXGrid"></param>
		private void DPA_StaticMajorXGridOptions(StaticXGrid staticXGrid)
		{
			m_staticXGridMajorOptions = staticXGrid;
			if(m_staticXGridMajorOptions != null)
			{
				// Attaches the supplied grid to this node. INH_SetParent also attaches both grid
				// children whenever this object gets a parent.
				m_staticXGridMajorOptions.INH_SetParent(this);
			}
			else
			{
				InitMajorGridOptions();
			}
		}

		/// <summary>
		/// Sets minor grid options.
		/// </summary>
		/// <param name="staticXGrid"></param>
		private void DPA_StaticMinorXGridOptions(StaticXGrid staticXGrid)
		{
			m_staticXGridMinorOptions = staticXGrid;
			if(m_staticXGridMinorOptions != null)
			{
				m_staticXGridMinorOptions.INH_SetParent(this);
			}
			else
			{
				InitMinorGridOptions();
			}
		}

		#endregion

		#region triggering fuctions

		/// <summary>
		/// Moves the displayable area so that the first trigger level
		/// change point after current minimum of X axis is drawn to TriggeringPosition.
		/// </summary>
		/// <param name="triggeredXPosition">Position in scale units of Trigger line</param>
		/// <returns>Is the level change position found.</returns>
		public Boolean SeekToTrigger(out Double triggeredXPosition)
		{
			// The output is 0 whenever the method returns false, including the early returns
			// below, which send no event.
			triggeredXPosition = 0.0;
			if (m_bTriggeringActive == false) return false;
			SeriesXY.SeriesBaseXY triggerSeries = TRIGGERLINESERIES_PARENT as SeriesXY.SeriesBaseXY;
			// Both early exits come before any use of m_axisX. After them, the code reads the axis
			// range, the scroll position and the chart from m_axisX.
			if (triggerSeries == null || triggerSeries.VIEW == null) return false;

			Double range = m_axisX.m_dMaximum - m_axisX.m_dMinimum;
			Double level = m_dTrigLevel;
			// Searches a window that ends at the scroll position. For example, with range 10,
			// scroll position 10 and position 30, the window runs from 10 - 20 + 3 = -7 to 10.
			Double start = m_axisX.m_dScrollPos - 2.0*range + (m_dTrigXPos/100.0)*range;
			Double end = m_axisX.m_dScrollPos;
			Double tempTrigPos;
			
			if (TRIGGERLINESERIES_PARENT.SeekTriggerPos(out tempTrigPos, level, start, end, m_enumEdge))
			{
				triggeredXPosition = tempTrigPos;
				// For example, with a crossing at 2, range 10 and position 30, newMax is 2 + 7 = 9
				// and the minimum is 2 - 3 = -1. The crossing then sits 3/10, or 30 percent, into
				// the width.
				Double newMax = triggeredXPosition + ((100.0-m_dTrigXPos)/100.0)*range;
				m_axisX.m_dMinimum = triggeredXPosition - (m_dTrigXPos/100.0)*range;

				// The maximum field holds newMax only while Minimum is pushed through its
				// dependency property, then the old value is restored. The Maximum setter below
				// then applies newMax.
				Double tempMax = m_axisX.m_dMaximum;
				m_axisX.m_dMaximum = newMax;					// enough that DP notices change
				m_axisX.SetCurrentValue(Axes.AxisBase.MinimumProperty, (double)m_axisX.m_dMinimum);
				m_axisX.m_dMaximum = tempMax;

				// The argument order matches TrigPositionChangedHandler: found flag, level,
				// position, series, chart.
				m_axisX.CHART.SendMessage(TriggeringPositionChanged, new Object[] {
					(Boolean)true, (Double)m_dTrigLevel, (Double)triggeredXPosition, TRIGGERLINESERIES_PARENT, m_axisX.CHART});
				m_axisX.Maximum = newMax;
				return true;
			}
			else
			{
				// When no crossing is found, the event is still sent with found set to false and
				// position 0, and the axis range is left unchanged.
				m_axisX.CHART.SendMessage(TriggeringPositionChanged, new Object[] {
					(Boolean)false, (Double)m_dTrigLevel, (Double)triggeredXPosition, TRIGGERLINESERIES_PARENT, m_axisX.CHART});
				return false;
			}
		}

		/// <summary>
		/// Invokes update of triggering point 
		/// at chart and sends processing message when triggering changes.
		/// </summary>
		private void ProcessingInvoke()
		{
			if (m_bTriggeringActive == true)
			{
				// The seek result is discarded. Listeners learn the outcome through
				// TriggeringPositionChanged.
				double trigoutX;
				SeekToTrigger(out trigoutX);
			}
		}
		
		#endregion


		#region object overrides

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#endregion






		/// <summary>
		/// Only PointLineSeries and SampleDataSeries are searched. Returns -1 when there is no axis,
		/// view or series, when the series is not of the current type (as after a type change), or
		/// when the series is not in the list.
		/// </summary>
		internal int FindSeriesIndex_InView()
		{
			if (m_axisX != null && m_axisX.VIEW != null && TRIGGERLINESERIES_PARENT != null)
			{
				if (m_enumTriggerSeriesType == TriggeringSeriesType.PointLineSeries)
					return (TRIGGERLINESERIES_PARENT is SeriesXY.PointLineSeries) ? ((ViewXY)m_axisX.VIEW).m_listPointLineSeries.IndexOf((SeriesXY.PointLineSeries)TRIGGERLINESERIES_PARENT) : -1;

				ViewXY view = m_axisX.VIEW as ViewXY;
				if (view.m_listSampleDataSeries == null || m_enumTriggerSeriesType != TriggeringSeriesType.SampleDataSeries || !(TRIGGERLINESERIES_PARENT is SeriesXY.SampleDataSeries)) return -1;
				return view.m_listSampleDataSeries.IndexOf((SeriesXY.SampleDataSeries)TRIGGERLINESERIES_PARENT);
			}

			return -1;
		}

		internal override bool INH_SetParent(IChartNodeInt parent)
		{
			bool hit = base.INH_SetParent(parent);
			// The parent is cast to AxisX only while no axis is set, so a parent of another type
			// makes the cast throw. A later parent does not replace an axis that is already set.
			if (parent != this && m_axisX == null)
			{
				m_axisX = (Axes.AxisX)parent;
				hit = true;
			}
			
			// The hit results from both grids are combined with OR, so a hit on either grid makes
			// the whole call report one.
			if (m_staticXGridMajorOptions != null) hit |= m_staticXGridMajorOptions.INH_SetParent(this);
			if (m_staticXGridMinorOptions != null) hit |= m_staticXGridMinorOptions.INH_SetParent(this);

			return hit;
		}

		protected override Freezable CreateInstanceCore()
		{
			// A new instance builds its own default grid options. ClonePrivates then carries over
			// the references that dependency properties do not hold.
			return new Triggering();
		}
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			Triggering cloneSource = sourceFreezable as Triggering;

			// The series and the axis are shared by reference with the source object, not copied,
			// so the clone triggers on the same series of the same axis.
			TRIGGERLINESERIES_PARENT =
				cloneSource.TRIGGERLINESERIES_PARENT;
			m_axisX =
				cloneSource.m_axisX;
		}
	}
}
