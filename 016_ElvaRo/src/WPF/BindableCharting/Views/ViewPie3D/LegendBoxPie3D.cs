using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.RenderingEngine;
using System.Windows.Controls;
using System.Security.Policy;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.Common;
using Colors = System.Windows.Media.Colors;
using System.Drawing;
using Color = System.Windows.Media.Color;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using Size = System.Drawing.Size;
using System.ComponentModel.Design;
using System.Windows.Media;


namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{
  /// <summary>
  /// Pie legend box that lists slice names and raises on and off events as the pointer moves across
  /// a slice title.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("LegendBox shows the slice names.")]
  public class LegendBoxPie3D : LegendBox3DBase
  {    
    #region Delegates and events

    /// <summary>
    /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
    public delegate void SeriesTitleMouseMoveOverOnEventHandler(Object sender, SeriesTitleDeviceMovedEventArgs e);
    /// <summary>
    /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
    public delegate void SeriesTitleMouseMoveOverOffEventHandler(Object sender, SeriesTitleDeviceMovedEventArgs e);
    #endregion
      
    /// <summary>
    /// Occurs when the mouse pointer moves in over the series title.
    /// </summary>
    [field: NonSerialized]
    [Category("Chart")]
    [Description("Occurs when the mouse pointer moves in over the series title.")]
    public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
    /// <summary>
    /// Occurs when the mouse pointer moves out over the series title.
    /// </summary>
    [field: NonSerialized]
    [Category("Chart")]
    [Description("Occurs when the mouse pointer moves out over the series title.")]
    public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;      
        
    /// <summary>
    /// Initializes a legend box.
    /// </summary>
    public LegendBoxPie3D()
    {
      // Both constructors run the same defaults, so a legend box looks the same whether or not it
      // is created with an owner.
      Construct();
    }
    /// <summary>
    /// Initilizes a legend box owned by the given owner (IChartNode).
    /// </summary>
    /// <param name="owner">Owner of the legend box.</param>
    public LegendBoxPie3D(IChartNode owner)
        : base(owner)
    {
      Construct();
    }

    /// <summary>
    /// Constructs this object.
    /// </summary>
    private void Construct()
    {
      // The backing fields are set before the dependency properties, so the fields already hold
      // these defaults if any property-changed callback compares against them.
      this.m_bVisible = true;
      this.m_layout = LegendBoxLayout.VerticalColumnSpan;
      this.m_position = LegendBoxPosition.RightCenter;
      // SetCurrentValue changes the effective value without replacing any binding or local value a
      // user has set on these properties.
      base.SetCurrentValue(VisibleProperty, m_bVisible);
      base.SetCurrentValue(LayoutProperty, m_layout);
      base.SetCurrentValue(PositionProperty, m_position);
    }

	/// <summary>
    /// Raises the title Device Move events.
    /// </summary>
    /// <param name="currentMoveOverTitle"></param>
    /// <param name="series"></param>
    internal void RaiseSeriesTitleDeviceMoveOverOnOff(Boolean currentMoveOverTitle, PieSlice series)
    {
       // Exactly one of the two events can fire per call: true raises the on event and false
       // raises the off event.
       if (currentMoveOverTitle)
       {
         // The args object is only built when someone has subscribed, so with no handlers the call
         // does nothing.
         if (SeriesTitleMouseMoveOverOn != null)
         {
           // Each raise gets a fresh args object, so a handler that keeps it never sees it changed
           // by a later call.
           SeriesTitleDeviceMovedEventArgs evt = new SeriesTitleDeviceMovedEventArgs();
           evt.Series = series;
           this.SeriesTitleMouseMoveOverOn.Invoke(this, evt);
         }
       }
       else
       {
         if (SeriesTitleMouseMoveOverOff != null)
         {
           SeriesTitleDeviceMovedEventArgs evt = new SeriesTitleDeviceMovedEventArgs();
           evt.Series = series;
           this.SeriesTitleMouseMoveOverOff.Invoke(this, evt);
         }
       }
    }
    /// <summary>
    /// Returns an empty string, so the object shows no text where ToString is used for display.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
}
