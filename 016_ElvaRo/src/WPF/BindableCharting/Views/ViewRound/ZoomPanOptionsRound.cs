namespace ElvaRo.WPF.BindableCharting.Views.ViewRound
{
  using System;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using System.Windows;

  using Microsoft.Win32;

  using ElvaRo.WPF.BindableCharting;
  using ElvaRo.WPF.BindableCharting.EventMarkers;
  using ElvaRo.WPF.BindableCharting.TypeConverters;
  using ElvaRo.WPF.BindableCharting.Annotations;
  using ElvaRo.WPF.BindableCharting.SeriesPolar;
  using ElvaRo.Common.InternalExtensions;
  using ElvaRo.RenderingDefinitions;


  /// <summary>
  /// Zoom-pan option class common for polar and smith views.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Zoom, pan options for Smith -and Polar views")]
  public class ZoomPanOptionsRound : ZoomPanOptionsBase
  {
    #region Private members
    /// <summary>
    /// Default value for m_ppZoomPadding.
    /// </summary>
    [NonSerialized]
    private static Thickness m_ppZoomPaddingDefault = new Thickness(30.0);

    /// <summary>
    /// Mirrors the ZoomPadding dependency property and is what the getter returns, so it only
    /// changes through ZoomPaddingChanged or deserialization.
    /// </summary>
    internal Thickness m_ppZoomPadding = m_ppZoomPaddingDefault;
    /// <summary>
    /// Mirror of WheelZoomingEnabled kept as a plain field; written only by
    /// MouseWheelZoomingChanged, so it stays in step only when the value goes through the
    /// dependency property.
    /// </summary>
    internal bool m_mouseWheelZooming = true;
    /// <summary>
    /// Starts at ZoomToLabelsArea to match the default in the RightToLeftZoomAction property
    /// metadata; keep the two defaults equal.
    /// </summary>
    internal RightToLeftZoomActionRound m_rightToLeftZoomAction =
      RightToLeftZoomActionRound.ZoomToLabelsArea;
    #endregion

    #region Dependency properties

    /// <summary>
    /// Identifies the WheelZoomingEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty WheelZoomingEnabledProperty =
        DependencyProperty.Register("WheelZoomingEnabled", typeof(bool),
        typeof(ZoomPanOptionsRound), new PropertyMetadata(true,
            new PropertyChangedCallback(MouseWheelZoomingChanged)));

    /// <summary>
    /// Identifies the RightToLeftZoomAction dependency property.
    /// </summary>
    public static readonly DependencyProperty RightToLeftZoomActionProperty =
        DependencyProperty.Register("RightToLeftZoomAction",
        typeof(RightToLeftZoomActionRound), typeof(ZoomPanOptionsRound),
        new PropertyMetadata(RightToLeftZoomActionRound.ZoomToLabelsArea,
        new PropertyChangedCallback(RightToLeftZoomActionChanged)));

    /// <summary>
    /// Identifies the ZoomPadding dependency property.
    /// </summary>
    public static readonly DependencyProperty ZoomPaddingProperty =
        DependencyProperty.Register("ZoomPadding", typeof(Thickness),
        typeof(ZoomPanOptionsRound), new PropertyMetadata(m_ppZoomPaddingDefault,
        new PropertyChangedCallback(ZoomPaddingChanged)));

    /// <summary>
    /// Identifies the RectangleZoomAboutOrigin dependency property.
    /// </summary>
    public static readonly DependencyProperty RectangleZoomAboutOriginProperty =
        DependencyProperty.Register("RectangleZoomAboutOrigin",
        typeof(bool), typeof(ZoomPanOptionsRound), new PropertyMetadata(false,
        new PropertyChangedCallback(RectangleZoomAboutOriginChanged)));

    #endregion

    #region Construction and destruction

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZoomPanOptionsRound()
      : base()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    public ZoomPanOptionsRound(ViewRoundBase owner)
      : base(owner)
    {

    }

    /// <summary>
    /// Set subnode owners.
    /// </summary>
    [Description("Set subnode owners.")]
    internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
    {
      // Adds nothing to the base; kept so the Smith and polar views can call it on this type.
      return base.SetSubNodeOwners(ownerNode);
    }

    /// <summary>
    /// Do all freeing and clearing done when object is destroyed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
    #endregion

    #region De-serialization

    /// <summary>
    /// Do when data is de-serialized.
    /// </summary>
    /// <param name="context"></param>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // The static default is marked NonSerialized and is restored here, so after deserialization
      // the padding is always 30 on every side whatever was stored.
      m_ppZoomPaddingDefault = new Thickness(30.0);
      // Resets only the field mirror; the ZoomPadding dependency property is not set here, so both
      // hold the default only while the property is unset.
      m_ppZoomPadding = m_ppZoomPaddingDefault;
    }
    #endregion

    #region Property changed handlers

    /// <summary>
    /// Handles property changes.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void MouseWheelZoomingChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      ZoomPanOptionsRound opt = (ZoomPanOptionsRound)d;
      // Copies the new value into the field so hot paths can read it without a GetValue call.
      opt.m_mouseWheelZooming = (bool)e.NewValue;
    }

    /// <summary>
    /// Handles property changes.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void RightToLeftZoomActionChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      ZoomPanOptionsRound opt = (ZoomPanOptionsRound)d;
      opt.m_rightToLeftZoomAction = (RightToLeftZoomActionRound)e.NewValue;
    }

    /// <summary>
    /// Handles property changes.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void ZoomPaddingChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      ZoomPanOptionsRound opt = (ZoomPanOptionsRound)d;
      // The field is updated before the owner is told, so MarginChangeByClipping reads the new
      // padding.
      opt.m_ppZoomPadding = (Thickness)e.NewValue;
      // Before an owner is set, or when the owner is not a round view, only the field changes and
      // no layout is redone.
      if (opt.m_owner is ViewRoundBase)
      {
        (opt.m_owner as ViewRoundBase).MarginChangeByClipping();
      }
    }

    /// <summary>
    /// Writes the inherited m_bRectangleZoomAboutOrigin flag, which the zoom code in the base class
    /// reads.
    /// </summary>
    internal static void RectangleZoomAboutOriginChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      ZoomPanOptionsRound opt = (ZoomPanOptionsRound)d;
      opt.m_bRectangleZoomAboutOrigin = (bool)e.NewValue;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets if user interactive device wheel zooming
    /// is allowed. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if user interactive device wheel zooming is allowed. This is a dependency property.")]
    public bool WheelZoomingEnabled
    {
      get
      {
        return (bool)GetValue(WheelZoomingEnabledProperty);
      }
      set
      {
        SetValue(WheelZoomingEnabledProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets right-to-left zoom action.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
    public RightToLeftZoomActionRound RightToLeftZoomAction
    {
      get
      {
        return (RightToLeftZoomActionRound)GetValue(RightToLeftZoomActionProperty);
      }
      set
      {
        SetValue(RightToLeftZoomActionProperty, value);
      }
    }

    /// <summary>
    /// Padding affecting zooming operations. The space left between the zoom area
    /// and the margins.
    /// </summary>
    [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
    public Thickness ZoomPadding
    {
      // Returns the field rather than GetValue, so the value seen here is the one last copied by
      // ZoomPaddingChanged or by deserialization.
      get
      {
        return m_ppZoomPadding;
      }
      set
      {
        SetValue(ZoomPaddingProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property. 
    /// </summary>
    [Description("Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property.")]
    public bool RectangleZoomAboutOrigin
    {
      get
      {
        return (bool)GetValue(RectangleZoomAboutOriginProperty);
      }
      set
      {
        SetValue(RectangleZoomAboutOriginProperty, value);
      }
    }
    #endregion
  }
}
