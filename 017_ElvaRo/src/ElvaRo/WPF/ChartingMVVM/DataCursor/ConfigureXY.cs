/*
 * Holds the display settings for the X and Y readouts of a data cursor chart element. The settings
 * cover whether each axis label and axis line is visible, whether each label takes the series
 * color, and the background, foreground and border colors of each label. Each setting is a WPF
 * dependency property registered through ChartNode, with a matching internal field that holds the
 * value in rendering form (bool or ColorRD). A property change runs a static handler that copies
 * the new value into its field and invalidates the chart, so the fields track every change made
 * through the properties. Construction and deserialization go the other way: the fields are set
 * first and then pushed into the properties with SetCurrentValue.
 */
namespace ElvaRo.WPF.ChartingMVVM.DataCursor 
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Media;
  using ElvaRo.RenderingDefinitions;

  /// <summary>
  /// Result table showing information about the closest data value.
  /// </summary>
  [Serializable]
  [Description(@"Result table showing information about the closest data value.")]
  public class ConfigureXY : ChartNode {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ConfigureXY() : this(null) { }
    #region [variable definitions]
    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLabelBackgroundProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74108), System.Windows.Media.Colors.Black, XAxisLabelBackground_PropertyChangedEventHandler, null, null);

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLabelBackgroundProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74170), System.Windows.Media.Colors.Black, YAxisLabelBackground_PropertyChangedEventHandler, null, null);

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLabelForegroundProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74127), System.Windows.Media.Colors.Yellow, XAxisLabelForeground_PropertyChangedEventHandler, null, null);

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLabelForegroundProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74132), System.Windows.Media.Colors.Yellow, YAxisLabelForeground_PropertyChangedEventHandler, null, null);

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLabelBorderColorProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74233), System.Windows.Media.Colors.White, YAxisLabelBorderColor_PropertyChangedEventHandler, null, null);

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLabelBorderColorProperty = ChartNode
    .RegisterDependencyProperty<Color, ConfigureXY>(StringTable.Get(74191), System.Windows.Media.Colors.White, XAxisLabelBorderColor_PropertyChangedEventHandler, null, null);
    #endregion [variable definitions]

    #region dependency property definitions
    /// <summary>
    /// XAxisLabelBackground Color. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLabelBackground Color. This is a dependency property.")]
    public Color XAxisLabelBackground {
      // Reads the effective WPF value; m_XAxisLabelBackground is written by the change handler
      // below and by initialize_6oy, so after any change through the property system the two hold
      // the same color.
      get {
        return (Color)GetValue(XAxisLabelBackgroundProperty);
      }
      set {
        // Writing through SetValue lets WPF compare old and new values and, when they differ, call
        // XAxisLabelBackground_PropertyChangedEventHandler, which keeps the ColorRD field in step.
        SetValue(XAxisLabelBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Runs on each change of XAxisLabelBackground; the cast of owner matches the ConfigureXY type
    /// argument given at registration. Equal old and new colors return before any work, so setting
    /// the same color twice does not redraw. Otherwise the Color is converted to ColorRD by
    /// explicit cast, stored in m_XAxisLabelBackground, and the chart is invalidated so the next
    /// render picks up the new color.
    /// </summary>
    internal static void XAxisLabelBackground_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_XAxisLabelBackground = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// YAxisLabelBackground. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLabelBackground. This is a dependency property.")]
    public Color YAxisLabelBackground {
      get {
        return (Color)GetValue(YAxisLabelBackgroundProperty);
      }
      set {
        SetValue(YAxisLabelBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Same guard, cast and invalidation as the X background handler, writing
    /// m_YAxisLabelBackground instead.
    /// </summary>
    internal static void YAxisLabelBackground_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_YAxisLabelBackground = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// XAxisLabelForeground. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLabelForeground. This is a dependency property.")]
    public Color XAxisLabelForeground {
      get {
        return (Color)GetValue(XAxisLabelForegroundProperty);
      }
      set {
        SetValue(XAxisLabelForegroundProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_XAxisLabelForeground in step with the property; an unchanged color returns early and
    /// leaves the chart as it is.
    /// </summary>
    internal static void XAxisLabelForeground_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_XAxisLabelForeground = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// YAxisLabelForeground. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLabelForeground. This is a dependency property.")]
    public Color YAxisLabelForeground {
      get {
        return (Color)GetValue(YAxisLabelForegroundProperty);
      }
      set {
        SetValue(YAxisLabelForegroundProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_YAxisLabelForeground in step; for example, changing Yellow to Red stores the
    /// converted Red and invalidates once, while Yellow to Yellow does nothing.
    /// </summary>
    internal static void YAxisLabelForeground_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_YAxisLabelForeground = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// YAxisLabelBorderColor. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLabelBorderColor. This is a dependency property.")]
    public Color YAxisLabelBorderColor {
      get {
        return (Color)GetValue(YAxisLabelBorderColorProperty);
      }
      set {
        SetValue(YAxisLabelBorderColorProperty, value);
      }
    }

    /// <summary>
    /// Copies a changed Y label border color into m_YAxisLabelBorderColor before invalidating, so
    /// the field already holds the new value when the chart redraws.
    /// </summary>
    internal static void YAxisLabelBorderColor_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_YAxisLabelBorderColor = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// XAxisLabelBorderColor. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLabelBorderColor. This is a dependency property.")]
    public Color XAxisLabelBorderColor {
      get {
        return (Color)GetValue(XAxisLabelBorderColorProperty);
      }
      set {
        SetCurrentValue(XAxisLabelBorderColorProperty, value);
      }
    }

    /// <summary>
    /// Copies a changed X label border color into m_XAxisLabelBorderColor and invalidates; equal
    /// colors stop at the guard.
    /// </summary>
    internal static void XAxisLabelBorderColor_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      if ((Color)p.NewValue == (Color)p.OldValue) return;
      ConfigureXY source_y = (ConfigureXY)owner;
      source_y.m_XAxisLabelBorderColor = (ColorRD)((Color)p.NewValue);
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLabelUseSeriesColorProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(74197), true, XAxisLabelUseSeriesColor_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// XAxisLabelUseSeriesColor. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLabelUseSeriesColor. This is a dependency property.")]
    public bool XAxisLabelUseSeriesColor {
      get {
        return (bool)GetValue(XAxisLabelUseSeriesColorProperty);
      }
      set {
        SetValue(XAxisLabelUseSeriesColorProperty, value);
      }
    }

    /// <summary>
    /// For the boolean settings, the owner cast and unboxing come before the equality guard. A
    /// change from true to false stores false in m_bXAxisLabelUseSeriesColor and invalidates the
    /// chart, while true over true returns without a redraw.
    /// </summary>
    internal static void XAxisLabelUseSeriesColor_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bXAxisLabelUseSeriesColor = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLabelUseSeriesColorProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(73790), true, YAxisLabelUseSeriesColor_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// YAxisLabelUseSeriesColor. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLabelUseSeriesColor. This is a dependency property.")]
    public bool YAxisLabelUseSeriesColor {
      get {
        return (bool)GetValue(YAxisLabelUseSeriesColorProperty);
      }
      set {
        SetValue(YAxisLabelUseSeriesColorProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_bYAxisLabelUseSeriesColor in step with its property, with the same early return for
    /// an unchanged value.
    /// </summary>
    internal static void YAxisLabelUseSeriesColor_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bYAxisLabelUseSeriesColor = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLabelVisibleProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(74568), true, XAxisLabelVisible_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// XAxisLabelVisible. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLabelVisible. This is a dependency property.")]
    public bool XAxisLabelVisible {
      get {
        return (bool)GetValue(XAxisLabelVisibleProperty);
      }
      set {
        SetValue(XAxisLabelVisibleProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_bXAxisLabelVisible in step; only a real change from one bool to the other reaches
    /// InvalidateChart.
    /// </summary>
    internal static void XAxisLabelVisible_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bXAxisLabelVisible = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLabelVisibleProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(74586), true, YAxisLabelVisible_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// YAxisLabelVisible. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLabelVisible. This is a dependency property.")]
    public bool YAxisLabelVisible {
      get {
        return (bool)GetValue(YAxisLabelVisibleProperty);
      }
      set {
        SetValue(YAxisLabelVisibleProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_bYAxisLabelVisible in step with its property and invalidates only on an actual
    /// change.
    /// </summary>
    internal static void YAxisLabelVisible_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bYAxisLabelVisible = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty YAxisLineVisibleProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(74668), true, YAxisLineVisible_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// YAxisLineVisible. This is a dependency property.
    /// </summary>
    [Description(@"YAxisLineVisible. This is a dependency property.")]
    public bool YAxisLineVisible {
      get {
        return (bool)GetValue(YAxisLineVisibleProperty);
      }
      set {
        SetValue(YAxisLineVisibleProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_bYAxisLineVisible in step; the chart is invalidated after the field is written,
    /// never before.
    /// </summary>
    internal static void YAxisLineVisible_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bYAxisLineVisible = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>Corresponding dependency property. </summary>
    public static readonly DependencyProperty XAxisLineVisibleProperty = ChartNode
    .RegisterDependencyProperty<bool, ConfigureXY>(StringTable.Get(74685), true, XAxisLineVisible_PropertyChangedEventHandler, null, null);

    /// <summary>
    /// XAxisLineVisible. This is a dependency property.
    /// </summary>
    [Description(@"XAxisLineVisible. This is a dependency property.")]
    public bool XAxisLineVisible {
      get {
        return (bool)GetValue(XAxisLineVisibleProperty);
      }
      set {
        SetValue(XAxisLineVisibleProperty, value);
      }
    }

    /// <summary>
    /// Keeps m_bXAxisLineVisible in step with its property, returning early when the value is
    /// unchanged.
    /// </summary>
    internal static void XAxisLineVisible_PropertyChangedEventHandler(DependencyObject owner, DependencyPropertyChangedEventArgs p) {
      ConfigureXY source_y = (ConfigureXY)owner;
      bool newValue_y = (bool)p.NewValue;
      if (newValue_y == (bool)p.OldValue) return;
      source_y.m_bXAxisLineVisible = newValue_y;
      source_y.InvalidateChart(0, null);
    }

    /// <summary>
    /// Rendering-side copies of the boolean properties. They start at true, the same as each
    /// registered default, and afterwards change through initialize_6oy and the change handlers.
    /// </summary>
    internal bool m_bXAxisLabelVisible = true;
    internal bool m_bYAxisLabelVisible = true;
    internal bool m_bXAxisLineVisible = true;
    internal bool m_bYAxisLineVisible = true;
    internal bool m_bXAxisLabelUseSeriesColor = true;
    internal bool m_bYAxisLabelUseSeriesColor = true;
    /// <summary>
    /// The color field initializers (for example a White background and a Black foreground) differ
    /// from the registered property defaults. initialize_6oy replaces them in the constructor, so a
    /// constructed instance holds Black backgrounds, Yellow foregrounds and White borders, the same
    /// as the properties.
    /// </summary>
    internal ColorRD m_XAxisLabelBackground = ColorRD.White;
    internal ColorRD m_XAxisLabelForeground = ColorRD.Black;
    internal ColorRD m_YAxisLabelBackground = ColorRD.White;
    internal ColorRD m_YAxisLabelForeground = ColorRD.Black;
    internal ColorRD m_XAxisLabelBorderColor = ColorRD.White;
    internal ColorRD m_YAxisLabelBorderColor = ColorRD.White;
    #endregion dependency property definitions

    #region construction
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">Owner, if null (default) this chart element is created standalone not belonging to any specific chart.</param>
    public ConfigureXY(IChartNode owner) : base(owner) {
      // Both public constructors end here; the parameterless one passes null, which per the
      // parameter text makes a standalone element. The base constructor has already run, so the
      // properties exist before any value is pushed into them.
      initialize_6oy();
    }

    private void initialize_6oy() {
      // Each field gets the same value as its property's registered default, so fields and
      // properties begin in agreement.
      m_XAxisLabelBackground = ColorRD.Black;
      m_YAxisLabelBackground = ColorRD.Black;
      m_XAxisLabelForeground = ColorRD.Yellow;
      m_YAxisLabelForeground = ColorRD.Yellow;
      m_YAxisLabelBorderColor = ColorRD.White;
      m_XAxisLabelBorderColor = ColorRD.White;
      m_bXAxisLabelUseSeriesColor = true;
      m_bYAxisLabelUseSeriesColor = true;
      m_bXAxisLabelVisible = true;
      m_bYAxisLabelVisible = true;
      m_bYAxisLineVisible = true;
      m_bXAxisLineVisible = true;
      // Must come after the assignments above, because it copies the fields into the properties.
      // Called earlier, it would push the field initializer colors, such as a White background,
      // instead.
      InitializeDPV_6oy();
    }

    /// <summary>
    /// Copies every field into its dependency property with SetCurrentValue. Where a value differs
    /// from the property's current value, the change handler fires, writes the same value back into
    /// the field and invalidates the chart. Where it matches, no redraw follows.
    /// </summary>
    private void InitializeDPV_6oy() {
      SetCurrentValue(XAxisLabelVisibleProperty, m_bXAxisLabelVisible);
      SetCurrentValue(YAxisLabelVisibleProperty, m_bYAxisLabelVisible);
      SetCurrentValue(XAxisLineVisibleProperty, m_bXAxisLineVisible);
      SetCurrentValue(YAxisLineVisibleProperty, m_bYAxisLineVisible);
      SetCurrentValue(XAxisLabelUseSeriesColorProperty, m_bXAxisLabelUseSeriesColor);
      SetCurrentValue(YAxisLabelUseSeriesColorProperty, m_bYAxisLabelUseSeriesColor);
      // ToPlatColor turns the ColorRD field back into the WPF Color the property holds, the
      // reverse of the explicit cast used in the change handlers.
      SetCurrentValue(YAxisLabelBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_YAxisLabelBorderColor));
      SetCurrentValue(XAxisLabelBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_XAxisLabelBorderColor));
      SetCurrentValue(XAxisLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_XAxisLabelBackground));
      SetCurrentValue(YAxisLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_YAxisLabelBackground));
      SetCurrentValue(YAxisLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_YAxisLabelForeground));
      SetCurrentValue(XAxisLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_XAxisLabelForeground));
    }

    internal void cloneMembers_6oy(ConfigureXY src_) {
    }
    #endregion construction

    #region dispose
    /// <summary>
    /// This chart element (and possibly its children) is being disposed.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Releases nothing of its own and leaves disposal wholly to ChartNode.
      base.Dispose(disposing);
    }
    #endregion dispose

    #region serialization support
    /// <summary>
    /// Runs once the serializer has filled the fields. It then calls InitializeDPV_6oy so that
    /// property reads return the deserialized settings and the fields and properties agree again.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    void OnDeserialized_6oy(System.Runtime.Serialization.StreamingContext context_) {
      InitializeDPV_6oy();
    }
    #endregion serialization support

    /// <summary>
    /// For internal use.
    /// </summary>
    public override String ToString() {
      // Returns an empty string for every instance, whatever its settings.
      return String.Empty;
    }
  }
}
