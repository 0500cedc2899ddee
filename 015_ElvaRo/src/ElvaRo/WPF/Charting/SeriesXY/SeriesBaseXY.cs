/*
 * Abstract base for XY chart series. It holds the series' X and Y axis bindings (live axis objects
 * plus stored indexes that survive serialization), its legend box object, its clip areas and its
 * user-interaction state. Property setters and child objects report changes through
 * OnPropertyChanged, which adds flags according to the kind of changed object and then forwards to
 * the base class. For hit testing, GetDownBelowMouseX, SolveNearestPointOnLine and
 * SolveNearestPointOnSegments find the position on the series nearest the mouse, and they use
 * ClipLineToVisibleAreas so that only visible pieces are considered. The merged clip list used
 * there comes from UpdateInternalClipAreaList, and that method needs the comparison delegate that
 * Construct or OnDeserialized creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ElvaRo.WPF;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Event market X or Y value has been changed.
	/// </summary>
	[ Serializable ]
	[ System.ComponentModel.Description( @"Event marker X or Y value has been changed." ) ]
	public abstract class SeriesBaseXY: HighlightingItemBase, ILegendBoxObjectContainer
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bInteractionStateChanged;

		#region Fields

		/// <summary>
		/// Live axis references are not serialized. After deserialization they are resolved again
		/// from m_iAssignYAxisIndex and m_iAssignXAxisIndex through SetNewParent.
		/// </summary>
		[ NonSerialized ] internal AxisY			m_axisY = null;
		[ NonSerialized ] internal AxisX			m_axisX = null;
		/// <summary>
		/// Stored axis indexes are kept even when the axis object cannot be resolved. -1 means no
		/// axis, and Dispose sets them to -100.
		/// </summary>
		internal int					m_iAssignYAxisIndex;
		internal int					m_iAssignXAxisIndex;

		internal	bool						m_bLimitYToStackSegment = false;

		internal int				m_iLegendBoxIndex;
		internal bool m_bContinuousOverScaleBreak = false;

		/// <summary>
		/// List.Sort in UpdateInternalClipAreaList uses this delegate, so Construct or
		/// OnDeserialized must have run before clip areas are merged.
		/// </summary>
		[ NonSerialized ] private Comparison< ClipArea >	m_comparisonInternalClipArea;
		[ NonSerialized ] internal int				m_iNearestPointIndex;
		[ NonSerialized ] internal LegendBoxObject	m_legendBoxObject;
		/// <summary>
		/// Set during nearest-point searches as a 0..1 position along the hit segment.
		/// SolveNearestPointOnSegments measures it from the second end, and SolveNearestPointOnLine
		/// measures it from the first end.
		/// </summary>
		[ NonSerialized ] internal float			m_fNearestSegmentRatio;

		internal bool				m_bAddingPoints;

		internal bool				m_bDisableDragging = true;
		internal bool				m_bShowInLegendBox = true;
		internal bool				m_bIncludeInAutoFit = true;
		internal int				m_iLegendBoxOrderIndex = -1;
		internal int				m_iZIndex = -1;
		/// <summary>
		/// User-supplied clip areas. They are serialized and can be in any order, overlapping, or
		/// have begin greater than end.
		/// </summary>
		internal ClipAreaList		m_aClipAreas = new ClipAreaList();
		/// <summary>
		/// Sorted and merged copy of m_aClipAreas that UpdateInternalClipAreaList rebuilds. It is
		/// null when the user list is null or empty.
		/// </summary>
		[ NonSerialized ] internal ClipAreaList	m_aClipAreasInternal = new ClipAreaList();
		/// <summary>
		/// Recreated in Construct and OnDeserialized, because the field is not serialized.
		/// </summary>
		[ NonSerialized ] internal object		m_syncRoot = new object();
		internal object				m_lockPointsChanged = new object();
		 
		#endregion Fields 

		#region Constructors

		/// <summary>
		/// Neither constructor calls Construct. The legend box object, the sync root and the clip
		/// comparison exist only after Construct or OnDeserialized has run.
		/// </summary>
		protected SeriesBaseXY()
		{
			
		}

		protected	SeriesBaseXY( IChartNode owner )
			: base( owner )
		{}

		#endregion Constructors 

		#region Properties

		/// <summary>
		/// Owner view.
		/// </summary>
		[ Browsable( false ) ]
		[ Description( @"Owner view." ) ]
		public ViewXY OwnerView
		{
			get
			{
				// Returns null whenever the parent is not a ViewXY, for example before the series
				// is added to a view.
				return m_Parent as ViewXY;
			}
		}

		/// <summary>
		/// Series index in LegendBox
		/// </summary>
		[ Description( @"Series index in LegendBox" ) ]
		[DefaultValue( -1 )]
		public int LegendBoxOrderIndex
		{
			get
			{
				return this.m_iLegendBoxOrderIndex;
			}

			set
			{
				this.m_iLegendBoxOrderIndex = value;
				OnPropertyChanged( this, this as object, (uint) 0x10, @""  );
			}
		}

		/// <summary>
		/// Series Z-Index
		/// </summary>
		[ Description( @"Series Z-Index" ) ]
		[DefaultValue( -1 )]
		public int ZIndex
		{
			get
			{
				return this.m_iZIndex;
			}

			set
			{
				this.m_iZIndex = value;
				OnPropertyChanged( this, this as object, (uint) 0, @""  );
			}
		}

		/// <summary>
		/// Index of Y axis assigned to this series.
		/// </summary>
		[Description(@"Index of Y axis assigned to this series.")]
		public int AssignYAxisIndex
		{
			get
			{
				// Prefers the live axis object's current position in the view's list, so the
				// reported index follows axis reordering. IndexOf gives -1 if that axis has been
				// removed. Without a valid chart or a resolved axis, the stored index is returned.
				if ( global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) && m_axisY != null )
				{
					return m_Chart.m_viewXY.m_listYAxes.IndexOf( m_axisY );
				}

				return m_iAssignYAxisIndex ;
			}

			set
			{
				// AssignHighlightingToProperYAxis resolves and stores the index. It returns true
				// only when the axis object actually changes, so the notification is raised only
				// then. Example: with 3 Y axes, setting 5 leaves m_axisY unchanged and stores 5,
				// but the getter still reports the old axis's position.
				if( AssignHighlightingToProperYAxis( value ) )
				{
					this.OnPropertyChanged(this, this as object, (uint) 65584, ""  );
				}

				m_iAssignYAxisIndex = value;
			}
		}

		/// <summary>
		/// Index of X axis assigned to this series.
		/// </summary>
		[Description(@"Index of X axis assigned to this series.")]
		public int AssignXAxisIndex
		{
			get
			{
				if ( global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) && m_axisX != null )
				{
					return m_Chart.m_viewXY.m_listXAxes.IndexOf( m_axisX );
				}

				return m_iAssignXAxisIndex ;
			}

			set
			{
				// Same flow as AssignYAxisIndex, applied to the X axis list.
				if( AssignHighlightingToProperXAxis( value ) )
				{
					this.OnPropertyChanged(this, this as object, (uint) 65584, ""  );
				}

				m_iAssignXAxisIndex = value;
			}
		}

		/// <summary>
		/// Disable dragging from Y axis to another Y axis or from chart to another chart.
		/// </summary>
		[Description(@"Disable dragging from Y axis to another Y axis or from chart to another chart.")]
		public bool DisableDragToAnotherAxis
		{
			get
			{
				return m_bDisableDragging;
			}

			set
			{
				this.m_bDisableDragging = value;
				OnPropertyChanged( this, this as object, (uint) 0, @"" );
			}
		}

		/// <summary>
		/// List of assignable Y axes.
		/// </summary>
		[Description(@"List of assignable Y axes.")]
		public String[] AssignableYAxes
		{
			get
			{
				// Returns null without a parent. Otherwise it returns one entry per Y axis, made
				// of the axis title text and the units text joined by a space: title "Voltage"
				// with units "V" gives "Voltage V".
				if ( m_Parent == null )
				{
					return null;
				}

                int iYAxisCount = m_Chart.m_viewXY.YAxes.Count;
                String[] strYAxes = new String[iYAxisCount];

				for ( int p = 0; p < iYAxisCount; p++ )
				{
                    strYAxes[p] = m_Chart.m_viewXY.YAxes[p].m_title.m_strTitleText + " " + m_Chart.m_viewXY.YAxes[p].m_units.m_strTitleText;
				}

				return strYAxes;
			}
		}

		/// <summary>
		/// List of assignable X axes.
		/// </summary>
		[Description(@"List of assignable X axes.")]
		public String[] AssignableXAxes
		{
			get
			{
				// Returns null without a parent. Otherwise it returns one "title units" string per
				// X axis, in the view's axis order.
				if ( m_Parent == null )
				{
					return null;
				}

                int iXAxisCount = m_Chart.m_viewXY.XAxes.Count;
                String[] strXAxes = new String[iXAxisCount];

				for ( int p = 0; p < iXAxisCount; p++ )
				{
                    strXAxes[p] = m_Chart.m_viewXY.XAxes[p].m_title.m_strTitleText + " " + m_Chart.m_viewXY.XAxes[p].m_units.m_strTitleText;
				}

				return strXAxes;
			}
		}

		/// <summary>
		/// Allow series reacting to user device movement.
		/// </summary>
		[Description(@"Allow series reacting to user device movement.")]
		public bool AllowUserInteraction
		{
			get
			{
				return m_bUserInteraction;
			}

			set
			{
				bool	bOldValue = m_bUserInteraction;

				m_bUserInteraction = value;

				// Passes flag 32 only when the value actually changes. Setting the same value
				// still raises a notification, with flags 0.
				if ( m_bUserInteraction != bOldValue )
				{
					this.OnPropertyChanged( this, this as object, (uint) 32, @""  );
				}
				else
				{
					this.OnPropertyChanged( this, this as object, (uint) 0, @"" );
				}
			}
		}

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[Description(@"Is the series visible.")]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}

			set
			{
				m_bVisible = value;
				OnPropertyChanged( this, this as object, (uint) 32, @""  );
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description(@"Enlists the series title text in Legend box of the chart.")]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}

			set
			{
				m_bShowInLegendBox = value;
				OnPropertyChanged( this, this as object, (uint) 16, @""  );
			}
		}

		/// <summary>
		/// Include series values in automatic fit.
		/// </summary>
		[Description(@"Include series values in automatic fit.")]
		public bool IncludeInAutoFit
		{
			get
			{
				return m_bIncludeInAutoFit;
			}

			set
			{
				m_bIncludeInAutoFit = value;
				OnPropertyChanged( this, this as object, (uint) 0, @"" );
			}
		}

		/// <summary>
		/// Limit Y draw range to segment area when y-axes are stacked.
		/// </summary>
		[Description( @"Limit Y draw range to segment area when y-axes are stacked." )]
		public bool LimitYToStackSegment
		{
			get
			{
				return m_bLimitYToStackSegment;
			}

			set
			{
				m_bLimitYToStackSegment = value;
				OnPropertyChanged( this, this as object, (uint ) 32, @""  );
			}
		}

		/// <summary>
		/// Legendbox index.
		/// </summary>
		[ Description( @"Legendbox index." ) ]
		public int LegendBoxIndex
		{
			get
			{
				return m_iLegendBoxIndex;
			}

			set
			{
				// Unlike most setters here, it notifies only when the index really changes.
				if( m_iLegendBoxIndex != value )
				{
					m_iLegendBoxIndex = value;
					OnPropertyChanged( this, this as object, (uint) 0x100000, @""  );
				}
			}
		}

		/// <summary>
		/// Clip areas. Can be used to clip rendering of series data on axis x or y range.
		/// </summary>
		[ Description( @"Clip areas. Can be used to clip rendering of series data on axis x or y range." ) ]
		public ClipAreaList ClipAreas
		{
			get
			{
				return GetClipAreas();
			}

			set
			{
				SetClipAreas( value );
			}
		}

		#endregion Properties 

		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the BeforeSeriesRendering event.
		/// </summary>
		[ Description( @"The delegate to use for handlers that receive the BeforeSeriesRendering event." ) ]
		public delegate void	BeforeSeriesRenderingEventHandler( object sender, BeforeSeriesRenderingEventArgs e );

		/// <summary>
		/// Occurs just before the rendering of the series takes place.
		/// </summary>
		[Description(@"Occurs just before the rendering of the series takes place.")]
		public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering;

		/// <summary>
		/// Raises BeforeSeriesRendering before the chart draws the series; a handler may cancel it.
		/// </summary>
		internal void RaiseBeforeSeriesRenderingEvent(ref bool cancelSeriesRendering)
		{
			// With no handlers, cancelSeriesRendering is set to false, whatever the caller passed
			// in. With handlers, they all share one args object, so the value left by the last
			// handler decides.
			bool cancelRendering = false;
			if (BeforeSeriesRendering != null)
			{
				BeforeSeriesRenderingEventArgs e = new BeforeSeriesRenderingEventArgs();
				e.CancelSeriesRendering = cancelRendering;
				e.Series = this;
				BeforeSeriesRendering(this, e);
				cancelRendering = e.CancelSeriesRendering;
			}
			cancelSeriesRendering = cancelRendering;
		}

		#endregion Events 

		#region Methods

		public abstract void Clear();

		/// <summary>
		/// Creates the three non-serialized helpers. OnDeserialized repeats the same steps after a
		/// load.
		/// </summary>
		protected virtual void Construct()
		{
			m_legendBoxObject = new LegendBoxObject( this );
			m_syncRoot = new object();
			m_comparisonInternalClipArea = new Comparison< ClipArea >( ComparisonInternalClipArea );
		}

		/// <summary>
		/// Converting a null series throws NullReferenceException, because the field is read
		/// directly.
		/// </summary>
		public static implicit operator LegendBoxObject( SeriesBaseXY s )
		{
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return m_legendBoxObject;
		}

		public virtual void  InvalidateData()
		{
			OnPropertyChanged( this, this, 65568, "" );
		}

		/// <summary>
		/// The base implementation only clears the legend icon geometry, and the dispose argument
		/// is not used here.
		/// </summary>
		internal virtual void FreeDrawData( bool dispose = false )
		{
			FreeLegendBoxIconData();
		}

		// Base of PointLineSeriesBase.ReleaseRenderObjects: nothing to release here.
		internal virtual void ReleaseRenderObjects() { }

        internal virtual void FreeLegendBoxIconData()
        {
            if( m_legendBoxObject != null )
            {
                // Only the layout and symbol rectangles are emptied. The legend box object itself
                // stays attached.
                m_legendBoxObject.m_rcLayout = RectangleRD.Empty;
                m_legendBoxObject.m_rcGraphixSymbol = RectangleRD.Empty;
            }
        }

		/// <summary>
		/// Default: no scale extension text, and false tells the caller to add nothing.
		/// </summary>
		internal virtual bool GetXAxisUnitScaleExtension( out string text )
		{
			text = "";
			return false;
		}

		internal virtual ColorRD GetLegendBoxColor()
		{
			return ColorRD.Gray;
		}

		internal virtual SeriesTitle GetLegendBoxText()
		{
			return null;
		}

		/// <summary>
		/// The title colour follows GetLegendBoxColor unless a derived series overrides this
		/// method, so overriding the legend colour alone also changes the title colour.
		/// </summary>
		internal virtual ColorRD GetTitleColor()
		{
			return GetLegendBoxColor();
		}

		internal virtual string	GetTitleTextParameters()
		{
			return "";
		}

		/// <summary>
		/// Gets the number of points in data buffer.
		/// </summary>
		internal virtual int	GetPointCount()
		{
			// Base count is zero. Hit-test code that uses GetPointCount then finds no points until
			// a derived series overrides it.
			return 0;
		}

		/// <summary>
		/// Gets the number of pure data points. For DigitalLineSeries: number of Points, not segments.
		/// </summary>
		internal virtual Int64	GetPureDataPointCount()
		{
			return 0;
		}

		/// <summary>
		/// Gets the data point coordinate in screen coordinate scale.
		/// </summary>
		internal virtual PointDouble2D	GetDataPoint( int index )
		{
			// A NaN pair stands for "no point" in the base class and in the DigitalLineSeries
			// overload below.
			return new PointDouble2D(double.NaN, double.NaN);
		}

		internal virtual PointDouble2D GetDataPoint( Int64 index )
		{
			// DigitalLineSeries always gets NaN from this overload. Other series have the 64-bit
			// index cast to Int32 and passed to the int overload.
			if ( this is DigitalLineSeries )
			{
				return new PointDouble2D( Double.NaN, Double.NaN );
			}

			return GetDataPoint( (Int32) index );
		}

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		internal virtual double	GetYValue( int index )
		{
			return Double.NaN;
		}

		/// <summary>
		/// Acts only with a valid chart. -1 clears the Y axis, an in-range index picks that axis,
		/// and any other index keeps the current axis. The index is stored in every case, and the
		/// result is true only when the axis object changed.
		/// </summary>
		private bool AssignHighlightingToProperYAxis( int index )
		{
			if ( global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) )
			{
				AxisY	oldAxis = m_axisY;

				if ( index == -1 )
				{
					m_axisY = null;
				}
				else if ( m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listYAxes != null && index >= 0 && index < m_Chart.m_viewXY.m_listYAxes.Count )
				{
					m_axisY = m_Chart.m_viewXY.m_listYAxes[index];
				}

				m_iAssignYAxisIndex = index;

				if ( m_axisY != oldAxis )
				{
					return	true;
				}
			}

			m_iAssignYAxisIndex = index;
			return	false;
		}

		private bool AssignHighlightingToProperXAxis( int index )
		{
			if ( global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) )
			{
				AxisX	oldAxis = m_axisX;

				// -1 clears the X axis. A non-negative index is checked against the list count,
				// which is taken as 0 when the view or list is missing, so no axis can be picked
				// then.
				if ( index == -1 )
				{
					m_axisX = null;
				}
				else if ( index >= 0 )
				{
					int	axisCount = ( m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null ) ? m_Chart.m_viewXY.m_listXAxes.Count : 0;

					if ( index < axisCount )
					{
						m_axisX = m_Chart.m_viewXY.m_listXAxes[index];
					}
				}

				m_iAssignXAxisIndex = index;

				if ( m_axisX != oldAxis )
				{
					return	true;
				}
			}

			m_iAssignXAxisIndex = index;
			return	false;
		}

		/// <summary>
		/// Returns the Y pixel coordinate that the highlight marker should use at the mouse X. It
		/// reads the nearest-point result of the digital solver when isLineSeries is true, or of
		/// the line solver otherwise. The mouse may be snapped onto a data point, which changes
		/// mouseX through the ref parameter.
		/// </summary>
		internal virtual int	GetDownBelowMouseX( ref float mouseX, bool isLineSeries,
			LineSeriesCoordinateSolveResult err, DigitalLineSeriesCoordinateSolveResult errDigital, 
			bool highlightOnLine,
			double oldMinX, double oldMaxX, AxisRange coordinate = null )
		{
			float	nearestX; 
			float	nearestYTop; 
			float	nearestYBottom;
			double	mouseValueX;
			int	dy = 0;

			// Without a caller-supplied range, the scale segment under the mouse is looked up on
			// the X axis.
			if ( coordinate == null )
			{
				int	segmentIndex = m_axisX.GetRangeIndexAt( mouseX );
				coordinate = m_axisX.FindSegment( (int) mouseX, 0, segmentIndex, true );
			}
			
			if ( coordinate != null )
			{
				oldMinX = coordinate.Minimum;
				oldMaxX = coordinate.Maximum;
			}

			// Line series count pure data points, while other series count buffer points. That
			// count limits which neighbour indexes may be read below.
			Int64	pointCount = isLineSeries ? GetPureDataPointCount() : GetPointCount();
			BlockSeriesBase sbs = this as BlockSeriesBase;
			m_axisX.CoordToValuePx( (int) mouseX, out mouseValueX, false );

			if ( isLineSeries ) 
			{
				nearestX = errDigital.NearestX;
				nearestYTop = errDigital.CoordTop;
				nearestYBottom = errDigital.CoordBottom;
			}
			else
			{
				nearestX = err.NearestX;
				nearestYTop = err.CoordTop;
				nearestYBottom = err.CoordBottom;
			}
            if (highlightOnLine)
            {
                int cx = 1;
                // The mouse counts as on the nearest point when its rounded X is within 1 pixel.
                // Example: mouseX 100.4 rounds to 100, so nearestX from 99 to 101 snaps.
                if (MathRoutines.RoundToInt(mouseX) - cx <= nearestX && MathRoutines.RoundToInt(mouseX) + cx >= nearestX)
                {
                    mouseX = nearestX;
                    if (isLineSeries)
                    {
                        PointDouble2D pntArrCoord = GetDataPoint(errDigital.MinIndex);
                        // Line series take the Y of the data point at the result's MinIndex,
                        // shifted by the block offset.
                        dy = (int)m_axisY.ValueToCoordNonDPI(pntArrCoord.Y + sbs.m_dOffset);
                    }
                    else
                    {
                        // Other series use the middle of the nearest result's vertical span.
                        dy = MathRoutines.RoundToInt((nearestYTop + nearestYBottom) / 2);
                    }
                }
                else if (nearestX < mouseX && m_axisX.m_bReversed || mouseX < nearestX && !m_axisX.m_bReversed)
                {
                    long preNearestIndex = isLineSeries ? errDigital.MinIndex - 1 : err.MinIndex - 1;

                    // There is no previous point, so the marker snaps to the first nearest point.
                    if (preNearestIndex < 0)
                    {
                        mouseX = nearestX;
                        PointDouble2D pntArrCoord = isLineSeries ? GetDataPoint(errDigital.MinIndex) : GetDataPoint(err.MinIndex);
                        if (sbs != null)
                        {
                            pntArrCoord.Y += sbs.m_dOffset;
                        }
                        dy = (int)m_axisY.ValueToCoordNonDPI(pntArrCoord.Y);
                    }
                    else if (preNearestIndex < pointCount - 1)
                    {
                        PointDouble2D	pnt1 = GetDataPoint(preNearestIndex);
                        PointDouble2D pnt2 = GetDataPoint(preNearestIndex + 1);

                        if (isLineSeries)
                        {
                            // Line series do not interpolate. They take the Y of whichever
                            // neighbour has the X value closer to the mouse's X value.
                            if (Math.Abs(pnt1.X - mouseValueX) <= Math.Abs(pnt2.X - mouseValueX))
                                dy = (int)m_axisY.ValueToCoordNonDPI(pnt1.Y + sbs.m_dOffset);
                            else
                                dy = (int)m_axisY.ValueToCoordNonDPI(pnt2.Y + sbs.m_dOffset);
                        }
                        else
                        {
                            if (sbs != null)
                            {
                                pnt1.Y += sbs.m_dOffset;
                                pnt2.Y += sbs.m_dOffset;
                            }
                            float dX, dY, x1, x2, y1, y2;
                            CalcX1X2Y1Y2(pnt1, pnt2, m_bContinuousOverScaleBreak, out dX, out dY, out x1, out x2, out y1, out y2, coordinate);

                            // For a segment less than 1 pixel wide, the middle of its two Y values
                            // is used instead of dividing by dX. Example: y1 10 and y2 30 give 20.
                            if (-1 < dX && dX < 1)
                            {
                                dy = (int)((y1 + y2) / 2);
                            }
                            else
                            {
                                // Linear interpolation at the mouse X. Example: x1 0, x2 10, y1
                                // 100, y2 200 and mouse 4 give 100 + 4/10*100 = 140. If y1 is
                                // outside the Int32 range, the value is recomputed from the y2
                                // end.
                                dy = (int)(y1 + (mouseX - x1) / dX * dY);

                                if (y1 < Int32.MinValue || Int32.MaxValue < y1)
                                    dy = (int)(y2 - (x2 - mouseX) / dX * dY);
                            }
                        }
                    }
                    else
                    {
                        // The previous index is at or past the last point, so the marker snaps to
                        // the last data point.
                        mouseX = nearestX;
                        PointDouble2D pntArrCoord = isLineSeries ? GetDataPoint(pointCount - 1) : GetDataPoint((int)pointCount - 1);
                        if (sbs != null)
                        {
                            pntArrCoord.Y += sbs.m_dOffset;
                        }
                        dy = (int)m_axisY.ValueToCoordNonDPI(pntArrCoord.Y);
                    }
                }
                else
                {
                    // The mouse is after the nearest point, so the segment starts at the last
                    // index that the nearest result covers (MinIndex + PointCount - 1).
                    long postNearestIndex = isLineSeries ? errDigital.MinIndex + errDigital.PointCount - 1 : err.MinIndex + err.PointCount - 1;

                    if (postNearestIndex < pointCount - 1)
                    {
                        PointDouble2D pnt1 = GetDataPoint(postNearestIndex);
                        PointDouble2D pnt2 = GetDataPoint(postNearestIndex + 1);

                        if (isLineSeries)
                        {
                            // Step behaviour for line series: the Y of pnt1 is kept while its X
                            // value is at or left of the mouse value, otherwise the Y of pnt2.
                            if (pnt1.X <= mouseValueX)
                                dy = (int)m_axisY.ValueToCoordNonDPI(pnt1.Y + sbs.m_dOffset);
                            else
                                dy = (int)m_axisY.ValueToCoordNonDPI(pnt2.Y + sbs.m_dOffset);
                        }
                        else
                        {
                            if (sbs != null)
                            {
                                pnt1.Y += sbs.m_dOffset;
                                pnt2.Y += sbs.m_dOffset;
                            }
                            float dX, dY, x1, x2, y1, y2;
                            CalcX1X2Y1Y2(pnt1, pnt2, m_bContinuousOverScaleBreak, out dX, out dY, out x1, out x2, out y1, out y2, coordinate);

                            if (-1 < dX && dX < 1)
                            {
                                // Narrow segments here are computed from the right end (x2, y2)
                                // instead of taking a midpoint.
                                dy = (int)(y2 + (x2 - mouseX) / dX * dY);
                            }
                            else
                            {
                                dy = (int)(y1 + (mouseX - x1) / dX * dY);
                            }
                        }
                    }
                    else
                    {
                        // No point follows, so the marker snaps to the last data point.
                        mouseX = nearestX;
                        PointDouble2D pntArrCoord = isLineSeries ? GetDataPoint(pointCount - 1) : GetDataPoint((int)pointCount - 1);
                        if (sbs != null)
                        {
                            pntArrCoord.Y += sbs.m_dOffset;
                        }
                        dy = (int)m_axisY.ValueToCoordNonDPI(pntArrCoord.Y);
                    }
                }
            }
            else
            {
                // Without on-line highlighting, the marker uses the middle of the nearest result's
                // vertical span, for example top 40 and bottom 60 give 50.
                dy = MathRoutines.RoundToInt((nearestYTop + nearestYBottom) / 2);
            }

			return dy;
		}

		/// <summary>
		/// Converts both data points to pixels and orders them left to right, swapping the Y values
		/// together with the X values so the pairs stay matched. Example: X pixels 50 and 20 become
		/// x1 20 and x2 50, so dX is 30.
		/// </summary>
		internal void CalcX1X2Y1Y2( PointDouble2D pnt1, PointDouble2D pnt2, bool continuousOverScaleBreak, out float dX, out float dY, 
			out float x1, out float x2, out float y1, out float y2, AxisRange coord = null )
		{
			x1 = m_axisX.ValueToCoordPx( pnt1.X, continuousOverScaleBreak, coord );
			x2 = m_axisX.ValueToCoordPx( pnt2.X, continuousOverScaleBreak, coord );
			y1 = m_axisY.ValueToCoordNonDPI( pnt1.Y );
			y2 = m_axisY.ValueToCoordNonDPI( pnt2.Y );

			if ( x2 < x1 )
			{
				ElvaRo.RenderingEngine.Tools.Swap< float >( ref x1, ref x2 );
				ElvaRo.RenderingEngine.Tools.Swap< float >( ref y1, ref y2 );
			}

			dX = x2 - x1;
			dY = y2 - y1;
		}

		/// <summary>
		/// Same left-to-right ordering for points that are already in pixel space.
		/// </summary>
		internal void CalcX1X2Y1Y2( PointFloat pnt1, PointFloat pnt2, out float dX, out float dY,
			out float x1, out float x2, out float y1, out float y2 )
		{
			x1 = pnt1.X;
			x2 = pnt2.X;
			y1 = pnt1.Y;
			y2 = pnt2.Y;

			if ( x2 < x1 )
			{
				ElvaRo.RenderingEngine.Tools.Swap< float >( ref x1, ref x2 );
				ElvaRo.RenderingEngine.Tools.Swap< float >( ref y1, ref y2 );
			}

			dX = x2 - x1;
			dY = y2 - y1;
		}

		public void	SetClipAreas( ClipAreaList areas )
		{
			// The given list reference is stored as it is. m_aClipAreasInternal is not rebuilt
			// here; only UpdateInternalClipAreaList rebuilds it.
			m_aClipAreas = areas;
			OnPropertyChanged( this, this, 0, "" );
		}

		public ClipAreaList GetClipAreas()
		{
			return m_aClipAreas;
		}

		/// <summary>
		/// Sorts a copy of the user clip list by normalized begin, then merges each area with every
		/// later same-direction area that overlaps it. Overlap is tested against the area's own
		/// bounds, not against the growing merged span. Example: X [0,5], X [3,8] and X [10,12]
		/// become [0,8] and [10,12].
		/// </summary>
		internal void	UpdateInternalClipAreaList()
		{
			if ( m_aClipAreas != null && 0 < m_aClipAreas.Count )
			{
				List< ClipArea >	listClips = new List< ClipArea >( m_aClipAreas );
				listClips.Sort( m_comparisonInternalClipArea );

				ClipAreaList	newClipList = new ClipAreaList();
				// Holds the indexes already absorbed into an earlier area, so they are neither
				// merged again nor written out on their own.
				HashSet< Int32 >	nMergedSet = new HashSet< Int32 >( listClips.Count );

				for ( int p = 0; p < listClips.Count; p++ )
				{
					if ( !nMergedSet.Contains( p ) )
					{
						ClipArea	area = listClips[p];
						double		dbBeginP = area.m_Begin;
						double		dbEndP = area.m_End;

						// Reversed areas are normalized so the output always has begin ≤ end.
						if ( dbEndP < dbBeginP )
						{
							ElvaRo.RenderingEngine.Tools.Swap< double >( ref dbBeginP, ref dbEndP );
						}
						
						for ( int q = p + 1; q < listClips.Count; q++ )
						{
							if ( !nMergedSet.Contains( q ) && IsIntersect( area, listClips[q] ) )
							{
								nMergedSet.Add( q );
								// Both ends of the absorbed area go through Min and Max, so it
								// works even when that area has begin greater than end.
								dbBeginP = Math.Min( dbBeginP, listClips[q].m_Begin );
								dbBeginP = Math.Min( dbBeginP, listClips[q].m_End );

								dbEndP = Math.Max( dbEndP, listClips[q].m_End );
								dbEndP = Math.Max( dbEndP, listClips[q].m_Begin );
							}
						}

						area.m_Begin = dbBeginP;
						area.m_End = dbEndP;
						newClipList.Add( area );
					}
				}

				m_aClipAreasInternal = newClipList;
			}
			else
			{
				// No user areas means no internal list. ClipLineToVisibleAreas then skips
				// clip-area carving.
				m_aClipAreasInternal = null;
			}
		}

		/// <summary>
		/// Areas with different clip directions never intersect. Same-direction areas intersect
		/// when their closed ranges share any value, so touching ranges such as [0,5] and [5,9]
		/// count as overlapping.
		/// </summary>
		private bool	IsIntersect( ClipArea area1, ClipArea area2 )
		{
			// "normalize" input clips
			if ( area1.m_End < area1.m_Begin )
			{
				ElvaRo.RenderingEngine.Tools.Swap< double >( ref area1.m_End, ref area1.m_Begin );
			}

			if ( area2.m_End < area2.m_Begin )
			{
				ElvaRo.RenderingEngine.Tools.Swap< double >( ref area2.m_End, ref area2.m_Begin );
			}

			if ( area1.m_ClipDirection == area2.m_ClipDirection )
			{
				if ( (area2.m_Begin <= area1.m_Begin && area1.m_Begin <= area2.m_End) || 
					(area2.m_Begin <= area1.m_End && area1.m_End <= area2.m_End) ||
					(area1.m_Begin <= area2.m_Begin && area2.m_Begin <= area1.m_End) ||
					(area1.m_Begin <= area2.m_End && area2.m_End <= area1.m_End) )
				{
					return	true;
				}
			}

			return	false;
		}

		/// <summary>
		/// Orders by normalized begin only, so areas with equal begins compare as 0 and keep no
		/// defined relative order after List.Sort.
		/// </summary>
		private int	ComparisonInternalClipArea( ClipArea area1, ClipArea area2 )
		{
			// "normalize" input clips
			if ( area1.m_End < area1.m_Begin )
			{
				ElvaRo.RenderingEngine.Tools.Swap< double >( ref area1.m_End, ref area1.m_Begin );
			}

			if ( area2.m_End < area2.m_Begin )
			{
				ElvaRo.RenderingEngine.Tools.Swap< double >( ref area2.m_End, ref area2.m_Begin );
			}

			if ( area1.m_Begin < area2.m_Begin )
			{
				return	-1;
			}
			else
			if ( area2.m_Begin < area1.m_Begin )
			{
				return	+1;
			}

			return	0;
		}

		/// <summary>
		/// Handles a user interactive device event and updates the interaction state.
		/// </summary>
		internal override bool	InteractiveDeviceStateChanged( UserInteractiveDeviceEventArgs deviceArgs, UserInteractiveDeviceEventType deviceEventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus xyInfo, 
			bool inGestureMode, bool mouseLeaveAfterGestures, bool zoomPaning )
		{
			// A hidden series ignores input but keeps its state. A series with interaction turned
			// off is also forced to Idle.
			if ( !m_bVisible || !m_bUserInteraction )
			{
				if ( !m_bUserInteraction )
				{
					m_interactionState = InteractionState.Idle;
				}

				return	false;
			}

			bool	repeatRendering = base.InteractiveDeviceStateChanged( deviceArgs, deviceEventType, xyInfo, 
				inGestureMode, mouseLeaveAfterGestures, zoomPaning );

            // update interaction state
            if ( !m_bDisableDragging && m_interactionState == InteractionState.Selecting && deviceEventType == UserInteractiveDeviceEventType.Moved && ( 5 
                < Math.Abs( m_iSelectingMouseX - m_iMouseX ) + Math.Abs( m_iSelectingMouseY - m_iMouseY ) ) )
            {
                this.m_interactionState = InteractionState.Drag;
                this.SetItemDragStartPosition();
                repeatRendering = true;
            }

            if( !inGestureMode )
                SetProperCursor();

			if ( deviceEventType == UserInteractiveDeviceEventType.ButtonClicked || deviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
			{
				if ( m_enumPrevState != InteractionState.Idle )
				{
					// A click with the mouse over the series and within 5 pixels gives Selected,
					// and a double-click gives Open. A click away from the series gives Idle. Over
					// the series but farther than 5 pixels leaves the state unchanged.
					if ( m_bMouseIsOver && ( Math.Abs( m_iSelectingMouseX - m_iMouseX ) + Math.Abs( m_iSelectingMouseY - m_iMouseY ) ) <= 5 )
					{
						this.m_interactionState = ( deviceEventType == UserInteractiveDeviceEventType.ButtonClicked ? InteractionState.Selected : InteractionState.Open );
					}
					else if ( !m_bMouseIsOver )
					{
						this.m_interactionState = InteractionState.Idle;
					}

					repeatRendering = true;
				}
			}
			else
			if ( deviceEventType == UserInteractiveDeviceEventType.ButtonUp )
			{
				// Button release ends a drag as Release. The proximity check below can then still
				// turn the state into Release or Idle.
				if ( m_interactionState == InteractionState.Drag )
				{
					this.m_interactionState = InteractionState.Release;
					repeatRendering = true;
				}

				if ( m_enumPrevState != InteractionState.Idle )
				{
					if ( m_bMouseIsOver && ( Math.Abs( m_iSelectingMouseX - m_iMouseX ) + Math.Abs( m_iSelectingMouseY - m_iMouseY ) ) <= 5 )
					{
						this.m_interactionState = InteractionState.Release;
					}
					else if ( !m_bMouseIsOver )
					{
						this.m_interactionState = InteractionState.Idle;
					}

					repeatRendering = true;
				}	
			}

			// Marks a change relative to the state recorded before this event. Nothing in this
			// class sets the flag back to false.
			if ( m_interactionState != m_enumPrevState )
			{
				m_bInteractionStateChanged = true; 
			}

			return	repeatRendering;
		}

		public override bool IsPositionOver( int	x, int	y, bool useDIP = false )
		{
			// A coarse area test. It needs both axes and the chart's rendering device, and it
			// never measures distance to the data.
			if ( this.m_axisX == null || this.m_axisY == null || m_Chart == null || m_Chart.m_rd == null )
				return false;

			if ( useDIP )
				UserInteractiveObject.ConvertIntPairToPx( ref x, ref y );

			// With stacked Y axes limited to their segment, positions above or below this axis's
			// segment are rejected.
			if( m_bLimitYToStackSegment && m_axisY != null )
			{
				float	segmentTop;
				float	segmentHeight;
				m_axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );

				if ( y < segmentTop || segmentTop + segmentHeight < y )
					return	false;
			}

			ViewXY	view = m_Parent as ViewXY;

			if ( view != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) )
			{
				// The position must lie inside the view margins, measured against m_Chart.rbixc
				// for the bottom edge and m_Chart.rbixd for the right edge.
				if ( y < view.m_iMarginTop || 
					m_Chart.rbixc - view.m_iMarginBottom < y ||
					x < view.m_iMarginLeft || 
					m_Chart.rbixd - view.m_iMarginRight < x )
					return	false;
			}

			return	true;
		}

		internal static bool IsPositionInScaleSegment( int x, int y, AxisX axisX )
		{
			// With no scale segments (or no axis), every position counts as inside. Otherwise the
			// position must lie in one of the segment rectangles.
			if ( axisX != null && 0 < axisX.m_listSegmentRects.Count )
			{
				foreach ( RectangleRD	segment in axisX.m_listSegmentRects )
				{
					if ( segment.Contains( x, y ) )
						return	true;
				}

				return	false;
			}

			return	true;
		}

		internal void	OnBeforeSeriesRendering( ref bool renderingCancelled )
		{
			// Without handlers, renderingCancelled is set to false. Otherwise the value left in
			// the shared args by the handlers is returned.
			bool	retValue = false;

			if ( BeforeSeriesRendering != null )
			{
				BeforeSeriesRenderingEventArgs args = new BeforeSeriesRenderingEventArgs();
				args.CancelSeriesRendering = retValue;
				args.Series = this;

				this.BeforeSeriesRendering( this, args  );

				retValue = args.CancelSeriesRendering;
			}            

			renderingCancelled = retValue;
		}

		public virtual bool SaveToCSV( string	file, SeparatorCSV	separator )
		{
			return	false;
		}

		// The series' nearest-index search; DigitalLineSeries, the lite series and the event markers call it.
		/// <summary>
		/// Finds the index of the data point whose x-value is nearest to the given x-value, skipping NaN values.
		/// </summary>
		internal static int GetNearestIndex(IDataReader reader, double x, int actualPointCount) {
			// Binary search over X values that must be in ascending order, skipping NaN entries.
			// It returns -1 for an empty range. Example: X = [0,10,20,30] and x = 12 narrow to mid
			// 1; the neighbours at indexes 0 and 2 are 12 and 8 away versus 2 for mid, so 1 is
			// returned.
			if (actualPointCount < 1) {
				return -1;
			}
			int low = 0;
			int high = actualPointCount - 1;
			int lastLow = low;
			int lastHigh = high;
			while (true) {
				// lastLow and lastHigh remember the last bounds whose X values were known, so a
				// NaN probe can fall back to them.
				int mid = (low + high) / 2;
				double midX = reader.getX(mid);
				// mid landed on NaN. The code scans upward from low toward mid, and then downward
				// from high, for a real X value.
				if (ChartTools.IsNaN(midX) && low != high) {
					bool isNaN = true;
					int startLow = low;
					int startHigh = high;
					// Each real value found decides whether low may advance: a value already past
					// x resets low to the last known bound.
					while (isNaN && low < mid) {
						low++;
						midX = reader.getX(low);
						isNaN = ChartTools.IsNaN(midX);
						if (!isNaN) {
							if (x < midX) {
								low = lastLow;
							}
							else {
								lastLow = low;
							}
						}
					}
					// The whole lower half is NaN, so low returns to its last known bound.
					if (isNaN) {
						if (low == mid) {
							low = lastLow;
						}
					}
					else if (low == startLow) {
						isNaN = true;
					}
					// The downward scan stops at the first real value greater than x, restoring
					// high to lastHigh and leaving the loop.
					while (isNaN && low < high) {
						high--;
						midX = reader.getX(high);
						isNaN = ChartTools.IsNaN(midX);
						if (!isNaN) {
							if (x <= midX) {
								lastHigh = high;
							}
							else {
								high = lastHigh;
								break;
							}
						}
					}
					// The whole range is NaN. lastHigh is returned only if it holds a real value,
					// otherwise -1.
					if (isNaN) {
						if (low == startLow && !ChartTools.IsNaN(reader.getX(lastHigh))) {
							return lastHigh;
						}
						return -1;
					}
					if (low != high) {
						// If the bounds moved, the search repeats on the narrower range. If they
						// did not, the search falls back to the last known bounds and treats low
						// as the final candidate.
						if (low != startLow || high != startHigh) {
							continue;
						}
						low = lastLow;
						high = lastHigh;
						mid = low;
						midX = reader.getX(mid);
					}
					else {
						mid = low;
					}
				}
				// The range has narrowed to one or two entries. mid is compared with its left
				// neighbour and with the last known upper bound.
				if (mid == low) {
					double midDiff = Math.Abs(midX - x);
					// double.Epsilon is the smallest positive double, so this accepts only an
					// exact match.
					if (midDiff <= double.Epsilon) {
						return mid;
					}
					low = mid - 1;
					if (low < 0) {
						low = 0;
					}
					high = lastHigh;
					// If the candidate itself is NaN, the neighbours are walked outward to real
					// values first.
					bool isMidNaN = ChartTools.IsNaN(midDiff);
					if (isMidNaN) {
						// Walks outward past NaN neighbours. The index check comes before the read,
						// so low stops at 0 and high stops at actualPointCount - 1.
						while (0 < low && ChartTools.IsNaN(reader.getX(low))) {
							low--;
						}
						while (high < actualPointCount - 1 && ChartTools.IsNaN(reader.getX(high))) {
							high++;
						}
					}
					double lowX = reader.getX(low);
					double highX = reader.getX(high);
					if (isMidNaN) {
						if (ChartTools.IsNaN(lowX) && ChartTools.IsNaN(highX)) {
							// Both neighbours are also NaN, so the middle of the whole buffer is
							// returned, for example 3 for 7 points.
							return actualPointCount / 2;
						}
						if (!ChartTools.IsNaN(lowX) && ChartTools.IsNaN(highX)) {
							return low;
						}
						if (ChartTools.IsNaN(lowX) && !ChartTools.IsNaN(highX)) {
							return high;
						}
						if (Math.Abs(lowX - x) < Math.Abs(highX - x)) {
							return low;
						}
						return high;
					}
					bool isLowNaN = ChartTools.IsNaN(lowX);
					bool isHighNaN = ChartTools.IsNaN(highX);
					// Neither neighbour can be compared, so mid is kept.
					if (isLowNaN && isHighNaN) {
						return mid;
					}
					if (!isLowNaN && isHighNaN) {
						if (midDiff < Math.Abs(lowX - x)) {
							return mid;
						}
						return low;
					}
					if (isLowNaN && !isHighNaN) {
						if (midDiff < Math.Abs(highX - x)) {
							return mid;
						}
						return high;
					}
					double lowDiff = Math.Abs(lowX - x);
					double highDiff = Math.Abs(highX - x);
					// The upper neighbour wins ties with mid but must be strictly closer than the
					// lower one, and the lower neighbour must be strictly closer than mid.
					if (highDiff <= midDiff && highDiff < lowDiff) {
						return high;
					}
					if (lowDiff < midDiff) {
						return low;
					}
					return mid;
				}
				// Ordinary halving step. An exact match ends the search at once.
				if (midX < x) {
					low = mid;
				}
				else if (x < midX) {
					high = mid;
				}
				else {
					return mid;
				}
				lastLow = low;
				lastHigh = high;
			}
		}

		internal double	ConvertStringToDouble( String	strValue )
		{
			Double	retValue = Double.NaN;

			try
			{
				// Commas are treated as decimal points, so "1,5" parses as 1.5. "1,234.5" becomes
				// "1.234.5", fails to parse, and gives NaN.
				strValue = strValue.Replace( ',', '.' );

				// Any exception, including one from a null string reaching Replace, is swallowed
				// and NaN is returned.
				retValue = Double.Parse( strValue, System.Globalization.CultureInfo.InvariantCulture );
			}
			catch
			{}

			return	retValue;
		}

		public virtual bool LoadFromCSV( string	fileName, SeparatorCSV	separator )
		{
			return	false;
		}

		public override string ToString()
		{
			return	"";
		}

		internal override bool SetNewParent( IChartNodeInt newOwner )
		{
			// After reparenting, unresolved axes are looked up by stored index and resolved axes
			// are re-bound in the new view. The result is true if any of the three steps reported
			// a change.
			bool	changed = base.SetNewParent( newOwner );

			if ( m_axisX == null )
			{
				changed |= AssignHighlightingToProperXAxis( m_iAssignXAxisIndex );
			}
			else
			{
				changed |= UpdateAssignedXAxisIndex( m_axisX, ref m_iAssignXAxisIndex );
			}

			if ( m_axisY == null )
			{
				changed |= AssignHighlightingToProperYAxis( m_iAssignYAxisIndex );
			}
			else
			{
				changed |= UpdateAssignedYAxisIndex( m_axisY, ref m_iAssignYAxisIndex );
			}

			return	changed;
		}

		/// <summary>
		/// The new view re-binds the series' X axis, and the stored index is refreshed from
		/// m_axisX's position, which is -1 if the axis is not in that view. The result is false
		/// when there is no ViewXY parent.
		/// </summary>
		private bool UpdateAssignedXAxisIndex( AxisX axis, ref int index )
		{
			int		oldIndex = index;
			ViewXY	view = m_Parent as ViewXY;

			if ( view != null )
			{
				view.AssignSeriesXAxis( this );
				index = view.m_listXAxes.IndexOf( m_axisX );
			}

			return	oldIndex != index;
		}

		/// <summary>
		/// Y-axis counterpart of UpdateAssignedXAxisIndex.
		/// </summary>
		private bool UpdateAssignedYAxisIndex( AxisY axis, ref int index )
		{
			int		oldIndex = index;
			ViewXY	view = m_Parent as ViewXY;

			if ( view != null )
			{
				view.AssignSeriesYAxis( this );
				index = view.m_listYAxes.IndexOf( m_axisY );
			}

			return	oldIndex != index;
		}

		internal override void OnPropertyChanged( object sender, object changedObject, uint flags, string propertyName )
		{
			// Extra flags are added only while the series has a parent. Only the first matching
			// changed-object type in the chain contributes.
			if ( m_Parent != null )
			{
				// Point style changes add flags only when both sender and changed object are
				// PointShapeStyle.
				if ( changedObject is PointShapeStyle && sender is PointShapeStyle )
				{
					flags |= 32;
					flags |= 64;
				}
				else if ( changedObject is LineStyle )
				{
					flags |= 32;
					flags |= 64;

					// A line style change on a FreeformPointLineSeries also rebuilds its pen
					// before the notification goes on.
					if ( this is FreeformPointLineSeries )
					{
						( (FreeformPointLineSeries) this ).UpdateLinePen();
					}
				}
				else if ( changedObject is Fill )
				{
					flags |= 64;
				}
				else if ( changedObject is ErrorBarSettings )
				{
					flags |= 32;
				}
				else if ( changedObject is TitleBase )
				{
					flags |= 64;
				}
				else if ( changedObject == this)
				{
					flags |= 32;
				}

				if ( this is BarSeries )
				{
					BarSeries	bar = (BarSeries) this;

					// When the bar series' own fill changes, every per-bar fill in the draw data
					// is disposed and replaced in place with a new Fill built from m_fill, so the
					// list keeps its count.
					if ( sender == bar.m_fill)
					{
						foreach ( Fill fill in bar.m_BarSeriesDrawData.m_fills )
						{
							fill.Dispose();
						}

						for ( int p = 0; p < bar.m_BarSeriesDrawData.m_fills.Count; p++ )
						{
							bar.m_BarSeriesDrawData.m_fills[p] = new Fill(bar.m_fill);
						}

						flags |= 32;
						flags |= 64;
					}
				}
				else if ( this is Band )
				{
					Band	band = (Band) this;

					if ( sender == band.m_fill)
					{
						flags |= 32;
						flags |= 64;
					}
				}
			}

			// The base class always receives this series as the sender, whichever child object
			// raised the change.
			base.OnPropertyChanged( this, changedObject, flags, propertyName );
		}

		/// <summary>
		/// Treats points as consecutive pairs (p, p+1), so the list must have an even count. firstX
		/// and secondX are pixel X positions of the two candidate data indexes, and whichever is
		/// closer to a segment end decides the reported index.
		/// </summary>
		internal void SolveNearestPointOnSegments( List< PointFloat > points, List< bool > isOriginalPoint,
			float firstX, long firstIndex, int firstPointCount,
			float secondX, long secondIndex, int secondPointCount,
			PointFloat mousePoint, ref PointFloat nearestPoint, ref long nearestIndex, ref int nearestPointCount, ref float minDistance )
		{
			// Single-line series use vertical distance at the mouse X. Other series use
			// perpendicular distance to each segment.
			bool	isSingleLine = this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries || this is SampleDataBlockSeries || this is DigitalLineSeries;
			int		segmentIndex = m_axisX.GetRangeIndexAt( mousePoint.X );
			m_axisX.FindSegment( (int) mousePoint.X, 0, segmentIndex, true );

			for ( int p = 0; p < points.Count; p += 2 )
			{
				PointFloat	pnt1 = points[p];
				PointFloat	pnt2 = points[p + 1];

				// Zero-length pairs are skipped.
				if ( pnt1 == pnt2 )
				{
					continue;
				}

				if ( isSingleLine )
				{
					float	x1 = pnt1.X;
					float	y1 = pnt1.Y;
					float	x2 = pnt2.X;
					float	y2 = pnt2.Y;

					if ( x2 < x1 )
					{
						ElvaRo.RenderingEngine.Tools.Swap< float >( ref x1, ref x2 );
						ElvaRo.RenderingEngine.Tools.Swap< float >( ref y1, ref y2 );
					}

					float	mouseX = mousePoint.X;

					// Only segments spanning the mouse X count. Each such segment replaces the
					// result without comparing against minDistance, so the last spanning pair
					// wins.
					if ( x1 <= mouseX && mouseX <= x2 )
					{
						float	dX = x2 - x1;
						float	dY = y2 - y1;
						int		lineY;

						// Segments under 1 pixel wide use their midpoint Y; wider ones
						// interpolate, as in GetDownBelowMouseX.
						if ( -1f < dX && dX < 1f )
						{
							lineY = (int) ( ( y1 + y2 ) / 2f );
						}
						else
						{
							lineY = (int) ( y1 + ( mouseX - x1 ) / dX * dY );

							if ( y1 < Int32.MinValue || Int32.MaxValue < y1 )
								lineY = (int) ( y2 - ( x2 - mouseX ) / dX * dY );
						}

						nearestPoint.X = mousePoint.X;
						nearestPoint.Y = lineY;
						minDistance = mousePoint.Y - lineY;
						minDistance = minDistance * minDistance;
						nearestPointCount = 1;

						if ( Math.Abs( firstX - pnt2.X ) < Math.Abs( secondX - pnt2.X ) )
						{
							nearestIndex = firstIndex;
						}
						else
						{
							nearestIndex = secondIndex;
						}
					}
				}
				else
				{
					PointFloat	projection;
					float		position;
					float		distance = MathRoutines.PointDistanceFromLineSquared( pnt1, pnt2, mousePoint, out projection, out position );

					// If the projection distance is NaN, the code falls back to comparing the two
					// endpoints directly.
					if ( float.IsNaN( distance ) )
					{
						distance = MathRoutines.RelativeDistanceOfPoints( pnt1, mousePoint );

						if ( distance <= minDistance )
						{
							minDistance = distance;
							nearestPoint = pnt1;

							if ( Math.Abs( firstX - pnt1.X ) < Math.Abs( secondX - pnt1.X ) )
							{
								// An endpoint that is an original data point standing for a single
								// point reports its index as is. Otherwise the index is negated,
								// for example 7 becomes -7, together with that candidate's point
								// count.
								nearestIndex = ( isOriginalPoint != null && isOriginalPoint[p] && firstPointCount == 1 ) ? firstIndex : -firstIndex;
								nearestPointCount = firstPointCount;
							}
							else
							{
								nearestIndex = ( isOriginalPoint[p] && secondPointCount == 1 ) ? secondIndex : -secondIndex;
								nearestPointCount = secondPointCount;
							}
						}

						distance = MathRoutines.RelativeDistanceOfPoints( pnt2, mousePoint );

						if ( distance <= minDistance )
						{
							minDistance = distance;
							nearestPoint = pnt2;

							if ( Math.Abs( firstX - pnt2.X ) < Math.Abs( secondX - pnt2.X ) )
							{
								nearestIndex = ( isOriginalPoint[p + 1] && firstPointCount == 1 ) ? firstIndex : -firstIndex;
								nearestPointCount = firstPointCount;
							}
							else
							{
								nearestIndex = ( isOriginalPoint[p + 1] && secondPointCount == 1 ) ? secondIndex : -secondIndex;
								nearestPointCount = secondPointCount;
							}
						}
					}
					else if ( distance <= minDistance )
					{
						minDistance = distance;
						nearestPoint = projection;

						if ( Math.Abs( firstX - pnt2.X ) < Math.Abs( secondX - pnt2.X ) )
						{
							nearestIndex = firstIndex;
						}
						else
						{
							nearestIndex = secondIndex;
						}

						float	distanceToFirst = MathRoutines.DistanceOfPoints( pnt1, projection );
						float	distanceToSecond = MathRoutines.DistanceOfPoints( pnt2, projection );
						float	totalDistance = distanceToFirst + distanceToSecond;
						// The ratio is measured from the second end. A projection at pnt1 gives 1,
						// and one at pnt2 gives 0.
						m_fNearestSegmentRatio = distanceToSecond / totalDistance;
					}
				}
			}
		}

		/// <summary>
		/// Returns a flat list of endpoint pairs for the visible pieces of the pixel segment, or
		/// null when it misses clipRect entirely. The segment is clipped to the rectangle first. X
		/// clip areas then cut gaps out of it, Y clip areas cut each remaining piece, and the
		/// clipped whole segment is the fallback.
		/// </summary>
		internal List< PointFloat > ClipLineToVisibleAreas( PointFloat pnt1, PointFloat pnt2, RectangleRD clipRect, 
			AxisRange coordinate, int segmentIndex )
		{
			HighlightLineNearest	nearest = new HighlightLineNearest();
			List< PointFloat >		lines = new List< PointFloat >();

			// A zero-length segment is returned as one pair without any clipping.
			if ( pnt1 == pnt2 )
			{
				lines.Add( pnt1 );
				lines.Add( pnt2 );
				return	lines;
			}

			nearest.m_MinimumPoint = pnt1;
			nearest.m_MaximumPoint = pnt2;

			bool	isLayoutMissed = false;
			float	segmentTop;
			float	segmentHeight;
			m_axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );

			// Stacked Y axes narrow the rectangle to this axis's segment.
			if ( m_bLimitYToStackSegment )
			{
				clipRect.Y = segmentTop;
				clipRect.Height = segmentHeight;
			}

			nearest.m_bIsMinVisible = clipRect.Contains( pnt1.ToRenderingType() );
			nearest.m_bIsMaxVisible = clipRect.Contains( pnt2.ToRenderingType() );

			if ( !( nearest.m_bIsMinVisible & nearest.m_bIsMaxVisible ) )
			{
				List< PointFloat >	searchResult = MathRoutines.AlignedRectLineIntersections( clipRect, nearest.m_MinimumPoint.ToRenderingType(), nearest.m_MaximumPoint.ToRenderingType() ).ConvertAll( p => p.ToChartType() );

				// One intersection means one endpoint is inside, so the outside endpoint is
				// replaced by the crossing point. Two intersections mean both ends were outside
				// and the segment is replaced by its crossing span.
				switch ( searchResult.Count )
				{
					case	0:
					{
						return	null;
					}
					case	1:
					{
						if ( nearest.m_bIsMinVisible )
						{
							nearest.m_MaximumPoint = searchResult[0];
							nearest.m_bIsMaxVisible = true;
						}
						else
						{
							nearest.m_MinimumPoint = searchResult[0];
							nearest.m_bIsMinVisible = true;
						}

						isLayoutMissed = true;
						break;
					}
					case	2:
					{
						nearest.m_bIsMinVisible = true;
						nearest.m_bIsMaxVisible = true;
						nearest.m_MinimumPoint = searchResult[0];
						nearest.m_MaximumPoint = searchResult[1];
						break;
					}
				}
			}

			bool	reversedX = m_axisX.m_bReversed;
			bool	reversedY = m_axisY.m_bReversed;

			if ( m_aClipAreasInternal != null && 0 < m_aClipAreasInternal.Count )
			{
				float	position = clipRect.X;

				if ( reversedX )
				{
					position = clipRect.Right;
				}

				// lastEnd starts at the axis minimum, so only areas that extend beyond everything
				// already handled are processed.
				double	lastEnd = m_axisX.m_dMinimum;

				for ( int p = 0; p < m_aClipAreasInternal.Count; p++ )
				{
					ClipArea	area = m_aClipAreasInternal[p];

					// X areas are used only if they overlap the current range and reach past the
					// previous area's end.
					if ( area.m_ClipDirection == ClipDirection.X && !( area.m_End <= coordinate.Minimum ) && 
						!( coordinate.Maximum <= area.m_Begin ) && !( area.m_End <= lastEnd ) )
					{
						lastEnd = area.m_End;
						float	endCoord = m_axisX.ValueToCoordPx( lastEnd, false, coordinate );

						RectangleRD	visibleRect = new RectangleRD();
						visibleRect.Y = clipRect.Y;
						visibleRect.Height = clipRect.Height;

						float	beginCoord = m_axisX.ValueToCoordPx( area.m_Begin, false, coordinate );

						// Each visible rectangle runs from the previous area's end pixel (or the
						// starting edge) to this area's begin pixel, mirrored for a reversed axis.
						// Example: edge 0 and area begin at 120 pixels give X 0, width 120.
						if ( reversedX )
						{
							visibleRect.X = beginCoord;
							visibleRect.Width = position - beginCoord;
						}
						else
						{
							visibleRect.X = position;
							visibleRect.Width = beginCoord - position;
						}

						position = endCoord;

						// Gaps narrower than 1 pixel are skipped. Each visible rectangle clips the
						// same span held in nearest.
						if ( !( visibleRect.Width < 1f ) && SelectHighlightLineNearest( visibleRect, ref pnt1, ref pnt2, ref isLayoutMissed, ref nearest ) )
						{
							lines.Add( pnt1 );
							lines.Add( pnt2 );
						}
					}
				}

				// If any area was used, a tail rectangle may remain between the last area's end
				// and the far edge.
				if ( reversedX ? position != clipRect.Left : position != clipRect.X )
				{
					float	begin = clipRect.Left;
					float	edge = clipRect.Right;

					if ( reversedX )
					{
						begin = clipRect.Right;
						edge = clipRect.Left;
					}

					float	tailStart = float.NaN;
					bool	edgeInsideClip = false;

					// tailStart ends as the last X area's end pixel, or as position when an area
					// begins past the far edge. edgeInsideClip records that the far edge lies
					// inside an area.
					for ( int p = 0; p < m_aClipAreasInternal.Count; p++ )
					{
						ClipArea	area = m_aClipAreasInternal[p];

						if ( area.m_ClipDirection == ClipDirection.X )
						{
							begin = m_axisX.ValueToCoordPx( area.m_Begin, false, coordinate );
							tailStart = m_axisX.ValueToCoordPx( area.m_End, false, coordinate );

							if ( reversedX )
							{
								if ( tailStart <= edge && edge <= begin )
								{
									edgeInsideClip = true;
									break;
								}

								if ( begin < edge )
								{
									tailStart = position;
									break;
								}
							}
							else
							{
								if ( begin <= edge && edge <= tailStart )
								{
									edgeInsideClip = true;
									break;
								}

								if ( edge < begin )
								{
									tailStart = position;
									break;
								}
							}
						}
					}

					if ( edgeInsideClip || !float.IsNaN( tailStart ) )
					{
						RectangleRD	tailRect = new RectangleRD();

						if ( reversedX )
						{
							tailRect.X = clipRect.Left;
							tailRect.Width = tailStart - clipRect.Left;
						}
						else
						{
							tailRect.X = tailStart;
							tailRect.Width = clipRect.Right - tailStart;
						}

						tailRect.Y = clipRect.Y;
						tailRect.Height = clipRect.Height;

						if ( !( tailRect.Width < 1f ) && SelectHighlightLineNearest( tailRect, ref pnt1, ref pnt2, ref isLayoutMissed, ref nearest ) )
						{
							lines.Add( pnt1 );
							lines.Add( pnt2 );
						}
					}
				}

				List< PointFloat >	xClippedLines = new List< PointFloat >();

				// If X carving produced nothing but the clipped segment was fully visible, the
				// whole span is kept for the Y pass.
				if ( 0 < lines.Count )
				{
					xClippedLines.AddRange( lines );
				}
				else if ( nearest.m_bIsMinVisible & nearest.m_bIsMaxVisible )
				{
					xClippedLines.Add( nearest.m_MinimumPoint );
					xClippedLines.Add( nearest.m_MaximumPoint );
				}

				List< PointFloat >	yClippedLines = new List< PointFloat >();
				float	bottom = clipRect.Bottom;
				// Y carving starts from the bottom edge for a normal axis and from the top edge
				// for a reversed one.
				float	yPosition = reversedY ? clipRect.Top : clipRect.Bottom;
				bool	hasYClips = false;

				for ( int p = 0; p < xClippedLines.Count; p += 2 )
				{
					pnt1 = xClippedLines[p];
					pnt2 = xClippedLines[p + 1];
					nearest.m_MinimumPoint = pnt1;
					nearest.m_MaximumPoint = pnt2;

					double	lastYEnd = m_axisY.m_dMinimum;

					for ( int q = 0; q < m_aClipAreasInternal.Count; q++ )
					{
						ClipArea	area = m_aClipAreasInternal[q];

						if ( area.m_ClipDirection == ClipDirection.Y )
						{
							hasYClips = true;

							// With LimitYToStackSegment off, every Y area is used. With it on,
							// only areas overlapping the Y axis range and reaching past the
							// previous area's end are used.
							if ( !m_bLimitYToStackSegment || !( area.m_End <= m_axisY.m_dMinimum ) && 
								!( m_axisY.m_dMaximum <= area.m_Begin ) && !( area.m_End <= lastYEnd ) )
							{
								lastYEnd = area.m_End;
								float	endCoord = m_axisY.ValueToCoordNonDPI( lastYEnd );

								RectangleRD	visibleRect = new RectangleRD();
								visibleRect.X = coordinate.DrawRectangle.Left;
								visibleRect.Width = coordinate.DrawRectangle.Width;

								float	beginCoord = m_axisY.ValueToCoordNonDPI( area.m_Begin );

								if ( reversedY )
								{
									visibleRect.Height = beginCoord - yPosition;
									visibleRect.Y = yPosition;
								}
								else
								{
									visibleRect.Height = yPosition - beginCoord;
									visibleRect.Y = beginCoord;
								}

								yPosition = endCoord;

								if ( !( visibleRect.Height < 1f ) && SelectHighlightLineNearest( visibleRect, ref pnt1, ref pnt2, ref isLayoutMissed, ref nearest ) )
								{
									yClippedLines.Add( pnt1 );
									yClippedLines.Add( pnt2 );
								}
							}
						}
					}

					// A Y tail rectangle is added after the last Y area. If it is under 1 pixel or
					// the piece misses it, the loop over the remaining pieces stops.
					if ( hasYClips && ( reversedY ? yPosition != clipRect.Y : yPosition != bottom ) )
					{
						float	begin = clipRect.Y;
						float	tailStart = float.NaN;
						float	edge = begin;

						if ( reversedY )
						{
							begin = clipRect.Bottom;
							edge = begin;
						}

						bool	edgeInsideClip = false;

						for ( int q = 0; q < m_aClipAreasInternal.Count; q++ )
						{
							ClipArea	area = m_aClipAreasInternal[q];

							if ( area.m_ClipDirection == ClipDirection.Y )
							{
								begin = m_axisY.ValueToCoordNonDPI( area.m_Begin );
								tailStart = m_axisY.ValueToCoordNonDPI( area.m_End );

								if ( tailStart <= edge && edge <= begin )
								{
									edgeInsideClip = true;
									break;
								}

								if ( reversedY ? bottom <= tailStart : begin <= clipRect.Y )
								{
									tailStart = yPosition;
									break;
								}
							}
						}

						if ( edgeInsideClip )
						{
							RectangleRD	tailRect = new RectangleRD();
							tailRect.X = coordinate.DrawRectangle.Left;
							tailRect.Width = coordinate.DrawRectangle.Width;

							if ( reversedY )
							{
								tailRect.Y = yPosition;
								tailRect.Height = begin - yPosition;
							}
							else
							{
								tailRect.Y = begin;
								tailRect.Height = yPosition - begin;
							}

							if ( tailRect.Height < 1f || !SelectHighlightLineNearest( tailRect, ref pnt1, ref pnt2, ref isLayoutMissed, ref nearest ) )
							{
								break;
							}

							yClippedLines.Add( pnt1 );
							yClippedLines.Add( pnt2 );
						}
						else if ( !float.IsNaN( tailStart ) )
						{
							RectangleRD	tailRect = new RectangleRD();
							tailRect.X = coordinate.DrawRectangle.Left;
							tailRect.Width = coordinate.DrawRectangle.Width;

							if ( reversedY )
							{
								tailRect.Y = tailStart;
								tailRect.Height = bottom - tailStart;
							}
							else
							{
								tailRect.Y = clipRect.Y;
								tailRect.Height = tailStart - clipRect.Y;
							}

							if ( tailRect.Height < 1f || !SelectHighlightLineNearest( tailRect, ref pnt1, ref pnt2, ref isLayoutMissed, ref nearest ) )
							{
								break;
							}

							yClippedLines.Add( pnt1 );
							yClippedLines.Add( pnt2 );
						}
					}
				}

				// Once any Y area exists, the result is replaced by the Y pieces, even when there
				// are none.
				if ( hasYClips )
				{
					lines.Clear();

					if ( 0 < yClippedLines.Count )
					{
						lines.AddRange( yClippedLines );
					}
				}
			}

			// With no pieces produced, a fully visible clipped segment is still returned as one
			// pair.
			if ( nearest.m_bIsMinVisible & nearest.m_bIsMaxVisible && lines.Count < 1 )
			{
				lines.Add( nearest.m_MinimumPoint );
				lines.Add( nearest.m_MaximumPoint );
			}

			return	lines;
		}

		internal List< bool > MarkOriginalPoints( List< PointFloat > points, PointFloat[] linePoints )
		{
			// Returns null for a null or empty list. Otherwise each point gets one flag, true when
			// it equals either end of any pair in linePoints.
			if ( points == null || points.Count < 1 )
			{
				return	null;
			}

			List< bool >	result = new List< bool >( points.Count );

			for ( int p = 0; p < points.Count; p++ )
			{
				bool	isOriginal = false;

				for ( int q = 0; q < linePoints.Length; q += 2 )
				{
					if ( points[p] == linePoints[q] || points[p] == linePoints[q + 1] )
					{
						isOriginal = true;
						break;
					}
				}

				result.Add( isOriginal );
			}

			return	result;
		}

		/// <summary>
		/// Returns the pixel X of the nearest location found on the data segment from (x1,y1) to
		/// (x2,y2), or NaN when it lies outside the range, fails to convert, or is clipped away.
		/// The ref results change only when a piece is at least as close as minDistance, or
		/// strictly closer for endpoint checks.
		/// </summary>
		internal float SolveNearestPointOnLine( PointFloat mousePoint, ref float minDistance, ref PointFloat nearestPoint, ref PointDouble2D nearestValue,
			double x1, double y1, double x2, double y2, AxisRange coordinate, bool limitToStackSegment, 
			out bool nearerToFirst, bool highlightOnLine = true )
		{
			nearerToFirst = true;

			// Both X values left of the range minimum, or both right of its maximum, mean nothing
			// of the segment can be visible.
			if ( x1 < coordinate.Minimum && x2 < coordinate.Minimum || coordinate.Maximum < x1 && coordinate.Maximum < x2 )
			{
				return	float.NaN;
			}

			float	coordX = m_axisX.ValueToCoordPx( x1, false, coordinate );

			if ( float.IsNaN( coordX ) )
			{
				return	float.NaN;
			}

			PointFloat	pnt1 = new PointFloat();
			pnt1.X = (int) coordX;

			coordX = m_axisX.ValueToCoordPx( x2, false, coordinate );

			if ( float.IsNaN( coordX ) )
			{
				return	float.NaN;
			}

			// X is truncated to whole pixels, while Y is rounded half up through Floor(+0.5), so
			// 12.5 becomes 13 and 12.4 becomes 12.
			pnt1.Y = (float) Math.Floor( m_axisY.ValueToCoordNonDPI( y1 ) + 0.5 );

			PointFloat	pnt2 = new PointFloat();
			pnt2.X = (int) coordX;
			pnt2.Y = (float) Math.Floor( m_axisY.ValueToCoordNonDPI( y2 ) + 0.5 );

			RectangleRD	clipRect = coordinate.DrawRectangle;

			if ( limitToStackSegment )
			{
				float	segmentTop;
				float	segmentHeight;
				m_axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
				clipRect.Y = segmentTop;
				clipRect.Height = segmentHeight;
			}

			int					segmentIndex = m_axisX.GetRangeIndexAt( mousePoint.X );
			List< PointFloat >	lines = ClipLineToVisibleAreas( pnt1, pnt2, clipRect, coordinate, segmentIndex );

			if ( lines == null || lines.Count < 1 )
			{
				return	float.NaN;
			}

			float	nearestX = float.NaN;
			float	mouseX = mousePoint.X;
			float	startDistance = minDistance;

			for ( int p = 0; p < lines.Count; p += 2 )
			{
				pnt1 = lines[p];
				pnt2 = lines[p + 1];

				// Without on-line highlighting, the perpendicular squared distance to each piece
				// is used. The nearest value is refreshed whenever a piece improves on the
				// previous best.
				if ( !highlightOnLine )
				{
					float		previousDistance = minDistance;
					PointFloat	projection;
					float		position;
					float		distance = MathRoutines.PointDistanceFromLineSquared( pnt1, pnt2, mousePoint, out projection, out position );

					if ( float.IsNaN( distance ) )
					{
						distance = MathRoutines.RelativeDistanceOfPoints( mousePoint, pnt1 );

						if ( distance < minDistance )
						{
							nearestPoint = pnt1;
							nearestX = pnt1.X;
							minDistance = distance;
						}

						distance = MathRoutines.RelativeDistanceOfPoints( mousePoint, pnt2 );

						if ( distance < minDistance )
						{
							nearestPoint = pnt2;
							nearestX = pnt2.X;
							minDistance = distance;
						}
					}
					else if ( distance <= minDistance )
					{
						minDistance = distance;
						nearestPoint = projection;
						nearestX = projection.X;
					}

					if ( minDistance < previousDistance )
					{
						double	valueX;
						m_axisX.CoordToValuePx( (int) nearestPoint.X, out valueX, false );
						double	valueY;
						m_axisY.CoordToValueNonDPI( nearestPoint.Y, out valueY );
						nearestValue.X = valueX;
						nearestValue.Y = valueY;
					}
				}
				else
				{
					PointFloat	left = pnt1;
					PointFloat	right = pnt2;

					if ( pnt2.X < pnt1.X )
					{
						left = pnt2;
						right = pnt1;
					}

					// A piece under 1 pixel wide with the mouse within half a pixel of it takes
					// whichever end is vertically closer, then stops scanning. Example: end Ys 10
					// and 50 with mouse Y 40 give 900 versus 100, so the right end is chosen.
					if ( right.X - left.X < 1f && left.X - 0.5f <= mouseX && mouseX <= right.X + 0.5f )
					{
						float	leftDistance = Math.Abs( left.Y - mousePoint.Y );
						leftDistance *= leftDistance;
						float	rightDistance = Math.Abs( right.Y - mousePoint.Y );
						rightDistance *= rightDistance;

						if ( rightDistance < leftDistance )
						{
							if ( rightDistance < minDistance )
							{
								minDistance = rightDistance;
								nearestPoint = right;
								nearestX = right.X;
							}

							break;
						}

						if ( leftDistance < minDistance )
						{
							minDistance = leftDistance;
							nearestPoint = left;
							nearestX = left.X;
						}

						break;
					}

					// Otherwise the line Y is interpolated at the mouse X, and the squared
					// vertical gap is the distance.
					if ( left.X <= mouseX && mouseX <= right.X )
					{
						float	dX, dY, sx1, sx2, sy1, sy2;
						CalcX1X2Y1Y2( left, right, out dX, out dY, out sx1, out sx2, out sy1, out sy2 );

						int	lineY;

						if ( -1f < dX && dX < 1f )
						{
							lineY = (int) ( sy2 + ( sx2 - mouseX ) / dX * dY );
						}
						else
						{
							lineY = (int) ( sy1 + ( mouseX - sx1 ) / dX * dY );
						}

						float	distance = mousePoint.Y - lineY;
						distance *= distance;

						if ( distance <= minDistance )
						{
							minDistance = distance;

							if ( x1 == x2 )
							{
								nearestValue.X = x1;
							}

							nearestPoint.X = mouseX;

							if ( y1 == y2 )
							{
								nearestValue.Y = y1;
								nearestPoint.Y = pnt1.Y;
							}
							else
							{
								nearestPoint.Y = lineY;
							}

							float	distanceToFirst = MathRoutines.DistanceOfPoints( pnt1, nearestPoint );
							float	distanceToSecond = MathRoutines.DistanceOfPoints( pnt2, nearestPoint );
							float	totalDistance = distanceToFirst + distanceToSecond;
							// The ratio is measured from the first end: 0 at pnt1 and 1 at pnt2.
							// nearerToFirst tells which end is closer.
							m_fNearestSegmentRatio = distanceToFirst / totalDistance;
							nearerToFirst = distanceToFirst < distanceToSecond;
						}

						nearestX = mouseX;
					}
				}
			}

			// Pixels are converted back to axis values only if this call improved on the incoming
			// minDistance.
			if ( minDistance < startDistance )
			{
				double	valueX;
				m_axisX.CoordToValuePx( (int) nearestPoint.X, out valueX, false );
				nearestValue.X = valueX;
				double	valueY;
				m_axisY.CoordToValueNonDPI( nearestPoint.Y, out valueY );
				nearestValue.Y = valueY;
			}

			return	nearestX;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The legend object is disposed only on explicit disposal, but the references
				// below are cleared in both paths.
				if( m_legendBoxObject != null )
				{
					m_legendBoxObject.Dispose();
				}
			}

			m_legendBoxObject = null;

			m_axisX = null;
			m_axisY = null;

			// -100 is neither -1 nor a valid index, so a later AssignHighlightingToProper*Axis
			// call leaves the axes unset.
			m_iAssignYAxisIndex = -100;
			m_iAssignXAxisIndex = -100;

			base.Dispose( disposing );
		}

		protected virtual void CreateTitle()
		{
			
		}

		internal void	SetTitle( ref SeriesTitle objCurrent, SeriesTitle objNew )
		{
			// The old title is disposed only when it is being replaced by a different object.
			if ( objCurrent != null && objCurrent != objNew )
			{
				objCurrent.Dispose();
			}

			objCurrent = objNew;

			if ( objCurrent != null )
			{
				objCurrent.SetNewParent( this );
			}
			else
			{
				// Passing null makes the series build its own title through CreateTitle, which
				// does nothing in this base class.
				CreateTitle();
			}
		}

		/// <summary>
		/// Copies the axes' current positions in v into the stored indexes. An axis missing from v
		/// leaves its index unchanged.
		/// </summary>
		internal void	AssignHighlightingToProperAxis( ViewXY	v )
		{
			if ( m_axisY != null && v.m_listYAxes != null )
			{
				int	index = v.m_listYAxes.IndexOf( m_axisY );

				if ( 0 <= index )
				{
					this.m_iAssignYAxisIndex = index;
				}
			}

			if ( m_axisX != null && v.m_listXAxes != null )
			{
				int index = v.m_listXAxes.IndexOf( m_axisX );

				if ( 0 <= index )
				{
					this.m_iAssignXAxisIndex = index;
				}
			}
		}

		internal bool	CanHighlight( ViewBase view )
		{
			// Being parented to a different view throws. A null view with a parent just returns
			// false.
			if ( m_Parent != null && view != null && m_Parent != view )
			{
				throw new ChartException( this, MessageType.InvalidOwnerViewForItem, "The series assigned to another view.", true );
			}

			return	m_Parent != null && m_Parent == view && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef( m_Chart, false ) && m_axisX != null && m_axisY != null;
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void	OnDeserialized( StreamingContext context )
		{
			// Same three steps as Construct, because these fields are not serialized. The axes
			// stay null until SetNewParent resolves them.
			m_legendBoxObject = new LegendBoxObject( this );
			m_syncRoot = new object();
			m_comparisonInternalClipArea = new Comparison< ClipArea >( ComparisonInternalClipArea );
		}

		internal virtual bool GetCoordFromClickedPoint( PointFloat	clickedPoint, out ClipArea areaCoordNotMapped )
		{
			double	axisX, axisY;
			// The clicked pixel is converted to axis values, and the user areas (not the merged
			// list) are searched. The first area containing the value in its own direction wins,
			// with both ends inclusive.
			m_axisX.CoordToValuePx( (int) clickedPoint.X, out axisX, false );
			m_axisY.CoordToValueNonDPI( clickedPoint.Y, out axisY );

			if ( m_aClipAreas != null )
			{
				for ( int p = 0; p < m_aClipAreas.Count; p++ )
				{
					ClipArea area = m_aClipAreas[p];

					if ( (area.m_ClipDirection == ClipDirection.X && area.m_Begin <= axisX && axisX <= area.m_End) ||
						(area.m_ClipDirection == ClipDirection.Y && area.m_Begin <= axisY && axisY <= area.m_End) )
					{
						areaCoordNotMapped = area;
						return	true;
					}
				}
			}

			// With no match, the result is a NaN area with ClipDirection.None.
			areaCoordNotMapped = new ClipArea( double.NaN, double.NaN, ClipDirection.None, null );

			return	false;
		}

		internal bool CoordinateInRangeExactly( float mouseX, int	pointCount, out AxisRange coordinate )
		{
			// pointCount is passed to FindSegment as its third argument. The result is true only
			// when a range comes back.
			coordinate = m_axisX.FindSegment( (int) mouseX, 0, pointCount, true );

			return	coordinate != null;
		}

		internal bool	CoordOfPointIsInRange( float mouseX, int pointCount, DataBreakingOptions databreak, bool repeatPointCount = false )
		{
			// Checks in order, stopping at the first failure: chart present, mouse X not NaN, both
			// axes present, at least one point, and the mouse X value not on a scale break unless
			// the series continues over breaks. Only the last check and the missing-chart case
			// return false without a chart message.
			if ( m_Chart == null )
				return	false;

			if ( !repeatPointCount && ChartTools.IsNaN( mouseX ) )
			{
				m_Chart.OnChartMessage( MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "The points must not include NaN.", "", false, null );
				return	false;
			}

			if ( m_axisX == null || m_axisY == null )
			{
				m_Chart.OnChartMessage( MessageSeverity.Warning, MessageType.NullReference, this, "The data does not add because the X axis or Y axis is not valid.", "", false, null );
				return	false;
			}

			if ( pointCount < 1 )
			{
				m_Chart.OnChartMessage( MessageSeverity.Information, MessageType.RequirementsNotMet, this, "The point count of the data should be upper than 0.", "", false, null );
				return	false;
			}

			// repeatPointCount skips both the NaN check and the scale-break check.
			if ( !repeatPointCount && m_axisX.HasEnabledScaleBreaks() )
			{
				double	axisX = m_axisX.CoordToValueWithBreaks( MathRoutines.RoundToInt( mouseX ) );
				
				if ( m_axisX.FindScaleBreakAt( axisX ) != null && !m_bContinuousOverScaleBreak )
				{
					return	false;
				}
			}

			return	true;
		}

		internal static bool IsSelectableMethod( object typeInfoOrNumberOrPlusMinus1 )
		{
			// The argument must be a boxed int, or the cast throws. -1, 0 and 5 are selectable,
			// while -2 is not.
			int	selector = (int) typeInfoOrNumberOrPlusMinus1;

			return	-1 <= selector;
		}

		/// <summary>
		/// Carries the current clipped span and its end visibility between calls to
		/// SelectHighlightLineNearest.
		/// </summary>
		[ StructLayout( LayoutKind.Auto ) ]
		private struct	HighlightLineNearest
		{
			public PointFloat m_MinimumPoint;
			public PointFloat m_MaximumPoint;
			public bool m_bIsMinVisible;
			public bool m_bIsMaxVisible;
		}

		/// <summary>
		/// Each call starts again from the span stored in nearest, so every rectangle clips the
		/// same span. The clipped ends are returned through minimumPoint and maximumPoint, and only
		/// the visibility flags in nearest are updated.
		/// </summary>
		private static bool SelectHighlightLineNearest( RectangleRD clipRect, ref PointFloat minimumPoint, ref PointFloat maximumPoint, 
			ref bool isLayoutMissed, ref HighlightLineNearest nearest )
		{
			minimumPoint = nearest.m_MinimumPoint;
			maximumPoint = nearest.m_MaximumPoint;

			nearest.m_bIsMinVisible = clipRect.Contains( minimumPoint.ToRenderingType() );
			nearest.m_bIsMaxVisible = clipRect.Contains( maximumPoint.ToRenderingType() );

			if ( !( nearest.m_bIsMinVisible & nearest.m_bIsMaxVisible ) )
			{
				List< PointFloat >	searchResult = MathRoutines.AlignedRectLineIntersections( clipRect, minimumPoint.ToRenderingType(), maximumPoint.ToRenderingType() ).ConvertAll( p => p.ToChartType() );

				switch ( searchResult.Count )
				{
					case	0:
					{
						// The span does not cross the rectangle, so there is nothing to draw.
						return	false;
					}
					case	1:
					{
						if ( nearest.m_bIsMinVisible )
						{
							maximumPoint = searchResult[0];
						}
						else
						{
							minimumPoint = searchResult[0];
						}

						// A single crossing that lands on the kept endpoint leaves a zero-length
						// piece, which is rejected.
						if ( minimumPoint == maximumPoint )
						{
							isLayoutMissed = true;
							return	false;
						}

						break;
					}
					case	2:
					{
						minimumPoint = searchResult[0];
						maximumPoint = searchResult[1];

						break;
					}
				}

				// Any clipping marks isLayoutMissed. A span that is fully inside returns true with
				// its ends unchanged.
				isLayoutMissed = true;
			}

			return	true;
		}

		#endregion Methods 
	}
}
