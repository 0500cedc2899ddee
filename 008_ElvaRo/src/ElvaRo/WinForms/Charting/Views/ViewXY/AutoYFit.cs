using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
#region Math

#region AutoYFit

/// <summary>
/// Auto Y scale fit options class.
/// </summary>
[Description("Auto Y scale fit options class.")]
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
public class AutoYFit: ChartNode
{
	public AutoYFit()
	{
		f_Init();
	}
	/// <summary>
	/// Constructor.
	/// </summary>
	[Description("Constructor.")]
	public AutoYFit( IChartNode owner ): base( owner )
	{
		f_Init();
	}
	/// <summary>
	/// The null check keeps a second timer from being created if this runs again.
	/// </summary>
	private void f_Init()
	{
		if (a_pTimerAutoYFit == null)
		{
			a_pTimerAutoYFit = new Timer();
			a_pTimerAutoYFit.Tick += new EventHandler( f_TimerAutoYFit );
		}
	}
	
	/// <summary>
	/// Stops and unhooks the timer before disposing it, so no tick fires into a disposed node. The
	/// timer reference and the enabled flag are cleared even when not disposing.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if (disposing)
		{
			if (a_pTimerAutoYFit != null)
			{
				a_pTimerAutoYFit.Stop();
				a_pTimerAutoYFit.Tick -= new EventHandler( f_TimerAutoYFit );
				a_pTimerAutoYFit.Dispose();
			}
		}
		m_bEnabled = false;
		a_pTimerAutoYFit = null;
		base.Dispose ( disposing );
	}

	/// <summary>
	/// Each tick only raises an AutoYFit change notification; the fitting itself happens in whoever
	/// handles that change.
	/// </summary>
	private void f_TimerAutoYFit( object sender, EventArgs e )
	{
		ExecPropertyChanged(this, this, StdChanges.AutoYFit, "");
	}

	/// <summary>
	/// Timer is not serialized, so a new one is created and wired after deserialization. Its
	/// interval is set here, and it is started again if it was enabled.
	/// </summary>
	[System.Runtime.Serialization.OnDeserialized()]
	private void f_RecoverTransientStateAutoYFit(System.Runtime.Serialization.StreamingContext sc)
	{
		a_pTimerAutoYFit = new Timer();
		a_pTimerAutoYFit.Tick += new EventHandler( f_TimerAutoYFit );
		a_pTimerAutoYFit.Interval = (int)m_uiUpdateIntervalMs;
		if (m_bEnabled)
		{
			a_pTimerAutoYFit.Start();
		}
	}

	internal bool		m_bEnabled = false;
				internal bool		m_bTargetAllYAxes = true;
				internal double		m_dMarginPercent = 5.0;
				internal uint		m_uiUpdateIntervalMs = 100;
				internal bool		m_bThorough = true;
	[NonSerialized()]
	internal Timer		a_pTimerAutoYFit = null;
	public override string ToString()
	{
		return "";
	}
	

	/// <summary>
	/// Is automatic Y fitting enabled.
	/// </summary>
	[Description("Is automatic Y fitting enabled.")]
	public bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
		set
		{
			m_bEnabled = value;
			// The interval is reapplied on every enable and disable. The cast from uint wraps to a
			// negative int above int.MaxValue, and a zero interval is rejected by the WinForms
			// timer.
			a_pTimerAutoYFit.Interval = (int)m_uiUpdateIntervalMs;
			if (m_bEnabled)
			{
				a_pTimerAutoYFit.Start();
			}
			else
			{
				a_pTimerAutoYFit.Stop();
			}
		}
	}
	/// <summary>
	/// If this is set, auto Y fit is done for all Y axes. If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.
	/// </summary>
	[Description("If this is set, auto Y fit is done for all Y axes. If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.")]
	public bool TargetAllYAxes
	{
		get
		{
			return m_bTargetAllYAxes;
		}
		set
		{
			m_bTargetAllYAxes = value;
		}
	}
	/// <summary>
	/// Margin in percents of min...max range.
	/// </summary>
	[Description("Margin in percents of min...max range.")]
	public double MarginPercents
	{
		get
		{
			return m_dMarginPercent;
		}
		set
		{
			// Margin is clamped to 0..50 percent of the min..max range.
			if (value < 0)
			{
				value = 0;
			}
			if (value > 50)
			{
				value = 50;
			}
			m_dMarginPercent = value;
		}
	}
	/// <summary>
	/// Auto Y scale update interval in milliseconds.
	/// </summary>
	[Description("Auto Y scale update interval in milliseconds.")]
	public uint UpdateInterval
	{
		get
		{
			return m_uiUpdateIntervalMs;
		}
		set
		{
			// Changing the interval takes effect on a running timer right away. It is clamped to
			// 1...int.MaxValue, the range the timer accepts, so the cast stays positive.
			if (value < 1)
				value = 1;
			if (value > int.MaxValue)
				value = int.MaxValue;
			a_pTimerAutoYFit.Interval = (int)value;
			m_uiUpdateIntervalMs = value;
		}
	}
	/// <summary>
	/// By using thorough detect method, all series point in visible X range are searched.
	/// </summary>
	[Description("By using thorough detect method, all series point in visible X range are searched.")]
	public bool Thorough
	{
		get
		{
			return m_bThorough;
		}
		set
		{
			m_bThorough = value;
		}
	}
}

#endregion

#region AxisLayout

/// <summary>
/// Axis layout.
/// </summary>
[Description("Axis layout.")]
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
public class AxisLayout: ChartNode, IChartNodeInt, IChartNode
{
	public AxisLayout()
	{
		a_Init();
	}
	public AxisLayout( ViewXY owner ):base( owner )
	{
		a_Init();
	}

	/// <summary>
	/// The list always starts with one segment, so segmented layout has something to lay out by
	/// default.
	/// </summary>
	private void a_Init()
	{
		m_listYAxisSegments.Add( new YAxisSegment( this ) );
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (m_listYAxisSegments != null)
			{
				m_listYAxisSegments.DisposeAllAndClear<YAxisSegment>();
			}
		}
		base.Dispose ( disposing );
	}

	public override string ToString()
	{
		return "";
	}

	[System.Runtime.Serialization.OnDeserialized()]
	private void FamilyIndependentDeserializationInit( System.Runtime.Serialization.StreamingContext context )
	{
		a_rectPrev = new RenderingDefinitions.RectangleRD();
		a_rectPrevLayout = new RenderingDefinitions.RectangleRD();
	}

	/// <summary>
	/// Records the paddings only when the value really changes and the chart is online. Turning it
	/// on copies the current padding into the view's padding fields; turning it off zeroes them.
	/// The flag is stored even when the chart is offline.
	/// </summary>
	private void SetAutoAdjustMarginsAndPaddings( bool value )
	{
		if( ChartExtensions.IsValid( m_Chart, false ) )
		{ // This removes the current margins plus paddings.
			if( m_bAutoAdjustMargins != value )
			{
				m_Chart.FreeAllDrawData( false );
				if( value )
				{
					m_Chart.m_viewXY.m_iPaddingLeft = m_Chart.m_viewXY.m_Padding.Left; // Less paddings.
					m_Chart.m_viewXY.m_iPaddingRight = m_Chart.m_viewXY.m_Padding.Right; // Less paddings.
					m_Chart.m_viewXY.m_iPaddingTop = m_Chart.m_viewXY.m_Padding.Top; // Less paddings.
					m_Chart.m_viewXY.m_iPaddingBottom = m_Chart.m_viewXY.m_Padding.Bottom; // Less paddings.
				}
				else
				{
					m_Chart.m_viewXY.m_iPaddingLeft = 0; // More paddings - reset.
					m_Chart.m_viewXY.m_iPaddingRight = 0; // More paddings - reset.
					m_Chart.m_viewXY.m_iPaddingTop = 0; // More paddings - reset.
					m_Chart.m_viewXY.m_iPaddingBottom = 0; // More paddings - reset.
				}
			}
		}
		m_bAutoAdjustMargins = value;
	}

#region Members

	internal			bool						m_bXAxisTitleAutoplacement = true;
	internal			bool						m_bYAxisTitleAutoplacement = true;
	internal			bool						m_bAutoAdjustMargins = true;
	internal			double						m_dAutoAdjustAxisGap = 5.0;
	internal			YAxisAutoPlacement			m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
	internal			XAxisAutoPlacement			m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
	internal			YAxesLayout					m_YAxesLayout = YAxesLayout.Layered;
	internal			int							m_iSegmentsGap = 20;
	internal			bool						m_bAutoShrinkSegmentsGap = true;
	internal			int							m_iYGridAxisIndex;
	internal			int							m_iXGridAxisIndex;
	internal			XYAxisGridStrips			m_axisGridStrips = XYAxisGridStrips.None;
	internal			GridVisibilityOrder			m_gridVisibilityOrder;
	[NonSerialized]		internal bool				m_bSegmentsYAxesAdjusted = true;
	internal			YAxisSegmentList			m_listYAxisSegments = new YAxisSegmentList();
	[NonSerialized]		internal RenderingDefinitions.RectangleRD	a_rectPrev;
	[NonSerialized]		internal RenderingDefinitions.RectangleRD	a_rectPrevLayout;
	// Read and set by LanneRen.MainRender: the previous frame's auto-adjust-margins state.
	[NonSerialized]		internal bool					natoy;

#endregion

#region Methods

	/// <summary>
	/// Segmented layout is usable only when it is selected and at least one segment exists.
	/// </summary>
	internal bool SegmentedYAxesOk()
	{
		return (m_YAxesLayout == YAxesLayout.Segmented) && (m_listYAxisSegments != null) && (m_listYAxisSegments.Count > 0);
	}

	/// <summary>
	/// Returns true is layout has changed (Y axis visibility, Chart.PlotArea).
	/// </summary>
	internal bool f_SegmentedYAxesLayout( ViewXY v )
	{
		if (v == null)
		{
			return false;
		}
		if (m_Chart == null)
		{
			ChangeParentChartNode( v );
		}
		if ( m_Chart == null )
		{
			return false;
		}
		// The last segment is handled apart from the loop below, so the loop runs only to
		// iMaxIdx-1.
		int iMaxIdx = m_listYAxisSegments.Count - 1;
		if (iMaxIdx < 0)
		{
			return false;
		}
		// Calculate sum of all segment heights.
		double dSumSegmentHeights = 0;
		int iSegmentDenominatorSum = 0;
		for (int t = 0; t <= iMaxIdx; t++)
		{
			double d = m_listYAxisSegments[t].m_dHeight;
			dSumSegmentHeights += d;
			if (d > 0)
			{
				iSegmentDenominatorSum ++;
			}
		}
		// Calculate amount of pixel remaining for segments - a free area.
		double iPlotAreaHeightForSegments = m_Chart.lmtcs - v.m_iMarginTop - v.m_iMarginBottom - (iSegmentDenominatorSum - 1) * m_iSegmentsGap;
		// Omit extra axis parts (AutoSizeMargins).
		if ((v.m_bAutoSizeMargins) && (m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins != null))
		{
			for (int i = 0; i <= iMaxIdx; i++)
			{
				iPlotAreaHeightForSegments -= m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[ i ];
				iPlotAreaHeightForSegments -= m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[ i ];
			}
		}
		// special cases
		int iGapForRecalculate = m_iSegmentsGap;
		// Free height at or below the last index means fewer pixels than segment boundaries, so
		// the gaps are dropped and the full height between the view margins is used again. The
		// auto-size deductions are not made again in this case.
		if (iPlotAreaHeightForSegments <= iMaxIdx)
		{ // Too much segment gaps for the free pixel amount.
			iGapForRecalculate = 0;
			iPlotAreaHeightForSegments = m_Chart.lmtcs - v.m_iMarginTop - v.m_iMarginBottom;
			m_Chart.ReportChartMessage( MessageSeverity.Information, MessageType.InvalidPropertySetting, this, language.LOCCHART_MSG_TOOMUCH_YAXES_GAP, null, false, null );
		}
		// Init.
		int y = v.m_iMarginTop;
		bool bAnyChanges = false;
		float fRoundingError = 0f;
		for (int t = 0; t < iMaxIdx; t++)
		{
			// Segment position top margin.
			if ((v.m_bAutoSizeMargins) && (m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins != null))
			{ // AutoSizeMargins.
				y += (int)m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[ t ];
			}
			bAnyChanges |= (m_listYAxisSegments[ t ].natmz != y);
			m_listYAxisSegments[ t ].natmz = y;
			// Segment height.
			// Fix rounding errors!
			float fHeight = (float)((m_listYAxisSegments[ t ].m_dHeight / dSumSegmentHeights) * iPlotAreaHeightForSegments);
			int height = (int)fHeight;
			fRoundingError += fHeight - height;
			if (1 <= fRoundingError)
			{
				fRoundingError -= 1;
				height ++;
			}
			bAnyChanges |= (m_listYAxisSegments[ t ].natsb != height);
			m_listYAxisSegments[ t ].natsb = height;
			// Add height and gap
			if (0 < m_listYAxisSegments[ t ].natsb)
			{
				y += m_listYAxisSegments[ t ].natsb;
				y += iGapForRecalculate;
			}
			// Segment position bottom margin.
			if ((v.m_bAutoSizeMargins) && (m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins != null))
			{ // AutoSizeMargins.
				y += (int)m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[ t ];
			}
		}
		// Last segment.
		// Position.
		if ((v.m_bAutoSizeMargins) && (m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins != null))
		{
			y += (int)m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[ iMaxIdx ];
		}
		bAnyChanges |= (m_listYAxisSegments[ iMaxIdx ].natmz != y);
		m_listYAxisSegments[ iMaxIdx ].natmz = y;
		// Size.
		int height2 = m_listYAxisSegments[ iMaxIdx ].Height > 0 ? m_Chart.lmtcs - v.m_iMarginBottom - y : 0;
		if ((v.m_bAutoSizeMargins) && (m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins != null))
		{
			height2 -= (int)m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[ iMaxIdx ];
		}
		bAnyChanges |= (m_listYAxisSegments[ iMaxIdx ].natsb != height2);
		m_listYAxisSegments[ iMaxIdx ].natsb = height2;
		if (m_listYAxisSegments[ iMaxIdx ].natsb < 0)
		{
			m_listYAxisSegments[ iMaxIdx ].natsb = 0;
		}
		// Done.
		return bAnyChanges;
	}

	/// <summary>
	/// Initializes the base node first, then each segment with this layout as owner. Null entries
	/// are skipped.
	/// </summary>
	internal override bool ChangeParentChartNode( IChartNodeInt param )
	{
		bool bAnyChanges = base.ChangeParentChartNode( param );
		if (m_listYAxisSegments != null)
		{
			foreach( YAxisSegment axisSegment in m_listYAxisSegments )
			{
				if (axisSegment != null)
				{
					bAnyChanges |= axisSegment.ChangeParentChartNode( this );
				}
			}
		}
		return bAnyChanges;
	}

#endregion

#region Properties

/// <summary>
/// Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.
/// </summary>
[Description("Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.")]
public bool XAxisTitleAutoPlacement
{
    get { return m_bXAxisTitleAutoplacement; }
    set 
	{ 
		m_bXAxisTitleAutoplacement = value;
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
	}
}

/// <summary>
/// Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.
/// </summary>
[Description("Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.")]
public bool YAxisTitleAutoPlacement
{
    get { return m_bYAxisTitleAutoplacement; }
    set 
	{ 
		m_bYAxisTitleAutoplacement = value;
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
	}
}

/// <summary>
/// Calculate margins automatically.
/// </summary>
[Description("Calculate margins automatically.")]
public bool AutoAdjustMargins
{
    get { return m_bAutoAdjustMargins; }
    set
    {
		SetAutoAdjustMarginsAndPaddings( value );
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
    }
}

/// <summary>
/// Add/remove extra axis gap between XAxes [PX], if XAxisAutoPlacement is not 'Off'.
/// </summary>
[Description("Add/remove extra axis gap between XAxes [PX], if XAxisAutoPlacement is not 'Off'.")]
public double AutoAdjustAxisGap
{
    get { return m_dAutoAdjustAxisGap; }
    set
    {
		m_dAutoAdjustAxisGap = value;
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
    }
}

/// <summary>
/// Y-axes auto placement.
/// </summary>
[Description("Y-axes auto placement.")]
public YAxisAutoPlacement YAxisAutoPlacement
{
	get
	{
		return m_YAxisAutoPlacement;
	}
	set
	{
		m_YAxisAutoPlacement = value;
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
	}
}
/// <summary>
/// X-axes auto placement.
/// </summary>
[Description("X-axes auto placement.")]
public XAxisAutoPlacement XAxisAutoPlacement
{
	get
	{
		return m_XAxisAutoPlacement;
	}
	set
	{
		m_XAxisAutoPlacement = value;
		ExecPropertyChanged(this, this, StdChanges.Structural, "");
	}
}
/// <summary>
/// Y-Axes layout.
/// </summary>
[Description("Y-Axes layout.")]
public YAxesLayout YAxesLayout
{
	get
	{
		return m_YAxesLayout;
	}
	set
	{
		m_YAxesLayout = value;
		// Stacked and segmented layouts need a free aspect ratio. With any other zoom aspect mode,
		// a warning is logged and the layout falls back to Layered without notifying changes.
		if ((m_YAxesLayout == YAxesLayout.Stacked) || (m_YAxesLayout == YAxesLayout.Segmented))
		{
			if (ChartExtensions.IsValid( m_Chart, false ) && (m_Chart.m_viewXY != null))
			{
				if (m_Chart.m_viewXY.m_zoomPanOptions != null && m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio != null && m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
				{
					m_Chart.ReportChartMessage( MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, language.LOCCHART_MSG_AXISLAYOUT_NEED_FREE_ASPECT_RATIO + m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio.ToString() + language.LOCCHART_MSG_AXISLAYOUT_NEED_FREE_ASPECT_RATIO2, "", false, null );
					m_YAxesLayout = YAxesLayout.Layered;
					return;
				}
			}
		}
		if ((ChartExtensions.IsValid( m_Chart, false )) && (m_Chart.m_viewXY != null))
		{
			m_Chart.m_viewXY.ClearAllPersistencyAreas();
			m_Chart.m_viewXY.InvalidateDrawData(false);
		}
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}
/// <summary>
/// Vertical gap between graph segments, when stacked or segmented view is used.
/// </summary>
[Description("Vertical gap between graph segments, when stacked or segmented view is used.")]
public int SegmentsGap
{
	get
	{
		return m_iSegmentsGap;
	}
	set
	{
		m_iSegmentsGap = value;
		// The gap is clamped to 0..200 pixels.
		if (m_iSegmentsGap < 0)
		{
			m_iSegmentsGap = 0;
		}
		else if (m_iSegmentsGap > 200)
		{
			m_iSegmentsGap = 200;
		}
		if ((ChartExtensions.IsValid( m_Chart, false )) && (m_Chart.m_viewXY != null))
		{
			m_Chart.m_viewXY.InvalidateDrawData(false);
			m_Chart.m_viewXY.ClearAllPersistencyAreas();
		}
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}
/// <summary>
/// Automatically shrink segments gap so that all segments can fit in graph.
/// </summary>
[Description("Automatically shrink segments gap so that all segments can fit in graph.")]
[Obsolete("This property is read-only and will be removed on next release. Currently all Segments are fitted in graph making this useless property.")]
public bool AutoShrinkSegmentsGap
{
	get
	{
		return m_bAutoShrinkSegmentsGap;
	}
}

/// <summary>
/// Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. 
/// </summary>
[Description("Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. ")]
public GridVisibilityOrder GridVisibilityOrder
{
	get
	{
		return m_gridVisibilityOrder;
	}
	set
	{
		m_gridVisibilityOrder = value;
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}

/// <summary>
/// Y-grid strip fill axis index.
/// </summary>
[Description("Y-grid strip fill axis index.")]
public int YGridStripAxisIndexLayered
{
	get
	{
		return m_iYGridAxisIndex;
	}
	set
	{
		m_iYGridAxisIndex = value;
		if( ChartExtensions.IsValid( m_Chart, false ) && (m_Chart.m_viewXY != null))
		{
			m_Chart.m_viewXY.ClearAllPersistencyAreas();
		}
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}

/// <summary>
/// X-grid strip fill axis index.
/// </summary>
[Description("X-grid strip fill axis index.")]
public int XGridStripAxisIndex
{
	get
	{
		return m_iXGridAxisIndex;
	}
	set
	{
		m_iXGridAxisIndex = value;
		if( ChartExtensions.IsValid( m_Chart, false ) && (m_Chart.m_viewXY != null))
		{
			m_Chart.m_viewXY.ClearAllPersistencyAreas();
		}
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}
/// <summary>
/// Axis grid strips.
/// </summary>
[Description("Axis grid strips.")]
public XYAxisGridStrips AxisGridStrips
{
	get
	{
		return m_axisGridStrips;
	}
	set
	{
		m_axisGridStrips = value;
		if( ChartExtensions.IsValid( m_Chart, false ) && (m_Chart.m_viewXY != null))
		{
			m_Chart.m_viewXY.ClearAllPersistencyAreas();
		}
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}

public YAxisSegmentList			Segments
{
	get
	{
		return m_listYAxisSegments;
	}
	set
	{
		m_listYAxisSegments = value;
		ExecPropertyChanged(this, this, StdChanges.Version, "");
	}
}

#endregion Properties
}

#endregion

#region BarViewOptions

/// <summary>
/// Bar view options.
/// </summary>
[Description("Bar view options.")]
[Serializable]
[TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
public class BarViewOptions: ChartNode
{
	public BarViewOptions()
	{
	}
	public BarViewOptions( IChartNode owner ): base( owner )
	{
	}
	protected override void Dispose( bool disposing )
	{
		base.Dispose ( disposing );
	}
	public override string ToString()
	{
		return "";
	}
	
	internal					BarsGrouping	m_enumGrouping;
	internal					BarsStacking	m_enumStacking;
	internal					double			m_dStackSum = 100.0;
	internal					int				m_iBarSpacing;
	internal					bool			m_bBaseLevelKeepAxisAtMinimum;

#region Properties

	/// <summary>
	/// Orientation of the bars.
	/// </summary>
	[Description("Orientation of the bars.")]
	public BarsOrientation Orientation
	{
		get
		{
			return m_orientation;
		}
		set
		{
			m_orientation = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	internal BarsOrientation m_orientation = BarsOrientation.Vertical;

	/// <summary>
	/// Grouping of the bars.
	/// </summary>
	[Description("Grouping of the bars.")]
	public BarsGrouping Grouping
	{
		get
		{
			return m_enumGrouping;
		}
		set
		{
			m_enumGrouping = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// Stacking of bars of different series, that have same index or X value.
	/// </summary>
	[Description("Stacking of bars of different series, that have same index or X value.")]
	public BarsStacking Stacking
	{
		get
		{
			return m_enumStacking;
		}
		set
		{
			m_enumStacking = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// Stack sum.
	/// </summary>
	[Description("Stack sum.")]
	public double StackSum
	{
		get
		{
			return m_dStackSum;
		}
		set
		{
			// Negative stack sums are stored as zero.
			if (value < 0)
			{
				value = 0;
			}
			m_dStackSum = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}

	/// <summary>
	/// Space between bars in same group, in pixels.
	/// </summary>
	[Description("Space between bars in same group, in pixels.")]
	public int BarSpacing
	{
		get
		{
			return m_iBarSpacing;
		}
		set
		{
			m_iBarSpacing = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}

	/// <summary>
	/// Keep base level in axis minimum.
	/// </summary>
	[Description("Keep base level in axis minimum.")]
	public bool KeepBaseLevelAtAxisMinimum
	{
		get
		{
			return m_bBaseLevelKeepAxisAtMinimum;
		}
		set
		{
			m_bBaseLevelKeepAxisAtMinimum = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}

	/// <summary>
	/// Distance from bar edge to graph edge in pixels.
	/// </summary>
	[Description("Distance from bar edge to graph edge in pixels.")]
	public int IndexGroupingFitSideMargins
	{
		get
		{
			return m_iIndexGroupFitSideMargins;
		}
		set
		{
			m_iIndexGroupFitSideMargins = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	internal int m_iIndexGroupFitSideMargins = 10;
	/// <summary>
	/// Distance from bar group to bar group in pixels.
	/// </summary>
	[Description("Distance from bar group to bar group in pixels.")]
	public int IndexGroupingFitGroupDistance
	{
		get
		{
			return m_iIndexGroupingFitGroupDistance;
		}
		set
		{
			m_iIndexGroupingFitGroupDistance = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	internal int m_iIndexGroupingFitGroupDistance = 10;
#endregion
}

#endregion

#region ErrorBarSettings

/// <summary>
/// Error bar settings.
/// </summary>
[Description("Error bar settings.")]
[Serializable]
[TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
public class ErrorBarSettings: ChartNode
{
	public ErrorBarSettings():this( null )
	{
	}
	public ErrorBarSettings( IChartNode owner ): base( owner )
	{
		// The UI colors are derived from the render colors set by the field initializers.
		// Deserialization goes the other way and rebuilds the non-serialized render colors from
		// the stored UI colors.
		m_colorXUI = ChartExtensions.ToColor( a_clrXErrorBarColor );
		m_colorYUI = ChartExtensions.ToColor( a_clrYErrorBarColor );
	}
	protected override void Dispose( bool disposing )
	{
		base.Dispose ( disposing );
	}
	[System.Runtime.Serialization.OnDeserialized()]
	private void FamilyIndependentDeserializationInit( System.Runtime.Serialization.StreamingContext context )
	{
		a_clrXErrorBarColor = ChartExtensions.ColorToRD( m_colorXUI );
		a_clrYErrorBarColor = ChartExtensions.ColorToRD( m_colorYUI );
	}


	internal	int				m_iXThickness = 2;
	internal	int				m_iYThickness = 2;
	internal	int				m_iEndLength = 10;
	internal	bool			m_bShowXError;
	internal	bool			m_bShowYError;
	[NonSerialized]
	internal	RenderingDefinitions.ColorRD		a_clrXErrorBarColor = ChartExtensions.ColorToRD( DefaultColors.ErrorBars );
	[NonSerialized]
	internal	RenderingDefinitions.ColorRD		a_clrYErrorBarColor = ChartExtensions.ColorToRD( DefaultColors.ErrorBars );
	internal	System.Drawing.Color	m_colorXUI; // UI
	internal	System.Drawing.Color	m_colorYUI; // UI

	public override string ToString()
	{
		return "";
	}

#region Properties

	/// <summary>
	/// Show X error.
	/// </summary>
	[Description("Show X error.")]
	public bool ShowXError
	{
		get
		{
			return m_bShowXError;
		}
		set
		{
			m_bShowXError = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// Show Y error.
	/// </summary>
	[Description("Show Y error.")]
	public bool ShowYError
	{
		get
		{
			return m_bShowYError;
		}
		set
		{
			m_bShowYError = value;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// X color
	/// </summary>
	[Description("X color")]
	public System.Drawing.Color XColor
	{
		get
		{
			return m_colorXUI;
		}
		set
		{
			ChartTools.AssignColorUI( ref m_colorXUI, value, ref a_clrXErrorBarColor );
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// Y color
	/// </summary>
	[Description("Y color")]
	public System.Drawing.Color YColor
	{
		get
		{
			// Read back from the render color rather than the stored UI color, unlike XColor.
			return ChartExtensions.ToColor( a_clrYErrorBarColor );
		}
		set
		{
			ChartTools.AssignColorUI( ref m_colorYUI, value, ref a_clrYErrorBarColor );
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// X thickness
	/// </summary>
	[Description("X thickness")]
	public int XThickness
	{
		get
		{
			return m_iXThickness;
		}
		set
		{
			// Thickness below 1 is raised to 1.
			m_iXThickness = 1 < value ? value : 1;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// Y thickness
	/// </summary>
	[Description("Y thickness")]
	public int YThickness
	{
		get
		{
			return m_iYThickness;
		}
		set
		{
			m_iYThickness = 1 < value ? value : 1;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
	/// <summary>
	/// End length
	/// </summary>
	[Description("End length")]
	public int EndLength
	{
		get
		{
			return m_iEndLength;
		}
		set
		{
			// End length below 1 is raised to 1.
			m_iEndLength = 1 < value ? value : 1;
			ExecPropertyChanged(this, this, StdChanges.Version, "");
		}
	}
#endregion
}

#endregion

#endregion
}
