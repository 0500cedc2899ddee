/*
 * Holds the axis layout settings of an XY view and works out where each Y-axis segment sits
 * vertically when the graph is split into segments. Each property setter stores its value and
 * raises a Layout or Appearance trigger through UpdateParentsTrigger. Several setters also reach
 * the owning view through m_viewXY, flagging it to restore its default view or marking its
 * value-handle structure as changed. SetYAxisSegmentLocations reads the inner rectangle and the
 * view's margins, shares the free height among the segments by their relative weights, and writes
 * each segment's top and pixel height back into it. UpdateChanged folds the segments' own change
 * flags into this node's result.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  /// <summary>
  /// Axis layout.
  /// </summary>
  [Serializable]
  [TypeConverter( typeof( GeneralTypeConverter ) )]
  [Description( "Axis layout." )]
  public class AxisLayout : ChartNode, IChartNodeInt
  {
    /// <summary>
    /// Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.
    /// </summary>
    [Description( "Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.")]
    [DefaultValue( true )]
    public bool XAxisTitleAutoPlacement
    {
      get
      {
        return m_bXAxisTitleAutoplacement;
      }
      set
      {
        m_bXAxisTitleAutoplacement = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }
    /// <summary>
    /// Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.
    /// </summary>
    [Description( "Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.")]
    [DefaultValue( true )]
    public bool YAxisTitleAutoPlacement
    {
      get
      {
        return m_bYAxisTitleAutoplacement;
      }
      set
      {
        m_bYAxisTitleAutoplacement = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }

    /// <summary>
    /// Calculate margins automatically.
    /// </summary>
    [Description( "Calculate margins automatically." )]
    [DefaultValue( true )]
    public bool AutoAdjustMargins
    {
      get
      {
        return m_bAutoAdjustMargins;
      }
      set
      {
        // Goes through privSetAutoAdjustMargins, so the default view is flagged for restoring only
        // when the value actually changes; the Layout trigger is raised either way.
        privSetAutoAdjustMargins( value );
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }

    /// <summary>
    /// Auto adjust axis gap
    /// </summary>
    [Description("Auto adjust axis gap")]
    [DefaultValue(5.0)]
    public double AutoAdjustAxisGap
    {
      get
      {
        return m_dAutoAdjustAxisGap;
      }
      set
      {
        m_dAutoAdjustAxisGap = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }

    /// <summary>
    /// Y-axes auto placement.
    /// </summary>
    [Description( "Y-axes auto placement." )]
    [DefaultValue( YAxisAutoPlacement.AllLeft )]
    public YAxisAutoPlacement YAxisAutoPlacement
    {
      get
      {
        return m_YAxisAutoPlacement;
      }
      set
      {
        m_YAxisAutoPlacement = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }
    /// <summary>
    /// X-axes auto placement.
    /// </summary>
    [Description( "X-axes auto placement." )]
    [DefaultValue( XAxisAutoPlacement.AllBottom )]
    public XAxisAutoPlacement XAxisAutoPlacement
    {
      get
      {
        return m_XAxisAutoPlacement;
      }
      set
      {
        m_XAxisAutoPlacement = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }


    /// <summary>
    /// Y-Axes layout.
    /// </summary>
    [Description( "Y-Axes layout." )]
    [DefaultValue( YAxesLayout.Layered )]
    public YAxesLayout YAxesLayout
    {
      get
      {
        return m_YAxesLayout;
      }
      set
      {
        m_YAxesLayout = value;
        // Stacked and Segmented are refused while the zoom-pan aspect ratio is anything but OFF.
        // In that case a warning is logged, the layout falls back to Layered and the setter
        // returns early, so no restore, structure change or trigger follows.
        if( m_YAxesLayout == YAxesLayout.Stacked || m_YAxesLayout == YAxesLayout.Segmented )
        {
          if( m_viewXY != null &&
              m_viewXY.m_zoomPanOptions != null &&
              m_viewXY.m_zoomPanOptions.m_aspectRatio != null &&
              m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatioOptions.OFF )
          {
            m_viewXY.LogMessage( MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "YAxesLayout can not be set when AspectRatio.AspectRatio is " + m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio.ToString() + ". YAxesLayout is set Layered." );
            m_YAxesLayout = YAxesLayout.Layered;
            return;
          }
        }
        // Only reached for an accepted layout. The view is flagged to restore its default view and
        // SetValueHandleStructureChanged( false ) is called before the Appearance trigger.
        if( m_viewXY != null )
        {
          m_viewXY.SetMustRestoreDefaultView();
          m_viewXY.SetValueHandleStructureChanged( false );
        }
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Vertical gap between graph segments, when stacked or segmented view is used.
    /// </summary>
    [Description( "Vertical gap between graph segments, when stacked or segmented view is used." )]
    [DefaultValue( 20 )]
    public int SegmentsGap
    {
      get
      {
        return m_iSegmentsGap;
      }
      set
      {
        m_iSegmentsGap = value;
        // Clamped to 0...200 pixels after storing, so the getter never returns a value outside
        // that range; for example 250 is stored as 200 and -5 as 0.
        if( m_iSegmentsGap < 0 )
          m_iSegmentsGap = 0;
        else if( m_iSegmentsGap > 200 )
          m_iSegmentsGap = 200;
        if( m_viewXY != null )
        {
          m_viewXY.SetValueHandleStructureChanged( false );
          m_viewXY.SetMustRestoreDefaultView();
        }
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Automatically shrink segments gap so that all segments can fit in graph.
    /// </summary>
    [Description( "Automatically shrink segments gap so that all segments can fit in graph." )]
    [DefaultValue( true )]
    public bool AutoShrinkSegmentsGap
    {
      get
      {
        return m_bAutoShrinkSegmentsGap;
      }
      set
      {
        m_bAutoShrinkSegmentsGap = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Layout, "" );
      }
    }

    /// <summary>
    /// Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. 
    /// </summary>
    [Description( "Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. " )]
    [DefaultValue( GridVisibilityOrder.BehindSeries )]
    public GridVisibilityOrder GridVisibilityOrder
    {
      get
      {
        return m_gridVisibilityOrder;
      }
      set
      {
        m_gridVisibilityOrder = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Y-grid strip fill axis index. 
    /// </summary>
    [Description( "Y-grid strip fill axis index." )]
    [DefaultValue( 0 )]
    public int YGridStripAxisIndexLayered
    {
      get
      {
        return m_iYGridAxisIndex;
      }
      set
      {
        m_iYGridAxisIndex = value;
        if( m_viewXY != null )
          m_viewXY.SetMustRestoreDefaultView();
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// X-grid strip fill axis index. 
    /// </summary>
    [Description( "X-grid strip fill axis index." )]
    [DefaultValue( 0 )]
    public int XGridStripAxisIndex
    {
      get
      {
        return m_iXGridAxisIndex;
      }
      set
      {
        m_iXGridAxisIndex = value;
        if( m_viewXY != null )
          m_viewXY.SetMustRestoreDefaultView();
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Axis grid strips.
    /// </summary>
    [Description( "Axis grid strips." )]
    [DefaultValue( XYAxisGridStrips.None )]
    public XYAxisGridStrips AxisGridStrips
    {
      get
      {
        return m_axisGridStrips;
      }
      set
      {
        m_axisGridStrips = value;
        if( m_viewXY != null )
          m_viewXY.SetMustRestoreDefaultView();
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    /// <summary>
    /// The list that SetYAxisSegmentLocations and UpdateChanged walk; setting it swaps the
    /// reference and raises an Appearance trigger.
    /// </summary>
    public List<YAxisSegment> Segments
    {
      get
      {
        return m_listYAxisSegments;
      }
      set
      {
        m_listYAxisSegments = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    internal int m_iYGridAxisIndex;
    internal int m_iXGridAxisIndex;
    internal XYAxisGridStrips m_axisGridStrips = XYAxisGridStrips.None;
    internal GridVisibilityOrder m_gridVisibilityOrder = GridVisibilityOrder.BehindSeries;

    /// <summary>
    /// Inner rectangle of the graph area, which SetYAxisSegmentLocations reads for its height and
    /// the legend-box margins. It is not serialized and is recreated empty in OnDeserialized.
    /// </summary>
    [NonSerialized]
    internal RectangleRD m_innerRect;
    /// <summary>
    /// Inner rectangle after last Update() -method.
    /// </summary>
    [NonSerialized]
    internal RectangleRD m_innerRectLastUpdate;

    /// <summary>
    /// Flags the default view for restoring only when a view is attached and the new value differs
    /// from the stored one; the value is stored in every case.
    /// </summary>
    private void privSetAutoAdjustMargins( bool bAutoAdjust )
    {
      if( m_viewXY != null && m_bAutoAdjustMargins != bAutoAdjust )
      {
        m_viewXY.SetMustRestoreDefaultView();
      }
      m_bAutoAdjustMargins = bAutoAdjust;
    }

    /// <summary>
    /// Fix for handling internal fields after deserialization.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
    {
      // Both rectangles are NonSerialized, so they are recreated empty after deserialization
      // instead of being left null.
      m_innerRect = new RectangleRD();
      m_innerRectLastUpdate = new RectangleRD();
    }

    internal bool m_bXAxisTitleAutoplacement = true;
    internal bool m_bYAxisTitleAutoplacement = true;
    internal bool m_bAutoAdjustMargins = true;
    internal double m_dAutoAdjustAxisGap = 5.0;
    internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
    internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
    internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
    internal int m_iSegmentsGap = 20;
    internal bool m_bAutoShrinkSegmentsGap = true;
    internal List<YAxisSegment> m_listYAxisSegments = new List<YAxisSegment>();

    /// <summary>
    /// constructor
    /// </summary>
    public AxisLayout()
    {
      CreateObject();
    }

    /// <summary>
    /// constructor
    /// </summary>
    public AxisLayout( ViewXY owner ) : base( owner )
    {
      CreateObject();
    }

    private void CreateObject()
    {
      // Every newly constructed layout starts with one Y-axis segment, so SetYAxisSegmentLocations
      // has a last segment to fill on a fresh instance.
      m_listYAxisSegments.Add( new YAxisSegment( this ) );
    }

    /// <summary>
    /// dispose
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( m_listYAxisSegments != null )
        {
          // The segment list is handed to ExtensionsClass.DisposeAllAndClear only on explicit
          // disposal, not on the finalizer path.
          ExtensionsClass.DisposeAllAndClear( m_listYAxisSegments );
        }
      }

      base.Dispose( disposing );
    }
    /// <summary>
    /// To string.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

    /// <summary>
    /// Lays the segments out from top to bottom and returns true if any segment's top or height
    /// differs from before. It returns false if nothing changed or the layout cannot be computed:
    /// no view, no inner rectangle even after MakeXYAxesLayout, or an empty list.
    /// </summary>
    internal bool SetYAxisSegmentLocations( ViewXY viewXY )
    {
      if( viewXY == null )
        return false;
      if( m_innerRect == null )
        viewXY.MakeXYAxesLayout();
      if( m_innerRect == null )
        return false;

      int iMaxIndex = m_listYAxisSegments.Count - 1;
      if( iMaxIndex < 0 )
        return false;

      // Segment m_dHeight values are relative weights, not pixels. Their sum is the divisor for
      // each segment's share, and only positive weights count as visible. From the inner height
      // the code then takes the top and bottom margins, one gap between each pair of visible
      // segments, and 2 more pixels.
      double dTotalHeight = 0;
      int iVisibleSegmentCount = 0;
      for( int i = 0; i <= iMaxIndex; i++ )
      {
        double dSegHeight = m_listYAxisSegments[ i ].m_dHeight;
        dTotalHeight += dSegHeight;
        if( 0 < dSegHeight )
          ++iVisibleSegmentCount;
      }

      // Calculate total possible view height.
      double dTotalViewHeight = m_innerRect.Height - viewXY.m_iMarginTop - viewXY.m_iMarginBottom - ( iVisibleSegmentCount - 1 ) * m_iSegmentsGap - 2;
      // With automatic legend-box spacing, the top and bottom legend margins of every segment are
      // also taken off. The margin arrays are indexed by segment, so they must hold at least as
      // many entries as the list.
      if( viewXY.m_bAutoSpaceLegendBoxes )
      {
        for( int i = 0; i <= iMaxIndex; i++ )
        {
          dTotalViewHeight -= m_innerRect.m_legendBoxMargins.m_iLBTopMargins[ i ];
          dTotalViewHeight -= m_innerRect.m_legendBoxMargins.m_iLBBottomMargins[ i ];
        }
      }
      // Negative free space, for example when the margins exceed the inner height, is clamped to 0
      // so no segment gets a negative share.
      if( dTotalViewHeight < 0 )
        dTotalViewHeight = 0;

      // The first segment starts one pixel below the top margin. Each later top is built by adding
      // heights, gaps and legend margins in order.
      int iGraphSegmentTop = viewXY.m_iMarginTop + 1;
      bool b_retVal = false;
      int iGraphSegmentHeight = 0;

      // Every segment but the last gets a rounded proportional height. The last one takes the
      // pixels that remain, so rounding never leaves a gap or an overflow at the bottom.
      for( int i = 0; i < iMaxIndex; i++ )
      {
        if( viewXY.m_bAutoSpaceLegendBoxes )
        {
          iGraphSegmentTop += m_innerRect.m_legendBoxMargins.m_iLBTopMargins[ i ];
        }
        b_retVal |= ( m_listYAxisSegments[ i ].m_iSegmentTop != iGraphSegmentTop );
        m_listYAxisSegments[ i ].m_iSegmentTop = iGraphSegmentTop;

        // Worked example: inner height 500, margins 20 and 30, gap 20, two weights 1 and 3, no
        // legend spacing. The view height is 500-20-30-20-2 = 428, so segment 0 gets
        // (int)(0.25*428+0.5) = 107 pixels at top 21.
        iGraphSegmentHeight = (int)( m_listYAxisSegments[ i ].m_dHeight / dTotalHeight * dTotalViewHeight + 0.5 );
        b_retVal |= ( m_listYAxisSegments[ i ].m_iSegmentHeight != iGraphSegmentHeight );
        m_listYAxisSegments[ i ].m_iSegmentHeight = iGraphSegmentHeight;
        // A zero-height segment adds neither its height nor a gap, so hidden segments take no
        // space.
        if( 0 < m_listYAxisSegments[ i ].m_iSegmentHeight )
        {
          iGraphSegmentTop += m_listYAxisSegments[ i ].m_iSegmentHeight;
          iGraphSegmentTop += m_iSegmentsGap;
        }

        if( viewXY.m_bAutoSpaceLegendBoxes )
        {
          iGraphSegmentTop += m_innerRect.m_legendBoxMargins.m_iLBBottomMargins[ i ];
        }
      }
      if( viewXY.m_bAutoSpaceLegendBoxes )
      {
        iGraphSegmentTop += m_innerRect.m_legendBoxMargins.m_iLBTopMargins[ iMaxIndex ];
      }
      // Continuing the example, the last segment starts at 21+107+20 = 148.
      b_retVal |= ( m_listYAxisSegments[ iMaxIndex ].m_iSegmentTop != iGraphSegmentTop );
      m_listYAxisSegments[ iMaxIndex ].m_iSegmentTop = iGraphSegmentTop;

      if( 0 < m_listYAxisSegments[ iMaxIndex ].Height )
      {
        // The last segment fills down to the bottom margin: 500-30-148-1 = 321, and 107+321 = 428
        // matches the view height.
        iGraphSegmentHeight = m_innerRect.Height - viewXY.m_iMarginBottom - iGraphSegmentTop - 1;
      }
      else
        iGraphSegmentHeight = 0;
      if( viewXY.m_bAutoSpaceLegendBoxes )
      {
        iGraphSegmentHeight -= m_innerRect.m_legendBoxMargins.m_iLBBottomMargins[ iMaxIndex ];
      }
      b_retVal |= ( m_listYAxisSegments[ iMaxIndex ].m_iSegmentHeight != iGraphSegmentHeight );
      m_listYAxisSegments[ iMaxIndex ].m_iSegmentHeight = iGraphSegmentHeight;
      // Clamped to 0 after storing, for cases where legend margins or a small inner rectangle push
      // the remainder below zero.
      if( m_listYAxisSegments[ iMaxIndex ].m_iSegmentHeight < 0 )
        m_listYAxisSegments[ iMaxIndex ].m_iSegmentHeight = 0;
      return b_retVal;
    }

    /// <summary>
    /// Uses |= rather than a short-circuit, so the UpdateChanged of every non-null segment runs
    /// even after a change has already been found.
    /// </summary>
    internal override bool UpdateChanged( IChartNodeInt parent )
    {
      bool changed = base.UpdateChanged( parent );

      if( m_listYAxisSegments != null )
      {
        foreach( YAxisSegment segment in m_listYAxisSegments )
        {
          if( segment != null )
            changed |= segment.UpdateChanged( this );
        }
      }

      return changed;
    }
  }
}
