/*
 * Title drawn next to an event marker: adds vertical and horizontal alignment and a distance. Each
 * is a dependency property whose callback stores the value in its field and calls mtvhe. The field
 * initializers (Bottom, Center, 2) match the metadata defaults. The parameterless and owner
 * constructors chain to the internal one, which swaps the font reference for one owned by this
 * title. The full-argument constructor instead goes through BorderedFilledTitle(owner), sets text,
 * alignment, font, colour, angle, shadow and distance in the fields, and only then pushes them all
 * through SetCurrentValue. CreateShadow turns the shadow off by default.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

using ElvaRo.DirectXBase.ResourceManagement;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
  /// <summary>
  /// Event marker title.
  /// Shows text near an event marker.
  /// </summary>
  [Serializable, Description("Event marker title. Shows text near an event marker.")]
  public class EventMarkerTitle : BorderedFilledTitle
  {
    #region Fields
    /// <summary>
    /// These match the property metadata defaults, so field and property start equal.
    /// </summary>
    internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
    internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
    internal int m_iDistance = 2;
    #endregion
    #region Dependency properties
    #region VerticalAlign
    /// <summary>
    /// Gets or sets vertical alignment. This is a dependency property.
    /// </summary>
    [Description("Gets or sets vertical alignment. This is a dependency property.")]
    public AlignmentVertical VerticalAlign
    {
      get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
      set { SetValue(VerticalAlignProperty, value); }
    }
    /// <summary>
    /// Default Bottom, the same as m_enumVertAlign.
    /// </summary>
    public static readonly DependencyProperty VerticalAlignProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43903),
                              typeof(AlignmentVertical),
                              typeof(EventMarkerTitle),
                              new PropertyMetadata(AlignmentVertical.Bottom,
                              new PropertyChangedCallback(OnVerticalAlignChanged)));
    internal static void OnVerticalAlignChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      EventMarkerTitle item = (EventMarkerTitle)i;
      AlignmentVertical val = (AlignmentVertical)ul_.NewValue;
      // Value comparison; it also absorbs the SetCurrentValue call that the full constructor makes
      // after setting the field.
      if (item.m_enumVertAlign == val) return; // Same, ignore this event
      item.m_enumVertAlign = val;
      item.mtvhe();
    }
    #endregion
    #region HorizontalAlign
    /// <summary>
    /// Gets or sets horizontal alignment. This is a dependency property.
    /// </summary>
    [Description("Gets or sets horizontal alignment. This is a dependency property.")]
    public AlignmentHorizontal HorizontalAlign
    {
      get { return (AlignmentHorizontal)GetValue(HorizontalAlignProperty); }
      set { SetValue(HorizontalAlignProperty, value); }
    }
    /// <summary>
    /// Default Center, the same as m_enumHorizAlign.
    /// </summary>
    public static readonly DependencyProperty HorizontalAlignProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43853),
                              typeof(AlignmentHorizontal),
                              typeof(EventMarkerTitle),
                              new PropertyMetadata(AlignmentHorizontal.Center,
                              new PropertyChangedCallback(OnHorizontalAlignChanged)));
    internal static void OnHorizontalAlignChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      EventMarkerTitle item = (EventMarkerTitle)i;
      AlignmentHorizontal val = (AlignmentHorizontal)ul_.NewValue;
      if (item.m_enumHorizAlign == val) return; // Same, ignore this event
      item.m_enumHorizAlign = val;
      item.mtvhe();
    }
    #endregion
    #region Distance
    /// <summary>
    /// Gets or sets text distance from symbol. This is a dependency property.
    /// </summary>
    [Description("Gets or sets text distance from symbol. This is a dependency property.")]
    public int Distance
    {
      get { return (int)GetValue(DistanceProperty); }
      set { SetValue(DistanceProperty, value); }
    }
    /// <summary>
    /// Default 2, matching m_iDistance; the callback enforces no range, so any int, including a
    /// negative one, is stored.
    /// </summary>
    public static readonly DependencyProperty DistanceProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43869),
                              typeof(int),
                              typeof(EventMarkerTitle),
                              new PropertyMetadata((int)2,
                              new PropertyChangedCallback(OnDistanceChanged)));
    internal static void OnDistanceChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      EventMarkerTitle item = (EventMarkerTitle)i;
      int val = (int)ul_.NewValue;
      // Same guard as in the alignment callbacks.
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
      // Makes Freezable clones EventMarkerTitle instances.
      return new EventMarkerTitle();
    }
    #endregion

    #region Implementation
    #region Construction
    #region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EventMarkerTitle() : this(null, TitleBaseItemType.EventMarkerTitle) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    public EventMarkerTitle(IChartNode owner) : this(owner, TitleBaseItemType.EventMarkerTitle) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    /// <param name="itemType">Item type.</param>
    internal EventMarkerTitle(IChartNode owner, TitleBaseItemType itemType)
      : base(owner, itemType)
    {
      // The font reference set up by the base constructor is disposed and replaced with
      // mtsaa.mtqrg(this), so this title owns the reference it holds.
      if (m_fontRef != null) m_fontRef.Dispose();
      m_fontRef = mtsaa.mtqrg(this);
      // Passes the current value of mtsnw through mttis() and back through mtufq into mtsnw and
      // m_colorUI.
      ChartTools.mtufq(ref mtsnw, mtsnw.mttis(), ref m_colorUI);
      // The property is set after the field, so it carries the new reference.
      SetCurrentValue(EventMarkerTitle.FontProperty, m_fontRef);
    }
    #endregion
    #region Defaults
    /// <summary>
    /// Create default shadow.
    /// </summary>
    protected override void CreateShadow()
    {
      // The base shadow is kept, but its style is switched to Off in both the field and the
      // shadow's dependency property.
      base.CreateShadow();
      m_shadow.m_style = TextShadowStyle.Off;
      m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
    }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    /// <param name="text">Title text.</param>
    /// <param name="horizAlign">Horizontal align.</param>
    /// <param name="vertAlign">Vertical align.</param>
    /// <param name="font">Title font.</param>
    /// <param name="color">Title color.</param>
    /// <param name="angle">Title angle.</param>
    /// <param name="distance">Title distance from symbol.</param>
    /// <param name="shadow">Event marker term shadow.</param>
    public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign, AlignmentVertical vertAlign, WpfFont font, System.Windows.Media.Color color, double angle, int distance, TextShadow shadow)
      : base(owner)
    {
      // Here base(owner) is BorderedFilledTitle(IChartNode), so this path skips the internal
      // constructor above; its font step is repeated below.
      m_strTitleText = text;
      m_enumVertAlign = vertAlign;
      m_enumHorizAlign = horizAlign;
      // The WpfFont argument is converted with mttmd() into mtsaa, and a new reference owned by
      // this title is taken from it.
      mtsaa = font.mttmd();
      if (m_fontRef != null) m_fontRef.Dispose();
      m_fontRef = mtsaa.mtqrg(this);
      m_dAngle = angle;
      // The previous shadow is disposed only if a different one is passed; the passed shadow may
      // be null and is stored as given.
      if (m_shadow != null && m_shadow != shadow) m_shadow.Dispose();
      m_shadow = shadow;
      m_iDistance = distance;
      ChartTools.mtufq(ref mtsnw, color.mttis(), ref m_colorUI);
      // The fields are assigned before these calls, so for the three properties declared here the
      // callbacks find equal values and return without calling mtvhe.
      SetCurrentValue(EventMarkerTitle.TextProperty, m_strTitleText);
      SetCurrentValue(EventMarkerTitle.VerticalAlignProperty, m_enumVertAlign);
      SetCurrentValue(EventMarkerTitle.HorizontalAlignProperty, m_enumHorizAlign);
      SetCurrentValue(EventMarkerTitle.FontProperty, m_fontRef);
      SetCurrentValue(EventMarkerTitle.ColorProperty, mtsnw.mttmc());
      SetCurrentValue(EventMarkerTitle.AngleProperty, m_dAngle);
      SetCurrentValue(EventMarkerTitle.ShadowProperty, m_shadow);
      SetCurrentValue(EventMarkerTitle.DistanceProperty, m_iDistance);
      // After the property is set, a non-null shadow is attached to this title with muegn(this).
      if (m_shadow != null) m_shadow.muegn(this);
    }
    #endregion
    #endregion
    #endregion
  }
}
