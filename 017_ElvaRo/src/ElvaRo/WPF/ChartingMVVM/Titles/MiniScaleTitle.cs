using System;
using System.Windows;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.DirectXBase.ResourceManagement;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
  /// <summary>
  /// Mini scale title.
  /// Shows text near mini scale axes.
  /// </summary>
  [Serializable, Description("Mini scale title. Shows text near mini scale axes.")]
  public class MiniScaleTitle : BorderedFilledTitle
  {
    #region Dependency properties
    #region Align
    /// <summary>
    /// Gets or sets vertical alignment. This is a dependency property.
    /// </summary>
    [Description("Gets or sets vertical alignment. This is a dependency property.")]
    public Alignment Align
    {
      get { return (Alignment)GetValue(AlignProperty); }
      set { SetValue(AlignProperty, value); }
    }
    /// <summary>
    /// The metadata default is Far, but both constructors set Center through SetCurrentValue, so
    /// new instances report Center.
    /// </summary>
    public static readonly DependencyProperty AlignProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43954),
                              typeof(Alignment),
                              typeof(MiniScaleTitle),
                              new PropertyMetadata(Alignment.Far,
                              new PropertyChangedCallback(OnAlignChanged)));
    /// <summary>
    /// The first call comes from InitializeDefaults, where the field still holds Far and the new
    /// value is Center, so mtvhe runs once during construction.
    /// </summary>
    internal static void OnAlignChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      MiniScaleTitle item = (MiniScaleTitle)i;
      Alignment val = (Alignment)ul_.NewValue;
      if (item.m_enumAlign == val) return; // Same, ignore this event
      item.m_enumAlign = val;
      item.mtvhe();
    }
    #endregion
    #region Distance
    /// <summary>
    /// Gets or sets label distance from dimension line. This is a dependency property.
    /// </summary>
    [Description("Gets or sets label distance from dimension line. This is a dependency property.")]
    public int Distance
    {
      get { return (int)GetValue(DistanceProperty); }
      set { SetValue(DistanceProperty, value); }
    }
    public static readonly DependencyProperty DistanceProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43912),
                              typeof(int),
                              typeof(MiniScaleTitle),
                              new PropertyMetadata((int)10,
                              new PropertyChangedCallback(OnDistanceChanged)));
    internal static void OnDistanceChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      MiniScaleTitle item = (MiniScaleTitle)i;
      int val = (int)ul_.NewValue;
      if (item.m_iDistance == val) return; // Same, ignore this event
      item.m_iDistance = val;
      item.mtvhe();
    }
    #endregion
    /// <summary>
    /// Clone this object.
    /// </summary>
    /// <returns>Clone of this object.</returns>
    protected override Freezable CreateInstanceCore()
    {
      return new MiniScaleTitle();
    }
    #endregion

    #region Implementation
    #region Construction
    #region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public MiniScaleTitle() : this(null) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    public MiniScaleTitle(IChartNode owner) : base(owner, TitleBaseItemType.MiniScaleTitle)
    {
      InitializeDefaults();
    }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    /// <param name="itemType">Item type.</param>
    internal MiniScaleTitle(IChartNode owner, TitleBaseItemType itemType)
      : base(owner, itemType)
    {
      InitializeDefaults();
    }
    #endregion
    private void InitializeDefaults()
    {
      // The field is written before SetCurrentValue, so the Align callback finds the field equal
      // and skips mtvhe.
      m_enumAlign = Alignment.Center;
      SetCurrentValue(MiniScaleTitle.AlignProperty, m_enumAlign);
    }
    #region Defaults
    /// <summary>
    /// Create default shadow.
    /// </summary>
    protected override void CreateShadow()
    {
      base.CreateShadow();
      // Mini scale titles draw no shadow by default.
      m_shadow.m_style = TextShadowStyle.Off;
      m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
    }
    #region Fields
    /// <summary>
    /// Keep these in step with the metadata defaults Far and 10. The callbacks compare against
    /// these fields, and setting a value equal to the default fires no callback.
    /// </summary>
    internal Alignment m_enumAlign = Alignment.Far;
    internal int m_iDistance = 10;
    #endregion
    #endregion
    #endregion
    #endregion
  }
}
