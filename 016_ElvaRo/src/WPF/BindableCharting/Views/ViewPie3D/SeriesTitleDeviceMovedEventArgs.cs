/*
 * Carries the pie slice that a legend-box title hover refers to.
 * LegendBoxPie3D.RaiseSeriesTitleDeviceMoveOverOnOff creates one of these, sets Series, and passes
 * it to its SeriesTitleMouseMoveOverOn or SeriesTitleMouseMoveOverOff handlers.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.RenderingEngine;
using System.Windows.Controls;
using System.Security.Policy;
using System.Windows.Forms;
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
  /// Series is a public field rather than a property, so any handler that receives this object can
  /// read it or reassign it directly.
  /// </summary>
  public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
  {
    /// <summary>
    /// Gets or sets the series.
    /// </summary>
    public PieSlice Series;
  }
}
