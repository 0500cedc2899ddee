/*
 * Places a marker on an XY series by data values and works out where it is drawn and how it moves
 * when dragged. It can snap X to the nearest data point and can make Y follow the series. The
 * dependency property callbacks copy changed values into internal fields and invalidate the chart.
 * The render routine aneln reads those fields and turns them into pixel coordinates. While the
 * marker is dragged, InteractiveDeviceStateChanged and SetItemDragPosition turn pointer pixels
 * into axis values in m_pointMouseMoveValuePosition, and SnapToSeriesPoint settles the final
 * value. The axes come from the owning series and are fetched again on interaction and on each
 * render.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;



namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
  using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
  /// <summary>
  /// Event marker that can be attached to a series.
  /// </summary>
  [Serializable]
  [Description("Event marker that can be attached to a series.")]
  [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
  {
    #region DependencyProperties
    /// <summary>
    /// Defaults to AtYValue. Its callback anekk refuses TrackSeries when the owner is neither
    /// ITrackable nor FreeformPointLineSeries.
    /// </summary>
    public static readonly DependencyProperty VerticalPositionProperty = System.Windows.DependencyProperty.Register(tastd.anfys(35134), typeof(SeriesEventMarkerVerticalPosition), typeof(SeriesEventMarker),
    new System.Windows.PropertyMetadata(SeriesEventMarkerVerticalPosition.AtYValue, anekk));
    
    /// <summary>
    /// Defaults to SnapToPoints. Its callback anelo applies every change and only updates the drag
    /// cursor and the cached field.
    /// </summary>
    public static readonly DependencyProperty HorizontalPositionProperty = System.Windows.DependencyProperty.Register(tastd.anfys(35114), typeof(SeriesEventMarkerHorizontalPosition), typeof(SeriesEventMarker),
    new System.Windows.PropertyMetadata(SeriesEventMarkerHorizontalPosition.SnapToPoints, anelo));

    /// <summary>
    /// Defaults to 0.0. The callback anekl uses double.Equals, which treats NaN as equal to NaN, so
    /// setting NaN twice does not raise PositionChanged a second time.
    /// </summary>
    public static readonly DependencyProperty XValueProperty = System.Windows.DependencyProperty.Register(tastd.anfys(35141), typeof(double), typeof(SeriesEventMarker),
    new System.Windows.PropertyMetadata(0.0, anekl));

    /// <summary>
    /// Defaults to 0.0. The callback anelp follows the same equality rule as XValue, but it does
    /// nothing more when the value is unchanged.
    /// </summary>
    public static readonly DependencyProperty YValueProperty = System.Windows.DependencyProperty.Register(tastd.anfys(35148), typeof(double), typeof(SeriesEventMarker),
    new System.Windows.PropertyMetadata(0.0, anelp));     

    /// <summary>
    /// Defaults to null. CreateSymbol puts a real symbol here through SetCurrentValue, and
    /// SymbolData reads m_symbol without a null check.
    /// </summary>
    public static readonly DependencyProperty SymbolProperty = System.Windows.DependencyProperty.Register(tastd.anfys(35147), typeof(SeriesMarkerPointShapeStyle), typeof(SeriesEventMarker),
    new System.Windows.PropertyMetadata(null, anekm));
    #endregion

    /// <summary>
    /// Holds the last Y pixel solved for a trackable series. It is reused when clipping is on and
    /// XValue lies outside the visible X range, so the marker keeps its last tracked height.
    /// </summary>
    [NonSerialized]
    internal float aneld;

    #region EventsAndDelegates
    /// <summary>
    /// The delegate to use for handlers that receive the PositionChanged event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the PositionChanged event.")]
    public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

    /// <summary>
    /// Raised when a drag changes the X or Y value, and from the XValue and YValue callbacks when a
    /// chart is attached. A handler can set CancelRendering to change how the chart is invalidated.
    /// </summary>
    [Description("Event marker X or Y value has been changed.")]
    public event PositionChangedEventHandler PositionChanged;
    #endregion

    /// <summary>
    /// Mirror of the HorizontalPosition property, kept so that snapping and rendering can avoid
    /// GetValue calls.
    /// </summary>
    internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;
    /// <summary>
    /// Starts as AtYValue to match the property default. InitializeMarker reads it to choose the
    /// drag cursor.
    /// </summary>
    internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;

    /// <summary>
    /// Mirrors of XValue and YValue. The callbacks write them, and SnapToSeriesPoint changes them
    /// and pushes the result back to the properties.
    /// </summary>
    internal double m_dXValue, m_dYValue;
    [NonSerialized]
    internal int m_iDrawCenterCursorX = -1;
    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData m_ddCursorTicks;
    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData anelf;
    [NonSerialized]
    internal bool anelh = true;

    #region Constructor
    /// <summary>
    /// Copies the owner's axes at once so positioning works before the first interaction. With a
    /// null owner the axes stay unset until a drag or render fetches them.
    /// </summary>
    public SeriesEventMarker(SeriesBaseXY owner)
      : base(owner)
    {
      if (owner != null)
      {
        m_axisX = owner.m_axisX;
        m_axisY = owner.m_axisY;
      }
      // Called after the axes are assigned, so the drag cursor follows the default vertical
      // position: AtYValue gives SizeAll.
      InitializeMarker();
      return;
    }
    
    /// <summary>
    /// Used by CreateInstanceCore when the Freezable is cloned. This marker has no owner and no
    /// axes until they are fetched later.
    /// </summary>
    public SeriesEventMarker()
    {
      InitializeMarker();
      return;
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Releases the marker's own draw data only on an explicit dispose, then lets the base class
    /// release its resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        global::ElvaRo.RenderingEngine.DrawData.Dispose(m_ddCursorTicks);
        global::ElvaRo.RenderingEngine.DrawData.Dispose(anelf);
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Constructor()
    /// <summary>
    /// Sets verticalPos before InitializeMarker so the cursor matches it; for example, TrackSeries
    /// gives SizeWE. The values are written to the fields first and only then published to the
    /// properties.
    /// </summary>
    public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPos, double xValue, double yValue, ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle label)
      : base(owner)
    {
      if (owner != null)
      {
        m_axisX = owner.m_axisX;
        m_axisY = owner.m_axisY;
      }
      m_enumVertPosition = verticalPos;
      InitializeMarker();

      m_dXValue = xValue;
      m_dYValue = yValue;

      // Disposes the previous label only when a different instance replaces it, so passing the
      // same label does not dispose it.
      if (m_label != null && m_label != label)
      {
        m_label.Dispose();
      }
      m_label = label;
      if (m_label != null)
      {
        // Re-parents the new label's sub-objects to this marker.
        m_label.SetSubNodeOwners(this);
      }

      if (m_symbol != null && m_symbol != symbol)
      {
        // Disposes the symbol that CreateSymbol may have made, unless the caller passed that same
        // instance.
        m_symbol.Dispose();
      }
      m_symbol = symbol;
      if (m_symbol != null)
      {
        m_symbol.SetSubNodeOwners(this);
      }
      // The fields already hold these values, so every property callback sees no change and
      // returns early. No PositionChanged event is raised during construction.
      base.SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);
      base.SetCurrentValue(XValueProperty, m_dXValue);
      base.SetCurrentValue(YValueProperty, m_dYValue);     
      base.SetCurrentValue(LabelProperty, m_label);
      base.SetCurrentValue(SymbolProperty, m_symbol);
    }
    #endregion

    /// <summary>
    /// Turns visibility on and picks the drag cursor: SizeAll when Y is free (AtYValue), and SizeWE
    /// when Y is fixed or tracked, so the marker moves only horizontally.
    /// </summary>
    private void InitializeMarker()
    {
      m_bVisible = true;
      if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
      {
        m_cursorDragging = MouseCursors.SizeAll;
      }
      else
      {
        m_cursorDragging = MouseCursors.SizeWE;
      }
      // Keeps the Visible property in step with the field that the rendering code reads.
      base.SetCurrentValue(VisibleProperty, m_bVisible);
    }

    #region DrawStyle
    /// <summary>
    /// Copies every style value from m_symbol into one reused MarkerSymbolData on each get, so the
    /// data always reflects the current symbol. A marker with no symbol cannot be read here.
    /// </summary>
    internal override global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData SymbolData
    {
      get
      {
        if (m_symbolData == null)
        {
          m_symbolData = new global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData();
        }

        m_symbolData.m_bAntialiasing = m_symbol.m_bAntialiasing;
        m_symbolData.m_bitmapImage = m_symbol.m_renderingBitmap;
        m_symbolData.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
        m_symbolData.m_bUseImageSize = m_symbol.m_bUseImageSize;
        m_symbolData.m_color1 = m_symbol.m_color1RD;
        m_symbolData.m_color1UI = m_symbol.m_color1UI;
        m_symbolData.m_color2 = m_symbol.m_color2RD;
        m_symbolData.m_color2UI = m_symbol.m_color2UI;
        m_symbolData.m_color3 = m_symbol.m_color3RD;
        m_symbolData.m_color3UI = m_symbol.m_color3UI;
        m_symbolData.m_colorBitmapImageTint = m_symbol.m_colorBitmapImageTintRD;
        m_symbolData.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
        m_symbolData.m_colorBorder = m_symbol.m_colorBorderRD;
        m_symbolData.m_colorBorderUI = m_symbol.m_colorBorderUI;
        m_symbolData.m_enumGradientFill = m_symbol.m_enumGradientFill;
        m_symbolData.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
        m_symbolData.m_dAngle = m_symbol.m_dAngle;
        m_symbolData.m_dBodyThickness = m_symbol.m_dBodyThickness;
        m_symbolData.m_dBorderWidth = m_symbol.m_dBorderWidth;
        m_symbolData.m_dHeight = m_symbol.m_dHeight;
        m_symbolData.m_dWidth = m_symbol.m_dWidth;
        m_symbolData.m_iBitmapImageWidth = m_symbol.m_iBitmapWidth;
        m_symbolData.m_iBitmapImageHeight = m_symbol.m_iBitmapHeight;
        // The shape goes through angox because the series marker shape list and the rendering
        // Shape list differ.
        m_symbolData.m_enumShape = angox();
        return m_symbolData;
      }
    }
    #endregion

    /// <summary>
    /// Maps each symbol shape to a rendering shape. HollowYAxis draws as HollowBasic,
    /// HollowYAxisActive as HollowBasicActive, and any unlisted value falls back to Rectangle.
    /// </summary>
    internal override Shape angox()
    {
      switch (m_symbol.m_enumShape)
      {
        case SeriesMarkerPointShape.Bitmap:
          return Shape.Bitmap;
        case SeriesMarkerPointShape.Circle:
          return Shape.Circle;
        case SeriesMarkerPointShape.Cross:
          return Shape.Cross;
        case SeriesMarkerPointShape.CrossAim:
          return Shape.CrossAim;
        case SeriesMarkerPointShape.Flag:
          return Shape.Flag;
        case SeriesMarkerPointShape.FlagLightning:
          return Shape.FlagLightning;
        case SeriesMarkerPointShape.HollowActiveSideband:
          return Shape.HollowActiveSideband;
        case SeriesMarkerPointShape.HollowBasic:
          return Shape.HollowBasic;
        case SeriesMarkerPointShape.HollowBasicActive:
          return Shape.HollowBasicActive;
        case SeriesMarkerPointShape.HollowHarmonic:
          return Shape.HollowHarmonic;
        case SeriesMarkerPointShape.HollowSideband:
          return Shape.HollowSideband;
        case SeriesMarkerPointShape.HollowTailed:
          return Shape.HollowTailed;
        case SeriesMarkerPointShape.HollowTailedActive:
          return Shape.HollowTailedActive;
        case SeriesMarkerPointShape.HollowYAxis:
          return Shape.HollowBasic;
        case SeriesMarkerPointShape.HollowYAxisActive:
          return Shape.HollowBasicActive;
        case SeriesMarkerPointShape.Rectangle:
          return Shape.Rectangle;
        case SeriesMarkerPointShape.Triangle:
          return Shape.Triangle;
        default:
          return Shape.Rectangle;
      }
    }

    /// <summary>
    /// True only for Flag and FlagLightning. It is false when there is no symbol.
    /// </summary>
    internal override bool IsSymbolFlag()
    {
      return (m_symbol != null)
        && (m_symbol.m_enumShape == SeriesMarkerPointShape.Flag || m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning);
    }

    /// <summary>
    /// True for the two hollow Y-axis shapes. These get a vertical-line hit test, extra drag setup
    /// and a second Y solve during rendering.
    /// </summary>
    internal bool IsCursoredMarker()
    {
      return (m_symbol != null)
        && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
    }

    /// <summary>
    /// Returns 0 when there is no symbol, so callers get a zero-sized symbol rather than an
    /// exception.
    /// </summary>
    internal override float SymbolWidth()
    {
      if (m_symbol != null)
      {
        return (float)m_symbol.m_dWidth;
      }
      return 0;
    }

    /// <summary>
    /// Returns 0 when there is no symbol, just as SymbolWidth does.
    /// </summary>
    internal override float SymbolHeight()
    {
      if (m_symbol != null)
      {
        return (float)m_symbol.m_dHeight;
      }
      return 0;
    }

    #region SymbolIndex
    /// <summary>
    /// Reads -1 when there is no symbol. The setter is ignored in that case.
    /// </summary>
    internal override int SymbolTextureID
    {
      get
      {
        if (m_symbol != null)
        {
          return m_symbol.m_iBitmapResourceIndex;
        }
        else
        {
          return -1;
        }
      }
      set
      {
        if (m_symbol != null)
        {
          m_symbol.m_iBitmapResourceIndex = value;
        }
      }
    }
    #endregion

    #region CreateSymbol
    /// <summary>
    /// Builds the default symbol: a 10 by 10 rectangle with red, black and yellow colors and a
    /// gradient pointing Right. Each color is passed with both its UI field and its RD field by
    /// reference.
    /// </summary>
    protected override void CreateSymbol()
    {
      base.CreateSymbol();

      m_symbol = new SeriesMarkerPointShapeStyle(this);

      ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
      ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
      ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);

      m_symbol.m_enumLinearGradientDirection = Direction.Right;
      m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
      m_symbol.m_dHeight = 10;
      m_symbol.m_dWidth = 10;

      // Copies the fields just set into the symbol's own dependency properties, so its getters
      // agree with the values rendering reads.
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, m_symbol.m_color1UI);
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color2Property, m_symbol.m_color2UI);    
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color3Property, m_symbol.m_color3UI);    
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty, m_symbol.m_enumShape);
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.HeightProperty, m_symbol.m_dHeight);
      m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.WidthProperty, m_symbol.m_dWidth);
      // m_symbol already holds this instance, so the Symbol callback returns early instead of
      // replacing it.
      base.SetCurrentValue(SymbolProperty, m_symbol);
    }
    #endregion

    /// <summary>
    /// Keeps the marker's own draw data unless freeAll is set. When it is set, DisposeAndNull
    /// leaves both references null for the next render to rebuild.
    /// </summary>
    internal override void FreeDrawData(bool freeAll = false)
    {
      if (freeAll)
      {
        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref anelf);
        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddCursorTicks);
      }
      base.FreeDrawData(freeAll);
    }

    /// <summary>
    ///Indicates if this event marker is over the given pixel position.
    /// </summary>
    public override bool IsPositionOver(int x,int y,bool useDIP=false)
    {
      // Assumes the pointer is over the marker before the checks. It is cleared below only if the
      // base test misses.
      if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved)
      {
        anelh = true;
      }

      // The base test gets the coordinates as passed in. DIP conversion happens only for this
      // class's extra checks.
      if (base.IsPositionOver(x, y, useDIP))
      {
        return true;
      }
      if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved)
      {
        anelh = false;
      }

      // Supoort over detection also for the marker vertical line.
      if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
      {
        // Hit band is half the Y axis major tick length, with a minimum of 2 times DpiXFactor. For
        // example, a tick length of 3 gives 1, which becomes 2 at factor 1 or 3 at factor 1.5.
        int iMarkerLineOverWidth = 0;
        if (m_axisY != null && m_axisY.m_majorTickStyle != null)
        {
          iMarkerLineOverWidth = m_axisY.m_majorTickStyle.m_iLineLength / 2;
        }
        if (iMarkerLineOverWidth < 2 * DpiHelper.DpiXFactor)
        {
          iMarkerLineOverWidth = (int)(2 * DpiHelper.DpiXFactor);
        }
        // x and y are converted from DIPs here, because the base call already received the original
        // coordinates.
        if (useDIP)
        {
          x = (int)(DpiHelper.DipToPx(x, true));
          y = (int)(DpiHelper.DipToPx(y, false));
        }
        // Is mouse in the rectangle of the marker line?
        if (-iMarkerLineOverWidth <= m_iDrawCenterCursorX - x && m_iDrawCenterCursorX - x <= iMarkerLineOverWidth)
        {
          // A pointer counts as over the line when its X is within the band around
          // m_iDrawCenterCursorX (for example, 98 to 102 for a center of 100 and a band of 2) and
          // its Y is between the Y axis active area's Top and Bottom.
          RectangleRD rect = m_axisY.m_rectAxisActiveArea;
          if (rect.Top <= y && y <= rect.Bottom)
          {
            return true;
          }
        }

        // Symbol?
        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
        {
          // Needs a valid chart and its rendering device. The result of this symbol test is
          // returned directly, even when it is false.
          if (m_chart.m_rd != null)
          {
            return m_chart.m_rd.IsMouseOverDrawData(m_ddCursorTicks, x, y);
          }
        }
      }

      // Reached when the shape is not a hollow Y-axis shape and the base test missed, or when no
      // chart is available for the symbol test.
      return false;
    }

    /// <summary>
    ///Indicates if this event marker is over the given position.
    /// </summary>
    internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus interaction, bool flagA, bool flagB, bool flagC)
    {
      // Saves the position before the base class handles the event, so the change test below
      // compares against the value held before this event.
      double dXValue = m_dXValue, dYValue = m_dYValue;
      // Without an owner the event is not passed to the base class at all.
      if (m_owner == null)
      {
        return false;
      }
      // Its result is what the method returns, except when the owner series lacks an axis.
      bool res = base.InteractiveDeviceStateChanged(eventArgs, eventType, interaction, flagA, flagB, flagC);
      SeriesBaseXY series = (SeriesBaseXY)m_owner;
      // Returns false when the owner series is missing either axis, dropping the base result.
      // Otherwise the axes are refreshed from the series.
      if (series.m_axisX == null || series.m_axisY == null)
      {
        return false;
      }
      m_axisX = series.m_axisX;
      m_axisY = series.m_axisY;

      // On the first Drag after Selecting, a hollow Y-axis marker clears anbyo, and also anbyn
      // when X is free. Both are pixel amounts that anelm and SetItemDragPosition add to the
      // mouse-down point, so the drag then starts from the raw press position.
      if (m_enumPrevState == UserInteractiveObject.InteractionState.Selecting && m_interactionState == UserInteractiveObject.InteractionState.Drag
        && IsCursoredMarker())
      {
        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
        {
          anbyn = 0;
        }
        anbyo = 0;
      }
      if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
      {
        // Gets the drag pixel from anelm, converts it into axis values, and stores them as the
        // pointer position that snapping reads.
        anelm(out int x, out int y);
        double dx;
        m_axisX.muddw(x, out dx, m_bClipInsideGraph);
        double dy;
        m_axisY.CoordToValue(y, out dy);
        m_pointMouseMoveValuePosition.X = dx;
        m_pointMouseMoveValuePosition.Y = dy;
        // Only sweeping X axes pass a non-zero page to muddr. If muddr finds no range, the first
        // entry of the page 0 or page 1 visible range list is used instead.
        int iCheckRec = (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
        ? m_axisX.muddp(x) : 0);
        tasqq rec;
        if (!m_axisX.muddr(x, iCheckRec, out rec))
        {
          if (iCheckRec == 0 && 0 < m_axisX.m_drawingSettings.ListVisibleRangePage0.Count)
          {
            rec = m_axisX.m_drawingSettings.ListVisibleRangePage0[0];
          }
          else if (iCheckRec == 1 && 0 < m_axisX.m_drawingSettings.ListVisibleRangePage1.Count)
          {
            rec = m_axisX.m_drawingSettings.ListVisibleRangePage1[0];
          }
        }
        // Without a visible range nothing is snapped. A redraw is requested only if the
        // interaction state changed.
        if (rec == null)
        {
          m_bRefreshDraw |= (m_enumPrevState != m_interactionState);
          return res;
        }
        // May rewrite m_dXValue and m_dYValue and push them to the properties. The saved values
        // are compared to the results below.
        SnapToSeriesPoint(rec.Minimum, rec.Maximum);
        
        // The event is raised only for a visible marker whose X or Y changed. The handler's
        // CancelRendering answer limits the redraw request.
        if((!m_dXValue.Equals(dXValue) || !m_dYValue.Equals(dYValue)) && m_bVisible)
        {
          bool bCancelRendering = false;
          if (PositionChanged != null)
          {
            var args = new PositionChangedSeriesEventMarkerEventArgs();
            args.CancelRendering = bCancelRendering;
            args.Marker = this;
            args.X = m_dXValue;
            args.Y = m_dYValue;
            PositionChanged.Invoke(this, args);
            bCancelRendering = args.CancelRendering;
          }

          m_bRefreshDraw |= !bCancelRendering;
          // This block runs only in Drag state, so a redraw is normally forced here even when a
          // handler cancelled rendering.
          if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
          {
            m_bRefreshDraw = true;
          }
        }
        else
        {
          // With no value change, a redraw is requested only when the interaction state changed.
          m_bRefreshDraw |= (m_enumPrevState != m_interactionState);
        }
      }

      return res;
    }

    #region SnapPosition
    /// <summary>
    /// First copies the free coordinates from the pointer position: X for AtXValue and Y for
    /// AtYValue. It then replaces snapped or tracked coordinates with the nearest data point of the
    /// owner series. Owner types not listed below keep the pointer values.
    /// </summary>
    void SnapToSeriesPoint(double rangeMin, double rangeMax)
    {
      double prev_Xvalue = m_dXValue, prev_YValue = m_dYValue;
      if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
      {
        m_dXValue = m_pointMouseMoveValuePosition.X;
      }
      if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
      {
        m_dYValue = m_pointMouseMoveValuePosition.Y;
      }

      if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints || m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
      {
        if (m_owner is FreeformPointLineSeries)
        {
          FreeformPointLineSeries series = m_owner as FreeformPointLineSeries;
          // getAbove is true only when X is free (AtXValue). Inside this branch that means Y must
          // be TrackSeries.
          LineSeriesCoordinateSolveResult solveresult = SolveNearestFreeformPoint(rangeMin, rangeMax, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
          if (solveresult.SolveStatus == LineSeriesSolveStatus.OK)
          {
            // The solved index points into m_aPoints or m_aPointsWithErrors, depending on which
            // array the series uses.
            if (series.m_pointsType == PointsType.Points)
            {
              if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
              {
                m_dXValue = series.m_aPoints[solveresult.MinIndex].X;
              }
              if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
              {
                m_dYValue = series.m_aPoints[solveresult.MinIndex].Y;
              }
            }
            else
            {
              if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
              {
                m_dXValue = series.m_aPointsWithErrors[solveresult.MinIndex].X;
              }
              if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
              {
                m_dYValue = series.m_aPointsWithErrors[solveresult.MinIndex].Y;
              }
            }
          }
        }
        else if (m_owner is LiteFreeformLineSeries)
        {
          LiteFreeformLineSeries series = m_owner as LiteFreeformLineSeries;
          LineSeriesCoordinateSolveResult solveresult = SolveNearestLiteFreeformPoint(rangeMin, rangeMax, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
          if (solveresult.SolveStatus == LineSeriesSolveStatus.OK)
          {
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
              // Reads the solved sample through the series indexer.
              m_dXValue = series[solveresult.MinIndex].X;
            }
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
              m_dYValue = series[solveresult.MinIndex].Y;
            }
          }
        }
        else if (m_owner is IDataReader)
        {
          int index = -1;
          IDataReader series = m_owner as IDataReader;
          if (m_owner is SampleDataSeries)
          {
            SampleDataSeries sampleseries = m_owner as SampleDataSeries;
            // Checks the next sample after GetSampleIndex and takes whichever is closer. For
            // example, with samples at X 1 and 2, index 1 and a pointer X of 1.7, |1.7 - 2| = 0.3
            // is less than |1.7 - 1| = 0.7, so the index becomes 2.
            index = sampleseries.GetSampleIndex(m_pointMouseMoveValuePosition.X);
            if (index + 1 < sampleseries.m_iPointCount)
            {
              double x1 = series.getX(index + 1);
              if (Math.Abs(m_pointMouseMoveValuePosition.X - x1) < Math.Abs(m_pointMouseMoveValuePosition.X - series.getX(index)))
              {
                ++index;
              }
            }
          }
          else
          {
            // Other data readers find the nearest index directly, bounded by their point count.
            index = SeriesBaseXY.GetNearestIndex(series, m_pointMouseMoveValuePosition.X, series.getPointCount());
          }
          // A negative index leaves the pointer values in place.
          if (0 <= index)
          {
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
              m_dXValue = series.getX(index);
            }
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
              m_dYValue = series.getY(index);
            }
          }
        }
      }
      // Only a changed coordinate is pushed, through SetCurrentValue so existing bindings stay.
      // The push runs the XValue or YValue callback, which invalidates the chart.
      if (prev_Xvalue != m_dXValue)
      {
        base.SetCurrentValue(XValueProperty, m_dXValue);
      }
      if (prev_YValue != m_dYValue)
      {
          base.SetCurrentValue(YValueProperty, m_dYValue);
      }
    }
    #endregion

    #region CoordinateSolving
    /// <summary>
    /// Starts with an empty result: NoPointsFound, MinIndex -1 and coordinates at float.MinValue.
    /// The target pixel comes from the pointer value position while dragging, or from the marker's
    /// stored values otherwise. The series solver then finds the nearest point, and on success the
    /// result holds its Y pixel in both CoordTop and CoordBottom, its X pixel in NearestX, and one
    /// point.
    /// </summary>
    LineSeriesCoordinateSolveResult SolveNearestFreeformPoint(double rangeMin, double rangeMax, FreeformPointLineSeries series, bool getAbove)
    {
      LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
      res.CoordBottom = res.CoordTop = float.MinValue;
      res.MinIndex = -1;
      res.NearestX = float.MinValue;
      res.PointCount = 0;
      res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
      double dxn = double.MinValue;
      double dyn = double.MinValue;
      int nearestIndex = -1;

      int x, y;
      if (m_bDraggedByUser)
      {
        // If either pointer value is NaN, the target falls back to the raw mouse-down pixel plus
        // the move offset.
        if (!ChartTools.IsNaN(m_pointMouseMoveValuePosition.X) && !ChartTools.IsNaN(m_pointMouseMoveValuePosition.Y))
        {
          x = (int)series.m_axisX.mtyav(m_pointMouseMoveValuePosition.X, rangeMin, rangeMax);
          y = (int)series.m_axisY.ValueToCoord(m_pointMouseMoveValuePosition.Y, false);
        }
        else
        {
          x = m_iMouseDownX + m_iMouseMoveOffsetFromDownX;
          y = m_iMouseDownY + m_iMouseMoveOffsetFromDownY;
        }
      }
      else
      {
        x = (int)series.m_axisX.mtyav(m_dXValue, rangeMin, rangeMax);
        y = (int)series.m_axisY.ValueToCoord(m_dYValue, false);
      }
      if (series.SolveNearestDataPointByCoordInternal(x, y, out dxn, out dyn, out nearestIndex, false, getAbove))
      {
        res.CoordBottom = res.CoordTop = series.m_axisY.ValueToCoord(dyn, false);
        res.MinIndex = nearestIndex;
        // NearestX is mapped with the same rangeMin and rangeMax as the target pixel, so both
        // share one pixel space.
        res.NearestX = series.m_axisX.mtyav(dxn, rangeMin, rangeMax);
        res.PointCount = 1;
        res.SolveStatus = LineSeriesSolveStatus.OK;
      }

      return res;
    }

    /// <summary>
    /// Builds the same kind of result as SolveNearestFreeformPoint, using the lite series'
    /// nearest-sample solver. The success and failure results take the same form.
    /// </summary>
    LineSeriesCoordinateSolveResult SolveNearestLiteFreeformPoint(double rangeMin, double rangeMax, LiteFreeformLineSeries series, bool getAbove)
    {
      LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
      res.CoordBottom = res.CoordTop = float.MinValue;
      res.MinIndex = -1;
      res.NearestX = float.MinValue;
      res.PointCount = 0;
      res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
      double dxn = double.MinValue;
      double dyn = double.MinValue;
      int nearestIndex = -1;

      int x, y;
      if (m_bDraggedByUser)
      {
        if (!ChartTools.IsNaN(m_pointMouseMoveValuePosition.X) && !ChartTools.IsNaN(m_pointMouseMoveValuePosition.Y))
        {
          x = (int)series.m_axisX.mtyav(m_pointMouseMoveValuePosition.X, rangeMin, rangeMax);
          y = (int)series.m_axisY.ValueToCoord(m_pointMouseMoveValuePosition.Y, false);
        }
        else
        {
          x = m_iMouseDownX + m_iMouseMoveOffsetFromDownX;
          y = m_iMouseDownY + m_iMouseMoveOffsetFromDownY;
        }
      }
      else
      {
        x = (int)series.m_axisX.mtyav(m_dXValue, rangeMin, rangeMax);
        y = (int)series.m_axisY.ValueToCoord(m_dYValue, false);
      }
      if (series.SolveNearestSampleByCoord(x, y, out dxn, out dyn, out nearestIndex))
      {
        res.CoordBottom = res.CoordTop = series.m_axisY.ValueToCoord(dyn, false);
        res.MinIndex = nearestIndex;
        res.NearestX = series.m_axisX.mtyav(dxn, rangeMin, rangeMax);
        res.PointCount = 1;
        res.SolveStatus = LineSeriesSolveStatus.OK;
      }

      return res;
    }

    /// <summary>
    /// While dragging, returns the mouse-down pixel plus the anbyn or anbyo amount plus the move
    /// offset. Otherwise it maps the stored values to pixels, using non-DPI coordinates for Y.
    /// </summary>
    internal void anelm(out int x, out int y)
    {
      if (m_bDraggedByUser)
      {
        x = (m_iMouseDownX + anbyn) + m_iMouseMoveOffsetFromDownX;
        y = (m_iMouseDownY + anbyo) + m_iMouseMoveOffsetFromDownY;
      }
      else
      {
        x = (int)m_axisX.mtyav(m_dXValue, false, null);
        y = (int)m_axisY.ValueToCoordNonDPI(m_dYValue);
      }
    }
    #endregion

    /// <summary>
    /// Sets item drag position.
    /// </summary>
    protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
    {
      // Needs a valid chart with an XY view. Missing axes are fetched from a SeriesBaseXY owner,
      // and the method returns if the owner still lacks an axis.
      if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
      {
        if (m_chart.m_viewXY != null)
        {
          AxisX xAxis = m_axisX;
          AxisY yAxis = m_axisY;

          if (m_axisX == null || m_axisY == null)
          {
            if (m_owner is SeriesBaseXY)
            {
              SeriesBaseXY series = m_owner as SeriesBaseXY;
              xAxis = m_axisX = series.m_axisX;
              yAxis = m_axisY = series.m_axisY;
              if (xAxis == null)
              {
                return ;
              }
              if (yAxis == null)
              {
                return ;
              }
            }
          }

          if (xAxis != null && yAxis != null)
          {
            double dX;

            // anbyn is added to X and anbyo to Y, the same amounts anelm adds while dragging.
            xAxis.muddw(x + anbyn, out dX, m_bClipInsideGraph);

            double dY;

            int newpos_y = y + anbyo;
            // With clipping on, Y is clamped between the top margin and the client height minus
            // the bottom margin. For example, with a top margin of 30, a height of 400 and a
            // bottom margin of 50, Y stays within 30 to 350, so a Y of 10 becomes 30.
            if (m_bClipInsideGraph)
            {
              if (newpos_y < m_chart.m_viewXY.m_iMarginTop)
              {
                newpos_y = m_chart.m_viewXY.m_iMarginTop;
              }
              else
              {
                if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < newpos_y)
                {
                  newpos_y = (int)(m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom);
                }
              }
            }
            yAxis.CoordToValue(newpos_y, out dY);
                       
            // Only the pointer value position is updated here. Rendering reads it while
            // m_bDraggedByUser is set, and XValue and YValue change later through
            // SnapToSeriesPoint.
            m_pointMouseMoveValuePosition = new PointDouble2D(dX, dY);
          }
        }
      }
    }

    /// <summary>
    /// Retrieves series to which this event marker is attached.
    /// </summary>
    public SeriesBaseXY GetOwnerSeries()
    {
      // Throws InvalidCastException if the owner is not a SeriesBaseXY. A null owner returns null.
      return (SeriesBaseXY)m_owner;
    }

    #region Rendering
    /// <summary>
    /// Works out the marker's pixel position for one X axis segment and returns false when it
    /// should not be drawn. markerLowY and levelsDiffer are filled only for high-low series.
    /// tracked and notTrackable are only ever set to true here, so resetting them is left to the
    /// caller.
    /// </summary>
    internal bool aneln(LightningChart.CoordinateSolveHandler solveCoordinate, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY view,
      SeriesBaseXY series, AxisX xAxis, double xMin,
      double xMax, int segmentIndex, int segmentCount, int sweepPage,
      float graphLeft, float graphRight, float graphTop, float graphHeight,
      double axisRange, double sweepMin, double sweepMax, bool trackingEnabled,
      ref bool tracked, ref bool notTrackable, out bool levelsDiffer, out float markerX, out float markerY, out float markerLowY)
    {
      levelsDiffer = false;
      // Outputs start at float.MinValue, so every early false return leaves them marked as unset.
      markerX = markerY = markerLowY = float.MinValue;

      if (!m_bVisible)
      {
        return false;
      }
      if (series.m_axisX != xAxis)
      {
        return false;
      }
      // A NaN X always hides the marker. A NaN Y hides it only in AtYValue mode, where Y is read
      // from the value.
      if (ChartTools.IsNaN(m_dXValue) || (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.IsNaN(m_dYValue)))
      {
        return false;
      }
      if (!AxisX.mudeq(xAxis, segmentIndex, m_dXValue, m_bClipInsideGraph))
      {
        return false;
      }
      // The axes are refreshed from the series on every render, so the hit test and drag code see
      // the axes last drawn with.
      m_axisX = series.m_axisX;
      m_axisY = series.m_axisY;

      LineSeriesCoordinateSolveResult lineSolvingResult = new LineSeriesCoordinateSolveResult();
      lineSolvingResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
      lineSolvingResult.CoordTop = lineSolvingResult.CoordBottom = lineSolvingResult.NearestX = float.MinValue;
      // In snap mode, freeform series use the pixel-nearest solvers with getAbove false, and data
      // readers use the index nearest to XValue.
      if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
      {
        var xValue = 0.0;
        if (m_owner is FreeformPointLineSeries)
        {
          lineSolvingResult = SolveNearestFreeformPoint(xMin, xMax, m_owner as FreeformPointLineSeries, false);
        }
        else if (m_owner is LiteFreeformLineSeries)
        {
          lineSolvingResult = SolveNearestLiteFreeformPoint(xMin, xMax, m_owner as LiteFreeformLineSeries, false);
        }
        else
        {
          int index = 0;
          lineSolvingResult = new LineSeriesCoordinateSolveResult();
          if (m_owner is IDataReader)
          {
            IDataReader dataReader = m_owner as IDataReader;

            if (m_owner is SampleDataSeries)
            {
              SampleDataSeries sampleseries = m_owner as SampleDataSeries;
              // Same nearest-neighbour check as in SnapToSeriesPoint, here using the stored XValue
              // instead of the pointer value.
              index = sampleseries.GetSampleIndex(m_dXValue);

              if (index + 1 < sampleseries.m_iPointCount)
              {
                double x0 = m_dXValue;

                double x1 = dataReader.getX(index + 1);

                if (Math.Abs(m_dXValue - x1) < Math.Abs(x0 - dataReader.getX(index)))
                {
                  ++index;
                }
              }
            }
            else
            {
              index = SeriesBaseXY.GetNearestIndex(dataReader, m_dXValue, dataReader.getPointCount());
            }
            if (0 <= index)
            {              
              xValue = dataReader.getX(index);
              // CoordTop and CoordBottom take the snapped point's Y pixel so that TrackSeries can
              // reuse them without solving again.
              lineSolvingResult.CoordTop = lineSolvingResult.CoordBottom = m_axisY.ValueToCoordNonDPI(dataReader.getY(index));
            }
            else
            {
              lineSolvingResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            }
          }

          // No usable index means no marker is drawn.
          if (-1 < index)
          {
            lineSolvingResult.MinIndex = index;
            lineSolvingResult.NearestX = xAxis.mtyav(xValue, xMin, xMax);
            lineSolvingResult.PointCount = 1;
            lineSolvingResult.SolveStatus = LineSeriesSolveStatus.OK;
          }
          else
          {
            return false;
          }
        }

        // The snapped X pixel is used only when the axis is drawn as a single segment. Otherwise
        // muddv maps the raw XValue with the sweep parameters.
        if (lineSolvingResult.SolveStatus == LineSeriesSolveStatus.OK && segmentIndex == 0 && segmentCount == 1)
        {
          markerX = lineSolvingResult.NearestX;
          // With clipping on, the marker is dropped unless a scrolling axis places it in
          // [graphLeft, graphRight) or its symbol's half width overlaps the graph. For example,
          // with graphLeft 50, width 10 and markerX 47, 47 + 5 = 52 is at least 50, so it is kept.
          if (m_bClipInsideGraph && !((xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling
            && graphLeft <= markerX && markerX < graphRight)
            || (graphLeft <= markerX + SymbolData.m_dWidth / 2 && markerX - SymbolData.m_dWidth / 2 <= graphRight)))
          {
            return false;
          }
          // While dragging, the pointer X is pinned to the snapped point's X, so later drag steps
          // start from the data point instead of the raw cursor.
          if (m_bDraggedByUser)
          {
            if (m_owner is FreeformPointLineSeries)
            {
              FreeformPointLineSeries freeformSeries = m_owner as FreeformPointLineSeries;
              if (freeformSeries.m_pointsType == PointsType.Points)
              {
                m_pointMouseMoveValuePosition.X = freeformSeries.m_aPoints[lineSolvingResult.MinIndex].X;
              }
              else
              {
                m_pointMouseMoveValuePosition.X = freeformSeries.m_aPointsWithErrors[lineSolvingResult.MinIndex].X;
              }
            }
            else
            {
              m_pointMouseMoveValuePosition.X = xValue;
            }
          }
        }        
        else
        {
          markerX = (float)xAxis.muddv(xMin, sweepMin, sweepMax, m_dXValue, axisRange, sweepPage, graphLeft, graphRight);
        }
      }
      else
      {
        markerX = (float)xAxis.muddv(xMin, sweepMin, sweepMax, m_dXValue, axisRange, sweepPage, graphLeft, graphRight);
      }

      var isTrackable = series is ITrackable;
      var isTrackableOHLC = series is HighLowSeriesBase;
      // Chooses the Y pixel according to the vertical position mode.
      switch (m_enumVertPosition)
      {
        case SeriesEventMarkerVerticalPosition.TrackSeries:
          if (series is FreeformPointLineSeries)
          {
            FreeformPointLineSeries freeformSeries = series as FreeformPointLineSeries;
            // getAbove is requested only when X is free, the line is visible, and the symbol is a
            // hollow Y-axis shape.
            bool getAbove = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue && freeformSeries.m_bLineVisible
              && (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive));
            // A solve that already succeeded in the snapping step is reused instead of being run
            // again.
            if (lineSolvingResult.SolveStatus != LineSeriesSolveStatus.OK)
            {
              lineSolvingResult = SolveNearestFreeformPoint(xMin, xMax, freeformSeries, getAbove);
            }
            if (lineSolvingResult.SolveStatus == LineSeriesSolveStatus.OK)
            {
              if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
              {
                markerX = lineSolvingResult.NearestX;
              }
              markerY = lineSolvingResult.CoordTop;
            }
          }
          else if (series is LiteFreeformLineSeries)
          {
            LiteFreeformLineSeries liteSeries = series as LiteFreeformLineSeries;
            bool getAbove = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue
              && liteSeries.m_bVisible
              && (m_symbol != null
                && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive));
            if (lineSolvingResult.SolveStatus != LineSeriesSolveStatus.OK)
            {
              lineSolvingResult = SolveNearestLiteFreeformPoint(xMin, xMax, liteSeries, getAbove);
            }
            if (lineSolvingResult.SolveStatus == LineSeriesSolveStatus.OK)
            {
              if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
              {
                markerX = lineSolvingResult.NearestX;
              }
              markerY = lineSolvingResult.CoordTop;
            }
          }

          else if (isTrackable )
          {
            // With clipping off, or with XValue inside [xMin, xMax], the caller's solveCoordinate
            // delegate is asked for the Y at markerX.
            if (!m_bClipInsideGraph
              || (m_dXValue >= xMin && m_dXValue <= xMax))
            {
              lineSolvingResult = solveCoordinate(markerX, segmentIndex, -1);

              if (lineSolvingResult.SolveStatus == LineSeriesSolveStatus.OK)
              {
                if (isTrackableOHLC)
                {
                  markerY = lineSolvingResult.CoordTop;
                }
                else
                {
                  // High-low series use the top level. Other series use the midpoint, so a top of
                  // 100 and a bottom of 120 give 110.
                  markerY = (lineSolvingResult.CoordTop + lineSolvingResult.CoordBottom) / 2;
                }
                aneld = markerY;
              }
            }
            else
            {
              // Outside the visible range the last solved Y is reused instead of solving
              // off-screen.
              markerY = aneld;
            }
            if (trackingEnabled)
            {
              tracked = true;
            }
          }
          else
          {
            // Series that can't be tracked get zeroed coordinates and raise notTrackable for the
            // caller.
            markerY = markerLowY = 0;
            markerX = 0;
            notTrackable = true;
          }

          // Hollow Y-axis markers on point-line series solve Y again, and high-low series also get
          // the low level. levelsDiffer reports whether the high and low pixels differ.
          if (series is PointLineSeriesBase && IsCursoredMarker())
          {
            if (lineSolvingResult.SolveStatus != LineSeriesSolveStatus.OK && !(series is FreeformPointLineSeries))
            {
              lineSolvingResult = solveCoordinate(markerX, segmentIndex, -1);
            }
            if (lineSolvingResult.SolveStatus == LineSeriesSolveStatus.OK)
            {
              var snappedX = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ? lineSolvingResult.NearestX : markerX;
              markerX = snappedX;
              if (series is HighLowSeriesBase)
              {
                (series as HighLowSeriesBase).CalculateYCoordinate(ref snappedX, lineSolvingResult, true, ref markerY, ref markerLowY, xMin, xMax);
                levelsDiffer = (markerLowY != markerY);
              }
              else if (series is FreeformPointLineSeries)
              {
                markerY = lineSolvingResult.CoordBottom;
              }
              else
              {
                // The rest.
                markerY = series.CalculateYCoordinate(ref snappedX, false, lineSolvingResult, new DigitalLineSeriesCoordinateSolveResult(),
                  m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries, xMin, xMax, null);
              }
            }
          }
          break;
        case SeriesEventMarkerVerticalPosition.AtYValue:
          // Maps the stored Y value to a pixel.
          markerY = (float)m_axisY.ValueToCoordNonDPI(m_dYValue);
          break;

        case SeriesEventMarkerVerticalPosition.ZeroLevel:
          // Y is the pixel of value 0 on the marker's Y axis.
          markerY = (float)m_axisY.ValueToCoordNonDPI(0.0);
          break;

        case SeriesEventMarkerVerticalPosition.YAxisTop:
          // The axis positions use graph geometry only. With graphTop 40 and graphHeight 200, Top
          // gives 40, Center 140 and Bottom 240.
          markerY = graphTop;
          break;

        case SeriesEventMarkerVerticalPosition.YAxisCenter:
          markerY = graphTop + graphHeight / 2;
          break;

        case SeriesEventMarkerVerticalPosition.YAxisBottom:
          markerY = graphTop + graphHeight;
          break;

        default:
          // Any other value is placed at the vertical center, the same as YAxisCenter.
          markerY = graphTop + graphHeight / 2;
          break;
      }

      if (m_bDraggedByUser)
      {
        // For trackable and freeform series, the dragged Y overrides only in AtYValue mode, so a
        // tracked Y stays on the series during a drag.
        if (isTrackable || series is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
        {
          if(m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            markerY = (float)m_axisY.ValueToCoordNonDPI(m_pointMouseMoveValuePosition.Y);
        }
        else
        {
          markerY = (float)m_axisY.ValueToCoordNonDPI(m_pointMouseMoveValuePosition.Y);
        }
      }
      else
      {
        // When not dragging, the drawn pixel is turned back into values. A drag that starts later
        // then begins from where the marker is shown.
        double dX;
        xAxis.muddw((int)markerX, out dX, m_bClipInsideGraph);
        double dY;
        m_axisY.CoordToValue(markerY, out dY);
        m_pointMouseMoveValuePosition = new PointDouble2D(dX, dY);
      }
      // The offset is added after that back-conversion, so the stored pointer values never include
      // it.
      if (m_offset != null)
      {
        markerX = markerX + m_offset.m_iX;
        markerY = markerY + m_offset.m_iY;
        markerLowY = markerLowY + m_offset.m_iY;
      }

      // The draw request is marked as satisfied once a position has been produced.
      m_bRefreshDraw = false;

      return true;
    }
    #endregion

      
    #region ToString
    public override string ToString()
    {
      return "";
    }
    #endregion

    /// <summary>
    /// Changes the internal vertical mode and drag cursor when the value differs. Choosing
    /// TrackSeries for a non-null owner that is neither ITrackable nor FreeformPointLineSeries
    /// instead sends a warning to a valid chart and leaves the field unchanged. A marker with no
    /// owner accepts any value.
    /// </summary>
    internal static void anekk(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      SeriesEventMarkerVerticalPosition val = (SeriesEventMarkerVerticalPosition)(e.NewValue);
      if (marker.m_enumVertPosition != val)
      {
        if (marker.m_owner != null && !(marker.m_owner is ITrackable)
          && !(marker.m_owner is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
          && val == SeriesEventMarkerVerticalPosition.TrackSeries)
        {
          if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(marker.m_chart, false))
          {
            marker.m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, marker,
              tastd.anfys(35088), "", true, null);
          }
        }
        else
        {
          marker.m_enumVertPosition = val;
          if (marker.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
          {
            // When Y becomes free during a drag, the pointer value position is reseeded from the
            // stored values so the drag continues from the current spot.
            if (marker.m_bDraggedByUser)
            {
              marker.m_pointMouseMoveValuePosition = new PointDouble2D(marker.m_dXValue, marker.m_dYValue);
            }
            marker.m_cursorDragging = MouseCursors.SizeAll;
          }
          else
          {
            marker.m_cursorDragging = MouseCursors.SizeWE;
          }
          // Invalidates the chart with no flags after an accepted change.
          marker.InvalidateChart(0, null);
        }
      }
    }

    /// <summary>
    /// Applies every horizontal mode change. AtXValue allows free dragging (SizeAll), while
    /// snapping limits the cursor to SizeWE.
    /// </summary>
    internal static void anelo(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      SeriesEventMarkerHorizontalPosition val = (SeriesEventMarkerHorizontalPosition)(e.NewValue);
      if (marker.m_enumHorizPosition != val)
      {
        marker.m_enumHorizPosition = val;
        if (marker.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
        {
          // Reseeds the pointer value position when X becomes free during a drag, as the vertical
          // callback does for Y.
          if (marker.m_bDraggedByUser)
          {
            marker.m_pointMouseMoveValuePosition = new PointDouble2D(marker.m_dXValue, marker.m_dYValue);
          }
          marker.m_cursorDragging = MouseCursors.SizeAll;
        }
        else
        {
          marker.m_cursorDragging = MouseCursors.SizeWE;
        }
        marker.InvalidateChart(0, null);
      }
    }

    /// <summary>
    /// Stores the new X and keeps the drag position in step with it. PositionChanged is raised only
    /// when a chart is attached. If a handler sets CancelRendering, the value 32768 is added to the
    /// flags passed to InvalidateChart.
    /// </summary>
    internal static void anekl(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      double val = (double)(e.NewValue);
      // An unchanged value still resyncs the pointer X during a drag, but it raises no event and
      // causes no redraw.
      if (marker.m_dXValue.Equals(val))
      {
        if (marker.m_bDraggedByUser)
        {
          marker.m_pointMouseMoveValuePosition.X = marker.m_dXValue;
        }
        return;
      }
      marker.m_dXValue = val;
      if (marker.m_bDraggedByUser)
      {
        marker.m_pointMouseMoveValuePosition.X = marker.m_dXValue;
      }

      uint iRenderingOptimizationFlags = 0;
      bool bCancelRendering = false;
      if ((marker.PositionChanged != null) && (marker.m_chart != null))
      {
        var args = new PositionChangedSeriesEventMarkerEventArgs();
        args.CancelRendering = bCancelRendering;
        args.Marker = marker;
        args.X = marker.m_dXValue;
        args.Y = marker.m_dYValue;
        marker.PositionChanged(marker, args);
        bCancelRendering = args.CancelRendering;
      }
      if (bCancelRendering)
      {
        iRenderingOptimizationFlags |= 32768u;
      }
      marker.InvalidateChart(iRenderingOptimizationFlags, null);
    }

    /// <summary>
    /// Same steps as the X callback, applied to Y. An unchanged Y returns at once, without touching
    /// the drag position.
    /// </summary>
    internal static void anelp(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      double val = (double)(e.NewValue);
      if (marker.m_dYValue.Equals(val))
      {
        return;
      }
      marker.m_dYValue = val;
      if (marker.m_bDraggedByUser)
      {
        marker.m_pointMouseMoveValuePosition.Y = marker.m_dYValue;
      }

      uint iRenderingOptimizationFlags = 0;
      bool bCancelRendering = false;
      if ((marker.PositionChanged != null) && (marker.m_chart != null))
      {
        var args = new PositionChangedSeriesEventMarkerEventArgs();
        args.CancelRendering = bCancelRendering;
        args.Marker = marker;
        args.X = marker.m_dXValue;
        args.Y = marker.m_dYValue;
        marker.PositionChanged(marker, args);
        bCancelRendering = args.CancelRendering;
      }
      if (bCancelRendering)
      {
        iRenderingOptimizationFlags |= 32768u;
      }
      marker.InvalidateChart(iRenderingOptimizationFlags, null);
    }

    /// <summary>
    /// Assigning the instance already held does nothing. Otherwise anekx takes the new symbol and
    /// the chart is invalidated.
    /// </summary>
    internal static void anekm(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      SeriesMarkerPointShapeStyle val = (SeriesMarkerPointShapeStyle)(e.NewValue);
      if (marker.m_symbol == val)
      {
        return;
      }

      marker.anekx(val);
      marker.InvalidateChart(0, null);
    }
    
    /// <summary>
    /// Updates the clipping flag that rendering and the drag conversions read, and redraws only
    /// when it actually changes.
    /// </summary>
    internal static void andba(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SeriesEventMarker marker = (((SeriesEventMarker)(d)));
      bool val = (bool)(e.NewValue);
      if (marker.m_bClipInsideGraph == val)
      {
        return;
      }
      marker.m_bClipInsideGraph = val;
      marker.InvalidateChart(0, null);
    }


    #region VerticalPosition
    /// <summary>
    /// Gets or sets vertical position. This is a dependency property.
    /// </summary>
    /// <exception cref="System.ArgumentException">Specified value has incorrect type.</exception>
    [DefaultValue(SeriesEventMarkerVerticalPosition.AtYValue)]
    [Description("Gets or sets vertical position. This is a dependency property.")]
    public SeriesEventMarkerVerticalPosition VerticalPosition
    {
      get
      {
        // Reads the dependency property value, not the m_enumVertPosition field.
        SeriesEventMarkerVerticalPosition enumTmp = (SeriesEventMarkerVerticalPosition)(object)(base.GetValue(VerticalPositionProperty));
        return enumTmp;
      }
      set
      {
        // SetValue sets a local value, which replaces a one-way binding, unlike the
        // SetCurrentValue calls used internally. The change goes through anekk.
        base.SetValue(VerticalPositionProperty, value);
      }
    }
    #endregion

    #region HorizontalPosition
    /// <summary>
    /// Gets or sets horizontal position. This is a dependency property.
    /// </summary>
    /// <exception cref="System.ArgumentException">Specified value has incorrect type.</exception>
    [DefaultValue(SeriesEventMarkerHorizontalPosition.SnapToPoints)]
    [Description("Gets or sets horizontal position. This is a dependency property.")]
    public SeriesEventMarkerHorizontalPosition HorizontalPosition
    {
      get
      {
        SeriesEventMarkerHorizontalPosition markerEventMarkerHorizontalPosition = (SeriesEventMarkerHorizontalPosition)(object)(base.GetValue(HorizontalPositionProperty));
        return markerEventMarkerHorizontalPosition;
      }
      set
      {
        // Routed through anelo, which updates the cached mode and the drag cursor.
        base.SetValue(HorizontalPositionProperty, value);
      }
    }
    #endregion

    #region XValue
    /// <summary>
    /// Gets or sets X value of marker. This is a dependency property.
    /// </summary>
    /// <exception cref="System.ArgumentException">Specified value has incorrect type.</exception>
    [DefaultValue(typeof(double), "0")]
    [Description("Gets or sets X value of marker. This is a dependency property.")]
    public double XValue
    {
      get
      {
        double dValue = (double)(object)(base.GetValue(XValueProperty));
        return dValue;
      }
      set
      {
        // Routed through anekl, which may raise PositionChanged and invalidate the chart.
        base.SetValue(XValueProperty, value);
      }
    }
    #endregion

    #region YValue
    /// <summary>
    /// Gets or sets Y value of marker. This is a dependency property.
    /// </summary>
    /// <exception cref="System.ArgumentException">Specified value has incorrect type.</exception>
    [DefaultValue(typeof(double), "0")]
    [Description("Gets or sets Y value of marker. This is a dependency property.")]
    public double YValue
    {
      get
      {
        double dValue = (double)(object)(base.GetValue(YValueProperty));
        return dValue;
      }
      set
      {
        // Routed through anelp, which may raise PositionChanged and invalidate the chart.
        base.SetValue(YValueProperty, value);
      }
    }
    #endregion

    #region Symbol
    /// <summary>
    /// Gets or sets marker symbol. This is a dependency property.
    /// </summary>
    /// <exception cref="System.ArgumentException">Specified value has incorrect type.</exception>
    [Description("Gets or sets marker symbol. This is a dependency property.")]
    public SeriesMarkerPointShapeStyle Symbol
    {
      get
      {
        SeriesMarkerPointShapeStyle symbol = (SeriesMarkerPointShapeStyle)(object)(base.GetValue(SymbolProperty));
        return symbol;
      }
      set
      {
        // Routed through anekm. Assigning the current symbol again is ignored.
        base.SetValue(SymbolProperty, value);
      }
    }
    #endregion

    /// <summary>
    /// The Freezable clone gets a marker with no owner, and its axes are fetched on the first
    /// render or drag.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new SeriesEventMarker();
    }
  }
}
