/*
 * Adds a border and a fill to a title. Each is a dependency property mirrored in a field, m_border
 * or m_fill. The change callbacks skip values the field already holds and pass other values to
 * SetBorder or SetFill, which dispose the replaced object and then either adopt the new one with
 * muegn(this) or rebuild a default when given null; the callbacks then set mtwly and call mtvhe.
 * The constructor builds the fill and then the border, assigning each field before pushing it with
 * SetCurrentValue, so the callback's equality check absorbs that echo. After deserialization the
 * size limit and render-side colours are rebuilt, and a drag start records the title's centre
 * offset.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Policy;

using ElvaRo.RenderingDefinitions;
using ElvaRo.DirectXBase.ResourceManagement;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
  /// <summary>
  /// Bordered, filled title. 
  /// Used for creating titles with borders and fill.
  /// </summary>
  [Serializable, Description("Bordered, filled title. Used for creating titles with borders and fill.")]
  public class BorderedFilledTitle : TitleBase
  {
    #region Dependency properties
    #region Border
    /// <summary>
    /// Gets or sets border around the object. This is a dependency property.
    /// </summary>
    [Description("Gets or sets border around the object. This is a dependency property.")]
    public Border Border
    {
      get { return (Border)GetValue(BorderProperty); }
      set { SetValue(BorderProperty, value); }
    }
    /// <summary>
    /// The new modifier hides an inherited member of the same name; the null default is replaced by
    /// the border that CreateBorder pushes during construction.
    /// </summary>
    public static new readonly DependencyProperty BorderProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43802),
                              typeof(Border),
                              typeof(BorderedFilledTitle),
                              new PropertyMetadata(null, new PropertyChangedCallback(OnBorderChanged)));
    internal static void OnBorderChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      BorderedFilledTitle item = (BorderedFilledTitle)i;
      Border r = (Border)ul_.NewValue;
      // Besides repeated values, this catches the echo from CreateBorder, which assigns m_border
      // before setting the property.
      if (item.m_border == r) return; // Same, ignore this event
      // Trace for a null value: SetBorder disposes the old border and calls CreateBorder, whose
      // SetCurrentValue re-enters this callback with the new border; that nested call returns at
      // the check above, and this outer call then marks and invalidates once.
      item.SetBorder(r);
      item.mtwly = true; // Visual changed .. this ought to be last before or with invalidate call ..
      item.mtvhe();
    }
    #endregion
    #region Fill
    /// <summary>
    /// Gets or sets fill. This is a dependency property.
    /// </summary>
    [Description("Gets or sets fill. This is a dependency property.")]
    public Fill Fill
    {
      get { return (Fill)GetValue(FillProperty); }
      set { SetValue(FillProperty, value); }
    }
    /// <summary>
    /// Also hides an inherited member; the null default is replaced during construction by the fill
    /// from CreateFill.
    /// </summary>
    public static new readonly DependencyProperty FillProperty =
                              DependencyProperty.Register(
                              Ex87_2.oknrkg(43885),
                              typeof(Fill),
                              typeof(BorderedFilledTitle),
                              new PropertyMetadata(null, new PropertyChangedCallback(OnFillChanged)));
    internal static void OnFillChanged(DependencyObject i, DependencyPropertyChangedEventArgs ul_)
    {
      BorderedFilledTitle item = (BorderedFilledTitle)i;
      Fill r = (Fill)ul_.NewValue;
      // Same echo guard as for the border, here against the SetCurrentValue in CreateFill.
      if (item.m_fill == r) return; // Same, ignore this event
      item.SetFill(r);
      item.mtwly = true; // Visual changed .. this ought to be last before or with invalidate call ..
      item.mtvhe();
    }
    #endregion
    /// <summary>
    /// Clone this object.
    /// </summary>
    /// <returns>Clone of this object.</returns>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning creates the copy through this method, so each subclass overrides it to
      // return its own type.
      return new BorderedFilledTitle();
    }
    /// <summary>
    /// OnDeserialized() is called after object has been deserialized.
    /// </summary>
    /// <param name="context">Streaming context.</param>
    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      // Field initializers do not run during serializer deserialization, so the non-serialized
      // size limit is restored to NaN by NaN here.
      m_sizeLimit = new SizeD(double.NaN, double.NaN);
      // The render-side colour fields mtubx, mtuby, mtsnw and mtuot are recomputed from the
      // serialized UI colours through mttis().
      m_border.mtubx = m_border.m_color1UI.mttis();
      m_border.mtuby = m_border.m_color2UI.mttis();
      m_fill.mtsnw = m_fill.m_colorUI.mttis();
      m_fill.mtuot = m_fill.m_colorGradientUI.mttis();
    }
    #endregion

    #region Fields
    /// <summary>
    /// Hold the same objects as the Border and Fill properties; the callbacks and the Create
    /// methods keep field and property in step.
    /// </summary>
    internal Border m_border;
    internal Fill m_fill;
    #endregion
    #region Size limit
    /// <summary>
    /// NaN in both dimensions, the same value OnDeserialized restores because the field is not
    /// serialized.
    /// </summary>
    [NonSerialized]
    internal SizeD m_sizeLimit = new SizeD(double.NaN, double.NaN);
    #endregion
    #region Drag state
    #region Drag offsets
    /// <summary>
    /// Filled in SetItemDragStartPosition; not serialized.
    /// </summary>
    [NonSerialized]
    internal int m_iDragCenterOffsetX;
    [NonSerialized]
    internal int m_iDragCenterOffsetY;
    #endregion
    #endregion

    #region Implementation
    #region Construction
    #region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public BorderedFilledTitle() : this(null) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    public BorderedFilledTitle(IChartNode owner) : this(owner, TitleBaseItemType.BorderedFilledTitle) { }
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="owner">Owner node for this node.</param>
    /// <param name="itemType">Item type.</param>
    internal BorderedFilledTitle(IChartNode owner, TitleBaseItemType itemType) : base(owner, itemType)
    {
      // Runs after the base constructor; CreateFill and CreateBorder are virtual, so a subclass
      // override runs here, before that subclass's constructor body.
      CreateDefaults();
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
      // Child objects are disposed only on the disposing path, but the references are cleared on
      // both paths before the base class does its own clean-up.
      if (disposing)
      {
        if (m_fill != null) m_fill.Dispose();
        if (m_border != null) m_border.Dispose();
      }
      m_border = null;
      m_fill = null;
      base.Dispose(disposing);
    }
    #endregion
    #region Defaults
    private void CreateDefaults()
    {
      CreateFill();
      CreateBorder();
    }
    #region Default fill
    /// <summary>
    /// Create default fill.
    /// </summary>
    protected virtual void CreateFill()
    {
      if (m_fill != null) m_fill.Dispose();
      m_fill = new Fill(this);
      // Stores white at alpha 120 as the fill colour and grey at alpha 120 as the gradient colour,
      // each into both the render-side field and the UI field through mtufq.
      ChartTools.mtufq(ref m_fill.mtsnw, ColorRD.FromArgb(120, ColorRD.White), ref m_fill.m_colorUI);
      ChartTools.mtufq(ref m_fill.mtuot, ColorRD.FromArgb(120, ColorRD.Gray), ref m_fill.m_colorGradientUI);
      m_fill.m_dGradientDirection = 270;
      m_fill.m_enumStyle = RectFillStyle.None;
      // Mirrors the field values into the fill's dependency properties with SetCurrentValue, which
      // changes the value without replacing bindings or local values.
      m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.mtsnw.mttmc());
      m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.mtuot.mttmc());
      m_fill.SetCurrentValue(Fill.GradientDirectionProperty, m_fill.m_dGradientDirection);
      m_fill.SetCurrentValue(Fill.StyleProperty, m_fill.m_enumStyle);
      SetCurrentValue(BorderedFilledTitle.FillProperty, m_fill);
    }
    #region Default border
    /// <summary>
    /// Create default border.
    /// </summary>
    protected virtual void CreateBorder()
    {
      if (m_border != null) m_border.Dispose();
      m_border = new Border(this);
      // Defaults are style None, width 3, and silver and black at alpha 180 for the two colours.
      m_border.m_style = BorderType.None;
      m_border.m_dWidth = 3;
      ChartTools.mtufq(ref m_border.mtubx, ColorRD.FromArgb(180, ColorRD.Silver), ref m_border.m_color1UI);
      ChartTools.mtufq(ref m_border.mtuby, ColorRD.FromArgb(180, ColorRD.Black), ref m_border.m_color2UI);
      m_border.SetCurrentValue(Border.StyleProperty, m_border.m_style);
      m_border.SetCurrentValue(Border.WidthProperty, m_border.m_dWidth);
      m_border.SetCurrentValue(Border.Color1Property, m_border.mtubx.mttmc());
      m_border.SetCurrentValue(Border.Color2Property, m_border.mtuby.mttmc());
      SetCurrentValue(BorderedFilledTitle.BorderProperty, m_border);
    }
    private void SetBorder(Border value)
    {
      // The old border is disposed only when a different object replaces it; a null value still
      // disposes it before CreateBorder builds a new one.
      if (m_border != null && m_border != value) m_border.Dispose();
      m_border = value;
      // A non-null border is re-attached to this title through muegn(this).
      if (m_border != null) m_border.muegn(this); else CreateBorder();
    }
    #endregion
    #endregion
    #region Fill assignment
    private void SetFill(Fill value)
    {
      // Unlike SetBorder, a same-object assignment returns before anything is disposed or
      // re-attached.
      if (m_fill == value) return;
      if (m_fill != null) m_fill.Dispose();
      m_fill = value;
      if (m_fill != null) m_fill.muegn(this); else CreateFill();
    }
    #endregion
    #endregion
    #region Drawing
    internal override void FreeDrawData()
    {
      // The fill's mtuov() runs before the base releases its own draw data; a null fill is
      // skipped.
      if (m_fill != null) m_fill.mtuov();
      base.FreeDrawData();
    }
    #region Dragging
    /// <summary>
    /// Store the start position when the object is dragged.
    /// </summary>
    protected override void SetItemDragStartPosition()
    {
      base.SetItemDragStartPosition();
      // Copies mtwmb and mtwmc into mtwmd and mtwme as the drag start.
      mtwmd = mtwmb;
      mtwme = mtwmc;
      // Offset from mtwmb/mtwmc to the centre of mtznt, truncated to int; for example X 100 and
      // Width 50 give centre 125, and with mtwmb 110 the X offset is 15.
      m_iDragCenterOffsetX = (int)(mtznt.X + mtznt.Width / 2f) - mtwmb;
      m_iDragCenterOffsetY = (int)(mtznt.Y + mtznt.Height / 2f) - mtwmc;
    }
    #endregion
    #endregion
    #region Owner
    internal override bool muegn(IChartNodeInt xe)
    {
      // The base result is ORed with the children's results, so true from any of them yields true.
      bool r = base.muegn(xe);
      if (m_border == null)
      { // This shouldn't happen.
        // With no border both defaults are rebuilt and true is returned; otherwise the border is
        // re-attached, and the fill only when it is not null.
        CreateDefaults();
        r = true;
      } else
      {
        r |= m_border.muegn(this);
        if (m_fill!=null) r |= m_fill.muegn(this);
      }
      return r;
    }
    #endregion
    #endregion
    #endregion
  }
}
