/*
 * Places a marker on a chart at an X value, or at a pixel offset when the marker is not bound to
 * an X axis, and lets the user drag it with the mouse. Each setting is kept twice: in an m_ field
 * that the drawing and interaction code read, and in a dependency property. Constructors write the
 * field first and then push it to the property with SetCurrentValue. The change callbacks copy
 * property values back into the fields and invalidate the chart. An X axis index stored before the
 * marker has a chart is turned into an axis object later, in SetSubNodeOwners.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
   /// <summary>
   /// Chart event marker class.
   /// </summary>
   [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
   [Serializable()]
   [Description("Chart event marker class.")]
   public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
   {
      /// <summary>
      /// Index of the assigned X axis in the view's list, or -1 for none. It is kept even while no
      /// chart is attached, so that SetSubNodeOwners can resolve it later.
      /// </summary>
      internal int m_iAssignXAxisIndex;
      internal double m_dXValue;
      /// <summary>
      /// These field defaults match the dependency property defaults registered below (true, true,
      /// GraphCenter, and 0 for the index and the X value). A marker built by the parameterless
      /// constructor therefore has fields and properties that agree without any SetCurrentValue
      /// call.
      /// </summary>
      internal bool m_bBindToXAxis = true;
      internal bool m_bClipInsideXRange = true;
      internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;

      /// <exclude />
      public ChartEventMarker(Views.ViewXY.ViewXY ownerView, PointShapeStyle symbol, ChartEventMarkerVerticalPosition verticalPos,
         bool bindToXAxis, Axes.AxisX axisX, double xValue, Titles.EventMarkerTitle label, PointInt offset) : base(ownerView)
      {
         initialize();
         m_dXValue = xValue;
         anekw(label);
         m_bBindToXAxis = bindToXAxis;
         if(axisX != null)
         {
            // IndexOf returns -1 when the axis is not in the view's list, and a null list also
            // gives -1. A passed axis that is not in the list is still stored in m_axisX while the
            // index reads -1.
            int indexOfX = ownerView.m_listXAxes == null ? -1 : ownerView.m_listXAxes.IndexOf(axisX);
            m_iAssignXAxisIndex = indexOfX;
         }
         else
         {
            m_iAssignXAxisIndex = -1;
         }
         m_axisX = axisX;
         // In this constructor, clipping to the X range follows the binding flag, so an unbound
         // marker placed by pixel offset is not clipped to the axis range.
         m_bClipInsideXRange = bindToXAxis;
         anekx(symbol);
         m_enumVertPosition = verticalPos;
         m_offset.m_iX = offset.X; m_offset.m_iY = offset.Y;

         // The fields are set before these SetCurrentValue calls. Each change callback with an
         // equality guard then finds its field already holding the new value and returns without
         // invalidating the chart or raising PositionChanged. WPF also skips the callback entirely
         // when the value equals the registered default.
         SetCurrentValue(XValueProperty, m_dXValue);
         SetCurrentValue(LabelProperty, m_label);
         SetCurrentValue(BindToXAxisProperty, m_bBindToXAxis);
         SetCurrentValue(AssignXAxisIndexProperty, m_iAssignXAxisIndex);
         SetCurrentValue(ClipInsideXRangeProperty, m_bClipInsideXRange);
         SetCurrentValue(SymbolProperty, m_symbol);
         SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);
         // The offset object has its own X and Y dependency properties, and they are synced the
         // same way: field first, then property.
         m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
         m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
      }
      /// <exclude />
      public ChartEventMarker()
      {
         initialize();
      }
      /// <summary>
      /// Both constructors call this. It makes the marker visible and mirrors that into
      /// VisibleProperty.
      /// </summary>
      void initialize()
      {
         m_bVisible = true;
         SetCurrentValue(VisibleProperty, m_bVisible);
      }
      #region Private methods

      /// <summary>
      /// Create legend item image and explanation text.
      /// </summary>
      protected override void CreateSymbol()
      {
         // The base call runs first. Any existing symbol is then disposed and replaced by a new
         // PointShapeStyle built with this marker as its argument: a 10 by 10 rectangle in red,
         // black and yellow with a rightward gradient.
         base.CreateSymbol();
         if(m_symbol != null) m_symbol.Dispose();
         m_symbol = new PointShapeStyle(this);
         // Each helper call sets the UI colour field and, through the ref arguments, updates the
         // matching RD field, so both stay in step.
         ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
         ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
         ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);
         m_symbol.m_enumLinearGradientDirection = Direction.Right;
         m_symbol.m_enumShape = Shape.Rectangle;
         m_symbol.m_dHeight = 10.0;
         m_symbol.m_dWidth = 10.0;

         // The style's fields are written first; then its dependency properties are synced from
         // them, in the same order the constructor uses.
         m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
         m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
         m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
         m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
         m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
         m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
         m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);

         // m_symbol already holds this instance, so OnSymbolChanged returns at its reference check
         // instead of calling anekx again.
         SetCurrentValue(SymbolProperty, m_symbol);
      }

      /// <summary>
      /// Creates the cached MarkerSymbolData on first read and refreshes it from m_symbol on every
      /// read. With no symbol, it returns the last cached contents, or a fresh empty object.
      /// </summary>
      internal override global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData SymbolData
      {
         get
         {
            if(m_symbolData == null)
            {
               m_symbolData = new global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData();
            }
            if(m_symbol != null)
            {
               ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(m_symbol, ref m_symbolData);
            }
            return m_symbolData;
         }
      }

      /// <summary>
      /// Falls back to Rectangle, the same shape CreateSymbol sets, when no symbol exists.
      /// </summary>
      internal override Shape angox()
      {
         if(m_symbol != null)
            return m_symbol.m_enumShape;
         return Shape.Rectangle;
      }

      /// <summary>
      /// The texture ID is stored on the symbol itself. With no symbol, a set is dropped and a get
      /// returns -1.
      /// </summary>
      internal override int SymbolTextureID
      {
         set
         {
            if(m_symbol != null)
               m_symbol.m_iBitmapResourceIndex = value;
         }
         get
         {
            if(m_symbol != null)
               return m_symbol.m_iBitmapResourceIndex;
            return -1;
         }
      }
      #endregion

      #region Overrides - Mouse events & drag

      /// <exclude />
      protected override void SetItemDragStartPosition()
      {
         m_iDragStartItemPositionX = m_iMouseDownX;
         m_iDragStartItemPositionY = m_iMouseDownY;
         Axes.AxisX axisX = m_axisX;
         Views.ViewXY.ViewXY viewXY = base.m_chart.m_viewXY;
         if(axisX == null && viewXY.m_listXAxes != null)
         {
            Axes.AxisX axis = viewXY.m_listXAxes[0];
         }
         // Stores the distance from the mouse-down point to the symbol centre, so a drag can keep
         // the grab point under the cursor. Example: m_iX 100, width 10 and mouse-down at 103 give
         // anbyn = (int)(100 + 5.0) - 103 = 2. The cast truncates, so width 9 gives (int)104.5 -
         // 103 = 1.
         anbyn = (int)(m_iX + m_symbol.Width / 2.0) - m_iDragStartItemPositionX;
         anbyo = (int)(m_iY + m_symbol.Height / 2.0) - m_iDragStartItemPositionY;
      }
      /// <exclude />
      protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
      {
         // Works out the value-space position under the cursor without moving the marker. The
         // result goes only to m_pointMouseMoveValuePosition. Nothing is stored when the chart is
         // invalid or the view has no X or Y axis.
         if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(base.m_chart, false))
         {
            if(base.m_chart.m_viewXY == null) return;
            var axisX = m_axisX;
            var axisY = m_axisY;
            Views.ViewXY.ViewXY viewXY = base.m_chart.m_viewXY;
            // An unassigned axis, or any unbound marker, falls back to the view's first X axis. A
            // missing Y axis likewise falls back to the first Y axis.
            if(axisX == null || !m_bBindToXAxis)
            {
               axisX = viewXY.m_listXAxes == null || viewXY.m_listXAxes.Count <= 0 ? null : viewXY.m_listXAxes[0];
            }
            if(axisY == null)
            {
               axisY = viewXY.m_listYAxes == null || viewXY.m_listYAxes.Count <= 0 ? null : viewXY.m_listYAxes[0];
            }
            if(axisX != null)
            {
               if(axisY != null)
               {
                  double dDummyX;
                  // The cursor x is shifted by anbyn to the symbol centre before axisX.muddw
                  // writes its result into dDummyX. Clipping is requested if either graph clipping
                  // or X range clipping is on.
                  axisX.muddw(x + anbyn, out dDummyX, m_bClipInsideGraph || m_bClipInsideXRange);
                  double dDummyY;
                  // The pixel y is shifted to the symbol centre by anbyo and has the marker's Y
                  // offset removed.
                  double ytemp = (double)(y + anbyo - m_offset.m_iY);
                  // With graph clipping, y is clamped between the top margin and the client height
                  // minus the bottom margin. Example: margins of 20 and 30 in a client 400 pixels
                  // high give [20, 370], so 10 becomes 20 and 380 becomes 370.
                  if(m_bClipInsideGraph)
                  {
                     if(ytemp < base.m_chart.m_viewXY.m_iMarginTop)
                     {
                        ytemp = (double)base.m_chart.m_viewXY.m_iMarginTop;
                     }
                     else if((double)base.m_chart.m_iClientSizeH - base.m_chart.m_viewXY.m_iMarginBottom < ytemp)
                     {
                        ytemp = (double)base.m_chart.m_iClientSizeH - base.m_chart.m_viewXY.m_iMarginBottom;
                     }
                  }
                  axisY.CoordToValue((float)ytemp, out dDummyY, false);
                  m_pointMouseMoveValuePosition = new PointDouble2D(dDummyX, dDummyY);
               }
            }
         }
      }

      internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType chartEventType,
         PositionOverStatus chartInterface, bool bMouseInsideGraph, bool bMouseInsideLegendBox, bool bMouseInsideView3D)
      {
         // Hidden or non-interactive markers never take part in interaction and report no repaint.
         // The old X is saved so a change can be detected after the base call and the drag step.
         if(m_bVisible == false || m_bUserInteraction == false) return false;
         double dValue = m_dXValue;
         bool bRepaint = base.InteractiveDeviceStateChanged(e, chartEventType, chartInterface, bMouseInsideGraph, bMouseInsideLegendBox, bMouseInsideView3D);
         if(m_interactionState == UserInteractiveObject.InteractionState.Drag)
         {
            // An unbound marker is dragged in pixels: its offset becomes the current mouse
            // position and X is left alone. This branch on its own therefore raises no
            // PositionChanged.
            if(!m_bBindToXAxis)
            {
               // Set mouse position
               m_offset.m_iX = m_iMouseX;
               m_offset.m_iY = m_iMouseY;
               m_offset.SetCurrentValue(PointIntXY.XProperty, m_iMouseX);
               m_offset.SetCurrentValue(PointIntXY.YProperty, m_iMouseY);
            }
            else if(m_axisX != null)
            {
               // A bound marker gets its new X from the mouse-down point, the centre correction
               // anbyn and the accumulated move offset, clipped only by the graph flag. The result
               // goes straight into m_dXValue, so OnXValueChanged finds the field already equal
               // and PositionChanged is raised once, below, not twice.
               m_axisX.muddw(m_iMouseDownX + anbyn + m_iMouseMoveOffsetFromDownX, out m_dXValue, m_bClipInsideGraph);
               SetCurrentValue(XValueProperty, m_dXValue);
            }
         }

         // double.Equals treats NaN as equal to NaN, so an X that stays NaN is not reported as a
         // change.
         if(!m_dXValue.Equals(dValue))
         {
            if(m_bVisible == true)
            {
               bRepaint = true;
               m_bRefreshDraw = true;
               // Handlers receive the marker and its new X, and they run synchronously before the
               // drawing data is freed.
               if(PositionChanged != null)
               {
                  PositionChangedChartEventMarkerEventArgs args = new PositionChangedChartEventMarkerEventArgs();
                  args.Marker = this;
                  args.X = m_dXValue;
                  PositionChanged(this, args);
               }
            }
         }
         // The drawing data is freed whenever a refresh is flagged, including when the flag was
         // set by the base call rather than by an X change.
         if(m_bRefreshDraw == true)
         {
            FreeDrawData(false);
         }
         return bRepaint;
      }

      internal override bool SetSubNodeOwners(IChartNodeInt oParent)
      {
         // Once the marker is attached to a chart, this turns a stored AssignXAxisIndex into the
         // axis object, for example when OnAssignXAxisIndexChanged could only store the index.
         // Nothing changes if an axis is already set, the marker is unbound, or the index is -1 or
         // not below the axis count.
         bool bRet = base.SetSubNodeOwners(oParent);
         if(m_axisX == null && m_bBindToXAxis && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(base.m_chart, false) && base.m_chart.m_viewXY != null && base.m_chart.m_viewXY.m_listXAxes != null && m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < base.m_chart.m_viewXY.m_listXAxes.Count)
         {
            m_axisX = base.m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
         }
         return bRet;
      }
      #endregion

      #region Public methods
      /// <exclude />
      public override string ToString()
      {
         return "";
      }
      #endregion

      #region Properties

      /// <summary>
      /// Gets or sets if the marker is bound to X axis by XValue.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets if the marker is bound to X axis by XValue. This is a dependency property.")]
      [DefaultValue(true)]
      public bool BindToXAxis
      {
         get
         {
            // Reads go through the dependency property. Internal code uses m_bBindToXAxis, which
            // OnBindToXAxisChanged keeps equal to it.
            return (bool)GetValue(BindToXAxisProperty);
         }
         set
         {
            SetValue(BindToXAxisProperty, value);
         }
      }
      /// <summary>
      /// Gets or sets if clips inside X axis range.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets if clips inside X axis range. This is a dependency property.")]
      [DefaultValue(true)]
      public bool ClipInsideXRange
      {
         get
         {
            return (bool)GetValue(ClipInsideXRangeProperty);
         }
         set
         {
            SetValue(ClipInsideXRangeProperty, value);
         }
      }
      /// <summary>
      /// Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.")]
      [DefaultValue(0)]
      public int AssignXAxisIndex
      {
         get
         {
            // Setting -1 detaches the marker from any X axis. With a chart attached, any other
            // value outside 0 to the axis count minus 1 makes OnAssignXAxisIndexChanged throw.
            return (int)GetValue(AssignXAxisIndexProperty);
         }
         set
         {
            SetValue(AssignXAxisIndexProperty, value);
         }
      }
      /// <summary>
      /// Gets or sets event marker vertical position.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets event marker vertical position. This is a dependency property.")]
      [DefaultValue(ChartEventMarkerVerticalPosition.GraphCenter)]
      public ChartEventMarkerVerticalPosition VerticalPosition
      {
         get
         {
            return (ChartEventMarkerVerticalPosition)GetValue(VerticalPositionProperty);
         }
         set
         {
            SetValue(VerticalPositionProperty, value);
         }
      }
      /// <summary>
      /// Gets or sets X value of marker.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets X value of marker. This is a dependency property.")]
      [DefaultValue(0.0)]
      public double XValue
      {
         get
         {
            // Setting a different value raises PositionChanged through OnXValueChanged, but only
            // once the marker has a chart.
            return (double)GetValue(XValueProperty);
         }
         set
         {
            SetValue(XValueProperty, value);
         }
      }
      /// <summary>
      /// Gets or sets marker symbol.
      /// This is a dependency property.
      /// </summary>
      [Description("Gets or sets marker symbol. This is a dependency property.")]
      public PointShapeStyle Symbol
      {
         get
         {
            // Assigning the same instance again does nothing, because OnSymbolChanged compares
            // references.
            return (PointShapeStyle)GetValue(SymbolProperty);
         }
         set
         {
            SetValue(SymbolProperty, value);
         }
      }

      #endregion

      #region Dependency properties

      /// <exclude />
      public static readonly DependencyProperty BindToXAxisProperty =
          DependencyProperty.Register("BindToXAxis", typeof(bool), typeof(ChartEventMarker),
          new PropertyMetadata(true, new PropertyChangedCallback(OnBindToXAxisChanged)));
      /// <exclude />
      public static readonly DependencyProperty ClipInsideXRangeProperty =
          DependencyProperty.Register("ClipInsideXRange", typeof(bool), typeof(ChartEventMarker),
          new PropertyMetadata(true, new PropertyChangedCallback(OnClipInsideXRangeChanged)));
      /// <exclude />
      public static readonly DependencyProperty AssignXAxisIndexProperty =
          DependencyProperty.Register("AssignXAxisIndex", typeof(int), typeof(ChartEventMarker),
          new PropertyMetadata(0, new PropertyChangedCallback(OnAssignXAxisIndexChanged)));
      /// <exclude />
      public static readonly DependencyProperty XValueProperty =
         DependencyProperty.Register("XValue", typeof(double), typeof(ChartEventMarker),
          new PropertyMetadata(0.0, new PropertyChangedCallback(OnXValueChanged)));
      /// <exclude />
      public static readonly DependencyProperty VerticalPositionProperty =
         DependencyProperty.Register("VerticalPosition", typeof(ChartEventMarkerVerticalPosition), typeof(ChartEventMarker),
          new PropertyMetadata(ChartEventMarkerVerticalPosition.GraphCenter, new PropertyChangedCallback(OnVerticalPositionChanged)));
      /// <exclude />
      public static readonly DependencyProperty SymbolProperty =
         DependencyProperty.Register("Symbol", typeof(PointShapeStyle), typeof(ChartEventMarker),
          new PropertyMetadata(null, new PropertyChangedCallback(OnSymbolChanged)));

      #endregion

      #region Event handlers
      /// <summary>
      /// The delegate to use for handlers that receive the PositionChanged event.
      /// </summary>
      [Description("The delegate to use for handlers that receive the PositionChanged event.")]
      public delegate void PositionChangedEventHandler(object sender, PositionChangedChartEventMarkerEventArgs e);

      /// <summary>
      /// Event marker X or Y value has been changed.
      /// </summary>
      [Description("Event marker X or Y value has been changed.")]
      public event PositionChangedEventHandler PositionChanged;
      #endregion

      #region Event callbacks
      /// <summary>
      /// Each callback below copies the new property value into its field and invalidates the
      /// chart. The equality check returns early when the field already matches, which keeps the
      /// constructor and CreateSymbol syncs from invalidating the chart.
      /// </summary>
      internal static void OnBindToXAxisChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         bool bNewFlag = (bool)args.NewValue;
         if(attr.m_bBindToXAxis == bNewFlag) return;
         attr.m_bBindToXAxis = bNewFlag;
         attr.InvalidateChart(0u, null);
      }
      internal static void OnClipInsideXRangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         bool bNewFlag = (bool)args.NewValue;
         if(attr.m_bClipInsideXRange == bNewFlag) return;
         attr.m_bClipInsideXRange = bNewFlag;
         attr.InvalidateChart(0u, null);
      }
      /// <summary>
      /// With a chart attached, -1 clears the axis, an index inside the view's X axis list selects
      /// that axis, and anything else throws before the field is updated. Example: with two X axes,
      /// 1 selects the second and 2 throws. The chart is invalidated only when the axis object
      /// changes. Without a chart, only the index is stored, for SetSubNodeOwners to resolve later.
      /// </summary>
      internal static void OnAssignXAxisIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         int i = (int)args.NewValue;
         if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(attr.m_chart, false))
         {
            Axes.AxisX axisOld = attr.m_axisX;
            if(i == -1)
            {
               attr.m_axisX = null;
            }
            else if(i >= 0 && i < (attr.m_chart.m_viewXY.m_listXAxes == null ? 0 : attr.m_chart.m_viewXY.m_listXAxes.Count))
            {
               attr.m_axisX = attr.m_chart.m_viewXY.m_listXAxes[i];
            }
            else
            {
               throw new Exception("Invalid X axis target index.");
            }
            attr.m_iAssignXAxisIndex = i;

            if(attr.m_axisX != axisOld)
            {
               attr.InvalidateChart(0u, null);
            }
         }
         else
         {
            // Store only information
            attr.m_iAssignXAxisIndex = i;
         }
      }
      internal static void OnVerticalPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         ChartEventMarkerVerticalPosition enumNew = (ChartEventMarkerVerticalPosition)args.NewValue;
         if(attr.m_enumVertPosition == enumNew) return;
         attr.m_enumVertPosition = enumNew;
         attr.InvalidateChart(0u, null);
      }
      /// <summary>
      /// The field is updated before the event, so ev_args.X carries the new value. The chart is
      /// invalidated whether or not any handler is attached.
      /// </summary>
      internal static void OnXValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         double dXNew = (double)args.NewValue;
         if(attr.m_dXValue != dXNew)
         {
            attr.m_dXValue = dXNew;
            if(attr.PositionChanged != null && attr.m_chart != null && attr.PositionChanged != null)
            {
               PositionChangedChartEventMarkerEventArgs ev_args = new PositionChangedChartEventMarkerEventArgs();
               ev_args.X = attr.m_dXValue;
               ev_args.Marker = attr;
               attr.PositionChanged(attr, ev_args);
            }
            attr.InvalidateChart(0u, null);
         }
      }
      /// <summary>
      /// The comparison is by reference, so an equal but separate style instance still goes through
      /// anekx and an invalidation.
      /// </summary>
      internal static void OnSymbolChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         ChartEventMarker attr = (ChartEventMarker)obj;
         PointShapeStyle styleNew = (PointShapeStyle)args.NewValue;
         if(attr.m_symbol == styleNew) return;
         attr.anekx(styleNew);
         attr.InvalidateChart(0u, null);
      }
      #endregion

    #region Freezable
    /// <exclude />
    protected override Freezable CreateInstanceCore()
    {
      // A Freezable copy is created through the parameterless constructor, so it starts visible
      // via initialize.
      return new ChartEventMarker();
    }
    #endregion
  }
   /// <exclude />
   public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
   {
      /// <exclude />
      public ChartEventMarker Marker;
      /// <exclude />
      public double X = double.NaN;
   }
   /// <exclude />
   public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
   {
      /// <exclude />
      public SeriesEventMarker Marker;
      /// <exclude />
      public double X = double.NaN;
      /// <exclude />
      public double Y = double.NaN;
      /// <exclude />
      public bool CancelRendering = false;
   }
   /// <summary>
   /// Data for polar position changed
   /// </summary>
   public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs
      where P : PointRound where M : RoundEventMarkerBase
   {
      /// <summary>
      /// Marker has been changed.
      /// </summary>
      public M Marker;
      /// <summary>
      /// Flag to cancel rendering this marker.
      /// </summary>
      public bool CancelRendering = false;
      /// <summary>
      /// Stays null until code inside this assembly sets it, because the NewPosition setter is
      /// internal.
      /// </summary>
      private P _newPosition = null;
      /// <summary>
      /// New position
      /// </summary>
      public virtual P NewPosition
      {
         get
         {
            return _newPosition;
         }
         internal set
         {
            _newPosition = value;
         }
      }
   }
   /// <summary>
   /// Fixes the generic arguments to PointPolar and PolarEventMarker, giving polar handlers a
   /// concrete argument type.
   /// </summary>
   public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>
   {
   }
}
