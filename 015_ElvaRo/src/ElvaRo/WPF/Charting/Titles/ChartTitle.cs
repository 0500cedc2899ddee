// ChartTitle: the chart's m_title and the programs' chart.Title use it.
using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Titles
{
  /// <summary>
  /// Chart title.
  /// Shows title text for the chart.
  /// </summary>
  [Serializable, Description("Chart title. Shows title text for the chart.")]
  public class ChartTitle : BorderedFilledTitle
  {
    #region Dependency properties
    #region Align
    /// <summary>
    /// Gets or sets vertical alignment. This is a dependency property.
    /// </summary>
    [Description("Gets or sets vertical alignment. This is a dependency property.")]
    public ChartTitleAlignment Align
    {
      get { return (ChartTitleAlignment)GetValue(AlignProperty); }
      set { SetValue(AlignProperty, value); }
    }
    /// <summary>
    /// The default TopCenter matches the m_enumAlign initializer. Setting TopCenter on a new
    /// instance therefore fires no callback and needs none.
    /// </summary>
    public static readonly DependencyProperty AlignProperty =
                              DependencyProperty.Register(
                              global::tawgm.rbqwg(43874),
                              typeof(ChartTitleAlignment),
                              typeof(ChartTitle),
                              new PropertyMetadata(ChartTitleAlignment.TopCenter,
                              new PropertyChangedCallback(OnAlignChanged)));
    internal static void OnAlignChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      ChartTitle item = (ChartTitle)i;
      ChartTitleAlignment val = (ChartTitleAlignment)ul_.NewValue;
      if (item.m_enumAlign == val) return; // Same, ignore this event
      item.m_enumAlign = val;
      item.SetProperty(0);
    }
    #endregion
    #region Offset
    /// <summary>
    /// Gets or sets title shift from it's align origin. This is a dependency property.
    /// </summary>
    [Description("Gets or sets title shift from it's align origin. This is a dependency property.")]
    public PointIntXY Offset
    {
      get { return (PointIntXY)GetValue(OffsetProperty); }
      set { SetValue(OffsetProperty, value); }
    }
    /// <summary>
    /// The default stays null because a reference-type default in metadata would be one object
    /// shared by every instance. CreateOffset gives each title its own PointIntXY.
    /// </summary>
    public static readonly DependencyProperty OffsetProperty =
                              DependencyProperty.Register(
                              global::tawgm.rbqwg(43896),
                              typeof(PointIntXY),
                              typeof(ChartTitle),
                              new PropertyMetadata((PointIntXY)null,
                              new PropertyChangedCallback(OnOffsetChanged)));
    internal static void OnOffsetChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      ChartTitle item = (ChartTitle)i;
      PointIntXY r = (PointIntXY)ul_.NewValue;
      if (item.m_offset == r) return; // Same, ignore this event
      // SetOffset(null) puts back a fresh (0, 0) offset rather than leaving it null.
      item.SetOffset(r);
      item.SetProperty(0);
    }
    #endregion
    protected override Freezable CreateInstanceCore()
    {
      return new ChartTitle();
    }
    #endregion

    #region Offset field
    internal PointIntXY m_offset;
    #endregion

    #region Implementation
    #region Fields
    #region Align field
    /// <summary>
    /// Keep this in step with the AlignProperty default. The callback compares against this field,
    /// and a mismatch would leave the field and the property reporting different values.
    /// </summary>
    internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;
    #endregion
    #endregion
    #region Construction
    #region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ChartTitle() : this(null) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    public ChartTitle(IChartNode owner) : base(owner)
    {
      // This runs after the BorderedFilledTitle constructor, so fill and border already exist. It
      // adds the title colour, angle 0 and offset (0, 0).
      InitializeDefaults();
    }
    #endregion
    #endregion
    #region Defaults
    private void InitializeDefaults()
    {
      ChartTools.SetColorAndUpdateColorWPF(ref m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.Title), ref m_colorUI);
      m_dAngle = 0;
      CreateOffset();
      SetCurrentValue(ChartTitle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
      SetCurrentValue(ChartTitle.AngleProperty, m_dAngle);
    }
    #endregion
    #region Members
    #region Dispose
    /// <summary>
    /// Allow clean-up for our component.
    /// </summary>
    /// <param name="disposing">Clean-up.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_offset != null) m_offset.Dispose();
      }
      m_offset = null;
      base.Dispose(disposing);
    }
    #endregion
    #region Default objects
    private void CreateOffset()
    {
      if (m_offset != null) m_offset.Dispose();
      m_offset = new PointIntXY(this, 0, 0);
      SetCurrentValue(ChartTitle.OffsetProperty,m_offset);
    }
    #region Default font
    /// <summary>
    /// Create default font.
    /// </summary>
    protected override void CreateFont()
    {
      // CreateFont can run again, so the font reference held so far is disposed before a new one
      // is bound to this title.
      if (m_fontRef != null) m_fontRef.Dispose();
      m_font = DefaultFonts.Create(FontUsage.ChartTitle);
      m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);
      SetCurrentValue(ChartTitle.FontProperty, m_fontRef);
    }
    #region Default shadow
    /// <summary>
    /// Create default shadow.
    /// </summary>
    protected override void CreateShadow()
    {
      // Base defaults are built first and then overridden. The field and the dependency property
      // are each set so they agree, giving a drop shadow at X 1, Y 1.
      base.CreateShadow();
      ChartTools.SetColorAndUpdateColorWPF(ref m_shadow.m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.TitleShadow), ref m_shadow.m_colorUI);
      m_shadow.m_style = TextShadowStyle.DropShadow;
      m_shadow.m_offset.m_iX = 1;
      m_shadow.m_offset.m_iY = 1;
      m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_shadow.m_color));
      m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
      m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
      m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
    }
    private void SetOffset(PointIntXY value)
    {
      // As with SetBorder, the old offset is disposed only when a different object replaces it.
      if (m_offset != null && m_offset != value) m_offset.Dispose();
      m_offset = value;
      if (m_offset != null) m_offset.SetNewParent(this); else CreateOffset();
    }
    #endregion
    #endregion
    #endregion
    #region Text
    #region ToString
    /// <summary>
    /// Returns empty text.
    /// </summary>
    /// <returns>Empty string.</returns>
    public override string ToString()
    {
      return "";
    }
    #endregion
    #endregion
    #region Owner
    internal override bool SetNewParent(IChartNodeInt xe)
    {
      bool r = base.SetNewParent(xe);
      // The offset is passed to muegn alongside the base children, and its result is ORed into r.
      if (m_offset != null) r |= m_offset.SetNewParent(this);
      return r;
    }
    #endregion
    #endregion
    #endregion
  }
}
