using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  /// <summary>
  /// Auto Y scale fit options class.
  /// </summary>
  [Serializable]
  [TypeConverter( typeof( GeneralTypeConverter ) )]
  [Description( "Auto Y scale fit options class." )]
  public class AutoYFit : ChartNode
  {
    /// <summary>
    /// Is automatic Y fitting enabled.
    /// </summary>
    [Description( "Is automatic Y fitting enabled." )]
    [DefaultValue( false )]
    public bool Enabled
    {
      get
      {
        return m_bEnabled;
      }
      set
      {
        m_bEnabled = value;
        // The interval is pushed to the timer on every toggle so a timer created after
        // deserialization picks up the stored interval before it starts.
        m_tmrUpdate.Interval = (int)m_uiUpdateIntervalMs;
        // Enabling starts the tick-driven fit at once; disabling only stops the timer, leaving the
        // last fitted ranges in place.
        if( m_bEnabled )
          m_tmrUpdate.Start();
        else
          m_tmrUpdate.Stop();
      }
    }

    /// <summary>
    /// If this is set, auto Y fit is done for all Y axes. If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.
    /// </summary>
    [Description( "If this is set, auto Y fit is done for all Y axes. If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.")]
    [DefaultValue( true )]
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
    [Description( "Margin in percents of min...max range." )]
    [DefaultValue( typeof( double ), "5" )]
    public double MarginPercents
    {
      get
      {
        return m_dMarginPercent;
      }
      set
      {
        // Clamped to 0...50 so the two margins together never exceed the data range itself; for
        // example a range of 0...200 with 5 percent gets 10 units added at each end.
        if( value < 0.0 )
          value = 0.0;
        if( value > 50.0 )
          value = 50.0;
        m_dMarginPercent = value;
      }
    }

    /// <summary>
    /// Auto Y scale update interval in milliseconds.
    /// </summary>
    [Description( "Auto Y scale update interval in milliseconds." )]
    [DefaultValue( typeof( uint ), "100" )]
    public uint UpdateInterval
    {
      get
      {
        return m_uiUpdateIntervalMs;
      }
      set
      {
        // Clamped to 1...int.MaxValue, the range the timer accepts, so the cast stays positive.
        if( value < 1 )
          value = 1;
        if( value > int.MaxValue )
          value = int.MaxValue;
        m_uiUpdateIntervalMs = value;
        m_tmrUpdate.Interval = (int)m_uiUpdateIntervalMs;
      }
    }

    /// <summary>
    /// By using thorough detect method, all series point in visible X range are searched.
    /// </summary>
    [Description( "By using thorough detect method, all series point in visible X range are searched.")]
    [DefaultValue( true )]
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

    internal bool m_bEnabled = false;
    internal bool m_bTargetAllYAxes = true;
    internal double m_dMarginPercent = 5.0;
    /// <summary>
    /// The timer is not serialized, so OnDeserialized must build a new one and rewire its tick
    /// handler.
    /// </summary>
    [NonSerialized]
    internal System.Windows.Forms.Timer m_tmrUpdate;
    internal uint m_uiUpdateIntervalMs = 100;
    internal bool m_bThorough = true;

    /// <summary>
    /// Default constructor.
    /// </summary> 
    public AutoYFit()
    {
      CreateTimer();
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    [Description( "Constructor." )]
    public AutoYFit( IChartNode owner ) : base( owner )
    {
      CreateTimer();
    }
    private void CreateTimer()
    {
      // Guards against a second timer and a duplicate tick subscription if this runs more than
      // once.
      if( m_tmrUpdate == null )
      {
        m_tmrUpdate = new System.Windows.Forms.Timer();
        m_tmrUpdate.Tick += new EventHandler( OnTimerTick );
      }
    }
    /// <summary>
    /// Standard dispose method.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The timer is stopped and unhooked before disposal so no tick reaches a node that is being
      // disposed.
      if( disposing && m_tmrUpdate != null )
      {
        m_tmrUpdate.Stop();
        m_tmrUpdate.Tick -= new EventHandler( OnTimerTick );
        m_tmrUpdate.Dispose();
      }
      // Cleared on both disposal paths so Enabled reads false and no stale timer reference
      // remains.
      m_bEnabled = false;
      m_tmrUpdate = null;
      base.Dispose( disposing );
    }
    private void OnTimerTick( Object myObject, EventArgs myEventArgs )
    {
      // Each tick only raises the AutoYFit trigger to the parents; the fitting itself is done by
      // whichever parent handles that trigger.
      UpdateParentsTrigger( this, this, ChartNodeTriggers.AutoYFit, "" );
    }
    /// <summary>
    /// Fix for handling auto Y scaling timer after deserialization.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
    {
      // The new timer gets the stored interval and is started again if m_bEnabled was
      // serialized as true.
      m_tmrUpdate = new System.Windows.Forms.Timer();
      m_tmrUpdate.Tick += new EventHandler( OnTimerTick );
      m_tmrUpdate.Interval = (int)m_uiUpdateIntervalMs;
      if( m_bEnabled )
        m_tmrUpdate.Start();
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
