/*
 * Keeps an oscilloscope-style trigger for one X axis: when active, it finds where a chosen series
 * crosses a level on a given edge and moves the axis so that crossing sits at a set percentage of
 * the visible width. The trigger series is looked up by type and index in the axis's parent
 * ViewXY. Setters for the active flag, level, edge and position store the value, re-seek if
 * active, then pass the change up through ExecPropertyChanged to the owning axis. It also owns the
 * major and minor static X grid options and the cached filled grids built from them, which are
 * dropped whenever those options report a change.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.TypeConverters;
using FilledGrid = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[Serializable()]
	[TypeConverter( typeof(GeneralTypeConverter) )]
	[Description( "Triggered oscilloscope view options." )]
	public class Triggering : ChartNode
	{
		/// <summary>
		/// Delegate for event OnTrigPosChanged.
		/// </summary>
		[Description( "Delegate for event OnTrigPosChanged." )]
		public delegate void TrigPositionChangedHandler( bool trigPosFound, double trigLevel, double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart );

		/// <summary>
		/// The triggering position has been changed.
		/// </summary>
		[Category( "Events" )]
		[Description( "The triggering position has been changed." )]
		public event TrigPositionChangedHandler TriggeringPositionChanged;

		#region internal members

		/// <summary>
		/// Owning axis. Its parent is cast to ViewXY for series lookup, and SeekToTrigger reads its
		/// range and scroll position and writes its minimum and maximum. It is not serialized, so
		/// after deserialization it stays null until ChangeParentChartNode supplies it.
		/// </summary>
		[NonSerialized]
		internal AxisX m_axisX = null;

		/// <summary>
		/// Cached filled grids built from the static grid options. They are disposed and set to
		/// null when the major options change, and through DisposeFilledGrids.
		/// </summary>
		[NonSerialized]
		internal FilledGrid m_filledXGridMajor = null;

		[NonSerialized]
		internal FilledGrid m_filledXGridMinor = null;

		/// <summary>
		/// Chooses which ViewXY series list TriggerLineSeriesIndex refers to.
		/// </summary>
		internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;

		/// <summary>
		/// Series used for triggering. Own must be on m_viewXY.
		/// </summary>
		[NonSerialized]
		internal ILevelTriggable m_triggerLineSeries = null;

		/// <summary>
		/// Stored index. The getter returns it only when the live series cannot be resolved from
		/// the view.
		/// </summary>
		internal int m_iTriggerLineSeriesIndex = -1;

		internal bool m_bTriggeringActive = false;

		/// <summary>
		/// Percentage (0–100) of the visible X width at which the found trigger point is placed.
		/// </summary>
		internal double m_dTrigXPos = 30.0;

		internal double m_dTrigLevel = 10.0;

		internal TriggeringEdge m_enumEdge = TriggeringEdge.Raising;

		internal StaticXGrid m_staticXGridMajorOptions = null;
		internal StaticXGrid m_staticXGridMinorOptions = null;

		#endregion

		/// <summary>
		/// Create a new instance of Triggering class.
		/// </summary>
		public Triggering()
		{
			Init();
		}

		/// <summary>
		/// Create a new instance of Triggering class.
		/// </summary>
		public Triggering( AxisX axisX ) : base( axisX )
		{
			m_axisX = axisX;
			Init();
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Dispose Triggering class.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child objects are disposed only when disposing is true. The references below are
			// cleared in both cases.
			if( disposing )
			{
				if( m_filledXGridMajor != null )
					m_filledXGridMajor.Dispose();

				if( m_filledXGridMinor != null )
					m_filledXGridMinor.Dispose();


				if( m_staticXGridMajorOptions != null )
					m_staticXGridMajorOptions.Dispose();
				if( m_staticXGridMinorOptions != null )
					m_staticXGridMinorOptions.Dispose();
			}

			m_filledXGridMajor = null;
			m_filledXGridMinor = null;

			m_triggerLineSeries = null;
			m_axisX = null;

			m_staticXGridMajorOptions = null;
			m_staticXGridMinorOptions = null;

			// trig
			m_triggerLineSeries = null;
			base.Dispose( disposing );
		}

		/// <summary>
		/// Drops both cached grids and nulls them, so a second call does nothing.
		/// </summary>
		internal void DisposeFilledGrids()
		{
			if( m_filledXGridMajor != null )
				m_filledXGridMajor.Dispose();
			m_filledXGridMajor = null;

			if( m_filledXGridMinor != null )
				m_filledXGridMinor.Dispose();
			m_filledXGridMinor = null;
		}

		private void Init()
		{
			// Defaults: the major grid has 10 divisions and the minor grid 3. Both are dotted,
			// hidden and orange, with alpha 160 for major and 50 for minor.
			SetDefaultStaticXGridMajor();
			SetDefaultStaticXGridMinor();
		}

		private void SetDefaultStaticXGridMajor()
		{
			#region static major grid
			{
				m_staticXGridMajorOptions = new StaticXGrid( this );
				m_staticXGridMajorOptions.m_bBehind = false;
				m_staticXGridMajorOptions.m_uiDivCount = 10;
				m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
				m_staticXGridMajorOptions.m_iPatternScale = 2;
				m_staticXGridMajorOptions.m_bVisible = false;
				// AssignColor receives both the rendering color field and the UI color field, so
				// they are set together.
				ChartTools.AssignColor( ref m_staticXGridMajorOptions.m_color, ColorRD.FromArgb(160, ColorRD.Orange), ref m_staticXGridMajorOptions.m_colorUI );
			}
			#endregion
		}

		private void SetDefaultStaticXGridMinor()
		{
			#region static minor grid
			{
				m_staticXGridMinorOptions = new StaticXGrid( this );
				m_staticXGridMinorOptions.m_bBehind = false;
				m_staticXGridMinorOptions.m_uiDivCount = 3;
				m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
				m_staticXGridMinorOptions.m_iPatternScale = 1;
				m_staticXGridMinorOptions.m_bVisible = false;
				ChartTools.AssignColor( ref m_staticXGridMinorOptions.m_color, ColorRD.FromArgb(50, ColorRD.Orange), ref m_staticXGridMinorOptions.m_colorUI );
			}
			#endregion
		}

		private void SetTriggerLineSeriesIndex( int value )
		{
			// The index is checked against the view only when the axis is attached to a view.
			// Otherwise the value is just stored below.
			if( m_axisX != null && m_axisX.m_Parent != null )
			{
				ViewXY viewXY = (ViewXY)m_axisX.m_Parent;

				ILevelTriggable previousSeries = m_triggerLineSeries;

				bool bSeriesFound = false;

				// -1 clears the trigger series and counts as a valid choice.
				if( value == -1 )
				{
					m_triggerLineSeries = null;
					bSeriesFound = true;
				}
				else
				{
					// select new series
					switch( m_enumTriggerSeriesType )
					{
						case TriggeringSeriesType.PointLineSeries:
							// An out-of-range index leaves bSeriesFound false and
							// m_triggerLineSeries unchanged, which leads to the exception below.
							if( value < 0 || value >= viewXY.m_listPointLineSeries.Count )
								break;

							m_triggerLineSeries = viewXY.m_listPointLineSeries[value];
							bSeriesFound = true;
							break;
						case TriggeringSeriesType.SampleDataSeries:
							if( viewXY.m_listSampleDataSeries == null || value < 0 || value >= viewXY.m_listSampleDataSeries.Count )
								break;

							m_triggerLineSeries = viewXY.m_listSampleDataSeries[value];
							bSeriesFound = true;
							break;
						case TriggeringSeriesType.SampleDataBlockSeries:
							if( viewXY.m_listSampleDataBlockSeries == null || value < 0 || value >= viewXY.m_listSampleDataBlockSeries.Count )
								break;

							m_triggerLineSeries = viewXY.m_listSampleDataBlockSeries[value];
							bSeriesFound = true;
							break;
						case TriggeringSeriesType.LiteLineSeries:
							if( viewXY.m_listLiteLineSeries == null || value < 0 || value >= viewXY.m_listLiteLineSeries.Count )
								break;

							m_triggerLineSeries = viewXY.m_listLiteLineSeries[value];
							bSeriesFound = true;
							break;
						case TriggeringSeriesType.DigitalLineSeries:
							if( viewXY.m_listDigitalLineSeries == null || value < 0 || value >= viewXY.m_listDigitalLineSeries.Count )
								break;

							m_triggerLineSeries = viewXY.m_listDigitalLineSeries[value];
							bSeriesFound = true;
							break;
					}
				}

				// Throws before m_iTriggerLineSeriesIndex is written, so the previous index and
				// series stay in place. Example: with 2 SampleDataSeries, value 5 throws here.
				if( !bSeriesFound )
					throw new Exception( "TriggerLineSeriesIndex set failed, series not found" );

				// are the series changed
				if( m_triggerLineSeries != previousSeries )
				{
					// raise pos changed event
					ExecPropertyChanged( this, this, 0x00, "" );
				}
			}

			// set index
			m_iTriggerLineSeriesIndex = value;

			// Seek to trigger
			SeekIfTriggeringActive();
		}

		/// <summary>
		/// Assigning null restores the default major grid options rather than leaving the field
		/// null. A non-null value is re-parented to this node.
		/// </summary>
		private void SetStaticXGridMajorOptions( StaticXGrid value )
		{
			m_staticXGridMajorOptions = value;

			if( m_staticXGridMajorOptions != null )
				m_staticXGridMajorOptions.ChangeParentChartNode( this );
			else
				SetDefaultStaticXGridMajor();
		}

		/// <summary>
		/// As for the major options: null restores the defaults, and a non-null value is
		/// re-parented here.
		/// </summary>
		private void SetStaticXGridMinorOptions( StaticXGrid value )
		{
			m_staticXGridMinorOptions = value;

			if( m_staticXGridMinorOptions != null )
				m_staticXGridMinorOptions.ChangeParentChartNode( this );
			else
				SetDefaultStaticXGridMinor();
		}

		/// <summary>
		/// Seek the triggering position
		/// </summary>
		/// <param name="triggeredXPosition">triggering X position is put here</param>
		/// <returns>true if triggering position found and view is changed, false otherwise</returns>
		public bool SeekToTrigger( out double triggeredXPosition )
		{
			// The out value stays 0 whenever no trigger is found.
			triggeredXPosition = 0.0;

			// Returns false with no event when triggering is inactive, or when the series is not a
			// SeriesBaseXY in a view.
			if( !m_bTriggeringActive )
				return false;

			SeriesBaseXY baseSeries = m_triggerLineSeries as SeriesBaseXY;

			if( baseSeries == null || baseSeries.OwnerView == null )
				return false;

			// Visible width, from the current axis minimum and maximum.
			double dVisibleWidth = m_axisX.m_dMaximum - m_axisX.m_dMinimum;

			// level
			double level = m_dTrigLevel;
			// start pos
			double start = m_axisX.m_dScrollPos - 2.0*dVisibleWidth + (m_dTrigXPos/100.0)*dVisibleWidth;

			// The search window runs from start to the scroll position. Example: min 0, max 10,
			// scroll 100, trigger position 30 gives width 10, so start = 100 - 20 + 3 = 83.
			double retTriggedXPos;
			bool ret = m_triggerLineSeries.SeekTriggerPos( out retTriggedXPos, level, start, m_axisX.m_dScrollPos, m_enumEdge );
			if( ret )
			{
				// Continuing the example, a crossing found at 95 gives minimum 95 - 3 = 92 and
				// maximum 95 + 7 = 102, so the crossing sits 30% in.
				triggeredXPosition = retTriggedXPos;

				// calgulate other limit
				double dYOnRightEdge = triggeredXPosition + ((100.0 - m_dTrigXPos)/100.0)*dVisibleWidth;

				// set scroll pos to hide
				m_axisX.m_dMinimum = triggeredXPosition - (m_dTrigXPos/100.0)*dVisibleWidth;

				// Notify that view has been changed
				m_axisX.m_Chart.RaiseChartEvent
					( TriggeringPositionChanged, new object[] { true, m_dTrigLevel, triggeredXPosition, m_triggerLineSeries, m_axisX.m_Chart });

				// Minimum is written straight to the field and the event is raised first. Maximum
				// is then set through the property.
				m_axisX.Maximum = dYOnRightEdge;

				return true;
			}
			else
			{
				// The event is also raised on failure, with false and position 0.
				m_axisX.m_Chart.RaiseChartEvent
					( TriggeringPositionChanged, new object[] { false, m_dTrigLevel, triggeredXPosition, m_triggerLineSeries, m_axisX.m_Chart });
			}

			return false;
		}

		/// <summary>
		/// Seek triggering if triggering is active.
		/// </summary>
		private void SeekIfTriggeringActive()
		{
			if( m_bTriggeringActive )
			{
				// The found position is not needed here; only the side effects of SeekToTrigger
				// matter.
				double Get;
				SeekToTrigger( out Get );
			}
		}

		/// <summary>
		/// OnChildChanged.
		/// </summary>
		internal override void ExecPropertyChanged( object objSource, object objChild, uint iMessage, string strMessage )
		{
			// clear grid refs
			if( objChild == m_staticXGridMajorOptions )
			{
				// A change to the major options discards both cached grids. A change to the minor
				// options only clears the minor reference (below).
				if( m_filledXGridMajor != null )
					m_filledXGridMajor.Dispose();
				m_filledXGridMajor = null;

				if( m_filledXGridMinor != null )
					m_filledXGridMinor.Dispose();
				m_filledXGridMinor = null;
			}
			else if( objChild == m_staticXGridMinorOptions )
			{
				m_filledXGridMinor = null;
			}

			// call axis owner
			if( m_axisX != null )
				m_axisX.ExecPropertyChanged( this, objChild, iMessage, strMessage );
		}

		/// <summary>
		/// OnParentChanged of triggering. PArameter is the new owner.
		/// </summary>
		internal override bool ChangeParentChartNode( IChartNodeInt newOwner )
		{
			// Base re-parenting runs first. If no axis is known yet, the new owner is taken as the
			// axis; the cast throws if it is not an AxisX.
			bool bRet = base.ChangeParentChartNode( newOwner );

			if( newOwner != this && m_axisX == null )
			{
				m_axisX = (AxisX)newOwner;
				bRet = true;
			}

			// Both grid option nodes are re-parented to this node. The result is true if any step
			// reported a change.
			if( m_staticXGridMajorOptions != null )
				bRet |= m_staticXGridMajorOptions.ChangeParentChartNode( this );

			if( m_staticXGridMinorOptions != null )
				bRet |= m_staticXGridMinorOptions.ChangeParentChartNode( this );

			return bRet;
		}


		#region properites

		/// <summary>
		/// Triggering series type.
		/// </summary>
		[Description( "Triggering series type." )]
		[DefaultValue( TriggeringSeriesType.SampleDataSeries )]
		public TriggeringSeriesType TriggerSeriesType
		{
			get{ return m_enumTriggerSeriesType; }
			set
			{
				// Reads the live index under the old type and re-applies it to the new type's
				// list. The type is stored first, so if that index does not exist in the new list,
				// the setter throws with the new type already set.
				int iIndex = TriggerLineSeriesIndex;
				m_enumTriggerSeriesType = value;
				// reset index
				TriggerLineSeriesIndex = iIndex;
			}
		}

		/// <summary>
		/// Index of series used for triggering. Give -1 when you don't want to assign it.
		/// </summary>
		[Description( "Index of series used for triggering. Give -1 when you don't want to assign it." )]
		[DefaultValue( -1 )]
		public int TriggerLineSeriesIndex
		{
			get
			{
				// Resolves the index live with IndexOf, so it follows reordering in the view's
				// list. It yields -1 if the series was removed from that list.
				if( m_axisX != null && m_axisX.m_Parent != null && m_triggerLineSeries != null )
				{
					ViewXY viewXY = (ViewXY)m_axisX.m_Parent;
					// get live value from views series list
					switch( m_enumTriggerSeriesType )
					{
						case TriggeringSeriesType.PointLineSeries:
							return viewXY.m_listPointLineSeries.IndexOf( (PointLineSeries)m_triggerLineSeries );
						case TriggeringSeriesType.SampleDataSeries:
							return viewXY.m_listSampleDataSeries.IndexOf( (SampleDataSeries)m_triggerLineSeries );
						case TriggeringSeriesType.SampleDataBlockSeries:
							return viewXY.m_listSampleDataBlockSeries.IndexOf( (SampleDataBlockSeries)m_triggerLineSeries );
						case TriggeringSeriesType.LiteLineSeries:
							return viewXY.m_listLiteLineSeries.IndexOf( (LiteLineSeries)m_triggerLineSeries );
						case TriggeringSeriesType.DigitalLineSeries:
							return viewXY.m_listDigitalLineSeries.IndexOf( (DigitalLineSeries)m_triggerLineSeries );
					}
				}

				// Fallback when not attached to a view or when no series is selected.
				return m_iTriggerLineSeriesIndex;
			}
			set
			{
				SetTriggerLineSeriesIndex( value );
			}
		}

		/// <summary>
		/// Is triggering active.
		/// </summary>
		[Description( "Is triggering active." )]
		[DefaultValue( false )]
		public bool TriggeringActive
		{
			get{ return m_bTriggeringActive; }
			set
			{
				// Order matters: store the value, re-seek with it, then notify the axis.
				m_bTriggeringActive = value;
				SeekIfTriggeringActive();

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Triggering edge.
		/// </summary>
		[Description( "Triggering edge." )]
		[DefaultValue( TriggeringEdge.Raising )]
		public TriggeringEdge Edge
		{
			get{ return m_enumEdge; }
			set
			{
				m_enumEdge = value;
				SeekIfTriggeringActive();

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Percents of graph width where the triggered position is drawn.
		/// </summary>
		[DefaultValue(typeof(double), "30")]
		[Description( "Percents of graph width where the triggered position is drawn." )]
		public double TriggeringXPosition
		{
			get{ return m_dTrigXPos; }
			set
			{
				// Out-of-range values are clamped rather than rejected. For example, 150 becomes
				// 100 and -5 becomes 0.
				if( value < 0.0 )
					value = 0.0;
				if( value > 100.0 )
					value = 100.0;

				m_dTrigXPos = value;

				SeekIfTriggeringActive();

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Trigger level in units of Y axis of triggering line series.
		/// </summary>
		[DefaultValue(typeof(double), "10")]
		[Description( "Trigger level in units of Y axis of triggering line series." )]
		public double TriggerLevel
		{
			get{ return m_dTrigLevel; }
			set
			{
				m_dTrigLevel = value;
				// A new level takes effect at once through a re-seek, but only while triggering is
				// active.
				SeekIfTriggeringActive();

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Major grid options for static X major grid.
		/// </summary>
		[Description( "Major grid options for static X major grid." )]
		public StaticXGrid StaticMajorXGridOptions
		{
			get{ return m_staticXGridMajorOptions; }
			set
			{
				// Replacing grid options notifies the axis but does not re-seek, because the
				// trigger position does not depend on the grids.
				SetStaticXGridMajorOptions( value );

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Major grid options for static X minor grid.
		/// </summary>
		[Description( "Major grid options for static X minor grid." )]
		public StaticXGrid StaticMinorXGridOptions
		{
			get{ return m_staticXGridMinorOptions; }
			set
			{
				SetStaticXGridMinorOptions( value );

				// raise pos changed event
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		#endregion
	}
}
