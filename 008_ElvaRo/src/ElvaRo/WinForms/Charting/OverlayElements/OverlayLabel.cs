using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.OverlayElements
{
  /// <summary>
  /// OverlayLabel shows text with background and border.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Overlay label shows text with background and border.")]
  public class OverlayLabel : OverlayElement
  {
    internal OverlayElementTextStyle m_textStyle;
    internal string m_strText = tastd.anfys(88192);

    ///////////////////////////////////////////////////////////////////////////////
    /// Constructor
    ///////////////////////////////////////////////////////////////////////////////
    public OverlayLabel(IChartNode owner)
      : base(owner)
    {
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// Constructor
    ///////////////////////////////////////////////////////////////////////////////
    public OverlayLabel()
    {
      // This runs after Construct, which the base constructor calls. The text therefore takes this
      // value rather than the one from Construct.
      m_strText = tastd.anfys(88205);
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// Construct text and set default values, which are assumed to gibe appropriate default values
    ///  for quick startup. 
    /// @see OverlayElementTextStyle
    /// @see Fill
    ///////////////////////////////////////////////////////////////////////////////
    protected override void Construct()
    {
      // The base Construct runs first, so the fill, border and shadow exist before the text style.
      base.Construct();
      if (m_textStyle != null) m_textStyle.Dispose();
      m_textStyle = new OverlayElementTextStyle(this);
      m_strText = tastd.anfys(88202);
      // The text shadow is off by default, because the element already has its own box shadow.
      m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
    }

    /// <summary>
    /// Destroy
    /// </summary>
    /// <param name="disposing">Indicates whether to dispose</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && m_textStyle != null)m_textStyle.Dispose();
      m_textStyle = null;
      base.Dispose(disposing);
    }

    /// <see cref="TextStyle"/>
    [Description("Text style.")]
    public OverlayElementTextStyle TextStyle
    {
      get { return m_textStyle; }
      set
      {
        if (m_textStyle != null && m_textStyle != value)
          m_textStyle.Dispose();
        m_textStyle = value;
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="Text"/>
    [Description("Text.")]
    [DefaultValue("Text")]
    public string Text
    {
      get {  return m_strText; }
      set
      {
        m_strText = value;
        // A new text clears the cached text bounds, so the size is measured again on the next
        // draw.
        m_textStyle.m_rectText = RectangleRD.Empty;
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Hash to update background and border
    /// </summary>
    /// <returns></returns>
    internal override bool ChangeParentChartNode(IChartNodeInt chart)
    {
      bool bRet = false;
      bRet |= base.ChangeParentChartNode(chart);
      if (m_textStyle != null)
        bRet |= m_textStyle.ChangeParentChartNode(this);
      return bRet;
    }
  }
}
