/*
 * Holds the zoom and pan settings of the XY view, a resizable Y-axis segment, and the event types
 * and legend box of the round view. ZoomPanOptions owns two sub-nodes, AutoYFit and
 * AspectRatioOptions: it creates them in its constructor, recreates them when they go missing
 * while being reparented, and disposes them with itself. Changing the rectangle zoom mode checks
 * it against the aspect-ratio setting and reports an informational chart message when a
 * one-direction mode is chosen while an aspect ratio is active. LegendBoxRound turns pointer moves
 * over a series title into its SeriesTitleMouseMoveOverOn and SeriesTitleMouseMoveOverOff events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using global::System.Linq;
using System.Runtime.Serialization;
using global::System.Runtime.CompilerServices;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
/// <summary>XY graph view. Allows super-fast data visualization in XY graph.</summary>
public partial class ViewXY : View2D
{
 /// <summary>The delegate to use for handlers that receive the BeforeZooming event.</summary>
 [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
 
 
 public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);
 /// <summary>The delegate to use for handlers that receive the Zoomed event.</summary>
 [Description("The delegate to use for handlers that receive the Zoomed event.")]
 
 
 public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);
 /// <summary>The delegate to use for handlers that receive the BeforePanning event.</summary>
 [Description("The delegate to use for handlers that receive the BeforePanning event.")]
 
 
 public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);
 /// <summary>The delegate to use for handlers that receive the Panned event.</summary>
 [Description("The delegate to use for handlers that receive the Panned event.")]
 
 
 public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);
 /// <summary>The delegate to use for handlers that receive the YAxisGapChanged event.</summary>
 [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
 
 
 public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);
 internal enum VisualObjectType
 {
  Tab0, Tab1, Tab2
 }
}
 /// <summary>Y-axis segment.</summary>
 [Serializable]
 [TypeConverter(typeof(ExpandableObjectConverter))]
 [Description("Y-axis segment.")]
 public class YAxisSegment : ChartNode
 {
  [NonSerialized]
  internal
  int natmz;
  [NonSerialized]
  internal
  int natsb;
  /// <summary>
  /// Relative height of the segment, 1.0 by default; the Height setter stores any value without
  /// range checks.
  /// </summary>
  internal double m_dHeight = 1.0;
  public YAxisSegment() {InitSegment();}
  public YAxisSegment(IChartNode owner) : base(owner) {InitSegment();}
  private void InitSegment()
  {
  }
  /// <summary>
  /// Acts only after disposal has completed and only when the parent is an AxisLayout; it then
  /// removes the given node from that layout's segment list, so the layout no longer holds a
  /// disposed segment. The cast throws InvalidCastException if the node is not a YAxisSegment.
  /// </summary>
  internal override void ImplDispose(ChartNode node)
  {
   AxisLayout layout;
   layout = m_Parent as AxisLayout;
   if (m_bDisposeCompleted && layout != null)
   {
    if (layout.m_listYAxisSegments != null)
    {
     layout.m_listYAxisSegments.Remove((YAxisSegment)node);
    }
   }
  }
  /// <summary>Height of this segment.</summary>
  public double Height
  {
   get {return m_dHeight;}
   set
   {
    m_dHeight = value;
    // Reports the change to the chart node tree with code 0 and an empty name.
    ExecPropertyChanged(this, this, 0, "");
   }
  }
 }
 /// <summary>Zoom, pan options for ViewXY.</summary>
 [Serializable]
 [TypeConverter(typeof(ExpandableObjectConverter))]
 [Description("Zoom, pan options for ViewXY.")]
 public class ZoomPanOptions : ZoomPanOptionsBase
 {
  internal AutoYFit m_autoYFit;
  internal AspectRatioOptions m_aspectRatio;
  internal bool m_bAltEnabled = true;
  internal bool m_bShiftEnabled = true;
  internal bool m_bCtrlEnabled = true;
  internal bool m_bIgnoreZerosInLogFit = false;
  internal bool m_bMultiTouchZoomEnabled = true;
  internal bool m_bMultiTouchPanEnabled = true;
  internal MultiTouchZoomDirection m_multiTouchZoomDirection;
  internal double m_dMultiTouchSensitivity = 2.0;
  internal PanDirection m_panDirection = PanDirection.Both;
  internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
  internal bool m_bRectangleZoomUnitsLinkYAxes;
  internal int m_iViewFitYMarginPixels;
  internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
  internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
  internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
  internal bool m_bRectangleZoomLimitInsideGraph;
  /// <summary>Auto Y fit options.</summary>
  [Description("Auto Y fit options.")]
  public AutoYFit AutoYFit
  {
   get {return m_autoYFit;}
   set {SetAutoYFit(value);}
  }
  /// <summary>
  /// Disposes any existing instance before replacing it, then sets the defaults directly on the
  /// fields: disabled, not targeting all Y axes, and a 100 ms update interval.
  /// </summary>
  private void CreateAutoYFit()
  {
   if (m_autoYFit != null)
    m_autoYFit.Dispose();
   m_autoYFit = new AutoYFit(this);
   m_autoYFit.m_bEnabled = false;
   m_autoYFit.m_bTargetAllYAxes = false;
   m_autoYFit.m_uiUpdateIntervalMs = 100;
  }
  /// <summary>
  /// The old instance is disposed only when a different object is assigned, so assigning the
  /// current instance again keeps it alive. A non-null value is reparented to these options; null
  /// is replaced by a fresh default only while m_bReferenceValidOpenForUse is set, and otherwise
  /// the field stays null.
  /// </summary>
  private void SetAutoYFit(AutoYFit value)
  {
   if (m_autoYFit != null && !ReferenceEquals(m_autoYFit, value))
    m_autoYFit.Dispose();
   m_autoYFit = value;
   if (m_autoYFit != null)
    m_autoYFit.ChangeParentChartNode(this);
   else if (m_bReferenceValidOpenForUse)
    CreateAutoYFit();
  }
  /// <summary>Aspect ratio options.</summary>
  [Description("Aspect ratio options.")]
  public AspectRatioOptions AspectRatioOptions
  {
   get {return m_aspectRatio;}
   // Unlike AutoYFit, this setter reports the change after the new options are attached.
   set
   {
    SetAspectRatio(value);
    ExecPropertyChanged(this, this, 0, "");
   }
  }
  private void CreateAspectRatio()
  {
   if (m_aspectRatio != null)
    m_aspectRatio.Dispose();
   m_aspectRatio = new AspectRatioOptions(this);
  }
  /// <summary>
  /// Follows the same rules as SetAutoYFit: dispose only on a different reference, reparent a
  /// non-null value, and recreate the default on null only while m_bReferenceValidOpenForUse is
  /// set.
  /// </summary>
  private void SetAspectRatio(AspectRatioOptions value)
  {
   if (m_aspectRatio != null && !ReferenceEquals(m_aspectRatio, value))
    m_aspectRatio.Dispose();
   m_aspectRatio = value;
   if (m_aspectRatio != null)
    m_aspectRatio.ChangeParentChartNode(this);
   else if (m_bReferenceValidOpenForUse)
    CreateAspectRatio();
  }
  /// <summary>Device wheel zooming.</summary>
  [Description("Device wheel zooming.")]
  public WheelZooming WheelZooming
  {
   get {return m_mouseWheelZooming;}
   set {m_mouseWheelZooming = value;}
  }
  /// <summary>Alt-key enabled.</summary>
  [Description("Alt-key enabled.")]
  public virtual bool AltEnabled
  {
   get {return m_bAltEnabled;}
   set {m_bAltEnabled = value;}
  }
  /// <summary>Shift-key enabled.</summary>
  [Description("Shift-key enabled.")]
  public bool ShiftEnabled
  {
   get {return m_bShiftEnabled;}
   set {m_bShiftEnabled = value;}
  }
  /// <summary>Ctrl-key enabled.</summary>
  [Description("Ctrl-key enabled.")]
  public bool CtrlEnabled
  {
   get {return m_bCtrlEnabled;}
   set {m_bCtrlEnabled = value;}
  }
  public bool IgnoreZerosInLogFit
  {
   get {return m_bIgnoreZerosInLogFit;}
   set {m_bIgnoreZerosInLogFit = value;}
  }
  /// <summary>Enable multi-touch zooming.</summary>
  [Description("Enable multi-touch zooming.")]
  public bool MultiTouchZoomEnabled 
  {
   get {return m_bMultiTouchZoomEnabled;}
   set {m_bMultiTouchZoomEnabled = value;}
  }
  /// <summary>Enable multi-touch panning.</summary>
  [Description("Enable multi-touch panning.")]
  public bool MultiTouchPanEnabled
  {
   get {return m_bMultiTouchPanEnabled;}
   set {m_bMultiTouchPanEnabled = value;}
  }
  /// <summary>Multi-touch zoom direction.</summary>
  [Description("Multi-touch zoom direction.")]
  public MultiTouchZoomDirection MultiTouchZoomDirection
  {
   get {return m_multiTouchZoomDirection;}
   set {m_multiTouchZoomDirection = value;}
  }
  /// <summary>Gets or sets touch sensitivity.</summary>
  [Description("Gets or sets touch sensitivity.")]
  public double MultiTouchSensitivity
  {
   get {return m_dMultiTouchSensitivity;}
   set {m_dMultiTouchSensitivity = value;}
  }
  /// <summary>Link zooming if possible based on Units texts.</summary>
  [Description("Link zooming if possible based on Units texts.")]
  [Category("Chart")]
  public bool RectangleZoomUnitsLinkYAxes 
  {
   get {return m_bRectangleZoomUnitsLinkYAxes;}
   set {m_bRectangleZoomUnitsLinkYAxes = value;}
  }
  /// <summary>Margin in pixels.</summary>
  [Description("Margin in pixels.")]
  public int ViewFitYMarginPixels
  {
   get {return m_iViewFitYMarginPixels;}
   // Out-of-range input is clamped to 0..200 instead of rejected; for example -5 is stored as 0
   // and 250 as 200.
   set
   {
    if (value < 0)
     value = 0;
    if (value > 200)
     value = 200;
    m_iViewFitYMarginPixels = value;
   }
  }
  /// <summary>Zoom mode.</summary>
  [Description("Zoom mode.")]
  public RectangleZoomMode RectangleZoomMode
  {
   get {return m_rectangleZoomMode;}
   // The new mode is always stored; the check that follows can only report a message and never
   // rejects the value.
   set
   {
    m_rectangleZoomMode = value;
    icgfn();
   }
  }
  /// <summary>
  /// True for the three About...ZoomOrigin modes; false for the three direction-only modes and for
  /// any other enum value.
  /// </summary>
  internal bool icgfj()
  {
   switch (m_rectangleZoomMode)
  {
    case RectangleZoomMode.AboutXYZoomOrigin:
    case RectangleZoomMode.AboutXAxisZoomOrigin:
    case RectangleZoomMode.AboutYAxisZoomOrigin:
     return true;
    case RectangleZoomMode.HorizontalAndVertical:
    case RectangleZoomMode.Horizontal:
    case RectangleZoomMode.Vertical:
     return false;
  }
   return false;
  }
  /// <summary>
  /// True only for the plain Horizontal mode; AboutXAxisZoomOrigin returns false even though it
  /// also zooms horizontally.
  /// </summary>
  internal bool icgfk()
  {
   return (RectangleZoomMode == RectangleZoomMode.Horizontal);
  }
  /// <summary>Limit rectangle zoom inside graph.</summary>
  [Description("Limit rectangle zoom inside graph.")]
  [Category("Chart")]
  public bool RectangleZoomLimitInsideGraph 
  {
   get {return m_bRectangleZoomLimitInsideGraph;}
   set {m_bRectangleZoomLimitInsideGraph = value;}
  }
  /// <summary>
  /// Strips the about-origin part of the mode and keeps its direction: AboutXYZoomOrigin gives
  /// HorizontalAndVertical, AboutXAxisZoomOrigin gives Horizontal, AboutYAxisZoomOrigin gives
  /// Vertical. Unknown values fall back to HorizontalAndVertical.
  /// </summary>
  private RectangleZoomMode GetBaseRectangleZoomMode()
  {
   switch (m_rectangleZoomMode)
   {
    case RectangleZoomMode.HorizontalAndVertical: return RectangleZoomMode.HorizontalAndVertical;
    case RectangleZoomMode.Horizontal: return RectangleZoomMode.Horizontal;
    case RectangleZoomMode.Vertical: return RectangleZoomMode.Vertical;
    case RectangleZoomMode.AboutXYZoomOrigin: return RectangleZoomMode.HorizontalAndVertical;
    case RectangleZoomMode.AboutXAxisZoomOrigin: return RectangleZoomMode.Horizontal;
    case RectangleZoomMode.AboutYAxisZoomOrigin: return RectangleZoomMode.Vertical;
   }
   return RectangleZoomMode.HorizontalAndVertical;
  }
  /// <summary>
  /// Does the reverse of GetBaseRectangleZoomMode: a direction plus the bAbout flag picks one of
  /// the six modes. For example, (Vertical, true) gives AboutYAxisZoomOrigin and (Vertical, false)
  /// gives Vertical. A mode other than the three base directions leaves the field unchanged, but
  /// the aspect-ratio check still runs.
  /// </summary>
  private void SetRectangleZoomMode(RectangleZoomMode mode, bool bAbout)
  {
   switch (mode)
   {
    case RectangleZoomMode.HorizontalAndVertical:
     if (bAbout) m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
     else m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
     break;
    case RectangleZoomMode.Horizontal:
     if (bAbout) m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
     else m_rectangleZoomMode = RectangleZoomMode.Horizontal;
     break;
    case RectangleZoomMode.Vertical:
     if (bAbout) m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
     else m_rectangleZoomMode = RectangleZoomMode.Vertical;
     break;
   }
   icgfn();
  }
  // ZoomPanOptions.IsZoomingAroundOrigin under the caller's name (ViewXY.TouchZoomAndAspect CalculateAspectRatio):
  // true only for the three About...ZoomOrigin modes.
  internal bool UseFixedOrigin()
  {
   switch (m_rectangleZoomMode)
   {
    case RectangleZoomMode.AboutXYZoomOrigin:
    case RectangleZoomMode.AboutXAxisZoomOrigin:
    case RectangleZoomMode.AboutYAxisZoomOrigin:
     return true;
    default:
     return false;
   }
  }
  /// <summary>
  /// Runs only when aspect-ratio options exist and are not Off. A Horizontal or Vertical mode then
  /// produces an Information-level InvalidPropertySetting message, because zooming in one direction
  /// alone cannot keep the ratio. The message is skipped when the node has no chart.
  /// </summary>
  internal void icgfn()
  {
   if (m_aspectRatio != null && m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
   {
    switch (m_rectangleZoomMode)
    {
     case RectangleZoomMode.HorizontalAndVertical:
     case RectangleZoomMode.AboutXYZoomOrigin:
     case RectangleZoomMode.AboutXAxisZoomOrigin:
     case RectangleZoomMode.AboutYAxisZoomOrigin:
      break;
     case RectangleZoomMode.Horizontal:
     case RectangleZoomMode.Vertical:
      if (m_Chart != null)
       m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Rectangle zoom in only one direction doesn't change the aspect ratio.", null, false, null);
      break;
    }
   }
  }
  /// <summary>Pan direction.</summary>
  [Description("Pan direction.")]
  public PanDirection PanDirection
  {
   get {return m_panDirection;}
   set {m_panDirection = value;}
  }
  /// <summary>Right-to-left zoom action.</summary>
  [Description("Right-to-left zoom action.")]
  public RightToLeftZoomActionXY RightToLeftZoomAction
  {
   get {return m_rightToLeftZoomAction;}
   set {m_rightToLeftZoomAction = value;}
  }
  /// <summary>User interactive device wheel action on axis.</summary>
  [Description("User interactive device wheel action on axis.")]
  public AxisWheelAction AxisWheelAction
  {
   get {return m_mouseWheelAction;}
   set {m_mouseWheelAction = value;}
  }
  /// <summary>
  /// A null owner gives unattached options; the sub-nodes are still created and point to this
  /// instance.
  /// </summary>
  public ZoomPanOptions() : this(null)
  {
  }
  /// <summary>Constructor.</summary>
  [Description("Constructor.")]
  public ZoomPanOptions(ViewXY owner) : base(owner)
  {
   InitSubNodes();
  }
  private void InitSubNodes()
  {
   // The aspect-ratio options are created before AutoYFit. Each create call disposes any earlier
   // instance, so calling this again does not leak sub-nodes.
   CreateAspectRatio();
   CreateAutoYFit();
  }
  /// <summary>Set subnode owners.</summary>
  [Description("Set subnode owners.")]
  internal override bool ChangeParentChartNode(IChartNodeInt owner)
  {
   // The result is the base result ORed with each sub-node's reparent result. A missing sub-node
   // is created anew and forces true, so after this call both sub-nodes exist whatever the
   // m_bReferenceValidOpenForUse flag is.
   bool returnValue = base.ChangeParentChartNode(owner);
   if (m_autoYFit != null)
    returnValue |= m_autoYFit.ChangeParentChartNode(this);
   else
   {
    CreateAutoYFit();
    returnValue = true;
   }
   if (m_aspectRatio != null)
    returnValue |= m_aspectRatio.ChangeParentChartNode(this);
   else
   {
    CreateAspectRatio();
    returnValue = true;
   }
   return returnValue;
  }
  /// <summary>Dispose.</summary>
  protected override void Dispose(bool disposing)
  {
   // Sub-nodes are disposed only on an explicit dispose. Both references are cleared in every
   // case, before the base class finishes.
   if (disposing)
   {
    if (m_autoYFit != null)
     m_autoYFit.Dispose();
    if (m_aspectRatio != null)
     m_aspectRatio.Dispose();
   }
   m_autoYFit = null;
   m_aspectRatio = null;
   base.Dispose(disposing);
  }
 }
}
namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
 public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
 {
  public HighlightingItemBase Series;
 }
 /// <summary>
 /// Base for cancelable before-change events. The internal constructor means only this assembly can
 /// create instances; handlers read OldValue and NewValue and can set Cancel.
 /// </summary>
 public class BeforePropChangeEventArgs<T> : ChartEventArgs
 {
  /// <summary>Indicates that the handling code can cancel the rendering. </summary>
  public bool Cancel;
  public T OldValue;
  public T NewValue;
  internal BeforePropChangeEventArgs()
  {
  }
 }
 /// <summary>
 /// Carries the old and new pan positions as PointUnitCircle values.
 /// </summary>
 public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
 {
 }
 /// <summary>
 /// Carries the old and new zoom values as floats.
 /// </summary>
 public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
 {
 }
 /// <summary>
 /// Base for after-change events; handlers cannot undo the change, but they can set
 /// CancelRendering.
 /// </summary>
 public class AfterPropChangeEventArgs<T> : ChartEventArgs
 {
  /// <summary>Indicates that the handling code should cancel rendering. </summary>
  public bool CancelRendering;
  public T OldValue;
  public T NewValue;
  internal AfterPropChangeEventArgs()
  {
  }
 }
 public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<float>
 {
 }
 public class PannedRoundEventArgs : AfterPropChangeEventArgs<PointUnitCircle>
 {
 }
 /// <summary>LegendBox shows the series names and line/point styles in a box.</summary>
 [Serializable]
 [TypeConverter(typeof(ExpandableObjectConverter))]
 [Description("LegendBox shows the series names and line/point styles in a box.")]
 
 public class LegendBoxRound : LegendBoxBase
 {
  // Hooks that the subclasses override; the base does nothing.
  internal virtual bool IsTitleApplicableToViewType() { return false; }

  /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.</summary>
  [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
  
  
  public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
  /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.</summary>
  [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
  
  
  public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
  /// <summary>
  /// Categorization mode of the round legend; read by code outside this class.
  /// </summary>
  internal PolarLegendBoxCategorization m_enumCategorization;
  /// <summary>
  /// Category color; natnl is kept in step with it, both at construction and after deserialization.
  /// </summary>
  internal Color m_colorCategoryUI;
  /// <summary>Series value label font.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Series value label font.")]
  public Font ValueLabelFont
  {
   get {return m_fontValueTextRef;}
  }
  /// <summary>Series value label color.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Series value label color.")]
  public Color ValueLabelColor
  {
   get {return m_colorSeriesValueUI;}
  }
  /// <summary>Units text font.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Units text font.")]
  public Font UnitsFont
  {
   get {return m_fontUnitsTextRef;}
  }
  /// <summary>Units text color.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Units text color.")]
  public Color UnitsColor
  {
   get {return m_colorUnitsUI;}
  }
  /// <summary>
  /// Rebuilds natnl from the restored category color after deserialization, so the two do not drift
  /// apart.
  /// </summary>
  [OnDeserialized]
  private void OnDeserialized(StreamingContext sc)
  {
   natnl = ChartExtensions.ColorToRD(m_colorCategoryUI);
  }
  public LegendBoxRound() : this(null) {}
  public LegendBoxRound(IChartNode owner) : base(owner) 
  {
   InitLegendBox();
  }
  private void InitLegendBox()
  {
   // Sets the category color to its default and updates natnl in the same call through the ref
   // parameters.
   ChartTools.AssignColorUI(ref m_colorCategoryUI, DefaultColors.LegendBoxCategory, ref natnl);
  }
  protected override void Dispose(bool disposing)
  {
   base.Dispose(disposing);
  }
  /// <summary>
  /// bMove selects the event: true raises SeriesTitleMouseMoveOverOn, false raises
  /// SeriesTitleMouseMoveOverOff. The object becomes the Series of the arguments only if it is a
  /// HighlightingItemBase and is null otherwise; nothing is raised when no handler is attached, and
  /// each raise gets new arguments.
  /// </summary>
  internal override void xycij(bool bMove, UserInteractiveObject mcc)
  {
   var series = mcc as HighlightingItemBase;
   if (bMove)
   {
    if (SeriesTitleMouseMoveOverOn != null)
    {
     var m_eventArgs = new SeriesTitleDeviceMovedEventArgs();
     m_eventArgs.Series = series;
     SeriesTitleMouseMoveOverOn(this, m_eventArgs);
    }
   }
   else
   {
    if (SeriesTitleMouseMoveOverOff != null)
    {
     var m_eventArgs = new SeriesTitleDeviceMovedEventArgs();
     m_eventArgs.Series = series;
     SeriesTitleMouseMoveOverOff(this, m_eventArgs);
    }
   }
  } 
  /// <summary>
  /// Returns the empty string for every instance, whatever its state.
  /// </summary>
  public override string ToString()
  {
   return "";
  }
  /// <summary>Position of the legend box in relation to rest of the chart.</summary>
  [Description("Position of the legend box in relation to rest of the chart.")]
  public LegendBoxPosition Position
  {
   get {return m_position;}
   // If the current position is Manual, the dragged-by-user flag is cleared before the new value
   // is stored, even when the new value is Manual again. The change is then reported with code 16.
   set
   {
    if (m_position == LegendBoxPosition.Manual)
     m_bDraggedByUser = false;
    m_position = value;
    ExecPropertyChanged(this, this, 16, "");
   }
  }
  /// <summary>
  /// Adds nothing to the base handling of a position change.
  /// </summary>
  internal override void wugeu(LegendBoxPosition oldPosition)
  {
   base.wugeu(oldPosition);
  }
  /// <summary>Occurs when the mouse pointer moves in over the series title.</summary>
  [Category("Chart")]
  [Description("Occurs when the mouse pointer moves in over the series title.")]
  [field: NonSerialized]
  public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
  /// <summary>Occurs when the mouse pointer moves out over the series title.</summary>
  [Category("Chart")]
  [Description("Occurs when the mouse pointer moves out over the series title.")]
  [field: NonSerialized]
  public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
 }
}
