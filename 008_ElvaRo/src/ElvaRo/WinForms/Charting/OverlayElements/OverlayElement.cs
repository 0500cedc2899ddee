using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.OverlayElements
{
  /// <summary>
  /// Overlay element base class.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Overlay element base class")]
  public class OverlayElement : ChartNode, IDDContainer, IDisposable
  {
    internal bool m_bVisible = true;
    internal Fill m_fill;
    internal double m_dAngle;
    internal PointDoubleXY m_pnAnchor;
    internal PointDoubleXY m_pnLocation;
    internal SizeDoubleXY m_size;
    internal bool m_bLimitInsideGraphMargins;
    internal Shadow m_shadow;
    internal Border m_border;

    /// <summary>
    /// Construct the element.
    /// </summary>
    /// <param name="owner"></param>
    public OverlayElement(IChartNode owner)
        : base(owner)
        {
      Construct();
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// Constructor
    ///////////////////////////////////////////////////////////////////////////////
    public OverlayElement()
    {
      Construct();
    }

    /// <summary>
    /// Construct element and set default values, which are assumed to gibe appropriate default values
    /// for quick startup. 
    /// @see Fill
    /// @see PointDoubleXY
    /// @see SizeDoubleXY
    /// </summary>
    protected virtual void Construct()
    {
      if (m_shadow != null)m_shadow.Dispose();
      m_shadow = new Shadow(this);
      ChartTools.AssignColor(ref m_shadow.color, RenderingDefinitions.ColorRD.FromArgb(100, RenderingDefinitions.ColorRD.Black), ref m_shadow.m_colorUI);
      m_shadow.m_offset.m_iX = 2;
      m_shadow.m_offset.m_iY = 2;
      m_shadow.m_bVisible = true;
      if (m_fill != null) m_fill.Dispose();
      m_fill = new Fill(this);
      m_fill.m_enumStyle = RectFillStyle.ColorOnly;
      ChartTools.AssignColor(ref m_fill.m_color, RenderingDefinitions.ColorRD.FromArgb(150, RenderingDefinitions.ColorRD.White), ref m_fill.m_colorUI);
      ChartTools.AssignColor(ref m_fill.m_colorGradient, RenderingDefinitions.ColorRD.FromArgb(150, RenderingDefinitions.ColorRD.Orange), ref m_fill.m_colorGradientUI);
      m_fill.m_dGradientDirection = 270.0;
      if (m_border != null) m_border.Dispose();
      m_border = new Border(this);
      ChartTools.AssignColor(ref m_border.m_color1, RenderingDefinitions.ColorRD.FromArgb(150, RenderingDefinitions.ColorRD.Gray), ref m_border.m_color1UI);
      ChartTools.AssignColor(ref m_border.m_color2, RenderingDefinitions.ColorRD.FromArgb(150, RenderingDefinitions.ColorRD.Black), ref m_border.m_color2UI);
      m_border.m_dWidth = 2;
      m_border.m_style = BorderType.None;
      if (m_pnLocation != null) m_pnLocation.Dispose();
      m_pnLocation = new PointDoubleXY(this, 10, 10);
      if (m_size != null) m_size.Dispose();
      m_size = new SizeDoubleXY(this, 40, 20);
      if (m_pnAnchor != null) m_pnAnchor.Dispose();
      // An anchor of 0.5, 0.5 places the element's centre at Location.
      m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
    }

    /// <summary>
    /// Dispose
    /// </summary>
    /// <param name="disposing">Indicates whether to dispose</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_fill != null) m_fill.Dispose();
        if (m_border != null) m_border.Dispose();
        if (m_shadow != null) m_shadow.Dispose();
        if (m_size != null) m_size.Dispose();
        if (m_pnAnchor != null) m_pnAnchor.Dispose();
        if (m_pnLocation != null) m_pnLocation.Dispose();
     }
      m_border = null;
      m_shadow = null;
      m_size = null;
      m_fill = null; 
      m_pnAnchor = null; 
      m_pnLocation = null; 
      base.Dispose(disposing);
    }


    /// <see cref="RotateAngle"/>
    [Description("Element rotation angle, in degrees.")]
    [DefaultValue(typeof(double), "0")]
    public double RotateAngle
    {
      get { return m_dAngle; }
      set
      {
        m_dAngle = value;
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="Anchor"/>
    [Description("Location where the anchor point is placed.")]
    public PointDoubleXY Anchor
    {
      get {  return m_pnAnchor;  }
      set
      {
        // The old object is disposed only when a different one is set. Setting the same instance
        // again keeps it alive.
        if (m_pnAnchor != null && m_pnAnchor != value)
          m_pnAnchor.Dispose();
        m_pnAnchor = value; ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="Location"/>
    [Description("Location where the anchor point is placed.")]
    public PointDoubleXY Location
    {
      get { return m_pnLocation; }
      set
      {
        if (m_pnLocation != null && m_pnLocation != value)
          m_pnLocation.Dispose();
        m_pnLocation = value; ExecPropertyChanged(this, this, 0, "");
      }
    }
    /// <summary>
    /// Size
    /// </summary>
    [Description("Size.")]
    public SizeDoubleXY Size
    {
      get { return m_size; }
      set
      {
        if (m_size != null && m_size != value)
          m_size.Dispose();
        m_size = value;
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="LimitInsideGraphMargins"/>
    [Description("If set, limits the element graph margins area.")]
    [DefaultValue(false)]
    public bool LimitInsideGraphMargins
    {
      get { return m_bLimitInsideGraphMargins; }
      set { m_bLimitInsideGraphMargins = value; ExecPropertyChanged(this, this, 0, ""); }
    }

    /// <see cref="Visible"/>
    [Description("Is element visible.")]
    [DefaultValue(true)]
    public bool Visible
    {
      get {  return m_bVisible; }
      set { m_bVisible = value; ExecPropertyChanged(this, this, 0, ""); }
    }

    /// <see cref="Shadow"/>
    [Description("Shadow beneath the object.")]
    public Shadow Shadow
    {
      get { return m_shadow; }
      set
      {
        if (m_shadow != null && m_shadow != value)
          m_shadow.Dispose();
        m_shadow = value;
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="Border"/>
    [Description("Border around the object.")]
    public Border Border
    {
      get { return m_border; }
      set { if (m_border != null && m_border != value)
          m_border.Dispose();
        m_border = value;
                ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="Fill"/>
    [Description("Fill.")]
    public Fill Fill
    {
      get { return m_fill; }
      set
      {
        // A new fill is registered with this node through SetHash. Assigning null here fails on
        // that call.
        if(m_fill != value)
        {
          if (m_fill != null)
            m_fill.Dispose();
          m_fill = value;
          m_fill.ChangeParentChartNode(this);
        }
        ExecPropertyChanged(this, this, 0, "");
      }
    }

    /// <see cref="ChartNode.OnDataChanged"/>
    internal override void ExecPropertyChanged(object sender, object data, uint info, string e)
    {
      base.ExecPropertyChanged(sender, data, info, e);
    }

    /// <summary>
    /// Inform chart background fill to update
    /// </summary>
    /// <returns></returns>
    internal override bool ChangeParentChartNode(IChartNodeInt chart)
    {
      bool bRet = base.ChangeParentChartNode(chart);
      if (m_shadow != null)
        bRet |= m_shadow.ChangeParentChartNode(this);
      if (m_fill != null)
        bRet |= m_fill.ChangeParentChartNode(this);
      if (m_border != null)
        bRet |= m_border.ChangeParentChartNode(this);
      if (m_pnLocation != null)
        bRet |= m_pnLocation.ChangeParentChartNode(this);
      if (m_size != null)
        bRet |= m_size.ChangeParentChartNode(this);
      if (m_pnAnchor != null)
        bRet |= m_pnAnchor.ChangeParentChartNode(this);
      return bRet;
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// Free allocated/cached drawing data
    ///////////////////////////////////////////////////////////////////////////////
    void IDDContainer.FreeDrawData()
    {
      if (m_fill != null)
      {
        // Only the cached draw data is released. The fill itself stays, so the element can be
        // drawn again.
        m_fill.DisposeBrushes();
        if (m_fill.m_bitmapFill != null)
          m_fill.m_bitmapFill.ReleaseImage();
      }
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// Return object as string (user is allowed to override this method)
    ///////////////////////////////////////////////////////////////////////////////
    public override string ToString()
    {
      return "";
    }
  }
}
