using System;
using System.Windows;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using System.Runtime.Serialization;

using ElvaRo.DirectXBase.ResourceManagement;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
  /// <summary>
  /// LegendBox item title.
  /// </summary>
  [Serializable, Description("LegendBox item title.")]
  public class LegendBoxItemTitle : ChartNode
  {
    #region Dependency properties
    #region Font
    /// <summary>
    /// Gets or sets title font. This is a dependency property.
    /// </summary>
    [Description("Gets or sets title font. This is a dependency property.")]
    public WpfFont Font
    {
      get { return (WpfFont)GetValue(FontProperty); }
      set { SetValue(FontProperty, value); }
    }
    public static readonly DependencyProperty FontProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43948),
                              typeof(WpfFont),
                              typeof(LegendBoxItemTitle),
                              new PropertyMetadata((WpfFont)null,
                              new PropertyChangedCallback(OnFontChanged)));
    internal static void OnFontChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      LegendBoxItemTitle item = (LegendBoxItemTitle)i;
      WpfFont font = (WpfFont)ul_.NewValue;
      // This returns when the same font arrives again, as happens from CreateFont, or when the font is
      // null, in which case the current font stays in use.
      if (font == null || item.m_fontRef == font) return; // Font assigned in constructor and here is the same.
      item.m_fontRef = font;
      // m_font is always derived from m_fontRef, and the inner title gets both. From here on, the
      // inner title holds the same font reference object as this item.
      item.m_font = item.m_fontRef.mttmd();
      if (item.m_title.m_fontRef != null) item.m_title.m_fontRef.Dispose();
      item.m_title.mtsaa = item.m_font;
      item.m_title.m_fontRef = item.m_fontRef;
      // An empty rect makes the text size get measured again with the new font.
      item.m_textRect = RectangleRD.Empty;
      item.mtvhe(65536u);
    }
    #endregion
    #region Color
    /// <summary>
    /// Gets or sets color. This is a dependency property..
    /// </summary>
    [Description("Gets or sets color. This is a dependency property..")]
    public System.Windows.Media.Color Color
    {
      get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
      set { SetValue(ColorProperty, value); }
    }
    public static readonly DependencyProperty ColorProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43937),
                              typeof(System.Windows.Media.Color),
                              typeof(LegendBoxItemTitle),
                              new PropertyMetadata(System.Windows.Media.Colors.White,
                              new PropertyChangedCallback(OnColorChanged)));
    internal static void OnColorChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      LegendBoxItemTitle item = (LegendBoxItemTitle)i;
      System.Windows.Media.Color col = (System.Windows.Media.Color)ul_.NewValue;
      // Color is a value type, so this compares channel values and not identity.
      if (item.m_colorUI == col) return; // Same, ignore this event
      item.SetColor(col);
      // This must follow SetColor, because m_colorRD is only converted there.
      item.m_title.mtsnw = item.m_colorRD;
      item.mtvhe();
    }
    #endregion
    #region Text
    /// <summary>
    /// Gets or sets title text. This is a dependency property.
    /// </summary>
    [Description("Gets or sets title text. This is a dependency property.")]
    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }
    public static readonly DependencyProperty TextProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43943),
                              typeof(string),
                              typeof(LegendBoxItemTitle),
                              new PropertyMetadata(Ex87_2.oknrkg(43964),
                              new PropertyChangedCallback(OnTextChanged)));
    internal static void OnTextChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      LegendBoxItemTitle item = (LegendBoxItemTitle)i;
      string val = (string)ul_.NewValue;
      if (item.m_strTitleText == val) return; // Same, ignore this event
      item.m_strTitleText = val;
      // The inner title mirrors the text so the drawn label matches Text.
      item.m_title.m_strTitleText = item.m_strTitleText;
      item.m_textRect = RectangleRD.Empty; // Rect might change.
      item.mtvhe(65552u);
    }
    #endregion
    /// <summary>
    /// Clone this object.
    /// </summary>
    /// <returns>Clone of this object.</returns>
    protected override Freezable CreateInstanceCore()
    {
      return new LegendBoxItemTitle();
    }

    /// <summary>
    /// The clone keeps its own m_title object and takes the source's title text into it.
    /// </summary>
    protected override void ClonePrivates(Freezable sourceFreezable)
    {
      base.ClonePrivates(sourceFreezable);
      LegendBoxItemTitle ns = sourceFreezable as LegendBoxItemTitle;
      m_title.m_strTitleText = ns.m_title.m_strTitleText;
      m_textRect = ns.m_textRect;
    }
    #endregion

    #region Fields
    #region Properties
    #region Color and font
    internal System.Windows.Media.Color m_colorUI;
    #region Font
    internal WpfFont m_fontRef;
    /// <summary>
    /// Not persisted. OnDeserialized rebuilds m_font from m_fontRef.
    /// </summary>
    [NonSerialized]
    internal BorderedFilledTitle m_title;
    [NonSerialized]
    internal Font m_font;
    #endregion
    #endregion
    internal string m_strTitleText = Ex87_2.oknrkg(43862);
    #region Drawing
    /// <summary>
    /// Field initializers do not run on deserialization. OnDeserialized rebuilds m_colorRD from
    /// m_colorUI through SetColor.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorRD = ColorRD.White;
    [NonSerialized]
    internal RectangleRD m_textRect = RectangleRD.Empty;
    #endregion
    #endregion
    #endregion
    #region Implementation
    #region Construction
    #region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public LegendBoxItemTitle() : this(null) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    public LegendBoxItemTitle(IChartNode owner)
      : base(owner)
    {
      Construct();
    }
    #endregion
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
        if (m_fontRef != null) m_fontRef.Dispose();
        if (m_title != null) m_title.Dispose();
      }
      m_fontRef = null;
      m_font = null;
      m_title = null;
      base.Dispose(disposing);
    }
    #endregion
    #region Defaults
    protected virtual void Construct()
    {
      // The font comes first because the next steps read m_font.
      CreateFont();
      m_colorUI = m_colorRD.mttmc();
      CreateTitle();
      // m_colorUI already holds this value, so OnColorChanged returns without calling mtvhe during
      // construction.
      SetCurrentValue(LegendBoxItemTitle.ColorProperty, m_colorUI);
    }

    /// <summary>
    /// Builds the inner title from the text, font and colour; Construct and OnDeserialized call it.
    /// </summary>
    private void CreateTitle()
    {
      m_title = new BorderedFilledTitle(this);
      m_title.m_strTitleText = m_strTitleText;
      m_title.mtsaa = m_font;
      // The font reference the inner title made for itself is disposed and replaced by one owned
      // by m_title.
      if (m_title.m_fontRef != null) m_title.m_fontRef.Dispose();
      m_title.m_fontRef = m_font.mtqrg(m_title);
      ChartTools.mtufq(ref m_title.mtsnw, m_colorRD, ref m_title.m_colorUI);
    }
    #region Default font
    /// <summary>
    /// Create default font.
    /// </summary>
    protected virtual void CreateFont()
    {
      // In Construct this runs before m_title exists. OnFontChanged only skips touching m_title
      // because m_fontRef is assigned before SetCurrentValue, so this order must stay.
      m_font = Utils.mttta(TitleBaseItemType.LegendBoxItemTitle);
      if (m_fontRef != null) m_fontRef.Dispose();
      m_fontRef = m_font.mtqrg(this);
      SetCurrentValue(LegendBoxItemTitle.FontProperty, m_fontRef);
    }
    private void SetColor(System.Windows.Media.Color val)
    {
      m_colorUI = val;
      m_colorRD = m_colorUI.mttis();
    }
    #endregion
    #endregion
    #region Owner
    internal override bool muegn(IChartNodeInt xe)
    {
      bool r = base.muegn(xe);
      // A null m_font means Construct never completed, so all defaults are rebuilt and true is
      // reported.
      if (m_font == null)
      { // This shouldn't happen.
        Construct();
        r = true;
      }
      if (m_fontRef != null) r |= m_fontRef.muegn(this);
      return r;
    }
    #region Serialization
    /// <summary>
    /// OnDeserialized() is called after object has been deserialized.
    /// </summary>
    /// <param name="context">Streaming context.</param>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // This recomputes m_colorRD from the restored m_colorUI.
      SetColor(m_colorUI);
      m_font = m_fontRef.mttmd();
      CreateTitle();
      m_textRect = RectangleRD.Empty;
    }
    #endregion
    #endregion
    #endregion
    #endregion
  }
}
