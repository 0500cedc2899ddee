namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
  using System;
  using System.ComponentModel;
  using System.Windows;

  using ElvaRo.WPF.BindableCharting;
  using ElvaRo.WPF.BindableCharting.EventMarkers;
  using ElvaRo.WPF.BindableCharting.TypeConverters;
  using ElvaRo.WPF.BindableCharting.Annotations;
  using ElvaRo.WPF.BindableCharting.SeriesSmith;
  using ElvaRo.WPF.BindableCharting.Views.ViewRound;
  using ElvaRo.Common.InternalExtensions;
  using ElvaRo.RenderingDefinitions;

  /// <summary>
  /// Zoom pan options for Smith view.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Zoom, pan options for Smith view")]
  public class ZoomPanOptionsSmith : ZoomPanOptionsRound
  {

    #region Construction and destruction

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZoomPanOptionsSmith()
      : base()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZoomPanOptionsSmith(ViewSmithBase owner)
      : base(owner)
    {

    }
    #endregion
  }
}
