using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  /// <summary>
  /// Bar view options.
  /// </summary>
  [Serializable]
  [TypeConverter( typeof( GeneralTypeConverter ) )]
  [Description( "Bar view options." )]
  public class BarViewOptions : ChartNode
  {
    /// <summary>
    /// Orientation of the bars.
    /// </summary>
    [Description( "Orientation of the bars." )]
    [DefaultValue( BarsOrientation.Vertical )]
    public BarsOrientation Orientation
    {
      get
      {
        return m_orientation;
      }
      set
      {
        m_orientation = value;
        // Every bar setting raises an Appearance trigger so the chart redraws with the new
        // arrangement.
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Grouping of the bars.
    /// </summary>
    [Description( "Grouping of the bars." )]
    [DefaultValue( BarsGrouping.ByIndex )]
    public BarsGrouping Grouping
    {
      get
      {
        return m_enumGrouping;
      }
      set
      {
        m_enumGrouping = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Stacking of bars of different series, that have same index or X value.
    /// </summary>
    [Description( "Stacking of bars of different series, that have same index or X value." )]
    [DefaultValue( BarsStacking.None )]
    public BarsStacking Stacking
    {
      get
      {
        return m_enumStacking;
      }
      set
      {
        m_enumStacking = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Stack sum.
    /// </summary>
    [Description( "Stack sum." )]
    [DefaultValue( typeof( double ), "100" )]
    public double StackSum
    {
      get
      {
        return m_dStackSum;
      }
      set
      {
        // Negative stack sums are clamped to zero; other values are kept as given, with a default
        // of 100.
        if( value < 0 )
          value = 0;
        m_dStackSum = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }


    /// <summary>
    /// Space between bars in same group, in pixels.
    /// </summary>
    [Description( "Space between bars in same group, in pixels." )]
    [DefaultValue( 0 )]
    public int BarSpacing
    {
      get
      {
        return m_iBarSpacing;
      }
      set
      {
        m_iBarSpacing = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Keep base level in axis minimum.
    /// </summary>
    [Description( "Keep base level in axis minimum." )]
    [DefaultValue( false )]
    public bool KeepBaseLevelAtAxisMinimum
    {
      get
      {
        return m_bBaseLevelKeepAxisAtMinimum;
      }
      set
      {
        m_bBaseLevelKeepAxisAtMinimum = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Distance from bar edge to graph edge in pixels.
    /// </summary>
    [Description( "Distance from bar edge to graph edge in pixels." )]
    [DefaultValue( 10 )]
    public int IndexGroupingFitSideMargins
    {
      get
      {
        return m_iIndexGroupFitSideMargins;
      }
      set
      {
        m_iIndexGroupFitSideMargins = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Distance from bar group to bar group in pixels.
    /// </summary>
    [Description( "Distance from bar group to bar group in pixels." )]
    [DefaultValue( 10 )]
    public int IndexGroupingFitGroupDistance
    {
      get
      {
        return m_iIndexGroupingFitGroupDistance;
      }
      set
      {
        m_iIndexGroupingFitGroupDistance = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    internal BarsOrientation m_orientation = BarsOrientation.Vertical;
    /// <summary>
    /// Left at the enum's zero value; the property's DefaultValue attribute says ByIndex and the
    /// two must agree for designer serialization.
    /// </summary>
    internal BarsGrouping m_enumGrouping;
    /// <summary>
    /// Left at the enum's zero value; the property's DefaultValue attribute says None.
    /// </summary>
    internal BarsStacking m_enumStacking;
    internal double m_dStackSum = 100;
    internal int m_iBarSpacing;
    internal bool m_bBaseLevelKeepAxisAtMinimum;

    /// <summary>
    /// These two pixel distances are stored as given, with no range check on negative values.
    /// </summary>
    internal int m_iIndexGroupFitSideMargins = 10;
    internal int m_iIndexGroupingFitGroupDistance = 10;

    /// <summary>
    /// constructor
    /// </summary>
    public BarViewOptions()
    {
    }

    /// <summary>
    /// constructor
    /// </summary>
    public BarViewOptions( IChartNode owner ) : base( owner )
    {
    }
    /// <summary>
    /// dispose
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }
    /// <summary>
    /// To string.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

  }
}
